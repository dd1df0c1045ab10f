using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// The area-calculation options reader getAreaCalculationParameters and the options data
    /// forward to. It reads the area calculation's own stored data, so only a derived manager
    /// installed through setInstanceBase can supply it; the base reports kNotImplementedYet and
    /// leaves every output as passed in.
    /// </summary>
    public partial class DrxRoomManagerBase
    {
        public virtual ResultStatus getAreaCalculationOptionsDataParameters(DrxPersistencyContext context, DrxOptionsData options,
            ref double dHeightLine1, ref double dHeightLine2, ref bool bUseHeightLine2, DrxLevelPlanViewData levelPlanViewData,
            ref int nUnderH1, ref int nBetweenH1andH2, ref int nAboveH2, ref string roomGroupLastUsedNumber,
            ref YesNo areaCalculationFirstTimeExecuted, ref bool bCopyDataOnLevelPlanViewChange, ref EDIN277_2016Status DIN277_2016Status)
        {
            return ResultStatus.kNotImplementedYet;
        }
    }
}
