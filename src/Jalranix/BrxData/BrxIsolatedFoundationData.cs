/*
 * Holds the quantity data of an isolated foundation element and keeps its own measures in step
 * with a child array of subcomponent records stored in field 8 (kComponents). process() rebuilds
 * area and volume as sums and thickness, length and width as maxima over those subcomponents, and
 * update() triggers that rebuild. CompareTo, copyFrom, highlight, the dialog methods and the
 * getGeneralFieldValueExt overloads all read the same array through getFieldValue(8). Many methods
 * also share mElementId. registerData registers the quantity configuration and then calls
 * registerFields, which adds the field definitions whose DataIndex values must match EFields.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
	/// <summary>
	/// The fixed GUID gives this type a stable identity through Type.GUID, independent of its name
	/// or namespace.
	/// </summary>
	[Guid("EB30D0EA-1ED9-4412-827E-EFF76A49AE44")]
	public class BrxIsolatedFoundationData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Data indices passed as plain integers to getFieldValue, setFieldValue and
		/// getFieldValueExt throughout this class, and used as DataIndex in registerFields. For
		/// example, 8 is kComponents and 10 is kHostQuantityId. kIsFiltered and
		/// kPartialyOutsideLevel take the implicit values 12 and 13. Renumbering any member would
		/// silently break those literals.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kName = 0,
			kComponentCount = 1,
			kThickness = 2,
			kLength = 3,
			kWidth = 4,
			kVolume = 5,
			kArea = 6,
			kIgnore = 7,
			kComponents = 8,
			kQuantityId = 9,
			kHostQuantityId = 0xA,
			kSize = 0xB,
			kIsFiltered,
			kPartialyOutsideLevel
		}

		/// <summary>
		/// A bare instance with no initialised data; createNew returns it only for
		/// NewDataType.kNewInstance.
		/// </summary>
		public BrxIsolatedFoundationData()
		{
		}

		/// <summary>
		/// Returns the base result in every context other than 5. In context 5, a nonzero override
		/// comparison or element-type comparison is returned directly. A difference in area,
		/// volume, thickness, length, width or component count instead returns the base result, not
		/// an ordering by that field. A missing components array on either side gives -1. The
		/// method returns 0 only when every check and every subcomponent pair matches.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int result = base.CompareTo(obj, context);
			if (context != 5)
			{
				return result;
			}
			// Override differences take precedence over all measured values.
			int overridesResult = CompareOverrides(obj);
			if (overridesResult != 0)
			{
				return overridesResult;
			}
			// If obj is another kind of data, the base result stands, since there are no
			// foundation fields to compare.
			BrxIsolatedFoundationData brxIsolatedFoundationData = obj as BrxIsolatedFoundationData;
			if (brxIsolatedFoundationData == null)
			{
				return result;
			}
			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxQuantityDataArray otherComponents = null;
			// p and q are reused for each measure; each pair of reads overwrites both before they
			// are compared.
			double p = 0.0;
			double q = 0.0;
			// Index 6 is kArea. The following blocks read 5 (kVolume), 2 (kThickness), 3 (kLength)
			// and 4 (kWidth), in that order.
			base.getFieldValue(6, ref p);
			brxIsolatedFoundationData.getFieldValue(6, ref q);
			// BrxUtilDb.compare decides equality here, so the exact tolerance rule belongs to that
			// helper rather than to this class.
			if (BrxUtilDb.compare(p, q) != 0)
			{
				return result;
			}
			base.getFieldValue(5, ref p);
			brxIsolatedFoundationData.getFieldValue(5, ref q);
			if (BrxUtilDb.compare(p, q) != 0)
			{
				return result;
			}
			base.getFieldValue(2, ref p);
			brxIsolatedFoundationData.getFieldValue(2, ref q);
			if (BrxUtilDb.compare(p, q) != 0)
			{
				return result;
			}
			base.getFieldValue(3, ref p);
			brxIsolatedFoundationData.getFieldValue(3, ref q);
			if (BrxUtilDb.compare(p, q) != 0)
			{
				return result;
			}
			base.getFieldValue(4, ref p);
			brxIsolatedFoundationData.getFieldValue(4, ref q);
			if (BrxUtilDb.compare(p, q) != 0)
			{
				return result;
			}
			// Reached only when all five measures match.
			int elementTypeResult = compareElementType(brxIsolatedFoundationData, true);
			if (elementTypeResult != 0)
			{
				return elementTypeResult;
			}
			base.getFieldValue(8, ref brxQuantityDataArray);
			brxIsolatedFoundationData.getFieldValue(8, ref otherComponents);
			// This returns -1 whichever side lacks the array, so two objects without components
			// both report "less than" each other.
			if (brxQuantityDataArray == null)
			{
				return -1;
			}
			if (otherComponents == null)
			{
				return -1;
			}
			if (BrxUtilDb.compare(brxQuantityDataArray.size(), otherComponents.size()) != 0)
			{
				return result;
			}
			int componentIndex = 0;
			int componentCount = brxQuantityDataArray.size();
			// Subcomponents are matched by position, not by identity. A slot is skipped when
			// either side does not hold subcomponent data. For example, two 3-element arrays whose
			// pairs all compare as 0 in context 5 give an overall 0.
			while (componentIndex < componentCount)
			{
				BrxIsolatedFoundationSubcomponentData brxIsolatedFoundationSubcomponentData = brxQuantityDataArray.getAt(componentIndex) as BrxIsolatedFoundationSubcomponentData;
				if (brxIsolatedFoundationSubcomponentData != null)
				{
					BrxIsolatedFoundationSubcomponentData otherComponent = otherComponents.getAt(componentIndex) as BrxIsolatedFoundationSubcomponentData;
					if (otherComponent != null && brxIsolatedFoundationSubcomponentData.CompareTo(otherComponent, 5) != 0)
					{
						return result;
					}
				}
				componentIndex++;
			}
			return 0;
		}

		/// <summary>
		/// kNewInstance yields an empty object. Every other request is routed through the standard
		/// manager of the internationalization manager, which builds a fully set-up data object of
		/// type kBbiIsolatedFoundationData. A missing manager, or a result of another type, is
		/// logged and gives null.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == NewDataType.kNewInstance)
			{
				return new BrxIsolatedFoundationData();
			}
			BrxIsolatedFoundationData brxIsolatedFoundationData = null;
			BrxIData data = null;
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxIsolatedFoundationData"));
				return null;
			}
			standardManager.createData(ref data, DataType.kBbiIsolatedFoundationData);
			brxIsolatedFoundationData = data as BrxIsolatedFoundationData;
			if (brxIsolatedFoundationData == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxIsolatedFoundationData"));
				return null;
			}
			return brxIsolatedFoundationData;
		}

		/// <summary>
		/// Non-foundation sources are ignored. After the base copy, each subcomponent found in this
		/// object's field 8 gets ParentData set to this object. That way the components point at
		/// the receiving object, whatever they referred to before.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			if (!(obj is BrxIsolatedFoundationData))
			{
				return;
			}
			base.copyFrom(obj, context);
			BrxQuantityDataArray brxQuantityDataArray = null;
			base.getFieldValue(8, ref brxQuantityDataArray);
			if (brxQuantityDataArray != null)
			{
				int componentIndex = 0;
				int componentCount = brxQuantityDataArray.size();
				if (0 < componentCount)
				{
					do
					{
						BrxIsolatedFoundationSubcomponentData brxIsolatedFoundationSubcomponentData = brxQuantityDataArray.getAt(componentIndex) as BrxIsolatedFoundationSubcomponentData;
						if (brxIsolatedFoundationSubcomponentData != null)
						{
							brxIsolatedFoundationSubcomponentData.ParentData = this;
						}
					}
					while (++componentIndex < componentCount);
				}
			}
		}

		/// <summary>
		/// Validates the context down to its DataGridView, then builds the context menu and the
		/// base properties. Either of these stops the method on a non-zero status. It then adds the
		/// level-parameter property and the hidden columns for the
		/// "FieldGroupBbiIsolatedFoundation" group.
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
			ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			resultStatus = base.createProperties(context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			// From here on, the returned status is the one from this level-parameter call; the
			// status of createInvisiblePropertiesToDialog is not checked.
			resultStatus = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiIsolatedFoundation", 9);
			BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, false, false);
			createInvisiblePropertiesToDialog("FieldGroupBbiIsolatedFoundation", context, data);
			return resultStatus;
		}

		/// <summary>
		/// The base handler runs first and its failure ends the call. The property, its parent, the
		/// grandparent array with its grid, and the current value must all be non-null. If the
		/// grid's current row data is a subcomponent, that subcomponent handles the change and its
		/// status is returned. Otherwise the edit is accepted as kOk.
		/// </summary>
		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			if (propertyModified == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyModified.Parent == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// The grandparent array owns the DataGridView, and its CurrentData identifies which
			// row object was edited.
			BrxPropertyArrayArray parent = propertyModified.Parent.Parent;
			if (parent == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (parent.DataGridView == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyModified.Value == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyModified.Value.ValueCurrent == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxIsolatedFoundationSubcomponentData brxIsolatedFoundationSubcomponentData = parent.CurrentData as BrxIsolatedFoundationSubcomponentData;
			if (brxIsolatedFoundationSubcomponentData != null)
			{
				return brxIsolatedFoundationSubcomponentData.onPropertyModified(propertyModified, context);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// In multi-edit mode (kEventHandleMultiEdit) and with a null context, only the base data
		/// is written: hidden columns, level parameter and level rows are skipped. The base call
		/// always runs between the two guarded blocks, and a non-zero status from it returns at
		/// once.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			if (context != null && context.Type != PropertiesContextType.kEventHandleMultiEdit)
			{
				BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, false, false);
				addInvisiblePropertiesToDialog("FieldGroupBbiIsolatedFoundation", context, data);
			}
			ResultStatus resultStatus = base.setDataToDialog(context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			if (context != null && context.Type != PropertiesContextType.kEventHandleMultiEdit)
			{
				if (context.Properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				// The resource manager is checked with Culture.kInvalid first and then fetched
				// with the single-argument overload. Either lookup returning null aborts the call.
				if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid) == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
				if (resourceManager == null)
				{
					return ResultStatus.kInvalidInput;
				}
				// When the foundation property group is not present in the context, the level data
				// is skipped and the base status is returned.
				BrxPropertyArray brxPropertyArray = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiIsolatedFoundation");
				if (brxPropertyArray != null)
				{
					BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiIsolatedFoundation", mElementId.getElement(), true);
					using (BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters())
					{
						BrxQuantityDataArray p = null;
						base.getFieldValue(8, ref p);
						if (p == null)
						{
							return ResultStatus.kInvalidInput;
						}
						// The parameters hold an empty string value that is written to the
						// "FieldLevel" property below.
						resultStatus = brxPropertyParameters.setStringValue("", true, true, true);
						// The same setPropertyValue call is made once per component. For 3
						// components it runs 3 times, and with 0 components it does not run. The
						// final status is that of the last call.
						int componentCount = p.size();
						if (0 < componentCount)
						{
							int rowsLeft = componentCount;
							do
							{
								resultStatus = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldLevel"), brxPropertyArray, brxPropertyParameters);
							}
							while (--rowsLeft > 0);
						}
					}
				}
			}
			return resultStatus;
		}

		/// <summary>
		/// Marks the "FieldCount" property as not available. Hidden columns are added only when
		/// mParentData is a BrxQuantityElementBaseData with a non-null field definition group.
		/// Otherwise the status of the not-available step is returned.
		/// </summary>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			using (BrxElementId brxElementId = new BrxElementId())
			{
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				ResultStatus resultStatus = BrxBuildingbookUtil.notAvailableSetDataToDialog(context, "FieldCount", null, false);
				BrxQuantityElementBaseData brxQuantityElementBaseData = mParentData as BrxQuantityElementBaseData;
				BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = null;
				if (brxQuantityElementBaseData != null)
				{
					brxFieldDefinitionGroupData = brxQuantityElementBaseData.FieldDefinitionGroupData;
				}
				if (brxFieldDefinitionGroupData == null)
				{
					return resultStatus;
				}
				BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, false, false);
				return addInvisiblePropertiesToDialog("FieldGroupBbiIsolatedFoundation", context, data);
			}
		}

		/// <summary>
		/// Fills the id sets of a BrxHighlightContext. When CountFacesForHighlightEnabled is set,
		/// only the components are highlighted and the method returns. Otherwise the
		/// HighlightElements branch and the isolate branch are independent, and both may run in one
		/// call. Any context other than BrxHighlightContext gives kInvalidInput.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
			BrxQuantityDataArray p = null;
			if (brxHighlightContext == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (brxHighlightContext.CountFacesForHighlightEnabled)
			{
				base.getFieldValue(8, ref p);
				brxHighlightContext.highlightQuantityDataArray(p, false, false);
				return ResultStatus.kOk;
			}
			if (brxHighlightContext.HighlightElements)
			{
				if (brxHighlightContext.HighlightMethod == HighlightMethod.kWithElements || brxHighlightContext.HighlightMethod == HighlightMethod.kWithElementsAndTags)
				{
					base.getFieldValue(8, ref p);
					brxHighlightContext.highlightQuantityDataArray(p, false, false);
				}
				else if (brxHighlightContext.HighlightMethod == HighlightMethod.kColumn)
				{
					base.getFieldValue(8, ref p);
					brxHighlightContext.highlightQuantityDataArray(p, false, false);
					if (p == null || p.size() == 0)
					{
						brxHighlightContext.ElementIds.add(ElementId.ElementId);
					}
					BrxBuildingBookCalculationTypeData currentCalculationType = BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
					if (currentCalculationType != null && !currentCalculationType.ConsiderExistingParts && mElementId.ElementId != null)
					{
						using (BrxElementIdArray associatedPartsArray = new BrxElementIdArray())
						{
							BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(mElementId.ElementId, associatedPartsArray);
							brxHighlightContext.ElementIds.add(associatedPartsArray);
						}
					}
				}
				// This runs for every method except kColumn, including methods not handled above.
				// The element and its associated parts are made transparent rather than
				// highlighted.
				if (brxHighlightContext.HighlightMethod != HighlightMethod.kColumn)
				{
					ElementId elementId = mElementId.ElementId;
					if (elementId != null)
					{
						brxHighlightContext.ElementToSetTransparencyIds.add(elementId);
						using (BrxElementIdArray associatedPartsArray = new BrxElementIdArray())
						{
							BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, associatedPartsArray);
							brxHighlightContext.ElementToSetTransparencyIds.add(associatedPartsArray);
						}
					}
				}
			}
			// Isolation applies only with the hide-views method. It gathers the element, the
			// element and tag of its quantity id record when the lookup succeeds, and its
			// associated parts.
			if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kHighlightIsolateMethodHideViews)
			{
				ElementId elementId = mElementId.ElementId;
				if (elementId != null)
				{
					brxHighlightContext.ElementToIsolateIds.add(elementId);
					BrxBbiQuantityIdData quantityIdData = null;
					if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
					{
						if (quantityIdData.ElementId != null)
						{
							brxHighlightContext.ElementToIsolateIds.add(quantityIdData.ElementId.ElementId);
						}
						if (quantityIdData.TagElement != null)
						{
							brxHighlightContext.ElementToIsolateIds.add(quantityIdData.TagElement.Id);
						}
					}
					using (BrxElementIdArray associatedPartsArray = new BrxElementIdArray())
					{
						BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, associatedPartsArray);
						brxHighlightContext.ElementToIsolateIds.add(associatedPartsArray);
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A priority query only sets the kElementData priority and returns. Any other call,
		/// including one with a null context, registers a configuration with eleven
		/// international-standard fields, kName through kHostQuantityId in EFields order, and then
		/// calls registerFields.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
				return;
			}
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (brxQuantityConfigurationData != null)
			{
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationName);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationComponentCount);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationThickness);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationLength);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationWidth);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationVolume);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationArea);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationIgnore);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationComponents);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationQuantityId);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiIsolatedFoundationHostQuantityId);
			}
			registerData(registerContextData, brxQuantityConfigurationData);
			registerFields();
		}

		/// <summary>
		/// Types without their own branch are passed to the base. Branches that fall through to the
		/// end return kOk, including kCopyProperty whatever the base returns.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			// Sums area and volume and takes the maxima of length, thickness and width over the
			// subcomponents. Because the maxima start at 0.0, negative values never win. With
			// areas 2.0 and 3.5 and widths 1.2 and 0.8, the result is area 5.5 and width 1.2. A
			// missing array gives kInvalidInput.
			if (processType == ProcessType.kSyncQuantityDataWithComponentData)
			{
				double totalArea = 0.0;
				double totalVolume = 0.0;
				double maxThickness = 0.0;
				double maxLength = 0.0;
				double maxWidth = 0.0;
				double componentValue = 0.0;
				BrxQuantityDataArray components = null;
				base.getFieldValue(8, ref components);
				if (components == null)
				{
					return ResultStatus.kInvalidInput;
				}
				int componentIndex = 0;
				int componentCount = components.size();
				if (0 < componentCount)
				{
					do
					{
						BrxIsolatedFoundationSubcomponentData brxIsolatedFoundationSubcomponentData = components.getAt(componentIndex) as BrxIsolatedFoundationSubcomponentData;
						if (brxIsolatedFoundationSubcomponentData != null)
						{
							brxIsolatedFoundationSubcomponentData.getFieldValue(6, ref componentValue);
							totalArea += componentValue;
							brxIsolatedFoundationSubcomponentData.getFieldValue(5, ref componentValue);
							totalVolume += componentValue;
							brxIsolatedFoundationSubcomponentData.getFieldValue(3, ref componentValue);
							if (BrxUtilDb.isBigger(componentValue, maxLength))
							{
								maxLength = componentValue;
							}
							brxIsolatedFoundationSubcomponentData.getFieldValue(2, ref componentValue);
							if (BrxUtilDb.isBigger(componentValue, maxThickness))
							{
								maxThickness = componentValue;
							}
							brxIsolatedFoundationSubcomponentData.getFieldValue(4, ref componentValue);
							if (BrxUtilDb.isBigger(componentValue, maxWidth))
							{
								maxWidth = componentValue;
							}
						}
					}
					while (++componentIndex < componentCount);
				}
				// With an empty array, the stored values are left as they were instead of being
				// reset to zero.
				if (components.size() > 0)
				{
					base.setFieldValue(6, totalArea);
					base.setFieldValue(5, totalVolume);
					base.setFieldValue(2, maxThickness);
					base.setFieldValue(3, maxLength);
					base.setFieldValue(4, maxWidth);
				}
			}
			else if (processType == ProcessType.kCopyProperty)
			{
				base.process(ProcessType.kCopyProperty, context);
			}
			else if (processType == ProcessType.kIsColumnVisible)
			{
				// Only the area, thickness, width, length and component-count columns report
				// visible (1). Every other column of this data reports 0.
				if (context.FieldDefinitionData.DataField != Fields.kBbiIsolatedFoundationArea && context.FieldDefinitionData.DataField != Fields.kBbiIsolatedFoundationThickness && context.FieldDefinitionData.DataField != Fields.kBbiIsolatedFoundationWidth && context.FieldDefinitionData.DataField != Fields.kBbiIsolatedFoundationLength && context.FieldDefinitionData.DataField != Fields.kBbiIsolatedFoundationComponentCount)
				{
					context.IntValue = 0;
				}
				else
				{
					context.IntValue = 1;
				}
			}
			else if (processType == ProcessType.kIsPropertyRowVisible)
			{
				// Every property row of this data reports hidden.
				context.IntValue = 0;
				return ResultStatus.kOk;
			}
			else if (processType == ProcessType.kGetModifiedFields)
			{
				// Reports data indices 5 (kVolume) and 0 (kName), plus 4 (kWidth) when FoundData
				// is set. The list replaces whatever ExtraData held.
				BrxIntArray brxIntArray = new BrxIntArray();
				brxIntArray.Add(5);
				brxIntArray.Add(0);
				if (context.FoundData)
				{
					brxIntArray.Add(4);
				}
				context.ExtraData = brxIntArray;
			}
			else if (processType == ProcessType.kGetChildDataElements)
			{
				// The caller supplies the target BrxElementIdArray in ExtraData. Each
				// subcomponent's ElementIds are appended to it. If there is no components array,
				// the method still returns kOk with nothing added.
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				if (!(context.ExtraData is BrxElementIdArray brxElementIdArray))
				{
					return ResultStatus.kInvalidInput;
				}
				BrxQuantityDataArray brxQuantityDataArray = null;
				base.getFieldValue(8, ref brxQuantityDataArray);
				if (brxQuantityDataArray != null)
				{
					int componentCount = brxQuantityDataArray.size();
					int componentIndex = 0;
					if (0 < componentCount)
					{
						do
						{
							BrxIsolatedFoundationSubcomponentData component = brxQuantityDataArray.getAt(componentIndex) as BrxIsolatedFoundationSubcomponentData;
							if (component != null && component.ElementIds != null)
							{
								brxElementIdArray.add(component.ElementIds);
							}
						}
						while (++componentIndex < componentCount);
					}
				}
			}
			else
			{
				return base.process(processType, context);
			}
			return ResultStatus.kOk;
		}

		public override DataType getDataType()
		{
			return DataType.kBbiIsolatedFoundationData;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			return base.getGeneralFieldValueExt(nIndex, ref sValue);
		}

		/// <summary>
		/// Only general index 485 is served, from data field 8 (kComponents). Any other index gives
		/// kInvalidData.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			if (nIndex == 485)
			{
				return base.getFieldValueExt(8, ref arr);
			}
			return ResultStatus.kInvalidData;
		}

		/// <summary>
		/// General index 475 reads field 9 (kQuantityId) and 489 reads field 10 (kHostQuantityId).
		/// Any other index gives kInvalidData.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
		{
			if (nIndex == 475)
			{
				return base.getFieldValueExt(9, ref intArray);
			}
			if (nIndex == 489)
			{
				return base.getFieldValueExt(10, ref intArray);
			}
			return ResultStatus.kInvalidData;
		}

		/// <summary>
		/// Only general indices 476 (field 6, kArea) and 480 (field 5, kVolume) are served.
		/// Thickness, length and width are not reachable through this overload.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == 476)
			{
				return base.getFieldValueExt(6, ref dValue);
			}
			if (nIndex == 480)
			{
				return base.getFieldValueExt(5, ref dValue);
			}
			return ResultStatus.kInvalidData;
		}

		/// <summary>
		/// Index 484 reads field 7 (kIgnore). Index 494 is derived: bValue becomes true as soon as
		/// one subcomponent reports true for 494, and the loop stops there. An empty array gives
		/// false with kOk. A missing array gives false with kInvalidInput.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == 484)
			{
				return base.getFieldValueExt(7, ref bValue);
			}
			if (nIndex == 494)
			{
				bValue = false;
				BrxQuantityDataArray p = null;
				base.getFieldValue(8, ref p);
				if (p == null)
				{
					return ResultStatus.kInvalidInput;
				}
				int componentIndex = 0;
				int componentCount = p.size();
				if (0 < componentCount)
				{
					do
					{
						if (p.getAt(componentIndex) is BrxIsolatedFoundationSubcomponentData brxIsolatedFoundationSubcomponentData)
						{
							brxIsolatedFoundationSubcomponentData.getGeneralFieldValueExt(494, ref bValue);
							if (bValue)
							{
								break;
							}
						}
					}
					while (++componentIndex < componentCount);
				}
				return ResultStatus.kOk;
			}
			return ResultStatus.kInvalidData;
		}

		/// <summary>
		/// Old data of another class is rejected. When the element type ids differ, nothing is
		/// updated and kOk is returned. Otherwise the base update runs, and then the component sync
		/// recomputes the totals so that they match the updated components. The base update's
		/// status is not checked.
		/// </summary>
		public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			if (!(oldData is BrxIsolatedFoundationData brxIsolatedFoundationData))
			{
				return ResultStatus.kInvalidInput;
			}
			if (mElementTypeId.CompareTo(brxIsolatedFoundationData.mElementTypeId) != 0)
			{
				return ResultStatus.kOk;
			}
			base.update(oldData, context);
			process(ProcessType.kSyncQuantityDataWithComponentData, null);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns "" when the element cannot be resolved. Otherwise it returns whatever
		/// getElementFamilyName writes into the name.
		/// </summary>
		public override string getFamily()
		{
			Element element = ElementId.getElement();
			if (element == null)
			{
				return "";
			}
			string sFamilyName = null;
			BrxUiUtil.getElementFamilyName(element, ref sFamilyName);
			return sFamilyName;
		}

		/// <summary>
		/// Uses the cached prototype for kBbiIsolatedFoundationData, then asks it for
		/// kNewCompleteData, which goes through the standard manager in createNew. It gives null
		/// when no prototype is cached or the result has another type.
		/// </summary>
		public static BrxIsolatedFoundationData createInstance()
		{
			if (!(BrxCacheManager.getObject(DataType.kBbiIsolatedFoundationData) is BrxIsolatedFoundationData brxIsolatedFoundationData))
			{
				return null;
			}
			return brxIsolatedFoundationData.createNew(NewDataType.kNewCompleteData) as BrxIsolatedFoundationData;
		}

		/// <summary>
		/// Creates the "FieldGroupBbiIsolatedFoundation" group and four field definitions: Name,
		/// Components, QuantityId and HostQuantityId. Their DataIndex values 0, 8, 9 and 10 must
		/// match EFields, and their UiIndex values 0, 12, 8 and 11 set the column order. Each add
		/// overwrites result, so only the status of the last registration is returned.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus result = ResultStatus.kOk;
			BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
			BrxStringResource brxStringResource = new BrxStringResource();
			if (brxStringResource == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// This one string resource is shared by both integer-array definitions. It supplies
			// the "StrValueNotAvailable" text shown when those fields hold no value.
			brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			if (brxFieldsManager == null)
			{
				return ResultStatus.kInvalidInput;
			}
			BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
			if (brxFieldDefinitionGroupData != null)
			{
				brxFieldDefinitionGroupData.Name.set("FieldGroupBbiIsolatedFoundation", false, Modules.kNone, Culture.kInvalid);
				brxFieldDefinitionGroupData.Index = 0;
				brxFieldDefinitionGroupData.TreeLevels = 0;
				result = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiIsolatedFoundation, DataType.kBbiIsolatedFoundationData, brxFieldDefinitionGroupData);
				BrxFieldDefinitionDataString brxFieldDefinitionDataString = new BrxFieldDefinitionDataString();
				if (brxFieldDefinitionDataString != null)
				{
					brxFieldDefinitionDataString.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					brxFieldDefinitionDataString.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionDataString.UiIndex = 0;
					brxFieldDefinitionDataString.DataIndex = 0;
					brxFieldDefinitionDataString.UiEditable = true;
					brxFieldDefinitionDataString.UiProcessModified = false;
					brxFieldDefinitionDataString.UiReadOnly = false;
					brxFieldDefinitionDataString.UiProcessReadOnly = true;
					brxFieldDefinitionDataString.UiMultiEdit = true;
					brxFieldDefinitionDataString.UIColumnCanBeHidden = false;
					brxFieldDefinitionDataString.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kFormatTypeIcon;
					result = brxFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationName, brxFieldDefinitionDataString);
				}
				BrxFieldDefinitionQuantityDataArray brxFieldDefinitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();
				if (brxFieldDefinitionQuantityDataArray != null)
				{
					brxFieldDefinitionQuantityDataArray.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					brxFieldDefinitionQuantityDataArray.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionQuantityDataArray.UiIndex = 12;
					brxFieldDefinitionQuantityDataArray.DataIndex = 8;
					brxFieldDefinitionQuantityDataArray.UiEditable = true;
					// New rows in the components array default to subcomponent data, the type that
					// every loop in this class casts to.
					brxFieldDefinitionQuantityDataArray.DefaultDataType = DataType.kBbiIsolatedFoundationSubcomponentData;
					brxFieldDefinitionQuantityDataArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kFormatTypeCollapsed;
					brxFieldDefinitionQuantityDataArray.UIColumnCanBeHidden = false;
					result = brxFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationComponents, brxFieldDefinitionQuantityDataArray);
				}
				// Links the group to its child array definition. This is assigned even when that
				// definition is null, because it comes after the guarded block.
				brxFieldDefinitionGroupData.ChildDataArrayFieldDefinitionData = brxFieldDefinitionQuantityDataArray;
				BrxFieldDefinitionDataIntegerArray brxFieldDefinitionDataIntegerArray = new BrxFieldDefinitionDataIntegerArray();
				if (brxFieldDefinitionDataIntegerArray != null)
				{
					brxFieldDefinitionDataIntegerArray.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					brxFieldDefinitionDataIntegerArray.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionDataIntegerArray.UiIndex = 8;
					brxFieldDefinitionDataIntegerArray.DataIndex = 9;
					brxFieldDefinitionDataIntegerArray.UiEditable = true;
					// Quantity ids are kept sorted; the host quantity id definition below does not
					// set Sorted.
					brxFieldDefinitionDataIntegerArray.Sorted = true;
					brxFieldDefinitionDataIntegerArray.UiShowWhenValueNotSet = brxStringResource;
					result = brxFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationQuantityId, brxFieldDefinitionDataIntegerArray);
				}
				BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (fieldHostQuantityId != null)
				{
					fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					fieldHostQuantityId.UiGroupData = brxFieldDefinitionGroupData;
					fieldHostQuantityId.UiIndex = 11;
					fieldHostQuantityId.DataIndex = 10;
					fieldHostQuantityId.UiEditable = true;
					fieldHostQuantityId.UiShowWhenValueNotSet = brxStringResource;
					result = brxFieldsManager.addFieldDefinition(Fields.kBbiIsolatedFoundationHostQuantityId, fieldHostQuantityId);
				}
			}
			return result;
		}
	}
}
