/*
 * Holds static Excel session state (application, workbook and worksheet pointers, format strings
 * with their flags, and a column shift) that every caller of the class shares. The methods are
 * thin wrappers that forward to fuller overloads of startExcel and getPlaceholderPosition or reset
 * that shared state.
 */
using System;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix;
using ATL;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxExcelManager
    {
        // Variables Global
        public unsafe static CWorksheet* mSheet;
        public unsafe static CWorkbook* mBook;
        public unsafe static CApplication* mApp;
        public static String szFmtLength;
        public static Boolean bFmtLengthSpecial;
        public static String szFmtArea;
        public static Boolean bFmtAreaSpecial;
        public static String szFmtVolume;
        public static Boolean bFmtVolumeSpecial;
        /// <summary>
        /// Static, so a single shift value applies to all callers until it is set again.
        /// </summary>
        protected static int dColShift;

        // -- Local Methods Definition --
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe static Boolean startExcel(ATL.CStringW* sFileName)
        {
            // Fixes the second argument to false, so this overload needs only the file name.
            return startExcel(sFileName, false);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static Boolean stopExcel()
        {
            Boolean bCSVOutput = BrxCSVExportManager.instance().IsCSVOutput;
            // The result is true whenever cleanVariables returns without throwing.
            cleanVariables();
            return true;
        }

        public static void setColumnShift(int column)
        {
             dColShift = column;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static Boolean getStartingPlaceholder(String placeHolder, ref int row, ref int col)
        {
            // Fixes the flag argument to true; row and col are passed by reference to receive the
            // position.
            return getPlaceholderPosition(placeHolder, true, ref row, ref col);
        }
    }
}
