/*
 * Revit external command that changes a room group's membership by picking. run takes one room
 * group element, then any number of rooms, room tags and room groups, and toggles each of them in
 * or out of the group through DrxRoomGroupManager. Next, _updateGroupTag recomputes the areas of
 * the rooms in the group and, recursively, in its subgroups. The manager then recomputes the room
 * group data, and the group and the groups that getRoomGroupParents returns get their data written
 * again. The command is offered only when nothing is selected.
 */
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

        /// <summary>
        /// The user picks a room group's tag, then the rooms and room groups to put into it or, when
        /// they are in it already, to take out of it; the group's areas are computed again and its
        /// tag and those of the groups holding it are brought up to date.
        /// </summary>
        public override Result run()
        {
            Autodesk.Revit.UI.Selection.Selection selection = Jalranix.DrxUtils.DrxContext.currentContext().uiDocument().Selection;
            Document document = Jalranix.DrxUtils.DrxContext.currentContext().document();
            DrxRoomGroupManager manager = DrxRoomGroupManager.instance();
            Element roomGroup;
            System.Collections.Generic.IList<Reference> picked;
            try
            {
                // The first pick is limited to room group elements by DrxRoomGroupsElementsFilter;
                // cancelling either pick ends the command as Cancelled before anything is changed.
                roomGroup = document.GetElement(selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DrxRoomGroupsElementsFilter()));
                picked = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new DrxRoomsAndRoomGroupsElementsFilter());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            DrxRoomGroupData roomGroupData = null;
            // The group's data is read before membership changes, and the same object is later
            // passed to setRoomGroupData and _updateGroupTag.
            if (manager.getRoomGroupData(roomGroup, ref roomGroupData) != ResultStatus.kOk)
                return Result.Failed;
            foreach (Reference reference in picked)
            {
                Element elem = document.GetElement(reference);
                // A picked room tag stands for its room, so picking the tag or the room has the
                // same effect; a tag with no room gives null and is skipped.
                if (elem is RoomTag tag)
                    elem = tag.Room;
                // The group itself is skipped so it is never added to itself; picking both a room
                // and its tag toggles that room twice, which leaves its membership as it was.
                if (elem == null || elem.Id == roomGroup.Id)
                    continue;
                if (manager.isElemInsideRoomGroup(elem, roomGroup) == YesNo.kYes)
                    manager.removeElemFromRoomGroup(elem, roomGroup);
                else
                    manager.addElemToRoomGroup(elem, roomGroup);
            }
            // setRoomGroupData takes the members as the cache holds them now; their areas and the
            // group's are computed, then the group's tag and those of the groups holding it show
            // them.
            if (manager.setRoomGroupData(roomGroup, roomGroupData) != ResultStatus.kOk || _updateGroupTag(roomGroup, roomGroupData) != ResultStatus.kOk)
                return Result.Failed;
            // The group data is recomputed after _updateGroupTag has refreshed the member rooms'
            // areas, and it is written to the group again so the group's tag shows the recomputed
            // values.
            manager.computeRoomGroupDatas();
            manager.setRoomGroupData(roomGroup, roomGroupData);
            using (DrxUtils.DrxArray parents = new DrxUtils.DrxArray())
            {
                // Parents are collected into a DrxArray that is disposed at the end of the using
                // block; entries that are not DrxRoomGroupData or have no element are passed over.
                manager.getRoomGroupParents(roomGroup, parents);
                for (int i = 0; i < parents.size(); i++)
                {
                    DrxRoomGroupData parent = parents.getAt(i) as DrxRoomGroupData;
                    if (parent?.Element != null)
                        manager.setRoomGroupData(parent.Element, parent);
                }
            }
            return Result.Succeeded;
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
        /// Recomputes the room data of a group's direct room members in one computeRoomDatas call
        /// per group level. Members that are not rooms are treated as subgroups: their data is
        /// fetched and handled by a recursive call first. A null group data or element list counts
        /// as success with nothing computed.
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
                        ResultStatus rs = DrxRoomGroupManager.instance().getRoomGroupData(room, ref roomGroupData2);

                        // A failing status from a subgroup is kept over the later computeRoomDatas
                        // result.
                        ResultStatus subStatus = _updateGroupTag(room, roomGroupData2);
                        // When several subgroups fail, the last one's status wins; for example,
                        // kFail followed by kInvalidInput reports kInvalidInput.
                        if (subStatus != ResultStatus.kOk)
                            returnStatus = subStatus;
                    }

                }

                // The rooms are computed with the unfinished living real calculation type, for
                // area calculation use, and heights under the roof are updated too; an empty
                // roomsToCompute is still passed.
                using (DrxAreaCalculationContext drxC = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                {
                    drxC.CalculationUsage = CalculationUsage.kForAreaCalculation;
                    drxC.UpdateHeightUnderRoof = YesNo.kYes;

                    ResultStatus computeStatus = DrxRoomManager.instance().computeRoomDatas(drxC, roomsToCompute);
                    if (returnStatus == ResultStatus.kOk)
                        returnStatus = computeStatus;
                }
            }

            return returnStatus;
        }
        
    }

    public class DrxRoomGroupEditCmdAvailability : IExternalCommandAvailability
    {
        public virtual Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData == null)
                return false;

            if (selectedCategories == null)
                return false;

            // Available only when nothing is selected, because run gathers its elements by
            // picking; any selection disables the command.
            if (!selectedCategories.IsEmpty)
                return false;

            return true;
        }
    }
}
