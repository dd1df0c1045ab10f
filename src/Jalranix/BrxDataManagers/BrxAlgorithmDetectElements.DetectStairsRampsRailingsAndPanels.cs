/*
 * Picks, from the current Revit model, the elements a building book calculation works on, and
 * prepares curtain panel geometry for it. Beam systems, stairs, ramps and railings are each
 * collected only when the selection filter names families or types for them. Candidates are then
 * dropped if demolished, on an unselected level (or on no level without the non-associated-level
 * option), or of an unselected type. detectGraphicallySelection instead sorts the user's picked
 * elements into the context's per-category lists. detectWindowsDoorsOpenings measures bodies
 * inside a sub transaction that it rolls back, and the curtain panel helpers share the list built
 * by getCurtainPanelsData.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Filters the structural framing system elements down to those the selection filter
        /// accepts, keeping them in contextData.BeamSystemIds. Returns kFail when the context,
        /// calculation type, filter or id list is null, and kOk otherwise, even if nothing matched.
        /// The three flags are only ever set to true here, never to false, so they keep the
        /// caller's value whenever their condition is not met.
        /// </summary>
        protected ResultStatus detectBeamSystems(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            int selFamTypePos = 0;

            if (contextData == null)
                return ResultStatus.kFail;

            var calcType = contextData.CurrentCalculationType;

            if (calcType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData filter = calcType.SelectionFilter;
            if (filter == null)
                return ResultStatus.kFail;

            BrxElementIdArray beamSystemIds = contextData.BeamSystemIds;
            if (beamSystemIds == null)
                return ResultStatus.kFail;
            // The list is cleared first, so a run with no selected beam system types leaves it
            // empty instead of holding a previous run's ids.
            beamSystemIds.clear();

            // Candidates are gathered only when at least one beam system family or type is
            // selected. bGoodRange then records that the filter covers this category, even if no
            // element passes later.
            if (filter.SelectedBeamSystemFamiliesAndTypes != null && filter.SelectedBeamSystemFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;
                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StructuralFramingSystem, true, false, beamSystemIds);
            }

            if (beamSystemIds.Size > 0)
            {
                // The second progress bar is sized to the candidate count. Every path through the
                // loop body calls makeStep2 exactly once, so the bar ends full whether elements
                // are removed or kept.
                resetProgressBar2(beamSystemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectBeamSystemElements));

                for (int i = 0; i < beamSystemIds.Count; i++)
                {
                    Autodesk.Revit.DB.Element beamSystem = beamSystemIds.getElementAt(i);

                    // Filtering happens in place. Removing at i and then decrementing i makes the
                    // next pass read the element that shifted into slot i. For example, with [a,
                    // b, c] and b demolished at i = 1, the list becomes [a, c], i drops to 0, and
                    // the loop's increment reads c at 1. The loop bound is re-read on each pass,
                    // so it follows the shrinking list.
                    if (beamSystem == null || beamSystem.DemolishedPhaseId != ElementId.InvalidElementId)
                    {
                        beamSystemIds.removeAt(i);
                        i--;
                        makeStep2();
                        continue;
                    }

                    Level level = null;
                    BrxUtil.getElementLevel(beamSystem, ref level);

                    // An element with no level survives only if the filter accepts elements not
                    // tied to a level. An element with a level survives only if that level's id is
                    // in SelectedLevels.
                    if (level == null)
                    {
                        if (!filter.NonAssociatedLevelChecked)
                        {
                            beamSystemIds.removeAt(i);
                            i--;
                            makeStep2();
                            continue;
                        }
                    }
                    else
                    {
                        int tmp2 = 0;

                        if (!filter.SelectedLevels.find(level.Id, ref tmp2))
                        {
                            beamSystemIds.removeAt(i);
                            i--;
                            makeStep2();
                            continue;
                        }
                    }

                    // bGoodLevels is set as soon as any candidate passes the level test, before
                    // the type test, so it can be true while the final selection is empty.
                    bGoodLevels = true;

                    // This removal has no continue, so the makeStep2 below counts the step for
                    // removed and kept elements alike.
                    if (!filter.SelectedBeamSystemFamiliesAndTypes.find(beamSystem.GetTypeId(), ref selFamTypePos))
                    {
                        beamSystemIds.removeAt(i);
                        i--;
                    }

                    makeStep2();
                }

                completeProgressBar2();
            }

            // bGoodSelection becomes true only if at least one beam system passed every test.
            if (beamSystemIds.Size > 0)
            {
                bGoodSelection = true;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs the same demolition, level and type tests as detectBeamSystems on the stairs
        /// category. Candidates are gathered in a temporary array, and survivors are written to
        /// contextData.StairIds at the end instead of being removed in place. Unlike the beam
        /// system flag, goodSelection is assigned outright, so a true passed in by the caller
        /// becomes false when nothing matches.
        /// </summary>
        protected ResultStatus detectStairs(BrxBuildingBookCalculationContextData contextData, ref bool goodRange, ref bool goodSelection, ref bool goodLevels)
        {
            BrxElementIdArray stairEleIds = null;
            CallMakestep2Fun funObj = null;
            BrxSelectionFilterData filter = contextData.CurrentCalculationType.SelectionFilter;

            Level level = null;
            // StairIds is cleared before anything else. When no stair types are selected, or no
            // stair exists, the method returns kOk with an empty list, and neither goodSelection
            // nor the progress bar is touched.
            contextData.StairIds.clear();

            // The candidate array lives only for this block; survivors are copied out as
            // ElementIds before it is disposed.
            using (stairEleIds = new BrxElementIdArray())
            {
                int tmp = 0;

                if (filter.SelectedStairFamiliesAndTypes != null && filter.SelectedStairFamiliesAndTypes.Size > 0)
                {
                    goodRange = true;
                    BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Stairs, true, false, stairEleIds);
                }

                if (stairEleIds.Size == 0)
                    return ResultStatus.kOk;

                resetProgressBar2(stairEleIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectStairElements));

                List<ElementId> foundElements = new List<ElementId>();

                for (int i = 0; i < stairEleIds.Size; i++)
                {
                    // The using block disposes the CallMakestep2Fun on every exit from the
                    // iteration, including each continue below, so whatever it does on disposal
                    // happens once per candidate.
                    using (funObj = new CallMakestep2Fun(this))
                    {
                        Autodesk.Revit.DB.Element element = stairEleIds.getElementAt(i);

                        if (element.DemolishedPhaseId != ElementId.InvalidElementId)
                            continue;

                        level = null;
                        BrxUtil.getLevel(element, ref level);

                        // Same level rule as for beam systems: a known level must be selected, and
                        // a missing level is accepted only with NonAssociatedLevelChecked.
                        if (level != null)
                        {
                            if (!filter.SelectedLevels.find(level.Id, ref tmp))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!filter.NonAssociatedLevelChecked)
                                continue;
                        }

                        // goodLevels is set before the type test, so it reports a level match even
                        // when the type then rejects the element.
                        goodLevels = true;

                        if (!filter.SelectedStairFamiliesAndTypes.find(element.GetTypeId(), ref tmp))
                        {
                            continue;
                        }

                        // The id is read back from the candidate array at the same index i, since
                        // nothing is removed from that array during the loop.
                        foundElements.Add(stairEleIds.getElementIdAt(i));
                    }
                }

                completeProgressBar2();

                goodSelection = foundElements.Count > 0;
                // Survivors are appended to StairIds, which was cleared at the start, so it holds
                // only this run's result.
                contextData.StairIds.add(foundElements);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The ramps counterpart of detectStairs: the same collection, demolition, level and type
        /// tests, with OST_Ramps as the category and contextData.RampIds as the result.
        /// goodSelection is assigned outright, while goodRange and goodLevel are only ever set to
        /// true.
        /// </summary>
        protected ResultStatus detectRamps(BrxBuildingBookCalculationContextData contextData, ref bool goodRange, ref bool goodSelection, ref bool goodLevel)
        {
            CallMakestep2Fun funObj = null;

            BrxSelectionFilterData filter = contextData.CurrentCalculationType.SelectionFilter;

            Level level = null;
            // Cleared up front, so the early return below leaves an empty ramp list.
            contextData.RampIds.clear();

            using (BrxElementIdArray eleIds = new BrxElementIdArray())
            {
                int tmp = 0;

                if (filter.SelectedRampFamiliesAndTypes != null && filter.SelectedRampFamiliesAndTypes.Size > 0)
                {
                    goodRange = true;
                    BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Ramps, true, false, eleIds);
                }

                // With no selected ramp types the array stays empty, and this return skips the
                // progress bar entirely.
                if (eleIds.Size == 0)
                    return ResultStatus.kOk;

                resetProgressBar2(eleIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectRampElements));

                List<ElementId> foundElements = new List<ElementId>();

                for (int i = 0; i < eleIds.Size; i++)
                {
                    // Disposal at the end of the using block runs on every continue as well, once
                    // per candidate.
                    using (funObj = new CallMakestep2Fun(this))
                    {
                        Autodesk.Revit.DB.Element element = eleIds.getElementAt(i);

                        if (element.DemolishedPhaseId != ElementId.InvalidElementId)
                            continue;

                        level = null;
                        BrxUtil.getLevel(element, ref level);

                        if (level != null)
                        {
                            if (!filter.SelectedLevels.find(level.Id, ref tmp))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!filter.NonAssociatedLevelChecked)
                                continue;
                        }

                        // Set before the type check, so it can be true while no ramp is finally
                        // selected.
                        goodLevel = true;

                        if (!filter.SelectedRampFamiliesAndTypes.find(element.GetTypeId(), ref tmp))
                        {
                            continue;
                        }

                        foundElements.Add(eleIds.getElementIdAt(i));
                    }
                }

                completeProgressBar2();

                // False when no ramp survived, replacing any value the caller passed in.
                goodSelection = foundElements.Count > 0;
                contextData.RampIds.add(foundElements);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same filtering as detectStairs, but candidates come from a direct
        /// FilteredElementCollector query on the current document instead of the cache manager.
        /// That query excludes element types and matches any of three railing-related categories.
        /// Results go to contextData.RailingIds.
        /// </summary>
        protected ResultStatus detectRailings(BrxBuildingBookCalculationContextData contextData, ref bool goodRange, ref bool goodSelection, ref bool goodLevel)
        {
            CallMakestep2Fun funObj = null;

            BrxElementIdArray railingEleIds = null;
            FilteredElementCollector collector = null;

            BrxSelectionFilterData filter = contextData.CurrentCalculationType.SelectionFilter;

            Level level = null;
            contextData.RailingIds.clear();

            using (railingEleIds = new BrxElementIdArray())
            {
                int tmp = 0;

                if (filter.SelectedRailingFamiliesAndTypes != null && filter.SelectedRailingFamiliesAndTypes.Size > 0)
                {
                    goodRange = true;

                    // Three category filters joined by a LogicalOrFilter let one collector pass
                    // return instances from any of the three categories.
                    var filterArr = new List<ElementFilter>()
                    {
                        new ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_StairsRailingRail),
                        new ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_StairsRailing),
                        new ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_RailingTopRail)
                    };

                    var collectorRailing = new LogicalOrFilter(filterArr);


                    // The collector is disposed as soon as its ids have been copied into
                    // railingEleIds.
                    using (collector = new FilteredElementCollector(BrxContext.currentContext().document()))
                    {
                        railingEleIds.add(collector.WhereElementIsNotElementType().WherePasses(collectorRailing).ToElementIds());
                    }
                }

                // If no railing types are selected, or the query finds nothing, the method returns
                // with RailingIds empty and the progress bar untouched.
                if (railingEleIds.Size == 0)
                    return ResultStatus.kOk;

                resetProgressBar2(railingEleIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectRailingElements));

                List<ElementId> foundElements = new List<ElementId>();

                for (int i = 0; i < railingEleIds.Size; i++)
                {
                    using (funObj = new CallMakestep2Fun(this))
                    {
                        Autodesk.Revit.DB.Element element = railingEleIds.getElementAt(i);

                        if (element.DemolishedPhaseId != ElementId.InvalidElementId)
                            continue;

                        level = null;
                        BrxUtil.getLevel(element, ref level);

                        if (level != null)
                        {
                            if (!filter.SelectedLevels.find(level.Id, ref tmp))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!filter.NonAssociatedLevelChecked)
                                continue;
                        }

                        // Set on a level match before the type test, as in the other detectors.
                        goodLevel = true;

                        if (!filter.SelectedRailingFamiliesAndTypes.find(element.GetTypeId(), ref tmp))
                        {
                            continue;
                        }

                        // Uses element.Id directly; it names the same element the stairs and ramps
                        // code reads back by index.
                        foundElements.Add(element.Id);
                    }
                }

                completeProgressBar2();

                goodSelection = foundElements.Count > 0;
                // RailingIds was cleared at the start, so after this it holds only the railings
                // that passed.
                contextData.RailingIds.add(foundElements);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sorts the elements in filter.SelectedElements into the context's per-category id lists,
        /// which it clears first, so each call rebuilds them. Tests run in a fixed order, and a
        /// match ends with continue, so an element lands in at most one list. Parts are the
        /// exception: one can go to MultiElementPartIds and then still fall through to the later
        /// tests. Elements matching no test are dropped. bGoodGraphSel reports whether any list
        /// ended up non-empty.
        /// </summary>
        protected ResultStatus detectGraphicallySelection(BrxBuildingBookCalculationContextData contextData, ref bool bGoodGraphSel)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            var calcType = contextData.CurrentCalculationType;
            if (calcType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData filter = calcType.SelectionFilter;
            if (filter == null)
                return ResultStatus.kFail;

            {
                // Each list is fetched, null-checked and cleared in turn. A null list returns
                // kFail at once, leaving the lists before it already cleared.
                BrxElementIdArray tmpWallIds = contextData.WallIds;
                if (tmpWallIds == null)
                    return ResultStatus.kFail;
                tmpWallIds.clear();

                BrxElementIdArray tmpStackedWallIds = contextData.StackedWallIds;
                if (tmpStackedWallIds == null)
                    return ResultStatus.kFail;
                tmpStackedWallIds.clear();

                BrxElementIdArray tmpCurtainWallIds = contextData.CurtainWallIds;
                if (tmpCurtainWallIds == null)
                    return ResultStatus.kFail;
                tmpCurtainWallIds.clear();

                BrxElementIdArray tmpCurtainSystemIds = contextData.CurtainSystemIds;
                if (tmpCurtainSystemIds == null)
                    return ResultStatus.kFail;
                tmpCurtainSystemIds.clear();

                BrxElementIdArray tmpCurtainMullionIds = contextData.CurtainMullionIds;
                if (tmpCurtainMullionIds == null)
                    return ResultStatus.kFail;
                tmpCurtainMullionIds.clear();

                BrxElementIdArray tmpCurtainPanelIds = contextData.CurtainPanelIds;
                if (tmpCurtainPanelIds == null)
                    return ResultStatus.kFail;
                tmpCurtainPanelIds.clear();

                BrxElementIdArray tmpMultiElementPartIds = contextData.MultiElementPartIds;
                if (tmpMultiElementPartIds == null)
                    return ResultStatus.kFail;
                tmpMultiElementPartIds.clear();

                BrxElementIdArray tmpWindowIds = contextData.WindowIds;
                if (tmpWindowIds == null)
                    return ResultStatus.kFail;
                tmpWindowIds.clear();

                BrxElementIdArray tmpDoorIds = contextData.DoorIds;
                if (tmpDoorIds == null)
                    return ResultStatus.kFail;
                tmpDoorIds.clear();

                BrxElementIdArray tmpOpeningIds = contextData.OpeningIds;
                if (tmpOpeningIds == null)
                    return ResultStatus.kFail;
                tmpOpeningIds.clear();

                BrxElementIdArray tmpFloorIds = contextData.FloorIds;
                if (tmpFloorIds == null)
                    return ResultStatus.kFail;
                tmpFloorIds.clear();

                BrxElementIdArray tmpFoundationSlabIds = contextData.FoundationSlabIds;
                if (tmpFoundationSlabIds == null)
                    return ResultStatus.kFail;
                tmpFoundationSlabIds.clear();

                BrxElementIdArray tmpIsolatedFoundationIds = contextData.IsolatedFoundationIds;
                if (tmpIsolatedFoundationIds == null)
                    return ResultStatus.kFail;
                tmpIsolatedFoundationIds.clear();

                BrxElementIdArray tmpBeamSystemIds = contextData.BeamSystemIds;
                tmpBeamSystemIds.clear();

                BrxElementIdArray tmpTrussIds = contextData.TrussIds;
                if (tmpTrussIds == null)
                    return ResultStatus.kFail;
                tmpTrussIds.clear();

                BrxElementIdArray tmpStructuralFramingIds = contextData.StructuralFramingIds;
                if (tmpStructuralFramingIds == null)
                    return ResultStatus.kFail;
                tmpStructuralFramingIds.clear();

                BrxElementIdArray tmpColumnIds = contextData.ColumnIds;
                if (tmpColumnIds == null)
                    return ResultStatus.kFail;
                tmpColumnIds.clear();

                BrxElementIdArray tmpStructuralColumnIds = contextData.StructuralColumnIds;
                if (tmpStructuralColumnIds == null)
                    return ResultStatus.kFail;
                tmpStructuralColumnIds.clear();

                // This variable refers to contextData.BasicCeilingIds; the ceiling test below puts
                // basic ceilings into it.
                BrxElementIdArray tmpRoofIds = contextData.BasicCeilingIds;
                if (tmpRoofIds == null)
                    return ResultStatus.kFail;
                tmpRoofIds.clear();

                BrxElementIdArray tmpCompoundCeilingIds = contextData.CompoundCeilingIds;
                if (tmpCompoundCeilingIds == null)
                    return ResultStatus.kFail;
                tmpCompoundCeilingIds.clear();


                BrxElementIdArray tmpBasicRoofIds = contextData.BasicRoofIds;
                if (tmpBasicRoofIds == null)
                    return ResultStatus.kFail;
                tmpBasicRoofIds.clear();

                BrxElementIdArray tmpGlazingIds = contextData.GlazingRoofIds;
                if (tmpGlazingIds == null)
                    return ResultStatus.kFail;
                tmpGlazingIds.clear();

                BrxElementIdArray tmpRoofSoffitIds = contextData.RoofSoffitIds;
                if (tmpRoofSoffitIds == null)
                    return ResultStatus.kFail;
                tmpRoofSoffitIds.clear();

                BrxElementIdArray tmpStairs = contextData.StairIds;
                tmpStairs.clear();

                BrxElementIdArray tmpRamps = contextData.RampIds;
                tmpRamps.clear();

                BrxElementIdArray tmpRailings = contextData.RailingIds;
                tmpRailings.clear();

                // With nothing picked, the method returns kOk with every list cleared,
                // bGoodGraphSel unchanged and the progress bar not reset.
                int size = filter.SelectedElements.Size;

                if (size == 0)
                {
                    return ResultStatus.kOk;
                }

                resetProgressBar2(size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectGraphicallySelectionElements));

                for (int i = 0; i < size; i++)
                {
                    Autodesk.Revit.DB.Element element = filter.SelectedElements.getElementAt(i);
                    // The step is counted before the null and demolition check, so every picked
                    // element advances the bar once.
                    makeStep2();

                    if (element == null || element.DemolishedPhaseId != ElementId.InvalidElementId)
                        continue;

                    // Curtain walls and stacked walls are tested before the general wall test, so
                    // they go to their own lists and never to WallIds.
                    if (BrxUtil.isElementCurtainWall(element))
                    {
                        tmpCurtainWallIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isElementStackedWall(element))
                    {
                        // Stacked walls, beam systems, columns and structural columns are added as
                        // Element objects; the other categories are added by element.Id.
                        tmpStackedWallIds.add(element);
                        continue;
                    }

                    if (BrxUtil.isWall(element))
                    {
                        // A wall that isWallReplacementOfDemolishedFilling accepts is not stored.
                        // The continue still runs, so it is not offered to the later tests either.
                        if (!BrxUtil.isWallReplacementOfDemolishedFilling(element))
                        {
                            tmpWallIds.add(element.Id);
                        }
                        continue;
                    }

                    if (BrxUtil.isWindow(element))
                    {
                        tmpWindowIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isDoor(element))
                    {
                        tmpDoorIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isOpening(element))
                    {
                        tmpOpeningIds.add(element.Id);
                        continue;
                    }

                    // There is no continue here, so a part is also checked against the tests below
                    // and can be stored a second time.
                    if (calcType.ConsiderExistingParts && BrxUtil.isPart(element))
                    {
                        tmpMultiElementPartIds.add(element.Id);
                    }

                    if (BrxUtil.isCurtainSystem(element))
                    {
                        tmpCurtainSystemIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isCurtainWallMullion(element))
                    {
                        tmpCurtainMullionIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isCurtainWallPanel(element))
                    {
                        tmpCurtainPanelIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isFloor(element))
                    {
                        tmpFloorIds.add(element.Id);
                        continue;
                    }

                    // Isolated foundations go to IsolatedFoundationIds, wall foundations are
                    // dropped, and any other structural foundation goes to FoundationSlabIds.
                    if (BrxUtil.isStructuralFoundation(element))
                    {
                        if (BrxUtil.isIsolatedFoundation(element))
                            tmpIsolatedFoundationIds.add(element.Id);
                        else if (!BrxUtil.isWallFoundation(element))
                            tmpFoundationSlabIds.add(element.Id);

                        continue;
                    }

                    if (BrxUtil.isBeamSystem(element))
                    {
                        tmpBeamSystemIds.add(element);
                        continue;
                    }

                    if (BrxUtil.isColumn(element))
                    {
                        tmpColumnIds.add(element);
                        continue;
                    }

                    if (BrxUtil.isStructuralColumn(element))
                    {
                        tmpStructuralColumnIds.add(element);
                        continue;
                    }

                    if (BrxUtil.isStructuralFraming(element))
                    {
                        tmpStructuralFramingIds.add(element.Id);
                        continue;
                    }


                    if (BrxUtil.isElementTruss(element))
                    {
                        tmpTrussIds.add(element.Id);
                        continue;
                    }

                    // Basic ceilings go to BasicCeilingIds and every other ceiling to
                    // CompoundCeilingIds.
                    if (BrxUtil.isCeiling(element))
                    {
                        if (BrxUtil.isBasicCeiling(element))
                            tmpRoofIds.add(element.Id);
                        else
                            tmpCompoundCeilingIds.add(element.Id);

                        continue;
                    }

                    // Basic roofs go to BasicRoofIds; every other roof goes to GlazingRoofIds.
                    if (BrxUtil.isRoof(element))
                    {
                        if (BrxUtil.isBasicRoof(element))
                        {
                            tmpBasicRoofIds.add(element.Id);
                        }
                        else
                        {
                            tmpGlazingIds.add(element.Id);
                        }
                        continue;
                    }

                    if (BrxUtil.isRoofSoffit(element))
                    {
                        tmpRoofSoffitIds.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isElementStair(element))
                    {
                        tmpStairs.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isElementRamp(element))
                    {
                        tmpRamps.add(element.Id);
                        continue;
                    }

                    if (BrxUtil.isElementRail(element))
                    {
                        tmpRailings.add(element.Id);
                        continue;
                    }
                }

                int tmpIntRet;

                // The condition holds only when every one of the lists is empty. Any single stored
                // element makes tmpIntRet 1 and bGoodGraphSel true.
                if (tmpWallIds.Size <= 0 && tmpStackedWallIds.Size <= 0 && tmpCurtainWallIds.Size <= 0 && tmpCurtainSystemIds.Size <= 0 && tmpCurtainMullionIds.Size <= 0 && tmpCurtainPanelIds.Size <= 0 && tmpMultiElementPartIds.Size <= 0 && tmpWindowIds.Size <= 0 && tmpDoorIds.Size <= 0 && tmpOpeningIds.Size <= 0 && tmpFloorIds.Size <= 0 && tmpFoundationSlabIds.Size <= 0 && tmpIsolatedFoundationIds.Size <= 0 && tmpBeamSystemIds.Size <= 0 && tmpColumnIds.Size <= 0 && tmpStructuralColumnIds.Size <= 0 && tmpStructuralFramingIds.Size <= 0 && tmpTrussIds.Size <= 0 && tmpRoofIds.Size <= 0 && tmpCompoundCeilingIds.Size <= 0 && tmpBasicRoofIds.Size <= 0 && tmpGlazingIds.Size <= 0 && tmpRoofSoffitIds.Size <= 0 && tmpStairs.Size <= 0 && tmpRamps.Size <= 0 && tmpRailings.Size <= 0)
                {
                    tmpIntRet = 0;
                }
                else
                {
                    tmpIntRet = 1;
                }

                bGoodGraphSel = (tmpIntRet > 0);
            }


            completeProgressBar2();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Computes geometry for the windows, doors, openings and curtain panels detected earlier.
        /// It sizes the progress bar and caches element geometry from the untouched model. Inside a
        /// sub transaction it deletes the elements listed in createdElementList, removes panel
        /// cuts, then calls the delete, host-solid and panel-solid steps, and always rolls back in
        /// finally. Insert bodies and panel subarea geometry are read after the rollback. Only
        /// getPanelSubareaGeometry's status is returned.
        /// </summary>
        protected ResultStatus detectWindowsDoorsOpenings(BrxBuildingBookCalculationContextData contextData)
        {
            ResultStatus ret;
            BrxSubTransaction transaction = null;

            List<ElementId> createdElementList = new List<ElementId>();

            if (contextData == null)
                return ResultStatus.kFail;

            var curtainWallPanelIds = contextData.CurtainPanelIds;
            var windowIds = contextData.WindowIds;
            var doorIds = contextData.DoorIds;
            var openingIds = contextData.OpeningIds;

            if (curtainWallPanelIds == null)
                return ResultStatus.kFail;

            if (windowIds == null)
                return ResultStatus.kFail;

            if (doorIds == null)
                return ResultStatus.kFail;

            if (openingIds == null)
                return ResultStatus.kFail;

            // Advances the main progress bar once before the second bar is reset for the detailed
            // steps.
            makeStep();

            // Calculate the number of progress steps.
            int tmpNumOpeningAndDoor = openingIds.Size + doorIds.Size;
            int tmpNumWindows = tmpNumOpeningAndDoor + windowIds.Size;        // Add the total number of windows
            // Worked example: 2 panels, 3 windows, 1 door and 1 opening. tmpNumOpeningAndDoor = 2
            // and tmpNumWindows = 5. tmpNumReserved = (2 + 5) / 4 = 1 by integer division, and
            // tmpNumPositionedCurtainWallPanel = 8. The two sums that follow give 9 and then 10,
            // so totalSteps = 3 + 1 * 3 + 10 = 16.
            int tmpNumReserved = (curtainWallPanelIds.Size + tmpNumWindows) / 4;
            int tmpNumPositionedCurtainWallPanel = curtainWallPanelIds.Size * 4;
            int tmpNumDoorsOpeningsAndCurtainWallPanel = openingIds.Size + tmpNumPositionedCurtainWallPanel;
            int tmpNumDoorWoDOpeningsAndCurWallPanel = doorIds.Size + tmpNumDoorsOpeningsAndCurtainWallPanel;
            int totalSteps = windowIds.Size + tmpNumReserved * 3 + tmpNumDoorWoDOpeningsAndCurWallPanel;
            resetProgressBar2(totalSteps, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectOpeningElements));
            // Runs before the transaction starts, so it reads the model as it stands and fills
            // createdElementList for deletion below.
            getElementsGeometryAndAddToCache(createdElementList);

            using (transaction = new BrxSubTransaction())
            {
                try
                {
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements - Start sub transaction");

                    ret = transaction.start();

                    bool tmpDeleted = false;

                    // tmpDeleted records whether that deletion happened and is passed on to
                    // deleteWindowsDoorsOpenings.
                    if (createdElementList.Count > 0)
                    {
                        BrxUtil.deleteElements(createdElementList);
                        tmpDeleted = true;
                    }

                    //-----------------------------------
                    // Remove CurtainPanel
                    //-----------------------------------

                    ret = removeCurtainPanelIntersectingElementCuts();

                    // Runs after the panel cuts were removed. tmpNumReserved is the same reserved
                    // step count used in sizing the progress bar.
                    ret = deleteWindowsDoorsOpenings(tmpDeleted, tmpNumReserved);

                    ret = getHostSolidsWithoutWindowDoorOpening(tmpNumReserved);

                    //------------------------------------
                    // Get panel geometry
                    //------------------------------------------
                    ret = getPanelGeometryWithoutSubtractions();
                }
                catch (Exception e)
                {
                    // Any exception is only logged and swallowed. The finally block still rolls
                    // back, and the steps after the try still run.
                    BrxUtil.dbgMessage(e.ToString());
                }
                finally
                {
                    // Rolling back discards every change made in the try block, including
                    // deletions, unjoins and removed cuts. Anything needed from that modified
                    // state must be stored before this point, as the panel solids are.
                    transaction.rollBack();
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements - Roll back sub transaction");
                }

                // Runs on the model as restored by the rollback.
                getWindowDoorOpeningBodies(tmpNumReserved);

                // get subarea geometry
                ret = getPanelSubareaGeometry();

                completeProgressBar2();
            }

            return ret;
        }
        /// <summary>
        /// The curtain panels of the calculation that have a cache record, each with its record;
        /// null without calculation context or panel list.
        /// </summary>
        private List<(Element panel, BrxCacheCurtainPanelData panelData)> getCurtainPanelsData()
        {
            // The context comes from the BrxBuildingBookManager instance, not from a parameter, so
            // all three panel helpers read the same current calculation.
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (contextData == null || contextData.CurtainPanelIds == null)
                return null;

            var panels = new List<(Element panel, BrxCacheCurtainPanelData panelData)>();
            // Panels without a BrxCacheCurtainPanelData record in the context cache are left out
            // of the result.
            foreach (Element panel in contextData.CurtainPanelIds)
            {
                BrxCacheCurtainPanelData panelData = contextData.getElementCacheData(panel.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheCurtainPanelData;
                if (panelData != null)
                    panels.Add((panel, panelData));
            }
            return panels;
        }

        /// <summary>
        /// Unjoins every curtain panel from its inserts and removes the cuts between them, so
        /// that the panels read next stand whole; regenerates when something changed.
        /// </summary>
        protected ResultStatus removeCurtainPanelIntersectingElementCuts()
        {
            // Without a calculation context or panel list this returns kInvalidInput and changes
            // nothing.
            var panels = getCurtainPanelsData();
            if (panels == null)
                return ResultStatus.kInvalidInput;

            Document document = BrxContext.currentContext().document();
            bool bChanged = false;
            foreach (var (panel, panelData) in panels)
            {
                foreach (BrxCacheCurtainPanelInsertData insertData in panelData.Inserts)
                {
                    // The null-conditional skips both a null insert record and an id that no
                    // longer resolves to an element.
                    Element insert = insertData?.ElementId.getElement();
                    if (insert == null)
                        continue;
                    // Geometry is unjoined only when the pair is joined, and only that sets
                    // bChanged.
                    if (JoinGeometryUtils.AreElementsJoined(document, panel, insert))
                    {
                        JoinGeometryUtils.UnjoinGeometry(document, panel, insert);
                        bChanged = true;
                    }
                    // The cut between panel and insert is removed for every resolvable pair,
                    // whether or not they were joined.
                    SolidSolidCutUtils.RemoveCutBetweenSolids(document, panel, insert);
                }
            }
            // Regenerates only after an unjoin, so later solid reads see the updated geometry.
            if (bChanged)
                BrxUtil.documentRegenerate(null);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Every curtain panel not yet computed gets its body as it stands now (inserts deleted,
        /// cuts removed) as its solid without subtractions.
        /// </summary>
        protected ResultStatus getPanelGeometryWithoutSubtractions()
        {
            var panels = getCurtainPanelsData();
            if (panels == null)
                return ResultStatus.kInvalidInput;

            foreach (var (panel, panelData) in panels)
            {
                // Panels already marked Computed are skipped and do not advance the progress bar.
                if (panelData.Computed)
                    continue;
                makeStep2();
                // Runs inside the sub transaction before the rollback, so the stored solid
                // reflects the modified model. getPanelSubareaGeometry reads it back later as
                // SolidWithoutSubtractions.
                panelData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(panel, 1, true));
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The opening bodies of the curtain panels' inserts: what the inserts take out of a
        /// panel (its solid without subtractions less its solid), split into distinct bodies;
        /// each insert gets the bodies it takes (findBodyForElement).
        /// </summary>
        protected ResultStatus getPanelSubareaGeometry()
        {
            var panels = getCurtainPanelsData();
            if (panels == null)
                return ResultStatus.kInvalidInput;

            foreach (var (panel, panelData) in panels)
            {
                // Panels already computed, or with no inserts, need no opening bodies. Both solids
                // must be valid before they can be subtracted.
                if (panelData.Computed || panelData.Inserts.Count == 0)
                    continue;
                if (!Jalranix.BrxGeometry.BrxSolid.isValid(panelData.SolidWithoutSubtractions) || !Jalranix.BrxGeometry.BrxSolid.isValid(panelData.Solid))
                    continue;

                // Subtracting the panel's actual solid from its whole solid leaves only the
                // material the inserts took out. For example, a panel holding two windows gives
                // two disjoint pieces, which the split below turns into two bodies.
                Jalranix.BrxGeometry.BrxSolid openings = panelData.SolidWithoutSubtractions.boolOper(panelData.Solid, BrxBoolOperType.kBoolOperSubtract);
                if (!Jalranix.BrxGeometry.BrxSolid.isValid(openings))
                    continue;

                BrxArray bodies = new BrxArray();
                openings.splitInDistinctBodyArray(bodies);
                foreach (BrxCacheCurtainPanelInsertData insertData in panelData.Inserts)
                {
                    Element insert = insertData?.ElementId.getElement();
                    if (insert == null)
                        continue;
                    // findBodyForElement fills bodyIndexes with the positions in bodies that
                    // belong to this insert. A status other than kOk skips the insert.
                    List<int> bodyIndexes = null;
                    if (findBodyForElement(ref bodies, insert, panel, panelData, ref bodyIndexes) != ResultStatus.kOk)
                        continue;
                    foreach (int index in bodyIndexes)
                    {
                        Jalranix.BrxGeometry.BrxSolid body = bodies.getAt(index) as Jalranix.BrxGeometry.BrxSolid;
                        if (Jalranix.BrxGeometry.BrxSolid.isValid(body))
                            insertData.OpeningBodies.Add(new Jalranix.BrxGeometry.BrxSolid(body.getSolid()));
                    }
                }
            }
            return ResultStatus.kOk;
        }
    }
}
