/*
 * Turns the openings cut into each floor into solids assigned to the elements that cut them. For
 * every listed floor that has floor cache data not yet marked Computed, it subtracts the floor's
 * cut shape from its uncut solid. It splits the remainder into separate bodies and stores, per
 * referencing element, the union of the bodies that element touches, minus any overlapping floors,
 * as a new insert cache entry. Bodies claimed by two or more elements are collected into
 * shared-opening groups. A second pass resolves these groups by temporarily deleting each sharer
 * in a rolled-back sub-transaction and reading the host's regenerated geometry. A third pass then
 * splits each shared body among its sharers by subtracting the other sharers' solids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Returns kInvalidData for a null list. Otherwise it returns the status of whatever last
        /// assigned rc, which can be a boolean operation, a rollback or kOk, so it does not
        /// summarise every floor.
        /// </summary>
        protected ResultStatus getSlabsSubareaGeometry(List<ElementId> floorList)
        {
            ResultStatus rc = ResultStatus.kOk;
            // A null list is rejected before any logging or progress work. An empty list passes
            // through all three passes without changing anything and returns kOk.
            if (floorList == null)
            {
                System.Diagnostics.Debug.WriteLine("BuildingBook", "BrxAlgorithmDetectElements::getFloorsSubareaGeometry -input parameter is null!");
                return ResultStatus.kInvalidData;
            }

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsSubareaGeometry");
            rc = ResultStatus.kOk;
            Document doc = BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData calc_context = BrxBuildingBookManager.instance().CalculationContextData;
            BrxCacheManager cacheMan = BrxCacheManager.instance();
            // The bar is sized to the floor count, but makeStep2 is only reached by floors that
            // get past every skip. Floors skipped with continue do not advance it before
            // completeProgressBar2 is called.
            resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometry));

            // The array is scoped around all three passes because the third pass also reads the
            // groups. It is disposed only after the last floor of that pass.
            using (BrxArray elementsInSameOpeningCaches = new()) // this array contains BrxElementsInSameOpeningData; it's needed to make a second pass on elements that share openings
            {
                BrxLogManager.instance().WriteLine("iterate floors and get subareas geometry");
                foreach (ElementId floorId in floorList)
                {
                    Element floor = BrxElementId.getElement(floorId, doc);
                    if (floor == null)
                    {
                        continue;
                    }

                    // Floors without floor cache data, or already marked Computed, are left alone
                    // here. The third pass applies the same filter.
                    BrxCacheFloorData floorData = calc_context.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (floorData == null || floorData.Computed)
                    {
                        continue;
                    }

                    // For a floor flagged OriginalWithParts, the cut shape is rebuilt as the union
                    // of every non-null part solid over all layers. A fresh empty solid is started
                    // each time, so the union is not accumulated across calls.
                    if (floorData.OriginalWithParts)
                    {
                        floorData.SolidFromModifiedParts = new BrxSolid();
                        foreach (BrxCacheLayerData layer in floorData.Layers)
                        {
                            if (layer == null)
                            {
                                continue;
                            }
                            foreach (BrxCachePartData part in layer.Parts)
                            {
                                if (part == null || part.Solid == null)
                                {
                                    continue;
                                }
                                floorData.SolidFromModifiedParts.boolOper2(part.Solid, BrxBoolOperType.kBoolOperUnite);
                            }
                        }
                    }

                    // floorBase is what gets subtracted from the uncut solid. The second pass
                    // makes the same choice, so both passes compare against one shape.
                    BrxSolid floorBase = floorData.SolidFromModifiedParts != null ? floorData.SolidFromModifiedParts : floorData.Solid;

                    BrxArray bodies = new BrxArray(false, false, 0);
                    // What remains of the uncut solid after removing floorBase is the volume taken
                    // away by cuts. boolOper2 writes its result into mySolid, as the parts union
                    // above relies on.
                    BrxSolid mySolid = new BrxSolid(floorData.SolidWithoutSubtractions.getSolid());
                    rc = mySolid.boolOper2(floorBase, BrxBoolOperType.kBoolOperSubtract);

                    // A remainder whose volume nearly equals the uncut volume means the
                    // subtraction removed almost nothing. Example: uncut volume 12.0 and remainder
                    // 12.0 differ by 0 < 1e-4, so the base configuration is tried instead. A
                    // remainder of 0.5 differs by 11.5, so it is kept.
                    if (!BrxSolid.isValid(mySolid) || Math.Abs(mySolid.Volume - floorData.SolidWithoutSubtractions.Volume) < 1e-4)
                    {
                        mySolid = new BrxSolid(floorData.SolidBaseConfiguration.getSolid());
                        rc = mySolid.boolOper2(floorBase, BrxBoolOperType.kBoolOperSubtract);
                    }
                    // rc is the status of whichever subtraction ran last. On failure the floor
                    // gets no insert data; instead its uncut solids at floor, layer and part level
                    // are replaced by copies of the cut ones.
                    if (rc != ResultStatus.kOk)
                    {
                        floorData.SolidWithoutSubtractions.setSolid(BrxSolid.copySolid(floorData.Solid));

                        foreach (BrxCacheLayerData layer in floorData.Layers)
                        {
                            if (layer == null)
                            {
                                continue;
                            }

                            layer.SolidWithoutSubstraction.setSolid(BrxSolid.copySolid(layer.Solid));
                            foreach (BrxCachePartData part in layer.Parts)
                            {
                                if (part != null)
                                {
                                    part.SolidWithoutSubstraction.setSolid(BrxSolid.copySolid(part.Solid));
                                }
                            }
                        }
                        continue;
                    }
                    // Each disconnected piece of the remainder becomes its own body. Two separate
                    // openings, for example, give bodies 0 and 1.
                    if (BrxSolid.isValid(mySolid))
                    {
                        mySolid.splitInDistinctBodyArray(bodies);
                        mySolid?.Dispose();
                    }

                    // No bodies means the remainder was invalid or had no pieces, so there is
                    // nothing to hand out to elements.
                    if (bodies.size() == 0)
                    {
                        continue;
                    }

                    List<ElementId> elementRefs = null;
                    // A null reference list skips the floor without a progress step. An empty list
                    // reaches makeStep2 with no insert entries added.
                    cacheMan.getElementReferences(floor, ref elementRefs);
                    if (elementRefs == null)
                    {
                        continue;
                    }

                    int bodiesSize = bodies.size();
                    // same dimension as bodies array; each element stays for the elementid that shares the body (correct one)
                    ElementId[] correctInsertOnBody = new ElementId[bodiesSize];
                    foreach (ElementId elementRef in elementRefs)
                    {
                        Element insertElement = BrxElementId.getElement(elementRef, doc);
                        if (insertElement == null)
                        {
                            continue;
                        }

                        List<int> onBodyIndex = null; // body index list on which current insert element intersects
                        // Elements for which the search does not return kOk get no insert entry on
                        // this floor. rc is reassigned later, so one such element does not stop
                        // the loop.
                        rc = findBodyForElement(ref bodies, insertElement, floor, floorData, ref onBodyIndex, null);
                        if (rc == ResultStatus.kOk)
                        {
                            BrxSolid solid = null;
                            // onBodyIndex is read only when findBodyForElement found the insert's
                            // bodies. The insert's share is the union of every body it touches.
                            foreach (int onBody in onBodyIndex)
                            {
                                BrxSolid bodySolid = bodies.getAt(onBody) as BrxSolid;
                                if (!BrxSolid.isValid(bodySolid))
                                {
                                    continue;
                                }

                                if (onBody < bodiesSize) //  2 elements are sharing the same body so we add the floor as it is shared body
                                {
                                    // The first element on a body claims its slot. Example: A then
                                    // B touch body 2. A is stored in slot 2; B finds the slot
                                    // taken and creates or extends the group for body 2 holding A
                                    // and B. The slot keeps A, so a third element C also lands
                                    // here and, if find matches the existing group, is appended.
                                    ElementId onBodyRefElemId = correctInsertOnBody.GetValue(onBody) as ElementId;
                                    if (onBodyRefElemId == null)
                                    {
                                        correctInsertOnBody.SetValue(elementRef, onBody);
                                    }
                                    else
                                    {
                                        // the first maybe is a standard case but the second is a special case because activates special case flag at creation time.
                                        BrxElementsInSameOpeningData storeData = new BrxElementsInSameOpeningData();
                                        // The candidate group records the host floor and its own
                                        // copy of the body. The second pass intersects with that
                                        // copy and the third pass unites with it.
                                        storeData.HostElementId.setElement(floor);
                                        storeData.SharedSolid.setSolid(BrxSolid.copySolid(bodySolid));

                                        int indexInGlobalArray = -1;
                                        // A true result is treated as a match at
                                        // indexInGlobalArray. The candidate is then disposed and
                                        // only the current element is appended to the matched
                                        // group.
                                        var notfound = elementsInSameOpeningCaches.find(storeData, ref indexInGlobalArray);
                                        if (notfound)
                                        {
                                            storeData?.Dispose();
                                            BrxElementsInSameOpeningData updateHostData = elementsInSameOpeningCaches.getAt(indexInGlobalArray) as BrxElementsInSameOpeningData;
                                            updateHostData?.SharingElements.Add(elementRef);
                                        }
                                        else
                                        {
                                            // A new group starts with the element that first
                                            // claimed the body, then the current one.
                                            // SharingElements order is therefore claim order, and
                                            // the second pass uses it as its round index.
                                            ElementId alreadySharedId = correctInsertOnBody.GetValue(onBody) as ElementId;
                                            if (alreadySharedId != null)
                                            {
                                                storeData.SharingElements.Add(alreadySharedId);
                                            }
                                            storeData.SharingElements.Add(elementRef);
                                            elementsInSameOpeningCaches.add(storeData);
                                        }
                                    }
                                }

                                // Every valid body the element touches is added to its solid,
                                // shared or not. The first is copied and later ones are united in.
                                // A failed union leaves the solid unchanged.
                                if (!BrxSolid.isValid(solid))
                                {
                                    solid = new BrxSolid(BrxSolid.copySolid(bodySolid));
                                }
                                else
                                {
                                    BrxSolid unionSolid = solid.boolOper(bodySolid, BrxBoolOperType.kBoolOperUnite);
                                    if (BrxSolid.isValid(unionSolid))
                                    {
                                        solid.setSolid(unionSolid.getSolid());
                                    }
                                }
                            }

                            // solid is still null when none of the listed bodies was valid. The
                            // element then gets no insert entry.
                            if (solid == null)
                            {
                                continue;
                            }

                            // do the difference with opening created by another overlapping floor
                            foreach (Element overlappedFloor in floorData.IntersectingElements)
                            {
                                // Invalid solids are skipped. So are overlapping floors whose
                                // bounding box misses the element's solid, a cheap check before
                                // the boolean subtraction.
                                BrxSolidConst ovelappedSolidConst = BrxBodyManager.instance().getSolidConst(overlappedFloor, true);
                                if (!BrxSolidConst.isValid(ovelappedSolidConst))
                                {
                                    continue;
                                }
                                if (!solid.BoundingBox.intersect(ovelappedSolidConst.BoundingBox))
                                {
                                    continue;
                                }
                                rc = ovelappedSolidConst.boolOperModifyingParameterSolid(solid, BrxBoolOperType.kBoolOperSubtract);
                            }

                            // The element's solid goes into a new insert cache entry on this
                            // floor. The later passes look it up by element id through
                            // getInsertCacheData.
                            BrxCacheInsertData insert_data = new();
                            insert_data.ElementId.setElement(elementRef);
                            insert_data.setSolid(solid);
                            floorData.addInsertCacheData(insert_data);
                            rc = ResultStatus.kOk;
                        }
                    }
                    // One progress step for each floor that reached the end of the element loop.
                    makeStep2();

                } // end foreach floors

                completeProgressBar2();

                // check if exists cached data for elements that share same opening
                BrxLogManager.instance().WriteLine("get correct bodies for inserts that share same opening");
                // The second pass runs only when at least one body was claimed by two or more
                // elements.
                if (elementsInSameOpeningCaches.size() > 0)
                {
                    // max is the size of the largest group, and round i handles the i-th sharer of
                    // every group at once. Example: groups of sizes 2 and 3 give max 3, so three
                    // rounds run and round 2 touches only the size-3 group.
                    int max = 0;
                    for (int j = 0; j < elementsInSameOpeningCaches.size(); j++)
                    {
                        BrxElementsInSameOpeningData sameOpeningData = elementsInSameOpeningCaches.getAt(j) as BrxElementsInSameOpeningData;
                        if (sameOpeningData != null)
                        {
                            max = Math.Max(max, sameOpeningData.SharingElements.Count);
                        }
                    }

                    if (max != 0)
                    {
                        resetProgressBar2(max, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometrySpecial));
                        for (int i = 0; i < max; i++)
                        {
                            // Each round has its own sub-transaction, which the finally block
                            // rolls back. The deletions are therefore temporary, and the document
                            // is restored before the next round.
                            using (BrxSubTransaction tr = new())
                            {
                                try
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsFloor - Start sub transaction");
                                    rc = tr.start();

                                    // delete inserts that share the same opening from document; later it is going to be deleted from the calculation context
                                    // need to delete elements from document earlier and do the RecalculateBodyWithModelOpeningsNew after - it seems to be more robust
                                    for (int j = 0; j < elementsInSameOpeningCaches.size(); j++)
                                    {
                                        // Only the i-th sharer of each group is deleted, and
                                        // groups shorter than i+1 are skipped.
                                        BrxElementsInSameOpeningData sameOpeningData = elementsInSameOpeningCaches.getAt(j) as BrxElementsInSameOpeningData;
                                        if (sameOpeningData == null)
                                        {
                                            continue;
                                        }
                                        if (i >= sameOpeningData.SharingElements.Count)
                                        {
                                            continue;
                                        }
                                        ElementId deleteId = sameOpeningData.SharingElements[i];
                                        if (deleteId == null)
                                        {
                                            continue;
                                        }
                                        BrxUtil.deleteElement(deleteId);
                                    }
                                    // Regeneration happens once, after all of this round's
                                    // deletions and before any host solid is read, so each host
                                    // comes back without the deleted element's cut.
                                    BrxUtil.documentRegenerate(null);

                                    // The same groups are walked again to read the regenerated
                                    // geometry for the element deleted in this round.
                                    for (int j = 0; j < elementsInSameOpeningCaches.size(); j++)
                                    {
                                        BrxElementsInSameOpeningData sameOpeningData = elementsInSameOpeningCaches.getAt(j) as BrxElementsInSameOpeningData;
                                        if (sameOpeningData == null)
                                        {
                                            continue;
                                        }

                                        if (i >= sameOpeningData.SharingElements.Count)
                                        {
                                            continue;
                                        }

                                        ElementId elementId = sameOpeningData.SharingElements[i];
                                        if (elementId == null)
                                        {
                                            continue;
                                        }

                                        // get host solid 
                                        Element host = sameOpeningData.HostElementId.getElement();
                                        // The host comes from the group's own stored reference,
                                        // not from the floor list.
                                        if (host == null)
                                        {
                                            continue;
                                        }

                                        // solidTemp is read from the live element, not the cache,
                                        // so it reflects the deletion made in this round.
                                        BrxSolid solidTemp = new BrxSolid();
                                        solidTemp.getSolid(host);
                                        if (!BrxSolid.isValid(solidTemp))
                                        {
                                            continue;
                                        }

                                        if (sameOpeningData.SpecialCase)  // if it is a special case we need to push the host body into the storage of the insert at the corresponding index
                                        {
                                            rc = sameOpeningData.AddHostetBodyAt(solidTemp, i);
                                        }

                                        // Hosts without floor cache data get no update for this
                                        // round.
                                        BrxCacheFloorData floorData = calc_context.getElementCacheData(host.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                        if (floorData == null)
                                        {
                                            continue;
                                        }
                                        BrxSolid floorBase = floorData.SolidFromModifiedParts != null ? floorData.SolidFromModifiedParts : floorData.Solid;

                                        // try difference with floor
                                        BrxSolid final = solidTemp.boolOper(floorBase, BrxBoolOperType.kBoolOperSubtract);
                                        // The regenerated host minus the cached cut floor is the
                                        // material that the deleted element had removed from the
                                        // host.
                                        if (!BrxSolid.isValid(final))
                                        {
                                            // if it didn't work may be because the optimization in the standard case that use base floor
                                            // in speccial case always try with base floor configuration and if it doesnt work remove it
                                            final = solidTemp.boolOper(floorData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
                                        }

                                        // Outside the special case, the element's insert entry is
                                        // dropped when both subtractions fail. Special-case groups
                                        // fall through to the next block.
                                        if (!BrxSolid.isValid(final) && !sameOpeningData.SpecialCase)
                                        {
                                            // if still not valid delete the cache data and forget
                                            floorData.removeInsertCacheData(elementId);
                                            continue;
                                        }

                                        // if it is a special case do the difference with the already detected
                                        // remove the last item because that is the special case if we had won't find and will be removed
                                        if (!BrxSolid.isValid(final) && sameOpeningData.SpecialCase)
                                        {
                                            // The special-case fallback starts from a copy of the
                                            // floor's uncut solid. The entry is dropped if that
                                            // solid is invalid.
                                            BrxSolid tempBrxSolid = BrxSolid.isValid(floorData.SolidWithoutSubtractions) ? floorData.SolidWithoutSubtractions : floorData.SolidWithoutSubtractions;
                                            final = new BrxSolid(BrxSolid.copySolid(tempBrxSolid));
                                            if (!BrxSolid.isValid(tempBrxSolid))
                                            {
                                                floorData.removeInsertCacheData(elementId);
                                                continue;
                                            }

                                            // Host bodies stored at indices 0 to i-1 are then
                                            // subtracted, so round 0 subtracts nothing and round 2
                                            // removes those from rounds 0 and 1. The loop stops at
                                            // the first result that is invalid.
                                            for (int k = 0; k < i; k++)
                                            {
                                                if (!BrxSolid.isValid(sameOpeningData.HostBodiesWithoutAnElement[k]))
                                                {
                                                    continue;
                                                }

                                                final.boolOper2(sameOpeningData.HostBodiesWithoutAnElement[k], BrxBoolOperType.kBoolOperSubtract);
                                                if (!BrxSolid.isValid(final))
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        // Any path that still has no valid solid removes the
                                        // element's insert entry.
                                        if (!BrxSolid.isValid(final))
                                        {
                                            floorData.removeInsertCacheData(elementId);
                                            continue;
                                        }

                                        // Intersecting with the group's shared body keeps only
                                        // material inside that opening. An invalid intersection
                                        // drops the entry.
                                        rc = final.boolOper2(sameOpeningData.SharedSolid, BrxBoolOperType.kBoolOperIntersect);
                                        if (!BrxSolid.isValid(final))
                                        {
                                            floorData.removeInsertCacheData(elementId);
                                            continue;
                                        }
                                        // Elements without an entry from the first pass are
                                        // skipped; otherwise the entry's solid is replaced.
                                        BrxCacheInsertData insertData = floorData.getInsertCacheData(elementId);
                                        if (insertData == null)
                                        {
                                            continue;
                                        }
                                        insertData.setSolid(final);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception ends this round early. It is logged, and the
                                    // rollback in finally still runs.
                                    BrxUtil.dbgMessage(ex.ToString());
                                }
                                finally
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsFloor - Roll back sub transaction");
                                    // Rolling back restores the deleted elements, so the round's
                                    // results exist only in the cache. rc takes the rollback
                                    // status.
                                    rc = tr.rollBack();
                                }
                                // One progress step per round, matching the max used to reset the
                                // bar.
                                makeStep2();
                            } // end using sequence
                        } // end for all elements that share openings
                    }
                    completeProgressBar2();
                }

                // if element share the same opening make a difference with all previous elements that shares same opening
                foreach (ElementId floorId in floorList)
                {
                    // Third pass over the same floors, skipping floors and elements as the first
                    // pass did.
                    Element floor = BrxElementId.getElement(floorId, doc);
                    if (floor == null)
                    {
                        continue;
                    }

                    var floorData = calc_context.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (floorData == null || floorData.Computed)
                    {
                        continue;
                    }

                    List<ElementId> elementRefs = null;
                    cacheMan.getElementReferences(floor, ref elementRefs);
                    if (elementRefs == null)
                    {
                        continue;
                    }

                    foreach (ElementId elementRef in elementRefs)
                    {
                        // Only elements that still have an insert entry after the second pass take
                        // part.
                        BrxCacheInsertData insertData = floorData.getInsertCacheData(elementRef);
                        if (insertData == null)
                        {
                            continue;
                        }
                        // select from all caches the one that share the same opening
                        var ID = elementRef.IntegerValue;
                        var notYetComputed = new List<ElementId>();
                        BrxElementsInSameOpeningData foundCache = null;
                        // The first group whose SharingElements holds this element's id is used.
                        // Elements in no group keep their solid from the earlier passes.
                        int cachesSize = elementsInSameOpeningCaches.size();
                        for (int j = 0; j < cachesSize; j++)
                        {
                            BrxElementsInSameOpeningData cacheData = elementsInSameOpeningCaches.getAt(j) as BrxElementsInSameOpeningData;
                            if (cacheData == null)
                            {
                                continue;
                            }

                            if (notYetComputed.Any(c => ID == c.IntegerValue))
                            {
                                break;
                            }

                            if (!cacheData.SharingElements.Any(c => c.IntegerValue == ID))
                            {
                                continue;
                            }

                            foundCache = cacheData;
                            break;
                        }

                        if (foundCache == null)
                        {
                            continue;
                        }

                        // The element's solid is united with the shared body, then every other
                        // sharer's current cached solid is subtracted. Entries are updated in
                        // reference order, so later sharers subtract earlier sharers' updated
                        // solids. Example: A and B share body S; A becomes (A ∪ S) minus B, then B
                        // becomes (B ∪ S) minus the new A.
                        BrxSolid solOpening = insertData.Solid.boolOper(foundCache.SharedSolid, BrxBoolOperType.kBoolOperUnite);
                        foreach (ElementId compareID in foundCache.SharingElements)
                        {
                            if (ID == compareID.IntegerValue)
                            {
                                continue;
                            }
                            notYetComputed.Add(compareID);
                            BrxCacheInsertData otherCache = floorData.getInsertCacheData(compareID);
                            if (otherCache == null)
                            {
                                continue;
                            }
                            // Sharers without an insert entry on this floor are skipped. rc keeps
                            // the last subtraction's status.
                            rc = solOpening.boolOper2(otherCache.Solid, BrxBoolOperType.kBoolOperSubtract);
                        }

                        if (solOpening != null)
                        {
                            insertData.setSolid(solOpening);
                        }
                    }
                }
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsSubareaGeometry done");
            } // end using sequence 
            // rc here is the last status assigned in the passes above, not a combined result for
            // all floors.
            return rc;
        }
    }
}
