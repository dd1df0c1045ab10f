/*
 * Contract for fetching working element data for a context, either into a handler manager or for
 * one element through a ref result.
 */
using Autodesk.Revit.DB           ;
using Jalranix.BrxData                ;
using Jalranix.BrxEnums               ;

namespace Jalranix.BrxDataManagers
{
   public interface BrxIWorkingElementData
   {
      ResultStatus getWorkingElementData( WorkingElementDataContext context , BrxElementHandlerManagerData elementHandlerManagerData ) ;

      ResultStatus getData( WorkingElementDataContext context, Element elem , ref object data ) ;
   } ;
}
