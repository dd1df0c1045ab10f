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

        /// <summary>
        /// The floor area tag's location is picked first and the floor area made there; the floor
        /// area dialog then edits its floor data, which the floor area algorithm computes; on OK
        /// the floor data is written to that tag. A cancelled pick cancels the command, a
        /// cancelled dialog takes the tag away again.
        /// </summary>
        public override Result run()
        {
            XYZ location = null;
            try
            {
                location = Jalranix.DrxUtils.DrxContext.currentContext().uiDocument().Selection.PickPoint();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            // The floor area algorithms compute the manager's floor data, which the dialog edits.
            Jalranix.DrxData.DrxFloorData floorData = Jalranix.DrxDataManagers.DrxFloorManager.instance().FloorAreaData;
            Element floorArea = null;
            if (Jalranix.DrxDataManagers.DrxFloorManager.instance().createFloorArea(location, floorData, ref floorArea, null) != ResultStatus.kOk)
                return Result.Failed;
            using (DrxUiFloorArea dialog = new DrxUiFloorArea(location.ToString(), DrxPrompt.mDefaultData))
            {
                dialog.FloorData = floorData;
                if (dialog.showDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    Jalranix.DrxUtils.DrxUtil.deleteElement(floorArea, false);
                    return Result.Cancelled;
                }
            }
            // The floor data as the dialog left it goes to the tag.
            using (Jalranix.DrxData.DrxPersistencyContext context = new Jalranix.DrxData.DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                context.Element = floorArea;
                return (floorData.setParameters(context) == ResultStatus.kOk) ? Result.Succeeded : Result.Failed;
            }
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
