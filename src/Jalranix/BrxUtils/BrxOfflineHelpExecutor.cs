/*
 * Opens pages of an offline help file for help identifiers. The constructor fills a fixed map from
 * identifier to page name. runHelp reads the help file name from the base-module resources on
 * first use, builds a path to a Help folder above the application path, and shows the mapped page
 * through Windows Forms help.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;


using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
   public class BrxOfflineHelpExecutor : BrxIHelpExecutor
   {
      /// <summary>
      /// Null until the first runHelp call, then kept for later calls.
      /// </summary>
      protected string helpFile;
      /// <summary>
      /// Keys are identifiers passed to runHelp; values are page names inside the help file. Add
      /// throws on a repeated key, so each key may appear once.
      /// </summary>
      protected Dictionary<string, string> webPages;

      public BrxOfflineHelpExecutor( )
      {
         helpFile = null;
         webPages = new Dictionary<string, string>( );
         webPages.Add( "HID_BRX_CHANGE_LANGUAGE", "09_change_language.htm" );
         webPages.Add( "HID_BRX_CALCULATION_TYPE", "CalculationType.htm" );
         webPages.Add( "HID_BRX_CALCULATION_OPTIONS", "CalculationOptions.htm" );
         webPages.Add( "HID_BRX_CHANGE_STANDARD", "ChangeStandard.htm" );
         webPages.Add( "HID_BRX_CALCULATION_TYPE_RESULTS", "CalculationTypeResults.htm" );
         webPages.Add( "HID_BRX_CALCULATION_TYPE_RESULTS_MATERIAL_TOTALS", "CalculationTypeResultsMaterialTotals.htm" );
         webPages.Add( "HID_BRX_CALCULATION_TYPE_RESULTS_SUBAREAS", "CalculationTypeResultsSubAreas.htm" );
         webPages.Add( "HID_BRX_CATEGORY_ASSIGNMENT", "Help_CategoryAssignment.htm" );
         webPages.Add( "HID_BRX_LEVELS_FILTER", "LevelsFilter.htm" );
         webPages.Add( "HID_BRX_SELECT_ELEMENTS_BY_QID", "SelectElementByQID.htm" );
         webPages.Add( "HID_BRX_SELECT_GRAPHICALLY", "SelectGraphically.htm" );
         webPages.Add( "HID_BRX_CATEGORIES_FILTER", "CategoriesFilter.htm" );
         webPages.Add( "HID_BRX_PROJECT_DATA_FILTER", "Project_data_filter.htm" );
         webPages.Add( "HID_BRX_ID_BY_CATEGORY", "ID_by_Category.htm" );
      }

      public virtual void runHelp( string helpPage )
      {
         if ( helpFile == null )
         {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager( Modules.kBrxBase );
            helpFile = (resourceManager.getString( "Help_FileName" ));
         }
         
         DirectoryInfo dirInfo;
         string path = BrxUtilDb.getRevitExtendedApplicationPath( );
         path = path.ToLower( );
         // For "c:\a\b\app.dll", GetParent gives c:\a\b and Parent gives c:\a, so helpPath is
         // c:\a\Help\<helpFile>.
         dirInfo = Directory.GetParent( path );
         dirInfo = dirInfo.Parent;
         string helpPath = dirInfo.FullName + "\\Help\\" + helpFile;

         // An identifier missing from the map shows nothing and raises no error.
         if ( webPages.ContainsKey( helpPage ) )
         {
            Help.ShowHelp( null, helpPath, webPages[helpPage] );
         }
      }
   }
}
