/*
 * Builds a report tree of level groups and type items for compound ceilings and basic roofs, one
 * method per kind. Each method walks one building-data list and skips null or flagged entries. It
 * files every other entry under a level group keyed by its level text, then under an item keyed by
 * its type name, and adds the entry to that item's quantity array. When that add does not return
 * kOk, the entry's ids, counts and strings are merged into the extra data of the entry found at
 * the returned index; otherwise the entry gets fresh extra data. The same choice is repeated for
 * each layer subarea, whose extra data collects linked ids and comment strings keyed by quantity
 * id. The two methods share no state and follow the same steps, with roof types and
 * RoofDataFieldType in place of the ceiling ones.
 */
using System;
using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
    {
        /// <summary>
        /// Fills elemDataArr from typeData.BuildingData.CeilingsCompound. It returns kInvalidInput
        /// when typeData, its building data, the ceiling list, elemDataArr or either resource
        /// manager is missing.
        /// </summary>
        public ResultStatus computeCeilingCompoundOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
        {
            if (typeData == null)                           { return ResultStatus.kInvalidInput; }
            if (typeData.BuildingData == null)              { return ResultStatus.kInvalidInput; }
            if (typeData.BuildingData.CeilingsCompound == null) { return ResultStatus.kInvalidInput; }
            if (elemDataArr == null)                        { return ResultStatus.kInvalidInput; }

            // The output array is emptied before the resource managers are checked, so an early
            // kInvalidInput from a missing manager still leaves the caller with an empty array.
            elemDataArr.removeAll();
            ResultStatus result = ResultStatus.kOk;

            Parameter            param           = null;

            string property                      = null;
            string function                      = null;
            string levelStr                      = null;
            Element              elemType        = null;
            int itemIdx                          = 0;
            int subitemIdx                       = 0;

            BrxCeilingData       ceilingData     = null;
            BrxCeilingData       capCeilingData  = null;
            BrxOutputExtraData   extraData       = null;
            Element              element         = null;

            bool noRoofDataFound                 = false;

            BrxQuantityDataArray qArr            = null;
            BrxQuantityDataArray capQArr         = null;
            BrxCeilingLayerData layerData1       = null;
            BrxCeilingLayerData capLayerData1    = null;
            BrxCeilingLayerSubareaData avg       = null;
            BrxCeilingLayerSubareaData   capAvg  = null;
            BrxQuantityDataArray roofMainlayerSubareasList = null;
            BrxQuantityDataArray roofMainCapLayerSubareasList = null;

            BrxIntArray elemIdsPtr               = null;
            BrxIntArray hostElemIdsPtr           = null;

            BrxBbiQuantityIdData quantityIdData  = null;

            // nodata receives each subarea's layer type; the value 3 selects the single
            // placeholder-string path further down.
            int nodata                           = -1;
            int butsizeformer;
            // additive is 1 when the current ceiling became a new entry in its item's quantity
            // array, and 0 when it is merged into the entry at the returned index; every later
            // step branches on it.
            int additive;

            levelStr       = null;
            property       = null;
            function       = null;

            element        = null;
            elemType       = null;
            noRoofDataFound= false;

            qArr           = null;

            layerData1     = null;

            avg            = null;

            elemIdsPtr     = null;
            hostElemIdsPtr = null;

            quantityIdData = null;

            BrxResourceManager resManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            BrxResourceManager uiManager  = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resManager == null)        { return ResultStatus.kInvalidInput; }
            if (uiManager  == null)        { return ResultStatus.kInvalidInput; }

            int idx = 0;
            BrxQuantityDataArray brxCeilingArrayTemp = typeData.BuildingData.CeilingsCompound;
            uint ceilingsCount = (uint)brxCeilingArrayTemp.size();
            for (; idx < ceilingsCount; idx++)
            {
                ceilingData = brxCeilingArrayTemp.getAt(idx) as BrxCeilingData;

                // Null entries and entries whose Skip field reads true are passed over before
                // anything is written to the output.
                if (ceilingData == null) { continue; }
                result = ceilingData.getFieldValue((int)CeilingDataFieldType.Skip, ref noRoofDataFound);
                if (noRoofDataFound)    { continue; }

                // levelStr and property are the two grouping keys: the element's level text and
                // its type name. When the element is no longer in the model, both keys take the
                // deleted-element resource string, so all such ceilings share one group and one
                // item.
                element = ceilingData.ElementId.getElement();
                if (element != null)
                {
                    levelStr = BrxUtil.getLevelAsString(element);
                    elemType = BrxElementId.getElement(element.GetTypeId());
                    if (elemType != null) { property = elemType.Name; }
                }
                else
                {
                    levelStr = resManager.getString("FieldValue_DeletedElement");
                    property = resManager.getString("FieldValue_DeletedElement");
                }

                BrxOutputLevelData levelData = null;
                // Level groups are found by their text. The first ceiling on a level creates the
                // group and later ones reuse it, because add is only reached when find fails.
                if (elemDataArr.find(levelStr, ref itemIdx)) { levelData = elemDataArr.getAt(itemIdx) as BrxOutputLevelData; }
                else
                {
                    levelData = new BrxOutputLevelData(levelStr);
                    elemDataArr.add(levelData);
                }

                if (levelData != null && levelData.Items != null)
                {
                    BrxOutputItemData item = null;
                    // Items are keyed by type name within the level. Only a new item reads the
                    // type's function and description parameters. levelStr is borrowed to carry
                    // the description into the item constructor, and is overwritten again by the
                    // Level field read before its next use.
                    if (levelData.Items.find(property, ref itemIdx)) { item = levelData.Items.getAt(itemIdx) as BrxOutputItemData; }
                    else
                    {
                        if (elemType != null)
                        {
                            // function becomes the converted wall-function text when the parameter
                            // has a value, an empty string when the parameter exists without a
                            // value, and three dashes when the type lacks the parameter or no type
                            // was found.
                            param = elemType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                            if (param != null)
                            {
                                if (param.HasValue) { BrxUtil.convertWallFunctionToString((WallFunction)param.AsInteger(), ref function); }
                                else { function = ""; }
                            }
                            else
                            {
                                function = "---";
                            }

                            Parameter descriptionParam = elemType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                            if (descriptionParam != null) { levelStr = descriptionParam.AsString(); }
                            else  { levelStr = "---"; }
                        }
                        else    { levelStr = function = "---"; }

                        item = new BrxOutputItemData(property, levelStr, function);
                        levelData.Items.add(item);
                    }

                    // A kOk from add means ceilingData is now a new entry. Any other result is
                    // treated as leaving itemIdx on an entry already in the array. That entry,
                    // capCeilingData, becomes the target whose extra data gathers this ceiling's
                    // ids and strings.
                    if ((result = item.QuantityDataArray.add(ceilingData, ref itemIdx)) != ResultStatus.kOk)
                    {
                        capCeilingData = item.QuantityDataArray.getAt(itemIdx) as BrxCeilingData;
                        additive  = 0;
                        extraData = capCeilingData.ExtraData as BrxOutputExtraData;
                    }
                    else
                    {
                        capCeilingData  = null;
                        additive   = 1;
                        extraData  = ceilingData.ExtraData as BrxOutputExtraData;
                    }

                    // Extra data is created on demand and attached to the target entry. A merge
                    // target therefore keeps one accumulating object across every ceiling merged
                    // into it.
                    if (extraData == null)
                    {
                        extraData = new BrxOutputExtraData();
                        if (additive != 0) { ceilingData.ExtraData = extraData; }
                        else { capCeilingData.ExtraData = extraData; }
                        if (extraData == null) { continue; }
                    }

                    // A new entry starts from a reset object even if its extra data already
                    // existed, so nothing from an earlier pass is carried over; merge targets are
                    // never reset.
                    if (additive != 0) { extraData.reset(); }

                    // Count rises by one for each ceiling routed to this extra data. For example,
                    // a merge target holding Count 2 moves to 3 when another ceiling is merged in.
                    butsizeformer = extraData.Count + 1;
                    extraData.Count = butsizeformer;

                    ceilingData.getFieldValue((int)CeilingDataFieldType.ElemIdLink, ref elemIdsPtr);
                    ceilingData.getFieldValue((int)CeilingDataFieldType.ElemIds, ref hostElemIdsPtr);

                    // A new entry replaces HostIDs with the link ids and IDs with the element ids,
                    // and empties Strings. A merge appends both lists to what the target holds,
                    // but a merged ceiling that lacks a list clears the target's list.
                    if (additive != 0)
                    {
                        if (elemIdsPtr != null)
                        {
                            extraData.HostIDs.Clear();
                            extraData.HostIDs.addRange(elemIdsPtr, true);
                        }
                        else
                        {
                            extraData.HostIDs.Clear();
                        }

                        if (hostElemIdsPtr != null)
                        {
                            extraData.IDs.Clear();
                            extraData.IDs.addRange(hostElemIdsPtr, true);
                        }
                        else
                        {
                            extraData.IDs.Clear();
                        }

                        extraData.Strings.clear();
                    }
                    else
                    {
                        if (elemIdsPtr != null) { extraData.HostIDs.addRange(elemIdsPtr, true); }
                        else { extraData.HostIDs.Clear(); }
                        if (hostElemIdsPtr != null) { extraData.IDs.addRange(hostElemIdsPtr, true); }
                        else { extraData.IDs.Clear(); }
                    }

                    // Each ceiling adds its Level field text to Strings. The text is keyed by the
                    // quantity id of the ceiling's own element, or by null when that lookup fails.
                    // insertSorted keeps the array ordered by the shared string comparer.
                    ceilingData.getFieldValue((int)CeilingDataFieldType.Level, ref levelStr);
                    result = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(ceilingData.ElementId.ElementId, ref quantityIdData);

                    if (result == ResultStatus.kOk && quantityIdData != null) { extraData.Strings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }
                    else { extraData.Strings.insertSorted(levelStr, null, BrxStringArray.getStringComparer()); }

                    // The instance comment goes to ExtraStrings only when a quantity id was found.
                    // A ceiling with no element or no comment contributes a single space.
                    levelStr = " ";
                    if (element != null)
                    {
                        param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (param != null && param.HasValue) { levelStr = param.AsString(); }
                    }
                    if (result == ResultStatus.kOk && quantityIdData != null) { extraData.ExtraStrings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }

                    // The layer list is read from this ceiling. When merging, the target's layer
                    // list is read as well, and layers are paired by position. If the target has
                    // no layer list, layer work for this ceiling stops, although its ids and
                    // strings were already merged above.
                    result = ceilingData.getFieldValue((int)CeilingDataFieldType.LayerList, ref roofMainlayerSubareasList);
                    if (roofMainlayerSubareasList != null)
                    {
                        if (capCeilingData != null) { 
                            result = capCeilingData.getFieldValue((int)CeilingDataFieldType.LayerList, ref roofMainCapLayerSubareasList);
                            if (roofMainCapLayerSubareasList == null) { continue; }
                        }
                        else {
                            roofMainCapLayerSubareasList = null;
                        }

                        // The layer at index i is paired with the target's layer at index i when
                        // the target list is long enough. If that slot exists but does not hold
                        // ceiling layer data, this layer is skipped.
                        for (subitemIdx = 0; subitemIdx < roofMainlayerSubareasList.size(); subitemIdx++)
                        {
                            layerData1 = roofMainlayerSubareasList.getAt(subitemIdx) as BrxCeilingLayerData;
                            if (layerData1 != null)
                            {
                                if (roofMainCapLayerSubareasList != null && roofMainCapLayerSubareasList.size() > subitemIdx)
                                {
                                    capLayerData1 = roofMainCapLayerSubareasList.getAt(subitemIdx) as BrxCeilingLayerData;
                                    if (capLayerData1 == null) { continue; }
                                }
                                else { capLayerData1 = null; }

                                // A layer's own LayerList field holds its subareas. When a partner
                                // layer exists, its subarea list must also be readable or the
                                // layer is skipped.
                                result = layerData1.getFieldValue((int)CeilingDataFieldType.LayerList, ref qArr);
                                if (qArr != null)
                                {
                                    if (capLayerData1 != null)
                                    {
                                        result = capLayerData1.getFieldValue((int)CeilingDataFieldType.LayerList, ref capQArr);
                                        if (capQArr == null) { continue; }
                                    }
                                    else { roofMainCapLayerSubareasList = null; }

                                    for (int idx2 = 0; idx2 < qArr.size(); idx2++)
                                    {
                                        avg = qArr.getAt(idx2) as BrxCeilingLayerSubareaData;
                                        if (avg != null)
                                        {
                                            if (capQArr != null && capQArr.size() > idx2)
                                            {
                                                capAvg = capQArr.getAt(idx2) as BrxCeilingLayerSubareaData;
                                                // A subarea past the end of capQArr has no cap
                                                // subarea and uses its own extra data.
                                                if (capAvg == null) { continue; }
                                            }
                                            else { capAvg = null; }

                                            // For a new entry, each subarea gets its own fresh
                                            // extra data, with IDs set to its link ids and Count
                                            // to their number. For example, 4 link ids give Count
                                            // 4, and no link ids give Count 0. From here on,
                                            // extraData points at this subarea's object, so the
                                            // strings below are stored on the subarea.
                                            if (additive != 0)
                                            {
                                                extraData = new BrxOutputExtraData();
                                                avg.getFieldValue((int)CeilingDataFieldType.ElemIdLink, ref hostElemIdsPtr);
                                                if (hostElemIdsPtr != null)
                                                {
                                                    extraData.Count = hostElemIdsPtr.Count;
                                                    extraData.IDs.Clear();
                                                    extraData.IDs.addRange(hostElemIdsPtr, true);
                                                }
                                                else
                                                {
                                                    extraData.Count = 0;
                                                    extraData.IDs.Clear();
                                                }
                                                avg.ExtraData = extraData;
                                            }
                                            else
                                            {
                                                // When merging, the subarea's ids go to its
                                                // positional partner's extra data, or to its own
                                                // when it has no partner; if that object was never
                                                // created, the subarea is skipped. Link ids are
                                                // appended and added to Count: Count 4 plus 3 new
                                                // ids gives 7. A subarea without link ids resets
                                                // Count to 0 and clears IDs.
                                                if (capAvg != null) { extraData = capAvg.ExtraData as BrxOutputExtraData; }
                                                else  { extraData = avg.ExtraData as BrxOutputExtraData; }
                                                if (extraData == null) { continue; }

                                                avg.getFieldValue((int)CeilingDataFieldType.ElemIdLink, ref hostElemIdsPtr);
                                                if (hostElemIdsPtr != null)
                                                {
                                                    extraData.Count = hostElemIdsPtr.Count + extraData.Count;
                                                    extraData.IDs.addRange(hostElemIdsPtr, true);
                                                }
                                                else
                                                {
                                                    extraData.Count = 0;
                                                    extraData.IDs.Clear();
                                                }
                                            }

                                            result = avg.getFieldValue((int)CeilingDataFieldType.LayerType, ref nodata);
                                            // Layer type 3 adds one three-dash string with id -1
                                            // instead of per-element entries.
                                            if (nodata == 3) { extraData.Strings.insertSorted("---", -1, BrxStringArray.getStringComparer()); }
                                            else
                                            {
                                                // Otherwise each element in the subarea adds its
                                                // instance comment, or a space, keyed by its
                                                // quantity id; elements without a quantity id add
                                                // nothing. These reads reuse element and levelStr,
                                                // which are set again for the next ceiling.
                                                for (int idx3 = 0; idx3 < avg.ElementIds.Size; idx3++)
                                                {
                                                    element = avg.ElementIds.getElementAt(idx3);
                                                    if (element != null)
                                                    {
                                                        param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (param != null && param.HasValue) { levelStr = param.AsString(); }
                                                        else { levelStr = " "; }

                                                        result = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(element.Id, ref quantityIdData);
                                                        if (result == ResultStatus.kOk && quantityIdData != null) { extraData.Strings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }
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

            // The status returned is whatever was last assigned to result, not a summary of the
            // pass. For example, if the last ceiling is skipped, the status of its Skip field read
            // is returned.
            return result;
        }

        /// <summary>
        /// Fills elemDataArr from typeData.BuildingData.RoofsBasic with the same steps as the
        /// ceiling method, using roof data, layer and subarea types and RoofDataFieldType fields.
        /// The input and resource manager checks, and their kInvalidInput results, are the same.
        /// </summary>
        public ResultStatus computeRoofBasicOutputData(BrxBuildingBookCalculationTypeData typeData, BrxOutputLevelDataArray elemDataArr)
        {
            if (typeData == null)                           { return ResultStatus.kInvalidInput; }
            if (typeData.BuildingData == null)              { return ResultStatus.kInvalidInput; }
            if (typeData.BuildingData.RoofsBasic == null)   { return ResultStatus.kInvalidInput; }
            if (elemDataArr == null)                        { return ResultStatus.kInvalidInput; }

            // Clearing comes before the manager checks, so either kInvalidInput return past this
            // point leaves the array empty.
            elemDataArr.removeAll();
            ResultStatus result = ResultStatus.kOk;

            Parameter            param           = null;

            string property                      = null;
            string function                      = null;
            string levelStr                      = null;
            Element              elemType        = null;
            int itemIdx                          = 0;
            int subitemIdx                       = 0;

            BrxRoofData          roofData        = null;
            BrxRoofData          capRoofData     = null;
            BrxOutputExtraData   extraData       = null;
            Element              element         = null;

            bool noRoofDataFound                 = false;

            BrxQuantityDataArray qArr            = null;
            BrxQuantityDataArray capQArr         = null;
            BrxRoofLayerData     layerData1      = null;
            BrxRoofLayerData     capLayerData1   = null;
            BrxRoofLayerSubareaData avg          = null;
            BrxRoofLayerSubareaData  capAvg      = null;
            BrxQuantityDataArray mainLayerSubareasList = null;
            BrxQuantityDataArray mainCapLayerSubareasList = null;

            BrxIntArray elemIdsPtr               = null;
            BrxIntArray hostElemIdsPtr           = null;

            BrxBbiQuantityIdData quantityIdData  = null;

            int nodata                           = -1;
            int butsizeformer;
            // additive again marks a roof added as a new entry (1) against one merged into the
            // entry at the returned index (0).
            int additive;

            levelStr       = null;
            property       = null;
            function       = null;
            element        = null;
            noRoofDataFound= false;
            qArr           = null;

            layerData1     = null;
            avg            = null;
            elemIdsPtr     = null;
            hostElemIdsPtr = null;
            quantityIdData = null;

            BrxResourceManager resManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            BrxResourceManager uiManager  = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resManager == null)        { return ResultStatus.kInvalidInput; }
            if (uiManager  == null)        { return ResultStatus.kInvalidInput; }

            int idx = 0;
            BrxQuantityDataArray brxRoofArrayTemp = typeData.BuildingData.RoofsBasic;
            uint roofsBasicCount = (uint)brxRoofArrayTemp.size();
            for (; idx < roofsBasicCount; idx++)
            {
                roofData = brxRoofArrayTemp.getAt(idx) as BrxRoofData;

                // Null roofs and roofs whose Skip field reads true are left out entirely.
                if (roofData == null) { continue; }
                result = roofData.getFieldValue((int)RoofDataFieldType.Skip, ref noRoofDataFound);
                if (noRoofDataFound)    { continue; }

                element = roofData.ElementId.getElement();
                if (element != null)
                {
                    levelStr = BrxUtil.getLevelAsString(element);
                    elemType = BrxElementId.getElement(element.GetTypeId());
                    if (elemType != null) { property = elemType.Name; }
                }
                else
                {
                    // Roofs whose element is gone share one group and one item, both named by the
                    // deleted-element resource string.
                    levelStr = resManager.getString("FieldValue_DeletedElement");
                    property = resManager.getString("FieldValue_DeletedElement");
                }

                BrxOutputLevelData levelData = null;
                // The first roof on a level creates its group; later roofs on the same level text
                // reuse it.
                if (elemDataArr.find(levelStr, ref itemIdx)) { levelData = elemDataArr.getAt(itemIdx) as BrxOutputLevelData; }
                else
                {
                    levelData = new BrxOutputLevelData(levelStr);
                    elemDataArr.add(levelData);
                }

                if (levelData != null && levelData.Items != null)
                {
                    BrxOutputItemData item = null;
                    if (levelData.Items.find(property, ref itemIdx)) { item = levelData.Items.getAt(itemIdx) as BrxOutputItemData; }
                    else
                    {
                        if (elemType != null)
                        {
                            // The roof type's function parameter value is never read here. A type
                            // that has the parameter gets an empty function text; a type without
                            // it, or a missing type, gets three dashes.
                            param = elemType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                            if (param != null)
                            {
                                function = "";
                            }
                            else
                            {
                                function = "---";
                            }

                            Parameter descriptionParam = elemType.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                            if (descriptionParam != null) { levelStr = descriptionParam.AsString(); }
                            else  { levelStr = "---"; }
                        }
                        else    { levelStr = function = "---"; }

                        item = new BrxOutputItemData(property, levelStr, function);
                        levelData.Items.add(item);
                    }

                    // As for ceilings, a non-kOk add result makes the entry at itemIdx the merge
                    // target, and its extra data gathers this roof's ids and strings.
                    if ((result = item.QuantityDataArray.add(roofData, ref itemIdx)) != ResultStatus.kOk)
                    {
                        capRoofData = item.QuantityDataArray.getAt(itemIdx) as BrxRoofData;
                        additive  = 0;
                        extraData = capRoofData.ExtraData as BrxOutputExtraData;
                    }
                    else
                    {
                        capRoofData  = null;
                        additive   = 1;
                        extraData  = roofData.ExtraData as BrxOutputExtraData;
                    }

                    // The extra data object is created on first need and attached to the target,
                    // so merged roofs keep adding to the same object.
                    if (extraData == null)
                    {
                        extraData = new BrxOutputExtraData();
                        if (additive != 0) { roofData.ExtraData = extraData; }
                        else { capRoofData.ExtraData = extraData; }
                        if (extraData == null) { continue; }
                    }

                    // Only a new entry is reset. Count then rises by one per roof, for example
                    // from 0 to 1 after a reset that zeroes it, or from 3 to 4 on a merge.
                    if (additive != 0) { extraData.reset(); }

                    butsizeformer = extraData.Count + 1;
                    extraData.Count = butsizeformer;

                    // Here hostElemIdsPtr holds the ElemIds field and elemIdsPtr holds ElemIdLink,
                    // the reverse of the ceiling method's variable use. The routing is the same:
                    // element ids go to IDs and link ids go to HostIDs.
                    roofData.getFieldValue((int)RoofDataFieldType.ElemIds, ref hostElemIdsPtr);
                    roofData.getFieldValue((int)RoofDataFieldType.ElemIdLink, ref elemIdsPtr);

                    if (additive != 0)
                    {
                        if (hostElemIdsPtr != null)
                        {
                            extraData.IDs.Clear();
                            extraData.IDs.addRange(hostElemIdsPtr, true);
                        }
                        else
                        {
                            extraData.IDs.Clear();
                        }

                        // For a new roof entry, HostIDs is replaced only when link ids exist and
                        // is not cleared otherwise. The merge branch below does clear it when they
                        // are missing.
                        if (elemIdsPtr != null)
                        {
                            extraData.HostIDs.Clear();
                            extraData.HostIDs.addRange(elemIdsPtr, true);
                        }

                        extraData.Strings.clear();
                    }
                    else
                    {
                        if (hostElemIdsPtr != null) { extraData.IDs.addRange(hostElemIdsPtr, true); }
                        else { extraData.IDs.Clear(); }
                        if (elemIdsPtr != null) { extraData.HostIDs.addRange(elemIdsPtr, true); }
                        else { extraData.HostIDs.Clear(); }
                    }

                    // The roof's Level field text goes to Strings, keyed by its quantity id or by
                    // null when the lookup fails.
                    roofData.getFieldValue((int)RoofDataFieldType.Level, ref levelStr);
                    result = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(roofData.ElementId.ElementId, ref quantityIdData);

                    if (result == ResultStatus.kOk && quantityIdData != null) { extraData.Strings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }
                    else { extraData.Strings.insertSorted(levelStr, null, BrxStringArray.getStringComparer()); }

                    // The instance comment, or a space, is recorded in ExtraStrings only when the
                    // roof's quantity id was found.
                    levelStr = " ";
                    if (element != null)
                    {
                        param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        if (param != null && param.HasValue) { levelStr = param.AsString(); }
                    }
                    if (result == ResultStatus.kOk && quantityIdData != null) { extraData.ExtraStrings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }

                    // When merging, the target's layer list is required. Without it, layer
                    // processing for this roof ends after its ids and strings were merged.
                    result = roofData.getFieldValue((int)RoofDataFieldType.LayerList, ref mainLayerSubareasList);
                    if (mainLayerSubareasList != null)
                    {
                        if (capRoofData != null) { 
                            result = capRoofData.getFieldValue((int)RoofDataFieldType.LayerList, ref mainCapLayerSubareasList);
                            if (mainCapLayerSubareasList == null) { continue; }
                        }
                        else {
                            mainCapLayerSubareasList = null;
                        }

                        // Layers pair with the target's layer at the same index. A present slot
                        // without roof layer data causes this layer to be skipped.
                        for (subitemIdx = 0; subitemIdx < mainLayerSubareasList.size(); subitemIdx++)
                        {
                            layerData1 = mainLayerSubareasList.getAt(subitemIdx) as BrxRoofLayerData;
                            if (layerData1 != null)
                            {
                                if (mainCapLayerSubareasList != null && mainCapLayerSubareasList.size() > subitemIdx)
                                {
                                    capLayerData1 = mainCapLayerSubareasList.getAt(subitemIdx) as BrxRoofLayerData;
                                    if (capLayerData1 == null) { continue; }
                                }
                                else { capLayerData1 = null; }

                                // The subarea list of a layer must exist for its subareas to be
                                // visited, and a partner layer's list must be readable too.
                                result = layerData1.getFieldValue((int)RoofDataFieldType.LayerList, ref qArr);
                                if (qArr != null)
                                {
                                    if (capLayerData1 != null)
                                    {
                                        result = capLayerData1.getFieldValue((int)RoofDataFieldType.LayerList, ref capQArr);
                                        if (capQArr == null) { continue; }
                                    }
                                    else { mainCapLayerSubareasList = null; }

                                    for (int idx2 = 0; idx2 < qArr.size(); idx2++)
                                    {
                                        avg = qArr.getAt(idx2) as BrxRoofLayerSubareaData;
                                        if (avg != null)
                                        {
                                            if (capQArr != null && capQArr.size() > idx2)
                                            {
                                                capAvg = capQArr.getAt(idx2) as BrxRoofLayerSubareaData;
                                                // A subarea past the end of capQArr has no cap
                                                // subarea and uses its own extra data.
                                                if (capAvg == null) { continue; }
                                            }
                                            else { capAvg = null; }

                                            // A new entry gives each subarea its own extra data,
                                            // holding its link ids and their count. For example, 2
                                            // link ids give Count 2.
                                            if (additive != 0)
                                            {
                                                extraData = new BrxOutputExtraData();
                                                avg.getFieldValue((int)RoofDataFieldType.ElemIdLink, ref hostElemIdsPtr);
                                                if (hostElemIdsPtr != null)
                                                {
                                                    extraData.Count = hostElemIdsPtr.Count;
                                                    extraData.IDs.Clear();
                                                    extraData.IDs.addRange(hostElemIdsPtr, true);
                                                }
                                                else
                                                {
                                                    extraData.Count = 0;
                                                    extraData.IDs.Clear();
                                                }
                                                avg.ExtraData = extraData;
                                            }
                                            else
                                            {
                                                // A merge adds link ids to the partner subarea's
                                                // extra data, or to the subarea's own when it has no
                                                // partner, and sums the counts. A subarea without
                                                // link ids zeroes Count and clears IDs.
                                                if (capAvg != null) { extraData = capAvg.ExtraData as BrxOutputExtraData; }
                                                else  { extraData = avg.ExtraData as BrxOutputExtraData; }
                                                if (extraData == null) { continue; }

                                                avg.getFieldValue((int)RoofDataFieldType.ElemIdLink, ref hostElemIdsPtr);
                                                if (hostElemIdsPtr != null)
                                                {
                                                    extraData.Count = hostElemIdsPtr.Count + extraData.Count;
                                                    extraData.IDs.addRange(hostElemIdsPtr, true);
                                                }
                                                else
                                                {
                                                    extraData.Count = 0;
                                                    extraData.IDs.Clear();
                                                }
                                            }

                                            result = avg.getFieldValue((int)RoofDataFieldType.LayerType, ref nodata);
                                            // Layer type 3 records a single three-dash string with
                                            // id -1.
                                            if (nodata == 3) { extraData.Strings.insertSorted("---", -1, BrxStringArray.getStringComparer()); }
                                            else
                                            {
                                                // Each element of the subarea with a quantity id
                                                // adds its instance comment, or a space, to the
                                                // current subarea extra data.
                                                for (int idx3 = 0; idx3 < avg.ElementIds.Size; idx3++)
                                                {
                                                    element = avg.ElementIds.getElementAt(idx3);
                                                    if (element != null)
                                                    {
                                                        param = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (param != null && param.HasValue) { levelStr = param.AsString(); }
                                                        else { levelStr = " "; }

                                                        result = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(element.Id, ref quantityIdData);
                                                        if (result == ResultStatus.kOk && quantityIdData != null) { extraData.Strings.insertSorted(levelStr, quantityIdData.Id, BrxStringArray.getStringComparer()); }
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

            // As in the ceiling method, the last assigned status is returned.
            return result;
        }
    }
}
