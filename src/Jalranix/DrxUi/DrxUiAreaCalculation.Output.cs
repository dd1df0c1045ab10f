using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// The output of the current calculation type.
    /// </summary>
    public partial class DrxUiAreaCalculation
    {
        /// <summary>
        /// The dialog with the prompt its command passes.
        /// </summary>
        public DrxUiAreaCalculation(DrxIFormatQuantityData prompt)
            : this()
        {
            mPrompt = prompt;
        }

        /// <summary>
        /// The output of the current calculation type by its project's standard: the floor areas
        /// (GFA), the room groups (2BV) or the rooms by level (NFA), as a workbook from the type's
        /// template, or for CSV (bCSV) as a CSV file with the same rows.
        /// </summary>
        private ResultStatus doExcellOutput(bool bCSV)
        {
            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if (areaCalcType == null)
                return ResultStatus.kFail;

            DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            int standard = options == null ? (int)AreaCalculationStandard.kInternational : options.CurrentStandard;
            DrxIAreasOutputManager manager = standard == (int)AreaCalculationStandard.kDeu ? DrxOutputManagerDeu.instance()
                : standard == (int)AreaCalculationStandard.kDeuDIN277_2016 ? DrxOutputManagerDeu_DIN277_2016.instance()
                : DrxOutputManagerInt.instance();
            DrxElementIdArray rooms = new DrxElementIdArray(), groups = new DrxElementIdArray();
            rooms.add(areaCalcType.Selection.Rooms);
            groups.add(areaCalcType.Selection.RoomGroups);
            manager.initData();
            DrxCSVExportManager.instance().IsCSVOutput = bCSV;
            try
            {
                switch (areaCalcType.OutputType)
                {
                    case EOutputType.kFloorArea:
                    case EOutputType.kGFA:
                        DrxFlaGFADataArray datasGFA = new DrxFlaGFADataArray();
                        manager.computeOutputData(DrxFloorManager.instance().FloorAreaData, datasGFA);
                        return manager.doGFAOutput(areaCalcType, datasGFA);
                    case EOutputType.kRoomGroup:
                    case EOutputType.k2BV:
                        DrxFla2BVDataArray datas2BV = new DrxFla2BVDataArray();
                        manager.computeOutputData(rooms, groups, datas2BV);
                        return manager.doIIBVOutput(areaCalcType, datas2BV);
                    default:
                        DrxFlaNFADataArray datasNFA = new DrxFlaNFADataArray();
                        manager.computeOutputData(rooms, groups, datasNFA);
                        return manager.doNFAOutput(areaCalcType, datasNFA);
                }
            }
            finally
            {
                DrxCSVExportManager.instance().IsCSVOutput = false;
            }
        }
    }
}
