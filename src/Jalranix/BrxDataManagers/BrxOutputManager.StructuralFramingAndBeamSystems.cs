/*
 * Groups the building's structural framing and beam system records by level and type into output
 * trees for the building book, merging records that an item's quantity array treats as equal into
 * one stored entry with summed counts and gathered element ids. Both methods empty the passed
 * output array, then walk every record, skip null ones and ones whose flag reads true, find or
 * create the nodes for the record, and add it to the item's quantity array. The add result picks
 * the path: on kOk the record itself becomes the stored entry and its extra data is reset,
 * otherwise the equal entry already stored receives the totals. Layer or subcomponent extra data
 * is then built or accumulated by position against the stored entry's children.
 */
using System;
using Microsoft.Win32;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
    {
        /// <summary>
        /// Builds a three-level tree of level, then family, then type, with framing records stored
        /// under each type node. The returned status is the last one assigned in the loop, so an
        /// empty framing list yields kOk, while a filled one can report the result of a lookup or
        /// field read rather than an overall outcome.
        /// </summary>
        public ResultStatus computeStructuralFramingOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray structuralFramingDataArr)
        {
            ResultStatus status = ResultStatus.kOk;

            // A missing framing list or output array returns kNotSet before removeAll runs, so the
            // caller's earlier contents stay as they were.
            if ((typeData.BuildingData.StructuralFramings == null))
                return ResultStatus.kNotSet;

            if ((structuralFramingDataArr == null))
                return ResultStatus.kNotSet;

            // mgr supplies the text shown in place of the level, family and type names when a
            // framing's element no longer resolves; a null manager also returns before the output
            // array is cleared.
            BrxResourceManager mgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager cmgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if ((mgr == null))
                return ResultStatus.kNotSet;

            if ((cmgr == null))
                return ResultStatus.kNotSet;

            BrxOutputLevelData outputLevelData;
            BrxOutputItemData familyItemData, typeItemData;

            BrxIntArray hostIds = null, ids = null;

            int index = 0, index2 = 0;

            string groupBy = null;
            string elementType = null;
            string builtinParameters = null;
            BrxQuantityDataArray qtyAry = null;
            BrxQuantityDataArray qtyAry2 = null;

            BrxStructuralFramingLayerData layerData, layerData2;

            // Clearing means each call rebuilds the tree from nothing; without it, repeated calls
            // would keep adding counts and ids onto nodes from the previous run.
            structuralFramingDataArr.removeAll();

            bool isDeleted = false;

            for (index = 0; index < typeData.BuildingData.StructuralFramings.size(); ++index)
            {
                // getFieldValue fills these by ref, so resetting them per framing keeps arrays
                // from the previous framing from being read for this one.
                qtyAry = null;
                qtyAry2 = null;
                hostIds = null;
                ids = null;

                BrxStructuralFramingData aBeamData = typeData.BuildingData.StructuralFramings.getAt(index) as BrxStructuralFramingData;

                if (aBeamData == null) continue;

                // Field 2 is read into isDeleted, and a true value leaves the framing out of the
                // output entirely.
                status = aBeamData.getFieldValue(2, ref isDeleted);
                if (isDeleted) continue;

                // When the element cannot be resolved, all three grouping keys take the same
                // localized text, so every such framing lands in one shared level, family and type
                // node.
                Element element = aBeamData.ElementId.getElement();
                Element aType = null;
                if (element != null)
                {
                    groupBy = BrxUtil.getLevelAsString(element);

                    aType = BrxElementId.getElement(element.GetTypeId());

                    if (aType != null)
                        elementType = aType.Name;

                    builtinParameters = aBeamData.getFamily();
                }
                else
                {
                    groupBy = mgr.getString("FieldValue_DeletedElement");
                    elementType = mgr.getString("FieldValue_DeletedElement");
                    builtinParameters = mgr.getString("FieldValue_DeletedElement");
                }

                // level
                if (structuralFramingDataArr.find(groupBy, ref index2))
                {
                    outputLevelData = structuralFramingDataArr.getAt(index2) as BrxOutputLevelData;
                }
                else
                {
                    // A level not yet present gets a new node keyed by groupBy, so later framings
                    // on the same level find it through the lookup above.
                    outputLevelData = new BrxOutputLevelData(groupBy);
                    structuralFramingDataArr.add(outputLevelData);
                }

                // Without a level node and its item array there is nowhere to attach the framing,
                // so it is dropped.
                if (outputLevelData == null || outputLevelData.Items == null) continue;

                // family
                if (outputLevelData.Items.find(builtinParameters, ref index2))
                {
                    familyItemData = outputLevelData.Items.getAt(index2) as BrxOutputItemData;
                }
                else
                {
                    string emptyStr = string.Empty;
                    // Family nodes carry only the family name; their description fields stay empty
                    // because descriptions belong to type nodes.
                    familyItemData = new BrxOutputItemData(builtinParameters, emptyStr, emptyStr);
                    outputLevelData.Items.add(familyItemData);
                }

                // type
                if (familyItemData.QuantityDataArray.find(elementType, ref index2))
                {
                    // Type nodes sit in the family node's QuantityDataArray, so at this level that
                    // array holds output items rather than framing records.
                    typeItemData = familyItemData.QuantityDataArray.getAt(index2) as BrxOutputItemData;
                }
                else
                {
                    string description;
                    Parameter param;

                    // The description comes from the type's ALL_MODEL_DESCRIPTION parameter, or
                    // "---" when the type or parameter is missing. It is read only when the type
                    // node is created, so later framings of the same type leave it unchanged.
                    if (aType != null)
                    {
                        param = aType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                        if (param != null)
                            description = param.AsString();
                        else
                            description = "---";
                    }
                    else
                        description = "---";

                    typeItemData = new BrxOutputItemData(elementType, description, "");
                    familyItemData.QuantityDataArray.add(typeItemData);
                }

                // A kOk result means the framing was stored as its own entry. Any other result is
                // taken to mean an equal entry already exists at index2, and this framing is
                // merged into that entry instead of being stored.
                status = typeItemData.QuantityDataArray.add(aBeamData, ref index2);

                BrxStructuralFramingData aData;
                bool isNewItem = false;
                BrxOutputExtraData extraData;

                if (status != ResultStatus.kOk)
                {
                    // aData is the stored entry that receives this framing's totals; the current
                    // framing object is not kept in the tree.
                    aData = typeItemData.QuantityDataArray.getAt(index2) as BrxStructuralFramingData;

                    isNewItem = false;
                    extraData = aData.ExtraData as BrxOutputExtraData;
                }
                else
                {
                    aData = null;

                    isNewItem = true;
                    extraData = aBeamData.ExtraData as BrxOutputExtraData;
                }

                // Extra data is attached to whichever object the tree keeps, so a group's totals
                // live on its first framing.
                if (extraData == null)
                {
                    extraData = new BrxOutputExtraData();
                    if (isNewItem)
                        aBeamData.ExtraData = extraData;
                    else
                        aData.ExtraData = extraData;

                    if (extraData == null)
                        continue;
                }

                // A stored record may already carry extra data from an earlier call, so a new
                // entry starts from reset totals before counting itself.
                if (isNewItem)
                {
                    extraData.reset();
                }

                // Example: two framings on "Level 1" with the same family and type that the array
                // treats as equal. The first is added with kOk and ends with Count 1; the second
                // gets a non-kOk status pointing at the first, whose Count becomes 2.
                extraData.Count++;

                // Field 13 supplies host ids and field 12 the framing's own ids. A new entry
                // replaces its lists with them, while a merged framing appends to the lists
                // already gathered for the group.
                aBeamData.getFieldValue(13, ref hostIds);
                aBeamData.getFieldValue(12, ref ids);

                if (isNewItem)
                {
                    if ((hostIds != null))
                    {
                        extraData.HostIDs.Clear();
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                    else
                        extraData.HostIDs.Clear();

                    if ((ids != null))
                    {
                        extraData.IDs.Clear();
                        extraData.IDs.addRange(ids, true);
                    }
                    else
                        extraData.IDs.Clear();

                    // Strings is emptied only for a new entry, so the marks of every merged
                    // framing collect in one sorted list on the stored entry.
                    extraData.Strings.clear();
                }
                else
                {
                    if ((hostIds != null))
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                    else
                        extraData.HostIDs.Clear();

                    if ((ids != null))
                    {
                        extraData.IDs.addRange(ids, true);
                    }
                    else
                        extraData.IDs.Clear();

                }

                string mark = null, phaseName;

                // Field 0 is read as the mark. It is inserted in sorted order, paired with the
                // element's quantity id when one is found, or with null otherwise.
                aBeamData.getFieldValue(0, ref mark);
                BrxBbiQuantityIdData QintityIdData = null;
                // This lookup overwrites status, and both insert branches below test it, so a
                // failed lookup pairs the mark with null and records no phase string.
                status = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(aBeamData.ElementId.ElementId, ref QintityIdData);
                // for assembly
                if (status == ResultStatus.kOk && QintityIdData != null)
                    extraData.Strings.insertSorted(mark, QintityIdData.Id, BrxStringArray.getStringComparer());
                else
                    extraData.Strings.insertSorted(mark, null, BrxStringArray.getStringComparer());
                // The phase string defaults to a single space and is taken from the instance
                // comments parameter only when that parameter has a value.
                phaseName = " ";
                if ((element != null))
                {
                    Parameter param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                    if ((param != null) && param.HasValue)
                    {
                        phaseName = param.AsString();
                    }
                }
                // for assembly
                if (status == ResultStatus.kOk && QintityIdData != null)
                    extraData.ExtraStrings.insertSorted(phaseName, QintityIdData.Id, BrxStringArray.getStringComparer());


                // Field 3 holds the framing's layer records. For a merge, the stored entry's
                // layers are read as well and paired by position; if the stored entry has no layer
                // array, this framing's layer totals are skipped.
                status = aBeamData.getFieldValue(3, ref qtyAry);

                if ((qtyAry != null))
                {
                    if ((aData != null))
                    {
                        status = aData.getFieldValue(3, ref qtyAry2);
                        if ((qtyAry2 == null))
                            continue;
                    }
                    else
                        qtyAry2 = null;

                    for (int childIndex = 0; childIndex < qtyAry.size(); ++childIndex)
                    {
                        layerData = qtyAry.getAt(childIndex) as BrxStructuralFramingLayerData;

                        if ((layerData != null))
                        {
                            // When the stored entry has fewer layers than this framing, layerData2
                            // stays null, and the merge branch falls back to this layer's own
                            // extra data.
                            if ((qtyAry2 != null) && (qtyAry2.size() > childIndex))
                            {
                                layerData2 = qtyAry2.getAt(childIndex) as BrxStructuralFramingLayerData;

                                if ((layerData2 == null))
                                    continue;
                            }
                            else
                                layerData2 = null;

                            // Each layer of a new entry gets a fresh extra data object counted
                            // from layer field 5 and holding the framing's field 12 ids. Example:
                            // field 5 reads 3 on the first framing's layer, giving Count 3; a
                            // merged framing whose matching layer reads 2 raises the stored
                            // layer's Count to 5.
                            if (isNewItem)
                            {
                                // Reusing extraData here replaces the framing-level reference,
                                // which is no longer needed once the framing totals above are
                                // done.
                                extraData = new BrxOutputExtraData();
                                aBeamData.getFieldValue(12, ref ids);

                                int count = 0;
                                status = layerData.getFieldValue(5, ref count);
                                extraData.Count = count;
                                if ((ids != null))
                                {
                                    extraData.IDs.Clear();
                                    extraData.IDs.addRange(ids, true);
                                }
                                else
                                    extraData.IDs.Clear();

                                layerData.ExtraData = extraData;
                            }
                            else
                            {
                                // On a merge, the stored entry's layer at the same position takes
                                // the totals, and a layer without extra data is skipped.
                                if ((layerData2 != null))
                                    extraData = layerData2.ExtraData as BrxOutputExtraData;
                                else
                                    extraData = layerData.ExtraData as BrxOutputExtraData;

                                if (extraData == null)
                                    continue;

                                aBeamData.getFieldValue(12, ref ids);

                                int count = 0;
                                status = layerData.getFieldValue(5, ref count);
                                extraData.Count += count;
                                if ((ids != null))
                                {
                                    extraData.IDs.addRange(ids, true);
                                }
                                else
                                    extraData.IDs.Clear();
                            }
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Builds a two-level tree of level, then beam system type, with the systems stored
        /// directly in each type node. Here typeData and BuildingData are also checked, and the
        /// output array is cleared before the resource managers are fetched, so a null manager
        /// returns kNotSet with the array already empty.
        /// </summary>
        public ResultStatus computeBeamSystemOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray beamSystemDataArr)
        {
            if ((typeData == null))
                return ResultStatus.kNotSet;
            
            if ((typeData.BuildingData == null))
                return ResultStatus.kNotSet;

            if ((typeData.BuildingData.BeamSystems == null))
                return ResultStatus.kNotSet;

            if ((beamSystemDataArr == null))
                return ResultStatus.kNotSet;

            beamSystemDataArr.removeAll();

            ResultStatus status = ResultStatus.kOk;

            BrxResourceManager mgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager cmgr = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);

            if ((mgr == null))
                return ResultStatus.kNotSet;

            if ((cmgr == null))
                return ResultStatus.kNotSet;


            // index receives the find and add results here, while index2 drives the loop over the
            // beam systems.
            int index = 0, index2 = 0;

            string levelStr = null;
            string name_str = null;

            BrxIntArray ids = null, ids2 = null;

            BrxOutputLevelData outputLevelData;
            BrxOutputItemData outputItemData;

            BrxQuantityDataArray qtyAry = null, qtyAry2 = null;

            BrxQuantityDataArray beamSystems = typeData.BuildingData.BeamSystems;

            bool isDeleted = false;
            for (index2 = 0; index2 < beamSystems.size(); ++index2)
            {
                qtyAry = null;
                qtyAry2 = null;
                ids = null;
                ids2 = null;

                BrxBeamSystemData aBeamSystemData = beamSystems.getAt(index2) as BrxBeamSystemData;

                if (aBeamSystemData == null) continue;

                // Field 6 is read into isDeleted; a true value leaves the system out.
                status = aBeamSystemData.getFieldValue(6, ref isDeleted);
                if (isDeleted) continue;

                Element element = aBeamSystemData.ElementId.getElement();

                // region, level
                if ((element != null))
                {
                    levelStr = BrxUtil.getLevelAsString(element);
                }
                else
                {
                    levelStr = mgr.getString("FieldValue_DeletedElement");
                }

                if (beamSystemDataArr.find(levelStr, ref index))
                {
                    outputLevelData = beamSystemDataArr.getAt(index) as BrxOutputLevelData;
                }
                else
                {
                    outputLevelData = new BrxOutputLevelData(levelStr);
                    beamSystemDataArr.add(outputLevelData);
                }


                // Type
                if (outputLevelData != null && outputLevelData.Items != null)
                {
                    if ((element != null))
                    {
                        // The type name is the key of the item node; an unresolved element uses
                        // the same localized text as its level.
                        Element aType = BrxElementId.getElement(element.GetTypeId());
                        if (aType != null)
                            name_str = aType.Name;
                    }
                    else
                    {
                        name_str = mgr.getString("FieldValue_DeletedElement");
                    }

                    if (outputLevelData.Items.find(name_str, ref index))
                    {
                        outputItemData = outputLevelData.Items.getAt(index) as BrxOutputItemData;
                    }
                    else
                    {
                        string param=string.Empty;
                        outputItemData = new BrxOutputItemData(name_str, param, param);
                        outputLevelData.Items.add(outputItemData);
                    }

                    // As with framings, kOk stores the system as a new entry, and any other status
                    // makes the entry already stored at index absorb it.
                    status = outputItemData.QuantityDataArray.add(aBeamSystemData, ref index);

                    BrxBeamSystemData aData;
                    bool isNewItem = false;
                    BrxOutputExtraData extraData;

                    if (status != ResultStatus.kOk)
                    {
                        aData = outputItemData.QuantityDataArray.getAt(index) as BrxBeamSystemData;

                        isNewItem = false;
                        extraData = aData.ExtraData as BrxOutputExtraData;
                    }
                    else
                    {
                        aData = null;

                        isNewItem = true;
                        extraData = aBeamSystemData.ExtraData as BrxOutputExtraData;
                    }

                    if (extraData == null)
                    {
                        extraData = new BrxOutputExtraData();
                        if (isNewItem)
                            aBeamSystemData.ExtraData = extraData;
                        else
                            aData.ExtraData = extraData;

                        if (extraData == null)
                            continue;
                    }

                    if (isNewItem)
                    {
                        extraData.reset();
                    }

                    extraData.Count++;

                    // Ids (aBeamSystemData)
                    aBeamSystemData.getFieldValue(7, ref ids);
                    // Field 7 fills IDs and field 8 fills HostIDs at system level, replacing the
                    // lists for a new entry and appending for a merged one.
                    aBeamSystemData.getFieldValue(8, ref ids2);

                    if (isNewItem)
                    {
                        if ((ids != null))
                        {
                            extraData.IDs.Clear();
                            extraData.IDs.addRange(ids, true);
                        }
                        else
                            extraData.IDs.Clear();

                        if ((ids2 != null))
                        {
                            extraData.HostIDs.Clear();
                            extraData.HostIDs.addRange(ids2, true);
                        }
                        else
                            extraData.HostIDs.Clear();

                        // Both string lists are emptied for a new entry, so marks and phase
                        // strings collect across every system merged into it.
                        extraData.Strings.clear();
                        extraData.ExtraStrings.clear();
                    }
                    else
                    {
                        if ((ids != null))
                        {
                            extraData.IDs.addRange(ids, true);
                        }
                        else
                            extraData.IDs.Clear();

                        if ((ids2 != null))
                        {
                            extraData.HostIDs.addRange(ids2, true);
                        }
                        else
                            extraData.HostIDs.Clear();
                    }

                    // From here ids2 refers to the list read from field 7, and that is what the
                    // part loop appends to every part's HostIDs; the field 8 list reaches only the
                    // system-level HostIDs.
                    ids2 = ids;

                    // Mark, PhaseName
                    string mark = null, phaseName;
                    aBeamSystemData.getFieldValue(0, ref mark);
                    BrxBbiQuantityIdData QintityIdData = null;
                    // This lookup overwrites status, so a failed lookup pairs the mark with null
                    // and records no phase string.
                    status = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(aBeamSystemData.ElementId.ElementId, ref QintityIdData);
                    // for assembly
                    if (status == ResultStatus.kOk && QintityIdData != null)
                        extraData.Strings.insertSorted(mark, QintityIdData.Id, BrxStringArray.getStringComparer());
                    else
                        extraData.Strings.insertSorted(mark, null, BrxStringArray.getStringComparer());
                    phaseName = " ";
                    if ((element != null))
                    {
                        Parameter param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if ((param != null) && param.HasValue)
                        {
                            phaseName = param.AsString();
                        }
                    }
                    // for assembly
                    if (status == ResultStatus.kOk && QintityIdData != null)
                        extraData.ExtraStrings.insertSorted(phaseName, QintityIdData.Id, BrxStringArray.getStringComparer());


                    // Compute
                    status = aBeamSystemData.getFieldValue(1, ref qtyAry);

                    // Field 1 holds the system's subcomponent records. For a merge, the stored
                    // entry's parts are read too and paired by position; a stored entry without a
                    // part array skips this system's part totals.
                    if ((qtyAry != null))
                    {
                        if ((aData != null))
                        {
                            status = aData.getFieldValue(1, ref qtyAry2);
                            if ((qtyAry2 == null))
                                continue;
                        }
                        else
                            qtyAry2 = null;

                        for (int childIndex = 0; childIndex < qtyAry.size(); ++childIndex)
                        {
                            BrxSubcomponentData partData = qtyAry.getAt(childIndex) as BrxSubcomponentData;

                            if (partData != null)
                            {
                                BrxSubcomponentData partData2;

                                // When the stored entry has fewer parts, partData2 stays null and
                                // the part's own extra data is used.
                                if ((qtyAry2 != null) && (qtyAry2.size() > childIndex))
                                {
                                    partData2 = qtyAry2.getAt(childIndex) as BrxSubcomponentData;

                                    if (partData2 == null) continue;
                                }
                                else
                                {
                                    partData2 = null;
                                }

                                // Totals go to the stored entry's matching part when there is one,
                                // so merged systems accumulate onto the first system's parts.
                                if (partData2 == null) {
                                    extraData = partData.ExtraData as BrxOutputExtraData;
                                }
                                else {
                                    extraData = partData2.ExtraData as BrxOutputExtraData;
                                }

                                if (extraData == null)
                                {
                                    extraData = new BrxOutputExtraData();
                                    if (partData2 != null)
                                        partData2.ExtraData = extraData;
                                    else
                                        partData.ExtraData = extraData;
                                    if (extraData == null)
                                        continue;
                                }

                                // Part extra data of a new entry is reset in place rather than
                                // replaced, so parts start from zero totals.
                                if (isNewItem)
                                {
                                    extraData.reset();
                                }

                                // The part's count is the number of ids read from its field 1.
                                // Example: a part with 4 ids on the first system gives Count 4;
                                // the matching part of a merged system with 2 ids raises it to 6.
                                status = partData.getFieldValue(1, ref ids);
                                if ((ids != null))
                                {
                                    extraData.Count = ids.Count + extraData.Count;
                                    extraData.IDs.addRange(ids, true);
                                }
                                else if (isNewItem)
                                {
                                    // A part without ids on the first system of a group starts at
                                    // zero. Later systems add nothing for such a part.
                                    extraData.Count = 0;
                                    extraData.IDs.Clear();
                                }

                                if ((ids2 != null))
                                {
                                    extraData.HostIDs.addRange(ids2, true);
                                }
                                else
                                    extraData.HostIDs.Clear();

                            }
                        }
                    }

                }
            }

            // As in the framing method, this is the last status assigned, and an empty beam system
            // list returns kOk.
            return status;
        }
    }
}
