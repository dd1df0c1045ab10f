using System;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.DrxUi;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;


namespace Jalranix.DrxApplication
{
    [RegenerationAttribute(RegenerationOption.Manual)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class DrxRoomGroupEditCmd : DrxExternalCommand, IExternalCommand
    {
        public DrxRoomGroupEditCmd()
        {
            this.mCommand = Commands.kAreabook_RoomGroupEdit;
        }

        public virtual Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return base.init(Projects.kAreaCalculation, commandData, ref message, elements);
        }

        public override string name()
        {
            return DrxUiCmnStringResources.getTransactionName("TransactionAreaCalculationCommandEditRoomGroup");
        }

        public override DrxExternalApplication externalApplication()
        {
            return DrxAreaCalculationApp.getApplication();
        }

        /// <summary>
        /// Recomputes the rooms of a group and walks nested groups recursively. Non-room members
        /// are treated as subgroups. A null group or member list returns msSucceeded.
        /// </summary>
        private ResultStatus _updateGroupTag(Autodesk.Revit.DB.Element roomGroup, DrxRoomGroupData roomGroupData)
        {
            ResultStatus returnStatus = ResultStatus.kOk;

            using (ElementArray roomsToCompute = new ElementArray())
            {
                if (roomGroupData == null)
                    return returnStatus;

                if (roomGroupData.Elements == null)
                    return returnStatus;

                DrxRoomGroupData roomGroupData2 = null;
                foreach (Autodesk.Revit.DB.Element room in roomGroupData.Elements)
                {
                    if (room == null) continue;

                    Room rm = room as Room;
                    if (rm != null)
                        roomsToCompute.Append(rm);
                    else
                    {
                        // The status of the lookup is ignored. roomGroupData2 is shared across
                        // iterations, so a failed lookup can reuse the previous subgroup's data.
                        ResultStatus rs = DrxRoomGroupManager.instance().getRoomGroupData(room, ref roomGroupData2);

                        // The status from a subgroup is overwritten by the later computeRoomDatas
                        // result.
                        returnStatus = _updateGroupTag(room, roomGroupData2);
                    }

                }

                // Runs even when roomsToCompute is empty. Heights under the roof are refreshed for
                // the current usage.
                using (DrxAreaCalculationContext drxC = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                {
                    drxC.CalculationUsage = CalculationUsage.kForAreaCalculation;
                    drxC.UpdateHeightUnderRoof = YesNo.kYes;

                    returnStatus = DrxRoomManager.instance().computeRoomDatas(drxC, roomsToCompute);
                }
            }

            return returnStatus;
        }
        
    }

    /// <summary>
    /// Enabled only when nothing is selected.
    /// </summary>
    public class DrxRoomGroupEditCmdAvailability : IExternalCommandAvailability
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
