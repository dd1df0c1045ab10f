using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// The custom manager that adds its data to a standard's data.
   /// </summary>
   public interface DrxICustomManager
   {
      ResultStatus createData(DrxStandardData standardData, ref DrxCustomData data, int dataType);
      ResultStatus registerProjectResourceHandler(DrxArray projectResourceHandlerArray);

      /// <summary>
      /// Attaches the standard's own algorithm to a standard algorithm (the area calculation's
      /// managers call it).
      /// </summary>
      ResultStatus createAlgorithm(DrxAlgorithmStandard standardAlgorithm, ref DrxAlgorithmCustom algorithm, int algorithmType);
   }
}
