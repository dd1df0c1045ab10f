/*
 * Holds the quantity record for one curtain system element. Its values sit in numbered slots given
 * by EFields, and registerFields publishes a field definition for each slot so the property grid
 * knows how to show and check it. When the registration priority is requested, registerData only
 * reports that priority; otherwise it lists the nine fields for the international standard, passes
 * them to the base class and then calls registerFields. createInstance takes a cached prototype
 * and asks createNew for complete data, which the active standard manager builds. The other
 * overrides compare records by measures, element type and components, copy them, fill the property
 * dialog and highlight the component records in the model.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// The Guid attribute fixes the identifier that Type.GUID and COM interop report for this
    /// class, so changing it changes that identity.
    /// </summary>
    [Guid("E4199141-0D8B-4D27-AA6C-BF9C15C47920")]
    public class BrxCurtainSystemData : BrxQuantityElementBaseData
    {
        #region Enums
        /// <summary>
        /// The values are the slot indexes passed to getFieldValue and set as DataIndex on each
        /// definition in registerFields, so renumbering changes which slot every reader and every
        /// definition uses. kSize counts the nine real slots 0 to 8, and kNone means no field.
        /// </summary>
        public enum EFields
        {
            kNone = -1,	//! <summary>No field</summary>
            kName = 0,		//! <summary>Name of BrxCurtainSystemData</summary>
            kComponents = 1,	//! <summary>Components of BrxCurtainSystemData</summary>
            kArea = 2,		//! <summary>Area of BrxCurtainSystemData</summary>
            kCircumference = 3,	//! <summary>Circumference of BrxCurtainSystemData</summary>
            kLength = 4,		//! <summary>Length of BrxCurtainSystemData</summary>
            kHeight = 5,		//! <summary>Height of BrxCurtainSystemData</summary>
            kIgnore = 6,		//! <summary>Ignore of BrxCurtainSystemData. Indicates if this BrxCurtainSystemData should be ignored by totalling process</summary>
            kQuantityId = 7,		//! <summary>kQuantityId of BrxCurtainSystemData</summary>
            kHostQuantityId = 8,	//! <summary>kHostQuantityId of BrxCurtainSystemData</summary>
            kSize = 9		//! <summary>Number of fields</summary>
        }
        #endregion Enums

        #region Constructors and destructor
        public BrxCurtainSystemData()
        {
        }
        #endregion Constructors and destructor

        #region Methods
        /// <summary>
        /// For any context other than kById, this returns the base result unchanged. For kById it
        /// returns 0 only when area, circumference, height and length compare equal with
        /// BrxUtilDb.compare, the element types match, both component arrays exist with the same
        /// size and each pair of components compares 0 by id. The first mismatch returns the base
        /// result. For example, two systems both with area 12.5, circumference 14, height 3 and
        /// length 4 and with matching components give 0 even if the base comparison was non-zero.
        /// </summary>
        override public int CompareTo(Object obj, int context)
        {
            double thisValue, dPassed;
            // The base result is computed first so that every early exit can hand it back.
            int baseReturn = base.CompareTo(obj, context);

            if (context != (int)QuantityDataContextTypes.kById) //full compare
                return baseReturn;

            // An object of another type cannot be checked further and keeps the base result.
            BrxCurtainSystemData passedCurtainPanelData = obj as BrxCurtainSystemData;
            if (passedCurtainPanelData == null)
                return baseReturn;

            //Variables declarations
            BrxQuantityDataArray thisArray = null;
            BrxQuantityDataArray passedArray = null;

            //dArea
            thisValue = 0;
            dPassed = 0;
            // The same two doubles are filled by ref for each measure in turn. The order area,
            // circumference, height, length only decides which mismatch ends the comparison first.
            this.getFieldValue((int)EFields.kArea, ref thisValue);
            passedCurtainPanelData.getFieldValue((int)EFields.kArea, ref dPassed);
            if (BrxUtilDb.compare(thisValue, dPassed) != CompareStatus.kEquals)
                return baseReturn;

            //dCircumference
            getFieldValue((int)EFields.kCircumference, ref thisValue);
            passedCurtainPanelData.getFieldValue((int)EFields.kCircumference, ref dPassed);
            if (BrxUtilDb.compare(thisValue, dPassed) != CompareStatus.kEquals)
                return baseReturn;

            //dHeight
            getFieldValue((int)EFields.kHeight, ref thisValue);
            passedCurtainPanelData.getFieldValue((int)EFields.kHeight, ref dPassed);
            if (BrxUtilDb.compare(thisValue, dPassed) != CompareStatus.kEquals)
                return baseReturn;

            //dLength
            this.getFieldValue((int)EFields.kLength, ref thisValue);
            passedCurtainPanelData.getFieldValue((int)EFields.kLength, ref dPassed);
            if (BrxUtilDb.compare(thisValue, dPassed) != CompareStatus.kEquals)
                return baseReturn;


            //element type
            if (ElementId != null && passedCurtainPanelData.ElementId != null)
            {
                Element element = ElementId.getElement();
                Element passedElement = passedCurtainPanelData.ElementId.getElement();
                if (element != null && element.GetTypeId() != null && passedElement != null && passedElement.GetTypeId() != null)
                {
                    Element eleType = BrxElementId.getElement(element.GetTypeId());
                    Element passedEleType = BrxElementId.getElement(passedElement.GetTypeId());
                    if (BrxUtil.compare(eleType, passedEleType) != CompareStatus.kEquals)
                        return baseReturn;
                }
            }

            //components
            getFieldValue((int)EFields.kComponents, ref thisArray);
            passedCurtainPanelData.getFieldValue((int)EFields.kComponents, ref passedArray);
            // A missing component array on either side gives -1 whatever the base result was, so
            // this record sorts before the other.
            if (thisArray == null)
                return -1;

            if (passedArray == null)
                return -1;

            // Arrays with different component counts end the comparison with the base result
            // before any pair is looked at.
            if (BrxUtilDb.compare(thisArray.size(), passedArray.size()) != CompareStatus.kEquals)
                return baseReturn;

            // Components are matched by position, so the same components stored in a different
            // order only count as equal if every positional pair compares 0. A pair where either
            // entry is not a BrxQuantityData is skipped rather than counted as a mismatch. For
            // example, with three entries and a null at index 1 in the passed array, only indexes
            // 0 and 2 are compared.
            for (int index = 0; index < thisArray.size(); index++)
            {
                BrxQuantityData me = thisArray.getAt(index) as BrxQuantityData;
                if (me != null)
                {
                    BrxQuantityData he = passedArray.getAt(index) as BrxQuantityData;
                    if (he != null)
                    {
                        if (me.CompareTo(he, (int)QuantityDataContextTypes.kById) != 0)
                            return baseReturn;
                    }
                }
            }

            // Reaching this point means every check passed, so the records count as equal by id.
            // This overrides a non-zero base result.
            return 0;
        }

        /// <summary>
        /// A kNewInstance request returns a bare object. Any other request goes to the standard
        /// manager, which fills data by ref for kBbiCurtainSystemData. The method returns null,
        /// with a debug message, when there is no manager or when the result is not a
        /// BrxCurtainSystemData.
        /// </summary>
        override public Object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
                return new BrxCurtainSystemData();

            BrxIData data = null;

            // The manager is looked up from the singleton on each call rather than cached, so a
            // manager set later is picked up.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxCurtainSystemData"));
                return null;
            }

            // data starts as null; if the manager leaves it null or returns another type, the cast
            // below fails and the method returns null.
            standardManager.createData(ref data, DataType.kBbiCurtainSystemData);

            BrxCurtainSystemData curtainPanelData = data as BrxCurtainSystemData;
            if (curtainPanelData == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxCurtainSystemData"));
                return null;
            }
            return curtainPanelData;
        }

        /// <summary>
        /// Objects of any other type are ignored completely, and the base copy is not run for them.
        /// For a curtain system, the element and element type ids are set first, then the base copy
        /// runs, and then every component record in this object's array is pointed back at this
        /// object through ParentData.
        /// </summary>
        override public void copyFrom(Object obj, int context)
        {
            BrxCurtainSystemData that = obj as BrxCurtainSystemData;
            if (that != null)
            {
                //element ids first
                this.mElementId.setElement(that.mElementId);
                this.mElementTypeId.setElement(that.mElementTypeId);

                //base
                base.copyFrom(that, context);

                //mComponentDataArray
                BrxQuantityDataArray quantityDataArray = null;
                // The array is read from this object after the base copy. The parent links
                // therefore apply to whatever array the copy left here, so its components refer to
                // the copy and not to the source.
                getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                if (quantityDataArray != null)
                {
                    for (int i = 0; i < quantityDataArray.size(); i++)
                    {
                        BrxQuantityData curtainPanelComponentData = quantityDataArray.getAt(i) as BrxQuantityData;
                        if (curtainPanelComponentData != null)
                            curtainPanelComponentData.ParentData = this;
                    }
                }
            }
        }

        /// <summary>
        /// A null context, property set or grid returns kInvalidInput. Otherwise the steps run in
        /// order: context menu, base properties, a component count row and a level row, then the
        /// invisible properties. Any status other than kOk stops the chain and is returned. The
        /// values 3 and 10 match no UiIndex set in registerFields (2, 4 to 7, 9, 11 and 12).
        /// </summary>
        override public ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties.DataGridView == null)
                return ResultStatus.kInvalidInput;

            ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
            if (resultStatus != ResultStatus.kOk)
                return resultStatus;

            resultStatus = base.createProperties(context);
            if (resultStatus != ResultStatus.kOk)
                return resultStatus;

            BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiCurtainSystem", 3);
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiCurtainSystem", 10);

            // Uses the same group name string that registerFields gives its group data, so the
            // rows land in that group.
            return createInvisiblePropertiesToDialog("FieldGroupBbiCurtainSystem", context);
        }

        /// <summary>
        /// The base status is discarded, so this always reports kOk even when the base call fails.
        /// </summary>
        override public ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            base.setDataToDialog(context);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// The base handler runs first and its failure is returned as it stands. After that, the
        /// property, its parent, the grandparent group, the group's grid, the value and the current
        /// value must all be present, and each missing one gives kInvalidInput. With all of them
        /// present the method returns kOk and changes nothing.
        /// </summary>
        override public ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
            if (resultStatus != ResultStatus.kOk)
                return resultStatus;

            if (propertyModified == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Parent == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArrayArray parentGroup = propertyModified.Parent.Parent;
            if (parentGroup == null)
                return ResultStatus.kInvalidInput;

            if (parentGroup.DataGridView == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Value == null)
                return ResultStatus.kInvalidInput;

            if (propertyModified.Value.ValueCurrent == null)
                return ResultStatus.kInvalidInput;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Needs a BrxHighlightContext and otherwise returns kInvalidInput. Most branches highlight
        /// the component records instead of calling the base highlight; the base runs only if no
        /// branch cleared invokeBaseMethod. The result is kOk whenever the context is valid.
        /// </summary>
        override public ResultStatus highlight(Object obj)
        {
            BrxHighlightContext context = obj as BrxHighlightContext;

            if (context == null)
                return ResultStatus.kInvalidInput;

            BrxQuantityDataArray quantityDataArray = null;

            bool invokeBaseMethod = true;
            // Face counting takes precedence: when it is enabled, HighlightElements is not looked
            // at. Only the two mark-element methods then replace the base highlight.
            if (context.CountFacesForHighlightEnabled)
            {
                if (context.HighlightMethod == HighlightMethod.kMarkElementBackground ||
                    context.HighlightMethod == HighlightMethod.kMarkElementForeground)
                {
                    invokeBaseMethod = false;
                    getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                    context.highlightQuantityDataArray(quantityDataArray, false, false);
                }
            }
            else if (context.HighlightElements)
            {
                if (context.HighlightMethod == HighlightMethod.kMarkElementBackground ||
                    context.HighlightMethod == HighlightMethod.kMarkElementForeground)
                {
                    invokeBaseMethod = false;
                    getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                    context.highlightQuantityDataArray(quantityDataArray, false, false);
                }
                else if (context.HighlightMethod == HighlightMethod.kPostToModelStroked)
                {
                    // With the stroked method, this element's own id is added to the context's
                    // list as well as its components being highlighted.
                    invokeBaseMethod = false;
                    context.ElementIds.add(mElementId.ElementId);
                    getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                    context.highlightQuantityDataArray(quantityDataArray, false, false);
                }

                // This block also runs after the mark-element branch. In that case the components
                // are highlighted twice: once with the current method and once with the method set
                // to undefined.
                if (context.HighlightMethod != HighlightMethod.kPostToModelStroked)
                {
                    using (BrxElementIdArray relatedElements = new BrxElementIdArray())
                    {
                        BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElements);
                        // Related elements of this element are sent through the manager into the
                        // transparency list, not the isolate list.
                        Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().getElementsForIsolate(relatedElements, context.ElementToSetTransparencyIds);

                        // The method and the isolate flag are changed only for this one call and
                        // are restored straight after it.
                        HighlightMethod savedHighlightMethod = context.HighlightMethod;
                        context.HighlightMethod = HighlightMethod.kUndefined;
                        bool savedIsolateElements = context.IsolateElements;
                        context.IsolateElements = false;
                        getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                        context.highlightQuantityDataArray(quantityDataArray, false, false);
                        context.HighlightMethod = savedHighlightMethod;
                        context.IsolateElements = savedIsolateElements;
                    }
                }
            }
            // This runs after and apart from the branches above, so isolation can add to a
            // highlight that has already been done.
            if (context.IsolateElements && context.HighlightIsolateMethod == HighlightIsolateMethod.kUseHighlightMethod)
            {
                using (BrxElementIdArray relatedElements = new BrxElementIdArray())
                {
                    BrxUtil.getRelatedElements(mElementId.getElement(), true, true, relatedElements);
                    Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().getElementsForIsolate(relatedElements, context.ElementToIsolateIds);

                    getFieldValue((int)EFields.kComponents, ref quantityDataArray);
                    // This is the only call that passes true as the second argument.
                    context.highlightQuantityDataArray(quantityDataArray, true, false);
                }
            }

            if (invokeBaseMethod)
                base.highlight(obj);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A priority query is answered with kElementData and returns at once, without registering
        /// anything. Any other call, including one with a null context, builds the configuration,
        /// passes it to the base class and then registers the field definitions.
        /// </summary>
        override public void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                    return;
                }
            }

            Jalranix.CyvivikData.CyvivikQuantityConfigurationData data = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            if (data != null)
            {
                // The nine fields are added in the same order as the EFields slots 0 to 8.
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemName);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemComponents);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemArea);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemCircumference);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemLength);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemHeight);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemIgnore);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemQuantityId);
                data.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainSystemHostQuantityId);
            }

            base.registerData(registerContextData, data);
            // registerFields is static and runs on every non-priority registration. What a repeat
            // does depends on how the fields manager handles ids that are already registered.
            registerFields();
        }

        /// <summary>
        /// Element change events do nothing here and return kOk without calling the base. The
        /// external-standard case returns the list of slots to generate, and every other kind is
        /// passed to the base.
        /// </summary>
        override public ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            switch (processType)
            {
                case ProcessType.kElementChangedBeforeUpdate:
                case ProcessType.kElementChanged:
                    break;
                case ProcessType.kProcessDataToGenerateFromExternalStandard:
                    {
                        BrxIntArray intArray = new BrxIntArray();
                        intArray.Add((int)EFields.kHeight);
                        intArray.Add((int)EFields.kName);
                        // context must not be null here. ExtraData receives the slot numbers 5
                        // (height) and then 0 (name).
                        context.ExtraData = intArray;
                        return ResultStatus.kOk;
                    }
                default:
                    return base.process(processType, context);
            }

            return ResultStatus.kOk;
        }

        override public DataType getDataType()
        {
            // Must stay equal to the type used in createNew and createInstance, or the cache and
            // the standard manager will hand out another type.
            return DataType.kBbiCurtainSystemData;
        }

        /// <summary>
        /// These overloads map the shared GeneralFields indexes onto this type's fields: ignore,
        /// sub data array to components, quantity ids to the two id arrays, and area. Any other
        /// index returns kNotFound.
        /// </summary>
        override public ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == (int)GeneralFields.kIgnore)
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);

            return ResultStatus.kNotFound;
        }

        override public ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == (int)GeneralFields.kSubDataArray)
                return getFieldValueExt((int)EFields.kComponents, ref arr);

            return ResultStatus.kNotFound;
        }

        override public ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // Both id requests resolve to this type's own slots, so kQuantityId reads slot 7 and
            // kHostQuantityId reads slot 8.
            if (nIndex == (int)GeneralFields.kQuantityId)
                return getFieldValueExt((int)EFields.kQuantityId, ref intArray);

            if (nIndex == (int)GeneralFields.kHostQuantityId)
                return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);

            return ResultStatus.kNotFound;
        }

        override public ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            if (nIndex == (int)GeneralFields.kArea)
                return getFieldValueExt((int)EFields.kArea, ref dValue);

            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Returns kInvalidInput when the old data is not a curtain system. When the element type
        /// id differs from the old one it returns kOk without updating anything. Only when the type
        /// is unchanged does the base update run, followed by the element-changed processing. The
        /// base status is not passed on.
        /// </summary>
        override public ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxCurtainSystemData oldCurtainPanelData = oldData as BrxCurtainSystemData;
            if (oldCurtainPanelData == null)
                return ResultStatus.kInvalidInput;

            if (mElementTypeId.CompareTo(oldCurtainPanelData.mElementTypeId) != 0)
                return ResultStatus.kOk;

            base.update(oldData, context);
            // Passing a null context is possible here because process only breaks out for
            // kElementChanged and never reads the context.
            process(ProcessType.kElementChanged, null);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the component count row from the kComponents slot and the level row from this
        /// element, then returns the result of adding the invisible properties.
        /// </summary>
        override public ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            if (context == null)
                return ResultStatus.kInvalidInput;

            BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiCurtainSystem", (int)EFields.kComponents, true, true);

            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiCurtainSystem", mElementId.getElement(), true);

            return addInvisiblePropertiesToDialog("FieldGroupBbiCurtainSystem", context);
        }

        override public String getFamily()
        {
            // Returns an empty string when the module's resource manager is missing, and otherwise
            // the localized family name.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
                return "";

            return resourceManager.getString("FamilyCurtainSystem");
        }

        /// <summary>
        /// Returns null when no prototype of this data type is cached or when the cached object is
        /// another type. Otherwise it asks the prototype for kNewCompleteData, which goes through
        /// the standard manager in createNew.
        /// </summary>
        public static BrxCurtainSystemData createInstance()
        {
            BrxCurtainSystemData curtainPanelData = BrxCacheManager.getObject(DataType.kBbiCurtainSystemData) as BrxCurtainSystemData;
            if (curtainPanelData == null)
                return null;

            return curtainPanelData.createNew(NewDataType.kNewCompleteData) as BrxCurtainSystemData;
        }

        /// <summary>
        /// Creates one group under FieldGroups.kBbiCurtainSystem and then nine definitions. Each
        /// DataIndex ties a definition to its EFields slot, and each UiIndex sets its place in the
        /// grid. resultStatus is overwritten by each add, so only the last addFieldDefinition
        /// status is returned. An early kInvalidInput comes only from a missing fields manager or a
        /// missing string resource.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus resultStatus = ResultStatus.kOk;

            BrxFieldsManager fieldsManager = BrxFieldsManager.instance();

            BrxBuildingPartTypeEnumHandleData enumHandle = new BrxBuildingPartTypeEnumHandleData();

            if (fieldsManager == null)
                return ResultStatus.kInvalidInput;


            //The Group
            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData != null)
            {
                // The group name is set with false and Modules.kNone, whereas every field name
                // below passes true and kBuildingBookInternational.
                groupData.Name.set("FieldGroupBbiCurtainSystem", false, Modules.kNone, Culture.kInvalid);
                groupData.Index = 0;
                groupData.TreeLevels = 0;

                resultStatus = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiCurtainSystem,
                    DataType.kBbiCurtainSystemData,
                    groupData);




                //_BrxCurtainSystemData::FieldElement
                BrxFieldDefinitionDataString fieldDataElement = new BrxFieldDefinitionDataString();
                if (fieldDataElement != null)
                {
                    fieldDataElement.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDataElement.UiGroupData = groupData;
                    fieldDataElement.UiIndex = 2;
                    fieldDataElement.UiEditable = true;
                    fieldDataElement.UiProcessModified = false;
                    fieldDataElement.UiReadOnly = false;
                    fieldDataElement.UiProcessReadOnly = true;
                    fieldDataElement.UiMultiEdit = true;
                    fieldDataElement.UIColumnCanBeHidden = false;

                    // The name is shown at UiIndex 2, stays editable and can be multi-edited.
                    fieldDataElement.DataIndex = (int)EFields.kName;

                    fieldDataElement.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemName, fieldDataElement);
                }




                //_BrxCurtainSystemData::FieldComponents
                BrxFieldDefinitionQuantityDataArray fieldComponents = new BrxFieldDefinitionQuantityDataArray();
                if (fieldComponents != null)
                {
                    fieldComponents.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldComponents.UiGroupData = groupData;
                    // The components definition sets no UiIndex. It is shown as a read-only text
                    // box, and its default data type is this class's own data type.
                    fieldComponents.DataIndex = (int)EFields.kComponents;
                    fieldComponents.UiEditable = true;
                    fieldComponents.DefaultDataType = DataType.kBbiCurtainSystemData;
                    fieldComponents.UIColumnCanBeHidden = false;

                    fieldComponents.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kFormatReadOnlyTextBox;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemComponents, fieldComponents);
                }


                //double data - FieldArea
                BrxFieldDefinitionDataDouble fieldArea = new BrxFieldDefinitionDataDouble();
                if (fieldArea != null)
                {
                    fieldArea.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldArea.UiGroupData = groupData;
                    fieldArea.UiIndex = 4;
                    fieldArea.UiEditable = true;
                    fieldArea.UiProcessModified = true;
                    // Area is read-only in the grid but can be overridden. It is checked by the
                    // area validator and shown in area units.
                    fieldArea.UiCanBeOverriden = true;
                    fieldArea.UiReadOnly = true;
                    fieldArea.UiProcessReadOnly = true;
                    fieldArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    fieldArea.UiProcessNotAvailable = true;

                    fieldArea.DataIndex = (int)EFields.kArea;

                    fieldArea.UiValidationArray.add(fieldsManager.ValidatorArea);

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemArea, fieldArea);
                }

                //boolean data - FieldIgnore
                BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
                if (fieldIgnore != null)
                {
                    fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldIgnore.UiGroupData = groupData;
                    fieldIgnore.UiIndex = 11;
                    fieldIgnore.UiEditable = true;
                    fieldIgnore.UiProcessModified = true;
                    fieldIgnore.UiReadOnly = false;
                    fieldIgnore.UiProcessReadOnly = true;
                    fieldIgnore.UiProcessModified = true;
                    fieldIgnore.UiMultiEdit = true;

                    fieldIgnore.DataIndex = (int)EFields.kIgnore;

                    fieldIgnore.UiValidationArray.add(fieldsManager.ValidatorBool);

                    fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                    fieldIgnore.UIColumnCanBeHidden = false; //force the user NOT to be able to remove the column with the ignore check box

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemIgnore, fieldIgnore);
                    // The group keeps a reference to this definition as its ignore field, which
                    // links the group to the checkbox that keeps a record out of totals.
                    groupData.IgnoreFieldDefinitionData = fieldIgnore;
                }

                //double data - FieldLength
                BrxFieldDefinitionDataDouble fieldLength = new BrxFieldDefinitionDataDouble();
                if (fieldLength != null)
                {
                    fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldLength.UiGroupData = groupData;
                    fieldLength.UiIndex = 6;
                    fieldLength.UiEditable = true;
                    fieldLength.UiProcessModified = true;
                    fieldLength.UiCanBeOverriden = true;
                    fieldLength.UiReadOnly = true;
                    fieldLength.UiProcessReadOnly = true;
                    fieldLength.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldLength.UiProcessNotAvailable = true;

                    fieldLength.DataIndex = (int)EFields.kLength;

                    fieldLength.UiValidationArray.add(fieldsManager.ValidatorLength);

                    // Length, height and both id arrays show the "StrValueNotAvailable" resource
                    // when unset; area and circumference do not set this.
                    BrxStringResource valueNotAvailable = new BrxStringResource();
                    if (valueNotAvailable == null)
                        return ResultStatus.kInvalidInput;
                    valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldLength.UiShowWhenValueNotSet = valueNotAvailable;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemLength, fieldLength);
                }

                //double data - FieldHeight
                BrxFieldDefinitionDataDouble fieldHeight = new BrxFieldDefinitionDataDouble();
                if (fieldHeight != null)
                {
                    fieldHeight.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldHeight.UiGroupData = groupData;
                    fieldHeight.UiIndex = 7;
                    fieldHeight.UiEditable = true;
                    fieldHeight.UiProcessModified = true;
                    fieldHeight.UiCanBeOverriden = true;
                    fieldHeight.UiReadOnly = true;
                    fieldHeight.UiProcessReadOnly = true;
                    // Height uses length units and the length validator, the same as length and
                    // circumference.
                    fieldHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
                    fieldHeight.UiProcessNotAvailable = true;

                    fieldHeight.DataIndex = (int)EFields.kHeight;

                    fieldHeight.UiValidationArray.add(fieldsManager.ValidatorLength);

                    BrxStringResource valueNotAvailable = new BrxStringResource();
                    if (valueNotAvailable == null)
                        return ResultStatus.kInvalidInput;
                    valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldHeight.UiShowWhenValueNotSet = valueNotAvailable;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemHeight, fieldHeight);
                }


                //double data - FieldCircumference
                BrxFieldDefinitionDataDouble fieldCircumference = new BrxFieldDefinitionDataDouble();
                if (fieldCircumference != null)
                {
                    fieldCircumference.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldCircumference.UiGroupData = groupData;
                    fieldCircumference.UiIndex = 5;
                    fieldCircumference.UiEditable = true;
                    fieldCircumference.UiProcessModified = true;
                    fieldCircumference.UiCanBeOverriden = true;
                    fieldCircumference.UiReadOnly = true;
                    fieldCircumference.UiProcessReadOnly = true;
                    fieldCircumference.UiUnits = Jalranix.BrxEnums.Units.kLength;

                    fieldCircumference.DataIndex = (int)EFields.kCircumference;

                    fieldCircumference.UiValidationArray.add(fieldsManager.ValidatorLength);
                    // Circumference sets the same flags as length and height but has no text for
                    // an unset value.
                    fieldCircumference.UiProcessNotAvailable = true;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemCircumference, fieldCircumference);
                }


                //Int array data
                BrxFieldDefinitionDataIntegerArray dataIntegerArray = new BrxFieldDefinitionDataIntegerArray();
                if (dataIntegerArray != null)
                {
                    dataIntegerArray.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    dataIntegerArray.UiGroupData = groupData;
                    dataIntegerArray.UiIndex = 9;
                    dataIntegerArray.UiEditable = true;
                    // Only the quantity id array is marked Sorted; the host id array is not.
                    dataIntegerArray.Sorted = true;

                    dataIntegerArray.DataIndex = (int)EFields.kQuantityId;

                    BrxStringResource valueNotAvailable = new BrxStringResource();
                    if (valueNotAvailable == null)
                        return ResultStatus.kInvalidInput;
                    valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    dataIntegerArray.UiShowWhenValueNotSet = valueNotAvailable;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemQuantityId, dataIntegerArray);
                }

                //Int array data
                BrxFieldDefinitionDataIntegerArray dataIntegerHostArray = new BrxFieldDefinitionDataIntegerArray();
                if (dataIntegerHostArray != null)
                {
                    dataIntegerHostArray.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    dataIntegerHostArray.UiGroupData = groupData;
                    dataIntegerHostArray.UiIndex = 12;
                    dataIntegerHostArray.UiEditable = true;

                    dataIntegerHostArray.DataIndex = (int)EFields.kHostQuantityId;

                    BrxStringResource valueNotAvailable = new BrxStringResource();
                    if (valueNotAvailable == null)
                        return ResultStatus.kInvalidInput;
                    valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    dataIntegerHostArray.UiShowWhenValueNotSet = valueNotAvailable;

                    resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiCurtainSystemHostQuantityId, dataIntegerHostArray);
                }

            }
            // The status of the last definition added decides the result, and any earlier failure
            // is lost.
            return resultStatus;
        }
        #endregion Methods

        #region Cleaup
        /// <summary>
        /// On explicit disposal, releaseResources runs first. The finally block makes sure the base
        /// Dispose(true) still runs if it throws. The finalizer path skips releaseResources and
        /// only calls the base Dispose(false).
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseResources();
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

        private void releaseResources()
        {
        }
        #endregion
    }
}
