/*
 * Builds and describes quantity entries for the subcomponents of a stair or ramp host. The two
 * static createQuantitiesForSlabComponentData overloads group the component ids through a material
 * retriever and create one instance for each group via createInstance. They fill the instance's
 * name, id, material and quantity ids, and add up area and volume element by element through
 * fillSubcomponentMaterialAndHighlightData, then sort the finished array. registerData and
 * registerFields declare the fields the properties grid shows. The remaining overrides answer
 * base-class requests (compare, copy, id, highlight, filter, dialog) from the shared mElementIds
 * list, which Dispose releases after the base.
 */
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalranix.BrxData
{
	/// <summary>
	/// Each instance covers a group of sub-elements kept in mElementIds, with mElementId and the
	/// inherited field slots describing the group as a whole.
	/// </summary>
	[System.Runtime.InteropServices.Guid("5A734AD7-E081-41A7-9C96-762393E4DF9F")]
	public class BrxStairSubcomponentData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// These values are the data indices passed to getFieldValueExt and setFieldValue and used
		/// as DataIndex in registerFields. kNone is -1, so kVolume is 0 through kSize at 6;
		/// reordering them changes which stored slot each field reads.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kVolume,
			kName,
			kQuantityId,
			kMaterial,
			kArea,
			kComponentCount,
			kSize,
		}

		private void disposeManagedResources()
		{
		}

		/// <summary>
		/// The nested finally blocks make base.Dispose run even if disposeManagedResources throws,
		/// and make mElementIds.Dispose run even if the base throws. On the non-disposing path only
		/// the base runs and the managed array is left alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					disposeManagedResources();
				}
				finally
				{
					try
					{
						base.Dispose(disposing);
					}
					finally
					{
						mElementIds.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Multiplies the element count in getComponentCount and setAdditionalDataToDialog. The
		/// factories set it from their componentCountMultiplyFactor argument, and copyFrom carries
		/// it over.
		/// </summary>
		public int ComponentMultiplyFactor = 1;

		/// <summary>
		/// In context 5 two subcomponents count as equal (return 0) when volume, area and material
		/// all match, even if the base comparison reported a difference. Any mismatch, or an obj of
		/// another type, returns the base result. Example: volumes 1.0 and 1.0 but areas 2.0 and
		/// 3.0 returns nRetVal.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int nRetVal = base.CompareTo(obj, context);

			if (context == 5)
			{
				BrxStairSubcomponentData data = obj as BrxStairSubcomponentData;
				if (data != null)
				{
					double myValue = 0;
					getFieldValueExt((int)EFields.kVolume, ref myValue);
					double hisValue = 0;
					data.getFieldValueExt((int)EFields.kVolume, ref hisValue);
					// The first field that differs ends the check, so area is not read when volume
					// already differs.
					if (BrxUtilDb.compare(myValue, hisValue) != CompareStatus.kEquals)
						return nRetVal;

					double myAreaValue = 0;
					getFieldValueExt((int)EFields.kArea, ref myAreaValue);
					double hisAreaValue = 0;
					data.getFieldValueExt((int)EFields.kArea, ref hisAreaValue);
					if (BrxUtilDb.compare(myAreaValue, hisAreaValue) != CompareStatus.kEquals)
						return nRetVal;

					ElementId myMaterialId = null;
					getFieldValueExt((int)EFields.kMaterial, ref myMaterialId);
					ElementId hisMaterialId = null;
					data.getFieldValueExt((int)EFields.kMaterial, ref hisMaterialId);
					// The material check is skipped when either id is null, so a side with no
					// material does not block equality. Otherwise the two material elements are
					// fetched from the current context's document and compared as elements, not by
					// id.
					if (myMaterialId != null && hisMaterialId != null &&
						BrxUtil.compare(BrxContext.currentContext().document().GetElement(myMaterialId), BrxContext.currentContext().document().GetElement(hisMaterialId)) != CompareStatus.kEquals)
						return nRetVal;

					return 0;
				}
			}

			return nRetVal;
		}

		/// <summary>
		/// kNewInstance returns a bare object. Any other request goes through the standard
		/// manager's createData for this data type. A debug message and null are returned if no
		/// manager is set or if the created data is not this class.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == NewDataType.kNewInstance)
				return new BrxStairSubcomponentData();

			BrxIData pData = null;
			BrxIStandardManager pStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (pStandardManager == null)
			{
				BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxStairSubcomponentData"));
				return null;
			}

			pStandardManager.createData(ref pData, DataType.kBbiStairSubcomponentData);
			BrxStairSubcomponentData pSubcomponentData = pData as BrxStairSubcomponentData;
			if (pSubcomponentData == null)
			{
				BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxStairSubcomponentData"));
				return null;
			}

			return pSubcomponentData;
		}

		/// <summary>
		/// An obj of any other type is ignored entirely, and the base copy is not called either.
		/// The element id list is cleared before adding, so the result replaces the old ids instead
		/// of merging with them.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			BrxStairSubcomponentData data = obj as BrxStairSubcomponentData;
			if (data != null)
			{
				mElementIds.clear();
				mElementIds.add(data.mElementIds);

				base.copyFrom(obj, context);
				ComponentMultiplyFactor = data.ComponentMultiplyFactor;

				mnComponentIndex = data.mnComponentIndex;
			}
		}

		/// <summary>
		/// Context 2 returns a new BrxElementId wrapping the first sub-element id, or the inherited
		/// mElementId when the list is empty. Every other context returns the numeric mnId.
		/// </summary>
		public override object getDataId(int context)
		{
			if (context == 2)
			{
				if (mElementIds.Size > 0)
					return new BrxElementId(mElementIds.getElementIdAt(0));

				return mElementId;
			}

			return mnId;
		}

		/// <summary>
		/// Fails only when the context, its properties or their grid is missing. After the base
		/// call it returns kOk no matter what the base reported.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null || context.Properties == null || context.Properties.DataGridView == null)
				return ResultStatus.kFail;

			base.createProperties(context);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// The base status is dropped; this always reports kOk.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			base.setDataToDialog(context);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Face-count highlighting is handed wholly to the base. With the element method, the
		/// sub-element ids are added to the context and the base call is skipped. Otherwise the
		/// transparency and isolation sets are extended with related elements, and the base still
		/// runs at the end.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext pContext = obj as BrxHighlightContext;
			if (pContext == null)
				return ResultStatus.kFail;

			bool bCallBaseHighlight = true;
			if (pContext.CountFacesForHighlightEnabled)
				return base.highlight(obj);
			if (pContext.HighlightElements)
			{
				if (pContext.HighlightMethod == HighlightMethod.kElement)
				{
					bCallBaseHighlight = false;
					pContext.ElementIds.add(mElementIds);
				}

				if (pContext.HighlightMethod != HighlightMethod.kElement)
				{
					// The list starts as a copy of the context's transparency ids, so removing
					// those ids after the related-element lookup leaves only the ones the lookup
					// newly added for the sub-elements.
					using (BrxElementIdArray pElementChildrenIds = new BrxElementIdArray())
					{
						pElementChildrenIds.copyFrom(pContext.ElementToSetTransparencyIds);
						for (int i = 0; i < mElementIds.Count; i++)
							BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pElementChildrenIds);

						pElementChildrenIds.remove(pContext.ElementToSetTransparencyIds);
						BrxBuildingBookManager.instance().getElementsForIsolate(pElementChildrenIds, pContext.ElementToSetTransparencyIds);
					}
				}
			}
			if (pContext.IsolateElements)
			{
				if (pContext.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateElement)
				{
					// Same pattern as the transparency branch, applied to the isolation id list
					// when isolate-element mode is on.
					using (BrxElementIdArray pElementChildrenIds = new BrxElementIdArray())
					{
						pElementChildrenIds.copyFrom(pContext.ElementToIsolateIds);
						for (int i = 0; i < mElementIds.Count; i++)
							BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pElementChildrenIds);

						pElementChildrenIds.remove(pContext.ElementToIsolateIds);
						BrxBuildingBookManager.instance().getElementsForIsolate(pElementChildrenIds, pContext.ElementToIsolateIds);
					}
				}
			}
			if (bCallBaseHighlight)
				return base.highlight(obj);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// General index 475 maps to the quantity-id field. Any other index returns kNotExecutable
		/// so the caller can try elsewhere.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray	intArray)
		{
			if (nIndex == 475)
				return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
			return ResultStatus.kNotExecutable;
		}
		/// <summary>
		/// General index 476 reads the area field and 480 reads the volume field. Other indices are
		/// not handled here.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == 476)
				return base.getFieldValueExt((int)EFields.kArea, ref dValue);
			else if (nIndex == 480)
				return base.getFieldValueExt((int)EFields.kVolume, ref dValue);

			return ResultStatus.kNotExecutable;
		}

		/// <summary>
		/// A priority query only sets the subelement priority. Any other call, including a null
		/// context, builds a configuration of five international fields (name, quantity id, volume,
		/// material, area), registers with it, and then registers the field definitions.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
			}
			else
			{
				Jalranix.CyvivikData.CyvivikQuantityConfigurationData pQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
				if (pQuantityConfigurationData != null)
				{
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStairSubcomponent_Name);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStairSubcomponent_QuantityId);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStairSubcomponent_Volume);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStairSubcomponent_Material);
					pQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiStairSubcomponent_Area);
				}

				registerData(registerContextData, pQuantityConfigurationData);
				registerFields();
			}
		}

		public override DataType getDataType()
		{
			return DataType.kBbiStairSubcomponentData;
		}

		/// <summary>
		/// Each branch returns or falls through to kOk. Only unlisted process types, and filter
		/// tests with other values, are delegated to the base.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			if (processType == ProcessType.kFilterTest)
			{
				// Filter value 5 keeps the entry if any sub-element id is non-null. An empty list
				// is filtered out.
				if (context.IntValue == 5)
				{
					for (int i = 0; i < mElementIds.Count; ++i)
					{
						if (mElementIds.getElementIdAt(i) != null)
							return ResultStatus.kOk;
					}

					return ResultStatus.kFilterOut;
				}

				return base.process(ProcessType.kFilterTest, context);
			}
			else if (processType == ProcessType.kQuantitiesDataId)
			{
				// FoundData is set before the base call, and the base's status is ignored.
				context.FoundData = true;
				base.process(ProcessType.kQuantitiesDataId, context);
			}
			else if (processType == ProcessType.kContextIsRail)
			{
				// The entry's own element is tried first, and then the first sub-element. IntValue
				// becomes 1 for a rail and 0 otherwise, including when no element is found.
				Element pElement = mElementId.getElement();
				if (pElement == null)
				{
					if (mElementIds.Count > 0)
						pElement = mElementIds.getElementAt(0);
				}

				context.IntValue = (pElement != null && BrxUtil.isElementRail(pElement)) ? 1 : 0;
			}
			else
			{
				return base.process(processType, context);
			}

			return ResultStatus.kOk;
		}

		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			using (BrxElementId pElementId = new BrxElementId())
			{
				// Example: 3 sub-element ids with a multiplier of 2 show a component count of 6.
				int iNoOfObjects = mElementIds.Size * this.ComponentMultiplyFactor;
				if (context == null)
					return ResultStatus.kFail;

				BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, null, iNoOfObjects, false, false);
				if (iNoOfObjects > 0)
					pElementId.setElement(mElementIds.getElementIdAt(0));
				// Level and top level are always shown as not available for subcomponents. The
				// status of the second call is returned when no parent field group exists.
				BrxBuildingbookUtil.notAvailableSetDataToDialog(context, "FieldLevel", null, false);
				ResultStatus nResult = BrxBuildingbookUtil.notAvailableSetDataToDialog(context, "FieldMultistoryTopLevel", null, false);

				// Invisible columns are added under the parent's field-group name, so an entry
				// without a quantity parent or group stops after the not-available fields.
				BrxQuantityElementBaseData pQuantityElementData = mParentData as BrxQuantityElementBaseData;
				BrxFieldDefinitionGroupData pFieldGroupData = null;
				if (pQuantityElementData != null)
					pFieldGroupData = pQuantityElementData.FieldDefinitionGroupData;

				if (pFieldGroupData == null)
					return nResult;

				BrxInvisibleColumnsData pInviseFields;
				pInviseFields = new BrxInvisibleColumnsData(true, false, false, true, false);
				return addInvisiblePropertiesToDialog(pFieldGroupData.Name.StringValue, context, pInviseFields);
			}
		}

		/// <summary>
		/// Asks the cached prototype for this data type for complete data, which goes through
		/// createNew's standard-manager path. Returns null if nothing is cached or creation fails.
		/// </summary>
		new public static BrxStairSubcomponentData createInstance()
		{
			BrxStairSubcomponentData pData = BrxCacheManager.getObject(DataType.kBbiStairSubcomponentData) as BrxStairSubcomponentData;

			if (pData == null)
				return null;

			return pData.createNew(NewDataType.kNewCompleteData) as BrxStairSubcomponentData;
		}

		/// <summary>
		/// Declares the subcomponent field group and its five field definitions. UiIndex sets the
		/// column order: name 2, material 4, area 5, volume 6, quantity id 14. Only the area
		/// definition's add result is returned; earlier add results are not checked.
		/// </summary>
		new public static ResultStatus registerFields()
		{
			BrxFieldsManager pManager = BrxFieldsManager.instance();
			if (pManager == null)
				return ResultStatus.kFail;

			BrxFieldDefinitionGroupData pFieldGroup = new BrxFieldDefinitionGroupData();
			pFieldGroup.Name.set("FieldGroupBbiSubcomponent", false, Modules.kNone, Culture.kInvalid);
			pFieldGroup.Index = 1;
			pFieldGroup.TreeLevels = 1;
			// The group is registered against the stair data type (kBbiStairData), not the
			// subcomponent data type.
			pManager.addFieldDefinitionGroup(FieldGroups.kBbiSubcomponent, DataType.kBbiStairData, pFieldGroup);

			// This not-available text is shared by the volume definition; the quantity-id block
			// builds its own.
			BrxStringResource pStrValueNotAvailable = new BrxStringResource();
			if (pStrValueNotAvailable == null)
				return ResultStatus.kFail;
			pStrValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

			{
				BrxFieldDefinitionDataString pFieldDefinitionData = new BrxFieldDefinitionDataString();
				pFieldDefinitionData.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiGroupData = pFieldGroup;
				pFieldDefinitionData.UiIndex = 2;
				pFieldDefinitionData.DataIndex = (int)EFields.kName;
				pFieldDefinitionData.UiEditable = true;
				pFieldDefinitionData.UiReadOnly = false;
				pFieldDefinitionData.UiProcessReadOnly = true;
				pFieldDefinitionData.UiProcessModified = false;
				pFieldDefinitionData.UiMultiEdit = true;
				pFieldDefinitionData.UIColumnCanBeHidden = false;
				pFieldDefinitionData.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kNone;
				pManager.addFieldDefinition(Fields.kBbiStairSubcomponent_Name, pFieldDefinitionData);
			}

			{
				// The quantity-id list is sorted and shows the not-available text when no id is
				// set.
				BrxFieldDefinitionDataIntegerArray pFieldDefinitionData = new BrxFieldDefinitionDataIntegerArray();
				pFieldDefinitionData.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiGroupData = pFieldGroup;
				pFieldDefinitionData.UiIndex = 14;
				pFieldDefinitionData.DataIndex = (int)EFields.kQuantityId;
				pFieldDefinitionData.UiEditable = true;
				pFieldDefinitionData.Sorted = true;
				BrxStringResource pStrValueInvalid = new BrxStringResource();
				if (pStrValueInvalid == null)
					return ResultStatus.kFail;
				pStrValueInvalid.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiShowWhenValueNotSet = pStrValueInvalid;
				pManager.addFieldDefinition(Fields.kBbiStairSubcomponent_QuantityId, pFieldDefinitionData);
			}

			{
				// Volume is read-only in the grid but can be overridden, is validated by the
				// manager's volume validator, and shows not-available when unset.
				BrxFieldDefinitionDataDouble pFieldDefinitionData = new BrxFieldDefinitionDataDouble();
				pFieldDefinitionData.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiGroupData = pFieldGroup;
				pFieldDefinitionData.UiIndex = 6;
				pFieldDefinitionData.DataIndex = (int)EFields.kVolume;
				pFieldDefinitionData.UiEditable = true;
				pFieldDefinitionData.UiProcessModified = true;
				pFieldDefinitionData.UiCanBeOverriden = true;
				pFieldDefinitionData.UiReadOnly = true;
				pFieldDefinitionData.UiReadOnly = true;
				pFieldDefinitionData.UiProcessReadOnly = true;
				pFieldDefinitionData.UiProcessNotAvailable = true;
				pFieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kVolume;
				pFieldDefinitionData.UiValidationArray.add(pManager.ValidatorVolume);
				pFieldDefinitionData.UiShowWhenValueNotSet = pStrValueNotAvailable;
				pManager.addFieldDefinition(Fields.kBbiStairSubcomponent_Volume, pFieldDefinitionData);
			}

			{
				// Material shows the none text when unset and is formatted as a string.
				BrxStringResource pStrValueNone = new BrxStringResource();
				pStrValueNone.set("Str_None_String", true, Modules.kBuildingBookInternational, Culture.kInvalid);

				BrxFieldDefinitionDataElementId pFieldDefinitionData = new BrxFieldDefinitionDataElementId();
				pFieldDefinitionData.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiGroupData = pFieldGroup;
				pFieldDefinitionData.UiIndex = 4;
				pFieldDefinitionData.DataIndex = (int)EFields.kMaterial;
				pFieldDefinitionData.UiEditable = true;
				pFieldDefinitionData.UiReadOnly = true;
				pFieldDefinitionData.UiProcessNotAvailable = true;
				pFieldDefinitionData.UiShowWhenValueNotSet = pStrValueNone;
				pFieldDefinitionData.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;
				pManager.addFieldDefinition(Fields.kBbiStairSubcomponent_Material, pFieldDefinitionData);
			}

			{
				// Area mirrors volume, except that no text is set for an unset value.
				BrxFieldDefinitionDataDouble pFieldDefinitionData = new BrxFieldDefinitionDataDouble();
				pFieldDefinitionData.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionData.UiGroupData = pFieldGroup;
				pFieldDefinitionData.UiIndex = 5;
				pFieldDefinitionData.DataIndex = (int)EFields.kArea;
				pFieldDefinitionData.UiEditable = true;
				pFieldDefinitionData.UiProcessModified = true;
				pFieldDefinitionData.UiCanBeOverriden = true;
				pFieldDefinitionData.UiReadOnly = true;
				pFieldDefinitionData.UiProcessReadOnly = true;
				pFieldDefinitionData.UiUnits = Jalranix.BrxEnums.Units.kArea;
				pFieldDefinitionData.UiProcessNotAvailable = true;
				pFieldDefinitionData.UiValidationArray.add(pManager.ValidatorArea);
				return pManager.addFieldDefinition(Fields.kBbiStairSubcomponent_Area, pFieldDefinitionData);
			}
		}
		/// <summary>
		/// Same product as the dialog count: sub-element ids times ComponentMultiplyFactor.
		/// </summary>
		public int getComponentCount()
		{
			return this.mElementIds.Size * this.ComponentMultiplyFactor;
		}

		/// <summary>
		/// Adds one sub-element's area and volume to the values already stored, so repeated calls
		/// total a whole group. Example: stored area 4.0 plus a material area of 2.5 stores 6.5. An
		/// empty solid list returns before anything changes, including the highlight arrays.
		/// </summary>
		public void fillSubcomponentMaterialAndHighlightData(Autodesk.Revit.DB.Element subcomponentElement, List<Autodesk.Revit.DB.Solid> subcomponentSolids, Autodesk.Revit.DB.ElementId materialId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDummyMaterial)
		{
			if (subcomponentSolids.Count == 0)
				return;

			if (mSolids == null)
				mSolids = new BrxFaceDataArray();
			if (mFaces == null)
				mFaces = new BrxFaceDataArray();
			// The first sub-element filled in places the entry for the stair's sort.
			if (mFlightSubcomponentGeometricData.Position == null)
				mFlightSubcomponentGeometricData.Position = new BrxSolid(subcomponentSolids[0]).Centroid;

			// The current stored totals are read first so the new amounts are added to them rather
			// than replacing them.
			double mAreaValue = 0;
			double mVolumeValue = 0;
			base.getFieldValue((int)EFields.kArea, ref mAreaValue);
			base.getFieldValue((int)EFields.kVolume, ref mVolumeValue);
			double myMaterialTotalArea = 0.0;
			double myMaterialTotalVolume = 0.0;
			// With no material (invalid id), both area and volume come from summing every solid.
			bool getVolumeFromAllSolids = materialId == Autodesk.Revit.DB.ElementId.InvalidElementId;
			bool getAreaFromAllSolids = false;
			getAreaFromAllSolids = materialId == Autodesk.Revit.DB.ElementId.InvalidElementId;

			if (materialId != Autodesk.Revit.DB.ElementId.InvalidElementId)
			{
				for (int i = 0; i < subcomponentSolids.Count; i++)
				{
					foreach (Autodesk.Revit.DB.Face subcomponentFace in subcomponentSolids[i].Faces)
					{
						// When isDummyMaterial is set, faces with no material are collected too.
						// Matching faces go into both highlight arrays.
						if ((isDummyMaterial && subcomponentFace.MaterialElementId == Autodesk.Revit.DB.ElementId.InvalidElementId) || subcomponentFace.MaterialElementId == materialId)
						{
							BrxFaceData pFaceData = new BrxFaceData();
							pFaceData.setGeometry(subcomponentFace);
							mSolids.Add(pFaceData);
							mFaces.Add(pFaceData);
						}
					}
				}

				// Revit's per-material quantities. The false argument asks for the non-paint area.
				myMaterialTotalArea = subcomponentElement.GetMaterialArea(materialId, false);
				myMaterialTotalVolume = subcomponentElement.GetMaterialVolume(materialId);

				// For ramps, a material area or volume that is not above zero switches only that
				// quantity to the all-solids sum, which is added to the value already read.
				if (BrxUtil.isElementRamp(subcomponentElement))
				{
					if (BrxUtilDb.compare(myMaterialTotalVolume, 0.0) != CompareStatus.kBigger)
						getVolumeFromAllSolids = true;

					if (BrxUtilDb.compare(myMaterialTotalArea, 0.0) != CompareStatus.kBigger)
						getAreaFromAllSolids = true;
				}
			}
			
			// Each solid's surface area is summed, and its geometry is also set on the face
			// highlight array.
			if (getAreaFromAllSolids == true)
			{
				for (int i = 0; i < subcomponentSolids.Count; i++)
				{
					BrxSolid pBrxSolid = new BrxSolid(subcomponentSolids[i]);
					mFaces.setGeometry(pBrxSolid);
					myMaterialTotalArea += pBrxSolid.SurfaceArea;
				}
			}
			// Each solid's volume is summed, and its geometry is also set on the solid highlight
			// array.
			if (getVolumeFromAllSolids == true)
			{
				for (int i = 0; i < subcomponentSolids.Count; i++)
				{
					BrxSolid pBrxSolid = new BrxSolid(subcomponentSolids[i]);
					mSolids.setGeometry(pBrxSolid);
					myMaterialTotalVolume += pBrxSolid.Volume;
				}
			}

			setFieldValue((int)EFields.kArea, myMaterialTotalArea + mAreaValue);
			setFieldValue((int)EFields.kVolume, myMaterialTotalVolume + mVolumeValue);
		}

		/// <summary>
		/// Reads the element's solids and uses no dummy-material face matching.
		/// </summary>
		public void fillSubcomponentMaterialAndHighlightData(Autodesk.Revit.DB.Element subcomponentElement, Autodesk.Revit.DB.ElementId materialId)
		{
			List<Autodesk.Revit.DB.Solid> subcomponentSolids = BrxUtil.getSolids(subcomponentElement);
			fillSubcomponentMaterialAndHighlightData(subcomponentElement, subcomponentSolids, materialId, false);
		}

		/// <summary>
		/// Returns the owned array itself, so callers such as the factories add ids to it directly.
		/// </summary>
		public BrxElementIdArray ElementIds { get { return mElementIds; } }
		public int ComponentIndex { get { return mnComponentIndex; } set { mnComponentIndex = value; } }
		public BrxStairSubcomponentGeometricData FlightSubcomponentGeometricData { get { return mFlightSubcomponentGeometricData; } }

		/// <summary>
		/// Owned by the instance and disposed in Dispose; readonly so the reference never changes,
		/// only its contents.
		/// </summary>
		protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
		protected int mnComponentIndex;
		protected readonly BrxStairSubcomponentGeometricData mFlightSubcomponentGeometricData = new BrxStairSubcomponentGeometricData();

		/// <summary>
		/// Ramp variant; it differs from the overload below only in the grouping call. Grouping
		/// runs before the host id is removed, and the caller's componentIds collection is modified
		/// and then stored in the context map as host id to sub-element ids. Each inner list must
		/// be non-empty, because its first id becomes the entry's owner element.
		/// </summary>
		public static void createQuantitiesForSlabComponentData(System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> componentIds, BrxQuantityElementBaseData stairData, BrxBuildingBookCalculationContextData calcContext, BrxQuantityDataArray quantityArr, BrxRampMaterialsRetriever materialRetriever, int componentCountMultiplyFactor)
		{
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<ElementId, System.Collections.Generic.List<ElementId>>> result = Module1.groupRampComponentsByTypeAndMaterial(componentIds, materialRetriever);

			if(componentIds.Contains(stairData.ElementId.ElementId))
				componentIds.Remove(stairData.ElementId.ElementId);

			calcContext.ElementHostIdToSubComponentIdsMap.add(stairData.ElementId.ElementId, componentIds);

			string refCategoryName = null;
			foreach(System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<ElementId, System.Collections.Generic.List<ElementId>>> outerPair in result)
			{
				foreach (System.Collections.Generic.KeyValuePair<ElementId, System.Collections.Generic.List<ElementId>> innerPair in outerPair.Value)
				{
					// One new entry for each material key within each outer group key.
					BrxStairSubcomponentData newQuantity = BrxStairSubcomponentData.createInstance();
					newQuantity.ParentData = stairData;
					newQuantity.ComponentMultiplyFactor = componentCountMultiplyFactor;
					Element quantityOwner = BrxElementId.getElement(innerPair.Value[0]);
					newQuantity.ElementId.setElement(quantityOwner);
					newQuantity.setQuantityId(quantityOwner, true);
					refCategoryName = null;
					Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().formatElementName(quantityOwner, 0, ref refCategoryName);
					
					newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kName), refCategoryName);
					// Each entry takes the next data id from the building data.
					newQuantity.Id = calcContext.CurrentCalculationType.BuildingData.NextDataID;

					// An invalid material key leaves the material field unset, which
					// fillSubcomponentMaterialAndHighlightData then treats as all-solids
					// measurement.
					if(innerPair.Key != Autodesk.Revit.DB.ElementId.InvalidElementId)
						newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kMaterial), innerPair.Key);

					BrxIntArray quantityIdsArr = new BrxIntArray();
					Element hostElement = BrxElementId.getElement(stairData.ElementId.ElementId);
					// Every id is recorded for counting and highlighting. Only non-rail elements
					// add area, volume and faces. Quantity ids that come back null are skipped.
					foreach (ElementId eId in innerPair.Value)
					{
						Element subElement = BrxElementId.getElement(eId);
						newQuantity.ElementIds.add(eId);
						if (BrxUtil.isElementRail(subElement) == false)
							newQuantity.fillSubcomponentMaterialAndHighlightData(subElement, innerPair.Key);

						Jalranix.BrxData.BrxBbiQuantityIdData quantityId = Module1.getSubcomponentQuantityId(hostElement, subElement);
						if(quantityId != null)
							quantityIdsArr.Add(quantityId.Id);
					}

					newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kQuantityId), quantityIdsArr);

					quantityArr.add(newQuantity);
				}
			}

			// Runs after all new entries are appended, so the sort sees the full list.
			Module1.sortStairSubcomponents(quantityArr);
		}

		/// <summary>
		/// Same steps as the ramp overload, with grouping done by the simple material retriever.
		/// </summary>
		public static void createQuantitiesForSlabComponentData(System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> componentIds, BrxQuantityElementBaseData stairData, BrxBuildingBookCalculationContextData calcContext, BrxQuantityDataArray quantityArr, BrxSimpleMaterialRetriever materialRetriever, int componentCountMultiplyFactor)
		{
			// The grouping result is computed before the host id is removed from componentIds.
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<ElementId, System.Collections.Generic.List<ElementId>>> result = Module1.groupComponentsByTypeAndMaterial(componentIds, materialRetriever);

			if(componentIds.Contains(stairData.ElementId.ElementId))
				componentIds.Remove(stairData.ElementId.ElementId);

			calcContext.ElementHostIdToSubComponentIdsMap.add(stairData.ElementId.ElementId, componentIds);

			string refCategoryName = null;
			foreach(System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<ElementId, System.Collections.Generic.List<ElementId>>> outerPair in result)
			{
				foreach (System.Collections.Generic.KeyValuePair<ElementId, System.Collections.Generic.List<ElementId>> innerPair in outerPair.Value)
				{
					// Built the same way as in the ramp overload: owner, name, next data id and
					// material come from the group.
					BrxStairSubcomponentData newQuantity = BrxStairSubcomponentData.createInstance();
					newQuantity.ParentData = stairData;
					newQuantity.ComponentMultiplyFactor = componentCountMultiplyFactor;
					Element quantityOwner = BrxElementId.getElement(innerPair.Value[0]);
					newQuantity.ElementId.setElement(quantityOwner);
					newQuantity.setQuantityId(quantityOwner, true);
					
					refCategoryName = null;
					Jalranix.BrxDataManagers.BrxBuildingBookManager.instance().formatElementName(quantityOwner, 0, ref refCategoryName);
					
					newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kName), refCategoryName);
					newQuantity.Id = calcContext.CurrentCalculationType.BuildingData.NextDataID;

					if(innerPair.Key != Autodesk.Revit.DB.ElementId.InvalidElementId)
						newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kMaterial), innerPair.Key);

					BrxIntArray quantityIdsArr = new BrxIntArray();
					Element hostElement = BrxElementId.getElement(stairData.ElementId.ElementId);
					// Rail sub-elements are counted but add no quantities. Null quantity ids are
					// dropped.
					foreach (ElementId eId in innerPair.Value)
					{
						Element subElement = BrxElementId.getElement(eId);
						newQuantity.ElementIds.add(eId);
						if (BrxUtil.isElementRail(subElement) == false)
							newQuantity.fillSubcomponentMaterialAndHighlightData(subElement, innerPair.Key);

						Jalranix.BrxData.BrxBbiQuantityIdData quantityId = Module1.getSubcomponentQuantityId(hostElement, subElement);
						if(quantityId != null)
							quantityIdsArr.Add(quantityId.Id);
					}

					newQuantity.setFieldValue(((int)BrxStairSubcomponentData.EFields.kQuantityId), quantityIdsArr);

					quantityArr.add(newQuantity);
				}
			}

			// Sorts after every group has been appended, as in the ramp overload.
			Module1.sortStairSubcomponents(quantityArr);
		}

	}

	/// <summary>The place of a stair subcomponent that BrxStairSubcomponentComparator sorts by.</summary>
	public class BrxStairSubcomponentGeometricData
	{
		/// <summary>
		/// Stays null until fillSubcomponentMaterialAndHighlightData first runs with a non-empty
		/// solid list; later calls leave it unchanged.
		/// </summary>
		public Autodesk.Revit.DB.XYZ Position { get; set; }
	}
}
