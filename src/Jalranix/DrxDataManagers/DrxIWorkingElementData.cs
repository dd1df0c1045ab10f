using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// A manager that names the element handlers whose elements it keeps data for, and reads one
   /// element's data.
   /// </summary>
   public interface DrxIWorkingElementData
   {
      ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData);

      ResultStatus getData(WorkingElementDataContext context, Element elem, ref object data);
   }
}
