/*
 * Builds German area-calculation output data from Revit rooms, room groups and floor areas, and
 * hands the collection and writing steps to DrxOutputManagerInt, supplying the per-room and
 * per-group callbacks defined here. For the GFA report, computeOutputData runs _computeGFA twice,
 * once for entries taken by type and once for entries taken by formula. That builds area sums by
 * range for each level and for the whole building, which are then turned into percentages of the
 * matching total GFA. The 2BV paths walk room groups recursively, up to 50 levels deep, collecting
 * export data for rooms that are not deleted. One instance is shared through instance(), and the
 * number formats are static, so every caller sees the same values.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// German output manager behind DrxIAreasOutputManager; callers reach it through instance(),
    /// and most public methods forward to DrxOutputManagerInt with German-specific callbacks.
    /// </summary>
    public class DrxOutputManagerDeu : DrxIAreasOutputManager
    {
        /// <summary>
        /// Static, so it is shared by all instances; initData sets it and the area format to
        /// "0.00".
        /// </summary>
        private static string sFormatLength;
        private static string sFormatArea;
        unsafe private static COleVariant* formatNumberLength;
        unsafe private static COleVariant* formatNumberArea;
        /// <summary>
        /// Holds the shared instance; it stays null until instance() is first called.
        /// </summary>
        private static DrxIAreasOutputManager mInstance = null;

        //
        // --------------------------------------------------------------------------
        //

        /// <summary>
        /// Constructor
        /// </summary>
        public DrxOutputManagerDeu()
        {

        }

        /// <summary>
        /// The number formats of lengths and areas in the output.
        /// </summary>
        public virtual void initData()
        {
            // Both formats are reset on every call, so calling initData again restores these
            // defaults.
            sFormatLength = "0.00";
            sFormatArea = "0.00";
            // The international manager keeps its own data, so it has to be initialised together
            // with this one before any output is collected or written.
            DrxOutputManagerInt.instance().initData();
        }

        public virtual ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFlaNFADataArray datasNFA)
        {
            // collectNFA receives the room ids and the NFA array, with computeFlaNFATotalsData as
            // the callback that takes one room's data, its NFA record and the array-wide totals.
            return DrxOutputManagerInt.collectNFA(rooms, datasNFA, computeFlaNFATotalsData);
        }

        public virtual ResultStatus computeOutputData(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV)
        {
            // The lambda copies groupData.Elements into a local because a property cannot be
            // passed by ref, then starts the group walk at call level 0 for each group that
            // collect2BV hands over.
            return DrxOutputManagerInt.collect2BV(groups, datas2BV, (DrxRoomGroupData groupData, ref DrxFla2BVData data) =>
            {
                DrxElementIdArray elements = groupData.Elements;
                return _update2BVFormGroup(0, ref elements, ref data);
            });
        }

        public virtual ResultStatus computeOutputData_2BVForm(DrxElementIdArray rooms, DrxElementIdArray groups, DrxFla2BVDataArray datas2BV)
        {
            // _compute2BVFormGroup is passed as the per-group callback; besides the group it
            // receives the set of rooms not yet claimed by any group and the list of all exported
            // rooms.
            return DrxOutputManagerInt.collect2BVForm(rooms, groups, datas2BV, _compute2BVFormGroup);
        }

        /// <summary>
        /// The outputs are laid out as the international ones, with the areas summed over their
        /// ranges; the II. BV and WoFlV forms as the 2BV list.
        /// </summary>
        public virtual ResultStatus doNFAOutput(DrxAreaCalculationType type, DrxFlaNFADataArray data)
        {
            // The NFA and GFA writers are used unchanged from the international manager.
            return DrxOutputManagerInt.writeNFA(type, data);
        }

        public virtual ResultStatus doGFAOutput(DrxAreaCalculationType type, DrxFlaGFADataArray data)
        {
            return DrxOutputManagerInt.writeGFA(type, data);
        }

        public virtual ResultStatus doIIBVOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            // The three 2BV-style outputs share write2BV and differ only in the key string passed
            // to it.
            return DrxOutputManagerInt.write2BV(type, data, "2BV");
        }

        public virtual ResultStatus doIIBVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            return DrxOutputManagerInt.write2BV(type, data, "2BVForm");
        }

        public virtual ResultStatus doWoflVFormOutput(DrxAreaCalculationType type, DrxFla2BVDataArray data)
        {
            return DrxOutputManagerInt.write2BV(type, data, "WoFlVForm");
        }

        /// <summary>
        /// Update the per area and overall area data, in the given floor data.
        /// </summary>
        /// <param name="floorData">The floor data with the total area data fields.</param>
        /// <param name="datasGFA">The total, per CFA, per GFP and per NFA data arrays.</param>
        public virtual ResultStatus computeOutputData(DrxFloorData floorData, DrxFlaGFADataArray datasGFA)
        {
            double factor = 0;
            ResultStatus aRes = ResultStatus.kOk;
            object aDataObj = null;
            string levelName = null;
            // Stays null through both _computeGFA calls below, because the parameter is passed by
            // value; the per-level objects created there are reachable only through
            // datasGFA.mData.
            DrxFlaGFAData aData = null;

            // update areas based on type (DIN277)
            _computeGFA(false, floorData, aData, datasGFA);

            // update areas based on type formulas (DIN277)
            _computeGFA(true, floorData, aData, datasGFA);
            // Calculate per areas
            levelName = null;
            // Both _computeGFA passes must have run before this loop, so that each level's totals
            // hold every NFA, CFA and GFA entry; computing percentages any earlier would use
            // partial sums.
            for (int i = 0; i < datasGFA.mData.Count; ++i)
            {
                // getAt fills the level name and the stored object; aRes keeps the status of the
                // last lookup, and that status becomes the method's return value.
                aRes = datasGFA.mData.getAt(i, ref levelName, ref aDataObj);
                aData = aDataObj as DrxFlaGFAData;
                if (null != aData)
                {
                    DrxDeuFloorDataBase totalNFA = null;
                    DrxDeuFloorDataBase totalCFA = null;
                    DrxDeuFloorDataBase totalGFA = null;
                    DrxDeuFloorDataBase pedNFA = null;
                    DrxDeuFloorDataBase pedCFA = null;
                    DrxDeuFloorDataBase pedGFA = null;
                    double pedGFAArea = aData.mTotalGFA.Area;
                        // Each of the six records must carry a DrxDeuFloorDataBase as its first
                        // custom entry. If one does not, the method returns kInvalidData at once:
                        // levels earlier in the loop are already updated, while later levels and
                        // the building-wide totals are left untouched.
                        if (aData.mPerGFA.CustomDataArray.size() > 0)
                        {
                            pedGFA = aData.mPerGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (pedGFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        if (aData.mPerNFA.CustomDataArray.size() > 0)
                        {
                            pedNFA = aData.mPerNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (pedNFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        if (aData.mPerCFA.CustomDataArray.size() > 0)
                        {
                            pedCFA = aData.mPerCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (pedCFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        if (aData.mTotalGFA.CustomDataArray.size() > 0)
                        {
                            totalGFA = aData.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (totalGFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        if (aData.mTotalNFA.CustomDataArray.size() > 0)
                        {
                            totalNFA = aData.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (totalNFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        if (aData.mTotalCFA.CustomDataArray.size() > 0)
                        {
                            totalCFA = aData.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                        }
                        if (totalCFA == null)
                        {
                            return ResultStatus.kInvalidData;
                        }

                        // The divisor is the level's total GFA summed over all ranges, so every
                        // NFA, CFA and GFA figure below becomes a share of that level's gross
                        // area.
                        factor = totalGFA.getAreaByRange(RoomAreaRange.kTotal);
                        // A zero total would make the divisor zero, so every percentage is set to
                        // 0 instead.
                        if (DrxUtilDb.compare(factor, 0) == CompareStatus.kEquals)
                        {
                            pedGFA.AreaRangeA = 0;
                            pedGFA.AreaRangeB = 0;
                            pedGFA.AreaRangeC = 0;
                            pedCFA.AreaRangeA = 0;
                            pedCFA.AreaRangeB = 0;
                            pedCFA.AreaRangeC = 0;
                            pedNFA.AreaRangeA = 0;
                            pedNFA.AreaRangeB = 0;
                            pedNFA.AreaRangeC = 0;
                            aData.mPerGFA.Area = 0;
                            aData.mPerCFA.Area = 0;
                            aData.mPerNFA.Area = 0;
                        }
                        else
                        {
                            // Dividing by total/100 yields percentages: with total GFA 250 the
                            // factor is 2.5, so an NFA range A of 100 gives 40 and a GFA range B
                            // of 50 gives 20.
                            factor = factor / 100;
                            pedGFA.AreaRangeA = totalGFA.AreaRangeA / factor;
                            pedNFA.AreaRangeA = totalNFA.AreaRangeA / factor;
                            pedCFA.AreaRangeA = totalCFA.AreaRangeA / factor;
                            pedGFA.AreaRangeB = totalGFA.AreaRangeB / factor;
                            pedNFA.AreaRangeB = totalNFA.AreaRangeB / factor;
                            pedCFA.AreaRangeB = totalCFA.AreaRangeB / factor;
                            pedGFA.AreaRangeC = totalGFA.AreaRangeC / factor;
                            pedNFA.AreaRangeC = totalNFA.AreaRangeC / factor;
                            pedCFA.AreaRangeC = totalCFA.AreaRangeC / factor;
                            // The overall per-values divide the plain Area fields by the same
                            // factor as the range values, so they are also percentages of the
                            // level's total GFA.
                            aData.mPerGFA.Area = aData.mTotalGFA.Area / factor;
                            aData.mPerNFA.Area = aData.mTotalNFA.Area / factor;
                            aData.mPerCFA.Area = aData.mTotalCFA.Area / factor;
                        }
                    }
                }
            // The same six-record check and percentage step repeated for the building-wide totals
            // held directly on datasGFA.
            DrxDeuFloorDataBase totalNFA1 = null;
            DrxDeuFloorDataBase totalCFA1 = null;
            DrxDeuFloorDataBase totalGFA1 = null;
            DrxDeuFloorDataBase pedNFA1 = null;
            DrxDeuFloorDataBase pedCFA1 = null;
            DrxDeuFloorDataBase pedGFA1 = null;
            double pedGFAArea1 = datasGFA.mTotalGFA.Area;
            if (datasGFA.mPerGFA.CustomDataArray.size() > 0)
            {
                pedGFA1 = datasGFA.mPerGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (pedGFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (datasGFA.mPerNFA.CustomDataArray.size() > 0)
            {
                pedNFA1 = datasGFA.mPerNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (pedNFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (datasGFA.mPerCFA.CustomDataArray.size() > 0)
            {
                pedCFA1 = datasGFA.mPerCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (pedCFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (datasGFA.mTotalGFA.CustomDataArray.size() > 0)
            {
                totalGFA1 = datasGFA.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (totalGFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
            {
                totalNFA1 = datasGFA.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (totalNFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (datasGFA.mTotalCFA.CustomDataArray.size() > 0)
            {
                totalCFA1 = datasGFA.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
            }
            if (totalCFA1 == null)
            {
                return ResultStatus.kInvalidData;
            }

            // The building-wide divisor is the total GFA of all levels, so these percentages
            // relate to the whole building and not to a single floor.
            factor = totalGFA1.getAreaByRange(RoomAreaRange.kTotal);

            if (DrxUtilDb.compare(factor, 0) == CompareStatus.kEquals)
            {
                pedGFA1.AreaRangeA = 0;
                pedGFA1.AreaRangeB = 0;
                pedGFA1.AreaRangeC = 0;
                pedCFA1.AreaRangeA = 0;
                pedCFA1.AreaRangeB = 0;
                pedCFA1.AreaRangeC = 0;
                pedNFA1.AreaRangeA = 0;
                pedNFA1.AreaRangeB = 0;
                pedNFA1.AreaRangeC = 0;
                datasGFA.mPerGFA.Area = 0;
                datasGFA.mPerCFA.Area = 0;
                datasGFA.mPerNFA.Area = 0;
            }
            else
            {
                factor = factor / 100;
                pedGFA1.AreaRangeA = totalGFA1.AreaRangeA / factor;
                pedNFA1.AreaRangeA = totalNFA1.AreaRangeA / factor;
                pedCFA1.AreaRangeA = totalCFA1.AreaRangeA / factor;
                pedGFA1.AreaRangeB = totalGFA1.AreaRangeB / factor;
                pedNFA1.AreaRangeB = totalNFA1.AreaRangeB / factor;
                pedCFA1.AreaRangeB = totalCFA1.AreaRangeB / factor;
                pedGFA1.AreaRangeC = totalGFA1.AreaRangeC / factor;
                pedNFA1.AreaRangeC = totalNFA1.AreaRangeC / factor;
                pedCFA1.AreaRangeC = totalCFA1.AreaRangeC / factor;
                datasGFA.mPerGFA.Area = datasGFA.mTotalGFA.Area / factor;
                datasGFA.mPerNFA.Area = datasGFA.mTotalNFA.Area / factor;
                datasGFA.mPerCFA.Area = datasGFA.mTotalCFA.Area / factor;
            }

            // This is kOk when there are no levels; otherwise it is the status of the last
            // per-level getAt.
            return aRes;
        }

        /// <summary>
        /// singleton
        /// </summary>
        /// <returns></returns>
        public static DrxIAreasOutputManager instance()
        {
            // Created on the first call and reused on every later call, so all callers share the
            // static state.
            if (null == mInstance)
            {
                mInstance = new DrxOutputManagerDeu();
                if (null == mInstance)
                {
                    return null;
                }
            }

            return mInstance;
        }

        //
        // ------------------------------ PROTECTED ------------------------------
        //

        protected virtual ResultStatus _compute2BVFormGroup(int callLevel, Element group, DrxIntSortedArray roomsForVirtualGroup, ref DrxFla2BVData outputGroupData, ElementArray allRooms, DrxFla2BVDataArray datas2BV)
        {
            // Depth guard for nested groups: a group that contains itself, directly or through
            // other groups, stops at level 50 with kError instead of recursing without end.
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }
            if (null == group)
            {
                return ResultStatus.kInvalidData;
            }
            if (null == outputGroupData)
            {
                return ResultStatus.kInvalidData;
            }

            // 1. get the room group data of the selected room group
            DrxRoomGroupData roomGroupData = null;
            // Any failure to read the group data ends this call with that status.
            ResultStatus aRes = DrxRoomGroupManager.instance().getRoomGroupData(group, ref roomGroupData);
            if (ResultStatus.kOk != aRes)
            {
                return aRes;
            }
            // Only the top call records its group data on the output record; nested calls keep it,
            // so rooms from subgroups are attached to the top-level group's output.
            if (0 >= callLevel)
            {
                outputGroupData.mRoomGroupData = roomGroupData;
            }
            if (null == outputGroupData.mRoomGroupData)
            {
                return ResultStatus.kInvalidData;
            }

            // 2. iterate over the frist level room elements, //get room data for each room
            DrxRoomDataForExport aRoomDataForLine2BV = null;
            // Elements that are not rooms are treated as nested groups; only rooms that are not
            // deleted produce export lines.
            foreach (Element anEle in roomGroupData.Elements)
            {
                Room aRoom = anEle as Room;
                if (null == aRoom)
                {
                    if (0 <= callLevel)
                    {
                        // The nested call's status is not used, so a failing subgroup does not
                        // stop the outer loop; its rooms go into the same outputGroupData,
                        // roomsForVirtualGroup and allRooms.
                        _compute2BVFormGroup(callLevel + 1, anEle, roomsForVirtualGroup, ref outputGroupData, allRooms, datas2BV);
                    }
                }
                else
                {
                    if (DrxRoomManager.instance().isRoomNotDeleted(aRoom))
                    {
                        // The export data is built against this level's group element, which
                        // inside a nested call is the subgroup and not the top-level group.
                        aRes = DrxRoomManager.instance().getRoomDataForExport(aRoom, roomGroupData.Element, ref aRoomDataForLine2BV);
                        // A room without export data is skipped entirely: it is not added to the
                        // group, it stays in roomsForVirtualGroup, and it is not added to
                        // allRooms.
                        if (null == aRoomDataForLine2BV)
                        {
                            continue;
                        }
                        // add room data to group data
                        outputGroupData.mRoomDatas.add(aRoomDataForLine2BV);

                        // remove room (be aware control test!!)
                        roomsForVirtualGroup.remove(aRoom.Id.IntegerValue);

                        // room for export, add to all rooms
                        aRes = DrxUtil.addUnique(allRooms, aRoom);
                    }
                }
            }

            // Returns the status of the last step run in the loop, or the group-data lookup status
            // when the group has no elements.
            return aRes;
        }

        protected virtual ResultStatus _update2BVFormGroup(int callLevel, ref DrxElementIdArray elements, ref DrxFla2BVData outputGroupData)
        {
            // Same depth limit as _compute2BVFormGroup; this variant only fills room lines and
            // tracks neither unclaimed rooms nor the list of all rooms.
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }
            DrxRoomDataForExport aRoomDataForLine2BV = null;

            // 1. get the room group data of the selected room group
            ResultStatus aRes = ResultStatus.kOk;
            // The output record must exist and must already carry its mRoomGroupData, because each
            // room line below is built against that group's element.
            if (null == outputGroupData)
            {
                return ResultStatus.kInvalidData;
            }

            // 2. iterate over the frist level room elements, //get room data for each room
            foreach (Element anEle in elements)
            {
                // A non-room element is looked up as a room group and its members are walked one
                // level deeper.
                Room aRoom = anEle as Room;
                if (null == aRoom)
                {
                    // group
                    if (0 <= callLevel)
                    {
                        DrxRoomGroupData theRoomGroupData = null;
                        // This aRes is overwritten by later steps, so a missing subgroup does not
                        // fix the final return value.
                        aRes = DrxRoomGroupManager.instance().getRoomGroupData(anEle, ref theRoomGroupData);
                        switch (aRes)
                        {
                            // kElementReferencesLost and kNotFound are tolerated like kOk, so the
                            // walk continues into whatever group data was returned; any other
                            // status ends the whole walk with that status.
                            case ResultStatus.kOk:
                            case ResultStatus.kElementReferencesLost:
                            case ResultStatus.kNotFound:
                                {
                                    DrxElementIdArray theElements = theRoomGroupData.Elements;
                                    // The nested call's return value is not used; its room lines
                                    // are appended to the same outputGroupData.
                                    _update2BVFormGroup(callLevel + 1, ref theElements, ref outputGroupData);
                                    break;
                                }
                            default:
                                return aRes;
                        }
                    }
                }
                else
                {
                    if (DrxRoomManager.instance().isRoomNotDeleted(aRoom))
                    {
                        // Unlike _compute2BVFormGroup, every room, including one found in a
                        // subgroup, is exported against the top-level group element stored on the
                        // output record.
                        DrxRoomGroupData theRoomGroupData = outputGroupData.mRoomGroupData;
                        if (null == theRoomGroupData)
                        {
                            // Without a group on the record, the loop stops and kInvalidData is
                            // returned; room lines added before this point stay in the record.
                            aRes = ResultStatus.kInvalidData;
                            break;
                        }
                        aRes = DrxRoomManager.instance().getRoomDataForExport(aRoom, theRoomGroupData.Element, ref aRoomDataForLine2BV);

                        if (null == aRoomDataForLine2BV)
                        {
                            continue;
                        }
                        // add room data to group data
                        outputGroupData.mRoomDatas.add(aRoomDataForLine2BV);
                    }
                }
            }

            // Returns the status of the last step, which can be a getRoomDataForExport result or
            // kInvalidData from the break above.
            return aRes;
        }

        /// <summary>
        /// Compute areas per NFA formulas (base on dIN277_***) on every floor.
        /// </summary>
        /// <param name="bFormulas">Use areas per NFA types when false, otherwise, use them per NFA formulas.</param>
        /// <param name="floorData">The floor data with all info of the room and area formulas.</param>
        /// <param name="GFAData">The data per level GFA.</param>
        /// <param name="datasGFA">The total, per CFA, per GFP and per NFA data arrays.</param>
        /// <returns>Operation result.</returns>
        protected virtual ResultStatus _computeGFA([MarshalAs(UnmanagedType.U1)]bool bFormulas, DrxFloorData floorData, DrxFlaGFAData GFAData, DrxFlaGFADataArray datasGFA)
        {
            Level aLevel = null;
            ResultStatus aRes = ResultStatus.kOk;

            // get resource manager
            DrxResourceManager aResMan = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            // The CFA and GFA name prefixes come from the international module's resources;
            // without that manager nothing is accumulated and kInvalidData is returned.
            if (null == aResMan)
            {
                return ResultStatus.kInvalidData;
            }
            string aCFAPrefix = aResMan.getString("XLS_CFA_PREFIX");
            string aGFAPrefix = aResMan.getString("XLS_GFA_PREFIX");
            aLevel = null;

            // process all rooms (NFA)

            string levelName = null;
            // Sorting first fixes the order in which room entries are appended to each level's
            // mExcelData.
            floorData.NFAFormulaData.sort();

            // Pass 1 handles rooms, which feed the NFA entry lists and the level and building NFA
            // totals.
            for (int i = 0; i < floorData.NFAFormulaData.size(); ++i)
            {
                PrilavelRoomData aRoomData = floorData.NFAFormulaData.getAt(i) as PrilavelRoomData;
                if (null == aRoomData)
                {
                    continue;
                }
                if (null == aRoomData.Element)
                {
                    continue;
                }
                DrxDeuRoomCategoryData aCategory = null;
                if (aRoomData.CategoryData.CustomDataArray.size() > 0)
                {
                    aCategory = aRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
                }
                if (null == aCategory)
                {
                    continue;
                }
                // The level name keys the per-level record: the element's own name if it is a
                // Level, else its host level, else the literal "UnKnOnWn", which gathers rooms
                // whose level cannot be found into one record.
                Level level = aRoomData.Element as Level;
                if (null != level)
                {
                    levelName = level.Name;
                }
                else
                {
                    aRes = DrxUtil.getLevel(aRoomData.Element, ref aLevel);
                    if (ResultStatus.kOk == aRes && null != aLevel)
                    {
                        levelName = aLevel.Name;
                    }
                    else
                    {
                        levelName = "UnKnOnWn";
                    }
                }
                // Entries with UseSelection kNo are handled only in the formula pass, and entries
                // with kYes only in the type pass, so a kYes or kNo entry is counted once across
                // the two calls from computeOutputData.
                if (YesNo.kNo == floorData.NFAData.UseSelection && !bFormulas)// Area NFA
                {
                    continue;
                }
                if (YesNo.kYes == floorData.NFAData.UseSelection && bFormulas)// Area NFA
                {
                    continue;
                }

                // find storeys data
                GFAData = datasGFA.mData.getAt(levelName) as DrxFlaGFAData;
                // A level seen for the first time gets a new record, inserted in name order with
                // the shared string comparer, so later lookups by the same name find it.
                if (null == GFAData)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(levelName, GFAData, DrxStringArray.getStringComparer());
                }
                DrxFlaGFAEntryData aRoomInfo = new DrxFlaGFAEntryData();
                // Number
                string aNumber = aRoomData.Number;
                // Row name is the room number, or the category name when the number is null or
                // empty.
                aRoomInfo.mName = aNumber;
                if (string.IsNullOrEmpty(aNumber))
                {
                    aRoomInfo.mName = aRoomData.CategoryData.Name;
                }
                // Name
                string aName = aRoomData.Name;
                // Row description is the room name; when it is empty, the type pass falls back to
                // the category name and the formula pass to the category comments.
                aRoomInfo.mDescription = aName;
                if (string.IsNullOrEmpty(aName))
                {
                    if (!bFormulas)
                    {
                        aRoomInfo.mDescription = aRoomData.CategoryData.Name;
                    }
                    else
                    {
                        aRoomInfo.mDescription = aRoomData.CategoryData.Comments;
                    }
                }
                // The row's real area is added under the category's range, so one row carries its
                // area in exactly one of the range slots.
                if (aRoomInfo.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        aRoomInfo.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aRoomData[AreaCalculationType.kReal],
                            aCategory.Range);
                    }
                }
                // The row is tagged as NFA and linked to the room element before being appended to
                // the level's output rows.
                aRoomInfo.mGFAType = DrxFlaGFAEntryData.GFAType.kNFA;
                aRoomInfo.mRoom.setElement(aRoomData.Element);
                GFAData.mExcelData.Add(aRoomInfo);
                // set per NFA types data
                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    // The same real area also goes into the level's NFA total and, below, into the
                    // building-wide NFA total, which later serve as the numerators for the NFA
                    // percentages.
                    DrxDeuFloorDataBase aDataArea =
                        GFAData.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aRoomData[AreaCalculationType.kReal],
                            aCategory.Range);
                    }
                }
                // set total NFA
                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea = datasGFA.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aRoomData[AreaCalculationType.kReal],
                            aCategory.Range);
                    }
                }
            }

            // process all areas Vflaini

            for (int i = 0; i < floorData.CFAFormulaData.size(); ++i)
            {
                // Pass 2 handles CFA floor areas; each one needs its German extension data, which
                // supplies the range.
                DrxFloorAreaCFAData aAreaData = floorData.CFAFormulaData.getAt(i) as DrxFloorAreaCFAData;

                if (null == aAreaData)
                {
                    continue;
                }

                DrxDeuFloorAreaCFAData aAreaExtData = null;
                if (aAreaData.CustomDataArray.size() > 0)
                {
                    aAreaExtData = aAreaData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFAData;
                }
                if (null == aAreaExtData)
                {
                    continue;
                }
                // Same pass split by UseSelection as for the rooms above.
                if (YesNo.kNo == floorData.CFAData.UseSelection && !bFormulas)
                {
                    continue;
                }
                if (YesNo.kYes == floorData.CFAData.UseSelection && bFormulas)
                {
                    continue;
                }

                // find storeys data
                GFAData = datasGFA.mData.getAt(aAreaData.Level.Name) as DrxFlaGFAData;
                if (null == GFAData)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(aAreaData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                }
                DrxFlaGFAEntryData aAreaInfo = new DrxFlaGFAEntryData();
                // Areas taken by type keep their plain name; otherwise the CFA prefix from the
                // resources is placed in front of it.
                if (YesNo.kNo == floorData.CFAData.UseSelection)
                {
                    aAreaInfo.mName = aAreaData.Name;
                }
                else
                {
                    aAreaInfo.mName = aCFAPrefix + aAreaData.Name;

                }
                aAreaInfo.mDescription = aAreaData.Comment;
                if (aAreaInfo.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        aAreaInfo.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aAreaData.Area,
                            aAreaExtData.Range);
                    }
                }
                // Each CFA row adds its area to the level's mTotalCFA and to the building-wide
                // mTotalCFA under its range.
                aAreaInfo.mGFAType = DrxFlaGFAEntryData.GFAType.kCFA;
                GFAData.mExcelData.Add(aAreaInfo);
                // set total CFA
                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        GFAData.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aAreaData.Area,
                            aAreaExtData.Range);
                    }
                }
                // set total CFA
                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        datasGFA.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            aAreaData.Area,
                            aAreaExtData.Range);
                    }
                }
            }

            // process all areas Vflaini

            for (int i = 0; i < floorData.GFAFormulaData.size(); ++i)
            {
                // Pass 3 handles GFA floor areas; their range is read from extension data of the
                // same type as in the CFA pass.
                DrxFloorAreaGFAData aAreaData = floorData.GFAFormulaData.getAt(i) as DrxFloorAreaGFAData;

                if (null == aAreaData)
                {
                    continue;
                }

                DrxDeuFloorAreaCFAData aAreaExtData = null;
                if (aAreaData.CustomDataArray.size() > 0)
                {
                    aAreaExtData = aAreaData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFAData;
                }
                if (null == aAreaExtData)
                {
                    continue;
                }
                if (YesNo.kNo == floorData.GFAData.UseSelection && !bFormulas)
                {
                    continue;
                }
                if (YesNo.kYes == floorData.GFAData.UseSelection && bFormulas)
                {
                    continue;
                }

                // find storeys data
                GFAData = datasGFA.mData.getAt(aAreaData.Level.Name) as DrxFlaGFAData;
                if (null == GFAData)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(aAreaData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                }
                double signBasedArea = aAreaData.Area;
                // Sign kNo turns the area into a deduction: an area of 12.5 becomes -12.5 and
                // lowers the row, level and building GFA totals by that amount.
                if (YesNo.kNo == aAreaData.Sign)
                {
                    signBasedArea = signBasedArea * -1;
                }
                DrxFlaGFAEntryData aAreaInfo = new DrxFlaGFAEntryData();
                // Same naming rule as for CFA rows, using the GFA prefix.
                if (YesNo.kNo == floorData.GFAData.UseSelection)
                {
                    aAreaInfo.mName = aAreaData.Name;
                }
                else
                {
                    aAreaInfo.mName = aGFAPrefix + aAreaData.Name;
                }
                aAreaInfo.mDescription = aAreaData.Comment;
                if (aAreaInfo.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        aAreaInfo.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            signBasedArea,
                            aAreaExtData.Range);
                    }
                }
                // GFA rows feed the level and building GFA totals, and those totals become the
                // divisors for every percentage in computeOutputData.
                aAreaInfo.mGFAType = DrxFlaGFAEntryData.GFAType.kGFA;
                GFAData.mExcelData.Add(aAreaInfo);
                // set total GFA
                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        GFAData.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            signBasedArea,
                            aAreaExtData.Range);
                    }
                }
                // set total GFA
                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        datasGFA.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            signBasedArea,
                            aAreaExtData.Range);
                    }
                }
            }

            // Statuses from getLevel do not reach this value, so the method returns kOk unless the
            // resource manager is missing.
            return aRes;
        }

        /// <summary>
        /// Compute the FLA NFA totals data per room starting from the FLA NFA total data array.
        /// </summary>
        /// <param name="roomData">The room data</param>
        /// <param name="flaNFAData">The FLA NFA data.</param>
        /// <param name="flaNFADataArray">The FLA NFA data array.</param>
        /// <returns>Operation result.</returns>
        protected virtual ResultStatus computeFlaNFATotalsData(PrilavelRoomData roomData, DrxFlaNFAData flaNFAData, DrxFlaNFADataArray flaNFADataArray)
        {
            // Called once per room record; the room, its German category, the room's NFA record
            // and the array-wide totals must all be present, or kInvalidData is returned before
            // anything is added.
            if (null == roomData)
            {
                return ResultStatus.kInvalidData;
            }
            DrxDeuRoomCategoryData aCategory = null;
            if (roomData.CategoryData.CustomDataArray.size() > 0)
            {
                aCategory = roomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryData;
            }
            if (null == aCategory)
            {
                return ResultStatus.kInvalidData;
            }

            if (null == flaNFAData)
            {
                return ResultStatus.kInvalidData;
            }
            if (null == flaNFADataArray)
            {
                return ResultStatus.kInvalidData;
            }

            double areaResult;
            // create totals areas structures
            DrxDeuFlaNFATotalsData flaNFATotalsLocalByType =
                DrxDeuFlaNFATotalsData.getFromStringArrayAsInfo(
                    aCategory.AreaTypeDIN277_1,
                    flaNFAData.mTotalsByType);
            // The four totals buckets are keyed by the category's DIN 277-1 area type and DIN
            // 277-2 NFA division, once in the room's own record and once in the array-wide record;
            // if any lookup returns null, the method stops with kInvalidData.
            if (null == flaNFATotalsLocalByType)
            {
                return ResultStatus.kInvalidData;
            }
            DrxDeuFlaNFATotalsData flaNFATotalsLocalByNFADivision =
                DrxDeuFlaNFATotalsData.getFromStringArrayAsInfo(
                    aCategory.NFADivisionDIN277_2,
                    flaNFAData.mTotalsByNFADivision);
            if (null == flaNFATotalsLocalByNFADivision)
            {
                return ResultStatus.kInvalidData;
            }
            DrxDeuFlaNFATotalsData flaNFATotalsByType =
                DrxDeuFlaNFATotalsData.getFromStringArrayAsInfo(
                    aCategory.AreaTypeDIN277_1,
                    flaNFADataArray.mTotalsByType);
            if (null == flaNFATotalsByType)
            {
                return ResultStatus.kInvalidData;
            }
            DrxDeuFlaNFATotalsData flaNFATotalsByNFADivision =
                DrxDeuFlaNFATotalsData.getFromStringArrayAsInfo(
                    aCategory.NFADivisionDIN277_2,
                    flaNFADataArray.mTotalsByNFADivision);
            if (null == flaNFATotalsByNFADivision)
            {
                return ResultStatus.kInvalidData;
            }
            // get room state
            RoomState roomState = DrxRoomManager.instance().getRoomState(roomData.Element as Room);
            // set totals and local totals
            DrxSubRoomData aSubRoomData = null;
            // Sub-room areas feed the four type and division buckets; the room's own total is
            // added separately after the loop.
            for (int i = 0; i < roomData.SubRoomDatas.size(); ++i)
            {
                aSubRoomData = roomData.SubRoomDatas.getAt(i) as DrxSubRoomData;
                if (null == aSubRoomData)
                {
                    continue;
                }
                // set area offset (it's used only when the subtotal is %)
                areaResult = aSubRoomData[AreaCalculationType.kReal];
                // A sub-area whose sign is kNo is subtracted: 8.0 becomes -8.0.
                if (YesNo.kNo == aSubRoomData.SignPositive)
                {
                    areaResult = areaResult * -1;
                }

                // only add areas over 100%
                if (100 <= aSubRoomData.Accountability || YesNo.kNo != aSubRoomData.SignPositive)
                {
                    // add data, room needs to be active
                    // do not consider ignored sub-areas
                    if (YesNo.kYes != aSubRoomData.Ignore &&
                        roomState == RoomState.kValid)
                    {
                        // A sub-area is added when its accountability is at least 100 or its sign
                        // is not kNo, it is not ignored, and the room is valid. So a deduction at
                        // 50% accountability is skipped, while a positive sub-area at 50% is still
                        // added.
                        flaNFATotalsLocalByType.addAreaByRangeAndHeightComputable((double)areaResult,
                            aCategory.Range, aSubRoomData.HeightComputable);
                        flaNFATotalsLocalByNFADivision.addAreaByRangeAndHeightComputable((double)areaResult,
                            aCategory.Range, aSubRoomData.HeightComputable);
                        flaNFATotalsByType.addAreaByRangeAndHeightComputable((double)areaResult,
                            aCategory.Range, aSubRoomData.HeightComputable);
                        flaNFATotalsByNFADivision.addAreaByRangeAndHeightComputable((double)areaResult,
                            aCategory.Range, aSubRoomData.HeightComputable);
                    }
                }
            }
            // add area to totals
            if (roomState == RoomState.kValid)
            {
                // The room's whole real area goes into the room-level and array-wide totals under
                // the category range; this uses the room's own area, not the sum of sub-areas, and
                // only when the room is valid.
                if (flaNFAData.mTotals.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        flaNFAData.mTotals.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            roomData[AreaCalculationType.kReal],
                            aCategory.Range);
                    }
                }

                if (flaNFADataArray.mTotals.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBase aDataArea =
                        flaNFADataArray.mTotals.CustomDataArray.getAt(0) as DrxDeuFloorDataBase;
                    if (null != aDataArea)
                    {
                        aDataArea.addAreaByRange(
                            roomData[AreaCalculationType.kReal],
                            aCategory.Range);
                    }
                }
            }

            // Invalid rooms and skipped sub-areas still return kOk; they simply add nothing.
            return ResultStatus.kOk;
        }
    }
}
