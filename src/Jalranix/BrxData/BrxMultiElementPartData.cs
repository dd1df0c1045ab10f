using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

using Units = Jalranix.BrxEnums.Units;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Data object for one multi-element part row in the building book; its field indexes come from
    /// EFields and its grid layout from the field group registered in registerFields.
    /// </summary>
    [Guid("48FE22DD-1764-4776-B42C-1E7AAD2AE822")]
    public class BrxMultiElementPartData : BrxQuantityElementBaseData
    {
        #region Public Types

        /// <summary>
        /// Fields of the multi-element part.
        /// </summary>
        public enum EFields : int {
            /// <summary>
            /// The undefined multi-element part field.
            /// </summary>
            kNone = -1,

            /// <summary>
            /// The representative element's name multi-element part field.
            /// </summary>
            kName = 0,

            /// <summary>
            /// The representative element's material multi-element part field.
            /// </summary>
            kMaterial = 1,

            /// <summary>
            /// The representative element's area multi-element part field.
            /// </summary>
            kArea = 2,

            /// <summary>
            /// The representative element's volume multi-element part field.
            /// </summary>
            kVolume = 3,

            /// <summary>
            /// The representative element's length multi-element part field.
            /// </summary>
            kLength = 4,

            /// <summary>
            /// The representative element's height multi-element part field.
            /// </summary>
            kHeight = 5,

            /// <summary>
            /// The representative element's thickness multi-element part field.
            /// </summary>
            kThickness = 6,

            /// <summary>
            /// The quantity ids multi-element part field.
            /// </summary>
            kQuantityId = 7,

            /// <summary>
            /// The representative element's ignore flag multi-element part field.
            /// </summary>
            kIgnore = 8,

            /// <summary>
            /// The representative element's original category multi-element part field.
            /// </summary>
            kOriginalCategory = 9,

            /// <summary>
            /// The representative element's original family multi-element part field.
            /// </summary>
            kOriginalFamily = 10,

            /// <summary>
            /// The representative element's original type multi-element part field.
            /// </summary>
            kOriginalType = 11,

            /// <summary>
            /// The representative element's level name multi-element part field.
            /// </summary>
            kLevel = 12,

            /// <summary>
            /// The multi-element part representative element's construction multi-element part field.
            /// </summary>
            kConstruction = 13,

            /// <summary>
            /// The representative element's size multi-element part field.
            /// </summary>
            kSize = 14
        }

        #endregion Public Types

        #region Constructor-Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BrxMultiElementPartData() : base() { }

        #endregion Constructor-Destructor

        #region Methods: Overriden

        /// <summary>
        /// Compares this object to another object. 
        /// </summary>
        /// <param name="obj">A data object to CompareTo.</param>
        /// <param name="context">The context of the comparing. It to be one of Jalranix::BrxEnums::EquatableContext: ElementType, FamilyType, Value.</param>
        /// <returns>A 32-bit signed integer that indicates the lexical relationship between the two comparands.
        /// Return Value:
        /// Return Value | Description
        /// Less than zero
        /// This instance is less than value.
        /// Zero
        /// This instance is equal to value.
        /// Greater than zero
        /// This instance is greater than value.
        /// This method determines the likeness between objects and returns a comparison value indicating similarity.
        /// </returns>
        public override int CompareTo(Object obj, int context) {
            // The base result is what the method returns whenever the sorting context finds a
            // difference, so only a full match in that context can turn it into zero.
            int nCmp = base.CompareTo(obj, context);

            // Only the sorting context adds the area and volume checks; the other contexts keep the
            // base result unchanged.
            if (context == (int)QuantityDataContextTypes.kSorting) {

                // check overrides
                int compareOverridesResult = CompareOverrides(obj);
                // A nonzero override result wins outright, before the type check and the area and
                // volume checks.
                if (compareOverridesResult != 0)
                    return compareOverridesResult;

                // different object
                BrxMultiElementPartData data = obj as BrxMultiElementPartData;
                // An object of another type cannot be compared field by field, so the base result
                // is kept.
                if (data == null)
                    return nCmp;

                // different values: areas
                double dValue1 = 0;
                // Both locals start at zero, so a field that getFieldValue does not fill compares
                // as zero rather than as an unknown value.
                double dValue2 = 0;
                // Areas are compared through BrxUtilDb.compare instead of ==, so the equality rule
                // is the one that helper applies to doubles.
                getFieldValue((int)EFields.kArea, ref dValue1);
                data.getFieldValue((int)EFields.kArea, ref dValue2);
                // Any area difference falls back to the base result instead of a sign computed
                // from the two areas.
                if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                    return nCmp;

                // different values: volumes
                getFieldValue((int)EFields.kVolume, ref dValue1);
                // The same locals are reused for the volumes and are not reset, so an unfilled
                // volume keeps the area value read before it.
                data.getFieldValue((int)EFields.kVolume, ref dValue2);
                if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                    return nCmp;

                // Zero here means the override, area and volume checks all matched, regardless of
                // what the base comparison returned.
                return 0;
            }
            return nCmp;
        }

        /// <summary>
        /// Creates a new BrxMultiElementPartData instance.
        /// </summary>
        /// <param name="newDataType">The new instance to be a default instance or a static instance.</param>
        /// <returns>An object that duplicates this instance.</returns>
        public override object createNew(NewDataType newDataType) {
            // A default instance is built directly, while any other kind is created through the
            // standard manager.
            if (newDataType == NewDataType.kNewInstance)
                return new BrxMultiElementPartData();

            BrxIData dataInstance = null;
            // The standard manager comes from the internationalization manager, so the instance it
            // creates depends on the active standard.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null) {
                BrxUtil.dbgMessage($"{nameof(BrxMultiElementPartData)}::createInstance; standard manager not set!");
                // Without a standard manager no instance can be created, so callers must handle
                // null here.
                return null;
            }
            standardManager.createData(ref dataInstance, DataType.kBbiMultiElementPartData);
            BrxMultiElementPartData data = dataInstance as BrxMultiElementPartData;
            // A null result or an instance of another type is treated as failure and returned as
            // null.
            if (data == null) {
                BrxUtil.dbgMessage($"{nameof(BrxMultiElementPartData)}::createInstance; failed!");
                return null;
            }
            return data;
        }

        /// <summary>
        /// Copy fields from another instance of this object.
        /// </summary>
        /// <param name="obj">The object which fields is to be copied.</param>
        /// <param name="context">The context in which the copy is executed. To be one of Jalranix::BrxEnums::CopyContext: All, Label, Value, ValueToProperties, PropertiesToValue, TextOnly.</param>
        public override void copyFrom(Object obj, int context) {
            // Copying happens only from another instance of this class; any other object is
            // silently ignored and nothing changes.
            if (obj is BrxMultiElementPartData)
                base.copyFrom(obj, context);
        }

        /// <summary>
        /// Creates the dialog box fields.
        /// </summary>
        /// <param name="context">The context information for the property to be created.</param>
        /// <returns>If the function succeeds, the return value is Jalranix::BrxEnums::ResultStatus::kNoErrors.If the function fails, the return value is an error code.</returns>
        public override ResultStatus createProperties(BrxPropertiesContext context) {
            // Returns early without creating anything when the context, its properties or its grid
            // are missing.
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;

            // is only for grid properties
            if (context.Properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            // The context menu is built before the base properties, and any failure stops the rest
            // of the setup.
            ResultStatus result = createContextMenu(context, false, false, true, true,
                true, true, true);

            if (result != ResultStatus.kOk)
                return result;

            result = base.createProperties(context);

            if (result != ResultStatus.kOk)
                return result;

            // The group name must match the one registered in registerFields, or the fields are
            // not found.
            return createInvisiblePropertiesToDialog("FieldGroupBbiMultiElementPart", context);
        }

        /// <summary>
        /// Shows the corresponding data, in the correct form, in the dialog box.
        /// </summary>
        /// <param name="context">The context information for the property to be shown.</param>
        /// <returns>If the function succeeds, the return value is Jalranix::BrxEnums::ResultStatus::kNoErrors.If the function fails, the return value is an error code.</returns>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context) {
            // The group name must match the one registered in registerFields. The status of the
            // base call is ignored, so only this call decides the result.
            ResultStatus eResStatus = addInvisiblePropertiesToDialog("FieldGroupBbiMultiElementPart", context);

            base.setDataToDialog(context);

            return eResStatus;
        }

        /// <summary>
        /// Process the changed value of the field before the change to the value be applied to the multi-element part.
        /// </summary>
        /// <param name="propertyModified">The property that has been changed.</param>
        /// <param name="context">The context for the change.</param>
        /// <returns>If the function succeeds, the return value is Jalranix::BrxEnums::ResultStatus::kNoErrors.If the function fails, the return value is an error code.</returns>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context) {
            // The base handler runs first, and its error is returned before any of the checks
            // below.
            ResultStatus eResStatus = base.onPropertyModified(propertyModified, context);

            if (eResStatus != ResultStatus.kOk)
                return eResStatus;

            if (propertyModified == null)
                return ResultStatus.kInvalidInput;
            if (propertyModified.Parent == null)
                return ResultStatus.kInvalidInput;

            // get grid that has changed field
            BrxPropertyArrayArray array = propertyModified.Parent.Parent;
            if (array == null)
                return ResultStatus.kInvalidInput;

           if (array.DataGridView == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Value == null)
                return ResultStatus.kInvalidInput;
            if (propertyModified.Value.ValueCurrent == null)
                return ResultStatus.kInvalidInput;

            // The current data is read and discarded; this method changes no field values.
            _ = array.CurrentData;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Highlights the multi-element part elements.
        /// </summary>
        /// <param name="obj">The data to be applied to.</param>
        /// <returns>If the function succeeds, the return value is Jalranix::BrxEnums::ResultStatus::kNoErrors.If the function fails, the return value is an error code.</returns>
        public override ResultStatus highlight(object obj) {

            // The curve array is disposed when the block ends, even on the early return.
            using (CurveArray curveArray = new CurveArray()) {
                BrxHighlightContext context = obj as BrxHighlightContext;
                // This list is always empty here, so it only adds an empty set of ids next to the
                // element id.
                List<ElementId> elementsFound = new List<ElementId>();
                if (context == null)
                    return ResultStatus.kInvalidInput;
                // Transparency ids are collected only when highlighting is on, face counting is
                // off and the method changes the display.
                if (!context.CountFacesForHighlightEnabled && context.HighlightElements && context.HighlightMethod != HighlightMethod.kDontChange) {
                    context.ElementToSetTransparencyIds.add(elementsFound);
                    context.ElementToSetTransparencyIds.add(mElementId.ElementId);
                }
                // Isolation ids are collected only for the hide-and-unhide method; other isolation
                // methods add nothing here.
                if (context.IsolateElements && context.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateByHideAndUnhide) {
                    context.ElementToIsolateIds.add(elementsFound);
                    context.ElementToIsolateIds.add(mElementId.ElementId);
                }

                // call base
                base.highlight(obj);
            }
            // Always reports success once the context is valid; the base result is ignored.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Register the different definitions that can be used for the managing of fields.
        /// </summary>
        /// <param name="registerContextData">The context with the data to be used to determine the procedure for the doing of the function.</param>
        public override void registerData(BrxRegisterContextData registerContextData) {

            // During registration only the priority is set; the configuration and fields are built
            // on the other passes, including a null context.
            if (registerContextData != null &&
                registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority) {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            // create configuration
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (configData != null) {
                // Only the IFC2x3 standard gets fields here; Size has an EFields entry but none is
                // added.
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartName);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartMaterial);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartArea);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartVolume);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartLength);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartHeight);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartThickness);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartQuantityId);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartIgnore);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartOriginalCategory);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartOriginalFamily);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartOriginalType);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartLevel);
                configData.addField(BuildingBookStandard.kInternational, Fields.kBbiMultiElementPartConstruction);
            }

            // The configuration is registered before the field definitions it refers to are added.
            registerData(registerContextData, configData);

            registerFields();
        }

        // because of the FieldGroup for this data object the default process solution for the apartment book(level and volume) is replaced
        // the order of the data id is changed!
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context) {

            // Returns a fixed field order in place of the base order: height, name, then length
            // only when the context reports found data.
            if (processType == ProcessType.kFieldDataIds) {
                BrxIntArray fieldIds = new BrxIntArray();
                fieldIds.Add((int)EFields.kHeight);
                fieldIds.Add((int)EFields.kName);
                // The context is not null-checked here, so a null context throws for this process
                // type.
                if (context.FoundData)
                    fieldIds.Add((int)EFields.kLength);
                context.ExtraData = fieldIds;
                return ResultStatus.kOk;
            }

            return base.process(processType, context);
        }

                /// <summary>
                /// Returns the object type.
                /// </summary>
        /// <returns>The type.</returns>
        public override DataType getDataType() {
            // Must match the type passed to the standard manager and the cache manager, or their
            // casts to this class fail.
            return DataType.kBbiMultiElementPartData;
        }

        /// <summary>
        /// Obtains the value for the field of index indicated at first parameter.
        /// </summary>
        /// <param name="nIndex">The index of the general field.</param>
        /// <param name="bValue">The value of the field or false if the field is not defined or can't be returned.</param>
        /// <returns>Returns the result status of the operation.</returns>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            // Only general field 484 maps to a boolean field here, the Ignore flag; any other
            // index gives kFieldNotFound.
            if (nIndex == 484)
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Obtains the value for the field of index indicated at first parameter.
        /// </summary>
        /// <param name="nIndex">The index of the general field.</param>
        /// <param name="intArray">The value of the field.</param>
        /// <returns>Returns the result status of the operation.</returns>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // Only general field 475 maps to an integer-array field here, the quantity ids.
            if (nIndex == 475)
                return getFieldValueExt((int)EFields.kQuantityId, ref intArray);

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Returns the value for the relation field of index indicated at first parameter.
        /// </summary>
        /// <param name="nIndex">The index of the general field.</param>
        /// <param name="dValue">The value of the field.</param>
        /// <returns>Returns the result status of the operation.</returns>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // General field 476 maps to the area and 480 to the volume; any other index gives
            // kFieldNotFound.
            if (nIndex == 476)
                return getFieldValueExt((int)EFields.kArea, ref dValue);

            if (nIndex == 480)
                return getFieldValueExt((int)EFields.kVolume, ref dValue);

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Update this instance to be the same as the given data instance.
        /// </summary>
        /// <param name="oldData">Other data object.</param>
        /// <param name="context">The context in which the copy is executed.</param>
        /// <returns>Returns the result status of the operation.</returns>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context) {
            // The base status is ignored, so this always reports success.
            base.update(oldData, context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the name for the data class family.
        /// </summary>
        /// <returns>The name for the data class family.</returns>
        public override string getFamily() {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            // An empty family name is returned when the resource manager for this module is
            // missing.
            if (resourceManager == null)
                return "";
            return resourceManager.getString("FamilyMultiElementPart");
        }

        #endregion Methods: Overriden

        #region Methods: Public

        /// <summary>
        /// Creates a new multi-element part object instance.
        /// </summary>
        /// <returns>Returns the multi-element part object instance created.</returns>
        public static BrxMultiElementPartData createInstance() {
            // The cached object is used only as a prototype; the returned instance comes from
            // createNew with the static kind.
            BrxMultiElementPartData data = BrxCacheManager.getObject(DataType.kBbiMultiElementPartData) as BrxMultiElementPartData;
            if (data == null)
                return null;
            return data.createNew(NewDataType.kNewCompleteData) as BrxMultiElementPartData;
        }

        /// <summary>
        /// Defines the grid group and the columns of a multi-element part. The UI index sets the
        /// column order and the data index ties each column to an EFields value. Only the status of
        /// the last call that sets eResult is returned, so earlier failures are not reported.
        /// </summary>
        public static ResultStatus registerFields() {
            ResultStatus eResult = ResultStatus.kOk;

            BrxFieldsManager fieldsManager = BrxFieldsManager.instance();

            BrxBuildingPartTypeEnumHandleData handleContext = new BrxBuildingPartTypeEnumHandleData();

            BrxStringResource strDoesntApply = new BrxStringResource();
            if (strDoesntApply == null)
                return ResultStatus.kInvalidInput;
            // A single resource object is shared as the display text for every numeric field with
            // no value.
            strDoesntApply.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);

            // The manager is checked only after the string resource is built, so a null manager
            // still returns kInvalidParameters.
            if (fieldsManager == null)
                return ResultStatus.kInvalidInput;

            BrxFieldDefinitionGroupData group = new BrxFieldDefinitionGroupData();
            if (group != null) {
                // This group name is the one used by createProperties and setDataToDialog.
                group.Name.set("FieldGroupBbiMultiElementPart", false, Modules.kNone, Culture.kInvalid);
                group.Index = 0;
                group.TreeLevels = 0;
                // This result is overwritten by each field below.
                eResult = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBrxMultiElementPart, DataType.kBbeGroupsData, group);

                BrxFieldDefinitionDataString beFieldElementData = new BrxFieldDefinitionDataString();
                if (beFieldElementData != null) {
                    beFieldElementData.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldElementData.UiGroupData = group;
                    beFieldElementData.UiIndex = 0;
                    beFieldElementData.DataIndex = (int)EFields.kName;
                    beFieldElementData.UiEditable = true;
                    beFieldElementData.UiProcessModified = false;
                    beFieldElementData.UiReadOnly = false;
                    beFieldElementData.UiProcessReadOnly = true;
                    beFieldElementData.UiMultiEdit = true;
                    beFieldElementData.UIColumnCanBeHidden = false;
                    beFieldElementData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartName, beFieldElementData);
                }

                BrxFieldDefinitionDataString rowFieldConstructionData = new BrxFieldDefinitionDataString();
                if (rowFieldConstructionData != null) {
                    rowFieldConstructionData.Name.set("FieldConstruction", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    rowFieldConstructionData.UiGroupData = group;
                    rowFieldConstructionData.UiIndex = 1;
                    rowFieldConstructionData.DataIndex = (int)EFields.kConstruction;
                    rowFieldConstructionData.UiEditable = true;
                    rowFieldConstructionData.UiReadOnly = true;
                    rowFieldConstructionData.UiProcessReadOnly = true;
                    rowFieldConstructionData.UiMultiEdit = true;
                    rowFieldConstructionData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartConstruction, rowFieldConstructionData);
                }

                BrxFieldDefinitionDataElementId beFieldMaterialData = new BrxFieldDefinitionDataElementId();
                if (beFieldMaterialData != null) {
                    beFieldMaterialData.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldMaterialData.UiGroupData = group;
                    beFieldMaterialData.UiIndex = 2;
                    beFieldMaterialData.DataIndex = (int)EFields.kMaterial;
                    beFieldMaterialData.UiEditable = true;
                    beFieldMaterialData.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kStringLayerMaterial;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartMaterial, beFieldMaterialData);
                }

                BrxFieldDefinitionDataDouble beFieldLengthData = new BrxFieldDefinitionDataDouble();
                if (beFieldLengthData != null) {
                    beFieldLengthData.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldLengthData.UiGroupData = group;
                    beFieldLengthData.UiIndex = 3;
                    beFieldLengthData.DataIndex = (int)EFields.kLength;
                    beFieldLengthData.UiEditable = true;
                    beFieldLengthData.UiProcessModified = true;
                    beFieldLengthData.UiCanBeOverriden = true;
                    beFieldLengthData.UiReadOnly = true;
                    beFieldLengthData.UiProcessReadOnly = true;
                    beFieldLengthData.UiProcessNotAvailable = true;
                    beFieldLengthData.UiUnits = Units.kLength;
                    beFieldLengthData.UiValidationArray.add(fieldsManager.ValidatorLength);
                    beFieldLengthData.UiShowWhenValueNotSet = strDoesntApply;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartLength, beFieldLengthData);
                }

                BrxFieldDefinitionDataDouble beFieldHeightData = new BrxFieldDefinitionDataDouble();
                if (beFieldHeightData != null) {
                    beFieldHeightData.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldHeightData.UiGroupData = group;
                    beFieldHeightData.UiIndex = 4;
                    beFieldHeightData.DataIndex = (int)EFields.kHeight;
                    beFieldHeightData.UiEditable = true;
                    beFieldHeightData.UiProcessModified = true;
                    beFieldHeightData.UiCanBeOverriden = true;
                    beFieldHeightData.UiReadOnly = true;
                    beFieldHeightData.UiProcessReadOnly = true;
                    beFieldHeightData.UiProcessNotAvailable = true;
                    beFieldHeightData.UiUnits = Units.kLength;
                    beFieldHeightData.UiValidationArray.add(fieldsManager.ValidatorLength);
                    beFieldHeightData.UiShowWhenValueNotSet = strDoesntApply;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartHeight, beFieldHeightData);
                }

                BrxFieldDefinitionDataDouble beFieldThicknessData = new BrxFieldDefinitionDataDouble();
                if (beFieldThicknessData != null) {
                    beFieldThicknessData.Name.set("FieldThickness", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldThicknessData.UiGroupData = group;
                    beFieldThicknessData.UiIndex = 5;
                    beFieldThicknessData.DataIndex = (int)EFields.kThickness;
                    beFieldThicknessData.UiEditable = true;
                    beFieldThicknessData.UiProcessModified = true;
                    beFieldThicknessData.UiCanBeOverriden = true;
                    beFieldThicknessData.UiReadOnly = true;
                    beFieldThicknessData.UiProcessReadOnly = true;
                    beFieldThicknessData.UiProcessNotAvailable = true;
                    beFieldThicknessData.UiUnits = Units.kLength;
                    beFieldThicknessData.UiValidationArray.add(fieldsManager.ValidatorLength);
                    beFieldThicknessData.UiShowWhenValueNotSet = strDoesntApply;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartThickness, beFieldThicknessData);
                }

                BrxFieldDefinitionDataDouble beFieldAreaData = new BrxFieldDefinitionDataDouble();
                if (beFieldAreaData != null) {
                    beFieldAreaData.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldAreaData.UiGroupData = group;
                    beFieldAreaData.UiIndex = 6;
                    beFieldAreaData.DataIndex = (int)EFields.kArea;
                    beFieldAreaData.UiEditable = true;
                    beFieldAreaData.UiProcessModified = true;
                    beFieldAreaData.UiCanBeOverriden = true;
                    beFieldAreaData.UiReadOnly = true;
                    beFieldAreaData.UiProcessReadOnly = true;
                    beFieldAreaData.UiValidationArray.add(fieldsManager.ValidatorArea);
                    beFieldAreaData.UiUnits = Units.kArea;
                    beFieldAreaData.UiShowWhenValueNotSet = strDoesntApply;
                    beFieldAreaData.UiMultiEdit = true;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartArea, beFieldAreaData);
                }

                BrxFieldDefinitionDataDouble beFieldVolumeData = new BrxFieldDefinitionDataDouble();
                if (beFieldVolumeData != null) {
                    beFieldVolumeData.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldVolumeData.UiGroupData = group;
                    beFieldVolumeData.UiIndex = 7;
                    beFieldVolumeData.DataIndex = (int)EFields.kVolume;
                    beFieldVolumeData.UiEditable = true;
                    beFieldVolumeData.UiProcessModified = true;
                    beFieldVolumeData.UiCanBeOverriden = true;
                    beFieldVolumeData.UiReadOnly = true;
                    beFieldVolumeData.UiProcessReadOnly = true;
                    beFieldVolumeData.UiValidationArray.add(fieldsManager.ValidatorVolume);
                    beFieldVolumeData.UiUnits = Units.kVolume;
                    beFieldVolumeData.UiShowWhenValueNotSet = strDoesntApply;
                    beFieldVolumeData.UiMultiEdit = true;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartVolume, beFieldVolumeData);
                }

                BrxFieldDefinitionDataIntegerArray rowFieldQuantityIdData = new BrxFieldDefinitionDataIntegerArray();
                if (rowFieldQuantityIdData != null) {
                    rowFieldQuantityIdData.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    rowFieldQuantityIdData.UiGroupData = group;
                    // UI index 8 is not used by any field in this group.
                    rowFieldQuantityIdData.UiIndex = 9;
                    rowFieldQuantityIdData.DataIndex = (int)EFields.kQuantityId;
                    rowFieldQuantityIdData.UiEditable = true;
                    // The quantity ids are kept sorted in this field.
                    rowFieldQuantityIdData.Sorted = true;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartQuantityId, rowFieldQuantityIdData);
                }

                BrxFieldDefinitionDataString rowFieldLevelData = new BrxFieldDefinitionDataString();
                if (rowFieldLevelData != null) {
                    rowFieldLevelData.Name.set("FieldLevel", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    rowFieldLevelData.UiGroupData = group;
                    rowFieldLevelData.UiIndex = 10;
                    rowFieldLevelData.DataIndex = (int)EFields.kLevel;
                    rowFieldLevelData.UiEditable = true;
                    rowFieldLevelData.UiReadOnly = true;
                    rowFieldLevelData.UiMultiEdit = true;
                    rowFieldLevelData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartLevel, rowFieldLevelData);
                }

                BrxFieldDefinitionDataBoolean beFieldIgnoreData = new BrxFieldDefinitionDataBoolean();
                if (beFieldIgnoreData != null) {
                    beFieldIgnoreData.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldIgnoreData.UiGroupData = group;
                    beFieldIgnoreData.UiIndex = 11;
                    beFieldIgnoreData.DataIndex = (int)EFields.kIgnore;
                    beFieldIgnoreData.UiEditable = true;
                    beFieldIgnoreData.UiReadOnly = false;
                    beFieldIgnoreData.UiProcessModified = true;
                    beFieldIgnoreData.UiProcessReadOnly = true;
                    beFieldIgnoreData.UiProcessNotAvailable = true;
                    beFieldIgnoreData.UiMultiEdit = true;
                    beFieldIgnoreData.UiValidationArray.add(fieldsManager.ValidatorBool);
                    beFieldIgnoreData.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                    beFieldIgnoreData.UIColumnCanBeHidden = false;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartIgnore, beFieldIgnoreData);
                    // This definition also becomes the group's ignore field, so the group's ignore
                    // handling uses this column.
                    group.IgnoreFieldDefinitionData = beFieldIgnoreData;
                }

                BrxFieldDefinitionDataString beFieldOriginalCategoryData = new BrxFieldDefinitionDataString();
                if (beFieldOriginalCategoryData != null) {
                    beFieldOriginalCategoryData.Name.set("FieldOriginalCategory", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldOriginalCategoryData.UiGroupData = group;
                    beFieldOriginalCategoryData.UiIndex = 12;
                    beFieldOriginalCategoryData.DataIndex = (int)EFields.kOriginalCategory;
                    beFieldOriginalCategoryData.UiEditable = true;
                    beFieldOriginalCategoryData.UiReadOnly = true;
                    beFieldOriginalCategoryData.UiMultiEdit = true;
                    beFieldOriginalCategoryData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartOriginalCategory, beFieldOriginalCategoryData);
                }

                BrxFieldDefinitionDataString beFieldOriginalFamilyData = new BrxFieldDefinitionDataString();
                if (beFieldOriginalFamilyData != null) {
                    beFieldOriginalFamilyData.Name.set("FieldOriginalFamily", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldOriginalFamilyData.UiGroupData = group;
                    beFieldOriginalFamilyData.UiIndex = 13;
                    beFieldOriginalFamilyData.DataIndex = (int)EFields.kOriginalFamily;
                    beFieldOriginalFamilyData.UiEditable = true;
                    beFieldOriginalFamilyData.UiReadOnly = true;
                    beFieldOriginalFamilyData.UiMultiEdit = true;
                    beFieldOriginalFamilyData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartOriginalFamily, beFieldOriginalFamilyData);
                }

                BrxFieldDefinitionDataString beFieldOriginalTypeData = new BrxFieldDefinitionDataString();
                if (beFieldOriginalTypeData != null) {
                    beFieldOriginalTypeData.Name.set("FieldOriginalType", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                    beFieldOriginalTypeData.UiGroupData = group;
                    beFieldOriginalTypeData.UiIndex = 14;
                    beFieldOriginalTypeData.DataIndex = (int)EFields.kOriginalType;
                    beFieldOriginalTypeData.UiEditable = true;
                    beFieldOriginalTypeData.UiReadOnly = true;
                    beFieldOriginalTypeData.UiMultiEdit = true;
                    beFieldOriginalTypeData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    eResult = fieldsManager.addFieldDefinition(Fields.kBbiMultiElementPartOriginalType, beFieldOriginalTypeData);
                }
            }

            return eResult;
        }

        #endregion Methods: Public

        #region Class or Struct Tools: Destructor-Dispose

        private void releaseResources() {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #endregion Class or Struct Tools: Destructor-Dispose
    }
}
