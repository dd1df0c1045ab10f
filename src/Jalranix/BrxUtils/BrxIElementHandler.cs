/*
 * Contract for filling a caller-supplied ElementArray with the project's elements.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxEnums ;

namespace Jalranix.BrxUtils
{
   public interface BrxIElementHandler
   {
      ResultStatus getAllElementsInProject( ElementArray elements ) ;
   } ;


}
