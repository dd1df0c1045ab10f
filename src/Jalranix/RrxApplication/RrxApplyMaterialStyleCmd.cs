/*
 * Revit external command that opens the room material style selection dialog, plus an availability
 * class that enables it only when nothing is selected. Execute hands the call to the base class
 * with the room-book project. run fills a style array with the materials manager's styles in the
 * selection status, shows the dialog and disposes both when it closes. The name and
 * externalApplication overrides give the localized transaction name and the room-book application.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Jalranix.RrxUi;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Autodesk.Revit.UI;
using System.Security;

namespace Jalranix.RrxApplication
{
    /************************************************************************************/
    /// <summary>Command to select room material style (main used by food & placement)</summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RrxApplyMaterialStyleCmd : RrxExternalCommand, IExternalCommand
    {
        /// <summary>
        /// Revit entry point. It does no work itself and passes the command data, message and
        /// selected elements to the base class's init with the room-book project identifier.
        /// </summary>
        public virtual Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            return base.init(RrxEnums.Projects.kRoomBook, commandData, ref message, elements);
        }

        /*****************************************************************************************/
        public override Autodesk.Revit.UI.Result run()
        {
            // The dialog and the style array are both disposable and sit in using blocks, so they
            // are released on every return path, including a cancelled dialog.
            using (Jalranix.RrxUi.RrxUiDialogRoomMaterialStyleSelection pDlg = new Jalranix.RrxUi.RrxUiDialogRoomMaterialStyleSelection(Jalranix.RrxUi.RrxPrompt.mDefaultData))
            {
                using (RrxRoomMaterialStyleDataArray pArray = new RrxRoomMaterialStyleDataArray())
                {
                    // Fills pArray in place with the styles whose status is material style
                    // selection; the last argument is passed as null.
                    RrxMaterialsManager.instance().getAllRoomMaterialStyleData(pArray, RrxRoomMaterialStyleData.EStatus.kMaterialStyleSelection, null);
                    pDlg.Data = pArray;
                    // The property the user can pick in the dialog is the localized material type
                    // name string.
                    pDlg.PropertySelectable = RrxUiStringResources.getString((RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName));
                    // Any dialog result other than Cancel counts as success, so Revit sees
                    // Cancelled only when the user cancels.
                    return ((pDlg.showDialog() != System.Windows.Forms.DialogResult.Cancel) ? Autodesk.Revit.UI.Result.Succeeded : Autodesk.Revit.UI.Result.Cancelled);
                }
            }
        }

        /*****************************************************************************************/
        public override string name()
        {
            // The transaction name is looked up by its resource key, so it follows the UI
            // language.
            return RrxUi.RrxUiCmnStringResources.getTransactionName("TransactionRoombookCommandApplyMaterialType");
        }

        /*****************************************************************************************/
        public override RrxApplication.RrxExternalApplication externalApplication()
        {
            return (RrxRoomBookInternationalApp.getApplication());
        }
    }

    /*****************************************************************************************/
    /// <summary>Used to check whether the command is available or not</summary>
    public class RrxApplyMaterialStyleCmdAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// The bool return is marshalled as a single byte for the caller.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            // A missing application or category set disables the command instead of throwing.
            if (applicationData == null)
            {
                return false;
            }
            if (selectedCategories == null)
            {
                return false;
            }
            return selectedCategories.IsEmpty;  // Available only when nothing is selected
        }
    }
}
