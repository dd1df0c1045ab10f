/*
 * Defines a Revit external command that switches area tag visibility through the shared area tag
 * manager, and the availability check for it. Execute passes the command data to the base init
 * under the area calculation project. run does the toggle, and name and externalApplication supply
 * the transaction name resource and the owning application.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxApplication
{
    /// <summary>
    /// Uses the msEditRoomAssignments command id, but run is overridden to toggle area tag
    /// visibility instead.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class DrxAreaToggleIDsCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxAreaToggleIDsCmd()
        {
            // This sets the same command id as DrxRoomAssignmentsEditCmd's constructor.
            this.mCommand = Commands.kAreabook_RoomAssignmentsEdit;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        /// <summary>
        /// Flips tag visibility and always reports success.
        /// </summary>
        public override Result run()
        {
            DrxAreaTagManager at = DrxAreaTagManager.instance();

            // The manager's return is not examined here.
            at.toggleHide();

            return Result.Succeeded;
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandToggleIDs");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    /// <summary>
    /// Enabled whenever a category set is supplied.
    /// </summary>
    public class DrxAreaToggleIDsCmdAvailability : IExternalCommandAvailability
    {
        /// <summary>
        /// A null application disables the command; otherwise only a null category set does, so an
        /// empty set enables it.
        /// </summary>
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories != null)
                return true;

            return false;
        }
    }
}
