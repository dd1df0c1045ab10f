/*
 * Contract for testing one Revit element, with the bool answer marshalled as one byte.
 */
using System.Runtime.InteropServices ;
using Autodesk.Revit.DB              ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIContourDetection
   {
      [return: MarshalAs(UnmanagedType.U1)]
      bool isRepresentationLineOrPartOfRepresentationGroup( Element elem ) ;
   } ;
}
