/*
 * Computes GFA, CFA and NFA area totals for the floor data held by DrxFloorManager.instance(), as
 * an algorithm driven through init, run and end. Each of the three figures either sums its own
 * selected items, also filing each one under its range, or, when its UseSelection is kNo, is
 * derived from the other two; GFA is then the base for the CFA and NFA percentages. init and
 * computeAreas both fetch the same shared floor data and both read the context, so set must be
 * called before init. In kForOutput mode computeAreas also rebuilds the three formula lists with
 * one record per level, and init counts those extra loops into mStepNumber. All results are
 * written into the shared floor data objects rather than returned.
 */
using System;

using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
    /// <summary>
    /// Plugs into the DrxAlgorithmCustom lifecycle: init sizes the step count, run performs the
    /// computation when base.run allows it, and end defers to the base.
    /// </summary>
    public class DrxAlgorithmDeuFloorAreaCompute : DrxAlgorithmCustom
    {
        /// <summary>
        /// Assigned only by set. It is dereferenced without a null check in init and computeAreas,
        /// and only its FloorAreaCalculationType is read.
        /// </summary>
        protected Jalranix.DrxData.DrxFloorAreaCalculationContext mContext;

        public DrxAlgorithmDeuFloorAreaCompute() { }

        /// <summary>
        /// Adds to mStepNumber one step for each makeStep call computeAreas will make. Example:
        /// selections of 3 GFA, 4 CFA and 5 NFA, with only GFA derived and output mode on, add 4 +
        /// 5 for the CFA and NFA sums plus 4 + 5 for the per-level GFA pass, 18 in all.
        /// </summary>
        public override Jalranix.DrxEnums.ResultStatus init()
        {
            // The floor data is fetched before base.init runs, so base.init still runs even when
            // this lookup yields null and kFail follows.
            Jalranix.DrxData.DrxFloorData floorAreaData = Jalranix.DrxDataManagers.DrxFloorManager.instance().FloorAreaData;
            base.init();

            if (null == floorAreaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            // Only the first custom entry of each figure is used and it must be a
            // DrxDeuFloorDataBase. Any failed check returns kFail before mStepNumber is touched.
            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase gfaData = 
                floorAreaData.GFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == gfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase cfaData = 
                floorAreaData.CFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == cfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase nfaData = 
                floorAreaData.NFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == nfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            // A figure that uses its selection gets one step per selected item, matching the
            // summing loops in computeAreas.
            if (Jalranix.DrxEnums.YesNo.kYes == gfaData.UseSelection)
            {            
                mStepNumber += floorAreaData.GFASelectionData.size();
            }

            if (Jalranix.DrxEnums.YesNo.kYes == cfaData.UseSelection)
            {
                mStepNumber += floorAreaData.CFASelectionData.size();
            }

            if (Jalranix.DrxEnums.YesNo.kYes == nfaData.UseSelection)
            {
                mStepNumber +=floorAreaData.NFASelectionData.size();
            }

            // Output mode adds the per-level formula passes, in which each derived figure walks
            // the other two selection lists.
            if (Jalranix.DrxEnums.FloorAreaCalculationType.kForOutput == mContext.FloorAreaCalculationType)
            {
                if (Jalranix.DrxEnums.YesNo.kNo == gfaData.UseSelection)
                {            
                    // A derived GFA is built from the CFA and NFA lists, so both sizes are
                    // counted.
                    int nStep = floorAreaData.CFASelectionData.size() + floorAreaData.NFASelectionData.size();
                    mStepNumber += nStep;
                }

                if (Jalranix.DrxEnums.YesNo.kNo == cfaData.UseSelection)
                {
                    // A derived CFA reads the GFA and NFA lists.
                    int nStep = floorAreaData.GFASelectionData.size() + floorAreaData.NFASelectionData.size();
                    mStepNumber += nStep;
                }

                if (Jalranix.DrxEnums.YesNo.kNo == nfaData.UseSelection)
                {
                    // A derived NFA reads the GFA and CFA lists.
                    int nStep = floorAreaData.GFASelectionData.size() + floorAreaData.CFASelectionData.size();
                    mStepNumber += nStep;
                }
            }

            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// A kNotSet result from base.run ends the run with kOk and no computation. Otherwise
        /// computeAreas runs, but its status, kFail included, is discarded, so run reports kOk
        /// either way.
        /// </summary>
        public override Jalranix.DrxEnums.ResultStatus run()
        {
            if (Jalranix.DrxEnums.ResultStatus.kNotSet == base.run())
            {
                return Jalranix.DrxEnums.ResultStatus.kOk;
            }

            computeAreas();
            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Reports kOk whatever base.end returns.
        /// </summary>
        public override Jalranix.DrxEnums.ResultStatus end()
        {
            base.end();
            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Must be called before init, because init reads the context's calculation type without
        /// checking for null.
        /// </summary>
        public void set(Jalranix.DrxData.DrxFloorAreaCalculationContext context)
        {
            mContext = context;
        }

        /// <summary>
        /// Rebuilds the totals in a fixed order: reset, sum selected items, derive unselected
        /// figures, set percentages, push totals into formula data, refresh range areas, then in
        /// kForOutput mode rebuild the per-level formula lists. It returns kFail when the floor
        /// data or a figure's first custom entry is missing, and kOk on an early exit from the
        /// range updates. Otherwise it returns the value held in result.
        /// </summary>
        protected Jalranix.DrxEnums.ResultStatus computeAreas()
        {
            // Stays kOk unless an output-mode getLevel call overwrites it.
            Jalranix.DrxEnums.ResultStatus result = Jalranix.DrxEnums.ResultStatus.kOk;
            Jalranix.DrxData.DrxFloorData floorAreaData = Jalranix.DrxDataManagers.DrxFloorManager.instance().FloorAreaData;

            if (null == floorAreaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase gfaData =
                floorAreaData.GFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == gfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase cfaData =
                floorAreaData.CFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == cfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase nfaData =
                floorAreaData.NFAData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorDataBase;
            if (null == nfaData)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }

            // All three figures are reset before anything is added, so each run sums from the
            // reset state instead of the previous run's totals.
            gfaData.reset();
            cfaData.reset();
            nfaData.reset();

            if (Jalranix.DrxEnums.YesNo.kYes == gfaData.UseSelection)
            {
                // Each selected GFA item counts once under kNoRange and, when its first custom
                // entry is a DrxDeuFloorAreaCFAData, again under that entry's Range. Sign kYes
                // adds the area and any other value subtracts it. Example: items of 120 (kYes) and
                // 15 (kNo) leave 105 under kNoRange.
                for (int i = 0, nCount = floorAreaData.GFASelectionData.size(); i < nCount; ++i)
                {
                    {
                        // The steps are taken before the cast below, so an entry of the wrong type
                        // still uses up the step init counted for it.
                        makeStep();
                        makeStep2();
                    }

                    Jalranix.DrxData.DrxFloorAreaGFAData gfaItemData =
                        floorAreaData.GFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaGFAData;

                    if (null != gfaItemData)
                    {
                        double sign;
                        if (Jalranix.DrxEnums.YesNo.kYes == gfaItemData.Sign)
                        {
                            sign = 1.0f;
                        }
                        else
                        {
                            sign = -1.0f;
                        }
                        gfaData.addAreaByRange(gfaItemData.Area * sign, Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                        // custom data
                        if (gfaItemData.CustomDataArray.size() > 0)
                        {
                            Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData floorAreaCFACustomData =
                                gfaItemData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                            if (null != floorAreaCFACustomData)
                            {
                                gfaData.addAreaByRange(gfaItemData.Area * sign, floorAreaCFACustomData.Range);
                            }
                        }
                    }
                }
            }

            if (Jalranix.DrxEnums.YesNo.kYes == cfaData.UseSelection)
            {
                // CFA items carry no sign, so every area is added. The extra range entry again
                // comes from the item's first custom entry.
                for (int i = 0, nCount = floorAreaData.CFASelectionData.size(); i < nCount; ++i)
                {
                    {
                        makeStep();
                        makeStep2();
                    }

                    Jalranix.DrxData.DrxFloorAreaCFAData cfaItemData =
                       floorAreaData.CFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaCFAData;

                    if (null != cfaItemData)
                    {
                        cfaData.addAreaByRange(cfaItemData.Area, Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                        // custom data
                        if (cfaItemData.CustomDataArray.size() > 0)
                        {
                            Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData floorAreaCFACustomData =
                                cfaItemData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                            if (null != floorAreaCFACustomData)
                            {
                                cfaData.addAreaByRange(cfaItemData.Area, floorAreaCFACustomData.Range);
                            }
                        }
                    }
                }
            }

            if (Jalranix.DrxEnums.YesNo.kYes == nfaData.UseSelection)
            {
                // NFA entries must be PrilavelRoomData. Each contributes its room area, filed
                // under kNoRange and under its category's Range when the category's first custom
                // entry is a DrxDeuRoomCategoryData.
                for (int i = 0, nCount = floorAreaData.NFASelectionData.size(); i < nCount; ++i)
                {
                    {
                        makeStep();
                        makeStep2();
                    }

                    Jalranix.PrilavelData.PrilavelRoomData roomItemData =
                       floorAreaData.NFASelectionData.getAt(i) as Jalranix.PrilavelData.PrilavelRoomData;

                    if (null != roomItemData)
                    {
                        // The kReal indexer supplies the one area value used for both the kNoRange
                        // entry and the category range entry.
                        double roomRealArea = roomItemData[Jalranix.DrxEnums.AreaCalculationType.kReal];
                        nfaData.addAreaByRange(roomRealArea, Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                        // custom data
                        if (roomItemData.CategoryData.CustomDataArray.size() > 0)
                        { 
                            Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData roomCategoryData =
                                roomItemData.CategoryData.CustomDataArray.getAt(0) as 
                                Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                            if (null != roomCategoryData)
                            {
                                nfaData.addAreaByRange(roomRealArea, roomCategoryData.Range);
                            }
                        }
                    }
                }
            }

            // Unselected figures are derived from the other two. GFA goes first, so when CFA or
            // NFA is derived afterwards, a derived GFA already holds its value. Reordering these
            // calls changes the results whenever more than one figure is derived.
            if (Jalranix.DrxEnums.YesNo.kNo == gfaData.UseSelection)
            {
                gfaData.addAreas(cfaData, nfaData, true, false);
            }

            if (Jalranix.DrxEnums.YesNo.kNo == cfaData.UseSelection)
            {
                // CFA is taken from GFA and NFA as they stand at this point, which includes a GFA
                // derived just above.
                cfaData.addAreas(gfaData, nfaData, false, true);
            }

            if (Jalranix.DrxEnums.YesNo.kNo == nfaData.UseSelection)
            {
                // NFA is taken from GFA and CFA after both of the earlier derivations.
                nfaData.addAreas(gfaData, cfaData, false, true);
            }

            // Percentages are set only when GFA is non-zero, which avoids dividing by zero.
            // Otherwise they keep their earlier values. Example: GFA 200, CFA 50 and NFA 140 give
            // 1, 0.25 and 0.7.
            if (0 != Jalranix.DrxUtils.DrxUtilDb.compare(gfaData.Area, 0.0f))
            {
                gfaData.Percent = 1.0f;

                cfaData.Percent = cfaData.Area / gfaData.Area;

                nfaData.Percent = nfaData.Area / gfaData.Area;
            }

            if (Jalranix.DrxEnums.YesNo.kNo == gfaData.UseSelection)
            {
                // Each derived figure's total is pushed into its own selection list's formula
                // data.
                floorAreaData.GFASelectionData.updateFormulaData(gfaData.Area);
            }

            if (Jalranix.DrxEnums.YesNo.kNo == cfaData.UseSelection)
            {
                floorAreaData.CFASelectionData.updateFormulaData(cfaData.Area);
            }

            if (Jalranix.DrxEnums.YesNo.kNo == nfaData.UseSelection)
            {
                floorAreaData.NFASelectionData.updateFormulaData(nfaData.Area);
            }

            // update by range
            // CFA
            if (Jalranix.DrxEnums.YesNo.kNo == cfaData.UseSelection &&
                floorAreaData.CFASelectionData.size() > 0)
            {
                // For a derived CFA with a non-empty list, the kNoRange area is refreshed first,
                // then the range named by the first list entry. A null first entry returns kOk at
                // once, which skips the remaining range updates and the whole output-mode block.
                cfaData.updateRangeArea(Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                if (null == floorAreaData.CFASelectionData.getAt(0))
                {
                    return Jalranix.DrxEnums.ResultStatus.kOk;
                }

                Jalranix.DrxData.DrxFloorAreaCFAData cfaItemData = 
                    floorAreaData.CFASelectionData.getAt(0) as Jalranix.DrxData.DrxFloorAreaCFAData;

                if (cfaItemData.CustomDataArray.size() > 0)
                {
                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData floorAreaCFACustomData =
                        cfaItemData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                    if (null != floorAreaCFACustomData)
                    {
                        cfaData.updateRangeArea(floorAreaCFACustomData.Range);
                    }
                }
            }

            // GFA
            if (Jalranix.DrxEnums.YesNo.kNo == gfaData.UseSelection &&
                floorAreaData.GFASelectionData.size() > 0)
            {
                // Same refresh for a derived GFA. The range is read from the first custom entry of
                // the first GFA list entry, and a null first entry again ends the method with kOk.
                gfaData.updateRangeArea(Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                if (null == floorAreaData.GFASelectionData.getAt(0))
                {
                    return Jalranix.DrxEnums.ResultStatus.kOk;
                }

                Jalranix.DrxData.DrxFloorAreaCFAData cfaItemData = 
                    floorAreaData.GFASelectionData.getAt(0) as Jalranix.DrxData.DrxFloorAreaCFAData;

                if (cfaItemData.CustomDataArray.size() > 0)
                {
                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData floorAreaCFACustomData =
                        cfaItemData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                    if (null != floorAreaCFACustomData)
                    {
                        gfaData.updateRangeArea(floorAreaCFACustomData.Range);
                    }
                }
            }

            // NFA
            if (Jalranix.DrxEnums.YesNo.kNo == nfaData.UseSelection &&
                floorAreaData.NFASelectionData.size() > 0)
            {
                // For a derived NFA, the first room's kReal area is added through addAreaByRange
                // under kNoRange and under its category's Range. A null first entry returns kOk
                // before the output-mode block.
                nfaData.updateRangeArea(Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                if (null == floorAreaData.NFASelectionData.getAt(0))
                {
                    return Jalranix.DrxEnums.ResultStatus.kOk;
                }

                Jalranix.PrilavelData.PrilavelRoomData roomItemData = 
                    floorAreaData.NFASelectionData.getAt(0) as Jalranix.PrilavelData.PrilavelRoomData;
                if (null != roomItemData)
                {
                    double roomRealArea = roomItemData[Jalranix.DrxEnums.AreaCalculationType.kReal];
                    nfaData.addAreaByRange(roomRealArea, Jalranix.DrxEnums.RoomAreaRange.kNoRange);

                    // custom data
                    if (roomItemData.CategoryData.CustomDataArray.size() > 0)
                    { 
                        Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData roomCategoryData =
                            roomItemData.CategoryData.CustomDataArray.getAt(0) as 
                            Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                        if (null != roomCategoryData)
                        {
                            nfaData.addAreaByRange(roomRealArea, roomCategoryData.Range);
                        }
                    }
                }
            }
            
            // Output mode refills GFAFormulaData, CFAFormulaData and NFAFormulaData. A derived
            // figure gets one record per level, built from the other two selection lists. A
            // selected figure's list receives its selected items.
            if (Jalranix.DrxEnums.FloorAreaCalculationType.kForOutput == mContext.FloorAreaCalculationType)
            {
                // This map is keyed by the level UniqueId and holds one entry per level. The CFA
                // and NFA blocks below clear it first, so each block reads only its own entries.
                System.Collections.Generic.Dictionary<string, Object> levelMap = 
                    new System.Collections.Generic.Dictionary<string, object>();

                // GFA
                {
                    // gfaSelectionSample is the template whose Comment, Name and custom Range are
                    // copied into each new per-level GFA record. It is the first GFA list entry
                    // when that entry casts.
                    Jalranix.DrxData.DrxFloorAreaGFAData gfaSelectionSample = null;
                    Jalranix.DrxData.DrxFloorAreaGFAData gfaDataSample = null;
                    Jalranix.DrxData.DrxFloorAreaCFAData cfaDataSample = null;
                    Jalranix.PrilavelData.PrilavelRoomData nfaDataSample = null;
                    Autodesk.Revit.DB.Level tempLevel = null;

                    if (Jalranix.DrxEnums.YesNo.kNo == gfaData.UseSelection)
                    {
                        // Records whether the GFA list had an entry to serve as a template.
                        bool copySample = false;

                        if (floorAreaData.GFASelectionData.size() > 0)
                        {
                            gfaSelectionSample = floorAreaData.GFASelectionData.getAt(0) as Jalranix.DrxData.DrxFloorAreaGFAData;
                            copySample = true;
                        }

                        // Earlier formula records are removed before new per-level ones are added.
                        floorAreaData.GFAFormulaData.removeAll();

                        // CFA   
                        for (int i = 0, nCount = floorAreaData.CFASelectionData.size(); i < nCount; ++i)
                        {
                            {
                                makeStep();
                                makeStep2();
                            }

                            // Each CFA item with a Level adds its area to that level's GFA record.
                            // The record is created the first time the level is met, registered in
                            // levelMap and appended to GFAFormulaData.
                            cfaDataSample = floorAreaData.CFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaCFAData;

                            // Entries that fail the cast or have no Level add nothing, although
                            // their step has already been taken.
                            if (null != cfaDataSample && null != cfaDataSample.Level)
                            {
                                if (levelMap.ContainsKey(cfaDataSample.Level.UniqueId))
                                {
                                    // Later items on the same level reuse the stored record, so
                                    // their areas accumulate.
                                    gfaDataSample = levelMap[cfaDataSample.Level.UniqueId] as Jalranix.DrxData.DrxFloorAreaGFAData;
                                }
                                else
                                {
                                    gfaDataSample = Jalranix.DrxData.DrxFloorAreaGFAData.createInstance();
                                    // The record is registered before it is filled, so any later
                                    // item on the same level finds this same object.
                                    levelMap.Add(cfaDataSample.Level.UniqueId, gfaDataSample);

                                    gfaDataSample.Level = cfaDataSample.Level;
                                    if (null != gfaSelectionSample)
                                    {
                                        gfaDataSample.Comment = gfaSelectionSample.Comment;
                                        gfaDataSample.Name = gfaSelectionSample.Name;
                                        // The Range is copied only when the new record already has
                                        // a DrxDeuFloorAreaCFAData as its first custom entry.
                                        // Nothing is added to CustomDataArray here.
                                        if (gfaDataSample.CustomDataArray.size() > 0 &&
                                            gfaSelectionSample.CustomDataArray.size() > 0)
                                        {
                                            Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                                gfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                            if (null != customDataSample)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                                    gfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                if (null != customData)
                                                {
                                                    customDataSample.Range = customData.Range;
                                                }
                                            }
                                        }
                                    }

                                    // Records join the list as they are created, so GFAFormulaData
                                    // lists levels in the order they are first met: CFA items
                                    // first, then rooms.
                                    floorAreaData.GFAFormulaData.add(gfaDataSample);
                                }

                                if (null != gfaDataSample)
                                {
                                    // Example: CFA items of 30 and 20 on one level, plus a room of
                                    // 10 on it in the loop below, leave that level's record at 60,
                                    // assuming a new record starts at 0.
                                    gfaDataSample.Area = cfaDataSample.Area + gfaDataSample.Area;
                                }
                            }
                        }

                        // NFA   
                        for (int i = 0, nCount = floorAreaData.NFASelectionData.size(); i < nCount; ++i)
                        {
                            {
                                makeStep();
                                makeStep2();
                            }

                            // Rooms have no Level field here, so getLevel resolves one from the
                            // room's Element. Its status overwrites result, which computeAreas
                            // returns.
                            nfaDataSample = floorAreaData.NFASelectionData.getAt(i) as Jalranix.PrilavelData.PrilavelRoomData;
                            if (null != nfaDataSample && null != nfaDataSample.Element)
                            {
                                result = Jalranix.DrxUtils.DrxUtil.getLevel(nfaDataSample.Element, ref tempLevel);
                                if (null != tempLevel)
                                {
                                    if (levelMap.ContainsKey(tempLevel.UniqueId))
                                    {
                                        gfaDataSample = levelMap[tempLevel.UniqueId] as Jalranix.DrxData.DrxFloorAreaGFAData;
                                    }
                                    else
                                    {
                                        gfaDataSample = Jalranix.DrxData.DrxFloorAreaGFAData.createInstance();
                                        levelMap.Add(tempLevel.UniqueId, gfaDataSample);

                                        gfaDataSample.Level = tempLevel;
                                        if (null != gfaSelectionSample)
                                        {
                                            gfaDataSample.Comment = gfaSelectionSample.Comment;
                                            gfaDataSample.Name = gfaSelectionSample.Name;
                                            if (gfaDataSample.CustomDataArray.size() > 0 &&
                                                gfaSelectionSample.CustomDataArray.size() > 0)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                                    gfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                if (null != customDataSample)
                                                {
                                                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                                        gfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                    if (null != customData)
                                                    {
                                                        customDataSample.Range = customData.Range;
                                                    }
                                                }
                                            }
                                        }

                                        floorAreaData.GFAFormulaData.add(gfaDataSample);
                                    }

                                    if (null != gfaDataSample)
                                    {
                                        // Rooms contribute their RealArea property to the level's
                                        // GFA record.
                                        gfaDataSample.Area = nfaDataSample.RealArea + gfaDataSample.Area;
                                    }
                                }
                            }
                        }

                        // do not remove selection sample
                        if (0 == floorAreaData.GFASelectionData.size() && copySample)
                        {
                            gfaDataSample = Jalranix.DrxData.DrxFloorAreaGFAData.createInstance();
                            levelMap.Add(gfaSelectionSample.Level.UniqueId, gfaDataSample);

                            gfaDataSample.Level = gfaSelectionSample.Level;
                            if (null != gfaSelectionSample)
                            {
                                gfaDataSample.Comment = gfaSelectionSample.Comment;
                                gfaDataSample.Name = gfaSelectionSample.Name;
                                if (gfaDataSample.CustomDataArray.size() > 0 &&
                                    gfaSelectionSample.CustomDataArray.size() > 0)
                                {
                                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                        gfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                    if (null != customDataSample)
                                    {
                                        Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                            gfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                        if (null != customData)
                                        {
                                            customDataSample.Range = customData.Range;
                                        }
                                    }
                                }
                            }

                            floorAreaData.GFAFormulaData.add(gfaDataSample);
                        }
                    }
                    else
                    {
                        // With GFA selected, the selected GFA items themselves are appended to the
                        // formula list. Entries that are not DrxFloorAreaGFAData are left out.
                        for (int i = 0, nCount = floorAreaData.GFASelectionData.size(); i < nCount; ++i)
                        {
                            gfaDataSample = floorAreaData.GFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaGFAData;
                            if (null != gfaDataSample)
                            {
                                floorAreaData.GFAFormulaData.add(gfaDataSample);
                            }
                        }
                    }
                }

                // CFA
                {
                    // cfaSelectionSample is the template for new per-level CFA records, just as
                    // the GFA template is for GFA records.
                    Jalranix.DrxData.DrxFloorAreaCFAData cfaSelectionSample = null;
                    Jalranix.DrxData.DrxFloorAreaGFAData gfaDataSample = null;
                    Jalranix.DrxData.DrxFloorAreaCFAData cfaDataSample = null;
                    Jalranix.PrilavelData.PrilavelRoomData nfaDataSample = null;
                    Autodesk.Revit.DB.Level tempLevel = null;

                    if (Jalranix.DrxEnums.YesNo.kNo == cfaData.UseSelection)
                    {
                        bool copySample = false;

                        if (floorAreaData.CFASelectionData.size() > 0)
                        {
                            cfaSelectionSample = floorAreaData.CFASelectionData.getAt(0) as Jalranix.DrxData.DrxFloorAreaCFAData;
                            copySample = true;
                        }

                        floorAreaData.CFAFormulaData.removeAll();
                        levelMap.Clear();

                        // GFA
                        for (int i = 0, nCount = floorAreaData.GFASelectionData.size(); i < nCount; ++i)
                        {
                            {
                                makeStep();
                                makeStep2();
                            }

                            // Each GFA item with a Level is folded into that level's CFA record,
                            // which is created, registered in levelMap and appended to
                            // CFAFormulaData the first time the level is met.
                            gfaDataSample = floorAreaData.GFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaGFAData;

                            if (null != gfaDataSample && null != gfaDataSample.Level)
                            {
                                if (levelMap.ContainsKey(gfaDataSample.Level.UniqueId))
                                {
                                    cfaDataSample = levelMap[gfaDataSample.Level.UniqueId] as Jalranix.DrxData.DrxFloorAreaCFAData;
                                }
                                else
                                {
                                    cfaDataSample = Jalranix.DrxData.DrxFloorAreaCFAData.createInstance();
                                    levelMap.Add(gfaDataSample.Level.UniqueId, cfaDataSample);

                                    cfaDataSample.Level = gfaDataSample.Level;
                                    if (null != cfaSelectionSample)
                                    {
                                        cfaDataSample.Comment = cfaSelectionSample.Comment;
                                        cfaDataSample.Name = cfaSelectionSample.Name;
                                        if (cfaDataSample.CustomDataArray.size() > 0 &&
                                            cfaSelectionSample.CustomDataArray.size() > 0)
                                        {
                                            Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                                cfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                            if (null != customDataSample)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                                    cfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                if (null != customData)
                                                {
                                                    customDataSample.Range = customData.Range;
                                                }
                                            }
                                        }
                                    }

                                    floorAreaData.CFAFormulaData.add(cfaDataSample);
                                }

                                if (null != cfaDataSample)
                                {   
                                    // Sign kNo subtracts the GFA area and any other value adds it,
                                    // the same sign rule the totals use.
                                    if (Jalranix.DrxEnums.YesNo.kNo == gfaDataSample.Sign)
                                    {
                                        cfaDataSample.Area = cfaDataSample.Area - gfaDataSample.Area;
                                    }
                                    else
                                    {
                                        cfaDataSample.Area = cfaDataSample.Area + gfaDataSample.Area;
                                    }
                                }
                            }
                        }

                        // NFA   
                        for (int i = 0, nCount = floorAreaData.NFASelectionData.size(); i < nCount; ++i)
                        {
                            {
                                makeStep();
                                makeStep2();
                            }

                            // Rooms are matched to levels through getLevel on their Element, and
                            // result again takes its status.
                            nfaDataSample = floorAreaData.NFASelectionData.getAt(i) as Jalranix.PrilavelData.PrilavelRoomData;
                            if (null != nfaDataSample && null != nfaDataSample.Element)
                            {
                                result = Jalranix.DrxUtils.DrxUtil.getLevel(nfaDataSample.Element, ref tempLevel);
                                if (null != tempLevel)
                                {
                                    if (levelMap.ContainsKey(tempLevel.UniqueId))
                                    {
                                        cfaDataSample = levelMap[tempLevel.UniqueId] as Jalranix.DrxData.DrxFloorAreaCFAData;
                                    }
                                    else
                                    {
                                        cfaDataSample = Jalranix.DrxData.DrxFloorAreaCFAData.createInstance();
                                        levelMap.Add(tempLevel.UniqueId, cfaDataSample);

                                        cfaDataSample.Level = tempLevel;
                                        if (null != cfaSelectionSample)
                                        {
                                            cfaDataSample.Comment = cfaSelectionSample.Comment;
                                            cfaDataSample.Name = cfaSelectionSample.Name;
                                            if (cfaDataSample.CustomDataArray.size() > 0 &&
                                                cfaSelectionSample.CustomDataArray.size() > 0)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                                    cfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                if (null != customDataSample)
                                                {
                                                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                                        cfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                                    if (null != customData)
                                                    {
                                                        customDataSample.Range = customData.Range;
                                                    }
                                                }
                                            }
                                        }

                                        floorAreaData.CFAFormulaData.add(cfaDataSample);
                                    }

                                    if (null != cfaDataSample)
                                    {
                                        // Example: GFA items of 200 (kYes) and 20 (kNo) on one
                                        // level, then rooms with RealArea totalling 150 there,
                                        // leave the record at 200 − 20 − 150 = 30, assuming a new
                                        // record starts at 0.
                                        cfaDataSample.Area = cfaDataSample.Area - nfaDataSample.RealArea;
                                    }
                                }
                            }
                        }

                        // do not remove selection sample
                        if (0 == floorAreaData.CFAFormulaData.size() && copySample)
                        {
                            // This runs only when no GFA item or room produced a level record but
                            // a template was taken. The new record sits on the template's level
                            // and carries its Comment, Name and Range, so CFAFormulaData does not
                            // end up empty.
                            cfaDataSample = Jalranix.DrxData.DrxFloorAreaCFAData.createInstance();
                            levelMap.Add(cfaSelectionSample.Level.UniqueId, cfaDataSample);

                            cfaDataSample.Level = cfaSelectionSample.Level;
                            if (null != cfaSelectionSample)
                            {
                                cfaDataSample.Comment = cfaSelectionSample.Comment;
                                cfaDataSample.Name = cfaSelectionSample.Name;
                                if (cfaDataSample.CustomDataArray.size() > 0 &&
                                    cfaSelectionSample.CustomDataArray.size() > 0)
                                {
                                    Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customDataSample =
                                        cfaDataSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                    if (null != customDataSample)
                                    {
                                        Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData customData =
                                            cfaSelectionSample.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuFloorAreaCFAData;
                                        if (null != customData)
                                        {
                                            customDataSample.Range = customData.Range;
                                        }
                                    }
                                }
                            }

                            floorAreaData.CFAFormulaData.add(cfaDataSample);
                        }
                    }
                    else
                    {
                        // With CFA selected, the selected CFA items are appended to the formula
                        // list as they are.
                        for (int i = 0, nCount = floorAreaData.CFASelectionData.size(); i < nCount; ++i)
                        {
                            cfaDataSample = floorAreaData.CFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaCFAData;
                            if (null != cfaDataSample)
                            {
                                floorAreaData.CFAFormulaData.add(cfaDataSample);
                            }
                        }
                    }
                }

                // NFA
                {
                    // nfaSelectionSample is the first selected room. It supplies category Name,
                    // Comments and Range for new per-level room records, and stays null when the
                    // NFA list is empty or its first entry does not cast.
                    Jalranix.PrilavelData.PrilavelRoomData nfaSelectionSample = null;
                    Jalranix.DrxData.DrxFloorAreaGFAData gfaDataSample = null;
                    Jalranix.DrxData.DrxFloorAreaCFAData cfaDataSample = null;
                    Jalranix.PrilavelData.PrilavelRoomData nfaDataSample = null;

                    if (Jalranix.DrxEnums.YesNo.kNo == nfaData.UseSelection)
                    {
                        if (floorAreaData.NFASelectionData.size() > 0)
                        {
                            nfaSelectionSample = floorAreaData.NFASelectionData.getAt(0) as Jalranix.PrilavelData.PrilavelRoomData;
                        }
                        
                        floorAreaData.NFAFormulaData.removeAll();
                        levelMap.Clear();

                        // GFA
                        for (int i = 0, nCount = floorAreaData.GFASelectionData.size(); i < nCount; ++i)
                        {
                            {
                                makeStep();
                                makeStep2();
                            }

                            gfaDataSample = floorAreaData.GFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaGFAData;

                            if (null != gfaDataSample && null != gfaDataSample.Level)
                            {
                                if (levelMap.ContainsKey(gfaDataSample.Level.UniqueId))
                                {
                                    nfaDataSample = levelMap[gfaDataSample.Level.UniqueId] as Jalranix.PrilavelData.PrilavelRoomData;
                                }
                                else
                                {
                                    // NFA records are new PrilavelRoomData objects whose Element
                                    // is the Level itself, one per level met.
                                    nfaDataSample = new Jalranix.PrilavelData.PrilavelRoomData();
                                    levelMap.Add(gfaDataSample.Level.UniqueId, nfaDataSample);
                                    
                                    nfaDataSample.Element = gfaDataSample.Level;
                                    if (null != nfaSelectionSample)
                                    {
                                        nfaDataSample.CategoryData.Name = nfaSelectionSample.CategoryData.Name;
                                        nfaDataSample.CategoryData.Comments = nfaSelectionSample.CategoryData.Comments;
                                        if (nfaDataSample.CategoryData.CustomDataArray.size() > 0 &&
                                            nfaSelectionSample.CategoryData.CustomDataArray.size() > 0)
                                        {
                                            Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData customDataSample =
                                                nfaDataSample.CategoryData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                                            if (null != customDataSample)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData customData =
                                                    nfaSelectionSample.CategoryData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                                                if (null != customData)
                                                {
                                                    customDataSample.Range = customData.Range;
                                                }
                                            }
                                        }
                                    }

                                    floorAreaData.NFAFormulaData.add(nfaDataSample);
                                }

                                if (null != nfaDataSample)
                                {
                                    // GFA areas are added here whatever their Sign.
                                    nfaDataSample.RealArea = nfaDataSample.RealArea + gfaDataSample.Area;
                                }
                            }
                        }

                        // CFA
                        for (int i = floorAreaData.CFASelectionData.size() - 1; i >= 0  ; --i)
                        {
                            {
                                // CFA items are walked from last to first. Each one only adds to
                                // or subtracts from a per-level sum, so the direction changes the
                                // order in which new level records are appended, and at most the
                                // floating-point rounding.
                                makeStep();
                                makeStep2();
                            }

                            cfaDataSample = floorAreaData.CFASelectionData.getAt(i) as Jalranix.DrxData.DrxFloorAreaCFAData;

                            if (null != cfaDataSample && null != cfaDataSample.Level)
                            {
                                if (levelMap.ContainsKey(cfaDataSample.Level.UniqueId))
                                {
                                    nfaDataSample = levelMap[cfaDataSample.Level.UniqueId] as Jalranix.PrilavelData.PrilavelRoomData;
                                }
                                else
                                {
                                    nfaDataSample = new Jalranix.PrilavelData.PrilavelRoomData();
                                    levelMap.Add(cfaDataSample.Level.UniqueId, nfaDataSample);

                                    nfaDataSample.Element = cfaDataSample.Level;
                                    if (null != nfaSelectionSample)
                                    {
                                        nfaDataSample.CategoryData.Name = nfaSelectionSample.CategoryData.Name;
                                        nfaDataSample.CategoryData.Comments = nfaSelectionSample.CategoryData.Comments;
                                        if (nfaDataSample.CategoryData.CustomDataArray.size() > 0 &&
                                            nfaSelectionSample.CategoryData.CustomDataArray.size() > 0)
                                        {
                                            Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData customDataSample =
                                                nfaDataSample.CategoryData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                                            if (null != customDataSample)
                                            {
                                                Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData customData =
                                                    nfaSelectionSample.CategoryData.CustomDataArray.getAt(0) as Jalranix.DrxData.DrxDeu.DrxDeuRoomCategoryData;
                                                if (null != customData)
                                                {
                                                    customDataSample.Range = customData.Range;
                                                }
                                            }
                                        }
                                    }

                                    floorAreaData.NFAFormulaData.add(nfaDataSample);
                                }

                                if (null != nfaDataSample)
                                {
                                    // Example: a level with GFA items totalling 180 and CFA items
                                    // totalling 30 ends with RealArea 150, assuming a new record
                                    // starts at 0.
                                    nfaDataSample.RealArea = nfaDataSample.RealArea - cfaDataSample.Area;
                                }
                            }
                        }

                        // When no level record was built, the template room object itself, not a
                        // copy, is placed in the list. It is null when the NFA list was empty.
                        if (floorAreaData.NFAFormulaData.size() <= 0)
                        {
                            floorAreaData.NFAFormulaData.add(nfaSelectionSample);
                        }
                    }
                    else
                    {
                        // With NFA selected, the selected rooms are appended to the formula list
                        // as they are.
                        for (int i = 0, nCount = floorAreaData.NFASelectionData.size(); i < nCount; ++i)
                        {
                            nfaDataSample = floorAreaData.NFASelectionData.getAt(i) as Jalranix.PrilavelData.PrilavelRoomData;
                            if (null != nfaDataSample)
                            {
                                floorAreaData.NFAFormulaData.add(nfaDataSample);
                            }
                        }
                    }
                }
            }

            // In output mode with a derived figure, this is the status of the last getLevel call.
            // Otherwise it is still kOk.
            return result;
        }
    }
}
