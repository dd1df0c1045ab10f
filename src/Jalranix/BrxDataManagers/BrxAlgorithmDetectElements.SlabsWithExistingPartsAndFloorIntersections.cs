/*
 * Builds cached floor data for foundation slabs from their Revit parts, then removes cuts and
 * joins between floors and the elements that already cut them. getSlabsWithExistingPartsGeometry
 * adds slab ids to the caller's floor list and referenced sub area ids to a second list. It then
 * turns each kept part into its own layer on the floor's cache entry, with material ids,
 * construction text, solid, area and volume. Parts that are excluded in the model are un-excluded,
 * read again after a regeneration and excluded once more. getFloorsIntersectingElements tests
 * elements of a fixed set of categories against each floor's cached solid, records some of them on
 * the floor entry, removes their cuts and joins, and regenerates the document. While collecting,
 * both methods skip cache entries already marked Computed, and both edit the model and report
 * through the base class progress bar 2.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Jalranix.BrxGeometry;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// From the list of foundation slabs, get slabs with existing part geometry
        /// </summary>
        protected ResultStatus getSlabsWithExistingPartsGeometry(List<ElementId> floorList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getSlabsWithExistingPartsGeometry");
            BrxArray arrPartElements = null;
            BrxElementIdArray mergedPartDescendants = null;
            BrxElementIdArray originalPartElements = null;
            // partElement is reused by every iteration of the geometry loop and is reset to null
            // before each lookup.
            Autodesk.Revit.DB.Part partElement = null;
            // Shared calculation context: its FoundationSlabIds drive the first loop, and its
            // getElementCacheData lookups supply the floor entries that the geometry loop fills.
            BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;

            Autodesk.Revit.DB.Document cADHostDocument = BrxContext.currentContext().document();

            List<Autodesk.Revit.DB.ElementId> referencesSource = null;

            // The bar gets three steps per foundation slab, one for each of the three loops below
            // that call makeStep2, and it is reset before the argument checks that follow.
            base.resetProgressBar2(contextData.FoundationSlabIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetGeometryForExistingParts));

            // Both lists are filled in place, so a null for either one ends the method with
            // kInvalidInput before any slab is read.
            if (pSubAreaIDs == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (floorList == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Collect floors from the all from all type of floors and put them in floorList
            BrxLogManager.instance().WriteLine("collect floors from all type of floors ");
            // Ids gathered here are appended to floorList after this loop, so they still reach
            // floorList, only behind the ids added to it directly.
            List<ElementId> elemsWithoutPartsList = new List<ElementId>();
            // The foreach casts every item of FoundationSlabIds to Element. A slab without
            // associated parts is skipped at once and takes no progress step.
            foreach (Element element in contextData.FoundationSlabIds)
            {
                if (!PartUtils.HasAssociatedParts(cADHostDocument, element.Id))
                    continue;

                // A slab whose cache entry cannot be obtained is dropped here and never reaches
                // either list.
                Jalranix.BrxData.BrxCacheFloorData floorData = BrxCacheFloorData.getCacheFloorData(element, true);
                if (floorData == null)
                {
                    continue;
                }

                // OriginalWithParts is written only for entries not yet Computed. A computed entry
                // keeps its stored flag, and its id goes to elemsWithoutPartsList.
                bool addToFloorList = false;
                if (!floorData.Computed)
                {
                    floorData.OriginalWithParts = PartUtils.HasAssociatedParts(cADHostDocument, element.Id);
                    addToFloorList = !floorData.OriginalWithParts;
                }

                if (addToFloorList)
                    floorList.Add(element.Id);
                else
                    elemsWithoutPartsList.Add(element.Id);

                // One step is taken per slab that has parts and a cache entry.
                base.makeStep2();
            }

            // collect part elements associated to floors
            using (arrPartElements = new BrxArray())
            {
                // floorList may already hold ids from the caller, so those floors are processed as
                // well, and nothing removes duplicates.
                floorList.AddRange(elemsWithoutPartsList);
                BrxLogManager.instance().WriteLine("collect part elements associated to floors; Total of " + floorList.Count + " floors");

                // get all floor elements that have associated parts
                foreach (var elementId in floorList)
                {
                    Autodesk.Revit.DB.Element element = Jalranix.BrxData.BrxElementId.getElement(elementId, cADHostDocument);
                    if (element == null)
                        continue;

                    if (BrxCacheFloorData.getCacheFloorData(element, true) == null)
                        continue;

                    // collect the sub areas referenced by the floor
                    BrxCacheManager.instance().getElementReferences(element, ref referencesSource);
                    if (referencesSource != null && referencesSource.Count > 0)
                    {
                        foreach (var referenceId in referencesSource)
                        {
                            // Only references that resolve to an element in the host document are
                            // added. pSubAreaIDs is not checked for duplicates, so a sub area
                            // referenced by two floors appears twice.
                            if (Jalranix.BrxData.BrxElementId.getElement(referenceId, cADHostDocument) != null)
                            {
                                pSubAreaIDs.Add(referenceId);
                            }
                        }
                        referencesSource = null;
                    }

                    BrxElementPartsData elementPartData = new BrxElementPartsData();
                    elementPartData.ElementId = new BrxElementId(elementId);

                    // With includePartsWithAssociatedParts false and includeAllChildren true,
                    // Revit returns parts at every level below the floor but leaves out parts that
                    // themselves have associated parts.
                    ICollection<ElementId> partIds = PartUtils.GetAssociatedParts(cADHostDocument, elementId, false, true);
                    using (mergedPartDescendants = new BrxElementIdArray())
                    {
                        foreach (var partId in partIds)
                        {
                            Autodesk.Revit.DB.Part part = Jalranix.BrxData.BrxElementId.getElement(partId, cADHostDocument) as Autodesk.Revit.DB.Part;
                            if (part == null)
                            {
                                continue;
                            }

                            bool isMerged = PartUtils.IsMergedPart(part);
                            if (!isMerged)
                            {
                                // The shared array is cleared for each part, so the size test
                                // below counts only this part's merged sub parts.
                                mergedPartDescendants.clear();
                                // A part counts as merged if Revit reports it as merged, or if
                                // getPartMergedSubPartIds returns kOk with at least one sub part.
                                // A failed call or an empty result leaves it unmerged.
                                isMerged = BrxUtil.getPartMergedSubPartIds(part, mergedPartDescendants) == ResultStatus.kOk && mergedPartDescendants.Size > 0;
                            }

                            // merged parts are only kept when they come from a single original element
                            if (isMerged)
                            {
                                using (originalPartElements = new BrxElementIdArray())
                                {
                                    // A merged part with two or more original element ids is
                                    // skipped, while one with zero or one is kept. The using block
                                    // still disposes the array when continue leaves it.
                                    BrxUtil.getPartOriginalElementIds(part, originalPartElements);
                                    if (originalPartElements.Size > 1)
                                        continue;
                                }
                            }

                            var partData = new BrxPartData();
                            if (partData == null)
                            {
                                continue;
                            }
                            partData.setPartElement(part);
                            elementPartData.Parts.Add(partData);
                        }
                        // The floor's parts entry is stored only after all its parts are examined,
                        // and one progress step is taken per floor here.
                        arrPartElements.add(elementPartData);
                        base.makeStep2();
                    }
                }

                Autodesk.Revit.DB.Material eachPartMaterial;
                Autodesk.Revit.DB.Material eachPartMaterialByLayer;
                bool bNeedRegenerate = false;
                BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + arrPartElements.size() + " floors");

                // get parts geometry
                for (int indexFloor = 0; indexFloor < arrPartElements.size(); indexFloor++)
                {
                    BrxElementPartsData elementParts = arrPartElements.getAt(indexFloor) as BrxElementPartsData;

                    if (elementParts == null || elementParts.ElementId == null)
                    {
                        continue;
                    }

                    Autodesk.Revit.DB.Element element = elementParts.ElementId.getElement();
                    if (element == null)
                    {
                        continue;
                    }

                    // Only entries not yet Computed are rebuilt. For those, Layers is cleared
                    // first, so running the method again replaces earlier layers instead of adding
                    // to them.
                    Jalranix.BrxData.BrxCacheFloorData floorData = contextData.getElementCacheData(element.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;
                    if (floorData == null || floorData.Computed)
                    {
                        continue;
                    }


                    // initialize original parts geometry of current floor
                    floorData.Layers.Clear();
                    // Each part in the entry becomes its own layer holding a single
                    // BrxCachePartData, so a floor with four parts ends with four layers.
                    for (int indexPart = 0; indexPart < elementParts.Parts.Count; indexPart++)
                    {
                        BrxPartData eachPartData = elementParts.Parts[indexPart];

                        if (eachPartData == null)
                        {
                            continue;
                        }

                        // Resetting first means that a getPartElement call which does not assign
                        // the reference leaves null, not the previous part.
                        partElement = null;
                        eachPartData.getPartElement(ref partElement);

                        if (partElement == null)
                        {
                            continue;
                        }

                        // Both material fields take the same eachPartData.Material value, so
                        // Material and MaterialByLayer below hold the same id. That id also
                        // selects the area and volume read further down.
                        eachPartMaterial = eachPartData.Material;
                        eachPartMaterialByLayer = eachPartData.Material;
                        int materialByOriginal = eachPartData.MaterialByOriginal;

                        // create layer data of each part and insert it into floor layers
                        BrxCacheLayerData newLayerData = new BrxCacheLayerData();
                        if (newLayerData == null)
                        {
                            continue;
                        }

                        floorData.Layers.Add(newLayerData);
                        // create part cache data
                        BrxCachePartData eachPartCacheData = new BrxCachePartData();
                        if (eachPartCacheData == null)
                        {
                            continue;
                        }

                        eachPartCacheData.PartIds.add(partElement);

                        eachPartCacheData.Material = new BrxElementId(eachPartMaterial.Id);
                        eachPartCacheData.MaterialByLayer = new BrxElementId(eachPartMaterialByLayer.Id);
                        // IsExcluded keeps the part's state as found in the model, read before the
                        // flag is cleared next. The restore pass uses it to find which parts to
                        // exclude again.
                        eachPartCacheData.IsExcluded = partElement.Excluded;

                        // Clearing Excluded edits the model, which needs an open Revit
                        // transaction. bNeedRegenerate makes the restore pass below run once all
                        // floors are done.
                        if (partElement.Excluded)
                        {
                            partElement.Excluded = false;
                            bNeedRegenerate = true;
                        }
                        // MaterialFromOriginalPart is set only for floors that had parts from the
                        // start, and only when MaterialByOriginal is 0. Otherwise it keeps its
                        // default.
                        if (floorData.OriginalWithParts)
                        {
                            if (materialByOriginal == 0)
                            {
                                eachPartCacheData.MaterialFromOriginalPart = new BrxElementId(eachPartMaterial.Id);
                            }
                        }

                        // Get construction parameter info of part
                        Autodesk.Revit.DB.Parameter constructionParameter = partElement.get_Parameter(BuiltInParameter.INSTANCE_STRUCT_USAGE_PARAM);
                        // INSTANCE_STRUCT_USAGE_PARAM is read as text. Parts without the parameter
                        // leave Construction unchanged.
                        if (constructionParameter != null)
                        {
                            eachPartCacheData.Construction = constructionParameter.AsString();
                        }
                        newLayerData.Parts.Add(eachPartCacheData);

                        // set part solid geometry
                        // get geometry
                        BrxSolid solidPart = BrxBodyManager.instance().getSolid(partElement);

                        // The branch follows PartExcluded on eachPartData, not the IsExcluded
                        // value read from the part above, and picks which solid receives the
                        // geometry. A new solid is stored as is when none is held yet; otherwise
                        // it is united with the stored one, and the union replaces it only if it
                        // is valid.
                        if (eachPartData.PartExcluded)
                        {
                            if (eachPartCacheData.SolidOfExcludedPart == null)
                            {
                                eachPartCacheData.SolidOfExcludedPart = solidPart;
                            }
                            else if (solidPart != null)
                            {
                                BrxSolid tempSolid = eachPartCacheData.SolidOfExcludedPart.boolOper(solidPart, BrxBoolOperType.kBoolOperUnite);
                                if (BrxSolid.isValid(tempSolid))
                                {
                                    eachPartCacheData.SolidOfExcludedPart.setSolid(tempSolid.getSolid());
                                }
                            }
                        }
                        else
                        {
                            if (eachPartCacheData.Solid == null)
                            {
                                eachPartCacheData.Solid = solidPart;
                            }
                            else if (solidPart != null)
                            {
                                BrxSolid tempSolid = eachPartCacheData.Solid.boolOper(solidPart, BrxBoolOperType.kBoolOperUnite);
                                if (BrxSolid.isValid(tempSolid))
                                {
                                    eachPartCacheData.Solid.setSolid(tempSolid.getSolid());
                                }
                            }

                            // Area and volume are added to any earlier value, so repeated parts
                            // for one entry add up. For example, 2.0 and then 3.5 give 5.5. The
                            // values come from the part itself for its material, not from the
                            // host floor.
                            eachPartCacheData.Area = partElement.GetMaterialArea(eachPartMaterialByLayer.Id, false) + eachPartCacheData.Area;
                            eachPartCacheData.Volume = partElement.GetMaterialVolume(eachPartMaterialByLayer.Id) + eachPartCacheData.Volume;
                        }
                    }

                    // Only floors that reached the part loop take a step here, and skipped entries
                    // take none.
                    base.makeStep2();
                }

                // set bool value to true to get right solid data when getting floor solid data
                if (bNeedRegenerate)
                {
                    // Regeneration runs once, after all floors, and before the excluded parts'
                    // solids are read again below.
                    BrxUtil.documentRegenerate(null);

                    //get solid geometry of excluded part
                    for (int indexFloor = 0; indexFloor < arrPartElements.size(); indexFloor++)
                    {
                        BrxElementPartsData elementParts = arrPartElements.getAt(indexFloor) as BrxElementPartsData;

                        if (elementParts == null || elementParts.ElementId == null)
                        {
                            continue;
                        }
                        Jalranix.BrxData.BrxCacheFloorData floorData = contextData.getElementCacheData(elementParts.ElementId.ElementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;
                        if (floorData == null || floorData.Computed || floorData.OriginalWithParts == false)
                        {
                            continue;
                        }

                        foreach (var eachLayerData in floorData.Layers)
                        {
                            if (eachLayerData == null)
                            {
                                continue;
                            }

                            foreach (var eachPartData in eachLayerData.Parts)
                            {
                                if (eachPartData == null || eachPartData.IsExcluded == false)
                                {
                                    continue;
                                }


                                for (int i = 0; i < eachPartData.PartIds.Count; i++)
                                {
                                    Autodesk.Revit.DB.Part partElem = eachPartData.PartIds.getElementAt(i) as Autodesk.Revit.DB.Part;
                                    if (partElem == null)
                                    {
                                        continue;
                                    }

                                    // Unlike the body manager lookup in the first pass, a fresh
                                    // solid is read from the part itself here. It is united into
                                    // SolidOfExcludedPart the same way, and the earlier solid is
                                    // kept when the union is not valid.
                                    BrxSolid solidPart = new BrxSolid();
                                    if (solidPart == null)
                                    {
                                        continue;
                                    }

                                    solidPart.getSolid(partElem);
                                    if (eachPartData.SolidOfExcludedPart == null)
                                    {
                                        eachPartData.SolidOfExcludedPart = solidPart;
                                    }
                                    else
                                    {
                                        BrxSolid tempSolid = eachPartData.SolidOfExcludedPart.boolOper(solidPart, BrxBoolOperType.kBoolOperUnite);
                                        if (BrxSolid.isValid(tempSolid))
                                        {
                                            eachPartData.SolidOfExcludedPart.setSolid(tempSolid.getSolid());
                                        }
                                    }

                                    // The part is excluded again once its geometry is taken,
                                    // restoring the state recorded in IsExcluded. No further
                                    // regeneration follows in this method.
                                    partElem.Excluded = true;
                                }
                            }
                        }
                    }
                    
                }

                // Progress is completed and the end is logged inside the using block, before
                // arrPartElements is disposed.
                base.completeProgressBar2();
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsWithExistingPartsGeometry done");
            }
            // kOk is returned whether or not any floor had parts.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Get floors intersecting Elements
        /// </summary>
        protected ResultStatus getFloorsIntersectingElements(List<ElementId> floorList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsIntersectingElements");
            ResultStatus resultStatus = ResultStatus.kOk;
            Autodesk.Revit.DB.Document cADHostDocument = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData buildingBookContextData = BrxBuildingBookManager.instance().CalculationContextData;
            // Collect all elements which will calculate intersection with floor
            List<ElementFilter> intersectionCategories = new List<ElementFilter>()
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
                new ElementCategoryFilter((BuiltInCategory)(-2001392)),
            };
            // LogicalOrFilter passes an element that matches any one of the category filters,
            // including the three given by raw numeric value.
            LogicalOrFilter eids = new LogicalOrFilter(intersectionCategories);

            bool bNeedRegenerate = false;
            // The collector spans the whole host document and does not limit itself to instances,
            // so element types in these categories are returned too. The inner loop skips
            // FamilySymbol objects.
            FilteredElementCollector fec = new FilteredElementCollector(cADHostDocument);
            fec.WherePasses(eids); //make filter work
            ICollection<Autodesk.Revit.DB.ElementId> eidsList = fec.ToElementIds();

            // With no candidates, the method returns kOk without touching the progress bar or the
            // floors.
            if (eidsList == null || eidsList.Count == 0)
            {
                return ResultStatus.kOk;
            }

            // objCache is built once from all candidate ids and reused for every floor, then
            // disposed after the regeneration passes.
            using (BrxHostObjectCache objCache = new BrxHostObjectCache())
            {
                objCache.init(eidsList);
                // There is one step per floor. makeStep2 is called at the top of each iteration,
                // so floors skipped later still advance the bar.
                base.resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFloorsIntersectingElements));
                BrxLogManager.instance().WriteLine("getFloorsIntersectingElements; iterate " + floorList.Count + " floors");

                // iterate floor list to get intersecting elements
                foreach (var elementID in floorList)
                {
                    this.makeStep2();
                    Autodesk.Revit.DB.Element element = Jalranix.BrxData.BrxElementId.getElement(elementID, cADHostDocument);
                    if (element == null)
                    {
                        continue;
                    }
                    Jalranix.BrxData.BrxCacheFloorData floorCacheData = buildingBookContextData.getElementCacheData(elementID, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;
                    // Missing or Computed cache entries are skipped, so only floors with a live
                    // entry are tested.
                    if (floorCacheData == null || floorCacheData.Computed)
                    {
                        continue;
                    }
                    // These are the elements that cut the floor solid. When the floor has none and
                    // is a family instance, the cuts on its family symbol are used instead.
                    ICollection<ElementId> floorCuttingElementIds = SolidSolidCutUtils.GetCuttingSolids(element);
                    if (floorCuttingElementIds != null && floorCuttingElementIds.Count == 0)
                    {
                        FamilyInstance floorInstance = element as FamilyInstance;
                        if (floorInstance != null && floorInstance.Symbol != null)
                        {
                            floorCuttingElementIds = SolidSolidCutUtils.GetCuttingSolids(floorInstance.Symbol);
                        }
                    }
                    // The floor's cached solid supplies the box for the quick overlap test, and a
                    // floor without a box is skipped.
                    BrxBoundingBoxXYZ floorBBox = floorCacheData.Solid.BoundingBox;
                    if (floorBBox == null) // null pointer exception - exit
                        continue;

                    // neid lives outside the inner loop and is updated only for non-null cache
                    // elements, so a null entry leaves it holding the previous element's id.
                    ElementId neid = null;

                    for (int i = 0; i < objCache.mHostObjectIds.Size; i++)
                    {
                        Autodesk.Revit.DB.Element hostElement = objCache.getElement(i);
                        if (hostElement != null)
                        {
                            neid = hostElement.Id;
                        }

                        // By operator precedence this reads as (neid equals the floor id) or (the
                        // runtime type is exactly FamilySymbol), so the floor itself and symbols
                        // are skipped.
                        if (neid != null && elementID.IntegerValue == neid.IntegerValue || (hostElement != null && hostElement.GetType() == typeof(FamilySymbol)))
                        {
                            // same element or family symbol - continue/skip - we don't need these
                            continue;
                        }

                        // first check if there is an overlap in boxes
                        var hostBox = objCache.getHostBox(i, hostElement, mView);
                        // The box test runs before the null check, so getHostBox receives
                        // hostElement and mView even when the cache entry did not resolve.
                        if (!floorBBox.intersect(hostBox))
                        {
                            continue;
                        }

                        if (hostElement == null)
                        {
                            continue;
                        }

                        // possible intersection - continue
                        // check if the element already cuts the floor element
                        bool alreadyCuttingFloor = false;
                        // The loop goes on only with elements that already cut the floor, matched
                        // either by their own id or by their family symbol's id. All others are
                        // skipped at the check below.
                        FamilyInstance fi = hostElement as FamilyInstance;

                        foreach (var temp in floorCuttingElementIds)
                        {
                            if (temp == neid || (fi != null && fi.Symbol != null && temp == fi.Symbol.Id))
                            {
                                alreadyCuttingFloor = true;
                                break;
                            }
                        }

                        if (!alreadyCuttingFloor)
                        {
                            continue;
                        }
                        // hosted generic model instances are skipped
                        if (hostElement.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel && fi != null && fi.Host != null)
                            continue;

                        // editIntersections lists the elements that cut the host. If the floor is
                        // one of them, the pair is skipped.
                        ICollection<ElementId> editIntersections = SolidSolidCutUtils.GetCuttingSolids(hostElement);
                        bool eidEqflootEidExists = false;
                        foreach (var hostElementID in editIntersections)
                        {
                            if (hostElementID == elementID)
                            {
                                eidEqflootEidExists = true;
                                break;
                            }
                        }
                        if (eidEqflootEidExists) // a cut already exists - continue
                            continue;

                        // Each remaining element that cuts the host has its join and cut with the
                        // host removed. The exceptions are floors other than the host, whose cuts
                        // on the host are kept, and unresolved ids, such as linked data, which are
                        // skipped.
                        foreach (var isecEID in editIntersections)
                        {
                            // first check, that we don't cut floors multiple times
                            Autodesk.Revit.DB.Element isecEle = Jalranix.BrxData.BrxElementId.getElement(isecEID, cADHostDocument);
                            // not interested in linked or linked element data may be not valid
                            if (isecEle == null)
                            {
                                continue;
                            }

                            if (isecEID.IntegerValue != neid.IntegerValue && Jalranix.BrxUtils.BrxUtil.isFloor(isecEle))
                            {
                                // cut of floor with floor is discouraged => skip
                                continue;
                            }
                            if (Autodesk.Revit.DB.JoinGeometryUtils.AreElementsJoined(cADHostDocument, hostElement, isecEle))
                            {
                                Autodesk.Revit.DB.JoinGeometryUtils.UnjoinGeometry(cADHostDocument, hostElement, isecEle);
                            }
                            // RemoveCutBetweenSolids takes the cut element first and the cutting
                            // element second, so this removes isecEle's cut on hostElement.
                            Autodesk.Revit.DB.SolidSolidCutUtils.RemoveCutBetweenSolids(cADHostDocument, hostElement, isecEle);
                        }
                        // The host solid is intersected with the floor's cached solid, and the
                        // host is recorded only when the result exists and its volume is not above
                        // 1e-07. For example, a volume of 0 records neid, while 0.002 does not.
                        BrxSolidConst hostSolidConst = BrxBodyManager.instance().getSolidConst(hostElement, false);
                        if (Jalranix.BrxGeometry.BrxSolidConst.isValid(hostSolidConst))
                        {
                            BrxSolid solidIntersection = hostSolidConst.boolOper(floorCacheData.Solid, BrxBoolOperType.kBoolOperIntersect);
                            if (solidIntersection != null && !(solidIntersection.Volume > 1e-07))
                            {
                                floorCacheData.IntersectingElements.add(neid);
                                bNeedRegenerate = true;
                            }
                        }
                    }
                }


                // The follow-up passes run only when some floor recorded a host in this call. They
                // then visit every floor in floorList, Computed entries included.
                if (bNeedRegenerate)
                {
                    foreach (var elementID in floorList)
                    {
                        Autodesk.Revit.DB.Element element = Jalranix.BrxData.BrxElementId.getElement(elementID, cADHostDocument);
                        if (null == element)
                        {
                            continue;
                        }

                        Jalranix.BrxData.BrxCacheFloorData floorCacheData = buildingBookContextData.getElementCacheData(elementID, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;
                        if (floorCacheData == null)
                        {
                            continue;
                        }

                        // Entries are read as Element here. For each one, the join and the cut
                        // with the floor are removed, with the floor passed as the cut element.
                        foreach (Autodesk.Revit.DB.Element intersectionElement in floorCacheData.IntersectingElements)
                        {
                            if (Autodesk.Revit.DB.JoinGeometryUtils.AreElementsJoined(cADHostDocument, element, intersectionElement))
                            {
                                Autodesk.Revit.DB.JoinGeometryUtils.UnjoinGeometry(cADHostDocument, element, intersectionElement);
                            }
                            Autodesk.Revit.DB.SolidSolidCutUtils.RemoveCutBetweenSolids(cADHostDocument, element, intersectionElement);
                        }
                    }

                    bool bModified = false;

                    foreach (var elementID in floorList)
                    {
                        Autodesk.Revit.DB.Element element = Jalranix.BrxData.BrxElementId.getElement(elementID, cADHostDocument);
                        if (element == null)
                        {
                            continue;
                        }

                        Jalranix.BrxData.BrxCacheFloorData floorCacheData = buildingBookContextData.getElementCacheData(elementID, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;

                        if (floorCacheData == null)
                        {
                            continue;
                        }

                        // Only in-place floors with recorded elements are moved one internal unit
                        // along X and, if that move succeeds, back again, so when both moves
                        // succeed the floor ends where it started. bModified is set even when the
                        // first move fails.
                        if (floorCacheData.IsInPlace && floorCacheData.IntersectingElements != null && floorCacheData.IntersectingElements.Count > 0)
                        {
                            Autodesk.Revit.DB.Location location = element.Location;
                            if (location.Move(XYZ.BasisX) == true)
                            {
                                location.Move(-XYZ.BasisX);
                            }
                            bModified = true;
                        }
                    }

                    // When any floor was moved, the document is regenerated here and again on the
                    // next line: twice in that case and once otherwise.
                    if (bModified)
                    {
                        BrxUtil.documentRegenerate(null);
                    }

                    BrxUtil.documentRegenerate(null);

                    // After regeneration, the body manager is asked for each recorded element's
                    // solid with the flag true, and the returned value is not kept.
                    foreach (var elementID in floorList)
                    {
                        Autodesk.Revit.DB.Element element = Jalranix.BrxData.BrxElementId.getElement(elementID, cADHostDocument);
                        if (element == null)
                        {
                            continue;
                        }

                        Jalranix.BrxData.BrxCacheFloorData floorCacheData = buildingBookContextData.getElementCacheData(elementID, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as Jalranix.BrxData.BrxCacheFloorData;
                        if (floorCacheData == null)
                        {
                            continue;
                        }

                        foreach (Autodesk.Revit.DB.Element intersectingElement in floorCacheData.IntersectingElements)
                        {
                            BrxBodyManager.instance().getSolidConst(intersectingElement, true);
                        }
                    }
                }

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsIntersectingElements done");
                base.completeProgressBar2();
            }
            // resultStatus is never reassigned, so every return from this method yields kOk.
            return resultStatus;
        }
    }
}
