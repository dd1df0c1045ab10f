/*
 * Holds the quantity record for one railing element: its name, area, height, length, ignore flag,
 * quantity ids, host quantity ids and element count, each addressed by an EFields index.
 * registerData hands the framework a field configuration and calls registerFields, which builds
 * the matching column definitions in the "FieldGroupBbiRails" group. The properties grid is filled
 * through createProperties and then setAdditionalDataToDialog, while edits come back through
 * onPropertyModified. Instances come from createInstance, which takes the cached prototype and
 * asks the standard manager for a complete object. highlight and process decide which related
 * elements are shown or isolated and which quantity type the railing reports.
 */
namespace Jalranix.BrxData
{
	using System;

	using Jalranix.BrxDataManagers;
	using Jalranix.BrxEnums;
	using Jalranix.BrxUtils;



	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;

	using Autodesk.Revit.DB;

	[Guid("FCCFC5BE-8532-4B9E-B77C-57E6A6BA1400")]
	public class BrxRailingData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Each value is the data index of one field, and registerFields uses the same values as
		/// DataIndex, so the two must stay in step. kName is 0, kArea 1, kHeight 2 and kLength 3,
		/// which is the range CompareTo walks. kSize counts the real fields, and kNone (-1) lies
		/// outside them.
		/// </summary>
		public enum EFields { kNone = -1, kName, kArea, kHeight, kLength, kIgnore, kQuantityId, kHostQuantityId, kElementCount, kSize }

		public string Function = "";
		/// <summary>
		/// Starts at 1 and is copied across by copyFrom. It matches the kElementCount field that
		/// registerFields sets up.
		/// </summary>
		public int ElementCount = 1;

		public BrxRailingData()
		{
		}

		/// <summary>
		/// This class adds no resources of its own, so it only passes the disposing flag on. The
		/// true path calls the base inside finally, so the base is disposed even if work is added
		/// to the try block later.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}

		/// <summary>
		/// Only context 5 is handled here; every other context returns the base result. With
		/// context 5, two railings compare as equal (0) when their area, height and length all
		/// match, even if the base call said they differ.
		/// </summary>
		public override int CompareTo(object obj, int context) 
		{			
			int baseCompareValue = base.CompareTo(obj, context);

			if (context != 5) 
			{
				return baseCompareValue;
			}

			// When the other object is not a railing, none of the dimensions can be read, so the
			// base result stands.
			BrxRailingData data = obj as BrxRailingData;
			if (data == null) 
			{
				return baseCompareValue;
			}

			// The loop covers indices 1 to 3 (area, height, length) and stops before kIgnore. Take
			// area 12.5 against 12.5 and height 1.1 against 1.0: the second pass finds a mismatch
			// and returns the base result.
			int fieldIndex = (int) EFields.kArea;
			do
			{
				double dValue = 0.0;
				base.getFieldValue(fieldIndex, ref dValue);
				
				double dValueToCompareTo = 0.0;
				data.getFieldValue(fieldIndex, ref dValueToCompareTo);

				// BrxUtilDb.compare is used here instead of ==, so the floating-point values are
				// checked through that helper.
				if (BrxUtilDb.compare(dValue, dValueToCompareTo) != CompareStatus.kEquals)
				{
					return baseCompareValue;
				}

				fieldIndex++;
			}
			while (fieldIndex < ((int) EFields.kIgnore));

			// Reached only after all three dimensions compared as kEquals.
			return 0;
		}

		/// <summary>
		/// kNewInstance gives a bare object built by the constructor. Every other request goes
		/// through the current standard manager, and the result is null if no manager is set or if
		/// it does not return a BrxRailingData.
		/// </summary>
		public override object createNew(NewDataType newDataType) 
		{
			if (newDataType == NewDataType.kNewInstance) 
			{
				return new BrxRailingData();
			} 
			else 
			{
				BrxIData data = null;
				BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;

				if (standardManager == null)
				{
					BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxRailingData"));
					return null;
				}

				standardManager.createData(ref data, DataType.kBbiRailingData);

				BrxRailingData railingData = data as BrxRailingData;
				if (railingData == null)
				{
					BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxRailingData"));
					return null;
				}

				return railingData;
			}
		}

		/// <summary>
		/// Does nothing unless obj is a BrxRailingData. Element id and element type id are copied
		/// before the base copy runs, and ElementCount after it.
		/// </summary>
		public override void copyFrom(object obj, int context) 
		{
			BrxRailingData data = obj as BrxRailingData;
			if (data != null) 
			{
				this.mElementId.setElement(data.mElementId);
				this.mElementTypeId.setElement(data.mElementTypeId);
				base.copyFrom(obj, context);
				this.ElementCount = data.ElementCount;
			}
		}

		/// <summary>
		/// Fails at once if the context, its Properties or the grid view is missing. After that it
		/// builds the context menu, then the base properties, then the level parameter, then the
		/// invisible properties. Any status other than kOk stops the chain and is returned as it
		/// is.
		/// </summary>
		public override BrxEnums.ResultStatus createProperties(BrxPropertiesContext context) 
		{
			if (context == null) 
			{
				return ResultStatus.kFail;
			}

			if (context.Properties == null) 
			{
				return ResultStatus.kFail;
			}

			if (context.Properties.DataGridView == null) 
			{
				return ResultStatus.kFail;
			}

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
			
			BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiRails", 12); 

			return createInvisiblePropertiesToDialog("FieldGroupBbiRails", context);
		}

		/// <summary>
		/// Always returns kOk, whatever status the base call reports.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context) 
		{
			base.setDataToDialog(context);
			
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The base handler runs first, and its failure is passed through. After that, the modified
		/// property must have a parent, a grandparent array with a grid view, and a current value;
		/// if any of these is null the result is kFail.
		/// </summary>
		public override ResultStatus onPropertyModified(BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
			if (resultStatus != ResultStatus.kOk)
			{
				return resultStatus;
			}
			
			if (propertyModified == null) 
			{
				return ResultStatus.kFail;
			}

			if (propertyModified.Parent == null) 
			{
				return ResultStatus.kFail;
			}

			BrxProperties.BrxPropertyArrayArray propertyArrayArray = propertyModified.Parent.Parent;
			if (propertyArrayArray == null) 
			{
				return ResultStatus.kFail;
			}

			if (propertyArrayArray.DataGridView == null) 
			{
				return ResultStatus.kFail;
			}

			if (propertyModified.Value == null) 
			{
				return ResultStatus.kFail;
			}

			if (propertyModified.Value.ValueCurrent == null) 
			{
				return ResultStatus.kFail;
			}

			BrxRailingData data = propertyArrayArray.CurrentData as BrxRailingData;			

			return ResultStatus.kOk;
		}

		/// <summary>
		/// The context must be a BrxHighlightContext. Related elements are collected into one
		/// temporary array per request. The using blocks dispose each array once the manager has
		/// copied the ids into the context's transparency or isolate list.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext context = obj as BrxHighlightContext;
			if (context == null) 
			{
				return ResultStatus.kFail;
			}

			BrxElementIdArray soildElements = null;
			BrxElementIdArray emptyElements = null;
			// The transparency list is filled only when highlighting is on and the method is
			// something other than kOnlySolidElements.
			if (context.HighlightElements) 
			{
				if (context.HighlightMethod != HighlightMethod.kOnlySolidElements)
				{
					using (soildElements = new BrxElementIdArray()) 
					{
						BrxUtil.getRelatedElements(this.mElementId.getElement(), true, true, soildElements);
						BrxBuildingBookManager.instance().getElementsForIsolate(soildElements, context.ElementToSetTransparencyIds);
					}
				}
			}

			// The isolate list is filled only for the kEntryWalls isolate method.
			if (context.IsolateElements) 
			{
				if (context.HighlightIsolateMethod == HighlightIsolateMethod.kEntryWalls) 
				{
					using (emptyElements = new BrxElementIdArray()) 
					{
						BrxUtil.getRelatedElements(this.mElementId.getElement(), true, true, emptyElements);
						BrxBuildingBookManager.instance().getElementsForIsolate(emptyElements, context.ElementToIsolateIds);
					}
				}	
			}

			// For kOnlySolidVoids the context is set to kNoElements just for the base call, then
			// put back. Highlighting is therefore left to the lists built above, and later callers
			// still see the method they set.
			HighlightMethod previousHighlightMethod = context.HighlightMethod;
			if (previousHighlightMethod == HighlightMethod.kOnlySolidVoids)
			{
				context.HighlightMethod = HighlightMethod.kNoElements;
			}

			base.highlight(obj);

			if (previousHighlightMethod == HighlightMethod.kOnlySolidVoids)
			{
				context.HighlightMethod = HighlightMethod.kOnlySolidVoids;
			}

			// Returns kOk whatever status base.highlight reports.
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A priority query only gets kElementData back, and no fields are registered. Any other
		/// call adds the eight railing fields for the international standard, registers them, and
		/// then builds the field definitions.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData) 
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority) 
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
				return;
			}

			Jalranix.CyvivikData.CyvivikQuantityConfigurationData dataConfiguration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (dataConfiguration != null) 
			{
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_Name);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_Area);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_Height);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_HostQuantityId);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_Ignore);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_Length);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_QuantityId);
				dataConfiguration.addField(BuildingBookStandard.kInternational, Fields.kBbiRailing_ElementCount);
			}

			registerData(registerContextData, dataConfiguration);
			registerFields();
		}

		public override ResultStatus process(ProcessType processType, BrxProcessContextData context) 
		{
			// Of the highlight methods, only kOnlySolidElements and kOnlySolidVoids are offered
			// for railings. The list is returned through context.ExtraData.
			if (processType == ProcessType.kUiGetSupportedHighlightMethods)
			{
				BrxIntArray highlightMethods = new BrxIntArray();
				highlightMethods.Add((int) HighlightMethod.kOnlySolidElements);
				highlightMethods.Add((int) HighlightMethod.kOnlySolidVoids);

				context.ExtraData = highlightMethods;

				return ResultStatus.kOk;
			}
			else if (processType == ProcessType.kGetQuantityType)
			{
				if (BrxUtil.isElementInPlaceVoid(this.ElementId.getElement()))
				{
					context.IntValue = (int) Quantities.EQuantities.kInPlaceVoids;
				}
				else
				{
					context.IntValue = (int) Quantities.EQuantities.kInPlaceWalls;
				}

				return ResultStatus.kOk;
			}

			return base.process(processType, context);
		}

		public override DataType getDataType() 
		{
			return DataType.kBbiRailingData;
		}

		/// <summary>
		/// The general ignore index is mapped to this class's kIgnore field. Any other index
		/// returns kNotImplementedYet.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue) 
		{
			if (nIndex == (int) GeneralFields.kIgnore) 
			{
				return getFieldValueExt((int) EFields.kIgnore, ref bValue);
			}

			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Railings provide no quantity data array, so this overload always returns
		/// kNotImplementedYet.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr) 
		{
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// The general quantity id indices are mapped to this class's integer array fields. Any
		/// other index returns kNotImplementedYet.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray) 
		{
			if (nIndex == (int) GeneralFields.kQuantityId) 
			{
				return getFieldValueExt((int) EFields.kQuantityId, ref intArray);
			} 
			else if (nIndex == (int) GeneralFields.kHostQuantityId) 
			{
				return getFieldValueExt((int) EFields.kHostQuantityId, ref intArray);
			}

			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Only the general area index is served, and it is read from kArea.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue) 
		{
			if (nIndex == (int) GeneralFields.kArea) 
			{
				return getFieldValueExt((int) EFields.kArea, ref dValue);
			}

			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Returns kFail if the old data is not a railing. When the element type ids differ, the
		/// base update is skipped but kOk is still returned. The base update's own status is
		/// ignored.
		/// </summary>
		public override BrxEnums.ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context) 
		{
			BrxRailingData railingData = oldData as BrxRailingData;
			if (railingData == null)
			{
				return ResultStatus.kFail;
			}

			if (this.mElementTypeId.CompareTo(railingData.mElementTypeId) != 0)
			{
				// keep old data
				return ResultStatus.kOk;
			}

			base.update(oldData, context);
	
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Writes the level parameter into the "FieldGroupBbiRails" group for this element, then
		/// adds that group's invisible properties.
		/// </summary>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context) 
		{
			if (context == null) 
			{
				return ResultStatus.kFail;
			}
        
			BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiRails", this.mElementId.getElement(), true);
			
			return addInvisiblePropertiesToDialog("FieldGroupBbiRails", context);
		}

		/// <summary>
		/// A family name from the base is kept if it has any text that is not whitespace. Otherwise
		/// the "FamilyRailings" resource string is used, or an empty string if there is no resource
		/// manager for the module.
		/// </summary>
		public override string getFamily() 
		{
			string family = base.getFamily();
			if (String.IsNullOrWhiteSpace(family) == false) 
			{
				return family;
			}

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (resourceManager == null)
			{
				return "";
			}

			return resourceManager.getString("FamilyRailings");
		}

		/// <summary>
		/// The cached object works only as a prototype. kNewCompleteData sends createNew down the
		/// standard-manager path, so the result is null when there is no cached object or when that
		/// path fails.
		/// </summary>
		public static BrxRailingData createInstance() 
		{
			BrxRailingData data = BrxCacheManager.getObject(DataType.kBbiRailingData) as BrxRailingData;
			if (data == null) 
			{
				return null;
			}

			return data.createNew(NewDataType.kNewCompleteData) as BrxRailingData;
		}

		/// <summary>
		/// Builds one field group and then a definition for each field. UiIndex orders the columns:
		/// name 2, element count 3, area 7, height 8, length 10, quantity id 11, ignore 13, host
		/// quantity id 14. DataIndex points each definition at its EFields value.
		/// </summary>
		public static ResultStatus registerFields() 
		{
			BrxFieldsManager fieldsManager = BrxFieldsManager.instance();

			BrxFieldDefinitionGroupData fieldGroupDefinition = new BrxFieldDefinitionGroupData();
			{
				fieldGroupDefinition.Name.set("FieldGroupBbiRails", false, Modules.kNone, Culture.kInvalid);
			}
			fieldGroupDefinition.Index = 0;
			fieldGroupDefinition.TreeLevels = 0;

			fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiRail, DataType.kBbiRailingData, fieldGroupDefinition);
			        
			// This "value not available" resource is shared by the area, height and length fields.
			// The two id fields each build their own copy further down.
			BrxStringResource strResourceValueNotAvailable = new BrxStringResource();
			strResourceValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			
			BrxFieldDefinitionDataString fieldElement = new BrxFieldDefinitionDataString();
			fieldElement.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldElement.UiGroupData = fieldGroupDefinition;
			fieldElement.UiIndex = 2;
			fieldElement.DataIndex = (int) EFields.kName;
			fieldElement.UiEditable = true;
			fieldElement.UiProcessModified = false;
			fieldElement.UiReadOnly = false;
			fieldElement.UiProcessReadOnly = true;
			fieldElement.UiMultiEdit = true;
			fieldElement.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
			fieldElement.UIColumnCanBeHidden = false;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_Name, fieldElement);

			// Area, height and length are read-only in the grid, but they can be overridden and
			// are checked by the area or length validators.
			BrxFieldDefinitionDataDouble fieldArea = new BrxFieldDefinitionDataDouble();
			fieldArea.Name.set("FieldVerticalArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldArea.UiGroupData = fieldGroupDefinition;
			fieldArea.UiIndex = 7;
			fieldArea.DataIndex = (int) EFields.kArea;
			fieldArea.UiEditable = true;
			fieldArea.UiProcessModified = true;
			fieldArea.UiCanBeOverriden = true;
			fieldArea.UiProcessCanBeOverriden = true;
			fieldArea.UiReadOnly = true;			
			fieldArea.UiProcessReadOnly = true;
			fieldArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
			fieldArea.UiProcessNotAvailable = true;
			fieldArea.UiValidationArray.add(fieldsManager.ValidatorArea);			
			fieldArea.UiShowWhenValueNotSet = strResourceValueNotAvailable;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_Area, fieldArea);

			BrxFieldDefinitionDataDouble fieldHeight = new BrxFieldDefinitionDataDouble();
			fieldHeight.Name.set("FieldHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldHeight.UiGroupData = fieldGroupDefinition;
			fieldHeight.UiIndex = 8;
			fieldHeight.DataIndex = (int) EFields.kHeight;
			fieldHeight.UiEditable = true;
			fieldHeight.UiProcessModified = true;
			fieldHeight.UiCanBeOverriden = true;
			fieldHeight.UiProcessCanBeOverriden = true;
			fieldHeight.UiReadOnly = true;
			fieldHeight.UiProcessReadOnly = true;
			fieldHeight.UiUnits = Jalranix.BrxEnums.Units.kLength;
			fieldHeight.UiProcessNotAvailable = true;
			fieldHeight.UiValidationArray.add(fieldsManager.ValidatorLength);
			fieldHeight.UiShowWhenValueNotSet = strResourceValueNotAvailable;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_Height, fieldHeight);
			
			BrxFieldDefinitionDataDouble fieldLength = new BrxFieldDefinitionDataDouble();
			fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldLength.UiGroupData = fieldGroupDefinition;
			fieldLength.UiIndex = 10;
			fieldLength.DataIndex = (int) EFields.kLength;
			fieldLength.UiEditable = true;
			fieldLength.UiUnits = Jalranix.BrxEnums.Units.kLength;
			fieldLength.UiProcessModified = true;
			fieldLength.UiCanBeOverriden = true;
			fieldLength.UiProcessCanBeOverriden = true;
			fieldLength.UiReadOnly = true;
			fieldLength.UiProcessReadOnly = true;
			fieldLength.UiProcessNotAvailable = true;
			fieldLength.UiValidationArray.add(fieldsManager.ValidatorLength);
			fieldLength.UiShowWhenValueNotSet = strResourceValueNotAvailable;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_Length, fieldLength);
            
			BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
			fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldIgnore.UiGroupData = fieldGroupDefinition;
			fieldIgnore.UiIndex = 13;
			fieldIgnore.DataIndex = (int) EFields.kIgnore;
			fieldIgnore.UiEditable = true;
			fieldIgnore.UiProcessModified = true;
			fieldIgnore.UiReadOnly = false;
			fieldIgnore.UiProcessReadOnly = true;
			fieldIgnore.UiProcessModified = true;
			fieldIgnore.UiMultiEdit = true;
			fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
			fieldIgnore.UIColumnCanBeHidden = false;
			fieldIgnore.UiValidationArray.add(fieldsManager.ValidatorBool);
			
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_Ignore, fieldIgnore);

			// The ignore definition is attached to the group, so the group can tell which field
			// marks rows to ignore.
			fieldGroupDefinition.IgnoreFieldDefinitionData = fieldIgnore;

			BrxFieldDefinitionDataIntegerArray fieldQuantityId = new BrxFieldDefinitionDataIntegerArray();
			fieldQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldQuantityId.UiGroupData = fieldGroupDefinition;
			fieldQuantityId.UiIndex = 11;
			fieldQuantityId.DataIndex = (int) EFields.kQuantityId;
			fieldQuantityId.UiEditable = true;
			fieldQuantityId.Sorted = true;
			BrxStringResource strResourceValueNotAvailableQIDs = new BrxStringResource();
			strResourceValueNotAvailableQIDs.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldQuantityId.UiShowWhenValueNotSet = strResourceValueNotAvailableQIDs;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_QuantityId, fieldQuantityId);
			            
			BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
			fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldHostQuantityId.UiGroupData = fieldGroupDefinition;
			fieldHostQuantityId.UiIndex = 14;
			fieldHostQuantityId.DataIndex = (int) EFields.kHostQuantityId;
			fieldHostQuantityId.UiEditable = true;
			fieldHostQuantityId.Sorted = true;
			BrxStringResource strResourceValueNotAvailableHQIDs = new BrxStringResource();
			strResourceValueNotAvailableHQIDs.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldHostQuantityId.UiShowWhenValueNotSet = strResourceValueNotAvailableHQIDs;
			fieldsManager.addFieldDefinition(Fields.kBbiRailing_HostQuantityId, fieldHostQuantityId);

			BrxFieldDefinitionDataInteger fieldElementCount = new BrxFieldDefinitionDataInteger();
			fieldElementCount.Name.set("FieldElementCount", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			fieldElementCount.UiGroupData = fieldGroupDefinition;
			fieldElementCount.UiIndex = 3;
			fieldElementCount.DataIndex = (int) EFields.kElementCount;
			fieldElementCount.UiEditable = true;
			fieldElementCount.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kNumber;
			// Only the status of this last addFieldDefinition call is returned; the earlier calls'
			// results are discarded.
			ResultStatus result = fieldsManager.addFieldDefinition(Fields.kBbiRailing_ElementCount, fieldElementCount);
			// The element count definition is set as the group's child data type field.
			fieldGroupDefinition.ChildDataTypeFieldDefinitionData = fieldElementCount;

			return result;
		}

		/// <summary>
		/// Takes the first element of the subcomponent and writes its formatted family and type
		/// name into the kName field. If the subcomponent, the element or the formatted label is
		/// null, nothing is changed.
		/// </summary>
		public static void setSubcomponentProperName(BrxSubcomponentData subcomponentData) 
		{
			string displayLabel = null;

			if (subcomponentData != null) 
			{
				Element element = subcomponentData.ElementIds.getElementAt(0);
				if (element != null) 
				{
					displayLabel = null;
					BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(element, ref displayLabel);
					if (displayLabel != null) 
					{
						subcomponentData.setFieldValue((int) BrxRailingData.EFields.kName, displayLabel);
					}
				}
			}
		}
	}

}
