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
            // Every input must be present. Otherwise the method returns invalid before touching
            // the output array, so the caller's previous contents stay.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.CurtainPanels == null || curtainPanelDataArr == null))
                return ResultStatus.kInvalidInput;
            // The output is rebuilt from scratch on every call. Groups from an earlier run are
            // never merged with this one.
            curtainPanelDataArr.removeAll();
            ResultStatus resultStatus = ResultStatus.kOk;
            int pos1 = 0;
            string stringValue1 = null;
            // Neither resource manager is used further down, but both must be available or the
            // method stops as invalid. This happens after the output has already been cleared.
            BrxResourceManager resourceManager1 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            BrxResourceManager resourceManager2 = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager1 == null || resourceManager2 == null)
                return ResultStatus.kInvalidInput;
            // Panels are grouped three levels deep: level, then family, then type. Inside each
            // type, equal panels collapse into one entry that carries the totals in its ExtraData.
            int size = typeData.BuildingData.CurtainPanels.size();
            for (int index1 = 0; index1 < size; ++index1)
            {
                // Only panels whose Id is below 3000000 are counted. Entries of other kinds, and
                // panels at or above that Id, are skipped silently.
                if (typeData.BuildingData.CurtainPanels.getAt(index1) is BrxCurtainPanelData curtainPanelData && curtainPanelData.Id < (int)ReservedId.kFirstViewportFormsId)
                {
                    bool rampValue1 = false;
                    // Field 10 is read as a flag. A true value excludes the panel from every
                    // group. The status from this read is overwritten later and does not stop the
                    // loop.
                    resultStatus = curtainPanelData.getFieldValue(10, ref rampValue1);
                    if (!rampValue1)
                    {
                        string level = curtainPanelData.getLevel();
                        string type = curtainPanelData.getType();
                        string family = curtainPanelData.getFamily();
                        BrxOutputLevelData brxOutputLevelData1;
                        // pos1 is shared by every find and add in this method. It is only valid
                        // right after the call that set it, so reads must follow their own find
                        // directly.
                        if (curtainPanelDataArr.find(level, ref pos1))
                        {
                            brxOutputLevelData1 = curtainPanelDataArr.getAt(pos1) as BrxOutputLevelData;
                        }
                        else
                        {
                            brxOutputLevelData1 = new BrxOutputLevelData(level);
                            curtainPanelDataArr.add(brxOutputLevelData1);
                        }
                        // If the lookup at pos1 does not yield a BrxOutputLevelData, or the level
                        // has no Items, the panel is left out.
                        if (brxOutputLevelData1 != null && brxOutputLevelData1.Items != null)
                        {
                            BrxOutputItemData brxOutputItemData2;
                            if (brxOutputLevelData1.Items.find(family, ref pos1))
                            {
                                brxOutputItemData2 = brxOutputLevelData1.Items.getAt(pos1) as BrxOutputItemData;
                            }
                            else
                            {
                                string stringValue2 = "";
                                // Family nodes are created with two empty extra strings. The type
                                // node below uses the same shape.
                                brxOutputItemData2 = new BrxOutputItemData(family, stringValue2, stringValue2);
                                brxOutputLevelData1.Items.add(brxOutputItemData2);
                            }
                            if (brxOutputItemData2 != null && brxOutputItemData2.QuantityDataArray != null)
                            {
                                BrxOutputItemData brxOutputItemData3;
                                if (brxOutputItemData2.QuantityDataArray.find(type, ref pos1))
                                {
                                    brxOutputItemData3 = brxOutputItemData2.QuantityDataArray.getAt(pos1) as BrxOutputItemData;
                                }
                                else
                                {
                                    string stringValue3 = "";
                                    brxOutputItemData3 = new BrxOutputItemData(type, stringValue3, stringValue3);
                                    brxOutputItemData2.QuantityDataArray.add(brxOutputItemData3);
                                }
                                // add places the panel in the type's sorted array. When it does
                                // not return ok, the code takes the element already at pos1 as an
                                // equal panel that was added earlier, and folds this panel's data
                                // into that one.
                                resultStatus = brxOutputItemData3.QuantityDataArray.add(curtainPanelData, ref pos1);
                                BrxCurtainPanelData curtainPanelData1;
                                bool flag2;
                                BrxOutputExtraData brxOutputExtraData;
                                // flag2 is true only when this panel became a new entry. Totals
                                // then start from zero on the panel's own ExtraData. When flag2 is
                                // false, they accumulate on the earlier equal panel,
                                // curtainPanelData1.
                                if (resultStatus != ResultStatus.kOk)
                                {
                                    // The cast result is used without a null check. The entry at
                                    // pos1 must therefore be a BrxCurtainPanelData whenever add
                                    // reports a duplicate.
                                    curtainPanelData1 = brxOutputItemData3.QuantityDataArray.getAt(pos1) as BrxCurtainPanelData;
                                    flag2 = false;
                                    brxOutputExtraData = curtainPanelData1.ExtraData as BrxOutputExtraData;
                                }
                                else
                                {
                                    curtainPanelData1 = null;
                                    flag2 = true;
                                    brxOutputExtraData = curtainPanelData.ExtraData as BrxOutputExtraData;
                                }
                                // ExtraData is created lazily and attached to whichever object
                                // owns the totals. Later duplicates then find the same instance.
                                if (brxOutputExtraData == null)
                                {
                                    brxOutputExtraData = new BrxOutputExtraData();
                                    if (flag2)
                                        curtainPanelData.ExtraData = brxOutputExtraData;
                                    else
                                        curtainPanelData1.ExtraData = brxOutputExtraData;
                                }
                                // A reset is needed because a new entry may still hold ExtraData
                                // left over from an earlier computation on the same data objects.
                                if (flag2)
                                    brxOutputExtraData.reset();
                                // Each panel counts one. Three equal panels in one type give Count
                                // 3 on the first one's ExtraData.
                                brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                BrxIntArray rampValue2 = null;
                                curtainPanelData.getFieldValue(11, ref rampValue2);
                                BrxIntArray rampValue3 = null;
                                curtainPanelData.getFieldValue(3, ref rampValue3);
                                // A missing list clears everything collected so far for the group,
                                // not just this panel's share. A group's IDs can therefore end up
                                // empty even when earlier panels had some.
                                if (rampValue2 != null)
                                    brxOutputExtraData.HostIDs.addRange(rampValue2, true);
                                else
                                    brxOutputExtraData.HostIDs.Clear();
                                if (rampValue3 != null)
                                    brxOutputExtraData.IDs.addRange(rampValue3, true);
                                else
                                    brxOutputExtraData.IDs.Clear();
                                // Field 0 is the name string. It is stored sorted, paired with the
                                // quantity Id when the manager can resolve one, and with null
                                // otherwise.
                                curtainPanelData.getFieldValue(0, ref stringValue1);
                                BrxBbiQuantityIdData quantityIdData = null;
                                if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainPanelData.ElementId.ElementId, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
                                    brxOutputExtraData.Strings.insertSorted(stringValue1, quantityIdData.Id, BrxStringArray.getStringComparer());
                                else
                                    brxOutputExtraData.Strings.insertSorted(stringValue1, null, BrxStringArray.getStringComparer());
                                // Field 1 holds the panel's subareas. With no subareas, only the
                                // panel-level totals are kept.
                                BrxQuantityDataArray rampValue4 = null;
                                resultStatus = curtainPanelData.getFieldValue(1, ref rampValue4);
                                if (rampValue4 != null)
                                {
                                    BrxQuantityDataArray rampValue5 = null;
                                    // For a duplicate, its subareas are matched by index against
                                    // the first panel's subareas. If the first panel has none, the
                                    // whole iteration ends here, after the panel totals above were
                                    // already updated.
                                    if (curtainPanelData1 != null)
                                    {
                                        resultStatus = curtainPanelData1.getFieldValue(1, ref rampValue5);
                                        if (rampValue5 == null)
                                            continue;
                                    }
                                    else
                                        rampValue5 = null;
                                    int size1 = rampValue4.size();
                                    for (int index2 = 0; index2 < size1; ++index2)
                                    {
                                        if (rampValue4.getAt(index2) is BrxCurtainPanelSubareaData curtainPanelSubareaData)
                                        {
                                            BrxCurtainPanelSubareaData panelSubareaData;
                                            // A subarea with no counterpart at the same index on
                                            // the first panel keeps its totals on itself. A
                                            // counterpart of the wrong type causes the subarea to
                                            // be skipped.
                                            if (rampValue5 != null && rampValue5.size() > index2)
                                            {
                                                panelSubareaData = rampValue5.getAt(index2) as BrxCurtainPanelSubareaData;
                                                if (panelSubareaData == null)
                                                    continue;
                                            }
                                            else
                                                panelSubareaData = null;
                                            // Subarea totals live on the first panel's matching
                                            // subarea when there is one, so equal panels sum per
                                            // subarea position.
                                            BrxOutputExtraData brxOutputExtraData1 = panelSubareaData != null ? panelSubareaData.ExtraData as BrxOutputExtraData : curtainPanelSubareaData.ExtraData as BrxOutputExtraData;
                                            if (brxOutputExtraData1 == null)
                                            {
                                                brxOutputExtraData1 = new BrxOutputExtraData();
                                                if (panelSubareaData != null)
                                                    panelSubareaData.ExtraData = brxOutputExtraData1;
                                                else
                                                    curtainPanelSubareaData.ExtraData = brxOutputExtraData1;
                                            }
                                            // The reset follows flag2, that is, whether the panel
                                            // itself was new, not whether this subarea's ExtraData
                                            // was just created.
                                            if (flag2)
                                                brxOutputExtraData1.reset();
                                            // rampValue3 is reused here for the subarea's ID list
                                            // (field 2). The panel-level IDs were already copied
                                            // above.
                                            curtainPanelSubareaData.getFieldValue(1, ref stringValue1);
                                            brxOutputExtraData1.Strings.insertSorted(stringValue1, null, BrxStringArray.getStringComparer());
                                            resultStatus = curtainPanelSubareaData.getFieldValue(2, ref rampValue3);
                                            if (rampValue3 != null)
                                            {
                                                // The subarea count grows by the number of IDs. Two
                                                // equal panels with 4 and 5 IDs in the same subarea
                                                // give Count 9.
                                                brxOutputExtraData1.Count = rampValue3.Count + brxOutputExtraData1.Count;
                                                brxOutputExtraData1.IDs.addRange(rampValue3, true);
                                            }
                                            else
                                            {
                                                // A missing ID list resets both the count and the
                                                // IDs for that subarea's totals.
                                                brxOutputExtraData1.Count = 0;
                                                brxOutputExtraData1.IDs.Clear();
                                            }
                                            int size2 = curtainPanelSubareaData.ElementIds.Size;
                                            for (int index3 = 0; index3 < size2; ++index3)
                                            {
                                                Autodesk.Revit.DB.Element elementAt = curtainPanelSubareaData.ElementIds.getElementAt(index3);
                                                if (elementAt != null)
                                                {
                                                    // quantityIdData is reused from the panel lookup
                                                    // above. When this lookup fails without clearing it,
                                                    // the previous value can still pass the null check,
                                                    // which is why the status is checked again below.
                                                    resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elementAt.Id, ref quantityIdData);
                                                    if (quantityIdData != null)
                                                    {
                                                        Autodesk.Revit.DB.Parameter parameter = elementAt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        // A missing comment becomes a single space. It is
                                                        // not empty, so it is still recorded.
                                                        if (parameter != null && parameter.HasValue)
                                                            stringValue1 = parameter.AsString();
                                                        else
                                                            stringValue1 = " ";
                                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null && !string.IsNullOrEmpty(stringValue1))
                                                            brxOutputExtraData1.ExtraStrings.insertSorted(stringValue1, quantityIdData.Id, BrxStringArray.getStringComparer());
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
            // The returned status is the last one assigned inside the loop, not a combination of
            // all the panels. An empty input returns ok.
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
            // Every input must be present. Otherwise the method returns invalid and leaves the
            // caller's array as it was.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.CurtainMullions == null || curtainMullionDataArr == null))
                return ResultStatus.kInvalidInput;
            // The output is rebuilt from scratch on each call.
            curtainMullionDataArr.removeAll();
            ResultStatus resultStatus = ResultStatus.kOk;
            string stringValue1 = null;
            int pos1 = 0;
            int intValue1 = -1;
            // The resource manager is only checked for availability, and that check comes after
            // the output has been cleared.
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational) == null)
                return ResultStatus.kInvalidInput;
            // Mullions are grouped by level, then family, then type. The levels are
            // BrxOutputItemData nodes here rather than BrxOutputLevelData.
            int size = typeData.BuildingData.CurtainMullions.size();
            for (int index1 = 0; index1 < size; ++index1)
            {
                if (typeData.BuildingData.CurtainMullions.getAt(index1) is BrxCurtainMullionData curtainMullionData)
                {
                    bool rampValue1 = false;
                    // Field 6 is an exclusion flag. Excluded mullions, and mullions with an Id of
                    // 3000000 or more, contribute nothing.
                    resultStatus = curtainMullionData.getFieldValue(6, ref rampValue1);
                    if (!rampValue1 && curtainMullionData.Id < (int)ReservedId.kFirstViewportFormsId)
                    {
                        string level = curtainMullionData.getLevel();
                        string type = curtainMullionData.getType();
                        string family = curtainMullionData.getFamily();
                        BrxOutputItemData brxOutputItemData1;
                        if (curtainMullionDataArr.find(level, ref pos1))
                        {
                            brxOutputItemData1 = curtainMullionDataArr.getAt(pos1) as BrxOutputItemData;
                        }
                        else
                        {
                            brxOutputItemData1 = new BrxOutputItemData(level);
                            curtainMullionDataArr.add(brxOutputItemData1);
                        }
                        // A level node comes from find or add. A lookup that yields a different
                        // type drops the mullion.
                        if (brxOutputItemData1 != null)
                        {
                            BrxOutputItemData brxOutputItemData2;
                            if (brxOutputItemData1.QuantityDataArray.find(family, ref pos1))
                            {
                                brxOutputItemData2 = brxOutputItemData1.QuantityDataArray.getAt(pos1) as BrxOutputItemData;
                            }
                            else
                            {
                                brxOutputItemData2 = new BrxOutputItemData(family);
                                brxOutputItemData1.QuantityDataArray.add(brxOutputItemData2);
                            }
                            if (brxOutputItemData2 != null)
                            {
                                BrxOutputItemData brxOutputItemData3;
                                if (brxOutputItemData2.QuantityDataArray.find(type, ref pos1))
                                {
                                    brxOutputItemData3 = brxOutputItemData2.QuantityDataArray.getAt(pos1) as BrxOutputItemData;
                                }
                                else
                                {
                                    brxOutputItemData3 = new BrxOutputItemData(type);
                                    brxOutputItemData2.QuantityDataArray.add(brxOutputItemData3);
                                }
                                if (brxOutputItemData3 != null)
                                {
                                    // When add does not return ok, the element at pos1 is taken as
                                    // an equal mullion that is already stored, and totals
                                    // accumulate on that one.
                                    resultStatus = brxOutputItemData3.QuantityDataArray.add(curtainMullionData, ref pos1);
                                    BrxCurtainMullionData curtainMullionData1;
                                    bool flag2;
                                    BrxOutputExtraData brxOutputExtraData;
                                    if (resultStatus != ResultStatus.kOk)
                                    {
                                        // The cast is not null-checked. A duplicate at pos1 must
                                        // be a BrxCurtainMullionData.
                                        curtainMullionData1 = brxOutputItemData3.QuantityDataArray.getAt(pos1) as BrxCurtainMullionData;
                                        flag2 = false;
                                        brxOutputExtraData = curtainMullionData1.ExtraData as BrxOutputExtraData;
                                    }
                                    else
                                    {
                                        curtainMullionData1 = null;
                                        flag2 = true;
                                        brxOutputExtraData = curtainMullionData.ExtraData as BrxOutputExtraData;
                                    }
                                    if (brxOutputExtraData == null)
                                    {
                                        brxOutputExtraData = new BrxOutputExtraData();
                                        if (flag2)
                                            curtainMullionData.ExtraData = brxOutputExtraData;
                                        else
                                            curtainMullionData1.ExtraData = brxOutputExtraData;
                                    }
                                    // A new entry starts from zero, so stale ExtraData from an
                                    // earlier run is discarded.
                                    if (flag2)
                                        brxOutputExtraData.reset();
                                    brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                    BrxIntArray rampValue2 = null;
                                    // Field 5 holds the element IDs and field 7 the host IDs. Note
                                    // the reversed field numbers compared with panels.
                                    curtainMullionData.getFieldValue(5, ref rampValue2);
                                    BrxIntArray rampValue3 = null;
                                    curtainMullionData.getFieldValue(7, ref rampValue3);
                                    // A new entry replaces its lists and clears Strings outright.
                                    // A duplicate appends to the lists of the first mullion.
                                    if (flag2)
                                    {
                                        if (rampValue2 != null)
                                        {
                                            brxOutputExtraData.IDs.Clear();
                                            brxOutputExtraData.IDs.addRange(rampValue2, true);
                                        }
                                        else
                                            brxOutputExtraData.IDs.Clear();
                                        if (rampValue3 != null)
                                        {
                                            brxOutputExtraData.HostIDs.Clear();
                                            brxOutputExtraData.HostIDs.addRange(rampValue3, true);
                                        }
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                        brxOutputExtraData.Strings.clear();
                                    }
                                    else
                                    {
                                        // For a duplicate, a missing list wipes the group's IDs
                                        // that were gathered from earlier mullions.
                                        if (rampValue2 != null)
                                            brxOutputExtraData.IDs.addRange(rampValue2, true);
                                        else
                                            brxOutputExtraData.IDs.Clear();
                                        if (rampValue3 != null)
                                            brxOutputExtraData.HostIDs.addRange(rampValue3, true);
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                    }
                                    // The name from field 0 is paired with the quantity Id when it
                                    // resolves, and with null otherwise.
                                    curtainMullionData.getFieldValue(0, ref stringValue1);
                                    BrxBbiQuantityIdData quantityIdData1 = null;
                                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(curtainMullionData.ElementId.ElementId, ref quantityIdData1) == ResultStatus.kOk && quantityIdData1 != null)
                                        brxOutputExtraData.Strings.insertSorted(stringValue1, quantityIdData1.Id, BrxStringArray.getStringComparer());
                                    else
                                        brxOutputExtraData.Strings.insertSorted(stringValue1, null, BrxStringArray.getStringComparer());
                                    BrxQuantityDataArray rampValue4 = null;
                                    // Field 2 holds the mullion's subareas.
                                    resultStatus = curtainMullionData.getFieldValue(2, ref rampValue4);
                                    if (rampValue4 != null)
                                    {
                                        BrxQuantityDataArray rampValue5 = null;
                                        // For a duplicate whose first entry has no subareas, the
                                        // iteration ends after the mullion totals were already
                                        // updated.
                                        if (curtainMullionData1 != null)
                                        {
                                            resultStatus = curtainMullionData1.getFieldValue(2, ref rampValue5);
                                            if (rampValue5 == null)
                                                continue;
                                        }
                                        else
                                            rampValue5 = null;
                                        int size1 = rampValue4.size();
                                        for (int index2 = 0; index2 < size1; ++index2)
                                        {
                                            if (rampValue4.getAt(index2) is BrxCurtainMullionSubareaData mullionSubareaData)
                                            {
                                                BrxCurtainMullionSubareaData mullionSubareaData1;
                                                // Subareas are paired by index with the first
                                                // mullion's subareas. A counterpart of the wrong
                                                // type skips that subarea.
                                                if (rampValue5 != null && rampValue5.size() > index2)
                                                {
                                                    mullionSubareaData1 = rampValue5.getAt(index2) as BrxCurtainMullionSubareaData;
                                                    if (mullionSubareaData1 == null)
                                                        continue;
                                                }
                                                else
                                                    mullionSubareaData1 = null;
                                                // A new mullion always gets fresh ExtraData on each
                                                // subarea, which overwrites any earlier object. This
                                                // also reassigns brxOutputExtraData, so from here on
                                                // it refers to the subarea, not the mullion.
                                                if (flag2)
                                                {
                                                    brxOutputExtraData = new BrxOutputExtraData();
                                                    // rampValue2 is reused for the subarea's field 5 ID
                                                    // list. Its count becomes the subarea count.
                                                    mullionSubareaData.getFieldValue(5, ref rampValue2);
                                                    if (rampValue2 != null)
                                                    {
                                                        brxOutputExtraData.Count = rampValue2.Count;
                                                        brxOutputExtraData.IDs.Clear();
                                                        brxOutputExtraData.IDs.addRange(rampValue2, true);
                                                    }
                                                    else
                                                    {
                                                        brxOutputExtraData.Count = 0;
                                                        brxOutputExtraData.IDs.Clear();
                                                    }
                                                    mullionSubareaData.ExtraData = brxOutputExtraData;
                                                }
                                                else
                                                {
                                                    // A duplicate adds onto the totals of the matching
                                                    // subarea on the first mullion. If that subarea has
                                                    // no ExtraData, this subarea is skipped.
                                                    brxOutputExtraData = mullionSubareaData1 == null ? mullionSubareaData.ExtraData as BrxOutputExtraData : mullionSubareaData1.ExtraData as BrxOutputExtraData;
                                                    if (brxOutputExtraData == null)
                                                        continue;
                                                    mullionSubareaData.getFieldValue(5, ref rampValue2);
                                                    if (rampValue2 != null)
                                                    {
                                                        // Counts sum across equal mullions. For example, 2
                                                        // and 3 IDs give 5.
                                                        brxOutputExtraData.Count = rampValue2.Count + brxOutputExtraData.Count;
                                                        brxOutputExtraData.IDs.addRange(rampValue2, true);
                                                    }
                                                    else
                                                    {
                                                        brxOutputExtraData.Count = 0;
                                                        brxOutputExtraData.IDs.Clear();
                                                    }
                                                }
                                                // Field 7 is read into intValue1, which is not used
                                                // afterwards. Its status is overwritten by the loop
                                                // below.
                                                resultStatus = mullionSubareaData.getFieldValue(7, ref intValue1);
                                                int size2 = mullionSubareaData.ElementIds.Size;
                                                for (int index3 = 0; index3 < size2; ++index3)
                                                {
                                                    Autodesk.Revit.DB.Element elementAt = mullionSubareaData.ElementIds.getElementAt(index3);
                                                    if (elementAt != null)
                                                    {
                                                        Autodesk.Revit.DB.Parameter parameter = elementAt.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                        // A missing comment is stored as a single space, so
                                                        // every element adds one entry.
                                                        if (parameter != null && parameter.HasValue)
                                                            stringValue1 = parameter.AsString();
                                                        else
                                                            stringValue1 = " ";
                                                        // Comments are recorded for every element, paired
                                                        // with the quantity Id when it resolves and with
                                                        // null otherwise.
                                                        resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elementAt.Id, ref quantityIdData1);
                                                        if (resultStatus == ResultStatus.kOk && quantityIdData1 != null)
                                                            brxOutputExtraData.ExtraStrings.insertSorted(stringValue1, quantityIdData1.Id, BrxStringArray.getStringComparer());
                                                        else
                                                            brxOutputExtraData.ExtraStrings.insertSorted(stringValue1, null, BrxStringArray.getStringComparer());
                                                    }
                                                }
                                                // stringValue1 is overwritten here with the subarea
                                                // name from field 1. The comment values above are
                                                // already stored.
                                                mullionSubareaData.getFieldValue(1, ref stringValue1);
                                                brxOutputExtraData.Strings.insertSorted(stringValue1, null, BrxStringArray.getStringComparer());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The status returned is the last one assigned, and it is ok when there are no
            // mullions.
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
            // Every input must be present. Otherwise the method returns invalid and leaves the
            // output untouched.
            if (typeData == null || typeData.BuildingData == null || (typeData.BuildingData.MultiElementParts == null || multielemDataArr == null))
                return ResultStatus.kInvalidInput;
            // The output is rebuilt on each call.
            multielemDataArr.removeAll();
            ResultStatus resultStatus = ResultStatus.kOk;
            int pos1 = 0;
            string stringValue1 = null;
            string stringValue2 = null;
            string stringValue3 = null;
            string arrayString = null;
            // Parts are grouped four levels deep by fields 12, 9, 10 and 11, in that order.
            int size = typeData.BuildingData.MultiElementParts.size();
            for (int index1 = 0; index1 < size; ++index1)
            {
                if (typeData.BuildingData.MultiElementParts.getAt(index1) is BrxMultiElementPartData multiElementPartData)
                {
                    bool rampValue1 = false;
                    // Field 8 is an exclusion flag. No Id limit is applied to parts.
                    resultStatus = multiElementPartData.getFieldValue(8, ref rampValue1);
                    if (!rampValue1)
                    {
                        // The group key strings are reused across iterations. If a read fails
                        // without assigning a value, the previous part's key would be used.
                        resultStatus = multiElementPartData.getFieldValue(12, ref stringValue1);
                        BrxOutputLevelData brxOutputLevelData1;
                        if (multielemDataArr.find(stringValue1, ref pos1))
                        {
                            brxOutputLevelData1 = multielemDataArr.getAt(pos1) as BrxOutputLevelData;
                        }
                        else
                        {
                            brxOutputLevelData1 = new BrxOutputLevelData(stringValue1);
                            multielemDataArr.add(brxOutputLevelData1);
                        }
                        if (brxOutputLevelData1 != null && brxOutputLevelData1.Items != null)
                        {
                            resultStatus = multiElementPartData.getFieldValue(9, ref stringValue2);
                            BrxOutputItemData brxOutputItemData1;
                            if (brxOutputLevelData1.Items.find(stringValue2, ref pos1))
                            {
                                brxOutputItemData1 = brxOutputLevelData1.Items.getAt(pos1) as BrxOutputItemData;
                            }
                            else
                            {
                                brxOutputItemData1 = new BrxOutputItemData(stringValue2);
                                brxOutputLevelData1.Items.add(brxOutputItemData1);
                            }
                            if (brxOutputItemData1 != null)
                            {
                                resultStatus = multiElementPartData.getFieldValue(10, ref arrayString);
                                BrxOutputItemData brxOutputItemData2;
                                if (brxOutputItemData1.QuantityDataArray.find(arrayString, ref pos1))
                                {
                                    brxOutputItemData2 = brxOutputItemData1.QuantityDataArray.getAt(pos1) as BrxOutputItemData;
                                }
                                else
                                {
                                    brxOutputItemData2 = new BrxOutputItemData(arrayString);
                                    brxOutputItemData1.QuantityDataArray.add(brxOutputItemData2);
                                }
                                if (brxOutputItemData2 != null)
                                {
                                    resultStatus = multiElementPartData.getFieldValue(11, ref stringValue3);
                                    BrxOutputItemData brxOutputItemData3;
                                    if (brxOutputItemData2.QuantityDataArray.find(stringValue3, ref pos1))
                                    {
                                        brxOutputItemData3 = brxOutputItemData2.QuantityDataArray.getAt(pos1) as BrxOutputItemData;
                                    }
                                    else
                                    {
                                        brxOutputItemData3 = new BrxOutputItemData(stringValue3);
                                        brxOutputItemData2.QuantityDataArray.add(brxOutputItemData3);
                                    }
                                    if (brxOutputItemData3 != null)
                                    {
                                        // When add does not return ok, the entry at pos1 is taken
                                        // as an equal part that is already stored, and totals
                                        // accumulate on it.
                                        resultStatus = brxOutputItemData3.QuantityDataArray.add(multiElementPartData, ref pos1);
                                        BrxMultiElementPartData elementPartData;
                                        bool flag2;
                                        BrxOutputExtraData brxOutputExtraData;
                                        if (resultStatus != ResultStatus.kOk)
                                        {
                                            // The cast is not null-checked. A duplicate must be a
                                            // BrxMultiElementPartData.
                                            elementPartData = brxOutputItemData3.QuantityDataArray.getAt(pos1) as BrxMultiElementPartData;
                                            flag2 = false;
                                            brxOutputExtraData = elementPartData.ExtraData as BrxOutputExtraData;
                                        }
                                        else
                                        {
                                            elementPartData = null;
                                            flag2 = true;
                                            brxOutputExtraData = multiElementPartData.ExtraData as BrxOutputExtraData;
                                        }
                                        if (brxOutputExtraData == null)
                                        {
                                            brxOutputExtraData = new BrxOutputExtraData();
                                            if (flag2)
                                                multiElementPartData.ExtraData = brxOutputExtraData;
                                            else
                                                elementPartData.ExtraData = brxOutputExtraData;
                                        }
                                        // A new entry resets its totals, so data from earlier runs
                                        // does not carry over.
                                        if (flag2)
                                            brxOutputExtraData.reset();
                                        brxOutputExtraData.Count = brxOutputExtraData.Count + 1;
                                        BrxIntArray rampValue2 = null;
                                        // Field 7 holds the host IDs. The element ID list is not
                                        // filled for parts.
                                        multiElementPartData.getFieldValue(7, ref rampValue2);
                                        // A new entry replaces its host IDs and clears Strings. A
                                        // duplicate appends, and a missing list clears the whole
                                        // group's host IDs.
                                        if (flag2)
                                        {
                                            if (rampValue2 != null)
                                            {
                                                brxOutputExtraData.HostIDs.Clear();
                                                brxOutputExtraData.HostIDs.addRange(rampValue2, true);
                                            }
                                            else
                                                brxOutputExtraData.HostIDs.Clear();
                                            brxOutputExtraData.Strings.clear();
                                        }
                                        else if (rampValue2 != null)
                                            brxOutputExtraData.HostIDs.addRange(rampValue2, true);
                                        else
                                            brxOutputExtraData.HostIDs.Clear();
                                        string text = "";
                                        // The element may be null or not a Part. In that case the
                                        // export ID text stays empty but is still recorded.
                                        Autodesk.Revit.DB.Element element = multiElementPartData.ElementId.getElement();
                                        Autodesk.Revit.DB.Part rampValue3 = element as Autodesk.Revit.DB.Part;
                                        if (rampValue3 != null)
                                            BrxUtil.getMultiPartRevitIDsForExport(rampValue3, ref text);
                                        else
                                            text = "";
                                        BrxBbiQuantityIdData quantityIdData = null;
                                        // This status is also used to pair the comment below, so
                                        // both strings get the same quantity Id or both get null.
                                        resultStatus = BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(multiElementPartData.ElementId.ElementId, ref quantityIdData);
                                        if (resultStatus == ResultStatus.kOk && quantityIdData != null)
                                            brxOutputExtraData.Strings.insertSorted(text, quantityIdData.Id, BrxStringArray.getStringComparer());
                                        else
                                            brxOutputExtraData.Strings.insertSorted(text, null, BrxStringArray.getStringComparer());
                                        // The comment defaults to a single space when the element
                                        // or the parameter is missing.
                                        text = " ";
                                        if (element != null)
                                        {
                                            Autodesk.Revit.DB.Parameter parameter = element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (parameter != null && parameter.HasValue)
                                                text = parameter.AsString();
                                        }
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
            // The returned status is the last one assigned, usually from the quantity Id lookup.
            // It is ok when the input is empty.
            return resultStatus;
        }
    }
    /** @} */
}
