// Stand-in for the native half of DrxExcelManager: ExcelManagerNative (ExcelManager.Native.cs),
// which the three families' Excel managers share, with this manager's session pointers and column
// shift and DrxCSVExportManager for CSV output.
using System.IO;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
    public partial class DrxExcelManager : ExcelManagerNative<DrxExcelManager.Native>
    {
        public sealed unsafe class Native : ExcelManagerFamily
        {
            public override ref CApplication* App => ref mApp;
            public override ref CWorkbook* Book => ref mBook;
            public override ref CWorksheet* Sheet => ref mSheet;
            public override int ColumnShift => dColShift;
            public override bool IsCSV => DrxCSVExportManager.instance().IsCSVOutput;

            public override bool startCSV()
            {
                return DrxCSVExportManager.instance().init() == ResultStatus.kOk;
            }

            public override bool insertCSV(int row, int col, string text)
            {
                return DrxCSVExportManager.instance().insertStr(row, col, text) == ResultStatus.kOk;
            }

            /// <summary>
            /// Writes the CSV file fileName (put after the export manager's path when it
            /// names no folder).
            /// </summary>
            public override bool saveCSV(string fileName)
            {
                DrxCSVExportManager csv = DrxCSVExportManager.instance();
                if (csv.CSVFiler == null || csv.setOutputFilename(fileName) != ResultStatus.kOk)
                    return false;
                csv.CSVFiler.writeToStringBuilder();
                File.WriteAllText(csv.CSVFileName, csv.CSVFiler.StringBuilderContent.ToString());
                return true;
            }
        }
    }
}
