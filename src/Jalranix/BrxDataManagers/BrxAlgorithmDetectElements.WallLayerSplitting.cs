/*
 * Builds the solid pieces of a wall's layers and splits them where slicing curves, crossing
 * elements and crossing walls pass through the wall. It also gathers merged parts that were made
 * from several original elements. splitWallLayerGeometryWithIntersectingElements fills the
 * caller's list with the solids of each cached layer's part elements, then cuts that list in
 * place. It cuts first with the cached slicing curves, then through splitWallSolidsWithElement
 * with each crossing element and wall that is at least as tall as the wall. Both cutting steps
 * replace a cut solid by its valid pieces at the end of the list and set the caller's split flag.
 * getSweepSolidWithoutSubtractions provides the united solid that sweep layers use in place of
 * each part's own solid, and collectMultiElementPartsFromElement filters an element's merged parts
 * by the selection method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
                
        /// <summary>
        /// Returns kInvalidInput for a null cache, list or intersection data, a non-Wall element, a
        /// wall with no bounding box in mView, or a location that is not a curve; otherwise it
        /// returns kOk, including when no layer solid was found. The wall checks run after the list
        /// is filled, so on those failures the list holds unsliced solids. bSplitHasOccured is only
        /// ever set to true, so the caller must initialise it.
        /// </summary>
        protected ResultStatus splitWallLayerGeometryWithIntersectingElements(
            Element elemWall,
            BrxCacheWallData cacheWallData,
            BrxElementIntersectionData elementIntersectionData,
            List<BrxSolid> layerSolids,
            ref Boolean bSplitHasOccured)
        {
            Document doc = BrxContext.currentContext().document();

            if (cacheWallData == null)
                return ResultStatus.kInvalidInput;
            if (layerSolids == null)
                return ResultStatus.kInvalidInput;
            if (elementIntersectionData == null)
                return ResultStatus.kInvalidInput;

            // Cleared after the null checks, so anything the caller left in the list is discarded
            // and the result holds only this wall's solids.
            layerSolids.Clear();
            BrxSolid intersectSolid = null;

            // One box is reused for every part that has no element and is reset before each use;
            // the using block disposes it at the end.
            using (BrxBoundingBoxXYZ bbox = new BrxBoundingBoxXYZ())
            {
                // Pads the part box by 0.003 internal units on each side so that candidates merely
                // touching it still pass the box test, e.g. min (0,0,0) and max (1,1,3) become
                // (-0.003,-0.003,-0.003) and (1.003,1.003,3.003).
                XYZ tolerance = new XYZ(0.003, 0.003, 0.003);
                // Collect all the solids for the parts and add them to the vector

                for (int q = 0; q < cacheWallData.Layers.Count; q++)
                {
                    BrxCacheLayerData pCacheLayerData = cacheWallData.Layers[q];
                    if (pCacheLayerData == null)
                    {
                        continue;
                    }
                    // If it is an independent sweep layer, add the solid to subtract so that the next slice does not try to cut just the layer, but the layer without the independent sweeps.
                    intersectSolid = null;
                    // intersectSolid is reset per layer so that a previous sweep layer's union
                    // never leaks into this layer; for sweep layers it receives the union of the
                    // layer's part solids.
                    if (pCacheLayerData.TypeLayerData != null && pCacheLayerData.TypeLayerData.Type == BrxCacheTypeLayerData.EType.kSweep)
                        getSweepSolidWithoutSubtractions(cacheWallData, pCacheLayerData, ref intersectSolid);
                    for (int j = 0; j < pCacheLayerData.Parts.Count; j++)
                    {
                        BrxCachePartData pCachePartData = pCacheLayerData.Parts[j];
                        if (pCachePartData == null)
                        {
                            continue;
                        }
                        int es;
                        for (es = 0; es < pCachePartData.PartIds.Count; es++)
                        {
                            Element el;
                            BrxSolid bodyI = null;
                            // When the stored id gives no element, the part is matched to an
                            // element of the intersection data by geometry below.
                            el = pCachePartData.PartIds.getElementAt(es);
                            if (el == null)
                            {
                                if (BrxSolid.isValid(pCachePartData.Solid))
                                {
                                    bbox.reset();
                                    bbox.add(pCachePartData.Solid.BoundingBox.Min - tolerance);
                                    bbox.add(pCachePartData.Solid.BoundingBox.Max + tolerance);
                                    // mSolidList is indexed in step with mPartIds, so it must be
                                    // at least as long as that array.
                                    for (int i = 0; i < elementIntersectionData.mPartIds.Count; i++)
                                    {
                                        Element newElem = elementIntersectionData.mPartIds.getElementAt(i);                                       
                                        if (newElem != null)
                                        {
                                            BrxSolidConst solid;
                                            // Solids are fetched lazily and written back into the
                                            // intersection data, so later parts and later walls
                                            // reuse them instead of querying the body manager
                                            // again.
                                            solid = elementIntersectionData.mSolidList[i];
                                            if (solid == null)
                                            {
                                                solid = BrxBodyManager.instance().getSolidConst(newElem, 0);
                                                if (solid == null)
                                                    continue;
                                                elementIntersectionData.mSolidList[i] = solid;
                                            }
                                            // The cheap box overlap test guards the costly boolean
                                            // intersection.
                                            if (bbox.intersect(solid.BoundingBox))
                                            {
                                                bodyI = solid.boolOper(pCachePartData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                                if (bodyI != null)
                                                {
                                                    // The intersection has the part's full volume only
                                                    // when the candidate contains the whole part, e.g. a
                                                    // part of 2.0 intersected to 2.0 matches, while 1.4
                                                    // keeps the search going; the first match wins.
                                                    if (BrxUtilDb.compare(pCachePartData.Solid.Volume, bodyI.Volume) == CompareStatus.kEquals)               
                                                    {
                                                        el = newElem;
                                                        break;
                    
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // A part that still has no element contributes no solid.
                                if (el == null)
                                    continue;
                            }

                            BrxSolid solid00;
                            // In a sweep layer every part element adds the same united solid
                            // instead of its own.
                            if (pCacheLayerData.TypeLayerData != null && pCacheLayerData.TypeLayerData.Type == BrxCacheTypeLayerData.EType.kSweep && BrxSolid.isValid(intersectSolid)) {
                                solid00 = intersectSolid;
                            }
                            else {
                                solid00 = BrxBodyManager.instance().getSolid(el, 1);
                            }

                            if (BrxSolid.isValid(solid00)) {
                                layerSolids.Add(solid00);
                            }
                        }
                    }
                }
                // An empty list ends the method with kOk before any wall checks, leaving
                // bSplitHasOccured untouched.
                if (layerSolids.Count == 0) {
                    // No solids, probably an independent sweep, so we can quit
                    return ResultStatus.kOk;
                }

                // Slice the solids with the different elements.
                if (!(elemWall is Wall))
                    return ResultStatus.kInvalidInput;
                Wall wall = (Wall)elemWall;
                BoundingBoxXYZ wbb = elemWall.get_BoundingBox(mView);
                if (wbb == null)
                    return ResultStatus.kInvalidInput;
                // The wall's vertical extent in mView is the threshold for which crossing elements
                // and walls may cut, e.g. a wall from 0 to 3 gives 3.
                double currentblocHeight = wbb.Max.Z - wbb.Min.Z;

                LocationCurve wallLocationCurve = elemWall.Location as LocationCurve;
                // If the location is not a LocationCurve, exit.
                if (wallLocationCurve == null)
                    return ResultStatus.kInvalidInput;
                Curve wallcurve = wallLocationCurve.Curve;
                if (wallcurve == null)
                    return ResultStatus.kInvalidInput;

                // The curves are enumerated as objects and cast to Curve; each curve is applied to
                // every piece present when that curve's pass starts.
                if (cacheWallData.SliceingCurves != null && cacheWallData.SliceingCurves.Size > 0) {
                    foreach (object o in cacheWallData.SliceingCurves) {
                        Curve curve = (Curve)o;
                        if (curve == null)
                            continue;
                        // Cut the solids using the line segment and replace the solid in the list;
                        int i = 0;
                        // Pieces appended during a pass are not revisited in that pass, because
                        // the loop runs a fixed count of times. For example, with [A, B]: at n=0,
                        // A splits into A1 and A2, giving [B, A1, A2] with i still 0; at n=1, B is
                        // not cut and i becomes 1.
                        int solidCount = layerSolids.Count;
                        for (int n = 0; n < solidCount; n++) {
                            BrxSolid solid004 = layerSolids[i];
                            if (solid004 == null)
                                continue;
                            BrxSolid solidCutPositive00 = null;
                            BrxSolid solidCutNegative00 = null;
                            // The curve is swept along the Z axis to cut; a solid is replaced only
                            // when the call succeeds and yields at least one valid piece.
                            if (solid004.slice(curve, XYZ.BasisZ, true, ref solidCutPositive00, ref solidCutNegative00) == ResultStatus.kOk) {
                                if (BrxSolid.isValid(solidCutPositive00) || BrxSolid.isValid(solidCutNegative00)) {
                                    layerSolids.RemoveAt(i);
                                    if (BrxSolid.isValid(solidCutPositive00)) {
                                        layerSolids.Add(solidCutPositive00);
                                    }
                                    if (BrxSolid.isValid(solidCutNegative00)) {
                                        layerSolids.Add(solidCutNegative00);
                                    }
                                    bSplitHasOccured = true;
                                    // i is not advanced because RemoveAt shifted the next
                                    // unvisited solid into position i.
                                    continue;
                                }
                            }
                            // An uncut solid stays in place, so the index moves past it.
                            i++;
                        }     
                    }
                }

                if (cacheWallData.IntersectingElements != null && cacheWallData.IntersectingElements.Count > 0)
                {
                    // Only logging; the same condition is tested again for the actual work.
                    BrxLogManager.instance().WriteLine("splitWallLayerGeometryWithIntersectingElements for wall=" + elemWall.Id.IntegerValue);
                }
                if (cacheWallData.IntersectingElements != null && cacheWallData.IntersectingElements.Count > 0) {
                    int ees;
                    for (ees = 0; ees < cacheWallData.IntersectingElements.Size; ees++) {
                        Element elem006 = cacheWallData.IntersectingElements.getElementAt(ees);
                        if (elem006 == null)
                            continue;
                        BoundingBoxXYZ bb = elem006.get_BoundingBox(mView);
                        if (bb == null)
                            continue;
                        double blocHeight = bb.Max.Z - bb.Min.Z;
                        // Elements shorter than the wall are ignored and equal or taller ones
                        // pass, e.g. with a wall of 3.0 a column of 2.5 is skipped and one of 3.0
                        // is kept.
                        if (blocHeight < currentblocHeight)
                            continue;
                        // Without a valid unsubtracted wall solid, no intersecting element cuts
                        // anything.
                        if (BrxSolid.isValid(cacheWallData.SolidWithoutSubtractions)) {
                            BrxSolidConst newSolid = BrxBodyManager.instance().getSolidConst(elem006, 0);
                            if (BrxSolidConst.isValid(newSolid)) {
                                // The overlap is measured against the wall's solid without
                                // subtractions rather than against the current layer pieces.
                                BrxSolid bodyI = newSolid.boolOper(cacheWallData.SolidWithoutSubtractions, BrxBoolOperType.kBoolOperIntersect);

                                // If the new element has an intersection, perform the cut
                                if (BrxSolid.isValid(bodyI)) {
                                    using (BrxCurveVectorBox box = new BrxCurveVectorBox())
                                    {
                                        // bb2 is the same object as box seen through its base
                                        // type, so add and Depth act on the box initialised from
                                        // the wall curve and the Z axis.
                                        BrxBoundingBoxXYZ bb2 = box;
                                        box.init(wallcurve, XYZ.BasisZ);
                                        bb2.add(bodyI);
                                        // T-section, only cuttings elements within wall, because level 0 is still in a different building                        
                                        if (bb2.Depth >= wall.Width) {
                                            // The returned status is not checked; a failure simply
                                            // leaves the list as it was.
                                            splitWallSolidsWithElement(elem006, wall, wallcurve, layerSolids, ref bSplitHasOccured);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Crossing walls face only the height test, with no overlap or depth test, before
                // they cut.
                if ((cacheWallData.IntersectingWalls != null) && (cacheWallData.IntersectingWalls.Count > 0)) {
                    foreach (BrxCacheCuttingWallData iCuttingWall in cacheWallData.IntersectingWalls) {
                        Element cuttingElement = iCuttingWall.CuttingWallId.getElement();
                        if (cuttingElement != null) {
                            BoundingBoxXYZ bb = cuttingElement.get_BoundingBox(mView);
                            if (bb != null) {
                                double blocHeight = bb.Max.Z - bb.Min.Z;
                                if (!(blocHeight < currentblocHeight))
                                    splitWallSolidsWithElement(cuttingElement, wall, wallcurve, layerSolids, ref bSplitHasOccured);
                            }
                        }
                    }
                }

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Builds one cutting curve from elem and slices every current piece with it, in the same
        /// in-place way as the slicing-curve step. It returns kInvalidInput and leaves the list
        /// unchanged when no cutting curve can be built.
        /// </summary>
        protected ResultStatus splitWallSolidsWithElement(Element elem, Wall wall, Curve wallLocationCurve, List<BrxSolid> layerSolids, ref Boolean bSplitHasOccured)
        {
            using (BrxLogWriter logger = new BrxLogWriter("splitWallSolidsWithElement" + " ElementId = " + elem.Id.ToString()))
            {
                Curve cutPlaneCurve = null;
                var pointElem = elem.Location as LocationPoint;
                if (pointElem != null)
                {
                    // A point-based element is reduced to its closest point on the wall's location
                    // curve.
                    var projectResult = wallLocationCurve.Project(pointElem.Point);
                    var pointOnCurve = projectResult.XYZPoint;
                    if (pointOnCurve == null)
                        return ResultStatus.kInvalidInput;

                    XYZ orientation;
                    // An exact type test: for a straight wall the second derivative is zero, so
                    // the wall's Orientation gives the direction across the wall instead.
                    if (wallLocationCurve.GetType() == typeof(Line))
                    {
                        orientation = wall.Orientation;
                    }
                    else
                    {
                        // With false the parameter is not normalised; BasisY of the returned
                        // transform is the curve's second derivative, which on an arc points
                        // toward the centre, across the wall.
                        var derivative = wallLocationCurve.ComputeDerivatives(projectResult.Parameter, false);
                        if (derivative == null)
                            return ResultStatus.kInvalidInput;

                        orientation = derivative.BasisY;
                    }

                    if (orientation == null)
                        return ResultStatus.kInvalidInput;
                    Line cuttingCurve = null;
                    // Builds a line of length twice the width, centred on the projected point,
                    // e.g. a width of 0.5 gives a line from point+0.5·orientation to
                    // point-0.5·orientation, 1.0 long.
                    BrxGeometryUtils.createNewLine(pointOnCurve + orientation * wall.Width, pointOnCurve - orientation * wall.Width, ref cuttingCurve);
                    cutPlaneCurve = cuttingCurve;
                }
                else
                {
                    var locCurve = elem.Location as LocationCurve;
                    if (locCurve == null)
                        return ResultStatus.kInvalidInput;

                    // Curve-based elements cut along their own location curve unchanged.
                    cutPlaneCurve = locCurve.Curve;
                }

                if (cutPlaneCurve == null)
                    return ResultStatus.kInvalidInput;

                // Cut the solids using the line segment and replace the solid in the list;
                int i = 0;
                // The same fixed-count, replace-at-end scheme as the slicing curves, so only
                // pieces that existed before this element are cut.
                int solidCount = layerSolids.Count;
                for (int n = 0; n < solidCount; n++)
                {
                    BrxSolid solid004 = layerSolids[i];
                    if (solid004 == null)
                        continue;
                    BrxSolid solidCutPositive00 = null;
                    BrxSolid solidCutNegative00 = null;
                    if (solid004.slice(cutPlaneCurve, XYZ.BasisZ, true, ref solidCutPositive00, ref solidCutNegative00) == ResultStatus.kOk)
                    {
                        if (BrxSolid.isValid(solidCutPositive00) || BrxSolid.isValid(solidCutNegative00))
                        {
                            layerSolids.RemoveAt(i);
                            if (BrxSolid.isValid(solidCutPositive00))
                            {
                                layerSolids.Add(solidCutPositive00);
                            }
                            if (BrxSolid.isValid(solidCutNegative00))
                            {
                                layerSolids.Add(solidCutNegative00);
                            }
                            bSplitHasOccured = true;
                            continue;
                        }
                    }
                    i++;
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Appends to multiElementPartIds, without clearing it, the parts of elemId that are merged
        /// from more than one original element and pass the selection filter. It returns
        /// kInvalidInput for null arguments and kOk otherwise, even when nothing was added or the
        /// element has no parts.
        /// </summary>
        protected ResultStatus collectMultiElementPartsFromElement(ElementId elemId, BrxSelectionFilterData filterData, BrxElementIdArray multiElementPartIds)
        {
            if (elemId == null)
                return ResultStatus.kInvalidInput;
            if (filterData == null)
                return ResultStatus.kInvalidInput;
            if (multiElementPartIds == null)
                return ResultStatus.kInvalidInput;
            Part part;
            if (PartUtils.HasAssociatedParts(BrxContext.currentContext().document(), elemId))
            {
                ICollection<ElementId> result;
                // Per the Revit API, false leaves out parts that have their own parts and true
                // includes all descendants, not just direct children.
                result = PartUtils.GetAssociatedParts(BrxContext.currentContext().document(), elemId, false, true);
                if (result != null)
                {
                    foreach (ElementId ipartId in result)
                    {
                        part = BrxElementId.getElement(ipartId) as Part;
                        if (part == null)
                        {
                            continue;
                        }
                        // Parts marked as excluded are never collected.
                        if (part.Excluded)
                        {
                            continue;
                        }
                        if (PartUtils.IsMergedPart(part))
                        {
                            ResultStatus status;
                            using (BrxElementIdArray originalElementIds = new BrxElementIdArray())
                            {
                                status = BrxUtil.getPartOriginalElementIds(part, originalElementIds);
                                // The status from reading the original ids is not checked; only
                                // the count decides, and a merged part built from one element is
                                // skipped.
                                if (originalElementIds.Size <= 1)
                                {
                                    continue;
                                }
                                int index;
                                bool found;
                                found = false;
                                // kWhole accepts every remaining part, kLevel filters by level,
                                // and any other method skips the part.
                                switch (filterData.SelectionMethod)
                                {
                                    case BuildingBookSelectionMethod.kWhole:
                                        found = true;
                                        break;
                                    case BuildingBookSelectionMethod.kLevel:
                                        Level level = null;
                                        status = BrxUtil.getLevel(part, ref level);
                                        // A part with no level is accepted only when
                                        // non-associated levels are checked in the filter.
                                        if (level == null)
                                        {
                                            if (!filterData.NonAssociatedLevelChecked)
                                            {
                                                continue;
                                            }
                                            found = true;
                                        }
                                        else
                                        {
                                            index = 0;
                                            // A part with a level is accepted only when its
                                            // LevelId is among the selected levels.
                                            if (!filterData.SelectedLevels.find(part.LevelId, ref index))
                                            {
                                                continue;
                                            }
                                            found = true;
                                        }
                                        break;
                                    default:
                                        continue;
                                }
                                multiElementPartIds.add(ipartId);
                            }
                        }
                    } // foreach
                }
            }
            return ResultStatus.kOk;
        }
        /// <summary>
        /// The solid of a sweep layer without subtractions: the union of its parts' solids
        /// without subtractions (their solids where they have none), in solid; solid stays null
        /// when the layer has no valid part solid.
        /// </summary>
        protected ResultStatus getSweepSolidWithoutSubtractions(BrxCacheWallData cacheWallData, BrxCacheLayerData sweepLayer, ref BrxSolid solid)
        {
            if (cacheWallData == null || sweepLayer == null)
                return ResultStatus.kInvalidInput;

            // Unites the solids of every non-null part of the layer into the caller's solid, which
            // is not reset here; the caller resets it before each layer.
            foreach (BrxCachePartData partData in sweepLayer.Parts)
            {
                if (partData == null)
                    continue;
                // A part's solid without subtractions is preferred, and its ordinary solid is used
                // when that one is not valid.
                BrxSolid partSolid = BrxSolid.isValid(partData.SolidWithoutSubstraction) ? partData.SolidWithoutSubstraction : partData.Solid;
                if (BrxSolid.isValid(partSolid))
                    solid = unite(solid, partSolid);
            }
            // kNotFound means no valid union; the caller ignores the status and tests the solid's
            // validity itself.
            return BrxSolid.isValid(solid) ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
    }
}
