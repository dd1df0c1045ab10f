using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// The custom manager that adds its data to a standard's data (written after the Rrx family's
   /// RrxICustomManager).
   /// </summary>
   public interface DrxICustomManager
   {
      ResultStatus createData(DrxStandardData standardData, ref DrxCustomData data, int dataType);
      ResultStatus registerProjectResourceHandler(DrxArray projectResourceHandlerArray);
   }
}
