/*
 * Contract for deleting an object's extensible storage, returning a ResultStatus.
 */
using Autodesk.Revit.DB           ;

using Jalranix.BrxData                ;
using Jalranix.BrxEnums               ;

namespace Jalranix.BrxParameters
{
   public interface BrxIExtensibleStorage
   {
      ResultStatus deleteExtensibleStorage() ;
   } ;
}
