using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;



namespace Jalranix.DrxDataManagers
{
   #region Function Decalration
   // Start and Shutdow
   public partial class DrxExcelManager
   {
      public static unsafe bool startExcel(ATL.w* sFileName)
      {
         return startExcel(sFileName, false);
      }

      /// <summary>
      /// Only clears the static state; the CSV flag read here is not used further.
      /// </summary>
      public static bool stopExcel()
      {
         bool bCSVOutput = DrxCSVExportManager.instance().IsCSVOutput;
         cleanVariables();

         return true;
      }

      /// <summary>
      /// Offset applied to column positions when writing; it is static, so it persists across
      /// exports until set again or cleared.
      /// </summary>
      public static void setColumnShift(int column)
      {
         dColShift = column;
      }


      /// <summary>
      /// Finds the first occurrence of the placeholder; row and col are written only through the
      /// shared lookup.
      /// </summary>
      public static bool getStartingPlaceholder(string placeHolder, ref int row, ref int col)
      {
         return getPlaceholderPosition(placeHolder, true, ref row, ref col);
      }

      #endregion
      /// <summary>
      /// Static format settings shared by every export in the process.
      /// </summary>
      public static string szFmtLength = null,
                          szFmtArea = null,
                          szFmtVolume = null;
      public static bool bFmtLengthSpecial = false,
                         bFmtAreaSpecial = false,
                         bFmtVolumeSpecial = false;

      public static unsafe CWorksheet* mSheet = null;
      public static unsafe CWorkbook* mBook = null;
      public static unsafe CApplication* mApp = null;

      protected static int dColShift = 0;
   }
}
