/*
 * Extends BrxAlgorithmDetectElements with two roof passes that read and change the open Revit
 * document and write their results into the roof entries of the shared calculation context cache.
 * The first collects the Revit parts of each roof and rebuilds that roof's cached layers from
 * them. Each kept part becomes one layer carrying its material, construction, area, volume and,
 * for excluded parts, a united solid. The second scans elements of a fixed set of categories for
 * overlap with each roof's cached solid, detaches cuts and joins, and records the overlapping
 * elements on the roof's cache entry. Both methods skip roofs whose cache entry is missing or
 * already Computed, and both report through progress bar 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        // internal methods //

        protected ResultStatus getRoofsWithExistingPartsGeometry(BrxElementIdArray basicRoofIds)
        {
            // Works in three passes over the roofs, all inside the using block that owns
            // roofsWithPartsData: collect the usable parts of each roof, build one cached layer
            // per part, then, only when some excluded parts were switched back in, read their
            // regenerated solids and exclude them again.
            BrxCachePartData partDataCache = null;
            BrxCacheRoofLayerData roofLayerCache = null;

            // A null array returns kInvalidInput before anything is logged or the progress bar is
            // touched; an empty array runs through and returns kOk without changing any cache.
            if ((basicRoofIds == null))
                return ResultStatus.kInvalidInput;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofsWithExistingPartsGeometry");


            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

            // The bar is sized at two steps per roof: one in the collection pass and one in the
            // geometry pass. Roofs skipped in the collection pass never step, so the bar can stop
            // short of full before completeProgressBar2 closes it.
            resetProgressBar2(basicRoofIds.Size * 2, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetGeometryForExistingParts));

            // Holds one BrxElementPartsData per roof that passed the checks below; it is disposed
            // when this block ends, so every pass that reads it must stay inside.
            using (BrxArray roofsWithPartsData = new BrxArray())
            {
                BrxLogManager.instance().WriteLine("collect part elements associated to roofs; Total of "
                        + basicRoofIds.Count + " roofs");

                foreach (Autodesk.Revit.DB.Element elementIt in basicRoofIds)
                {
                    if (elementIt == null)
                        continue;

                    // A roof with no roof cache data is dropped here and gets no progress step in
                    // either pass.
                    if (BrxCacheRoofData.getCacheRoofData(elementIt, true) == null)
                        continue;

                    BrxElementPartsData elementPartsData = new BrxElementPartsData();
                    elementPartsData.ElementId = new BrxElementId(elementIt.Id);

                    ICollection<Autodesk.Revit.DB.ElementId> associatedPartIds = PartUtils.GetAssociatedParts(doc, elementIt.Id, false, true);

                    using (BrxElementIdArray mergedPartIdArray = new BrxElementIdArray())
                    {
                        // Each associated id is resolved to a Part; ids that are not parts are
                        // skipped.
                        foreach (Autodesk.Revit.DB.ElementId assoizePartIdIt in associatedPartIds)
                        {
                            Autodesk.Revit.DB.Part partIt = BrxElementId.getElement(assoizePartIdIt, doc) as Autodesk.Revit.DB.Part;

                            if (partIt == null)
                                continue;

                            // A part counts as merged if Revit reports it as merged, or, failing
                            // that, if the sub-part lookup succeeds and returns at least one id.
                            bool partIsMerged = Autodesk.Revit.DB.PartUtils.IsMergedPart(partIt);
                            if (!partIsMerged)
                            {
                                // The id array is reused for every part of this roof, so it must
                                // be cleared before each lookup or earlier sub-part ids would be
                                // counted again.
                                mergedPartIdArray.clear();
                                ResultStatus mergedStatus = BrxUtil.getPartMergedSubPartIds(partIt, mergedPartIdArray);
                                if (mergedStatus == ResultStatus.kOk && mergedPartIdArray.Size > 0)
                                    partIsMerged = true;
                            }

                            if (partIsMerged)
                            {
                                using (BrxElementIdArray partIdArray = new BrxElementIdArray())
                                {
                                    // A merged part built from more than one original element is
                                    // dropped. Only parts whose origin is a single element are
                                    // cached for this roof.
                                    ResultStatus originalStatus = BrxUtil.getPartOriginalElementIds(partIt, partIdArray);

                                    if (partIdArray.Size > 1)
                                        continue;
                                }
                            }

                            BrxPartData partData = new BrxPartData();

                            if (partData == null)
                                continue;

                            partData.setPartElement(partIt);

                            elementPartsData.Parts.Add(partData);
                        }

                        // The roof is added even when no part was kept; its Parts list is then
                        // empty, and the next pass only clears its layers.
                        ResultStatus result = roofsWithPartsData.add(elementPartsData);


                        makeStep2();
                    }
                }


                bool partsExcluded = false;
                int k, l;


                BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + roofsWithPartsData.size()
                    + " roofs");

                for (k = 0; k < roofsWithPartsData.size(); k++)
                {
                    // The second pass re-reads each collected roof and looks up its cache entry by
                    // element id. An entry already marked Computed keeps its existing layers.
                    BrxElementPartsData elementData = roofsWithPartsData.getAt(k) as BrxElementPartsData;
                    if (elementData == null || elementData.ElementId == null)
                        continue;

                    Autodesk.Revit.DB.Element element = elementData.ElementId.getElement();
                    if (element == null)
                        continue;

                    BrxCacheRoofData elementCache = calculationContextData.getElementCacheData(element.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;

                    if (elementCache == null || elementCache.Computed)
                        continue;

                    // Layers are rebuilt from scratch on every run, one layer holding one
                    // BrxCachePartData per kept part. For example, a roof with three kept parts
                    // ends with three layers.
                    elementCache.Layers.Clear();


                    for (l = 0; l < elementData.Parts.Count; l++)
                    {
                        BrxPartData partData = elementData.Parts[l];

                        if (partData == null)
                            continue;

                        Autodesk.Revit.DB.Part partElement = null;
                        partData.getPartElement(ref partElement);

                        if (partElement == null)
                            continue;

                        Autodesk.Revit.DB.Material partMaterial = partData.Material;

                        // Both variables read partData.Material, so Material and MaterialByLayer
                        // below always receive the same id.
                        Autodesk.Revit.DB.Material roofLayerMaterial = partData.Material;
                        // A MaterialByOriginal of zero is what makes the original-part material
                        // get recorded further down for roofs with OriginalWithParts.
                        int partOriginalMaterialArea = partData.MaterialByOriginal;

                        roofLayerCache = new BrxCacheRoofLayerData();
                        if (roofLayerCache == null)
                            continue;

                        elementCache.Layers.Add(roofLayerCache);

                        partDataCache = new BrxCachePartData();
                        if (partDataCache == null) continue;

                        partDataCache.PartIds.add(partElement);

                        partDataCache.Material = new BrxElementId(partMaterial.Id);
                        partDataCache.MaterialByLayer = new BrxElementId(roofLayerMaterial.Id);
                        // IsExcluded stores the exclusion state as it was before the switch below;
                        // the third pass relies on it to know which parts to exclude again.
                        partDataCache.IsExcluded = partElement.Excluded;

                        // Excluded parts of roofs with OriginalWithParts set are switched back in
                        // for now, so that the regenerate below gives them real geometry. The flag
                        // then triggers the pass that excludes them again.
                        if (partElement.Excluded && elementCache.OriginalWithParts)
                        {
                            partElement.Excluded = false;
                            partsExcluded = true;
                        }

                        if (elementCache.OriginalWithParts && partOriginalMaterialArea == 0)
                        {
                            partDataCache.MaterialFromOriginalPart = new BrxElementId(partMaterial.Id);
                        }

                        Autodesk.Revit.DB.Parameter constructionParameter = partElement.get_Parameter(BuiltInParameter.DPART_CONSTRUCTION);
                        if (constructionParameter != null)
                            partDataCache.Construction = constructionParameter.AsString();

                        roofLayerCache.Parts.Add(partDataCache);

                        // For a part switched back in just above, the document has not been
                        // regenerated yet. The third pass reads that part's solid again after
                        // regenerating.
                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(partElement);

                        // Area and volume are read from the roof element for the layer material,
                        // not from the part itself. For example, two non-excluded parts sharing a
                        // material on a roof with 50 units of that material each receive 50.
                        if (!partData.PartExcluded)
                        {
                            partDataCache.Area = element.GetMaterialArea(roofLayerMaterial.Id, false) + partDataCache.Area;
                            partDataCache.Volume = element.GetMaterialVolume(roofLayerMaterial.Id) + partDataCache.Volume;
                        }
                        else
                        {
                            // For parts marked excluded, the solid is kept instead of area and
                            // volume. When a solid is already stored, the new one is united into
                            // it, and the union replaces the stored solid only if it is valid;
                            // otherwise the stored solid stays as it was.
                            if (partDataCache.SolidOfExcludedPart == null)
                                partDataCache.SolidOfExcludedPart = partSolid;
                            else
                            {
                                if (partSolid != null)
                                {
                                    BrxSolid tmpSolid = partDataCache.SolidOfExcludedPart.boolOper(partSolid, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(tmpSolid))
                                        partDataCache.SolidOfExcludedPart.setSolid(tmpSolid.getSolid());
                                }
                            }
                        }
                    }

                    makeStep2();
                }


                // partsExcluded is set only for roofs with OriginalWithParts, which is the same
                // condition the loop below filters on.
                if (partsExcluded)
                {
                    // The regenerate must run before any solid is read, so that the parts switched
                    // back in have real geometry.
                    BrxUtil.documentRegenerate(null);

                    // exclude now each layers excluded parts
                    for (k = 0; k < roofsWithPartsData.size(); k++)
                    {
                        BrxElementPartsData elementData = roofsWithPartsData.getAt(k) as BrxElementPartsData;
                        if (elementData == null || elementData.ElementId == null)
                            continue;

                        BrxCacheRoofData elementCache = calculationContextData.getElementCacheData(elementData.ElementId.ElementId,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;

                        if (elementCache == null || elementCache.Computed || !elementCache.OriginalWithParts)
                            continue;

                        foreach (BrxCacheRoofLayerData roofLayerIt in elementCache.Layers)
                        {
                            if (roofLayerIt == null) continue;

                            foreach (BrxCachePartData part in roofLayerIt.Parts)
                            {
                                if (part == null || !part.IsExcluded)
                                    continue;

                                // For each excluded part, the regenerated solid is read and united
                                // into SolidOfExcludedPart, and only then is the part excluded
                                // again. Reversing these steps would read the solid of an excluded
                                // part.
                                for (l = 0; l < part.PartIds.Count; l++)
                                {
                                    Autodesk.Revit.DB.Part partId = part.PartIds.getElementAt(l) as Autodesk.Revit.DB.Part;
                                    if (partId == null) continue;

                                    BrxSolid partSolid = new BrxSolid();
                                    if (partSolid == null)
                                        continue;

                                    // The new BrxSolid is filled from the part's current geometry,
                                    // which exists now that the document has been regenerated.
                                    partSolid.getSolid(partId);

                                    if (part.SolidOfExcludedPart == null)
                                        part.SolidOfExcludedPart = partSolid;
                                    else
                                    {
                                        BrxSolid tmpSolid = part.SolidOfExcludedPart.boolOper(partSolid, BrxBoolOperType.kBoolOperUnite);
                                        if (BrxSolid.isValid(tmpSolid))
                                            part.SolidOfExcludedPart.setSolid(tmpSolid.getSolid());
                                    }

                                    partId.Excluded = true;
                                }
                            }
                        }
                    }
                }

                // Closed here whether or not the re-exclusion pass ran.
                completeProgressBar2();

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofsWithExistingPartsGeometry done");
            }


            // Returns kOk even when every roof was skipped; skipped roofs leave no trace apart
            // from their missing layers.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// For each uncomputed roof, walks the cached candidate elements whose boxes overlap the
        /// roof's solid and which appear among the roof's cutting solids. It strips the non-roof
        /// cuts and joins from each such candidate, intersects the candidate with the roof solid,
        /// and records it when the common volume is at most 1e-07. If anything was recorded, it
        /// unjoins the roofs from those elements, regenerates, and refreshes their bodies.
        /// </summary>
        protected ResultStatus getRoofsIntersectingElements(BrxElementIdArray roofList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofsIntersectingElements");

            int j;

            Document doc = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

             BrxBoundingBoxXYZ roofBox = null;
            BrxBoundingBoxXYZ e1 = null;

            bool roofHasIntersectingElements = false;

            BrxBodyManager solidsManager = BrxBodyManager.instance();
            // The body manager supplies every solid used below; without it the method returns
            // kInvalidInput before any document change.
            if (solidsManager is null)
                return ResultStatus.kInvalidInput;


            // Fifteen categories are combined with a logical OR. The collector is not limited to
            // instances, so element types in these categories can also pass; family symbols are
            // dropped in the loop.
            List<ElementFilter> listOfFilter = new List<ElementFilter>();
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructConnections));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StairsRuns));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralStiffener));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralTruss));
            listOfFilter.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFramingSystem));

            LogicalOrFilter categoryIntersectingElementsFilter = new LogicalOrFilter(listOfFilter);

            FilteredElementCollector elementIdsGetCollector = new FilteredElementCollector(doc);
            elementIdsGetCollector.WherePasses(categoryIntersectingElementsFilter);

            ICollection<Autodesk.Revit.DB.ElementId> intersectingElementIdsToGet = elementIdsGetCollector.ToElementIds();

            // When no element matches, nothing else runs: the progress bar is not reset or
            // completed, the done line is not logged, and the result is still kOk.
            if (intersectingElementIdsToGet != null && intersectingElementIdsToGet.Count != 0)
            {
                using (BrxHostObjectCache hostObjectCache = new BrxHostObjectCache())
                {
                    // The cache is initialised from the collected ids; index j below refers to
                    // positions in this cache.
                    hostObjectCache.init(intersectingElementIdsToGet);

                    resetProgressBar2(roofList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetRoofsIntersectingElements));

                    BrxLogManager.instance().WriteLine("getRoofsIntersectingElements; iterate " + roofList.Count
                        + " roofs");

                    foreach (Autodesk.Revit.DB.Element rid in roofList)
                    {
                        // The step is taken before any skip, so each roof in the list counts
                        // exactly once.
                        makeStep2();

                        if (rid == null)
                            continue;

                        Autodesk.Revit.DB.ElementId roofId = rid.Id;

                        BrxCacheRoofData roofData = calculationContextData.getElementCacheData(roofId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;
                        if (roofData == null)
                            continue;

                        if (roofData.Computed)
                            continue;

                        // When the roof reports no cutting solids and is a family instance, the
                        // cutting solids of its symbol are used instead. This list decides which
                        // neighbours are processed.
                        ICollection<Autodesk.Revit.DB.ElementId> cuttingSolidIds = SolidSolidCutUtils.GetCuttingSolids(rid);
                        if (cuttingSolidIds != null && cuttingSolidIds.Count == 0)
                        {
                            FamilyInstance familyInstance = rid as FamilyInstance;
                            if (familyInstance != null && familyInstance.Symbol != null)
                                cuttingSolidIds = SolidSolidCutUtils.GetCuttingSolids(familyInstance.Symbol);
                        }

                        // The overlap test uses the bounding box of the roof's cached solid, so
                        // roofData.Solid must already be set for every roof reaching this point.
                        roofBox = roofData.Solid.BoundingBox;

                        if (roofBox == null)
                            continue;

                        e1 = null;
                        Autodesk.Revit.DB.Element hostObjectElement = null;
                        Autodesk.Revit.DB.ElementId hostObjectId = null;

                        for (j = 0; j < hostObjectCache.mHostObjectIds.Size; j++)
                        {
                            // hostObjectId changes only when an element is found. A null element
                            // keeps the previous id, but it is dropped after the box test.
                            hostObjectElement = hostObjectCache.getElement(j);
                            if (hostObjectElement != null)
                                hostObjectId = hostObjectElement.Id;

                            // The roof itself is in the candidate list when its category matches,
                            // and is skipped by comparing integer ids.
                            if (hostObjectId != null && roofId.IntegerValue == hostObjectId.IntegerValue)
                                continue;

                            if (hostObjectElement != null && hostObjectElement.GetType() == typeof(Autodesk.Revit.DB.FamilySymbol))
                                continue;

                            // The candidate's box is taken from the cache for the view held in
                            // mView.
                            e1 = hostObjectCache.getHostBox(j, hostObjectElement, mView);

                            if (!roofBox.intersect(e1))
                                continue;

                            if (hostObjectElement == null)
                                continue;

                            bool currentElementCanIntersect = true;
                            FamilyInstance structuralFamilyInstance = hostObjectElement as FamilyInstance;

                            // A candidate goes on only if the roof lists it, or its symbol, as a
                            // cutting solid. For example, a column whose symbol cuts the roof
                            // continues, while a wall missing from the list is skipped by the next
                            // check.
                            foreach (Autodesk.Revit.DB.ElementId cuttingElementId in cuttingSolidIds)
                            {
                                if (cuttingElementId == hostObjectId || structuralFamilyInstance != null && structuralFamilyInstance.Symbol != null && cuttingElementId == structuralFamilyInstance.Symbol.Id)
                                {
                                    currentElementCanIntersect = false;
                                    break;
                                }
                            }

                            if (currentElementCanIntersect)
                                continue;

                            // Generic model instances that have a host are skipped.
                            if (hostObjectElement.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel &&
                                structuralFamilyInstance != null && structuralFamilyInstance.Host != null)
                            {
                                continue;
                            }

                            // If the roof is among the candidate's own cutting solids, the
                            // candidate is skipped.
                            ICollection<Autodesk.Revit.DB.ElementId> elementCuttingSolidIds = SolidSolidCutUtils.GetCuttingSolids(hostObjectElement);

                            currentElementCanIntersect = true;
                            foreach (Autodesk.Revit.DB.ElementId cuttingElementId in elementCuttingSolidIds)
                            {
                                if (cuttingElementId == roofId)
                                {
                                    currentElementCanIntersect = false;
                                    break;
                                }
                            }

                            if (!currentElementCanIntersect)
                                continue;

                            // Every element cutting the candidate is unjoined from it and its
                            // solid-solid cut removed, except roofs other than the candidate
                            // itself, which stay attached.
                            foreach (Autodesk.Revit.DB.ElementId cuttingElementId in elementCuttingSolidIds)
                            {
                                Autodesk.Revit.DB.Element cuttingElement = BrxElementId.getElement(cuttingElementId, doc);
                                if (cuttingElement != null)
                                {
                                    if (cuttingElementId.IntegerValue != hostObjectId.IntegerValue && BrxUtil.isRoof(cuttingElement))
                                        continue;

                                    if (JoinGeometryUtils.AreElementsJoined(doc, hostObjectElement, cuttingElement))
                                        JoinGeometryUtils.UnjoinGeometry(doc, hostObjectElement, cuttingElement);

                                    SolidSolidCutUtils.RemoveCutBetweenSolids(doc, hostObjectElement, cuttingElement);
                                }
                            }

                            // The candidate's solid is fetched with false here, unlike the refresh
                            // with true after regenerating further below.
                            BrxSolidConst tmpSolid = solidsManager.getSolidConst(hostObjectElement, false);
                            if (!BrxSolidConst.isValid(tmpSolid))
                                continue;

                            BrxSolid intersectionSolid = tmpSolid.boolOper(roofData.Solid, BrxBoolOperType.kBoolOperIntersect);

                            if (intersectionSolid == null)
                                continue;

                            // The candidate is recorded when the intersection volume is not above
                            // 1e-07, which includes zero and a value that is not a number. For
                            // example, a volume of 0 is recorded, while a volume of 0.5 is not.
                            if (!(intersectionSolid.Volume > 1e-07))
                            {
                                roofData.IntersectingElements.add(hostObjectId);
                                roofHasIntersectingElements = true;
                            }
                        }
                    }

                    if (roofHasIntersectingElements)
                    {
                        // This pass covers every roof with a cache entry, Computed or not, and
                        // detaches each roof from all of its recorded elements.
                        foreach (Autodesk.Revit.DB.Element rid in roofList)
                        {
                            if (rid == null)
                                continue;

                            BrxCacheRoofData roofData = calculationContextData.getElementCacheData(rid.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                                as BrxCacheRoofData;
                            if (roofData == null) continue;

                            Autodesk.Revit.DB.Element tmpElement = null;
                            foreach (Autodesk.Revit.DB.Element rElem in roofData.IntersectingElements)
                            {
                                tmpElement = rElem;
                                if (JoinGeometryUtils.AreElementsJoined(doc, rid, tmpElement))
                                    JoinGeometryUtils.UnjoinGeometry(doc, rid, tmpElement);

                                SolidSolidCutUtils.RemoveCutBetweenSolids(doc, rid, tmpElement);
                            }
                        }

                        bool bodyInvalidated = false;
                        foreach (Autodesk.Revit.DB.Element rid in roofList)
                        {
                            if (rid == null)
                                continue;

                            BrxCacheRoofData roofData = calculationContextData.getElementCacheData(rid.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;
                            if (roofData == null)
                                continue;

                            // An in-place roof with recorded elements is moved one unit along X
                            // and, only if that move succeeds, moved back. bodyInvalidated is set
                            // even when the first move fails.
                            if (roofData.IsInPlace)
                            {
                                if (roofData.IntersectingElements != null && roofData.IntersectingElements.Count != 0)
                                {
                                    Autodesk.Revit.DB.Location rLocation = rid.Location;

                                    if (rLocation.Move(Autodesk.Revit.DB.XYZ.BasisX)) // Move roof element position
                                    {
                                        rLocation.Move(-Autodesk.Revit.DB.XYZ.BasisX); // Shift element position to original
                                    }
                                    bodyInvalidated = true;
                                }
                            }
                        }

                        // The document is regenerated twice when a roof was moved and once
                        // otherwise; the refresh below needs the regenerated geometry.
                        if (bodyInvalidated)
                            BrxUtil.documentRegenerate(null);

                        BrxUtil.documentRegenerate(null);

                        // The bodies of the recorded elements are refreshed with the true flag, as
                        // the comment says. The roofs' own bodies are not refreshed here.
                        foreach (Autodesk.Revit.DB.Element rid in roofList)
                        {
                            if (rid == null)
                                continue;

                            BrxCacheRoofData roofData = calculationContextData.getElementCacheData(rid.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheRoofData;
                            if (roofData == null)
                                continue;

                            Autodesk.Revit.DB.Element tmpElement = null;
                            foreach (Autodesk.Revit.DB.Element rElem in roofData.IntersectingElements)
                            {
                                tmpElement = rElem;

                                solidsManager.getSolidConst(tmpElement, true); // update body
                            }
                        }
                    }

                    // Both the done log line and completion of the progress bar happen only on the
                    // path where candidate elements were found.
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofsIntersectingElements done");
                    completeProgressBar2();
                }
            }

            // kOk is returned whether or not any intersecting element was recorded.
            return ResultStatus.kOk;
        }
    }
}
