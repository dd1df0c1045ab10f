/*
 * Registers a "Test GIM" ribbon button and runs a Revit command that shows the room space settings
 * dialog. On OK it runs the closed-shell room algorithm in a progress dialog. Execute hands every
 * call to the base class init with the RoomBook project, and run is the override that does the
 * work. The settings object is a session-wide singleton, so choices made in the dialog carry over
 * to later runs.
 */
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows;
using System.Reflection;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;

using Jalranix.RrxApplication;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;

namespace Jalranix.RrxApplication
{
    [Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class RrxTestCmd : RrxExternalCommand, IExternalCommand
    {
        #region Static methods

        public static void addButton(string strDll, RibbonPanel panel)
        {
            // If either argument is null, no button is added and nothing is reported.
            if (strDll == null || panel == null)
                return;
            RrxResourceManager res = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational, Assembly.GetExecutingAssembly());
            // Revit loads the command from the strDll assembly by this full type name, so a rename
            // of the class or namespace must change this string too.
            PushButtonData buttonData = new PushButtonData
            (
                "Test GIM",
                "Test GIM",
                strDll,
                "Jalranix.RrxApplication.RrxTestCmd"
            );
            if (buttonData != null)
            {
                buttonData.ToolTip = "Test <Tip>";
                // If the resource manager cannot be found, the button is still added, only without
                // an icon.
                if (res != null)
                    buttonData.Image = res.getBitmap("Ribbon_Calculate_Small");
                buttonData.LongDescription = "Test";
                panel.AddItem(buttonData);
            }
        }
        #endregion

        #region from IExternalCommand
        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The return value of init is passed straight back to Revit as the command's result.
            return init(Projects.kRoomBook, commandData, ref message, elements);
        }
        #endregion




        #region Command overrides

        /// called from execute when the application is ready
        public override Result run()
        {
            // Shows the settings dialog. The calculation runs only on OK; any other answer returns
            // Cancelled.
            using (RrxDialogSimpleData Dlg = new RrxDialogSimpleData())
            {
                // The singleton is handed to the dialog, so the values set there stay for the rest
                // of the session.
                RrxRoomSpaceSettingsData data = RrxRoomSpaceSettingsData.instance();
                if (data != null)
                {
                    Dlg.Data = data;
                    if (Dlg.showDialog() == DialogResult.OK)
                    {
                        // The calculation runs inside a progress dialog. The command reports
                        // Succeeded once that dialog closes, whatever the calculation returned.
                        RrxAlgorithm algorithm = new RrxAlgorithmRoomClosedShell();
                        if (algorithm != null)
                        {
                            RrxUiProgressTaskDialog dialog = new RrxUiProgressTaskDialog("Get room air space", "Get room air space", "", algorithm);
                            if (dialog != null)
                                dialog.ShowDialog();
                        }
                        return Result.Succeeded;
                    }
                }
                return Result.Cancelled;
            }
        }
        /// command name shown in the tool bars
        public override string name()
        {
            // This is the same text as the ribbon button label in addButton.
            return "Test GIM";
        }
        public override RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
        #endregion

    }
}
