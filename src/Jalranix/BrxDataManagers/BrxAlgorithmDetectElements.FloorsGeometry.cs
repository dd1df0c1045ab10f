/*
 * Fills the cached floor data of the building book calculation with per-layer part records that
 * carry area, volume and united solids, grouped by material. The first pass splits floors without
 * Revit parts into those not yet computed, which go into floorList, and those already computed.
 * Parts are then created for the valid floors in floorList and the document is regenerated. The
 * second pass collects referenced sub-area ids, records excluded layer entries for floors that
 * still lack parts, and gathers each floor's parts while making them valid and not excluded. After
 * another regeneration, the third pass resolves each part's material to a floor layer and merges
 * it into that layer's records; these model changes need an open Revit transaction.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;


namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Returns kInvalidInput when either list is null and kOk otherwise; failures on single
        /// floors or parts are skipped without an error. floorList is extended, never cleared, so
        /// ids the caller already put in it are processed too. pSubAreaIDs is only appended to.
        /// </summary>
        protected ResultStatus getFloorsGeometry(List<ElementId> floorList, List<ElementId> pSubAreaIDs)
        {
            // Locals are declared up front and reused across the passes; part, partData, floorData
            // and r are overwritten by later loops, so no value carries meaning from one pass into
            // the next.
            Autodesk.Revit.DB.Document document;
            Autodesk.Revit.DB.Element element;
            // Passed by ref to getElementReferences for each floor; it is set back to null after
            // each non-empty result so a later floor does not start from the previous floor's
            // list.
            List<ElementId> reference = null;
            BrxElementIdArray IDsFloors = new BrxElementIdArray();
            BrxElementIdArray pIDResult;
            BrxArray elements;
            ICollection<ElementId> associatedParts;
            Parameter parIsValid;
            BrxPartData partData;
            BrxElementPartsData elementPartsData;
            BrxCacheFloorData floorData;
            bool bOriginalWithParts;
            Material layerMaterial;
            // Receives the category whose material is the fallback when a part reports only the
            // material id -1.
            Category materialElement = null;
            int iIndex;
            BrxCacheLayerData layerDa;
            int iIndex2;
            BrxCachePartData partData2;
            Autodesk.Revit.DB.Part part;
            Material material;
            double newVolume;
            BrxSolid tmpSolidExcludedTemp;
            double newVolume2;
            BrxSolid tmpSolidTemp;
            BrxSolid tmpSolidUnionTemp;
            ResultStatus r;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometry");

            document = BrxContext.currentContext().document();

            reference = null;

            // Floor ids and cache entries come from the shared calculation context; this method
            // reads it and updates the floor cache entries it holds.
            BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;

            // Reserves three progress steps for each floor in the calculation context; each pass
            // takes steps, and completeProgressBar2 closes the bar at the end.
            resetProgressBar2(calculationContextData.FloorIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetFloorGeometry));

            // Both lists are written to later, so a null for either stops the method before any
            // change to the model.
            if (pSubAreaIDs == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (floorList == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Collects floors that have no parts but whose cache data is already computed; they
            // skip part generation and join floorList before the second pass.
            List<ElementId> lsFloorsIds = new List<ElementId>();

            // IDsFloors is disposed when this block ends, and the block encloses every pass.
            using (IDsFloors)
            {
                // Copies the context's floor ids so the first pass walks every floor of the
                // current calculation.
                IDsFloors.add(calculationContextData.FloorIds);

                // start with floors that do not have parts
                BrxLogManager.instance().WriteLine("collect floors from all type of floors Total of " + IDsFloors.Size + " elements");
                // Each floor here ends in one of three ways: skipped, added to floorList, or added
                // to lsFloorsIds.
                foreach (Autodesk.Revit.DB.Element floor in IDsFloors)
                {
                    // Floors that already have parts get no step and no sorting here; later passes
                    // see them only if the caller already placed them in floorList.
                    if (PartUtils.HasAssociatedParts(document, floor.Id))
                    { // floors with parts will be process on the next step
                        continue;
                    }

                    // A null cache entry means there is nothing to fill for this floor, so it is
                    // skipped without a progress step.
                    BrxCacheFloorData floorDat = BrxCacheFloorData.getCacheFloorData(floor, true);

                    if (floorDat == null)
                    {
                        continue;
                    }

                    // For uncomputed floors the current part state is stored as OriginalWithParts;
                    // the third pass uses it to pick the fallback category and to decide whether
                    // MaterialFromOriginalPart is recorded.
                    if (!floorDat.Computed)
                    {
                        bOriginalWithParts = PartUtils.HasAssociatedParts(document, floor.Id);
                        floorDat.OriginalWithParts = bOriginalWithParts;

                        // Uncomputed floors without parts go to floorList so parts can be
                        // generated for them in the next step.
                        if (!bOriginalWithParts)
                        {
                            floorList.Add(floor.Id);
                            makeStep2();
                            continue;
                        }
                    }

                    // Reached for floors whose cache data is already computed; they stay out of
                    // part generation and rejoin floorList before the second pass.
                    lsFloorsIds.Add(floor.Id);

                    makeStep2();
                }



                // generate parts
                BrxLogManager.instance().WriteLine("generate floor part elements");

                // floorList is known to be non-null here; the Count test skips part generation
                // when no floor was collected.
                if (floorList != null && floorList.Count > 0)
                {
                    List<ElementId> Ids = new List<ElementId>();

                    // Each id is tested on its own so one floor that cannot be divided does not
                    // make the combined check below fail for all of them.
                    foreach (ElementId id in floorList)
                    {
                        List<ElementId> ids = new List<ElementId>();
                        ids.Add(id);
                        if (PartUtils.AreElementsValidForCreateParts(document, ids) == true)
                        {
                            Ids.Add(id);
                        }
                    }

                    if (Ids.Count > 0)
                    {
                        // The filtered set is checked once more as a whole before any parts are
                        // created.
                        bool resultStatus = PartUtils.AreElementsValidForCreateParts(document, Ids);

                        if (resultStatus == true)
                        {
                            BrxLogManager.instance().WriteLine("create parts for " + Ids.Count + " elements");

                            // Parts for all valid floors are created in one call; the regeneration
                            // that follows brings them into the model before the second pass
                            // queries them.
                            PartUtils.CreateParts(document, Ids);

                            BrxUtil.documentRegenerate(null);
                        }
                    }
                }

                // Holds one BrxElementPartsData for each floor that has parts, for use by the
                // third pass; it is disposed when the block ends.
                using (elements = new BrxArray())
                {
                    // gather part elements by floor element; get and clasify data for the existing parts of the floors
                    BrxLogManager.instance().WriteLine("collect part elements associated to floors; Total of " + floorList.Count + " elements");
                    // Computed floors are appended after the ones just divided, so the second pass
                    // covers both groups and the caller gets both back in floorList.
                    floorList.AddRange(lsFloorsIds);
                    foreach (ElementId floorid in floorList)
                    {
                        // Ids that no longer resolve to an element, or floors without cache data,
                        // are skipped without a progress step.
                        Autodesk.Revit.DB.Element floor = BrxElementId.getElement(floorid, document);
                        if (floor == null)
                        {
                            continue;
                        }

                        floorData = BrxCacheFloorData.getCacheFloorData(floor, true);
                        if (floorData == null)
                        {
                            continue;
                        }

                        // References of this floor whose element exists and has a category are
                        // appended to pSubAreaIDs; ids repeated across floors are not filtered
                        // out.
                        BrxCacheManager.instance().getElementReferences(floor, ref reference);
                        if (reference != null && reference.Count > 0)
                        {
                            foreach (ElementId referenceId in reference)
                            {
                                Autodesk.Revit.DB.Element referenceElement = BrxElementId.getElement(referenceId, document);
                                if (referenceElement != null && referenceElement.Category != null)
                                {
                                    pSubAreaIDs.Add(referenceId);
                                }
                            }
                            reference = null;
                        }

                        // A floor still without parts, for example one that failed the
                        // create-parts check, is marked not valid. It gets one excluded part
                        // record per layer, holding the floor's own area and volume for that
                        // layer's material.
                        if (PartUtils.HasAssociatedParts(document, floorid) == false)
                        {
                            makeStep2();

                            floorData.IsValid = false;

                            foreach (BrxCacheLayerData cacheLayerData in floorData.Layers)
                            {
                                BrxCachePartData partDat = new BrxCachePartData();
                                if (partDat == null)
                                {
                                    continue;
                                }

                                // Both values are read from the floor element for the layer's
                                // NewMaterialId, not from any part; these records carry no solid.
                                partDat.Area = floor.GetMaterialArea(cacheLayerData.TypeLayerData.NewMaterialId.ElementId, false) + partDat.Area;

                                partDat.Volume = floor.GetMaterialVolume(cacheLayerData.TypeLayerData.NewMaterialId.ElementId) + partDat.Volume;

                                partDat.IsExcluded = true;

                                cacheLayerData.Parts.Add(partDat);
                            }
                            continue;
                        }

                        BrxElementPartsData elemPartsData = new BrxElementPartsData();

                        elemPartsData.ElementId = new BrxElementId(floorid);

                        // Passing includePartsWithAssociatedParts false and includeAllChildren
                        // true returns the parts at every depth that are not divided further, so
                        // each piece of the floor appears once.
                        associatedParts = PartUtils.GetAssociatedParts(document, floorid, false, true);

                        foreach (ElementId associatedPartId in associatedParts)
                        {
                            part = BrxElementId.getElement(associatedPartId, document) as Autodesk.Revit.DB.Part;
                            if (part == null)
                            {
                                continue;
                            }

                            // A merged part built from more than one original element is left out,
                            // so geometry shared with other elements is not credited to this
                            // floor; only the id count is checked, not r.
                            if (PartUtils.IsMergedPart(part))
                            {
                                using (pIDResult = new BrxElementIdArray())
                                {
                                    r = BrxUtil.getPartOriginalElementIds(part, pIDResult);

                                    if (pIDResult.Size > 1)
                                    {
                                        continue;
                                    }
                                }
                            }

                            // Each kept part gets a BrxPartData that stores the part element; the
                            // third pass reads it back with getPartElement.
                            partData = new BrxPartData();
                            if (partData == null)
                            {
                                continue;
                            }

                            partData.setPartElement(part);

                            elemPartsData.Parts.Add(partData);
                        }

                        // The second query also includes parts that were divided further, so every
                        // part in the floor's tree is visited.
                        associatedParts = PartUtils.GetAssociatedParts(document, floorid, true, true);

                        foreach (ElementId associatedPartId in associatedParts)
                        {
                            part = BrxElementId.getElement(associatedPartId, document) as Autodesk.Revit.DB.Part;
                            if (part == null)
                            {
                                continue;
                            }

                            parIsValid = part.get_Parameter(BuiltInParameter.PARAM_IS_VALID_OBJECT);
                            if (parIsValid == null)
                            {
                                continue;
                            }

                            // Parts that read 0 are set to 1, and excluded parts are included
                            // again, before the regeneration and the geometry reads that follow.
                            if (parIsValid.AsInteger() == 0)
                            {
                                parIsValid.Set(1);
                            }

                            if (part.Excluded)
                            {
                                part.Excluded = false;
                            }
                        }
                        // A floor with parts gets a record here even if every one of its parts was
                        // skipped above.
                        elements.add(elemPartsData);

                        makeStep2();
                    }

                    // Regenerate the document before fetching geometry data.
                    BrxUtil.documentRegenerate(null);

                    // Get the solid geometry and materials of each part
                    BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + elements.size() + " floors");
                    // Third pass: every part of each floor record is placed into one of the
                    // floor's layers and merged with earlier parts of the same material.
                    for (iIndex = 0; iIndex < elements.size(); ++iIndex)
                    {
                        elementPartsData = elements.getAt(iIndex) as BrxElementPartsData;
                        if (elementPartsData != null)
                        {
                            if (elementPartsData.ElementId != null)
                            {
                                element = elementPartsData.ElementId.getElement();
                                if (element != null)
                                {
                                    // The cache entry is looked up again from the calculation
                                    // context by element id; floors without an entry there are
                                    // skipped without a progress step.
                                    floorData = calculationContextData.getElementCacheData(element.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                    if (floorData != null)
                                    {
                                        for (iIndex2 = 0; iIndex2 < elementPartsData.Parts.Count; ++iIndex2)
                                        {
                                            partData = elementPartsData.Parts[iIndex2];
                                            if (partData != null)
                                            {
                                                part = null;
                                                partData.getPartElement(ref part);
                                                if (part != null)
                                                {
                                                    // material is the part's own material as stored in
                                                    // BrxPartData; layerMaterial, resolved below,
                                                    // decides which floor layer the part belongs to.
                                                    material = partData.Material;
                                                    layerMaterial = null;
                                                    BrxUtil.getElementMaterial(part, false, false, ref layerMaterial);
                                                    if (layerMaterial == null)
                                                    {
                                                        // The category fallback applies only when the part
                                                        // reports exactly one material id and that id is -1.
                                                        // The Parts category is used when the floor
                                                        // originally had parts; otherwise the Floors
                                                        // category is used.
                                                        ICollection<ElementId> materialIds = part.GetMaterialIds(false);
                                                        if (materialIds != null && materialIds.Count == 1)
                                                        {
                                                            foreach (ElementId materialId in materialIds)
                                                            {
                                                                if (materialId.IntegerValue == -1)
                                                                {
                                                                    materialElement = null;
                                                                    if (floorData.OriginalWithParts)
                                                                    {
                                                                        r = BrxCacheManager.instance().getCategory(BuiltInCategory.OST_Parts, ref materialElement);
                                                                    }
                                                                    else
                                                                    {
                                                                        r = BrxCacheManager.instance().getCategory(BuiltInCategory.OST_Floors, ref materialElement);
                                                                    }

                                                                    if (materialElement != null)
                                                                    {
                                                                        layerMaterial = materialElement.Material;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The last fallback is the part's own material; a
                                                        // part that has none is skipped.
                                                        if (layerMaterial == null)
                                                        {
                                                            layerMaterial = partData.Material;
                                                            if (layerMaterial == null)
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                    }

                                                    // A value of 0 on a floor that originally had parts
                                                    // makes a new record store MaterialFromOriginalPart.
                                                    int isoperativePartIV = partData.MaterialByOriginal;

                                                    int indexForLayer = -1;


                                                    bool isfirsttimeLayer = true;
                                                    // An in-place floor must have exactly one layer, and
                                                    // every part goes into it. Each part overwrites that
                                                    // layer's type MaterialId with its own material, so
                                                    // the last part processed sets the final value.
                                                    if (floorData.IsInPlace)
                                                    {
                                                        if (floorData.Layers.Count != 1)
                                                        {
                                                            continue;
                                                        }

                                                        indexForLayer = 0;
                                                        layerDa = floorData.Layers[0];
                                                        if (layerDa == null)
                                                        {
                                                            continue;
                                                        }

                                                        layerDa.TypeLayerData.MaterialId.setElement(material);
                                                    }
                                                    else
                                                    {
                                                        // Other floors place the part in the layer whose
                                                        // material matches layerMaterial; parts with no
                                                        // matching layer are dropped.
                                                        r = floorData.findLayerByMaterial(layerMaterial.Id, ref indexForLayer);
                                                        if (r != ResultStatus.kFound)
                                                        {
                                                            continue;
                                                        }
                                                    }

                                                    // indexForLayer is 0 for in-place floors and the
                                                    // found layer index otherwise.
                                                    layerDa = floorData.Layers[indexForLayer];

                                                    if (layerDa != null)
                                                    {
                                                        partData2 = null;
                                                        // Parts in one layer are grouped by their own
                                                        // material: a matching record is reused, and
                                                        // otherwise a new one is made below.
                                                        if (material != null)
                                                        {
                                                            for (int i = 0; i < layerDa.Parts.Count; i++)
                                                            {
                                                                partData2 = layerDa.Parts[i];

                                                                if (partData2 != null)
                                                                {
                                                                    if (partData2.Material.ElementId.IntegerValue == material.Id.IntegerValue)
                                                                    {
                                                                        break;
                                                                    }
                                                                    partData2 = null; // reset when the material does not match
                                                                }
                                                            }
                                                        }
                                                        if (partData2 == null)
                                                        {
                                                            partData2 = new BrxCachePartData();
                                                            if (partData2 == null)
                                                            {
                                                                continue;
                                                            }

                                                            partData2.PartIds.add(part);
                                                            partData2.Material = new BrxElementId(material.Id);
                                                            partData2.MaterialByLayer = new BrxElementId(layerMaterial.Id);
                                                            // A new record takes the part's current Excluded
                                                            // flag; a later joining part whose PartExcluded is
                                                            // false clears it, and nothing sets it back to true.
                                                            partData2.IsExcluded = part.Excluded;
                                                            if (floorData.OriginalWithParts && isoperativePartIV == 0)
                                                            {
                                                                partData2.MaterialFromOriginalPart = new BrxElementId(material.Id);
                                                            }
                                                            layerDa.Parts.Add(partData2);
                                                        }
                                                        else
                                                        {
                                                            // Marks that the record already held a part; for
                                                            // in-place floors this stops area and volume from
                                                            // being added again below.
                                                            isfirsttimeLayer = false;
                                                            partData2.PartIds.add(part);
                                                            if (partData2.IsExcluded && !partData.PartExcluded)
                                                            {
                                                                partData2.IsExcluded = false;
                                                            }
                                                        }
                                                        // Solids of excluded parts are united into
                                                        // SolidOfExcludedPart and add no area or volume; all
                                                        // other solids are united into Solid. When a union
                                                        // result is not valid, the stored solid keeps its
                                                        // previous shape.
                                                        tmpSolidTemp = BrxBodyManager.instance().getSolid(part);
                                                        if (partData.PartExcluded)
                                                        {
                                                            if (partData2.SolidOfExcludedPart == null)
                                                            {
                                                                partData2.SolidOfExcludedPart = tmpSolidTemp;
                                                            }
                                                            else if (tmpSolidTemp != null)
                                                            {
                                                                tmpSolidExcludedTemp = partData2.SolidOfExcludedPart.boolOper(tmpSolidTemp, BrxBoolOperType.kBoolOperUnite);
                                                                if (BrxSolid.isValid(tmpSolidExcludedTemp))
                                                                {
                                                                    partData2.SolidOfExcludedPart.setSolid(tmpSolidExcludedTemp.getSolid());
                                                                }
                                                            }
                                                            continue;
                                                        }

                                                        if (partData2.Solid == null)
                                                        {
                                                            partData2.Solid = tmpSolidTemp;
                                                        }
                                                        else if (tmpSolidTemp != null)
                                                        {
                                                            tmpSolidUnionTemp = partData2.Solid.boolOper(tmpSolidTemp, BrxBoolOperType.kBoolOperUnite);
                                                            if (BrxSolid.isValid(tmpSolidUnionTemp))
                                                            {
                                                                partData2.Solid.setSolid(tmpSolidUnionTemp.getSolid());
                                                            }
                                                        }
                                                        // In-place floors add area and volume only for the
                                                        // first part of a record, because the values below
                                                        // come from the whole floor element.
                                                        if (floorData.IsInPlace && !isfirsttimeLayer)
                                                        {
                                                            continue;
                                                        }

                                                        // For a real layer material, the floor element's
                                                        // area and volume for that material are added to the
                                                        // record. For the no-material element, the part
                                                        // solid's surface area and volume are summed
                                                        // instead: an Area of 2.0 plus a surface area of 3.5
                                                        // gives 5.5.
                                                        if (layerMaterial.Id.Compare(BrxBuildingBookManager.instance().NoMaterialElement.Id) != 0)
                                                        {
                                                            partData2.Area = element.GetMaterialArea(layerMaterial.Id, false) + partData2.Area;
                                                            partData2.Volume = element.GetMaterialVolume(layerMaterial.Id) + partData2.Volume;
                                                        }
                                                        else if (tmpSolidTemp != null)
                                                        {
                                                            // A part without a solid adds nothing.
                                                            newVolume = partData2.Area + tmpSolidTemp.SurfaceArea;
                                                            partData2.Area = newVolume;
                                                            newVolume2 = partData2.Volume + tmpSolidTemp.Volume;
                                                            partData2.Volume = newVolume2;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Takes one progress step for each floor record that has
                                        // cache data, after all of its parts are handled.
                                        makeStep2();
                                    }
                                }
                            }
                        }
                    }

                    // Closes the progress bar once the third pass has finished.
                    completeProgressBar2();

                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsGeometry done");
                }
            }

            // Reached on every path except the two null-input checks.
            return ResultStatus.kOk;
        }

    }
}
