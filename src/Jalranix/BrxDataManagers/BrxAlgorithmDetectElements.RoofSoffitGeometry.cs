/*
 * Splits the roof and soffit elements of the current calculation context into Revit parts and
 * records each part's solid, material, area and volume in the cached layer data of its host
 * element. A first pass sorts the context's elements by cache state into the caller's
 * roofSoffitList or a local list, and parts are then created for every element in roofSoffitList
 * that Revit accepts. A second pass merges both lists into roofSoffitList, adds referenced
 * sub-areas to pSubAreaIDs and gathers each element's parts. After a regeneration, a third pass
 * groups the parts by material under the matching layer. Both list arguments are changed in place,
 * and progress and logging go through shared singletons.
 */
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Get geometry and materials in Roof/Soffit
        /// </summary>
        /// <param name="pSubAreaIDs">Must, It is not null</param>
        /// <returns>Return value is a only on of following ::= {ResultStatus::kSuccess,ResultStatus::kInvalidInput}</returns>
        protected ResultStatus getRoofSoffitGeometry(List<ElementId> roofSoffitList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitGeometry");
            Document pDoc = BrxContext.currentContext().document();
            List<ElementId> pArr = null;
            BrxBuildingBookCalculationContextData pContext = BrxBuildingBookManager.instance().CalculationContextData;

            // The bar is sized at three steps per context roof or soffit because each element can
            // call makeStep2 once in each of the three passes below; for example, four elements
            // give 4 * 3 = 12 steps.
            resetProgressBar2(
                pContext.RoofSoffitIds.Size *
                3,
                BrxUiConvertBuildingBook.progressOperationString(
                    EProgressOperations.kGetRoofSoffitGeometry));

            // Both lists are filled by this method rather than only read, so a null list is
            // rejected before any work is done.
            if (pSubAreaIDs == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (roofSoffitList == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The context ids are copied into a local array that the using block disposes, and
            // iterating that array yields Element objects directly.
            using (BrxElementIdArray roofSoffitIds = new BrxElementIdArray())
            {
                roofSoffitIds.add(pContext.RoofSoffitIds);

                BrxLogManager.instance().WriteLine(
                    "collect roof soffit from all type of roof soffit Total of "
                    + roofSoffitIds.Size + " elements");

                List<ElementId> roofSoffitWitParts =
                    new List<ElementId>();

                foreach (Element roofSoffitElement in roofSoffitIds)
                {
                    // Elements that already have parts are skipped here, so they reach the later
                    // passes only if the caller put them in roofSoffitList.
                    if (PartUtils.HasAssociatedParts(pDoc, roofSoffitElement.Id))
                    {
                        continue;
                    }

                    // The cache floor data holds the element's layers and flags; elements without
                    // it are left out of every later pass.
                    BrxCacheFloorData floorData =
                         BrxCacheFloorData.getCacheFloorData(roofSoffitElement, true);

                    if (floorData == null)
                    {
                        continue;
                    }

                    // Floor data that is not yet computed sends the element to roofSoffitList,
                    // where it gets parts created below. Already computed data sends it straight
                    // to the with-parts list without creating parts.
                    if (!floorData.Computed)
                    {
                        if (!PartUtils.HasAssociatedParts(pDoc, roofSoffitElement.Id))
                        {
                            floorData.OriginalWithParts = false;
                            roofSoffitList.Add(roofSoffitElement.Id);
                        }
                        else
                        {
                            floorData.OriginalWithParts = true;
                            roofSoffitWitParts.Add(roofSoffitElement.Id);
                        }
                    }
                    else
                    {
                        roofSoffitWitParts.Add(roofSoffitElement.Id);
                    }

                    // Only elements that reach this point advance the bar, so skipped elements
                    // leave steps unused until completeProgressBar2 fills the bar.
                    makeStep2();
                }

                BrxLogManager.instance().WriteLine("generate roof soffit part elements");
                if (roofSoffitList != null && roofSoffitList.Count > 0)
                {
                    // Each id is first tested on its own so that one element Revit refuses does
                    // not make the whole batch invalid. Only the ids that pass are tried together.
                    List<ElementId> okArray = new List<ElementId>();

                    foreach (ElementId aId in roofSoffitList)
                    {
                        var singleList = new List<ElementId> { aId };
                        if (PartUtils.AreElementsValidForCreateParts(pDoc, singleList))
                        {
                            okArray.Add(aId);
                        }
                    }

                    if (okArray.Count > 0)
                    {
                        // The combined list is checked again because elements valid one by one can
                        // still be refused as a group. In that case no parts are created at all.
                        if (PartUtils.AreElementsValidForCreateParts(pDoc, okArray))
                        {
                            BrxLogManager.instance().WriteLine("create parts for " + okArray.Count + " elements");
                            // The document is regenerated after part creation so that the new
                            // parts exist before the associated-part queries of the next pass.
                            PartUtils.CreateParts(pDoc, okArray);
                            BrxUtil.documentRegenerate(null);
                        }
                    }
                }

                using (BrxArray elements = new BrxArray())
                {
                    BrxLogManager.instance().WriteLine("collect part elements associated to roof soffit; Total of "
                        + roofSoffitList.Count + " elements");

                    // From here on roofSoffitList holds both the elements that just got parts and
                    // the computed ones. The caller therefore gets the merged list back.
                    roofSoffitList.AddRange(roofSoffitWitParts);

                    foreach (ElementId id in roofSoffitList)
                    {
                        Element element = BrxElementId.getElement(id, pDoc);

                        if (element == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData floorData =
                            BrxCacheFloorData.getCacheFloorData(element, true);

                        if (floorData == null)
                        {
                            continue;
                        }

                        // The cache fills pArr with the ids this element references. Only ids that
                        // resolve to an element with a category are passed on to pSubAreaIDs.
                        BrxCacheManager.instance().getElementReferences(element, ref pArr);
                        if (pArr != null && pArr.Count > 0)
                        {
                            foreach (ElementId aId in pArr)
                            {
                                Element subArea = BrxElementId.getElement(aId, pDoc);
                                if (subArea != null)
                                {
                                    if (subArea.Category != null)
                                    {
                                        pSubAreaIDs.Add(aId);
                                    }
                                }
                            }
                            // pArr is set back to null after use so that each element's lookup
                            // starts from null.
                            pArr = null;
                        }

                        // An element that still has no parts, for example because Revit refused it
                        // above, is marked invalid. Each of its layers gets one excluded
                        // placeholder part that carries the element's own totals for that layer's
                        // material.
                        if (PartUtils.HasAssociatedParts(pDoc, id) == false)
                        {
                            makeStep2();
                            floorData.IsValid = false;

                            foreach (BrxCacheLayerData layer in floorData.Layers)
                            {
                                BrxCachePartData part = new BrxCachePartData();
                                if (part != null)
                                {
                                    // Area and volume come from the host element for the layer's
                                    // NewMaterialId, added to the new part's initial values.
                                    part.Area = element.GetMaterialArea(layer.TypeLayerData.NewMaterialId.ElementId, false) + part.Area;
                                    part.Volume = element.GetMaterialVolume(layer.TypeLayerData.NewMaterialId.ElementId) + part.Volume;
                                    part.IsExcluded = true;
                                    layer.Parts.Add(part);
                                }
                            }
                        }
                        else
                        {
                            BrxElementPartsData partsData = new BrxElementPartsData();
                            partsData.ElementId = new BrxElementId(id);
                            // This query leaves out parts that have parts of their own and
                            // includes all descendants, so it collects the leaf parts of the
                            // element.
                            ICollection<ElementId> Ids = PartUtils.GetAssociatedParts(pDoc, id, false, true);
                            foreach (ElementId anId in Ids)
                            {
                                Element self = BrxElementId.getElement(anId, pDoc);

                                if (self == null)
                                {
                                    continue;
                                }

                                Part part = self as Part;
                                if (part == null)
                                {
                                    continue;
                                }

                                // A merged part is kept only if it comes from at most one original
                                // element. Parts merged across several originals are skipped and
                                // get no BrxPartData.
                                if (PartUtils.IsMergedPart(part))
                                {
                                    using (BrxElementIdArray ids = new BrxElementIdArray())
                                    {
                                        BrxUtil.getPartOriginalElementIds(part, ids);
                                        if (ids.Size > 1)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                BrxPartData dataPart = new BrxPartData();
                                if (dataPart == null)
                                {
                                    continue;
                                }

                                dataPart.setPartElement(part);
                                partsData.Parts.Add(dataPart);

                            }

                            // This second query also includes parts that have their own parts.
                            // Each of these gets its numbered built-in parameter switched from 0
                            // to 1 and its Excluded flag cleared.
                            ICollection<ElementId> deletedParts = PartUtils.GetAssociatedParts(pDoc, id, true, true);

                            foreach (ElementId anId in deletedParts)
                            {
                                Element self = BrxElementId.getElement(anId, pDoc);

                                if (self == null)
                                {
                                    continue;
                                }

                                Part part = self as Part;
                                if (part == null)
                                {
                                    continue;
                                }

                                // The parameter is looked up by a raw built-in id. Parts that do
                                // not expose it are skipped, and their Excluded flag is left
                                // unchanged.
                                Parameter are = part.get_Parameter((BuiltInParameter)(-1001128));

                                if (are == null)
                                {
                                    continue;
                                }

                                if (are.AsInteger() == 0)
                                {
                                    are.Set(1);
                                }

                                if (part.Excluded)
                                {
                                    part.Excluded = false;
                                }

                            }

                            // Only elements with parts are collected here, so the third pass never
                            // sees the elements that received placeholders above.
                            elements.add(partsData);
                            makeStep2();
                        }
                    }

                    // This regeneration follows the parameter and Excluded edits above and comes
                    // before the part geometry is read in the next pass.
                    BrxUtil.documentRegenerate(null);

                    BrxLogManager.instance().WriteLine
                    ("get geometry and materials from parts for "
                    + elements.size() + " RoofSoffit");

                    // For each collected element, this pass walks its parts and files each one
                    // under a cache layer of the element's floor data. The floor data is fetched
                    // again from the context cache by element id.
                    for (int n = 0; n < elements.size(); n++)
                    {

                        BrxElementPartsData elementParts = elements.getAt(n) as BrxElementPartsData;
                        if (elementParts == null)
                        {
                            continue;
                        }

                        if (elementParts.ElementId == null)
                        {
                            continue;
                        }

                        Element element = elementParts.ElementId.getElement();
                        if (element == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData floorData =
                            pContext.getElementCacheData(
                            element.Id,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement)
                            as BrxCacheFloorData;

                        if (floorData == null)
                        {
                            continue;
                        }

                        var partsIndex = 0;

                        int partsCount = elementParts.Parts.Count;
                        // Every branch that drops a part advances partsIndex before continuing,
                        // because the index is only incremented at the loop's end otherwise.
                        while (partsIndex < partsCount)
                        {

                            BrxPartData brxPart = elementParts.Parts[partsIndex];
                            if (brxPart == null)
                            {
                                partsIndex++;
                                continue;
                            }

                            Part part = null;
                            brxPart.getPartElement(ref part);

                            if (part == null)
                            {
                                partsIndex++;
                                continue;
                            }

                            // partMaterial is the material stored on the part data. material is
                            // the one used to pick the layer and to compute quantities, and it is
                            // resolved in the steps below.
                            Material partMaterial = brxPart.Material;
                            Material material = null;
                            BrxUtil.getElementMaterial(part, false, false, ref material);
                            if (material == null)
                            {
                                // When no element material is found, a part whose only material id
                                // is the invalid id (-1) takes its material from a category. Which
                                // built-in category is used depends on whether the original
                                // element already had parts.
                                var materialsOfPart = part.GetMaterialIds(false);

                                if (materialsOfPart != null && materialsOfPart.Count == 1)
                                {
                                    foreach (ElementId materialOfPart in
                                        materialsOfPart)
                                    {
                                        if (materialOfPart.IntegerValue == -1)
                                        {
                                            Category category = null;
                                            if (floorData.OriginalWithParts)
                                            {
                                                BrxCacheManager.instance().getCategory(
                                                (BuiltInCategory)(-2000269),
                                                ref category);
                                            }
                                            else
                                            {
                                                BrxCacheManager.instance().getCategory(
                                               (BuiltInCategory)(-2001393),
                                               ref category);

                                            }

                                            if (category != null)
                                            {
                                                material = category.Material;
                                            }
                                        }
                                    }
                                }

                                // The last fallback is the part data's own material. A part with
                                // no material from any source is skipped.
                                if (material == null)
                                {
                                    material = brxPart.Material;
                                    if (material == null)
                                    {
                                        partsIndex++;
                                        continue;
                                    }
                                }
                            }


                            // MaterialByOriginal is read before the layer search. A value of 0
                            // later decides whether a new group records partMaterial as the
                            // material from the original part.
                            int materialIdByLayer = brxPart.MaterialByOriginal;


                            int layerIndex_Nuevo = -1;
                            bool bNew_Nuevo = true;
                            // An in-place element can only take parts if it has exactly one layer.
                            // All of its parts go to layer 0, whose type-layer material is set to
                            // partMaterial.
                            if (floorData.IsInPlace)
                            {
                                if (floorData.Layers.Count != 1)
                                {
                                    partsIndex++;
                                    continue;
                                }

                                layerIndex_Nuevo = 0;
                                BrxCacheLayerData cachLayer = floorData.Layers[0];
                                if (cachLayer == null)
                                {
                                    partsIndex++;
                                    continue;
                                }

                                cachLayer.TypeLayerData.MaterialId.setElement(partMaterial);
                            }
                            else
                            {
                                // Other elements place the part in the layer whose material
                                // matches the resolved material. Parts with no matching layer are
                                // skipped.
                                ResultStatus result =
                                    floorData.findLayerByMaterial(
                                        material.Id,
                                        ref layerIndex_Nuevo);

                                if (result != ResultStatus.kFound)
                                {
                                    partsIndex++;
                                    continue;
                                }
                            }

                            BrxCacheLayerData layer = floorData.Layers[layerIndex_Nuevo];
                            if (layer == null)
                            {
                                partsIndex++;
                                continue;
                            }

                            // The search looks for an existing group in the layer with the same
                            // material id as partMaterial, comparing integer values. Each
                            // non-matching entry resets the variable, so it stays null when
                            // nothing matches.
                            BrxCachePartData incompletePart = null;
                            if (partMaterial != null)
                            {
                                for (int lIx = 0; lIx < layer.Parts.Count; lIx++)
                                {
                                    incompletePart = layer.Parts[lIx];
                                    if (incompletePart != null)
                                    {
                                        if (incompletePart.Material.ElementId.IntegerValue == partMaterial.Id.IntegerValue)
                                        {
                                            break;
                                        }

                                        incompletePart = null;
                                    }
                                }
                            }

                            // A new group starts with this part and takes its excluded state from
                            // the Revit part itself.
                            if (incompletePart == null)
                            {
                                incompletePart =
                                    new BrxCachePartData();

                                if (incompletePart == null)
                                {
                                    partsIndex++;
                                    continue;
                                }

                                incompletePart.PartIds.add(part);
                                incompletePart.Material = new BrxElementId(partMaterial.Id);
                                incompletePart.MaterialByLayer =
                                    new BrxElementId(material.Id);

                                incompletePart.IsExcluded = part.Excluded;
                                // MaterialFromOriginalPart is only set for elements that had parts
                                // before this run and whose part data reports 0 for
                                // MaterialByOriginal.
                                if (floorData.OriginalWithParts)
                                {
                                    if (materialIdByLayer == 0)
                                    {
                                        incompletePart.MaterialFromOriginalPart =
                                            new BrxElementId(partMaterial.Id);
                                    }
                                }
                                layer.Parts.Add(incompletePart);
                            }
                            else
                            {
                                // Joining an existing group clears bNew_Nuevo, which later stops
                                // in-place elements from adding their totals again. A group stays
                                // excluded only while every part added to it is excluded.
                                bNew_Nuevo = false;
                                incompletePart.PartIds.add(part);

                                if (incompletePart.IsExcluded)
                                {
                                    if (!brxPart.PartExcluded)
                                    {
                                        incompletePart.IsExcluded = false;
                                    }
                                }
                            }

                            // The solid of a non-excluded part is united into the group's Solid.
                            // The solid of an excluded part goes into SolidOfExcludedPart instead
                            // and adds nothing to area or volume.
                            BrxSolid solid = BrxBodyManager.instance().getSolid(part);

                            if (!brxPart.PartExcluded)
                            {
                                if (incompletePart.Solid == null)
                                {
                                    incompletePart.Solid = solid;
                                }
                                else if (solid != null)
                                {
                                    BrxSolid result = incompletePart.Solid.boolOper(
                                            solid,
                                            BrxEnums.BrxBoolOperType.kBoolOperUnite);

                                    // If the union is not valid, the group keeps its earlier
                                    // solid, and this part's shape is not merged.
                                    if (BrxSolid.isValid(result))
                                    {
                                        incompletePart.Solid.setSolid(result.getSolid());
                                    }
                                }

                                // For in-place elements, quantities are added only when the part
                                // starts a new group, so the element totals for its single layer
                                // are counted once. Other elements add them for every part.
                                if (!floorData.IsInPlace || bNew_Nuevo)
                                {
                                    // With a real material, the host element's area and volume for
                                    // that material are added. With the no-material element, the
                                    // part solid's own surface area and volume are used instead;
                                    // for example, solids of 2 and 3 cubic units give a volume of
                                    // 5.
                                    if (material.Id.Compare(BrxBuildingBookManager.instance().NoMaterialElement.Id) != 0)
                                    {
                                        incompletePart.Area = element.GetMaterialArea(
                                                material.Id, false) + incompletePart.Area;

                                        incompletePart.Volume = element.GetMaterialVolume(material.Id) + incompletePart.Volume;
                                    }
                                    else if (solid != null)
                                    {
                                        incompletePart.Area = incompletePart.Area + solid.SurfaceArea;
                                        incompletePart.Volume = incompletePart.Volume + solid.Volume;
                                    }
                                }
                            }
                            else
                            {
                                if (incompletePart.SolidOfExcludedPart == null)
                                {
                                    incompletePart.SolidOfExcludedPart = solid;
                                }
                                else
                                {
                                    if (solid != null)
                                    {
                                        BrxSolid result =
                                            incompletePart.SolidOfExcludedPart.boolOper(
                                                solid,
                                                BrxEnums.BrxBoolOperType.kBoolOperUnite);
                                        if (BrxSolid.isValid(result))
                                        {
                                            incompletePart.SolidOfExcludedPart.setSolid(result.getSolid());
                                        }
                                    }
                                }
                            }
                            partsIndex++;
                        }
                        // The third pass advances the bar once per element it processes.
                        makeStep2();

                    }

                    completeProgressBar2();
                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitGeometry done");
                }
            }
            // kOk is returned after all three passes, even when some elements or parts were
            // skipped along the way.
            return ResultStatus.kOk;
        }
    }
}
