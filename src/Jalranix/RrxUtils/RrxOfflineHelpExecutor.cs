using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using System;
using System.Collections.Generic;

using System.Windows.Forms;


namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Non-internet based help system using a local CHM help file
    /// </summary>
    public class RrxOfflineHelpExecutor : RrxIHelpExecutor
    {
        protected string helpFile;
        protected Dictionary<string, string> webPages;
        public RrxOfflineHelpExecutor() {
            helpFile = null;
            // Add throws on a duplicate key, so every topic identifier must be unique or
            // construction fails.
            webPages = new Dictionary<string, string>();
            // General
            webPages.Add("HID_RRX_CHANGE_UI_LANGUAGE", @"/00_intro/00d_changeUIlanguage.htm");           // Change UI language

            // Values are page paths inside the compiled help file, not files on disk; each must
            // match a page name compiled into it.
            webPages.Add("HID_RRX_VIEW_SELECTION", @"Export_qto.htm");                             // View Selection
            webPages.Add("HID_RRX_MATERIAL_SELECTION", @"MaterialSelection.htm");                  // Material Selection
            webPages.Add("HID_RRX_APPLY_MATERIAL_TYPE", @"ApplyMaterialType.htm");                 // Apply Material Type

            webPages.Add("HID_RRX_CALCULATION_OPTIONS", @"CalculationOptions.htm");                // Calculation Options
            webPages.Add("HID_RRX_CALCULATION_TYPE", @"CalculationType.htm");                      // Calculation Type
            webPages.Add("HID_RRX_CALCULATION_TYPE_RESULTS", @"CalculationTypeResults.htm");       // Calculation Type Results
            webPages.Add("HID_RRX_CALCULATION_TYPE_RESULTS_PREVIEW", @"CalculationTypeResultsPreview.htm"); // Calculation Type Results Preview
            webPages.Add("HID_RRX_CALCULATION_TYPE_ROOM_SELECTION", @"CalculationTypeRoomSelection.htm"); // Calculation Type Room Selection

            webPages.Add("HID_RRX_MATERIAL_TYPE", @"MaterialType.htm");                            // Material Types

            webPages.Add("HID_RRX_SURFACE_SUBAREA", @"SurfaceSubarea.htm");                        // Surface Area and Mindmap

            // Reset Defaults
            webPages.Add("HID_RRX_CHANGE_STANDARD", @"ChangeStandard.htm");

        }
        /// <summary>
        /// Run the help file given the helpPage argument
        /// </summary>
        /// <param name="helpPage"></param>
        public virtual void runHelp(string helpPage) {
            // First get the name of the CHM help file
            if (helpFile == null)
            {
                // The file name is read from resources only on the first call and then cached, so
                // a later change of resource culture does not affect it.
                RrxResourceManager rm = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                helpFile = rm.getString("Help_FileName");
            }
            // Path to the installed application chm
            String appInstallPath = RrxUtilDb.getRevitExtendedApplicationPath();
            appInstallPath = appInstallPath.ToLower();
            // Two levels up from the install path: for "c:\a\b\app.dll", GetParent gives "c:\a\b"
            // and Parent gives "c:\a", so the file is read from "c:\a\Help\<name>".
            System.IO.DirectoryInfo d = System.IO.Directory.GetParent(appInstallPath);
            d = d.Parent;

            // Open the extracted application help file
            String chm = d.FullName + "\\Help\\" + helpFile;
            // An unknown topic identifier opens nothing and reports nothing.
            if (webPages.ContainsKey(helpPage)) {
                // With no parent control, the help viewer is not tied to any open form.
                Help.ShowHelp(null, chm, webPages[helpPage]);
            }
        }
    }
}
