/*
 * Manages rooms through a shared instance that setInstanceBase can replace with a derived manager.
 * It collects placed rooms that are not in a group and reports whether grouped rooms were skipped.
 * It also sorts rooms into states from their area, perimeter and boundary segments, and maps those
 * states to resource strings. A list of element ids with a dirty flag forms the representation
 * cache. isRepresentationLineOrPartOfRepresentationGroup calls the virtual
 * updateRepresentationCache first while the flag is set, and reset empties the list and sets the
 * flag again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxParameters;
using System.Collections;


namespace Jalranix.DrxDataManagers
{
    // Manages the rooms of the project.
    public partial class DrxRoomManagerBase : DrxIContourDetection
    {
        /// <summary>
        /// Backing field for instanceBase; a non-null argument to setInstanceBase replaces it.
        /// </summary>
        private static DrxRoomManagerBase mpManager = null;
        public DrxRoomManagerBase() { }

        public static DrxRoomManagerBase instanceBase()
        {
            if (mpManager == null)
            {
                mpManager = new DrxRoomManagerBase();
            }
            return mpManager;
        }

        public static void setInstanceBase(DrxRoomManagerBase mgr)
        {
            if (mgr != null)
            {
                mpManager = mgr;
            }
        }

        static public double getRoomHeight(Room room)
        {
            return DrxUtil.getRoomHeight(room);
        }

        // Must be called when room element has changed.
        public void reset()
        {
            // Setting the flag makes the next representation lookup call updateRepresentationCache
            // before it reads the emptied list.
            mRepresentationCacheOfLinesAndGroups.Clear();
            mbRepresentationCacheOfLinesAndGroupsIsDirty = true;
        }
        // Gets all rooms inside project.
        public ResultStatus getAllRoomsInProject(ElementArray elements)
        {
            using (DrxElementIdArray rooms = new DrxElementIdArray())
            {
                // A null output array yields kFail before any rooms are read.
                if (elements == null)
                    return ResultStatus.kFail;

                int nRoomsInGroup = 0;

                Group group = null;

                // Get all rooms inside project
                DrxCacheManager.getElementsByCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Rooms, true, false, rooms);

                // Cleared first, so the array holds only the rooms found by this call.
                elements.Clear();
                foreach (Autodesk.Revit.DB.Element el in rooms)
                {
                    Room ro = el as Room;
                    if (ro == null)
                        continue;
                    // Unplaced rooms, which have no Location, are skipped without being counted as
                    // grouped.
                    if (ro.Location == null)
                        continue;

                    // Rooms inside a group are only counted. The count decides which status is
                    // returned below.
                    if (DrxUtil.getGroup(ro, ref group) == ResultStatus.kOk && group != null)
                    {
                        ++nRoomsInGroup;
                        continue;
                    }

                    elements.Append(ro);
                }

                // Example: three placed rooms, all grouped, gives kAllRoomsInProjectAreGrouped.
                // Two ungrouped and one grouped gives kSomeRoomsInProjectAreGrouped. No placed
                // rooms at all gives kNoRoomsInProject.
                if (elements.Size == 0)
                {
                    if (nRoomsInGroup == 0)
                        return ResultStatus.kNoRoomsInProject;

                    return ResultStatus.kAllRoomsInProjectAreGrouped;
                }

                if (nRoomsInGroup > 0)
                {
                    return ResultStatus.kSomeRoomsInProjectAreGrouped;
                }

                return ResultStatus.kOk;
            }
        }

        // Gets the number of rooms that are not deleted.
        public int countNotDeletedRooms(ElementArray elements)
        {
            int count = 0;

            // Elements that are not rooms cast to null and are rejected by isRoomNotDeleted, so
            // they are not counted.
            foreach (Element el in elements)
            {
                Room room = el as Room;
                if (!isRoomNotDeleted(room))
                {
                    continue;
                }

                ++count;
            }
            return count;
        }

        // Determines whether the room is deleted.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRoomNotDeleted(Room room)
        {
            if (room == null)
                return false;

            Group group = null;
            DrxUtil.getGroup(room, ref group);

            if (room.Location != null && group == null)
                return true;

            return false;
        }

        #region ISubRoomIdentifications

        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool isRepresentationLineOrPartOfRepresentationGroup(Element el)
        {
            Group group = null;

            if (mbRepresentationCacheOfLinesAndGroupsIsDirty)
            {
                updateRepresentationCache();
            }

            if (mRepresentationCacheOfLinesAndGroups.Contains(el.Id))
                return true;

            group = null;
            // The group variable is reset just before the call, so a group left from an earlier
            // step cannot be matched.
            DrxUtil.getGroup(el, ref group);

            if (group == null)
                return false;

            return mRepresentationCacheOfLinesAndGroups.Contains(group.Id);
        }

        /// <summary>
        /// Only marks the cache. The rebuild happens on the next call to
        /// isRepresentationLineOrPartOfRepresentationGroup.
        /// </summary>
        public void setRepresentationCacheOfLinesAndGroupsAsDirty()
        {
            mbRepresentationCacheOfLinesAndGroupsIsDirty = true;
        }

        // Determines whether a room or a room group to be marked as representation.
        virtual public ResultStatus updateRepresentationCache()
        {
            mbRepresentationCacheOfLinesAndGroupsIsDirty = false;

            return ResultStatus.kOk;
        }

        public void addToRepresentationCacheOfLinesAndGroups(ElementId elId)
        {
            // Duplicates are kept in the list; Contains still finds the id.
            mRepresentationCacheOfLinesAndGroups.Add(elId);
        }

        #endregion

        // Sets an empty string for parameter "SubAreaNumberName" of selected sub-room.
        public ResultStatus setSubRoomDataParameters(Element elem, ref string sName)
        {
            DrxResourceManager pResource = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
            if (elem == null)
                return ResultStatus.kFail;

            if (pResource == null)
                return ResultStatus.kFail;

            if (sName == null)
                return ResultStatus.kFail;

            return DrxParametersManager.instance().setParameter(elem, pResource.getString("ParamSubRoomTagName"), sName);
        }

        // Returns the current state of a room, whether it is valid, invalid, or just a duplicate.
        virtual public RoomState getRoomState(Room room)
        {
            if (room == null)
                return RoomState.kInvalid;

            RoomState state;
            if (room.Location == null)
            {
                state = RoomState.kNotPlaced;
            }
            else
            {
                state = RoomState.kValid;

                // Get the parameters of the room to test if the room is valid or not.
                Autodesk.Revit.DB.Parameter par = room.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_AREA);
                if (par == null)
                    return RoomState.kInvalid;

                // Only a zero area leads to the perimeter and boundary checks.
                if (DrxUtilDb.compare(par.AsDouble(), 0.0) == CompareStatus.kEquals)
                {

                    par = room.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_PERIMETER);
                    if (par == null)
                        return RoomState.kInvalid;

                    if (DrxUtilDb.compare(par.AsDouble(), 0.0) == CompareStatus.kEquals)
                    {
                        // A room with no area and perimeter is most likely a temporary or a redundant room.
                        SpatialElementBoundaryOptions opt = DrxGeometryUtils.getSpatialElementBoundaryOptions();
                        if (opt == null)
                            return RoomState.kInvalid;

                        IList<IList<Autodesk.Revit.DB.BoundarySegment>> aBoundSegment = room.GetBoundarySegments(opt);

                        // Example: a room with zero area and perimeter that still returns one
                        // boundary loop is reported as kRedundant.
                        if (aBoundSegment != null && aBoundSegment.Count > 0)
                        {
                            state = RoomState.kRedundant;
                        }
                        else
                        {
                            state = RoomState.kNotEnclosed;
                        }
                    }
                }
            }

            return state;
        }

        // Gets the current area calculation standard for details see AreaCalculationStandard.
        virtual public AreaCalculationStandard getCurrentAreaCalculationStandard()
        {
            return AreaCalculationStandard.kInvalid;
        }

        /// <summary>
        /// Only kNotEnclosed and kRedundant map to resource strings, and kValid maps to an empty
        /// string. Every other state, and a missing resource manager, gives null. This uses the
        /// kDrxBase manager, not the project one.
        /// </summary>
        public static string getRoomStateName(RoomState state)
        {
            string sRoomStateName;
            DrxResourceManager pResource = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            sRoomStateName = null;

            if (pResource == null)
                return null;

            if (state == RoomState.kNotEnclosed)
                sRoomStateName = pResource.getString("StrRoomNotEnclosed");

            else if (state == RoomState.kRedundant)
                sRoomStateName = pResource.getString("StrRedundant");

            else if (state == RoomState.kValid)
                sRoomStateName = string.Empty;

            return sRoomStateName;
        }

        // Gets settings for DIN/CIB dialog or help dialog from Jalranix_DrxData.kOptions data with id parameter kDuplicateAreaCalcStdDlg regardless of id description "Options".
        public ResultStatus getAreaCalculationParameters(ref YesNo firstTimeExecuted, ref int nCurrentStandard, ref EDIN277_2016Status DIN277_2016Status)
        {
            using (DrxPersistencyContext context = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                using (DrxOptionsData options = new DrxOptionsData())
                {
                    double VolRoomCeilHt = 0.0;
                    bool walls_to_be_placed = false;

                    int tolerance = 0;

                    using (DrxLevelPlanViewData vd = new DrxLevelPlanViewData())
                    {
                        string sName = null;

                        // Defaults are set before the call, so an output the call does not assign
                        // keeps kNone or kNotActivated.
                        firstTimeExecuted = YesNo.kNone;

                        DIN277_2016Status = EDIN277_2016Status.kNotActivated;

                        // Selects the stored options parameter that the read below targets.
                        options.Parameter = Parameters.kParACIAreaCalculationOptions;

                        ResultStatus resStatus = getAreaCalculationOptionsDataParameters(context, options, ref VolRoomCeilHt, ref VolRoomCeilHt, ref walls_to_be_placed,
                                                                                            vd, ref tolerance, ref tolerance, ref tolerance, ref sName, ref firstTimeExecuted,
                                                                                            ref walls_to_be_placed, ref DIN277_2016Status);
                        // Taken from options whatever resStatus is, so a failed read still sets
                        // nCurrentStandard.
                        nCurrentStandard = options.CurrentStandard;

                        return resStatus;
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Setting it to true forces a rebuild on the next representation lookup, the same as
        /// setRepresentationCacheOfLinesAndGroupsAsDirty.
        /// </summary>
        public bool RepresentationCacheOfLinesAndGroupsIsDirty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbRepresentationCacheOfLinesAndGroupsIsDirty; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbRepresentationCacheOfLinesAndGroupsIsDirty = value; }
        }

        #endregion Properties
        //---: members

        private bool mbRepresentationCacheOfLinesAndGroupsIsDirty;
        /// <summary>
        /// A plain list, so each Contains check is a linear scan over all cached ids.
        /// </summary>
        private readonly List<ElementId> mRepresentationCacheOfLinesAndGroups = new List<ElementId>();
    }
}
