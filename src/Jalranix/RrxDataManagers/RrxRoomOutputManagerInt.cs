/*
 * Exports room quantities, through the static spreadsheet manager, to a workbook or a CSV file.
 * doRoomQntOutput finds the template under the localized export folder and passes it to
 * writeRoomQntOutput. That method opens the spreadsheet session, writes the header and one row per
 * room, and saves the result. It then closes the session and resets the shared column shift and
 * CSV flag, whether or not the session opened. instance() returns one lazily created object that
 * all callers share.
 */
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxDataManagers
{
    public class RrxRoomOutputManagerInt : RrxIRoomOutputManager
    {
        protected static string sFormatLength;
        protected static string sFormatArea;
        protected static unsafe COleVariant* formatNumberLength = null;
        protected static unsafe COleVariant* formatNumberArea = null;

        /// <summary>
        /// Created on the first call to instance() and returned by every later call.
        /// </summary>
        protected static RrxIRoomOutputManager mInstance = null;

        public RrxRoomOutputManagerInt()
        {
        }
        /// <summary>
        /// The number formats of lengths and areas in the output.
        /// </summary>
        public virtual void initData()
        {
            sFormatLength = "0.00";
            sFormatArea = "0.00";
        }

        /// <summary>
        /// The template is looked up in the folder from getOutputFullPath, joined with a backslash.
        /// </summary>
        public virtual ResultStatus doRoomQntOutput(string xltFile, RrxRoomQuantityCalculationStyle style)
        {
            return writeRoomQntOutput(getOutputFullPath() + "\\" + xltFile, style);
        }

        /// <summary>
        /// Writes the style's rooms from the template's "#START#" cell on: a header row, then one row
        /// a room with its number, name, wall, floor and ceiling areas, circumference and number of
        /// furniture. The style's output type says where: a workbook made from the template
        /// templatePath, or a CSV file; either is kept beside the project as its title and the
        /// style's name.
        /// </summary>
        public static unsafe ResultStatus writeRoomQntOutput(string templatePath, RrxRoomQuantityCalculationStyle style)
        {
            if (style == null)
                return ResultStatus.kInvalidInput;
            // Filled by the room quantity manager with the style's rooms; entries that are not
            // RrxRoomQuantityData are skipped below.
            RrxArray rooms = new RrxArray();
            RrxRoomQuantityCalculationManager.instance().getExcelExportData(style, rooms);
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational_Excel);
            RrxCSVExportManager csv = RrxCSVExportManager.instance();
            Autodesk.Revit.DB.Document doc = RrxContext.currentContext().document();
            // An unsaved document has no directory, so folder falls back to an empty string.
            string folder = System.IO.Path.GetDirectoryName(doc.PathName) ?? "";
            string name = System.IO.Path.GetFileNameWithoutExtension(doc.Title) + "_" + style.Name;
            // The CSV exporter is a shared singleton, so its flag is set for this export and
            // cleared at the end.
            csv.IsCSVOutput = style.OutputType == RrxRoomQuantityCalculationStyle.EOutputType.kCSV;
            csv.CSVPath = folder + "\\";

            // Set here as well as in initData, so the export does not depend on initData having
            // been called.
            sFormatLength = "0.00";
            sFormatArea = "0.00";
            ATL.CStringW sTemplate = new ATL.CStringW(templatePath);
            bool bStarted = RrxExcelManager.startExcel(&sTemplate);
            // The native string is destroyed right after the start call, so startExcel must not
            // keep the pointer.
            sTemplate.destruct();
            // Stays kFileNotFound if the spreadsheet fails to start.
            ResultStatus result = ResultStatus.kFileNotFound;
            if (bStarted)
            {
                int row = 1, col = 1;
                RrxExcelManager.getPlaceholderPosition("#START#", true, ref row, ref col);
                // The column shift is set before any cells are written; e.g. a placeholder in
                // column 3 gives a shift of 2, and the row of the placeholder holds the header.
                RrxExcelManager.setColumnShift(col - 1);
                string[] header = { "XLS_ROOM_NUMBER", "XLS_ROOM_NAME", "XLS_WALLS", "XLS_FLOORS", "XLS_CEILINGS", "XLS_CIRCUMFERENCE", "XLS_FURNITURE" };
                for (int i = 0; i < header.Length; i++)
                    RrxExcelManager.setCellValue(row, i + 1, resourceManager.getString(header[i]));
                for (int i = 0; i < rooms.size(); i++)
                {
                    RrxRoomQuantityData data = rooms.getAt(i) as RrxRoomQuantityData;
                    if (data == null || data.Room == null)
                        continue;
                    // The row is advanced only for rooms that are written, so skipped entries
                    // leave no blank rows.
                    row++;
                    RrxExcelManager.setCellValue(row, 1, data.Room.Number);
                    RrxExcelManager.setCellValue(row, 2, data.Room.Name);
                    RrxExcelManager.setCellValue(row, 3, data[RoomSurfaceType.kWall], sFormatArea);
                    RrxExcelManager.setCellValue(row, 4, data[RoomSurfaceType.kFloor], sFormatArea);
                    RrxExcelManager.setCellValue(row, 5, data[RoomSurfaceType.kCeiling], sFormatArea);
                    RrxExcelManager.setCellValue(row, 6, data.TotalLength, sFormatLength);
                    RrxExcelManager.setCellValue(row, 7, data.TotalNumber, "0");
                }
                // A CSV is saved by bare name, with its folder taken from CSVPath, while a
                // workbook gets the full path beside the project.
                bool bSaved = RrxExcelManager.saveWorkbook(csv.IsCSVOutput ? name + ".csv" : System.IO.Path.Combine(folder, name + ".xlsx"));
                result = bSaved ? ResultStatus.kOk : ResultStatus.kInvalidInput;
            }
            // Runs even if the start failed, so the shared spreadsheet state, column shift and CSV
            // flag are always reset for the next caller.
            RrxExcelManager.stopExcel();
            RrxExcelManager.setColumnShift(0);
            csv.IsCSVOutput = false;
            return result;
        }

        public virtual string getOutputFullPath()
        {
            // Built as the export path plus Excel\International\ plus the folder name for the UI
            // culture. The result has no trailing backslash, which doRoomQntOutput adds.
            string outputPath = RrxUtil.getExportPath() + "Excel" + "\\" + "International" + "\\" + RrxLocalisation.getTextForConfigFromCulture(RrxLocalisation.getUiCulture());
            return outputPath;
        }
        public static RrxIRoomOutputManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxRoomOutputManagerInt();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }
    }
}
