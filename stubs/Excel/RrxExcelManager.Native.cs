// Stand-in for the native half of RrxExcelManager: the Excel session (through the wrappers in
// Excel.cs) and the cells the output managers write, which go to the CSV export manager instead
// when the output is CSV.
using System.Globalization;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    public partial class RrxExcelManager
    {
        /// <summary>
        /// Starts Excel with a new workbook made from the template sFileName; for CSV output, a new
        /// CSV file instead. False when the template can't be opened.
        /// </summary>
        public unsafe static bool startExcel(ATL.w* sFileName, bool bVisible)
        {
            cleanVariables();
            if (RrxCSVExportManager.instance().IsCSVOutput)
                return RrxCSVExportManager.instance().init() == ResultStatus.kOk;
            return ExcelSession.start(sFileName->ToString(), bVisible, ref mApp, ref mBook, ref mSheet);
        }

        /// <summary>
        /// Closes the session and drops its pointers.
        /// </summary>
        public unsafe static void cleanVariables()
        {
            ExcelSession.stop(ref mApp, ref mBook, ref mSheet);
        }

        /// <summary>
        /// The row and col (1-based) of the sheet's first cell holding placeHolder (bStarting), or of
        /// the next one after row and col; false, leaving them as they are, when there is none.
        /// </summary>
        public unsafe static bool getPlaceholderPosition(string placeHolder, bool bStarting, ref int row, ref int col)
        {
            return ExcelSession.find(mSheet, placeHolder, bStarting, ref row, ref col);
        }

        /// <summary>
        /// Writes text to the cell at row and col (1-based; the column shift is added).
        /// </summary>
        public unsafe static bool setCellValue(int row, int col, string value)
        {
            if (RrxCSVExportManager.instance().IsCSVOutput)
                return RrxCSVExportManager.instance().insertStr(row - 1, col - 1 + dColShift, value ?? "") == ResultStatus.kOk;
            return ExcelSession.setValue(mSheet, row, col + dColShift, new COleVariant(value ?? ""), null);
        }

        /// <summary>
        /// Writes a number in the given format to the cell at row and col.
        /// </summary>
        public unsafe static bool setCellValue(int row, int col, double value, string format)
        {
            if (RrxCSVExportManager.instance().IsCSVOutput)
                return setCellValue(row, col, value.ToString(format, CultureInfo.CurrentCulture));
            return ExcelSession.setValue(mSheet, row, col + dColShift, new COleVariant(value), format);
        }

        /// <summary>
        /// Saves the workbook as fileName; for CSV output, writes the CSV file fileName (put after the
        /// export manager's path).
        /// </summary>
        public unsafe static bool saveWorkbook(string fileName)
        {
            RrxCSVExportManager csv = RrxCSVExportManager.instance();
            if (!csv.IsCSVOutput)
                return ExcelSession.saveAs(mBook, fileName);
            if (csv.CSVFiler == null)
                return false;
            csv.setOutputFilename(fileName);
            csv.writeToFile();
            csv.close();
            return true;
        }
    }
}
