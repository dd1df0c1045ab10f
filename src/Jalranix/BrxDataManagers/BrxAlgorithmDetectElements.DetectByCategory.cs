/*
 * Builds per-category element lists for a building-book calculation, one detect method per kind:
 * curtain systems, curtain panels, merged parts, floors, foundation slabs, structural framing,
 * columns, trusses, and through one shared helper isolated foundations, ceilings, roof soffits and
 * roofs. Each method reads the selection filter of the context's current calculation type, clears
 * its target id array in the context, and fills it from BrxCacheManager only when types of that
 * kind are selected. It then walks the array backwards, dropping elements by kind, demolition,
 * level and selected type, and steps the secondary progress bar. The three ref flags are only ever
 * set to true, so the caller must start them false and can share them across several detect calls.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;


namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements: BrxAlgorithmStandard
    {
        /// <summary>
        /// Fills contextData.CurtainSystemIds with the curtain systems that survive the level and
        /// type filters; returns kFail if the context, calculation type, selection filter or target
        /// array is missing, otherwise the most recent status from the cache or getLevel.
        /// </summary>
        protected ResultStatus detectCurtainSystems(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray curtainSystemIds = contextData.CurtainSystemIds;
            if (curtainSystemIds == null)
                return ResultStatus.kFail;

            // The array is cleared before any early exit below, so with no selected curtain system
            // types the caller gets an empty list rather than results from an earlier run.
            curtainSystemIds.clear();

            // ixType is only an out slot for the find calls; its value is overwritten by every
            // lookup and never read here.
            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;

            // bGoodRange reports that the user picked at least one type of this kind, even if the
            // model turns out to contain none.
            if (selectionFilter.SelectedCurtainSystemFamiliesAndTypes != null && selectionFilter.SelectedCurtainSystemFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                // Both this call and the next fill the same array; only the second call's status
                // is kept in rs.
                BrxCacheManager.getElementsByCategory((BuiltInCategory)(-2000090), true, false, curtainSystemIds);

                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtaSystem, true, false, curtainSystemIds);
            }

            // Remove unwanted curtain systems.
            //
            if (curtainSystemIds.Size > 0)
            {
                // The bar is sized to the fetched count, and each loop pass below calls makeStep2
                // exactly once on every path, so the steps add up to that count.
                resetProgressBar2(curtainSystemIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectCurtainSystemElements));

                // Walking from the end lets removeAt(ix) shift only entries already visited, so
                // the indices still to visit stay valid.
                for (int ix = curtainSystemIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = curtainSystemIds.getElementAt(ix);
                    // A null element or one with a demolished phase is dropped outright, without
                    // the level or type tests.
                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                    {
                        Level level = null;
                        // rs is overwritten here on every pass, so a failing getLevel for one
                        // element does not stop the loop, and the method returns whatever status
                        // the most recent call produced.
                        rs = BrxUtil.getLevel(element, ref level);
                        // With no level, the element is kept for the type test only when the
                        // filter allows elements without an associated level; otherwise it is
                        // removed here.
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                curtainSystemIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixType))
                        {
                            curtainSystemIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        // Set once any element passes the level test, even if the type test below
                        // then removes it, so bGoodLevels can be true while the list ends empty.
                        bGoodLevels = true;

                        // The type test runs last; on a miss the element is removed but still
                        // falls through to the single makeStep2 below.
                        if (!selectionFilter.SelectedCurtainSystemFamiliesAndTypes.find(element.GetTypeId(), ref ixType))
                        {
                            curtainSystemIds.removeAt(ix);
                        }

                        makeStep2();
                    }
                    else
                    {
                        curtainSystemIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();

                // bGoodSelection is only raised, never cleared, when at least one element survived
                // all filters.
                if (curtainSystemIds.Size > 0)
                    bGoodSelection = true;
            }

            return rs;
        }

        /// <summary>
        /// Fills contextData.CurtainPanelIds with the curtain wall panels that pass the same level
        /// and type filters as curtain systems, plus extra checks on visibility, host and element
        /// class.
        /// </summary>
        protected ResultStatus detectCurtainPanels(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray curtainPanelIds = contextData.CurtainPanelIds;
            if (curtainPanelIds == null)
                return ResultStatus.kFail;

            // Cleared first so the list is empty whenever no panel types are selected.
            curtainPanelIds.clear();

            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;

            // Panels are fetched only when the filter lists at least one curtain panel type.
            if (selectionFilter.SelectedCurtainPanelFamiliesAndTypes != null && selectionFilter.SelectedCurtainPanelFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtainWallPanels, true, false, curtainPanelIds);
            }

            // Remove unwanted curtain panels.
            //
            if (curtainPanelIds.Size > 0)
            {
                resetProgressBar2(curtainPanelIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectCurtainPanelElements));

                // Declared outside the loop and reset to null on each pass so a previous element's
                // host can never leak into the stacked-wall test.
                Element host;
                for (int ix = curtainPanelIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = curtainPanelIds.getElementAt(ix);
                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                    {
                        // Family instance panels flagged as Invisible are dropped before any level
                        // or type work.
                        if (element is FamilyInstance familyInstance && familyInstance.Invisible)
                        {
                            curtainPanelIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        host = null;
                        // Panels whose host is a stacked wall are removed; a null host skips this
                        // test and the panel goes on to the level check.
                        BrxUtil.getElementHost(element, ref host);
                        if (host != null && BrxUtil.isElementStackedWall(host))
                        {
                            curtainPanelIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        Level level = null;
                        rs = BrxUtil.getLevel(element, ref level);
                        // Same rule as for curtain systems: no level means keep only when
                        // non-associated levels are allowed, otherwise the level id must be among
                        // the selected levels.
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                curtainPanelIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixType))
                        {
                            curtainPanelIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        bGoodLevels = true;

                        // Only one of these two branches can remove the element, so removeAt runs
                        // at most once per pass; an element kept by type is still removed if it is
                        // a Wall object.
                        if (!selectionFilter.SelectedCurtainPanelFamiliesAndTypes.find(element.GetTypeId(), ref ixType))
                        {
                            curtainPanelIds.removeAt(ix);
                        }
                        else if (element is Wall)
                        {
                            // Walls are excluded.
                            curtainPanelIds.removeAt(ix);
                        }

                        makeStep2();
                    }
                    else
                    {
                        curtainPanelIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();

                if (curtainPanelIds.Size > 0)
                    bGoodSelection = true;
            }

            return rs;
        }

        /// <summary>
        /// Fills contextData.MultiElementPartIds with merged parts built from more than one
        /// original element, then strips from that list any part that is itself a merged subpart of
        /// another listed part.
        /// </summary>
        protected ResultStatus detectMultiElementParts(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray multiElementPartIds = contextData.MultiElementPartIds;
            if (multiElementPartIds == null)
                return ResultStatus.kFail;

            // Cleared up front so the list stays empty when the multi-element category is off or
            // existing parts are not considered.
            multiElementPartIds.clear();

            ResultStatus rs = ResultStatus.kOk;

            // Unlike the other detect methods, the gate here is the category flag on the filter
            // together with ConsiderExistingParts, not a list of selected types, and no
            // demolished-phase test is made.
            if (selectionFilter[EFilterCategory.kMultiElments] && calculationType.ConsiderExistingParts)
            {
                bGoodRange = true;

                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Parts, true, false, multiElementPartIds);
            }

            if (multiElementPartIds.Size > 0)
            {
                resetProgressBar2(multiElementPartIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectMultiPartElements));

                Autodesk.Revit.DB.Part part;
                // ixLevel and ixElement are out slots for find; their values are not used
                // afterwards.
                int ixLevel = -1;
                int ixElement = 0;
                // One scratch array is reused for every part in both loops and cleared before each
                // fill; the using block disposes it after both passes.
                using (BrxElementIdArray partSubPartIds = new BrxElementIdArray())
                {
                    for (int ix = multiElementPartIds.Size - 1; ix >= 0; ix--)
                    {
                        Element element = multiElementPartIds.getElementAt(ix);
                        // Anything in the Parts category that isPart rejects is removed before the
                        // level test.
                        if (!BrxUtil.isPart(element))
                        {
                            multiElementPartIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        Level level = null;
                        rs = BrxUtil.getLevel(element, ref level);
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                multiElementPartIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixLevel))
                        {
                            multiElementPartIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        part = element as Autodesk.Revit.DB.Part;
                        partSubPartIds.clear();
                        rs = BrxUtil.getPartMergedSubPartIds(part, partSubPartIds);

                        // && binds tighter than ||, so an element qualifies either when the
                        // merged-subpart lookup succeeds with at least one id, or when it is a
                        // non-excluded merged part with no associated parts in the current
                        // document; everything else is removed in the else branch.
                        if (rs == ResultStatus.kOk && partSubPartIds.Size > 0 || ((part != null) && !part.Excluded && PartUtils.IsMergedPart(part) && !PartUtils.HasAssociatedParts(BrxContext.currentContext().document(), part.Id)))
                        {
                            // Omit merged part that has only one original element.
                            //
                            using (BrxElementIdArray partOriginalElementIds = new BrxElementIdArray())
                            {
                                // A part whose originals number zero or one is removed, so only
                                // parts combining two or more source elements stay.
                                BrxUtil.getPartOriginalElementIds(part, partOriginalElementIds);
                                if (partOriginalElementIds.Size <= 1)
                                {
                                    multiElementPartIds.removeAt(ix);
                                    makeStep2();

                                    continue;
                                }
                            }

                            // bGoodLevels is set only after the originals test passes, later than
                            // in the other detect methods.
                            bGoodLevels = true;
                            makeStep2();
                        }
                        else
                        {
                            multiElementPartIds.removeAt(ix);
                            makeStep2();
                        }
                    }

                    // Remove merged subparts from the list.
                    //
                    for (int ix = multiElementPartIds.Size - 1; ix >= 0; ix--)
                    {
                        Autodesk.Revit.DB.Part partCurrent = multiElementPartIds.getElementAt(ix) as Autodesk.Revit.DB.Part;

                        partSubPartIds.clear();
                        // rs is overwritten again here, so the method returns the status of the
                        // last lookup made in this pass when the list is non-empty.
                        rs = BrxUtil.getPartMergedSubPartIds(partCurrent, partSubPartIds);

                        if (rs == ResultStatus.kOk && partSubPartIds.Size > 0)
                        {
                            // Every other listed part is checked against the current part's
                            // subpart ids, and matches are removed from the main list.
                            for (int iy = multiElementPartIds.Size - 1; iy >= 0; iy--)
                            {
                                if (ix == iy)
                                    continue;

                                if (partSubPartIds.find(multiElementPartIds.getElementAt(iy), ref ixElement))
                                {
                                    multiElementPartIds.removeAt(iy);
                                    // Removing an entry below ix shifts the current part down by
                                    // one, so ix is decremented to keep pointing at it; for
                                    // example with [A, B, C] and ix at C = 2, removing A at 0
                                    // leaves [B, C] and ix becomes 1, after which the outer loop
                                    // moves on to B at 0.
                                    if (iy < ix)
                                        --ix;
                                }
                            }
                        }
                    }

                    completeProgressBar2();

                    if (multiElementPartIds.Size > 0)
                        bGoodSelection = true;
                }
            }

            return rs;
        }

        /// <summary>
        /// Fills contextData.FloorIds with floors that pass isFloor, are not demolished, and match
        /// the selected levels and floor types.
        /// </summary>
        protected ResultStatus detectFloors(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray floorIds = contextData.FloorIds;
            if (floorIds == null)
                return ResultStatus.kFail;

            floorIds.clear();

            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;

            if (selectionFilter.SelectedFloorFamiliesAndTypes != null && selectionFilter.SelectedFloorFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Floors, true, false, floorIds);
            }

            // Remove unwanted floors.
            //
            if (floorIds.Size > 0)
            {
                resetProgressBar2(floorIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectFloorElements));

                for (int ix = floorIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = floorIds.getElementAt(ix);
                    // The kind test comes first, so any element isFloor rejects is removed without
                    // reaching the demolished or level checks.
                    if (!BrxUtil.isFloor(element))
                    {
                        floorIds.removeAt(ix);
                        makeStep2();

                        continue;
                    }

                    // element is tested for null here, after isFloor has already received it.
                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId) 
                    {
                        Level level = null;
                        rs = BrxUtil.getLevel(element, ref level);
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                floorIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixType))
                        {
                            floorIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        bGoodLevels = true;

                        // A floor on a selected level but of an unselected type is removed, yet it
                        // has already raised bGoodLevels above.
                        if (!selectionFilter.SelectedFloorFamiliesAndTypes.find(element.GetTypeId(), ref ixType))
                        {
                            floorIds.removeAt(ix);
                        }

                        makeStep2();
                    }
                    else
                    {
                        floorIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();

                if (floorIds.Size > 0)
                    bGoodSelection = true;
            }

            return rs;
        }

        /// <summary>
        /// Fills contextData.FoundationSlabIds with structural foundations that are not wall
        /// foundations, applying the usual demolished, level and type filters; progress is reported
        /// under the floor-detection text.
        /// </summary>
        protected ResultStatus detectFoundationSlabs(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray foundationSlabIds = contextData.FoundationSlabIds;
            if (foundationSlabIds == null)
                return ResultStatus.kFail;

            foundationSlabIds.clear();

            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;

            if (selectionFilter.SelectedFoundationSlabFamiliesAndTypes != null && selectionFilter.SelectedFoundationSlabFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                // Slabs are drawn from the whole structural foundation category; the kind test
                // inside the loop narrows them.
                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StructuralFoundation, true, false, foundationSlabIds);
            }

            // Remove unwanted foundation slabs.
            //
            if (foundationSlabIds.Size > 0)
            {
                resetProgressBar2(foundationSlabIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectFloorElements));

                for (int ix = foundationSlabIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = foundationSlabIds.getElementAt(ix);
                    
                    // Only structural foundations that isWallFoundation rejects go on; wall
                    // foundations and anything else are removed with one progress step in the
                    // outer else.
                    if (BrxUtil.isStructuralFoundation(element) && !BrxUtil.isWallFoundation(element))
                    {
                        if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                        {
                            Level level = null;
                            rs = BrxUtil.getLevel(element, ref level);
                            if (level == null)
                            {
                                if (!selectionFilter.NonAssociatedLevelChecked)
                                {
                                    foundationSlabIds.removeAt(ix);
                                    makeStep2();

                                    continue;
                                }
                            }
                            else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixType))
                            {
                                foundationSlabIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }

                            bGoodLevels = true;

                            // The type lookup runs only for elements whose level passed or that
                            // have no level while non-associated levels are allowed.
                            if (!selectionFilter.SelectedFoundationSlabFamiliesAndTypes.find(element.GetTypeId(), ref ixType))
                            {
                                foundationSlabIds.removeAt(ix);
                            }

                            makeStep2();
                        }
                        else
                        {
                            foundationSlabIds.removeAt(ix);
                            makeStep2();
                        }
                    }
                    else 
                    {
                        foundationSlabIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();

                if (foundationSlabIds.Size > 0)
                    bGoodSelection = true;
            }

            return rs;
        }

        /// <summary>
        /// Fills contextData.StructuralFramingIds with structural framing members that pass the
        /// kind, demolished, level and type filters.
        /// </summary>
        protected ResultStatus detectStructuralFramings(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray structuralFramingIds = contextData.StructuralFramingIds;
            if (structuralFramingIds == null)
                return ResultStatus.kFail;

            structuralFramingIds.clear();

            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;

            if (selectionFilter.SelectedStructuralFramingFamiliesAndTypes != null && selectionFilter.SelectedStructuralFramingFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                rs = BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_StructuralFraming, true, false, structuralFramingIds);
            }

            // Remove unwanted structural framings.
            //
            if (structuralFramingIds.Size > 0)
            {
                resetProgressBar2(structuralFramingIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectStructuralFrameElements));

                // level is reset to null on each pass before getElementLevel, so a previous
                // member's level is never reused.
                Level level;
                for (int ix = structuralFramingIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = structuralFramingIds.getElementAt(ix);
                    if (!BrxUtil.isStructuralFraming(element))
                    {
                        structuralFramingIds.removeAt(ix);
                        makeStep2();

                        continue;
                    }

                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                    {
                        level = null;
                        // This method uses getElementLevel and tests level.Id rather than
                        // element.LevelId, and its status is not stored in rs, so rs returned is
                        // the cache call's status.
                        BrxUtil.getElementLevel(element, ref level);
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                structuralFramingIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(level.Id, ref ixType))
                        {
                            structuralFramingIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        bGoodLevels = true;

                        if (!selectionFilter.SelectedStructuralFramingFamiliesAndTypes.find(element.GetTypeId(), ref ixType))
                        {
                            structuralFramingIds.removeAt(ix);
                        }

                        makeStep2();
                    }
                    else
                    {
                        structuralFramingIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();

                if (structuralFramingIds.Size > 0)
                    bGoodSelection = true;
            }

            return rs;
        }

        /// <summary>
        /// Fills either contextData.StructuralColumnIds or ColumnIds, picked by
        /// bDetectStructuralColumn, which also chooses the category, the selected type list, the
        /// kind test and the progress text; the result is kOk whenever the context data is present.
        /// </summary>
        protected ResultStatus detectColumnElements(bool bDetectStructuralColumn, BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray columnIds;
            BrxElementIdArray familiesAndTypes;
            // Defaults are for architectural columns; the structural branch below replaces the
            // category and progress text.
            BuiltInCategory builtInCategory = BuiltInCategory.OST_Columns;
            EProgressOperations progressOperation = EProgressOperations.kDetectColumnElements;

            Level level = null;

            if (bDetectStructuralColumn)
            {
                columnIds = contextData.StructuralColumnIds;
                builtInCategory = BuiltInCategory.OST_StructuralColumns;
                familiesAndTypes = selectionFilter.SelectedStructuralColumnFamiliesAndTypes;
                progressOperation = EProgressOperations.kDetectStructuralColumnElements;
            }
            else
            {
                columnIds = contextData.ColumnIds;
                familiesAndTypes = selectionFilter.SelectedColumnFamiliesAndTypes;
            }

            // Checked after the branch because either target array may be missing in the context.
            if (columnIds == null)
                return ResultStatus.kFail;

            columnIds.clear();

            if (familiesAndTypes != null && familiesAndTypes.Size > 0)
            {
                bGoodRange = true;

                // The cache call's status is not kept; this method's result does not depend on it.
                BrxCacheManager.getElementsByCategory(builtInCategory, true, false, columnIds);
            }

            // Remove unwanted columns.
            //
            if (columnIds.Size > 0)
            {
                int ixFamType = -1;

                resetProgressBar2(columnIds.Size, BrxUiConvertBuildingBook.progressOperationString(progressOperation));

                for (int ix = columnIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = columnIds.getElementAt(ix);

                    // The progress step happens once per element at the top of the loop, so none
                    // of the removal paths below needs its own makeStep2.
                    makeStep2();

                    // Each mode uses its own kind test, so an element is removed when it is not
                    // the column kind that was asked for.
                    if (bDetectStructuralColumn)
                    {
                        if (!BrxUtil.isStructuralColumn(element))
                        {
                            columnIds.removeAt(ix);
                            continue;
                        }
                    }
                    else
                    {
                        if (!BrxUtil.isColumn(element))
                        {
                            columnIds.removeAt(ix);
                            continue;
                        }
                    }

                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                    {
                        level = null;
                        BrxUtil.getLevel(element, ref level);
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                columnIds.removeAt(ix);
                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixFamType))
                        {
                            columnIds.removeAt(ix);
                            continue;
                        }

                        bGoodLevels = true;

                        // familiesAndTypes is non-null here, because the array can only be
                        // non-empty after the fetch above, which runs only with a non-empty type
                        // list.
                        if (!familiesAndTypes.find(element.GetTypeId(), ref ixFamType))
                            columnIds.removeAt(ix);
                    }
                    else
                    {
                        columnIds.removeAt(ix);
                    }
                }

                // bGoodSelection is decided before the progress bar is completed, which changes
                // nothing in the result.
                if (columnIds.Size > 0)
                    bGoodSelection = true;

                completeProgressBar2();
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills contextData.TrussIds with trusses that are not demolished, whose level from
        /// getElementLevel is selected or absent while allowed, and whose type is selected; the
        /// result is kOk whenever the context data is present.
        /// </summary>
        protected ResultStatus detectTrusses(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            if (contextData == null)
                return ResultStatus.kFail;

            BrxBuildingBookCalculationTypeData calculationType = contextData.CurrentCalculationType;
            if (calculationType == null)
                return ResultStatus.kFail;

            BrxSelectionFilterData selectionFilter = calculationType.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;

            BrxElementIdArray trussIds = contextData.TrussIds;
            if (trussIds == null)
                return ResultStatus.kFail;

            trussIds.clear();

            if (selectionFilter.SelectedTrussesFamiliesAndTypes != null && selectionFilter.SelectedTrussesFamiliesAndTypes.Size > 0)
            {
                bGoodRange = true;

                // The cache status is not kept; the method always returns kOk after this point.
                BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Truss, true, false, trussIds);
            }

            // Remove unwanted trusses.
            //
            if (trussIds.Size > 0)
            {
                resetProgressBar2(trussIds.Size, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kDetectTrussElements));

                // Separate out slots are used for the level lookup and the type lookup, and
                // neither value is read afterwards.
                int ixLevel = 0;
                int ixFamType = 0;
                for (int ix = trussIds.Size - 1; ix >= 0; ix--)
                {
                    Element element = trussIds.getElementAt(ix);

                    // No kind test is made here, so every element the truss category yields goes
                    // straight to the demolished and level tests.
                    if (element != null && element.DemolishedPhaseId == ElementId.InvalidElementId)
                    {
                        Level level = null;
                        BrxUtil.getElementLevel(element, ref level);
                        if (level == null)
                        {
                            if (!selectionFilter.NonAssociatedLevelChecked)
                            {
                                trussIds.removeAt(ix);
                                makeStep2();

                                continue;
                            }
                        }
                        else if (!selectionFilter.SelectedLevels.find(level.Id, ref ixLevel))
                        {
                            trussIds.removeAt(ix);
                            makeStep2();

                            continue;
                        }

                        bGoodLevels = true;

                        if (!selectionFilter.SelectedTrussesFamiliesAndTypes.find(element.GetTypeId(), ref ixFamType))
                        {
                            trussIds.removeAt(ix);
                        }

                        makeStep2();
                    }
                    else
                    {
                        trussIds.removeAt(ix);
                        makeStep2();
                    }
                }

                completeProgressBar2();
            }

            // This test sits outside the non-empty block, but an empty list leaves bGoodSelection
            // unchanged either way.
            if(trussIds.Size > 0)
                bGoodSelection = true;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills ids with the elements of the category that pass isKind, as detectFoundationSlabs
        /// does: only when types of the kind are selected, then kept by level (or the
        /// non-associated level flag) and by selected type; demolished elements are dropped.
        /// </summary>
        private ResultStatus detectElementsOfKind(BuiltInCategory category, System.Func<Element, bool> isKind, BrxElementIdArray ids, BrxElementIdArray selectedTypes, BrxSelectionFilterData selectionFilter, EProgressOperations progressOperation, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            // A missing target array fails before anything is cleared or fetched, so callers get
            // kFail when the context lacks that list.
            if (ids == null)
                return ResultStatus.kFail;
            ids.clear();

            int ixType = -1;
            ResultStatus rs = ResultStatus.kOk;
            // As in the type-based detect methods, elements are fetched only when at least one
            // type of this kind is selected; otherwise the cleared array stays empty.
            if (selectedTypes != null && selectedTypes.Size > 0)
            {
                bGoodRange = true;
                rs = BrxCacheManager.getElementsByCategory(category, true, false, ids);
            }

            if (ids.Size > 0)
            {
                resetProgressBar2(ids.Size, BrxUiConvertBuildingBook.progressOperationString(progressOperation));
                // Backwards walk so removeAt(ix) never disturbs the indices still to visit.
                for (int ix = ids.Size - 1; ix >= 0; ix--)
                {
                    Element element = ids.getElementAt(ix);
                    // Stepping first means each element advances the bar once, whichever branch
                    // then removes or keeps it.
                    makeStep2();
                    // The || short-circuits, so isKind is only called on a non-null,
                    // non-demolished element.
                    if (element == null || element.DemolishedPhaseId != ElementId.InvalidElementId || !isKind(element))
                    {
                        ids.removeAt(ix);
                        continue;
                    }
                    Level level = null;
                    // rs takes the most recent getLevel status, which is what the helper returns
                    // for a non-empty list.
                    rs = BrxUtil.getLevel(element, ref level);
                    if (level == null)
                    {
                        if (!selectionFilter.NonAssociatedLevelChecked)
                        {
                            ids.removeAt(ix);
                            continue;
                        }
                    }
                    else if (!selectionFilter.SelectedLevels.find(element.LevelId, ref ixType))
                    {
                        ids.removeAt(ix);
                        continue;
                    }
                    // bGoodLevels is raised once an element clears the level test, before its type
                    // is checked.
                    bGoodLevels = true;
                    // selectedTypes is non-null here, because ids can only be non-empty after the
                    // fetch, which needs a non-empty selectedTypes.
                    if (!selectedTypes.find(element.GetTypeId(), ref ixType))
                        ids.removeAt(ix);
                }
                completeProgressBar2();
                if (ids.Size > 0)
                    bGoodSelection = true;
            }
            return rs;
        }

        /// <summary>Fills contextData.IsolatedFoundationIds with the isolated structural foundations.</summary>
        protected ResultStatus detectIsolatedFoundations(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            // The null-conditional chain folds the context, calculation type and filter checks
            // into one null test.
            BrxSelectionFilterData selectionFilter = contextData?.CurrentCalculationType?.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;
            // Isolated foundations share the structural foundation category with foundation slabs;
            // the isIsolatedFoundation test decides which of these elements are kept here.
            return detectElementsOfKind(BuiltInCategory.OST_StructuralFoundation, BrxUtil.isIsolatedFoundation, contextData.IsolatedFoundationIds,
                selectionFilter.SelectedIsolatedFoundationFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectFloorElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
        }

        /// <summary>Fills contextData.BasicCeilingIds and CompoundCeilingIds: ceilings that are not basic are compound.</summary>
        protected ResultStatus detectCeilings(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            BrxSelectionFilterData selectionFilter = contextData?.CurrentCalculationType?.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;
            // The first pass keeps ceilings that isBasicCeiling accepts; the same ref flags are
            // shared by both passes, so each flag ends true if either pass raised it.
            ResultStatus rs = detectElementsOfKind(BuiltInCategory.OST_Ceilings, BrxUtil.isBasicCeiling, contextData.BasicCeilingIds,
                selectionFilter.SelectedCeilingBasicFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectCeilingElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
            // A non-kOk status from the basic pass stops the method, and the compound list is then
            // neither cleared nor filled.
            if (rs != ResultStatus.kOk)
                return rs;
            // The category is fetched again and the negated test keeps the rest, so a ceiling can
            // land in at most one of the two lists.
            return detectElementsOfKind(BuiltInCategory.OST_Ceilings, e => !BrxUtil.isBasicCeiling(e), contextData.CompoundCeilingIds,
                selectionFilter.SelectedCeilingCompoundFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectCeilingElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
        }

        /// <summary>Fills contextData.RoofSoffitIds.</summary>
        protected ResultStatus detectRoofSoffits(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            BrxSelectionFilterData selectionFilter = contextData?.CurrentCalculationType?.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;
            // Roof soffits use their own category and the isRoofSoffit test, with the usual level
            // and type filters from the shared helper.
            return detectElementsOfKind(BuiltInCategory.OST_RoofSoffit, BrxUtil.isRoofSoffit, contextData.RoofSoffitIds,
                selectionFilter.SelectedRoofSoffitFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectRoofSoffitElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
        }

        /// <summary>Fills contextData.BasicRoofIds and GlazingRoofIds: roofs that are not basic are glazing roofs.</summary>
        protected ResultStatus detectRoofs(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels)
        {
            BrxSelectionFilterData selectionFilter = contextData?.CurrentCalculationType?.SelectionFilter;
            if (selectionFilter == null)
                return ResultStatus.kFail;
            // Basic roofs are detected first; a failure returns before the glazing list is
            // touched.
            ResultStatus rs = detectElementsOfKind(BuiltInCategory.OST_Roofs, BrxUtil.isBasicRoof, contextData.BasicRoofIds,
                selectionFilter.SelectedRoofBasicFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectRoofElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
            if (rs != ResultStatus.kOk)
                return rs;
            // Glazing roofs must pass isRoof as well as fail isBasicRoof, so roof-category
            // elements that isRoof rejects are left out of both lists.
            return detectElementsOfKind(BuiltInCategory.OST_Roofs, e => BrxUtil.isRoof(e) && !BrxUtil.isBasicRoof(e), contextData.GlazingRoofIds,
                selectionFilter.SelectedRoofGlazingFamiliesAndTypes, selectionFilter, EProgressOperations.kDetectRoofElements, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
        }
    }
}
