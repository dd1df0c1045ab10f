/*
 * Holds the quantity data of one curtain mullion element. The data lives in fixed field slots
 * (name, material, subareas, length, volume, quantity ids, ignore flag, host quantity ids).
 * registerFields describes these slots once to the field manager, and registerData ties them to
 * the international building-book standard. The subarea slot holds BrxCurtainMullionSubareaData
 * children: addSubareaNumerical appends new ones, update carries kind-5 ones over from an older
 * instance, and copyFrom, update and addSubareaNumerical each point a child's ParentData back to
 * this object. CompareTo decides equality field by field, highlight and process pass the subareas'
 * elements to highlighting, isolation and association requests, and the getGeneralFieldValueExt
 * overloads expose chosen slots under general indices.
 */
namespace Jalranix.BrxData
{
    using Jalranix;
    using Jalranix.BrxData.BrxProperties;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// The fixed Guid gives the class a stable COM identity. The field slot numbers used in this
    /// class (0 to 7) are the values listed in the nested EFields enum.
    /// </summary>
    [Guid("85EF9C15-2D87-40B0-88B4-790191AB3FDF")]
    public class BrxCurtainMullionData : BrxQuantityElementBaseData
    {
        public BrxCurtainMullionData()
        {
        }

        /// <summary>
        /// Returns 0 only when context is 5 and every checked field matches. Any other context, any
        /// override difference, a different runtime type or the first mismatching field gives back
        /// the base comparison or override result instead.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            BrxCurtainMullionData data = null;
            BrxQuantityDataArray thisSubareas = null;
            BrxQuantityDataArray otherSubareas = null;
            BrxElementId id = null;
            ElementId materialId = null;
            // The base result is computed first because most early exits below return it
            // unchanged.
            int compareValue = base.CompareTo(obj, context);
            // Only context 5 gets the field-by-field comparison. Every other context is decided by
            // the base class alone.
            if (context != 5)
            {
                return compareValue;
            }
            // Override differences take priority over the field values and are returned as they
            // are.
            int overridesResult = this.CompareOverrides(obj);
            if (overridesResult != 0)
            {
                return overridesResult;
            }
            data = obj as BrxCurtainMullionData;
            if (data == null)
            {
                return compareValue;
            }
            double thisValue = 0.0;
            double otherValue = 0.0;
            materialId = null;
            thisSubareas = null;
            otherSubareas = null;
            // Slot 3 is the length. Both values go through BrxUtilDb.compare rather than ==, so
            // equality follows that helper's rule for doubles.
            int fieldType = 3;
            base.getFieldValue(fieldType, ref thisValue);
            data.getFieldValue(fieldType, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
            {
                return compareValue;
            }
            // Slot 4 is the volume, compared the same way as the length. The two double locals are
            // reused for it.
            fieldType = 4;
            base.getFieldValue(fieldType, ref thisValue);
            data.getFieldValue(fieldType, ref otherValue);
            if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
            {
                return compareValue;
            }
            // Slot 6 is the ignore flag. It is mapped to 1 or 0 so the integer overload of compare
            // can be used.
            bool thisIgnore = false;
            bool otherIgnore = false;
            fieldType = 6;
            base.getFieldValue(fieldType, ref thisIgnore);
            data.getFieldValue(fieldType, ref otherIgnore);
            if (BrxUtilDb.compare(thisIgnore ? 1 : 0, otherIgnore ? 1 : 0) != CompareStatus.kEquals)
            {
                return compareValue;
            }
            // Slot 1 holds a material ElementId. Materials are compared by element name, not by
            // id, so two different ids whose elements share a name count as equal. An id that
            // resolves to no element compares as an empty string. The same materialId local is
            // reused for the other object.
            fieldType = 1;
            base.getFieldValue(fieldType, ref materialId);
            id = new BrxElementId(materialId);
            Autodesk.Revit.DB.Element element = id.getElement();
            string thisMaterialName = (element != null) ? element.Name : string.Empty;
            data.getFieldValue(fieldType, ref materialId);
            id = new BrxElementId(materialId);
            element = id.getElement();
            string otherMaterialName = (element != null) ? element.Name : string.Empty;
            if (BrxUtilDb.compare(thisMaterialName, otherMaterialName) != CompareStatus.kEquals)
            {
                return compareValue;
            }
            // Slot 2 is the subarea array. A missing array on either side returns -1 regardless of
            // which side it is.
            fieldType = 2;
            base.getFieldValue(fieldType, ref thisSubareas);
            data.getFieldValue(fieldType, ref otherSubareas);
            if (thisSubareas == null)
            {
                return -1;
            }
            if (otherSubareas == null)
            {
                return -1;
            }
            // Arrays of different length are unequal. Example: 2 subareas against 3 returns the
            // base result before any element-wise check.
            if (BrxUtilDb.compare(thisSubareas.size(), otherSubareas.size()) != CompareStatus.kEquals)
            {
                return compareValue;
            }
            // Subareas are paired by position and each pair is compared with context 5. A slot
            // that is not a BrxCurtainMullionSubareaData on either side is skipped rather than
            // treated as a mismatch.
            int index = 0;
            int subareaCount = thisSubareas.size();
            while (index < subareaCount)
            {
                BrxCurtainMullionSubareaData subarea = thisSubareas.getAt(index) as BrxCurtainMullionSubareaData;
                if (subarea != null)
                {
                    BrxCurtainMullionSubareaData otherSubarea = otherSubareas.getAt(index) as BrxCurtainMullionSubareaData;
                    if ((otherSubarea != null) && (subarea.CompareTo(otherSubarea, 5) != 0))
                    {
                        return compareValue;
                    }
                }
                index++;
            }
            // Reached only when length, volume, ignore flag, material name and every subarea pair
            // all matched.
            return 0;
        }

        /// <summary>
        /// A kNewInstance request returns a bare object with default fields. Every other request
        /// goes through the standard manager so that it builds the data. Failures return null after
        /// a debug message.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            BrxCurtainMullionData data = null;
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxCurtainMullionData();
            }
            BrxIData outData = null;
            // The standard manager comes from the internationalization manager singleton. Without
            // one no complete data can be built.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxCurtainMullionData"));
                return null;
            }
            // createData fills outData by reference. The result is accepted only if it is this
            // class or a subclass of it.
            standardManager.createData(ref outData, DataType.kBbiCurtainMullionData);
            data = outData as BrxCurtainMullionData;
            if (data == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxCurtainMullionData"));
                return null;
            }
            return data;
        }

        /// <summary>
        /// Lets the base copy the field values first, then repairs the parent links of the subareas
        /// held in this object's own subarea slot.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            BrxCurtainMullionData data = obj as BrxCurtainMullionData;
            base.copyFrom(obj, context);
            if (data != null)
            {
                BrxQuantityDataArray pQuantityDataArray = null;
                // Slot 2 is read from this object after the base copy, so the loop walks the array
                // this object now holds, not the source's.
                int fieldType = 2;
                base.getFieldValue(fieldType, ref pQuantityDataArray);
                if (pQuantityDataArray != null)
                {
                    int index = 0;
                    int subareaCount = pQuantityDataArray.size();
                    while (index < subareaCount)
                    {
                        BrxCurtainMullionSubareaData subarea = pQuantityDataArray.getAt(index) as BrxCurtainMullionSubareaData;
                        if (subarea != null)
                        {
                            subarea.ParentData = this;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the property grid for this element. It returns kNullReference unless the context,
        /// its Properties and the DataGridView all exist. Later steps are skipped when an earlier
        /// one does not return kOk.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kNullReference;
            }
            if (context.Properties == null)
            {
                return ResultStatus.kNullReference;
            }
            if (context.Properties.DataGridView == null)
            {
                return ResultStatus.kNullReference;
            }
            // The context menu is created before the base properties. A non-kOk status from it
            // stops the method before anything else is added.
            ResultStatus status = this.createContextMenu(context, false, false, true, true, true, true, true);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            status = base.createProperties(context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // The building-book resource manager must be available for the neutral culture before
            // the group-specific properties are added.
            if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kNeutral) == null)
            {
                return ResultStatus.kNullReference;
            }
            // Adds the level parameter property under the curtain mullion field group.
            // setAdditionalDataToDialog later fills it using the same group name.
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiCurtainMullion", 6);
            // These column visibility flags are repeated in setAdditionalDataToDialog. The two
            // calls should keep the same values so that creating and filling the dialog agree.
            BrxInvisibleColumnsData infoToOhide = new BrxInvisibleColumnsData(true, false, false, false, true);
            return createInvisiblePropertiesToDialog("FieldGroupBbiCurtainMullion", context, infoToOhide);
        }

        /// <summary>
        /// The base status is ignored, so this always reports kOk.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            base.setDataToDialog(context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Highlighting runs in up to two phases: a transparency pass for related elements and
        /// subareas, and an isolation pass for room-based isolation. base.highlight runs last. A
        /// context that is not a BrxHighlightContext returns kNullReference before any phase.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext context = obj as BrxHighlightContext;
            CurveArray curveArray = new CurveArray();
            try
            {
                if (context == null)
                {
                    return ResultStatus.kNullReference;
                }
                // The transparency phase runs only when face counting is off, element highlighting
                // is on and the method is not kSize.
                if (!context.CountFacesForHighlightEnabled && context.HighlightElements && (context.HighlightMethod != HighlightMethod.kSize))
                {
                    using (BrxElementIdArray array = new BrxElementIdArray())
                    {
                        BrxElementIdArray dataElementIds = array;
                        BrxUtil.getRelatedElements(base.mElementId.getElement(), true, true, dataElementIds);
                        // Related elements of the mullion's Revit element go into the context's
                        // transparency list.
                        BrxBuildingBookManager.instance().getElementsForIsolate(dataElementIds, context.ElementToSetTransparencyIds);
                        // HighlightMethod and IsolateElements are saved, replaced by -1 and false
                        // while the subareas are highlighted, then restored. Without the restore,
                        // the isolation check below and base.highlight would see the temporary
                        // values.
                        HighlightMethod highlightMethod = context.HighlightMethod;
                        context.HighlightMethod = (HighlightMethod) (-1);
                        bool isolateElements = context.IsolateElements;
                        context.IsolateElements = false;
                        BrxQuantityDataArray pArray = null;
                        base.getFieldValue(2, ref pArray);
                        context.highlightQuantityDataArray(pArray, false, false);
                        context.HighlightMethod = highlightMethod;
                        context.IsolateElements = isolateElements;
                    }
                }
                // Runs only for room-based isolation. Related elements go into the isolate list,
                // and the subareas are highlighted with the first flag set to true, unlike the
                // transparency phase.
                if (context.IsolateElements && (context.HighlightIsolateMethod == HighlightIsolateMethod.kRoomBasedElements))
                {
                    using (BrxElementIdArray relatedIds = new BrxElementIdArray())
                    {
                        BrxUtil.getRelatedElements(base.mElementId.getElement(), true, true, relatedIds);
                        BrxBuildingBookManager.instance().getElementsForIsolate(relatedIds, context.ElementToIsolateIds);
                        BrxQuantityDataArray subareas = null;
                        base.getFieldValue(2, ref subareas);
                        context.highlightQuantityDataArray(subareas, true, false);
                    }
                }
                // Reached only when the context is valid, whichever phases ran.
                base.highlight(obj);
            }
            finally
            {
                if (curveArray != null)
                {
                    curveArray.Dispose();
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only validates the edited property and its parent chain after the base handler
        /// succeeded. It changes no field itself.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            // The base status is checked before the argument null checks, so the base handler runs
            // even for a null propertyModified.
            ResultStatus status = base.onPropertyModified(propertyModified, context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if (propertyModified == null)
            {
                return ResultStatus.kNullReference;
            }
            if (propertyModified.Parent == null)
            {
                return ResultStatus.kNullReference;
            }
            // The grandparent of the edited property must be a property array set with a
            // DataGridView, otherwise kNullReference is returned.
            BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
            if (parent == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parent.DataGridView == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxPropertyArray currentData = parent.CurrentData as BrxPropertyArray;
            if (propertyModified.Value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (propertyModified.Value.ValueCurrent == null)
            {
                return ResultStatus.kNullReference;
            }
            // Reached when the edited property has a current value. No mullion-specific reaction
            // follows.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Handles a priority query by itself. Any other request, including a null
        /// registerContextData, registers the eight fields with the international standard and then
        /// the field definitions.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports kElementData and registers nothing.
            if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }
            else
            {
                // The configuration lists each field of this type once, under the international
                // building-book standard.
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (configurationData != null)
                {
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionName);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionMaterial);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareas);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionVolume);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionQuantityId);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionIgnore);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionHostQuantityId);
                }
                // The configuration is registered before registerFields adds the matching field
                // definitions to the field manager.
                this.registerData(registerContextData, configurationData);
                registerFields();
            }
        }

        /// <summary>
        /// Handles three process types here and passes every other type to the base class. The
        /// handled ones return kOk unless a null check fails.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            switch (processType)
            {
                // Recalculates every field value. update calls this after merging old subareas.
                case ProcessType.kApplicationUpdate:
                {
                    base.calculateAllFieldValues(null, null);
                    break;
                }
                // Reports which items to force-recalculate on save as an int array in ExtraData: 5
                // always, and 4 as well when FoundData is set.
                case ProcessType.kProcessToForceRecalculateOnSave:
                {
                    BrxIntArray array = new BrxIntArray();
                    array.Add(5);
                    if (context.FoundData)
                    {
                        array.Add(4);
                    }
                    context.ExtraData = array;
                    break;
                }
                // Appends the element ids of each subarea to the BrxElementIdArray the caller put
                // in ExtraData. A missing subarea array adds nothing and still returns kOk.
                case ProcessType.kProcessGetAssociatedElementIds:
                {
                    if (context == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    BrxElementIdArray dataElementIds = context.ExtraData as BrxElementIdArray;
                    if (dataElementIds == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    BrxQuantityDataArray pArray = null;
                    base.getFieldValue(2, ref pArray);
                    if (pArray != null)
                    {
                        int num = pArray.size();
                        for (int i = 0; i < num; i++)
                        {
                            BrxCurtainMullionSubareaData data = pArray.getAt(i) as BrxCurtainMullionSubareaData;
                            if ((data != null) && (data.ElementIds != null))
                            {
                                dataElementIds.add(data.ElementIds);
                            }
                        }
                    }
                    break;
                }
                default:
                    return base.process(processType, context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Identifies this data as kBbiCurtainMullionData to the managers and factories that switch
        /// on data type.
        /// </summary>
        public override Jalranix.BrxEnums.DataType getDataType()
        {
            return Jalranix.BrxEnums.DataType.kBbiCurtainMullionData;
        }

        /// <summary>
        /// General index 0x1e5 reads the subarea array (slot 2). Every other index returns
        /// kInvalidInput.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == 0x1e5)
            {
                return base.getFieldValueExt(2, ref arr);
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// General index 0x1e4 reads the ignore flag (slot 6). 0x1ee reports whether there is more
        /// than one subarea. Any other index returns kInvalidInput.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == 0x1e4)
            {
                return base.getFieldValueExt(6, ref bValue);
            }
            // The out value is reset to false first, so it is false even when the array is missing
            // and kNullReference is returned. Example: 2 subareas give true, 1 or 0 give false.
            if (nIndex == 0x1ee)
            {
                bValue = false;
                BrxQuantityDataArray pQuantityDataArray = null;
                base.getFieldValue(2, ref pQuantityDataArray);
                if (pQuantityDataArray == null)
                {
                    return ResultStatus.kNullReference;
                }
                int num = (pQuantityDataArray.size() > 1) ? 1 : 0;
                bValue = num != 0;
                return ResultStatus.kOk;
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Maps general double indices onto this type's slots. Indices not handled here return
        /// kInvalidInput.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // Index 0x1dc is recognised but reports 0.0 with kOutOfRange rather than reading a
            // field.
            if (nIndex == 0x1dc)
            {
                dValue = 0.0;
                return ResultStatus.kOutOfRange;
            }
            // Index 480 reads the volume slot (4).
            if (nIndex == 480)
            {
                return base.getFieldValueExt(4, ref dValue);
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Index 0x1db reads the quantity id slot (5) and 0x1e9 the host quantity id slot (7). Both
        /// slots are integer arrays.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            if (nIndex == 0x1db)
            {
                return base.getFieldValueExt(5, ref intArray);
            }
            if (nIndex == 0x1e9)
            {
                return base.getFieldValueExt(7, ref intArray);
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Appends one new subarea with a fresh data id, a unique user area name and a quantity id
        /// for the mullion's element. The subarea and the quantity id data are handed back by
        /// reference.
        /// </summary>
        public ResultStatus addSubareaNumerical(ref BrxCurtainMullionSubareaData curtainMullionSubareaData, ref BrxBbiQuantityIdData quantityIdData)
        {
            Autodesk.Revit.DB.Level level = null;
            BrxQuantityDataArray pArray = null;
            // Both out parameters are cleared first, so callers see null on the early failures.
            // After a null parent, however, the subarea out parameter already holds the new
            // subarea even though it was not added to the array.
            curtainMullionSubareaData = null;
            quantityIdData = null;
            int fieldType = 2;
            ResultStatus status = base.getFieldValue(fieldType, ref pArray);
            if (pArray == null)
            {
                return ResultStatus.kNullReference;
            }
            // The subarea is made through its own createInstance factory, not a plain constructor.
            BrxCurtainMullionSubareaData data = BrxCurtainMullionSubareaData.createInstance();
            curtainMullionSubareaData = data;
            if (data == null)
            {
                return ResultStatus.kNullReference;
            }
            // The owning building data supplies NextDataID. Without a BrxBuildingData parent no id
            // can be given and nothing is added.
            BrxBuildingData parentData = base.ParentData as BrxBuildingData;
            if (parentData == null)
            {
                return ResultStatus.kNullReference;
            }
            data.ParentData = this;
            data.Id = parentData.NextDataID;
            // The name is chosen before the new subarea is added, so it cannot clash with any
            // existing subarea name.
            string userAreaName = this.getUserAreaName(pArray);
            BrxIntArray v = new BrxIntArray();
            // -1 is stored when no quantity id could be created: no Revit element, a failed
            // creation, or null quantity data.
            int quantityId = -1;
            // The quantity id is created from the element and its level. If the element is
            // missing, status keeps the result of reading slot 2.
            Autodesk.Revit.DB.Element element = base.ElementId.getElement();
            if (element != null)
            {
                level = null;
                BrxUtil.getLevel(element, ref level);
                status = BrxBbiQuantityIdManager.instance().createQuantityId(element, level, ref quantityIdData);
            }
            if (status == ResultStatus.kOk)
            {
                if (quantityIdData != null)
                {
                    quantityId = quantityIdData.Id;
                }
            }
            v.Add(quantityId);
            // The subarea's field 1 receives the name, which getUserAreaName later reads back, and
            // field 5 receives the one-entry quantity id array.
            data.setFieldValue(0, 1);
            data.setFieldValue(1, userAreaName);
            data.setFieldValue(2, false);
            data.setFieldValue(3, 0.0);
            data.setFieldValue(4, 0.0);
            data.setFieldValue(5, v);
            data.setFieldValue(6, false);
            // Field 7 is set to 5. update carries over only subareas with this value, so
            // numerically added subareas survive an update.
            data.setFieldValue(7, 5);
            pArray.add(data);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Registers the field group and the eight field definitions with the field manager.
        /// DataIndex matches EFields, and UiIndex sets column order, which differs for the ignore
        /// and host quantity id fields. Returns the status of the last addFieldDefinition call, so
        /// earlier statuses are overwritten.
        /// </summary>
        public static ResultStatus registerFields()
        {
            BrxFieldDefinitionDataDouble lengthDefinition;
            BrxFieldDefinitionDataDouble volumeDefinition;
            ResultStatus kSucceeded = ResultStatus.kOk;
            BrxFieldsManager manager = BrxFieldsManager.instance();
            new BrxBuildingPartTypeEnumHandleData();
            if (manager == null)
            {
                return ResultStatus.kNullReference;
            }
            // The group is registered under kBbiCurtainMullion with the name that createProperties
            // and setAdditionalDataToDialog look up.
            BrxFieldDefinitionGroupData definition = new BrxFieldDefinitionGroupData();
            if (definition != null)
            {
                definition.Name.set("FieldGroupBbiCurtainMullion", false, Modules.kNone, Culture.kInvalid);
                definition.Index = 0;
                definition.TreeLevels = 0;
                kSucceeded = manager.addFieldDefinitionGroup(FieldGroups.kBbiCurtainMullion, Jalranix.BrxEnums.DataType.kBbiCurtainMullionData, definition);
                // This "value not available" text is shown for the material when it has no value.
                // The quantity id fields each build their own copy.
                BrxStringResource resource = new BrxStringResource();
                if (resource == null)
                {
                    return ResultStatus.kNullReference;
                }
                resource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                // The name column (slot 0) is editable, allows multi-edit and cannot be hidden.
                BrxFieldDefinitionData fieldElement = new BrxFieldDefinitionDataString();
                if (fieldElement != null)
                {
                    fieldElement.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldElement.UiGroupData = definition;
                    fieldElement.UiIndex = 0;
                    fieldElement.DataIndex = 0;
                    fieldElement.UiEditable = true;
                    fieldElement.UiProcessModified = false;
                    fieldElement.UiReadOnly = false;
                    fieldElement.UiProcessReadOnly = true;
                    fieldElement.UiMultiEdit = true;
                    ((BrxFieldDefinitionDataString) fieldElement).UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    fieldElement.UIColumnCanBeHidden = false;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionName, fieldElement);
                }
                
                // The material (slot 1) is stored as an ElementId and shown in category format.
                BrxFieldDefinitionData fieldMaterial = new BrxFieldDefinitionDataElementId();
                if (fieldMaterial != null)
                {
                    fieldMaterial.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldMaterial.UiGroupData = definition;
                    fieldMaterial.UiIndex = 1;
                    fieldMaterial.DataIndex = 1;
                    fieldMaterial.UiEditable = true;
                    ((BrxFieldDefinitionDataElementId) fieldMaterial).UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kCategory;
                    fieldMaterial.UiShowWhenValueNotSet = resource;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionMaterial, fieldMaterial);
                }
                
                // The subarea array (slot 2) is shown as a "..." button and creates
                // kBbiCurtainMullionSubareaData entries by default.
                BrxFieldDefinitionData fieldSubareas = new BrxFieldDefinitionQuantityDataArray();
                if (fieldSubareas != null)
                {
                    fieldSubareas.Name.set("FieldSubareas", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldSubareas.UiGroupData = definition;
                    fieldSubareas.UiIndex = 2;
                    fieldSubareas.DataIndex = 2;
                    fieldSubareas.UiEditable = true;
                    ((BrxFieldDefinitionQuantityDataArray) fieldSubareas).DefaultDataType = DataType.kBbiCurtainMullionSubareaData;
                    ((BrxFieldDefinitionQuantityDataArray) fieldSubareas).FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kButton;
                    fieldSubareas.UiReadOnly = false;
                    fieldSubareas.UiProcessReadOnly = true;
                    fieldSubareas.UIColumnCanBeHidden = false;
                    ((BrxFieldDefinitionQuantityDataArray) fieldSubareas).UiText.set("...", false, Modules.kBuildingBookInternational, Culture.kNeutral);
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareas, fieldSubareas);
                    // Registering the subarea definition as the group's child array definition is
                    // what links the group to its subarea rows.
                    definition.ChildDataArrayFieldDefinitionData = fieldSubareas;
                }
                
                // The calculation data is fetched and pointed back at this definition before the
                // definition itself is configured and attached to it.
                BrxFieldDefinitionData fieldLength = new BrxFieldDefinitionDataDouble();
                BrxFieldCalculationData fieldCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCurtainMullionLength, BrxFieldCalculationData.EType.kCalcFields);
                if (fieldCalculationData != null)
                {
                    fieldCalculationData.ParentFieldDefinitionData = fieldLength;
                }
                if (fieldLength != null)
                {
                    fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldLength.UiGroupData = definition;
                    fieldLength.UiIndex = 3;
                    fieldLength.DataIndex = 3;
                    fieldLength.UiEditable = true;
                    fieldLength.UiProcessModified = true;
                    fieldLength.UiCanBeOverriden = true;
                    // Length is read-only but can be overridden, is validated as a length, and
                    // shows a not-available state.
                    fieldLength.UiReadOnly = true;
                    fieldLength.UiProcessReadOnly = true;
                    ((BrxFieldDefinitionDataDouble) fieldLength).UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldLength.UiProcessNotAvailable = true;
                    fieldLength.UiValidationArray.add(manager.ValidatorLength);
                    fieldLength.FieldCalculationData = fieldCalculationData;
                    lengthDefinition = (BrxFieldDefinitionDataDouble) fieldLength;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionLength, lengthDefinition);
                }
                BrxFieldDefinitionData pFieldDefinitionData = new BrxFieldDefinitionDataDouble();
                BrxFieldCalculationData volumeCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCurtainMullionVolume, BrxFieldCalculationData.EType.kCalcFields);
                if (volumeCalculationData != null)
                {
                    volumeCalculationData.ParentFieldDefinitionData = pFieldDefinitionData;
                }
                if (pFieldDefinitionData != null)
                {
                    pFieldDefinitionData.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    pFieldDefinitionData.UiGroupData = definition;
                    pFieldDefinitionData.UiIndex = 4;
                    pFieldDefinitionData.DataIndex = 4;
                    pFieldDefinitionData.UiEditable = true;
                    pFieldDefinitionData.UiProcessModified = true;
                    pFieldDefinitionData.UiCanBeOverriden = true;
                    pFieldDefinitionData.UiReadOnly = true;
                    pFieldDefinitionData.UiProcessReadOnly = true;
                    ((BrxFieldDefinitionDataDouble) pFieldDefinitionData).UiUnits = Jalranix.BrxEnums.Units.kVolume;
                    pFieldDefinitionData.UiValidationArray.add(manager.ValidatorVolume);
                    pFieldDefinitionData.FieldCalculationData = volumeCalculationData;
                    volumeDefinition = (BrxFieldDefinitionDataDouble) pFieldDefinitionData;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionVolume, volumeDefinition);
                }
                
                // Volume above follows the same pattern with volume units and validator. The
                // ignore flag (slot 6) is a checkbox shown at UI position 7.
                BrxFieldDefinitionData pFieldDefinition = new BrxFieldDefinitionDataBoolean();
                if (pFieldDefinition != null)
                {
                    pFieldDefinition.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    pFieldDefinition.UiGroupData = definition;
                    pFieldDefinition.UiIndex = 7;
                    pFieldDefinition.DataIndex = 6;
                    pFieldDefinition.UiEditable = true;
                    pFieldDefinition.UiReadOnly = false;
                    pFieldDefinition.UiProcessReadOnly = true;
                    pFieldDefinition.UiProcessModified = true;
                    pFieldDefinition.UiMultiEdit = true;
                    pFieldDefinition.UiValidationArray.add(manager.ValidatorBool);
                    ((BrxFieldDefinitionDataBoolean) pFieldDefinition).UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                    pFieldDefinition.UIColumnCanBeHidden = false;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionIgnore, pFieldDefinition);
                    // The group also records the ignore definition as its ignore field.
                    definition.IgnoreFieldDefinitionData = pFieldDefinition;
                }
                
                // Quantity ids (slot 5) are an integer array kept sorted, with the not-available
                // text shown when unset.
                BrxFieldDefinitionData fieldQuantityId = new BrxFieldDefinitionDataIntegerArray();
                if (fieldQuantityId != null)
                {
                    fieldQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldQuantityId.UiGroupData = definition;
                    fieldQuantityId.UiIndex = 5;
                    fieldQuantityId.DataIndex = 5;
                    fieldQuantityId.UiEditable = true;
                    ((BrxFieldDefinitionDataIntegerArray) fieldQuantityId).Sorted = true;
                    BrxStringResource quantityIdNotSetText = new BrxStringResource();
                    if (quantityIdNotSetText == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    quantityIdNotSetText.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldQuantityId.UiShowWhenValueNotSet = quantityIdNotSetText;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionQuantityId, fieldQuantityId);
                }
                
                // Host quantity ids (slot 7) appear at UI position 8 and have no Sorted setting.
                BrxFieldDefinitionData fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
                if (fieldHostQuantityId != null)
                {
                    fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldHostQuantityId.UiGroupData = definition;
                    fieldHostQuantityId.UiIndex = 8;
                    fieldHostQuantityId.DataIndex = 7;
                    fieldHostQuantityId.UiEditable = true;
                    BrxStringResource hostQuantityIdNotSetText = new BrxStringResource();
                    if (hostQuantityIdNotSetText == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    hostQuantityIdNotSetText.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    fieldHostQuantityId.UiShowWhenValueNotSet = hostQuantityIdNotSetText;
                    kSucceeded = manager.addFieldDefinition(Fields.kBbiCurtainMullionHostQuantityId, fieldHostQuantityId);
                }
            }
            // When the group definition is null this is still kOk, since no field was registered.
            return kSucceeded;
        }

        /// <summary>
        /// Builds complete data through the cached prototype's createNew. Returns null when the
        /// cache has no object of this type or creation fails.
        /// </summary>
        public static BrxCurtainMullionData createInstance()
        {
            return (BrxCacheManager.getObject(Jalranix.BrxEnums.DataType.kBbiCurtainMullionData) as BrxCurtainMullionData)?.createNew(NewDataType.kNewCompleteData) as BrxCurtainMullionData;
        }

        /// <summary>
        /// Merges subareas of kind 5 from the previous version of this data into the current array,
        /// then recalculates all fields. Returns the status of the last field read, not of the
        /// recalculation.
        /// </summary>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxCurtainMullionSubareaData data = null;
            int quantityType = -1;
            BrxBbiQuantityIdData outQuantityIdData = null;
            BrxQuantityDataArray pArray = null;
            BrxQuantityDataArray oldArray = null;
            BrxCurtainMullionData fieldSubareas = oldData as BrxCurtainMullionData;
            string source = null;
            int position = 0;
            // The base update runs before any check on oldData, so it happens even when
            // kNullReference is returned below.
            base.update(oldData, context);
            if (fieldSubareas == null)
            {
                return ResultStatus.kNullReference;
            }
            base.getFieldValue(2, ref pArray);
            if (pArray == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = fieldSubareas.getFieldValue(2, ref oldArray);
            if (oldArray == null)
            {
                return ResultStatus.kNullReference;
            }
            // The old subarea objects themselves are added to the new array, not copies.
            int subareaIndex = 0;
            int subareaCount = oldArray.size();
            while (subareaIndex < subareaCount)
            {
                data = oldArray.getAt(subareaIndex) as BrxCurtainMullionSubareaData;
                if (data != null)
                {
                    status = data.getFieldValue(7, ref quantityType);
                    // Only subareas whose field 7 is 5 are carried over, the kind
                    // addSubareaNumerical creates. Others are dropped.
                    if (quantityType == 5)
                    {
                        BrxIntArray array;
                        // The id is shifted by 0x186a0 (100000) so it moves out of the range of
                        // ids already in use. Example: id 3 becomes 100003.
                        data.Id = data.Id + 0x186a0;
                        pArray.add(data);
                        array = null;
                        data.getFieldValue(5, ref array);
                        // The first quantity id of the subarea is looked up and marked as
                        // existing, so the quantity id manager treats it as kept.
                        if ((array != null) && (array.Count > 0))
                        {
                            outQuantityIdData = null;
                            BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(array[0], ref outQuantityIdData);
                            outQuantityIdData?.markAsExisting();
                        }
                        // The name is rebuilt only when the modified-fields list does not contain
                        // entry 0x6b.
                        if (!data.ModifiedFields.find(0x6b, 0, ref position))
                        {
                            string input;
                            data.getFieldValue(1, ref source);
                            // The first run of digits in the old name is kept with the current
                            // localized user area label. Example: a name ending in "12" becomes
                            // the label plus " 12". A name with no digits is left as it is.
                            Match match = Regex.Match(source, "(\\d+)");
                            if (match.Success)
                            {
                                input = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea) + " ";
                                input = input + match.Groups[1].Value;
                                data.setFieldValue(1, input);
                            }
                        }
                        // The carried-over subarea is reparented to this object, since it came
                        // from oldData.
                        data.ParentData = this;
                    }
                }
                subareaIndex++;
            }
            // Recalculation runs after all subareas are merged so the computed fields include
            // them.
            this.process(ProcessType.kApplicationUpdate, null);
            return status;
        }

        /// <summary>
        /// Fills the level parameter from the mullion's Revit element and the hidden columns for
        /// the group that createProperties set up, using the same visibility flags.
        /// </summary>
        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiCurtainMullion", base.mElementId.getElement(), true);
            BrxInvisibleColumnsData infoToOhide = new BrxInvisibleColumnsData(true, false, false, false, true);
            return addInvisiblePropertiesToDialog("FieldGroupBbiCurtainMullion", context, infoToOhide);
        }

        /// <summary>
        /// Returns the localized user area label followed by the smallest positive number that no
        /// subarea in the array already uses in its field 1. Example: with names "label 1" and
        /// "label 2" present, it returns "label 3". The array must not be null.
        /// </summary>
        public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
        {
            string areaName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);
            string userName;
            int num = 1;
            // Each pass builds a candidate name and scans every subarea for an exact,
            // case-sensitive match.
            do
            {
                userName = areaName + " " + num;
                bool found = false;
                int subareaIndex = 0;
                int subareaCount = quantityDataArray.size();
                while (subareaIndex < subareaCount)
                {
                    BrxCurtainMullionSubareaData data = quantityDataArray.getAt(subareaIndex) as BrxCurtainMullionSubareaData;
                    if (data != null)
                    {
                        string a = null;
                        data.getFieldValue(1, ref a);
                        if (string.Compare(userName, a) == 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    subareaIndex++;
                }
                // The first candidate with no match ends the loop and is returned.
                if (!found)
                {
                    break;
                }
                num++;
            }
            while (num > 0);
            return userName;
        }

        /// <summary>
        /// With disposing true, managed cleanup runs first and base disposal in finally, so the
        /// base is disposed even if cleanup throws. The attribute lets corrupted-state exceptions
        /// reach this handler.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// This class holds no managed resources of its own.
        /// </summary>
        private void releaseManagedResources()
        {
        }

        /// <summary>
        /// Names the field slots used by number throughout this class. kSize is the slot count, 8,
        /// and kNone marks no field.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kName = 0,
            kMaterial = 1,
            kSubareas = 2,
            kLength = 3,
            kVolume = 4,
            kQuantityId = 5,
            kIgnore = 6,
            kHostQuantityId = 7,
            kSize = 8
        }

    }
}
