/*
 * Finds the host elements that overlap each roof soffit, and maps the soffit's cached layer parts
 * to solids. getRoofSoffitIntersectingElements gathers candidate elements by category and tests
 * each one's bounding box against each soffit's cached solid. It then checks the cut relationships
 * between the two elements, removes joins and cuts, and records the chosen candidates in the
 * soffit's BrxCacheFloorData. If anything was recorded, a second phase unjoins again, nudges
 * in-place soffits, regenerates the document and rebuilds solids.
 * splitRoofSoffitLayerGeometryWithIntersectingElements walks the cached layers and parts, resolves
 * parts that have no id by matching them against the intersection data's solids, and fills the
 * caller's list. Both methods read the shared calculation-context cache and the current BrxContext
 * document.
 */
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Third derived class of algorithm
    /// </summary>
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Collect the elements intersecting each roof soffit.
        /// </summary>
        /// <param name="roofSoffitList">Ids of the roof soffits</param>
        protected ResultStatus getRoofSoffitIntersectingElements(List<ElementId> roofSoffitList)
        {
            // Nothing reassigns resultStatus, so every path that completes returns kOk. Soffits or
            // candidates that cannot be processed are skipped rather than reported.
            var resultStatus = ResultStatus.kOk;
            var document = BrxContext.currentContext().document();

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitIntersectingElements");

            // Shared calculation cache; each soffit's BrxCacheFloorData is looked up here with
            // kElement, once in the detection loop and again in each later loop.
            var bbCalcData = BrxBuildingBookManager.instance().CalculationContextData;
            // Becomes true once any soffit gets an entry in IntersectingElements. It gates the
            // whole second phase of unjoining, moving and regenerating.
            var computeWalls = false;
            // Candidate categories. The last three are raw numeric values cast directly to
            // BuiltInCategory.
            var elementFilters = new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_Walls),
                new ElementCategoryFilter(BuiltInCategory.OST_Columns),
                new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns),
                new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming),
                new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation),
                new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                new ElementCategoryFilter(BuiltInCategory.OST_Mass),
                new ElementCategoryFilter(BuiltInCategory.OST_Floors),
                new ElementCategoryFilter(BuiltInCategory.OST_Ceilings),
                new ElementCategoryFilter(BuiltInCategory.OST_Roofs),
                new ElementCategoryFilter((BuiltInCategory)(-2001393)),
                new ElementCategoryFilter((BuiltInCategory)(-2000123)),
                new ElementCategoryFilter((BuiltInCategory)(-2001392))
            };

            // An element passes if it belongs to any one of the categories. The collector scans
            // the whole document, not only mView.
            var orFilter = new LogicalOrFilter(elementFilters);
            var elementCollector = new FilteredElementCollector(document);
            elementCollector.WherePasses(orFilter);
            var elementIds = elementCollector.ToElementIds();

            // Returning here happens before the host cache or progress bar exist, so an empty
            // document shows no progress at all.
            if (elementIds == null || elementIds.Count == 0)
                return ResultStatus.kOk;

            // The cache is disposed when the using block ends, so elements and boxes fetched from
            // it by index are only used inside this block.
            using (var cache2 = new BrxHostObjectCache())
            {
                // Cached entries are later addressed by position, from 0 to mHostObjectIds.Size -
                // 1.
                cache2.init(elementIds);

                // One progress step per soffit; completeProgressBar2 closes it after all phases
                // have run.
                resetProgressBar2(roofSoffitList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetRoofSoffitIntersectingElements));

                BrxLogManager.instance().WriteLine("getRoofSoffitIntersectingElements; iterate " + roofSoffitList.Count + " roof soffit");

                foreach (var itm in roofSoffitList)
                {
                    // The step is taken before any skip test, so skipped soffits still advance the
                    // bar and the count stays matched.
                    makeStep2();

                    // Ids that no longer resolve to an element are skipped.
                    var elem = BrxElementId.getElement(itm, document);
                    if (elem == null)
                        continue;

                    var cacheRoofSoffitData = bbCalcData.getElementCacheData(itm,
                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

                    // Soffits without floor cache data, or whose cache is already marked Computed,
                    // get no candidates from this loop.
                    if (cacheRoofSoffitData == null || cacheRoofSoffitData.Computed)
                        continue;

                    // Ids of the elements that cut the soffit. If the instance reports an empty
                    // list, the family symbol's cutting list is used instead.
                    var cuttingList = SolidSolidCutUtils.GetCuttingSolids(elem);

                    if (cuttingList != null && cuttingList.Count == 0)
                    {
                        var pFamilyInstance = elem as Autodesk.Revit.DB.FamilyInstance;
                        if (pFamilyInstance != null && pFamilyInstance.Symbol != null)
                            cuttingList = SolidSolidCutUtils.GetCuttingSolids(pFamilyInstance.Symbol);
                    }

                    // The soffit's box comes from its cached solid, not from the element's own
                    // geometry.
                    var box1 = cacheRoofSoffitData.Solid.BoundingBox;
                    if (box1 == null)
                        continue;

                    ElementId otherId = null;
                    // Every cached host is tested against every soffit, so the work grows as
                    // soffits times hosts.
                    for (var i = 0; i < cache2.mHostObjectIds.Size; i++)
                    {
                        var element = cache2.getElement(i);
                        if (element != null)
                            otherId = element.Id;

                        // Skips the soffit's own entry in the host cache.
                        if (otherId != null && itm.IntegerValue == otherId.IntegerValue)
                            continue;

                        if (element != null)
                        {
                            // Family symbols are type elements with no placed geometry to compare.
                            if (element.GetType() == typeof(Autodesk.Revit.DB.FamilySymbol))
                                continue;
                        }

                        // The host box is fetched with mView, so it can depend on the active view.
                        var box2 = cache2.getHostBox(i, element, mView);

                        // if the bounding boxes intersect
                        if (box1.intersect(box2) && element != null)
                        {
                            // Set to false when the candidate, or its family symbol, appears in
                            // the soffit's cutting list. For example, if wall W cuts soffit S, W's
                            // id is in S's list, so W goes on to the checks below.
                            var proceedWithPart = true;
                            var pFamilyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                            foreach (var itmCut in cuttingList)
                            {
                                if (itmCut == otherId)
                                {
                                    proceedWithPart = false;
                                    break;
                                }

                                if (pFamilyInstance != null && pFamilyInstance.Symbol != null && itmCut == pFamilyInstance.Symbol.Id)
                                {
                                    proceedWithPart = false;
                                    break;
                                }
                            }

                            // Only candidates that cut the soffit continue past this point. Hosted
                            // generic models among them are deliberately left untouched.
                            if (!proceedWithPart)
                            {
                                if (element.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel &&
                                    pFamilyInstance != null && pFamilyInstance.Host != null)
                                {
                                    // generic model has a host
                                }
                                else
                                {

                                    // Ids of the elements that cut the candidate itself.
                                    var pHostCuttingList = SolidSolidCutUtils.GetCuttingSolids(element);

                                    // If the soffit is among the candidate's cutters, the cut runs
                                    // both ways and the candidate is left alone.
                                    var isRoofSoffitCut = false;
                                    foreach (var itmCut in pHostCuttingList)
                                    {
                                        if (itmCut == itm)
                                        {
                                            isRoofSoffitCut = true;
                                            break;
                                        }
                                    }

                                    if (!isRoofSoffitCut)
                                    {
                                        // Clears joins and cuts between the candidate and each
                                        // element that cuts it, skipping ids that do not resolve.
                                        foreach (var itmCut in pHostCuttingList)
                                        {
                                            var pHostCutting = BrxElementId.getElement(itmCut, document);
                                            if (pHostCutting == null)
                                                continue;

                                            // Other roof soffits keep their cuts with the
                                            // candidate; only non-soffit cutters, or the
                                            // candidate's own id, are processed.
                                            if (itmCut.IntegerValue != otherId.IntegerValue && BrxUtil.isRoofSoffit(pHostCutting))
                                                continue;

                                            // unjoin of the element2, element
                                            if (JoinGeometryUtils.AreElementsJoined(document, element, pHostCutting))
                                            {
                                                // The join is removed before the cut, the same order
                                                // used in the second phase.
                                                JoinGeometryUtils.UnjoinGeometry(document, element, pHostCutting);
                                            }

                                            // remove all cuts between element2 and element
                                            SolidSolidCutUtils.RemoveCutBetweenSolids(document, element, pHostCutting);
                                        }

                                        // The candidate's solid is read after its joins and cuts
                                        // were changed above.
                                        var hostSolidConst = BrxBodyManager.instance().getSolidConst(element, false);
                                        if (BrxSolidConst.isValid(hostSolidConst))
                                        {
                                            // The overlap between the candidate's solid and the
                                            // soffit's cached solid decides whether the candidate
                                            // is recorded.
                                            var solid2 = hostSolidConst.boolOper(cacheRoofSoffitData.Solid,
                                                BrxBoolOperType.kBoolOperIntersect);
                                            if (solid2 != null)
                                            {
                                                // only volume check not enough
                                                // box overlapping but no real elements intersection
                                                var vol = solid2.Volume;
                                                // The candidate's id is added only when the overlap
                                                // volume is at or below 0.0000001. For example,
                                                // 0.00000005 records it, while 0.5 does not.
                                                if (vol <= 0.0000001)
                                                {
                                                    // create ref
                                                    Debug.Print("Host of {0} could be {1} ", cacheRoofSoffitData.ElementId, element.Id);
                                                    cacheRoofSoffitData.IntersectingElements.add(otherId);
                                                    computeWalls = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This phase revisits every soffit in the list, including those skipped earlier as
                // Computed.
                if (computeWalls)
                {
                    // split per cuttingGroups
                    foreach (var itmRoofSoffit in roofSoffitList)
                    {
                        // Soffits that no longer resolve are skipped here as in the first loop.
                        Autodesk.Revit.DB.Element element = BrxElementId.getElement(itmRoofSoffit, document);
                        if (element == null)
                            continue;

                        var cacheRoofSoffitData = bbCalcData.getElementCacheData(itmRoofSoffit,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                        // Soffits without floor cache data have no recorded elements to split
                        // from.
                        if (cacheRoofSoffitData == null)
                            continue;

                        // Splitting
                        foreach (Autodesk.Revit.DB.Element itmElem in cacheRoofSoffitData.IntersectingElements)
                        {
                            // unjoin of the element, itmElem
                            if (JoinGeometryUtils.AreElementsJoined(document, element, itmElem))
                            {
                                // Joins are removed before cuts, for every recorded element of
                                // every soffit.
                                JoinGeometryUtils.UnjoinGeometry(document, element, itmElem);
                            }

                            // remove all cuts between itmElem and element
                            SolidSolidCutUtils.RemoveCutBetweenSolids(document, element, itmElem);
                        }
                    }

                    // This rehost function requires up-to-date solids, since modify operation has done.
                    // If not sync at this point certain elements may report inconsistent memory errors
                    bool isRegenerateNeeded = false;
                    // Only in-place soffits with at least one recorded element are touched here.
                    foreach (var itmRoofSoffit in roofSoffitList)
                    {
                        Autodesk.Revit.DB.Element element = BrxElementId.getElement(itmRoofSoffit, document);
                        if (element != null)
                        {
                            var cacheRoofSoffitData = bbCalcData.getElementCacheData(itmRoofSoffit,
                                BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                            if (cacheRoofSoffitData != null)
                            {
                                if (cacheRoofSoffitData.IsInPlace && cacheRoofSoffitData.IntersectingElements != null && 
                                    cacheRoofSoffitData.IntersectingElements.Count > 0)
                                {
                                    // Moving by one unit along X and back leaves the position
                                    // unchanged when both moves succeed, but still counts as a
                                    // modification of the element.
                                    Autodesk.Revit.DB.Location location = element.Location;
                                    // The move back runs only if the first move succeeded.
                                    if (location.Move(XYZ.BasisX))
                                    {
                                        location.Move(-XYZ.BasisX);
                                    }
                                    // The flag is set even when the first move fails.
                                    isRegenerateNeeded = true;
                                }
                            }
                        }
                    }

                    // This regeneration runs only when at least one in-place soffit was visited
                    // above.
                    if (isRegenerateNeeded)
                    {
                        // Regenerate the document to avoid certain BIM 360 Docs sync errors ("the elements have been changed by another user") that appear after 
                        // the program runs.
                        BrxUtil.documentRegenerate(null);
                    }

                    // This regeneration runs whenever the second phase runs, so the solids rebuilt
                    // below reflect the removed joins and cuts.
                    BrxUtil.documentRegenerate(null);

                    // create host solid with IntersectingElements
                    foreach (var itmRoofSoffit in roofSoffitList)
                    {
                        // Fetches the solids of each soffit's recorded elements with the flag set
                        // to true.
                        Autodesk.Revit.DB.Element element = BrxElementId.getElement(itmRoofSoffit, document);
                        if (element == null)
                            continue;

                        var cacheRoofSoffitData = bbCalcData.getElementCacheData(itmRoofSoffit,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                        if (cacheRoofSoffitData == null)
                            continue;

                        foreach (Autodesk.Revit.DB.Element pElement in cacheRoofSoffitData.IntersectingElements)
                        {
                            var solidConst = BrxBodyManager.instance().getSolidConst(pElement, true);
                        }
                    }
                }

                // Logged after all phases but before the progress bar is closed.
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitIntersectingElements done");

                completeProgressBar2();
            }
            return resultStatus;
        }

        /// <summary>
        /// Split a roof or soffit with its intersecting elements.
        /// </summary>
        /// <param name="elemRoofSoffit">Element of roof or soffit</param>
        /// <param name="cacheRoofSoffitData">Cache data of roof or soffit</param>
        /// <param name="elementIntersectionData">Intersection data of roof or soffit</param>
        /// <param name="layerSolids">List of solids for each layer</param>
        protected ResultStatus splitRoofSoffitLayerGeometryWithIntersectingElements(Autodesk.Revit.DB.Element elemRoofSoffit,
            BrxCacheFloorData cacheRoofSoffitData, BrxElementIntersectionData elementIntersectionData,
            List<BrxSolid> layerSolids)
        {
            var document = BrxContext.currentContext().document();

            // The null checks return kInvalidInput before layerSolids is cleared, so on invalid
            // input the caller's list keeps its contents.
            if (cacheRoofSoffitData == null)
                return ResultStatus.kInvalidInput;

            if (layerSolids == null)
                return ResultStatus.kInvalidInput;

            if (elementIntersectionData == null)
                return ResultStatus.kInvalidInput;

            // Clearing first means the list holds only the solids found by this call.
            layerSolids.Clear();

            var iterLayers = 0;
            // Assumes Layers is non-null; only null entries inside it are skipped.
            var countLayers = cacheRoofSoffitData.Layers.Count;
            // A single box is reused for every part that has no id; it is reset before each use
            // and disposed when the method ends.
            using (var box = new BrxBoundingBoxXYZ())
            {
                // The part's box is padded by 0.003 on each axis. For example, a box from (1,1,1)
                // to (2,2,2) becomes (0.997,0.997,0.997) to (2.003,2.003,2.003), so touching
                // elements still pass the box test.
                var pointEps = new XYZ(0.003, 0.003, 0.003);
                if (pointEps == null)
                    return ResultStatus.kInvalidInput;

                // The walk goes from layers to parts to each part's PartIds; a null layer or part
                // is skipped.
                for (; iterLayers < countLayers; ++iterLayers)
                {
                    var componentCachedataLayer =
                        cacheRoofSoffitData.Layers[iterLayers];
                    if (componentCachedataLayer == null)
                        continue;

                    var iterParts = 0;
                    var countParts = componentCachedataLayer.Parts.Count;
                    for (; iterParts < countParts; ++iterParts)
                    {
                        var brxComponentCachedataPart =
                            componentCachedataLayer.Parts[iterParts];
                        if (brxComponentCachedataPart == null)
                            continue;

                        var iter2 = 0;
                        var count2 = brxComponentCachedataPart.PartIds.Count;
                        for (; iter2 < count2; ++iter2)
                        {
                            // A null id means the part has no element yet, so the code tries to
                            // find the element whose solid contains it.
                            var partId = brxComponentCachedataPart.PartIds.getElementAt(iter2);
                            if (partId == null)
                            {
                                // Only a part with a valid solid can be matched; otherwise partId
                                // stays null and the entry is skipped.
                                if (BrxSolid.isValid(brxComponentCachedataPart.Solid))
                                {
                                    box.reset();
                                    box.add(brxComponentCachedataPart.Solid.BoundingBox.Min - pointEps);
                                    box.add(brxComponentCachedataPart.Solid.BoundingBox.Max + pointEps);

                                    // mPartIds and mSolidList are parallel lists addressed by the
                                    // same index iter1.
                                    for (var iter1 = 0; iter1 < elementIntersectionData.mPartIds.Count; iter1++)
                                    {
                                        var elementId = elementIntersectionData.mPartIds.getElementAt(iter1);
                                        if (elementId != null)
                                        {
                                            // Solids are loaded lazily and written back into
                                            // mSolidList, so later parts reuse them and the
                                            // caller's intersection data is modified.
                                            BrxSolidConst solidConst = elementIntersectionData.mSolidList[iter1];
                                            if (solidConst == null)
                                            {
                                                solidConst = BrxBodyManager.instance().getSolidConst(elementId, false);
                                                if (solidConst == null)
                                                    continue;

                                                elementIntersectionData.mSolidList[iter1] = solidConst;
                                            }

                                            // The cheap box test runs before the boolean
                                            // intersection.
                                            if (box.intersect(solidConst.BoundingBox) == true)
                                            {
                                                BrxSolid solid = solidConst.boolOper(brxComponentCachedataPart.Solid,
                                                    BrxBoolOperType.kBoolOperIntersect);
                                                if (solid != null)
                                                {
                                                    // If the overlap equals the part's whole volume
                                                    // under BrxUtilDb.compare, the part lies inside this
                                                    // element. For example, a part of 2.5 with an
                                                    // overlap of 2.5 matches, while an overlap of 1.2
                                                    // keeps the search going. The first match wins.
                                                    if (BrxUtilDb.compare(brxComponentCachedataPart.Solid.Volume, solid.Volume) == CompareStatus.kEquals)
                                                    {
                                                        partId = elementId;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Parts that matched no element add no solid.
                                if (partId == null)
                                    continue;
                            }

                            // Get new component
                            BrxSolid brxComponent = BrxBodyManager.instance().getSolid(partId, true);
                            // Invalid solids are dropped, so layerSolids can hold fewer entries
                            // than there are part ids.
                            if (BrxSolid.isValid(brxComponent))
                                layerSolids.Add(brxComponent);
                        }
                    }
                }

                // kOk is returned even when no solid was added.
                return ResultStatus.kOk;
            }
        }
    };
}
