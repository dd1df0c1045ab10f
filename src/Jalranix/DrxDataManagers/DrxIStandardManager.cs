using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// The standard (country) manager of a module: creates its standard data and registers its
   /// project resources and data managers.
   /// </summary>
   public interface DrxIStandardManager
   {
      ResultStatus createData(ref DrxStandardData standardData, int dataType);
      ResultStatus registerProjectResourceHandler(DrxArray projectResourceHandlerArray);
      ResultStatus registerDataManagers(WorkingElementDataContext context, DrxImportDataInstance importDataInstance);
      ResultStatus purgeProjectResourceData(Modules module);
      ResultStatus readOptionsDataFromPreviousVersion(ref Modules previousModuleVersion);
   }
}
