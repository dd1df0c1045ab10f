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

        /// <summary>
        /// Places an empty room group under the next free name and number, as the manager's
        /// createEmptyRoomGroup does, and keeps that name and number as the last used.
        /// </summary>
        public override Result run()
        {
            Jalranix.DrxDataManagers.DrxRoomGroupManager manager = Jalranix.DrxDataManagers.DrxRoomGroupManager.instance();
            Jalranix.DrxData.DrxRoomGroupData roomGroupData = new Jalranix.DrxData.DrxRoomGroupData();
            manager.getNextAvailableRoomGroupNameAndNumber(roomGroupData);
            Element roomGroup = null;
            if (manager.createEmptyRoomGroup(roomGroupData, ref roomGroup) != ResultStatus.kOk)
                return Result.Failed;
            manager.saveLastUsedRoomGroupNameAndNumber(roomGroupData, false);
            return Result.Succeeded;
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
