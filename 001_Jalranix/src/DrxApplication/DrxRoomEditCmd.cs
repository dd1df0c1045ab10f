using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
    /// <summary>
    /// Edits a room through the base command flow for msEditRoom.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class DrxRoomEditCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxRoomEditCmd()
        {
            this.mCommand = Commands.kAreabook_RoomEdit;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandEditRoom");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    /// <summary>
    /// Enabled with no selection, or when the selection contains at least one room.
    /// </summary>
    public class DrxRoomEditCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

            // An empty selection still enables the command.
            if (selectedCategories.IsEmpty)
                return true;

            foreach (Category category in selectedCategories)
            {
                // One room among other categories is enough.
                if (category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms)
                    return true;
            }

            return false;
        }
    }
}
