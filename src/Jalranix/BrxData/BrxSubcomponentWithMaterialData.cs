/*
 * A quantity subcomponent that refers to a set of model element ids and a material id and reports
 * through the building-book field framework. registerFields defines a field group with three
 * fields whose data indexes match EFields, and registerData registers them under the international
 * standard. createInstance asks a cached prototype for a complete object, which the active
 * standard manager builds. The field getters pass most requests to the parent quantity element,
 * while highlight and process work on the element ids held here.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
	[Guid("602fd320-b9b0-413f-9d8a-70b8e9250148")]
	public class BrxSubcomponentWithMaterialData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// The values match the DataIndex of the fields defined in registerFields: name 0, quantity
		/// ids 1, material 2; kSize is their count.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kName = 0,
			kQuantityId,
			kMaterialId,
			kSize
		}

		/// <summary>
		/// Readonly and owned by this object: Dispose releases it, and copyFrom refills it instead
		/// of replacing it.
		/// </summary>
		protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
		/// <summary>
		/// Assigned here only by copyFrom.
		/// </summary>
		protected BrxElementId mMaterialId;

		public BrxElementIdArray ElementIds
		{
			get
			{
				return mElementIds;
			}
		}

		public BrxElementId MaterialId
		{
			get
			{
				return mMaterialId;
			}
		}

		/// <summary>
		/// On the managed path the base is disposed first, then the element id array in finally, so
		/// the array is released even if base disposal throws; the finalizer path touches only the
		/// base.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(disposing: true);
				}
				finally
				{
					((IDisposable)mElementIds).Dispose();
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}

		/// <summary>
		/// A new instance is a bare object; any
		/// other request goes through the standard manager so the concrete type matches the active
		/// standard, and yields null if no manager is set or it produces another type.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == NewDataType.kNewInstance)
			{
				return new BrxSubcomponentWithMaterialData();
			}
			BrxIData obj = null;
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxSubcomponentWithMaterialData"));
				return null;
			}
			standardManager.createData(ref obj, DataType.kBbiSubcomponentWithMaterialData);
			BrxSubcomponentWithMaterialData brxSubcomponentWithMaterialData = obj as BrxSubcomponentWithMaterialData;
			if (brxSubcomponentWithMaterialData == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxSubcomponentWithMaterialData"));
				return null;
			}
			return brxSubcomponentWithMaterialData;
		}

		public override object getDataId(int context)
		{
			return mnId;
		}

		public override void copyFrom(object obj, int context)
		{
			// Objects of another type are ignored. Otherwise the ids are appended to the cleared
			// existing array, then the material id and the base fields are copied.
			if (obj is BrxSubcomponentWithMaterialData brxSubcomponentWithMaterialData)
			{
				mElementIds.clear();
				mElementIds.add(brxSubcomponentWithMaterialData.mElementIds);
				mMaterialId = brxSubcomponentWithMaterialData.mMaterialId;
				base.copyFrom(obj, context);
			}
		}

		/// <summary>
		/// Outside context 5, or for an object of another type, the base result stands. In context
		/// 5 two subcomponents count as equal (0) unless a type comparison tells them apart: first
		/// the types of their main elements, then the types of the first entries of ElementIds. A
		/// difference in either returns the base result. A check whose types cannot be resolved is
		/// skipped, so pairs with missing elements also compare as 0.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int num = base.CompareTo(obj, context);
			if (context != 5)
			{
				return num;
			}
			if (!(obj is BrxSubcomponentWithMaterialData brxSubcomponentWithMaterialData))
			{
				return num;
			}
			if (ElementId != null && brxSubcomponentWithMaterialData.ElementId != null)
			{
				Element element = ElementId.getElement();
				Element element2 = brxSubcomponentWithMaterialData.ElementId.getElement();
				if (element != null && element.GetTypeId() != null && element2 != null && element2.GetTypeId() != null)
				{
					Element element3 = BrxElementId.getElement(element.GetTypeId());
					Element element4 = BrxElementId.getElement(element2.GetTypeId());
					if (BrxUtil.compare(element3, element4) != 0)
					{
						return num;
					}
				}
			}
			if (ElementIds != null && ElementIds.Count > 0 && brxSubcomponentWithMaterialData.ElementIds != null && brxSubcomponentWithMaterialData.ElementIds.Count > 0)
			{
				Element element5 = BrxElementId.getElement(ElementIds.getElementIdAt(0));
				Element element6 = BrxElementId.getElement(brxSubcomponentWithMaterialData.ElementIds.getElementIdAt(0));
				if (element5 != null && element5.GetTypeId() != null && element6 != null && element6.GetTypeId() != null)
				{
					Element element7 = BrxElementId.getElement(element5.GetTypeId());
					Element element8 = BrxElementId.getElement(element6.GetTypeId());
					if (BrxUtil.compare(element7, element8) != 0)
					{
						return num;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Adds no properties; it only checks that the context, its Properties and their
		/// DataGridView are present, and returns kOk when all three are.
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
			return (context.Properties.DataGridView != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
		}

		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
			// Any non-zero status from the base handler is passed on unchanged.
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			if (propertyModified == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return (propertyModified.Parent != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
		}

		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			// The base status is discarded; this always reports kOk.
			base.setDataToDialog(context);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns kInvalidInput only when obj is not a BrxHighlightContext; every other path ends
		/// with kOk, even when there is no building data.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
			BrxIntArray array = null;
			if (brxHighlightContext == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxBuildingData brxBuildingData = BrxBuildingBookManager.instance().CurrentEditedCalculationType?.BuildingData;
			if (brxBuildingData != null)
			{
				array = null;
				BrxQuantityElementBaseData element = null;
				// Field 1 is the quantity id list (EFields.kQuantityId). Each id found in the
				// building data has its element highlighted with the same context.
				base.getFieldValue(1, ref array);
				if (array != null)
				{
					for (int j = 0; j < array.Count; j = checked(j + 1))
					{
						if (brxBuildingData.getElementByQuantityID(array[j], ref element) == ResultStatus.kOk && element != null)
						{
							element.highlight(obj);
						}
					}
				}
			}
			if (brxHighlightContext.HighlightElements)
			{
				if (brxHighlightContext.HighlightMethod == HighlightMethod.kElement)
				{
					// In element mode this object's own ids are appended directly to the context.
					brxHighlightContext.ElementIds.add(mElementIds);
				}
				else
				{
					// Otherwise the related elements of each own id are gathered into a scratch
					// array seeded with the current transparency ids. Removing those ids
					// afterwards leaves only newly found ones, which go to getElementsForIsolate
					// together with the transparency list.
					using (BrxElementIdArray brxElementIdArray2 = new BrxElementIdArray())
					{
						brxElementIdArray2.copyFrom(brxHighlightContext.ElementToSetTransparencyIds);
						for (int j = 0; j < mElementIds.Count; j = checked(j + 1))
						{
							BrxUtil.getRelatedElements(mElementIds.getElementAt(j), true, true, brxElementIdArray2);
						}
						brxElementIdArray2.remove(brxHighlightContext.ElementToSetTransparencyIds);
						BrxBuildingBookManager.instance().getElementsForIsolate(brxElementIdArray2, brxHighlightContext.ElementToSetTransparencyIds);
					}
				}
			}
			// Does the same gathering for isolation against ElementToIsolateIds, but only when
			// isolation works on related elements.
			if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kRelatedElements)
			{
				using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
				{
					brxElementIdArray.copyFrom(brxHighlightContext.ElementToIsolateIds);
					for (int j = 0; j < mElementIds.Count; j = checked(j + 1))
					{
						BrxUtil.getRelatedElements(mElementIds.getElementAt(j), true, true, brxElementIdArray);
					}
					brxElementIdArray.remove(brxHighlightContext.ElementToIsolateIds);
					BrxBuildingBookManager.instance().getElementsForIsolate(brxElementIdArray, brxHighlightContext.ElementToIsolateIds);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Only indexes 491, 492 and 493 are forwarded to a parent quantity element; any other
		/// index, or no such parent, gives kInvalidData.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			ResultStatus result = ResultStatus.kInvalidData;
			switch (nIndex)
			{
			case 491:
			case 492:
				if (mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData2)
				{
					return brxQuantityElementBaseData2.getGeneralFieldValueExt(nIndex, ref sValue);
				}
				break;
			case 493:
				if (mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData)
				{
					return brxQuantityElementBaseData.getGeneralFieldValueExt(493, ref sValue);
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Only index 491 is forwarded; every other index, or a missing quantity-element parent,
		/// gives kInvalidData.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			ResultStatus result = ResultStatus.kInvalidData;
			if (nIndex == 491 && mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData)
			{
				return brxQuantityElementBaseData.getGeneralFieldValueExt(491, ref bValue);
			}
			return result;
		}

		/// <summary>
		/// Unlike the string and bool overloads, every index is forwarded; without a
		/// quantity-element parent the result is kInvalidData.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData)
			{
				return brxQuantityElementBaseData.getGeneralFieldValueExt(nIndex, ref dValue);
			}
			return ResultStatus.kInvalidData;
		}

		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A priority query is answered with kSubelementData and returns before any
			// registration.
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
				return;
			}
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (brxQuantityConfigurationData != null)
			{
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiSubcomponentWithMaterialName);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiSubcomponentWithMaterialQuantityId);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiSubcomponentWithMaterialMaterialId);
			}
			// Registration with the three-field configuration comes before registerFields defines
			// the group and its fields.
			registerData(registerContextData, brxQuantityConfigurationData);
			registerFields();
		}

		public override DataType getDataType()
		{
			return DataType.kBbiSubcomponentWithMaterialData;
		}

		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			BrxBuildingData brxBuildingData = BrxBuildingBookManager.instance().CurrentEditedCalculationType?.BuildingData;
			// Only a read-only call with IntValue 5 is handled here: it returns kOk as soon as one
			// element id is non-null, and kEmptyArray when none is or the array is empty.
			// Everything else goes to the base.
			if (processType == ProcessType.kReadOnly)
			{
				if (context.IntValue == 5)
				{
					for (int i = 0; i < mElementIds.Count; i = checked(i + 1))
					{
						if (mElementIds.getElementIdAt(i) != null)
						{
							return ResultStatus.kOk;
						}
					}
					return ResultStatus.kEmptyArray;
				}
				return base.process(processType, context);
			}
			return base.process(processType, context);
		}

		/// <summary>
		/// Shows the element id count as the component count and marks FieldLevel as not available.
		/// When the parent is a quantity element with a field group, the invisible properties of
		/// that group are added and their status is returned; otherwise the status from the
		/// not-available step is returned.
		/// </summary>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			using (BrxElementId brxElementId = new BrxElementId())
			{
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				int size = mElementIds.Size;
				BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, null, size, false, false);
				if (size > 0)
				{
					brxElementId.setElement(mElementIds.getElementIdAt(0));
				}
				ResultStatus resultStatus = BrxBuildingbookUtil.notAvailableSetDataToDialog(context, "FieldLevel", null, false);
				if (!(mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData))
				{
					return resultStatus;
				}
				BrxFieldDefinitionGroupData fieldDefinitionGroupData = brxQuantityElementBaseData.FieldDefinitionGroupData;
				if (fieldDefinitionGroupData == null)
				{
					return resultStatus;
				}
				BrxInvisibleColumnsData visibleColumnsContext = new BrxInvisibleColumnsData(true, false, false, true, false);
				resultStatus = addInvisiblePropertiesToDialog(fieldDefinitionGroupData.Name.StringValue, context, visibleColumnsContext);
				return resultStatus;
			}
		}

		/// <summary>
		/// Returns null when the cache holds no prototype of this type; otherwise returns a
		/// complete object from createNew, which goes through the standard manager.
		/// </summary>
		public static BrxSubcomponentWithMaterialData createInstance()
		{
			if (!(BrxCacheManager.getObject(DataType.kBbiSubcomponentWithMaterialData) is BrxSubcomponentWithMaterialData brxSubcomponentWithMaterialData))
			{
				return null;
			}
			return brxSubcomponentWithMaterialData.createNew(NewDataType.kNewCompleteData) as BrxSubcomponentWithMaterialData;
		}

		/// <summary>
		/// Defines the field group, at index 0 with one tree level, and its three fields. Each
		/// step's status overwrites the one before, so unless the manager is missing, only the
		/// status of the last addFieldDefinition is returned.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus resultStatus = ResultStatus.kOk;
			BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
			if (brxFieldsManager == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxFieldDefinitionGroupData obj = new BrxFieldDefinitionGroupData
			{
				Index = 0,
				TreeLevels = 1
			};
			obj.Name.set("FieldGroupBbiSubcomponentWithMaterial", false, Modules.kNone, Culture.kInvalid);
			resultStatus = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiSubcomponentWithMaterial, DataType.kBbiSubcomponentWithMaterialData, obj);
			// Name field: a hyperlink string at UI index 20 and data index 0. It is editable in
			// the grid yet read-only, and its column cannot be hidden.
			BrxFieldDefinitionDataString brxFieldDefinitionDataString = new BrxFieldDefinitionDataString
			{
				UiFormatType = BrxFieldDefinitionDataString.EFormatType.kHyperlink,
				UiGroupData = obj,
				UiIndex = 20,
				DataIndex = 0,
				UiEditable = true,
				UiReadOnly = true,
				UiProcessReadOnly = true,
				UiProcessModified = false,
				UiMultiEdit = true,
				UIColumnCanBeHidden = false
			};
			brxFieldDefinitionDataString.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiSubcomponentWithMaterialName, brxFieldDefinitionDataString);
			// Quantity id field: a sorted integer array at UI index 21 and data index 1; it shows
			// the StrValueNotAvailable text when unset.
			BrxFieldDefinitionDataIntegerArray brxFieldDefinitionDataIntegerArray = new BrxFieldDefinitionDataIntegerArray
			{
				UiGroupData = obj,
				UiIndex = 21,
				DataIndex = 1,
				UiEditable = true,
				Sorted = true
			};
			brxFieldDefinitionDataIntegerArray.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			BrxStringResource brxStringResource = new BrxStringResource();
			if (brxStringResource == null)
			{
				return ResultStatus.kInvalidInput;
			}
			brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			brxFieldDefinitionDataIntegerArray.UiShowWhenValueNotSet = brxStringResource;
			resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiSubcomponentWithMaterialQuantityId, brxFieldDefinitionDataIntegerArray);
			// Material field: an element id shown as a string at UI index 22 and data index 2,
			// with the same not-available text.
			BrxFieldDefinitionDataElementId brxFieldDefinitionDataElementId = new BrxFieldDefinitionDataElementId
			{
				UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString,
				UiGroupData = obj,
				UiIndex = 22,
				DataIndex = 2,
				UiEditable = true
			};
			brxFieldDefinitionDataElementId.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			BrxStringResource brxStringResource2 = new BrxStringResource();
			if (brxStringResource2 == null)
			{
				return ResultStatus.kInvalidInput;
			}
			brxStringResource2.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			brxFieldDefinitionDataElementId.UiShowWhenValueNotSet = brxStringResource2;
			return brxFieldsManager.addFieldDefinition(Fields.kBbiSubcomponentWithMaterialMaterialId, brxFieldDefinitionDataElementId);
		}
	}
}
