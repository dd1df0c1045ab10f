/*
 * Works out, for each roof or soffit element, the solid sub-area that every hosted insert cuts
 * away, and stores it as insert cache data on the element's floor cache entry. The first pass
 * subtracts the element's cached solid from its solid without subtractions and splits the
 * remainder into separate bodies. Each non-shaft insert gets the union of the bodies that
 * findBodyForElement assigns to it, and bodies claimed by more than one insert are gathered into
 * shared-opening records in brxDeleteSubareasArray. A second pass runs in sub-transactions that
 * are rolled back every time: it deletes one sharer per record, regenerates and measures what the
 * host loses, which gives that sharer's own part of the shared body. A last pass rebuilds each
 * sharing insert's solid as its own solid united with the shared body, minus the solids of the
 * other sharers.
 */
using System;
using System.Collections.Generic;

using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxApplication;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        #region Roof Soffit

        // calculate roof soffit
        protected ResultStatus getRoofSoffitSubareaGeometry(List<Autodesk.Revit.DB.ElementId> roofSoffitList)
        {
            // A null list is the only input rejected outright; an empty list passes through every
            // loop without work and returns kOk.
            if (roofSoffitList == null)
                return ResultStatus.kInvalidInput;

            BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitSubareaGeometry");

            // result is reassigned by many later steps and is not combined with earlier values, so
            // the method returns the status of whichever step assigned it last.
            ResultStatus result = ResultStatus.kOk;

            Document doc = Jalranix.BrxUtils.BrxContext.currentContext().document();
            BrxBuildingBookCalculationContextData brxBuildingBookCalculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
            BrxCacheManager brxCacheManager = BrxCacheManager.instance();

            // The progress bar gets one step for each roof element, and makeStep2 advances it at
            // the end of each loop pass that does not exit early.
            base.resetProgressBar2(roofSoffitList.Count, Jalranix.BrxUi.BrxUiConvertBuildingBook.progressOperationString(Jalranix.BrxData.EProgressOperations.kGetSubareaGeometry));

            // build as much as posiible RoofSoffit parts
            using (BrxArray brxDeleteSubareasArray = new BrxArray()) // restart how many sub areas of same opening we have
            {
                // brxDeleteSubareasArray holds one BrxElementsInSameOpeningData per body that
                // several inserts claim. It is filled in the first pass, read by the second and
                // third passes, and disposed when the using block ends.
                BrxLogManager.instance().WriteLine("iterate RoofSoffit and get subareas geometry");

                BrxArray brxArrayBodies = null;

                foreach (Autodesk.Revit.DB.ElementId ElementId in roofSoffitList)
                {
                    Autodesk.Revit.DB.Element element = BrxElementId.getElement(ElementId, doc);
                    if (element == null)
                        continue;

                    BrxCacheFloorData brxCacheFloorData = brxBuildingBookCalculationContextData.getElementCacheData(ElementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (brxCacheFloorData == null)
                        continue;

                    // Elements already marked Computed are skipped here and again in the final
                    // pass, so their cached insert data is left as it is.
                    if (brxCacheFloorData.Computed == true)
                        continue; // we don't have to do calculations second time

                    // For an element made of parts, the floor solid is rebuilt as the union of
                    // every part solid across all layers. Null layers, null parts and parts
                    // without a solid add nothing, so if every part is skipped the union stays an
                    // empty BrxSolid.
                    if (brxCacheFloorData.OriginalWithParts == true)
                    {
                        // create modified solid
                        brxCacheFloorData.SolidFromModifiedParts = new BrxSolid();

                        foreach (BrxCacheLayerData brxCacheLayerData in brxCacheFloorData.Layers)
                        {
                            if (brxCacheLayerData == null)
                                continue;

                            foreach (BrxCachePartData brxCachePartData in brxCacheLayerData.Parts)
                            {
                                if (brxCachePartData == null)
                                    continue;

                                if (brxCachePartData.Solid == null)
                                    continue;

                                brxCacheFloorData.SolidFromModifiedParts.boolOper2(brxCachePartData.Solid, BrxBoolOperType.kBoolOperUnite);
                            }
                        }
                    }

                    // get geometry first part for example, later we can use OriginalWithParts - building parts base on roof parts
                    BrxSolid brxSolidFloor = null;
                    // A rebuilt parts solid takes priority over the plain cached Solid, and the
                    // second pass makes the same choice when it re-reads this cache entry.
                    if (brxCacheFloorData.SolidFromModifiedParts != null)
                        brxSolidFloor = brxCacheFloorData.SolidFromModifiedParts;
                    else
                        brxSolidFloor = brxCacheFloorData.Solid;

                    // we use array to retrieve single geometry for sub areas
                    brxArrayBodies = new BrxArray(false, false, 0); // I don't want to delete items!!!

                    // Subtracting the finished floor solid from the solid without subtractions
                    // leaves only the volumes that inserts cut away. boolOper2 works on the clone
                    // it is called on and returns a status.
                    BrxSolid brxSolidFloorClone = new BrxSolid(brxCacheFloorData.SolidWithoutSubtractions.getSolid());
                    result = brxSolidFloorClone.boolOper2(brxSolidFloor, BrxBoolOperType.kBoolOperSubtract);
                    // If the subtraction leaves an invalid solid or removes no volume, the base
                    // configuration solid is used as the start instead. For example, a 10.0 volume
                    // that is still 10.0 after the subtraction differs by 0 < 0.0001, so the
                    // fallback runs.
                    if (!BrxSolid.isValid(brxSolidFloorClone) || Math.Abs(brxSolidFloorClone.Volume - brxCacheFloorData.SolidWithoutSubtractions.Volume) < 0.0001)
                    {
                        brxSolidFloorClone = new BrxSolid(brxCacheFloorData.SolidBaseConfiguration.getSolid());
                        result = brxSolidFloorClone.boolOper2(brxSolidFloor, BrxBoolOperType.kBoolOperSubtract);
                    }

                    // Only a valid clone with an ok status is split into distinct bodies. One body
                    // is one separate cut-out volume, and its position in brxArrayBodies is the
                    // index used from here on.
                    if (BrxSolid.isValid(brxSolidFloorClone) && ResultStatus.kOk == result)
                    {
                        brxSolidFloorClone.splitInDistinctBodyArray(brxArrayBodies);
                        brxSolidFloorClone.Dispose();
                    }
                    else if (ResultStatus.kOk != result)
                    {
                        // When the subtraction itself fails, the element, each layer and each part
                        // get their solid without subtractions reset to a copy of their current
                        // solid. The element then gets no insert data in this pass.
                        brxCacheFloorData.SolidWithoutSubtractions.setSolid(BrxSolid.copySolid(brxCacheFloorData.Solid));
                        foreach (BrxCacheLayerData brxCacheLayerData in brxCacheFloorData.Layers)
                        {
                            if (brxCacheLayerData == null)
                                continue;

                            brxCacheLayerData.SolidWithoutSubstraction.setSolid(BrxSolid.copySolid(brxCacheLayerData.Solid));

                            foreach (BrxCachePartData brxCachePartData in brxCacheLayerData.Parts)
                            {
                                if (brxCachePartData == null)
                                    continue;

                                brxCachePartData.SolidWithoutSubstraction.setSolid(BrxSolid.copySolid(brxCachePartData.Solid));
                            }
                        }
                        // A clone that is invalid while the status is ok matches neither branch,
                        // so brxArrayBodies stays empty and the next check skips the element.
                        continue;
                    }

                    if (brxArrayBodies.size() == 0)
                        continue; // we don't have anything - this floor doesn't intersect roof/soffit 

                    // find elements that roof/soffit intersects with - it is filtered Solid elements
                    List<Autodesk.Revit.DB.ElementId> elementIds = null;
                    // getElementReferences fills elementIds with the inserts linked to this
                    // element. If the list stays null, nothing can be assigned to the bodies.
                    brxCacheManager.getElementReferences(element, ref elementIds);
                    if (elementIds == null)
                        continue;

                    int subareascount = brxArrayBodies.size();
                    // The slots are indexed like brxArrayBodies. Each slot holds the first insert
                    // that claimed that body, and a later claimant turns the body into a
                    // shared-opening record.
                    var brxElementIdsArray = new Autodesk.Revit.DB.ElementId[subareascount];

                    // go through Insert list and determine to which sub are need to be inserted
                    foreach (Autodesk.Revit.DB.ElementId insertId in elementIds)
                    {
                        Autodesk.Revit.DB.Element InsertElement = BrxElementId.getElement(insertId, doc);
                        if (InsertElement != null)
                        {
                            // Shaft openings are never assigned sub-area bodies in this pass.
                            if (InsertElement.Category.BuiltInCategory != BuiltInCategory.OST_ShaftOpening)
                            {
                                List<int> indexes = null;
                                // indexes receives the positions in brxArrayBodies of the bodies
                                // that belong to this insert. It is read only when the call
                                // returns kOk.
                                result = findBodyForElement(ref brxArrayBodies, InsertElement, element, brxCacheFloorData, ref indexes);
                                // Only inserts whose sub-area bodies were found are handled; any
                                // other result from findBodyForElement leaves the insert without
                                // cache data here.
                                if (ResultStatus.kOk == result) // this is core wall common for roof/soffit
                                {
                                    BrxSolid brxSolidOfAllSubareaParts = null;

                                    foreach (int index in indexes)
                                    {
                                        BrxSolid solidOfComponent = brxArrayBodies.getAt(index) as BrxSolid;
                                        if (BrxSolid.isValid(solidOfComponent))
                                        {
                                            // The bounds check protects the slot array from an
                                            // index that findBodyForElement might return outside
                                            // the split bodies.
                                            if (index < subareascount)
                                            {
                                                if (brxElementIdsArray.GetValue(index) == null)
                                                {
                                                    brxElementIdsArray.SetValue(insertId, index);
                                                }
                                                else
                                                {
                                                    // The candidate record stores the host element and
                                                    // its own copy of the contested body, so it does not
                                                    // depend on brxArrayBodies, which is recreated for
                                                    // each roof element.
                                                    BrxElementsInSameOpeningData sameOpeningData = new BrxElementsInSameOpeningData();
                                                    sameOpeningData.HostElementId.setElement(element);
                                                    sameOpeningData.SharedSolid.setSolid(BrxSolid.copySolid(solidOfComponent));

                                                    int position = -1;
                                                    // If find reports a matching record, the candidate
                                                    // is disposed and only the new insert is added to
                                                    // the existing record. For example, inserts A, B and
                                                    // C all claim body 2: A takes the slot, B creates
                                                    // the record [A, B], and C is appended if the match
                                                    // is found.
                                                    if (brxDeleteSubareasArray.find(sameOpeningData, ref position))
                                                    {
                                                        if (sameOpeningData != null)
                                                            sameOpeningData.Dispose();

                                                        BrxElementsInSameOpeningData foundSameOpeningData = brxDeleteSubareasArray.getAt(position) as BrxElementsInSameOpeningData;
                                                        if (foundSameOpeningData != null)
                                                            foundSameOpeningData.SharingElements.Add(insertId);

                                                        sameOpeningData = null;
                                                    }
                                                    else
                                                    {
                                                        // A new record lists the slot's first claimant
                                                        // before the current insert. This keeps both
                                                        // sharers, because the first claimant was never
                                                        // written into any record.
                                                        Autodesk.Revit.DB.ElementId firstClaimantId = brxElementIdsArray.GetValue(index) as Autodesk.Revit.DB.ElementId;
                                                        if (firstClaimantId != null)
                                                            sameOpeningData.SharingElements.Add(firstClaimantId);

                                                        sameOpeningData.SharingElements.Add(insertId);

                                                        brxDeleteSubareasArray.add(sameOpeningData);
                                                    }
                                                }
                                            }

                                            // The insert's solid is built from a copy of its first
                                            // valid body and then united with each further body.
                                            // If a union comes out invalid, the solid built so far
                                            // is kept.
                                            if (BrxSolid.isValid(brxSolidOfAllSubareaParts) == false)
                                            {
                                                brxSolidOfAllSubareaParts = new BrxSolid(BrxSolid.copySolid(solidOfComponent));
                                            }
                                            else
                                            {
                                                BrxSolid unitedSolid = brxSolidOfAllSubareaParts.boolOper(solidOfComponent, BrxBoolOperType.kBoolOperUnite);
                                                if (BrxSolid.isValid(unitedSolid))
                                                {
                                                    brxSolidOfAllSubareaParts.setSolid(unitedSolid.getSolid());
                                                }
                                            }
                                        }
                                    }

                                    // brxSolidOfAllSubareaParts stays null only when none of the
                                    // indexed bodies was valid. In that case no insert cache data
                                    // is created, even though the lookup succeeded.
                                    if (brxSolidOfAllSubareaParts != null)
                                    {
                                        // clip intersecting solids
                                        foreach (Autodesk.Revit.DB.Element intersectingElement in brxCacheFloorData.IntersectingElements)
                                        {
                                            // Each element that intersects the floor and whose
                                            // bounding box overlaps the insert solid has its solid
                                            // subtracted, with the insert solid passed as the
                                            // parameter to boolOperModifyingParameterSolid.
                                            // Bounding-box misses skip the more costly boolean.
                                            BrxSolidConst brxSolidConstIntersectElement = BrxBodyManager.instance().getSolidConst(intersectingElement, false);
                                            if (!BrxSolidConst.isValid(brxSolidConstIntersectElement))
                                                continue;

                                            if (!brxSolidOfAllSubareaParts.BoundingBox.intersect(brxSolidConstIntersectElement.BoundingBox))
                                                continue;

                                            result = brxSolidConstIntersectElement.boolOperModifyingParameterSolid(brxSolidOfAllSubareaParts, BrxBoolOperType.kBoolOperSubtract);
                                        }

                                        // The cache entry ties the insert's element id to its
                                        // clipped solid and is added to the floor's insert cache.
                                        // The second and third passes look it up again by that id.
                                        BrxCacheInsertData brxCacheInsertData = new BrxCacheInsertData();
                                        brxCacheInsertData.ElementId.setElement(insertId);
                                        brxCacheInsertData.setSolid(brxSolidOfAllSubareaParts);

                                        brxCacheFloorData.addInsertCacheData(brxCacheInsertData);

                                        // Setting kOk after adding the entry means a failed
                                        // clipping subtraction does not become the status carried
                                        // forward.
                                        result = ResultStatus.kOk;
                                    }
                                }
                            }
                        }
                    }// end Iterate the inserts

                    makeStep2();

                }// end Iterate Roof elements

                base.completeProgressBar2();

                //For each calculation domain we have all inserts that share the same opening
                BrxLogManager.instance().WriteLine("get correct bodies for inserts that share same opening");

                // The second pass runs only when at least one body is shared. maximum is the
                // longest sharer list, so pass j deals with the j-th sharer of every record. For
                // example, records listing 2 and 3 sharers need three passes.
                if (brxDeleteSubareasArray.size() > 0)
                {
                    int maximum = 0;
                    for (int i = 0; i < brxDeleteSubareasArray.size(); i++)
                    {
                        BrxElementsInSameOpeningData sameOpeningData = brxDeleteSubareasArray.getAt(i) as BrxElementsInSameOpeningData;
                        if (sameOpeningData == null)
                            continue;

                        maximum = Math.Max(maximum, sameOpeningData.SharingElements.Count);
                    }

                    if (maximum != 0)
                    {
                        base.resetProgressBar2(maximum, Jalranix.BrxUi.BrxUiConvertBuildingBook.progressOperationString(Jalranix.BrxData.EProgressOperations.kGetSubareaGeometrySpecial));

                        for (int j = 0; j < maximum; j++)
                        {
                            // for each sub area we need solid of cut - directly related to Revit UI from here
                            BrxSubTransaction brxSubTransaction = new BrxSubTransaction();
                            try
                            {
                                try
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsRoofSoffit - Start sub transaction");
                                    result = brxSubTransaction.start();

                                    for (int i = 0; i < brxDeleteSubareasArray.size(); i++)
                                    {
                                        BrxElementsInSameOpeningData sameOpeningData = brxDeleteSubareasArray.getAt(i) as BrxElementsInSameOpeningData;
                                        if (sameOpeningData == null)
                                            continue;

                                        if (j >= sameOpeningData.SharingElements.Count)
                                            continue;

                                        Autodesk.Revit.DB.ElementId insertElementId = sameOpeningData.SharingElements[j];
                                        if (insertElementId == null)
                                            continue;

                                        // Deleting the j-th sharer of all records in the same
                                        // pass, then regenerating once, lets each host be measured
                                        // as it would be without that insert.
                                        BrxUtil.deleteElement(insertElementId);
                                    }

                                    BrxUtil.documentRegenerate(null);

                                    for (int i = 0; i < brxDeleteSubareasArray.size(); i++)
                                    {
                                        BrxElementsInSameOpeningData sameOpeningData = brxDeleteSubareasArray.getAt(i) as BrxElementsInSameOpeningData;
                                        if (sameOpeningData == null)
                                            continue;

                                        if (j >= sameOpeningData.SharingElements.Count)
                                            continue;

                                        Autodesk.Revit.DB.ElementId firstElementId = sameOpeningData.SharingElements[j];
                                        if (firstElementId == null)
                                            continue;

                                        // HostElementId was set from the roof element when the
                                        // record was made. Reading the solid again after
                                        // regeneration gives the host geometry without the deleted
                                        // insert.
                                        Autodesk.Revit.DB.Element hostElement = sameOpeningData.HostElementId.getElement();
                                        if (hostElement == null)
                                            continue;

                                        BrxSolid solidHost = new BrxSolid();
                                        solidHost.getSolid(hostElement);
                                        if (!BrxSolid.isValid(solidHost))
                                            continue;

                                        // special case - solid cutting should be different
                                        if (sameOpeningData.SpecialCase == true)
                                        {
                                            // For special-case records, the host body of this pass
                                            // is passed to AddHostetBodyAt at position j. Later
                                            // passes of the same record read
                                            // HostBodiesWithoutAnElement at earlier positions.
                                            result = sameOpeningData.AddHostetBodyAt(solidHost, j);
                                        }

                                        BrxCacheFloorData brxCachingFloorData = brxBuildingBookCalculationContextData.getElementCacheData(hostElement.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                                        if (brxCachingFloorData == null)
                                            continue;

                                        BrxSolid brxSolidFloorOrigClone = null;
                                        if (brxCachingFloorData.SolidFromModifiedParts != null)
                                            brxSolidFloorOrigClone = brxCachingFloorData.SolidFromModifiedParts;
                                        else
                                            brxSolidFloorOrigClone = brxCachingFloorData.Solid;

                                        // The regenerated host minus the cached floor solid (the
                                        // parts solid when one exists, as in the first pass)
                                        // leaves what the deleted insert had cut. If that result
                                        // is invalid, the subtraction is tried again from the base
                                        // configuration solid.
                                        BrxSolid tempsolid = solidHost.boolOper(brxSolidFloorOrigClone, BrxBoolOperType.kBoolOperSubtract);
                                        if (!BrxSolid.isValid(tempsolid))
                                        {
                                            tempsolid = solidHost.boolOper(brxCachingFloorData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
                                        }

                                        if (!BrxSolid.isValid(tempsolid) && sameOpeningData.SpecialCase == false)
                                        {
                                            // For an ordinary record that yields no valid volume,
                                            // the insert's cache entry is removed, so the last
                                            // pass finds no data for it.
                                            brxCachingFloorData.removeInsertCacheData(firstElementId);
                                            continue;
                                        }

                                        else if (!BrxSolid.isValid(tempsolid) && sameOpeningData.SpecialCase == true)
                                        {
                                            BrxSolid brxSolidFloorOrigCloneWithoutSubareas = null;

                                            // An invalid SolidWithoutSubtractions is used without
                                            // copying only so that the validity check that follows
                                            // drops the insert.
                                            if (BrxSolid.isValid(brxCachingFloorData.SolidWithoutSubtractions))
                                                brxSolidFloorOrigCloneWithoutSubareas = new BrxSolid(BrxSolid.copySolid(brxCachingFloorData.SolidWithoutSubtractions));
                                            else
                                                brxSolidFloorOrigCloneWithoutSubareas = brxCachingFloorData.SolidWithoutSubtractions;

                                            tempsolid = brxSolidFloorOrigCloneWithoutSubareas;
                                            if (!BrxSolid.isValid(brxSolidFloorOrigCloneWithoutSubareas))
                                            {
                                                brxCachingFloorData.removeInsertCacheData(firstElementId);
                                                continue;
                                            }
                                            else
                                            {
                                                // The special case starts from the full solid
                                                // without subtractions and removes the host bodies
                                                // stored at earlier positions. It skips invalid ones
                                                // and stops as soon as the result turns invalid. On
                                                // the first pass, with j = 0, nothing is removed.
                                                int k = 0;
                                                while (k < j)
                                                {
                                                    if (!BrxSolid.isValid(sameOpeningData.HostBodiesWithoutAnElement[k]))
                                                    {
                                                        k++;
                                                        continue;
                                                    }
                                                    tempsolid.boolOper2(sameOpeningData.HostBodiesWithoutAnElement[k], BrxBoolOperType.kBoolOperSubtract);
                                                    if (!BrxSolid.isValid(tempsolid))
                                                        break;

                                                    k++;
                                                }
                                            }

                                            if (!BrxSolid.isValid(tempsolid))
                                            {
                                                brxCachingFloorData.removeInsertCacheData(firstElementId);
                                                continue;
                                            }
                                        }

                                        // Intersecting with the record's shared body limits the
                                        // result to the contested opening, so geometry from other
                                        // cuts in the host is dropped.
                                        result = tempsolid.boolOper2(sameOpeningData.SharedSolid, BrxBoolOperType.kBoolOperIntersect);
                                        if (!BrxSolid.isValid(tempsolid))
                                        {
                                            brxCachingFloorData.removeInsertCacheData(firstElementId);
                                            continue;
                                        }

                                        BrxCacheInsertData brxCacheInsertData = brxCachingFloorData.getInsertCacheData(firstElementId);
                                        if (brxCacheInsertData == null)
                                            continue;

                                        brxCacheInsertData.setSolid(tempsolid);
                                    }
                                }
                                catch (Exception e)
                                {
                                     // An exception is only reported through dbgMessage; the
                                     // finally block still rolls back, and the next pass
                                     // continues.
                                     BrxUtil.dbgMessage(e.ToString());
                                }
                                finally
                                {
                                    BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsRoofSoffit - Roll back sub transaction");
                                    result = brxSubTransaction.rollBack();
                                }
                                // The progress step is inside the outer try, so an exception from
                                // rollBack skips it, while the sub-transaction is still disposed.
                                base.makeStep2();
                            }
                            finally
                            {
                                brxSubTransaction.Dispose();
                            }
                        }// end Iterate Roof joins
                    }

                    base.completeProgressBar2();
                }


                // The final pass uses the same filter on elements as the first, so only elements
                // that are not yet Computed and still have insert references are revisited.
                foreach (Autodesk.Revit.DB.ElementId ElementId in roofSoffitList)
                {
                    Autodesk.Revit.DB.Element element = BrxElementId.getElement(ElementId, doc);
                    if (element == null)
                        continue;

                    // again test - just to ensure that we only calculate for elements that are not calculated
                    BrxCacheFloorData roofSoffitCacheData = brxBuildingBookCalculationContextData.getElementCacheData(ElementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheFloorData;
                    if (roofSoffitCacheData == null)
                        continue;
                    if (roofSoffitCacheData.Computed == true)
                        continue;

                    // find elements that roof/soffit intersects with - it is filtered Solid elements
                    List<Autodesk.Revit.DB.ElementId> elementIds = null;
                    brxCacheManager.getElementReferences(element, ref elementIds);
                    if (elementIds == null)
                        continue;

                    // go through Insert list and determine to which sub are need to be inserted
                    foreach (Autodesk.Revit.DB.ElementId insertId in elementIds)
                    {
                        // Inserts without cache data, such as shaft openings or inserts whose
                        // entry was removed in the second pass, are not changed.
                        BrxCacheInsertData insertCacheData = roofSoffitCacheData.getInsertCacheData(insertId);
                        if (insertCacheData == null)
                            continue;

                        int id = insertId.IntegerValue;

                        // calculatedInsertElementId is rebuilt for each insert and collects the
                        // other sharers of the record being handled.
                        List<Autodesk.Revit.DB.ElementId> calculatedInsertElementId = new List<Autodesk.Revit.DB.ElementId>();

                        int brxDeleteSubareasArraySize = brxDeleteSubareasArray.size();

                        for (int i = 0; i < brxDeleteSubareasArraySize; i++)
                        {
                            BrxElementsInSameOpeningData brxElementsInSameOpeningData = brxDeleteSubareasArray.getAt(i) as BrxElementsInSameOpeningData;
                            if (brxElementsInSameOpeningData == null)
                                continue;

                            // we cannot calculate element second time
                            bool elementCalculatedAlready = false;
                            foreach (Autodesk.Revit.DB.ElementId calculatedElementId in calculatedInsertElementId)
                            {
                                if (id == calculatedElementId.IntegerValue)
                                {
                                    elementCalculatedAlready = true;
                                    break;
                                }
                            }

                            if (elementCalculatedAlready == true)
                                break;

                            // Only the first record that lists this insert is applied, because the
                            // loop breaks after handling a match.
                            bool isSharingElement = false;
                            foreach (Autodesk.Revit.DB.ElementId brxRoofAndSoffitElement in brxElementsInSameOpeningData.SharingElements)
                            {
                                if (id == brxRoofAndSoffitElement.IntegerValue)
                                {
                                    isSharingElement = true;
                                    break;
                                }
                            }

                            if (isSharingElement == false)
                                continue;

                            // The insert's solid is united with the shared body, and the solids of
                            // all other sharers are subtracted from it. For example, with A and B
                            // sharing S, A becomes A ∪ S minus B, so the overlap goes to only one
                            // of them.
                            BrxSolid tempsolid = insertCacheData.Solid.boolOper(brxElementsInSameOpeningData.SharedSolid, BrxBoolOperType.kBoolOperUnite);

                            foreach (Autodesk.Revit.DB.ElementId otherElementId in brxElementsInSameOpeningData.SharingElements)
                            {
                                if (id == otherElementId.IntegerValue)
                                    continue;

                                calculatedInsertElementId.Add(otherElementId);

                                BrxCacheInsertData otherInsertCacheData = roofSoffitCacheData.getInsertCacheData(otherElementId);
                                if (otherInsertCacheData == null)
                                    continue;

                                // A sharer without cache data is still added to
                                // calculatedInsertElementId but subtracts nothing.
                                result = tempsolid.boolOper2(otherInsertCacheData.Solid, BrxBoolOperType.kBoolOperSubtract);
                            }

                            if (tempsolid != null)
                            {
                                insertCacheData.setSolid(tempsolid);
                            }

                            break;
                        }
                    }// end Iterate the inserts
                }

                // The closing log line is written only when the method was not stopped early by a
                // null list.
                BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getRoofSoffitSubareaGeometry done");
            }

            // result holds the status of the last step that assigned it, such as the final
            // rollBack or subtraction, not a summary of every element.
            return result;
        }

        #endregion
    }
}
