/*
 * Gathers the elements of the current building-book calculation into the shared calculation
 * context and builds their geometry, as the detect-elements algorithm of the cache manager.
 * registerData either reports the algorithm's priority or registers a fresh instance. The calls
 * must run in the order init, runAlgorithmStandard, end. init sizes the progress-step count from
 * the calculation-type flags and starts the full geometry manager if it is not yet running.
 * runAlgorithmStandard detects elements, walls, openings and mullions inside a sub-transaction
 * that is always rolled back, then handles floors, ceilings, roofs and structural elements outside
 * it. end stops the geometry manager only when init started it; two static helpers cut a merged
 * structural deck out of an opening's solids.
 */
using System;

using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;


using Autodesk.Revit.DB;

#region citation: https://help.autodesk.com/view/RVT/2018/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Introduction_ASM_Representation_of_FamilyInstance_Host_Cut_Cutting_Elements.htm

using Autodesk.Revit.DB.Structure;

#endregion


namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Temporary 3D view, filled by reference by the views manager at the start of a run and
        /// fetched again after the wall-wrap family step; a null view ends the run with kFail.
        /// </summary>
        protected View mView;

        /// <summary>
        /// True when the full geometry manager was already initialized before init ran, so that end
        /// leaves it running for whoever started it.
        /// </summary>
        protected bool mbFullGeoManagerStatus;

        /// <summary>
        /// Ids of the Parts category, gathered inside the sub-transaction right after element
        /// detection; the field is readonly, but the array's contents are filled during the run.
        /// </summary>
        protected readonly BrxElementIdArray mInitialPartIdList = new BrxElementIdArray();

        protected readonly BrxElementIdToObjectMap mWallToWallSweepInfoMap = new BrxElementIdToObjectMap();

        void bsu()
        {
        }

        public override object createNew(
                              NewDataType newDataType)
        {
            // newDataType is ignored; each call returns a new instance with its own empty view,
            // part list and map.
            return new BrxAlgorithmDetectElements();
        }

        public override void registerData(
                              BrxRegisterContextData registerContextData)
        {
            // Serves two kinds of request: a priority query only sets the priority, and every
            // other request, including a null context, goes to the else branch and registers the
            // algorithm.
            if (registerContextData != null && 
                registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                // high priority helps performance. 
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();

                if (cacheAlgorithmData != null)
                {
                    // A new instance is registered under kBbiDetectElements, not this object.
                    cacheAlgorithmData.registerAlgorithm( 
                                              AlgorithmType.kBbiDetectElements,
                                              new BrxAlgorithmDetectElements());
                }
            }
        }

        public override ResultStatus init()
        {
            // Constant true, so the comparisons below hold only when the calculation type asks to
            // consider existing parts.
            bool bConsiderExitingParts = true;
            // The local list exists only to count the Parts present before the run; it is disposed
            // when init returns and only its Size is read.
            using (var initialPartIdList = new BrxElementIdArray())
            {
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::init");
                BrxBuildingBookCalculationTypeData buildingBookCalculationTypeData = 
                    BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
                if (buildingBookCalculationTypeData == null)
                {
                    return ResultStatus.kFail;
                }
                if (buildingBookCalculationTypeData.ConsiderExistingParts == bConsiderExitingParts)
                {
                    BrxCacheManager.instance();
                    // The part list is filled only in this branch, so when ConsiderExistingParts
                    // is false its Size stays 0 and every part-dependent block below is skipped.
                    var result = BrxCacheManager.getElementsByCategory(
                                              BuiltInCategory.OST_Parts,
                                              true, // consider only valid elements 
                                              false, // not include view specific
                                              initialPartIdList);
                }

                // The count is rebuilt from zero on each init by adding fixed mandatory blocks and
                // flag-dependent ones. With no wall wrap and no parts it is 14+9+13+9+7+4 = 56.
                // Wall wrap alone adds 2, giving 58. With wall wrap, existing parts considered and
                // at least one part, it is 1+14+1+7+1+9+7+13+5+9+7+7+5+4 = 90.
                mStepNumber = 0;

                if (buildingBookCalculationTypeData.ConsiderWallWrap == true)
                {
                    mStepNumber++; // get inserted reference planes from families
                }

                // mandatory steps

                mStepNumber += 14; // detectWalls

                if (buildingBookCalculationTypeData.ConsiderWallWrap == true)
                {
                    mStepNumber++; // not known why
                }

                // Adds steps for detecting existing parts, plus one more under wall wrap.
                if (initialPartIdList.Size > 0)
                {
                    mStepNumber += 7;// detectElements

                    if (buildingBookCalculationTypeData.ConsiderWallWrap == true)
                    {
                        mStepNumber++; // for idle threads
                    }
                }

                // mandatory steps
                mStepNumber += 9; 

                if (buildingBookCalculationTypeData.ConsiderExistingParts == bConsiderExitingParts &&
                    initialPartIdList.Size > 0)
                {
                    mStepNumber += 7;
                }

                // mandatory steps

                mStepNumber += 13;

                if (buildingBookCalculationTypeData.ConsiderExistingParts == bConsiderExitingParts &&
                    initialPartIdList.Size > 0)
                {
                    mStepNumber += 5;
                }

                // mandatory steps

                mStepNumber += 9;

                if (buildingBookCalculationTypeData.ConsiderExistingParts == bConsiderExitingParts &&
                    initialPartIdList.Size > 0)
                {
                    mStepNumber += 7;
                }

                // mandatory steps

                mStepNumber += 7; 

                if (buildingBookCalculationTypeData.ConsiderExistingParts == bConsiderExitingParts &&
                    initialPartIdList.Size > 0)
                {
                    mStepNumber += 5;
                }

                // mandatory steps

                mStepNumber += 4; 

                // The manager's state is saved before init may start it, so that end can undo only
                // what this instance did.
                bool bIsFullGeoManagerInizialized = BrxFullGeometryManager.instance().isInitialized();

                mbFullGeoManagerStatus = bIsFullGeoManagerInizialized;

                if (bIsFullGeoManagerInizialized == false)
                {
                    BrxFullGeometryManager.instance().init();
                }
                // Every path after a non-null calculation type returns kOk; only a missing
                // calculation type gives kFail.
                return ResultStatus.kOk;
            }
        }

        public override ResultStatus end()
        {
            // The base class ends first, then the geometry manager is released.
            base.end();

            // done is called only when init found the manager not initialized. If init never ran,
            // the field keeps its default false and done is still called.
            if (mbFullGeoManagerStatus == false)
            {
                BrxFullGeometryManager.instance().done();
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus runAlgorithmStandard()
        {
            // The context and its calculation type are required; either one missing ends the run
            // with kFail before any step or transaction.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::runAlgorithmStandard");
            var contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (contextData == null) // significant error
            {
                return ResultStatus.kFail;
            }

            BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;
            
            if (calculationTypeData == null)
            {
                return ResultStatus.kFail;
            }

            // The view is passed by reference and may come back null, which stops the run.
            BrxViewsManager.instance().getTemporary3DView(ref mView);

            if (mView == null)
            {
                return ResultStatus.kFail;
            }

            var nomaterialElem = BrxBuildingBookManager.instance().NoMaterialElement;

            // Voodoo step
            if (calculationTypeData.ConsiderWallWrap == true)
            {
                // This step matches the single step init adds for wall wrap before the mandatory
                // blocks.
                makeStep();
                getInsertRefPlanesFromFamilies();

                // try to make again valid the views after revit family update

                BrxViewsManager.instance().getTemporary3DView(ref mView);

                // The view is fetched and checked again after the family step; a null view now
                // ends the run with kFail, before the sub-transaction opens.
                if (mView == null)
                {
                    return ResultStatus.kFail;
                }
            }

            // Everything from element detection to mullion geometry runs inside this
            // sub-transaction. The finally block always rolls it back, so model changes made here,
            // such as the wall flips, do not last past it.
            using (var transaction = new BrxSubTransaction())
            {
                // Warning: Transaction called to detectElements method
                //          IMPORTANT: do not use a subTransaction for modeless panels.
                try
                {
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements - Start sub transaction");
                    var result = transaction.start();

                    // Each makeStep advances the progress counted in init.
                    makeStep();

                    // Runs the parameterless overload, which fills the context's id lists and
                    // discards the range, selection, level and graphical flags.
                    result = detectElements();

                    // Generic model openings whose family the project assigns to another category
                    // move to that category's list.
                    BrxBuildingbookCategoryAssignmentData.applyBuildingbookCategoryAssignment(contextData);

                    BrxCacheManager.instance();
                    // Taken after detection and category assignment, so the part ids reflect the
                    // model state inside the sub-transaction.
                    result = BrxCacheManager.getElementsByCategory(
                                                             BuiltInCategory.OST_Parts,
                                                             true, // consider only valid elements 
                                                             false, // not include view specific
                                                             mInitialPartIdList);

                    bool bTouchWalls = false;

                    // Null entries are skipped, and so is any entry that is not a Wall.
                    foreach (var item in contextData.StackedWallIds)
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        var wall = item as Wall;

                        if (wall != null)
                        {
                            // Two flips leave each stacked wall facing as before but mark it as
                            // changed; the regenerate below runs only if at least one wall was
                            // flipped.
                            wall.Flip();
                            wall.Flip();
                            bTouchWalls = true;
                        }
                    }

                    if (bTouchWalls == true)
                    {
                        BrxUtil.documentRegenerate(null);
                    }

                    // Windows, doors and openings are processed before the walls, and mullions
                    // last, all on the regenerated model. Each call overwrites result, which is
                    // not read afterwards.
                    result = detectWindowsDoorsOpenings(contextData);

                    result = detectWallElements(contextData);

                    result = getCurtainMullionGeometryWithoutSubstactions(contextData.CurtainMullionIds);

                    makeStep();
                }
                catch (Exception ex)
                {
                    // Any exception is written as a debug message and swallowed; the rollback
                    // still runs and the method goes on to floor detection.
                    BrxUtil.dbgMessage(ex.ToString());
                }
                finally
                {
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements - Roll back sub transaction");
                    // Runs on success and failure alike, so the sub-transaction never commits.
                    transaction.rollBack();
                }

                // From here on the detectors run after the rollback, outside the sub-transaction,
                // on the model as it was before the flips.
                detectFloorElements(
                                  contextData);


                detectFoundationSlabElements(contextData);
                detectIsolatedFoundationElements(contextData);

                detectBasicCeilingElements(
                                  contextData);
                detectCeilingElements(
                                  contextData);
                detectRoofSoffitElements(
                                  contextData);
                detectRoofElements(
                                  contextData);

                // Column and structural-framing geometry is built with this algorithm instance
                // passed in.
                BrxAlgorithmColumn.getColumnAndStructuralFramingElementGeometry(
                                  this);

                // Its status is the only one the method returns; the statuses of the floor,
                // ceiling and roof calls are not kept.
                var result1 = detectStructuralFrameElements(
                                  contextData);
                
                makeStep();

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::runAlgorithmStandard done");

                return result1;
            }
        }

        /// <summary>
        /// Convenience overload for runAlgorithmStandard: it fetches the context and keeps the four
        /// flags in locals that are thrown away.
        /// </summary>
        protected ResultStatus detectElements()
        {

            // A missing context gives kFail, and the flags are never passed on.
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            bool bGoodRange = false;
            bool bGoodSelection = false;
            bool bGoodLevels = false;
            bool bGoodGraphSel = false;

            if (calculationContextData == null)
            {
                return ResultStatus.kFail;
            }

            return detectElements(calculationContextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels, ref bGoodGraphSel);

        }
        /// <summary>
        /// Public overload that reports through its ref flags whether the range, selection, levels
        /// and graphical selection were found good. The flags are set only by the branches below
        /// and by the detectors they call.
        /// </summary>
        public ResultStatus detectElements(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels, ref bool bGoodGraphSel)
        {
            if (contextData == null)
            {
                return ResultStatus.kFail;
            }

            BrxBuildingBookCalculationTypeData calculationTypeData = contextData.CurrentCalculationType;

            if (calculationTypeData == null)
            {
                return ResultStatus.kFail;
            }

            BrxSelectionFilterData selectionFilter = 
                              calculationTypeData.SelectionFilter;

            if (selectionFilter == null)
            {
                return ResultStatus.kFail;
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::detectElements");

            // Window, door and opening hosts are cleared before each detection, so a new run
            // starts with an empty host list.
            contextData.WDOHosts.Clear();

            // In graphical selection, range and selection count as good up front, and only the
            // graphical-selection flag is left for detectGraphicallySelection to set.
            if (selectionFilter.SelectionMethod == BuildingBookSelectionMethod.kSelectGraphicallyInProject)
            {
                bGoodGraphSel = false;
                bGoodRange = true;
                bGoodSelection = true;
                detectGraphicallySelection(contextData, ref bGoodGraphSel);
            }
            else if (selectionFilter.SelectionMethod == BuildingBookSelectionMethod.kFilterElementsOnDialog)
            {
                // In dialog filtering, the three filter flags start false and can only be raised
                // by the detectors, while the graphical flag is good by definition. Every category
                // detector runs in the listed order.
                bGoodRange = false;
                bGoodSelection = false;
                bGoodLevels = false;
                bGoodGraphSel = true;
                detectWalls(contextData, ref bGoodRange ,ref bGoodSelection, ref bGoodLevels);
                detectCurtainMullions(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectWindows(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectDoors(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectOpenings(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectBeamSystems(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectTrusses(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectCurtainSystems(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectCurtainPanels(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectMultiElementParts(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                //Floor
                detectFloors(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectFoundationSlabs(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectIsolatedFoundations(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                // Column detection runs twice, once with false and once with true as its first
                // argument.
                detectColumnElements(false, contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectColumnElements(true, contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels);
                detectStructuralFramings(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                //Ceiling
                detectCeilings(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectRoofSoffits(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectRoofs(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectStairs(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
                detectRamps(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);//ramp
                detectRailings(contextData, ref bGoodRange, ref bGoodLevels, ref bGoodSelection);
            }

            // Runs after both branches, and also for any other selection method, when no detector
            // above has run and the flags keep the values the caller passed in.
            detectAssemblyElementSubComponentElements(contextData, ref bGoodRange, ref bGoodSelection, ref bGoodLevels, ref bGoodGraphSel);

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::detectElements done");

            // Once the three null checks pass, the result is kOk whatever the detectors found.
            return ResultStatus.kOk;
        }

        // for FloorStructuralDeckBug
        // we  have to delete floor structural deck layers' original geometry
        // from floor opening solids,
        // because Revit has wrong opening solid. 
        public static ResultStatus subtractFloorStructuralDeckLayersGeometryFromOpeningSolids(
                              ElementId hostId,
                              Element openingElem)
        {
            // Null host or opening, or a missing context, gives kFail. A host whose element cache
            // is not floor data gives kOk and leaves the opening untouched.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolids");

            if (hostId == null)
            {
                return ResultStatus.kFail;
            }

            if (openingElem == null)
            {
                return ResultStatus.kFail;
            }

            var contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (contextData == null) // significant error
            {
                return ResultStatus.kFail;
            }

            var cacheFloorData = contextData.getElementCacheData(
                              hostId,
                              BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

            if (cacheFloorData == null)
            {
                return ResultStatus.kOk;
            }

            bool structuralDeckIsExist = false;
            // Starts at layer index 1, so the layer at index 0 never counts. The search stops at
            // the first structural-deck layer with Merge embedding, and without one the opening is
            // not changed.
            for (int i = 1; i < cacheFloorData.Layers.Count && structuralDeckIsExist == false; ++i)
            {
                var layerData = cacheFloorData.Layers[i];

                if (layerData != null)
                {
                    if (layerData.TypeLayerData != null &&
                        layerData.TypeLayerData.isStructuralDeck() == true && 
                        layerData.TypeLayerData.DeckType == StructDeckEmbeddingType.Merge)
                    {
                        // first check the floor strucel deck layer's type
                        structuralDeckIsExist = true;
                    }
                }
            }

            // structural deck exist
            if (structuralDeckIsExist == true)
            {
                // A merged deck with no cache data for the opening gives kFail, before
                // OpeningBodiesWithoutCuts is cleared.
                var windowDoorCacheData = contextData.getWDOWindowDoorOpeningCacheData(openingElem);
                if (windowDoorCacheData == null)
                {
                    return ResultStatus.kFail;
                }

                // reset opening bodies without cuts
                windowDoorCacheData.OpeningBodiesWithoutCuts.Clear();

                // for each opening solid
                foreach (BrxSolid openingSolid in windowDoorCacheData.OpeningBodies)
                {
                    // subtract floor structural deck original geometry
                    var openinSolidSubtractedBody = openingSolid.boolOper(cacheFloorData.SolidWithoutSubtractions,
                                                                BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                    // The intersection is the part of the opening inside the uncut floor. If
                    // either Boolean result is null, that solid stays as it was and gets no copy
                    // in OpeningBodiesWithoutCuts.
                    if (openinSolidSubtractedBody == null)
                    {
                        continue;
                    }

                    // Keeps only the part of the opening outside the floor, before the non-deck
                    // layers are added back.
                    var openinSolidRestoreBody = openingSolid.boolOper(openinSolidSubtractedBody,
                                  BrxEnums.BrxBoolOperType.kBoolOperSubtract);

                    if (openinSolidRestoreBody == null)
                    {
                        continue;
                    }

                    // restore floor stuctural deck parts' geometry
                    for (int layerIndex = 0; layerIndex < cacheFloorData.Layers.Count; ++layerIndex)
                    {
                        var cacheLayerData = cacheFloorData.Layers[layerIndex];
                        if (cacheLayerData == null)
                        {
                            continue;
                        }

                        // skip structural deck layer with shape-edit option.
                        if (cacheLayerData.TypeLayerData.isStructuralDeck() &&
                            cacheLayerData.TypeLayerData.DeckType == StructDeckEmbeddingType.Merge)
                        {
                            continue;
                        }

                        // Each part's uncut solid is intersected with the opening's inside part,
                        // and the piece is united into the restore body in place.
                        for (int partIndex = 0; partIndex < cacheLayerData.Parts.Count; ++partIndex)
                        {
                            var cachePartData = cacheLayerData.Parts[partIndex];

                            if (cachePartData == null)
                            {
                                continue;
                            }

                            // restore
                            var partRestoreBody = openinSolidSubtractedBody.boolOper(cachePartData.SolidWithoutSubstraction,
                                  BrxEnums.BrxBoolOperType.kBoolOperIntersect);

                            if (partRestoreBody == null)
                            {
                                continue;
                            }

                            openinSolidRestoreBody.boolOper2(partRestoreBody,
                                  BrxEnums.BrxBoolOperType.kBoolOperUnite);
                        }

                    }

                    // A copy of the uncut opening solid is stored before op_Assign below
                    // overwrites that solid. Reversing the two steps would store the cut shape
                    // instead.
                    windowDoorCacheData.OpeningBodiesWithoutCuts.Add(new BrxSolid(openingSolid.getSolid()));

                    // Replaces the solid inside OpeningBodies in place, so the cache itself holds
                    // the cut opening.
                    openingSolid.op_Assign(openinSolidRestoreBody);
                }

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolids end");

                return ResultStatus.kOk;
            }
            else
            {
                // Without a merged deck layer the opening's cache is left unchanged.
                return ResultStatus.kOk;
            }
        }


    /// <summary>
    /// Runs the same steps as the floor method for an opening in a slab host. The host's element
    /// cache must still be floor data with a merged structural-deck layer after index 0, or the
    /// method returns without changes.
    /// </summary>
    public static ResultStatus subtractSlabStructuralDeckLayersGeometryFromOpeningSolids(
                              ElementId hostId,
                              Element openingElem)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolids");

            if (hostId == null)
            {
                return ResultStatus.kFail;
            }

            if (openingElem == null)
            {
                return ResultStatus.kFail;
            }

            // Needs the same context and floor-data cache as the floor method. A null host or
            // opening, or a missing context, gives kFail.
            var contextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (contextData == null) // significant error
            {
                return ResultStatus.kFail;
            }

            var cacheFloorData = contextData.getElementCacheData(
                              hostId,
                              BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

            if (cacheFloorData == null)
            {
                return ResultStatus.kOk;
            }

            bool structuralDeckIsExist = false;
            for (int i = 1; i < cacheFloorData.Layers.Count && structuralDeckIsExist == false; ++i)
            {
                var layerData = cacheFloorData.Layers[i];

                if (layerData != null)
                {
                    if (layerData.TypeLayerData != null &&
                        layerData.TypeLayerData.isStructuralDeck() == true &&
                        layerData.TypeLayerData.DeckType == StructDeckEmbeddingType.Merge)
                    {
                        // first check the floor strucel deck layer's type
                        structuralDeckIsExist = true;
                    }
                }
            }
            // structural deck exist
            if (structuralDeckIsExist == true)
            {
                // Same as the floor method: a missing opening cache gives kFail, and only after
                // this check are the uncut copies cleared and rebuilt.
                var windowDoorCacheData = contextData.getWDOWindowDoorOpeningCacheData(openingElem);
                if (windowDoorCacheData == null)
                {
                    return ResultStatus.kFail;
                }

                // reset opening bodies without cuts
                windowDoorCacheData.OpeningBodiesWithoutCuts.Clear();

                // for each opening solid
                foreach (BrxSolid openingSolid in windowDoorCacheData.OpeningBodies)
                {
                    // subtract floor structural deck original geometry
                    var openinSolidSubtractedBody = openingSolid.boolOper(cacheFloorData.SolidWithoutSubtractions,
                                                                BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                    if (openinSolidSubtractedBody == null)
                    {
                        continue;
                    }

                    var openinSolidRestoreBody = openingSolid.boolOper(openinSolidSubtractedBody,
                                  BrxEnums.BrxBoolOperType.kBoolOperSubtract);

                    if (openinSolidRestoreBody == null)
                    {
                        continue;
                    }

                    // restore floor stuctural deck parts' geometry
                    for (int layerIndex = 0; layerIndex < cacheFloorData.Layers.Count; ++layerIndex)
                    {
                        var cacheLayerData = cacheFloorData.Layers[layerIndex];
                        if (cacheLayerData == null)
                        {
                            continue;
                        }

                        // skip structural deck layer with shape-edit option.
                        if (cacheLayerData.TypeLayerData.isStructuralDeck() &&
                            cacheLayerData.TypeLayerData.DeckType == StructDeckEmbeddingType.Merge)
                        {
                            continue;
                        }

                        for (int partIndex = 0; partIndex < cacheLayerData.Parts.Count; ++partIndex)
                        {
                            var cachePartData = cacheLayerData.Parts[partIndex];

                            if (cachePartData == null)
                            {
                                continue;
                            }

                            // restore
                            var partRestoreBody = openinSolidSubtractedBody.boolOper(cachePartData.SolidWithoutSubstraction,
                                  BrxEnums.BrxBoolOperType.kBoolOperIntersect);

                            if (partRestoreBody == null)
                            {
                                continue;
                            }

                            openinSolidRestoreBody.boolOper2(partRestoreBody,
                                  BrxEnums.BrxBoolOperType.kBoolOperUnite);
                        }

                    }

                    // As in the floor method, the uncut copy is taken before the solid is replaced
                    // in place.
                    windowDoorCacheData.OpeningBodiesWithoutCuts.Add(new BrxSolid(openingSolid.getSolid()));

                    openingSolid.op_Assign(openinSolidRestoreBody);
                }

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolids end");

                return ResultStatus.kOk;
            }
            else
            {
                return ResultStatus.kOk;
            }
        }
        /// <summary>
        /// The subcomponents of the detected family instances (nested shared families, as a
        /// window assembly holds) join the calculation under their own categories, unless they are
        /// in it already. A subcomponent taken in makes the selection good.
        /// </summary>
        protected ResultStatus detectAssemblyElementSubComponentElements(BrxBuildingBookCalculationContextData contextData, ref bool bGoodRange, ref bool bGoodSelection, ref bool bGoodLevels, ref bool bGoodGraphSel)
        {
            // A null context gives kInvalidInput rather than kFail.
            if (contextData == null)
                return ResultStatus.kInvalidInput;

            // These 26 id lists define what counts as already in the calculation; a category
            // missing from this array would let its elements be added again as subcomponents.
            BrxElementIdArray[] lists = { contextData.WallIds, contextData.StackedWallIds, contextData.CurtainWallIds, contextData.CurtainSystemIds,
                contextData.CurtainPanelIds, contextData.MultiElementPartIds, contextData.WindowIds, contextData.DoorIds, contextData.OpeningIds,
                contextData.CurtainMullionIds, contextData.FloorIds, contextData.FoundationSlabIds, contextData.IsolatedFoundationIds,
                contextData.StructuralFramingIds, contextData.ColumnIds, contextData.StructuralColumnIds, contextData.BeamSystemIds,
                contextData.TrussIds, contextData.BasicCeilingIds, contextData.CompoundCeilingIds, contextData.BasicRoofIds,
                contextData.GlazingRoofIds, contextData.RoofSoffitIds, contextData.StairIds, contextData.RampIds, contextData.RailingIds };

            // The set holds the integer ids of every listed element. The instance list is built
            // before any subcomponent is added, so a subcomponent's own subcomponents are not
            // visited.
            var inCalculation = new System.Collections.Generic.HashSet<int>();
            var instances = new System.Collections.Generic.List<FamilyInstance>();
            foreach (BrxElementIdArray list in lists)
            {
                // Null lists are skipped, and so are null ids within a list.
                for (int i = 0; list != null && i < list.Size; i++)
                {
                    ElementId id = list.getElementIdAt(i);
                    if (id == null)
                        continue;
                    inCalculation.Add(id.IntegerValue);
                    // Only entries that resolve to FamilyInstance can have subcomponents.
                    if (list.getElementAt(i) is FamilyInstance instance)
                        instances.Add(instance);
                }
            }

            foreach (FamilyInstance instance in instances)
            {
                foreach (ElementId subId in instance.GetSubComponentIds())
                {
                    // HashSet.Add returns false for an id already present, so elements in the
                    // calculation, and subcomponents shared by several instances, are taken only
                    // once.
                    if (!inCalculation.Add(subId.IntegerValue))
                        continue;
                    // A subcomponent whose element maps to category kNone stays out, but its id
                    // remains in the set.
                    if (BrxBuildingBookManager.getElementCategory(BrxElementId.getElement(subId)) == EElementCategory.kNone)
                        continue;
                    // The element is added with kNone as its category argument, and any
                    // subcomponent added marks the selection as good.
                    contextData.addElementToCalculation(subId, EElementCategory.kNone);
                    bGoodSelection = true;
                }
            }
            // Returns kOk whether or not any subcomponent was added.
            return ResultStatus.kOk;
        }
    }
}
