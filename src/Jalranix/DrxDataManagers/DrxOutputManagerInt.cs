/*
 * Builds area summaries for a selection and writes them to a spreadsheet through DrxExcelManager,
 * working in two steps: compute methods fill data arrays, then the do...Output methods write them.
 * For NFA, collectNFA sorts rooms into per-level buckets and hands each room to
 * computeFlaNFATotalsData, which adds its sub-room areas to per-comment totals split by height
 * computable. For the 2BV outputs, collect2BV and collect2BVForm build one entry per room group,
 * and recursive helpers walk nested groups up to a depth of 50. For GFA, _computeGFA runs twice
 * over the floor data and percentage shares are then derived from the totals. The writers share
 * the static area format set by initData, so initData belongs before any output.
 */
using System.Runtime.InteropServices;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Computes the output summaries.
    /// </summary>
    public class DrxOutputManagerInt : DrxIAreasOutputManager
    {
        static private string sFormatLength;
        
        /// <summary>
        /// Number format passed with every area cell the writers emit; it stays null until initData
        /// assigns it.
        /// </summary>
        static private string sFormatArea;
        
        static private COleVariant formatNumberLength;
        
        static private COleVariant formatNumberArea;
        
        /// <summary>
        /// Created on first use by instance() and returned on every later call, so all callers
        /// share one manager.
        /// </summary>
        static private DrxIAreasOutputManager mInstance;

        public DrxOutputManagerInt() { }

        /// <summary>
        /// The number formats of lengths and areas in the output.
        /// </summary>
        virtual public void initData()
        {
            // Two decimals for both kinds of value, so an area of 12.345 is written as 12.35.
            sFormatLength = "0.00";
            sFormatArea = "0.00";
        }

        virtual public ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFlaNFADataArray datasNFA)
        {
            // Level grouping and ordering are left to collectNFA; computeFlaNFATotalsData supplies
            // the per-room totals rule.
            return collectNFA(rooms, datasNFA, computeFlaNFATotalsData);
        }

        /// <summary>
        /// One 2BV group a room group of the selection, each with the rooms it holds (those of its
        /// nested groups too).
        /// </summary>
        virtual public ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV)
        {
            // The group entry already carries groupData before this lambda runs, which
            // _update2BVFormGroup needs because it reads outputGroupData.mRoomGroupData.Element
            // for every room.
            return collect2BV(groups, datas2BV, (DrxRoomGroupData groupData, ref DrxFla2BVData data) =>
            {
                DrxElementIdArray elements = groupData.Elements;
                // The elements are copied to a local because a property cannot be passed by ref.
                // collect2BV stores the entry whatever this returns, so rooms collected before a
                // failure are still written.
                return _update2BVFormGroup(0, ref elements, ref data);
            });
        }

        /// <summary>
        /// As computeOutputData, each room once, in the first group that holds it; the selected rooms
        /// that no group holds form one virtual group at the end.
        /// </summary>
        virtual public ResultStatus computeOutputData_2BVForm(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV)
        {
            // _compute2BVFormGroup removes each room it places from the id set, and the ids left
            // over become the virtual group.
            return collect2BVForm(rooms, groups, datas2BV, _compute2BVFormGroup);
        }

        virtual public ResultStatus doNFAOutput(DrxAreaCalculationType type, DrxFlaNFADataArray data)
        {
            return writeNFA(type, data);
        }

        virtual public ResultStatus doGFAOutput(DrxAreaCalculationType type, DrxFlaGFADataArray data)
        {
            return writeGFA(type, data);
        }

        virtual public ResultStatus doIIBVOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            // The string names the output kind for endOutput, as "NFA" and "GFA" do in the other
            // writers.
            return write2BV(type, data, "2BV");
        }

        /// <summary>
        /// Called by collectNFA once per room, after the room has been added to its level, with
        /// that level's data and the whole array so that both sets of totals can be updated.
        /// </summary>
        internal delegate ResultStatus NFATotals(PrilavelRoomData roomData, DrxFlaNFAData flaNFAData, DrxFlaNFADataArray flaNFADataArray);
        /// <summary>
        /// Called by collect2BV with a fresh entry whose mRoomGroupData is already set; the
        /// callback fills mRoomDatas.
        /// </summary>
        internal delegate ResultStatus GroupRooms(DrxRoomGroupData groupData, ref DrxFla2BVData data);
        /// <summary>
        /// Called by collect2BVForm at level 0 for each selected group; it shares the id set, the
        /// list of placed rooms and the output array across all groups.
        /// </summary>
        internal delegate ResultStatus GroupFormRooms(int callLevel, Element group, DrxIntSortedArray roomsForVirtualGroup, ref DrxFla2BVData outputGroupData, ElementArray allRooms, DrxFla2BVDataArray datas2BV);

        /// <summary>
        /// The computed rooms of the selection by level (in level name order), each level with its
        /// totals, by the standard's totals rule.
        /// </summary>
        internal static ResultStatus collectNFA(DrxElementIdArray rooms, DrxFlaNFADataArray datasNFA, NFATotals totals)
        {
            // On a null argument nothing is added, and the caller gets kInvalidData rather than an
            // empty result.
            if (rooms == null || datasNFA == null)
                return ResultStatus.kInvalidData;
            foreach (Element room in rooms)
            {
                PrilavelRoomData roomData = null;
                // A room without room data is left out with no error, so the output may list fewer
                // rooms than the selection holds.
                if (DrxRoomManager.instance().getRoomData(room, ref roomData) != ResultStatus.kOk || roomData == null)
                    continue;
                Level level = null;
                // A room whose level cannot be found goes into one shared bucket named by this
                // literal; _computeGFA uses the same literal, so both outputs group such rooms
                // alike.
                string levelName = DrxUtil.getLevel(room, ref level) == ResultStatus.kOk && level != null ? level.Name : "UnKnOnWn";
                DrxFlaNFAData levelData = datasNFA.Find(d => d.mLevelName == levelName);
                if (levelData == null)
                {
                    levelData = new DrxFlaNFAData { mLevelName = levelName };
                    datasNFA.Add(levelData);
                    // The whole array is re-sorted by ordinal name each time a level is added, so
                    // levels added as "B" then "A" end up ordered A, B; levelData keeps pointing
                    // at the same object after the sort.
                    datasNFA.Sort((a, b) => string.CompareOrdinal(a.mLevelName, b.mLevelName));
                }
                // The room is listed before the totals rule runs, so a room the rule skips (such
                // as one that is not valid) still gets a row in writeNFA.
                levelData.mRoomDatas.add(roomData);
                totals(roomData, levelData, datasNFA);
            }
            return ResultStatus.kOk;
        }

        internal static ResultStatus collect2BV(DrxElementIdArray groups, DrxFla2BVDataArray datas2BV, GroupRooms groupRooms)
        {
            if (groups == null || datas2BV == null)
                return ResultStatus.kInvalidData;
            foreach (Element group in groups)
            {
                DrxRoomGroupData groupData = null;
                // A group without group data gets no entry at all, not even an empty one.
                if (DrxRoomGroupManager.instance().getRoomGroupData(group, ref groupData) != ResultStatus.kOk || groupData == null)
                    continue;
                DrxFla2BVData data = new DrxFla2BVData { mRoomGroupData = groupData };
                // The callback's status is not checked, and the entry is added in every case.
                groupRooms(groupData, ref data);
                datas2BV.Add(data);
            }
            return ResultStatus.kOk;
        }

        internal static ResultStatus collect2BVForm(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV, GroupFormRooms groupRooms)
        {
            if (rooms == null || groups == null || datas2BV == null)
                return ResultStatus.kInvalidData;
            // Every selected room id starts in this set; the group walk removes each room it
            // places, so afterwards the set holds only rooms that no group holds.
            DrxIntSortedArray roomsForVirtualGroup = new DrxIntSortedArray();
            foreach (Element room in rooms)
                roomsForVirtualGroup.Add(room.Id.IntegerValue);
            // One list is shared by all groups so that addUnique sees rooms placed by earlier
            // groups as well.
            ElementArray allRooms = new ElementArray();
            foreach (Element group in groups)
            {
                DrxFla2BVData data = new DrxFla2BVData();
                // An entry is kept when the walk succeeds or has gathered at least one room, so a
                // group that fails partway through still reports the rooms it reached.
                if (groupRooms(0, group, roomsForVirtualGroup, ref data, allRooms, datas2BV) == ResultStatus.kOk || data.mRoomDatas.size() > 0)
                    datas2BV.Add(data);
            }
            // The virtual group has no mRoomGroupData; write2BV gives it the resource title
            // instead of a number and name.
            DrxFla2BVData virtualGroup = new DrxFla2BVData { mbIsVirtualRoomGroup = true };
            foreach (Element room in rooms)
            {
                // Export data is requested with a null group element because these rooms belong to
                // no group.
                DrxRoomDataForExport roomData = null;
                if (roomsForVirtualGroup.Contains(room.Id.IntegerValue)
                    && DrxRoomManager.instance().getRoomDataForExport(room, null, ref roomData) == ResultStatus.kOk && roomData != null)
                    virtualGroup.mRoomDatas.add(roomData);
            }
            // When every selected room sits in some group, no virtual entry is added.
            if (virtualGroup.mRoomDatas.size() > 0)
                datas2BV.Add(virtualGroup);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// An area of the output: the total of its ranges where the standard keeps them by range.
        /// </summary>
        internal static double area(DrxFloorDataBase data)
        {
            // If the first custom entry is a DrxDeuFloorDataBase, its kTotal range is used;
            // otherwise, or with no custom entries, the plain Area is used.
            DrxData.DrxDeu.DrxDeuFloorDataBase ranges = data.CustomDataArray.size() > 0 ? data.CustomDataArray.getAt(0) as DrxData.DrxDeu.DrxDeuFloorDataBase : null;
            return ranges != null ? ranges.getAreaByRange(RoomAreaRange.kTotal) : data.Area;
        }

        /// <summary>
        /// Per level: its name, one row a room (number, name, area), and the level's total; the total
        /// of all levels last.
        /// </summary>
        internal static ResultStatus writeNFA(DrxAreaCalculationType type, DrxFlaNFADataArray data)
        {
            // startOutput may move row and col to where the data begins. If it fails, nothing is
            // written and kFail is returned.
            int row = 1, col = 1;
            if (data == null || !DrxExcelManager.startOutput(type, ref row, ref col))
                return ResultStatus.kFail;
            string total = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational).getString("XLS_TOTAL");
            foreach (DrxFlaNFAData level in data)
            {
                // Column layout: 1 holds the level name, 2 the room number, 3 the room name or
                // total label, and 4 the area.
                DrxExcelManager.setCellValue(row++, 1, level.mLevelName);
                for (int i = 0; i < level.mRoomDatas.size(); i++)
                {
                    PrilavelRoomData room = level.mRoomDatas.getAt(i) as PrilavelRoomData;
                    if (room == null)
                        continue;
                    DrxExcelManager.setCellValue(row, 2, room.Number);
                    DrxExcelManager.setCellValue(row, 3, room.Name);
                    DrxExcelManager.setCellValue(row++, 4, room[AreaCalculationType.kReal], sFormatArea);
                }
                // A level with two rooms takes four rows: its name, two room rows and this total
                // row. The loop then continues on the next row.
                DrxExcelManager.setCellValue(row, 3, total);
                DrxExcelManager.setCellValue(row++, 4, area(level.mTotals), sFormatArea);
            }
            // The grand-total row shares the label text of the level totals but puts it in column
            // 1, so it stands apart. row is not advanced because nothing follows.
            DrxExcelManager.setCellValue(row, 1, total);
            DrxExcelManager.setCellValue(row, 4, area(data.mTotals), sFormatArea);
            return DrxExcelManager.endOutput(type, "NFA") ? ResultStatus.kOk : ResultStatus.kFail;
        }

        /// <summary>
        /// Per level: its name, one row an area (name, description, area), and the level's net,
        /// construction and gross totals with their shares of the gross area; the totals of all
        /// levels last.
        /// </summary>
        internal static ResultStatus writeGFA(DrxAreaCalculationType type, DrxFlaGFADataArray data)
        {
            int row = 1, col = 1;
            if (data == null || !DrxExcelManager.startOutput(type, ref row, ref col))
                return ResultStatus.kFail;
            string levelName = null;
            object info = null;
            // Levels come out in the order of mData, which _computeGFA fills with insertSorted,
            // and entries whose info is not a DrxFlaGFAData are skipped.
            for (int i = 0; i < data.mData.Count; i++)
            {
                data.mData.getAt(i, ref levelName, ref info);
                DrxFlaGFAData level = info as DrxFlaGFAData;
                if (level == null)
                    continue;
                DrxExcelManager.setCellValue(row++, 1, levelName);
                foreach (DrxFlaGFAEntryData entry in level.mExcelData)
                {
                    DrxExcelManager.setCellValue(row, 2, entry.mName);
                    DrxExcelManager.setCellValue(row, 3, entry.mDescription);
                    DrxExcelManager.setCellValue(row++, 4, area(entry.mRangeData), sFormatArea);
                }
                // writeGFATotals returns the row after its three total rows, so the next level
                // starts there.
                row = writeGFATotals(row, level.mTotalNFA, level.mTotalCFA, level.mTotalGFA, level.mPerNFA, level.mPerCFA, level.mPerGFA);
            }
            writeGFATotals(row, data.mTotalNFA, data.mTotalCFA, data.mTotalGFA, data.mPerNFA, data.mPerCFA, data.mPerGFA);
            return DrxExcelManager.endOutput(type, "GFA") ? ResultStatus.kOk : ResultStatus.kFail;
        }

        /// <summary>
        /// Expects six values: the NFA, CFA and GFA totals, then their shares in the same order, so
        /// totals[i + 3] is the share of totals[i].
        /// </summary>
        private static int writeGFATotals(int row, params DrxFloorDataBase[] totals)
        {
            DrxResourceManager rmgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            string[] names = { "XLS_TOTAL_NFA", "XLS_TOTAL_CFA", "XLS_TOTAL_GFA" };
            // Three rows with the label in column 3, the area in column 4 and the share in column
            // 5.
            for (int i = 0; i < 3; i++)
            {
                DrxExcelManager.setCellValue(row, 3, rmgr.getString(names[i]));
                DrxExcelManager.setCellValue(row, 4, area(totals[i]), sFormatArea);
                // Shares are stored already scaled to 0–100 by computeOutputData, and the format
                // adds the percent sign, so a share of 75 shows as 75.00%.
                DrxExcelManager.setCellValue(row++, 5, totals[i + 3].Area, "0.00\\%");
            }
            return row;
        }

        /// <summary>
        /// Per room group: its number and name, and one row a room (number, name, area, living area);
        /// the virtual group of the rooms no group holds under its own title.
        /// </summary>
        internal static ResultStatus write2BV(DrxAreaCalculationType type, DrxFla2BVDataArray data, string kind)
        {
            // Same start and end handshake with DrxExcelManager as writeNFA and writeGFA; only the
            // row layout differs.
            int row = 1, col = 1;
            if (data == null || !DrxExcelManager.startOutput(type, ref row, ref col))
                return ResultStatus.kFail;
            DrxResourceManager rmgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            foreach (DrxFla2BVData group in data)
            {
                // A virtual group, or any entry without group data, takes one title row from the
                // resources. A named group puts its number in column 1 and its name in column 2 on
                // one row.
                if (group.mbIsVirtualRoomGroup || group.mRoomGroupData == null)
                    DrxExcelManager.setCellValue(row++, 1, rmgr.getString("XLS_NO_ROOM_GROUP"));
                else
                {
                    DrxExcelManager.setCellValue(row, 1, group.mRoomGroupData.Number);
                    DrxExcelManager.setCellValue(row++, 2, group.mRoomGroupData.Name);
                }
                // Each room row holds number, name, real area and living area in columns 2 to 5;
                // entries that are not PrilavelRoomData are skipped.
                for (int i = 0; i < group.mRoomDatas.size(); i++)
                {
                    PrilavelRoomData room = group.mRoomDatas.getAt(i) as PrilavelRoomData;
                    if (room == null)
                        continue;
                    DrxExcelManager.setCellValue(row, 2, room.Number);
                    DrxExcelManager.setCellValue(row, 3, room.Name);
                    DrxExcelManager.setCellValue(row, 4, room[AreaCalculationType.kReal], sFormatArea);
                    DrxExcelManager.setCellValue(row++, 5, room[AreaCalculationType.kLiving], sFormatArea);
                }
            }
            return DrxExcelManager.endOutput(type, kind) ? ResultStatus.kOk : ResultStatus.kFail;
        }

        virtual public ResultStatus doIIBVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            return ResultStatus.kNotImplementedYet;
        }

        virtual public ResultStatus doWoflVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            return ResultStatus.kNotImplementedYet;
        }

        virtual public ResultStatus computeOutputData(DrxFloorData floorData, DrxFlaGFADataArray datasGFA)
        {
            ResultStatus ret = ResultStatus.kOk;

            DrxFlaGFAData       data = null;
            string str = null;
            object info = null;
            double totals;
            // The pass with bFormulas false runs first, then the pass with true; which entries
            // each pass adds depends on each category's UseSelection, as traced in _computeGFA.
            _computeGFA(false, floorData, data, datasGFA);
            _computeGFA(true, floorData, data, datasGFA);

            str = null;
            // Shares are computed per level after both passes, because only then are the level
            // totals complete.
            for (int iii = 0; iii < datasGFA.mData.Count; ++iii)
            {
                ret = datasGFA.mData.getAt(iii, ref str, ref info);
                data = info as DrxFlaGFAData;
                if (data != null)
                {
                    totals = data.mTotalGFA.Area;
                    if (DrxUtilDb.compare(totals, 0.0) == CompareStatus.kEquals)
                    {
                        data.mPerGFA.Area = 0.0;
                        data.mPerCFA.Area = 0.0;
                        data.mPerNFA.Area = 0.0;
                    }
                    else
                    {
                        // The share is part / (total / 100). For example, GFA 200, NFA 150 and CFA
                        // 50 give a divisor of 2 and shares of 100, 75 and 25.
                        totals = totals / 100.0;
                        data.mPerGFA.Area = data.mTotalGFA.Area / totals;
                        data.mPerNFA.Area = data.mTotalNFA.Area / totals;
                        data.mPerCFA.Area = data.mTotalCFA.Area / totals;
                    }
                }
            }

            // The overall shares follow the same rule, with a total that compares equal to zero
            // giving zero shares instead of a division.
            totals = datasGFA.mTotalGFA.Area;
            if (DrxUtilDb.compare(totals, 0.0) == CompareStatus.kEquals)
            {
                datasGFA.mPerGFA.Area = 0.0;
                datasGFA.mPerCFA.Area = 0.0;
                datasGFA.mPerNFA.Area = 0.0;
            }
            else
            {
                totals = totals / 100.0;
                datasGFA.mPerGFA.Area = datasGFA.mTotalGFA.Area / totals;
                datasGFA.mPerNFA.Area = datasGFA.mTotalNFA.Area / totals;
                datasGFA.mPerCFA.Area = datasGFA.mTotalCFA.Area / totals;
            }

            // ret holds the status of the last getAt in the level loop, or kOk when there are no
            // levels.
            return ret;
        }        

        /// <summary>
        /// The instance is created lazily and typed as the interface, so callers work through
        /// DrxIAreasOutputManager.
        /// </summary>
        static public DrxIAreasOutputManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new DrxOutputManagerInt();
                if ((object)mInstance == null)
                {
                    return null;
                }
            }
            
            return mInstance;
        }
        
        /// <summary>
        /// Recursive walk of one selected group. At call level 0 the entry takes this group's data,
        /// and nested groups add their rooms to that same entry.
        /// </summary>
        protected ResultStatus _compute2BVFormGroup(int callLevel, Element group, DrxIntSortedArray roomsForVirtualGroup, ref DrxFla2BVData outputGroupData, ElementArray allRooms, DrxFla2BVDataArray datas2BV)
        {
            // Recursion stops at depth 50 with kError, which bounds the walk if groups contain
            // each other.
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }

            if (group == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (outputGroupData == null)
            {
                return ResultStatus.kInvalidData;
            }
            
            ResultStatus ret = ResultStatus.kOk;
            DrxRoomGroupData groupData = null;
            DrxRoomDataForExport roomDataForExport = null;

            ret = DrxRoomGroupManager.instance().getRoomGroupData(group, ref groupData);
            if (ret != ResultStatus.kOk)
            {
                return ret;
            }

            // Only the top call sets the entry's group data; deeper calls keep it, so rooms of
            // nested groups are reported under the outer group.
            if (callLevel <= 0)
            {
                outputGroupData.mRoomGroupData = groupData;
            }

            if (outputGroupData.mRoomGroupData == null)
            {
                return ResultStatus.kInvalidData;
            }
            
            foreach (Element e in groupData.Elements)
            {                
                Room room = (e as Room);
                // Any element that is not a Room is treated as a nested group and walked one level
                // deeper; the status of that walk is not passed up.
                if ((object)null == room)
                {
                    //just a virtual group
                    if (callLevel >= 0)
                    {
                        _compute2BVFormGroup(callLevel + 1,
                                             e,
                                             roomsForVirtualGroup,
                                             ref outputGroupData,
                                             allRooms, datas2BV);
                    }
                    continue;
                }                                                

                if (DrxRoomManager.instance().isRoomNotDeleted(room))
                {
                    // Export data is built against the group that directly holds the room
                    // (groupData.Element), which may be a nested group rather than the top one.
                    ret = DrxRoomManager.instance().getRoomDataForExport(room, groupData.Element, ref roomDataForExport);
                    if ((object)roomDataForExport == null)
                    {
                        continue;
                    }

                    outputGroupData.mRoomDatas.add(roomDataForExport);                    
                    // The room is added whether or not its id is still in the set, so a room held
                    // by two groups appears under both; removing it here only keeps it out of the
                    // virtual group.
                    roomsForVirtualGroup.remove(((Element)room).Id.IntegerValue);                    
                    ret = DrxUtil.addUnique(allRooms, (Element)room);
                }               
            }

            // The status returned is that of the last room step, addUnique for a placed room, or
            // kOk when no room was handled.
            return ret;
        }

        /// <summary>
        /// Recursive walk used by computeOutputData for 2BV. It needs
        /// outputGroupData.mRoomGroupData set before the call, because every room is exported
        /// against that top group's element.
        /// </summary>
        protected ResultStatus _update2BVFormGroup(int callLevel, ref DrxElementIdArray elements, ref DrxFla2BVData outputGroupData)
        {
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }

            DrxRoomDataForExport data = null;
            ResultStatus ret = ResultStatus.kOk;

            if (outputGroupData == null)
            {
                return ResultStatus.kInvalidData;
            }

            DrxRoomGroupData roomGroupData = null;

            foreach (Element elem in elements)
            {
                Room rm = elem as Room;
                if ((object)null == rm)
                {
                    if (callLevel < 0)
                    {
                        continue;
                    }

                    roomGroupData = null;
                    ret = DrxRoomGroupManager.instance().getRoomGroupData(elem, ref roomGroupData);
                    // Nested groups are entered on kOk, kInvalidData or kNotFound; any other
                    // status ends this walk and is returned to the caller.
                    switch (ret)
                    {
                        case ResultStatus.kInvalidData:
                        case ResultStatus.kNotFound:
                        case ResultStatus.kOk:
                            DrxElementIdArray groupElements = roomGroupData.Elements;
                            _update2BVFormGroup(callLevel + 1, ref groupElements, ref outputGroupData);
                            break;
                        default:
                            return ret;
                    }

                    continue;
                }

                if (DrxRoomManager.instance().isRoomNotDeleted(rm))
                {                    
                    // Unlike _compute2BVFormGroup, rooms of nested groups are exported against the
                    // outer group's element.
                    ret = DrxRoomManager.instance().getRoomDataForExport(rm, outputGroupData.mRoomGroupData.Element, ref data);
                    if ((object)data == null)
                    {
                        continue;
                    }
                                        
                    outputGroupData.mRoomDatas.add(data);
                }
            }

            return ret;
        }

        protected ResultStatus _computeGFA ( [MarshalAs (UnmanagedType.U1)] bool bFormulas, DrxFloorData floorData, DrxFlaGFAData GFAData, DrxFlaGFADataArray datasGFA)
        {
            ResultStatus ret = ResultStatus.kOk;
            DrxResourceManager rmgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if ((object)null == rmgr)
            {
                return ResultStatus.kInvalidData;
            }

            // Prefixes marking CFA and GFA entries that come from a selection rather than from
            // formulas.
            string cfaPrefix = rmgr.getString("XLS_CFA_PREFIX");
            string gfaPrefix = rmgr.getString("XLS_GFA_PREFIX");

            string levelName = null;
            Level pLevel = null;
            // The NFA list is sorted in place on floorData, and this happens again on the second
            // pass.
            floorData.NFAFormulaData.sort();
            for (int i = 0; i < floorData.NFAFormulaData.size(); ++i)
            {
                PrilavelRoomData roomData = floorData.NFAFormulaData.getAt(i) as PrilavelRoomData;

                if ((object)null == roomData || (object)null == roomData.Element)
                {
                    continue;
                }

                // An element that is itself a Level gives its own name. Otherwise its level is
                // looked up, and if that fails the same fallback name as in collectNFA is used.
                Level level = roomData.Element as Level;
                if ((object)level != null)
                {
                    levelName = level.Name;
                }
                else
                {
                    ret = DrxUtil.getLevel(roomData.Element, ref pLevel);
                    if ((ret == ResultStatus.kOk) && (pLevel != null))
                    {
                        levelName = pLevel.Name;
                    }
                    else
                    {
                        levelName = "UnKnOnWn";
                    }
                }

                // For each category the two tests pick the pass. UseSelection kNo adds entries
                // only when bFormulas is true, and kYes only when it is false; any other value
                // passes both tests, so its entries are added in both passes.
                if (YesNo.kNo != floorData.NFAData.UseSelection || bFormulas)
                {
                    if (YesNo.kYes != floorData.NFAData.UseSelection || !bFormulas)
                    {
                        GFAData = datasGFA.mData.getAt(levelName) as DrxFlaGFAData;

                        if (null == GFAData)
                        {
                            GFAData = new DrxFlaGFAData();
                            datasGFA.mData.insertSorted(levelName, GFAData, DrxStringArray.getStringComparer());
                        }
                        DrxFlaGFAEntryData excelEntryData = new DrxFlaGFAEntryData();                        

                        string currentValue = null;                        

                        // An entry is named by the room number, or by the category name when the
                        // number is empty.
                        currentValue = roomData.Number;
                        excelEntryData.mName = currentValue;
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            excelEntryData.mName = roomData.CategoryData.Name;
                        }                       

                        // An empty room name falls back to the category name in the selection pass
                        // and to the category comments in the formula pass.
                        currentValue = roomData.Name;
                        excelEntryData.mDescription = currentValue;
                        if (string.IsNullOrEmpty(currentValue))
                        {
                            if (!bFormulas)
                            {
                                excelEntryData.mDescription = roomData.CategoryData.Name;
                            }
                            else
                            {
                                excelEntryData.mDescription = roomData.CategoryData.Comments;
                            }
                        }

                        // The room's real area goes to the entry, the level's NFA total and the
                        // overall NFA total, so the level totals add up to the overall total.
                        excelEntryData.mRangeData.addArea(roomData[AreaCalculationType.kReal]);
                        excelEntryData.mGFAType = DrxFlaGFAEntryData.GFAType.kNFA;
                        excelEntryData.mRoom.setElement(roomData.Element);
                        GFAData.mExcelData.Add(excelEntryData);
                        GFAData.mTotalNFA.addArea(roomData[AreaCalculationType.kReal]);
                        datasGFA.mTotalNFA.addArea(roomData[AreaCalculationType.kReal]);
                    }
                }
            }

            for (int i = 0; i < floorData.CFAFormulaData.size(); ++i)
            {
                DrxFloorAreaCFAData floorCFAData = floorData.CFAFormulaData.getAt(i) as DrxFloorAreaCFAData;

                if ((object)null == floorCFAData)
                {
                    continue;
                }

                if (YesNo.kNo != floorData.CFAData.UseSelection || bFormulas)
                {
                    if (YesNo.kYes != floorData.CFAData.UseSelection || !bFormulas)
                    {
                        GFAData = datasGFA.mData.getAt(floorCFAData.Level.Name) as DrxFlaGFAData;

                        if (null == GFAData)
                        {
                            GFAData = new DrxFlaGFAData();
                            datasGFA.mData.insertSorted(floorCFAData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                        }

                        DrxFlaGFAEntryData excelEntryData = new DrxFlaGFAEntryData();

                        // With UseSelection kNo the name has no prefix; in every other case,
                        // including entries added in both passes, it gets cfaPrefix.
                        if ((YesNo.kNo == floorData.CFAData.UseSelection))
                        {
                            excelEntryData.mName = floorCFAData.Name;
                        }
                        else
                        {
                            excelEntryData.mName = cfaPrefix + floorCFAData.Name;
                        }

                        excelEntryData.mDescription = floorCFAData.Comment;
                        excelEntryData.mRangeData.addArea(floorCFAData.Area);                        
                        excelEntryData.mGFAType = DrxFlaGFAEntryData.GFAType.kCFA;                        
                        GFAData.mExcelData.Add(excelEntryData);
                        GFAData.mTotalCFA.addArea(floorCFAData.Area);                        
                        datasGFA.mTotalCFA.addArea(floorCFAData.Area);
                    }
                }
            }
            
            for (int i = 0; i < floorData.GFAFormulaData.size(); ++i)
            {
                DrxFloorAreaGFAData floorGFAData = floorData.GFAFormulaData.getAt(i) as DrxFloorAreaGFAData;
                if ((object)null == floorGFAData)
                {
                    continue;
                }
                if (YesNo.kNo != floorData.GFAData.UseSelection || bFormulas)
                {
                    if (YesNo.kYes != floorData.GFAData.UseSelection || !bFormulas)
                    {
                        GFAData = datasGFA.mData.getAt(floorGFAData.Level.Name) as DrxFlaGFAData;
                        if (null == GFAData)
                        {
                            GFAData = new DrxFlaGFAData();
                            datasGFA.mData.insertSorted(floorGFAData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                        }

                        double area = floorGFAData.Area;
                        // A Sign of kNo makes the area negative, so an opening of 12 lowers both
                        // the level and the overall GFA total by 12.
                        if ((YesNo.kNo == floorGFAData.Sign)) //opening
                        {
                            area *= -1.0;
                        }

                        DrxFlaGFAEntryData excelEntryData = new DrxFlaGFAEntryData();
                        
                        if ((YesNo.kNo == floorData.GFAData.UseSelection))
                        {
                            excelEntryData.mName = floorGFAData.Name;
                        }
                        else
                        {
                            excelEntryData.mName = gfaPrefix + floorGFAData.Name;
                        }

                        excelEntryData.mDescription = floorGFAData.Comment;
                        excelEntryData.mRangeData.addArea(area);                        
                        excelEntryData.mGFAType = DrxFlaGFAEntryData.GFAType.kGFA;
                        GFAData.mExcelData.Add(excelEntryData);
                        GFAData.mTotalGFA.addArea(area);                        
                        datasGFA.mTotalGFA.addArea(area);
                    }
                }
            }

            // ret is the status of the last level lookup in the NFA loop, or kOk if none ran, so
            // it may report a failed lookup even when the fallback name was used.
            return ret;
        }

        /// <summary>
        /// Computes the flanfatotals data from the given room and flanfa data.
        /// </summary>
        /// <param name="roomData"></param>
        /// <param name="flaNFAData"></param>
        /// <param name="flaNFADataArray"></param>
        /// <returns></returns>
        protected ResultStatus computeFlaNFATotalsData(PrilavelRoomData roomData,
                                                        DrxFlaNFAData flaNFAData,
                                                        DrxFlaNFADataArray flaNFADataArray)
        {
            ResultStatus ret = ResultStatus.kOk;


            if (roomData == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (flaNFAData == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (flaNFADataArray == null)
            {
                return ResultStatus.kInvalidData;
            }

            // Finds or creates the totals entry keyed by the category comments, once in the
            // level's list and once in the overall list; null comments make
            // getFromStringArrayAsInfo return null, and the room is rejected.
            DrxFlaNFATotalsData totalsData = DrxFlaNFATotalsData.getFromStringArrayAsInfo(roomData.CategoryData.Comments, flaNFAData.mTotalsByComments);

            if (totalsData == null)
            {
                return ResultStatus.kInvalidData;
            }

            DrxFlaNFATotalsData totalsDataArr = DrxFlaNFATotalsData.getFromStringArrayAsInfo(roomData.CategoryData.Comments, flaNFADataArray.mTotalsByComments);

            if (totalsDataArr == null)
            {
                return ResultStatus.kInvalidData;
            }

            // The room state is read once and checked both inside the sub-room loop and before the
            // room totals, so a room that is not valid adds nothing anywhere.
            RoomState roomState = DrxRoomManager.instance().getRoomState(roomData.Element as Room);
            
            for (int i = 0; i < roomData.SubRoomDatas.size(); i++)
            {
                DrxSubRoomData subRoomData = roomData.SubRoomDatas.getAt(i) as DrxSubRoomData;

                if (subRoomData == null)
                {
                    continue;
                }

                // Sub-rooms with SignPositive kNo count negatively; a 10 m² deduction becomes -10.
                double result = subRoomData[AreaCalculationType.kReal];
                if (YesNo.kNo == subRoomData.SignPositive)
                {
                    result *= -1.0;
                }

                // A negative sub-room counts only at 100 accountability. At 50 it is skipped
                // entirely rather than deducted in part.
                if ((subRoomData.Accountability < 100) && (YesNo.kNo == subRoomData.SignPositive))
                {
                    //ignore
                    continue;
                }

                if (YesNo.kYes == subRoomData.Ignore)
                {
                    continue;
                }

                // Checked per sub-room after the other filters, with the same effect as leaving
                // the whole loop for a room that is not valid.
                if (roomState != RoomState.kValid)
                {
                    continue;
                }

                totalsData.addAreaAndHeightComputable(result, subRoomData.HeightComputable);
                totalsDataArr.addAreaAndHeightComputable(result, subRoomData.HeightComputable);
            }

            // Level and overall totals take the room's own real area rather than the sum of its
            // sub-rooms, and only when the room is valid.
            if (roomState == RoomState.kValid)
            {

                flaNFAData.mTotals.addArea(roomData[AreaCalculationType.kReal]);
                flaNFADataArray.mTotals.addArea(roomData[AreaCalculationType.kReal]);
            }
                        
            ret = ResultStatus.kOk;

            return ret;
        }        
    }
} // namespace Jalranix
