// Stand-in for the native half of DrxExcelManager (the Excel automation behind it, as for
// BrxExcelManager). There is no Excel here: no session starts and no placeholder is found.
using System;

namespace Jalranix.DrxDataManagers
{
    public partial class DrxExcelManager
    {
        /// <summary>
        /// Starting Excel needs the native automation; without it no session starts.
        /// </summary>
        public unsafe static bool startExcel(ATL.w* sFileName, bool bVisible)
        {
            cleanVariables();
            return false;
        }

        /// <summary>
        /// Drops the session pointers.
        /// </summary>
        public unsafe static void cleanVariables()
        {
            mSheet = null;
            mBook = null;
            mApp = null;
        }

        /// <summary>
        /// No sheet is open, so no placeholder is found; row and col are left as they are.
        /// </summary>
        public static bool getPlaceholderPosition(string placeHolder, bool bStarting, ref int row, ref int col)
        {
            return false;
        }
    }
}
