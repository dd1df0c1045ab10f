/*
 * Reads geometry, materials and area data from the Revit parts of ceilings into the shared
 * calculation cache, and finds other building elements whose solids cut those ceilings.
 * getCeilingsWithExistingPartsGeometry walks the compound ceilings of the calculation context and
 * collects their parts. It writes one layer per part into each uncomputed BrxCacheFloorData,
 * switching excluded parts on for a while so their solids can be read after a regeneration.
 * getCeilingsIntersectingElements uses each cached ceiling solid to test candidate hosts of
 * several categories, removes joins and cuts, and records matching hosts in IntersectingElements.
 * Both methods change the document through exclusion flags, joins, cuts and regenerations, and
 * both report on the second progress bar; the second needs each uncomputed ceiling cache to hold a
 * Solid already.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxUi;
using Jalranix.BrxGeometry;
using Jalranix.BrxEnums;
using Jalranix.BrxDiagnosis;

namespace Jalranix.BrxDataManagers
{
    //-------------------------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Appends to ceilingList and pSubAreaIDs, which belong to the caller and are never cleared
        /// here. Returns kNullReference if either list is null and kOk otherwise; a single ceiling
        /// or part that cannot be read is skipped, not reported. The work runs in three passes that
        /// share one step budget: picking compound ceilings that have parts, building a
        /// BrxElementPartsData for each id in ceilingList, then copying part data into each
        /// uncomputed cache.
        /// </summary>
        protected ResultStatus getCeilingsWithExistingPartsGeometry(List<ElementId> ceilingList, List<ElementId> pSubAreaIDs)
        {
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsWithExistingPartsGeometry");
            Document pDocument = BrxContext.currentContext().document();
            List<ElementId> references = null;

            BrxBuildingBookCalculationContextData pData = BrxBuildingBookManager.instance().CalculationContextData;
            // The budget is three steps per compound ceiling, so 4 compound ceilings give 12
            // steps. It is reset before the null checks, so an early return still leaves the bar
            // reset.
            resetProgressBar2(pData.CompoundCeilingIds.Size * 3, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetGeometryForExistingParts));
            if (pSubAreaIDs == null)
            {
                return ResultStatus.kNullReference;
            }

            if (ceilingList == null)
            {
                return ResultStatus.kNullReference;
            }

            List<ElementId> pSubArea2IDs = new List<ElementId>();
            BrxLogManager.instance().WriteLine("collect ceilings from all type of ceilings ");
            // Only compound ceilings that already have associated parts go further; a ceiling
            // without parts is dropped here, and so is one without a floor cache.
            foreach (Autodesk.Revit.DB.Element pElement in pData.CompoundCeilingIds)
            {
                if (!PartUtils.HasAssociatedParts(pDocument, pElement.Id))
                {
                    continue;
                }

                BrxCacheFloorData pCache = BrxCacheFloorData.getCacheFloorData(pElement, true);
                if (pCache == null)
                {
                    continue;
                }

                // For a cache not yet computed, OriginalWithParts records whether the ceiling had
                // parts at this moment. The third pass reads it to decide on
                // MaterialFromOriginalPart, and the re-exclusion pass reads it to decide which
                // ceilings to revisit.
                if (!pCache.Computed)
                {
                    bool is_ceiling_with_parts = PartUtils.HasAssociatedParts(pDocument, pElement.Id);
                    pCache.OriginalWithParts = is_ceiling_with_parts;
                    if (!is_ceiling_with_parts)
                    {
                        ceilingList.Add(pElement.Id);
                        makeStep2();
                        continue;
                    }
                }

                // Ids are gathered apart and appended after the loop, so the ceilings already in
                // ceilingList stay in front and the new ones follow in CompoundCeilingIds order.
                pSubArea2IDs.Add(pElement.Id);
                makeStep2();
            }

            ceilingList.AddRange(pSubArea2IDs);
            BrxArray updateFloors = null;
            try
            {
                updateFloors = new BrxArray();
                BrxLogManager.instance().WriteLine("collect part elements associated to ceilings; Total of " + ceilingList.Count + " ceilings");
                // Second pass: every id in ceilingList, including ids the caller passed in,
                // becomes a BrxElementPartsData that holds the ceiling's usable parts. A missing
                // element or cache skips the ceiling without a progress step.
                foreach (ElementId ceilingId in ceilingList)
                {
                    Autodesk.Revit.DB.Element pPartContainerElement = BrxElementId.getElement(ceilingId, pDocument);
                    if (pPartContainerElement == null)
                    {
                        continue;
                    }

                    BrxCacheFloorData pFloorCache = BrxCacheFloorData.getCacheFloorData(pPartContainerElement, true);
                    if (pFloorCache == null)
                    {
                        continue;
                    }

                    // The references list is filled through ref and set back to null after use, so
                    // no ids carry over to the next ceiling. Referenced ids whose element still
                    // exists go into pSubAreaIDs, and duplicates across ceilings are not filtered.
                    BrxCacheManager.instance().getElementReferences(pPartContainerElement, ref references);
                    if (references != null && references.Count > 0)
                    {
                        foreach (ElementId id in references)
                        {
                            Autodesk.Revit.DB.Element element = BrxElementId.getElement(id, pDocument);
                            if (element != null)
                            {
                                pSubAreaIDs.Add(id);
                            }
                        }

                        references = null;
                    }

                    BrxElementPartsData pElementPartsData = new BrxElementPartsData();
                    pElementPartsData.ElementId = new BrxElementId(ceilingId);

                    // With these flags Revit returns parts at every child level but leaves out
                    // parts that are themselves divided further, so only the leaf parts of a
                    // divided ceiling come back.
                    ICollection<ElementId> partIds = PartUtils.GetAssociatedParts(pDocument, ceilingId, false, true);
                    // This is a scratch array that is reused for each part's merged sub-part ids.
                    // The finally disposes it once the ceiling's parts are done, even if an
                    // exception leaves early.
                    BrxElementIdArray elementIdsForGeometry = new BrxElementIdArray();
                    try
                    {
                        var pArray = elementIdsForGeometry;
                        foreach (ElementId partId in partIds)
                        {
                            Autodesk.Revit.DB.Part pPart = BrxElementId.getElement(partId, pDocument) as Autodesk.Revit.DB.Part;
                            if (pPart == null)
                            {
                                continue;
                            }

                            // A part counts as merged when Revit reports it as merged, or when the
                            // helper returns kOk with at least one merged sub-part id. The scratch
                            // array is cleared first so ids left from the previous part cannot
                            // make this one look merged.
                            bool is_merged_part = PartUtils.IsMergedPart(pPart);
                            if (!is_merged_part)
                            {
                                pArray.clear();
                                ResultStatus status = BrxUtil.getPartMergedSubPartIds(pPart, pArray);
                                if (status == ResultStatus.kOk && pArray.Size > 0)
                                {
                                    is_merged_part = true;
                                }
                            }

                            if (is_merged_part)
                            {
                                BrxElementIdArray pArrayPart = new BrxElementIdArray();
                                try
                                {
                                    var arrayPart = pArrayPart;
                                    ResultStatus pStatus = BrxUtil.getPartOriginalElementIds(pPart, arrayPart);
                                    // A merged part whose original-element lookup returns more
                                    // than one id is left out, so it adds nothing to this
                                    // ceiling's layers. The finally still disposes the id array
                                    // when continue leaves the block.
                                    if (arrayPart.Size > 1)
                                    {
                                        continue;
                                    }
                                }
                                finally
                                {
                                    pArrayPart.Dispose();
                                }
                            }

                            BrxPartData pPartData = new BrxPartData();
                            if (pPartData == null)
                            {
                                continue;
                            }

                            pPartData.setPartElement(pPart);
                            pElementPartsData.Parts.Add(pPartData);
                        }

                        // Each ceiling gets an entry even when none of its parts qualified, so the
                        // third pass still clears its layers and leaves them empty.
                        updateFloors.add(pElementPartsData);
                        makeStep2();
                    }
                    finally
                    {
                        elementIdsForGeometry.Dispose();
                    }
                }

                // This flag is set when any part had to be switched on. It triggers one
                // regeneration for the whole batch after all ceilings are done, not one per part.
                bool need_update_part_geometry = false;
                BrxLogManager.instance().WriteLine("get geometry and materials from parts for " + updateFloors.size() + " ceilings");
                for (int i = 0; i < updateFloors.size(); ++i)
                {
                    BrxElementPartsData pUpdateFloor = updateFloors.getAt(i) as BrxElementPartsData;
                    if (pUpdateFloor == null || pUpdateFloor.ElementId == null)
                    {
                        continue;
                    }

                    Autodesk.Revit.DB.Element pPartContainerElement = pUpdateFloor.ElementId.getElement();
                    if (pPartContainerElement == null)
                    {
                        continue;
                    }

                    // Third pass: the cache is looked up by id in the calculation context, and a
                    // ceiling whose cache is already computed keeps its existing layers untouched.
                    BrxCacheFloorData pFloorCache = pData.getElementCacheData(pPartContainerElement.Id,
                        BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (pFloorCache == null)
                    {
                        continue;
                    }

                    if (pFloorCache.Computed)
                    {
                        continue;
                    }

                    // Layers are rebuilt from scratch, and each usable part becomes its own layer
                    // holding a single BrxCachePartData, so a ceiling with 3 readable parts ends
                    // with 3 layers.
                    pFloorCache.Layers.Clear();
                    for (int j = 0; j < pUpdateFloor.Parts.Count; ++j)
                    {
                        BrxPartData pPart = pUpdateFloor.Parts[j];
                        if (pPart == null)
                        {
                            continue;
                        }

                        Autodesk.Revit.DB.Part pFloorPart = null;
                        pPart.getPartElement(ref pFloorPart);
                        if (pFloorPart == null)
                        {
                            continue;
                        }

                        // The material and the by-layer material come from the same property of
                        // the part data, so both cached ids are equal. A MaterialByOriginal of 0
                        // on a ceiling that originally had parts also stores that material as
                        // MaterialFromOriginalPart.
                        Autodesk.Revit.DB.Material materialId = pPart.Material;
                        Autodesk.Revit.DB.Material materialByLayerId = pPart.Material;
                        int materialByOriginal = pPart.MaterialByOriginal;

                        BrxCacheLayerData pCacheLayer = new BrxCacheLayerData();
                        if (pCacheLayer == null)
                        {
                            continue;
                        }

                        pFloorCache.Layers.Add(pCacheLayer);
                        BrxCachePartData pCachePart = new BrxCachePartData();
                        if (pCachePart == null)
                        {
                            continue;
                        }

                        pCachePart.PartIds.add(pFloorPart);
                        pCachePart.Material = new BrxElementId(materialId.Id);
                        pCachePart.MaterialByLayer = new BrxElementId(materialByLayerId.Id);
                        // IsExcluded keeps the exclusion state as it was found, before it is
                        // switched off, so the later pass knows which parts to exclude again.
                        pCachePart.IsExcluded = pFloorPart.Excluded;

                        // An excluded part is switched on so that its geometry can be read after
                        // the regeneration further down and kept in SolidOfExcludedPart.
                        if (pFloorPart.Excluded)
                        {
                            pFloorPart.Excluded = false;
                            need_update_part_geometry = true;
                        }

                        if (pFloorCache.OriginalWithParts && materialByOriginal == 0)
                        {
                            pCachePart.MaterialFromOriginalPart = new BrxElementId(materialId.Id);
                        }

                        // The construction text is read from a built-in parameter given by number,
                        // and it is left unset when the part has no such parameter.
                        Autodesk.Revit.DB.Parameter pPartConstructionType =
                                pFloorPart.get_Parameter((BuiltInParameter)(-1001139));
                        if (pPartConstructionType != null)
                        {
                            pCachePart.Construction = pPartConstructionType.AsString();
                        }

                        pCacheLayer.Parts.Add(pCachePart);

                        // The solid goes to Solid for parts the part data marks as included, with
                        // area and volume for the layer material, and to SolidOfExcludedPart
                        // otherwise. If a solid is already there it is united with the new one,
                        // and a union that is not valid leaves the old solid as it was.
                        BrxSolid solid_part = BrxBodyManager.instance().getSolid(pFloorPart);
                        if (!pPart.PartExcluded)
                        {
                            if (pCachePart.Solid == null)
                            {
                                pCachePart.Solid = solid_part;
                            }
                            else
                            {
                                if (solid_part != null)
                                {
                                    BrxSolid pNewFloorSolid = pCachePart.Solid.boolOper(solid_part, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(pNewFloorSolid))
                                    {
                                        pCachePart.Solid.setSolid(pNewFloorSolid.getSolid());
                                    }
                                }
                            }

                            // Area and volume come from the part itself for the layer material
                            // and are added to the running totals. Two parts with the same
                            // material each add only their own share.
                            pCachePart.Area = pFloorPart.GetMaterialArea(materialByLayerId.Id, false) + pCachePart.Area;
                            pCachePart.Volume = pFloorPart.GetMaterialVolume(materialByLayerId.Id) + pCachePart.Volume;
                        }
                        else
                        {
                            if (pCachePart.SolidOfExcludedPart == null)
                            {
                                pCachePart.SolidOfExcludedPart = solid_part;
                            }
                            else
                            {
                                if (solid_part != null)
                                {
                                    BrxSolid pNewFloorSolid = pCachePart.SolidOfExcludedPart.boolOper(solid_part, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(pNewFloorSolid))
                                    {
                                        pCachePart.SolidOfExcludedPart.setSolid(pNewFloorSolid.getSolid());
                                    }
                                }
                            }
                        }
                    }

                    makeStep2();
                }

                // After a single regeneration, only uncomputed caches of ceilings that originally
                // had parts are revisited. For each part flagged IsExcluded, the solid is taken
                // from the regenerated element and united into SolidOfExcludedPart.
                if (need_update_part_geometry)
                {
                    BrxUtil.documentRegenerate(null);
                    for (int i = 0; i < updateFloors.size(); ++i)
                    {
                        BrxElementPartsData pUpdateFloor = updateFloors.getAt(i) as BrxElementPartsData;
                        if (pUpdateFloor == null || pUpdateFloor.ElementId == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData pFloorCache = pData.getElementCacheData(pUpdateFloor.ElementId.ElementId,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                        if (pFloorCache == null)
                        {
                            continue;
                        }

                        if (pFloorCache.Computed)
                        {
                            continue;
                        }

                        if (!pFloorCache.OriginalWithParts)
                        {
                            continue;
                        }

                        foreach (BrxCacheLayerData pCacheLayer in pFloorCache.Layers)
                        {
                            if (pCacheLayer == null)
                            {
                                continue;
                            }

                            foreach (BrxCachePartData pPart in pCacheLayer.Parts)
                            {
                                if (pPart == null || !pPart.IsExcluded)
                                {
                                    continue;
                                }

                                for (int j = 0; j < pPart.PartIds.Count; ++j)
                                {
                                    Autodesk.Revit.DB.Part pPart2 = pPart.PartIds.getElementAt(j) as Autodesk.Revit.DB.Part;
                                    if (pPart2 == null)
                                    {
                                        continue;
                                    }

                                    BrxSolid pPart2Solid = new BrxSolid();
                                    if (pPart2Solid == null)
                                    {
                                        continue;
                                    }

                                    pPart2Solid.getSolid(pPart2);
                                    if (pPart.SolidOfExcludedPart == null)
                                    {
                                        pPart.SolidOfExcludedPart = pPart2Solid;
                                    }
                                    else
                                    {
                                        BrxSolid pNewFloorSolid = pPart.SolidOfExcludedPart.boolOper(pPart2Solid, BrxBoolOperType.kBoolOperUnite);
                                        if (BrxSolid.isValid(pNewFloorSolid))
                                        {
                                            pPart.SolidOfExcludedPart.setSolid(pNewFloorSolid.getSolid());
                                        }
                                    }

                                    // The part is excluded again only after its solid has been
                                    // read, which restores the state saved in IsExcluded.
                                    pPart2.Excluded = true;
                                }
                            }
                        }
                    }
                }

                // The bar is completed only on the normal path, while the finally disposes
                // updateFloors whatever happens inside the try.
                completeProgressBar2();
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsWithExistingPartsGeometry done");
            }
            finally
            {
                updateFloors.Dispose();
            }

            return ResultStatus.kOk;
        }

        //--------------------------------------
        //--------------------------------------
        protected ResultStatus getCeilingsIntersectingElements(List<ElementId> ceilingList)
        {
            // For each uncomputed ceiling in ceilingList, finds host elements that are listed
            // among the ceiling's cutting solids and whose box overlaps the ceiling's box. It
            // tests each such host's solid against the ceiling solid, records matches in
            // IntersectingElements, and strips joins and cuts between them. Returns kOk in every
            // case, including when the document has no element of the filtered categories.
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsIntersectingElements");
            ResultStatus status = ResultStatus.kOk;

            Document pDocument = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData pData = BrxBuildingBookManager.instance().CalculationContextData;

            // This is set once any ceiling gets an intersecting element, and only then does the
            // second half remove cuts and regenerate.
            bool dependendOnOtherElements = false;
            // Build a query of element filters in set
            List<ElementFilter> pFilters = new List<ElementFilter>();

            // Candidates are the union of these categories, three of them given by number.
            // Ceilings are included, so each ceiling is also its own candidate and is skipped by
            // id in the loop below.
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Mass));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
            pFilters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
            pFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2001393)));
            pFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000123)));
            pFilters.Add(new ElementCategoryFilter((BuiltInCategory)(-2001392)));
            LogicalOrFilter categoryContainerFilter = new LogicalOrFilter(pFilters);

            FilteredElementCollector collector = new FilteredElementCollector(pDocument);
            collector.WherePasses(categoryContainerFilter);

            ICollection<ElementId> collectorIds = collector.ToElementIds();
            // With no candidates, the method returns before the host cache and the progress bar
            // are touched.
            if (collectorIds == null || collectorIds.Count == 0)
            {
                return status;
            }

            // The host cache holds the candidate ids and is disposed by the using block; its box
            // lookups are given the view in mView.
            using (BrxHostObjectCache pCache = new BrxHostObjectCache())
            {
                pCache.init(collectorIds);
                View pView = mView;
                // There is one step per ceiling, taken at the top of the loop so that skipped
                // ceilings still move the bar.
                resetProgressBar2(ceilingList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetCeilingsIntersectingElements));
                BrxLogManager.instance().WriteLine("getCeilingsIntersectingElements; iterate " + ceilingList.Count + " ceilings");
                foreach (ElementId ceilingId in ceilingList)
                {
                    makeStep2();
                    Autodesk.Revit.DB.Element ceilingElem = BrxElementId.getElement(ceilingId, pDocument);
                    if (ceilingElem == null)
                    {
                        continue;
                    }

                    BrxCacheFloorData pFloorCache = pData.getElementCacheData(ceilingId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (pFloorCache == null || pFloorCache.Computed)
                    {
                        continue;
                    }
                    // Cutting solids are read from the ceiling, or from its family symbol when the
                    // ceiling is a family instance with none of its own. This list decides below
                    // which hosts are examined.
                    var cutting = SolidSolidCutUtils.GetCuttingSolids(ceilingElem);
                    if (cutting != null && cutting.Count == 0)
                    {
                        FamilyInstance instance = ceilingElem as FamilyInstance;
                        if ((instance != null) && (instance.Symbol != null))
                        {
                            cutting = SolidSolidCutUtils.GetCuttingSolids(instance.Symbol);
                        }
                    }

                    // The cached ceiling solid supplies the box for the coarse overlap test, and a
                    // ceiling with no box is skipped.
                    BrxBoundingBoxXYZ pCeilingBox = pFloorCache.Solid.BoundingBox;
                    if (pCeilingBox == null)
                    {
                        continue;
                    }

                    // pCacheId changes only when the cached element exists, so for a missing
                    // element it still holds the previous host's id. Such entries are dropped by
                    // the null check after the box test.
                    ElementId pCacheId = null;
                    for (int ii = 0; ii < pCache.mHostObjectIds.Size; ++ii)
                    {
                        Autodesk.Revit.DB.Element host_elem = pCache.getElement(ii);
                        if (host_elem != null)
                        {
                            pCacheId = host_elem.Id;
                        }

                        // Comparing the integer values skips the ceiling's own entry among the
                        // candidates.
                        if (pCacheId != null && ceilingId.IntegerValue == pCacheId.IntegerValue)
                        {
                            // the same id so skeep it
                            continue;
                        }

                        if ((host_elem != null) && (host_elem.GetType() == typeof(FamilySymbol)))
                        {
                            continue;
                        }

                        BrxBoundingBoxXYZ host_elem_box = pCache.getHostBox(ii, host_elem, pView);
                        if (!pCeilingBox.intersect(host_elem_box) || host_elem == null)
                        {
                            continue;
                        }

                        // The flag starts true and turns false only when the host's id, or its
                        // family symbol's id, is in the ceiling's cutting list. While it stays
                        // true the host is skipped: a wall listed as cutting the ceiling goes on,
                        // while a column that only overlaps the box does not.
                        bool alredyCut = true;
                        FamilyInstance instance = host_elem as FamilyInstance;
                        foreach (ElementId id in cutting)
                        {
                            if (id == pCacheId)
                            {
                                alredyCut = false;
                                break;
                            }

                            if ((instance != null) && (instance.Symbol != null) && id == instance.Symbol.Id)
                            {
                                alredyCut = false;
                                break;
                            }
                        }

                        if (alredyCut)
                        {
                            continue;
                        }

                        // Generic models hosted by another element are left out.
                        if (host_elem.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel)
                        {
                            if ((instance != null) && (instance.Host != null))
                            {
                                continue;
                            }
                        }

                        // If this ceiling is among the host's own cutting solids, the pair is
                        // skipped. Otherwise every cut on the host is removed, except cuts by
                        // ceilings other than the host, and any join with that element is undone
                        // first.
                        var pMembers = SolidSolidCutUtils.GetCuttingSolids(host_elem);
                        bool found = false;
                        foreach (var id in pMembers)
                        {
                            if (id == ceilingId)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            continue;
                        }

                        foreach (var id in pMembers)
                        {
                            Autodesk.Revit.DB.Element pElement = BrxElementId.getElement(id, pDocument);
                            if (pElement == null)
                            {
                                continue;
                            }

                            if ((id.IntegerValue != pCacheId.IntegerValue) && BrxUtil.isCeiling(pElement))
                            {
                                continue;
                            }

                            if (JoinGeometryUtils.AreElementsJoined(pDocument, host_elem, pElement))
                            {
                                JoinGeometryUtils.UnjoinGeometry(pDocument, host_elem, pElement);
                            }

                            SolidSolidCutUtils.RemoveCutBetweenSolids(pDocument, host_elem, pElement);
                        }

                        // With those cuts removed, the host solid is intersected with the cached
                        // ceiling solid. The host is recorded when the result has a volume of at
                        // most 1e-07; a null result or an invalid host solid records nothing.
                        BrxSolidConst pHostSolid = BrxBodyManager.instance().getSolidConst(host_elem, 0);
                        if (BrxSolidConst.isValid(pHostSolid))
                        {
                            BrxSolid csg = pHostSolid.boolOper(pFloorCache.Solid, BrxBoolOperType.kBoolOperIntersect);
                            if ((csg != null) && (csg.Volume <= 1e-07))
                            {
                                pFloorCache.IntersectingElements.add(host_elem.Id);
                                dependendOnOtherElements = true;
                            }
                        }
                    }
                }

                // Second half: for every ceiling in the list, computed or not, joins and cuts
                // between the ceiling and each recorded element are removed.
                if (dependendOnOtherElements)
                {
                    foreach (var pCeilingId in ceilingList)
                    {
                        Autodesk.Revit.DB.Element pElement = BrxElementId.getElement(pCeilingId, pDocument);
                        if (pElement == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData pFloorCache = pData.getElementCacheData(pCeilingId,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

                        if (pFloorCache == null)
                        {
                            continue;
                        }

                        foreach (Autodesk.Revit.DB.Element pCutElem in pFloorCache.IntersectingElements)
                        {
                            if (JoinGeometryUtils.AreElementsJoined(pDocument, pElement, pCutElem))
                            {
                                JoinGeometryUtils.UnjoinGeometry(pDocument, pElement, pCutElem);
                            }

                            SolidSolidCutUtils.RemoveCutBetweenSolids(pDocument, pElement, pCutElem);
                        }
                    }

                    bool requireUpdate = false;
                    foreach (var pCeilingId in ceilingList)
                    {
                        Autodesk.Revit.DB.Element pElement = BrxElementId.getElement(pCeilingId, pDocument);
                        if (pElement == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData pFloorCache = pData.getElementCacheData(pCeilingId,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                        if (pFloorCache == null)
                        {
                            continue;
                        }

                        // we need regenerate the in-place family document to update the geometry
                        if (pFloorCache.IsInPlace && pFloorCache.IntersectingElements != null && pFloorCache.IntersectingElements.Count > 0)
                        {
                            // The element is moved one internal unit along X and, only if that
                            // move succeeded, moved back, so its final position is unchanged.
                            Autodesk.Revit.DB.Location elementLocation = pElement.Location;
                            if (elementLocation.Move(XYZ.BasisX))
                            {
                                elementLocation.Move(-XYZ.BasisX);
                            }

                            requireUpdate = true;
                        }
                    }

                    if (requireUpdate)
                    {
                        BrxUtil.documentRegenerate(null);
                    }

                    // This regeneration runs in every case, so when requireUpdate was set the
                    // document is regenerated twice in a row.
                    BrxUtil.documentRegenerate(null);

                    foreach (var pCeilingId in ceilingList)
                    {
                        Autodesk.Revit.DB.Element pElement = BrxElementId.getElement(pCeilingId, pDocument);
                        if (pElement == null)
                        {
                            continue;
                        }

                        BrxCacheFloorData pFloorCache = pData.getElementCacheData(pCeilingId,
                            BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                        if (pFloorCache == null)
                        {
                            continue;
                        }

                        // After the regenerations, the body manager is asked again for each
                        // recorded element's solid, with true as its second argument.
                        foreach (Autodesk.Revit.DB.Element pElem in pFloorCache.IntersectingElements)
                        {
                            BrxSolidConst pSolid = BrxBodyManager.instance().getSolidConst(pElem, true);
                        }
                    }
                }

                // Logging and completing the bar happen inside the using block, before the host
                // cache is disposed.
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsIntersectingElements done");
                completeProgressBar2();
            }

            return status;
        }
    }
}
