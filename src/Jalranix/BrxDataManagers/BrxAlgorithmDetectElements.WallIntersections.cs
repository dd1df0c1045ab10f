/*
 * Finds which model elements sit inside walls and which walls cross each other, removes the Revit
 * joins and solid-solid cuts between those pairs, and records the results in each wall's
 * BrxCacheWallData held by the shared CalculationContextData. getWallsIntersectingElements screens
 * candidates by box overlap and existing cuts, and records a candidate when subtracting the wall
 * body leaves almost no volume. removeCrossedWallCuts and removeCrossedWallCutsEmbededWalls find
 * wall pairs whose location curves cross inside both curves, store each wall's solid before
 * un-joining and un-cutting them, and append the pair to a shared list. getCrossedWalls reads that
 * list afterwards, so it has to run after one of those two methods has filled it. Each method that
 * changes the document regenerates it once at the end rather than after each pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Fills IntersectingElements of each not yet computed wall in wallList with elements that
        /// overlap the wall's box, do not cut or get cut by it, and lie almost entirely within the
        /// wall body. It then separates the walls from those elements in the document. It returns
        /// kOk in every path, including when no candidate element exists.
        /// </summary>
        protected ResultStatus getWallsIntersectingElements(List<ElementId> wallList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsIntersectingElements");

            ResultStatus wres = ResultStatus.kOk;
            BrxHostObjectCache pHostObjectCache = null;
            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            bool hadIntersection = false;
            List<ElementFilter> filterList = new List<ElementFilter>();
            // Candidates are all non-type elements in any of these fifteen categories, combined
            // with a LogicalOrFilter below, so an element needs to match only one category.
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000035)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000032)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000038)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000100)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001330)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001320)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001300)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000151)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000014)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2000023)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2003400)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001393)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001392)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001391)));
            filterList.Add(new ElementCategoryFilter((BuiltInCategory)(-2001390)));
            LogicalOrFilter filter = new LogicalOrFilter(filterList);
            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            Collector.WhereElementIsNotElementType().WherePasses(filter);
            ICollection<ElementId> al = Collector.ToElementIds();
            // With no candidate in the document, the method returns at once, without touching the
            // progress bar or any wall cache data.
            if (al != null && al.Count != 0)
            {
                pHostObjectCache = new BrxHostObjectCache();
                // The using block disposes the cache when the scan and the clean-up passes finish,
                // so getElement and getHostBox are only valid inside it.
                using (pHostObjectCache)
                {
                    pHostObjectCache.init(al);
                    resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetWallsIntersectingElements));
                    BrxLogManager.instance().WriteLine("getWallsIntersectingElements; iterate " + wallList.Count + " walls");
                    foreach (var ww in wallList)
                    {
                        // The progress step comes before any skip, so every wall in wallList
                        // advances the bar exactly once.
                        makeStep2();
                        Element wall = BrxElementId.getElement(ww, doc);
                        if (wall != null)
                        {
                            // Only walls whose element cache entry is a BrxCacheWallData are
                            // processed; walls already marked Computed keep their existing
                            // results.
                            if (!(calculationContextData.getElementCacheData(ww, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData pWallCacheData))
                            {
                                continue;
                            }

                            if (pWallCacheData.Computed)
                            {
                                continue;
                            }

                            BrxBoundingBoxXYZ boundingBox = pWallCacheData.Solid.BoundingBox;
                            if (boundingBox == null)
                            {
                                continue;
                            }

                            // If the wall itself has no cutting solids and is a family instance,
                            // the cutters of its symbol are used instead, so cuts defined on the
                            // family type still exclude candidates.
                            ICollection<ElementId> cuttingElements = SolidSolidCutUtils.GetCuttingSolids(wall);
                            if (cuttingElements != null && cuttingElements.Count == 0 && wall is FamilyInstance)
                            {
                                FamilyInstance fi = wall as FamilyInstance;
                                if (fi != null && fi.Symbol != null)
                                {
                                    cuttingElements = SolidSolidCutUtils.GetCuttingSolids(fi.Symbol);
                                }
                            }

                            // Every cached host object is tested against this wall; the box
                            // overlap test is the cheap first filter before any solid operation.
                            for (int i = 0, size = pHostObjectCache.mHostObjectIds.Size; i < size; ++i)
                            {
                                Element e = pHostObjectCache.getElement(i);
                                BrxBoundingBoxXYZ hostBox = pHostObjectCache.getHostBox(i, e, mView);
                                if (boundingBox.intersect(hostBox))
                                {
                                    ElementId id = e.Id;
                                    if (e != null)
                                    {
                                        bool keepCandidate = true;
                                        FamilyInstance pInst = e as FamilyInstance;
                                        // A candidate is dropped when it, or for a family instance
                                        // its symbol, is already listed as cutting the wall,
                                        // because its volume is then already removed from the
                                        // wall.
                                        foreach (ElementId cuttingElement in cuttingElements)
                                        {
                                            if (cuttingElement != id && (pInst == null || pInst.Symbol == null || cuttingElement != pInst.Symbol.Id))
                                            {
                                                continue;
                                            }

                                            keepCandidate = false;
                                            break;
                                        }

                                        if (!keepCandidate)
                                        {
                                            continue;
                                        }

                                        // Elements outside the window, door and generic model
                                        // categories always go on. Elements in those three
                                        // categories go on only as unhosted in-place family
                                        // instances with a valid body; hosted doors and windows
                                        // are never recorded.
                                        if ((e.Category.BuiltInCategory != BuiltInCategory.OST_Windows
                                            && e.Category.BuiltInCategory != BuiltInCategory.OST_Doors
                                            && e.Category.BuiltInCategory != BuiltInCategory.OST_GenericModel)
                                            || (pInst != null && pInst.Host == null && pInst.Symbol != null && pInst.Symbol.Family != null && 
                                                pInst.Symbol.Family.IsInPlace && BrxSolidConst.isValid(BrxBodyManager.instance().getSolidConst(e,0))))
                                        {
                                            // If this wall already cuts the candidate, the
                                            // candidate is not recorded. Otherwise every join and
                                            // cut the candidate has with its own cutters is
                                            // removed, so its body is read without those cuts.
                                            ICollection<ElementId> candidateCutters = SolidSolidCutUtils.GetCuttingSolids(e);
                                            bool wallCutsCandidate = false;
                                            foreach (ElementId elementId in candidateCutters)
                                            {
                                                if (elementId == ww)
                                                {
                                                    wallCutsCandidate = true;
                                                    break;
                                                }
                                            }
                                            
                                            if (!wallCutsCandidate)
                                            {
                                                foreach (ElementId candidateCutter in candidateCutters)
                                                {
                                                    Element cutter = BrxElementId.getElement(candidateCutter, doc);
                                                    if (cutter == null)
                                                    {
                                                        continue;
                                                    }

                                                    if (JoinGeometryUtils.AreElementsJoined(doc, e, cutter))
                                                    {
                                                        JoinGeometryUtils.UnjoinGeometry(doc, e, cutter);
                                                    }

                                                    SolidSolidCutUtils.RemoveCutBetweenSolids(doc, e, cutter);
                                                }

                                                // The candidate body is subtracted from the wall
                                                // body. The subtraction against the body requested
                                                // with 11 replaces the one against the cached wall
                                                // solid whenever that body is valid.
                                                BrxSolidConst candidateSolid = BrxBodyManager.instance().getSolidConst(e, 0);
                                                BrxSolidConst wallSolid = null;
                                                if (BrxSolidConst.isValid(candidateSolid))
                                                {
                                                    wallSolid = BrxBodyManager.instance().getSolidConst(wall, 11);
                                                    BrxSolid solid = candidateSolid.boolOper(pWallCacheData.Solid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                                                    if (BrxSolidConst.isValid(wallSolid))
                                                    {
                                                        solid = candidateSolid.boolOper(wallSolid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                                                    }

                                                    // A remainder of at most 1E-07 means the candidate
                                                    // lies within the wall. For example, a candidate of
                                                    // volume 0.3 fully enclosed leaves 0 and is
                                                    // recorded, while one half outside leaves 0.15 and
                                                    // is not. A null result records nothing.
                                                    if (solid != null && solid.Volume <= 1E-07)
                                                    {
                                                        pWallCacheData.IntersectingElements.add(id);
                                                        hadIntersection = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The second and third passes run only when at least one element was recorded.
                    // They cover every wall in wallList, including walls that were skipped as
                    // Computed and keep earlier results.
                    if (hadIntersection)
                    {
                        foreach (ElementId wallId in wallList)
                        {
                            Element wall = BrxElementId.getElement(wallId, doc);
                            if (wall == null)
                            {
                                continue;
                            }

                            if (!(calculationContextData.getElementCacheData(wallId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData brxCacheWallData))
                            {
                                continue;
                            }

                            // Each wall is un-joined and un-cut from every element recorded for
                            // it, so the wall geometry stops subtracting the embedded elements.
                            foreach (Element intersectingElement in brxCacheWallData.IntersectingElements)
                            {
                                if (JoinGeometryUtils.AreElementsJoined(doc, wall, intersectingElement))
                                {
                                    JoinGeometryUtils.UnjoinGeometry(doc, wall, intersectingElement);
                                }

                                SolidSolidCutUtils.RemoveCutBetweenSolids(doc, wall, intersectingElement);
                            }
                        }

                        // Regenerating before the final pass makes the document reflect the
                        // removed joins and cuts before the recorded elements' bodies are
                        // requested again.
                        BrxUtil.documentRegenerate(null);
                        foreach (ElementId wallId in wallList)
                        {
                            if (BrxElementId.getElement(wallId, doc) == null)
                            {
                                continue;
                            }

                            if (!(calculationContextData.getElementCacheData(wallId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData brxCacheWallData))
                            {
                                continue;
                            }

                            foreach (Element intersectingElement in brxCacheWallData.IntersectingElements)
                            {
                                // The returned body is not kept here; the call only requests each
                                // recorded element's body once more after regeneration.
                                BrxBodyManager.instance().getSolidConst(intersectingElement, true);
                            }
                        }
                    }

                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsIntersectingElements done");
                    completeProgressBar2();
                }

                return wres;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Compares each unordered pair of walls in wallList once (j against every later index) and
        /// handles pairs whose location curves cross inside both curves. For each such pair it
        /// stores both wall solids, removes their join and cut, and appends the pair to
        /// intersectingWalls, creating the list if it is null. Walls without a curve location or
        /// wall cache data are skipped. It always returns kOk.
        /// </summary>
        protected ResultStatus removeCrossedWallCuts(List<ElementId> wallList, ref List<KeyValuePair<ElementId, ElementId>> intersectingWalls)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::removeCrossedWallCuts");
            Document doc = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

            // Set when at least one pair was separated, so the document is regenerated only if
            // something changed.
            bool flag = false;
            resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetCrossedWalls));
            for (int j = 0, i = wallList.Count; j < i; j++)
            {
                Element pEnt = BrxElementId.getElement(wallList[j], doc);
                if (pEnt == null)
                {
                    continue;
                }

                if (!(pEnt.Location is LocationCurve mLocCurve))
                {
                    continue;
                }

                Curve pCurve = mLocCurve.Curve;
                if (pCurve == null)
                {
                    continue;
                }


                if (!(calculationContextData.getElementCacheData(pEnt.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData brxCacheWallData))
                {
                    continue;
                }

                // The do-while runs only when a later wall exists, so the last wall in the list is
                // never an outer partner. A missing element, location curve or curve just moves to
                // the next index.
                int otherIndex = j + 1;
                if (otherIndex < i)
                {
                    do
                    {
                        Element pEnt2 = BrxElementId.getElement(wallList[otherIndex], doc);
                        if (pEnt2 != null)
                        {
                            if (!(pEnt2.Location is LocationCurve locationCurve))
                            {
                                otherIndex++;
                                continue;
                            }

                            Curve curve = locationCurve.Curve;
                            if (curve == null)
                            {
                                otherIndex++;
                                continue;
                            }

                            IntersectionResultArray results = null;
                            if (pCurve.Intersect(curve, out results) != SetComparisonResult.Disjoint && results != null && results.Size != 0)
                            {
                                // Only the first intersection result is used. Its raw curve
                                // parameters are converted to normalized 0 to 1 values so both
                                // curves can be checked against the same tolerance.
                                double parameterOnFirst = pCurve.ComputeNormalizedParameter(results[0].UVPoint.U);
                                double parameterOnSecond = curve.ComputeNormalizedParameter(results[0].UVPoint.V);
                                // Crossings at or within 1E-07 of either end of either curve are
                                // ignored. For example, an L or T junction gives a normalized
                                // parameter of 0 or 1 on one wall and is skipped, while two walls
                                // crossing at their midpoints give 0.5 and 0.5 and are processed.
                                if (!(1E-07 > parameterOnFirst || parameterOnFirst > 0.9999999 || (1E-07 > parameterOnSecond || parameterOnSecond > 0.9999999)))
                                {
                                    if (!(calculationContextData.getElementCacheData(pEnt2.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData brxCacheWallData2))
                                    {
                                        otherIndex++;
                                        continue;
                                    }

                                    // Both solids are stored before the join and cut are removed,
                                    // so the cache keeps the wall bodies as they were while still
                                    // cut by each other. getCrossedWalls later compares against
                                    // them.
                                    brxCacheWallData.setSolidWithCrossedWallsCuts(BrxBodyManager.instance().getSolid(pEnt, 6));
                                    brxCacheWallData2.setSolidWithCrossedWallsCuts(BrxBodyManager.instance().getSolid(pEnt2, 6));
                                    BrxLogManager.instance().WriteLine("RemoveCutBetweenSolids Elem1=" + pEnt.Id.IntegerValue + "; Elem2=" + pEnt2.Id.IntegerValue);
                                    if (JoinGeometryUtils.AreElementsJoined(doc, pEnt, pEnt2))
                                    {
                                        JoinGeometryUtils.UnjoinGeometry(doc, pEnt, pEnt2);
                                    }

                                    SolidSolidCutUtils.RemoveCutBetweenSolids(doc, pEnt, pEnt2);
                                    flag = true;
                                    if (intersectingWalls == null)
                                    {
                                        intersectingWalls = new List<KeyValuePair<ElementId, ElementId>>();
                                    }

                                    // The pair is stored as (earlier wall in wallList, later
                                    // wall). getCrossedWalls treats the key and the value
                                    // symmetrically when it checks for a cut.
                                    KeyValuePair<ElementId, ElementId> item = new KeyValuePair<ElementId, ElementId>(pEnt.Id, pEnt2.Id);
                                    intersectingWalls.Add(item);
                                }
                            }
                        }

                        otherIndex++;
                    }
                    while (otherIndex < i);
                }

                // Walls that hit a continue above do not reach this step, so the bar can finish
                // below wallList.Count.
                makeStep2();
            }

            if (flag)
            {
                // A single regeneration after all pairs applies every removed join and cut at
                // once.
                BrxUtil.documentRegenerate(null);
            }

            completeProgressBar2();
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::removeCrossedWallCuts done");

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Does the same crossing test as removeCrossedWallCuts, but pairs each non-curtain wall in
        /// embededWallList with every wall in wallList of a different id. It runs over the full
        /// cross product instead of unique pairs and uses no progress bar. Matching pairs are
        /// stored as (embedded wall, other wall) in the shared list, which is created if it is
        /// null.
        /// </summary>
        protected ResultStatus removeCrossedWallCutsEmbededWalls(List<ElementId> embededWallList, List<ElementId> wallList, ref List<KeyValuePair<ElementId, ElementId>> intersectingWalls)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::removeCrossedWallCutsEmbededWalls");
            Document doc = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData pCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

            bool flag = false;
            for (int i = 0, j = embededWallList.Count; i < j; ++i)
            {
                Element pEnt = BrxElementId.getElement(embededWallList[i], doc);
                if (pEnt == null || BrxUtil.isElementCurtainWall(pEnt))
                {
                    continue;
                }

                if (!(pEnt.Location is LocationCurve pLocCurve))
                {
                    continue;
                }

                Curve pCurve = pLocCurve.Curve;
                if (pCurve == null)
                {
                    continue;
                }

                BrxCacheWallData pWallCacheData;
                if ((pWallCacheData = pCalculationContextData.getElementCacheData(pEnt.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData) == null)
                {
                    continue;
                }

                for (int m = 0, n = wallList.Count; m < n; ++m)
                {
                    // Ids are compared by IntegerValue, so a wall that appears in both lists is
                    // never paired with itself.
                    if (embededWallList[i].IntegerValue == wallList[m].IntegerValue)
                    {
                        continue;
                    }

                    Element pEnt2 = BrxElementId.getElement(wallList[m], doc);
                    if (pEnt2 == null)
                    {
                        continue;
                    }

                    if (!(pEnt2.Location is LocationCurve pLocCurve2))
                    {
                        continue;
                    }

                    Curve pCurve2 = pLocCurve2.Curve;
                    if (pCurve2 == null)
                    {
                        continue;
                    }

                    IntersectionResultArray results = null;
                    if (pCurve.Intersect(pCurve2, out results) == SetComparisonResult.Disjoint || results == null || results.Size == 0)
                    {
                        continue;
                    }

                    // As in removeCrossedWallCuts, only interior crossings on both curves count. A
                    // wall ending on another, with a normalized parameter below 1E-07 or above
                    // 0.9999999, is skipped.
                    double parameterOnFirst = pCurve.ComputeNormalizedParameter(results[0].UVPoint.U);
                    double parameterOnSecond = pCurve2.ComputeNormalizedParameter(results[0].UVPoint.V);
                    if (parameterOnFirst < 1E-07 || parameterOnFirst > 0.9999999 || (parameterOnSecond < 1E-07 || parameterOnSecond > 0.9999999))
                    {
                        continue;
                    }

                    BrxCacheWallData pWallCacheData2;
                    if ((pWallCacheData2 = pCalculationContextData.getElementCacheData(pEnt2.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData) == null)
                    {
                        continue;
                    }

                    // Both solids are cached before the join and cut are removed, matching the
                    // order used for the plain wall list.
                    pWallCacheData.setSolidWithCrossedWallsCuts(BrxBodyManager.instance().getSolid(pEnt, 6));
                    pWallCacheData2.setSolidWithCrossedWallsCuts(BrxBodyManager.instance().getSolid(pEnt2, 6));
                    BrxLogManager.instance().WriteLine("RemoveCutBetweenSolids Elem1=" + pEnt.Id.IntegerValue + "; Elem2=" + pEnt2.Id.IntegerValue);
                    if (JoinGeometryUtils.AreElementsJoined(doc, pEnt, pEnt2))
                    {
                        JoinGeometryUtils.UnjoinGeometry(doc, pEnt, pEnt2);
                    }

                    SolidSolidCutUtils.RemoveCutBetweenSolids(doc, pEnt, pEnt2);
                    flag = true;
                    if (intersectingWalls == null)
                    {
                        intersectingWalls = new List<KeyValuePair<ElementId, ElementId>>();
                    }

                    KeyValuePair<ElementId, ElementId> keyValuePair = new KeyValuePair<ElementId, ElementId>(pEnt.Id, pEnt2.Id);
                    intersectingWalls.Add(keyValuePair);
                }
            }

            if (flag)
            {
                BrxUtil.documentRegenerate(null);
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::removeCrossedWallCutsEmbededWalls done");

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Turns each recorded crossing pair into a BrxCacheCuttingWallData entry on the wall that
        /// was cut. It returns kNullReference when no list was ever created, which happens when
        /// neither removal method found a crossing. Otherwise it returns the status of the last
        /// modifying subtraction performed, or kOk if none ran.
        /// </summary>
        protected ResultStatus getCrossedWalls(ref List<KeyValuePair<ElementId, ElementId>> intersectingWalls)
        {
            if (intersectingWalls == null)
            {
                return ResultStatus.kNullReference;
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCrossedWalls");

            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            ResultStatus resultStatus = ResultStatus.kOk;

            foreach (KeyValuePair<ElementId, ElementId> intersectingWall in intersectingWalls)
            {
                Element pEnt = BrxElementId.getElement(intersectingWall.Key, doc);
                // Pairs where either element is gone or lacks wall cache data are skipped without
                // changing the status.
                if (pEnt == null || (!(calculationContextData.getElementCacheData(pEnt.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData pWallCacheData)))
                {
                    continue;
                }

                Element pEnt2 = BrxElementId.getElement(intersectingWall.Value, doc);
                if (pEnt2 == null || (!(calculationContextData.getElementCacheData(pEnt2.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) is BrxCacheWallData pWallCacheData2)))
                {
                    continue;
                }

                // Both current bodies are requested with 7 and have to be valid. mSolid is the
                // first wall minus the second, and a pair is skipped if that difference is not
                // valid.
                BrxSolidConst brxSolidConst = BrxBodyManager.instance().getSolidConst(pEnt, 7);
                BrxSolidConst brxSolidConst2 = BrxBodyManager.instance().getSolidConst(pEnt2, 7);

                if (brxSolidConst == null || brxSolidConst.isValid() == false || (brxSolidConst2 == null || brxSolidConst2.isValid() == false))
                {
                    continue;
                }

                BrxSolid mSolid = brxSolidConst.boolOper(brxSolidConst2, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                if (!BrxSolid.isValid(mSolid))
                {
                    continue;
                }

                // A stored solid whose volume differs from the current body by more than 1E-07
                // marks the key wall as the one that was cut. For example, a stored volume of 2.0
                // against a current 2.3 qualifies, while 2.0 against 2.0 does not. The overlap of
                // the two bodies is subtracted in place from the second wall's body, and the
                // second wall is recorded as the cutter.
                if (BrxSolid.isValid(pWallCacheData.SolidWithCrossedWallCuts) && Math.Abs(brxSolidConst.Volume - pWallCacheData.SolidWithCrossedWallCuts.Volume) > 1E-07)
                {
                    BrxSolid crossedWalls = brxSolidConst.boolOper(pWallCacheData.SolidWithCrossedWallCuts, BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                    resultStatus = brxSolidConst2.boolOperModifyingParameterSolid(crossedWalls, BrxEnums.BrxBoolOperType.kBoolOperSubtract);

                    if (BrxSolid.isValid(crossedWalls))
                    {
                        BrxCacheCuttingWallData brxCacheCuttingWallData = new BrxCacheCuttingWallData();
                        brxCacheCuttingWallData.CuttingWallId = new BrxElementId(pEnt2.Id);
                        brxCacheCuttingWallData.Solid = mSolid;
                        pWallCacheData.IntersectingWalls.Add(brxCacheCuttingWallData);
                    }

                    // Once the key wall has been recorded, the value wall is not checked, so each
                    // pair adds at most one entry.
                    continue;
                }

                // The mirror case applies when only the value wall's stored solid differs. The key
                // wall becomes the recorded cutter, and the stored solid is the value wall minus
                // the key wall instead of mSolid.
                if (BrxSolid.isValid(pWallCacheData2.SolidWithCrossedWallCuts) && Math.Abs(brxSolidConst2.Volume - pWallCacheData2.SolidWithCrossedWallCuts.Volume) > 1E-07)
                {
                    BrxSolid crossedWalls = brxSolidConst2.boolOper(pWallCacheData2.SolidWithCrossedWallCuts, BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                    resultStatus = brxSolidConst.boolOperModifyingParameterSolid(crossedWalls, BrxEnums.BrxBoolOperType.kBoolOperSubtract);

                    if (BrxSolid.isValid(crossedWalls))
                    {
                        BrxCacheCuttingWallData brxCacheCuttingWallData = new BrxCacheCuttingWallData();
                        brxCacheCuttingWallData.CuttingWallId = new BrxElementId(pEnt.Id);
                        brxCacheCuttingWallData.Solid = brxSolidConst2.boolOper(brxSolidConst, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                        pWallCacheData2.IntersectingWalls.Add(brxCacheCuttingWallData);
                    }
                }
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCrossedWalls done");

            return resultStatus;
        }
    }
}
