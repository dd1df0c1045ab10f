/*
 * Models one layer of a structural framing element as quantity data. It keeps the layer index,
 * flags for where the layer came from, a layer function byte and the element ids of the original
 * part. Material, volume, ignore, quantity type, area and component count are read through the
 * base class's indexed field values. registerData and registerFields declare those indices as
 * quantity configuration and as grid field definitions, and createProperties and
 * setAdditionalDataToDialog add the component name and invisible columns to the properties grid.
 * CompareTo, highlight and the general-field getters work partly from this layer's own values and
 * partly by handing over to the parent data, which is set in mParentData.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    [Guid("62f61b7f-921e-466c-bca9-b140738e15ed")]
    public class BrxStructuralFramingLayerData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Indices passed to getFieldValue and getFieldValueExt and used as DataIndex in
        /// registerFields. kNone = -1 makes kMaterial start at 0, so kSize equals 6, the number of
        /// real fields.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kMaterial,
            kVolume,
            kIgnore,
            kQuantityType,
            kArea,
            kComponentCount,
            kSize
        }

        /// <summary>
        /// kFirst = 6 equals EFields.kSize, so these indices continue directly after the
        /// international ones, and kSize here comes out as 7.
        /// </summary>
        public enum EFieldsDEU
        {
            kFirst = 6,
            kSize
        }

        /// <summary>
        /// Appended to the component name by getComponentName and returned by getDataId when the
        /// context is 2.
        /// </summary>
        protected int mnLayerIndex;
        /// <summary>
        /// Checked before mbIsInPlace, so it wins in getComponentName. In highlight it makes
        /// kSelect add OriginalPartElements instead of the parent's element id.
        /// </summary>
        protected bool mbIsFromOriginalPart;
        /// <summary>
        /// Only consulted by getComponentName when mbIsFromOriginalPart is false.
        /// </summary>
        protected bool mbIsInPlace;
        /// <summary>
        /// Part of the equality test in CompareTo context 5 and copied by copyFrom; it is not one
        /// of the EFields values.
        /// </summary>
        protected byte mLayerFunction;
        /// <summary>
        /// Being readonly, the same array instance lives as long as the object. copyFrom clears and
        /// refills it instead of replacing it, and Dispose(true) disposes it last.
        /// </summary>
        protected readonly BrxElementIdArray mOriginalPartElements = new BrxElementIdArray();

        public int LayerIndex
        {
            get
            {
                return mnLayerIndex;
            }

            set
            {
                mnLayerIndex = value;
            }
        }

        public bool IsFromOriginalPart
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsFromOriginalPart;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbIsFromOriginalPart = value;
            }
        }

        public bool IsInPlace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsInPlace;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbIsInPlace = value;
            }
        }

        public byte LayerFunction
        {
            get
            {
                return mLayerFunction;
            }

            set
            {
                mLayerFunction = value;
            }
        }

        public BrxElementIdArray OriginalPartElements
        {
            get
            {
                return mOriginalPartElements;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable)this.mOriginalPartElements).Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void releaseResources()
        {
        }

        #region Dialog handling
        //@cmember Write settings to dialog
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            return base.setDataToDialog(context);
        }
        //@cmember Create new properties dialog
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // The context, its Properties and their DataGridView must all exist before the base
            // adds rows. A missing one returns kNullReference and the grid is left untouched.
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

            // Any status other than kOk from the base stops here, so no invisible columns are
            // created for a half-built grid.
            ResultStatus lStatus = base.createProperties(context);
            if (lStatus != ResultStatus.kOk)
            {
                return lStatus;
            }

            // GetType() is compared exactly, so a subclass of BrxStructuralFramingData as parent
            // leaves the flag false. The flag is the only variable argument to
            // BrxInvisibleColumnsData; the other four switches are fixed.
            bool lbParentIsStructuralFrame = false;
            if (context.ParentDataProperties != null)
            {
                if (context.ParentDataProperties.GetType() == typeof(BrxStructuralFramingData))
                {
                    lbParentIsStructuralFrame = true;
                }
            }

            BrxInvisibleColumnsData lInvisibleColumnsData = new BrxInvisibleColumnsData(true, false, lbParentIsStructuralFrame, false, false);
            // The create variant is used here, and the add variant in setAdditionalDataToDialog
            // with the same group name and the same column switches.
            createInvisiblePropertiesToDialog("FieldGroupBbiStructuralFrame", context, lInvisibleColumnsData);
            return ResultStatus.kOk;
        }
        #endregion

        public override int CompareTo(object obj, int context)
        {
            // The base ordering is always computed first. In context 5 it is returned whenever a
            // later check finds a difference, so the checks below only decide whether two layers
            // count as equal (0). They never decide which one sorts first.
            int lnValue = base.CompareTo(obj, context);
            if (context == 5)
            {
                // A non-zero override comparison takes precedence over every layer property.
                int lnGroupCompare = CompareOverrides(obj);
                if (lnGroupCompare != 0)
                {
                    return lnGroupCompare;
                }

                // If obj is not a layer of this type, the method falls through and returns the
                // base result.
                BrxStructuralFramingLayerData lpDataCompare = obj as BrxStructuralFramingLayerData;
                if (lpDataCompare != null)
                {
                    double ldValue = 0;
                    double ldValueCompare = 0;
                    getFieldValue((int)EFields.kVolume, ref ldValue);
                    lpDataCompare.getFieldValue((int)EFields.kVolume, ref ldValueCompare);
                    // Example: volumes 1.2 and 1.2 pass on to the ignore check, while 1.2 and 1.3
                    // return lnValue at once, whatever the remaining fields hold.
                    if (BrxUtilDb.compare(ldValue, ldValueCompare) != CompareStatus.kEquals)
                    {
                        return lnValue;
                    }

                    bool lbValue = false;
                    bool lbValueCompare = false;
                    getFieldValue((int)EFields.kIgnore, ref lbValue);
                    lpDataCompare.getFieldValue((int)EFields.kIgnore, ref lbValueCompare);
                    // The flags are mapped to 1 and 0 so that the integer overload of
                    // BrxUtilDb.compare can be used.
                    if (BrxUtilDb.compare(lbValue ? 1 : 0, lbValueCompare ? 1 : 0) != CompareStatus.kEquals)
                    {
                        return lnValue;
                    }

                    int lnValue1 = 0;
                    int lnValueCompare = 0;
                    getFieldValue((int)EFields.kQuantityType, ref lnValue1);
                    lpDataCompare.getFieldValue((int)EFields.kQuantityType, ref lnValueCompare);
                    if (BrxUtilDb.compare(lnValue1, lnValueCompare) != CompareStatus.kEquals)
                    {
                        return lnValue;
                    }

                    // The component name contains mnLayerIndex and the origin text, so layers with
                    // different indices or origins never compare equal here.
                    string lsValue = getComponentName();
                    string lsValueCompare = lpDataCompare.getComponentName();
                    if (BrxUtilDb.compare(lsValue, lsValueCompare) != CompareStatus.kEquals)
                    {
                        return lnValue;
                    }

                    if (BrxUtilDb.compare(mLayerFunction, lpDataCompare.mLayerFunction) != CompareStatus.kEquals)
                    {
                        return lnValue;
                    }

                    // Materials are compared by element name, not by id. Two different materials
                    // with the same name are equal, and two layers whose material does not resolve
                    // both get an empty string and are also equal.
                    ElementId leElementId = null;
                    getFieldValue((int)EFields.kMaterial, ref leElementId);
                    BrxElementId leBrxElementId = new BrxElementId(leElementId);
                    Element lpElement = leBrxElementId.getElement();
                    if (lpElement != null)
                    {
                        lsValue = lpElement.Name;
                    }
                    else
                    {
                        lsValue = string.Empty;
                    }

                    // leElementId is reused; the ref call overwrites it with the other layer's
                    // material before the second lookup.
                    lpDataCompare.getFieldValue((int)EFields.kMaterial, ref leElementId);
                    leBrxElementId = new BrxElementId(leElementId);
                    lpElement = leBrxElementId.getElement();
                    if (lpElement != null)
                    {
                        lsValueCompare = lpElement.Name;
                    }
                    else
                    {
                        lsValueCompare = string.Empty;
                    }

                    // Only when every check matches is 0 returned, overriding a non-zero base
                    // ordering. A name mismatch here still returns lnValue.
                    if (BrxUtilDb.compare(lsValue, lsValueCompare) == CompareStatus.kEquals)
                    {
                        return 0;
                    }

                }
            }

            return lnValue;
        }

        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance gives a plain object without going through the standard manager.
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxStructuralFramingLayerData();
            }

            // Every other request is delegated to the standard manager, so the object built for
            // this DataType may be a standard-specific subclass. A missing manager or a result of
            // another type yields null and a debug message.
            BrxIStandardManager lpStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (lpStandardManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxStructuralFramingLayerData"));
                return null;
            }
            BrxIData lpData = null;
            lpStandardManager.createData(ref lpData, DataType.kBbiStructuralFramingLayerData);
            BrxStructuralFramingLayerData lpStructuralFramingData = lpData as BrxStructuralFramingLayerData;
            if (lpStructuralFramingData == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxStructuralFramingLayerData"));
                return null;
            }
            return lpStructuralFramingData;
        }

        public override void copyFrom(object obj, int context)
        {
            BrxStructuralFramingLayerData lpStructuralFramingData = obj as BrxStructuralFramingLayerData;
            // The base copy runs for any obj. The layer fields below are copied only when obj is a
            // layer of this type.
            base.copyFrom(obj, context);
            if (lpStructuralFramingData != null)
            {
                mnLayerIndex = lpStructuralFramingData.mnLayerIndex;
                mbIsFromOriginalPart = lpStructuralFramingData.mbIsFromOriginalPart;
                mbIsInPlace = lpStructuralFramingData.mbIsInPlace;
                mLayerFunction = lpStructuralFramingData.mLayerFunction;

                // Clearing first keeps ids from a previous copy from mixing with the source's ids.
                mOriginalPartElements.clear();
                mOriginalPartElements.add(lpStructuralFramingData.mOriginalPartElements);
            }
        }

        public override object getDataId(int context)
        {
            // In context 2 the layer index is the id, so any two layers with the same index report
            // the same id there. Every other context returns mnId.
            if (context == 2)
            {
                return mnLayerIndex;
            }

            return mnId;
        }

        public override ResultStatus highlight(object obj)
        {
            // Returns kNullReference if obj is not a BrxHighlightContext; otherwise the method
            // always ends with kOk.
            BrxHighlightContext lpContextData = obj as BrxHighlightContext;
            if (lpContextData == null)
            {
                return ResultStatus.kNullReference;
            }

            bool lbCallBase = true;
            // Face-counting mode uses only the base highlight. For the solid method, Solids is
            // lent to Faces for that call, and Faces is cleared again before returning.
            if (lpContextData.CountFacesForHighlightEnabled)
            {
                if (lpContextData.HighlightMethod == HighlightMethod.kSolid && Faces == null)
                {
                    Faces = Solids;
                }
                base.highlight(obj);
                Faces = null;
                return ResultStatus.kOk;
            }

            if (lpContextData.HighlightElements)
            {
                // For selection, the layer adds element ids to the context instead of calling the
                // base. It adds its original part's ids when it comes from the original part, else
                // the parent's element id.
                if (lpContextData.HighlightMethod == HighlightMethod.kSelect)
                {
                    lbCallBase = false;
                    if (mbIsFromOriginalPart)
                    {
                        lpContextData.ElementIds.add(OriginalPartElements);
                    }
                    else
                    {
                        BrxQuantityElementBaseData lpParentData = mParentData as BrxQuantityElementBaseData;
                        if (lpParentData != null)
                        {
                            lpContextData.ElementIds.add(lpParentData.ElementId);
                        }
                    }
                }
                else if (lpContextData.HighlightMethod == HighlightMethod.kSolid && Faces == null)
                {
                    Faces = Solids;
                }

                if (lpContextData.HighlightMethod != HighlightMethod.kSelect)
                {
                    HighlightMethod leMethod = lpContextData.HighlightMethod;
                    lpContextData.HighlightMethod = HighlightMethod.kUndefined;
                    bool lbIsolate = lpContextData.IsolateElements;
                    lpContextData.IsolateElements = false;
                    lpContextData.HighlightMethod = leMethod;
                    lpContextData.IsolateElements = lbIsolate;
                    if (lpContextData.HighlightMethod != HighlightMethod.kUndefined)
                    {
                        // The parent is highlighted with HighlightMethod set to kUndefined and
                        // isolation switched off. Both values are restored afterwards, so the base
                        // call below still sees the caller's method and isolation setting.
                        BrxQuantityElementBaseData lpParentData = mParentData as BrxQuantityElementBaseData;
                        if (lpParentData != null)
                        {
                            leMethod = lpContextData.HighlightMethod;
                            lpContextData.HighlightMethod = HighlightMethod.kUndefined;
                            lbIsolate = lpContextData.IsolateElements;
                            lpContextData.IsolateElements = false;
                            lpParentData.highlight(lpContextData);
                            lpContextData.HighlightMethod = leMethod;
                            lpContextData.IsolateElements = lbIsolate;
                        }
                    }
                }
            }

            // When isolation targets the parent element, the parent is called with
            // HighlightElements false so it takes part in isolation only. The flag is put back for
            // the base call.
            if (lpContextData.IsolateElements && lpContextData.HighlightIsolateMethod == HighlightIsolateMethod.kParentElement)
            {
                BrxQuantityElementBaseData lpParentData = mParentData as BrxQuantityElementBaseData;
                if (lpParentData != null)
                {
                    bool lbHighlightElements = lpContextData.HighlightElements;
                    lpContextData.HighlightElements = false;
                    lpParentData.highlight(lpContextData);
                    lpContextData.HighlightElements = lbHighlightElements;
                }
            }

            // False only after the selection branch, whose element ids have already been added to
            // the context.
            if (lbCallBase)
            {
                base.highlight(obj);
            }
            Faces = null;
            return ResultStatus.kOk;
        }

        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            // A failing base status is passed on unchanged, before any parent refresh.
            ResultStatus lStatus = base.onPropertyModified(propertyModified, context);
            if (lStatus != ResultStatus.kOk)
            {
                return lStatus;
            }

            if (context != null)
            {
                if (propertyModified != null)
                {
                    if (context.Type == PropertiesContextType.kMultiEditOverride)
                    {
                        // Only a volume override in multi-edit mode refreshes the parent. Its
                        // values are recalculated through process(kSetupDialog), then its grid row
                        // is rewritten in post-process mode.
                        if (propertyModified.DataField == Fields.kBbiStructuralFramingLayerVolume)
                        {
                            BrxQuantityElementBaseData lpData = ParentData as BrxQuantityElementBaseData;
                            if (lpData != null)
                            {
                                lpData.process(ProcessType.kSetupDialog, null);
                                BrxPropertyArrayArray lGridViewData = context.Properties;
                                if (lGridViewData == null)
                                {
                                    return ResultStatus.kNullReference;
                                }

                                // The current row is saved because setCurrentRowById moves the
                                // cursor to the parent's row. It is restored by index once the
                                // parent's data is written.
                                int lnCurrentRow = lGridViewData.CurrentRow;

                                lGridViewData.setCurrentRowById(lpData.getDataId(-1));
                                context.Type = PropertiesContextType.kPostProcess;
                                lpData.setDataToDialog(context);
                                lGridViewData.setCurrentRowByIndex(lnCurrentRow);
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports kLayerData. Any other call, including a null context,
            // registers the quantity configuration and the field definitions.
            if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
            }
            else
            {
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData lpQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (lpQuantityConfigurationData != null)
                {
                    // These Fields values make up the Dormebex quantity configuration. The order
                    // matches EFields, with the material stored as an element id and the area as a
                    // geometric area.
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerMaterial);
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerVolume);
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerIgnore);
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerQuantityType);
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerArea);
                    lpQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayerCount);
                }
                // The six Fields added above follow the EFields order from kMaterial to
                // kComponentCount; kSize has no configuration entry.
                registerData(registerContextData, lpQuantityConfigurationData);

                // registerFields is static and runs on every non-priority registration.
                registerFields();
            }
        }

        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            // kSetupDialog recalculates every field value; onPropertyModified relies on this to
            // refresh a parent.
            if (processType == ProcessType.kSetupDialog)
            {
                calculateAllFieldValues(null, null);
            }
            else if (processType == ProcessType.kUpdateChildPosition)
            {
                context.FoundData = true;
                base.process(processType, context);
            }
            else if (processType == ProcessType.kGetPropertiesDialogNeeded)
            {
                // IntValue 1 reports that this data needs a properties dialog.
                context.IntValue = 1;
                return ResultStatus.kOk;
            }
            else if (processType == ProcessType.kGetPropertyVisibilityMask)
            {
                // For mask value 5, kFail is returned only when the parent is quantity data whose
                // element no longer resolves. A parent of another type, or a missing parent, gives
                // kOk. Other mask values go to the base.
                if (context.IntValue == 5)
                {
                    BrxQuantityElementBaseData lpParentData = ParentData as BrxQuantityElementBaseData;
                    if (lpParentData != null && lpParentData.ElementId.getElement() == null)
                    {
                        return ResultStatus.kFail;
                    }

                    return ResultStatus.kOk;
                }
                else return base.process(processType, context);
            }
            return ResultStatus.kOk;
        }

        public override DataType getDataType()
        {
            return DataType.kBbiStructuralFramingLayerData;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            // Material and mass type are not stored on the layer and are taken from a
            // BrxStructuralFramingData parent. Any other index, or another parent type, gives
            // kInvalidInput.
            if (nIndex == (int)GeneralFields.kMaterial || nIndex == (int)GeneralFields.kMassType)
            {
                BrxStructuralFramingData lpData = mParentData as BrxStructuralFramingData;
                if (lpData != null)
                {
                    return lpData.getGeneralFieldValueExt(nIndex, ref sValue);
                }
            }
            return ResultStatus.kInvalidInput;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // Area and volume map to this layer's own EFields values. Every other general field
            // reports kNotImplementedYet.
            if (nIndex == (int)GeneralFields.kArea)
            {
                return getFieldValueExt((int)EFields.kArea, ref dValue);
            }
            else if (nIndex == (int)GeneralFields.kVolume)
            {
                return getFieldValueExt((int)EFields.kVolume, ref dValue);
            }
            else
            {
                return ResultStatus.kNotImplementedYet;
            }
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            // The ignore flag is the layer's own. The mass type flag comes from a
            // BrxStructuralFramingData parent, and anything else gives kInvalidInput.
            if (nIndex == (int)GeneralFields.kIgnore)
            {
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);
            }
            else if (nIndex == (int)GeneralFields.kMassType)
            {
                BrxStructuralFramingData lpData = mParentData as BrxStructuralFramingData;
                if (lpData != null)
                {
                    return lpData.getGeneralFieldValueExt((int)GeneralFields.kMassType, ref bValue);
                }
            }
            return ResultStatus.kInvalidInput;
        }

        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            // The element column shows the component name, for example the in-place text followed
            // by " 2" for layer 2. The status of this write is not kept.
            string lsComponentName = getComponentName();
            BrxBuildingbookUtil.stringParameterSetDataToDialog(context, lsComponentName, "FieldElement", "FieldGroupBbiStructuralFrame", false, true, false);
            // The level column is written as an empty string, and only this write's status becomes
            // the method's result.
            ResultStatus lStatus = BrxBuildingbookUtil.stringParameterSetDataToDialog(context, "", "FieldLevel", "FieldGroupBbiStructuralFrame", false, true, true);

            bool lbParentIsStructuralFraming = false;
            if (context.ParentDataProperties != null)
            {
                if (context.ParentDataProperties.GetType() == typeof(BrxStructuralFramingData))
                {
                    lbParentIsStructuralFraming = true;
                }
            }

            BrxInvisibleColumnsData lInvisibleColumnsData = new BrxInvisibleColumnsData(true, false, lbParentIsStructuralFraming, false, false);
            addInvisiblePropertiesToDialog("FieldGroupBbiStructuralFrame", context, lInvisibleColumnsData);

            return lStatus;
        }

        /// <summary>
        /// Builds one field group and six field definitions in the shared fields manager. lStatus
        /// is overwritten by each add, so when all objects exist the result is that of the last add
        /// (component count). A missing manager returns kNullReference before anything is added.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus lStatus = ResultStatus.kOk;

            BrxFieldsManager lpDefaultFields = BrxFieldsManager.instance();

            BrxStringResource lpStrNotAvailable = new BrxStringResource();
            if (lpStrNotAvailable == null)
            {
                return ResultStatus.kNullReference;
            }
            // This resource is assigned to the area and volume definitions as the text shown when
            // their value is not set.
            lpStrNotAvailable.set("StrValueNotAvailable", true, Modules.kBaseUi, Culture.kInvalid);
            if (lpDefaultFields == null)
            {
                return ResultStatus.kNullReference;
            }
            BrxFieldCalculationData lpFieldCalculationData;
            BrxFieldDefinitionGroupData lpGroup = new BrxFieldDefinitionGroupData();
            if (lpGroup != null)
            {
                lpGroup.Name.set("FieldGroupBbiStructuralFramingLayer", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                lpGroup.Index = 1;
                lpGroup.TreeLevels = 1;

                // The group is tied to DataType.kBbiStructuralFramingLayerData and passed to each
                // field definition below as its UiGroupData.
                lStatus = lpDefaultFields.addFieldDefinitionGroup(FieldGroups.kBbiStructuralFramingLayer, DataType.kBbiStructuralFramingLayerData, lpGroup);

                BrxFieldDefinitionDataElementId lpNewElementIdField = new BrxFieldDefinitionDataElementId();
                if (lpNewElementIdField != null)
                {
                    lpNewElementIdField.Name.set("FieldMaterial", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewElementIdField.UiGroupData = lpGroup;
                    // UiIndex sets the column position independently of DataIndex: component count
                    // 1, material 2, area 3, volume 4, ignore 16, quantity type 17.
                    lpNewElementIdField.UiIndex = 2;
                    lpNewElementIdField.DataIndex = (int)EFields.kMaterial;
                    lpNewElementIdField.UiEditable = true;
                    lpNewElementIdField.UiReadOnly = true;
                    // The material element id is shown as a string.
                    lpNewElementIdField.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;

                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerMaterial, lpNewElementIdField);

                }

                BrxFieldDefinitionDataDouble lpNewField = new BrxFieldDefinitionDataDouble();
                if (lpNewField != null)
                {
                    lpNewField.Name.set("FieldArea", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewField.UiGroupData = lpGroup;
                    lpNewField.UiIndex = 3;
                    lpNewField.DataIndex = (int)EFields.kArea;
                    lpNewField.UiEditable = true;
                    lpNewField.UiProcessReadOnly = true;
                    lpNewField.UiProcessModified = true;
                    lpNewField.UiCanBeOverriden = true;
                    lpNewField.UiProcessCanBeOverriden = true;
                    lpNewField.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    lpNewField.UiProcessNotAvailable = true;
                    lpNewField.UiReadOnly = true;
                    // ValidatorArea is added to the area field's validation array.
                    lpNewField.UiValidationArray.add(lpDefaultFields.ValidatorArea);

                    lpNewField.UiShowWhenValueNotSet = lpStrNotAvailable;

                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerArea, lpNewField);
                }

                BrxFieldDefinitionDataDouble lpNewFieldVolume = new BrxFieldDefinitionDataDouble();
                // The calculation data and the volume definition point at each other:
                // ParentFieldDefinitionData is set here, and FieldCalculationData is set on the
                // definition below. A null calculation data leaves the definition without one.
                lpFieldCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiStructuralFramingLayerVolume,
                                                                                BrxFieldCalculationData.EType.kVolume);
                if (lpFieldCalculationData != null)
                {
                    lpFieldCalculationData.ParentFieldDefinitionData = lpNewFieldVolume;
                }
                if (lpNewFieldVolume != null)
                {
                    lpNewFieldVolume.Name.set("FieldVolume", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewFieldVolume.UiGroupData = lpGroup;
                    lpNewFieldVolume.UiIndex = 4;
                    lpNewFieldVolume.DataIndex = (int)EFields.kVolume;
                    lpNewFieldVolume.UiEditable = true;
                    lpNewFieldVolume.UiProcessModified = true;
                    lpNewFieldVolume.UiCanBeOverriden = true;
                    lpNewFieldVolume.UiProcessCanBeOverriden = true;
                    lpNewFieldVolume.UiReadOnly = true;
                    lpNewFieldVolume.UiProcessReadOnly = true;
                    lpNewFieldVolume.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                    lpNewFieldVolume.UiValidationArray.add(lpDefaultFields.ValidatorVolume);
                    lpNewFieldVolume.FieldCalculationData = lpFieldCalculationData;

                    lpNewFieldVolume.UiShowWhenValueNotSet = lpStrNotAvailable;

                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerVolume, lpNewFieldVolume);
                }

                BrxFieldDefinitionDataBoolean lpNewFieldBoolean = new BrxFieldDefinitionDataBoolean();
                if (lpNewFieldBoolean != null)
                {
                    lpNewFieldBoolean.Name.set("FieldIgnore", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewFieldBoolean.UiGroupData = lpGroup;
                    // UiMultiEdit is set here only, and UiReadOnly is false here only, among these
                    // six definitions.
                    lpNewFieldBoolean.UiIndex = 16;
                    lpNewFieldBoolean.DataIndex = (int)EFields.kIgnore;
                    lpNewFieldBoolean.UiEditable = true;
                    lpNewFieldBoolean.UiReadOnly = false;
                    lpNewFieldBoolean.UiProcessReadOnly = true;
                    lpNewFieldBoolean.UiProcessModified = true;
                    lpNewFieldBoolean.UiMultiEdit = true;
                    lpNewFieldBoolean.UiValidationArray.add(lpDefaultFields.ValidatorBool);
                    lpNewFieldBoolean.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kNumieric;
                    // The ignore flag is tied to the kBbiStructuralFramingLayers sub-data field,
                    // may not be hidden, and is set as the group's IgnoreFieldDefinitionData.
                    lpNewFieldBoolean.UiApplyToSubDataField = Fields.kBbiStructuralFramingLayers;
                    lpNewFieldBoolean.UIColumnCanBeHidden = false;
                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerIgnore, lpNewFieldBoolean);
                    lpGroup.IgnoreFieldDefinitionData = lpNewFieldBoolean;

                }

                BrxFieldDefinitionDataInteger lpNewFieldQuantityGrossCount = new BrxFieldDefinitionDataInteger();
                if (lpNewFieldQuantityGrossCount != null)
                {
                    lpNewFieldQuantityGrossCount.Name.set("FieldQuantityType", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewFieldQuantityGrossCount.UiGroupData = lpGroup;
                    lpNewFieldQuantityGrossCount.UiIndex = 17;
                    lpNewFieldQuantityGrossCount.DataIndex = (int)EFields.kQuantityType;
                    lpNewFieldQuantityGrossCount.UiEditable = false;
                    // The quantity type is not editable and is shown as an enum item whose items
                    // come from the building part type handle.
                    lpNewFieldQuantityGrossCount.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;

                    BrxBuildingPartTypeEnumHandleData lBuildingPartTypeEnumHandle = new BrxBuildingPartTypeEnumHandleData();
                    lpNewFieldQuantityGrossCount.EnumHandleData = lBuildingPartTypeEnumHandle;

                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerQuantityType, lpNewFieldQuantityGrossCount);
                }

                BrxFieldDefinitionDataInteger lpNewFieldInteger = new BrxFieldDefinitionDataInteger();
                if (lpNewFieldInteger != null)
                {
                    lpNewFieldInteger.Name.set("FieldComponentCount", true, Modules.kBaseUi, Culture.kInvalid);
                    lpNewFieldInteger.UiGroupData = lpGroup;
                    lpNewFieldInteger.UiIndex = 1;
                    lpNewFieldInteger.DataIndex = (int)EFields.kComponentCount;
                    lpNewFieldInteger.UiEditable = true;
                    lpNewFieldInteger.UiReadOnly = true;
                    // The component count is formatted as a plain number.
                    lpNewFieldInteger.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kNumber;
                    lStatus = lpDefaultFields.addFieldDefinition(Fields.kBbiStructuralFramingLayerCount, lpNewFieldInteger);
                }
            }
            return lStatus;
        }

        public static BrxStructuralFramingLayerData createInstance()
        {
            BrxStructuralFramingLayerData lpData;
            // The cache supplies a prototype for this DataType. Without one the result is null;
            // with one, createNew(kNewCompleteData) builds the real instance through the standard
            // manager.
            lpData = BrxCacheManager.getObject(DataType.kBbiStructuralFramingLayerData) as BrxStructuralFramingLayerData;
            if (lpData == null)
            {
                return null;
            }
            else
            {
                return lpData.createNew(NewDataType.kNewCompleteData) as BrxStructuralFramingLayerData;
            }
        }

        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxStructuralFramingLayerData lpStructuralFramingLayerData = oldData as BrxStructuralFramingLayerData;
            // base.update runs whatever the type of oldData. The returned status reflects only
            // whether oldData is a layer of this type.
            base.update(oldData, context);

            {
                if (lpStructuralFramingLayerData != null)
                {
                    return ResultStatus.kOk;
                }
                else
                {
                    return ResultStatus.kNullReference;
                }
            }
        }

        public string getComponentName()
        {
            string lsComponentName;

            // Origin precedence is original part, then in place, then additional. The result is
            // that text, a space and mnLayerIndex, so layer 3 from the original part yields the
            // layer parameter set text followed by " 3".
            if (mbIsFromOriginalPart)
            {
                // instance() is called before each static getString in all three branches.
                BrxUiCmnStringResources.instance();
                lsComponentName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerParameterSetName);
            }
            else if (mbIsInPlace)
            {
                BrxUiCmnStringResources.instance();
                lsComponentName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerInPlaceParameterSetName);
            }
            else
            {
                BrxUiCmnStringResources.instance();
                lsComponentName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerAdditionalParameterSetName);
            }

            return string.Format("{0} {1}", lsComponentName, mnLayerIndex);
        }
    }
}
