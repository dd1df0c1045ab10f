/*
 * Collects the floors of the current calculation context that have Revit parts and fills their
 * cache entries with one layer per part, including material, construction text, area, volume and
 * solid geometry. The first pass sorts the context floors into the caller's list, with
 * not-yet-computed floors that report no parts ahead of the others. The second pass gathers each
 * listed floor's sub areas and usable parts into a temporary array. The third pass turns those
 * parts into cached layers. Excluded parts are switched back on for the geometry read, and if any
 * were, the document is regenerated and excluded solids are rebuilt before those parts are
 * excluded again.
 */
using System.Collections.Generic;
using System.Linq;

using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Class for layer calculation algorithm.
    /// This class calculates the Layers of an element using simple method
    /// while detecting elements from drawing.
    /// </summary>
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Get the floors with elements that have parts.
        /// </summary>
        protected ResultStatus getFloorsWithExistingPartsGeometry(List<ElementId> floorList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsWithExistingPartsGeometry");
            List<ElementId> subAreaIds = null;
            BrxElementIdArray allParts = null;
            BrxElementIdArray originalElementIds = null;
            Autodesk.Revit.DB.Part partElement = null;

            Autodesk.Revit.DB.Document doc = BrxContext.currentContext().document();

            subAreaIds = null;

            BrxBuildingBookCalculationContextData bCcData = BrxBuildingBookManager.instance().CalculationContextData;

            // The secondary progress bar is sized for three steps per context floor, one for each
            // pass below, and it is reset before the input checks, so a null argument still leaves
            // it reset.
            this.resetProgressBar2(bCcData.FloorIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetGeometryForExistingParts));
            // Both lists are filled by this method and belong to the caller; neither is cleared
            // first, so entries already in them stay in front of the new ones.
            if (pSubAreaIDs == null)
                return ResultStatus.kInvalidInput;
            if (floorList == null)
                return ResultStatus.kInvalidInput;

            List<ElementId> floorList2 = new List<ElementId>();

            BrxLogManager.instance().WriteLine("collect floors from all type of floors ");
            // Floors without any associated parts are skipped at once, so the cache below is only
            // created or read for floors that have parts.
            foreach (Autodesk.Revit.DB.Element floor in bCcData.FloorIds)
            {
                if (!Autodesk.Revit.DB.PartUtils.HasAssociatedParts(doc, floor.Id))
                    continue;
                Jalranix.BrxData.BrxCacheFloorData pCacheData = Jalranix.BrxData.BrxCacheFloorData.getCacheFloorData(floor, true);

                if (pCacheData == null)
                    continue;

                // For a floor whose cache is not yet computed, the parts check is stored as
                // OriginalWithParts; the later passes read this flag to set
                // MaterialFromOriginalPart and to choose which floors get excluded solids rebuilt.
                if (!pCacheData.Computed)
                {
                    bool OriginalWithParts = Autodesk.Revit.DB.PartUtils.HasAssociatedParts(doc, floor.Id);
                    pCacheData.OriginalWithParts = OriginalWithParts;
                    if (!OriginalWithParts)
                    {
                        // Floors found without parts are added to floorList straight away, while
                        // all others wait in floorList2 and are appended after them.
                        floorList.Add(floor.Id);
                        makeStep2(); // makeprogress ++
                        continue;
                    }
                }
                floorList2.Add(floor.Id);
                makeStep2(); // makeprogress ++
            }

            BrxArray result = new BrxArray();

            // The array of per-floor part data lives only for the rest of this method and is
            // disposed when the block ends.
            using (result)
            {
                floorList.AddRange(floorList2);
                
                BrxLogManager.instance().WriteLine("collect part elements associated to floors; Total of " + floorList.Count + " floors");
                foreach (ElementId floor in floorList)
                {
                    // Ids that no longer resolve to an element, or whose floor cache cannot be
                    // obtained, are skipped without a progress step.
                    Autodesk.Revit.DB.Element floorElement = BrxElementId.getElement(floor, doc);
                    
                    if (floorElement == null)
                        continue;

                    Jalranix.BrxData.BrxCacheFloorData pCacheData = Jalranix.BrxData.BrxCacheFloorData.getCacheFloorData(floorElement, true);
                    
                    if (pCacheData == null)
                        continue;

                    // Get SubAreas and put them in pSubAreaIDs ids list
                    BrxCacheManager.instance().getElementReferences(floorElement, ref subAreaIds);
                    // Only sub area ids that still resolve to an element in the document are
                    // copied to pSubAreaIDs; the local list is then set back to null, as it was
                    // before the first floor.
                    if (subAreaIds != null && subAreaIds.Count > 0)
                    {
                        foreach (ElementId itIdSubArea in subAreaIds)
                        {
                            if (BrxElementId.getElement(itIdSubArea, doc) != null)
                            {
                                pSubAreaIDs.Add(itIdSubArea);
                                continue;
                            }
                        }
                        subAreaIds = null;
                    }

                    BrxElementPartsData pElementPartsData = new BrxElementPartsData();
                    pElementPartsData.ElementId = new BrxElementId(floor);
                    // Revit's GetAssociatedParts is called with includePartsWithAssociatedParts
                    // false and includeAllChildren true, so it returns every descendant part
                    // except parts that have parts of their own.
                    ICollection<ElementId> associatedParts = Autodesk.Revit.DB.PartUtils.GetAssociatedParts(doc, floor, false, true);
                    using (allParts = new BrxElementIdArray())
                    {
                        foreach (ElementId itIds in associatedParts)
                        {
                            Autodesk.Revit.DB.Part part = BrxElementId.getElement(itIds, doc) as Autodesk.Revit.DB.Part;
                            
                            if (part == null)
                                continue;

                            // A part counts as merged either when Revit reports it so or when the
                            // utility call finds at least one merged sub part; allParts is shared
                            // by all parts of this floor, so it is cleared before each call.
                            bool bIsMerged = Autodesk.Revit.DB.PartUtils.IsMergedPart(part);
                            if (!bIsMerged)
                            {
                                allParts.clear();
                                if (BrxUtil.getPartMergedSubPartIds(part, allParts) == ResultStatus.kOk && allParts.Size > 0)
                                    bIsMerged = true;
                            }

                            if (bIsMerged)
                            {
                                // A merged part built from more than one original element is left
                                // out of this floor's part list; for example, two parts merged
                                // from two different floors give a Size of 2 and are skipped.
                                using (originalElementIds = new BrxElementIdArray())
                                {
                                    ResultStatus result_3 = BrxUtil.getPartOriginalElementIds(part, originalElementIds);
                                    if (originalElementIds.Size > 1)
                                        continue;
                                }
                            }

                            BrxPartData pPartData = new BrxPartData();
                            if (pPartData == null)
                                continue;

                            pPartData.setPartElement(part);

                            pElementPartsData.Parts.Add(pPartData);
                        }
                        // The floor's entry is added even when none of its parts qualified, so the
                        // third pass still makes a progress step for it.
                        result.add(pElementPartsData);

                        makeStep2(); // makeprogress ++
                    }
                }

                // ------------------------
                // Gets the geometry and material from parts of a floor
                // ------------------------

                bool bRegenerateDocument = false;

                BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + result.size() + " floors");
                // Floors whose cache is already computed are left as they are; for the others,
                // every part becomes its own layer holding exactly one part record.
                for (int iD = 0; iD < result.size(); ++iD)
                {
                    BrxElementPartsData elementPartsData = result.getAt(iD) as BrxElementPartsData;
                    if (elementPartsData == null || elementPartsData.ElementId == null)
                        continue;

                    Autodesk.Revit.DB.Element pElement = elementPartsData.ElementId.getElement();
                    if (pElement == null)
                        continue;

                    Jalranix.BrxData.BrxCacheFloorData pCacheData = bCcData.getElementCacheData(pElement.Id, Jalranix.BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                         as Jalranix.BrxData.BrxCacheFloorData;

                    if (pCacheData == null || pCacheData.Computed)
                        continue;

                    // Clearing the layers first stops a repeated run from stacking new layers on
                    // top of the ones stored before.
                    pCacheData.Layers.Clear();
                    for (int i = 0; i < elementPartsData.Parts.Count; ++i)
                    {
                        Jalranix.BrxData.BrxPartData pPart = elementPartsData.Parts[i];

                        if (pPart == null)
                            continue;

                        partElement = null;
                        pPart.getPartElement(ref partElement);
                        if (partElement == null)
                            continue;

                        Autodesk.Revit.DB.Material elementMaterial = pPart.Material;
                        Autodesk.Revit.DB.Material layerMaterial = pPart.Material;
                        int pMaterialByOriginal = pPart.MaterialByOriginal;

                        Jalranix.BrxData.BrxCacheLayerData pCacheLayerData = new Jalranix.BrxData.BrxCacheLayerData();
                        if (pCacheLayerData == null)
                            continue;

                        pCacheData.Layers.Add(pCacheLayerData);

                        Jalranix.BrxData.BrxCachePartData pCachePartData = new Jalranix.BrxData.BrxCachePartData();
                        if (pCachePartData == null)
                            continue;

                        // The part record keeps the Revit part, its material twice (as material
                        // and as layer material), and whether the part was excluded when it was
                        // read.
                        pCachePartData.PartIds.add(partElement);
                        pCachePartData.Material = new BrxElementId(elementMaterial.Id);
                        pCachePartData.MaterialByLayer = new BrxElementId(layerMaterial.Id);
                        pCachePartData.IsExcluded = partElement.Excluded;

                        // Excluded is changed on the document element here, so the caller must be
                        // inside an open Revit transaction.
                        if (partElement.Excluded)
                        {
                            // Processing excluded parts, we need to set this part exclude to false temporarily
                            // For processing the original geometry of the floor, we need is not excluded
                            // We put back the original value after geometry generation.
                            partElement.Excluded = false;
                            bRegenerateDocument = true;
                        }

                        // The material is copied to MaterialFromOriginalPart only for floors
                        // flagged OriginalWithParts whose part data reports MaterialByOriginal as
                        // 0.
                        if (pCacheData.OriginalWithParts)
                            if (pMaterialByOriginal == 0)
                                pCachePartData.MaterialFromOriginalPart = new BrxElementId(elementMaterial.Id);

                        Autodesk.Revit.DB.Parameter lFloorInfo;
                        // The text of this built-in parameter, when the part has it, is stored as
                        // the construction name of the part record.
                        lFloorInfo = partElement.get_Parameter((BuiltInParameter)(-1001139));
                        if (lFloorInfo != null)
                        {
                            pCachePartData.Construction = lFloorInfo.AsString();
                        }

                        // Add the part to the layer data
                        pCacheLayerData.Parts.Add(pCachePartData);

                        // The solid is read after any temporary un-exclusion above; which solid
                        // field receives it depends on PartExcluded from the part data, not on the
                        // Excluded flag just changed on the element.
                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(partElement);
                        if (pPart.PartExcluded == false)
                        {
                            if (pCachePartData.Solid == null)
                            {
                                // set the geometry
                                pCachePartData.Solid = partSolid;
                            }
                            else
                            {
                                if (partSolid != null)
                                {
                                    // When the record already holds a solid, the new part solid is
                                    // subtracted from it, and the stored solid is replaced only if
                                    // the result is valid, so a failed Boolean keeps the earlier
                                    // geometry.
                                    BrxSolid optSolid = pCachePartData.Solid.boolOper(partSolid, BrxBoolOperType.kBoolOperSubtract);
                                    if (BrxSolid.isValid(optSolid))
                                        pCachePartData.Solid.setSolid(optSolid.getSolid());
                                }
                            }

                            // Area and volume are read on the part element for the layer
                            // material. Parts that share a material each add only their own
                            // amount for that material.
                            pCachePartData.Area += partElement.GetMaterialArea(layerMaterial.Id, false);
                            pCachePartData.Volume += partElement.GetMaterialVolume(layerMaterial.Id);
                        }
                        else
                        {
                            // Excluded parts keep their geometry apart in SolidOfExcludedPart and
                            // add nothing to the record's area or volume.
                            if (pCachePartData.SolidOfExcludedPart == null)
                            {
                                // set the geometry
                                pCachePartData.SolidOfExcludedPart = partSolid;
                            }
                            else
                            {
                                if (partSolid != null)
                                {
                                    BrxSolid optSolid = pCachePartData.SolidOfExcludedPart.boolOper(partSolid, BrxBoolOperType.kBoolOperSubtract);
                                    if (BrxSolid.isValid(optSolid))
                                        pCachePartData.SolidOfExcludedPart.setSolid(optSolid.getSolid());
                                }
                            }
                        }
                    }
                    // One progress step is made per floor entry, including entries skipped because
                    // their cache is missing or already computed.
                    makeStep2(); // makeprogress ++
                }

                // Regeneration runs only when at least one part was switched from excluded to
                // included, so the document reflects those changes before the excluded solids are
                // read again.
                if (bRegenerateDocument)
                {
                    BrxUtil.documentRegenerate(null);

                    // process the solid of the excluded parts.
                    for (int iD = 0; iD < result.size(); ++iD)
                    {
                        Jalranix.BrxData.BrxElementPartsData pElementPartsData = result.getAt(iD) as Jalranix.BrxData.BrxElementPartsData;
                        if (pElementPartsData == null || pElementPartsData.ElementId == null)
                            continue;

                        Jalranix.BrxData.BrxCacheFloorData pCacheData = bCcData.getElementCacheData(pElementPartsData.ElementId.ElementId,
                                        Jalranix.BrxData.BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                                        as Jalranix.BrxData.BrxCacheFloorData;

                        if (pCacheData == null || pCacheData.Computed)
                            continue;

                        // Only floors flagged OriginalWithParts are visited, so Excluded is set
                        // back to true here only for the parts of those floors.
                        if (!pCacheData.OriginalWithParts)
                            continue;

                        IEnumerator<Jalranix.BrxData.BrxCacheLayerData> layersIt = pCacheData.Layers.GetEnumerator();
                        while (layersIt.MoveNext())
                        {
                            Jalranix.BrxData.BrxCacheLayerData pCacheLayerData = layersIt.Current;
                            if (pCacheLayerData == null)
                                continue;

                            IEnumerator<Jalranix.BrxData.BrxCachePartData> partsIt = pCacheLayerData.Parts.GetEnumerator();
                            while (partsIt.MoveNext())
                            {
                                Jalranix.BrxData.BrxCachePartData pCachePartData = partsIt.Current;

                                // Records not marked as excluded, or holding no part ids, have
                                // nothing to rebuild.
                                if (pCachePartData == null
                                    || !pCachePartData.IsExcluded
                                    || pCachePartData.PartIds.Size <= 0)
                                    continue;

                                for (int iP = 0; iP < pCachePartData.PartIds.Count; ++iP)
                                {
                                    Autodesk.Revit.DB.Part pPart = pCachePartData.PartIds.getElementAt(iP) as Autodesk.Revit.DB.Part;
                                    if (pPart == null)
                                        continue;

                                    BrxSolid pSolid = new BrxSolid();
                                    if (pSolid == null)
                                        continue;

                                    // The solid is filled from the regenerated part and then
                                    // merged into SolidOfExcludedPart in the same way as above:
                                    // the first solid is stored, and later ones are subtracted
                                    // when the result is valid.
                                    pSolid.getSolid(pPart);

                                    if (pCachePartData.SolidOfExcludedPart == null)
                                        pCachePartData.SolidOfExcludedPart = pSolid;
                                    else
                                    {
                                        BrxSolid optSolid = pCachePartData.SolidOfExcludedPart.boolOper(pSolid, BrxBoolOperType.kBoolOperSubtract);
                                        if (BrxSolid.isValid(optSolid))
                                            pCachePartData.SolidOfExcludedPart.setSolid(optSolid.getSolid());
                                    }
                                    // Restoring Excluded after the solid is read returns the part
                                    // to its state before this method ran.
                                    pPart.Excluded = true;
                                }
                            }
                        }
                    }
                }
                this.completeProgressBar2();

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsWithExistingPartsGeometry done");

            }
            // The status is kOk even when single floors or parts were skipped along the way; only
            // null input lists give kInvalidInput.
            return ResultStatus.kOk;
        }
    }
}
