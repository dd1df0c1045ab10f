/*
 * Builds solid geometry for ceilings and for the elements that reference them, reading and writing
 * the cached floor data of each ceiling instead of returning geometry. One method fills a caller's
 * list with one solid per ceiling part entry, resolving part ids that no longer give an element
 * through the element-intersection data by volume containment. The other runs three passes over a
 * list of ceiling ids. First, it splits each ceiling solid into distinct bodies, gives each
 * matched referencing element the union of its bodies as insert cache data, and records bodies
 * claimed by more than one element. Second, round by round inside sub-transactions that are rolled
 * back, it deletes sharing elements, regenerates, and recomputes their solids from the host.
 * Third, it merges each shared opening into one element's solid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.DB.Document;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard 
    {
       /// <summary>
       /// Fills layerSolids with solids for the part entries of every layer in cacheCeilingData.
       /// For each id in a part's PartIds it uses the resolved element. When that is null, it uses
       /// the element from elementIntersectionData whose solid holds the part's whole volume. It
       /// adds that element's solid when valid. An entry with neither adds nothing. mSolidList is
       /// indexed in step with mPartIds and is filled in as a side effect.
       /// </summary>
       protected ResultStatus splitCeilingLayerGeometryWithIntersectingElements(Element                elemCeiling,
                                                                                BrxCacheFloorData      cacheCeilingData,
                                                                                BrxElementIntersectionData elementIntersectionData, 
                                                                                List< BrxSolid >       layerSolids)
        {
            BrxBoundingBoxXYZ  elemBbox  = null;

            // Revit document
            Document doc = BrxContext.currentContext().document();

            // Each of the three null inputs returns kInvalidData before layerSolids is cleared, so
            // in that case the caller's list keeps its earlier contents.
            if ( cacheCeilingData == null)
            {
                return ResultStatus.kInvalidData;
            }

            if ( layerSolids == null)
            {
                return ResultStatus.kInvalidData;
            }

            if ( elementIntersectionData == null)
            {
                return ResultStatus.kInvalidData;
            }


            // Clear output arguments
            layerSolids.Clear();

            // One box serves the whole method: it is reset and refilled for each part entry and
            // disposed when the using block ends.
            using (elemBbox = new BrxBoundingBoxXYZ())
            {
                // The part's box is widened by 0.003 on every axis before the overlap test, so an
                // element touching the part only on a face still passes. For example, a part box
                // from (0,0,0) to (2,1,0.5) becomes (-0.003,-0.003,-0.003) to (2.003,1.003,0.503).
                XYZ offset = new XYZ(0.003, 0.003, 0.003);

                if (offset == null)
                    return ResultStatus.kInvalidData;

                foreach (BrxCacheLayerData layerData in cacheCeilingData.Layers)
                {
                    if (layerData == null)
                    {
                        continue;
                    }

                    foreach (BrxCachePartData partData in layerData.Parts)
                    {
                        if (partData == null)
                        {
                            continue;
                        }

                        // PartIds is walked by index, and getElementAt may give null for an entry.
                        for (int partIndex = 0; partIndex < partData.PartIds.Count; partIndex++)
                        {
                            Element elemPart = partData.PartIds.getElementAt(partIndex);

                            // The container search runs only for an entry whose id gives no
                            // element and whose cached part solid is still valid; other null
                            // entries are skipped at the end of the loop.
                            if (elemPart == null)
                            {
                                if (BrxSolid.isValid(partData.Solid))
                                {
                                    elemBbox.reset();
                                    elemBbox.add(partData.Solid.BoundingBox.Min - offset);
                                    elemBbox.add(partData.Solid.BoundingBox.Max + offset);


                                    Element elementToBreak = null;
                                    // mPartIds and mSolidList are parallel lists read at the same
                                    // index i, in their stored order.
                                    for (int i = 0; i < elementIntersectionData.mPartIds.Count; i++)
                                    {
                                        Element     element        = elementIntersectionData.mPartIds.getElementAt(i);
                                        if (element != null)
                                        {
                                            BrxSolidConst solidConst = elementIntersectionData.mSolidList[i];
                                            // mSolidList acts as a lazy cache. An empty slot is
                                            // filled from BrxBodyManager with argument 0 and
                                            // written back, so later parts and later calls reuse
                                            // it. An element whose solid still cannot be had is
                                            // skipped.
                                            if (solidConst == null)
                                            {
                                                solidConst = BrxBodyManager.instance().getSolidConst(element, 0);
                                                if (solidConst == null)
                                                    continue;
                                                elementIntersectionData.mSolidList[i] = solidConst;
                                            }

                                            // The cheap box test comes before the boolean
                                            // intersection, so only elements near the part cost a
                                            // solid operation.
                                            if (elemBbox.intersect(solidConst.BoundingBox))
                                            {
                                                // If the element's intersection with the part has
                                                // the part's whole volume, the part lies inside the
                                                // element, which is taken as the one that now holds
                                                // this part's geometry.
                                                BrxSolid  solidResult = solidConst.boolOper(partData.Solid, BrxBoolOperType.kBoolOperIntersect);
                                                if ((solidResult != null) &&
                                                    (BrxUtilDb.compare(partData.Solid.Volume, solidResult.Volume) == CompareStatus.kEquals))
                                                {
                                                    // The first element whose intersection volume
                                                    // compares equal to the part volume is chosen, and
                                                    // the scan stops. If several elements contain the
                                                    // part, the order of mPartIds decides.
                                                    elementToBreak = element;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if ( elementToBreak != null)
                                        elemPart = elementToBreak;
                                }
                            }

                            // Each resolved element adds its solid once per part id, with no
                            // duplicate check. Two part ids that resolve to the same containing
                            // element put its solid into layerSolids twice.
                            if (elemPart != null)
                            {
                                // This solid is requested with argument 1, unlike the argument 0
                                // used above to fill mSolidList.
                                BrxSolid elementSolid = BrxBodyManager.instance()
                                    .getSolid(elemPart, 1);

                                if ( BrxSolid.isValid(elementSolid) )
                                    layerSolids.Add(elementSolid);
                            }
                        }
                    } // for each part
                } // for each layer
            } 

            // kOk is returned even when layerSolids stays empty, for instance when no layer has
            // parts.
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Computes per-insert solids for every ceiling in ceilingList whose cache data exists and
        /// is not yet Computed, storing them as BrxCacheInsertData on that ceiling's cache. A null
        /// list returns kInvalidData. The cache must already hold the ceiling's Solid,
        /// SolidWithoutSubtractions and SolidBaseConfiguration. The second pass edits the document
        /// only inside sub-transactions that end in rollBack, while the cache objects keep the
        /// solids computed there.
        /// </summary>
        protected ResultStatus getCeilingsSubareaGeometry(List< ElementId> ceilingList)
        {
            if (ceilingList == null)
            {
                return ResultStatus.kInvalidData;
            }
            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsSubareaGeometry");
            ResultStatus status = ResultStatus.kOk;

            // Revit document
            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calculationContext = BrxBuildingBookManager.instance().CalculationContextData;

            BrxCacheManager cacheManager = BrxCacheManager.instance();

            // Progress bar 2 is sized to the number of ceiling ids. makeStep2 is reached only for
            // ceilings that yield bodies and references, so completeProgressBar2 closes the bar
            // whatever count was reached.
            base.resetProgressBar2(ceilingList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometry));


            // bodies collects one BrxElementsInSameOpeningData record for each body claimed by two
            // or more inserts, across all ceilings. The second and third passes read it.
            using (BrxArray bodies = new BrxArray())
            {

                BrxLogManager.instance().WriteLine("iterate ceilings and get subareas geometry");
                foreach (ElementId elemCeilingId in ceilingList)
                {
                    Element elemCeiling = BrxElementId.getElement(elemCeilingId, doc);

                    if (elemCeiling != null)
                    {
                        // The cache entry is looked up by element id with kind kElement and must
                        // be BrxCacheFloorData; any other type yields null, and the ceiling is
                        // skipped.
                        BrxCacheFloorData cacheCeilingData = calculationContext.getElementCacheData(elemCeilingId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

                        // Ceilings already marked Computed are skipped here and again in the final
                        // pass, so their insert data stays as it is.
                        if (cacheCeilingData != null && !cacheCeilingData.Computed)
                        {
                            // Build ceiling solid from parts
                            if (cacheCeilingData.OriginalWithParts)
                            {
                                // For a ceiling built from parts, SolidFromModifiedParts is
                                // rebuilt on every call. It unites each non-null part solid into
                                // an empty solid and replaces any earlier value.
                                cacheCeilingData.SolidFromModifiedParts = new BrxSolid();
                                foreach (BrxCacheLayerData layerData in cacheCeilingData.Layers)
                                {
                                    if (layerData != null)
                                    {
                                        foreach (BrxCachePartData partData in layerData.Parts)
                                        {
                                            if (partData != null && partData.Solid != null)
                                            {
                                                cacheCeilingData.SolidFromModifiedParts.boolOper2(partData.Solid,
                                                                                                  BrxBoolOperType.kBoolOperUnite);
                                            }
                                        }
                                    }
                                }
                            }

                            BrxSolid ceilingSolid;
                            // When present, the part union takes the place of the cached Solid as
                            // the ceiling geometry for this pass and for the host lookups of the
                            // second pass.
                            if (cacheCeilingData.SolidFromModifiedParts != null )
                                ceilingSolid = cacheCeilingData.SolidFromModifiedParts;
                            else
                                ceilingSolid = cacheCeilingData.Solid;

                            BrxArray ceilingBodies = new BrxArray(false, false, 0);

                            // check if solid without substraction is Valid
                            // use it to split instead
                            BrxSolid solidClone = new BrxSolid(cacheCeilingData.SolidWithoutSubtractions.getSolid());
                            status = solidClone.boolOper2(ceilingSolid, BrxBoolOperType.kBoolOperIntersect);

                            // The first intersection is kept only if it is valid and its volume
                            // differs from SolidWithoutSubtractions by at least 0.0001. For
                            // example, volumes 12.5 and 12.49995 differ by 0.00005, so
                            // SolidBaseConfiguration is intersected with the ceiling solid
                            // instead.
                            if (!BrxSolid.isValid(solidClone) || 
                                Math.Abs(solidClone.Volume - cacheCeilingData.SolidWithoutSubtractions.Volume)  < 0.0001)
                            {
                                solidClone = new BrxSolid(cacheCeilingData.SolidBaseConfiguration.getSolid());
                                status = solidClone.boolOper2(ceilingSolid, BrxBoolOperType.kBoolOperIntersect);
                            }

                            if (BrxSolid.isValid(solidClone))
                            {
                                if ( status == ResultStatus.kOk)
                                {
                                    // Only a valid result with kOk status is split into its
                                    // separate bodies in ceilingBodies; the clone is disposed once
                                    // split.
                                    solidClone.splitInDistinctBodyArray(ceilingBodies);
                                    solidClone.Dispose();
                                }
                            }

                            // status here comes from the last boolOper2 above. On failure,
                            // SolidWithoutSubtractions at ceiling, layer and part level is reset
                            // to a copy of the matching Solid, and the ceiling gets no insert data
                            // from this pass. A valid status with no bodies falls through to the
                            // size check and is skipped there.
                            if ( status != ResultStatus.kOk)
                            {
                                cacheCeilingData.SolidWithoutSubtractions.setSolid(BrxSolid.copySolid(cacheCeilingData.Solid));

                                foreach (BrxCacheLayerData layer in cacheCeilingData.Layers)
                                {
                                    if (layer != null)
                                    {
                                        Autodesk.Revit.DB.Solid solid = BrxSolid.copySolid(layer.Solid);
                                        layer.SolidWithoutSubstraction.setSolid(solid);

                                        foreach (BrxCachePartData part in layer.Parts)
                                        {
                                            if (part != null)
                                            {
                                                Autodesk.Revit.DB.Solid partSolidCopy = BrxSolid.copySolid(part.Solid);
                                                part.SolidWithoutSubstraction.setSolid(partSolidCopy);
                                            }
                                        }
                                    }
                                }

                                continue;
                            }

                            if ((ceilingBodies.size() > 0))
                            {
                                List<ElementId> cList = null;
                                // cList receives the ids of elements referencing this ceiling; a
                                // null list means nothing further is done for it.
                                cacheManager.getElementReferences(elemCeiling, ref cList);

                                if (cList != null)
                                {
                                    int  iArrLength    = ceilingBodies.size();
                                    // cIds has one slot per body and holds the first insert that
                                    // claimed each body index. A second claim on a filled slot
                                    // marks the body as shared. For example, insert A matched to
                                    // [1] fills cIds[1]. Insert B matched to [1,2] finds slot 1
                                    // taken, opens a shared record, then fills cIds[2].
                                    ElementId[] cIds   = new ElementId[iArrLength];

                                    foreach (ElementId elemId in cList)
                                    {
                                        Element elemInsert = BrxElementId.getElement(elemId, doc);
                                        if (elemInsert == null)
                                            continue;

                                        List<int> bodiesIndexes = null;
                                        // Only a found result (kOk) is handled below. bodiesIndexes
                                        // lists the bodies that belong to this insert.
                                        status = findBodyForElement(ref ceilingBodies, elemInsert, elemCeiling, cacheCeilingData, ref bodiesIndexes);

                                        if (status == ResultStatus.kOk)
                                        {
                                              // indicates that insert shares its opening with inserts from another ceilings

                                               BrxSolid sharedSolid = null;
                                               foreach (int index in bodiesIndexes)
                                               {
                                                    BrxSolid auxSolid = ceilingBodies.getAt(index) as BrxSolid;

                                                    if ( BrxSolid.isValid(auxSolid) == false)
                                                        continue;

                                                    if (index < iArrLength)
                                                    {
                                                        if (cIds.GetValue(index) == null)
                                                        {
                                                            cIds.SetValue(elemId, index);
                                                        }
                                                        else
                                                        {
                                                            // The new record names this ceiling as host and
                                                            // holds the claimed body as SharedSolid.
                                                            BrxElementsInSameOpeningData elementsInSameOpening = new BrxElementsInSameOpeningData();
                                                            elementsInSameOpening.HostElementId.setElement(elemCeiling);

                                                            elementsInSameOpening.SharedSolid.setSolid(BrxSolid.copySolid(auxSolid));

                                                            // Search the correct shared opening that is already in the list 
                                                            int pos = -1;
                                                            // When a matching record already exists, the new
                                                            // record is disposed and only the current insert is
                                                            // appended, because the first claimant joined that
                                                            // record when it was created.
                                                            if (bodies.find(elementsInSameOpening, ref pos) == true)
                                                            {
                                                                elementsInSameOpening.Dispose();
                                                                BrxElementsInSameOpeningData currentElementsInSameOpening = bodies.getAt(pos) as BrxElementsInSameOpeningData;
                                                                if (currentElementsInSameOpening != null)
                                                                    currentElementsInSameOpening.SharingElements.Add(elemId);
                                                            }
                                                            else
                                                            {
                                                                // A fresh record starts with the insert that first
                                                                // claimed the body, read back from cIds, followed by
                                                                // the current insert.
                                                                ElementId id = cIds.GetValue(index) as ElementId;
                                                                if (id != null)
                                                                    elementsInSameOpening.SharingElements.Add(id);

                                                                elementsInSameOpening.SharingElements.Add(elemId);
                                                                bodies.add(elementsInSameOpening);
                                                            }
                                                        }
                                                    }


                                                    // Insert the original solid host
                                                    if (BrxSolid.isValid(sharedSolid) == false)
                                                    {
                                                        // Whether or not a body is shared, sharedSolid
                                                        // gathers every valid body of the current insert.
                                                        // The first body is copied and later ones are united
                                                        // in. A failed union leaves sharedSolid unchanged.
                                                        sharedSolid = new BrxSolid(BrxSolid.copySolid(auxSolid));
                                                    }
                                                    else
                                                    {
                                                        BrxSolid intersectionSolid = sharedSolid.boolOper(auxSolid, BrxBoolOperType.kBoolOperUnite);
                                                        if ((BrxSolid.isValid(intersectionSolid)))
                                                            sharedSolid.setSolid(intersectionSolid.getSolid());
                                                    }
                                            }

                                            if (sharedSolid != null)
                                            {
                                                // Each element in IntersectingElements whose solid
                                                // box overlaps sharedSolid goes through an intersect
                                                // with sharedSolid via
                                                // boolOperModifyingParameterSolid. status is set to
                                                // kOk afterwards, so a failed intersect does not
                                                // stop the insert from being cached.
                                                foreach (Element element in cacheCeilingData.IntersectingElements)
                                                {
                                                    BrxSolidConst solidElement = BrxBodyManager.instance().getSolidConst(element, true);

                                                    if (BrxSolidConst.isValid(solidElement) == false)
                                                        continue;

                                                    if ( sharedSolid.BoundingBox.intersect(solidElement.BoundingBox) == false) 
                                                        continue;


                                                    status = solidElement.boolOperModifyingParameterSolid(sharedSolid, BrxBoolOperType.kBoolOperIntersect);
                                                }

                                                // The entry is keyed by the referencing element's id
                                                // on this ceiling's cache; the later passes fetch
                                                // and remove it by that id.
                                                BrxCacheInsertData insertCacheData = new BrxCacheInsertData();
                                                insertCacheData.ElementId.setElement(elemId);
                                                insertCacheData.setSolid(sharedSolid);
                                                cacheCeilingData.addInsertCacheData(insertCacheData);

                                                status = ResultStatus.kOk;
                                            }
                                            // End of sharing openings
                                        } // insert found
                                    } // foreach insert 

                                    // One progress step for each ceiling that reached the
                                    // reference loop.
                                    makeStep2();
                                } // if cList != null
                            } // if bodies.size > 0
                        } // if cacheCeilingData != null
                    } // if elemCeiling != null
                } // foreach

                completeProgressBar2();

                BrxLogManager.instance().WriteLine("get correct bodies for inserts that share same opening");
                // get the correct bodies for inserts that share same opening
                if (bodies.size() > 0)
                {
                    // Round i handles the i-th sharing element of every record, so the round count
                    // is the longest SharingElements list. Records [w1,w2,w3] and [w4,w5] give
                    // maxLength 3. Round 0 handles w1 and w4, round 1 handles w2 and w5, and round
                    // 2 handles only w3.
                    int maxLength = 0;
                    for (int i = 0; i < bodies.size(); i++)
                    {
                        BrxElementsInSameOpeningData elementsInSameOpening = bodies.getAt(i) as BrxElementsInSameOpeningData;

                        if (elementsInSameOpening != null)
                            maxLength = Math.Max(maxLength, elementsInSameOpening.SharingElements.Count);
                    }

                    if (maxLength > 0)
                    {
                        base.resetProgressBar2(maxLength, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometrySpecial));

                        for (int i = 0; i < maxLength; i++)
                        {
                            // Each round has its own sub-transaction for its deletions and
                            // regeneration. The finally block calls rollBack for every round,
                            // whether or not the round threw.
                            using (BrxSubTransaction subTransaction = new BrxSubTransaction())
                            {
                                try
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsCeiling - Start sub transaction");
                                    // The start status is not checked, and status is overwritten
                                    // later in the round.
                                    status = subTransaction.start();

                                    // Delete elements proxys
                                    for (int j = 0; j < bodies.size(); j++)
                                    {
                                        BrxElementsInSameOpeningData elementsInSameOpening = bodies.getAt(j) as BrxElementsInSameOpeningData;

                                        if (elementsInSameOpening == null)
                                            continue;

                                        if (i >= (elementsInSameOpening.SharingElements.Count))
                                            continue;

                                        ElementId eId = elementsInSameOpening.SharingElements[i];

                                        if (eId == null)
                                            continue;

                                        BrxUtil.deleteElement(eId);
                                    }

                                    // Regeneration comes after all of the round's deletions and
                                    // before any host geometry is read, so the host solids fetched
                                    // below reflect this round's removals.
                                    BrxUtil.documentRegenerate(null);

                                    for (int j = 0; j < bodies.size(); j++)
                                    {
                                        BrxElementsInSameOpeningData elementsInSameOpening = bodies.getAt(j) as BrxElementsInSameOpeningData;

                                        if (elementsInSameOpening == null)
                                            continue;

                                        if (i >= (elementsInSameOpening.SharingElements.Count))
                                            continue;

                                        ElementId eId = elementsInSameOpening.SharingElements[i];

                                        if (eId == null)
                                            continue;

                                        Element elementHost = elementsInSameOpening.HostElementId.getElement();

                                        if (elementHost == null)
                                            continue;

                                        BrxSolid solidHost = new BrxSolid();
                                        // solidHost is read from the live host after regeneration.
                                        // hostSolid below comes instead from the cache built in
                                        // the first pass.
                                        solidHost.getSolid(elementHost);

                                        if (BrxSolid.isValid(solidHost) == false)
                                            continue;

                                        // Insert the original solid host
                                        if (elementsInSameOpening.SpecialCase)
                                        {
                                            // For SpecialCase records, this round's host body is
                                            // passed to AddHostetBodyAt with index i. Later rounds
                                            // read HostBodiesWithoutAnElement at lower indexes.
                                            status = elementsInSameOpening.AddHostetBodyAt(solidHost, i);
                                        }


                                        BrxCacheFloorData elemHostCeilingData = calculationContext.getElementCacheData(elementHost.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                        if (elemHostCeilingData == null)
                                            continue;

                                        BrxSolid hostSolid;
                                        if (elemHostCeilingData.SolidFromModifiedParts != null)
                                            hostSolid = elemHostCeilingData.SolidFromModifiedParts;
                                        else
                                            hostSolid = elemHostCeilingData.Solid;

                                        BrxSolid originalHostSolid = hostSolid;

                                        // The element's new solid starts as the regenerated host
                                        // intersected with the cached host solid. If that is
                                        // invalid, it retries against the cached
                                        // SolidBaseConfiguration.
                                        BrxSolid result = solidHost.boolOper(hostSolid, BrxBoolOperType.kBoolOperIntersect);

                                        if (BrxSolid.isValid(result) == false)
                                        {
                                            result = solidHost.boolOper(elemHostCeilingData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperIntersect);
                                        }

                                        // For an ordinary record, no valid intersection removes
                                        // the element's insert entry from this host. A SpecialCase
                                        // record instead rebuilds result from
                                        // SolidWithoutSubtractions below.
                                        if (BrxSolid.isValid(result) == false && elementsInSameOpening.SpecialCase == false)
                                        {
                                            elemHostCeilingData.removeInsertCacheData(eId);
                                            continue;
                                        }
                                        else
                                        {
                                            if ((BrxSolid.isValid(result) == false) && (elementsInSameOpening.SpecialCase))
                                            {
                                                BrxSolid ceilingOriginalWithoutSub;

                                                if ( BrxSolid.isValid(elemHostCeilingData.SolidWithoutSubtractions) )
                                                    ceilingOriginalWithoutSub = elemHostCeilingData.SolidWithoutSubtractions;
                                                else
                                                    ceilingOriginalWithoutSub = elemHostCeilingData.SolidWithoutSubtractions;

                                                result = new BrxSolid(BrxSolid.copySolid(ceilingOriginalWithoutSub));

                                                // If the host's SolidWithoutSubtractions is not
                                                // valid, the element's insert entry is removed.
                                                if (BrxSolid.isValid(ceilingOriginalWithoutSub) == false)
                                                {
                                                    elemHostCeilingData.removeInsertCacheData(eId);
                                                    continue;
                                                }

                                                // The copy is narrowed by the host bodies stored in
                                                // earlier rounds. In round 2 it is intersected with
                                                // entries 0 and 1, skipping invalid entries, and it
                                                // stops as soon as the result becomes invalid.
                                                for (int k = 0; k < i; k++)
                                                {
                                                    if (BrxSolid.isValid(elementsInSameOpening.HostBodiesWithoutAnElement[k]) == false)
                                                        continue;

                                                    // result is a copy of the cached
                                                    // SolidWithoutSubtractions here, so boolOper2
                                                    // leaves the cache as it is.
                                                    result.boolOper2(elementsInSameOpening.HostBodiesWithoutAnElement[k], 
                                                                     BrxBoolOperType.kBoolOperIntersect);

                                                    if (BrxSolid.isValid(result) == false)
                                                        break;
                                                }                                                
                                            }


                                            if (BrxSolid.isValid(result) == false)
                                            {
                                                elemHostCeilingData.removeInsertCacheData(eId);
                                                continue;
                                            }

                                            // substract
                                            status = result.boolOper2(elementsInSameOpening.SharedSolid, BrxBoolOperType.kBoolOperSubtract); 

                                            // An invalid remainder after subtracting the shared
                                            // body removes the entry. Otherwise the remainder
                                            // replaces the element's stored solid on this host, if
                                            // that entry still exists.
                                            if (BrxSolid.isValid(result) == false)
                                            {
                                                elemHostCeilingData.removeInsertCacheData(eId);
                                                continue;
                                            }

                                            BrxCacheInsertData insertCacheDataHost = elemHostCeilingData.getInsertCacheData(eId);
                                            if (insertCacheDataHost == null)
                                                continue;

                                            insertCacheDataHost.setSolid(result);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception ends the rest of the round. It is reported
                                    // through dbgMessage and not rethrown, so later rounds still
                                    // run.
                                    BrxUtil.dbgMessage(ex.ToString());
                                }
                                finally
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsCeiling - Roll back sub transaction");
                                    // status now holds the rollBack result, and later rounds or
                                    // the final pass overwrite it.
                                    status = subTransaction.rollBack();
                                }
                                // One step per round, matching the maxLength set on the bar.
                                makeStep2();
                            }
                        }
                    }
                    completeProgressBar2();
                }

                // get the correct bodies for inserts that share same opening
                foreach (ElementId elemCeilingId in ceilingList)
                {
                    // The final pass walks the same ceilings again. For each shared opening, it
                    // merges the shared body into the solid of the first listed sharing element
                    // met in cList, narrowed by the other sharers on this ceiling. Nothing changes
                    // here when bodies is empty.
                    Element elemCeiling = BrxElementId.getElement(elemCeilingId, doc);

                    if (elemCeiling != null)
                    {
                        BrxCacheFloorData cacheCeilingData = calculationContext.getElementCacheData(elemCeilingId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;

                        if (cacheCeilingData != null && cacheCeilingData.Computed == false)
                        {
                            List<ElementId> cList = null;
                            cacheManager.getElementReferences(elemCeiling, ref cList);

                            if (cList != null)
                            {
                                // done holds the other members of each record already merged for
                                // this ceiling. A sharing element reached later in cList keeps its
                                // solid from the second pass instead of being merged again.
                                List<ElementId> done = new List<ElementId>();
                                foreach (ElementId elemId in cList)
                                {
                                    BrxCacheInsertData insertCacheData = cacheCeilingData.getInsertCacheData(elemId);
                                    if (insertCacheData != null)
                                    {
                                        int myId = elemId.IntegerValue;

                                        for (int i = 0; i < bodies.size(); i++)
                                        {
                                            BrxElementsInSameOpeningData elementsInSameOpening = bodies.getAt(i) as BrxElementsInSameOpeningData;

                                            if (elementsInSameOpening == null)
                                                continue;

                                            bool bFound = false;

                                            foreach (ElementId eId in done)
                                            {
                                                // Ids are compared by IntegerValue; a match in done
                                                // ends the record scan for this element.
                                                if (myId == eId.IntegerValue)
                                                {
                                                    bFound = true;
                                                    break;
                                                }
                                            }

                                            if (bFound)
                                                break;

                                            foreach (ElementId eId in elementsInSameOpening.SharingElements)
                                            {
                                                if (myId == eId.IntegerValue)
                                                {
                                                    bFound = true;
                                                    break;
                                                }
                                            }

                                            if (bFound == false)
                                                continue;

                                            // firstRes is the element's cached solid united with
                                            // the record's shared body, then intersected with each
                                            // other sharer's cached solid on this ceiling. For
                                            // example, element A with sharers B and C ends as (A
                                            // united with shared) intersected with B and with C,
                                            // and B and C go into done.
                                            BrxSolid firstRes = insertCacheData.Solid.boolOper(elementsInSameOpening.SharedSolid, BrxBoolOperType.kBoolOperUnite);
                                            foreach (ElementId eId in elementsInSameOpening.SharingElements)
                                            {
                                                if (myId != eId.IntegerValue)
                                                {
                                                    done.Add(eId);
                                                    BrxCacheInsertData cacheInsertDataAux = cacheCeilingData.getInsertCacheData(eId);
                                                    if (cacheInsertDataAux != null)
                                                    {
                                                        status = firstRes.boolOper2(cacheInsertDataAux.Solid, BrxBoolOperType.kBoolOperIntersect);
                                                    }
                                                }
                                            }


                                            if (firstRes != null)
                                            {
                                                insertCacheData.setSolid(firstRes);
                                            }
                                            // Only the first record listing the element is
                                            // applied; a later record that also lists it is not
                                            // merged.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getCeilingsSubareaGeometry done");
            } // using bodies

            // The returned status is whichever assignment ran last, such as the final intersect of
            // the last pass or the last rollBack. A kOk does not show that every ceiling and
            // insert succeeded.
            return status;
        }
    }
}
