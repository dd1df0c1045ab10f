/*
 * Manages the subareas of a room: one main-area entry plus computed and manual entries, held in an
 * unsorted DrxArray that allows duplicates. compare merges a freshly computed list with the
 * previous one. It uses find to match entries and checkMainArea to locate the old main entry, and
 * produces a result list with a parallel map of create, modify and erase actions. Other members
 * add entries from profiles, carry manual entries over, build numbered names, sort entries by name
 * with the main entry first, and remove entries.
 */
using Jalranix.DrxGeometry;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;
using System;
using System.Collections.Generic;

namespace Jalranix.DrxData
{
    public class DrxSubRoomDataArray : DrxArray
    {
        public DrxSubRoomDataArray()
        {
            this.mbIsSorted = false;
            this.UniqueItems = false;
            mDefaultData = DrxSubRoomData.mDefaultData;
        }

        /// <summary>
        /// Appends the id of each entry whose Element is non-null, skipping non-subroom items.
        /// elemIds is not cleared first, so ids accumulate across calls. Only a null elemIds
        /// returns kNullReference.
        /// </summary>
        public ResultStatus getSubRoomElements(DrxElementIdArray elemIds)
        {
            if (elemIds == null) return ResultStatus.kNullReference;

            for (int i = 0; i < size(); i++)
            {
                DrxSubRoomData crtSubRoomData = this.getAt(i) as DrxSubRoomData;
                if (crtSubRoomData == null)
                    continue;

                if (crtSubRoomData.Element == null)
                    continue;

                elemIds.add(crtSubRoomData.ElementId);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the index of the first matching entry, or -1. The match rule depends on the
        /// searched type. kHeightUnderRoofArea entries match on OtherData alone. kNicheArea entries
        /// must hold exactly one element and also match on elements. All other types match on type
        /// and element list.
        /// </summary>
        public int find(DrxSubRoomData subRoomData)
        {
            // i starts at -1 and is stepped once per slot, including skipped slots, so it always
            // equals k when a match is returned.
            DrxSubRoomData drxData; int i = -1;
            if (subRoomData == null) return -1;
            bool bRailing = subRoomData.SubRoomType == SubRoomType.kHeightUnderRoofArea;    // For railing we check the otherdata
            bool bSpecial = subRoomData.SubRoomType == SubRoomType.kNicheArea;  // For turned wall side we check the element - only one element.

            if (bSpecial)
            {
                // A niche entry with zero or several elements is never looked up; for example, two
                // elements returns -1 at once.
                if (subRoomData.Elements.Size != 1)
                    return -1;
            }

            for (int k = 0; k < this.size(); k++)
            {
                drxData = this.getAt(k) as DrxSubRoomData;
                i += 1;
                if (drxData == null) continue;

                // Railing it is sufficient to compare the type and otherData
                if (bRailing)
                {
                    if (subRoomData.OtherData == drxData.OtherData && drxData.SubRoomType == SubRoomType.kHeightUnderRoofArea)
                        return i;
                    continue;
                }


                // Turned wall side it is sufficient to compare the referenced element
                if (bSpecial)
                {
                    if (subRoomData.OtherData == drxData.OtherData && drxData.SubRoomType == SubRoomType.kNicheArea && 
                        subRoomData.Elements.CompareTo(drxData.Elements) == 0)
                        return i;
                    continue;
                }

                // For every other type, CompareTo returning 0 counts as equal element lists.
                if (subRoomData.SubRoomType == drxData.SubRoomType &&
                    subRoomData.Elements.CompareTo(drxData.Elements) == 0)
                    return i;

            }
            return -1;
        }

        /// <summary>
        /// Appends only the kManualArea entries of the other array. Each entry's Element is set to
        /// null before the entry is added.
        /// </summary>
        public void copyManualSubrooms(DrxSubRoomDataArray subRoomDataArray)
        {
            if (subRoomDataArray != null)
            {
                for (int k = 0; k < subRoomDataArray.size(); k++)
                {
                    DrxSubRoomData drxData = subRoomDataArray.getAt(k) as DrxSubRoomData;
                    if (drxData == null) continue;
                    if (drxData.SubRoomType != SubRoomType.kManualArea) continue; // Only manual subrooms
                    drxData.Element = null; 
                    add(drxData);
                }
            }
        }

        // Compare subroom with other subroom array - meant for computed subroom Array
        public ResultStatus compare(DrxSubRoomDataArray oldSubRoomDatas, DrxSubRoomDataArray result, List<Modify> map,
            bool bCopySubroomDataElement, DrxCacheRoomData cacheRoomData)
        {
            // Walks this computed array in order. The first non-null entry is the new main entry
            // and is always mapped as kModify. Each later entry is matched with find against the
            // old array and takes attributes from its match (kModify) or is added as new
            // (kCreate). Old entries never matched are appended last with kErase, so result and
            // map stay parallel. Only a null old array returns kNullReference.
            if( oldSubRoomDatas == null) return  ResultStatus.kNullReference;
            // One flag per old entry marks the entries that were matched. The size is at least 1,
            // so an empty old array still has a flag array.
            using (DrxBitFlag bitFlag = new DrxBitFlag((uint)Math.Max(oldSubRoomDatas.size(), 1)))
            {
                // i stays -2 until the first non-null entry is handled; after that it only carries
                // the last find result.
                int i = -2; 
                bool bFirstTime = false;

                // Without cache data the run does not count as a first computation, so stored
                // per-edge reductions may be restored.
                if (cacheRoomData != null)
                    bFirstTime = cacheRoomData.FirstTimeComputed;

                result.removeAll();
                map.Clear();
                bitFlag.setAllFlags(false);

                #region for i

                for (int j = 0; j < size(); j++)
                {
                    DrxSubRoomData crtSRD = this.getAt(j) as DrxSubRoomData;
                    if (crtSRD == null)
                        continue;

                    if (i == -2) // The first element
                    {
                        result.add(crtSRD);

                        #region Add Missing Existing Main subroom
                        // The old main entry is found by type, not by position. If there is none,
                        // the new main entry keeps its computed values but is still mapped as a
                        // modify.
                        DrxSubRoomData mainAreaSubroom = oldSubRoomDatas.checkMainArea(false);
                        if (mainAreaSubroom != null)
                        {
                            // The old main entry, wherever it stands, is taken as consumed by the
                            // main entry, so it is never reported as removed.
                            bitFlag.setFlag((uint)oldSubRoomDatas.find(mainAreaSubroom), true);
                            crtSRD.Name = mainAreaSubroom.Name;
                            crtSRD.Accountability = mainAreaSubroom.Accountability;
                            crtSRD.HeightComputable = mainAreaSubroom.HeightComputable;
                            crtSRD.FixedReduction = mainAreaSubroom.FixedReduction;
                            crtSRD.IsReductionByEdges = mainAreaSubroom.IsReductionByEdges;
                            crtSRD.ScheduleElementId.setElement(mainAreaSubroom.ScheduleElementId.ElementId);

                            
                            // On a first computation the freshly computed per-edge reductions are
                            // kept; later runs restore the user's earlier values while the edge
                            // count is unchanged.
                            if (!bFirstTime && crtSRD.ByEdgesReduction.Count == mainAreaSubroom.ByEdgesReduction.Count)
                            {
                                crtSRD.ByEdgesReduction.Clear();
                                crtSRD.ByEdgesReduction.AddRange(mainAreaSubroom.ByEdgesReduction);
                            }
                        }
                        #endregion

                        map.Add(Modify.kModify);
                        i = 0;
                        continue;
                    }

                    // The rest of the elements

                    // Find if the possible element is older
                    i = oldSubRoomDatas.find(crtSRD);
                    // find compares by the new entry's type and elements, so an entry whose
                    // elements changed counts as created, and its old counterpart is later erased.
                    if (i < 0)
                    {
                        result.add(crtSRD);
                        map.Add(Modify.kCreate);
                    }
                    else
                    {
                        DrxSubRoomData oldData = oldSubRoomDatas.getAt(i) as DrxSubRoomData;
                        // Flagging the matched index keeps this old entry out of the erase pass.
                        // Two new entries that match the same old one both become modifies.
                        bitFlag.setFlag((uint)i, true);
                        // For Update, we also need update before we push it into the array
                        if (bCopySubroomDataElement)
                            crtSRD.Element = oldData.Element;
                        crtSRD.Name = oldData.Name;
                        // The override flags are copied before they are tested, so accountability
                        // and the height flag come from the old entry only where they were
                        // overridden; otherwise the computed values stay.
                        crtSRD.OverrideFlags.op_Assign(oldData.OverrideFlags); // Copy Override Flags
                        if (crtSRD.OverrideFlags.isSetFlag(0))  // kACCOUNTABILITY_FLAG = 0
                            crtSRD.Accountability = oldData.Accountability; // Copy Accountability only if override
                        if (crtSRD.OverrideFlags.isSetFlag(1))  // kHEIGHT_COMPUTABLE_FLAG = 1
                            crtSRD.HeightComputable = oldData.HeightComputable;
                        crtSRD.SignPositive = oldData.SignPositive;
                        crtSRD.SubRoomType = oldData.SubRoomType;
                        crtSRD.Ignore = oldData.Ignore;
                        crtSRD.OtherData = oldData.OtherData;
                        crtSRD.FixedReduction = oldData.FixedReduction;
                        crtSRD.IsReductionByEdges = oldData.IsReductionByEdges;

                        crtSRD.ScheduleElementId.setElement(oldData.ScheduleElementId.ElementId);

                        // bChanged is false only when the element types compare equal and the
                        // per-edge counts match. Example: old 4 edges and new 5 edges gives true,
                        // so the computed reductions stay.
                        bool bChanged = crtSRD.ElementTypes.CompareTo(oldData.ElementTypes) == 0 &&
                            crtSRD.ByEdgesReduction.Count == oldData.ByEdgesReduction.Count ? false : true;

                        if (!bFirstTime && !bChanged)
                        {
                            crtSRD.ByEdgesReduction.Clear();
                            crtSRD.ByEdgesReduction.AddRange(oldData.ByEdgesReduction);
                        }

                        result.add(crtSRD);
                        map.Add(Modify.kModify);
                    }

                    i = 0;
                }
                #endregion


                i = -1;

                #region Removed Elements
                // Example: old [main, A, B] and new [main', A', C] give result [main', A', C, B]
                // with map modify, modify, create, erase.
                for (int j = 0; j < oldSubRoomDatas.size(); j++)
                {
                    DrxSubRoomData resultCrtOldData = oldSubRoomDatas.getAt(j) as DrxSubRoomData;
                    i += 1;
                    if (resultCrtOldData == null) continue;
                    if (!bitFlag.isSetFlag((uint)i))
                    {
                        result.add(resultCrtOldData);
                        map.Add(Modify.kErase);
                    }
                }
                #endregion
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the first kMainArea entry. If there is none and bCreateIfNotExist is true, a new
        /// main entry is appended, named from the resource string StrMainArea when a resource
        /// manager is returned.
        /// </summary>
        public DrxSubRoomData checkMainArea(bool bCreateIfNotExist)
        {
            DrxSubRoomData drxData;
            // Check MainArea SubRoom Data
            for (int k = 0; k < this.size(); k++)
            {
                drxData = this.getAt(k) as DrxSubRoomData;
                if (drxData != null && drxData.SubRoomType == SubRoomType.kMainArea)
                    return drxData;
            }
            if (!bCreateIfNotExist) return null;
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            drxData = new DrxSubRoomData();
            if (drxData == null) return null;

            if (rm != null)
                drxData.Name = rm.getString("StrMainArea");

            drxData.SubRoomType = SubRoomType.kMainArea;
            add(drxData);

            return drxData;
        }

        // Utility Function to distinguish names
        // Upon exit name contains the updated name 
        public ResultStatus getIndexedName(ref String name)
        {
            int value = 0; // Max

            if (name == null)
                return ResultStatus.kNullReference;

            for (int i = 0; i < size(); i++)
            {
                DrxSubRoomData drxData = this.getAt(i) as DrxSubRoomData;
                if (drxData == null) continue;
                DrxUtilDb.getMaxIndex(drxData.Name, name, ref value);
            }
            // getMaxIndex updates value by reference for each entry's name, then one is added.
            // Example: if value ends at 3, "Niche" becomes "Niche 4"; if it stays 0, it becomes
            // "Niche 1".
            value += 1;
            name = name + " " + System.Convert.ToString(value);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Single-element overload: wraps elem in a temporary id array, or passes null when elem is
        /// null.
        /// </summary>
        /// <summary>
        /// Adds one subarea with the profile as its outline, the elements it comes from and the
        /// given attributes; a height above zero makes it height-computable.
        /// </summary>
        public ResultStatus addSubRoomFromProfile(DrxElementIdArray elems,
            DrxGeProfile profile,
            int accountability,
            YesNo signPositive,
            int otherData,
            double heightComputable,
            double profileGroupHeight,
            SubRoomType type,
            Element room
            )
        {
            // A null profile returns kInvalidInput before anything is added, while a null elems
            // only leaves the element list empty.
            if (profile == null)
                return ResultStatus.kInvalidInput;
            DrxSubRoomData subRoomData = new DrxSubRoomData();
            subRoomData.Profile.copyFrom(profile, -1);
            if (elems != null)
                subRoomData.Elements.add(elems);
            subRoomData.Accountability = accountability;
            subRoomData.SignPositive = signPositive;
            subRoomData.OtherData = otherData;
            // Example: 2.5 gives kYes, while 0.0 or -1.0 gives kNo; the test goes through
            // DrxUtilDb.compare.
            subRoomData.HeightComputable = DrxUtilDb.compare(heightComputable, 0.0) == CompareStatus.kBigger ? YesNo.kYes : YesNo.kNo;
            subRoomData.SubRoomType = type;
            subRoomData.Room = room;
            return add(subRoomData);
        }

        public ResultStatus addSubRoomFromProfile(Element elem,
            DrxGeProfile profile,
            int accountability,
            YesNo signPositive,
            int otherData,
            double heightComputable,
            double profileGroupHeight,
            SubRoomType type,
            Element room
            )
        {
            // The temporary id array is disposed by the using block when this call returns.
            using (DrxElementIdArray elemIds = new DrxElementIdArray())
            {
                DrxElementIdArray elemIdsArr;
                if (elem != null)
                {
                    elemIds.Append(elem);
                    elemIdsArr = elemIds;
                }
                else
                {
                    elemIdsArr = null;
                }
                return this.addSubRoomFromProfile(elemIdsArr, profile, accountability, signPositive, otherData, heightComputable, profileGroupHeight, type, room);
            }
        }

        /// <summary>
        /// Puts the main entry first, followed by all other entries in name order. Names are paired
        /// with their entries in a string array through insertSorted, then this array is emptied
        /// and refilled from that list.
        /// </summary>
        public ResultStatus sort()
        {
            using (DrxStringArray stringArr = new DrxStringArray(false))
            {
                DrxSubRoomData drxData, main = null;
                object crtElem = null;
                String name = null;

                for (int j = 0; j < size(); j++)
                {
                    drxData = this.getAt(j) as DrxSubRoomData;
                    if (drxData != null)
                    {
                        if (drxData.SubRoomType == SubRoomType.kMainArea)
                            main = drxData;

                        else
                            stringArr.insertSorted(drxData.Name, drxData, DrxStringArray.getStringComparer());
                    }
                }

                // Remove Data
                removeAll();

                // Insert the main
                this.add(main);

                // Now add the sorted List
                for (int i = 0; i < stringArr.Count; i++)
                {
                    stringArr.getAt(i, ref name, ref crtElem);

                    // Now insert sorted
                    drxData = crtElem as DrxSubRoomData;
                    if (drxData != null)
                        this.add(drxData);
                }

                return ResultStatus.kOk;
            }
        }

        // Remove manual subrooms and computed ones or remove all the subrooms
        public ResultStatus removeAllSubRooms(bool bRemoveMainSubroom)
        {
            // With true every entry is removed, including the main entry.
            if (bRemoveMainSubroom)
                removeAll();
            else
            {
                // Walks backwards so that removeAt does not shift entries that are still to be
                // visited.
                for (int j = size() - 1; j >= 0; j--)
                {
                    DrxSubRoomData crtElem = this.getAt(j) as DrxSubRoomData;

                    if (crtElem != null && crtElem.SubRoomType != SubRoomType.kMainArea)
                        removeAt(j);
                }
            }

            return ResultStatus.kOk;
        }
    }
}
