/*
 * Revit external command that shows the room calculation options dialog, plus an availability
 * class with the same nothing-selected rule as the material style command. Execute passes control
 * to the base class init for the room-book project. run gives the dialog the calculation manager
 * singleton's CalculationOptions and disposes the dialog when it closes. It maps Cancel to
 * Cancelled and any other result to Succeeded.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Jalranix.RrxUi;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using System.Security;

namespace Jalranix.RrxApplication
{
    /*****************************************************************************************/
    /// <summary>Command to edit the room calculation options.</summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RrxCalculationOptionsCmd : RrxExternalCommand, IExternalCommand
    {
        /// <summary>
        /// Revit entry point: forwards the command data, message and elements to base.init with the
        /// room-book project identifier.
        /// </summary>
        public virtual Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            return base.init(RrxEnums.Projects.kRoomBook, commandData, ref message, elements);
        }
        public override Autodesk.Revit.UI.Result run()
        {
            // The using block disposes the dialog on both the confirm and the cancel path.
            using (RrxUi.RrxUiRoomCalcOpt pDlg = new RrxUi.RrxUiRoomCalcOpt(RrxUi.RrxPrompt.mDefaultData))
            {
                // The dialog's data is the CalculationOptions of the calculation manager
                // singleton, the same manager the calculation algorithms query.
                pDlg.Data = RrxRoomQuantityCalculationManager.instance().CalculationOptions;
                // Only Cancel is reported as Cancelled; every other dialog result is reported as
                // Succeeded.
                return ((pDlg.showDialog() != System.Windows.Forms.DialogResult.Cancel) ? Autodesk.Revit.UI.Result.Succeeded : Autodesk.Revit.UI.Result.Cancelled);
            }
        }

        /*****************************************************************************************/
        public override string name()
        {
            // The transaction name comes from the string resources by key, so it is localized.
            return RrxUi.RrxUiCmnStringResources.getTransactionName("TransactionRoombookOptions");
        }

        /*****************************************************************************************/
        public override RrxApplication.RrxExternalApplication externalApplication()
        {
            return RrxRoomBookInternationalApp.getApplication();
        }
    }

    /*****************************************************************************************/
    /// <summary>Used to check whether the command is available or not</summary>
    public class RrxCalculationOptionsCmdAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// The bool return is marshalled as a single byte.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            // A missing application or category set disables the command; otherwise it is enabled
            // only for an empty selection.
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
