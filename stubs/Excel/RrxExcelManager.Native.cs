// Stand-in for the native half of RrxExcelManager: ExcelManagerNative (ExcelManager.Native.cs),
// which the three families' Excel managers share, with this manager's session pointers and column
// shift and RrxCSVExportManager for CSV output.
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    public partial class RrxExcelManager : ExcelManagerNative<RrxExcelManager.Native>
    {
        public sealed unsafe class Native : ExcelManagerFamily
        {
            public override ref CApplication* App => ref mApp;
            public override ref CWorkbook* Book => ref mBook;
            public override ref CWorksheet* Sheet => ref mSheet;
            public override int ColumnShift => dColShift;
            public override bool IsCSV => RrxCSVExportManager.instance().IsCSVOutput;

            public override bool startCSV()
            {
                return RrxCSVExportManager.instance().init() == ResultStatus.kOk;
            }

            public override bool insertCSV(int row, int col, string text)
            {
                return RrxCSVExportManager.instance().insertStr(row, col, text) == ResultStatus.kOk;
            }

            /// <summary>
            /// Writes the CSV file fileName (put after the export manager's path).
            /// </summary>
            public override bool saveCSV(string fileName)
            {
                RrxCSVExportManager csv = RrxCSVExportManager.instance();
                if (csv.CSVFiler == null)
                    return false;
                csv.setOutputFilename(fileName);
                csv.writeToFile();
                csv.close();
                return true;
            }
        }
    }
}
