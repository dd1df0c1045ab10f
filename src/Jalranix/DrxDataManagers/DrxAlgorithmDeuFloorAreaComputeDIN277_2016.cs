/*
 * Totals three floor-area figures, GFA, CFA and NFA, which the shared DrxFloorManager data holds,
 * and for output runs also builds per-level formula entries for them. set must come before init
 * and run, because both read the context without a null check. init checks that each figure
 * carries a DrxDeuFloorDataBaseDIN277_2016 record at CustomDataArray index 0, and it counts the
 * progress steps. run then delegates to computeAreas. computeAreas resets the three records and
 * sums each figure whose UseSelection is kYes from its own selection. It derives each kNo figure
 * from the other two, sets percentages against GFA and writes derived totals back into the
 * selection data. In an output run, each kNo figure is rebuilt level by level from the other two
 * selections, and each kYes figure's selection items are appended to its formula list.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Autodesk.Revit.DB;
using System.Collections.Generic;

using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Keeps only the calculation context as its own state. All totals are read from and written to
    /// the singleton floor data, so separate instances share the same results.
    /// </summary>
    public class DrxAlgorithmDeuFloorAreaComputeDIN277_2016 : DrxAlgorithmCustom
    {
        public DrxAlgorithmDeuFloorAreaComputeDIN277_2016()
        {
        }

        /// <summary>
        /// On an explicit dispose, base.Dispose(true) sits in a finally block, so the base class
        /// still cleans up if the local hook throws. Finalizer-style calls skip the local hook.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    _dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void _dispose()
        {
        }

        /// <summary>
        /// Prepares a run by validating the shared floor data and adding to the inherited
        /// mStepNumber the number of makeStep calls that computeAreas will make. It returns kFail
        /// if the data or any of the three DIN277_2016 records is missing. It returns kOk
        /// otherwise.
        /// </summary>
        public override ResultStatus init()
        {
            // The floor data is fetched before base.init is called, so base.init still runs when
            // this method then returns kFail on a null floor data.
            DrxFloorData floorAreaData = DrxFloorManager.instance().FloorAreaData;
            base.init();
            if (floorAreaData == null)
            {
                return ResultStatus.kFail;
            }

            // Only element 0 of each CustomDataArray is inspected. A record of any other type at
            // that index makes the as-cast yield null, and init fails.
            DrxDeuFloorDataBaseDIN277_2016 gFACustomDataBase = floorAreaData.GFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (gFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            DrxDeuFloorDataBaseDIN277_2016 cFACustomDataBase = floorAreaData.CFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (cFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            DrxDeuFloorDataBaseDIN277_2016 nFACustomDataBase = floorAreaData.NFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (nFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            // A figure with UseSelection kYes is summed item by item from its own selection in
            // computeAreas, one step per item, null items included.
            if (gFACustomDataBase.UseSelection == YesNo.kYes)
            {
                mStepNumber += floorAreaData.GFASelectionData.size();
            }
            if (cFACustomDataBase.UseSelection == YesNo.kYes)
            {
                mStepNumber += floorAreaData.CFASelectionData.size();
            }
            if (nFACustomDataBase.UseSelection == YesNo.kYes)
            {
                mStepNumber += floorAreaData.NFASelectionData.size();
            }
            // In an output run, each kNo figure is rebuilt from the other two selections, one step
            // per item. Example: GFA kNo, CFA kYes with 3 items, NFA kYes with 5 rooms. That gives
            // 3 + 5 for the selected loops plus 3 + 5 for the GFA rebuild, so 16 steps.
            if (mContext.FloorAreaCalculationType == FloorAreaCalculationType.kForOutput)
            {
                if (gFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    mStepNumber += floorAreaData.CFASelectionData.size() + floorAreaData.NFASelectionData.size();
                }
                if (cFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    mStepNumber += floorAreaData.GFASelectionData.size() + floorAreaData.NFASelectionData.size();
                }
                if (nFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    mStepNumber += floorAreaData.GFASelectionData.size() + floorAreaData.CFASelectionData.size();
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs the base step first. If it reports an aborted transaction, no areas are computed,
        /// and kOk is still returned.
        /// </summary>
        public override ResultStatus run()
        {
            if (base.run() == ResultStatus.kTransactionAborted)
            {
                return ResultStatus.kOk;
            }

            // The status from computeAreas, including its kFail cases, is discarded, so run
            // reports kOk whenever the transaction was not aborted.
            computeAreas();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Finishes through the base class and reports kOk whatever base.end returned.
        /// </summary>
        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Stores the context that decides whether init counts, and computeAreas performs, the
        /// per-level output work. It must be called before init and run.
        /// </summary>
        public void set(DrxFloorAreaCalculationContext context)
        {
            mContext = context;
        }
        /// <summary>
        /// Read through FloorAreaCalculationType only. A value of kForOutput turns on the extra
        /// step counting in init and the formula-list building in computeAreas.
        /// </summary>
        protected DrxFloorAreaCalculationContext mContext;


        /// <summary>
        /// Recomputes the three totals in a fixed order. First come the selected sums, then the
        /// derived figures, then percentages, then formula updates, then enclosure areas for
        /// derived figures, and last the per-level output lists. Each later stage reads the results
        /// of the earlier ones. It returns kFail under the same conditions as init. It returns kOk
        /// early if a derived figure's first selection entry is null. Otherwise it returns the last
        /// status from DrxUtil.getLevel, or kOk if none was called.
        /// </summary>
        protected ResultStatus computeAreas()
        {
            ResultStatus status = ResultStatus.kOk;
            DrxFloorData floorAreaData = DrxFloorManager.instance().FloorAreaData;
            if (floorAreaData == null)
            {
                return ResultStatus.kFail;
            }

            DrxDeuFloorDataBaseDIN277_2016 gFACustomDataBase = floorAreaData.GFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (gFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            DrxDeuFloorDataBaseDIN277_2016 cFACustomDataBase = floorAreaData.CFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (cFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            DrxDeuFloorDataBaseDIN277_2016 nFACustomDataBase = floorAreaData.NFAData.CustomDataArray.getAt(0) as DrxDeuFloorDataBaseDIN277_2016;
            if (nFACustomDataBase == null)
            {
                return ResultStatus.kFail;
            }

            // All three records are reset before anything is added. Every stage below only adds
            // into them or derives from them, so they must start from the reset state.
            gFACustomDataBase.reset();
            cFACustomDataBase.reset();
            nFACustomDataBase.reset();
            // A selected figure is the sum of its selection. Each item is added twice: once to the
            // kNoEnclosure bucket, which works as the overall total, and once more to its own
            // enclosure bucket when a DIN277_2016 record is attached.
            if (gFACustomDataBase.UseSelection == YesNo.kYes)
            {
                for (int i = 0; i < floorAreaData.GFASelectionData.size(); i++)
                {
                    // Steps are made before the null check, so skipped items still advance
                    // progress, and the count stays equal to what init added.
                    makeStep();
                    makeStep2();
                    DrxFloorAreaGFAData drxFloorAreaGFAData = floorAreaData.GFASelectionData.getAt(i) as DrxFloorAreaGFAData;
                    if (drxFloorAreaGFAData == null)
                    {
                        continue;
                    }

                    // Only GFA items carry a sign. For example, an item of area 120 with Sign kNo
                    // contributes −120 to both its buckets, and Sign kYes contributes +120.
                    double sign = ((drxFloorAreaGFAData.Sign == YesNo.kYes) ? 1.0 : (-1.0));
                    gFACustomDataBase.addAreaByEnclosure(drxFloorAreaGFAData.Area * sign, RoomEnclosure.kNoEnclosure);
                    if (drxFloorAreaGFAData.CustomDataArray.size() <= 0)
                    {
                        continue;
                    }

                    // GFA items keep their enclosure in the same DrxDeuFloorAreaCFADataDIN277_2016
                    // record type that CFA items use. An item without that record counts only
                    // towards the kNoEnclosure total.
                    DrxDeuFloorAreaCFADataDIN277_2016 deuData = drxFloorAreaGFAData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                    if (deuData != null)
                    {
                        gFACustomDataBase.addAreaByEnclosure(drxFloorAreaGFAData.Area * sign, deuData.Enclosure);
                    }
                }
            }

            // CFA items are summed unsigned, using the same two-bucket scheme as GFA.
            if (cFACustomDataBase.UseSelection == YesNo.kYes)
            {
                for (int j = 0; j < floorAreaData.CFASelectionData.size(); j++)
                {
                    makeStep();
                    makeStep2();
                    DrxFloorAreaCFAData drxFloorAreaCFAData = floorAreaData.CFASelectionData.getAt(j) as DrxFloorAreaCFAData;
                    if (drxFloorAreaCFAData == null)
                    {
                        continue;
                    }

                    cFACustomDataBase.addAreaByEnclosure(drxFloorAreaCFAData.Area, RoomEnclosure.kNoEnclosure);
                    if (drxFloorAreaCFAData.CustomDataArray.size() <= 0)
                    {
                        continue;
                    }

                    DrxDeuFloorAreaCFADataDIN277_2016 deuData = drxFloorAreaCFAData.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                    if (deuData != null)
                    {
                        cFACustomDataBase.addAreaByEnclosure(drxFloorAreaCFAData.Area, deuData.Enclosure);
                    }
                }
            }

            // Net figures come from rooms. Each room's kReal area goes into the total, and again
            // into the RoomEnclosure bucket of its category's DIN277_2016 record, if one exists.
            if (nFACustomDataBase.UseSelection == YesNo.kYes)
            {
                for (int k = 0; k < floorAreaData.NFASelectionData.size(); k++)
                {
                    makeStep();
                    makeStep2();
                    PrilavelRoomData drxRoomData = floorAreaData.NFASelectionData.getAt(k) as PrilavelRoomData;
                    if (drxRoomData == null)
                    {
                        continue;
                    }

                    nFACustomDataBase.addAreaByEnclosure(drxRoomData[AreaCalculationType.kReal], RoomEnclosure.kNoEnclosure);
                    if (drxRoomData.CategoryData.CustomDataArray.size() <= 0)
                    {
                        continue;
                    }

                    DrxDeuRoomCategoryDataDIN277_2016 deuData = drxRoomData.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                    if (deuData != null)
                    {
                        nFACustomDataBase.addAreaByEnclosure(drxRoomData[AreaCalculationType.kReal], deuData.RoomEnclosure);
                    }
                }
            }
            // The kNo figures are derived in a fixed order: GFA from CFA and NFA, then CFA from
            // GFA and NFA, then NFA from GFA and CFA. If two figures are kNo, the later one reads
            // the value the earlier one has just derived. Changing the order changes the results.
            if (gFACustomDataBase.UseSelection == YesNo.kNo)
            {
                gFACustomDataBase.addAreas(cFACustomDataBase, nFACustomDataBase, true, false);
            }

            if (cFACustomDataBase.UseSelection == YesNo.kNo)
            {
                cFACustomDataBase.addAreas(gFACustomDataBase, nFACustomDataBase, false, true);
            }

            if (nFACustomDataBase.UseSelection == YesNo.kNo)
            {
                nFACustomDataBase.addAreas(gFACustomDataBase, cFACustomDataBase, false, true);
            }

            // Percentages are set only when the GFA total compares unequal to zero. This avoids a
            // division by zero, and otherwise the values are left as reset produced them. Example:
            // GFA 200, CFA 30 and NFA 150 give 1.0, 0.15 and 0.75.
            if (DrxUtilDb.compare(gFACustomDataBase.Area, 0.0) != 0)
            {
                gFACustomDataBase.Percent = 1.0;
                cFACustomDataBase.Percent = cFACustomDataBase.Area / gFACustomDataBase.Area;
                nFACustomDataBase.Percent = nFACustomDataBase.Area / gFACustomDataBase.Area;
            }

            // Only derived figures push their computed total into their selection data. Selected
            // figures keep their selection unchanged.
            if (gFACustomDataBase.UseSelection == YesNo.kNo)
            {
                floorAreaData.GFASelectionData.updateFormulaData(gFACustomDataBase.Area);
            }

            if (cFACustomDataBase.UseSelection == YesNo.kNo)
            {
                floorAreaData.CFASelectionData.updateFormulaData(cFACustomDataBase.Area);
            }

            if (nFACustomDataBase.UseSelection == YesNo.kNo)
            {
                floorAreaData.NFASelectionData.updateFormulaData(nFACustomDataBase.Area);
            }

            // These variables hold the first selection entry of each figure, which acts as a
            // template for name, comment and enclosure. They are reset again at the start of the
            // output section.
            DrxFloorAreaGFAData gfaSelectionItem = null;
            DrxFloorAreaCFAData cfaSelectionItem = null;
            PrilavelRoomData nfaSelectionItem = null;
            Level level = null;
            // For a derived CFA with a non-empty selection, enclosure areas are refreshed for
            // kNoEnclosure and for the enclosure of the first selection entry. CFA is handled
            // before GFA here.
            if (cFACustomDataBase.UseSelection == YesNo.kNo && floorAreaData.CFASelectionData.size() > 0)
            {
                cFACustomDataBase.updateEnclosureArea(RoomEnclosure.kNoEnclosure);
                // A null first entry ends the whole method with kOk. The GFA and NFA enclosure
                // updates and the entire output section below are skipped.
                if (floorAreaData.CFASelectionData.getAt(0) == null)
                {
                    return ResultStatus.kOk;
                }

                DrxFloorAreaCFAData firstCFA = floorAreaData.CFASelectionData.getAt(0) as DrxFloorAreaCFAData;
                if (firstCFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorAreaCFADataDIN277_2016 deuData = firstCFA.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                    if (deuData != null)
                    {
                        cFACustomDataBase.updateEnclosureArea(deuData.Enclosure);
                    }
                }
            }

            // The same refresh for a derived GFA, using the first GFA selection entry's enclosure.
            if (gFACustomDataBase.UseSelection == YesNo.kNo && floorAreaData.GFASelectionData.size() > 0)
            {
                gFACustomDataBase.updateEnclosureArea(RoomEnclosure.kNoEnclosure);
                if (floorAreaData.GFASelectionData.getAt(0) == null)
                {
                    return ResultStatus.kOk;
                }

                DrxFloorAreaGFAData firstGFA = floorAreaData.GFASelectionData.getAt(0) as DrxFloorAreaGFAData;
                if (firstGFA.CustomDataArray.size() > 0)
                {
                    DrxDeuFloorAreaCFADataDIN277_2016 deuData = firstGFA.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                    if (deuData != null)
                    {
                        gFACustomDataBase.updateEnclosureArea(deuData.Enclosure);
                    }
                }
            }

            // Unlike the CFA and GFA blocks, the derived NFA block adds the first room's kReal
            // area to the kNoEnclosure bucket and to the room's category enclosure bucket through
            // addAreaByEnclosure. It does not call updateEnclosureArea for that enclosure.
            if (nFACustomDataBase.UseSelection == YesNo.kNo && floorAreaData.NFASelectionData.size() > 0)
            {
                nFACustomDataBase.updateEnclosureArea(RoomEnclosure.kNoEnclosure);
                if (floorAreaData.NFASelectionData.getAt(0) == null)
                {
                    return ResultStatus.kOk;
                }

                PrilavelRoomData firstRoom = floorAreaData.NFASelectionData.getAt(0) as PrilavelRoomData;
                if (firstRoom != null)
                {
                    nFACustomDataBase.addAreaByEnclosure(firstRoom[AreaCalculationType.kReal], RoomEnclosure.kNoEnclosure);
                    if (firstRoom.CategoryData.CustomDataArray.size() > 0)
                    {
                        DrxDeuRoomCategoryDataDIN277_2016 deuData = firstRoom.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                        if (deuData != null)
                        {
                            nFACustomDataBase.addAreaByEnclosure(firstRoom[AreaCalculationType.kReal], deuData.RoomEnclosure);
                        }
                    }
                }
            }

            // Output runs rebuild the GFA, CFA and NFA formula lists. A kNo figure gets one entry
            // per level, accumulated from the other two selections. A kYes figure gets its
            // selection items appended.
            if (mContext.FloorAreaCalculationType == FloorAreaCalculationType.kForOutput)
            {
                // A single dictionary keyed by Revit Level.UniqueId groups entries per level; it
                // is cleared before the construction and net entries are built.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                DrxFloorAreaGFAData gFAFormulaItem = null;
                DrxFloorAreaCFAData cFAFormulaItem = null;
                PrilavelRoomData nFAFormulaItem = null;
                gfaSelectionItem = null;
                cfaSelectionItem = null;
                nfaSelectionItem = null;
                level = null;
                // A derived GFA is built per level as the CFA area plus the real area of the rooms
                // on that level.
                if (gFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    // The flag records whether a GFA selection entry exists to serve as the
                    // template for new level entries.
                    bool flag = false;
                    if (floorAreaData.GFASelectionData.size() > 0)
                    {
                        gfaSelectionItem = floorAreaData.GFASelectionData.getAt(0) as DrxFloorAreaGFAData;
                        flag = true;
                    }

                    // The formula list is emptied before rebuilding. Without this, entries from an
                    // earlier run would stay beside the new ones.
                    floorAreaData.GFAFormulaData.removeAll();
                    // Iterates the CFA selection and skips items that have no level. Steps are
                    // still counted for those items.
                    for (int l = 0; l < floorAreaData.CFASelectionData.size(); l++)
                    {
                        makeStep();
                        makeStep2();
                        DrxFloorAreaCFAData cfaItem = floorAreaData.CFASelectionData.getAt(l) as DrxFloorAreaCFAData;
                        if (cfaItem == null || cfaItem.Level == null)
                        {
                            continue;
                        }

                        // The first item seen on a level creates that level's entry. Later items
                        // on the same level add into it, so each level appears once in the list.
                        if (dictionary.ContainsKey(cfaItem.Level.UniqueId))
                        {
                            gFAFormulaItem = dictionary[cfaItem.Level.UniqueId] as DrxFloorAreaGFAData;
                        }
                        else
                        {
                            gFAFormulaItem = DrxFloorAreaGFAData.createInstance();
                            dictionary.Add(cfaItem.Level.UniqueId, gFAFormulaItem);
                            gFAFormulaItem.Level = cfaItem.Level;
                            // New entries copy the comment and name of the first GFA selection
                            // entry. Without a template, they keep whatever createInstance gave
                            // them.
                            if (gfaSelectionItem != null)
                            {
                                gFAFormulaItem.Comment = gfaSelectionItem.Comment;
                                gFAFormulaItem.Name = gfaSelectionItem.Name;
                                // The enclosure is copied only when both the new entry and the
                                // template carry a DIN277_2016 record at index 0.
                                if (gFAFormulaItem.CustomDataArray.size() > 0 && gfaSelectionItem.CustomDataArray.size() > 0)
                                {
                                    DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = gFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                    if (formulaDeuData != null)
                                    {
                                        DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = gfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                        if (templateDeuData != null)
                                        {
                                            formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                        }
                                    }
                                }
                            }

                            floorAreaData.GFAFormulaData.add(gFAFormulaItem);
                        }

                        if (gFAFormulaItem != null)
                        {
                            // Example: CFA items of 12 and 8 on one level accumulate to 20 on that
                            // level's GFA entry.
                            gFAFormulaItem.Area = cfaItem.Area + gFAFormulaItem.Area;
                        }
                    }

                    // Adds the rooms to the same per-level entries, so a level with CFA 20 and
                    // rooms of 50 and 30 ends at 100.
                    for (int m = 0; m < floorAreaData.NFASelectionData.size(); m++)
                    {
                        makeStep();
                        makeStep2();
                        PrilavelRoomData room = floorAreaData.NFASelectionData.getAt(m) as PrilavelRoomData;
                        if (room == null || room.Element == null)
                        {
                            continue;
                        }

                        // The level of each room comes from its Revit element. The status is
                        // overwritten by every call and ends up as the method's return value.
                        status = DrxUtil.getLevel(room.Element, ref level);
                        if (level != null)
                        {
                            if (dictionary.ContainsKey(level.UniqueId))
                            {
                                gFAFormulaItem = dictionary[level.UniqueId] as DrxFloorAreaGFAData;
                            }
                            else
                            {
                                gFAFormulaItem = DrxFloorAreaGFAData.createInstance();
                                dictionary.Add(level.UniqueId, gFAFormulaItem);
                                gFAFormulaItem.Level = level;
                                if (gfaSelectionItem != null)
                                {
                                    gFAFormulaItem.Comment = gfaSelectionItem.Comment;
                                    gFAFormulaItem.Name = gfaSelectionItem.Name;
                                    if (gFAFormulaItem.CustomDataArray.size() > 0 && gfaSelectionItem.CustomDataArray.size() > 0)
                                    {
                                        DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = gFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                        if (formulaDeuData != null)
                                        {
                                            DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = gfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                            if (templateDeuData != null)
                                            {
                                                formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                            }
                                        }
                                    }
                                }

                                floorAreaData.GFAFormulaData.add(gFAFormulaItem);
                            }

                            if (gFAFormulaItem != null)
                            {
                                // This uses the room's RealArea property, whereas the totals above
                                // use the kReal indexer.
                                gFAFormulaItem.Area = room.RealArea + gFAFormulaItem.Area;
                            }
                        }
                    }

                    if (floorAreaData.GFASelectionData.size() == 0 && flag)
                    {
                        gFAFormulaItem = DrxFloorAreaGFAData.createInstance();
                        dictionary.Add(gfaSelectionItem.Level.UniqueId, gFAFormulaItem);
                        gFAFormulaItem.Level = gfaSelectionItem.Level;
                        gFAFormulaItem.Comment = gfaSelectionItem.Comment;
                        if (gfaSelectionItem != null)
                        {
                            gFAFormulaItem.Name = gfaSelectionItem.Name;
                            if (gFAFormulaItem.CustomDataArray.size() > 0 && gfaSelectionItem.CustomDataArray.size() > 0)
                            {
                                DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = gFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                if (formulaDeuData != null)
                                {
                                    DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = gfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                    if (templateDeuData != null)
                                    {
                                        formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                    }
                                }
                            }
                        }

                        floorAreaData.GFAFormulaData.add(gFAFormulaItem);
                    }
                }
                else
                {
                    // A selected GFA lists its selection items directly. Null or non-GFA entries
                    // are skipped. Unlike the kNo branch, nothing is removed first.
                    for (int n = 0; n < floorAreaData.GFASelectionData.size(); n++)
                    {
                        gfaSelectionItem = floorAreaData.GFASelectionData.getAt(n) as DrxFloorAreaGFAData;
                        if (gfaSelectionItem != null)
                        {
                            floorAreaData.GFAFormulaData.add(gfaSelectionItem);
                        }
                    }
                }

                // A derived CFA is built per level as the signed GFA area minus the real area of
                // the rooms on that level.
                if (cFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    // Records whether a CFA selection entry exists for the fallback entry further
                    // down.
                    bool hasCFATemplate = false;
                    if (floorAreaData.CFASelectionData.size() > 0)
                    {
                        cfaSelectionItem = floorAreaData.CFASelectionData.getAt(0) as DrxFloorAreaCFAData;
                        hasCFATemplate = true;
                    }

                    // The dictionary is cleared because it still holds the GFA entries under the
                    // same level keys. Those entries would otherwise be cast to CFA data as null
                    // and receive no area.
                    floorAreaData.CFAFormulaData.removeAll();
                    dictionary.Clear();
                    for (int i = 0; i < floorAreaData.GFASelectionData.size(); i++)
                    {
                        makeStep();
                        makeStep2();
                        // The gFAFormulaItem variable is reused here to hold GFA selection items,
                        // not GFA formula entries.
                        gFAFormulaItem = floorAreaData.GFASelectionData.getAt(i) as DrxFloorAreaGFAData;
                        if (gFAFormulaItem == null || gFAFormulaItem.Level == null)
                        {
                            continue;
                        }

                        if (dictionary.ContainsKey(gFAFormulaItem.Level.UniqueId))
                        {
                            cFAFormulaItem = dictionary[gFAFormulaItem.Level.UniqueId] as DrxFloorAreaCFAData;
                        }
                        else
                        {
                            cFAFormulaItem = DrxFloorAreaCFAData.createInstance();
                            dictionary.Add(gFAFormulaItem.Level.UniqueId, cFAFormulaItem);
                            cFAFormulaItem.Level = gFAFormulaItem.Level;
                            if (cfaSelectionItem != null)
                            {
                                cFAFormulaItem.Comment = cfaSelectionItem.Comment;
                                cFAFormulaItem.Name = cfaSelectionItem.Name;
                                if (cFAFormulaItem.CustomDataArray.size() > 0 && cfaSelectionItem.CustomDataArray.size() > 0)
                                {
                                    DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = cFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                    if (formulaDeuData != null)
                                    {
                                        DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = cfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                        if (templateDeuData != null)
                                        {
                                            formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                        }
                                    }
                                }
                            }

                            floorAreaData.CFAFormulaData.add(cFAFormulaItem);
                        }

                        if (cFAFormulaItem != null)
                        {
                            // The GFA sign is applied here. Example: GFA items of 100 with Sign
                            // kYes and 10 with Sign kNo on one level give CFA 90 before rooms are
                            // subtracted.
                            if (YesNo.kNo == gFAFormulaItem.Sign)
                                cFAFormulaItem.Area = cFAFormulaItem.Area - gFAFormulaItem.Area;
                            else
                                cFAFormulaItem.Area = cFAFormulaItem.Area + gFAFormulaItem.Area;
                        }
                    }

                    // Rooms reduce their level's CFA entry. A level that has rooms but no GFA
                    // items gets an entry that starts from its own initial area and goes down by
                    // the room areas.
                    for (int i = 0; i < floorAreaData.NFASelectionData.size(); i++)
                    {
                        makeStep();
                        makeStep2();
                        PrilavelRoomData room = floorAreaData.NFASelectionData.getAt(i) as PrilavelRoomData;
                        if (room == null || room.Element == null)
                        {
                            continue;
                        }

                        status = DrxUtil.getLevel(room.Element, ref level);
                        if (level != null)
                        {
                            if (dictionary.ContainsKey(level.UniqueId))
                            {
                                cFAFormulaItem = dictionary[level.UniqueId] as DrxFloorAreaCFAData;
                            }
                            else
                            {
                                cFAFormulaItem = DrxFloorAreaCFAData.createInstance();
                                dictionary.Add(level.UniqueId, cFAFormulaItem);
                                cFAFormulaItem.Level = level;
                                if (cfaSelectionItem != null)
                                {
                                    cFAFormulaItem.Comment = cfaSelectionItem.Comment;
                                    cFAFormulaItem.Name = cfaSelectionItem.Name;
                                    if (cFAFormulaItem.CustomDataArray.size() > 0 && cfaSelectionItem.CustomDataArray.size() > 0)
                                    {
                                        DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = cFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                        if (formulaDeuData != null)
                                        {
                                            DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = cfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                            if (templateDeuData != null)
                                            {
                                                formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                            }
                                        }
                                    }
                                }

                                floorAreaData.CFAFormulaData.add(cFAFormulaItem);
                            }

                            if (cFAFormulaItem != null)
                            {
                                // Example: a level with GFA 100 and rooms of 60 and 20 ends at CFA
                                // 20.
                                cFAFormulaItem.Area = cFAFormulaItem.Area - room.RealArea;
                            }
                        }
                    }

                    // If no GFA item or room produced a level entry but a CFA selection entry
                    // exists, one entry is created on that template's level. No area is added to
                    // it, so the list is never left empty.
                    if (floorAreaData.CFAFormulaData.size() == 0 && hasCFATemplate)
                    {
                        cFAFormulaItem = DrxFloorAreaCFAData.createInstance();
                        // The dictionary is empty at this point, because no entries were added
                        // after the Clear, so this Add cannot find a duplicate key.
                        dictionary.Add(cfaSelectionItem.Level.UniqueId, cFAFormulaItem);
                        cFAFormulaItem.Level = cfaSelectionItem.Level;
                        cFAFormulaItem.Comment = cfaSelectionItem.Comment;
                        if (cfaSelectionItem != null)
                        {
                            cFAFormulaItem.Name = cfaSelectionItem.Name;
                            if (cFAFormulaItem.CustomDataArray.size() > 0 && cfaSelectionItem.CustomDataArray.size() > 0)
                            {
                                DrxDeuFloorAreaCFADataDIN277_2016 formulaDeuData = cFAFormulaItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                if (formulaDeuData != null)
                                {
                                    DrxDeuFloorAreaCFADataDIN277_2016 templateDeuData = cfaSelectionItem.CustomDataArray.getAt(0) as DrxDeuFloorAreaCFADataDIN277_2016;
                                    if (templateDeuData != null)
                                    {
                                        formulaDeuData.Enclosure = templateDeuData.Enclosure;
                                    }
                                }
                            }
                        }

                        floorAreaData.CFAFormulaData.add(cFAFormulaItem);
                    }
                }
                else
                {
                    // A selected CFA lists its selection items directly, skipping null or non-CFA
                    // entries.
                    for (int i = 0; i < floorAreaData.CFASelectionData.size(); i++)
                    {
                        cfaSelectionItem = floorAreaData.CFASelectionData.getAt(i) as DrxFloorAreaCFAData;
                        if (cfaSelectionItem != null)
                        {
                            floorAreaData.CFAFormulaData.add(cfaSelectionItem);
                        }
                    }
                }

                // A derived NFA is built per level as the GFA area minus the CFA area. The entries
                // are room data objects whose Element is the level itself.
                if (nFACustomDataBase.UseSelection == YesNo.kNo)
                {
                    if (floorAreaData.NFASelectionData.size() > 0)
                    {
                        // The first room serves as the template. With an empty NFA selection it
                        // stays null, and new entries keep their default category data.
                        nfaSelectionItem = floorAreaData.NFASelectionData.getAt(0) as PrilavelRoomData;
                    }

                    floorAreaData.NFAFormulaData.removeAll();
                    dictionary.Clear();
                    for (int i = 0; i < floorAreaData.GFASelectionData.size(); i++)
                    {
                        makeStep();
                        makeStep2();
                        DrxFloorAreaGFAData gfaItem = floorAreaData.GFASelectionData.getAt(i) as DrxFloorAreaGFAData;
                        if (gfaItem == null || gfaItem.Level == null)
                        {
                            continue;
                        }

                        if (dictionary.ContainsKey(gfaItem.Level.UniqueId))
                        {
                            nFAFormulaItem = dictionary[gfaItem.Level.UniqueId] as PrilavelRoomData;
                        }
                        else
                        {
                            // Each level entry is a fresh PrilavelRoomData that takes the
                            // template's category name, comments and, when both carry DIN277_2016
                            // records, the RoomEnclosure.
                            nFAFormulaItem = new PrilavelRoomData();
                            dictionary.Add(gfaItem.Level.UniqueId, nFAFormulaItem);
                            nFAFormulaItem.Element = gfaItem.Level;
                            if (nfaSelectionItem != null)
                            {
                                nFAFormulaItem.CategoryData.Name = nfaSelectionItem.CategoryData.Name;
                                nFAFormulaItem.CategoryData.Comments = nfaSelectionItem.CategoryData.Comments;
                                if (nFAFormulaItem.CategoryData.CustomDataArray.size() > 0 && nfaSelectionItem.CategoryData.CustomDataArray.size() > 0)
                                {
                                    DrxDeuRoomCategoryDataDIN277_2016 formulaDeuData = nFAFormulaItem.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                                    if (formulaDeuData != null)
                                    {
                                        DrxDeuRoomCategoryDataDIN277_2016 templateDeuData = nfaSelectionItem.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                                        if (templateDeuData != null)
                                        {
                                            formulaDeuData.RoomEnclosure = templateDeuData.RoomEnclosure;
                                        }
                                    }
                                }
                            }

                            floorAreaData.NFAFormulaData.add(nFAFormulaItem);
                        }

                        if (nFAFormulaItem != null)
                        {
                            // GFA areas are added here without regard to their Sign. Only the CFA
                            // rebuild above applies the sign.
                            nFAFormulaItem.RealArea = nFAFormulaItem.RealArea + gfaItem.Area;
                        }
                    }

                    // The CFA selection is walked from last to first. This changes only the order
                    // in which levels not yet seen are appended, and the step count is the same as
                    // for a forward loop.
                    for (int i = floorAreaData.CFASelectionData.size() - 1; i >= 0; i--)
                    {
                        makeStep();
                        makeStep2();
                        DrxFloorAreaCFAData cfaItem = floorAreaData.CFASelectionData.getAt(i) as DrxFloorAreaCFAData;
                        if (cfaItem == null || cfaItem.Level == null)
                        {
                            continue;
                        }

                        if (dictionary.ContainsKey(cfaItem.Level.UniqueId))
                        {
                            nFAFormulaItem = dictionary[cfaItem.Level.UniqueId] as PrilavelRoomData;
                        }
                        else
                        {
                            nFAFormulaItem = new PrilavelRoomData();
                            dictionary.Add(cfaItem.Level.UniqueId, nFAFormulaItem);
                            nFAFormulaItem.Element = cfaItem.Level;
                            if (nfaSelectionItem != null)
                            {
                                nFAFormulaItem.CategoryData.Name = nfaSelectionItem.CategoryData.Name;
                                nFAFormulaItem.CategoryData.Comments = nfaSelectionItem.CategoryData.Comments;
                                if (nFAFormulaItem.CategoryData.CustomDataArray.size() > 0 && nfaSelectionItem.CategoryData.CustomDataArray.size() > 0)
                                {
                                    DrxDeuRoomCategoryDataDIN277_2016 formulaDeuData = nFAFormulaItem.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                                    if (formulaDeuData != null)
                                    {
                                        DrxDeuRoomCategoryDataDIN277_2016 templateDeuData = nfaSelectionItem.CategoryData.CustomDataArray.getAt(0) as DrxDeuRoomCategoryDataDIN277_2016;
                                        if (templateDeuData != null)
                                        {
                                            formulaDeuData.RoomEnclosure = templateDeuData.RoomEnclosure;
                                        }
                                    }
                                }
                            }

                            floorAreaData.NFAFormulaData.add(nFAFormulaItem);
                        }

                        if (nFAFormulaItem != null)
                        {
                            // Example: a level with GFA 100 and CFA items of 15 and 5 ends with an
                            // NFA RealArea of 80.
                            nFAFormulaItem.RealArea = nFAFormulaItem.RealArea - cfaItem.Area;
                        }
                    }

                    // If no level entry was produced, the first NFA selection entry itself becomes
                    // the only formula entry.
                    if (floorAreaData.NFAFormulaData.size() <= 0)
                    {
                        floorAreaData.NFAFormulaData.add(nfaSelectionItem);
                    }
                }
                else
                {
                    // A selected NFA lists its rooms directly, skipping null entries and anything
                    // that is not PrilavelRoomData.
                    for (int i = 0; i < floorAreaData.NFASelectionData.size(); i++)
                    {
                        nfaSelectionItem = floorAreaData.NFASelectionData.getAt(i) as PrilavelRoomData;
                        if (nfaSelectionItem != null)
                        {
                            floorAreaData.NFAFormulaData.add(nfaSelectionItem);
                        }
                    }
                }
            }

            // This is kOk unless an output run called DrxUtil.getLevel, in which case it is the
            // status of the last such call.
            return status;
        }
    }
}
