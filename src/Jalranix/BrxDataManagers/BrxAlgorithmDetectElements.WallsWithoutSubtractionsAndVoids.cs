/*
 * Works out, for each wall, its geometry without subtractions (its uncut solid) and stores it in
 * cached wall data, both for the whole wall and for each part of each layer.
 * getWallsGeometryWithoutSubtractions reads each wall's BrxCacheWallData from the calculation
 * context data and changes those objects in place. It gives each layer part a solid in one of two
 * ways: from the part's own Revit Part geometry, or from the split layer solid that overlaps it by
 * the largest volume. For walls whose Part elements were already present, it then removes overlaps
 * between layers. Walls that end up with no usable result are collected and passed to
 * getVoidWallsGeometry, which creates Revit parts for them, regenerates the document and merges
 * each part's solid into the layer part data with the same material. Both methods advance progress
 * bar 2; the first method resets it and completes it after the second method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// get walls geometry without substractions
        /// </summary>
        /// <returns></returns>
        protected ResultStatus getWallsGeometryWithoutSubtractions(List<ElementId> wallList)
        {
            // Stays kOk unless some walls are flagged as errored; in that case the status returned
            // by getVoidWallsGeometry replaces it.
            ResultStatus lRes = ResultStatus.kOk;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsGeometryWithoutSubtractions");

            // The document and the calculation context data are read once for the whole batch;
            // every BrxCacheWallData used below comes from this context and is changed in place,
            // not copied.
            Document lDocument = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData lCCD = BrxBuildingBookManager.instance().CalculationContextData;
            //
            using (BrxElementIdArray lErroredList = new BrxElementIdArray())
            {
                // Both helpers are disposed when the method ends. lErroredList collects the ids of
                // walls whose geometry has to be rebuilt from Revit parts after the main loop.
                using (BrxElementIntersectionData lBrxElementIntersectionData = new BrxElementIntersectionData())
                {
                    // The bar is sized to the full wall count, but only walls that reach the end
                    // of the loop body call makeStep2. Walls skipped by the continue statements
                    // below do not advance it.
                    base.resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetWallGeometryWithoutSubstractions));
                    // store in this data the list of initial parts that were present in all of the walls before current job

                    lBrxElementIntersectionData.getPartIds(mInitialPartIdList);

                    // Walls are processed in list order. Each wall is handled on its own, apart
                    // from lBrxElementIntersectionData, which is shared across all walls.
                    foreach (ElementId lWallId in wallList)
                    {
                        // get wall element and wall data
                        Element lWallElement = BrxElementId.getElement(lWallId, lDocument);
                        // A wall id that no longer resolves to an element is skipped silently,
                        // without being flagged.
                        if (lWallElement == null) { continue; }

                        // The 'as' cast gives null when the cache holds something other than wall
                        // data, so those entries are skipped by the next check, just like missing
                        // ones.
                        BrxCacheWallData lwallData = lCCD.getElementCacheData(lWallId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
                        // The Computed flag lets a wall that was already processed in an earlier
                        // pass keep its results, so calling this method again does not redo or
                        // duplicate its parts.
                        if (lwallData == null || lwallData.Computed == true) { continue; } //if already computed, skip this wall

                        // calculate wall geometry without substractions, for current wall
                        lwallData.setSolidWithoutSubstractions(BrxBodyManager.instance().getSolid(lWallElement, 1));

                        // special case when the substraction is actually an invalid element (eg: invisible)
                        if (BrxUtilDb.isBigger(lwallData.SolidWithoutSubtractions.Volume, 0.0) &&
                            BrxUtilDb.isEqual(lwallData.Solid.Volume, 0.0))
                        {
                            // A positive uncut volume with a zero cut volume means the
                            // subtractions removed everything. For example, an uncut volume of 2.5
                            // with a cut volume of 0 flags the wall. The same wall can be added a
                            // second time by the check at the end of the loop.
                            lErroredList.add(lWallId);
                        }


                        //
                        // compute additional data
                        // compute and store geometry for each material: split wall geometry without substractions based on intersecting elements (eg. beams crossing walls)
                        //
                        var lSplittedSolids = new List<BrxSolid>();
                        // Set by the split call. When true, even real Part elements are matched
                        // through the split solids and not through their own geometry.
                        bool lHasScopeBox = false;
                        // Fills lSplittedSolids with the uncut wall geometry, divided where it
                        // meets intersecting elements. Those pieces are the candidates that the
                        // matching below hands out to parts.
                        splitWallLayerGeometryWithIntersectingElements(lWallElement, lwallData, lBrxElementIntersectionData, lSplittedSolids, ref lHasScopeBox);
                        //
                        int lParts_StatisticalValue_Count = 0; // = 0 if we didn't get any "part of wall which intersect an intersecting element", excepting full scopeboxes
                        //
                        // go through splitted layers (eg. concrete, wood)
                        // and fill the output
                        for (int lLayerID = 0; lLayerID < lwallData.Layers.Count; lLayerID++)
                        {
                            // Layers are indexed by position. A null slot stands for a removed
                            // layer and must be kept so that indices stay the same.
                            BrxCacheLayerData lLayer = lwallData.Layers[lLayerID];
                            if (lLayer == null) { continue; } // skip, layer has been destroyed

                            // Sweep layers are treated as excavation layers: their parts keep
                            // their own solid as the uncut solid and skip matching entirely.
                            bool lIsExcavationLayer = lLayer.TypeLayerData != null && lLayer.TypeLayerData.Type == BrxCacheTypeLayerData.EType.kSweep;

                            //
                            // go through splitted part geometries
                            // and fill the output
                            for (int lPartID = 0; lPartID < lLayer.Parts.Count; lPartID++)
                            {
                                // Every part cache entry in the layer is filled separately. Null
                                // entries are skipped.
                                BrxCachePartData lPartCachedData = lLayer.Parts[lPartID];
                                if (lPartCachedData == null) { continue; }

                                // Excavation parts never add to lParts_StatisticalValue_Count, so
                                // they do not stop a single-layer wall from being flagged at the
                                // end.
                                if (lIsExcavationLayer == true) // eg. sweep material, or split face
                                {
                                    // special treatment for wall cut 2 : leave solid as is
                                    if (lPartCachedData.Solid != null)
                                        lPartCachedData.SolidWithoutSubstraction = lPartCachedData.Solid.clone();
                                }
                                else
                                {
                                    // One part cache entry can hold several Part ids. Each id may
                                    // add one solid, and these are merged below into a single
                                    // uncut solid.
                                    for (int lPartIdIDX = 0; lPartIdIDX < lPartCachedData.PartIds.Count; lPartIdIDX++)
                                    {
                                        // find corresponding intersection geometry and set it in cached data
                                        Part lPart = lPartCachedData.PartIds.getElementAt(lPartIdIDX) as Part;
                                        // Left null when no geometry is found for this id, which
                                        // makes the validity check below skip it.
                                        BrxSolid lSolid;

                                        // A real Part with no scope box uses its own geometry. An
                                        // excluded Part adds nothing here, which leaves the entry
                                        // to the fallback after this loop.
                                        if (lPart != null && !lHasScopeBox)
                                        {
                                            // get part geometry
                                            // if part is excluded, it has dissapeared from intersections (eg. a rebar) and so can not be computed there => compute with Part.ExcludedElementsInPart
                                            if (lPart.Excluded == true)
                                                continue;
                                            //
                                            lSolid = BrxBodyManager.instance().getSolid(lPart, 1);
                                        }
                                        else
                                        {
                                            // get corresponding geometry (looking for intersection)
                                            lSolid = null;
                                            // Keeps the split solid with the largest intersection
                                            // volume; despite its name, lGeometryMatchingSurface
                                            // holds a volume. For example, intersection volumes of
                                            // 0.4 with piece 0 and 1.1 with piece 2 select piece
                                            // 2.
                                            int lGeometryMatchingIndex = -1;
                                            double lGeometryMatchingSurface = 0.0;
                                            // This search runs over whatever split solids are
                                            // still in the list, so the order of parts and ids
                                            // decides which pieces are still available to each
                                            // one.
                                            for (int lSplittedLayerIDX = 0; lSplittedLayerIDX < lSplittedSolids.Count; lSplittedLayerIDX++)
                                            {
                                                BrxSolid lSplittedLayerSolid = lSplittedSolids[lSplittedLayerIDX];
                                                if (lSplittedLayerSolid == null) { continue; }
                                                // Intersects against the part's cut solid only to
                                                // measure the overlap. The solid finally assigned is
                                                // the whole split piece, not this intersection.
                                                BrxSolid lIntersectSolid = lSplittedLayerSolid.boolOper(lPartCachedData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                                if (BrxSolid.isValid(lIntersectSolid))
                                                {
                                                    // The first valid overlap is always taken. Later
                                                    // ones replace it only if their volume is strictly
                                                    // larger, so on a tie the earlier piece wins.
                                                    if (lGeometryMatchingIndex < 0 || lGeometryMatchingSurface < lIntersectSolid.Volume)
                                                    {
                                                        lGeometryMatchingSurface = lIntersectSolid.Volume;
                                                        lGeometryMatchingIndex = lSplittedLayerIDX;
                                                    }
                                                }
                                            }
                                            //if there were no matching geometry, this maybe means that the element is outside of wall geometry. We can't do anything here so we keep solids without substractions undefined - this will be taken into account at output
                                            if (lGeometryMatchingIndex >= 0)
                                            {
                                                // The matched piece is taken whole, and removing it
                                                // from the list means each split piece goes to at
                                                // most one part id.
                                                lSolid = lSplittedSolids[lGeometryMatchingIndex];
                                                lSplittedSolids.RemoveAt(lGeometryMatchingIndex);
                                            }
                                        }
                                        //
                                        if (BrxSolid.isValid(lSolid))
                                        {
                                            // Only the first solid set on an entry counts toward
                                            // lParts_StatisticalValue_Count. The count is
                                            // therefore per part cache entry, not per Part id.
                                            if (lPartCachedData.SolidWithoutSubstraction == null)
                                            {
                                                lPartCachedData.SolidWithoutSubstraction = lSolid;
                                                lParts_StatisticalValue_Count++;
                                            }
                                            else
                                            {
                                                // several geometries found for this part
                                                BrxSolid lFinalSolid = lPartCachedData.SolidWithoutSubstraction.boolOper(lSolid, BrxBoolOperType.kBoolOperUnite);
                                                // If the union fails, the earlier solid is kept
                                                // unchanged. setSolid writes into the existing solid
                                                // object instead of swapping in a new reference.
                                                if (BrxSolid.isValid(lFinalSolid))
                                                    lPartCachedData.SolidWithoutSubstraction.setSolid(lFinalSolid.getSolid());
                                            }
                                        }
                                    }

                                    //
                                    // at the end, for each part, if we didn't find any part of the splitted layer geometries which matched, fake it with the initial part solid (cf case WGD4_019 "DO2.1.2 Wall With intersecting Element - All the elements are excluded")
                                    if (!BrxSolid.isValid(lPartCachedData.SolidWithoutSubstraction))
                                        lPartCachedData.SolidWithoutSubstraction = lPartCachedData.Solid != null ? lPartCachedData.Solid.clone() : null;

                                    //
                                    // pre - process : use the kludge (Part.ExcludedElementsInPart)
                                    // => exclude excluded elements from part geometry (eg. rebars)
                                    if (BrxSolid.isValid(lPartCachedData.SolidOfExcludedPart) && BrxSolid.isValid(lPartCachedData.SolidWithoutSubstraction))
                                    {
                                        // The solid of excluded elements (for example rebars) is
                                        // subtracted in place. If the result is invalid, the solid
                                        // is left as it was before this step.
                                        BrxSolid lFinalSolid = lPartCachedData.SolidWithoutSubstraction.boolOper(lPartCachedData.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                        //this is to follow the exact V7 algorithm, if some completely weird data would have come we would have lost everything - so we keep input solid, not the valid check.
                                        if (BrxSolid.isValid(lFinalSolid))
                                            lPartCachedData.SolidWithoutSubstraction.setSolid(lFinalSolid.getSolid());
                                    }
                                }
                            }
                        }

                        //
                        // post - process : particular treatments that require 1st-pass processed data
                        if (lwallData.OriginalWithParts)
                        {
                            //subtract openings from every layer, as they may not be cut by them
                            // (this subtracted only windows cut with the wall - this may happend rarely as windows typically have a sill thickness).
                            for (int lLayerID = 0; lLayerID < lwallData.Layers.Count; lLayerID++)
                            {
                                // This pass only runs for walls that already had Part elements. It
                                // removes other layers' material from each part's uncut solid,
                                // since openings or neighbouring layers may overlap it.
                                BrxCacheLayerData lLayer = lwallData.Layers[lLayerID];
                                if (lLayer != null)
                                {
                                    //for all other layers, loop on parts in this layer
                                    for (int lPartID = 0; lPartID < lLayer.Parts.Count; lPartID++)
                                    {
                                        // Parts with no uncut solid are left out, both as targets
                                        // here and in the two passes that follow.
                                        BrxCachePartData lPart = lLayer.Parts[lPartID];
                                        if (lPart != null && lPart.SolidWithoutSubstraction != null)
                                        {
                                            //check this part with each other layer
                                            for (int lOtherLayerID = 0; lOtherLayerID < lwallData.Layers.Count; lOtherLayerID++)
                                            {
                                                // A part is never subtracted from its own layer;
                                                // only parts in other layers reduce it.
                                                if (lLayerID != lOtherLayerID && lPart.SolidWithoutSubstraction != null)
                                                {
                                                    // Every other layer is used, whether it comes before
                                                    // or after the current one, so overlapping layers
                                                    // cut into each other in both directions.
                                                    BrxCacheLayerData lOtherLayer = lwallData.Layers[lOtherLayerID];
                                                    if (lOtherLayer != null)
                                                    {
                                                        for (int lOtherLayerPartID = 0; lOtherLayerPartID < lOtherLayer.Parts.Count; lOtherLayerPartID++)
                                                        {
                                                            // Each part in the other layer takes away its cut
                                                            // solid. If that part has no cut solid, its
                                                            // excluded-elements solid is used instead.
                                                            BrxCachePartData lOtherLayerPart = lOtherLayer.Parts[lOtherLayerPartID];
                                                            if (lOtherLayerPart != null)
                                                            {
                                                                //we have found an object in another layher, we need to subtract it from wall
                                                                if (lOtherLayerPart.Solid != null)
                                                                {
                                                                    // The result replaces the reference directly, with
                                                                    // no validity check, unlike the merges in the first
                                                                    // pass.
                                                                    lPart.SolidWithoutSubstraction = lPart.SolidWithoutSubstraction.boolOper(lOtherLayerPart.Solid, BrxBoolOperType.kBoolOperSubtract);
                                                                }
                                                                else if (lOtherLayerPart.SolidOfExcludedPart != null)
                                                                {
                                                                    //special case of 'excluded elements' eg. rebars
                                                                    lPart.SolidWithoutSubstraction = lPart.SolidWithoutSubstraction.boolOper(lOtherLayerPart.SolidOfExcludedPart, BrxBoolOperType.kBoolOperSubtract);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                            //add the part's own solid back
                                            if (lPart.SolidWithoutSubstraction != null && lPart.Solid != null)
                                            {
                                                // Uniting the part's own cut solid back makes sure
                                                // that subtracting other layers never takes away
                                                // material that really belongs to this part. For
                                                // example, an uncut block spanning 0 to 20 cm, minus
                                                // another layer at 10 to 20 cm, becomes 0 to 10 cm,
                                                // and then the part's own solid is added back.
                                                lPart.SolidWithoutSubstraction = lPart.SolidWithoutSubstraction.boolOper(lPart.Solid, BrxBoolOperType.kBoolOperUnite);
                                            }
                                        }
                                    }
                                }
                            }

                            //WGD4-042
                            // remove distinct bodies that do not intersect the part's own solid
                            for (int lLayer_ID = 0; lLayer_ID < lwallData.Layers.Count; lLayer_ID++)
                            {
                                // Next, the uncut solid is split into separate bodies, and every
                                // body that does not touch the part's own cut solid is removed.
                                BrxCacheLayerData lSubtractToLayer = lwallData.Layers[lLayer_ID];
                                if (lSubtractToLayer != null)
                                {
                                    for (int lPart_ID = 0; lPart_ID < lSubtractToLayer.Parts.Count; lPart_ID++)
                                    {
                                        BrxCachePartData lPart = lSubtractToLayer.Parts[lPart_ID];
                                        if (lPart != null && lPart.SolidWithoutSubstraction != null && lPart.Solid != null)
                                        {
                                            using (var lSplittedRes = new BrxArray())
                                            {
                                                // The split bodies live in lSplittedRes, which is
                                                // disposed when each part has been handled.
                                                lPart.SolidWithoutSubstraction.splitInDistinctBodyArray(lSplittedRes);
                                                //
                                                if (lSplittedRes.size() < 2)
                                                    continue;
                                                //
                                                for (int i = 0; i < lSplittedRes.size(); i++)
                                                {
                                                    // A solid that is a single body (fewer than two
                                                    // bodies) is kept as it is. When there are several,
                                                    // each body is tested against the part's cut solid.
                                                    BrxSolid lSplittedBrxRes = lSplittedRes.getAt(i) as BrxSolid;
                                                    //
                                                    BrxSolid lIntersectSolid = lPart.Solid.boolOper(lSplittedBrxRes, BrxBoolOperType.kBoolOperIntersect);
                                                    // A body with no valid overlap with the cut solid is
                                                    // subtracted. For example, with three bodies of
                                                    // which only one touches the cut solid, two are
                                                    // removed.
                                                    var lRes2 = BrxSolid.isValid(lIntersectSolid);
                                                    if (lRes2 == false)
                                                    {
                                                        lPart.SolidWithoutSubstraction = lPart.SolidWithoutSubstraction.boolOper(lSplittedBrxRes, BrxBoolOperType.kBoolOperSubtract);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            //WGD4-042
                            for (int lLayer_ID = 0; lLayer_ID < lwallData.Layers.Count; lLayer_ID++)
                            {
                                // Overlaps between layers are settled in index order: each layer
                                // loses anything it shares with the uncut solids of all layers
                                // with a higher index.
                                BrxCacheLayerData lSubtractToLayer = lwallData.Layers[lLayer_ID];
                                if (lSubtractToLayer != null)
                                {
                                    // Starting at lLayer_ID + 1 means that, with three layers,
                                    // layer 0 loses what it shares with layers 1 and 2, layer 1
                                    // loses what it shares with layer 2, and layer 2 is left
                                    // unchanged. Each shared region therefore stays only with the
                                    // higher-indexed layer.
                                    for (int lSourceLayer_ID = lLayer_ID + 1; lSourceLayer_ID < lwallData.Layers.Count; lSourceLayer_ID++)
                                    {
                                        BrxCacheLayerData lSubtractSourceLayer = lwallData.Layers[lSourceLayer_ID];
                                        if (lSubtractSourceLayer != null)
                                        {
                                            for (int lPart_ID = 0; lPart_ID < lSubtractToLayer.Parts.Count; lPart_ID++)
                                            {
                                                BrxCachePartData lPart = lSubtractToLayer.Parts[lPart_ID];
                                                // The targets are the parts of the lower layer, so
                                                // any layer can be reduced only by layers after it.
                                                if (lPart != null && lPart.SolidWithoutSubstraction != null)
                                                {
                                                    for (int lSourcePart_ID = 0; lSourcePart_ID < lSubtractSourceLayer.Parts.Count; lSourcePart_ID++)
                                                    {
                                                        BrxCachePartData lSourcePart = lSubtractSourceLayer.Parts[lSourcePart_ID];
                                                        if (lSourcePart != null && lSourcePart.SolidWithoutSubstraction != null)
                                                        {
                                                            // The source part's solid is read before that source
                                                            // layer is itself reduced, because higher-indexed
                                                            // layers are handled later in the outer loop.
                                                            lPart.SolidWithoutSubstraction = lPart.SolidWithoutSubstraction.boolOper(lSourcePart.SolidWithoutSubstraction, BrxBoolOperType.kBoolOperSubtract);
                                                        }
                                                    }

                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }

                        // add the element to the error list if it is a one-layer wall without any matched part geometry
                        if (lParts_StatisticalValue_Count == 0 && lwallData.Layers.Count == 1)
                        {
                            // Only single-layer walls are flagged for having no matched part
                            // geometry. A multi-layer wall with a count of zero keeps whatever the
                            // pass above left it with.
                            lErroredList.add(lWallId);
                        }

                        // The progress step happens once per wall that reaches this point, whether
                        // or not it was flagged.
                        base.makeStep2();
                    }

                    // compute the geometry of the errored walls from their parts
                    if (lErroredList.Count > 0)
                    {
                        // The id array is converted to a List because getVoidWallsGeometry takes a
                        // List of ids.
                        var lErroredAsCollection = new List<ElementId>();
                        lErroredList.convertToElementIdList(lErroredAsCollection);
                        // Flagged walls get their parts created and their layer part data rebuilt
                        // from those parts. The status this returns replaces lRes.
                        lRes = getVoidWallsGeometry(lErroredAsCollection);
                    }

                    // Completed after the errored walls have been handled, because
                    // getVoidWallsGeometry also advances this same bar.
                    base.completeProgressBar2();

                    // This log line pairs with the entry line above, so a missing "done" shows the
                    // method stopped early.
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsGeometryWithoutSubtractions done");
                }
            }

            // kOk unless errored walls were processed, in which case it is the status from
            // getVoidWallsGeometry.
            return lRes;
        }

        /// <summary>
        /// getVoidWallsGeometry - called to compute walls without openings
        /// </summary>
        /// <returns></returns>
        protected ResultStatus getVoidWallsGeometry(List<ElementId> wallList)
        {
            // Every early exit below returns its own status. Once the loop has started, the result
            // is always kOk.
            ResultStatus lRes = ResultStatus.kOk;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidWallsGeometry");

            // Unlike the first method, this one checks that the document exists before doing
            // anything with it.
            Document lDocument = BrxContext.currentContext().document();
            if (lDocument == null)
            { return ResultStatus.kError; }

            // A null list is an error. An empty list instead returns kTransactionAborted, not kOk,
            // so callers can tell that nothing was attempted.
            if (wallList == null)
            {
                return ResultStatus.kError;
            }

            if (wallList.Count == 0)
            {
                return ResultStatus.kTransactionAborted;
            }

            // create parts for the walls
            if (!PartUtils.AreElementsValidForCreateParts(lDocument, wallList))
            { return ResultStatus.kOk; }

            BrxLogManager.instance().WriteLine("create parts for " + wallList.Count + " walls;");

            // The validity check just before this covers the whole list: if it fails, no wall is
            // processed and kOk is returned. The regenerate after creating the parts is needed so
            // that their geometry and material data can be read in the loop below.
            PartUtils.CreateParts(lDocument, wallList);
            BrxUtil.documentRegenerate(null);

            BrxLogManager.instance().WriteLine("getVoidWallsGeometry; iterate " + wallList.Count + " walls");

            // These variables are declared outside the loop and reused for every wall and part.
            // lLayerIndex is reset before each part is looked up.
            BrxCachePartData lPartData = null;
            BrxCacheLayerData lLayerData = null;
            Material lMaterial = null;
            Material lWallMaterial = null;

            int lLayerIndex = -1;
            //
            foreach (ElementId lWallId in wallList)
            {
                if (lWallId == null)
                {
                    continue;
                }

                // Unlike the first method, the element is fetched without passing the document
                // explicitly.
                Element pWallGeom = BrxElementId.getElement(lWallId);

                if (pWallGeom == null)
                {
                    continue;
                }

                // The wall cache data comes from the wall element itself here, not from the
                // calculation context data used by the first method.
                BrxCacheWallData lwallData = BrxCacheWallData.getCacheWallData(pWallGeom, true);

                if (lwallData == null)
                {
                    continue;
                }

                // foreach wall, get parts ids and material by layers (not subelements)
                if (PartUtils.HasAssociatedParts(lDocument, lWallId))
                {
                    // With both flags set to true, parts that have their own child parts are
                    // included along with all of those children, so nested parts also reach the
                    // material matching below.
                    ICollection<ElementId> lAssociatedParts = PartUtils.GetAssociatedParts(lDocument, lWallId, true, true);

                    // Counts only parts that were mapped to a layer and stored. If it stays at
                    // zero, the single-layer fallback below is used.
                    int lPartFountCount = 0;

                    if (lAssociatedParts != null)
                    {
                        foreach (ElementId lAssociatedPartId in lAssociatedParts)
                        {
                            if (lAssociatedPartId == null)
                            {
                                continue;
                            }

                            // Ids that do not resolve to a Part element are skipped and not
                            // counted.
                            Part lPart = BrxElementId.getElement(lAssociatedPartId) as Part;
                            if (lPart == null)
                            { continue; }

                            // get the material
                            BrxUtil.getElementMaterial(lPart, false, false, ref lMaterial);

                            // A part with no material cannot be mapped to a layer, so it is
                            // skipped.
                            if (lMaterial == null)
                            {
                                continue;
                            }

                            //
                            lLayerIndex = -1;
                            ResultStatus lResult;
                            // For an in-place wall, only a single-layer wall maps parts, always to
                            // layer 0. A multi-layer in-place wall maps none of its parts.
                            if (lwallData.IsInPlace)
                            {
                                if (lwallData.Layers.Count == 1)
                                {
                                    lLayerIndex = 0;
                                    lResult = ResultStatus.kFound;
                                }
                                else
                                {
                                    lResult = ResultStatus.kNotFound;
                                }
                            }
                            else
                            {
                                // Other walls find the layer whose material matches the part's
                                // material. Any status other than kFound skips the part.
                                lResult = lwallData.findLayerByMaterial(lMaterial.Id, ref lLayerIndex);
                            }
                            if (lResult != ResultStatus.kFound)
                            {
                                continue;
                            }

                            // The index from the lookup is used directly. A null layer slot skips
                            // the part.
                            lLayerData = lwallData.Layers[lLayerIndex];
                            if (lLayerData == null)
                                continue;

                            //look for a part with the same material
                            BrxCachePartData lBrxCachePartData = null;
                            // Looks for an existing part entry in this layer with the same
                            // material, so that several Parts of one material merge into one
                            // entry.
                            if (lLayerData.Parts.Count > 0)
                            {
                                //
                                for (int i = 0; i < lLayerData.Parts.Count; i++)
                                {
                                    // The loop stops at the first entry whose material matches,
                                    // keeping it in lBrxCachePartData. Every entry that does not
                                    // match resets the variable to null, so if nothing matches it
                                    // ends up null.
                                    lBrxCachePartData = lLayerData.Parts[i];
                                    if (lBrxCachePartData == null) { continue; }

                                    BrxElementId lMaterialElementId = lBrxCachePartData.MaterialByLayer;
                                    if (lMaterialElementId != null && lMaterialElementId.CompareTo(lMaterial) == 0)
                                    { break; }

                                    lBrxCachePartData = null;
                                }

                                if (lBrxCachePartData != null)
                                {
                                    // An entry with no valid uncut solid simply takes this Part's
                                    // solid. Otherwise the two solids are united.
                                    if (!BrxSolid.isValid(lBrxCachePartData.SolidWithoutSubstraction))
                                    {
                                        lBrxCachePartData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(lPart);
                                    }
                                    else
                                    {
                                        BrxSolid lSolid2 = BrxBodyManager.instance().getSolid(lPart);
                                        //
                                        if (BrxSolid.isValid(lSolid2))
                                        {
                                            BrxSolid lUnion = lBrxCachePartData.SolidWithoutSubstraction.boolOper(lSolid2, BrxBoolOperType.kBoolOperUnite);
                                            // The union is kept only when it is valid. If it is
                                            // not, the earlier solid stays and this Part's
                                            // geometry is dropped.
                                            if (BrxSolid.isValid(lUnion))
                                                lBrxCachePartData.SolidWithoutSubstraction = lUnion;
                                        }
                                    }
                                }
                            }

                            //if still not found a matching part to merge, use part as is
                            if (lBrxCachePartData == null)
                            {
                                //create a new part
                                lBrxCachePartData = new BrxCachePartData();
                                // A new entry is created when no entry with the same material
                                // exists. Its material comes from the layer's type data, not from
                                // the Part.
                                lBrxCachePartData.PartIds.add(lPart);
                                lBrxCachePartData.MaterialByLayer = new BrxElementId(lLayerData.TypeLayerData.MaterialId.ElementId);
                                lBrxCachePartData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(lPart);
                                lBrxCachePartData.IsExcluded = lPart.Excluded;

                                // Area and volume are the wall's totals for this material, not
                                // values measured on this single Part.
                                lBrxCachePartData.Area = pWallGeom.GetMaterialArea(lMaterial.Id, false);
                                lBrxCachePartData.Volume = pWallGeom.GetMaterialVolume(lMaterial.Id);

                                // Adding the new entry means later Parts with the same material
                                // will find it and merge into it.
                                lLayerData.Parts.Add(lBrxCachePartData);
                            }

                            // Counts both merged and newly created parts.
                            ++lPartFountCount;
                        }
                    }

                    // treat the case when the parts have been not created yet for this wall
                    if (lPartFountCount == 0)
                    {
                        // treat the single layer special case
                        if (lwallData.Layers.Count == 1)
                        {
                            // With no parts stored, a single-layer wall gets one entry built from
                            // the wall's own cut and uncut solids and its material. Multi-layer
                            // walls get nothing in this case.
                            lPartData = new BrxCachePartData();
                            lWallMaterial = null;
                            BrxUtil.getElementMaterial(pWallGeom, false, false, ref lWallMaterial);
                            //
                            lLayerData = lwallData.Layers[0];
                            // lPartData was created just above, so only the wall material and
                            // layer 0 can make this check fail. If either is missing, nothing is
                            // added.
                            if (lPartData != null && lWallMaterial != null && lLayerData != null)
                            {
                                lPartData.MaterialByLayer = new BrxElementId(lWallMaterial.Id);
                                lPartData.Solid = lwallData.Solid;
                                lPartData.SolidWithoutSubstraction = lwallData.SolidWithoutSubtractions;
                                lPartData.Area = pWallGeom.GetMaterialArea(lWallMaterial.Id, false);
                                lPartData.Volume = pWallGeom.GetMaterialVolume(lWallMaterial.Id);
                                lLayerData.Parts.Add(lPartData);
                            }
                        }
                    }
                    // Only walls that have associated parts advance the progress bar. Walls
                    // without parts, and walls skipped earlier, do not.
                    base.makeStep2();
                }
            }

            // This log line closes the pair opened when the method started.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidWallsGeometry done");

            // Always kOk here, because no step inside the loop changes the result.
            return lRes;
        }
    }
}
