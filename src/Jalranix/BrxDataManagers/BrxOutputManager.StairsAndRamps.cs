/*
 * Builds the per-level output tree for a building-book calculation's stairs and ramps. It walks
 * the calculation's stair or ramp records, skips those flagged for deletion, and groups the rest
 * under level and type nodes in the caller's output array. Each record either becomes a new leaf
 * or is merged into an equivalent leaf already there, and a BrxOutputExtraData attached to that
 * leaf keeps counts, element and host ids, group codes and instance comments. Subcomponents get
 * their own extra data, matched by position to the existing leaf's subcomponents when merging.
 * Both methods follow the same sequence, but stairs add a family level above the type and ramps do
 * not.
 */
namespace Jalranix.BrxDataManagers
{
    using System;

    using Jalranix;
    using Jalranix.BrxData;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;

    using Autodesk.Revit.DB;

    public partial class BrxOutputManager
    {
        /// <summary>
        /// Indices passed to BrxStairData.getFieldValue, each selecting one stored value of a stair
        /// record: group code, element ids, subcomponent array, delete flag, host ids and type id.
        /// The type id sits at 12 for stairs but at 10 for ramps, so the two sets are kept apart
        /// even where the numbers match.
        /// </summary>
        private const int StairGroupIdField = 1;
        private const int StairElementIdsField = 2;
        private const int StairSubcomponentsField = 3;
        private const int StairDeleteElementField = 6;
        private const int StairElementHostIdsField = 7;
        private const int StairElementTypeIdField = 12;

        /// <summary>
        /// Same field indices for BrxRampData records, read in the same order as the stair fields.
        /// </summary>
        private const int RampGroupIdField = 1;
        private const int RampElementIdsField = 2;
        private const int RampSubcomponentsField = 3;
        private const int RampDeleteElementField = 6;
        private const int RampElementHostIdsField = 7;
        private const int RampElementTypeIdField = 10;

        /// <summary>
        /// Field indices for a subcomponent record, shared by both methods because ramp
        /// subcomponents are also read as BrxStairSubcomponentData.
        /// </summary>
        private const int SubcomponentFunctionField = 1;
        private const int SubcomponentElementIdsField = 2;

        /// <summary>
        /// Fills elemDataArr with stairs grouped as level, then family, then type name, then
        /// type-id name, then the stair records themselves. Null inputs return kInvalidInput before
        /// the array is touched, while a missing resource manager returns after it has been
        /// cleared. On success it returns retVal, which holds whatever the last assigning call in
        /// the loop produced rather than a combined status.
        /// </summary>
        public ResultStatus computeStairOutputData(BrxBuildingBookCalculationTypeData typeData,
                                                    BrxOutputLevelDataArray elemDataArr)
        {
            if (typeData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData.Stairs == null)
                return ResultStatus.kInvalidInput;
            if (elemDataArr == null)
                return ResultStatus.kInvalidInput;
            // The output is rebuilt from scratch on each call, so every node below comes from this
            // run only.
            elemDataArr.removeAll();

            ResultStatus retVal = ResultStatus.kOk;
            // These working variables are declared once and overwritten stair by stair inside the
            // loop.
            string strDeletedElement = null, strCompoundStructureFunction = null;
            string strFamily = null;
            string strType = null;
            string strModel = null;
            string strTypeIdName = null;
            string strCode = null;
            string strSubFunction = null;
            Element levelElems = null;
            Element elemType = null;
            //
            // ---------------
            //
            BrxQuantityDataArray structArr = null;
            BrxQuantityDataArray extraStructArr = null;
            BrxIntArray hostIDs = null;
            BrxIntArray elemIDs = null;
            BrxOutputExtraData goData = null;
            BrxBbiQuantityIdData idData = null;
            ElementId typeElemId = null;
            //
            // ---------------
            //
            BrxResourceManager rmRes = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager rmBld = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            //
            // ---------------
            //
            if (rmRes == null)
                return ResultStatus.kInvalidInput;
            if (rmBld == null)
                return ResultStatus.kInvalidInput;

            //
            // ---------------
            //
            int ii = 0, jj = 0, count = 0;
            //
            // ---------------
            //
            for (ii = 0; ii < typeData.BuildingData.Stairs.size(); ++ii)
            {
                // Entries that are not BrxStairData are passed over without adding any output.
                BrxStairData stairData = (typeData.BuildingData.Stairs.getAt(ii) as BrxStairData);
                if (stairData != null)
                {
                    bool bDeleteElement = false;

                    // A stair flagged for deletion is left out entirely, with no level node, count
                    // or ids.
                    retVal = stairData.getFieldValue(StairDeleteElementField,
                                                     ref bDeleteElement);
                    if (bDeleteElement == true)
                        continue;

                    // The level key is the element's level text when the element still resolves in
                    // the document. All unresolved stairs share one node under the localized
                    // deleted-element label.
                    levelElems = stairData.ElementId.getElement();
                    if (levelElems != null)
                        strDeletedElement = BrxUtil.getLevelAsString(levelElems);
                    else
                        strDeletedElement = rmRes.getString("FieldValue_DeletedElement");

                    BrxOutputLevelData levelData = null;
                    // This is a find-or-create step. find reports the matching position through
                    // count, and count is reused as scratch space by every later lookup in this
                    // iteration.
                    if (elemDataArr.find(strDeletedElement, ref count) == false)
                    {
                        levelData = new BrxOutputLevelData(strDeletedElement);
                        elemDataArr.add(levelData);
                    }
                    else
                        levelData = (elemDataArr.getAt(count) as BrxOutputLevelData);
                    if (levelData != null)
                    {
                        if (levelData.Items != null)
                        {
                            // The second tier is keyed by the stair's family name, and a new
                            // family node starts with empty model and function columns.
                            strFamily = stairData.getFamily();

                            BrxOutputItemData itemDataExist;

                            if (levelData.Items.find(strFamily, ref count) == true)
                                itemDataExist = (levelData.Items.getAt(count) as BrxOutputItemData);
                            else
                            {
                                itemDataExist = new BrxOutputItemData(strFamily, "", "");
                                levelData.Items.add(itemDataExist);
                            }

                            // The third tier is keyed by the name of the element's type. A deleted
                            // element uses the deleted-element label here as well, so it groups
                            // under that label at both tiers.
                            if (levelElems != null)
                            {
                                elemType = Jalranix.BrxData.BrxElementId.getElement(levelElems.GetTypeId());
                                if (elemType != null)
                                    strType = elemType.Name;
                            }
                            else
                                strType = rmRes.getString("FieldValue_DeletedElement");

                            BrxOutputItemData itemData = null;
                            if (itemDataExist.QuantityDataArray.find(strType, ref count) == true)
                                itemData = (itemDataExist.QuantityDataArray.getAt(count) as BrxOutputItemData);
                            else
                            {
                                // The Function and Model columns are read only when a new type
                                // node is made. The type's FUNCTION_PARAM integer is cast to
                                // WallFunction and turned into text by BrxUtil, and
                                // ALL_MODEL_MODEL gives the model text. Without a type element
                                // both columns show "---".
                                if (elemType != null)
                                {
                                    Parameter param = null;

                                    param = elemType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                                    if (param != null)
                                        BrxUtil.convertWallFunctionToString((Autodesk.Revit.DB.WallFunction)param.AsInteger(), ref strCompoundStructureFunction);

                                    param = elemType.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
                                    if (param != null)
                                       strModel = param.AsString();
                                }
                                else
                                {
                                    strModel = "---";
                                    strCompoundStructureFunction = strModel;
                                }

                                itemData = new BrxOutputItemData(strType, strModel, strCompoundStructureFunction);
                                if (itemData.QuantityDataArray != null)
                                    itemData.QuantityDataArray.IsSorted = true;
                                itemDataExist.QuantityDataArray.add(itemData);
                            }

                            // typeElemId is cleared before the read so a stair without a type id
                            // gets null and the "!!!" key, rather than the previous stair's id.
                            typeElemId = null;
                            stairData.getFieldValue(StairElementTypeIdField,
                                                     ref typeElemId);
                            if (typeElemId != null)
                                strTypeIdName = Jalranix.BrxData.BrxElementId.getElement(typeElemId).Name;
                            else
                                strTypeIdName = "!!!";

                            // The fourth tier is keyed by the type-id element's name, and its node
                            // holds the stair records themselves.
                            BrxOutputItemData itemType = null;
                            if (itemData.QuantityDataArray.find(strTypeIdName, ref count) == true)
                                itemType = (itemData.QuantityDataArray.getAt(count) as BrxOutputItemData);
                            else
                            {
                                strFamily = "";
                                itemType = new BrxOutputItemData(strTypeIdName, strFamily, strFamily);
                                itemData.QuantityDataArray.add(itemType);
                            }

                            // add places stairData in the leaf array. A kOk result means a new
                            // entry was inserted, and any other status is taken to mean an
                            // equivalent entry already sits at index count. Example: for two
                            // matching stairs, the first add returns kOk and that stair becomes
                            // the leaf. The second returns another status, count points at the
                            // first, and the first stair's extra data absorbs the second.
                            retVal = itemType.QuantityDataArray.add(stairData, ref count);
                            //
                            // ---------------
                            //
                            BrxStairData rightStairData;
                            // true     -> stairData is new
                            // false    -> stairData NOT new, just added Stairs element count
                            bool adding;

                            // rightStairData is the existing record on a merge and null for a new
                            // leaf. Later steps use it to decide whose extra data and
                            // subcomponents receive this stair's values.
                            if (retVal != ResultStatus.kOk)
                            {
                                rightStairData = (itemType.QuantityDataArray.getAt(count) as BrxStairData);
                                adding = false;
                                goData = (rightStairData.ExtraData as BrxOutputExtraData);
                            }
                            else
                            {
                                rightStairData = null;
                                adding = true;
                                goData = (stairData.ExtraData as BrxOutputExtraData);
                            }

                            // Extra data is attached lazily to whichever record represents the
                            // leaf: the new stair itself, or the existing stair it merges into.
                            if (goData == null)
                            {
                                goData = new BrxOutputExtraData();
                                if (adding == true)
                                    stairData.ExtraData = goData;
                                else
                                    rightStairData.ExtraData = goData;
                                if (goData == null)
                                    continue;
                            }
                            // A new leaf starts from reset state even if the stair still carries
                            // extra data from an earlier run. A merged leaf keeps its running
                            // totals.
                            if (adding == true)
                                goData.reset();
                            //
                            // For Stairs, use MultistoryStairFlightCount for updating count.
                            //

                            int addVal = 0;

                            // Each stair adds its flight count, with a minimum of 1. A flight
                            // count of 3 adds 3, and 0 or a negative value adds 1.
                            addVal = (stairData.MultistoryStairFlightCount <= 0) ? 1 : stairData.MultistoryStairFlightCount;
                            goData.Count += addVal;

                            // For a new leaf, the host and element id lists are replaced by this
                            // stair's ids and the group-code strings are cleared. For a merged
                            // leaf the ids are appended, so the leaf ends up listing the ids of
                            // every stair merged into it.
                            stairData.getFieldValue(StairElementHostIdsField,
                                                    ref hostIDs);
                            stairData.getFieldValue(StairElementIdsField,
                                                    ref elemIDs);
                            if (adding == true)
                            {
                                if (hostIDs != null)
                                {
                                    goData.HostIDs.Clear();
                                    goData.HostIDs.addRange(hostIDs, true);
                                }
                                else
                                    goData.HostIDs.Clear();
                                //
                                // ---------------
                                //
                                if (elemIDs != null)
                                {
                                    goData.IDs.Clear();
                                    goData.IDs.addRange(elemIDs, true);
                                }
                                else
                                    goData.IDs.Clear();
                                //
                                // ---------------
                                //
                                goData.Strings.clear();
                            }
                            else
                            {
                                if (hostIDs != null)
                                    goData.HostIDs.addRange(hostIDs, true);

                                if (elemIDs != null)
                                    goData.IDs.addRange(elemIDs, true);
                            }

                            // The group code is inserted into Strings in sorted order. It is
                            // paired with the stair's quantity id when the quantity-id manager
                            // knows the element, and with null otherwise.
                            stairData.getFieldValue(StairGroupIdField,
                                                    ref strCode);
                            if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(stairData.ElementId.ElementId, ref idData) == ResultStatus.kOk &&
                                idData != null)
                                goData.Strings.insertSorted(strCode, idData.Id, BrxStringArray.getStringComparer());
                            else
                                goData.Strings.insertSorted(strCode, null, BrxStringArray.getStringComparer());

                            //
                            // ---------------
                            //
                            levelElems = stairData.ElementId.getElement();
                            // For a resolved element, the instance Comments parameter, or a single
                            // space when it is absent or empty, goes into ExtraStrings paired with
                            // the quantity id. When no quantity-id data comes back, continue moves
                            // on to the next stair and skips its subcomponents.
                            if (levelElems != null)
                            {
                                retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(levelElems.Id, ref idData);
                                if (idData == null)
                                    continue;

                                Parameter modelElemCode = levelElems.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                if (modelElemCode != null && modelElemCode.HasValue == true)
                                    strCode = modelElemCode.AsString();
                                else
                                    strCode = " ";
                                if (retVal == ResultStatus.kOk && idData != null)
                                    goData.ExtraStrings.insertSorted(strCode, idData.Id,
                                                                     BrxStringArray.getStringComparer());
                            }

                            // When merging, the existing record's subcomponent array is read so
                            // that subcomponent jj of this stair adds into subcomponent jj of the
                            // leaf. If that array is missing, the stair ends here without
                            // subcomponent data. For a new leaf extraStructArr is null, and the
                            // stair's own subcomponents hold the data.
                            retVal = stairData.getFieldValue(StairSubcomponentsField,
                                                             ref structArr);
                            if (structArr != null)
                            {
                                if (rightStairData != null)
                                {
                                    retVal = rightStairData.getFieldValue(StairSubcomponentsField,
                                                                          ref extraStructArr);
                                    if (extraStructArr == null)
                                        continue;
                                }
                                else
                                    extraStructArr = null;
                                // Subcomponents are matched purely by position, so the order of
                                // the subcomponent arrays decides which totals are combined.
                                for (jj = 0; jj < structArr.size(); ++jj)
                                {
                                    BrxStairSubcomponentData structure = (structArr.getAt(jj) as BrxStairSubcomponentData);
                                    if (structure != null)
                                    {
                                        BrxStairSubcomponentData extraStructure = null;
                                        // When the existing array is shorter than this one, later
                                        // positions fall back to this stair's own subcomponent. A
                                        // matched position holding something other than a
                                        // subcomponent is skipped.
                                        if (extraStructArr != null && extraStructArr.size() > jj)
                                        {
                                            extraStructure = (extraStructArr.getAt(jj) as BrxStairSubcomponentData);
                                            if (extraStructure == null)
                                                continue;
                                        }

                                        // As at the stair level, extra data is created on first
                                        // use and stored on the existing subcomponent when
                                        // merging, or on this stair's own subcomponent otherwise.
                                        goData = (extraStructure != null) ? (extraStructure.ExtraData as BrxOutputExtraData) :
                                                                            (structure.ExtraData as BrxOutputExtraData);
                                        if (goData == null)
                                        {
                                            goData = new BrxOutputExtraData();
                                            if (extraStructure != null)
                                                extraStructure.ExtraData = goData;
                                            else
                                                structure.ExtraData = goData;
                                            if (goData == null)
                                                continue;
                                        }
                                        // adding still describes the whole stair, so subcomponent
                                        // totals are reset only when the stair started a new leaf.
                                        if (adding == true)
                                            goData.reset();

                                        // The subcomponent's element ids are appended to the list,
                                        // while a missing id list clears it.
                                        structure.getFieldValue(SubcomponentElementIdsField,
                                                                ref elemIDs);
                                        if (elemIDs != null)
                                            goData.IDs.addRange(elemIDs, true);
                                        else
                                            goData.IDs.Clear();
                                        //
                                        // ---------------
                                        //
                                        int elemCountInGroup = (structure.ElementIds.Size * stairData.MultistoryStairFlightCount);
                                        goData.Count += elemCountInGroup;
                                        //
                                        // ---------------
                                        //
                                        retVal = structure.getFieldValue(SubcomponentFunctionField,
                                                                        ref strSubFunction);
                                        if (strSubFunction == null)
                                            strSubFunction = "";
                                        goData.Strings.insertSorted(strSubFunction, null, BrxStringArray.getStringComparer());
                                        //
                                        // ---------------
                                        //
                                        int kk = 0;

                                        // Each resolved subcomponent element adds its Comments
                                        // text to ExtraStrings. It carries the quantity id when
                                        // the lookup returned kOk with data, and null otherwise.
                                        // The single-space default counts as non-empty, so
                                        // elements without comments still carry their id.
                                        for (kk = 0; kk < structure.ElementIds.Size; ++kk)
                                        {
                                            levelElems = structure.ElementIds.getElementAt(kk);
                                            if (levelElems != null)
                                            {
                                                retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(levelElems.Id, ref idData);

                                                Parameter modelElemCode = levelElems.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                                if (modelElemCode != null && modelElemCode.HasValue == true)
                                                    strCode = modelElemCode.AsString();
                                                else
                                                    strCode = " ";
                                                if (retVal == ResultStatus.kOk && idData != null &&
                                                    !String.IsNullOrEmpty(strCode))
                                                    goData.ExtraStrings.insertSorted(strCode, idData.Id,
                                                                                     BrxStringArray.getStringComparer());
                                                else
                                                    goData.ExtraStrings.insertSorted(strCode, null,
                                                                                     BrxStringArray.getStringComparer());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // On a normal run this is the status of the last stair's last assigning call.
            return retVal;
        }

        /// <summary>
        /// Fills elemDataArr with ramps grouped as level, then type name, then type-id name, then
        /// ramp records, with no family tier. Validation, clearing, merging and extra-data handling
        /// follow the stair method step for step. The return value is again the status of the last
        /// assigning call.
        /// </summary>
        public ResultStatus computeRampOutputData(BrxBuildingBookCalculationTypeData typeData,
                                                    BrxOutputLevelDataArray elemDataArr)
        {
            if (typeData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData == null)
                return ResultStatus.kInvalidInput;
            if (typeData.BuildingData.Ramps == null)
                return ResultStatus.kInvalidInput;
            if (elemDataArr == null)
                return ResultStatus.kInvalidInput;
            // The output is cleared here, after the input checks and before the resource-manager
            // checks.
            elemDataArr.removeAll();

            ResultStatus retVal = ResultStatus.kOk;
            string strDeletedElement = null, strCompoundStructureFunction = null;
            string strFamily = null;
            string strType = null;
            string strTypeIdName = null;
            string strCode = null;
            string strSubFunction = null;
            Element levelElems = null;
            Element elemType = null;
            Parameter param = null;
            //
            // ---------------
            //
            BrxQuantityDataArray structArr = null;
            BrxQuantityDataArray extraStructArr = null;
            BrxIntArray hostIDs = null;
            BrxIntArray elemIDs = null;
            BrxOutputExtraData goData = null;
            BrxBbiQuantityIdData idData = null;
            ElementId typeElemId = null;
            //
            // ---------------
            //
            BrxResourceManager rmRes = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager rmBld = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            //
            // ---------------
            //
            if (rmRes == null)
                return ResultStatus.kInvalidInput;
            if (rmBld == null)
                return ResultStatus.kInvalidInput;

            //
            // ---------------
            //
            int ii = 0, jj = 0, count = 0;
            //
            // ---------------
            //
            for (ii = 0; ii < typeData.BuildingData.Ramps.size(); ++ii)
            {
                // Entries that are not BrxRampData are passed over.
                BrxRampData rampData = (typeData.BuildingData.Ramps.getAt(ii) as BrxRampData);
                if (rampData != null)
                {
                    bool bDeleteElement = false;

                    // Ramps flagged for deletion contribute nothing to the output.
                    retVal = rampData.getFieldValue(RampDeleteElementField,
                                                    ref bDeleteElement);
                    if (bDeleteElement == true)
                        continue;

                    // The level key is the element's level text, or the shared deleted-element
                    // label when the element cannot be resolved.
                    levelElems = rampData.ElementId.getElement();
                    if (levelElems != null)
                        strDeletedElement = BrxUtil.getLevelAsString(levelElems);
                    else
                        strDeletedElement = rmRes.getString("FieldValue_DeletedElement");

                    BrxOutputLevelData levelData = null;
                    if (elemDataArr.find(strDeletedElement, ref count) == false)
                    {
                        levelData = new BrxOutputLevelData(strDeletedElement);
                        elemDataArr.add(levelData);
                    }
                    else
                        levelData = (elemDataArr.getAt(count) as BrxOutputLevelData);
                    if (levelData != null)
                    {
                        if (levelData.Items != null)
                        {

                            // The second tier here is the type name, because ramps have no family
                            // tier above it.
                            if (levelElems != null)
                            {
                                elemType = Jalranix.BrxData.BrxElementId.getElement(levelElems.GetTypeId());
                                if (elemType != null)
                                    strType = elemType.Name;
                            }
                            else
                                strType = rmRes.getString("FieldValue_DeletedElement");

                            BrxOutputItemData itemDataExist;
                            if (levelData.Items.find(strType, ref count) == true)
                                itemDataExist = (levelData.Items.getAt(count) as BrxOutputItemData);
                            else
                            {
                                // Function and model are read only when a new type node is
                                // created. strFamily holds the ALL_MODEL_MODEL text, so the type
                                // node's second column shows the model. Without a type element
                                // both columns show "---".
                                if (elemType != null)
                                {
                                    param = elemType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                                    if (param != null)
                                        BrxUtil.convertWallFunctionToString((Autodesk.Revit.DB.WallFunction)param.AsInteger(), ref strCompoundStructureFunction);

                                    param = elemType.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
                                    if (param != null)
                                        strFamily = param.AsString();
                                }
                                else
                                {
                                    strFamily = "---";
                                    strCompoundStructureFunction = strFamily;
                                }
                                itemDataExist = new BrxOutputItemData(strType, strFamily, strCompoundStructureFunction);
                                // Marks the new type node's child array as sorted before it is
                                // added to the level.
                                if (itemDataExist.QuantityDataArray != null)
                                    itemDataExist.QuantityDataArray.IsSorted = true;
                                levelData.Items.add(itemDataExist);
                            }

                            // Clearing typeElemId first makes a ramp without a type id fall under
                            // "!!!" instead of the previous ramp's type-id name.
                            typeElemId = null;
                            rampData.getFieldValue(RampElementTypeIdField,
                                                     ref typeElemId);
                            if (typeElemId != null)
                                strTypeIdName = Jalranix.BrxData.BrxElementId.getElement(typeElemId).Name;
                            else
                                strTypeIdName = "!!!";

                            BrxOutputItemData itemType = null;
                            if (itemDataExist.QuantityDataArray.find(strTypeIdName, ref count) == true)
                                itemType = (itemDataExist.QuantityDataArray.getAt(count) as BrxOutputItemData);
                            else
                            {
                                itemType = new BrxOutputItemData(strTypeIdName, "", "");
                                itemDataExist.QuantityDataArray.add(itemType);
                            }
                            // A kOk result means this ramp became a new leaf. Any other status
                            // means a matching record already exists at index count, and this ramp
                            // merges into it.
                            retVal = itemType.QuantityDataArray.add(rampData, ref count);
                            //
                            // ---------------
                            //
                            BrxRampData rightRampData;
                            // true     -> rampData is new
                            // false    -> rampData NOT new, just added Ramps element count
                            bool adding;

                            if (retVal != ResultStatus.kOk)
                            {
                                rightRampData = (itemType.QuantityDataArray.getAt(count) as BrxRampData);
                                adding = false;
                                goData = (rightRampData.ExtraData as BrxOutputExtraData);
                            }
                            else
                            {
                                rightRampData = null;
                                adding = true;
                                goData = (rampData.ExtraData as BrxOutputExtraData);
                            }
                            // Extra data is attached to the record that represents the leaf and
                            // reset only for a new leaf, so merged ramps keep summing into
                            // existing totals.
                            if (goData == null)
                            {
                                goData = new BrxOutputExtraData();
                                if (adding == true)
                                    rampData.ExtraData = goData;
                                else
                                    rightRampData.ExtraData = goData;
                                if (goData == null)
                                    continue;
                            }
                            if (adding == true)
                                goData.reset();

                            //
                            // For Ramps, use RampFlightCount for updating count.
                            //
                            int addVal = 0;

                            // A ramp adds its flight count, with a minimum of 1. A RampFlightCount
                            // of 2 adds 2, and 0 adds 1.
                            addVal = (rampData.RampFlightCount <= 0) ? 1 : rampData.RampFlightCount;
                            goData.Count += addVal;

                            rampData.getFieldValue(RampElementHostIdsField,
                                                    ref hostIDs);
                            rampData.getFieldValue(RampElementIdsField,
                                                    ref elemIDs);
                            // A new leaf takes this ramp's host and element ids and clears its
                            // group strings, while a merged leaf appends the ids.
                            if (adding == true)
                            {
                                if (hostIDs != null)
                                {
                                    goData.HostIDs.Clear();
                                    goData.HostIDs.addRange(hostIDs, true);
                                }
                                else
                                    goData.HostIDs.Clear();
                                //
                                // ---------------
                                //
                                if (elemIDs != null)
                                {
                                    goData.IDs.Clear();
                                    goData.IDs.addRange(elemIDs, true);
                                }
                                else
                                    goData.IDs.Clear();
                                //
                                // ---------------
                                //
                                goData.Strings.clear();
                            }
                            else
                            {
                                if (hostIDs != null)
                                    goData.HostIDs.addRange(hostIDs, true);

                                if (elemIDs != null)
                                    goData.IDs.addRange(elemIDs, true);
                            }

                            // The group code is inserted into Strings with the ramp's quantity id
                            // when one is known, or with null otherwise.
                            rampData.getFieldValue(RampGroupIdField,
                                                    ref strCode);
                            if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(rampData.ElementId.ElementId, ref idData) == ResultStatus.kOk &&
                                idData != null)
                                goData.Strings.insertSorted(strCode, idData.Id, BrxStringArray.getStringComparer());
                            else
                                goData.Strings.insertSorted(strCode, null, BrxStringArray.getStringComparer());

                            //
                            // ---------------
                            //
                            levelElems = rampData.ElementId.getElement();
                            // The ramp's Comments text, or a single space, is paired with its
                            // quantity id in ExtraStrings. With no quantity-id data, the ramp
                            // stops here and skips its subcomponents.
                            if (levelElems != null)
                            {
                                retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(levelElems.Id, ref idData);
                                if (idData == null)
                                    continue;

                                Parameter modelElemCode = levelElems.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                if (modelElemCode != null && modelElemCode.HasValue == true)
                                    strCode = modelElemCode.AsString();
                                else
                                    strCode = " ";
                                if (retVal == ResultStatus.kOk && idData != null)
                                    goData.ExtraStrings.insertSorted(strCode, idData.Id,
                                                                     BrxStringArray.getStringComparer());
                            }

                            // On a merge, subcomponent jj of this ramp is summed into subcomponent
                            // jj of the existing record. A missing array on that record ends
                            // processing for this ramp.
                            retVal = rampData.getFieldValue(RampSubcomponentsField,
                                                             ref structArr);
                            if (structArr != null)
                            {
                                if (rightRampData != null)
                                {
                                    retVal = rightRampData.getFieldValue(RampSubcomponentsField,
                                                                         ref extraStructArr);
                                    if (extraStructArr == null)
                                        continue;
                                }
                                else
                                    extraStructArr = null;
                                for (jj = 0; jj < structArr.size(); ++jj)
                                {
                                    BrxStairSubcomponentData structure =
                                                                (structArr.getAt(jj) as BrxStairSubcomponentData);
                                    if (structure != null)
                                    {
                                        BrxStairSubcomponentData extraStructure = null;
                                        // As for stairs, positions past the end of the existing
                                        // array use this ramp's own subcomponent, and a matched
                                        // non-subcomponent entry is skipped.
                                        if (extraStructArr != null && extraStructArr.size() > jj)
                                        {
                                            extraStructure = (extraStructArr.getAt(jj) as BrxStairSubcomponentData);
                                            if (extraStructure == null)
                                                continue;
                                        }

                                        // Extra data is created on first use and stored on the
                                        // subcomponent that receives the totals.
                                        goData = (extraStructure != null) ? (extraStructure.ExtraData as BrxOutputExtraData) :
                                                                            (structure.ExtraData as BrxOutputExtraData);
                                        if (goData == null)
                                        {
                                            goData = new BrxOutputExtraData();
                                            if (extraStructure != null)
                                                extraStructure.ExtraData = goData;
                                            else
                                                structure.ExtraData = goData;
                                            if (goData == null)
                                                continue;
                                        }
                                        if (adding == true)
                                            goData.reset();

                                        structure.getFieldValue(SubcomponentElementIdsField,
                                                                ref elemIDs);
                                        // Subcomponent element ids are appended, or the list is
                                        // cleared when the field yields none.
                                        if (elemIDs != null)
                                            goData.IDs.addRange(elemIDs, true);
                                        else
                                            goData.IDs.Clear();

                                        //
                                        // ---------------
                                        //
                                        int elemCountInGroup = (structure.ElementIds.Size * rampData.RampFlightCount);
                                        goData.Count += elemCountInGroup;

                                        //
                                        // ---------------
                                        //
                                        retVal = structure.getFieldValue(SubcomponentFunctionField,
                                                                        ref strSubFunction);
                                        if (strSubFunction == null)
                                            strSubFunction = "";
                                        goData.Strings.insertSorted(strSubFunction, null, BrxStringArray.getStringComparer());

                                        //
                                        // ---------------
                                        //
                                        int kk = 0;

                                        // Unlike stairs, an element's comment is recorded only
                                        // when its quantity-id data exists and the lookup returned
                                        // kOk, so ExtraStrings never gets null-id entries from
                                        // this loop.
                                        for (kk = 0; kk < structure.ElementIds.Size; ++kk)
                                        {
                                            levelElems = structure.ElementIds.getElementAt(kk);
                                            if (levelElems != null)
                                            {
                                                retVal = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(levelElems.Id, ref idData);
                                                if (idData != null)
                                                {
                                                    Parameter modelElemCode = levelElems.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                                    if (modelElemCode != null && modelElemCode.HasValue == true)
                                                        strCode = modelElemCode.AsString();
                                                    else
                                                        strCode = " ";
                                                    if (retVal == ResultStatus.kOk && idData != null &&
                                                        !String.IsNullOrEmpty(strCode))
                                                        goData.ExtraStrings.insertSorted(strCode, idData.Id,
                                                                                         BrxStringArray.getStringComparer());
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

            // Returns the status left by the last assigning call, or kOk when there were no ramps.
            return retVal;
        }
    }
}
