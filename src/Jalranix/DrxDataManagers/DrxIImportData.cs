using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// A manager whose element data is read before and written back after an import or a change
   /// of standard.
   /// </summary>
   public interface DrxIImportData : DrxIWorkingElementData
   {
      /// <summary>
      /// Validate first, then set data one item at a time, then call endSetData once to finish the
      /// batch.
      /// </summary>
      ResultStatus validateData(WorkingElementDataContext context, object data);
      ResultStatus setData(WorkingElementDataContext context, DrxImportData data);
      ResultStatus endSetData(WorkingElementDataContext context);
   }
}
