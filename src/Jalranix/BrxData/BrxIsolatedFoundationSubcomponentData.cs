/*
 * Holds the quantity data for one subcomponent of an isolated foundation, meaning a whole element
 * or a part, and plugs it into the quantity framework. The subcomponent's state is its list of
 * element ids, a part flag and an index. registerData either answers a priority query or registers
 * the configuration fields and then, through registerFields, the field definitions that the rest
 * of the class reads and writes by their EFields slot. createProperties, setDataToDialog and
 * setAdditionalDataToDialog fill the properties grid. onPropertyModified sends volume edits back
 * to the parent foundation data. highlight collects ids for highlighting and isolation, and
 * CompareTo decides when two subcomponents count as equal while sorting.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.BrxData.BrxProperties;
using Units = Jalranix.BrxEnums.Units;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Derives from BrxQuantityElementBaseData. The stored field values, getFieldValue, mnId and
    /// the parent link all come from the base; this class adds its own element list, part flag and
    /// index.
    /// </summary>
    public class BrxIsolatedFoundationSubcomponentData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Ids of the elements or parts this subcomponent covers. copyFrom replaces them, highlight
        /// and process scan them, setAdditionalDataToDialog counts them, CompareTo uses the first
        /// one, and Dispose releases the list.
        /// </summary>
        protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
        /// <summary>
        /// True when the subcomponent stands for a part rather than a whole element. It picks the
        /// word in getSubcomponentName, and two subcomponents must agree on it to compare as equal
        /// while sorting.
        /// </summary>
        protected bool mbIsPart;
        /// <summary>
        /// Number shown after the part or element word in getSubcomponentName, and returned by
        /// getDataId in context 2.
        /// </summary>
        protected int mnSubcomponentIndex;

        /// <summary>
        /// Slots of the field values. registerFields ties each field definition to one of these
        /// through DataIndex, and CompareTo reads values by the same numbers. kMaterial is 0 and
        /// the rest count up from it, so kWidth is 4, kVolume is 5 and kType is 10.
        /// </summary>
        public enum  EFields
        {
	        kNone = -1,
	        kMaterial = 0,
	        kElementCount,
	        kThickness,
	        kLength,
	        kWidth,
	        kVolume,
	        kArea,
	        kIgnore,
	        kSize,
	        kIsFiltered,
	        kType
        }



        /// <summary>
        /// Returns the base result unchanged unless the context is sorting and obj is of this same
        /// type. While sorting it returns 0 only when the part flags, width, length, thickness,
        /// volume and area match, the element types match and the material names match. Any
        /// mismatch returns the base result. It therefore works as an equality test that can
        /// override the base order with 0, not as an ordering by these fields.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            //compares the current instance against the obj param.
            int nResult = base.CompareTo(obj, context);
            if (context != (int)QuantityDataContextTypes.kSorting)
            {
                return nResult;
            }
            BrxIsolatedFoundationSubcomponentData pData = obj as BrxIsolatedFoundationSubcomponentData;
            if (pData == null)
            {
                return nResult;
            }
            // The two doubles are reused for each pair of field values, and eid1 is reused for
            // both material ids.
            double dValue1 = 0, dValue2 = 0;
            ElementId eid1 = null;
            // Subcomponents of different kinds, one a part and one an element, never collapse to
            // 0.
            if (mbIsPart != pData.mbIsPart)
            {
                return nResult;
            }
            // Width is read first, then length, thickness, volume and area. Two values count as
            // equal only when BrxUtilDb.compare reports kEquals.
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kWidth, ref dValue1);
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kWidth, ref dValue2);
            if(BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
            {
                return nResult; 
            }
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kLength, ref dValue1);
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kLength, ref dValue2);
            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
            {
                return nResult;
            }
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kThickness, ref dValue1);
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kThickness, ref dValue2);
            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
            {
                return nResult;
            }
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kVolume, ref dValue1);
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kVolume, ref dValue2);
            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
            {
                return nResult;
            }
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kArea, ref dValue1);
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kArea, ref dValue2);
            if (BrxUtilDb.compare(dValue1, dValue2) != CompareStatus.kEquals)
            {
                return nResult;
            }
            // Compares the types of the two main elements. The check runs only when both sides
            // have an id, the first element resolves and both elements have a type id. If anything
            // is missing it is skipped rather than ending the comparison.
            if (ElementId != null && pData.ElementId != null)
            {
                Element pE1 = ElementId.getElement();
                if (pE1 != null)
                {
                    if (pE1.GetTypeId() != null)
                    {
                        Element pET1 = BrxElementId.getElement(pE1.GetTypeId());
                        Element pE2 = pData.ElementId.getElement();
                        if (pE2 != null)
                        {
                            if (pE2.GetTypeId() != null)
                            {
                                Element pET2 = BrxElementId.getElement(pE2.GetTypeId());
                                if (BrxUtil.compare(pET1, pET2) != CompareStatus.kEquals)
                                {
                                    return nResult;
                                }
                            }
                        }
                    }
                }
            }
            // The same type check, run on the first entry of each element list. If either list is
            // null or empty, this check is skipped.
            if (ElementIds != null && ElementIds.Count > 0 &&
                pData.ElementIds != null && pData.ElementIds.Count > 0)
            {
                Element pE1 = BrxElementId.getElement(ElementIds.getElementIdAt(0));
                Element pE2 = BrxElementId.getElement(pData.ElementIds.getElementIdAt(0));
                if (pE1 != null)
                {
                    if (pE1.GetTypeId() != null)
                    {
                        Element pET1 = BrxElementId.getElement(pE1.GetTypeId());
                        if (pE2 != null)
                        {
                            if (pE2.GetTypeId() != null)
                            {
                                Element pET2 = BrxElementId.getElement(pE2.GetTypeId());
                                if (BrxUtil.compare(pET1, pET2) != CompareStatus.kEquals)
                                {
                                    return nResult;
                                }
                            }
                        }
                    }
                }
            }
            // Materials are compared by the name of the element behind each material id. An id
            // with no element gives string.Empty on that side.
            getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kMaterial, ref eid1);
            BrxElementId eid = new BrxElementId(eid1);
            Element ele = eid.getElement();
            string s1 = string.Empty;
            if (ele != null)
            {
                s1 = ele.Name;
            }
            pData.getFieldValue((int)BrxIsolatedFoundationSubcomponentData.EFields.kMaterial, ref eid1);
            eid = new BrxElementId(eid1);
            ele = eid.getElement();
            string s2 = string.Empty;
            if (ele != null)
            {
                s2 = ele.Name;
            }
            // Reaching this line means every earlier check passed, so only the material names
            // decide between 0 and the base result.
            return BrxUtilDb.compare(s1, s2) == CompareStatus.kEquals ? 0 : nResult;
        }

        /// <summary>
        /// A new instance is a bare new object. Any other kind is built through the standard
        /// manager, so the current standard picks the concrete class. This returns null when there
        /// is no manager or the result is not this type.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxIsolatedFoundationSubcomponentData();
            }
            // The manager fills pTmp through ref. The cast below turns any object of another type
            // into null.
            BrxIData pTmp = null;
            BrxIStandardManager pManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (pManager == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!",
                    typeof(BrxIsolatedFoundationSubcomponentData).Name));
                return null;
            }
            // Asks for the same data type that getDataType reports, so the standard in effect
            // decides the concrete class.
            pManager.createData(ref pTmp, DataType.kBbiIsolatedFoundationSubcomponentData);
            BrxIsolatedFoundationSubcomponentData pData = pTmp as BrxIsolatedFoundationSubcomponentData;
            if (pData == null)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!",
                    typeof(BrxIsolatedFoundationSubcomponentData).Name));
                return null;
            }
            return pData;
        }

        /// <summary>
        /// Does nothing when obj is not of this type. The element list is cleared and refilled from
        /// the source, so it ends with only the source's ids. Base fields are copied next, then the
        /// part flag and the index.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            //copies this object from the specified object.
            BrxIsolatedFoundationSubcomponentData pData = obj as BrxIsolatedFoundationSubcomponentData;
            if (pData == null) return;
            mElementIds.clear();
            mElementIds.add(pData.mElementIds);
            base.copyFrom(obj, context);
            mbIsPart = pData.mbIsPart;
            mnSubcomponentIndex = pData.mnSubcomponentIndex;
        }

        /// <summary>
        /// In context 2 (the line item interface) the id is the subcomponent index. Siblings are
        /// therefore told apart by position, and two subcomponents with the same index collide
        /// there.
        /// </summary>
        public override object getDataId(int context)
        {
            //Retrieves this object’s persistent id
            //for the specified application-defined context.
            if (context == 2)
            {
                return mnSubcomponentIndex;
            }
            // Every context other than 2 returns mnId, the id kept by the base.
            return mnId;
        }

        /// <summary>
        /// Needs a context with properties and a grid view, and returns kInvalidData before
        /// anything is built otherwise. Base properties come first, then a level parameter property
        /// in the FieldGroupBbiIsolatedFoundation group, then the hidden-column properties for that
        /// group. The returned status is the one from the level parameter step.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            //Implements BrxIUiData::createProperties. 
            if (context == null) return ResultStatus.kInvalidData;
            if (context.Properties == null) return ResultStatus.kInvalidData;
            if (context.Properties.DataGridView == null) return ResultStatus.kInvalidData;
            base.createProperties(context);
            ResultStatus nResult = BrxBuildingbookUtil.levelParameterCreateProperty(context,
                "FieldGroupBbiIsolatedFoundation", 
                9);
            // This flag combination is also used in setAdditionalDataToDialog, so both paths hide
            // the same columns.
            BrxInvisibleColumnsData pDataInvisibleColumnsData =
                new BrxInvisibleColumnsData(true, false, false, false, false);
            createInvisiblePropertiesToDialog("FieldGroupBbiIsolatedFoundation", context, pDataInvisibleColumnsData);
            return nResult;
        }

        /// <summary>
        /// Runs the base handler first and stops on any result other than kOk. In common or
        /// edit-host contexts, a change to the volume field resets the parent foundation's subdata
        /// and rewrites the parent's row in the grid. The final result depends only on the modified
        /// property: kOk when it has a parent, kInvalidData when it has none or is null.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxProperties.BrxPropertyBase propertyModified,
            BrxPropertiesContext context)
        {
            ResultStatus nResult;
            nResult = base.onPropertyModified(propertyModified, context);
            if (nResult != ResultStatus.kOk)
            {
                return nResult;
            }

            if (context != null && propertyModified != null)
            {
                if (context.Type == PropertiesContextType.kCommon ||
                    context.Type == PropertiesContextType.kEditHost)
                {
                    if (propertyModified.DataField == Fields.kBbiIsolatedFoundationSubcomponent_Volume)
                    {
                        BrxIsolatedFoundationData pParentData = ParentData as BrxIsolatedFoundationData;
                        if (pParentData != null)
                        {
                            //Apply Changes To This Component Only
                            pParentData.process(ProcessType.kResetSubdataModifyAssembly, null);
                            // The grid's current row is saved, moved to the parent's row for the
                            // rewrite, then put back by index, so the edited row stays current.
                            BrxProperties.BrxPropertyArrayArray pValuesArray = context.Properties;
                            if (pValuesArray == null)
                            {
                                return ResultStatus.kInvalidData;
                            }
                            int nRow = pValuesArray.CurrentRow;
                            pValuesArray.setCurrentRowById(pParentData.getDataId(-1));
                            // The context type is set to kSetAll for the parent's setDataToDialog
                            // and is not set back, so the caller's context keeps kSetAll from here
                            // on.
                            context.Type = PropertiesContextType.kSetAll;
                            pParentData.setDataToDialog(context);
                            pValuesArray.setCurrentRowByIndex(nRow);
                        }
                    }
                }
            }

            if (propertyModified == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (propertyModified.Parent != null)
            {
                return ResultStatus.kOk;
            }
            return ResultStatus.kInvalidData;
        }

        /// <summary>
        /// Builds the label from the localized word for part or element, a space and the index.
        /// Index 2 on a part, for example, gives the part word followed by " 2".
        /// </summary>
        public string getSubcomponentName()
        {
            BrxUiCmnStringResources.instance();
            string strType = (mbIsPart) ?
                BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrPart) :
                BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kElement);
            return string.Format("{0} {1}", strType, mnSubcomponentIndex);
        }

        /// <summary>
        /// Returns the field itself, so whatever a caller adds or removes changes this object's
        /// list.
        /// </summary>
        public BrxElementIdArray ElementIds
        {
            get { return mElementIds; }
        }

        public bool IsPart
        {
            get { return mbIsPart; }
            set { mbIsPart = value; }
        }

        public int SubcomponentIndex
        {
            get { return mnSubcomponentIndex; }
            set { mnSubcomponentIndex = value; }
        }

        /// <summary>
        /// The base fills the common values first, and a failure there stops this method. The
        /// subcomponent name is then written into the FieldElement property of the isolated
        /// foundation group. If that group is missing, the base result is returned unchanged.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            ResultStatus nResult = base.setDataToDialog(context);
            if (nResult != ResultStatus.kOk)
            {
                return nResult;
            }
            using BrxPropertyParameters pGroupParameters = new BrxPropertyParameters();
            // These checks run only after the base call has already used the context.
            if (context == null) return ResultStatus.kInvalidData;
            if (context.Properties == null) return ResultStatus.kInvalidData;
            BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (pResourceManager == null) return ResultStatus.kInvalidData;
            
            BrxProperties.BrxPropertyArray pParts = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiIsolatedFoundation");
            if (pParts == null) 
                return nResult;
            string strType = getSubcomponentName();
            pGroupParameters.setStringValue(strType, false, true, false);
            BrxProperties.BrxPropertyBase pProperty = pParts.get(pResourceManager.getString("FieldElement")) as BrxProperties.BrxPropertyBase;
            // The current row becomes the index of the property's last value, size minus one: with
            // 4 values it is row 3. This happens before setPropertyValue writes the name.
            if (pProperty != null)
                context.Properties.setCurrentRowByIndex(pProperty.Values.size() - 1);
            return BrxProperties.BrxPropertyBase.setPropertyValue(pResourceManager.getString("FieldElement"),
                                                            pParts, pGroupParameters);
        }

        /// <summary>
        /// Accepts only a BrxHighlightContext and returns kInvalidData for anything else. With
        /// element highlighting on, the selected-color and selected-transparency methods call the
        /// base and then also gather related ids into the transparency list. Host-and-parts adds
        /// this object's ids and may return early. Any other method only gathers the related ids.
        /// Isolation in kHighlightSelected mode gathers related ids into the isolate list the same
        /// way, so one call can fill both lists.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext pHighlightContext;

            pHighlightContext = obj as BrxHighlightContext;
            if (pHighlightContext == null)
                return ResultStatus.kInvalidData;

            var pData = BrxBuildingBookManager.instance().CurrentEditedCalculationType?.BuildingData;
            if (pHighlightContext.HighlightElements == true)
            {
                if (pHighlightContext.HighlightMethod == HighlightMethod.kSelectedColor
                    || pHighlightContext.HighlightMethod == HighlightMethod.kSelectedTransparency)
                {
                    base.highlight(obj);
                }
                else
                {
                    if (pHighlightContext.HighlightMethod == HighlightMethod.kHighlightHostAndAssociatedParts)
                    {
                        // Host-and-parts adds every id of this subcomponent to the context first,
                        // whatever happens below.
                        pHighlightContext.ElementIds.add(mElementIds);
                        var pParent = mParentData as BrxQuantityElementBaseData;
                        //#340509 - Highlight isolate from subcomponent hightlights the hosting system and the parts
                        // hightlight isolate is the subcomponent 
                        if (mElementIds.Count == 1 && pParent != null && pParent.ElementId != null &&
                            pParent.ElementId.ElementId.IntegerValue == mElementIds[0].Id.IntegerValue)
                        {
                            var calcType = BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
                            if (calcType != null && calcType.ConsiderExistingParts == false)
                            {
                                using BrxElementIdArray pTempCollector = new BrxElementIdArray();
                                BrxBuildingBookManager.instance().
                                    getAssociatedPartsForIsolate(pParent.ElementId.ElementId, pTempCollector);
                                pHighlightContext.ElementIds.add(pTempCollector);
                            }

                            return ResultStatus.kOk;
                        }
                    }
                }               
                // Reached for every method except host-and-parts, including right after the base
                // call for the two selected methods.
                if (pHighlightContext.HighlightMethod != HighlightMethod.kHighlightHostAndAssociatedParts)
                {
                    // Ids of the elements that should be highlighted temporarily (considering highlight(false)).
                    using BrxElementIdArray pTempIdCollector = new BrxElementIdArray();
                    // Seeding the collector with the current list and removing that list
                    // afterwards means only newly found ids are passed to getElementsForIsolate.
                    pTempIdCollector.copyFrom(pHighlightContext.ElementToSetTransparencyIds);

                    // Convert all elements of this object to sub elements 
                    for (int i = 0; i < mElementIds.Count; i++)
                        BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pTempIdCollector);

                    // And remove the elements that are already temporarily highlighted.
                    pTempIdCollector.remove(pHighlightContext.ElementToSetTransparencyIds);
                    BrxBuildingBookManager.instance().getElementsForIsolate(pTempIdCollector,
                        pHighlightContext.ElementToSetTransparencyIds);
                }
            }
            // Does not depend on the highlight branch above; it runs whenever isolation is on with
            // kHighlightSelected.
            if (pHighlightContext.IsolateElements == true &&
                pHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kHighlightSelected)
            {
                // Ids of the elements that should be highlighted temporarily (considering kHighlightSelected).
                using BrxElementIdArray pTempIdCollector = new BrxElementIdArray();
                // The same seed, collect and remove pattern as above, aimed at the isolate list
                // instead of the transparency list.
                pTempIdCollector.copyFrom(pHighlightContext.ElementToIsolateIds);

                // Convert all elements of this object to sub elements 
                for (int i = 0; i < mElementIds.Count; i++)
                    BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pTempIdCollector);

                // And remove the elements that are already temporarily highlighted.
                pTempIdCollector.remove(pHighlightContext.ElementToIsolateIds);
                BrxBuildingBookManager.instance().getElementsForIsolate(pTempIdCollector,
                    pHighlightContext.ElementToIsolateIds); 
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// String and bool general values are not provided here; these overloads always return
        /// kNotExecutable.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            return ResultStatus.kNotExecutable;
        }
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            return ResultStatus.kNotExecutable;
        }
        /// <summary>
        /// Double values come from the parent quantity data, so a subcomponent reports its
        /// foundation's value for the same index. Without such a parent it returns kNotExecutable.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {

            var pData = mParentData as BrxQuantityElementBaseData;
            if (pData != null)
            {
                return pData.getGeneralFieldValueExt(nIndex, ref dValue);
            }
            return ResultStatus.kNotExecutable;
        }

        /// <summary>
        /// A priority query only sets kSubelementData and returns. Any other call, a null context
        /// included, registers the configuration fields and then the field definitions.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            //Registers a quantity object if the criterion is met.
            if (registerContextData != null &&
                registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                //there is no need to go further, we have only data that is quantity, once registered the register context should contain highest priority record
                //if the priority is lower, this means that already is_registered
                registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
                return;
            }

            // Lists seven subcomponent fields under the international standard, plus the
            // foundation-level ignore field rather than the subcomponent one. The type, size and
            // filtered slots have no entry here.
            var pConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (pConfigurationData != null)
            {                
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Material
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_ElementCount
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Thickness
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Length
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Width
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Volume
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationSubcomponent_Area
                );
                pConfigurationData.addField
                (
                    Jalranix.BrxEnums.BuildingBookStandard.kInternational,
                    Jalranix.BrxEnums.Fields.kBbiIsolatedFoundationIgnore
                );

            }
            // The base overload does the registration with this configuration. registerFields is
            // static and adds the definitions again on every call that gets this far.
            registerData(registerContextData, pConfigurationData);
            //registers all the fields that the quantity data store.
            registerFields();
        }

        /// <summary>
        /// When disposing, the base is disposed first and the element list in finally, so the list
        /// is released even if the base throws. The finalizer path only calls the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mElementIds?.Dispose();
                }
                return;
            }
            base.Dispose(false);
        }

        /// <summary>
        /// The same data type that createNew and createInstance ask the managers for.
        /// </summary>
        public override DataType getDataType()
        {
            return DataType.kBbiIsolatedFoundationSubcomponentData;
        }

        /// <summary>
        /// Handles three process types itself and passes all others to the base. kTestAssociativity
        /// sets FoundData before calling the base and always returns kOk. kAskEntitiesCount reports
        /// 1 without asking the base. kAskDependsOn is answered locally only when IntValue is 5.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            BrxBuildingBookCalculationTypeData pCalcType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
            var pData = pCalcType?.BuildingData;

            if (processType == ProcessType.kTestAssociativity)
            {
                context.FoundData = true;
                base.process(processType, context);
                return ResultStatus.kOk;

            }
            else if (processType == ProcessType.kAskEntitiesCount)
            {
                context.IntValue = 1;
                return ResultStatus.kOk;
            }
            else if (processType == ProcessType.kAskDependsOn)
            {
                if (context.IntValue == 5)
                {
                    // Returns kOk at the first non-null id. An empty list, or one with only null
                    // ids, gives kNotDependent.
                    for (int i = 0; i < mElementIds.Count; i++)
                    {
                        if (mElementIds.getElementIdAt(i) != null)
                            return ResultStatus.kOk;
                    }
                    return ResultStatus.kNotDependent;
                }
                else
                {
                    // calling the base, which will process the parent relations as well
                    return base.process(ProcessType.kAskDependsOn, context);
                }
            }

            return base.process(processType, context);
        }

        /// <summary>
        /// Writes the component count, the number of element ids, so 3 ids show 3, through the
        /// shared utility. Hidden-column properties are added only when the parent quantity data
        /// has a field definition group, and then their result replaces the count result.
        /// </summary>
        public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
        {
            using BrxElementId pEId = new BrxElementId();
            if (context == null) return ResultStatus.kInvalidData;
            int nCountElement = mElementIds.Size;
            ResultStatus nResult =
                BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, null, nCountElement, false, false);
            if (nCountElement > 0)
                pEId.setElement(mElementIds.getElementIdAt(0));
            var pData = mParentData as BrxQuantityElementBaseData;
            var pFieldDefintionGroupData = pData?.FieldDefinitionGroupData;
            if (pFieldDefintionGroupData == null)
                return nResult;

            BrxInvisibleColumnsData pDataInvisibleColumnsData =
                new BrxInvisibleColumnsData(true, false, false, false, false);
            nResult = addInvisiblePropertiesToDialog("FieldGroupBbiIsolatedFoundation",
                context, pDataInvisibleColumnsData);
            return nResult;
        }

        /// <summary>
        /// Takes the cached object registered for this data type and asks it for complete new data.
        /// That call goes through the standard manager in createNew. Returns null when the cache
        /// holds no object of this type or creation fails.
        /// </summary>
        public static BrxIsolatedFoundationSubcomponentData createInstance()
        {
            var pManager = BrxCacheManager.getObject(DataType.kBbiIsolatedFoundationSubcomponentData);
            var pCacheData = pManager as BrxIsolatedFoundationSubcomponentData;
            if (pCacheData == null)
            {
                return null;
            }
            var cache = pCacheData.createNew(NewDataType.kNewCompleteData);
            return cache as BrxIsolatedFoundationSubcomponentData;
        }

        /// <summary>
        /// Registers one field group named FieldGroupBbiSubcomponent and eight field definitions.
        /// Each is tied to an EFields slot through DataIndex and placed in the UI by UiIndex: 1
        /// count, 2 material, 3 area, 4 volume, 5 thickness, 6 width, 7 length, 10 ignore. Returns
        /// kInvalidData when the fields manager is missing. Otherwise it returns the result of
        /// adding the ignore field.
        /// </summary>
        public static ResultStatus registerFields()
        {
            //registers the fields
            var pFieldsManager = BrxFieldsManager.instance();

            // The shared "value not available" text that several fields show when their value is
            // not set.
            var pStrValueNotAvailable = new BrxStringResource();
            if (pStrValueNotAvailable == null)
            {
                return ResultStatus.kInvalidData;
            }
            pStrValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

            if (pFieldsManager == null)
            {
                return ResultStatus.kInvalidData;
            }

            BrxFieldDefinitionGroupData pGroupSession = new BrxFieldDefinitionGroupData();
            pGroupSession.Name.set("FieldGroupBbiSubcomponent", false, Modules.kNone, Culture.kInvalid);
            pGroupSession.Index = 1;
            pGroupSession.TreeLevels = 1;
            // The group is registered under the isolated foundation group and this data type
            // before any field refers to it.
            pFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiIsolatedFoundation, DataType.kBbiIsolatedFoundationSubcomponentData, pGroupSession);

            BrxFieldDefinitionDataInteger pField;		

            // Element count is an integer field shown as a number, and its column cannot be
            // hidden.
            pField = new BrxFieldDefinitionDataInteger();
            pField.Name.set("FieldComponentCount", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pField.UiGroupData = pGroupSession;
            pField.UiIndex = 1;
            pField.DataIndex = (int)EFields.kElementCount;
            pField.UiEditable = true;
            pField.UiProcessNotAvailable = true;
            pField.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kNumber;
            pField.UiShowWhenValueNotSet = pStrValueNotAvailable;
            pField.UIColumnCanBeHidden = false;


            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_ElementCount, pField);

            BrxFieldDefinitionDataDouble fieldVolume = new BrxFieldDefinitionDataDouble();

            // Volume gets a multiply-type calculation for its own field id. The calculation keeps
            // a reference back to this definition through ParentFieldDefinitionData. If none is
            // returned, FieldCalculationData is left null.
            BrxFieldCalculationData pCalcDataNew =
                BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiIsolatedFoundationSubcomponent_Volume, BrxFieldCalculationData.EType.kMultiply);
            
            if (pCalcDataNew != null)
            {
                pCalcDataNew.ParentFieldDefinitionData = fieldVolume;
            }

            fieldVolume.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldVolume.UiGroupData = pGroupSession;
            fieldVolume.UiIndex = 4;
            fieldVolume.DataIndex = (int)EFields.kVolume;
            fieldVolume.UiEditable = true;
            fieldVolume.UiProcessModified = true;
            fieldVolume.UiCanBeOverriden = true;
            fieldVolume.UiProcessCanBeOverriden = true;
            fieldVolume.UiReadOnly = true;
            fieldVolume.UiProcessReadOnly = true;
            fieldVolume.UiUnits = Units.kVolume;
            fieldVolume.FieldCalculationData = pCalcDataNew;
            
            fieldVolume.ComponentCountIndex = 1;
            fieldVolume.UiShowWhenValueNotSet = pStrValueNotAvailable;
            fieldVolume.UiValidationArray.add(pFieldsManager.ValidatorVolume);

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Volume, fieldVolume);

            // Material stores an element id, is shown as a string and is read-only. It is the only
            // definition here without the not-available text.
            BrxFieldDefinitionDataElementId pFieldType = new BrxFieldDefinitionDataElementId();
            pFieldType.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pFieldType.UiGroupData = pGroupSession;
            pFieldType.UiIndex = 2;
            pFieldType.DataIndex = (int)EFields.kMaterial;
            pFieldType.UiEditable = true;
            pFieldType.UiReadOnly = true;
            pFieldType.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Material, pFieldType);

            // Area uses area units and the area validator. Like volume, it is read-only but can be
            // overridden.
            BrxFieldDefinitionDataDouble pFieldArea = new BrxFieldDefinitionDataDouble();
            pFieldArea.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            pFieldArea.UiGroupData = pGroupSession;
            pFieldArea.UiIndex = 3;
            pFieldArea.DataIndex = (int)EFields.kArea;
            pFieldArea.UiEditable = true;
            pFieldArea.UiProcessModified = true;
            pFieldArea.UiCanBeOverriden = true;
            pFieldArea.UiReadOnly = true;
            pFieldArea.UiProcessReadOnly = true;
            pFieldArea.UiUnits = Units.kArea;
            pFieldArea.UiProcessNotAvailable = true;
            pFieldArea.UiValidationArray.add(pFieldsManager.ValidatorArea);
            pFieldArea.UiShowWhenValueNotSet = pStrValueNotAvailable;

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Area, pFieldArea);

            // Thickness is the only field with value filtering turned on. The filter mask is set
            // as written.
            BrxFieldDefinitionDataDouble fieldThickness = new BrxFieldDefinitionDataDouble();
            fieldThickness.Name.set("FieldThickness", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldThickness.UiGroupData = pGroupSession;
            fieldThickness.UiIndex = 5;
            fieldThickness.DataIndex = (int)EFields.kThickness;
            fieldThickness.UiEditable = true;
            fieldThickness.UiProcessNotAvailable = true;
            fieldThickness.UiUnits = Units.kLength;
            fieldThickness.UiFilterValue = true;
            fieldThickness.UiProcessModified = true;
            fieldThickness.UiCanBeOverriden = true;
            fieldThickness.UiReadOnly = true;
            fieldThickness.UiProcessReadOnly = true;
            fieldThickness.UIFilterMask = -2.0;
            fieldThickness.UiShowWhenValueNotSet = pStrValueNotAvailable;
            fieldThickness.UiValidationArray.add(pFieldsManager.ValidatorLength);

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Thickness, fieldThickness);

            // Width and length share the same setup: length units, length validator, read-only and
            // overridable.
            BrxFieldDefinitionDataDouble fieldWidth = new BrxFieldDefinitionDataDouble();

            fieldWidth.Name.set("FieldWidth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldWidth.UiGroupData = pGroupSession;
            fieldWidth.UiIndex = 6;
            fieldWidth.DataIndex = (int)EFields.kWidth;
            fieldWidth.UiEditable = true;
            fieldWidth.UiUnits = Units.kLength;
            fieldWidth.UiProcessModified = true;
            fieldWidth.UiCanBeOverriden = true;
            fieldWidth.UiReadOnly = true;
            fieldWidth.UiProcessReadOnly = true;
            fieldWidth.UiProcessNotAvailable = true;
            fieldWidth.UiValidationArray.add(pFieldsManager.ValidatorLength);
            fieldWidth.UiShowWhenValueNotSet = pStrValueNotAvailable;

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Width, fieldWidth);

            BrxFieldDefinitionDataDouble fieldLength = new BrxFieldDefinitionDataDouble();

            fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldLength.UiGroupData = pGroupSession;
            fieldLength.UiIndex = 7;
            fieldLength.DataIndex = (int)EFields.kLength;
            fieldLength.UiEditable = true;
            fieldLength.UiUnits = Units.kLength;
            fieldLength.UiProcessModified = true;
            fieldLength.UiCanBeOverriden = true;
            fieldLength.UiReadOnly = true;
            fieldLength.UiProcessReadOnly = true;
            fieldLength.UiProcessNotAvailable = true;
            fieldLength.UiValidationArray.add(pFieldsManager.ValidatorLength);
            fieldLength.UiShowWhenValueNotSet = pStrValueNotAvailable;

            pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Length, fieldLength);

            // Ignore is a boolean shown as yes or no, and its column cannot be hidden.
            BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();

            fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            fieldIgnore.UiGroupData = pGroupSession;
            fieldIgnore.UiIndex = 10;
            fieldIgnore.DataIndex = (int)EFields.kIgnore;
            fieldIgnore.UiEditable = true;
            fieldIgnore.UiProcessModified = true;
            // Ignore is the only field that is not read-only. Multi-edit is allowed, and its
            // change is applied through the foundation's components field,
            // kBbiIsolatedFoundationComponents.
            fieldIgnore.UiReadOnly = false;
            fieldIgnore.UiProcessReadOnly = true;
            fieldIgnore.UiProcessModified = true;
            fieldIgnore.UiMultiEdit = true;
            fieldIgnore.UiValidationArray.add(pFieldsManager.ValidatorBool);
            fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
            fieldIgnore.UiApplyToSubDataField = Fields.kBbiIsolatedFoundationComponents;
            fieldIgnore.UIColumnCanBeHidden = false;

            var retVal = pFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationSubcomponent_Ignore, fieldIgnore);

            // The group also keeps the ignore definition as its ignore field. This is set after
            // the definition is added to the manager.
            pGroupSession.IgnoreFieldDefinitionData = fieldIgnore;

            return retVal;
        }
    }
}
