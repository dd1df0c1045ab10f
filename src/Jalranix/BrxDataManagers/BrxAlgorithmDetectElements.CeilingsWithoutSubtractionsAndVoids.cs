/*
 * Builds, for each ceiling, the solids of its layer parts without openings or subtractions, and
 * sends ceilings with no usable part geometry to a second pass that creates Revit parts and
 * collects their solids by material. The first method reads and writes BrxCacheFloorData entries
 * from the shared calculation context: the floor-level solids, the per-part solids of each layer,
 * and, for ceilings flagged OriginalWithParts, a sequence of boolean passes that trims overlaps
 * between layers. Some ceilings are gathered into an id array and handed to
 * getVoidCeilingsGeometry once the loop ends: those whose subtraction-free solid has volume while
 * their regular solid is empty, and single-layer ceilings where no part gave a solid. That second
 * method creates parts and regenerates the document. It then merges each part's solid into the
 * layer entry with the matching material, or adds a new entry. Both methods advance the secondary
 * progress bar once per ceiling that completes the loop body.
 */
#region Statements

using System.Collections.Generic;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxData;
using Autodesk.Revit.DB;

#endregion

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        #region Protected Functions

        /// <summary>             
        /// The function calculates the geometry of all objects in Ceiling List.       
        /// </summary> 
        /// <param name="ceilingList"> values to calculate. </param>
        protected ResultStatus getCeilingsGeometryWithoutSubtractions(List<ElementId> ceilingList)
        {
            // Logs the entry, then works inside two disposable helpers. brxElementIdArray gathers
            // the ceilings that need the void pass, and intersectionData is handed to the layer
            // split for every ceiling. The result stays kOk unless the void pass runs and reports
            // otherwise.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsGeometryWithoutSubtractions");

            Document clDoc = BrxContext.currentContext().document();

            // The cache entries read below come from this shared context. Entries already flagged
            // Computed are left untouched, so calling again over the same list does no work for
            // them.
            BrxBuildingBookCalculationContextData calcContext = BrxBuildingBookManager.instance().CalculationContextData;

            ResultStatus result = ResultStatus.kOk;
            using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
            using (BrxElementIntersectionData intersectionData = new BrxElementIntersectionData())
            {
                // The secondary progress bar is sized to the full list, but only ceilings that
                // pass the early checks reach makeStep2, so skipped ceilings leave steps unused
                // before completeProgressBar2 closes the bar.
                resetProgressBar2(ceilingList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetCompoundCeilingGeometryWithoutSubstractions));
                // mInitialPartIdList is passed to intersectionData once, before the loop, so every
                // ceiling in the list shares the same intersection data.
                intersectionData.getPartIds(mInitialPartIdList);
                foreach (ElementId currentCeilingId in ceilingList)
                {
                    Element ceilingElement = BrxElementId.getElement(currentCeilingId, clDoc);
                    if (null == ceilingElement)
                        continue;
                    // Only entries that are BrxCacheFloorData are handled; any other cache type
                    // yields null through the as-cast, and the ceiling is skipped.
                    BrxCacheFloorData currentCacheFloorData = calcContext.getElementCacheData(currentCeilingId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (currentCacheFloorData == null || currentCacheFloorData.Computed)
                        continue;
                    // The solid from getSolid with argument 1 becomes the floor-level solid
                    // without subtractions. The solid fetched with argument 11 is wrapped in a new
                    // BrxSolid for SolidBaseConfiguration; when that call returns null,
                    // SolidBaseConfiguration is left as it was.
                    currentCacheFloorData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(ceilingElement, 1));
                    BrxSolid intersectingSolid = BrxBodyManager.instance().getSolid(ceilingElement, 11);
                    if (null != intersectingSolid)
                    {
                        currentCacheFloorData.SolidBaseConfiguration = new BrxSolid();
                        currentCacheFloorData.SolidBaseConfiguration.setSolid(intersectingSolid.getSolid());
                    }
                    // A ceiling whose subtraction-free solid has volume while its regular Solid is
                    // empty is queued for the void pass. For example, volumes of 2.4 and 0.0 queue
                    // it. Both comparisons go through BrxUtilDb rather than plain equality.
                    if (BrxUtilDb.isBigger(currentCacheFloorData.SolidWithoutSubtractions.Volume, 0.0) && BrxUtilDb.isEqual(currentCacheFloorData.Solid.Volume, 0.0))
                    {
                        brxElementIdArray.add(currentCeilingId);
                    }
                    // wallSolids starts empty and is handed to the split helper. Any solids it
                    // holds afterwards serve below as replacements for parts that no longer exist,
                    // each used at most once.
                    List<BrxSolid> wallSolids = new List<BrxSolid>();
                    splitCeilingLayerGeometryWithIntersectingElements(ceilingElement, currentCacheFloorData, intersectionData, wallSolids);
                    // counter counts the part entries that received their first solid in the loop
                    // below. It is tested after the trimming passes to decide whether a
                    // single-layer ceiling goes to the void pass.
                    int counter = 0;
                    for (int i = 0; i < currentCacheFloorData.Layers.Count; ++i)
                    {
                        BrxCacheLayerData currentLayer = currentCacheFloorData.Layers[i];
                        if (null == currentLayer)
                            continue;
                        for (int j = 0; j < currentLayer.Parts.Count; ++j)
                        {
                            BrxCachePartData currentPartData = currentLayer.Parts[j];
                            if (null == currentPartData)
                                continue;

                            // Every part id of the entry contributes: the first valid solid
                            // becomes SolidWithoutSubstraction, and later ones are united into it.
                            for (int k = 0; k < currentPartData.PartIds.Count; ++k)
                            {
                                Part currentPart = currentPartData.PartIds.getElementAt(k) as Part;

                                BrxSolid solidOfPart = null;
                                if( null == currentPart )
                                {
                                    // the part is previously deleted, we need to fill the gap in the layer left by the deleted part
                                    int indexOfLargestPartBrepInIntersections = -1;
                                    double volumeOfLargestPartBrepInIntersections = 0.0;

                                    // Picks the wall solid whose intersection with the entry's
                                    // Solid is largest. Example: for intersections of 0.2, none
                                    // and 0.5, index 0 is taken first, then replaced by index 2.
                                    // The first valid intersection is always taken, even with zero
                                    // volume, because the index is still negative at that point.
                                    for (int l = 0; l < wallSolids.Count; l++)
                                    {
                                        BrxSolid currentAdditionalSolid = wallSolids[l];
                                        if (null == currentAdditionalSolid)
                                            continue;
                                        BrxSolid intersectionSolid = currentAdditionalSolid.boolOper(currentPartData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                        if (BrxSolid.isValid(intersectionSolid))
                                        {
                                            if (indexOfLargestPartBrepInIntersections < 0 || volumeOfLargestPartBrepInIntersections < intersectionSolid.Volume)
                                            {
                                                volumeOfLargestPartBrepInIntersections = intersectionSolid.Volume;
                                                indexOfLargestPartBrepInIntersections = l;
                                            }
                                        }
                                    }
                                    if (indexOfLargestPartBrepInIntersections >= 0)
                                    {
                                        // The whole wall solid, not just its intersection, stands
                                        // in for the missing part. Removing it from wallSolids
                                        // keeps a later missing part from claiming the same solid.
                                        solidOfPart = wallSolids[indexOfLargestPartBrepInIntersections];
                                        wallSolids.RemoveAt(indexOfLargestPartBrepInIntersections);
                                    }
                                }
                                else
                                {
                                    // Excluded parts add nothing here; their volume is dealt with
                                    // through SolidOfExcludedPart after the id loop.
                                    if (currentPart.Excluded)
                                        continue;
                                    solidOfPart = BrxBodyManager.instance().getSolid(currentPart, 1);
                                }
                                //we check of the partslid
                                if (!BrxSolid.isValid(solidOfPart))
                                    continue;


                                // The first valid solid is stored as it is and counts toward
                                // counter; the continue skips the union branch.
                                if (null == currentPartData.SolidWithoutSubstraction)
                                {
                                    currentPartData.SolidWithoutSubstraction = solidOfPart;
                                    ++counter;
                                    continue;
                                }
                                else
                                {
                                    // A failed union leaves the accumulated solid unchanged, so
                                    // one bad boolean drops only that part's contribution, not the
                                    // whole entry.
                                    BrxSolid resultSolid = currentPartData.SolidWithoutSubstraction.boolOper(solidOfPart, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(resultSolid))
                                    {
                                        currentPartData.SolidWithoutSubstraction.setSolid(resultSolid.getSolid());
                                    }
                                }
                            }
                            // If no part yielded a valid solid, a copy of the part's regular Solid
                            // stands in, so the excluded-part subtraction leaves Solid as it is.
                            if (!BrxSolid.isValid(currentPartData.SolidWithoutSubstraction))
                                currentPartData.SolidWithoutSubstraction = currentPartData.Solid != null ? currentPartData.Solid.clone() : null;
                            // Removes the excluded-part volume from the accumulated solid. If
                            // either solid is invalid or the subtraction fails,
                            // SolidWithoutSubstraction stays as built.
                            if (BrxSolid.isValid(currentPartData.SolidOfExcludedPart) && BrxSolid.isValid(currentPartData.SolidWithoutSubstraction))
                            {
                                BrxSolid resultSolid = currentPartData.SolidWithoutSubstraction.boolOper(currentPartData.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                if (BrxSolid.isValid(resultSolid))
                                {
                                    currentPartData.SolidWithoutSubstraction.setSolid(resultSolid.getSolid());
                                }
                            }
                        }
                    }

                    // For ceilings flagged OriginalWithParts, three passes trim the per-part
                    // solids. The first cuts away the other layers, the second drops detached
                    // leftovers, and the third assigns volume shared by two layers to only one of
                    // them.
                    if (currentCacheFloorData.OriginalWithParts)
                    {
                        
                        // For layer i, every part solid is cut by the solids of every part in
                        // every other layer, both before and after i. Each part is then united
                        // with its own Solid, so the cut cannot take away the part's own volume.
                        for (int i = 0; i < currentCacheFloorData.Layers.Count; ++i)
                        {
                            BrxCacheLayerData currentLayerDataI = currentCacheFloorData.Layers[i];
                            if (null == currentLayerDataI)
                                continue;

                            for (int j = 0; j < currentCacheFloorData.Layers.Count; ++j)
                            {
                                if (i == j) continue;
                                BrxCacheLayerData currentLayerDataJ = currentCacheFloorData.Layers[j];
                                if (null == currentLayerDataJ)
                                    continue;

                                for (int iPart = 0; iPart < currentLayerDataI.Parts.Count; ++iPart)
                                {
                                    BrxCachePartData currentPartI = currentLayerDataI.Parts[iPart];
                                    if (null == currentPartI || null == currentPartI.SolidWithoutSubstraction )
                                        continue;
                                    for (int jPart = 0; jPart < currentLayerDataJ.Parts.Count; ++jPart)
                                    {
                                        BrxCachePartData currentPartJ = currentLayerDataJ.Parts[jPart];
                                        if (null == currentPartJ)
                                            continue;
                                        // The regular Solid takes precedence; SolidOfExcludedPart
                                        // is used only for entries without one, and entries with
                                        // neither are skipped.
                                        if( null != currentPartJ.Solid )
                                            currentPartI.SolidWithoutSubstraction = currentPartI.SolidWithoutSubstraction.boolOper(currentPartJ.Solid, BrxBoolOperType.kBoolOperSubtract);
                                        else if (null != currentPartJ.SolidOfExcludedPart)
                                            currentPartI.SolidWithoutSubstraction = currentPartI.SolidWithoutSubstraction.boolOper(currentPartJ.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                }
                            }

                            // Runs after all other layers have been subtracted from layer i. It
                            // restores the part's own Solid where another layer's solid overlapped
                            // it.
                            for (int iPart = 0; iPart < currentLayerDataI.Parts.Count; ++iPart)
                            {
                                BrxCachePartData currentPartI = currentLayerDataI.Parts[iPart];
                                if (null == currentPartI || null == currentPartI.SolidWithoutSubstraction || null == currentPartI.Solid)
                                    continue;
                                currentPartI.SolidWithoutSubstraction = currentPartI.SolidWithoutSubstraction.boolOper(currentPartI.Solid, BrxBoolOperType.kBoolOperUnite);
                            }
                        }

                        // Prunes pieces of each subtraction-free solid that lie wholly outside the
                        // part's own Solid.
                        for (int i = 0; i < currentCacheFloorData.Layers.Count; ++i)
                        {
                            BrxCacheLayerData currentLayerDataI = currentCacheFloorData.Layers[i];
                            if (null == currentLayerDataI)
                                continue;
                            for (int iPart = 0; iPart < currentLayerDataI.Parts.Count; ++iPart)
                            {
                                BrxCachePartData currentPartI = currentLayerDataI.Parts[iPart];
                                if (null == currentPartI || null == currentPartI.SolidWithoutSubstraction || null == currentPartI.Solid)
                                    continue;

                                //we need to check if this solid is a valid solid - because sometimes it happens
                                //that the union solid is slightly smaller than the original solid.
                                using (BrxArray arrayOfSolidsForSplit = new BrxArray())
                                {
                                    currentPartI.SolidWithoutSubstraction.splitInDistinctBodyArray(arrayOfSolidsForSplit);
                                    // A solid that splits into fewer than two bodies is left as it
                                    // is; only multi-body results are pruned.
                                    if (arrayOfSolidsForSplit.size() < 2)
                                        continue;

                                    // Example: with pieces P1 overlapping the part's Solid and P2
                                    // disjoint from it, P2's intersection is invalid, so P2 is
                                    // subtracted and P1 stays. The pieces come from the split
                                    // taken before this loop, so each subtraction does not change
                                    // the list being walked.
                                    for (int j = 0; j < arrayOfSolidsForSplit.size(); j++)
                                    {
                                        var currentSplit = arrayOfSolidsForSplit.getAt(j) as BrxSolid;

                                        //if the subtraction of the parts ForWithoutSubtraction and the original part is valid, we need to substract this part from
                                        //the part SolidWithoutSubtraction as this part is one of the unceceseary geometries to the final volume
                                        var subtractionSolid = currentPartI.Solid.boolOper(currentSplit, BrxBoolOperType.kBoolOperIntersect);

                                        if (!BrxSolid.isValid(subtractionSolid))
                                            currentPartI.SolidWithoutSubstraction = currentPartI.SolidWithoutSubstraction.boolOper(currentSplit, BrxBoolOperType.kBoolOperSubtract);
                                    }
                                }
                            }
                        }
                        // For each pair of layers with i < j, layer i loses whatever it shares
                        // with layer j's subtraction-free solids. Overlapping volume therefore
                        // ends up in the higher-index layer only.
                        for (int i = 0; i < currentCacheFloorData.Layers.Count; ++i)
                        {
                            BrxCacheLayerData currentLayerDataI = currentCacheFloorData.Layers[i];
                            if (null == currentLayerDataI)
                                continue;
                            for (int j = i + 1; j < currentCacheFloorData.Layers.Count; ++j)
                            {
                                BrxCacheLayerData currentLayerDataJ = currentCacheFloorData.Layers[j];
                                if (null == currentLayerDataJ)
                                    continue;

                                for (int iPart = 0; iPart < currentLayerDataI.Parts.Count; ++iPart)
                                {
                                    BrxCachePartData currentPartI = currentLayerDataI.Parts[iPart];
                                    if (null == currentPartI || null == currentPartI.SolidWithoutSubstraction )
                                        continue;
                                    for (int jPart = 0; jPart < currentLayerDataJ.Parts.Count; ++jPart)
                                    {
                                        BrxCachePartData currentPartJ = currentLayerDataJ.Parts[jPart];
                                        if (null == currentPartJ || null == currentPartJ.SolidWithoutSubstraction)
                                            continue;
                                        currentPartI.SolidWithoutSubstraction = currentPartI.SolidWithoutSubstraction.boolOper(currentPartJ.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperSubtract);
                                    }

                                }
                            }

                        }

                    }

                    // A single-layer ceiling where no part gave a valid solid is queued for the
                    // void pass. Such a ceiling may already be in the array from the volume test
                    // above.
                    if (counter == 0 && currentCacheFloorData.Layers.Count == 1)
                    {
                        brxElementIdArray.add(currentCeilingId);
                    }
                    base.makeStep2();
                }
                // The void pass runs once for all queued ceilings, after the loop, and its status
                // becomes the method's result. With nothing queued, the result stays kOk.
                if (brxElementIdArray.Count > 0)
                {
                    List<ElementId> voidList = new List<ElementId>();
                    brxElementIdArray.convertToElementIdList(voidList);
                    result = getVoidCeilingsGeometry(voidList);

                }
                // The progress bar is closed inside the using block, before intersectionData and
                // the id array are disposed.
                completeProgressBar2();
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsGeometryWithoutSubtractions done");
            }
            return result;
        }

        /// <summary>
        /// Creates Revit parts for the given ceilings and folds each part's solid into the cached
        /// layer entry with the same material, adding an entry where none matches. It returns
        /// kNullReference for a missing document or a null list, kInvalidInput for an empty list,
        /// and kOk without creating anything when the elements cannot be divided into parts.
        /// Otherwise it returns kOk after the loop, however many ceilings were skipped.
        /// </summary>
        protected ResultStatus getVoidCeilingsGeometry(List<ElementId> ceilingList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidCeilingsGeometry");

            Document clDoc = BrxContext.currentContext().document();
            if (null == clDoc)
                return ResultStatus.kNullReference;

            if (null == ceilingList)
                return ResultStatus.kNullReference;
            if (0 == ceilingList.Count)
                return ResultStatus.kInvalidInput;

            if (false == PartUtils.AreElementsValidForCreateParts(clDoc, ceilingList))
                return ResultStatus.kOk;

            BrxLogManager.instance().WriteLine("create parts for " + ceilingList.Count + " ceilings;");
            // Parts are created for all ceilings in one call. The regenerate that follows lets
            // HasAssociatedParts and GetAssociatedParts below see them.
            PartUtils.CreateParts(clDoc, ceilingList);
            BrxUtil.documentRegenerate(null);

            BrxLogManager.instance().WriteLine("getVoidCeilingsGeometry; iterate " + ceilingList.Count + " ceilings");
            #region Iterate Ceilings

            // These working variables are declared once and reused across ceilings and parts.
            // indexOfLayerDataWithDesiredMaterial and partDataWithDesiredMaterialDataMaterial are
            // reset for each part before use.
            int indexOfLayerDataWithDesiredMaterial = -1;
            Element currentCeilingElement;
            BrxCachePartData partDataWithDesiredMaterialDataMaterial = null;
            Material desiredMaterialForSingleLayer = null;
            BrxElementId currentPartMaterialByLayer = null;
            Material desiredMatPart = null;

            foreach (var currentCeilingId in ceilingList)
            {
                if (currentCeilingId == null)
                    continue;

                currentCeilingElement = BrxElementId.getElement(currentCeilingId);
                if (null == currentCeilingElement)
                    continue;

                // The cache entry is fetched per element here, not through the calculation context
                // used by the first method; a null result skips the ceiling.
                BrxCacheFloorData currentCacheFloorData = BrxCacheFloorData.getCacheFloorData(currentCeilingElement, true);
                if(currentCacheFloorData == null)
                    continue;

                if (false == PartUtils.HasAssociatedParts(clDoc, currentCeilingId))
                    continue;
                // With both flags true, the Revit call also returns parts that were divided
                // further, along with all their descendant parts, not only the direct children.
                ICollection<ElementId> associatedParts = PartUtils.GetAssociatedParts(clDoc, currentCeilingId, true, true);
                
                int listCount = 0; //we need to count the parts in the list
                if (null != associatedParts)
                {
                    foreach (var currentPartId in associatedParts)
                    {
                        if (currentPartId == null)
                            continue;
                        Part currentPart = BrxElementId.getElement(currentPartId) as Part;
                        if (null == currentPart)
                            continue;

                        //to be sure we start in each of the parts 
                        partDataWithDesiredMaterialDataMaterial = null;
                        // The part's own material decides which layer it joins; a part with no
                        // material is skipped and not counted.
                        var resultOfGetCeilingLayerMaterial = BrxUtil.getElementMaterial(currentPart, false, false, ref desiredMatPart);
                        if (null == desiredMatPart)
                            continue;
                        indexOfLayerDataWithDesiredMaterial = -1;

                        // In-place ceilings are matched only when they have a single layer, which
                        // takes index 0. With several layers the status is set to kFail, so the
                        // part is skipped.
                        if (currentCacheFloorData.IsInPlace)
                        {
                            if (currentCacheFloorData.Layers.Count == 1)
                            {
                                indexOfLayerDataWithDesiredMaterial = 0;
                                resultOfGetCeilingLayerMaterial = ResultStatus.kOk;
                            }
                            else
                            {
                                resultOfGetCeilingLayerMaterial = ResultStatus.kFail;
                            }
                        }
                        else
                        {
                            //get the layer data for this material
                            resultOfGetCeilingLayerMaterial = currentCacheFloorData.findLayerByMaterial(desiredMatPart.Id, ref indexOfLayerDataWithDesiredMaterial);
                        }

                        // findLayerByMaterial may answer kOk or kFound. Any other status,
                        // including the kFail set above, skips the part.
                        if (resultOfGetCeilingLayerMaterial != ResultStatus.kOk && resultOfGetCeilingLayerMaterial != ResultStatus.kFound)
                            continue;

                        BrxCacheLayerData currentCacheLayer = currentCacheFloorData.Layers[indexOfLayerDataWithDesiredMaterial];
                        if (null == currentCacheLayer)
                            continue;

                        // Looks in the layer for an existing entry whose MaterialByLayer compares
                        // equal to the part's material. The loop stops at the first match;
                        // otherwise the variable ends up null.
                        if (currentCacheLayer.Parts.Count > 0)
                        {
                            for (int i = 0; i < currentCacheLayer.Parts.Count; ++i)
                            {
                                partDataWithDesiredMaterialDataMaterial = currentCacheLayer.Parts[i];
                                if (null != partDataWithDesiredMaterialDataMaterial)
                                {
                                    currentPartMaterialByLayer = partDataWithDesiredMaterialDataMaterial.MaterialByLayer;
                                    if (null != currentPartMaterialByLayer && currentPartMaterialByLayer.CompareTo(desiredMatPart) == 0)
                                        break;
                                    partDataWithDesiredMaterialDataMaterial = null;
                                }
                            }
                        }
                        // An invalid stored solid is replaced by the part's solid, and a valid one
                        // is united with it. A failed union or an invalid part solid leaves the
                        // stored solid as it is.
                        if (null != partDataWithDesiredMaterialDataMaterial)
                        {
                            if (!BrxSolid.isValid(partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction))
                                partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(currentPart);
                            else
                            {
                                BrxSolid solidPartToAdd = BrxBodyManager.instance().getSolid(currentPart);
                                if (BrxSolid.isValid(solidPartToAdd))
                                {
                                    BrxSolid resultingUnionSolid = partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction.boolOper(solidPartToAdd, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(resultingUnionSolid))
                                        partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction = resultingUnionSolid;
                                }
                            }
                        } 
                        // With no matching entry, a new one is built from this part: the layer
                        // type's material, the part's solid and excluded flag, and the ceiling's
                        // area and volume for the part's material. The area is computed without
                        // painted material.
                        if (null == partDataWithDesiredMaterialDataMaterial)
                        {
                            partDataWithDesiredMaterialDataMaterial = new BrxCachePartData();

                            partDataWithDesiredMaterialDataMaterial.PartIds.add(currentPart);
                            partDataWithDesiredMaterialDataMaterial.MaterialByLayer = new BrxElementId(currentCacheLayer.TypeLayerData.MaterialId.ElementId);
                            partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(currentPart);
                            partDataWithDesiredMaterialDataMaterial.IsExcluded = currentPart.Excluded;
                            partDataWithDesiredMaterialDataMaterial.Area = currentCeilingElement.GetMaterialArea(desiredMatPart.Id, false);
                            partDataWithDesiredMaterialDataMaterial.Volume = currentCeilingElement.GetMaterialVolume(desiredMatPart.Id);

                            currentCacheLayer.Parts.Add(partDataWithDesiredMaterialDataMaterial);
                        }

                        // listCount counts the parts that reached a layer, whether merged into an
                        // entry or added as a new one.
                        ++listCount;
                    }
                }
                // When no part reached a layer and the ceiling has one layer, a single entry is
                // built from the ceiling's own material and the floor-level solids. Its Solid and
                // SolidWithoutSubstraction refer to the same objects the floor data holds.
                if (listCount == 0)
                {
                    if(currentCacheFloorData.Layers.Count == 1)
                    {
                        partDataWithDesiredMaterialDataMaterial = new BrxCachePartData();

                        // desiredMaterialForSingleLayer is cleared first, so a material found for
                        // an earlier ceiling cannot carry over when the lookup finds none.
                        desiredMaterialForSingleLayer = null;
                        BrxUtil.getElementMaterial(currentCeilingElement, false, false, ref desiredMaterialForSingleLayer);
                        var cacheLayer = currentCacheFloorData.Layers[0];
                        if (partDataWithDesiredMaterialDataMaterial != null && desiredMaterialForSingleLayer != null && cacheLayer != null)
                        {
                            partDataWithDesiredMaterialDataMaterial.MaterialByLayer = new BrxElementId(desiredMaterialForSingleLayer.Id);
                            partDataWithDesiredMaterialDataMaterial.Solid = currentCacheFloorData.Solid;
                            partDataWithDesiredMaterialDataMaterial.SolidWithoutSubstraction = currentCacheFloorData.SolidWithoutSubtractions;
                            partDataWithDesiredMaterialDataMaterial.Area = currentCeilingElement.GetMaterialArea(desiredMaterialForSingleLayer.Id, false);
                            partDataWithDesiredMaterialDataMaterial.Volume = currentCeilingElement.GetMaterialVolume(desiredMaterialForSingleLayer.Id);
                            cacheLayer.Parts.Add(partDataWithDesiredMaterialDataMaterial);
                        }
                    }

                }

                // As in the first method, ceilings skipped by an earlier continue do not advance
                // the progress bar.
                base.makeStep2();
            }

            #endregion

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidCeilingsGeometry done");
            return ResultStatus.kOk;
        }

        #endregion
    }
}
