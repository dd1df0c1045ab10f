/*
 * Revit external command for editing room assignment types. Execute hands the command data to the
 * shared init of DrxExternalCommand under the area calculation project. run shows the room
 * assignment type dialog. name takes the transaction name from the string resources, and
 * externalApplication ties the command to the area calculation application. A separate
 * availability class decides when the command can be used.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class DrxRoomAssignmentsEditCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxRoomAssignmentsEditCmd()
        {
            this.mCommand = Commands.kAreabook_RoomAssignmentsEdit;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        /// <summary>
        /// Opens the room assignment types dialog; any result other than Cancel counts as success.
        /// </summary>
        public override Result run()
        {
            using (DrxUiDialogPropertiesRoomAssignmentType dialog = new DrxUiDialogPropertiesRoomAssignmentType(DrxPrompt.mDefaultData))
            {
                return (System.Windows.Forms.DialogResult.Cancel != dialog.showDialog()) ? Result.Succeeded : Result.Cancelled;
            }
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandEditRoomAssignments");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    public class DrxRoomAssignmentsEditCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            // Any non-null category set enables the command, whether the selection is empty or
            // holds any categories; only a null set or a null application disables it.
            if (selectedCategories != null)
                return true;

            return false;
        }
    }
}
