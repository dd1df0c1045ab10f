/*
 * Defines a Revit external command that builds a room group from picked rooms, and an availability
 * check that requires an empty selection. run gets the picked elements and keeps only rooms with a
 * location point, summing those points. It has the shared room group manager create an empty group
 * and places it at the average of the points. It then adds the rooms, computes room data and group
 * data, and writes the data to the group. The name and number are recorded as last used only after
 * every step succeeds.
 */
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
        /// Groups the rooms the user picks under the next free name and number: the group's tag
        /// is placed amid the rooms with a leader to each, their areas computed into it, and the
        /// number is kept as the last used.
        /// </summary>
        public override Result run()
        {
            Autodesk.Revit.UI.Selection.Selection selection = Jalranix.DrxUtils.DrxContext.currentContext().uiDocument().Selection;
            System.Collections.Generic.IList<Reference> picked;
            try
            {
                // The rooms filter limits what can be picked. Cancelling the pick throws
                // OperationCanceledException, which ends the command as cancelled.
                picked = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new DrxRoomsElementsFilter());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            Document document = Jalranix.DrxUtils.DrxContext.currentContext().document();
            using (ElementArray rooms = new ElementArray())
            {
                XYZ center = XYZ.Zero;
                foreach (Reference reference in picked)
                {
                    Element room = document.GetElement(reference);
                    // A picked room tag is replaced by the room it tags.
                    if (room is Autodesk.Revit.DB.Architecture.RoomTag tag)
                        room = tag.Room;
                    // This skips tags with no room and rooms without a LocationPoint. Each
                    // appended room therefore adds exactly one point to center, which keeps the
                    // average below matched to rooms.Size.
                    if (!(room?.Location is LocationPoint point))
                        continue;
                    rooms.Append(room);
                    center = center + point.Point;
                }
                // If no picked element gave a placed room, no group is created and the command
                // counts as cancelled. This also keeps the division below from dividing by zero.
                if (rooms.Size == 0)
                    return Result.Cancelled;

                Jalranix.DrxDataManagers.DrxRoomGroupManager manager = Jalranix.DrxDataManagers.DrxRoomGroupManager.instance();
                Jalranix.DrxData.DrxRoomGroupData roomGroupData = new Jalranix.DrxData.DrxRoomGroupData();
                // roomGroupData receives the next free name and number before creation, so the new
                // group is made with them.
                manager.getNextAvailableRoomGroupNameAndNumber(roomGroupData);
                Element roomGroup = null;
                if (manager.createEmptyRoomGroup(roomGroupData, ref roomGroup) != ResultStatus.kOk)
                    return Result.Failed;
                // The group moves by the difference between the average room point and its own
                // point. For example, rooms at (0,0,0) and (10,4,0) give center (10,4,0); divided
                // by 2 that is (5,2,0), and a group created at (1,1,0) moves by (4,1,0).
                roomGroup.Location.Move(center / rooms.Size - (roomGroup.Location as LocationPoint).Point);
                foreach (Element room in rooms)
                    manager.addElemToRoomGroup(room, roomGroup);
                // Room data is computed first, for the rooms of this group only, with the
                // unfinished-living-real calculation type; group data is computed after it.
                using (Jalranix.DrxData.DrxAreaCalculationContext context = new Jalranix.DrxData.DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    Jalranix.DrxDataManagers.DrxRoomManager.instance().computeRoomDatas(context, rooms);
                manager.computeRoomGroupDatas();
                // On failure the group element created above stays, and the last used name and
                // number is not saved.
                if (manager.setRoomGroupData(roomGroup, roomGroupData) != ResultStatus.kOk)
                    return Result.Failed;
                manager.saveLastUsedRoomGroupNameAndNumber(roomGroupData, false);
            }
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
        /// <summary>
        /// A null application or a null category set disables the command, and so does any selected
        /// category.
        /// </summary>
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
