/*
 * Groups curtain panels, curtain mullions and multi-element parts from the building data into
 * nested output nodes, and sums the totals of equal elements on one stored entry. Each method
 * clears its output array, walks its source array, skips excluded entries and finds or creates a
 * node per key: level, family and type for panels and mullions, and level, category, family and
 * type for parts. The element is then added to the type node. A non-ok add means an equal element
 * is already stored, so this element's count, ID lists and strings are folded into that element's
 * BrxOutputExtraData. Panel and mullion subareas are merged index by index with the equal
 * element's subareas, and instance comments and quantity IDs are gathered into sorted string
 * lists. Each method returns whatever status was last assigned to resultStatus, so an early kOk
 * can be overwritten by a later lookup.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    /** \ingroup BuildingBook
@{
*/
    /// <summary>Represents an output manager.</summary>
    public partial class BrxOutputManager : BrxIBuildingBookOutputManager, IDisposable
    {
        /// <summary>Calculates output data for the Curtain Panel calculation type.</summary>
        /// <param name="typeData">Calculation type data.</param>
        /// <param name="curtainPanelDataArr">Output curtain panel data array.</param>
        /// <returns>Returns a ResultStatus.ResultStatusEnum value indicating success or failure.</returns>
        public ResultStatus computeCurtainPanelOutputData(
          BrxBuildingBookCalculationTypeData typeData,
          BrxOutputLevelDataArray curtainPanelDataArr)
        {
            // Invalid input returns before the output array is cleared, so the caller's array
            // keeps its previous content in that case.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.CurtainPanels == null || curtainPanelDataArr == null))
                return ResultStatus.kInvalidInput;
            // Clearing first keeps repeated calls from adding new totals onto nodes left over from
            // an earlier run.
            curtainPanelDataArr.removeAll();
            // If CurtainPanels is empty, the loop never runs and kOk is returned with an empty
            // output array.
            ResultStatus resultStatus = ResultStatus.kOk;
            int pos = 0;
            // entryText is one buffer reused by every string field read by ref and every comment
            // read in this method, at both panel and subarea level.
            string entryText = null;
            // Both managers are fetched with the same module key. The only effect of either in
            // this method is the null check below.
            BrxResourceManager resourceManager1 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            // This check runs after removeAll, so a missing resource manager leaves the caller
            // with an emptied array and kInvalidInput.
            if (resourceManager1 == null || resourceManager2 == null)
                return ResultStatus.kInvalidInput;
            // The count is read once, before the loop.
            int size = typeData.BuildingData.CurtainPanels.size();
            for (int panelIndex = 0; panelIndex < size; ++panelIndex)
            {
                // Entries that are not BrxCurtainPanelData are skipped, and so are panels whose Id
                // is at or above ReservedId.kFirstViewportFormsId. The comparison is strict, so an
                // Id equal to that value is skipped.
                if (typeData.BuildingData.CurtainPanels.getAt(panelIndex) is BrxCurtainPanelData curtainPanelData && curtainPanelData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    bool excluded = false;
                    // Field 10 is read as a bool, and true leaves the panel out. The status of
                    // this read overwrites resultStatus for every panel, excluded or not.
                    resultStatus = curtainPanelData.getFieldValue(10, ref excluded);
                    if (!excluded)
                    {
                        // These three strings are the grouping keys, nested as level, then family,
                        // then type, even though type is read before family.
                        string level = curtainPanelData.getLevel();
                        string type = curtainPanelData.getType();
                        string family = curtainPanelData.getFamily();
                        BrxOutputLevelData levelData;
                        // pos is shared by every find and add in this method. It is only valid
                        // right after the call that set it, so reads must follow their own find
                        // directly.
                        if (curtainPanelDataArr.find(level, ref pos))
                        {
                            // If the entry at pos is not a BrxOutputLevelData, the cast gives null
                            // and the panel is dropped by the check below.
                            levelData = curtainPanelDataArr.getAt(pos) as BrxOutputLevelData;
                        }
                        else
                        {
                            // The new level node is added without reading a position back. pos
                            // keeps whatever the failed find left in it, and it is not read again
                            // before the next find.
                            levelData = new BrxOutputLevelData(level);
                            curtainPanelDataArr.add(levelData);
                        }
                        // If the lookup at pos does not yield a BrxOutputLevelData, or the level
                        // has no Items, the panel is left out.
                        if (levelData != null && levelData.Items != null)
                        {
                            // Family nodes are looked up in the level's Items, not in a
                            // QuantityDataArray as at the deeper levels.
                            BrxOutputItemData familyItem;
                            if (levelData.Items.find(family, ref pos))
                            {
                                familyItem = levelData.Items.getAt(pos) as BrxOutputItemData;
                            }
                            else
                            {
                                // Family and type nodes here get two empty strings besides their
                                // name. The mullion and multi-element methods use the one-argument
                                // constructor instead.
                                string emptyText = "";
                                familyItem = new BrxOutputItemData(family, emptyText, emptyText);
                                levelData.Items.add(familyItem);
                            }
                            // A null QuantityDataArray on the family node drops the panel, just as
                            // a null Items does at level.
                            if (familyItem != null && familyItem.QuantityDataArray != null)
                            {
                                BrxOutputItemData typeItem;
                                // Type nodes live in the family's QuantityDataArray, and their own
                                // QuantityDataArray holds the panels themselves.
                                if (familyItem.QuantityDataArray.find(type, ref pos))
                                {
                                    typeItem = familyItem.QuantityDataArray.getAt(pos) as BrxOutputItemData;
                                }
                                else
                                {
                                    string emptyText = "";
                                    typeItem = new BrxOutputItemData(type, emptyText, emptyText);
                                    familyItem.QuantityDataArray.add(typeItem);
                                }
                                // add places the panel in the type's sorted array. When it does
                                // not return ok, the code takes the element already at pos as an
                                // equal panel that was added earlier, and folds this panel's data
                                // into that one.
                                resultStatus = typeItem.QuantityDataArray.add(curtainPanelData, ref pos);
                                BrxCurtainPanelData equalPanel;
                                bool isNewEntry;
                                BrxOutputExtraData brxOutputExtraData;
                                // isNewEntry is true only when this panel became a new entry. Totals
                                // then start from zero on the panel's own ExtraData. When isNewEntry is
                                // false, they accumulate on the earlier equal panel,
                                // equalPanel.
                                if (resultStatus != ResultStatus.kOk)
                                {
                                    // The cast result is used without a null check. The entry at
                                    // pos must therefore be a BrxCurtainPanelData whenever add
                                    // reports a duplicate.
                                    equalPanel = typeItem.QuantityDataArray.getAt(pos) as BrxCurtainPanelData;
                                    isNewEntry = false;
                                    brxOutputExtraData = equalPanel.ExtraData as BrxOutputExtraData;
                                }
                                else
                                {
                                    equalPanel = null;
                                    isNewEntry = true;
                                    brxOutputExtraData = curtainPanelData.ExtraData as BrxOutputExtraData;
                                }
                                // If the holder has no BrxOutputExtraData, or holds some other
                                // ExtraData type, a new one is attached to the holder. Later equal
                                // panels then find it and keep adding to it.
                                if (brxOutputExtraData == null)
                                {
                                    brxOutputExtraData = new BrxOutputExtraData();
                                    if (isNewEntry)
                                        curtainPanelData.ExtraData = brxOutputExtraData;
                                    else
                                        equalPanel.ExtraData = brxOutputExtraData;
                                }
                                // ExtraData stays on the element objects between runs, so a new
                                // entry is reset to drop totals from a previous run. Duplicates
                                // must not reset, or earlier merged panels would be lost.
                                if (isNewEntry)
                                    brxOutputExtraData.reset();
                                // Count is the number of panels merged into this entry. With three
                                // equal panels, the first resets to zero and then counts 1, the
                                // second makes 2 and the third makes 3.
                                brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                BrxIntArray hostIds = null;
                                // Field 11 gives the host ID list and field 3 the element ID list.
                                // Both are read from the current panel, not from the equal one.
                                curtainPanelData.getFieldValue(11, ref hostIds);
                                BrxIntArray ids = null;
                                curtainPanelData.getFieldValue(3, ref ids);
                                // A null host ID list clears the whole accumulated list, including
                                // IDs merged from equal panels processed earlier.
                                if (hostIds != null)
                                    brxOutputExtraData.HostIDs.addRange(hostIds, true);
                                else
                                    brxOutputExtraData.HostIDs.Clear();
                                // Just as for host IDs, a null ID list empties all IDs gathered so
                                // far on this entry.
                                if (ids != null)
                                    brxOutputExtraData.IDs.addRange(ids, true);
                                else
                                    brxOutputExtraData.IDs.Clear();
                                // Field 0 supplies the text stored in Strings for this panel.
                                curtainPanelData.getFieldValue(0, ref entryText);
                                BrxBbiQuantityIdData quantityIdData = null;
                                // The text is stored with the panel's quantity ID when the lookup
                                // succeeds and yields data. Otherwise it is stored with a null ID.
                                // Both cases use the shared string comparer, so Strings stays
                                // ordered.
                                if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainPanelData.ElementId.ElementId, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
                                    brxOutputExtraData.Strings.insertSorted(entryText, quantityIdData.Id, BrxStringArray.getStringComparer());
                                else
                                    brxOutputExtraData.Strings.insertSorted(entryText, null, BrxStringArray.getStringComparer());
                                BrxQuantityDataArray subareas = null;
                                // Field 1 holds the subarea list, and the status of this read
                                // replaces resultStatus.
                                resultStatus = curtainPanelData.getFieldValue(1, ref subareas);
                                if (subareas != null)
                                {
                                    BrxQuantityDataArray equalPanelSubareas = null;
                                    // For a duplicate, the equal panel's subareas receive the
                                    // totals. If that panel has no subarea list, continue moves to
                                    // the next panel, so none of this panel's subareas are merged.
                                    if (equalPanel != null)
                                    {
                                        resultStatus = equalPanel.getFieldValue(1, ref equalPanelSubareas);
                                        if (equalPanelSubareas == null)
                                            continue;
                                    }
                                    else
                                        equalPanelSubareas = null;
                                    // Subareas are paired by index with the equal panel's
                                    // subareas, not by name or ID.
                                    int subareaCount = subareas.size();
                                    for (int subareaIndex = 0; subareaIndex < subareaCount; ++subareaIndex)
                                    {
                                        // Entries that are not BrxCurtainPanelSubareaData are
                                        // skipped, but their index still counts for the pairing.
                                        if (subareas.getAt(subareaIndex) is BrxCurtainPanelSubareaData curtainPanelSubareaData)
                                        {
                                            BrxCurtainPanelSubareaData panelSubareaData;
                                            // If the equal panel has fewer subareas, the extra
                                            // ones keep their totals on this panel's own subarea.
                                            // For example, with three subareas here and two on the
                                            // equal panel, index 2 uses its own ExtraData.
                                            if (equalPanelSubareas != null && equalPanelSubareas.size() > subareaIndex)
                                            {
                                                panelSubareaData = equalPanelSubareas.getAt(subareaIndex) as BrxCurtainPanelSubareaData;
                                                // A paired entry of the wrong type skips only this
                                                // subarea, not the rest of the panel.
                                                if (panelSubareaData == null)
                                                    continue;
                                            }
                                            else
                                                panelSubareaData = null;
                                            // Totals go to the paired subarea when there is one,
                                            // otherwise to the current subarea.
                                            BrxOutputExtraData subareaExtraData = panelSubareaData != null ? panelSubareaData.ExtraData as BrxOutputExtraData : curtainPanelSubareaData.ExtraData as BrxOutputExtraData;
                                            // A missing ExtraData is created on the same holder
                                            // that was chosen above, so later equal panels find it
                                            // at the same index.
                                            if (subareaExtraData == null)
                                            {
                                                subareaExtraData = new BrxOutputExtraData();
                                                if (panelSubareaData != null)
                                                    panelSubareaData.ExtraData = subareaExtraData;
                                                else
                                                    curtainPanelSubareaData.ExtraData = subareaExtraData;
                                            }
                                            // The reset follows isNewEntry, that is, whether the panel
                                            // itself was new, not whether this subarea's ExtraData
                                            // was just created.
                                            if (isNewEntry)
                                                subareaExtraData.reset();
                                            // ids is reused here for the subarea's ID list
                                            // (field 2). The panel-level IDs were already copied
                                            // above.
                                            curtainPanelSubareaData.getFieldValue(1, ref entryText);
                                            // The subarea name from field 1 is stored without a
                                            // quantity ID.
                                            subareaExtraData.Strings.insertSorted(entryText, null, BrxStringArray.getStringComparer());
                                            // The status of the field 2 read replaces resultStatus
                                            // before the element loop.
                                            resultStatus = curtainPanelSubareaData.getFieldValue(2, ref ids);
                                            if (ids != null)
                                            {
                                                // Count is increased by the number of IDs, not by
                                                // one. With Count at 4 and three IDs, it becomes 7.
                                                subareaExtraData.Count = ids.Count + subareaExtraData.Count;
                                                subareaExtraData.IDs.addRange(ids, true);
                                            }
                                            else
                                            {
                                                // A null ID list sets Count to zero and clears the
                                                // IDs, which discards what earlier equal panels
                                                // added to this subarea.
                                                subareaExtraData.Count = 0;
                                                subareaExtraData.IDs.Clear();
                                            }
                                            // Each element of the subarea can add one comment
                                            // entry to ExtraStrings.
                                            int elementCount = curtainPanelSubareaData.ElementIds.Size;
                                            for (int elementIndex = 0; elementIndex < elementCount; ++elementIndex)
                                            {
                                                // getElementAt can return null, and such elements
                                                // are skipped.
                                                Autodesk.Revit.DB.Element elementAt = curtainPanelSubareaData.ElementIds.getElementAt(elementIndex);
                                                if (elementAt != null)
                                                {
                                                    // Every element lookup overwrites resultStatus, so
                                                    // the last element's lookup can decide what the
                                                    // method returns.
                                                    resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elementAt.Id, ref quantityIdData);
                                                    if (quantityIdData != null)
                                                    {
                                                        // The text comes from the built-in instance comments
                                                        // parameter. It falls back to a single space, so a
                                                        // missing or valueless parameter still yields a
                                                        // non-empty string.
                                                        Autodesk.Revit.DB.Parameter parameter = elementAt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (parameter != null && parameter.HasValue)
                                                            entryText = parameter.AsString();
                                                        else
                                                            entryText = " ";
                                                        // A comment is stored only with a quantity ID.
                                                        // Elements without one, or whose AsString gives null
                                                        // or empty, add nothing. The mullion method stores
                                                        // such comments with a null ID.
                                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null && !string.IsNullOrEmpty(entryText))
                                                            subareaExtraData.ExtraStrings.insertSorted(entryText, quantityIdData.Id, BrxStringArray.getStringComparer());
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
            // The result is the last assigned status, for example a failed quantity lookup on the
            // final subarea element, even when every panel was grouped.
            return resultStatus;
        }

        /// <summary>Calculates output data for the Curtain Mullion calculation type.</summary>
        /// <param name="typeData">Calculation type data.</param>
        /// <param name="curtainMullionDataArr">Output curtain mullion data array.</param>
        /// <returns>Returns a ResultStatus.ResultStatusEnum value indicating success or failure.</returns>
        public ResultStatus computeCurtainMullionOutputData(
          BrxBuildingBookCalculationTypeData typeData,
          BrxOutputItemDataArray curtainMullionDataArr)
        {
            // Returns before clearing, so the caller's array is untouched on invalid input.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.CurtainMullions == null || curtainMullionDataArr == null))
                return ResultStatus.kInvalidInput;
            // The output array is emptied so that totals from a previous call are not added to.
            curtainMullionDataArr.removeAll();
            ResultStatus resultStatus = ResultStatus.kOk;
            string entryText = null;
            int pos = 0;
            // intValue1 only receives field 7 of each subarea. The call's status is what reaches
            // resultStatus.
            int intValue1 = -1;
            // The manager is only null-checked. A null manager returns kInvalidInput after the
            // output array has already been cleared.
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
                return ResultStatus.kInvalidInput;
            int size = typeData.BuildingData.CurtainMullions.size();
            for (int mullionIndex = 0; mullionIndex < size; ++mullionIndex)
            {
                // Entries that are not BrxCurtainMullionData are skipped.
                if (typeData.BuildingData.CurtainMullions.getAt(mullionIndex) is BrxCurtainMullionData curtainMullionData)
                {
                    bool excluded = false;
                    // Field 6 is the exclusion flag here. It is read before the reserved Id test,
                    // so mullions with reserved Ids still overwrite resultStatus.
                    resultStatus = curtainMullionData.getFieldValue(6, ref excluded);
                    if (!excluded && curtainMullionData.Id < (int)ReservedId.kFirstViewportFormsId)
                    {
                        string level = curtainMullionData.getLevel();
                        string type = curtainMullionData.getType();
                        string family = curtainMullionData.getFamily();
                        // At level the mullion output uses BrxOutputItemData nodes with
                        // QuantityDataArray children, where the panel output uses
                        // BrxOutputLevelData with Items.
                        BrxOutputItemData levelItem;
                        if (curtainMullionDataArr.find(level, ref pos))
                        {
                            levelItem = curtainMullionDataArr.getAt(pos) as BrxOutputItemData;
                        }
                        else
                        {
                            levelItem = new BrxOutputItemData(level);
                            curtainMullionDataArr.add(levelItem);
                        }
                        // Unlike the panel method, QuantityDataArray is used without a null check
                        // at the family and type levels.
                        if (levelItem != null)
                        {
                            BrxOutputItemData familyItem;
                            if (levelItem.QuantityDataArray.find(family, ref pos))
                            {
                                familyItem = levelItem.QuantityDataArray.getAt(pos) as BrxOutputItemData;
                            }
                            else
                            {
                                familyItem = new BrxOutputItemData(family);
                                levelItem.QuantityDataArray.add(familyItem);
                            }
                            if (familyItem != null)
                            {
                                BrxOutputItemData typeItem;
                                if (familyItem.QuantityDataArray.find(type, ref pos))
                                {
                                    typeItem = familyItem.QuantityDataArray.getAt(pos) as BrxOutputItemData;
                                }
                                else
                                {
                                    typeItem = new BrxOutputItemData(type);
                                    familyItem.QuantityDataArray.add(typeItem);
                                }
                                if (typeItem != null)
                                {
                                    // When add does not return ok, the element at pos is taken as
                                    // an equal mullion that is already stored, and totals
                                    // accumulate on that one.
                                    resultStatus = typeItem.QuantityDataArray.add(curtainMullionData, ref pos);
                                    BrxCurtainMullionData equalMullion;
                                    bool isNewEntry;
                                    BrxOutputExtraData brxOutputExtraData;
                                    if (resultStatus != ResultStatus.kOk)
                                    {
                                        // The cast is not null-checked. A duplicate at pos must
                                        // be a BrxCurtainMullionData.
                                        equalMullion = typeItem.QuantityDataArray.getAt(pos) as BrxCurtainMullionData;
                                        isNewEntry = false;
                                        brxOutputExtraData = equalMullion.ExtraData as BrxOutputExtraData;
                                    }
                                    else
                                    {
                                        equalMullion = null;
                                        isNewEntry = true;
                                        brxOutputExtraData = curtainMullionData.ExtraData as BrxOutputExtraData;
                                    }
                                    // A missing extra data object is created and attached to
                                    // whichever mullion holds the totals, so later equal mullions
                                    // reuse it.
                                    if (brxOutputExtraData == null)
                                    {
                                        brxOutputExtraData = new BrxOutputExtraData();
                                        if (isNewEntry)
                                            curtainMullionData.ExtraData = brxOutputExtraData;
                                        else
                                            equalMullion.ExtraData = brxOutputExtraData;
                                    }
                                    // The reset clears totals left on the element by an earlier
                                    // run. It is done only for new entries so that duplicates keep
                                    // adding.
                                    if (isNewEntry)
                                        brxOutputExtraData.reset();
                                    // One is added per merged mullion, so two equal mullions give
                                    // Count 2 on the first one.
                                    brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                    BrxIntArray ids = null;
                                    // Field 5 holds the ID list and field 7 the host ID list.
                                    curtainMullionData.getFieldValue(5, ref ids);
                                    BrxIntArray hostIds = null;
                                    curtainMullionData.getFieldValue(7, ref hostIds);
                                    // A new entry replaces its ID lists with this mullion's lists
                                    // and empties Strings. A duplicate appends to the stored lists
                                    // instead. In both cases a null list clears the stored one.
                                    if (isNewEntry)
                                    {
                                        if (ids != null)
                                        {
                                            brxOutputExtraData.IDs.Clear();
                                            brxOutputExtraData.IDs.addRange(ids, true);
                                        }
                                        else
                                            brxOutputExtraData.IDs.Clear();
                                        if (hostIds != null)
                                        {
                                            brxOutputExtraData.HostIDs.Clear();
                                            brxOutputExtraData.HostIDs.addRange(hostIds, true);
                                        }
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                        brxOutputExtraData.Strings.clear();
                                    }
                                    else
                                    {
                                        if (ids != null)
                                            brxOutputExtraData.IDs.addRange(ids, true);
                                        else
                                            brxOutputExtraData.IDs.Clear();
                                        if (hostIds != null)
                                            brxOutputExtraData.HostIDs.addRange(hostIds, true);
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                    }
                                    // Field 0 gives the mullion's text, stored with its quantity
                                    // ID when the lookup succeeds, or with a null ID otherwise.
                                    curtainMullionData.getFieldValue(0, ref entryText);
                                    BrxBbiQuantityIdData quantityIdData = null;
                                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainMullionData.ElementId.ElementId, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
                                        brxOutputExtraData.Strings.insertSorted(entryText, quantityIdData.Id, BrxStringArray.getStringComparer());
                                    else
                                        brxOutputExtraData.Strings.insertSorted(entryText, null, BrxStringArray.getStringComparer());
                                    BrxQuantityDataArray subareas = null;
                                    // Field 2 holds the subarea list here, not field 1 as for
                                    // panels.
                                    resultStatus = curtainMullionData.getFieldValue(2, ref subareas);
                                    if (subareas != null)
                                    {
                                        BrxQuantityDataArray equalMullionSubareas = null;
                                        // If the equal mullion has no subarea list, continue skips
                                        // the rest of this mullion.
                                        if (equalMullion != null)
                                        {
                                            resultStatus = equalMullion.getFieldValue(2, ref equalMullionSubareas);
                                            if (equalMullionSubareas == null)
                                                continue;
                                        }
                                        else
                                            equalMullionSubareas = null;
                                        int subareaCount = subareas.size();
                                        // Subareas are paired with the equal mullion's subareas by
                                        // index.
                                        for (int subareaIndex = 0; subareaIndex < subareaCount; ++subareaIndex)
                                        {
                                            if (subareas.getAt(subareaIndex) is BrxCurtainMullionSubareaData mullionSubareaData)
                                            {
                                                BrxCurtainMullionSubareaData equalMullionSubarea;
                                                // If the equal mullion has fewer subareas, the extra
                                                // ones here have no partner and keep their totals on
                                                // this mullion's own subarea.
                                                if (equalMullionSubareas != null && equalMullionSubareas.size() > subareaIndex)
                                                {
                                                    equalMullionSubarea = equalMullionSubareas.getAt(subareaIndex) as BrxCurtainMullionSubareaData;
                                                    // A paired entry of the wrong type skips only this
                                                    // subarea.
                                                    if (equalMullionSubarea == null)
                                                        continue;
                                                }
                                                else
                                                    equalMullionSubarea = null;
                                                // For a new entry, each subarea gets a fresh
                                                // BrxOutputExtraData that replaces whatever it held.
                                                // No reset is needed, and brxOutputExtraData now
                                                // refers to the subarea, not to the mullion.
                                                if (isNewEntry)
                                                {
                                                    brxOutputExtraData = new BrxOutputExtraData();
                                                    // ids is reused for the subarea's field 5 ID
                                                    // list. Its count becomes the subarea count.
                                                    mullionSubareaData.getFieldValue(5, ref ids);
                                                    if (ids != null)
                                                    {
                                                        // Count starts at the number of IDs. Five IDs give
                                                        // Count 5.
                                                        brxOutputExtraData.Count = ids.Count;
                                                        brxOutputExtraData.IDs.Clear();
                                                        brxOutputExtraData.IDs.addRange(ids, true);
                                                    }
                                                    else
                                                    {
                                                        brxOutputExtraData.Count = 0;
                                                        brxOutputExtraData.IDs.Clear();
                                                    }
                                                    // The fresh object is attached only after it is
                                                    // filled, so a later duplicate finds the subarea's
                                                    // own totals.
                                                    mullionSubareaData.ExtraData = brxOutputExtraData;
                                                }
                                                else
                                                {
                                                    // A duplicate adds to the paired subarea's
                                                    // ExtraData, or to its own when it has no partner.
                                                    // Without an existing ExtraData the subarea is
                                                    // skipped, so nothing is created on this path.
                                                    brxOutputExtraData = equalMullionSubarea == null ? mullionSubareaData.ExtraData as BrxOutputExtraData : equalMullionSubarea.ExtraData as BrxOutputExtraData;
                                                    if (brxOutputExtraData == null)
                                                        continue;
                                                    mullionSubareaData.getFieldValue(5, ref ids);
                                                    if (ids != null)
                                                    {
                                                        // IDs are added to the stored count. A stored 5 with
                                                        // three new IDs gives 8.
                                                        brxOutputExtraData.Count = ids.Count + brxOutputExtraData.Count;
                                                        brxOutputExtraData.IDs.addRange(ids, true);
                                                    }
                                                    else
                                                    {
                                                        // A null list sets Count to zero and empties the
                                                        // IDs, which drops the totals gathered from earlier
                                                        // equal mullions.
                                                        brxOutputExtraData.Count = 0;
                                                        brxOutputExtraData.IDs.Clear();
                                                    }
                                                }
                                                // The status of this read replaces resultStatus
                                                // before the element loop.
                                                resultStatus = mullionSubareaData.getFieldValue(7, ref intValue1);
                                                // Each element of the subarea adds one entry to
                                                // ExtraStrings.
                                                int elementCount = mullionSubareaData.ElementIds.Size;
                                                for (int elementIndex = 0; elementIndex < elementCount; ++elementIndex)
                                                {
                                                    Autodesk.Revit.DB.Element elementAt = mullionSubareaData.ElementIds.getElementAt(elementIndex);
                                                    if (elementAt != null)
                                                    {
                                                        // The instance comments parameter supplies the text,
                                                        // and a single space is used when it is missing or
                                                        // has no value.
                                                        Autodesk.Revit.DB.Parameter parameter = elementAt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        if (parameter != null && parameter.HasValue)
                                                            entryText = parameter.AsString();
                                                        else
                                                            entryText = " ";
                                                        // Each element's lookup overwrites resultStatus.
                                                        resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elementAt.Id, ref quantityIdData);
                                                        // Unlike panel subareas, a comment is stored even
                                                        // without a quantity ID, then with a null ID.
                                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null)
                                                            brxOutputExtraData.ExtraStrings.insertSorted(entryText, quantityIdData.Id, BrxStringArray.getStringComparer());
                                                        else
                                                            brxOutputExtraData.ExtraStrings.insertSorted(entryText, null, BrxStringArray.getStringComparer());
                                                    }
                                                }
                                                // entryText is overwritten here with the subarea
                                                // name from field 1. The comment values above are
                                                // already stored.
                                                mullionSubareaData.getFieldValue(1, ref entryText);
                                                // The subarea name goes into Strings with no
                                                // quantity ID, for new and duplicate subareas alike.
                                                brxOutputExtraData.Strings.insertSorted(entryText, null, BrxStringArray.getStringComparer());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns the last assigned status, often the result of the final element's quantity
            // lookup.
            return resultStatus;
        }

        /// <summary>Calculates output data for the Multi Element calculation type.</summary>
        /// <param name="typeData">Calculation type data.</param>
        /// <param name="multielemDataArr">Output multi-element data array.</param>
        /// <returns>Returns a ResultStatus.ResultStatusEnum value indicating success or failure.</returns>
        public ResultStatus computeMultielemOutputData(
          BrxBuildingBookCalculationTypeData typeData,
          BrxOutputLevelDataArray multielemDataArr)
        {
            // No resource manager is checked in this method, and no reserved Id filter is applied
            // to parts.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.MultiElementParts == null || multielemDataArr == null))
                return ResultStatus.kInvalidInput;
            // The array is emptied before grouping so that totals from a previous call are not
            // added to.
            multielemDataArr.removeAll();
            ResultStatus resultStatus = ResultStatus.kOk;
            // The key strings are declared outside the loop and refilled by ref for each part.
            // Each one is read just before its find.
            int pos = 0;
            string level = null;
            string category = null;
            string type = null;
            string family = null;
            int size = typeData.BuildingData.MultiElementParts.size();
            for (int partIndex = 0; partIndex < size; ++partIndex)
            {
                // Entries that are not BrxMultiElementPartData are skipped.
                if (typeData.BuildingData.MultiElementParts.getAt(partIndex) is BrxMultiElementPartData multiElementPartData)
                {
                    bool excluded = false;
                    // Field 8 is the exclusion flag for parts.
                    resultStatus = multiElementPartData.getFieldValue(8, ref excluded);
                    if (!excluded)
                    {
                        // The level comes from field 12, not from a getLevel call as for panels
                        // and mullions.
                        resultStatus = multiElementPartData.getFieldValue(12, ref level);
                        BrxOutputLevelData levelData;
                        // Parts are grouped four deep: level, then category, then family, then
                        // type.
                        if (multielemDataArr.find(level, ref pos))
                        {
                            levelData = multielemDataArr.getAt(pos) as BrxOutputLevelData;
                        }
                        else
                        {
                            levelData = new BrxOutputLevelData(level);
                            multielemDataArr.add(levelData);
                        }
                        // If the level node is not a BrxOutputLevelData, or has no Items, the part
                        // is dropped.
                        if (levelData != null && levelData.Items != null)
                        {
                            // Field 9 gives the category key, looked up in the level's Items.
                            resultStatus = multiElementPartData.getFieldValue(9, ref category);
                            BrxOutputItemData categoryItem;
                            if (levelData.Items.find(category, ref pos))
                            {
                                categoryItem = levelData.Items.getAt(pos) as BrxOutputItemData;
                            }
                            else
                            {
                                categoryItem = new BrxOutputItemData(category);
                                levelData.Items.add(categoryItem);
                            }
                            if (categoryItem != null)
                            {
                                // Field 10 gives the family key. Field 11 below gives the type
                                // key.
                                resultStatus = multiElementPartData.getFieldValue(10, ref family);
                                BrxOutputItemData familyItem;
                                if (categoryItem.QuantityDataArray.find(family, ref pos))
                                {
                                    familyItem = categoryItem.QuantityDataArray.getAt(pos) as BrxOutputItemData;
                                }
                                else
                                {
                                    familyItem = new BrxOutputItemData(family);
                                    categoryItem.QuantityDataArray.add(familyItem);
                                }
                                if (familyItem != null)
                                {
                                    resultStatus = multiElementPartData.getFieldValue(11, ref type);
                                    BrxOutputItemData typeItem;
                                    // Type nodes hold the parts themselves in their
                                    // QuantityDataArray.
                                    if (familyItem.QuantityDataArray.find(type, ref pos))
                                    {
                                        typeItem = familyItem.QuantityDataArray.getAt(pos) as BrxOutputItemData;
                                    }
                                    else
                                    {
                                        typeItem = new BrxOutputItemData(type);
                                        familyItem.QuantityDataArray.add(typeItem);
                                    }
                                    if (typeItem != null)
                                    {
                                        // When add does not return ok, the entry at pos is taken
                                        // as an equal part that is already stored, and totals
                                        // accumulate on it.
                                        resultStatus = typeItem.QuantityDataArray.add(multiElementPartData, ref pos);
                                        BrxMultiElementPartData elementPartData;
                                        bool isNewEntry;
                                        BrxOutputExtraData brxOutputExtraData;
                                        if (resultStatus != ResultStatus.kOk)
                                        {
                                            // ExtraData is read from this cast directly, so a
                                            // reported duplicate must have a
                                            // BrxMultiElementPartData at pos.
                                            elementPartData = typeItem.QuantityDataArray.getAt(pos) as BrxMultiElementPartData;
                                            isNewEntry = false;
                                            brxOutputExtraData = elementPartData.ExtraData as BrxOutputExtraData;
                                        }
                                        else
                                        {
                                            elementPartData = null;
                                            isNewEntry = true;
                                            brxOutputExtraData = multiElementPartData.ExtraData as BrxOutputExtraData;
                                        }
                                        // Missing extra data is created on the part that holds the
                                        // totals.
                                        if (brxOutputExtraData == null)
                                        {
                                            brxOutputExtraData = new BrxOutputExtraData();
                                            if (isNewEntry)
                                                multiElementPartData.ExtraData = brxOutputExtraData;
                                            else
                                                elementPartData.ExtraData = brxOutputExtraData;
                                        }
                                        // The reset is done only for new entries, so stale totals
                                        // from a previous run are dropped and duplicates keep
                                        // adding.
                                        if (isNewEntry)
                                            brxOutputExtraData.reset();
                                        // One is added per merged part. Three equal parts give
                                        // Count 3.
                                        brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                        BrxIntArray hostIds = null;
                                        // Only host IDs, from field 7, are gathered for parts. No
                                        // element ID list is read in this method.
                                        multiElementPartData.getFieldValue(7, ref hostIds);
                                        // A new entry replaces its host IDs with this part's list
                                        // and empties Strings. A duplicate appends instead. A null
                                        // list clears the stored host IDs in both cases.
                                        if (isNewEntry)
                                        {
                                            if (hostIds != null)
                                            {
                                                brxOutputExtraData.HostIDs.Clear();
                                                brxOutputExtraData.HostIDs.addRange(hostIds, true);
                                            }
                                            else
                                                brxOutputExtraData.HostIDs.Clear();
                                            brxOutputExtraData.Strings.clear();
                                        }
                                        else if (hostIds != null)
                                            brxOutputExtraData.HostIDs.addRange(hostIds, true);
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                        // The text is filled by
                                        // BrxUtil.getMultiPartRevitIDsForExport only when the
                                        // element is a Revit Part. Otherwise it stays empty.
                                        string text = "";
                                        Autodesk.Revit.DB.Element element = multiElementPartData.ElementId.getElement();
                                        Autodesk.Revit.DB.Part part = element as Autodesk.Revit.DB.Part;
                                        if (part != null)
                                            BrxUtil.getMultiPartRevitIDsForExport(part, ref text);
                                        else
                                            text = "";
                                        BrxBbiQuantityIdData quantityIdData = null;
                                        // The status and quantityIdData from this lookup are used
                                        // for both string lists below.
                                        resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(multiElementPartData.ElementId.ElementId, ref quantityIdData);
                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null)
                                            brxOutputExtraData.Strings.insertSorted(text, quantityIdData.Id, BrxStringArray.getStringComparer());
                                        else
                                            brxOutputExtraData.Strings.insertSorted(text, null, BrxStringArray.getStringComparer());
                                        // The text is reset to a single space, so a null element
                                        // or a missing or valueless comment still stores a space
                                        // rather than the Part text.
                                        text = " ";
                                        if (element != null)
                                        {
                                            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (parameter != null && parameter.HasValue)
                                                text = parameter.AsString();
                                        }
                                        // The same condition as for Strings is used, so both lists
                                        // receive entries under the same quantity ID.
                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null)
                                            brxOutputExtraData.ExtraStrings.insertSorted(text, quantityIdData.Id, BrxStringArray.getStringComparer());
                                        else
                                            brxOutputExtraData.ExtraStrings.insertSorted(text, null, BrxStringArray.getStringComparer());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result is the status of the last part's quantity lookup, or of a later field
            // read if the last part was excluded or dropped.
            return resultStatus;
        }
    }
    /** @} */
}
