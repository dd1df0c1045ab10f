/*
 * Builds DIN 277 area output for a Revit model. _computeGFA collects room NFA rows and CFA and GFA
 * formula rows into level-keyed entries with running totals, and computeOutputData turns those
 * totals into percentages of gross floor area. computeOutputData calls _computeGFA twice, once per
 * selection mode, and both passes fill the same datasGFA before scaling each level and then the
 * overall totals. Every sum lives in the first element of a record's CustomDataArray, split by
 * room enclosure R and S. The group walkers gather room export data from nested room groups, and
 * instance() hands out one shared manager.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxDeu;


using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Overrides the area-output hooks of DrxOutputManagerDeu. Every sum it reads or writes is
    /// expected in a DIN 277 record at index 0 of a CustomDataArray; records of another type are
    /// skipped or rejected.
    /// </summary>
    public class DrxOutputManagerDeu_DIN277_2016 : DrxOutputManagerDeu
    {
        public DrxOutputManagerDeu_DIN277_2016() { }


        /// <summary>
        /// Fills datasGFA and then rewrites its percentage records. Each level entry in
        /// datasGFA.mData and the overall datasGFA must hold all six DIN 277 records: three shares
        /// and three totals. The first missing record returns kInvalidInput at once, leaving levels
        /// already visited converted and later levels and the overall totals untouched. Otherwise
        /// it returns the status of the last mData read, or kOk when mData is empty.
        /// </summary>
        public override ResultStatus computeOutputData(DrxFloorData floorData, DrxFlaGFADataArray datasGFA)
        {
            ResultStatus eStatus = ResultStatus.kOk;
            string sLevel = null;
            object oData = null;
            DrxFlaGFAData GFAData = null;
            // The false pass adds rows whose UseSelection is kYes, and the true pass adds those
            // whose UseSelection is kNo, so with only those two values each row lands once.
            // GFAData goes in as null and is only a working variable inside. Statuses from both
            // passes are discarded.
            _computeGFA(false, floorData, GFAData, datasGFA);
            _computeGFA(true, floorData, GFAData, datasGFA);
            sLevel = null;
            // mData is kept sorted by level name by insertSorted in _computeGFA, so levels are
            // visited in that order.
            for (int k = 0; k < datasGFA.mData.Count; k++)
            {
                eStatus = datasGFA.mData.getAt(k, ref sLevel, ref oData);
                GFAData = oData as DrxFlaGFAData;
                if (GFAData != null)
                {
                    double gfaArea = GFAData.mTotalGFA.Area;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFAPerGFA = null;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFAPerNFA = null;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFAPerCFA = null;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFATotalGFA = null;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFATotalNFA = null;
                    DrxDeuFloorDataBaseDIN277_2016 datasGFATotalCFA = null;

                    if (GFAData.mPerGFA.CustomDataArray.size() > 0)
                    {
                        datasGFAPerGFA = GFAData.mPerGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFAPerGFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (GFAData.mPerNFA.CustomDataArray.size() > 0)
                    {
                        datasGFAPerNFA = GFAData.mPerNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFAPerNFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (GFAData.mPerCFA.CustomDataArray.size() > 0)
                    {
                        datasGFAPerCFA = GFAData.mPerCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFAPerCFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (GFAData.mTotalGFA.CustomDataArray.size() > 0)
                    {
                        datasGFATotalGFA = GFAData.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFATotalGFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                    {
                        datasGFATotalNFA = GFAData.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFATotalNFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (GFAData.mTotalCFA.CustomDataArray.size() > 0)
                    {
                        datasGFATotalCFA = GFAData.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    }

                    if (null == datasGFATotalCFA)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    // The denominator is the level's GFA total over all enclosures. A value equal
                    // to zero under DrxUtilDb.compare would make every share a division by zero,
                    // so all shares are set to 0 instead.
                    double totalGFA = datasGFATotalGFA.getAreaByEnclosure(RoomEnclosure.kTotal);
                    if (DrxUtilDb.compare(totalGFA, 0.0) == CompareStatus.kEquals)
                    {
                        datasGFAPerGFA.AreaEnclosureR = 0.0;
                        datasGFAPerGFA.AreaEnclosureS = 0.0;

                        datasGFAPerCFA.AreaEnclosureR = 0.0;
                        datasGFAPerCFA.AreaEnclosureS = 0.0;

                        datasGFAPerNFA.AreaEnclosureR = 0.0;
                        datasGFAPerNFA.AreaEnclosureS = 0.0;

                        GFAData.mPerGFA.Area = 0.0;
                        GFAData.mPerCFA.Area = 0.0;
                        GFAData.mPerNFA.Area = 0.0;
                    }
                    else
                    {
                        // Dividing by one hundredth of the total turns each sum into a percentage.
                        // Example: a total GFA of 250 gives 2.5, so an NFA enclosure R sum of 200
                        // becomes 80 and a GFA enclosure S sum of 25 becomes 10.
                        totalGFA = (totalGFA / 100.0);

                        datasGFAPerGFA.AreaEnclosureR = datasGFATotalGFA.AreaEnclosureR / totalGFA;
                        datasGFAPerNFA.AreaEnclosureR = datasGFATotalNFA.AreaEnclosureR / totalGFA;
                        datasGFAPerCFA.AreaEnclosureR = datasGFATotalCFA.AreaEnclosureR / totalGFA;

                        datasGFAPerGFA.AreaEnclosureS = datasGFATotalGFA.AreaEnclosureS / totalGFA;
                        datasGFAPerNFA.AreaEnclosureS = datasGFATotalNFA.AreaEnclosureS / totalGFA;
                        datasGFAPerCFA.AreaEnclosureS = datasGFATotalCFA.AreaEnclosureS / totalGFA;

                        // The per-type Area fields use the plain Area values of the total
                        // containers as numerators, while the denominator still comes from the DIN
                        // 277 record's enclosure total.
                        GFAData.mPerGFA.Area = GFAData.mTotalGFA.Area / totalGFA;
                        GFAData.mPerNFA.Area = GFAData.mTotalNFA.Area / totalGFA;
                        GFAData.mPerCFA.Area = GFAData.mTotalCFA.Area / totalGFA;
                    }
                }
            }
            // Applies the same record checks and scaling as for each level, once, to the overall
            // totals that _computeGFA summed across every level.
            double gfaAreaTotal = datasGFA.mTotalGFA.Area;
            DrxDeuFloorDataBaseDIN277_2016 datasGFAPerGFATotal = null;
            DrxDeuFloorDataBaseDIN277_2016 datasGFAPerNFATotal = null;
            DrxDeuFloorDataBaseDIN277_2016 datasGFAPerCFATotal = null;
            DrxDeuFloorDataBaseDIN277_2016 datasGFATotalGFATotal = null;
            DrxDeuFloorDataBaseDIN277_2016 datasGFATotalNFATotal = null;
            DrxDeuFloorDataBaseDIN277_2016 datasGFATotalCFATotal = null;
            if (datasGFA.mPerGFA.CustomDataArray.size() > 0)
            {
                datasGFAPerGFATotal = datasGFA.mPerGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFAPerGFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            if (datasGFA.mPerNFA.CustomDataArray.size() > 0)
            {
                datasGFAPerNFATotal = datasGFA.mPerNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFAPerNFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            if (datasGFA.mPerCFA.CustomDataArray.size() > 0)
            {
                datasGFAPerCFATotal = datasGFA.mPerCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFAPerCFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            if (datasGFA.mTotalGFA.CustomDataArray.size() > 0)
            {
                datasGFATotalGFATotal = datasGFA.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFATotalGFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
            {
                datasGFATotalNFATotal = datasGFA.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFATotalNFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            if (datasGFA.mTotalCFA.CustomDataArray.size() > 0)
            {
                datasGFATotalCFATotal = datasGFA.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            }

            if (null == datasGFATotalCFATotal)
            {
                return ResultStatus.kInvalidInput;
            }

            // A zero overall GFA sets all overall shares to 0 rather than dividing.
            double totalGFATotal = datasGFATotalGFATotal.getAreaByEnclosure(RoomEnclosure.kTotal);
            if (DrxUtilDb.compare(totalGFATotal, 0.0) == CompareStatus.kEquals)
            {
                datasGFAPerGFATotal.AreaEnclosureR = 0.0;
                datasGFAPerGFATotal.AreaEnclosureS = 0.0;

                datasGFAPerCFATotal.AreaEnclosureR = 0.0;
                datasGFAPerCFATotal.AreaEnclosureS = 0.0;

                datasGFAPerNFATotal.AreaEnclosureR = 0.0;
                datasGFAPerNFATotal.AreaEnclosureS = 0.0;

                datasGFA.mPerGFA.Area = 0.0;
                datasGFA.mPerCFA.Area = 0.0;
                datasGFA.mPerNFA.Area = 0.0;
            }
            else
            {
                // Example: an overall GFA of 1000 becomes 10, so an overall CFA Area of 150
                // becomes 15 percent.
                totalGFATotal = (totalGFATotal / 100.0);

                datasGFAPerGFATotal.AreaEnclosureR = datasGFATotalGFATotal.AreaEnclosureR / totalGFATotal;
                datasGFAPerNFATotal.AreaEnclosureR = datasGFATotalNFATotal.AreaEnclosureR / totalGFATotal;
                datasGFAPerCFATotal.AreaEnclosureR = datasGFATotalCFATotal.AreaEnclosureR / totalGFATotal;

                datasGFAPerGFATotal.AreaEnclosureS = datasGFATotalGFATotal.AreaEnclosureS / totalGFATotal;
                datasGFAPerNFATotal.AreaEnclosureS = datasGFATotalNFATotal.AreaEnclosureS / totalGFATotal;
                datasGFAPerCFATotal.AreaEnclosureS = datasGFATotalCFATotal.AreaEnclosureS / totalGFATotal;

                datasGFA.mPerGFA.Area = datasGFA.mTotalGFA.Area / totalGFATotal;
                datasGFA.mPerNFA.Area = datasGFA.mTotalNFA.Area / totalGFATotal;
                datasGFA.mPerCFA.Area = datasGFA.mTotalCFA.Area / totalGFATotal;
            }
            return eStatus;
        }

        /// <summary>
        /// Returns the shared manager, creating it on the first call; later calls get the same
        /// object.
        /// </summary>
        public static DrxIAreasOutputManager instance()
        {
            if (mInstance == null)
            {
                mInstance = new DrxOutputManagerDeu_DIN277_2016();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Walks a Revit room group and appends export data for each live room to
        /// outputGroupData.mRoomDatas, descending into nested groups. callLevel counts depth: calls
        /// at 50 or deeper return kError to bound nesting, only a call at 0 or below stores the
        /// group data, and a negative callLevel stops descent. Statuses of nested calls are
        /// discarded; the result is the last status set at this level.
        /// </summary>
        protected override ResultStatus _compute2BVFormGroup(int callLevel,
                                                             Autodesk.Revit.DB.Element group,
                                                             DrxIntSortedArray roomsForVirtualGroup,
                                                             ref DrxFla2BVData outputGroupData,
                                                             Autodesk.Revit.DB.ElementArray allRooms,
                                                             DrxFla2BVDataArray datas2BV)
        {
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }

            if (null == group)
            {
                return ResultStatus.kInvalidInput;
            }

            if (null == outputGroupData)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxRoomDataForExport outputData = null;
            ResultStatus eStatus;

            DrxRoomGroupData groupData = null;
            // Returns the lookup status if the group data cannot be read, before anything is
            // written to outputGroupData.
            eStatus = DrxRoomGroupManager.instance().getRoomGroupData(group, ref groupData);
            if (eStatus != ResultStatus.kOk)
            {
                return eStatus;
            }

            // Only the outermost call records its group, so nested calls keep the top group in
            // mRoomGroupData while their rooms are exported against their own group.
            if (callLevel <= 0)
            {
                outputGroupData.mRoomGroupData = groupData;
            }

            // A nested call, with callLevel above 0, relies on the outer call having set this.
            // Reached with a positive callLevel and no stored group, it returns kInvalidInput.
            if (null == outputGroupData.mRoomGroupData)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (Autodesk.Revit.DB.Element element in groupData.Elements)
            {
                Room room = element as Room;
                if (null == room)
                {
                    // Non-room members are treated as nested groups, and each nested call runs
                    // with callLevel one higher.
                    if (callLevel >= 0)
                    {
                        _compute2BVFormGroup(callLevel + 1,
                                             element,
                                             roomsForVirtualGroup,
                                             ref outputGroupData,
                                             allRooms,
                                             datas2BV);
                    }
                    continue;
                }

                if (DrxRoomManager.instance().isRoomNotDeleted(room))
                {
                    // Exports the room against the group that holds it directly, which for a
                    // nested room is the subgroup rather than the top group. A null result skips
                    // the room without touching the other collections.
                    eStatus = DrxRoomManager.instance().getRoomDataForExport(room, groupData.Element, ref outputData);
                    if (null == outputData)
                    {
                        continue;
                    }
                    outputGroupData.mRoomDatas.add(outputData);
                    // Removing the room id from roomsForVirtualGroup leaves only rooms found in no
                    // group. addUnique keeps allRooms free of duplicates when a room is reached
                    // more than once.
                    roomsForVirtualGroup.remove(room.Id.IntegerValue);
                    eStatus = DrxUtil.addUnique(allRooms, room);
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Rebuilds the export rows for a group's element list into outputGroupData, recursing into
        /// nested groups with the same depth cap of 50. Unlike _compute2BVFormGroup it never sets
        /// mRoomGroupData. It needs that field already set and exports every room, nested ones
        /// included, against that stored top group element.
        /// </summary>
        protected override ResultStatus _update2BVFormGroup(int callLevel,
                                                                 ref DrxElementIdArray elements,
                                                                 ref DrxFla2BVData outputGroupData)
        {
            if (callLevel >= 50)
            {
                return ResultStatus.kError;
            }

            DrxRoomGroupData groupData = null;
            DrxRoomDataForExport outputData = null;
            ResultStatus eStatus = ResultStatus.kOk;

            if (null == outputGroupData)
            {
                return ResultStatus.kInvalidInput;
            }

            // The loop variable is typed Element, so each item of elements is cast to it, and
            // items that are not rooms are handled as groups.
            foreach (Autodesk.Revit.DB.Element element in elements)
            {
                Room room = element as Room;
                if (null == room)
                {
                    if (callLevel >= 0)
                    {
                        // groupData is reset before each lookup, so a lookup that leaves it unset
                        // cannot reuse the previous subgroup's data through the ref argument.
                        groupData = null;
                        eStatus = DrxRoomGroupManager.instance().getRoomGroupData(element, ref groupData);
                        // kFail and kNotFound still let the subgroup be walked, just like
                        // kOk. Any other status ends the whole update and is returned.
                        switch (eStatus)
                        {
                            case ResultStatus.kOk:
                            case ResultStatus.kFail:
                            case ResultStatus.kNotFound:
                                DrxElementIdArray subGroupElements = groupData.Elements;
                                // The nested call's status is discarded; only an unexpected lookup
                                // status ends this loop.
                                _update2BVFormGroup(callLevel + 1,
                                                    ref subGroupElements,
                                                    ref outputGroupData);
                                break;
                            default:
                                //Another error which not handled here
                                return eStatus;
                        }
                    }
                    continue;
                }

                if (DrxRoomManager.instance().isRoomNotDeleted(room))
                {
                    // A live room with no stored top group returns kInvalidInput, after rows for
                    // earlier rooms have already been added.
                    if (null == outputGroupData.mRoomGroupData)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    eStatus = DrxRoomManager.instance().getRoomDataForExport(room, outputGroupData.mRoomGroupData.Element, ref outputData);

                    // A room without export data is skipped. The returned status is whatever the
                    // last export call or group lookup gave.
                    if (null != outputData)
                    {
                        outputGroupData.mRoomDatas.add(outputData);
                    }
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Adds one pass of rows to datasGFA: NFA rows from rooms, then CFA rows, then GFA rows.
        /// Each row becomes an entry in the mExcelData list of its level entry. Its area is added
        /// by enclosure to that level's total and to the overall total of the same kind. bFormulas
        /// picks which rows this pass takes, using each kind's UseSelection. It returns kOk unless
        /// the last getLevel call in the NFA loop gave another status.
        /// </summary>
        protected override ResultStatus _computeGFA(
            [MarshalAs(UnmanagedType.U1)] Boolean bFormulas, 
            DrxFloorData floorData, 
            DrxFlaGFAData GFAData, 
            DrxFlaGFADataArray datasGFA)
        {
            ResultStatus eStatus = ResultStatus.kOk;
            Level level = null;

            // Without a resource manager, no row is added and kInvalidInput is returned.
            DrxResourceManager resManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (null == resManager)
            {
                return ResultStatus.kInvalidInput;
            }

            // These prefixes go in front of CFA and GFA row names when that kind's UseSelection is
            // not kNo.
            string sXLS_CFA_PREFIX = resManager.getString("XLS_CFA_PREFIX");
            string sXLS_GFA_PREFIX = resManager.getString("XLS_GFA_PREFIX");
            level = null;

            // Room rows are appended to each level's mExcelData in the order this sort leaves.
            floorData.NFAFormulaData.sort();
            for (int k = 0; k < floorData.NFAFormulaData.size(); k++)
            {
                PrilavelRoomData roomData = floorData.NFAFormulaData.getAt(k) as PrilavelRoomData;
                if (null == roomData)
                {
                    continue;
                }

                if (null == roomData.Element)
                {
                    continue;
                }

                DrxDeuRoomCategoryDataDIN277_2016 categoryFactoryData = null;
                if (roomData.CategoryData.CustomDataArray.size() > 0)
                {
                    categoryFactoryData = roomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                }

                // A room whose category carries no DIN 277 record is skipped, so its area reaches
                // no entry and no total.
                if (null == categoryFactoryData)
                {
                    continue;
                }

                // The row is filed under a level name: the element's own name if it is a Level,
                // else the level found by DrxUtil.getLevel, else a fixed placeholder, so all rooms
                // with no level share one entry.
                string sLevel = "";
                Autodesk.Revit.DB.Level levelElement = roomData.Element as Autodesk.Revit.DB.Level;
                if(null != levelElement)
                {
                    sLevel = levelElement.Name;
                }
                else
                {
                    eStatus = DrxUtil.getLevel(roomData.Element, ref level);
                    if ((ResultStatus.kOk == eStatus) && (null != level))
                    {
                        sLevel = level.Name;
                    }
                    else
                    {
                        sLevel = "UnKnOnWn";
                    }
                }

                // This is the pass filter: with UseSelection kNo, room rows are taken only in the
                // formulas pass, and with kYes only in the other pass. The level name has already
                // been worked out, but nothing is written for a skipped room.
                if ((YesNo.kNo == floorData.NFAData.UseSelection) && (!bFormulas))
                {
                    continue;
                }

                if ((YesNo.kYes == floorData.NFAData.UseSelection) && (bFormulas))
                {
                    continue;
                }

                // Looks up the level entry by name. A new entry is inserted with the sorted string
                // comparer so mData stays in name order, and later rows for the same level reuse
                // it.
                GFAData = datasGFA.mData.getAt(sLevel) as DrxFlaGFAData;
                if (null == GFAData)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(sLevel, GFAData, DrxStringArray.getStringComparer());
                }

                DrxFlaGFAEntryData entryData = new DrxFlaGFAEntryData();
                    
                // The row name falls back to the category name when the room has no number. When
                // the room has no name, the description falls back to the category name in the
                // selection pass or to the category comments in the formulas pass.
                entryData.mName = roomData.Number;
                if(string.IsNullOrEmpty(roomData.Number))
                {
                    entryData.mName = roomData.CategoryData.Name;
                }

                entryData.mDescription = roomData.Name;
                if (string.IsNullOrEmpty(roomData.Name))
                {
                    if (!bFormulas)
                    {
                        entryData.mDescription = roomData.CategoryData.Name;
                    }
                    else
                    {
                        entryData.mDescription = roomData.CategoryData.Comments;
                    }
                }

                // Writes only if the freshly built entry already carries a DIN 277 range record.
                // The room's real area goes under its category's enclosure.
                if (entryData.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataCFA = entryData.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataCFA)
                    {
                        floorDataCFA.addAreaByEnclosure(roomData[AreaCalculationType.kReal], categoryFactoryData.RoomEnclosure);
                    }
                }

                // Marks the entry as an NFA row and links it to the room element.
                entryData.mGFAType = DrxFlaGFAEntryData.GFAType.kNFA;
                entryData.mRoom.setElement(roomData.Element);
                GFAData.mExcelData.Add(entryData);

                // The same real area is added to the level's NFA total and then to the overall NFA
                // total; computeOutputData later reads both.
                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalNFA = GFAData.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalNFA)
                    {
                        floorDataTotalNFA.addAreaByEnclosure(roomData[AreaCalculationType.kReal], categoryFactoryData.RoomEnclosure);
                    }
                }

                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalNFA = datasGFA.mTotalNFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalNFA)
                    {
                        floorDataTotalNFA.addAreaByEnclosure(roomData[AreaCalculationType.kReal], categoryFactoryData.RoomEnclosure);
                    }
                }
            }

            // CFA rows come from formula records that carry a DIN 277 CFA record. They use the
            // same pass filter, with floorData.CFAData.UseSelection.
            for (int k = 0; k < floorData.CFAFormulaData.size(); k++)
            {
                DrxFloorAreaCFAData cfaData = floorData.CFAFormulaData.getAt(k) as DrxFloorAreaCFAData;
                if (null == cfaData)
                {
                    continue;
                }

                DrxDeuFloorAreaCFADataDIN277_2016 factoryData = null;
                if (cfaData.CustomDataArray.size() > 0)
                {
                    factoryData = cfaData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                }

                if (null == factoryData)
                {
                    continue;
                }

                if ((YesNo.kNo == floorData.CFAData.UseSelection) && (!bFormulas))
                {
                    continue;
                }

                if ((YesNo.kYes == floorData.CFAData.UseSelection) && (bFormulas))
                {
                    continue;
                }

                //make the CFA name
                string sPrefix ="";
                if (YesNo.kNo == floorData.CFAData.UseSelection)
                {
                    sPrefix = "";
                }
                else
                {
                    sPrefix = sXLS_CFA_PREFIX;
                }

                //set the data to the data structures...
                GFAData = datasGFA.mData.getAt(cfaData.Level.Name) as DrxFlaGFAData;
                // CFA and GFA rows are filed under their record's Level name, the key room rows
                // use when their level is found, so all three kinds share a level entry.
                if (null == GFAData)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(cfaData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                }

                DrxFlaGFAEntryData entryDataCFA = new DrxFlaGFAEntryData();
                // With UseSelection kNo the name is the plain record name; otherwise the resource
                // prefix is prepended, so prefix P and name A1 give PA1.
                if (YesNo.kNo == floorData.CFAData.UseSelection)
                {
                    entryDataCFA.mName = cfaData.Name;
                }
                else
                {
                    entryDataCFA.mName = sPrefix + cfaData.Name;
                }

                // The record's comment becomes the description. The area is added under the
                // record's own enclosure rather than a room category's.
                entryDataCFA.mDescription = cfaData.Comment;

                if (entryDataCFA.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataCFA = entryDataCFA.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataCFA)
                    {
                        floorDataCFA.addAreaByEnclosure(cfaData.Area, factoryData.Enclosure);
                    }
                }

                // CFA rows carry no room element.
                entryDataCFA.mGFAType = DrxFlaGFAEntryData.GFAType.kCFA;
                GFAData.mExcelData.Add(entryDataCFA);

                // The CFA area goes to the level's CFA total and then to the overall CFA total.
                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalCFA = GFAData.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalCFA)
                    {
                        floorDataTotalCFA.addAreaByEnclosure(cfaData.Area, factoryData.Enclosure);
                    }
                }
                
                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalCFA = datasGFA.mTotalCFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalCFA)
                    {
                        floorDataTotalCFA.addAreaByEnclosure(cfaData.Area, factoryData.Enclosure);
                    }
                }
            }

            // GFA rows follow the same pattern, with floorData.GFAData.UseSelection and the GFA
            // prefix.
            for (int k = 0; k < floorData.GFAFormulaData.size(); k++)
            {
                DrxFloorAreaGFAData gfaData = floorData.GFAFormulaData.getAt(k) as DrxFloorAreaGFAData;
                if (null == gfaData)
                {
                    continue;
                }

                DrxDeuFloorAreaCFADataDIN277_2016 factoryData = null;
                if (gfaData.CustomDataArray.size() > 0)
                {
                    factoryData = gfaData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                }

                if (null == factoryData)
                {
                    continue;
                }

                if ((YesNo.kNo == floorData.GFAData.UseSelection) && (!bFormulas))
                {
                    continue;
                }

                if ((YesNo.kYes == floorData.GFAData.UseSelection) && (bFormulas))
                {
                    continue;
                }

                //make the GFA name
                string sPrefix;
                if (YesNo.kNo == floorData.GFAData.UseSelection)
                {
                    sPrefix = "";
                }
                else
                {
                    sPrefix = sXLS_GFA_PREFIX;
                }
                
                //set the data to the data structures...
                GFAData = datasGFA.mData.getAt(gfaData.Level.Name) as DrxFlaGFAData;
                if (GFAData == null)
                {
                    GFAData = new DrxFlaGFAData();
                    datasGFA.mData.insertSorted(gfaData.Level.Name, GFAData, DrxStringArray.getStringComparer());
                }

                // A record whose Sign is kNo is a deduction. Its area is negated before every sum,
                // so 30 becomes -30 and lowers the level and overall GFA totals by 30.
                double area = gfaData.Area;
                if (YesNo.kNo == gfaData.Sign)
                {
                    area = area * (-1);
                }

                DrxFlaGFAEntryData entryDataGFA = new DrxFlaGFAEntryData();

                if (YesNo.kNo == floorData.GFAData.UseSelection)
                {
                    entryDataGFA.mName = gfaData.Name;
                }
                else
                {
                    entryDataGFA.mName = sPrefix + gfaData.Name;
                }

                entryDataGFA.mDescription = gfaData.Comment;

                if (entryDataGFA.mRangeData.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataGFA = entryDataGFA.mRangeData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataGFA)
                    {
                        floorDataGFA.addAreaByEnclosure(area, factoryData.Enclosure);
                    }
                }

                // Marks the entry as a GFA row. Its signed area feeds the entry and then the level
                // and overall GFA totals that computeOutputData later divides by.
                entryDataGFA.mGFAType = DrxFlaGFAEntryData.GFAType.kGFA;
                GFAData.mExcelData.Add(entryDataGFA);

                if (GFAData.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalGFA = GFAData.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalGFA)
                    {
                        floorDataTotalGFA.addAreaByEnclosure(area, factoryData.Enclosure);
                    }
                }

                if (datasGFA.mTotalNFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorDataTotalGFA = datasGFA.mTotalGFA.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if (null != floorDataTotalGFA)
                    {
                        floorDataTotalGFA.addAreaByEnclosure(area, factoryData.Enclosure);
                    }
                }
            }
            return eStatus;
        }

        /// <summary>
        /// Adds one room's area to the NFA totals of one room record, flaNFAData, and of the
        /// floor-wide array, flaNFADataArray. The category's DIN 277 area type and subdivision keys
        /// pick four records: by type and by subdivision, for each of the two holders. Any missing
        /// record returns kInvalidInput before anything is added.
        /// </summary>
        protected override ResultStatus computeFlaNFATotalsData(PrilavelRoomData roomData, DrxFlaNFAData flaNFAData, DrxFlaNFADataArray flaNFADataArray)
        {
            DrxDeuRoomCategoryDataDIN277_2016 categoryFactoryData = null;
            if (roomData.CategoryData.CustomDataArray.size() > 0)
            {
                categoryFactoryData = roomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
            }

            if (null == categoryFactoryData)
            {
                return ResultStatus.kInvalidInput;
            }

            if (null == roomData)
            {
                return ResultStatus.kInvalidInput;
            }

            if (null == flaNFAData)
            {
                return ResultStatus.kInvalidInput;
            }

            if (null == flaNFADataArray)
            {
                return ResultStatus.kInvalidInput;
            }

            //used for both Room
            DrxDeuFlaNFATotalsDataDIN277_2016 NFATotalGFACategoryInfo = DrxDeuFlaNFATotalsDataDIN277_2016.getFromStringArrayAsInfo(categoryFactoryData.AreaTypeDIN277_2016, flaNFAData.mTotalsByType);
            if (null == NFATotalGFACategoryInfo)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxDeuFlaNFATotalsDataDIN277_2016 NRASubdividionCategoryInfo = DrxDeuFlaNFATotalsDataDIN277_2016.getFromStringArrayAsInfo(categoryFactoryData.NRASubdivisionDIN277_2016, flaNFAData.mTotalsByNFADivision);
            if (null == NRASubdividionCategoryInfo)
            {
                return ResultStatus.kInvalidInput;
            }

            //used for the Floor
            DrxDeuFlaNFATotalsDataDIN277_2016 NFATotalsByTypeCategoryInfo = DrxDeuFlaNFATotalsDataDIN277_2016.getFromStringArrayAsInfo(categoryFactoryData.AreaTypeDIN277_2016, flaNFADataArray.mTotalsByType);
            if (null == NFATotalsByTypeCategoryInfo)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxDeuFlaNFATotalsDataDIN277_2016 NFATotalsByNFASubDivisionCategoryInfo = DrxDeuFlaNFATotalsDataDIN277_2016.getFromStringArrayAsInfo(categoryFactoryData.NRASubdivisionDIN277_2016, flaNFADataArray.mTotalsByNFADivision);
            if (null == NFATotalsByNFASubDivisionCategoryInfo)
            {
                return ResultStatus.kInvalidInput;
            }

            // Only a room in state 0 counts. Any other state skips all sub-rooms and the room
            // totals below, yet the method still returns kOk.
            RoomState roomState = DrxRoomManager.instance().getRoomState(roomData.Element as Autodesk.Revit.DB.Architecture.Room);

            for (int k = 0; k < roomData.SubRoomDatas.size(); k++)
            {
                DrxSubRoomData subRoomData = roomData.SubRoomDatas.getAt(k) as DrxSubRoomData;
                if (null == subRoomData)
                {
                    continue;
                }

                // Sub-room areas are signed: SignPositive kNo negates the real area.
                double dValue = subRoomData[AreaCalculationType.kReal];
                if (YesNo.kNo == subRoomData.SignPositive)
                {
                    dValue = dValue * (-1);
                }

                // A negative sub-room counts only at full accountability: a deduction of 12 with
                // Accountability 50 is dropped, while at 100 it subtracts 12 from all four
                // records. Positive sub-rooms count whatever their accountability.
                if ((subRoomData.Accountability < 100) && ((YesNo.kNo == subRoomData.SignPositive)))
                {
                    continue;
                }

                if (YesNo.kYes == subRoomData.Ignore)
                {
                    continue;
                }

                if (0 != roomState)
                {
                    continue;
                }

                // Each counted sub-room goes into all four records, split by the category's
                // enclosure and by its own HeightComputable value.
                NFATotalGFACategoryInfo.addAreaByEnclosureAndHeightComputable(dValue, categoryFactoryData.RoomEnclosure, subRoomData.HeightComputable);
                NRASubdividionCategoryInfo.addAreaByEnclosureAndHeightComputable(dValue, categoryFactoryData.RoomEnclosure, subRoomData.HeightComputable);
                NFATotalsByTypeCategoryInfo.addAreaByEnclosureAndHeightComputable(dValue, categoryFactoryData.RoomEnclosure, subRoomData.HeightComputable);
                NFATotalsByNFASubDivisionCategoryInfo.addAreaByEnclosureAndHeightComputable(dValue, categoryFactoryData.RoomEnclosure, subRoomData.HeightComputable);
            }

            // The room and floor totals take the room's whole real area, not the sum of counted
            // sub-rooms, split only by enclosure.
            if (0 == roomState)
            {
                if(flaNFAData.mTotals.CustomDataArray.size() > 0)
                { 
                    DrxDeuFloorDataBaseDIN277_2016 floorData = flaNFAData.mTotals.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if(null != floorData)
                    {
                        floorData.addAreaByEnclosure(roomData[AreaCalculationType.kReal], categoryFactoryData.RoomEnclosure);
                    }
                }

                if (flaNFADataArray.mTotals.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorDataBaseDIN277_2016 floorData = flaNFADataArray.mTotals.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
                    if(null != floorData)
                    {
                        floorData.addAreaByEnclosure(roomData[AreaCalculationType.kReal], categoryFactoryData.RoomEnclosure);
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// These are number formats with two decimal places for lengths and areas.
        /// </summary>
        private static string sFormatLength = "0.00";
        private static string sFormatArea = "0.00";
        private static unsafe COleVariant* formatNumberLength;
        private static unsafe COleVariant* formatNumberArea;
        /// <summary>
        /// Backing field of instance(); it stays null until the first call.
        /// </summary>
        private static DrxIAreasOutputManager mInstance = null;
    }
}
