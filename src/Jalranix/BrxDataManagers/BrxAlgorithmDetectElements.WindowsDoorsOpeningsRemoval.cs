/*
 * Prepares the hosts of the building-book calculation context for geometry work by deleting, or
 * building solids for, their windows, doors and openings. deleteWindowsDoorsOpenings deletes
 * cached in-place window and door instances that lack a valid solid and deletes every cached
 * opening. It then removes solid-solid cuts between each WDO host and collected elements whose
 * bounding boxes touch it but whose solids share no volume, and regenerates the document once at
 * the end. getHostSolidsWithoutWindowDoorOpening and getWindowDoorOpeningBodies walk the same
 * WDOHosts array and per-host cache data, but act only on hosts found to carry openings. The first
 * three methods read the shared context from BrxBuildingBookManager and return kInvalidData when
 * it is absent. The remaining helpers test a single element for panel hosts, subcomponent kinds or
 * demolition phase.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Deletes qualifying windows and doors and all cached openings, then undoes cuts between
        /// hosts and the collected elements when their solids do not overlap. bRegenerateNeeded is
        /// passed by value. A caller passing true forces one regeneration at the end, but changes
        /// made here set only the local copy, so the caller's variable is not updated. Returns
        /// kInvalidData only when no calculation context exists. Exceptions propagate after the
        /// finally block disposes the arrays and cache created here.
        /// </summary>
        protected BrxEnums.ResultStatus deleteWindowsDoorsOpenings(bool bRegenerateNeeded, int nHostElements)
        {
            BrxEnums.ResultStatus resultStatus;
            BrxData.BrxBuildingBookCalculationContextData calculationContextData;
            // Declared before the try so the finally block can dispose whichever of these was
            // created, even when an exception leaves the others null.
            BrxData.BrxElementIdArray windowsToDelete = null;
            BrxData.BrxElementIdArray doorsToDelete = null;
            BrxUtils.BrxHostObjectCache brxHostObjectCache = null;

            try
            {
                BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::deleteWindowsDoorsOpenings");
                calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
                // With no context nothing is deleted and the document is not regenerated, even
                // when bRegenerateNeeded was passed as true.
                if (calculationContextData == null)
                {
                    resultStatus = BrxEnums.ResultStatus.kInvalidData;
                }
                else
                {
                    Document document = BrxUtils.BrxContext.currentContext().document();
                    BrxData.BrxElementIdArray windowIds = calculationContextData.WindowIds;
                    // A null or empty WindowIds skips the window pass entirely, so windowsToDelete
                    // stays null and the finally block skips its disposal.
                    if (windowIds != null && windowIds.Size > 0)
                    {
                        windowsToDelete = new BrxData.BrxElementIdArray();
                        // The array enumerates Element objects, as the cast below relies on. The
                        // try/finally disposes the enumerator when it implements IDisposable, as a
                        // foreach loop would.
                        System.Collections.IEnumerator enumerator = windowIds.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                Autodesk.Revit.DB.Element current = (Autodesk.Revit.DB.Element)enumerator.Current;
                                if (current == null)
                                {
                                    continue;
                                }
                                FamilyInstance familyInstance = current as FamilyInstance;
                                if (familyInstance == null)
                                {
                                    continue;
                                }
                                // Only instances of in-place families are candidates.
                                // Loadable-family windows and entries with no symbol or family are
                                // always kept.
                                if (familyInstance.Symbol == null || familyInstance.Symbol.Family == null || !familyInstance.Symbol.Family.IsInPlace)
                                {
                                    continue;
                                }
                                // An in-place window is deleted only when BrxBodyManager cannot
                                // give it a valid solid. For example, an in-place window with a
                                // valid solid ref stays in the model, while one whose solid ref is
                                // invalid is queued here.
                                if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                                {
                                    windowsToDelete.Append(current);
                                }
                            }
                        }
                        finally
                        {
                            var disposable = enumerator as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                        // Deletion runs as one batch and only when at least one window qualified,
                        // so an empty list neither calls deleteElements nor sets the regeneration
                        // flag.
                        if (windowsToDelete.Count > 0)
                        {
                            BrxUtils.BrxUtil.deleteElements(windowsToDelete);
                            bRegenerateNeeded = true;
                        }
                    }
                    BrxData.BrxElementIdArray doorIds = calculationContextData.DoorIds;
                    if (doorIds != null && doorIds.Size > 0)
                    {
                        // Doors follow the same rules as windows: null, non-family-instance and
                        // non-in-place entries are skipped, and only in-place doors without a
                        // valid solid are deleted.
                        doorsToDelete = new BrxData.BrxElementIdArray();
                        System.Collections.IEnumerator enumerator = doorIds.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                Autodesk.Revit.DB.Element element = (Autodesk.Revit.DB.Element)enumerator.Current;
                                if (element == null)
                                {
                                    continue;
                                }
                                FamilyInstance familyInstance = element as FamilyInstance;
                                if (familyInstance == null)
                                {
                                    continue;
                                }
                                if (familyInstance.Symbol == null || familyInstance.Symbol.Family == null || !familyInstance.Symbol.Family.IsInPlace)
                                {
                                    continue;
                                }
                                if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                                {
                                    doorsToDelete.Append(element);
                                }
                            }
                        }
                        finally
                        {
                            var disposable = enumerator as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                        if (doorsToDelete.Count > 0)
                        {
                            BrxUtils.BrxUtil.deleteElements(doorsToDelete);
                            bRegenerateNeeded = true;
                        }
                    }
                    BrxData.BrxElementIdArray openingIds = calculationContextData.OpeningIds;
                    // Openings are deleted as a whole array with no family or geometry test,
                    // unlike windows and doors.
                    if (openingIds != null && openingIds.Size > 0)
                    {
                        BrxUtils.BrxUtil.deleteElements(openingIds);
                        bRegenerateNeeded = true;
                    }
                    // The category filters are OR-ed so one collector pass returns ids of
                    // structural columns, structural framing, masses and the four further
                    // categories given by number. These elements are the candidates whose cuts
                    // with each host are checked below.
                    List<ElementFilter> elementFilters = new List<ElementFilter>()
                    {
                        new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns),
                        new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming),
                        new ElementCategoryFilter(BuiltInCategory.OST_Mass),
                        new ElementCategoryFilter((BuiltInCategory)(-2001393)),
                        new ElementCategoryFilter((BuiltInCategory)(-2001392)),
                        new ElementCategoryFilter((BuiltInCategory)(-2001391)),
                        new ElementCategoryFilter((BuiltInCategory)(-2001390))
                    };
                    LogicalOrFilter logicalOrFilter = new LogicalOrFilter(elementFilters);
                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
                    filteredElementCollector.WherePasses(logicalOrFilter);
                    ICollection<ElementId> iDs = filteredElementCollector.ToElementIds();
                    // When no element of those categories exists, the cut pass is skipped. Any
                    // earlier deletion still triggers regeneration, and the result is kOk.
                    if (iDs != null && iDs.Count != 0)
                    {
                        brxHostObjectCache = new BrxUtils.BrxHostObjectCache();
                        brxHostObjectCache.init(iDs);
                        // The three accumulators are declared outside the loop and start at zero,
                        // so makeStep2 sees their values carried from one host to the next.
                        // makeStep2 runs once per host, including hosts that are skipped below.
                        double stepSize = 0;
                        double emittedSteps = 0;
                        double accumulatedSteps = 0;
                        int size = calculationContextData.WDOHosts.Size;
                        for (int hostIndex = 0; hostIndex < size; hostIndex++)
                        {
                            base.makeStep2(nHostElements, size, ref stepSize, ref emittedSteps, ref accumulatedSteps);
                            Autodesk.Revit.DB.Element elementAt = calculationContextData.WDOHosts.getElementAt(hostIndex);
                            if (elementAt != null)
                            {
                                BrxData.BrxCacheWDOHostData brxCacheWDOHostDatum = calculationContextData.getWDOHostCacheData(elementAt);
                                if (brxCacheWDOHostDatum != null)
                                {
                                    // The bounding box of the host's cached solid is a cheap
                                    // pre-test. Hosts without cache data or without a box are
                                    // skipped after their makeStep2 call.
                                    BrxGeometry.BrxBoundingBoxXYZ boundingBox = brxCacheWDOHostDatum.Solid.BoundingBox;
                                    if (boundingBox != null)
                                    {
                                        int numHostObjects = brxHostObjectCache.mHostObjectIds.Size;
                                        for (int nNumObjects = 0; nNumObjects < numHostObjects; nNumObjects++)
                                        {
                                            Autodesk.Revit.DB.Element hostObject = brxHostObjectCache.getElement(nNumObjects);
                                            BrxGeometry.BrxBoundingBoxXYZ hostBox = brxHostObjectCache.getHostBox(nNumObjects, hostObject, mView);
                                            // Bounding-box overlap is tested before the boolean
                                            // intersection, so only elements near the host reach
                                            // the costlier boolOper call.
                                            if (boundingBox.intersect(hostBox) && hostObject != null)
                                            {
                                                BrxGeometry.BrxSolid solid = BrxBodyManager.instance().getSolid(hostObject);
                                                if (BrxGeometry.BrxSolid.isValid(solid))
                                                {
                                                    BrxGeometry.BrxSolid brxSolid = brxCacheWDOHostDatum.Solid.boolOper(solid, BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                                                    // A cut is removed only when the intersection exists
                                                    // and its volume is not above 1E-07, meaning the
                                                    // boxes touch but the solids do not really overlap.
                                                    // A null result leaves the cut in place. For
                                                    // example, a volume of 0 or 5E-08 removes the cut,
                                                    // while 0.002 keeps it.
                                                    if (brxSolid != null && !(brxSolid.Volume > 1E-07))
                                                    {
                                                        SolidSolidCutUtils.RemoveCutBetweenSolids(document, elementAt, hostObject);
                                                        bRegenerateNeeded = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // One regeneration covers every deletion and cut removal made above, as
                        // well as a true flag passed in by the caller.
                        if (bRegenerateNeeded)
                        {
                            BrxUtils.BrxUtil.documentRegenerate(document);
                        }
                        BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::deleteWindowsDoorsOpenings done");
                        resultStatus = BrxEnums.ResultStatus.kOk;
                    }
                    else
                    {
                        if (bRegenerateNeeded)
                        {
                            BrxUtils.BrxUtil.documentRegenerate(document);
                        }
                        resultStatus = BrxEnums.ResultStatus.kOk;
                    }
                }
            }
            finally
            {
                // Runs on success, on the kInvalidData path and on exceptions alike. openingIds is
                // read from the context rather than created here, so it is not disposed.
                if (windowsToDelete != null)
                {
                    windowsToDelete.Dispose();
                }
                if (doorsToDelete != null)
                {
                    doorsToDelete.Dispose();
                }
                if (brxHostObjectCache != null)
                {
                    brxHostObjectCache.Dispose();
                }
            }
            return resultStatus;
        }
        /// <summary>
        /// For each WDO host that carries openings, fills the cache entry's
        /// SolidWithoutWindowsDoorsOpenings and SolidWithoutSubtractions with one solid of the
        /// host, unless a valid one is already cached. A host counts as having openings when its
        /// cache lists any opening, any null window or door entry, or any in-place window or door
        /// without a valid solid. Returns kInvalidData when the context or its WDOHosts is missing,
        /// otherwise kOk.
        /// </summary>
        protected BrxEnums.ResultStatus getHostSolidsWithoutWindowDoorOpening(int nHostElements)
        {
            BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getHostSolidsWithoutWindowDoorOpening");
            BrxData.BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            BrxData.BrxElementIdArray brxElementIdArray = calculationContextData.WDOHosts;
            if (brxElementIdArray == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            double stepSize = 0;
            double emittedSteps = 0;
            double accumulatedSteps = 0;
            int size = brxElementIdArray.Size;
            // As in the other passes, makeStep2 is called at the top of each iteration, before the
            // null and cache checks that may skip the host.
            for (int hostIndex = 0; hostIndex < size; hostIndex++)
            {
                base.makeStep2(nHostElements, size, ref stepSize, ref emittedSteps, ref accumulatedSteps);
                Autodesk.Revit.DB.Element elementAt = brxElementIdArray.getElementAt(hostIndex);
                if (elementAt == null)
                {
                    continue;
                }
                BrxData.BrxCacheWDOHostData cacheData = calculationContextData.getWDOHostCacheData(elementAt);
                if (cacheData == null)
                {
                    continue;
                }
                int numWindows = cacheData.Windows.Size;
                int numDoors = cacheData.Doors.Size;
                // Cached openings alone set the flag. Both loops below run only while the flag is
                // false, so they are skipped entirely for such hosts.
                bool hasOpenings = cacheData.Openings.Size > 0;
                for (int nWindow = 0; nWindow < numWindows && !hasOpenings; nWindow++)
                {
                    Autodesk.Revit.DB.Element element = cacheData.Windows.getElementAt(nWindow);
                    // Here a null window entry counts as an opening. getWindowDoorOpeningBodies
                    // ignores null entries instead, so the two methods can disagree about the same
                    // host.
                    if (element == null)
                    {
                        hasOpenings = true;
                    }
                    else
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        // Loadable-family windows never set the flag; only an in-place window
                        // without a valid solid does. For example, with two windows where the
                        // first is in-place and has no solid, the flag turns true at index 0 and
                        // the loop stops.
                        if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace)
                        {
                            if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                hasOpenings = true;
                            }
                        }
                    }
                }
                for (int nDoor = 0; nDoor < numDoors && !hasOpenings; nDoor++)
                {
                    Autodesk.Revit.DB.Element element = cacheData.Doors.getElementAt(nDoor);
                    if (element == null)
                    {
                        hasOpenings = true;
                    }
                    else
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace)
                        {
                            if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                hasOpenings = true;
                            }
                        }
                    }
                }
                // Hosts without openings are left untouched, so their cache solids keep whatever
                // value they already had.
                if (hasOpenings)
                {
                    // An already valid cached solid is kept, so running this method again does not
                    // fetch the host geometry a second time.
                    if (!BrxGeometry.BrxSolid.isValid(cacheData.SolidWithoutWindowsDoorsOpenings))
                    {
                        // The same fetched solid is written into both cache fields, so right after
                        // this step they start out equal.
                        BrxGeometry.BrxSolid brxSolid = BrxBodyManager.instance().getSolid(elementAt, 9, true);
                        cacheData.SolidWithoutWindowsDoorsOpenings.setSolid(brxSolid.getSolid());
                        cacheData.SolidWithoutSubtractions.setSolid(brxSolid.getSolid());
                    }
                }
            }
            BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getHostSolidsWithoutWindowDoorOpening done");
            return BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// For each WDO host that carries openings, asks its cache entry to compute opening bodies
        /// and then passes each qualifying window, door and opening to getSolidForElement.
        /// Detection matches getHostSolidsWithoutWindowDoorOpening, except that null window or door
        /// entries are ignored instead of counted. Returns kInvalidData when the context or
        /// WDOHosts is missing, otherwise kOk.
        /// </summary>
        protected BrxEnums.ResultStatus getWindowDoorOpeningBodies(int nHostElements)
        {
            // Shared by ref across the getSolidForElement calls for one host. It is reset to null
            // before each host's calls, so ids gathered for one host are not passed to the next.
            ElementId[] openingElementIds = null;
            BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWindowDoorOpeningBodies");
            BrxData.BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calculationContextData == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            BrxData.BrxElementIdArray brxElementIdArray = calculationContextData.WDOHosts;
            if (brxElementIdArray == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            double stepSize = 0;
            double emittedSteps = 0;
            double accumulatedSteps = 0;
            int hostCount = brxElementIdArray.Size;
            for (int hostIndex = 0; hostIndex < hostCount; hostIndex++)
            {
                base.makeStep2(nHostElements, hostCount, ref stepSize, ref emittedSteps, ref accumulatedSteps);
                Autodesk.Revit.DB.Element elementAt = brxElementIdArray.getElementAt(hostIndex);
                if (elementAt == null)
                {
                    continue;
                }
                BrxData.BrxCacheWDOHostData cacheData = calculationContextData.getWDOHostCacheData(elementAt);
                if (cacheData == null)
                {
                    continue;
                }
                int numWindows = cacheData.Windows.Size;
                int numDoors = cacheData.Doors.Size;
                int numOpenings = cacheData.Openings.Size;
                // hasOpenings only decides whether this host is processed. The loops after it
                // repeat the per-element tests to choose which elements are handed on.
                bool hasOpenings = numOpenings > 0;
                for (int nWindow = 0; nWindow < numWindows && !hasOpenings; nWindow++)
                {
                    Autodesk.Revit.DB.Element element = cacheData.Windows.getElementAt(nWindow);
                    if (element != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace)
                        {
                            if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                hasOpenings = true;
                            }
                        }
                    }
                }
                for (int nDoor = 0; nDoor < numDoors && !hasOpenings; nDoor++)
                {
                    Autodesk.Revit.DB.Element element = cacheData.Doors.getElementAt(nDoor);
                    if (element != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace)
                        {
                            if (!BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                hasOpenings = true;
                            }
                        }
                    }
                }
                if (hasOpenings)
                {
                    // computeOpeningBodies runs before any getSolidForElement call for this host.
                    cacheData.computeOpeningBodies();
                    openingElementIds = null;
                    for (int nWindow = 0; nWindow < numWindows; nWindow++)
                    {
                        Autodesk.Revit.DB.Element element = cacheData.Windows.getElementAt(nWindow);
                        if (element != null)
                        {
                            FamilyInstance familyInstance = element as FamilyInstance;
                            // Uses the same test as the detection loop, so only in-place windows
                            // without a valid solid are passed. For example, for a host with no
                            // openings, window A (in-place, no solid) and window B (loadable
                            // family), only A reaches getSolidForElement.
                            if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace && !BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                getSolidForElement(element, elementAt, cacheData, ref openingElementIds, calculationContextData);
                            }
                        }
                    }
                    for (int nDoor = 0; nDoor < numDoors; nDoor++)
                    {
                        Autodesk.Revit.DB.Element element = cacheData.Doors.getElementAt(nDoor);
                        if (element != null)
                        {
                            FamilyInstance familyInstance = element as FamilyInstance;
                            if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null && familyInstance.Symbol.Family.IsInPlace && !BrxGeometry.BrxSolid.isValid(BrxBodyManager.instance().getSolidRef(familyInstance)))
                            {
                                getSolidForElement(element, elementAt, cacheData, ref openingElementIds, calculationContextData);
                            }
                        }
                    }
                    // Every non-null opening is passed with no family or geometry test.
                    for (int nOpening = 0; nOpening < numOpenings; nOpening++)
                    {
                        Autodesk.Revit.DB.Element element = cacheData.Openings.getElementAt(nOpening);
                        if (element != null)
                        {
                            getSolidForElement(element, elementAt, cacheData, ref openingElementIds, calculationContextData);
                        }
                    }
                }
            }
            BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWindowDoorOpeningBodies done");
            return BrxEnums.ResultStatus.kOk;
        }
        /// <summary>
        /// Adds to pHosts the curtain-wall panel instances whose bounding boxes intersect the box
        /// of pElem's solid, falling back to pHost when none qualify. pHosts is created when null
        /// and otherwise appended to, so entries from earlier calls are kept. Returns kInvalidData
        /// when pElem is null or its solid is invalid, adding nothing in those cases; every other
        /// path returns kOk.
        /// </summary>
        protected BrxEnums.ResultStatus getHostIfPanelContainer(Autodesk.Revit.DB.Element pElem, Autodesk.Revit.DB.Element pHost, ref BrxData.BrxElementIdArray pHosts)
        {
            IEnumerator<Autodesk.Revit.DB.Element> enumerator = null;
            BrxEnums.ResultStatus resultStatus;
            XYZ xYZ = null;
            CurveArray curveArray = null;
            if (pElem == null)
            {
                resultStatus = BrxEnums.ResultStatus.kInvalidData;
            }
            else
            {
                if (pHosts == null)
                {
                    pHosts = new BrxData.BrxElementIdArray();
                }
                xYZ = null;
                curveArray = null;
                // If the boundary curves cannot be computed, or either out value stays null, pHost
                // is added as the fallback and the panel search is skipped. The curves and point
                // themselves are used only for this check.
                if (BrxUtils.BrxUtil.getOpeningBoundaryCurves(pElem, pHost, null, ref curveArray, ref xYZ) != BrxEnums.ResultStatus.kOk || curveArray == null || xYZ == null)
                {
                    pHosts.add(pHost);
                    resultStatus = BrxEnums.ResultStatus.kOk;
                }
                else
                {
                    BrxGeometry.BrxSolid brxSolid = new BrxGeometry.BrxSolid();
                    brxSolid.getSolid(pElem);
                    // An invalid solid returns kInvalidData without adding pHost, unlike the other
                    // failure paths, which fall back to pHost.
                    if (!BrxGeometry.BrxSolid.isValid(brxSolid))
                    {
                        resultStatus = BrxEnums.ResultStatus.kInvalidData;
                    }
                    else
                    {
                        BrxGeometry.BrxBoundingBoxXYZ boundingBox = brxSolid.BoundingBox;
                        if (boundingBox == null)
                        {
                            pHosts.add(pHost);
                            resultStatus = BrxEnums.ResultStatus.kOk;
                        }
                        else
                        {
                            // The outline spans the solid's bounding box corners and serves as the
                            // spatial filter for the panel search.
                            Outline outline = new Outline(boundingBox.Min, boundingBox.Max);
                            if (outline == null)
                            {
                                pHosts.add(pHost);
                                resultStatus = BrxEnums.ResultStatus.kOk;
                            }
                            else
                            {
                                ElementCategoryFilter elementCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels);
                                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(BrxUtils.BrxContext.currentContext().document());
                                // Keeps only non-type instances in the curtain wall panels
                                // category whose bounding boxes intersect that outline.
                                filteredElementCollector.WhereElementIsNotElementType().WherePasses(elementCategoryFilter).WherePasses(new BoundingBoxIntersectsFilter(outline));
                                IList<Autodesk.Revit.DB.Element> elements = filteredElementCollector.ToElements();
                                if (elements == null || elements.Count == 0)
                                {
                                    pHosts.add(pHost);
                                    resultStatus = BrxEnums.ResultStatus.kOk;
                                }
                                else
                                {
                                    try
                                    {
                                        enumerator = elements.GetEnumerator();
                                        while (enumerator.MoveNext())
                                        {
                                            Autodesk.Revit.DB.Element current = enumerator.Current;
                                            // && binds tighter than ||, so an exact Panel always
                                            // qualifies, while a Wall qualifies only when it is
                                            // the sole element found. GetType equality also
                                            // excludes subclasses. For example, results {Panel,
                                            // Wall} add only the Panel, and results {Wall} add the
                                            // Wall.
                                            if (current.GetType() == typeof(Autodesk.Revit.DB.Panel) || current.GetType() == typeof(Autodesk.Revit.DB.Wall) && elements.Count == 1)
                                            {
                                                pHosts.add(current);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (enumerator != null)
                                        {
                                            enumerator.Dispose();
                                        }
                                    }
                                    // The fallback checks the whole array. If pHosts already held
                                    // entries from earlier calls and no panel matched, pHost is
                                    // not added.
                                    if (pHosts.Count == 0)
                                    {
                                        pHosts.add(pHost);
                                    }
                                    resultStatus = BrxEnums.ResultStatus.kOk;
                                }
                            }
                        }
                    }
                }
            }
            return resultStatus;
        }
        /// <summary>
        /// Returns true when pElem is a family instance with at least one subcomponent and every
        /// subcomponent that resolves to an element is a door or a window. Returns false for a
        /// non-family-instance, for an instance without subcomponents, and at the first resolved
        /// subcomponent that is neither. Null ids and ids that do not resolve are skipped, so a set
        /// made only of such ids yields true.
        /// </summary>
        protected bool areSubcomponentsWindowsAndDoorsOnly(Autodesk.Revit.DB.Element pElem)
        {
            IEnumerator<ElementId> enumerator = null;
            Autodesk.Revit.DB.Element element;
            bool flag;
            Autodesk.Revit.DB.FamilyInstance familyInstance = pElem as Autodesk.Revit.DB.FamilyInstance;
            if (familyInstance == null)
            {
                flag = false;
            }
            else
            {
                ICollection<ElementId> subComponentIds = familyInstance.GetSubComponentIds();
                if (subComponentIds == null || subComponentIds.Count == 0)
                {
                    flag = false;
                }
                else
                {
                    try
                    {
                        enumerator = subComponentIds.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            ElementId current = enumerator.Current;
                            if (current == null)
                            {
                                continue;
                            }
                            element = BrxData.BrxElementId.getElement(current);
                            if (element == null)
                            {
                                continue;
                            }
                            // A single subcomponent that is neither door nor window decides the
                            // result at once; the remaining ids are not examined.
                            if (!BrxUtils.BrxUtil.isDoor(element) && !BrxUtils.BrxUtil.isWindow(element))
                            {
                                flag = false;
                                // Returning from inside the try still runs the finally block,
                                // which disposes the enumerator.
                                return flag;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// Returns true only when the element has a demolished phase and its status in that phase
        /// is Demolished. Because &amp;&amp; short-circuits, GetPhaseStatus is never called with
        /// InvalidElementId. A null element throws NullReferenceException on the first property
        /// access.
        /// </summary>
        protected bool isElementInDemolishedPhase(Autodesk.Revit.DB.Element element)
        {
            return element.DemolishedPhaseId != ElementId.InvalidElementId && element.GetPhaseStatus(element.DemolishedPhaseId) == ElementOnPhaseStatus.Demolished;
        }
    }
}
