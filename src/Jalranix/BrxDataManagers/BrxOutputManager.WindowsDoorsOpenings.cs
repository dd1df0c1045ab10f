/*
 * Builds grouped report data for windows, doors and openings by walking the element lists of a
 * building data object and filling an output level array supplied by the caller. Each method
 * empties its output array. Then, for each element that is not excluded, it finds or creates a
 * level node keyed by level name and a category node under it. Windows and doors get a type node
 * under the category, while openings sit directly under the category. Elements that the innermost
 * array treats as equal are merged into one entry, whose ExtraData accumulates a count, element
 * IDs, host IDs and sorted label strings.
 */
namespace Jalranix.BrxDataManagers
{
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, System.IDisposable
    {
        /// <summary>
        /// Returns kInvalidInput when typeData, its BuildingData, the Windows list or windowDataArr
        /// is null. Otherwise it returns whatever the loop last stored in status, which is not a
        /// summary over all windows. For a fully processed final window that is the
        /// getGeneralFieldValueExt result, and with an empty Windows list it stays kOk.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeWindowOutputData(Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxOutputLevelDataArray windowDataArr)
        {
            Autodesk.Revit.DB.ElementId levelId = null;
            string fieldText = null;
            string categoryName = null;
            string typeName = null;
            Jalranix.BrxUtils.BrxIntArray elementIds = null;
            Jalranix.BrxUtils.BrxIntArray hostIds = null;
            Jalranix.BrxData.BrxBbiQuantityIdData quantityIdData = null;
            bool isExcluded = false;
            int foundIndex = 0;
            Jalranix.BrxEnums.ResultStatus status = Jalranix.BrxEnums.ResultStatus.kOk;
            if (((typeData == null) || (typeData.BuildingData == null)) || ((typeData.BuildingData.Windows == null) || (windowDataArr == null)))
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // The array is cleared only after the null checks pass, so invalid input leaves
            // earlier results in place. A missing resource manager below returns after the clear
            // and leaves the array empty.
            windowDataArr.removeAll();
            // The resource manager is needed only for the fallback level name used when a window
            // has no level.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            int count = typeData.BuildingData.Windows.size();
            for (int index = 0; index < count; index++)
            {
                // Declared inside the loop so each window starts without a name. If levelId is
                // null or the level element's Name is empty, the localized fallback becomes the
                // key, and all such windows share one level node.
                string levelName = null;
                Jalranix.BrxData.BrxWDOWindowData window = typeData.BuildingData.Windows.getAt(index) as Jalranix.BrxData.BrxWDOWindowData;
                if (window == null)
                {
                    continue;
                }
                // A true value read into isExcluded drops the window before any node is created or
                // any count changes.
                status = window.getFieldValue(9, ref isExcluded);
                if (isExcluded)
                {
                    continue;
                }
                status = window.getFieldValue(1, ref levelId);
                if (levelId != null)
                {
                    levelName = Jalranix.BrxData.BrxElementId.getElement(levelId).Name;
                }
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager.getString("Str_Non_Associated_Level");
                }
                Jalranix.BrxData.BrxOutputLevelData levelData;
                // Get-or-create by level name. When find succeeds, foundIndex points at the
                // existing node. Otherwise a node built from the same name is appended, so a later
                // window with that name lands in it.
                if (windowDataArr.find(levelName, ref foundIndex))
                {
                    levelData = windowDataArr.getAt(foundIndex) as Jalranix.BrxData.BrxOutputLevelData;
                }
                else
                {
                    levelData = new Jalranix.BrxData.BrxOutputLevelData(levelName);
                    windowDataArr.add(levelData);
                }
                // The as cast gives null when the entry at foundIndex is not a BrxOutputLevelData.
                // Such windows, and levels without an Items array, are skipped.
                if ((levelData == null) || (levelData.Items == null))
                {
                    continue;
                }
                // The general field 0x1e6 supplies the key for the category tier, which uses the
                // same get-or-create pattern as the level tier.
                status = window.getGeneralFieldValue(0x1e6, ref categoryName);
                Jalranix.BrxData.BrxOutputItemData categoryData;
                if (levelData.Items.find(categoryName, ref foundIndex))
                {
                    categoryData = levelData.Items.getAt(foundIndex) as Jalranix.BrxData.BrxOutputItemData;
                }
                else
                {
                    categoryData = new Jalranix.BrxData.BrxOutputItemData(categoryName);
                    levelData.Items.add(categoryData);
                }
                if (categoryData == null)
                {
                    continue;
                }
                // The general field 0x1e7 supplies the key for the type tier, stored in the
                // category node's QuantityDataArray.
                status = window.getGeneralFieldValue(0x1e7, ref typeName);
                Jalranix.BrxData.BrxOutputItemData typeData2;
                if (categoryData.QuantityDataArray.find(typeName, ref foundIndex))
                {
                    typeData2 = categoryData.QuantityDataArray.getAt(foundIndex) as Jalranix.BrxData.BrxOutputItemData;
                }
                else
                {
                    typeData2 = new Jalranix.BrxData.BrxOutputItemData(typeName);
                    categoryData.QuantityDataArray.add(typeData2);
                }
                if (typeData2 == null)
                {
                    continue;
                }
                Jalranix.BrxData.BrxWDOWindowData existingWindow;
                bool isNew;
                Jalranix.BrxData.BrxOutputExtraData extraData;
                // Merging is decided here. A kOk status means the window itself was stored as a
                // new entry. Any other status is taken to mean an equal entry already sits at
                // foundIndex, and this window's data are folded into that stored entry instead.
                status = typeData2.QuantityDataArray.add(window, ref foundIndex);
                if (status != Jalranix.BrxEnums.ResultStatus.kOk)
                {
                    existingWindow = typeData2.QuantityDataArray.getAt(foundIndex) as Jalranix.BrxData.BrxWDOWindowData;
                    isNew = false;
                    extraData = existingWindow.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                else
                {
                    existingWindow = null;
                    isNew = true;
                    extraData = window.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                // ExtraData is attached to whichever object is actually held in the array. Later
                // windows merged into the same entry therefore find and extend the same
                // accumulator.
                if (extraData == null)
                {
                    extraData = new Jalranix.BrxData.BrxOutputExtraData();
                    if (isNew)
                    {
                        window.ExtraData = extraData;
                    }
                    else
                    {
                        existingWindow.ExtraData = extraData;
                    }
                }
                // Only a freshly stored window is reset, because its ExtraData may still carry
                // values from an earlier call. A merged entry must keep what earlier windows added
                // during this pass.
                if (isNew)
                {
                    extraData.reset();
                }
                // Each window folded into the entry adds one, so three equal windows leave Count
                // at the post-reset value plus 3.
                extraData.Count = extraData.Count + 1;
                window.getFieldValue(2, ref elementIds);
                window.getFieldValue(10, ref hostIds);
                // For a merged entry, a null element ID or host ID list clears what earlier
                // windows accumulated. For a new entry, a null list simply adds nothing.
                if (!isNew)
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    else
                    {
                        extraData.IDs.Clear();
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                    else
                    {
                        extraData.HostIDs.Clear();
                    }
                }
                else
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                }
                // The quantity ID record is looked up by the window's element ID. Its Id is paired
                // with the field 0 and field 13 texts when the read returns kOk and the record is
                // not null; otherwise the text goes in with a null key.
                BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(window.ElementId.ElementId, ref quantityIdData);
                if ((window.getFieldValue(0, ref fieldText) == Jalranix.BrxEnums.ResultStatus.kOk) && (quantityIdData != null))
                {
                    // insertSorted uses the shared string comparer, so Strings stays ordered no
                    // matter which order the windows arrive in.
                    extraData.Strings.insertSorted(fieldText, quantityIdData.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.Strings.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                if ((window.getFieldValue(13, ref fieldText) == Jalranix.BrxEnums.ResultStatus.kOk) && (quantityIdData != null))
                {
                    extraData.ExtraStrings.insertSorted(fieldText, quantityIdData.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.ExtraStrings.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                // The status of this read is what the method returns when this is the last window
                // processed.
                status = window.getGeneralFieldValueExt(0x1e8, ref fieldText);
                // The 0x1e8 text is paired with the first host ID. For example, hostIds [57, 90]
                // pairs it with 57, while a null or empty list inserts it with a null key.
                if ((hostIds != null) && (hostIds.Count > 0))
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, hostIds[0], Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
            }
            return status;
        }

        /// <summary>
        /// Applies the same tiers, merge rules and return value as computeWindowOutputData to the
        /// Doors list. A null Doors list or doorDataArr gives kInvalidInput before anything is
        /// cleared.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeDoorOutputData(Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxOutputLevelDataArray doorDataArr)
        {
            Autodesk.Revit.DB.ElementId levelId = null;
            string fieldText = null;
            string categoryName = null;
            string typeName = null;
            Jalranix.BrxUtils.BrxIntArray elementIds = null;
            Jalranix.BrxUtils.BrxIntArray hostIds = null;
            Jalranix.BrxData.BrxBbiQuantityIdData quantityIdData = null;
            bool isExcluded = false;
            int foundIndex = 0;
            Jalranix.BrxEnums.ResultStatus status = Jalranix.BrxEnums.ResultStatus.kOk;
            if (((typeData == null) || (typeData.BuildingData == null)) || ((typeData.BuildingData.Doors == null) || (doorDataArr == null)))
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // Prior contents are discarded, so each call rebuilds the door grouping from scratch.
            doorDataArr.removeAll();
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            int count = typeData.BuildingData.Doors.size();
            for (int index = 0; index < count; index++)
            {
                string levelName = null;
                Jalranix.BrxData.BrxWDODoorData door = typeData.BuildingData.Doors.getAt(index) as Jalranix.BrxData.BrxWDODoorData;
                if (door == null)
                {
                    continue;
                }
                // Excluded doors are skipped before they can create level, category or type nodes.
                status = door.getFieldValue(9, ref isExcluded);
                if (isExcluded)
                {
                    continue;
                }
                status = door.getFieldValue(1, ref levelId);
                if (levelId != null)
                {
                    // The level element's Name is the grouping key, so two level elements with the
                    // same name merge into one node.
                    levelName = Jalranix.BrxData.BrxElementId.getElement(levelId).Name;
                }
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager.getString("Str_Non_Associated_Level");
                }
                Jalranix.BrxData.BrxOutputLevelData levelData;
                if (doorDataArr.find(levelName, ref foundIndex))
                {
                    levelData = doorDataArr.getAt(foundIndex) as Jalranix.BrxData.BrxOutputLevelData;
                }
                else
                {
                    levelData = new Jalranix.BrxData.BrxOutputLevelData(levelName);
                    doorDataArr.add(levelData);
                }
                // A level node that is missing or has no Items array causes the door to be
                // skipped. A node appended just above stays in doorDataArr even then.
                if ((levelData == null) || (levelData.Items == null))
                {
                    continue;
                }
                status = door.getGeneralFieldValue(0x1e6, ref categoryName);
                Jalranix.BrxData.BrxOutputItemData categoryData;
                if (levelData.Items.find(categoryName, ref foundIndex))
                {
                    categoryData = levelData.Items.getAt(foundIndex) as Jalranix.BrxData.BrxOutputItemData;
                }
                else
                {
                    categoryData = new Jalranix.BrxData.BrxOutputItemData(categoryName);
                    levelData.Items.add(categoryData);
                }
                if (categoryData == null)
                {
                    continue;
                }
                // As for windows, 0x1e6 and 0x1e7 give the category and type keys, so doors of one
                // type on one level end up in the same type node.
                status = door.getGeneralFieldValue(0x1e7, ref typeName);
                Jalranix.BrxData.BrxOutputItemData typeData2;
                if (categoryData.QuantityDataArray.find(typeName, ref foundIndex))
                {
                    typeData2 = categoryData.QuantityDataArray.getAt(foundIndex) as Jalranix.BrxData.BrxOutputItemData;
                }
                else
                {
                    typeData2 = new Jalranix.BrxData.BrxOutputItemData(typeName);
                    categoryData.QuantityDataArray.add(typeData2);
                }
                if (typeData2 == null)
                {
                    continue;
                }
                Jalranix.BrxData.BrxWDODoorData existingDoor;
                bool isNew;
                Jalranix.BrxData.BrxOutputExtraData extraData;
                // A non-kOk status from add is not an error here. It selects the stored door at
                // foundIndex as the merge target.
                status = typeData2.QuantityDataArray.add(door, ref foundIndex);
                if (status != Jalranix.BrxEnums.ResultStatus.kOk)
                {
                    existingDoor = typeData2.QuantityDataArray.getAt(foundIndex) as Jalranix.BrxData.BrxWDODoorData;
                    isNew = false;
                    extraData = existingDoor.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                else
                {
                    existingDoor = null;
                    isNew = true;
                    extraData = door.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                if (extraData == null)
                {
                    extraData = new Jalranix.BrxData.BrxOutputExtraData();
                    if (isNew)
                    {
                        door.ExtraData = extraData;
                    }
                    else
                    {
                        existingDoor.ExtraData = extraData;
                    }
                }
                // A new door's ExtraData may have been filled by a previous call, so it is reset
                // before the count and lists start.
                if (isNew)
                {
                    extraData.reset();
                }
                extraData.Count = extraData.Count + 1;
                door.getFieldValue(2, ref elementIds);
                door.getFieldValue(10, ref hostIds);
                // A merged door with no ID or host list empties the entry's list. A new door with
                // no list leaves it empty after the reset.
                if (!isNew)
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    else
                    {
                        extraData.IDs.Clear();
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                    else
                    {
                        extraData.HostIDs.Clear();
                    }
                }
                else
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                }
                // The quantity ID lookup keys the field 0 and field 13 texts for the door, as
                // described for windows.
                BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(door.ElementId.ElementId, ref quantityIdData);
                if ((door.getFieldValue(0, ref fieldText) == Jalranix.BrxEnums.ResultStatus.kOk) && (quantityIdData != null))
                {
                    extraData.Strings.insertSorted(fieldText, quantityIdData.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.Strings.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                if ((door.getFieldValue(13, ref fieldText) == Jalranix.BrxEnums.ResultStatus.kOk) && (quantityIdData != null))
                {
                    extraData.ExtraStrings.insertSorted(fieldText, quantityIdData.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.ExtraStrings.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                // This read's status is the return value when this door is the last one processed.
                status = door.getGeneralFieldValueExt(0x1e8, ref fieldText);
                if ((hostIds != null) && (hostIds.Count > 0))
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, hostIds[0], Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
            }
            return status;
        }

        /// <summary>
        /// Groups openings in two tiers only: level, then category, with openings merged directly
        /// in the category node's QuantityDataArray. The category name comes from the element's own
        /// Category rather than from a general field. Only Strings and ExtraStrings2 are filled,
        /// and ExtraStrings2 holds the formatted name of the field 11 host. Null input gives
        /// kInvalidInput as in the other methods. For a fully processed final opening, the return
        /// value is the field 11 read status.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus computeOpeningOutputData(Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxOutputLevelDataArray openingDataArr)
        {
            Autodesk.Revit.DB.ElementId levelId = null;
            string fieldText = null;
            Jalranix.BrxUtils.BrxIntArray elementIds = null;
            Jalranix.BrxUtils.BrxIntArray hostIds = null;
            Autodesk.Revit.DB.ElementId hostId = null;
            Jalranix.BrxData.BrxBbiQuantityIdData quantityIdData = null;
            bool isExcluded = false;
            int foundIndex = 0;
            Jalranix.BrxEnums.ResultStatus status = Jalranix.BrxEnums.ResultStatus.kOk;
            if (((typeData == null) || (typeData.BuildingData == null)) || ((typeData.BuildingData.Openings == null) || (openingDataArr == null)))
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            // The output is emptied before the resource manager check, so a missing manager
            // returns kInvalidInput with an empty array.
            openingDataArr.removeAll();
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            }
            int count = typeData.BuildingData.Openings.size();
            for (int index = 0; index < count; index++)
            {
                string levelName = null;
                Jalranix.BrxData.BrxWDOOpeningData opening = typeData.BuildingData.Openings.getAt(index) as Jalranix.BrxData.BrxWDOOpeningData;
                if (opening == null)
                {
                    continue;
                }
                status = opening.getFieldValue(9, ref isExcluded);
                if (isExcluded)
                {
                    continue;
                }
                status = opening.getFieldValue(1, ref levelId);
                if (levelId != null)
                {
                    // As with windows and doors, an empty level name falls back to the localized
                    // non-associated string below.
                    levelName = Jalranix.BrxData.BrxElementId.getElement(levelId).Name;
                }
                if (string.IsNullOrEmpty(levelName))
                {
                    levelName = resourceManager.getString("Str_Non_Associated_Level");
                }
                Jalranix.BrxData.BrxOutputLevelData levelData;
                if (openingDataArr.find(levelName, ref foundIndex))
                {
                    levelData = openingDataArr.getAt(foundIndex) as Jalranix.BrxData.BrxOutputLevelData;
                }
                else
                {
                    levelData = new Jalranix.BrxData.BrxOutputLevelData(levelName);
                    openingDataArr.add(levelData);
                }
                if ((levelData == null) || (levelData.Items == null))
                {
                    continue;
                }
                // The category check comes after the level node may already have been appended. An
                // opening without a resolvable element or category can therefore leave a level
                // node with no categories.
                Autodesk.Revit.DB.Element openingElement = opening.ElementId.getElement();
                if ((openingElement == null) || (openingElement.Category == null))
                {
                    continue;
                }
                string categoryName = openingElement.Category.Name;
                Jalranix.BrxData.BrxOutputItemData categoryData;
                if (levelData.Items.find(categoryName, ref foundIndex))
                {
                    categoryData = levelData.Items.getAt(foundIndex) as Jalranix.BrxData.BrxOutputItemData;
                }
                else
                {
                    categoryData = new Jalranix.BrxData.BrxOutputItemData(categoryName);
                    levelData.Items.add(categoryData);
                }
                if (categoryData == null)
                {
                    continue;
                }
                Jalranix.BrxData.BrxWDOOpeningData existingOpening;
                bool isNew;
                Jalranix.BrxData.BrxOutputExtraData extraData;
                // Openings merge at the category tier, so openings the array treats as equal on
                // one level and category share a single entry and Count.
                status = categoryData.QuantityDataArray.add(opening, ref foundIndex);
                if (status != Jalranix.BrxEnums.ResultStatus.kOk)
                {
                    existingOpening = categoryData.QuantityDataArray.getAt(foundIndex) as Jalranix.BrxData.BrxWDOOpeningData;
                    isNew = false;
                    extraData = existingOpening.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                else
                {
                    existingOpening = null;
                    isNew = true;
                    extraData = opening.ExtraData as Jalranix.BrxData.BrxOutputExtraData;
                }
                if (extraData == null)
                {
                    extraData = new Jalranix.BrxData.BrxOutputExtraData();
                    if (isNew)
                    {
                        opening.ExtraData = extraData;
                    }
                    else
                    {
                        existingOpening.ExtraData = extraData;
                    }
                }
                // A new entry's ExtraData is reset so values from a previous call do not leak into
                // this pass.
                if (isNew)
                {
                    extraData.reset();
                }
                extraData.Count = extraData.Count + 1;
                opening.getFieldValue(2, ref elementIds);
                opening.getFieldValue(10, ref hostIds);
                // Merged entries clear their ID or host list when this opening has none. New
                // entries keep the reset state.
                if (!isNew)
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    else
                    {
                        extraData.IDs.Clear();
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                    else
                    {
                        extraData.HostIDs.Clear();
                    }
                }
                else
                {
                    if (elementIds != null)
                    {
                        extraData.IDs.addRange(elementIds, true);
                    }
                    if (hostIds != null)
                    {
                        extraData.HostIDs.addRange(hostIds, true);
                    }
                }
                // The field 0 text is keyed by the quantity ID when the read returns kOk and a
                // record is not null, otherwise by null.
                BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(opening.ElementId.ElementId, ref quantityIdData);
                if ((opening.getFieldValue(0, ref fieldText) == Jalranix.BrxEnums.ResultStatus.kOk) && (quantityIdData != null))
                {
                    extraData.Strings.insertSorted(fieldText, quantityIdData.Id, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.Strings.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                status = opening.getFieldValue(11, ref hostId);
                // fieldText still holds the field 0 text at this point. Clearing it keeps that
                // text out of ExtraStrings2 when field 11 gives no host or the host element cannot
                // be found, so such openings get an empty string.
                fieldText = "";
                if (hostId != null)
                {
                    Autodesk.Revit.DB.Element hostElement = Jalranix.BrxData.BrxElementId.getElement(hostId);
                    if (hostElement != null)
                    {
                        // The host element's formatted name replaces the empty default in
                        // fieldText.
                        BrxBuildingBookManager.instance().formatElementName(hostElement, 0, ref fieldText);
                    }
                }
                // The key comes from the first entry of the field 10 host list, while the text
                // comes from the field 11 host. A null or empty list inserts the text with a null
                // key.
                if ((hostIds != null) && (hostIds.Count > 0))
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, hostIds[0], Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
                else
                {
                    extraData.ExtraStrings2.insertSorted(fieldText, null, Jalranix.BrxUtils.BrxStringArray.getStringComparer());
                }
            }
            // If every opening fails the cast, status is never reassigned and the method returns
            // kOk.
            return status;
        }
    }
}
