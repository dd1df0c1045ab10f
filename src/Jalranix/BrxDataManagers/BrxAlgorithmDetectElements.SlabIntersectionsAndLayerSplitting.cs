/*
 * Finds elements whose solids cut the slabs in a given list, records them on each slab's cached
 * floor data and removes the joins and solid cuts between them, then rebuilds a slab's per-layer
 * solids by resolving each cached part to a model element. getSlabsIntersectingElements reads and
 * updates the BrxCacheFloorData entries held by BrxBuildingBookManager's calculation context, so
 * those entries must exist before it runs. It also drives the secondary progress bar: it resets
 * it, steps it once per slab and completes it. The two split methods fill a caller-supplied list
 * from the same cache. They also store solids back into BrxElementIntersectionData.mSolidList as
 * they fetch them.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace Jalranix.BrxDataManagers
{

    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Scans every candidate host element in the document against each slab in floorList. Where
        /// a host cuts the slab, it removes the host's own cuts and records the host on the slab's
        /// cache entry. If anything was recorded, it then unjoins and uncuts the slabs and
        /// regenerates the model. resultStatus is never reassigned, so the method always returns
        /// kOk.
        /// </summary>
        protected ResultStatus getSlabsIntersectingElements(List<ElementId> floorList)
        {
            Document document = BrxContext.currentContext().document();
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsIntersectingElements");
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            ResultStatus resultStatus = ResultStatus.kOk;
            bool foundIntersection = false;
            // Candidate host categories; the three numeric values are cast to BuiltInCategory and
            // used as they stand.
            List<ElementFilter> categoryFilters = new();
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
            categoryFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
            categoryFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2001393)));
            categoryFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000123)));
            categoryFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2001392)));
            // A LogicalOrFilter admits an element that matches any one of the category filters;
            // the collector covers the whole document, not just mView.
            LogicalOrFilter filter = new(categoryFilters);
            ICollection<ElementId> collection = new FilteredElementCollector(document).WherePasses(filter).ToElementIds();
            // With no candidate elements the progress bar is never touched and the method returns
            // kOk without changing anything.
            if (collection != null && collection.Count != 0)
            {
                using BrxHostObjectCache brxHostObjectCache = new();
                brxHostObjectCache.init(collection);
                // makeStep2 runs at the top of each iteration, so skipped slabs still advance the
                // bar and it reaches floorList.Count.
                resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFoundationSlabsIntersectingElements));
                BrxLogManager.instance().WriteLine("getFloorsIntersectingElements; iterate " + floorList.Count + " floors");
                foreach (ElementId floor in floorList)
                {
                    makeStep2();
                    Element element = BrxElementId.getElement(floor, document);
                    if (element == null)
                    {
                        continue;
                    }

                    // Only slabs whose cache entry is a BrxCacheFloorData with Computed still
                    // false are processed; a missing entry, another cache type or an already
                    // computed slab is skipped.
                    if (calculationContextData.getElementCacheData(floor, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is not BrxCacheFloorData brxCacheFloorData || brxCacheFloorData.Computed)
                    {
                        continue;
                    }

                    // When the slab instance reports an empty list and is a FamilyInstance with a
                    // symbol, the symbol's cutting solids are used instead. A null result does not
                    // match the { Count: 0 } pattern, so it gets no fallback.
                    ICollection<ElementId> cuttingSolids = SolidSolidCutUtils.GetCuttingSolids(element);
                    if (cuttingSolids is { Count: 0 })
                    {
                        if (element is FamilyInstance { Symbol: not null } familyInstance)
                        {
                            cuttingSolids = SolidSolidCutUtils.GetCuttingSolids(familyInstance.Symbol);
                        }
                    }

                    // The cached solid's bounding box serves as a cheap first test against each
                    // host box; slabs without one are skipped.
                    BrxBoundingBoxXYZ boundingBox = brxCacheFloorData.Solid.BoundingBox;
                    if (boundingBox == null)
                    {
                        continue;
                    }

                    // elementId is declared outside the host loop, so when getElement(i) returns
                    // null it keeps the id of the last host that was found.
                    ElementId elementId = null;
                    for (int i = 0; i < brxHostObjectCache.mHostObjectIds.Size; i++)
                    {
                        Element hostElement = brxHostObjectCache.getElement(i);
                        if (hostElement != null)
                        {
                            elementId = hostElement.Id;
                        }

                        // The slab is skipped as its own host by comparing integer ids.
                        // FamilySymbol entries are skipped because they are types, not placed
                        // elements.
                        if (elementId is null || floor.IntegerValue != elementId.IntegerValue)
                        {
                            if (hostElement == null || hostElement.GetType() != typeof(FamilySymbol))
                            {
                                // A host qualifies for the detailed test only when its cached box,
                                // taken for mView, overlaps the slab's solid box.
                                BrxBoundingBoxXYZ hostBox = brxHostObjectCache.getHostBox(i, hostElement, mView);
                                if (boundingBox.intersect(hostBox) && hostElement != null)
                                {
                                    bool cutsFloor = false;
                                    FamilyInstance hostInstance = hostElement as FamilyInstance;
                                    // A host is taken to cut the slab when its own id, or the id
                                    // of its family symbol, appears in the slab's cutting-solid
                                    // list.
                                    foreach (ElementId cuttingId in cuttingSolids)
                                    {
                                        if (cuttingId == elementId || (hostInstance != null && hostInstance.Symbol != null && cuttingId == hostInstance.Symbol.Id))
                                        {
                                            cutsFloor = true;
                                            break;
                                        }
                                    }

                                    // Generic model instances that have a host element are left
                                    // out; other categories and unhosted generic models go on.
                                    if (cutsFloor && (hostElement.Category.BuiltInCategory != BuiltInCategory.OST_GenericModel || hostInstance == null || hostInstance.Host == null))
                                    {
                                        // If the slab already appears among the host's own cutting
                                        // solids, the host is left untouched and not recorded.
                                        ICollection<ElementId> hostCuttingSolids = SolidSolidCutUtils.GetCuttingSolids(hostElement);
                                        bool isCutByFloor = false;
                                        foreach (ElementId hostCuttingId in hostCuttingSolids)
                                        {
                                            if (hostCuttingId == floor)
                                            {
                                                isCutByFloor = true;
                                                break;
                                            }
                                        }

                                        if (!isCutByFloor)
                                        {
                                            // Each element that cuts the host is unjoined from it
                                            // (only if joined) and has its solid cut removed.
                                            // Since && binds tighter than ||, an entry is skipped
                                            // when it cannot be loaded, or when it is a structural
                                            // foundation other than elementId.
                                            foreach (ElementId hostCuttingId in hostCuttingSolids)
                                            {
                                                Element cuttingElement = BrxElementId.getElement(hostCuttingId, document);
                                                if (cuttingElement == null || hostCuttingId.IntegerValue != elementId.IntegerValue && BrxUtil.isStructuralFoundation(cuttingElement))
                                                {
                                                    continue;
                                                }

                                                if (JoinGeometryUtils.AreElementsJoined(document, hostElement, cuttingElement))
                                                {
                                                    JoinGeometryUtils.UnjoinGeometry(document, hostElement, cuttingElement);
                                                }

                                                SolidSolidCutUtils.RemoveCutBetweenSolids(document, hostElement, cuttingElement);
                                            }

                                            // The host's solid comes from BrxBodyManager and is
                                            // intersected with the slab's cached solid; the volume
                                            // of that result decides whether elementId is added to
                                            // the slab's IntersectingElements and
                                            // foundIntersection is set.
                                            BrxSolidConst solidConst = BrxBodyManager.instance().getSolidConst(hostElement, 0);
                                            if (BrxSolidConst.isValid(solidConst))
                                            {
                                                BrxSolid brxSolid = solidConst.boolOper(brxCacheFloorData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                                if (brxSolid != null && !(brxSolid.Volume > 1E-07))
                                                {
                                                    brxCacheFloorData.IntersectingElements.add(elementId);
                                                    foundIntersection = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // These passes run only when some slab got a record, and then they cover every
                // slab in floorList whose cache entry is a BrxCacheFloorData, Computed or not.
                if (foundIntersection)
                {
                    foreach (ElementId floorId in floorList)
                    {
                        Element floorElement = BrxElementId.getElement(floorId, document);
                        if (floorElement != null && calculationContextData.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheFloorData floorData && floorData != null)
                        {
                            // For each slab, every recorded element is unjoined from it (only if
                            // they are joined), and the solid cut between them is removed.
                            foreach (Element intersectingElement in floorData.IntersectingElements)
                            {
                                if (JoinGeometryUtils.AreElementsJoined(document, floorElement, intersectingElement))
                                {
                                    JoinGeometryUtils.UnjoinGeometry(document, floorElement, intersectingElement);
                                }

                                SolidSolidCutUtils.RemoveCutBetweenSolids(document, floorElement, intersectingElement);
                            }
                        }
                    }

                    // In-place slabs with at least one recorded element are moved one internal
                    // unit (one foot) along X and moved back only if the first move succeeded.
                    // hasMovedFloor is set whether or not Move returned true.
                    bool hasMovedFloor = false;
                    foreach (ElementId floorId in floorList)
                    {
                        Element floorElement = BrxElementId.getElement(floorId, document);
                        if (floorElement != null && calculationContextData.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheFloorData floorData && floorData.IsInPlace && floorData.IntersectingElements != null && floorData.IntersectingElements.Count != 0)
                        {
                            Autodesk.Revit.DB.Location location = floorElement.Location;
                            if (location.Move(XYZ.BasisX))
                            {
                                location.Move(-XYZ.BasisX);
                            }

                            hasMovedFloor = true;
                        }
                    }

                    // A regeneration is added when any slab was moved, before the regeneration
                    // that always follows.
                    if (hasMovedFloor)
                    {
                        BrxUtil.documentRegenerate(null);
                    }

                    BrxUtil.documentRegenerate(null);
                    // After regeneration, each recorded element's solid is requested again from
                    // BrxBodyManager with the flag set to true.
                    foreach (ElementId floorId in floorList)
                    {
                        if (BrxElementId.getElement(floorId, document) != null && calculationContextData.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheFloorData floorData)
                        {
                            foreach (Element intersectingElement in floorData.IntersectingElements)
                            {
                                BrxBodyManager.instance().getSolidConst(intersectingElement, true);
                            }
                        }
                    }
                }

                // The progress bar is completed only inside this branch, matching the reset above.
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsIntersectingElements done");
                completeProgressBar2();
            }

            return resultStatus;
        }

        /// <summary>
        /// Fills layerSolids with one solid for each part of each layer of the cached slab, in
        /// order of layer, then part, then part id. Part ids that do not load are resolved by
        /// matching the part's cached solid against the solids in elementIntersectionData. Returns
        /// kNullReference when cacheFloorData, layerSolids or elementIntersectionData is null, and
        /// kOk otherwise.
        /// </summary>
        protected ResultStatus splitFloorLayerGeometryWithIntersectingElements(
            Element elemFloor, BrxCacheFloorData cacheFloorData, BrxElementIntersectionData elementIntersectionData, List<BrxSolid> layerSolids)
        {
            using BrxBoundingBoxXYZ brxBoundingBoxXYZ = new();
            Document document = BrxContext.currentContext().document();
            if (cacheFloorData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (layerSolids == null)
            {
                return ResultStatus.kNullReference;
            }
            if (elementIntersectionData == null)
            {
                return ResultStatus.kNullReference;
            }
            // The list is cleared only after every argument check passes, so on a kNullReference
            // return its earlier contents are left as they were.
            layerSolids.Clear();
            // Each corner of the part box is pushed out by 0.003 on every axis. For example, a box
            // from (0,0,0) to (1,1,0.5) becomes (-0.003,-0.003,-0.003) to (1.003,1.003,0.503), so
            // touching boxes still count as overlapping.
            XYZ xyzTol = new(0.003, 0.003, 0.003);
            if (xyzTol == null)
            {
                return ResultStatus.kNullReference;
            }
            for (int i = 0; i < cacheFloorData.Layers.Count; i++)
            {
                BrxCacheLayerData brxCacheLayerData = cacheFloorData.Layers[i];
                if (brxCacheLayerData == null)
                {
                    continue;
                }
                for (int j = 0; j < brxCacheLayerData.Parts.Count; j++)
                {
                    BrxCachePartData brxCachePartData = brxCacheLayerData.Parts[j];
                    if (brxCachePartData == null)
                    {
                        continue;
                    }
                    for (int k = 0; k < brxCachePartData.PartIds.Count; k++)
                    {
                        // A part id that loads as an element is used directly. Otherwise, and only
                        // if the part has a valid cached solid, the part is resolved through the
                        // candidates in elementIntersectionData.
                        Element partElement = brxCachePartData.PartIds.getElementAt(k);
                        if (partElement == null)
                        {
                            if (BrxSolid.isValid(brxCachePartData.Solid))
                            {
                                brxBoundingBoxXYZ.reset();
                                brxBoundingBoxXYZ.add(brxCachePartData.Solid.BoundingBox.Min - xyzTol);
                                brxBoundingBoxXYZ.add(brxCachePartData.Solid.BoundingBox.Max + xyzTol);

                                // mPartIds and mSolidList are read in parallel by index l. A null
                                // solid slot is filled from BrxBodyManager and written back, so
                                // later parts and later calls reuse it.
                                for (int l = 0; l < elementIntersectionData.mPartIds.Count; l++)
                                {
                                    Element intersectingElement = elementIntersectionData.mPartIds.getElementAt(l);
                                    if (intersectingElement == null)
                                    {
                                        continue;
                                    }
                                    BrxSolidConst brxSolidConst = elementIntersectionData.mSolidList[l];
                                    if (brxSolidConst == null)
                                    {
                                        brxSolidConst = BrxBodyManager.instance().getSolidConst(intersectingElement, 0);
                                        if (brxSolidConst == null)
                                        {
                                            continue;
                                        }
                                        elementIntersectionData.mSolidList[l] = brxSolidConst;
                                    }
                                    if (brxBoundingBoxXYZ.intersect(brxSolidConst.BoundingBox))
                                    {
                                        BrxSolid brxSolid = brxSolidConst.boolOper(brxCachePartData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                        // A candidate matches when BrxUtilDb.compare finds the
                                        // intersection's volume equal to the part's own volume.
                                        // That means the part lies wholly inside the candidate,
                                        // and the first such candidate is taken.
                                        if (brxSolid != null && BrxUtilDb.compare(brxCachePartData.Solid.Volume, brxSolid.Volume) == CompareStatus.kEquals)
                                        {
                                            partElement = intersectingElement;
                                            break;
                                        }
                                    }
                                }
                            }
                            // A part that neither loads nor matches a candidate adds nothing to
                            // layerSolids.
                            if (partElement == null)
                            {
                                continue;
                            }
                        }

                        // The solid is fetched with argument 1, and only solids that
                        // BrxSolid.isValid accepts are appended.
                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(partElement, 1);
                        if (BrxSolid.isValid(partSolid))
                        {
                            layerSolids.Add(partSolid);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Follows the same steps, null checks and return statuses as
        /// splitFloorLayerGeometryWithIntersectingElements. It fills layerSolids for the slab's
        /// parts across every layer of cacheFloorData.
        /// </summary>
        protected ResultStatus splitSlabLayerGeometryWithIntersectingElements(Element elemFloor, BrxCacheFloorData cacheFloorData, BrxElementIntersectionData elementIntersectionData, List<BrxSolid> layerSolids)
        {
            using BrxBoundingBoxXYZ brxBoundingBoxXYZ = new();
            Document document = BrxContext.currentContext().document();
            if (cacheFloorData == null)
            {
                return ResultStatus.kNullReference;
            }
            if (layerSolids == null)
            {
                return ResultStatus.kNullReference;
            }
            if (elementIntersectionData == null)
            {
                return ResultStatus.kNullReference;
            }
            // Cleared only after the three argument checks pass, so a kNullReference return leaves
            // the caller's list unchanged.
            layerSolids.Clear();
            // The tolerance widens the part's box by 0.003 at each corner, so a candidate whose
            // box just touches it still gets the boolean test.
            XYZ xyzTol = new(0.003, 0.003, 0.003);
            if (xyzTol == null)
            {
                return ResultStatus.kNullReference;
            }
            for (int i = 0; i < cacheFloorData.Layers.Count; i++)
            {
                BrxCacheLayerData brxCacheLayerData = cacheFloorData.Layers[i];
                if (brxCacheLayerData == null)
                {
                    continue;
                }
                for (int j = 0; j < brxCacheLayerData.Parts.Count; j++)
                {
                    BrxCachePartData brxCachePartData = brxCacheLayerData.Parts[j];
                    if (brxCachePartData == null)
                    {
                        continue;
                    }
                    for (int k = 0; k < brxCachePartData.PartIds.Count; k++)
                    {
                        Element partElement = brxCachePartData.PartIds.getElementAt(k);
                        if (partElement == null)
                        {
                            if (BrxSolid.isValid(brxCachePartData.Solid))
                            {
                                brxBoundingBoxXYZ.reset();
                                brxBoundingBoxXYZ.add(brxCachePartData.Solid.BoundingBox.Min - xyzTol);
                                brxBoundingBoxXYZ.add(brxCachePartData.Solid.BoundingBox.Max + xyzTol);

                                // Candidates are read by index from mPartIds and mSolidList
                                // together. A solid fetched for an empty slot is stored back for
                                // reuse.
                                for (int l = 0; l < elementIntersectionData.mPartIds.Count; l++)
                                {
                                    Element intersectingElement = elementIntersectionData.mPartIds.getElementAt(l);
                                    if (intersectingElement == null)
                                    {
                                        continue;
                                    }
                                    BrxSolidConst brxSolidConst = elementIntersectionData.mSolidList[l];
                                    if (brxSolidConst == null)
                                    {
                                        brxSolidConst = BrxBodyManager.instance().getSolidConst(intersectingElement, 0);
                                        if (brxSolidConst == null)
                                        {
                                            continue;
                                        }
                                        elementIntersectionData.mSolidList[l] = brxSolidConst;
                                    }
                                    if (brxBoundingBoxXYZ.intersect(brxSolidConst.BoundingBox))
                                    {
                                        BrxSolid brxSolid = brxSolidConst.boolOper(brxCachePartData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                        // Equal volumes of the part and of its intersection with
                                        // the candidate mean the part lies wholly inside that
                                        // candidate; the loop stops at the first such candidate.
                                        if (brxSolid != null && BrxUtilDb.compare(brxCachePartData.Solid.Volume, brxSolid.Volume) == CompareStatus.kEquals)
                                        {
                                            partElement = intersectingElement;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (partElement == null)
                            {
                                continue;
                            }
                        }
                        // Whether the part id loaded directly or was matched by volume, the
                        // element's solid is fetched with argument 1 and added only if valid.
                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(partElement, 1);
                        if (BrxSolid.isValid(partSolid))
                        {
                            layerSolids.Add(partSolid);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }
    }
}
