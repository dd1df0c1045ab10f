using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// The output of the current calculation type. (Written from its callers: the decompiled
    /// dialog came without it.)
    /// </summary>
    public partial class DrxUiAreaCalculation
    {
        /// <summary>
        /// The dialog with the prompt its command passes. (Written from the caller: the
        /// decompiled dialog came with the parameterless constructor only.)
        /// </summary>
        public DrxUiAreaCalculation(DrxIFormatQuantityData prompt)
            : this()
        {
            mPrompt = prompt;
        }

        /// <summary>
        /// The CSV output (bCSV) writes one line a selected room - name, number, real, living and
        /// unfinished area - to the file the export manager was given plus the type's name. The
        /// spreadsheet output needs Excel, whose automation has only a stand-in here (the Excel
        /// manager starts no session): kNotImplementable.
        /// </summary>
        private ResultStatus doExcellOutput(bool bCSV)
        {
            DrxAreaCalculationType areaCalcType = getCurrentCalculationType();
            if (areaCalcType == null)
                return ResultStatus.kFail;
            if (!bCSV)
                return ResultStatus.kNotImplementable;

            List<string> lines = new List<string> { "Name;Number;Real;Living;Unfinished" };
            foreach (Element room in areaCalcType.Selection.Rooms)
            {
                PrilavelRoomData roomData = null;
                if (DrxRoomManager.instance().getRoomData(room, ref roomData) != ResultStatus.kOk || roomData == null)
                    continue;
                lines.Add(string.Join(";", roomData.Name, roomData.Number,
                    roomData[AreaCalculationType.kReal].ToString(CultureInfo.InvariantCulture),
                    roomData[AreaCalculationType.kLiving].ToString(CultureInfo.InvariantCulture),
                    roomData[AreaCalculationType.kUnfinished].ToString(CultureInfo.InvariantCulture)));
            }
            DrxCSVExportManager.instance().setOutputFilename(areaCalcType.Name + ".csv");
            File.WriteAllLines(DrxCSVExportManager.instance().CSVFileName, lines);
            return ResultStatus.kOk;
        }
    }
}
