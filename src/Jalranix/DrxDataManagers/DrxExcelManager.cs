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
      public static unsafe bool startExcel(ATL.CStringW* sFileName)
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

      /// <summary>
      /// Starts an area calculation type's output: a new CSV file for CSV output, else a workbook
      /// from the type's template; row and col come to the template's "#START#" cell, where the
      /// rows begin (the columns shift to it).
      /// </summary>
      public static unsafe bool startOutput(DrxAreaCalculationType type, ref int row, ref int col)
      {
         ATL.CStringW sTemplate = new ATL.CStringW(type.OutputTemplate.Path ?? "");
         bool bStarted = startExcel(&sTemplate);
         sTemplate.destruct();
         if (!bStarted)
         {
            stopExcel();
            return false;
         }
         getStartingPlaceholder("#START#", ref row, ref col);
         setColumnShift(col - 1);
         return true;
      }

      /// <summary>
      /// Ends the output: the workbook is kept beside the project as its title and the type's
      /// name; the CSV file is named after the kind of output (after the export manager's path).
      /// </summary>
      public static bool endOutput(DrxAreaCalculationType type, string kind)
      {
         string fileName = kind + ".csv";
         if (!DrxCSVExportManager.instance().IsCSVOutput)
         {
            Document doc = DrxContext.currentContext().document();
            fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(doc.PathName) ?? "",
               System.IO.Path.GetFileNameWithoutExtension(doc.Title) + "_" + type.Name + ".xlsx");
         }
         bool bSaved = saveWorkbook(fileName);
         stopExcel();
         setColumnShift(0);
         return bSaved;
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
