/*
 * Builds the grouped output tables for foundation slabs and isolated foundations from the building
 * data held in a calculation type. Each method empties the output array and walks its foundation
 * list. It places every foundation under a level entry, then an item, then a sub-item, and adds
 * the foundation data to that sub-item's quantity array. When that add reports a non-kOk status,
 * the entry already stored at the returned index becomes the representative, and the new
 * foundation's counts, ids and names are merged into that entry's ExtraData. Nested layer, subarea
 * and subcomponent data are matched to the representative's by index and handled the same way.
 * ExtraData lives on the building data objects themselves, so it persists from one call to the
 * next.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
    {
        /// <summary>
        /// Groups foundation slabs by level, then by type name, then by structural-usage text, and
        /// fills the ExtraData of each group representative and of its layer subareas. The caller's
        /// array is only changed once the inputs and both resource managers have been checked. With
        /// an empty slab list the result is kOk. Otherwise the result is whatever status the last
        /// assigned call produced, so kOk at the end does not mean every slab was listed.
        /// </summary>
        public ResultStatus computeStructuralFoundationSlabOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
        {
            ResultStatus retStatus = ResultStatus.kNullReference;

            if (typeData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData.FoundationSlabs == null)
                return ResultStatus.kInvalidInput;
            if (elemDataArr == null)
                return ResultStatus.kInvalidInput;

            retStatus = ResultStatus.kOk;
            BrxFoundationSlabLayerSubareaData layersubareadata_r = null;
            BrxFoundationSlabLayerSubareaData layersubareadata = null;
            BrxFoundationSlabLayerData layerData = null;
            BrxFoundationSlabLayerData layerData_r = null;
            Element elem = null;
            Element elementtype = null;
            BrxOutputLevelData levelData = null;
            BrxFoundationSlabData foundationSlab = null;
            BrxFoundationSlabData foundationSlab_r = null;
            BrxOutputItemData outputItemData_l = null;
            BrxOutputItemData outputItemData_t = null;
            BrxOutputExtraData extraData = null;
            BrxQuantityDataArray pFoundationSlabSubAreaArr = null;
            BrxQuantityDataArray pFoundationSlabSubArea_rArr = null;
            BrxIntArray pIDsArray_r = null;
            BrxQuantityDataArray pFoundationSlabLayerSubareaArray = null;
            BrxQuantityDataArray pFoundationSlabLayerSubarea_rArray = null;
            BrxIntArray pIDsArray = null;
            BrxIntArray pHostIDsArray = null;
            string sValue = null;
            string levelString = null;
            string structureUsage = null;
            string layerFunction = null;

            // Both managers must exist; if either is missing the method returns before removeAll,
            // so the caller's array keeps its old contents.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            BrxResourceManager resourceManagerWpf = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);

            if (resourceManager == null)
                return ResultStatus.kInvalidInput;
            if (resourceManagerWpf == null)
                return ResultStatus.kInvalidInput;

            // Clear the array
            elemDataArr.removeAll();

            // boolValue has two roles: first it receives the slab's partially-outside-level flag,
            // and later in the same pass it marks whether the slab became a new entry (true) or
            // was merged into an existing one (false).
            bool boolValue = false;
            // Traverse the slab elements
            for (int i = 0; i < typeData.BuildingData.FoundationSlabs.size(); i++)
            {
                // Entries that are not foundation slab data give null from the cast and are passed
                // over.
                foundationSlab = typeData.BuildingData.FoundationSlabs.getAt(i) as BrxFoundationSlabData;
                if (foundationSlab == null)
                    continue;

                // Slabs that lie partly outside their level are skipped entirely and appear in no
                // group. A slab whose data holds no such flag is listed (the failed read leaves
                // boolValue as the previous slab set it).
                retStatus = foundationSlab.getFieldValue((int)BrxFoundationSlabData.EFields.kPartialyOutsideLevel, ref boolValue);
                if (retStatus == ResultStatus.kOk && boolValue == true)
                    continue;

                // A slab whose model element no longer resolves uses the deleted-element resource
                // string as both its level and its type name. All such slabs therefore collect
                // under one level and one item.
                elem = foundationSlab.ElementId.getElement();
                int tempInt = -1;
                if (elem != null)
                {
                    levelString = BrxUtil.getLevelAsString(elem);
                    // Get the element Type
                    elementtype = BrxElementId.getElement(elem.GetTypeId());
                    if (elementtype != null)
                        sValue = elementtype.Name;
                }
                else
                {
                    levelString = resourceManager.getString("FieldValue_DeletedElement");
                    sValue = resourceManager.getString("FieldValue_DeletedElement");
                }

                // Find the element level
                if (elemDataArr.find(levelString, ref tempInt))
                    levelData = elemDataArr.getAt(tempInt) as BrxOutputLevelData;
                else
                {
                    levelData = new BrxOutputLevelData(levelString);
                    elemDataArr.add(levelData);
                }

                // If the level entry found by name is not level data, or has no item list, the
                // slab is dropped without a record.
                if (levelData != null && levelData.Items != null)
                {
                    // Add the item to list
                    if (levelData.Items.find(sValue, ref tempInt))
                        outputItemData_l = levelData.Items.getAt(tempInt) as BrxOutputItemData;
                    else
                    {
                        // An item is created only the first time a type name appears on a level,
                        // so its description and usage come from the first slab of that type.
                        // levelString is reused here to hold the description and no longer holds
                        // the level after this point.
                        if (elementtype != null)
                        {
                            // The type's function parameter is read as an integer and handed over
                            // as a WallFunction value for conversion to text. A missing or empty
                            // parameter gives an empty usage.
                            var funcParamter = elementtype.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                            if (funcParamter != null)
                            {
                                if (funcParamter.HasValue)
                                    BrxUtil.convertWallFunctionToString((WallFunction)funcParamter.AsInteger(), ref structureUsage);
                                else
                                    structureUsage = string.Empty;
                            }
                            else
                                structureUsage = string.Empty;

                            // The type's description parameter becomes the item's second column,
                            // and "---" is used when the parameter or the type is absent.
                            var materialParameter = elementtype.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                            if (materialParameter != null)
                                levelString = materialParameter.AsString();
                            else
                                levelString = "---";
                        }
                        else
                        {
                            levelString = "---";
                            structureUsage = string.Empty;
                        }
                        outputItemData_l = new BrxOutputItemData(sValue, levelString, structureUsage);
                        levelData.Items.add(outputItemData_l);
                    }

                    // The third grouping key is the floor's structural flag converted to text. Any
                    // element that is not a Floor, including a deleted one, is grouped under
                    // "---".
                    if (elem is Floor floor)
                    {
                        var slabStructuralUsageParameter = floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                        if (slabStructuralUsageParameter != null)
                        {
                            BrxUtil.convertSlabStructuralToString(slabStructuralUsageParameter.AsInteger(), ref layerFunction);
                        }
                    }
                    else
                        layerFunction = "---";

                    // Add the element to item
                    if (outputItemData_l.QuantityDataArray.find(layerFunction, ref tempInt))
                        outputItemData_t = outputItemData_l.QuantityDataArray.getAt(tempInt) as BrxOutputItemData;
                    else
                    {
                        outputItemData_t = new BrxOutputItemData(layerFunction);
                        outputItemData_l.QuantityDataArray.add(outputItemData_t);
                    }
                    // A non-kOk result is taken to mean an equal entry already exists at tempInt.
                    // That entry then becomes the representative that collects this slab's data,
                    // and the slab itself is not stored again.
                    retStatus = outputItemData_t.QuantityDataArray.add(foundationSlab, ref tempInt);

                    // Update the extra item data
                    if (retStatus != ResultStatus.kOk)
                    {
                        // Merge case: the data is written into the representative's ExtraData, not
                        // into this slab's.
                        foundationSlab_r = outputItemData_t.QuantityDataArray.getAt(tempInt) as BrxFoundationSlabData;
                        boolValue = false;
                        extraData = foundationSlab_r.ExtraData as BrxOutputExtraData;

                    }
                    else
                    {
                        // New-entry case: the slab is its own representative, so there is nothing
                        // to match its nested layers against.
                        foundationSlab_r = null;
                        boolValue = true;
                        extraData = foundationSlab.ExtraData as BrxOutputExtraData;
                    }
                    // The new ExtraData is attached to whichever object owns the group, so later
                    // slabs that merge into it find and extend it.
                    if (extraData == null)
                    {
                        extraData = new BrxOutputExtraData();
                        if (boolValue)
                            foundationSlab.ExtraData = extraData;
                        else
                            foundationSlab_r.ExtraData = extraData;

                        if (extraData == null)
                            continue;
                    }
                    // Only a new entry is reset. Its ExtraData may still hold values from an
                    // earlier run over the same slab objects, while a merge must keep what the
                    // representative has gathered so far.
                    if (boolValue)
                        extraData.reset();
                    // Count grows by one for every slab that lands on this entry. For example,
                    // three matching slabs add 3 to the representative's count after its reset.
                    extraData.Count++;
                    foundationSlab.getFieldValue((int)BrxFoundationSlabData.EFields.kHostQuantityId, ref pHostIDsArray);
                    foundationSlab.getFieldValue((int)BrxFoundationSlabData.EFields.kQuantityId, ref pIDsArray);
                    if (boolValue)
                    {
                        if (pHostIDsArray != null)
                        {
                            // For a new entry the id lists are replaced by this slab's lists, or
                            // emptied when a list is missing.
                            extraData.HostIDs.Clear();
                            extraData.HostIDs.addRange(pHostIDsArray, true);
                        }
                        else
                            extraData.HostIDs.Clear();

                        if (pIDsArray != null)
                        {
                            extraData.IDs.Clear();
                            extraData.IDs.addRange(pIDsArray, true);
                        }
                        else
                            extraData.IDs.Clear();

                        // Strings is emptied only for a new entry; on a merge this slab's name is
                        // added to the names already listed.
                        extraData.Strings.clear();
                    }
                    else
                    {
                        // On a merge, a missing id list leaves the ids gathered so far for that
                        // entry as they are.
                        if (pHostIDsArray != null)
                            extraData.HostIDs.addRange(pHostIDsArray, true);

                        if (pIDsArray != null)
                            extraData.IDs.addRange(pIDsArray, true);
                    }

                    // sValue is reused here to hold the slab's own name, which is listed under its
                    // quantity id.
                    foundationSlab.getFieldValue((int)BrxFoundationSlabData.EFields.kName, ref sValue);

                    // Get quantity id
                    BrxBbiQuantityIdData pQuantityIdData = null;
                    // The status from this lookup is checked again after the comment is read.
                    // Nothing between the two reassigns retStatus, so both checks refer to this
                    // same lookup.
                    retStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(foundationSlab.ElementId.ElementId, ref pQuantityIdData);
                    if (retStatus == ResultStatus.kOk && pQuantityIdData != null)
                        extraData.Strings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());
                    else
                        extraData.Strings.insertSorted(sValue, null, BrxStringArray.getStringComparer());

                    // A single space is the comment used when the element is deleted or has no
                    // comment value.
                    sValue = " ";

                    if (elem != null)
                    {
                        var constructionType = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (constructionType != null && constructionType.HasValue)
                            sValue = constructionType.AsString();
                    }

                    if (retStatus == ResultStatus.kOk && pQuantityIdData != null)
                        extraData.ExtraStrings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());

                    // A slab without a layer array adds only its top-level data and goes on to the
                    // next slab.
                    retStatus = foundationSlab.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref pFoundationSlabSubAreaArr);
                    if (pFoundationSlabSubAreaArr == null)
                        continue;

                    BrxOutputExtraData pExtraData = null;

                    // On a merge the representative's layers are needed for matching. If it has
                    // none, this slab's layers are skipped entirely.
                    if (foundationSlab_r != null)
                    {
                        retStatus = foundationSlab_r.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref pFoundationSlabSubArea_rArr);
                        if (pFoundationSlabSubArea_rArr == null)
                            continue;
                    }
                    else
                    {
                        pFoundationSlabSubArea_rArr = null;
                    }

                    // Traverse the slab layers
                    for (int j = 0; j < pFoundationSlabSubAreaArr.size(); j++)
                    {
                        layerData = pFoundationSlabSubAreaArr.getAt(j) as BrxFoundationSlabLayerData;
                        if (layerData == null)
                            continue;

                        // Layers are paired by position. When the representative has fewer layers
                        // than this slab, the extra layers have no partner and are handled with
                        // this slab's own subarea data.
                        if (pFoundationSlabSubArea_rArr != null && pFoundationSlabSubArea_rArr.size() > j)
                        {
                            layerData_r = pFoundationSlabSubArea_rArr.getAt(j) as BrxFoundationSlabLayerData;
                            if (layerData_r == null)
                                continue;
                        }
                        else
                        {
                            layerData_r = null;
                        }

                        // A layer without a subarea array is skipped. Likewise, on a merge, a
                        // partner layer without one causes the whole layer to be skipped.
                        retStatus = layerData.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref pFoundationSlabLayerSubareaArray);
                        if (pFoundationSlabLayerSubareaArray == null)
                            continue;

                        if (layerData_r != null)
                        {
                            retStatus = layerData_r.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref pFoundationSlabLayerSubarea_rArray);
                            if (pFoundationSlabLayerSubarea_rArray == null)
                                continue;
                        }
                        else
                        {
                            pFoundationSlabLayerSubarea_rArray = null;
                        }

                        // Traverse the layer subareas
                        for (int k = 0; k < pFoundationSlabLayerSubareaArray.size(); k++)
                        {
                            layersubareadata = pFoundationSlabLayerSubareaArray.getAt(k) as BrxFoundationSlabLayerSubareaData;
                            if (layersubareadata == null)
                                continue;

                            // Subareas are paired by index in the same way as layers, and a
                            // non-subarea entry in the partner array skips that subarea.
                            if (pFoundationSlabLayerSubarea_rArray != null && pFoundationSlabLayerSubarea_rArray.size() > k)
                            {
                                layersubareadata_r = pFoundationSlabLayerSubarea_rArray.getAt(k) as BrxFoundationSlabLayerSubareaData;
                                if (layersubareadata_r == null)
                                    continue;
                            }
                            else
                            {
                                layersubareadata_r = null;
                            }

                            // For a new slab each subarea gets fresh ExtraData whose Count equals
                            // its number of quantity ids. For example, 4 ids give Count 4 and an
                            // IDs list of those 4.
                            if (boolValue)
                            {
                                pExtraData = new BrxOutputExtraData();
                                layersubareadata.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityId, ref pIDsArray_r);
                                if (pIDsArray_r != null)
                                {
                                    pExtraData.Count = pIDsArray_r.Count;
                                    pExtraData.IDs.Clear();
                                    pExtraData.IDs.addRange(pIDsArray_r, true);
                                }
                                else
                                {
                                    pExtraData.Count = 0;
                                    pExtraData.IDs.Clear();
                                }
                                layersubareadata.ExtraData = pExtraData;
                            }
                            else
                            {
                                // On a merge the counts go into the partner subarea's ExtraData. A
                                // subarea beyond the partner's range falls back to its own
                                // ExtraData, which stays null unless set by an earlier run.
                                if (layersubareadata_r != null)
                                {
                                    pExtraData = layersubareadata_r.ExtraData as BrxOutputExtraData;
                                }
                                else
                                {
                                    pExtraData = layersubareadata.ExtraData as BrxOutputExtraData;
                                }
                                // With no ExtraData to merge into, the subarea contributes
                                // nothing, including no strings.
                                if (pExtraData == null)
                                    continue;

                                layersubareadata.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityId, ref pIDsArray_r);
                                // A merged subarea without an id list leaves the accumulated
                                // count and ids as they are.
                                if (pIDsArray_r != null)
                                {
                                    // Counts add up across merged slabs. For example, a partner
                                    // subarea at Count 4 plus a subarea holding 3 ids gives 7.
                                    pExtraData.Count = pIDsArray_r.Count + pExtraData.Count;
                                    pExtraData.IDs.addRange(pIDsArray_r, true);
                                }
                            }

                            // User-defined subareas (added by hand) have no model elements and get
                            // a single "---" entry. Other subareas list each element's comment
                            // under its quantity id.
                            int typeValue = 0;
                            // typeValue starts at 0, and retStatus is overwritten here, so the
                            // final return value can come from this read.
                            retStatus = layersubareadata.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, ref typeValue);
                            if (typeValue == (int)QuantityType.eUserDefined)
                            {
                                // The -1 id marks that entry as having no quantity id.
                                pExtraData.Strings.insertSorted("---", -1, BrxStringArray.getStringComparer());
                            }
                            else
                            {
                                // The outer elem variable is reused here. Elements that are
                                // deleted or have no quantity id data are left out of the list.
                                for (int l = 0; l < layersubareadata.ElementIds.Size; l++)
                                {
                                    elem = layersubareadata.ElementIds.getElementAt(l);
                                    if (elem != null)
                                    {
                                        var paramerter = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (paramerter != null && paramerter.HasValue)
                                            sValue = paramerter.AsString();
                                        else
                                            sValue = " ";

                                        retStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elem.Id, ref pQuantityIdData);
                                        if (retStatus == ResultStatus.kOk && pQuantityIdData != null)
                                            pExtraData.Strings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retStatus;
        }

        /// <summary>
        /// Groups isolated foundations by level, then by family, then by type name, and fills
        /// ExtraData for each group representative and for its subcomponents. Unlike the slab
        /// method, the output array is emptied before the resource managers are checked, so a
        /// missing manager leaves the caller with an empty array. The result is kOk for an empty
        /// list, otherwise the status of the last assigned call.
        /// </summary>
        public ResultStatus computeStructuralFoundationIsolatedOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
        {
            ResultStatus retStatus = ResultStatus.kNullReference;

            if (typeData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData.IsolatedFoundations == null)
                return ResultStatus.kInvalidInput;
            if (elemDataArr == null)
                return ResultStatus.kInvalidInput;

            // Clearing happens here, before any resource check, so every return below this point
            // leaves the array empty or freshly filled.
            elemDataArr.removeAll();
            retStatus = ResultStatus.kOk;
            BrxQuantityDataArray pFoundationBaseArray = null;
            BrxQuantityDataArray pFoundationBase_rArray = null;
            BrxIntArray pIDsArray = null;
            BrxIntArray pHostIDsArray = null;
            string sValue = null;
            string sTmp = null;
            string levelString = null;
            BrxOutputLevelData levelData = null;
            BrxIsolatedFoundationData isolatedFoundation = null;
            BrxIsolatedFoundationData isolatedFoundation_r = null;
            BrxOutputItemData outputItemData_l = null;
            BrxOutputItemData outputItemData_t = null;
            BrxOutputExtraData extraData = null;

            BrxIsolatedFoundationSubcomponentData isolatedFoundationSubcomponent = null;
            BrxIsolatedFoundationSubcomponentData isolatedFoundationSubcomponent_r = null;
            Element elem = null;
            Element elementtype = null;

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            BrxResourceManager resourceManagerWpf = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (resourceManager == null)
                return ResultStatus.kInvalidInput;
            if (resourceManagerWpf == null)
                return ResultStatus.kInvalidInput;

            bool boolValue = false;
            // Traverse the isolated foundation elements
            for (int i = 0; i < typeData.BuildingData.IsolatedFoundations.size(); i++)
            {
                isolatedFoundation = typeData.BuildingData.IsolatedFoundations.getAt(i) as BrxIsolatedFoundationData;
                if (isolatedFoundation == null)
                    continue;

                // Foundations flagged as partly outside their level are left out of every group. A
                // failed read keeps boolValue from the previous foundation, whose pass ended with
                // it holding that foundation's new-entry state.
                retStatus = isolatedFoundation.getFieldValue((int)BrxIsolatedFoundationData.EFields.kPartialyOutsideLevel, ref boolValue);
                if (retStatus == ResultStatus.kOk && boolValue == true)
                    continue;

                elem = isolatedFoundation.ElementId.getElement();
                int tValue = -1;
                if (elem != null)
                {
                    levelString = BrxUtil.getLevelAsString(elem);
                }
                else
                {
                    // Deleted foundations all fall under the single deleted-element level.
                    levelString = resourceManager.getString("FieldValue_DeletedElement");
                }
                // Find the element level
                if (elemDataArr.find(levelString, ref tValue))
                    levelData = elemDataArr.getAt(tValue) as BrxOutputLevelData;
                else
                {
                    levelData = new BrxOutputLevelData(levelString);
                    elemDataArr.add(levelData);
                }

                if (levelData != null && levelData.Items != null)
                {

                    // The second grouping key is the family text from the foundation data, and the
                    // item's other two columns stay empty.
                    sValue = isolatedFoundation.getFamily();

                    // Add the item to list
                    if (levelData.Items.find(sValue, ref tValue))
                        outputItemData_l = levelData.Items.getAt(tValue) as BrxOutputItemData;
                    else
                    {
                        outputItemData_l = new BrxOutputItemData(sValue, string.Empty, string.Empty);
                        levelData.Items.add(outputItemData_l);
                    }

                    // The third grouping key is the element's type name. Deleted foundations use
                    // the deleted-element resource string instead.
                    if (elem != null)
                    {
                        elementtype = BrxElementId.getElement(elem.GetTypeId());
                        if (elementtype != null)
                            sValue = elementtype.Name;
                    }
                    else
                    {
                        sValue = resourceManager.getString("FieldValue_DeletedElement");
                    }
                    // Add the element to item
                    if (outputItemData_l.QuantityDataArray.find(sValue, ref tValue))
                        outputItemData_t = outputItemData_l.QuantityDataArray.getAt(tValue) as BrxOutputItemData;
                    else
                    {
                        // A sub-item is created once per type name within a family, and its
                        // description is taken from the first matching foundation's type. "---" is
                        // used when there is no type.
                        if (elementtype != null)
                        {
                            var materialParameter = elementtype.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                            if (materialParameter != null)
                                sTmp = materialParameter.AsString();
                        }
                        else
                        {
                            sTmp = "---";
                        }
                        outputItemData_t = new BrxOutputItemData(sValue, sTmp, "");
                        outputItemData_l.QuantityDataArray.add(outputItemData_t);
                    }

                    // As with slabs, a non-kOk add means the foundation is merged into the equal
                    // entry at tValue instead of being stored.
                    retStatus = outputItemData_t.QuantityDataArray.add(isolatedFoundation, ref tValue);

                    // Update the extra item data
                    if (retStatus != ResultStatus.kOk)
                    {
                        isolatedFoundation_r = outputItemData_t.QuantityDataArray.getAt(tValue) as BrxIsolatedFoundationData;
                        boolValue = false;
                        extraData = isolatedFoundation_r.ExtraData as BrxOutputExtraData;

                    }
                    else
                    {
                        isolatedFoundation_r = null;
                        boolValue = true;
                        extraData = isolatedFoundation.ExtraData as BrxOutputExtraData;
                    }
                    // The ExtraData is created on the group owner, so later merges into the same
                    // entry extend it.
                    if (extraData == null)
                    {
                        extraData = new BrxOutputExtraData();
                        if (boolValue)
                            isolatedFoundation.ExtraData = extraData;
                        else
                            isolatedFoundation_r.ExtraData = extraData;

                        if (extraData == null)
                            continue;
                    }
                    // A reset is applied only to a new entry, clearing values left from an earlier
                    // run. Merges keep accumulating.
                    if (boolValue)
                        extraData.reset();
                    // Count rises by one per foundation on the entry. For example, two equal
                    // foundations leave it 2 above its post-reset value.
                    extraData.Count++;
                    isolatedFoundation.getFieldValue((int)BrxIsolatedFoundationData.EFields.kHostQuantityId, ref pHostIDsArray);
                    isolatedFoundation.getFieldValue((int)BrxIsolatedFoundationData.EFields.kQuantityId, ref pIDsArray);
                    // For a new entry the host and quantity id lists are replaced, and the name
                    // list is cleared; on a merge the ids are appended.
                    if (boolValue)
                    {
                        if (pHostIDsArray != null)
                        {
                            extraData.HostIDs.Clear();
                            extraData.HostIDs.addRange(pHostIDsArray, true);
                        }
                        else
                            extraData.HostIDs.Clear();

                        if (pIDsArray != null)
                        {
                            extraData.IDs.Clear();
                            extraData.IDs.addRange(pIDsArray, true);
                        }
                        else
                            extraData.IDs.Clear();

                        extraData.Strings.clear();
                    }
                    else
                    {
                        if (pHostIDsArray != null)
                            extraData.HostIDs.addRange(pHostIDsArray, true);

                        if (pIDsArray != null)
                            extraData.IDs.addRange(pIDsArray, true);
                    }

                    // Get name
                    isolatedFoundation.getFieldValue((int)BrxIsolatedFoundationData.EFields.kName, ref sValue);
                    // Get quantity id
                    BrxBbiQuantityIdData pQuantityIdData = null;
                    // The foundation name goes into Strings with its quantity id when the lookup
                    // succeeds, and with a null id when it does not.
                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(isolatedFoundation.ElementId.ElementId, ref pQuantityIdData) == ResultStatus.kOk && pQuantityIdData != null)
                        extraData.Strings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());
                    else
                        extraData.Strings.insertSorted(sValue, null, BrxStringArray.getStringComparer());

                    Element foundationStructuralElement = isolatedFoundation.ElementId.getElement();

                    if (foundationStructuralElement != null)
                    {
                        retStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(foundationStructuralElement.Id, ref pQuantityIdData);

                        // If the second lookup yields no quantity id data, the foundation's
                        // subcomponents are skipped as well. A deleted foundation skips this whole
                        // block and still reaches its subcomponents.
                        if (pQuantityIdData == null)
                            continue;

                        var paramerter = foundationStructuralElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (paramerter != null && paramerter.HasValue)
                            sValue = paramerter.AsString();
                        else
                            sValue = " ";

                        // Comments go into ExtraStrings only when the lookup returned kOk; a
                        // missing comment is stored as a single space.
                        if (retStatus == ResultStatus.kOk && pQuantityIdData != null)
                            extraData.ExtraStrings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());
                    }


                    // A foundation without a component array contributes only its top-level data.
                    retStatus = isolatedFoundation.getFieldValue((int)BrxIsolatedFoundationData.EFields.kComponents, ref pFoundationBaseArray);
                    if (pFoundationBaseArray != null)
                    {
                        if (isolatedFoundation_r != null)
                        {
                            // On a merge a representative without components causes this
                            // foundation's components to be skipped.
                            retStatus = isolatedFoundation_r.getFieldValue((int)BrxIsolatedFoundationData.EFields.kComponents, ref pFoundationBase_rArray);
                            if (pFoundationBase_rArray == null)
                                continue;
                        }
                        else
                        {
                            pFoundationBase_rArray = null;
                        }


                        // Traverse the foundation subcomponents
                        for (int j = 0; j < pFoundationBaseArray.size(); j++)
                        {
                            isolatedFoundationSubcomponent = pFoundationBaseArray.getAt(j) as BrxIsolatedFoundationSubcomponentData;
                            if (isolatedFoundationSubcomponent == null)
                                continue;

                            // Subcomponents are paired by index. Past the end of the
                            // representative's array the foundation's own subcomponent is used.
                            if (pFoundationBase_rArray != null && pFoundationBase_rArray.size() > j)
                            {
                                isolatedFoundationSubcomponent_r = pFoundationBase_rArray.getAt(j) as BrxIsolatedFoundationSubcomponentData;
                                if (isolatedFoundationSubcomponent_r == null)
                                    continue;
                            }
                            else
                            {
                                isolatedFoundationSubcomponent_r = null;
                            }

                            // Data collects on the partner subcomponent when one exists, so every
                            // matching foundation feeds the representative's subcomponents.
                            BrxOutputExtraData extraData_t;
                            if (isolatedFoundationSubcomponent_r != null)
                            {
                                extraData_t = isolatedFoundationSubcomponent_r.ExtraData as BrxOutputExtraData;
                            }
                            else
                            {
                                extraData_t = isolatedFoundationSubcomponent.ExtraData as BrxOutputExtraData;
                            }

                            if (extraData_t == null)
                            {
                                extraData_t = new BrxOutputExtraData();
                                if (isolatedFoundationSubcomponent_r != null)
                                    isolatedFoundationSubcomponent_r.ExtraData = extraData_t;
                                else
                                    isolatedFoundationSubcomponent.ExtraData = extraData_t;
                                if (extraData_t == null)
                                    continue;
                            }
                            // The subcomponent's data is reset only when its foundation is a new
                            // entry, in the same way as the foundation's own ExtraData.
                            if (boolValue)
                                extraData_t.reset();


                            // Each subcomponent receives the whole foundation's quantity id list,
                            // not a list of its own. On a merge these ids are appended to those
                            // already present.
                            if (pIDsArray != null)
                                extraData_t.IDs.addRange(pIDsArray, true);

                            int elementCount = 0;
                            retStatus = isolatedFoundationSubcomponent.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kElementCount, ref elementCount);
                            // Count sums the element counts of all merged subcomponents. For
                            // example, partners reporting 2 and 3 elements give 5.
                            extraData_t.Count += elementCount;

                            string subcomponentName = isolatedFoundationSubcomponent.getSubcomponentName();
                            if (subcomponentName == null)
                                subcomponentName = "";
                            // A null subcomponent name is stored as an empty string, with no
                            // quantity id.
                            extraData_t.Strings.insertSorted(subcomponentName, null, BrxStringArray.getStringComparer());

                            for (int k = 0; k < isolatedFoundationSubcomponent.ElementIds.Size; k++)
                            {
                                elem = isolatedFoundationSubcomponent.ElementIds.getElementAt(k);
                                if (elem == null)
                                    continue;

                                retStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elem.Id, ref pQuantityIdData);
                                // Elements without quantity id data are left out of the comment
                                // list.
                                if (pQuantityIdData != null)
                                {
                                    var paramerter = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                    if (paramerter != null && paramerter.HasValue)
                                        sValue = paramerter.AsString();
                                    else
                                        sValue = " ";

                                    // A missing comment becomes " ", which is not empty, so it is
                                    // still listed. Only a comment whose value is actually empty
                                    // is left out.
                                    if (retStatus == ResultStatus.kOk && pQuantityIdData != null && !string.IsNullOrEmpty(sValue))
                                        extraData_t.ExtraStrings.insertSorted(sValue, pQuantityIdData.Id, BrxStringArray.getStringComparer());
                                }
                            }
                        }
                    }
                }
            }
            // The value returned is the status of the last call assigned, which is often the final
            // element lookup or the element count read.
            return retStatus;
        }
    }
}
