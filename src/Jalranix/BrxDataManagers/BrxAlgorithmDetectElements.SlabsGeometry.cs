/*
 * Gathers the foundation slabs listed in the shared calculation context, creates Revit parts for
 * the ones that still need them, and then fills each slab's cached layers with part entries that
 * carry material, area, volume and united solids. The first pass splits the slabs into new slabs
 * (added to floorList) and already-computed slabs (held in tmpFloorList), and parts are created
 * for the valid new ones. The second pass runs over both groups: it collects the elements each
 * slab references, gives slabs that still have no parts one excluded entry per layer, and records
 * the parts of the other slabs. After a regeneration, the third pass matches each recorded part to
 * a layer by material and merges it with any existing entry on that layer that has the same
 * material.
 */
using System.Collections.Generic;
using System.Linq;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using static Autodesk.Revit.DB.BuiltInCategory;
namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Returns kNullReference if either list is null and kOk otherwise. floorList is appended
        /// to, not replaced, and pSubAreaIDs receives the ids of referenced elements that have a
        /// category. The method creates parts, sets part parameters and clears the Excluded flag,
        /// so the document must be open for modification when it is called.
        /// </summary>
        protected ResultStatus getSlabsGeometry(List<ElementId> floorList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getSlabsGeometry");
            Document doc = BrxContext.currentContext().document();
            List<ElementId> tmpList = null;
            BrxElementIdArray elementIDSlabsList = null;
            BrxArray floorsWithPartsElementsArray = null;
            BrxElementIdArray hostedPartsIDs = null;
            Part slabPartElement = null;
            Material partMaterial = null;
                // pdata supplies both the slab ids read here and the per-element cache lookup used
                // in the third pass, so all three passes work on the same cached floor objects.
                BrxBuildingBookCalculationContextData pdata = BrxBuildingBookManager.instance().CalculationContextData;


            // The range is three steps per foundation slab because each pass calls makeStep2
            // roughly once per slab. For example, 4 slabs give 12 steps.
            resetProgressBar2(pdata.FoundationSlabIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFoundationSlabGeometry));
            if (pSubAreaIDs == null)
                return ResultStatus.kNullReference;

            if (floorList == null)
                return ResultStatus.kNullReference;
            // Holds slabs whose cache data was already computed. They are added to floorList only
            // after part creation, so they are processed in the second pass but never passed to
            // CreateParts.
            List<ElementId> tmpFloorList = new List<ElementId>();

            using (elementIDSlabsList = new BrxElementIdArray())
            {
            elementIDSlabsList.add(pdata.FoundationSlabIds);
            BrxLogManager.instance().WriteLine("collect slabs from all type of slabs Total of " + elementIDSlabsList.Size + " elements");

            foreach (Element pFloor in elementIDSlabsList )
            {
                // Slabs that already have parts are left out of all later passes.
                if (PartUtils.HasAssociatedParts(doc, pFloor.Id))
                    continue;

                BrxCacheFloorData floorData = BrxCacheFloorData.getCacheFloorData(pFloor, true);
                if (floorData == null)
                    continue;

                // OriginalWithParts is stored on the cache here. The third pass uses it to pick
                // the fallback category material and to decide whether to set
                // MaterialFromOriginalPart.
                if (floorData.Computed == false)
                {
                    bool hasAssociated = PartUtils.HasAssociatedParts(doc, pFloor.Id);
                    floorData.OriginalWithParts = hasAssociated;
                    if (!hasAssociated)
                    {
                        floorList.Add(pFloor.Id);
                        makeStep2();
                        continue;
                    }
                    
                }
                tmpFloorList.Add(pFloor.Id);
                
                makeStep2();
            }
            BrxLogManager.instance().WriteLine("generate slab part elements");
            if (floorList != null && floorList.Count > 0)
            {
                List<ElementId> validList = new List<ElementId>();
                foreach (ElementId floorId in floorList)
                {
                    List<ElementId> tmp1 = new List<ElementId>();
                    tmp1.Add(floorId);
                    if (PartUtils.AreElementsValidForCreateParts(doc, tmp1))
                        validList.Add(floorId);
                }

                if (validList.Count > 0)
                {
                    if (PartUtils.AreElementsValidForCreateParts(doc, validList))
                    {
                        BrxLogManager.instance().WriteLine("create parts for " + validList.Count + " elements");
                        PartUtils.CreateParts(doc, validList);

                        // Regenerating makes the new parts visible to the HasAssociatedParts and
                        // GetAssociatedParts calls in the next loop.
                        BrxUtil.documentRegenerate(null);
                    }
                }
            }

            using (floorsWithPartsElementsArray = new BrxArray())
            {
                // The logged count is taken before tmpFloorList is appended, so it shows only the
                // floors that went through part creation.
                BrxLogManager.instance().WriteLine("collect part elements associated to floors; Total of " + floorList.Count + " elements");
                floorList.AddRange(tmpFloorList);
                
                    foreach ( ElementId floorId in floorList )
                    {
                        Element pFloor = BrxElementId.getElement(floorId, doc);
                        if (pFloor == null)
                            continue;
                        BrxCacheFloorData floorData = BrxCacheFloorData.getCacheFloorData(pFloor, true);
                        if (floorData == null)
                            continue;
                    // tmpList is filled by reference. It is set back to null after use so the next
                    // floor's lookup does not start from the previous floor's ids.
                    BrxCacheManager.instance().getElementReferences(pFloor, ref tmpList);
                    if (tmpList != null && tmpList.Count > 0)
                    {
                        foreach (ElementId curId in tmpList)
                        {
                            Element refElement = BrxElementId.getElement(curId, doc);
                            if (refElement != null && refElement.Category != null)
                            {
                                pSubAreaIDs.Add(curId);
                            }
                        }
                        tmpList = null;
                    }
                        // A floor that still has no parts is marked invalid. Each of its layers
                        // gets one excluded cache entry whose area and volume are the floor's
                        // totals for that layer's new material. For example, a two-layer floor
                        // gains two excluded entries.
                        if ( PartUtils.HasAssociatedParts ( doc, floorId ) == false )
                        {
                            makeStep2();
                            floorData.IsValid = false;
                            foreach (BrxCacheLayerData pLayer in floorData.Layers)
                            {
                                BrxCachePartData pPartCache = new BrxCachePartData();
                                if ( pPartCache != null)
                                {
                                    pPartCache.Area = pFloor.GetMaterialArea(pLayer.TypeLayerData.NewMaterialId.ElementId, false) + pPartCache.Area;
                                    pPartCache.Volume = pFloor.GetMaterialVolume(pLayer.TypeLayerData.NewMaterialId.ElementId) + pPartCache.Volume;
                                    pPartCache.IsExcluded = true;
                                    pLayer.Parts.Add(pPartCache);
                                }
                            }
                            continue;
                        }
                        // Only floors that have parts reach this point, and each one adds exactly
                        // one entry to floorsWithPartsElementsArray, even when none of its parts
                        // is kept.
                        BrxElementPartsData pElementParts = new BrxElementPartsData();
                        pElementParts.ElementId = new BrxElementId(floorId);
                        // The first flag leaves out parts that have parts of their own, and the
                        // second includes all descendants. A merged part that came from more than
                        // one original element is skipped, so a part shared with other elements is
                        // not recorded for this floor.
                        foreach (ElementId partID in PartUtils.GetAssociatedParts(doc, floorId, false, true))
                        {
                            slabPartElement = BrxElementId.getElement(partID, doc) as Part;
                            if (slabPartElement == null)
                                continue;

                            if (PartUtils.IsMergedPart(slabPartElement) == true)
                            {
                                using (hostedPartsIDs = new BrxElementIdArray())
                                {
                                    BrxUtil.getPartOriginalElementIds(slabPartElement, hostedPartsIDs);
                                    if (hostedPartsIDs.Size > 1)
                                    {
                                        continue;
                                    }
                                }
                            }
                            BrxPartData pPartElement = new BrxPartData();
                            if (pPartElement == null )
                                continue;

                            pPartElement.setPartElement(slabPartElement);
                            pElementParts.Parts.Add(pPartElement);
                        }
                        // This second query also includes parts that have their own parts. It only
                        // changes each part's state: the parameter is set from 0 to 1, and
                        // Excluded is cleared.
                        foreach (ElementId partId in PartUtils.GetAssociatedParts(doc, floorId, true, true))
                        {
                            slabPartElement = BrxElementId.getElement(partId, doc) as Part;
                            if (slabPartElement == null)
                                continue;

                            Parameter param = slabPartElement.get_Parameter((BuiltInParameter)(-1001128));
                            if (param == null)
                                continue;

                            if (param.AsInteger() == 0)
                                param.Set(1);
                            if (slabPartElement.Excluded == true)
                                slabPartElement.Excluded = false;
                        }
                        floorsWithPartsElementsArray.add(pElementParts);
                        
                        makeStep2();
                    }
                
            // Regenerating applies the parameter and exclusion changes before any solids, areas or
            // volumes are read in the third pass.
            BrxUtil.documentRegenerate(null);

            BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + floorsWithPartsElementsArray.size() + " floors");
            for (int i = 0; i < floorsWithPartsElementsArray.size(); i++)
            {
                BrxElementPartsData pElementParts = floorsWithPartsElementsArray.getAt(i) as BrxElementPartsData;
                if (pElementParts == null || pElementParts.ElementId == null )
                    continue;
                Element pBrxFloorParts = pElementParts.ElementId.getElement();
                if (pBrxFloorParts == null)
                    continue;
                // The cache object is fetched through the context, so the layer and part data
                // added below are stored on the same cache the rest of the calculation reads.
                BrxCacheFloorData pFloor = pdata.getElementCacheData(pBrxFloorParts.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                if (pFloor == null)
                    continue;
                for (int j = 0; j < pElementParts.Parts.Count; j++)
                {
                    BrxPartData pPartData = pElementParts.Parts[j];
                    if (pPartData == null)
                        continue;
                    slabPartElement = null;
                    pPartData.getPartElement(ref slabPartElement);
                    if (slabPartElement == null)
                        continue;

                    // pPartMaterial is the material recorded on the part data and is the key used
                    // to group parts. partMaterial is the material resolved from the part element
                    // and is the key used to find the layer and to measure area and volume.
                    Material pPartMaterial = pPartData.Material;
                    partMaterial = null;
                    BrxUtil.getElementMaterial(slabPartElement, false,false, ref partMaterial);
                    if (partMaterial == null)
                    {
                        // When no material resolves and the part reports a single material id of
                        // -1 (the invalid id), the fallback is the material of the Parts category
                        // if the floor originally had parts, and otherwise the material of the
                        // Structural Foundation category.
                        ICollection<ElementId> mmm = slabPartElement.GetMaterialIds(false);
                        if (mmm != null && mmm.Count == 1)
                        {
                            foreach (ElementId item in mmm)
                            {
                                if (item.IntegerValue == -1)
                                {
                                    Category tempCategory = null;
                                    ResultStatus rs;
                                    
                                    if (pFloor.OriginalWithParts)
                                    {
                                        rs = BrxCacheManager.instance().getCategory(BuiltInCategory.OST_Parts, ref tempCategory);
                                    }
                                    else
                                    {
                                        rs = BrxCacheManager.instance().getCategory(BuiltInCategory.OST_StructuralFoundation, ref tempCategory);
                                    }
                                    if (tempCategory != null)
                                    {
                                        partMaterial = tempCategory.Material;
                                    }
                                }
                            }
                        }
                        // If the category gives no material either, the material recorded on the
                        // part data is used. If that is also null, the part is skipped.
                        if (partMaterial == null)
                        {
                            partMaterial = pPartData.Material;
                            if (partMaterial == null)
                                continue;
                        }
                    }

                    bool isMaterialFromOriginal = pPartData.MaterialByOriginal == 0 ? true : false;

                    int indexOfMaterial = -1;
                    bool isOnLayer = true;
                    // An in-place floor must have exactly one layer, and every part goes onto that
                    // layer, which takes the part's material. For other floors the layer is the
                    // one whose material matches partMaterial, and a part with no matching layer
                    // is skipped.
                    if (pFloor.IsInPlace)
                    {
                        if (pFloor.Layers.Count != 1)
                            continue;
                        indexOfMaterial = 0;
                        BrxCacheLayerData pLayer = pFloor.Layers[0];
                        if (pLayer == null )
                            continue;

                        pLayer.TypeLayerData.MaterialId.setElement(pPartMaterial);
                    }
                    else
                    {
                        ResultStatus rs = pFloor.findLayerByMaterial(partMaterial.Id, ref indexOfMaterial);
                        if (rs == ResultStatus.kNotFound || indexOfMaterial < 0)
                        {
                            continue;
                        }
                    }

                    BrxCacheLayerData pLayerData = pFloor.Layers[indexOfMaterial];
                    if (pLayerData == null )
                        continue;

                    // Check to see if this part is going to take on this layer or combine with a part on this
                    // layer of the same material.
                    BrxCachePartData partDataCache = null;
                    // Scans the layer's existing entries for one whose material id equals the
                    // part's material id. The loop stops at the first match, and partDataCache is
                    // reset to null on each miss, so it ends up null when nothing matches.
                    if (pPartMaterial != null)
                    {
                        int cptPart = 0;
                        int size = pLayerData.Parts.Count;
                        while (cptPart < size)
                        {
                            partDataCache = pLayerData.Parts[cptPart];
                            if (partDataCache != null)
                            {
                                if (partDataCache.Material.ElementId.IntegerValue == pPartMaterial.Id.IntegerValue)
                                    break;
                                partDataCache = null;
                            }
                            cptPart++;
                        }
                    }

                    // A new entry starts from this one part, with the part's material, the layer
                    // material and the part's Excluded state. The original part material is
                    // recorded only for floors that originally had parts and parts whose material
                    // came from the original element.
                    if (partDataCache == null)
                    {
                        partDataCache = new BrxCachePartData();
                        if (partDataCache == null )
                            continue;

                        partDataCache.PartIds.add(slabPartElement);
                        partDataCache.Material = new BrxElementId(pPartMaterial.Id);
                        partDataCache.MaterialByLayer = new BrxElementId(partMaterial.Id);
                        partDataCache.IsExcluded = slabPartElement.Excluded;
                        if (pFloor.OriginalWithParts == true && isMaterialFromOriginal )
                            partDataCache.MaterialFromOriginalPart = new BrxElementId(pPartMaterial.Id);
                        pLayerData.Parts.Add(partDataCache);
                    }
                    else
                    {
                        // When the part merges into an existing entry, isOnLayer becomes false.
                        // The entry becomes non-excluded as soon as any part merged into it is not
                        // excluded.
                        isOnLayer = false;
                        partDataCache.PartIds.add(slabPartElement);
                        if (partDataCache.IsExcluded == true)
                            if (pPartData.PartExcluded == false)
                                partDataCache.IsExcluded = false;
                    }

                    BrxSolid solid = BrxBodyManager.instance().getSolid(slabPartElement);
                    // The solids of included parts are united into Solid and the solids of
                    // excluded parts into SolidOfExcludedPart. A union result is kept only if it
                    // is valid; otherwise the earlier solid stays as it was.
                    if (pPartData.PartExcluded == false)
                    {
                        if (partDataCache.Solid == null)
                            partDataCache.Solid = solid;
                        else if (solid != null)
                        {
                            BrxSolid boolResult = partDataCache.Solid.boolOper(solid, BrxBoolOperType.kBoolOperUnite);
                            if (BrxSolid.isValid(boolResult) == true)
                            {
                                partDataCache.Solid.setSolid(boolResult.getSolid());
                            }
                        }
                        // Area and volume are added for every part of a floor that is not in
                        // place. For an in-place floor they are added only when the part created a
                        // new entry, so a second part with the same material on the single layer
                        // adds nothing.
                        if ((pFloor.IsInPlace && isOnLayer) || !pFloor.IsInPlace)
                        {
                            // For a real material, the quantities come from the floor's own
                            // material area and volume for partMaterial. For the no-material
                            // placeholder, they come from the part's solid. For example, a part
                            // solid with surface area 12 and volume 3 adds 12 and 3 to the entry.
                            if (partMaterial.Id.Compare(BrxBuildingBookManager.instance().NoMaterialElement.Id) != 0)
                            {
                                partDataCache.Area = pBrxFloorParts.GetMaterialArea(partMaterial.Id, false) + partDataCache.Area;
                                partDataCache.Volume = pBrxFloorParts.GetMaterialVolume(partMaterial.Id) + partDataCache.Volume;
                            }
                            else if (solid != null)
                            {
                                partDataCache.Area += solid.SurfaceArea;
                                partDataCache.Volume += solid.Volume;
                            }
                        }
                    }
                    else
                    {
                        if (partDataCache.SolidOfExcludedPart == null)
                            partDataCache.SolidOfExcludedPart = solid;
                        else if (solid != null)
                        {
                            BrxSolid boolResult = partDataCache.SolidOfExcludedPart.boolOper(solid, BrxBoolOperType.kBoolOperUnite);
                            if (BrxSolid.isValid(boolResult) == true)
                            {
                                partDataCache.SolidOfExcludedPart.setSolid(boolResult.getSolid());
                            }
                        }
                    }
                }
                makeStep2();
            }
            completeProgressBar2();
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometry done");
            }
            }
            return ResultStatus.kOk;
        }
    }
}
