using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxDataManagers
{
  /// <summary>
  /// The full room, sub-room and area-calculation data readers the public wrappers forward to.
  /// They read the area calculation's own stored data, so only a derived manager installed through
  /// setInstanceBase can supply them; the base reports kNotImplementedYet and leaves every output
  /// as passed in (areaCalculationFirstTimeExecuted then falls back to the project vars).
  /// </summary>
  public partial class RrxRoomManagerBase
  {
    protected virtual ResultStatus getSubRoomDataParameters(Element elem, object data, ref string sName,
      ref double dLivingArea, ref double dUnfinishedArea, ref double dRealArea, ref double dCircumference,
      ref YesNo signPositive, ref int nAccountability, ref YesNo heightComputable, ElementArray elements,
      ref Element profileGroup, ref SubRoomType subRoomType, ref YesNo ignore, ref int nOtherData,
      ref Element room, RrxGeProfile profile, ref double dFixedReduction, ref double dUnfinishedFixedReductionArea)
    {
      return ResultStatus.kNotImplementedYet;
    }

    protected virtual ResultStatus getRoomDataParameters(Element elem, ElementArray subRoomElements,
      ref Element dissectionGroup, ref RoomTag roomTag, RrxElementMap elementMapSubRoom, ref string sName,
      ref double dLivingArea, ref double dUnfinishedArea, ref double dRealArea, ref double dCircumference,
      ref YesNo signPositive, ref int nAccountability, ref YesNo heightComputable, ElementArray elements,
      ref Element profileGroup, ref SubRoomType subRoomType, ref YesNo ignore, ref int nOtherData,
      ref Element room, RrxGeProfile profile, ref double dFixedReduction, ref double dUnfinishedFixedReductionArea)
    {
      return ResultStatus.kNotImplementedYet;
    }

    protected virtual ResultStatus getAreaCalculationOptionsDataParameters(RrxPersistencyContext context,
      ref double dHeightLine1, ref double dHeightLine2, ref bool bUseHeightLine2, RrxLevelPlanViewData levelPlanViewData,
      ref int nUnderH1, ref int nBetweenH1andH2, ref int nAboveH2, ref string roomGroupLastUsedNumber,
      ref YesNo areaCalculationFirstTimeExecuted)
    {
      return ResultStatus.kNotImplementedYet;
    }
  }
}
