using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
    /// <summary>
    /// Adds a room group through the base command flow.
    /// </summary>
    [RegenerationAttribute(RegenerationOption.Manual)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class DrxRoomGroupAddCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxRoomGroupAddCmd()
        {
            this.mCommand = Commands.kAreabook_RoomGroupAdd;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandAddRoomGroup");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    /// <summary>
    /// Enabled only when nothing is selected.
    /// </summary>
    public class DrxRoomGroupAddCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

            if (!selectedCategories.IsEmpty)
                return false;

            return true;
        }
    }
}
