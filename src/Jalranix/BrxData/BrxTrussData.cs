/*
 * Describes a Revit truss element as quantity data, built on the shared quantity-element base,
 * which holds the field values. The static registerFields adds a truss field group based on the
 * basic-roof group and defines a computed height field. registerData lists the fields shown under
 * the international standard. Instances come from createInstance, which takes a cached prototype
 * and calls createNew, which goes through the standard manager. CompareTo groups equal trusses
 * during auto sorting by area, perimeter, length, height, type and components. The property-grid,
 * highlight, process and update overrides mostly call the base class and add truss-specific steps.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Jalranix;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Gives the class a fixed COM GUID through the interop Guid attribute.
    /// </summary>
    [Guid("A02A640B-91E5-4994-926D-8DEE8DF343FC")]
    public class BrxTrussData: BrxQuantityElementBaseData
    {
        #region Contructors/Destructor
        public BrxTrussData(): base() {}
        #endregion

        #region Operators
        #endregion

        #region Methods
        /// <summary>
        /// Holds no truss-specific resources, so there is nothing to release here.
        /// </summary>
        private void dispose()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes base.Dispose(true) run even if the local cleanup throws.
                try
                {
                    dispose();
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
        /// Starts from the base comparison and replaces it with 0 only in the auto-sorting context,
        /// when every check below finds the two trusses equal. Any failed check returns the base
        /// result unchanged. For example, two trusses with the same area, perimeter, length and
        /// height, the same type and three matching components return 0 even if the base returned
        /// 1.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            int iRetVal = base.CompareTo(obj, context);

            switch (context)
            {
                case (int)QuantityDataContextTypes.kElementAutoSorting:
                {
                    // A non-truss object keeps the base result.
                    BrxTrussData other = obj as BrxTrussData;
                    if (other == null)
                    {
                        return iRetVal;
                    }

                    // Walks the field indices kArea through kHeight (2 to 5: area, circumference,
                    // length and height), so it depends on those enum values staying contiguous.
                    for (int i = (int)EFields.kArea; i <= (int)EFields.kHeight; ++i)
                    {
                        double dValue1 = new double();
                        double dValue2 = new double();

                        base.getFieldValue(i, ref dValue1);
                        other.getFieldValue(i, ref dValue2);

                        if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
                        {
                            return iRetVal;
                        }
                    }
                    
                    // check the type.
                    if ((ElementId != null) && (other.ElementId != null))
                    {
                        Autodesk.Revit.DB.Element Element = ElementId.getElement();
                        Autodesk.Revit.DB.Element otherElement = other.ElementId.getElement();

                        if ((Element != null) && (Element.GetTypeId() != null) && (otherElement != null) && (otherElement.GetTypeId() != null))
                        {
                            Autodesk.Revit.DB.Element typeElement = BrxElementId.getElement(Element.GetTypeId());
                            Autodesk.Revit.DB.Element otherTypeElement = BrxElementId.getElement(otherElement.GetTypeId());

                            if (BrxUtil.compare(typeElement, otherTypeElement) != CompareStatus.kEquals)
                            {
                                return iRetVal;
                            }
                        }
                    }

                    BrxQuantityDataArray arrQuantityData1 = null;
                    BrxQuantityDataArray arrQuantityData2 = null;

                    base.getFieldValue((int)EFields.kComponents, ref arrQuantityData1);
                    other.getFieldValue((int)EFields.kComponents, ref arrQuantityData2);

                    // A missing components array on either side forces -1, whatever the base
                    // returned.
                    if (arrQuantityData1 == null)
                    {
                        return -1;
                    }
                    if (arrQuantityData2 == null)
                    {
                        return -1;
                    }

                    // Component lists of different lengths cannot match, so the base result
                    // stands.
                    if (BrxUtilDb.compare(arrQuantityData1.size(), arrQuantityData2.size()) != CompareStatus.kEquals)
                    {
                        return iRetVal;
                    }

                    bool bEquals = true;
                    // Compares the components pairwise by position, so the same parts in a
                    // different order count as unequal. A null or non-quantity entry on either
                    // side is skipped and does not break equality.
                    for (int i = 0; i < arrQuantityData1.size(); ++i)
                    {
                        BrxQuantityData quantityData1 = arrQuantityData1.getAt(i) as BrxQuantityData;
                        if (quantityData1 != null)
                        {
                            BrxQuantityData quantityData2 = arrQuantityData2.getAt(i) as BrxQuantityData;
                            if (quantityData2 != null)
                            {
                                if (quantityData1.CompareTo(quantityData2, (int)QuantityDataContextTypes.kElementAutoSorting) != 0)
                                {
                                    bEquals = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (bEquals)
                    {
                        iRetVal = 0;
                    }
                    break;
                }
                default:
                {
                    break;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// kNewInstance returns a bare object. Every other request is handed to the standard
        /// manager for kBbiTrussData, and the method returns null if no manager is set or the
        /// result is not a truss.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxTrussData();
            }

            BrxIData data = null;
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxTrussData"));
                return null;
            }
            standardManager.createData(ref data, DataType.kBbiTrussData);

            BrxTrussData trussData = data as BrxTrussData;
            if (trussData == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxTrussData"));
                return null;
            }

            return trussData;
        }

        /// <summary>
        /// Copies only from another truss; any other source object is ignored.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            BrxQuantityDataArray arrQuantityData = null;

            if (obj is BrxTrussData)
            {
                base.copyFrom(obj, context);

                // Set the parent of the components to this
                arrQuantityData = null;
                base.getFieldValue((int)EFields.kComponents, ref arrQuantityData);
                if (arrQuantityData != null)
                {
                    for (int i = 0; i < arrQuantityData.size(); ++i)
                    {
                        BrxQuantityData qd = arrQuantityData.getAt(i) as BrxQuantityData;
                        if (qd != null)
                        {
                            qd.ParentData = this;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns kNotImplementedYet unless a context with a properties grid is present. It then
        /// builds the context menu, the base properties, and finally the component-count and level
        /// rows and the invisible properties under the beam-system group. It stops at the first
        /// step that fails.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (context.Properties == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (context.Properties.DataGridView == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            // Context Menu
            ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }

            resultStatus = base.createProperties(context);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }

            BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiBeamSystem", 3);
            BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiBeamSystem", 10);

            return createInvisiblePropertiesToDialog("FieldGroupBbiBeamSystem", context);
        }

        /// <summary>
        /// Discards the base result and always reports kOk.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            base.setDataToDialog(context);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Runs the base handling first and passes on its failure. Otherwise it checks the chain
        /// from the property to its value and to the grid that owns it, and returns
        /// kNotImplementedYet at the first missing link.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
            if (resultStatus != ResultStatus.kOk)
            {
                return resultStatus;
            }

            if (propertyModified == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (propertyModified.Parent == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            BrxPropertyArrayArray grid = propertyModified.Parent.Parent;
            if (grid == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (grid.DataGridView == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (propertyModified.Value == null)
            {
                return ResultStatus.kNotImplementedYet;
            }
            if (propertyModified.Value.ValueCurrent == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            _ = grid.CurrentData;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns kNotImplementedYet for anything other than a highlight context. Otherwise it
        /// always returns kOk, ignoring the base result.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext highlightContext = obj as BrxHighlightContext;
            if (highlightContext == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            // When highlighting without hiding other elements, gathers the elements related to
            // this one. The building-book manager then adds the ones eligible for isolation to the
            // transparency list.
            if (highlightContext.HighlightElements == true && highlightContext.HighlightMethod != HighlightMethod.kHideOthers)
            {
                // The temporary id array is disposed as soon as the manager has consumed it.
                using (BrxElementIdArray referenceElementIds = new BrxElementIdArray())
                {
                    BrxUtil.getRelatedElements(mElementId.getElement(), true, true, referenceElementIds);
                    BrxBuildingBookManager.instance().getElementsForIsolate(referenceElementIds, highlightContext.ElementToSetTransparencyIds);
                }
            }

            // Category-only isolation fills the isolate list the same way, from the same related
            // elements.
            if (highlightContext.IsolateElements == true && highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kCategoryOnly)
            {
                using (BrxElementIdArray referenceElementIds = new BrxElementIdArray())
                {
                    BrxUtil.getRelatedElements(mElementId.getElement(), true, true, referenceElementIds);
                    BrxBuildingBookManager.instance().getElementsForIsolate(referenceElementIds, highlightContext.ElementToIsolateIds);
                }
            }

            base.highlight(obj);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A priority query is answered with kElementData and returns early, without registering
        /// anything.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (configurationData != null)
            {
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Area);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Circumference);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Length);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Components);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kFieldNameWorkset);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiTruss_Height);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kFieldNameRoofFlagImage);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kFieldNameRoofFlag);
                configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSlope);
            }

            // Passes the configuration to the base overload, then registers the truss field
            // definitions.
            registerData(registerContextData, configurationData);
            registerFields();
        }

        /// <summary>
        /// Creation and visualization need no truss-specific work and return kOk.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            switch (processType)
            {
                case ProcessType.kProcessCreateInstance:
                case ProcessType.kProcessVisualize:
                {
                    break;
                }
                // Hands back the height and name field indices (5 and 0) as ExtraData. The context
                // must therefore be non-null for this process type.
                case ProcessType.kProcessAfterElementsModified:
                {
                    BrxIntArray arrFields = new BrxIntArray();
                    arrFields.Add((int)EFields.kHeight);
                    arrFields.Add((int)EFields.kName);
                    context.ExtraData = arrFields;
                    break;
                }
                default:
                {
                    // Unhandled process types go to the base class, which supplies the result.
                    return base.process(processType, context);
                }
            }            

            return ResultStatus.kOk;
        }

        public override DataType getDataType()
        {
            return DataType.kBbiTrussData;
        }

        /// <summary>
        /// The getGeneralFieldValueExt overloads translate general field indices into this class's
        /// EFields indices. An index they do not map gives kNotExecutable.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            if (nIndex == (int)GeneralFields.kIgnore)
            {
                return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
            }

            return ResultStatus.kNotExecutable;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == (int)GeneralFields.kSubDataArray)
            {
                return base.getFieldValueExt((int)EFields.kComponents, ref arr);
            }

            return ResultStatus.kNotExecutable;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            if (nIndex == (int)GeneralFields.kQuantityId)
            {
                return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
            }
            if (nIndex == (int)GeneralFields.kHostQuantityId)
            {
                return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
            }

            return ResultStatus.kNotExecutable;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            if (nIndex == (int)GeneralFields.kArea)
            {
                return base.getFieldValueExt((int)EFields.kArea, ref dValue);
            }

            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// Returns kNotImplementedYet if the old data is not a truss. If the element type changed,
        /// it returns kOk without calling the base update.
        /// </summary>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxTrussData oldTrussData = oldData as BrxTrussData;
            if (oldTrussData == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            if (mElementTypeId.CompareTo(oldTrussData.mElementTypeId) != 0)
            {
                return ResultStatus.kOk;
            }

            base.update(oldData, context);
            // Passing null is acceptable here because the create-instance branch of process never
            // reads the context.
            process(ProcessType.kProcessCreateInstance, null);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the component-count row from the components field and the level row from the Revit
        /// element. It then adds the invisible properties to the same group.
        /// </summary>
        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            if (context == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiBeamSystem", (int)EFields.kComponents, true, true);
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiBeamSystem" , mElementId.getElement(), true);
            
            return addInvisiblePropertiesToDialog("FieldGroupBbiBeamSystem", context);
        }

        /// <summary>
        /// Prefers the base family name. If that is null or whitespace, it falls back to the
        /// localized FamilyTruss string, or "" when no resource manager is available.
        /// </summary>
        public override string getFamily()
        {
            string sFamily = base.getFamily();
            if (!String.IsNullOrWhiteSpace(sFamily))
            {
                return sFamily;
            }

            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (resourceManager == null)
            {
                return "";
            }

            return resourceManager.getString("FamilyTruss");
        }

        /// <summary>
        /// Uses the cached truss prototype to build complete data through createNew. It returns
        /// null if nothing is cached for kBbiTrussData.
        /// </summary>
        public static BrxTrussData createInstance()
        {
            BrxTrussData scheduleBeamData = BrxCacheManager.getObject(DataType.kBbiTrussData) as BrxTrussData;
            if (scheduleBeamData == null)
            {
                return null;
            }

            return scheduleBeamData.createNew(NewDataType.kNewCompleteData) as BrxTrussData;
        }

        /// <summary>
        /// Requires the fields manager and the basic-roof group and returns kNotImplementedYet
        /// without either. The truss group is registered with the roof group passed in as the group
        /// to build on.
        /// </summary>
        public static ResultStatus registerFields()
        {
            BrxFieldsManager fieldsManager = BrxFieldsManager.instance();
            if (fieldsManager == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            BrxFieldDefinitionGroupData fieldDefinitionGroupFootprintRoof = fieldsManager.getFieldDefinitionGroup(FieldGroups.kBbiBasicRoof);
            if (fieldDefinitionGroupFootprintRoof == null)
            {
                return ResultStatus.kNotImplementedYet;
            }

            fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiTruss, DataType.kBbiTrussData, fieldDefinitionGroupFootprintRoof);

            // kFieldNameHeight
            BrxFieldDefinitionData fieldDefinitionDataHeight = new BrxFieldDefinitionDataDouble();
            // The height field is a double shown at UI index 7 of the roof group and stored at
            // data index kHeight.
            fieldDefinitionDataHeight.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldDefinitionDataHeight.UiGroupData = fieldDefinitionGroupFootprintRoof;
            fieldDefinitionDataHeight.UiIndex = 7;
            fieldDefinitionDataHeight.DataIndex = (int)EFields.kHeight;
            fieldDefinitionDataHeight.UiEditable = true;
            fieldDefinitionDataHeight.UiProcessModified = true;
            fieldDefinitionDataHeight.UiCanBeOverriden = true;
            // Read-only because the height is computed, though it stays flagged editable and
            // overridable.
            fieldDefinitionDataHeight.UiReadOnly = true; // Computed
            fieldDefinitionDataHeight.UiProcessReadOnly = true;
            fieldDefinitionDataHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
            fieldDefinitionDataHeight.UiProcessNotAvailable = true;
            fieldDefinitionDataHeight.UiValidationArray.add(fieldsManager.ValidatorLength);
            // When no height is set, the grid shows the localized value-not-available text instead
            // of a number.
            BrxStringResource strValueNotAvailable = new BrxStringResource();
            strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldDefinitionDataHeight.UiShowWhenValueNotSet = strValueNotAvailable;

            ResultStatus resultStatus;

            // kFieldHeight
            resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiTruss_Height, fieldDefinitionDataHeight);

            // Only the result of adding the height definition is returned; the group registration
            // result is not checked.
            return resultStatus;
        }

        /// <summary>
        /// Data indices of this type's fields. kArea to kHeight must stay contiguous for CompareTo,
        /// and kSize (9) is the number of fields from 0 to 8.
        /// </summary>
        public enum EFields
        {
            kNone = -1,

            kName = 0, //                                Name                    

            kComponents = 1, //                          Components              
            kArea = 2, //                                Area                             
            kCircumference = 3, //                       Circumference                    
            kLength = 4, //                              Length
            kHeight = 5, //                              Computed height
            kIgnore = 6, //                              Ignore
            kQuantityId = 7, //                          QuantityId
            kHostQuantityId = 8, //                      HostQuantityId
            kSize = 9,
        };
        #endregion
    }
}
