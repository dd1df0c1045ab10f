using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxEnums;

namespace Jalranix.DrxApplication
{
    /// <summary>
    /// Adds a floor area; all work goes through the base init under the building-area project.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class DrxFloorAreaAddCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxFloorAreaAddCmd()
        {
            this.mCommand = Commands.kAreabook_FloorAreaAdd;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandFloorArea");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }
    }

    /// <summary>
    /// Enabled only when nothing is selected.
    /// </summary>
    public class DrxFloorAreaAddCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

            // Any selected category disables the command.
            if (!selectedCategories.IsEmpty)
                return false;

            return true;
        }
    }
}
