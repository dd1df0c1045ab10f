/*
 * Holds the quantity data for a Revit stair element. It registers the stair's field definitions
 * and quantity configuration, fills the properties grid, and answers generic field lookups by
 * mapping outside index numbers onto its own EFields slots. Field values live in base-class
 * storage keyed by EFields numbers. The footprint faces and the multistory flight count are kept
 * in this class, and copyFrom re-points each component record's parent link to the copy.
 * createInstance builds new objects from a cached prototype through the standard manager.
 * highlight draws hash lines over footprint faces, highlights components, and collects related and
 * rail elements for transparency or isolation.
 */
#pragma warning disable C0021

using System;
using System.Collections.Generic;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

using Parameter = Autodesk.Revit.DB.Parameter;
using WallFunction = Autodesk.Revit.DB.WallFunction;

namespace Jalranix.BrxData
{
    /// <summary>
    ///  Class that represents the quantity and data of a Revit stair.
    /// </summary>
    [System.Runtime.InteropServices.Guid("6C04FD32-F0A5-4260-B851-3FCB684F6F35")]
    public class BrxStairData : BrxQuantityElementBaseData
    {
        #region Enums

        /// <summary>
        /// Slot numbers for the stair's fields. registerFields assigns them as DataIndex values,
        /// and getFieldValue and getFieldValueExt read them back, so renumbering an entry breaks
        /// existing field bindings.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kFootprintArea = 0,
            kName = 1,
            kQuantityId = 2,
            kComponents = 3,
            kHeight = 4,
            kLength = 5,
            kIgnore = 6,
            kHostQuantityId = 7,
            kStepsCount = 8,
            kRiserHeight = 9,
            kTreadDepth = 10,
            kWidth = 11,
            kMultistoryTopLevel = 12,
            /// <summary>
            /// kSize is 13, one past kMultistoryTopLevel (12), which equals the number of slots
            /// from 0 to 12.
            /// </summary>
            kSize = 13
        }

        #endregion

        #region Public variables

        public string Function = "";

        /// <summary>
        /// Starts at 1. setAdditionalDataToDialog shows it as the component count, and copyFrom
        /// carries it over.
        /// </summary>
        public int MultistoryStairFlightCount = 1;

        #endregion

        #region Accessors

        /// <summary>
        ///  Accessor to the mFacesFootprintArea array (dimensions).
        /// </summary>
        public List<BrxFaceData> FacesFootprintArea
        {
            // Returns the live list rather than a copy, so callers that add or remove faces change
            // this object's footprint faces directly.
            get { return mFacesFootprintArea; }
        }

        #endregion

        /// <summary>
        /// Footprint faces that highlight walks to generate hash lines. copyFrom fills it with
        /// references to the source object's face instances, not with new faces.
        /// </summary>
        protected readonly List<BrxFaceData> mFacesFootprintArea = new();

        #region Constructor / Destructor

        /// <summary>
        ///  Constructor of a stair data type.
        /// </summary>
        public BrxStairData()
        {
        }

        /// <summary>
        ///  Destructor.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool check)
        {
            // When check is true, base.Dispose(true) runs inside the finally block, so the base
            // class is disposed even if the try block throws.
            if (check)
            {
                try
                {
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

        #endregion

        #region Public methods

        /// <summary>
        ///  This function returns a new instance of the building book element data of this type
        ///   and Initializes it to its default values.
        /// </summary>
        /// <param name="newDataType">New Data type</param>
        /// <returns>Return the new instance, or null on failure.</returns>
        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance returns a bare object with default field storage. Every other request
            // goes through the standard manager, so that the created data is set up for the active
            // standard.
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxStairData();
            }

            BrxIData pData = null;

            // Without a standard manager there is no way to build complete data, so the method
            // logs a debug message and returns null.
            BrxIStandardManager pStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (pStandardManager == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxStairData"));
                return null;
            }

            pStandardManager.createData(ref pData, DataType.kBbiStairData);

            // The manager fills pData by reference. A null result, or an object of another type,
            // counts as failure and yields null.
            var pData2 = pData as BrxStairData;
            if (pData2 == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxStairData"));
                return null;
            }

            return pData2;
        }

        /// <summary>
        /// Only acts when obj is a BrxStairData; any other object leaves this instance unchanged
        /// and skips the base copy. The element and type ids are copied before base.copyFrom runs.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            if (obj is BrxStairData copyFrom)
            {
                // Copy parent data
                mElementId.setElement(copyFrom.mElementId);

                mElementTypeId.setElement(copyFrom.mElementTypeId);

                base.copyFrom(obj, context);

                // Make sure the parent data is copied to children
                BrxQuantityDataArray childrenArray = null;
                // Reads the components after the base copy. Each child's ParentData is then set to
                // this object, so child records point at the copy and not at any earlier owner.
                getFieldValue((int)EFields.kComponents, ref childrenArray);
                if (childrenArray != null)
                {
                    for (int i = 0; i < childrenArray.size(); i++)
                    {
                        var childData = childrenArray.getAt(i) as BrxQuantityData;
                        if (childData != null)
                        {
                            childData.ParentData = this;
                        }
                    }
                }

                // Clearing first keeps faces from building up across repeated copies. AddRange
                // copies references, so both objects then share the same face instances.
                mFacesFootprintArea.Clear();
                mFacesFootprintArea.AddRange(copyFrom.FacesFootprintArea);

                MultistoryStairFlightCount = copyFrom.MultistoryStairFlightCount;
            }
        }

        /// <summary>
        /// Checks that the context, its property arrays and its grid all exist before building
        /// anything. The method stops at the first status that is not kOk: context menu first, then
        /// base properties, then the stair-specific rows.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (context.Properties == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (context.Properties.DataGridView == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Create default properties
            ResultStatus status = createContextMenu(context, false, false, true, true, true, true, true);
            if (status != ResultStatus.kOk)
            {
                return status;
            }

            status = base.createProperties(context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }

            // Create specific properties
            BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiStair", (int)EFields.kComponents);
            // Adds the component count and level rows to the "FieldGroupBbiStair" group.
            // setAdditionalDataToDialog later fills these rows using the same group name.
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiStair", 15);

            // These invisible-column flags match the ones in setAdditionalDataToDialog, so the
            // columns created here are the ones filled there; keep both in step.
            BrxInvisibleColumnsData pInvisibleColumnsData = new(true, false, false, true, false);
            return createInvisiblePropertiesToDialog("FieldGroupBbiStair", context, pInvisibleColumnsData);
        }

        /// <summary>
        /// Whatever status the base call returns is ignored, and the method always reports kOk.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            base.setDataToDialog(context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// If the base handler returns anything other than kOk, that status is passed straight
        /// back. Otherwise the method walks property, parent, parent array, grid, value and current
        /// value, and returns kInvalidInput at the first link that is null.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            ResultStatus resultBase = base.onPropertyModified(propertyModified, context);
            if (resultBase != ResultStatus.kOk)
            {
                return resultBase;
            }

            if (propertyModified == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (propertyModified.Parent == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxPropertyArrayArray pProperties = propertyModified.Parent.Parent;
            if (pProperties == null)
            {
                return ResultStatus.kInvalidInput;
            }

            var pGrid = pProperties.DataGridView;
            if (pGrid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            var pValue = propertyModified.Value;
            if (pValue == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (pValue.ValueCurrent == null)
            {
                return ResultStatus.kInvalidInput;
            }

            _ = pProperties.CurrentData;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Every branch is chosen by flags on the highlight context, and several can run in one
        /// call. After them, the base highlight always runs and the result is kOk, unless the
        /// argument is not a BrxHighlightContext.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext pContext = obj as BrxHighlightContext;
            if (pContext == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Autodesk.Revit.DB.CurveArray pCurveArray = null;
            BrxElementIdArray pElementIdsHash = null;
            BrxElementIdArray pElementIdsIsolate = null;
            BrxQuantityDataArray pCompsHash = null;
            BrxQuantityDataArray pCmpsRail = null;
            BrxQuantityDataArray pComps = null;

            if (pContext.HighlightElements)
            {
                // Each footprint face gets its own curve array. The using declaration disposes it
                // at the end of every loop pass, once its curves have been handed to the context
                // with weight 1.
                if (pContext.HighlightMethod == HighlightMethod.kAllHashTagLines)
                {
                    foreach (BrxFaceData pFaceData in FacesFootprintArea)
                    {
                        using Autodesk.Revit.DB.CurveArray pNewCurveArray = new Autodesk.Revit.DB.CurveArray();
                        pCurveArray = pNewCurveArray;
                        pFaceData.generateHashLines(pContext, pCurveArray);
                        pContext.addCurves(pCurveArray, 1);
                    }
                }

                // Cut-line and all-line modes highlight the component records but not this
                // element's own id.
                if (pContext.HighlightMethod == HighlightMethod.kCutLines || pContext.HighlightMethod == HighlightMethod.kAllLines)
                {
                    pCompsHash = null;
                    getFieldValueExt((int)EFields.kComponents, ref pCompsHash);
                    pContext.highlightQuantityDataArray(pCompsHash, false, false);
                }

                // In 3D mode the stair's own element id is added first, then its components are
                // highlighted. This mode skips the transparency pass below.
                if (pContext.HighlightMethod == HighlightMethod.kHighlight3D)
                {
                    pContext.ElementIds.add(mElementId.ElementId);
                    pCmpsRail = null;
                    getFieldValueExt((int)EFields.kComponents, ref pCmpsRail);
                    pContext.highlightQuantityDataArray(pCmpsRail, false, false);
                }

                // In every mode except 3D, the elements related to the stair are collected and
                // passed on, so that the manager can fill the context's transparency set.
                if (pContext.HighlightMethod != HighlightMethod.kHighlight3D)
                {
                    using BrxElementIdArray pRelatedElements = new BrxElementIdArray();
                    pElementIdsHash = pRelatedElements;
                    BrxUtil.getRelatedElements(mElementId.getElement(), true, true, pElementIdsHash);
                    BrxBuildingBookManager.instance().getElementsForIsolate(
                        pElementIdsHash, pContext.ElementToSetTransparencyIds);
                }
            }

            // Component-boundary isolation first collects the related elements. It then adds the
            // element ids of each component whose element is a rail, and sends the enlarged set to
            // the isolate list again.
            if (pContext.IsolateElements && pContext.HighlightIsolateMethod == HighlightIsolateMethod.kComponentBoundaries)
            {
                using BrxElementIdArray pRelatedElements = new BrxElementIdArray();
                pElementIdsIsolate = pRelatedElements;
                BrxUtil.getRelatedElements(mElementId.getElement(), true, true, pElementIdsIsolate);
                BrxBuildingBookManager.instance().getElementsForIsolate(pElementIdsIsolate, pContext.ElementToIsolateIds);
                pComps = null;
                getFieldValueExt((int)EFields.kComponents, ref pComps);
                for (int i = 0; i < pComps.size(); i++)
                {
                    var pSubCompData = pComps.getAt(i) as BrxQuantityData as BrxStairSubcomponentData;
                    var pElement = BrxElementId.getElement(pSubCompData.ElementId.ElementId);
                    if (pElement != null && BrxUtil.isElementRail(pElement))
                    {
                        pElementIdsIsolate.add(pSubCompData.ElementIds);
                    }
                }

                BrxBuildingBookManager.instance().getElementsForIsolate(pElementIdsIsolate, pContext.ElementToIsolateIds);
            }

            base.highlight(obj);

            return ResultStatus.kOk;
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports kElementData priority and returns. Every other call
            // registers the configuration and the field definitions.
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }
            else
            {
                //Mark fields as included
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData pQuantityConfiguration = new();
                if (pQuantityConfiguration != null)
                {
                    // Marks 13 stair fields as included under the international standard, one for
                    // each EFields slot from 0 to 12.
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Name);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Components);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Height);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Length);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Width);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_Ignore);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_QuantityId);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_HostQuantityId);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_FootprintArea);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_RiserHeight);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_TreadDepth);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_StepsCount);
                    pQuantityConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiStair_MultistoryTopLevel);
                }

                // The configuration is handed to the base overload first. registerFields then adds
                // the definitions.
                registerData(registerContextData, pQuantityConfiguration);
                registerFields();
            }
        }

        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            // Returns a list of follow-up process types in context.ExtraData instead of calling
            // the base. With FoundData false the list is [kUpdateReferences]; with FoundData true
            // it also holds kSetBarGeometry, kUpdateGeometry and kUpdateQuantities, four entries
            // in all.
            if (processType == ProcessType.kPrepareForSave)
            {
                BrxIntArray typeExtra = new();
                typeExtra.Add((int)ProcessType.kUpdateReferences);

                if (context.FoundData)
                {
                    typeExtra.Add((int)ProcessType.kSetBarGeometry);
                    typeExtra.Add((int)ProcessType.kUpdateGeometry);
                    typeExtra.Add((int)ProcessType.kUpdateQuantities);
                }

                context.ExtraData = typeExtra;
                return ResultStatus.kOk;
            }

            if (processType == ProcessType.kPrepareSubComponents)
            {
                // Expects context.ExtraData to hold an element-id array. The element ids of each
                // stair subcomponent are appended to it, and then the base process runs as well.
                BrxElementIdArray pComponentElementIds = context.ExtraData as BrxElementIdArray;
                BrxQuantityDataArray pComps = null;
                getFieldValue((int)EFields.kComponents, ref pComps);

                // With no components there is nothing to collect. The method returns kOk at once
                // and skips the base process for this type.
                if (pComps == null)
                {
                    return ResultStatus.kOk;
                }

                int count = pComps.size();
                for (int i = 0; i < count; i++)
                {
                    var pComponentSubData = pComps.getAt(i) as BrxQuantityData as BrxStairSubcomponentData;
                    if ((pComponentSubData != null) && (pComponentSubData.ElementIds != null))
                    {
                        pComponentElementIds.add(pComponentSubData.ElementIds);
                    }
                }
            }

            return base.process(processType, context);
        }

        public override DataType getDataType()
        {
            return DataType.kBbiStairData;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            // For index 493 the text comes from the element type's FUNCTION_PARAM. That integer is
            // cast to WallFunction and converted to a string. If the element, type, parameter or
            // value is missing, sValue stays empty.
            if (nIndex == 493)
            {
                sValue = "";

                Element pElementInst = mElementId.getElement();
                if (pElementInst != null)
                {
                    Element pElementType = BrxElementId.getElement(pElementInst.GetTypeId());
                    if (pElementType != null)
                    {
                        Parameter pParameter1 = pElementType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                        if (pParameter1 != null)
                        {
                            if (pParameter1.HasValue)
                            {
                                BrxUtil.convertWallFunctionToString((WallFunction)pParameter1.AsInteger(), ref sValue);
                            }
                        }
                    }
                }
            }

            // Runs for every index, including 493, and receives sValue by reference.
            return base.getGeneralFieldValueExt(nIndex, ref sValue);
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            // Maps general index 484 to the stair's kIgnore slot. Any other index returns
            // kNotFound without asking the base.
            if (nIndex == 484)
            {
                return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
            }

            return ResultStatus.kNotFound;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            // Maps general index 485 to the kComponents slot. Any other index returns kNotFound.
            if (nIndex == 485)
            {
                return base.getFieldValueExt((int)EFields.kComponents, ref arr);
            }

            return ResultStatus.kNotFound;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // General index 475 reads kQuantityId and 489 reads kHostQuantityId. Any other index
            // returns kNotFound.
            if (nIndex == 475)
            {
                return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
            }

            if (nIndex == 489)
            {
                return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
            }

            return ResultStatus.kNotFound;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // Maps general index 496 to the kFootprintArea slot. Any other index returns
            // kNotFound.
            if (nIndex == 496)
            {
                return base.getFieldValueExt((int)EFields.kFootprintArea, ref dValue);
            }

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Refreshes this data from an older stair record. If oldData is not a stair, the result is
        /// kInvalidInput.
        /// </summary>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxStairData old = oldData as BrxStairData;
            if (old == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // When the element type has changed, the method returns kOk without the base update or
            // the geometry refresh.
            if (mElementTypeId.CompareTo(old.mElementTypeId) != 0)
            {
                return ResultStatus.kOk;
            }

            // The base update's status is ignored. The process call that follows passes a null
            // context; kUpdateWithGeometry matches neither case handled in process, so it goes
            // directly to base.process.
            base.update(oldData, context);

            // Update geometry
            process(ProcessType.kUpdateWithGeometry, null);

            return ResultStatus.kOk;
        }

        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            // Only a null context is rejected here. The component count row shows
            // MultistoryStairFlightCount, and the level row is read from the stair element itself.
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxBuildingbookUtil.componentCountParameterSetDataToDialog(
                context, "FieldGroupBbiStair", MultistoryStairFlightCount, true, false);
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiStair", mElementId.getElement(), true);

            // Additional Properties with invisible columns
            BrxInvisibleColumnsData pInvisibleColumnsData = new(true, false, false, true, false);
            return addInvisiblePropertiesToDialog("FieldGroupBbiStair", context, pInvisibleColumnsData);
        }

        public override string getFamily()
        {
            // The base result wins unless it is null, empty or whitespace. Only then is the family
            // name read from the element type's SYMBOL_FAMILY_NAME_PARAM. An empty string comes
            // back when the type or the parameter value is missing.
            string sFamily = base.getFamily();
            if (!string.IsNullOrWhiteSpace(sFamily))
            {
                return sFamily;
            }

            sFamily = "";
            Element pElemType = mElementTypeId.getElement();
            if (pElemType != null)
            {
                Parameter pParameter = pElemType.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                if ((pParameter != null) && (pParameter.HasValue))
                {
                    sFamily = pParameter.AsString();
                }
            }

            return sFamily;
        }

        /// <summary>
        /// Uses the cached stair prototype to request complete data through createNew. Returns null
        /// when no stair prototype is cached or when creation fails.
        /// </summary>
        public static BrxStairData createInstance()
        {
            var pOriginal = BrxCacheManager.getObject(DataType.kBbiStairData) as BrxStairData;
            if (pOriginal == null)
            {
                return null;
            }

            return pOriginal.createNew(NewDataType.kNewCompleteData) as BrxStairData;
        }

        #endregion

        #region Protected/private methods

        /// <summary>
        ///  Register Data fields for stair.
        /// </summary>
        public static ResultStatus registerFields()
        {
            // The group is registered before any field, because every field below points to it
            // through UiGroupData.
            BrxFieldsManager pFieldsManager = BrxFieldsManager.instance();

            BrxFieldDefinitionGroupData pStairGroup = new BrxFieldDefinitionGroupData();
            pStairGroup.Name.set("FieldGroupBbiStair", false, Modules.kNone, Culture.kInvalid);
            pStairGroup.Index = 0;
            pStairGroup.TreeLevels = 0;

            pFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiStair, DataType.kBbiStairData, pStairGroup);

            // String Value not available

            BrxStringResource strValueNotAvailable = new BrxStringResource();
            // One shared "value not available" text that the width, length, riser height and tread
            // depth fields display when they have no value.
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

            // Quantity data
            var pField3 = new BrxFieldDefinitionQuantityDataArray();
            // The components field has no UiIndex and cannot be hidden. Its entries are created as
            // stair subcomponent data by default.
            pField3.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField3.UiGroupData = pStairGroup;
            pField3.DataIndex = (int)EFields.kComponents;
            pField3.UiEditable = true;
            pField3.DefaultDataType = DataType.kBbiStairSubcomponentData;
            pField3.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kNone;
            pField3.UIColumnCanBeHidden = false;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_Components, pField3);

            // Footprint area
            var pField4 = new BrxFieldDefinitionDataDouble();
            // The double fields below are read-only, computed values that can still be overridden.
            // Each one carries a unit and an area or length validator. UiIndex sets the row order,
            // from 7 upward.
            pField4.Name.set("FieldFootprintArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField4.UiGroupData = pStairGroup;
            pField4.UiIndex = 7;
            pField4.DataIndex = (int)EFields.kFootprintArea;
            pField4.UiEditable = true;
            pField4.UiProcessModified = true;
            pField4.UiCanBeOverriden = true;
            pField4.UiReadOnly = true;
            pField4.UiProcessReadOnly = true;
            pField4.UiUnits = Jalranix.BrxEnums.Units.kArea;
            pField4.UiProcessNotAvailable = true;
            pField4.UiValidationArray.add(pFieldsManager.ValidatorArea);
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_FootprintArea, pField4);

            // Height
            var pField5 = new BrxFieldDefinitionDataDouble();
            pField5.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField5.UiGroupData = pStairGroup;
            pField5.UiIndex = 8;
            pField5.DataIndex = (int)EFields.kHeight;
            pField5.UiEditable = true;
            pField5.UiProcessModified = true;
            pField5.UiCanBeOverriden = true;
            pField5.UiReadOnly = true;
            pField5.UiProcessReadOnly = true;
            pField5.UiUnits = Jalranix.BrxEnums.Units.kLength;
            pField5.UiProcessNotAvailable = true;
            pField5.UiValidationArray.add(pFieldsManager.ValidatorLength);
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_Height, pField5);

            // Width
            var pField6 = new BrxFieldDefinitionDataDouble();
            pField6.Name.set("FieldWidth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField6.UiGroupData = pStairGroup;
            pField6.UiIndex = 9;
            pField6.DataIndex = (int)EFields.kWidth;
            pField6.UiEditable = true;
            pField6.UiUnits = Jalranix.BrxEnums.Units.kLength;
            pField6.UiProcessModified = true;
            pField6.UiCanBeOverriden = true;
            pField6.UiReadOnly = true;
            pField6.UiProcessReadOnly = true;
            pField6.UiProcessNotAvailable = true;
            pField6.UiValidationArray.add(pFieldsManager.ValidatorLength);
            pField6.UiShowWhenValueNotSet = strValueNotAvailable;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_Width, pField6);

            // Length
            var pField7 = new BrxFieldDefinitionDataDouble();
            pField7.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField7.UiGroupData = pStairGroup;
            pField7.UiIndex = 10;
            pField7.DataIndex = (int)EFields.kLength;
            pField7.UiEditable = true;
            pField7.UiUnits = Jalranix.BrxEnums.Units.kLength;
            pField7.UiProcessModified = true;
            pField7.UiCanBeOverriden = true;
            pField7.UiReadOnly = true;
            pField7.UiProcessReadOnly = true;
            pField7.UiProcessNotAvailable = true;
            pField7.UiValidationArray.add(pFieldsManager.ValidatorLength);
            pField7.UiShowWhenValueNotSet = strValueNotAvailable;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_Length, pField7);

            // Component is ignored in quantity take-off
            var pField8 = new BrxFieldDefinitionDataBoolean();
            // The ignore flag stays editable: UiReadOnly is false, and multi-edit is allowed. It
            // is shown as Yes/No, its column cannot be hidden, and it becomes the group's ignore
            // field definition.
            pField8.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField8.UiGroupData = pStairGroup;
            pField8.UiIndex = 17;
            pField8.DataIndex = (int)EFields.kIgnore;
            pField8.UiEditable = true;
            pField8.UiProcessModified = true;
            pField8.UiReadOnly = false;
            pField8.UiProcessReadOnly = true;
            pField8.UiProcessModified = true;
            pField8.UiMultiEdit = true;
            pField8.UiValidationArray.add(pFieldsManager.ValidatorBool);
            pField8.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
            pField8.UIColumnCanBeHidden = false;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_Ignore, pField8);
            pStairGroup.IgnoreFieldDefinitionData = pField8;

            // Host quantity id list
            var pField9 = new BrxFieldDefinitionDataIntegerArray();
            // The host quantity ids are kept sorted and use their own copy of the "value not
            // available" text.
            pField9.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField9.UiGroupData = pStairGroup;
            pField9.UiIndex = 18;
            pField9.DataIndex = (int)EFields.kHostQuantityId;
            pField9.UiEditable = true;
            pField9.Sorted = true;
            BrxStringResource strHostValueNotAvailable = new BrxStringResource();
            strHostValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField9.UiShowWhenValueNotSet = strHostValueNotAvailable;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_HostQuantityId, pField9);

            // Count of risers
            var pField10 = new BrxFieldDefinitionDataInteger();
            // The steps count is an editable integer with no special format. It sets no validator
            // and no text for a missing value.
            pField10.Name.set("FieldStepsCount", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField10.UiGroupData = pStairGroup;
            pField10.UiIndex = 11;
            pField10.DataIndex = (int)EFields.kStepsCount;
            pField10.UiEditable = true;
            pField10.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kNone;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_StepsCount, pField10);

            // Height of a riser
            var pField11 = new BrxFieldDefinitionDataDouble();
            pField11.Name.set("FieldRiserHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField11.UiGroupData = pStairGroup;
            pField11.UiIndex = 12;
            pField11.DataIndex = (int)EFields.kRiserHeight;
            pField11.UiEditable = true;
            pField11.UiUnits = Jalranix.BrxEnums.Units.kLength;
            pField11.UiProcessModified = true;
            pField11.UiCanBeOverriden = true;
            pField11.UiReadOnly = true;
            pField11.UiProcessReadOnly = true;
            pField11.UiProcessNotAvailable = true;
            pField11.UiValidationArray.add(pFieldsManager.ValidatorLength);
            pField11.UiShowWhenValueNotSet = strValueNotAvailable;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_RiserHeight, pField11);

            // Depth of a tread
            var pField12 = new BrxFieldDefinitionDataDouble();
            pField12.Name.set("FieldTreadDepth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField12.UiGroupData = pStairGroup;
            pField12.UiIndex = 13;
            pField12.DataIndex = (int)EFields.kTreadDepth;
            pField12.UiEditable = true;
            pField12.UiUnits = Jalranix.BrxEnums.Units.kLength;
            pField12.UiProcessModified = true;
            pField12.UiCanBeOverriden = true;
            pField12.UiReadOnly = true;
            pField12.UiProcessReadOnly = true;
            pField12.UiProcessNotAvailable = true;
            pField12.UiValidationArray.add(pFieldsManager.ValidatorLength);
            pField12.UiShowWhenValueNotSet = strValueNotAvailable;
            pFieldsManager.addFieldDefinition(Fields.kBbiStair_TreadDepth, pField12);

            // Multistory top level
            BrxStringResource sNoTopLevel = new BrxStringResource();
            // This text is shown when no multistory top level is set. Only the result of this last
            // addFieldDefinition is returned; the earlier results are not checked.
            sNoTopLevel.set("StrValueNone", true, Modules.kBuildingBookInternational, Culture.kInvalid);

            var pField13 = new BrxFieldDefinitionDataElementId();
            pField13.Name.set("FieldMultistoryTopLevel", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField13.UiGroupData = pStairGroup;
            pField13.UiIndex = 16;
            pField13.DataIndex = (int)EFields.kMultistoryTopLevel;
            pField13.UiEditable = true;
            pField13.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kNone;
            pField13.UiShowWhenValueNotSet = sNoTopLevel;
            return pFieldsManager.addFieldDefinition(Fields.kBbiStair_MultistoryTopLevel, pField13);
        }

        #endregion
    }
}
