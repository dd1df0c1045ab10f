/*
 * A static wrapper around a spreadsheet application, workbook and worksheet, shared by every
 * caller. A session is opened with startExcel, which passes false to the two-argument overload,
 * and closed with stopExcel, which clears the variables and always reports true. The column shift
 * is a static offset that callers set before writing cells and reset afterwards.
 */
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxDataManagers
{
    public partial class RrxExcelManager
    {
        public static unsafe CWorksheet* mSheet = null;

        public static unsafe CWorkbook* mBook = null;

        public static unsafe CApplication* mApp = null;
        public static bool bFmtLengthSpecial = false;
        public static bool bFmtAreaSpecial = false;
        public static bool bFmtVolumeSpecial = false;
        public static string szFmtLength = null;
        public static string szFmtArea = null;
        public static string szFmtVolume = null;
        /// <summary>
        /// Shared by all callers until it is set again, so callers must reset it to 0 when they
        /// finish.
        /// </summary>
        protected static int dColShift = 0;

        public RrxExcelManager()
        {
        }
        public static unsafe bool startExcel(ATL.CStringW* sFileName)
        {
            return startExcel(sFileName, false);
        }
        public static bool stopExcel()
        {
            cleanVariables();
            return true;
        }
        public static void setColumnShift(int column)
        {
            dColShift = column;
        }
    }
}
