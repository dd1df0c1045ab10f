/*
 * Gathers per-layer part geometry for floors and slabs, removes structural deck layer geometry
 * from the openings they host, and collects solids and referenced sub-area elements for basic
 * ceilings. All of this works on the calculation context held by BrxBuildingBookManager and on
 * cache objects obtained through the BrxCache*Data lookups. The void-geometry methods must create
 * Revit parts for the whole list and regenerate the document before reading associated parts. They
 * then group part solids by material into BrxCachePartData entries on the matching cached layer.
 * getBasicCeilingsGeometry appends to caller-owned lists in three passes and reports each one
 * through the secondary progress bar.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxDiagnosis;
using System.Runtime.ExceptionServices;
using System.Security;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;

#pragma warning disable CS0108

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    { 
        /// <summary>
        /// For each floor id, resolves the element, requires its floor cache data and the WDO host
        /// cache data held by the calculation context, then calls the per-opening subtraction once
        /// for every opening that floor hosts. It returns kInvalidInput for a null list or a
        /// missing context or calculation type, and kOk in every other case.
        /// </summary>
        protected ResultStatus subtractFloorStructuralDeckLayersGeometryFromOpeningSolidsAll(List<ElementId> floorList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolidsAll");
            // A null list is rejected before the document or the calculation context is read.
            if (floorList == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calcData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calcData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            BrxBuildingBookCalculationTypeData calcType = calcData.CurrentCalculationType;
            if (calcType == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // When the current calculation type ignores the structural deck, no opening solid is
            // touched and the call still succeeds.
            if (!calcType.ConsiderStructuralDeck)
            {
                return (ResultStatus.kOk);
            }

            ResultStatus rcRes = ResultStatus.kOk;

            foreach (ElementId id in floorList)
            {
                Element floor = BrxElementId.getElement(id, doc);
                if (floor != null)
                {
                    // The floor must have cache data; without it the floor is skipped, even if
                    // openings are recorded for it.
                    BrxCacheFloorData floorData = BrxCacheFloorData.getCacheFloorData(floor, true);
                    if (floorData != null)
                    {
                        // Host data comes from the calculation context, keyed by the floor
                        // element; floors that have none host no recorded openings and are
                        // skipped.
                        BrxCacheWDOHostData hostData = calcData.getWDOHostCacheData(floor);
                        if (hostData != null)
                        {
                            foreach (Element wdoElement in hostData.Openings)
                            {
                                subtractFloorStructuralDeckLayersGeometryFromOpeningSolids(id, wdoElement);
                            }
                        }
                    }
                }
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolidsAll end");
            return (rcRes);
        }

        /// <summary>
        /// Applies the same guards, early success when the structural deck is ignored, and
        /// per-opening loop as the floor variant, to the given list of ids.
        /// </summary>
        protected ResultStatus subtractSlabStructuralDeckLayersGeometryFromOpeningSolidsAll(List<ElementId> floorList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolidsAll");
            if (floorList == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calcData = BrxBuildingBookManager.instance().CalculationContextData;
            if (calcData == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            BrxBuildingBookCalculationTypeData calcType = calcData.CurrentCalculationType;
            if (calcType == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // With ConsiderStructuralDeck off, this returns kOk before any element is resolved.
            if (!calcType.ConsiderStructuralDeck)
            {
                return (ResultStatus.kOk);
            }

            ResultStatus rcRes = ResultStatus.kOk;

            foreach (ElementId id in floorList)
            {
                Element floor = BrxElementId.getElement(id, doc);
                if (floor != null)
                {
                    BrxCacheFloorData floorData = BrxCacheFloorData.getCacheFloorData(floor, true);
                    if (floorData != null)
                    {
                        BrxCacheWDOHostData hostData = calcData.getWDOHostCacheData(floor);
                        if (hostData != null)
                        {
                            foreach (Element wdoElement in hostData.Openings)
                            {
                                subtractFloorStructuralDeckLayersGeometryFromOpeningSolids(id, wdoElement);
                            }
                        }
                    }
                }
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::subtractFloorStructuralDeckLayersGeometryFromOpeningSolidsAll end");
            return (rcRes);
        }

        /// <summary>
        /// Creates Revit parts for every floor in the list, regenerates, then walks each floor's
        /// associated parts. It files each part's solid under the cached layer whose material
        /// matches, merging parts of the same material into one BrxCachePartData entry.
        /// Single-layer floors with no usable parts get one entry built from the whole floor.
        /// </summary>
        protected ResultStatus getVoidFloorsGeometry(List<ElementId> floorList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidFloorsGeometry");

            Document doc = BrxContext.currentContext().document();
            BrxCachePartData partData = null;
            Part part;
            BrxCacheLayerData layerData;
            Autodesk.Revit.DB.Material materialAttachedByPart = null;
            Autodesk.Revit.DB.Material materialAttachedByPart1 = null;

            if (doc == null)
            {
                return (ResultStatus.kInvalidInput);
            }
            
            if (floorList == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // An empty list returns kNullReference, which lets callers tell it apart from a null
            // list (kInvalidInput).
            if (floorList.Count == 0)
            {
                return (ResultStatus.kNullReference);
            }

            //some elements cause exceptions, trap around it
            if (!PartUtils.AreElementsValidForCreateParts(doc, floorList))
            {
                // The validity check covers the whole list, so one unsuitable element means no
                // parts are created for any floor, and the call still reports success.
                return (ResultStatus.kOk);
            }

            BrxLogManager.instance().WriteLine("create parts for " + floorList.Count + " floors;");

            // create parts 
            PartUtils.CreateParts(doc, floorList);

            // redraw the document
            BrxUtil.documentRegenerate(null);

            // The loop depends on parts having just been created and the document regenerated;
            // otherwise HasAssociatedParts would find nothing for a freshly processed floor.
            BrxLogManager.instance().WriteLine("getVoidFloorsGeometry; iterate " + floorList.Count + " floors");
            foreach (ElementId id in floorList)
            {
                if (id == null)
                {
                    continue;
                }

                Element floor = BrxElementId.getElement(id);
                if (floor == null)
                {
                    continue;
                }

                // The floor cache supplies the layer list, the in-place flag and the floor solids
                // used below; floors without it are skipped.
                BrxCacheFloorData floorData1 = BrxCacheFloorData.getCacheFloorData(floor, true);
                if (floorData1 == null)
                {
                    continue;
                }

                // check and create parts 
                if (PartUtils.HasAssociatedParts(doc, id))
                {
                    // Both flags true make Revit return parts that were further divided and all
                    // their descendants, so sub-parts are processed as well.
                    ICollection<ElementId> parts = PartUtils.GetAssociatedParts(doc, id, true, true);
                    // Counts parts that were assigned to a layer; it decides below whether the
                    // whole-floor fallback is needed.
                    int nValidPartCount = 0;
                    if (parts != null)
                    {
                        foreach (ElementId idPart in parts)
                        {
                            if (idPart == null)
                            {
                                continue;
                            }

                            part = BrxElementId.getElement(idPart) as Autodesk.Revit.DB.Part;
                            if (part == null)
                            {
                                continue;
                            }

                            // do not use materials of floors, material of parts is different !!!
                            ResultStatus getMatStatus = BrxUtil.getElementMaterial(part, false, false, ref materialAttachedByPart);
                            // The material is read from the part rather than the floor, and a part
                            // with no material is skipped.
                            if (materialAttachedByPart == null)
                            {
                                continue;
                            }

                            // store all parts with the same material under one target layer
                            int indexLayer = -1;
                            ResultStatus commonStatus;

                            // In-place floors are matched by position, not material: with exactly
                            // one cached layer every part goes to layer 0, and with more layers
                            // the part is skipped.
                            if (floorData1.IsInPlace)
                            {
                                if (floorData1.Layers.Count == 1)
                                {
                                    indexLayer = 0;
                                    commonStatus = ResultStatus.kOk;
                                }
                                else
                                {
                                    commonStatus = ResultStatus.kFail;
                                    continue;
                                }
                            }
                            else
                            {
                                // For type-based floors the part's material selects the layer. For
                                // example, layers [concrete, insulation] send a concrete part to
                                // index 0 and an insulation part to index 1; any status other than
                                // kFound skips the part.
                                commonStatus = floorData1.findLayerByMaterial(materialAttachedByPart.Id, ref indexLayer);
                                if (commonStatus != ResultStatus.kFound)
                                {
                                    continue;
                                }
                            }

                            // At this point indexLayer is either 0 from the in-place branch or the
                            // index reported by findLayerByMaterial.
                            layerData = floorData1.Layers[indexLayer];
                            if (layerData == null)
                            {
                                continue;
                            }

                            // Looks for an existing entry on this layer whose MaterialByLayer
                            // compares equal to the part's material; entries with no material id
                            // never match.
                            partData = null;
                            if (layerData.Parts.Count > 0)
                            {
                                partData = null;
                                for (int iPart = 0;
                                     iPart < layerData.Parts.Count;
                                     iPart++)
                                {
                                    partData = layerData.Parts[iPart];
                                    if (partData == null)
                                    {
                                        continue;
                                    }

                                    BrxElementId idMat = partData.MaterialByLayer;
                                    if (idMat != null)
                                    {
                                        if (idMat.CompareTo(materialAttachedByPart) == 0)
                                        {
                                            break;
                                        }
                                    }
                                    // Clearing after each miss ensures that only a matching entry
                                    // survives the loop, even when the last entry does not match.
                                    partData = null;
                                }

                                // A matching entry takes the part's solid directly when it has no
                                // valid solid yet; otherwise the part's solid is united with it.
                                // Two concrete parts in one layer thus end up as one merged solid.
                                if (partData != null)
                                {
                                    if (!BrxSolid.isValid(partData.SolidWithoutSubstraction))
                                    {
                                        partData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
                                    }
                                    else
                                    {
                                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(part);
                                        if (BrxSolid.isValid(partSolid))
                                        {
                                            BrxSolid unionSolid = partData.SolidWithoutSubstraction.boolOper(partSolid, BrxBoolOperType.kBoolOperUnite);
                                            // If the union fails, the previous solid is kept and
                                            // this part's geometry is not added to the entry.
                                            if (BrxSolid.isValid(unionSolid))
                                            {
                                                partData.SolidWithoutSubstraction = unionSolid;
                                            }
                                        }
                                    }
                                }
                            }

                            // With no entry for this material, a new one is created. It records
                            // this part id, the layer type's material, the part solid and its
                            // excluded flag.
                            if (partData == null)
                            {
                                // it does not have the layer ... create it.
                                partData = new BrxCachePartData();
                                partData.PartIds.add(part);
                                partData.MaterialByLayer = new BrxElementId(layerData.TypeLayerData.MaterialId.ElementId);
                                partData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
                                partData.IsExcluded = part.Excluded;
                                // Area and volume are the floor's totals for the part's material,
                                // not the part's own values, and they are not changed when later
                                // parts are united into this entry.
                                partData.Area = floor.GetMaterialArea(materialAttachedByPart.Id, false);
                                partData.Volume = floor.GetMaterialVolume(materialAttachedByPart.Id);

                                layerData.Parts.Add(partData);
                            }

                            // Incremented both for merged parts and for newly created entries;
                            // skipped parts do not count.
                            nValidPartCount++; // otherwise the solid from structural deck is given as an output...an error
                        }

                    }

                    // When no part reached a layer, only a single-layer floor gets a fallback
                    // entry; floors with several layers are left without part data.
                    if (nValidPartCount == 0)
                    {
                        // in case of floors, parts were associated to  structural deck layers
                        if (floorData1.Layers.Count == 1)
                        {
                            // floor was not divided to any layers
                            // single type couldn't have had more than one material 
                            partData = new BrxCachePartData();

                            materialAttachedByPart1 = null;
                            // The floor's own material is used here, because a single layer type
                            // carries one material.
                            BrxUtil.getElementMaterial(floor, false, false, ref materialAttachedByPart1);

                            layerData = floorData1.Layers[0];

                            // partData was just created, so this only guards the material lookup
                            // and the cached layer.
                            if (partData != null && materialAttachedByPart1 != null && layerData != null)
                            {
                                partData.MaterialByLayer = new BrxElementId(materialAttachedByPart1.Id);
                                // Unlike the part path, this sets Solid as well, taking both
                                // solids from the floor cache.
                                partData.Solid = floorData1.Solid;
                                partData.SolidWithoutSubstraction = floorData1.SolidWithoutSubtractions;
                                partData.Area = floor.GetMaterialArea(materialAttachedByPart1.Id, false);
                                partData.Volume = floor.GetMaterialVolume(materialAttachedByPart1.Id);

                                layerData.Parts.Add(partData);
                            }
                        }
                    }

                    // update BB
                    makeStep2();
                }
            }

            // Progress advances once for each floor that had associated parts, through the
            // makeStep2 call at the end of that floor's processing.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidFloorsGeometry done");
            // Returns kOk whenever the input passed the checks, however many floors were skipped.
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Runs the same part creation, material-to-layer matching, solid merging and single-layer
        /// fallback as getVoidFloorsGeometry, over the given list of ids.
        /// </summary>
        protected ResultStatus getVoidSlabsGeometry(List<ElementId> floorList)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidSlabsGeometry");

            Document doc = BrxContext.currentContext().document();
            BrxCachePartData partData = null;
            Part part;
            BrxCacheLayerData layerData;
            Autodesk.Revit.DB.Material materialAttachedByPart = null;
            Autodesk.Revit.DB.Material materialAttachedByPart1 = null;

            if (doc == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (floorList == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (floorList.Count == 0)
            {
                return (ResultStatus.kNullReference);
            }

            //some elements cause exceptions, trap around it
            if (!PartUtils.AreElementsValidForCreateParts(doc, floorList))
            {
                // As in the floor variant, one element unsuitable for parts makes the whole list
                // skip part creation with a success result.
                return (ResultStatus.kOk);
            }

            BrxLogManager.instance().WriteLine("create parts for " + floorList.Count + " floors;");

            // create parts 
            PartUtils.CreateParts(doc, floorList);

            // redraw the document
            BrxUtil.documentRegenerate(null);

            BrxLogManager.instance().WriteLine("getVoidFloorsGeometry; iterate " + floorList.Count + " floors");
            // The parts created above must already be regenerated before this loop reads them.
            foreach (ElementId id in floorList)
            {
                if (id == null)
                {
                    continue;
                }

                Element floor = BrxElementId.getElement(id);
                if (floor == null)
                {
                    continue;
                }

                BrxCacheFloorData floorData1 = BrxCacheFloorData.getCacheFloorData(floor, true);
                if (floorData1 == null)
                {
                    continue;
                }

                // check and create parts 
                if (PartUtils.HasAssociatedParts(doc, id))
                {
                    // Includes divided parts and all their descendants, so every sub-part is
                    // matched to a layer.
                    ICollection<ElementId> parts = PartUtils.GetAssociatedParts(doc, id, true, true);
                    int nValidPartCount = 0;
                    if (parts != null)
                    {
                        foreach (ElementId idPart in parts)
                        {
                            if (idPart == null)
                            {
                                continue;
                            }

                            part = BrxElementId.getElement(idPart) as Autodesk.Revit.DB.Part;
                            if (part == null)
                            {
                                continue;
                            }

                            // do not use materials of floors, material of parts is different !!!
                            ResultStatus getMatStatus = BrxUtil.getElementMaterial(part, false, false, ref materialAttachedByPart);
                            if (materialAttachedByPart == null)
                            {
                                continue;
                            }

                            // store all parts with the same material under one target layer
                            int indexLayer = -1;
                            ResultStatus commonStatus;

                            // In-place elements need exactly one cached layer, which receives
                            // every part; otherwise the part is skipped.
                            if (floorData1.IsInPlace)
                            {
                                if (floorData1.Layers.Count == 1)
                                {
                                    indexLayer = 0;
                                    commonStatus = ResultStatus.kOk;
                                }
                                else
                                {
                                    commonStatus = ResultStatus.kFail;
                                    continue;
                                }
                            }
                            else
                            {
                                // A part whose material matches no cached layer is skipped and
                                // does not count toward nValidPartCount.
                                commonStatus = floorData1.findLayerByMaterial(materialAttachedByPart.Id, ref indexLayer);
                                if (commonStatus != ResultStatus.kFound)
                                {
                                    continue;
                                }
                            }

                            layerData = floorData1.Layers[indexLayer];
                            if (layerData == null)
                            {
                                continue;
                            }

                            partData = null;
                            if (layerData.Parts.Count > 0)
                            {
                                partData = null;
                                for (int iPart = 0;
                                     iPart < layerData.Parts.Count;
                                     iPart++)
                                {
                                    partData = layerData.Parts[iPart];
                                    if (partData == null)
                                    {
                                        continue;
                                    }

                                    BrxElementId idMat = partData.MaterialByLayer;
                                    if (idMat != null)
                                    {
                                        if (idMat.CompareTo(materialAttachedByPart) == 0)
                                        {
                                            break;
                                        }
                                    }
                                    partData = null;
                                }

                                // Parts of the same material on one layer accumulate into one
                                // solid by union; a failed union keeps the previous solid.
                                if (partData != null)
                                {
                                    if (!BrxSolid.isValid(partData.SolidWithoutSubstraction))
                                    {
                                        partData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
                                    }
                                    else
                                    {
                                        BrxSolid partSolid = BrxBodyManager.instance().getSolid(part);
                                        if (BrxSolid.isValid(partSolid))
                                        {
                                            BrxSolid unionSolid = partData.SolidWithoutSubstraction.boolOper(partSolid, BrxBoolOperType.kBoolOperUnite);
                                            if (BrxSolid.isValid(unionSolid))
                                            {
                                                partData.SolidWithoutSubstraction = unionSolid;
                                            }
                                        }
                                    }
                                }
                            }

                            // New entries take their material from the layer type and their area
                            // and volume from the element's totals for the part's material.
                            if (partData == null)
                            {
                                // it does not have the layer ... create it.
                                partData = new BrxCachePartData();
                                partData.PartIds.add(part);
                                partData.MaterialByLayer = new BrxElementId(layerData.TypeLayerData.MaterialId.ElementId);
                                partData.SolidWithoutSubstraction = BrxBodyManager.instance().getSolid(part);
                                partData.IsExcluded = part.Excluded;
                                partData.Area = floor.GetMaterialArea(materialAttachedByPart.Id, false);
                                partData.Volume = floor.GetMaterialVolume(materialAttachedByPart.Id);

                                layerData.Parts.Add(partData);
                            }

                            nValidPartCount++; // otherwise the solid from structural deck is given as an output...an error
                        }

                    }

                    // Without any mapped part, only a single-layer element gets an entry built
                    // from its cached solids and its own material.
                    if (nValidPartCount == 0)
                    {
                        // in case of floors, parts were associated to  structural deck layers
                        if (floorData1.Layers.Count == 1)
                        {
                            // floor was not divided to any layers
                            // single type couldn't have had more than one material 
                            partData = new BrxCachePartData();

                            materialAttachedByPart1 = null;
                            BrxUtil.getElementMaterial(floor, false, false, ref materialAttachedByPart1);

                            layerData = floorData1.Layers[0];

                            if (partData != null && materialAttachedByPart1 != null && layerData != null)
                            {
                                partData.MaterialByLayer = new BrxElementId(materialAttachedByPart1.Id);
                                partData.Solid = floorData1.Solid;
                                partData.SolidWithoutSubstraction = floorData1.SolidWithoutSubtractions;
                                partData.Area = floor.GetMaterialArea(materialAttachedByPart1.Id, false);
                                partData.Volume = floor.GetMaterialVolume(materialAttachedByPart1.Id);

                                layerData.Parts.Add(partData);
                            }
                        }
                    }

                    // update BB
                    makeStep2();
                }
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getVoidFloorsGeometry done");
            // kOk is returned regardless of how many elements were skipped.
            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Fills caller-owned lists in three passes. It appends uncomputed basic ceilings to
        /// ceilingList, then appends the categorized elements those ceilings reference to
        /// pSubAreaIDs, then stores each ceiling's solid in its cache data. Neither list is
        /// cleared, and ids already in ceilingList are processed too.
        /// </summary>
        protected ResultStatus getBasicCeilingsGeometry(List<ElementId> ceilingList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsGeometry");

            BrxElementIdArray basicCIDs = null;
            List<ElementId> parts = null;

            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calcData = BrxBuildingBookManager.instance().CalculationContextData;

            // The progress range allows three steps per basic ceiling id, one for each pass below.
            resetProgressBar2(calcData.BasicCeilingIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetBasicCeilingGeometry));
            if (pSubAreaIDs == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (ceilingList == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            List<ElementId> idList = new List<ElementId>();

            // The copied id array is disposed when the block ends, after all three passes.
            using (basicCIDs = new BrxElementIdArray())
            {
                // BrxCacheBasicCeilingData could have been disabled to remove it from computation
                // however the basic ceiling could be still used as a host
                basicCIDs.add(calcData.BasicCeilingIds);

                // The log reports the size of the copied array, which holds every basic ceiling id
                // known to the calculation context.
                BrxLogManager.instance().WriteLine("collect basic ceilings from all type of ceilings " +
                    "Total of " + basicCIDs.Size + " elements");
                // collect basic ceilings
                foreach (Element e in basicCIDs)
                {
                    // Ceilings without cache data are skipped and do not advance progress.
                    BrxCacheBasicCeilingData bcdc = BrxCacheBasicCeilingData.getCacheBasicCeilingData(e, true);
                    if (bcdc == null)
                    {
                        continue;
                    }

                    // Only ceilings not yet marked Computed are appended. No duplicate check is
                    // made, so an id the caller already put in ceilingList appears twice if it is
                    // also uncomputed.
                    bool boolIns = !bcdc.Computed;

                    if (boolIns)
                    {
                        ceilingList.Add(e.Id);
                    }
                    // Progress advances once for each ceiling that has cache data, whether or not
                    // it was appended.
                    makeStep2();
                }

                BrxLogManager.instance().WriteLine("collect part elements associated to ceilings; " +
                    "Total of " + ceilingList.Count + " elements");
                // collect part elements associated to basic ceilings 
                foreach (ElementId eid in ceilingList)
                {
                    // This pass walks the whole ceilingList, including entries the caller
                    // supplied, and handles only those that resolve in the document and have basic
                    // ceiling cache data.
                    Element bc = BrxElementId.getElement(eid, doc);
                    if (bc != null)
                    {
                        if (BrxCacheBasicCeilingData.getCacheBasicCeilingData(bc, true) != null)
                        {
                            // The references are returned through the ref list; when none are
                            // found the list may be null or empty and nothing is added.
                            BrxCacheManager.instance().getElementReferences(bc, ref parts);

                            if (parts != null)
                            {
                                if (parts.Count > 0)
                                {
                                    foreach (ElementId pid in parts)
                                    {
                                        Element pe = BrxElementId.getElement(pid, doc);
                                        if (pe != null)
                                        {
                                            // Only referenced elements with a category are added,
                                            // and ids shared by several ceilings are added once
                                            // per ceiling.
                                            if (pe.Category != null)
                                            {
                                                pSubAreaIDs.Add(pid);
                                            }
                                        }
                                    }

                                    parts = null; // to be retrieved next time
                                }
                            }

                            // One step for each ceiling with cache data, whether or not it had
                            // references.
                            makeStep2();
                        }
                    }
                }

                BrxLogManager.instance().WriteLine("get geometry and materials from " + ceilingList.Count + " basic ceilings");
                foreach (ElementId eid in ceilingList)
                {
                    Element bc = BrxElementId.getElement(eid, doc);
                    if (bc != null)
                    {
                        // The cache entry is fetched by element id as element data; an entry of
                        // another type yields null after the cast and the ceiling is skipped.
                        BrxCacheBasicCeilingData csmData = calcData.getElementCacheData(bc.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheBasicCeilingData;
                        if (csmData != null)
                        {
                            // A null solid leaves the cached Solid unchanged and does not advance
                            // progress.
                            BrxSolid sld = BrxBodyManager.instance().getSolid(bc);
                            if (sld != null)
                            {
                                csmData.Solid = sld;
                                makeStep2();
                            }
                        }
                    }
                }

                // Progress is completed here whatever number of steps the passes took.
                completeProgressBar2();
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getBasicCeilingsGeometry done");
            }
            
            // kOk is returned once both lists are non-null; individual ceilings that were skipped
            // do not change the result.
            return (ResultStatus.kOk);
        }
    } // class BrxAlgorithmDetectElements : BrxAlgorithmStandard
} // namespace Jalranix.BrxDataManagers

#pragma warning restore CS0108
