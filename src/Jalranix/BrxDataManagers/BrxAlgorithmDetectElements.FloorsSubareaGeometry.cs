/*
 * Works out, for each floor whose cache data is not yet marked computed, the solid that every
 * referenced subarea element (insert) removes from that floor, and stores it in the floor cache.
 * It runs in three phases over the same floor list. First, it subtracts the actual floor solid
 * from the unsubtracted one, splits the difference into separate bodies and gives each referencing
 * element the union of the bodies it intersects. Bodies claimed by more than one element are
 * collected as shared-opening groups. Second, for each group member, it deletes that member inside
 * a rolled-back sub-transaction and measures the regenerated floor to get that member's share.
 * Third, it merges each member's body with the shared solid, minus the other members' bodies.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Jalranix.BrxApplication;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        /// <summary>
        /// Returns kInvalidInput for a null list. Otherwise it returns whatever status was last
        /// assigned to _result, which can come from a later boolean operation or a sub-transaction
        /// rollback rather than from the overall outcome.
        /// </summary>
        protected BrxEnums.ResultStatus getFloorsSubareaGeometry(List<ElementId> floorList)
        {
            BrxEnums.ResultStatus _result = BrxEnums.ResultStatus.kOk;
            BrxCacheFloorData cachedFloorData;
            BrxGeometry.BrxSolid elementSolid;

            if (floorList == null)
                return BrxEnums.ResultStatus.kInvalidInput;

            BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsSubareaGeometry");

            _result = BrxEnums.ResultStatus.kOk;

            Document document = BrxContext.currentContext().document();

            BrxBuildingBookCalculationContextData calculationContext = BrxBuildingBookManager.instance().CalculationContextData;

            var cacheManager = BrxCacheManager.instance();

            ElementId floorId;
            // The bar is sized to the floor count, but makeStep2 runs only for floors that reach
            // the end of the loop body. completeProgressBar2 closes the bar whether or not every
            // step was made.
            base.resetProgressBar2(floorList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometry));

            // insertList gathers BrxElementsInSameOpeningData groups from all floors. It is read
            // by both later phases and disposed when this using block ends.
            using (BrxArray insertList = new BrxArray())
            {
                BrxDiagnosis.BrxLogManager.instance().WriteLine("iterate floors and get subareas geometry");

                for (int nIndex = 0; nIndex < floorList.Count; nIndex++)
                {
                    floorId = floorList[nIndex];

                    Element floor = BrxElementId.getElement(floorId, document);
                    if (floor == null)
                        continue;
                    // Floors without floor-typed cache data are skipped. The same lookup is
                    // repeated in phase 3, so such floors never get insert data.
                    cachedFloorData = calculationContext.getElementCacheData(floorId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (cachedFloorData == null)
                        continue;

                    // Floors already marked Computed are left untouched here and in phase 3.
                    if (cachedFloorData.Computed)
                        continue;

                    // For a floor made of parts, the working solid is rebuilt by uniting every
                    // part solid into a fresh empty BrxSolid. Null layers, null parts and parts
                    // without a solid are skipped.
                    if (cachedFloorData.OriginalWithParts)
                    {
                        cachedFloorData.SolidFromModifiedParts = new BrxSolid();
                        foreach (var cacheLayer in cachedFloorData.Layers)
                        {
                            if (cacheLayer == null)
                            {
                                continue;
                            }

                            foreach (var part in cacheLayer.Parts)
                            {
                                if (part != null && part.Solid != null)
                                {
                                    cachedFloorData.SolidFromModifiedParts.boolOper2(part.Solid, BrxEnums.BrxBoolOperType.kBoolOperUnite);
                                }
                            }
                        }
                    }
                    // The part-based solid is preferred over the cached solid. Phase 2 makes the
                    // same choice when it subtracts the original floor from the regenerated one.
                    if (cachedFloorData.SolidFromModifiedParts != null)
                    {
                        elementSolid = cachedFloorData.SolidFromModifiedParts;
                    }
                    else
                    {
                        elementSolid = cachedFloorData.Solid;
                    }
                    // Receives the separate bodies of the removed volume. Its size fixes the
                    // length of shareOpenedElementIdArray.
                    BrxArray distinctBodyBetweenSubareas = new BrxArray(false, false, 0);

                    // The subtraction runs on a copy because boolOper2 changes the solid it is
                    // called on. The cached SolidWithoutSubtractions must stay intact for later
                    // use. The remainder is the material removed from the floor by its openings.
                    var tempCopy = new BrxGeometry.BrxSolid(cachedFloorData.SolidWithoutSubtractions.getSolid());
                    _result = tempCopy.boolOper2(elementSolid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                    // If the copy ends invalid, or its volume differs from the unsubtracted volume
                    // by less than 0.0001, the subtraction is redone from SolidBaseConfiguration.
                    // For example, volumes 2.5 and 2.50005 differ by 0.00005, so nothing counts as
                    // removed and the fallback runs.
                    if (!BrxSolid.isValid(tempCopy) || Math.Abs(tempCopy.Volume - cachedFloorData.SolidWithoutSubtractions.Volume) < 0.0001)
                    {
                        tempCopy = new BrxGeometry.BrxSolid(cachedFloorData.SolidBaseConfiguration.getSolid());
                        _result = tempCopy.boolOper2(elementSolid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                    }

                    // When the last subtraction fails, the floor, each layer and each part get
                    // their SolidWithoutSubtractions reset to a copy of their current solid. The
                    // floor is then skipped, so it receives no insert data in this pass.
                    if (_result != ResultStatus.kOk)
                    {
                        cachedFloorData.SolidWithoutSubtractions.setSolid(BrxGeometry.BrxSolid.copySolid(cachedFloorData.Solid));
                        foreach (var cacheLayer in cachedFloorData.Layers)
                        {
                            if (cacheLayer == null)
                            {
                                continue;
                            }

                            cacheLayer.SolidWithoutSubstraction.setSolid(BrxGeometry.BrxSolid.copySolid(cacheLayer.Solid));

                            foreach (var part in cacheLayer.Parts)
                            {
                                if (part == null)
                                {
                                    continue;
                                }

                                part.SolidWithoutSubstraction.setSolid(BrxGeometry.BrxSolid.copySolid(part.Solid));
                            }
                        }
                        continue;
                    }

                    // An invalid remainder is not split, which leaves the array empty so the check
                    // below skips the floor. The remainder is disposed once its bodies have been
                    // copied out.
                    if (BrxSolid.isValid(tempCopy))
                    {
                        tempCopy.splitInDistinctBodyArray(distinctBodyBetweenSubareas);
                        tempCopy.Dispose();
                    }

                    if (distinctBodyBetweenSubareas.size() == 0)
                        continue;

                    List<ElementId> subareaElements = null;
                    // The elements referenced by this floor in the cache manager are the
                    // candidates for owning the split bodies. A null list means there are none.
                    cacheManager.getElementReferences(floor, ref subareaElements);

                    if (subareaElements == null)
                        continue;

                    int bodyCount = distinctBodyBetweenSubareas.size();
                    // One slot per body holds the first element that claimed it. A second claim on
                    // a filled slot turns the body into a shared-opening group.
                    ElementId[] shareOpenedElementIdArray = new ElementId[bodyCount];

                    foreach (var elementReferenceId in subareaElements)
                    {
                        Element element = BrxElementId.getElement(elementReferenceId, document);
                        if (element == null)
                            continue;

                        List<int> intersectingBodiesIndexList = null;
                        // findBodyForElement fills the indices of the bodies matched to this
                        // element. A non-kOk status skips the element and leaves its slots
                        // untouched.
                        _result = findBodyForElement(ref distinctBodyBetweenSubareas, element, floor, cachedFloorData, ref intersectingBodiesIndexList);
                        if (_result != ResultStatus.kOk)
                            continue;

                        BrxGeometry.BrxSolid unitedBody = null;
                        foreach (var bodyIndex in intersectingBodiesIndexList)
                        {
                            var body = distinctBodyBetweenSubareas.getAt(bodyIndex) as BrxSolid;
                            if (!BrxSolid.isValid(body))
                            {
                                continue;
                            }

                            // Indices outside the array still count toward the element's united
                            // body; they just take no part in the sharing bookkeeping.
                            if (bodyIndex < bodyCount)
                            {
                                if (shareOpenedElementIdArray.GetValue(bodyIndex) == null)
                                {
                                    shareOpenedElementIdArray.SetValue(elementReferenceId, bodyIndex);
                                }
                                else
                                {
                                    // A candidate group is built from the host floor and a copy of
                                    // the body. If insertList.find reports a matching group, the
                                    // candidate is disposed and this element is appended.
                                    // Otherwise the slot owner and this element start a new group.
                                    // Example: A, then B, then C claim body 0; A fills the slot, B
                                    // creates the group {A,B}, and C is appended, giving {A,B,C}.
                                    var currentDistinctBodyBetweenSubareasElementsOpening = new BrxElementsInSameOpeningData();
                                    currentDistinctBodyBetweenSubareasElementsOpening.HostElementId.setElement(floor);
                                    currentDistinctBodyBetweenSubareasElementsOpening.SharedSolid.setSolid(BrxSolid.copySolid(body));

                                    int subareaOpeningIndex = -1;
                                    if (insertList.find(currentDistinctBodyBetweenSubareasElementsOpening, ref subareaOpeningIndex))
                                    {
                                        currentDistinctBodyBetweenSubareasElementsOpening.Dispose();
                                        var subareaElementsOpening = insertList.getAt(subareaOpeningIndex) as BrxElementsInSameOpeningData;
                                        if (subareaElementsOpening != null)
                                        {
                                            subareaElementsOpening.SharingElements.Add(elementReferenceId);
                                        }
                                    }
                                    else
                                    {
                                        var subareaElement1 = shareOpenedElementIdArray.GetValue(bodyIndex) as ElementId;
                                        if (subareaElement1 != null)
                                        {
                                            currentDistinctBodyBetweenSubareasElementsOpening.SharingElements.Add(subareaElement1);
                                        }
                                        currentDistinctBodyBetweenSubareasElementsOpening.SharingElements.Add(elementReferenceId);
                                        insertList.add(currentDistinctBodyBetweenSubareasElementsOpening);
                                    }
                                }
                            }

                            // The first valid body is copied so that later unions do not alter the
                            // body stored in the array. A failed union leaves unitedBody at its
                            // previous value.
                            if (!BrxSolid.isValid(unitedBody))
                            {
                                unitedBody = new BrxSolid(BrxSolid.copySolid(body));
                            }
                            else
                            {
                                var unitedBody1 = unitedBody.boolOper(body, BrxEnums.BrxBoolOperType.kBoolOperUnite);
                                if (BrxSolid.isValid(unitedBody1))
                                    unitedBody.setSolid(unitedBody1.getSolid());
                            }
                        }

                        if (unitedBody != null)
                        {
                            // For each element intersecting the floor whose bounding box overlaps
                            // the united body, a subtraction is run with unitedBody as the
                            // parameter solid. The bounding-box test avoids the boolean for
                            // elements that cannot touch it.
                            foreach (Element otherElement in cachedFloorData.IntersectingElements)
                            {
                                BrxSolidConst otherElementSolidConst1 = BrxBodyManager.instance().getSolidConst(otherElement, true);
                                if (!BrxSolidConst.isValid(otherElementSolidConst1))
                                {
                                    continue;
                                }

                                if (!unitedBody.BoundingBox.intersect(otherElementSolidConst1.BoundingBox))
                                {
                                    continue;
                                }
                                _result = otherElementSolidConst1.boolOperModifyingParameterSolid(unitedBody, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                            }

                            // The insert body is stored on the floor cache, keyed by the
                            // referencing element. Phases 2 and 3 look it up again through
                            // getInsertCacheData.
                            BrxCacheInsertData brxInsertData = new BrxCacheInsertData();
                            brxInsertData.ElementId.setElement(elementReferenceId);
                            brxInsertData.setSolid(unitedBody);
                            cachedFloorData.addInsertCacheData(brxInsertData);

                            // Resets the status so a failed subtraction against a neighbouring
                            // element does not become the method's result.
                            _result = ResultStatus.kOk;
                        }
                    }
                    makeStep2();
                }
                base.completeProgressBar2();

                BrxDiagnosis.BrxLogManager.instance().WriteLine("get correct bodies for inserts that share same opening");

                // Phase 2 only runs when at least one body was claimed by two or more elements.
                if (insertList.size() > 0)
                {
                    int numberOfExistences = 0;
                    int ind;
                    for (int j = 0; j < insertList.size(); j++)
                    {
                        BrxElementsInSameOpeningData insertsShareOpeningData = insertList.getAt(j) as BrxElementsInSameOpeningData;
                        if (insertsShareOpeningData == null)
                            continue;

                        // The number of rounds is the size of the largest group. With groups of 2
                        // and 3 members there are 3 rounds, and round index 2 touches only the
                        // 3-member group.
                        numberOfExistences = Math.Max(numberOfExistences, insertsShareOpeningData.SharingElements.Count);
                    }
                    if (numberOfExistences != 0)
                    {
                        base.resetProgressBar2(numberOfExistences, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometrySpecial));

                        for (int index = 0; index < numberOfExistences; index++)
                        {
                            // Each round runs in its own sub-transaction, which the finally block
                            // always rolls back. The deletions and regeneration therefore exist
                            // only for measuring, and every round starts from the unchanged model.
                            using (var subTransaction = new BrxApplication.BrxSubTransaction())
                            {
                                try
                                {
                                    BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsFloor - Start sub transaction");
                                    _result = subTransaction.start();

                                    // In round index, the member at position index of every group
                                    // is deleted, so each group loses exactly one member per
                                    // round.
                                    for (ind = 0; ind < insertList.size(); ind++)
                                    {
                                        BrxElementsInSameOpeningData insertsShareOpeningData = insertList.getAt(ind) as BrxElementsInSameOpeningData;
                                        if (insertsShareOpeningData == null)
                                            continue;
                                        if (index >= insertsShareOpeningData.SharingElements.Count)
                                            continue;
                                        ElementId eId1 = insertsShareOpeningData.SharingElements[index];
                                        if (eId1 == null)
                                            continue;
                                        BrxUtil.deleteElement(eId1);
                                    }

                                    // Regeneration makes the host floors reflect the deletions
                                    // before their geometry is read below.
                                    BrxUtil.documentRegenerate(null);

                                    for (ind = 0; ind < insertList.size(); ind++)
                                    {
                                        BrxElementsInSameOpeningData insertsShareOpeningData = insertList.getAt(ind) as BrxElementsInSameOpeningData;
                                        if (insertsShareOpeningData == null)
                                            continue;
                                        if (index >= insertsShareOpeningData.SharingElements.Count)
                                            continue;
                                        ElementId eId1 = insertsShareOpeningData.SharingElements[index];
                                        if (eId1 == null)
                                            continue;

                                        Element modifiedElement = insertsShareOpeningData.HostElementId.getElement();
                                        if (modifiedElement == null)
                                            continue;
                                        BrxSolid modifiedElementSolid = new BrxSolid();
                                        // Reads the host floor's geometry as it is after this
                                        // round's deletions.
                                        modifiedElementSolid.getSolid(modifiedElement);
                                        if (!BrxSolid.isValid(modifiedElementSolid))
                                            continue;
                                        // For special-case groups, the regenerated host body is
                                        // recorded at this round's index. Later rounds subtract
                                        // the bodies recorded at lower indices.
                                        if (insertsShareOpeningData.SpecialCase)
                                        {
                                            _result = insertsShareOpeningData.AddHostetBodyAt(modifiedElementSolid, index);
                                        }

                                        // cachedFloorData is reassigned to the host floor of the
                                        // current group, which may differ from the floor last
                                        // handled in the first loop.
                                        cachedFloorData = calculationContext.getElementCacheData(modifiedElement.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                        if (cachedFloorData == null)
                                            continue;

                                        BrxSolid initialModifiedElementSolid;
                                        if (cachedFloorData.SolidFromModifiedParts != null)
                                        {
                                            initialModifiedElementSolid = cachedFloorData.SolidFromModifiedParts;
                                        }
                                        else
                                        {
                                            initialModifiedElementSolid = cachedFloorData.Solid;
                                        }
                                        // The regenerated floor minus its original solid is the
                                        // material that fills back in once the member is gone,
                                        // which is the part that member had cut away.
                                        // SolidBaseConfiguration is the fallback operand when the
                                        // result is invalid.
                                        var newSolidBody = modifiedElementSolid.boolOper(initialModifiedElementSolid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                                        if (!BrxSolid.isValid(newSolidBody))
                                        {
                                            newSolidBody = modifiedElementSolid.boolOper(cachedFloorData.SolidBaseConfiguration, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                                        }

                                        // For ordinary groups, an invalid result removes the
                                        // member's insert data, so it ends with no body at all.
                                        if (!BrxSolid.isValid(newSolidBody) && !insertsShareOpeningData.SpecialCase)
                                        {
                                            cachedFloorData.removeInsertCacheData(eId1);
                                            continue;
                                        }

                                        // For special-case groups, the member's body is derived
                                        // instead from SolidWithoutSubtractions, minus the host
                                        // bodies recorded in earlier rounds. The loop stops as
                                        // soon as the body becomes invalid.
                                        if (!BrxSolid.isValid(newSolidBody) && insertsShareOpeningData.SpecialCase)
                                        {
                                            BrxSolid modElementSolid;
                                            if (BrxSolid.isValid(cachedFloorData.SolidWithoutSubtractions))
                                            {
                                                modElementSolid = cachedFloorData.SolidWithoutSubtractions;
                                            }
                                            else
                                            {
                                                modElementSolid = cachedFloorData.SolidWithoutSubtractions;
                                            }

                                            if (!BrxSolid.isValid(modElementSolid))
                                            {
                                                cachedFloorData.removeInsertCacheData(eId1);
                                                continue;
                                            }

                                            newSolidBody = new BrxSolid(BrxSolid.copySolid(modElementSolid));

                                            for (int indexOfBody = 0; indexOfBody < index; indexOfBody++)
                                            {
                                                if (!BrxSolid.isValid(insertsShareOpeningData.HostBodiesWithoutAnElement[indexOfBody]))
                                                    continue;
                                                newSolidBody.boolOper2(insertsShareOpeningData.HostBodiesWithoutAnElement[indexOfBody], BrxEnums.BrxBoolOperType.kBoolOperSubtract);

                                                if (!BrxSolid.isValid(newSolidBody))
                                                    break;
                                            }
                                        }

                                        // If no usable body remains by either route, the member's
                                        // insert data is removed.
                                        if (!BrxSolid.isValid(newSolidBody))
                                        {
                                            cachedFloorData.removeInsertCacheData(eId1);
                                            continue;
                                        }

                                        // Intersecting with the group's shared solid confines the
                                        // member's new body to the shared opening. An empty or
                                        // invalid result drops the member's insert data.
                                        _result = newSolidBody.boolOper2(insertsShareOpeningData.SharedSolid, BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                                        if (!BrxSolid.isValid(newSolidBody))
                                        {
                                            cachedFloorData.removeInsertCacheData(eId1);
                                            continue;
                                        }

                                        // Only existing insert data is updated. A member that
                                        // never got insert data in the first loop is left without
                                        // one.
                                        BrxCacheInsertData insertElementData = cachedFloorData.getInsertCacheData(eId1);
                                        if (insertElementData == null)
                                            continue;

                                        insertElementData.setSolid(newSolidBody);
                                    }
                                }
                                catch (Exception e)
                                {
                                    BrxUtil.dbgMessage(e.ToString());
                                }
                                finally
                                {
                                    BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsFloor - Roll back sub transaction");
                                    _result = subTransaction.rollBack();
                                }

                                base.makeStep2();
                            }
                        }
                    }
                    base.completeProgressBar2();
                }

                // Phase 3 revisits the same floors, skipping ones without cache data or already
                // computed, and adjusts each referenced element that has insert data.
                foreach (var floorIdFromList in floorList)
                {
                    Element floor = BrxElementId.getElement(floorIdFromList, document);
                    if (floor == null)
                        continue;

                    cachedFloorData = calculationContext.getElementCacheData(floorIdFromList, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (cachedFloorData == null || cachedFloorData.Computed)
                        continue;

                    List<ElementId> subareaElements = null;
                    cacheManager.getElementReferences(floor, ref subareaElements);

                    if (subareaElements == null)
                        continue;
                    foreach (ElementId elementId in subareaElements)
                    {
                        var floorInsertData = cachedFloorData.getInsertCacheData(elementId);

                        if (floorInsertData == null)
                            continue;

                        var elementIdValue = elementId.IntegerValue;
                        // Collects the other members of the group handled for this element. The
                        // loop below handles at most one group per element, because it breaks
                        // after the first group that contains the element.
                        var shareInsertList = new List<ElementId>();
                        for (int i = 0; i < insertList.size(); i++)
                        {
                            BrxElementsInSameOpeningData insertsShareOpeningData = insertList.getAt(i) as BrxElementsInSameOpeningData;
                            if (insertsShareOpeningData == null)
                                continue;

                            bool foundTheElement = false;
                            foreach (var elId in shareInsertList)
                            {
                                if (elementIdValue == elId.IntegerValue)
                                {
                                    foundTheElement = true;
                                    break;
                                }
                            }
                            if (foundTheElement)
                                break;

                            bool foundElementId = false;
                            foreach (ElementId eId in insertsShareOpeningData.SharingElements)
                            {
                                if (elementIdValue == eId.IntegerValue)
                                {
                                    foundElementId = true;
                                    break;
                                }
                            }
                            if (!foundElementId)
                                continue;

                            // The new body is the insert solid united with the shared solid, minus
                            // every other member's current insert solid. Members are processed in
                            // order, so for group {A,B}, A becomes A ∪ shared − B. B then
                            // subtracts A's already updated body.
                            var newInsertBody = floorInsertData.Solid.boolOper(insertsShareOpeningData.SharedSolid, BrxEnums.BrxBoolOperType.kBoolOperUnite);
                            foreach (ElementId eId in insertsShareOpeningData.SharingElements)
                            {
                                if (elementIdValue == eId.IntegerValue)
                                    continue;

                                shareInsertList.Add(eId);
                                var floorInsertDataValue = cachedFloorData.getInsertCacheData(eId);
                                if (floorInsertDataValue == null)
                                    continue;
                                _result = newInsertBody.boolOper2(floorInsertDataValue.Solid, BrxEnums.BrxBoolOperType.kBoolOperSubtract);
                            }
                            // Replaces the stored solid only when the union produced an object;
                            // the later subtractions act on that same object in place.
                            if (newInsertBody != null)
                                floorInsertData.setSolid(newInsertBody);
                            break;
                        }
                    }
                }

                BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getFloorsSubareaGeometry done");
            }

            // No status is set for floors or elements that were skipped. The caller sees the last
            // status assigned, which after a rollback is the rollback's status.
            return _result;
        }
    }
}
