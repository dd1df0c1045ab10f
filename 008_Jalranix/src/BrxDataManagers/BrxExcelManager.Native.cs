// Stand-in for the native Excel automation behind BrxExcelManager (the MFC Excel wrappers
// CApplication/CWorkbook/CWorksheet, the native wide-string type ATL.w and the native half of
// BrxExcelManager). There is no Excel here: no session starts and no placeholder is found.
using System;

namespace ATL
{
    /// <summary>Opaque native wide string.</summary>
    public struct w { }
}

/// <summary>Opaque Excel application wrapper.</summary>
public struct CApplication { }

/// <summary>Opaque Excel workbook wrapper.</summary>
public struct CWorkbook { }

/// <summary>Opaque Excel worksheet wrapper.</summary>
public struct CWorksheet { }

namespace Jalranix.BrxDataManagers
{
    public partial class BrxExcelManager
    {
        /// <summary>
        /// Starting Excel needs the native automation; without it no session starts.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe static Boolean startExcel(ATL.w* sFileName, Boolean bVisible)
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
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static Boolean getPlaceholderPosition(String placeHolder, Boolean bStarting, ref int row, ref int col)
        {
            return false;
        }
    }
}
