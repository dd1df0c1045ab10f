/*
 * Builds a report tree from a building's trusses and basic ceilings, keyed by level name, then
 * family, then type, and tallies matching elements under each type. Both methods follow the same
 * path. They check the inputs and two resource managers, empty the target array, and walk the
 * source array, finding or creating the level and item nodes. They then add the element to the
 * type node's quantity array. A kOk result makes the element the representative of a new entry,
 * and its BrxOutputExtraData is reset. Any other result folds the element into the entry already
 * stored at the returned index. Sub-records (truss subcomponents, ceiling subareas) are merged by
 * position, so the k-th sub-record of a later element adds to the k-th sub-record of the
 * representative.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.DB;


using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
    {
        // Trusses
        public ResultStatus computeTrussOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray trussDataArr)
        {
            // Holds the status of the most recent call, and that is what the method returns. It is
            // not a summary of the whole run.
            ResultStatus status = ResultStatus.kOk;

            BrxTrussData trussData;
            BrxQuantityDataArray elemDataArray1 = null;
            BrxQuantityDataArray elemDataArray2 = null;

            BrxOutputExtraData extraData1;
            BrxOutputExtraData extraData2;

            BrxIntArray ids = null;
            BrxIntArray hostIDs = null;

            string val = null;

            BrxBbiQuantityIdData qdata = null;

            // Each missing piece of input makes the method return kInvalidInput before the output
            // array is touched.
            if (typeData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData.Trusses == null)
                return ResultStatus.kInvalidInput;

            if (trussDataArr == null)
                return ResultStatus.kInvalidInput;

            // The output is rebuilt from scratch on every call. Without this, level nodes from an
            // earlier run would stay in the array and their counts would be added to again.
            trussDataArr.removeAll();

            status = ResultStatus.kOk;

            // Shared index slot written by every find and add call below. It only means something
            // directly after the call that set it.
            int j = 0;

            string elemLevel;
            string elemType;
            string elemFamily;

            Autodesk.Revit.DB.Parameter param;
            Autodesk.Revit.DB.Element eelem;

            bool isFound = false;

            elemDataArray1 = null;
            elemDataArray2 = null;
            ids = null;
            hostIDs = null;
            qdata = null;

            // Both resource managers must be available or the method stops with kInvalidInput.
            // Only rm supplies strings here, namely the label used for deleted elements.
            BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            BrxResourceManager rm2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

            if (rm == null)
                return ResultStatus.kInvalidInput;

            if (rm2 == null)
                return ResultStatus.kInvalidInput;

            BrxQuantityDataArray array = typeData.BuildingData.Trusses;

            elemType = null;
            elemFamily = null;

            int size = array.size();

            // One pass over the trusses. Each one ends up in exactly one level/family/type bucket
            // unless a guard below skips it.
            for (int i = 0; i < size; i++)
            {
                trussData = array.getAt(i) as BrxTrussData;
                if (trussData != null)
                {
                    // Field 6 is read into isFound, and only trusses for which it reports false
                    // are processed. The same flag is reused further down with a different
                    // meaning.
                    status = trussData.getFieldValue(6, ref isFound);
                    if (!isFound)
                    {
                        // If the Revit element can no longer be resolved, the truss is still
                        // counted. It is grouped under the localized deleted-element label instead
                        // of a real level name.
                        eelem = trussData.ElementId.getElement();
                        if (eelem != null)
                            elemLevel = BrxUtil.getLevelAsString(eelem);
                        else
                            elemLevel = rm.getString("FieldValue_DeletedElement");

                        BrxOutputLevelData outLevelData;

                        // Finds or creates the level node by its name. Trusses on the same level,
                        // or deleted trusses, therefore share one node.
                        if (trussDataArr.find(elemLevel, ref j))
                            outLevelData = trussDataArr.getAt(j) as BrxOutputLevelData;
                        else
                        {
                            outLevelData = new BrxOutputLevelData(elemLevel);
                            trussDataArr.add(outLevelData);
                        }

                        if (outLevelData != null && outLevelData.Items != null)
                        {
                            ElementId id = null;

                            // The type name comes from the name of the element's type element, and
                            // the family comes from the truss data itself. A deleted element uses
                            // the deleted-element label for both, so it forms its own family and
                            // type bucket.
                            if (eelem != null)
                            {
                                id = eelem.GetTypeId();
                                Autodesk.Revit.DB.Element celem = BrxElementId.getElement(id);
                                if (celem != null)
                                    elemType = celem.Name;

                                elemFamily = trussData.getFamily();
                            }
                            else
                            {
                                elemType = rm.getString("FieldValue_DeletedElement");
                                elemFamily = elemType;
                            }

                            BrxOutputItemData roomData;

                            // Second tier: the family item under the level. It is created with
                            // empty strings for its two other text values.
                            if (outLevelData.Items.find(elemFamily, ref j))
                                roomData = outLevelData.Items.getAt(j) as BrxOutputItemData;
                            else
                            {
                                val = "";
                                roomData = new BrxOutputItemData(elemFamily, val, val);
                                outLevelData.Items.add(roomData);
                            }

                            if (roomData != null && roomData.QuantityDataArray != null)
                            {
                                BrxOutputItemData spaceData;
                                // Third tier: the type item under the family. Its
                                // QuantityDataArray holds the actual truss records.
                                if (roomData.QuantityDataArray.find(elemType, ref j))
                                    spaceData = roomData.QuantityDataArray.getAt(j) as BrxOutputItemData;
                                else
                                {
                                    val = "";
                                    spaceData = new BrxOutputItemData(elemType, val, val);
                                    roomData.QuantityDataArray.add(spaceData);
                                }

                                if (spaceData != null && spaceData.QuantityDataArray != null)
                                {
                                    BrxTrussData spaceData1;

                                    // When the add does not return kOk, the entry at index j
                                    // becomes the representative and this truss is merged into it
                                    // (isFound false). On kOk this truss is the new representative
                                    // (isFound true).
                                    status = spaceData.QuantityDataArray.add(trussData, ref j);
                                    if (status != ResultStatus.kOk)
                                    {
                                        spaceData1 = spaceData.QuantityDataArray.getAt(j) as BrxTrussData;
                                        isFound = false;

                                        // Should always be there
                                        extraData1 = spaceData1.ExtraData as BrxOutputExtraData;
                                    }
                                    else
                                    {
                                        spaceData1 = null;
                                        isFound = true;

                                        // Should always be there
                                        extraData1 = trussData.ExtraData as BrxOutputExtraData;
                                    }


                                    // Extra data is created on demand and attached to the
                                    // representative record. A newly added truss gets its own,
                                    // while a merged truss writes into the existing entry's.
                                    if (extraData1 == null )
                                    {
                                        extraData1 = new BrxOutputExtraData();
                                        if (isFound)
                                            trussData.ExtraData = extraData1;
                                        else
                                            spaceData1.ExtraData = extraData1;


                                        if (extraData1 == null)
                                            continue;
                                    }
                                    // Only a new representative starts from a reset state. Merged
                                    // trusses add to the totals already collected.
                                    if (isFound)
                                    {
                                        extraData1.reset();
                                    }


                                    // Counts trusses per representative. For example, three
                                    // matching trusses leave Count at 3 on the first one's extra
                                    // data.
                                    extraData1.Count++;

                                    // Field 7 supplies the element IDs and field 8 the host IDs.
                                    // Either can come back null.
                                    trussData.getFieldValue(7, ref ids);
                                    trussData.getFieldValue(8, ref hostIDs);
                                    // A new representative replaces its ID lists with this truss's
                                    // lists.
                                    if (isFound)
                                    {
                                        if (ids != null)
                                        {
                                            extraData1.IDs.Clear();
                                            extraData1.IDs.addRange(ids, true);
                                        }
                                        else
                                        {
                                            extraData1.IDs.Clear();
                                        }

                                        if (hostIDs != null)
                                        {
                                            extraData1.HostIDs.Clear();
                                            extraData1.HostIDs.addRange(hostIDs, true);
                                        }
                                        else
                                        {
                                            extraData1.HostIDs.Clear();
                                        }

                                        extraData1.Strings.clear();
                                        extraData1.ExtraStrings.clear();
                                    }
                                    else
                                    {
                                        // A merged truss appends its IDs to the existing lists. A
                                        // null list clears the stored list instead of leaving it
                                        // unchanged.
                                        if (ids != null)
                                            extraData1.IDs.addRange(ids, true);
                                        else
                                            extraData1.IDs.Clear();

                                        if (hostIDs != null)
                                            extraData1.HostIDs.addRange(hostIDs, true);
                                        else
                                            extraData1.HostIDs.Clear();
                                    }
                                    // From here on, hostIDs holds this truss's own field-7 IDs.
                                    // The subcomponent loop uses them as host IDs, so
                                    // subcomponents record the truss they belong to.
                                    hostIDs = ids;

                                    // Field 0 becomes the sorted string entry for this truss. It
                                    // is keyed by the element's quantity ID when one exists, and
                                    // by null otherwise.
                                    trussData.getFieldValue(0, ref val);

                                    // This status also decides below whether the model-image
                                    // string is recorded.
                                    status = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(trussData.ElementId.ElementId, ref qdata);
                                    if (status == ResultStatus.kOk && qdata != null)
                                        extraData1.Strings.insertSorted(val, qdata.Id, BrxStringArray.getStringComparer());
                                    else
                                        extraData1.Strings.insertSorted(val, null, BrxStringArray.getStringComparer());

                                    // Defaults to a single space, which stays in place for deleted
                                    // elements or when the model-image parameter has no value.
                                    val = " ";
                                    if (eelem != null)
                                    {
                                        param = eelem.get_Parameter(BuiltInParameter.ALL_MODEL_IMAGE);

                                        if (param != null && param.HasValue)
                                            val = param.AsString();
                                    }

                                    // The image string is stored only when a quantity ID was
                                    // found, so it can be looked up by that ID.
                                    if (status == ResultStatus.kOk && qdata != null)
                                        extraData1.ExtraStrings.insertSorted(val, qdata.Id, BrxStringArray.getStringComparer());


                                    // Field 1 holds the truss subcomponents, and they are
                                    // aggregated by index.
                                    status = trussData.getFieldValue(1, ref elemDataArray1);
                                    if (elemDataArray1 != null)
                                    {
                                        // When merging, the representative's own subcomponent
                                        // array is needed for pairing. If it is missing, the rest
                                        // of this truss is skipped and the outer loop moves on.
                                        if (spaceData1 != null)
                                        {
                                            status = spaceData1.getFieldValue(1, ref elemDataArray2);
                                            if (elemDataArray2 == null)
                                                continue;
                                        }
                                        else
                                            elemDataArray2 = null;

                                        BrxSubcomponentData subData1;
                                        BrxSubcomponentData subData2;

                                        // Walks the incoming subcomponents. The k-th one pairs
                                        // with the k-th one of the representative when that
                                        // exists.
                                        int asize2 = elemDataArray1.size();

                                        for (int k = 0; k < asize2; k++)
                                        {
                                            subData1 = elemDataArray1.getAt(k) as BrxSubcomponentData;
                                            if (subData1 != null)
                                            {
                                                // If the representative has fewer subcomponents than
                                                // this truss, the extra ones carry their own extra
                                                // data. A non-subcomponent entry at k skips this
                                                // index.
                                                if (elemDataArray2 != null && elemDataArray2.size() > k)
                                                {
                                                    subData2 = elemDataArray2.getAt(k) as BrxSubcomponentData;
                                                    if (subData2 == null)
                                                        continue;
                                                }
                                                else
                                                {
                                                    subData2 = null;
                                                }

                                                // Totals live on the representative's subcomponent
                                                // when one is paired, and otherwise on the incoming
                                                // subcomponent.
                                                if (subData2 != null)
                                                    // Should always be there
                                                    extraData2 = subData2.ExtraData as BrxOutputExtraData;
                                                else
                                                    // Should always be there
                                                    extraData2 = subData1.ExtraData as BrxOutputExtraData;

                                                // Same on-demand creation as at the truss level. The
                                                // new object is attached to whichever subcomponent
                                                // holds the totals.
                                                if (extraData2 == null)
                                                {
                                                    extraData2 = new BrxOutputExtraData();

                                                    if (subData2 != null)
                                                        subData2.ExtraData = extraData2;
                                                    else
                                                        subData1.ExtraData = extraData2;

                                                    if (extraData2 == null)
                                                        continue;
                                                }
                                                // The flag still means "this truss is a new
                                                // representative", so each of its subcomponents
                                                // starts from a reset state too.
                                                if (isFound)
                                                {
                                                    extraData2.reset();
                                                }

                                                // Field 1 of a subcomponent gives its IDs. Count
                                                // grows by the number of IDs, so 3 IDs from the
                                                // first truss and 2 from a merged one give 5.
                                                status = subData1.getFieldValue(1, ref ids);
                                                if (ids != null)
                                                {
                                                    extraData2.Count = ids.Count + extraData2.Count;
                                                    extraData2.IDs.addRange(ids, true);
                                                }
                                                else
                                                {
                                                    extraData2.Count = 0;
                                                    extraData2.IDs.Clear();
                                                }

                                                // Appends the parent truss's field-7 IDs, which were
                                                // set just before, as host IDs for this
                                                // subcomponent.
                                                if (hostIDs != null)
                                                {
                                                    extraData2.HostIDs.addRange(hostIDs, true);
                                                }
                                                else
                                                {
                                                    extraData2.HostIDs.Clear();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reflects only the last status assigned in the loop, for example a lookup or field
            // read, or kOk if no truss was processed.
            return status;
        }

        // Basic Ceilings
        public ResultStatus computeCeilingBasicOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
        {
            // Like in the truss method, this is the last status assigned and is what the method
            // returns.
            ResultStatus status = ResultStatus.kOk;

            BrxBasicCeilingData elemData;
            BrxBasicCeilingData elemData2;
            BrxQuantityDataArray elemDataArray1 = null;
            BrxQuantityDataArray elemDataArray2 = null;

            BrxOutputExtraData extraData1;
            BrxOutputExtraData extraData2;

            string val = null;

            BrxBasicCeilingSubareaData subData1 = null;
            BrxBasicCeilingSubareaData subData2 = null;

            BrxIntArray ids = null;
            BrxIntArray hostIDs = null;

            BrxBbiQuantityIdData qdata = null;
            Autodesk.Revit.DB.Parameter param;

            if (typeData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;

            if (typeData.BuildingData.CeilingsBasic == null)
                return ResultStatus.kInvalidInput;

            if (elemDataArr == null)
                return ResultStatus.kInvalidInput;

            // Clears prior output so every call produces a fresh level/family/type tree.
            elemDataArr.removeAll();

            status = ResultStatus.kOk;

            int j = 0;

            val = null;

            string elemLevel;
            string elemType;
            string elemFamily;

            bool isFound = false;

            elemDataArray1 = null;
            elemDataArray2 = null;
            ids = null;
            hostIDs = null;
            qdata = null;

            // Both managers must resolve, otherwise the method returns kInvalidInput. Neither is
            // read from after this check.
            BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            BrxResourceManager rm2 = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

            if (rm == null)
                return ResultStatus.kInvalidInput;

            if (rm2 == null)
                return ResultStatus.kInvalidInput;

            int size = typeData.BuildingData.CeilingsBasic.size();

            for (int i = 0; i < size; i++)
            {
                elemData = typeData.BuildingData.CeilingsBasic.getAt(i) as BrxBasicCeilingData;
                // Records whose Id is at or above kFirstViewportFormsId are left out of the
                // report.
                if (elemData != null && elemData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    // As for trusses, only records for which field 6 reports false are grouped.
                    // The flag is then reused for the merge logic.
                    status = elemData.getFieldValue(6, ref isFound);
                    if (!isFound)
                    {
                        // Level, type and family come straight from the ceiling data, with no
                        // Revit element lookup and no deleted-element fallback.
                        elemLevel = elemData.getLevel();
                        elemType = elemData.getType();
                        elemFamily = elemData.getFamily();

                        BrxOutputLevelData outLevelData;

                        // Level node is found by name or created. The family and type tiers below
                        // follow the same find-or-create pattern.
                        if (elemDataArr.find(elemLevel, ref j))
                            outLevelData = elemDataArr.getAt(j) as BrxOutputLevelData;
                        else
                        {
                            outLevelData = new BrxOutputLevelData(elemLevel);
                            elemDataArr.add(outLevelData);
                        }

                        if (outLevelData != null && outLevelData.Items != null)
                        {
                            BrxOutputItemData roomData;

                            if (outLevelData.Items.find(elemFamily, ref j))
                                roomData = outLevelData.Items.getAt(j) as BrxOutputItemData;
                            else
                            {
                                val = "";
                                roomData = new BrxOutputItemData(elemFamily, val, val);
                                outLevelData.Items.add(roomData);
                            }

                            if (roomData != null && roomData.QuantityDataArray != null)
                            {
                                BrxOutputItemData spaceData;
                                if (roomData.QuantityDataArray.find(elemType, ref j))
                                    spaceData = roomData.QuantityDataArray.getAt(j) as BrxOutputItemData;
                                else
                                {
                                    val = "";
                                    spaceData = new BrxOutputItemData(elemType, val, val);
                                    roomData.QuantityDataArray.add(spaceData);
                                }

                                // If the add does not return kOk, the ceiling is merged into the
                                // entry at index j. On kOk it becomes a new representative.
                                status = spaceData.QuantityDataArray.add(elemData, ref j);
                                if (status != ResultStatus.kOk)
                                {
                                    elemData2 = spaceData.QuantityDataArray.getAt(j) as BrxBasicCeilingData;
                                    isFound = false;

                                    // Should always be there
                                    extraData1 = elemData2.ExtraData as BrxOutputExtraData;
                                }
                                else
                                {
                                    elemData2 = null;
                                    isFound = true;

                                    // Should always be there
                                    extraData1 = elemData.ExtraData as BrxOutputExtraData;
                                }

                                // Extra data is attached to the representative on demand, either
                                // this ceiling or the existing entry.
                                if (extraData1 == null)
                                {
                                    extraData1 = new BrxOutputExtraData();
                                    if (isFound)
                                        elemData.ExtraData = extraData1;
                                    else
                                        elemData2.ExtraData = extraData1;

                                    if (extraData1 == null)
                                        continue;
                                }

                                // Only a new representative starts from a reset state. Merged
                                // ceilings add to its totals.
                                if (isFound)
                                {
                                    extraData1.reset();
                                }

                                // One count per ceiling folded into this representative.
                                extraData1.Count++;

                                // For ceilings, the host IDs come from field 7 and the element IDs
                                // from field 3. Unlike trusses, both are appended whether the
                                // representative is new or merged.
                                elemData.getFieldValue(7, ref hostIDs);
                                elemData.getFieldValue(3, ref ids);

                                if (hostIDs != null)
                                    extraData1.HostIDs.addRange(hostIDs, true);
                                else
                                    extraData1.HostIDs.Clear();

                                if (ids != null)
                                    extraData1.IDs.addRange(ids, true);
                                else
                                    extraData1.IDs.Clear();

                                // Field 0 becomes the sorted string entry. It is keyed by the
                                // quantity ID when the lookup succeeds, and by null otherwise.
                                elemData.getFieldValue(0, ref val);

                                if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elemData.ElementId.ElementId, ref qdata) == ResultStatus.kOk && qdata != null)
                                    extraData1.Strings.insertSorted(val, qdata.Id, BrxStringArray.getStringComparer());
                                else
                                    extraData1.Strings.insertSorted(val, null, BrxStringArray.getStringComparer());

                                // Field 1 holds the ceiling subareas, and they are merged by index
                                // with the representative's subareas.
                                status = elemData.getFieldValue(1, ref elemDataArray1);
                                if (elemDataArray1 != null)
                                {
                                    // When merging, a missing subarea array on the representative
                                    // skips the rest of this ceiling.
                                    if (elemData2 != null)
                                    {
                                        status = elemData2.getFieldValue(1, ref elemDataArray2);
                                        if (elemDataArray2 == null)
                                            continue;
                                    }
                                    else
                                        elemDataArray2 = null;

                                    int asize2 = elemDataArray1.size();

                                    // Pairs the k-th incoming subarea with the k-th subarea of the
                                    // representative. Extra incoming subareas keep their own
                                    // totals.
                                    for (int k = 0; k < asize2; k++)
                                    {
                                        subData1 = elemDataArray1.getAt(k) as BrxBasicCeilingSubareaData;
                                        if (subData1 != null)
                                        {
                                            // A non-subarea entry at position k on the
                                            // representative skips this index.
                                            if (elemDataArray2 != null && elemDataArray2.size() > k)
                                            {
                                                subData2 = elemDataArray2.getAt(k) as BrxBasicCeilingSubareaData;
                                                if (subData2 == null)
                                                    continue;
                                            }
                                            else
                                            {
                                                subData2 = null;
                                            }

                                            // Totals are held on the paired representative subarea
                                            // when there is one, and otherwise on the incoming
                                            // subarea.
                                            if (subData2 != null)
                                                // Should always be there
                                                extraData2 = subData2.ExtraData as BrxOutputExtraData;
                                            else
                                                // Should always be there
                                                extraData2 = subData1.ExtraData as BrxOutputExtraData;

                                            if (extraData2 == null)
                                            {
                                                extraData2 = new BrxOutputExtraData();

                                                if (subData2 != null)
                                                    subData2.ExtraData = extraData2;
                                                else
                                                    subData1.ExtraData = extraData2;

                                                if (extraData2 == null)
                                                    continue;
                                            }

                                            // New representatives reset every subarea's totals
                                            // before adding to them.
                                            if (isFound)
                                            {
                                                extraData2.reset();
                                            }

                                            // Field 1 of the subarea is stored as a sorted string
                                            // with no key.
                                            subData1.getFieldValue(1, ref val);
                                            extraData2.Strings.insertSorted(val, null, BrxStringArray.getStringComparer());

                                            // Field 2 gives the subarea's IDs. Count adds their
                                            // number, so 4 and then 1 merged gives 5, while a null
                                            // list sets Count to 0.
                                            status = subData1.getFieldValue(2, ref ids);
                                            if (ids != null)
                                            {
                                                extraData2.Count = ids.Count + extraData2.Count;
                                                extraData2.IDs.addRange(ids, true);
                                            }
                                            else
                                            {
                                                extraData2.Count = 0;
                                                extraData2.IDs.Clear();
                                            }

                                            // Visits each Revit element behind the subarea so it
                                            // can record that element's model-image string under
                                            // its quantity ID.
                                            for(int k1 = 0; k1 < subData1.ElementIds.Size; ++k1)
                                            {
                                                Autodesk.Revit.DB.Element revitElement = subData1.ElementIds.getElementAt(k1);
                                                if(revitElement != null)
                                                {
                                                    // The lookup result goes into qdata and status. Both
                                                    // feed the check that decides whether the image
                                                    // string is stored.
                                                    status = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(revitElement.Id, ref qdata);
                                                    if (qdata != null)
                                                    {
                                                        param = revitElement.get_Parameter(BuiltInParameter.ALL_MODEL_IMAGE);
                                                        if (param != null && param.HasValue)
                                                            val = param.AsString();
                                                        else
                                                            val = " ";

                                                        // A blank image gives a single space, which still
                                                        // passes the non-empty check and is stored.
                                                        if (status == ResultStatus.kOk && qdata != null && !string.IsNullOrEmpty(val))
                                                            extraData2.ExtraStrings.insertSorted(val, qdata.Id, BrxStringArray.getStringComparer());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns the last status assigned during the loop, not a combined result for all
            // ceilings.
            return status;
        }

    }


}
