using System;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
	/// <summary>
	/// <para>Data for a subcomponent.
	/// <para>A subcomponent can be the elements itself (see BrxCurtainWallData),
	/// or elements inside/outside the main element, directly or indirectly connected to that element.
	/// </summary>
	[System.Runtime.InteropServices.Guid("2A6DEA16-B907-4F43-9B23-248960F61BBA")]
	public class BrxSubcomponentData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Edit data fields.
		/// </summary>
		public enum EFields
		{
			/// <summary>
			/// None.
			/// </summary>
			kNone = -1,
			/// <summary>
			/// Name.
			/// </summary>
			kName = 0,
			/// <summary>
			/// Quantity Id.
			/// </summary>
			kQuantityId,
			/// <summary>
			/// Size.
			/// </summary>
			kSize		/* INTERNAL USE ONLY!! */
		}

		private void DisposingNativeObject()
		{
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// Managed cleanup runs in a fixed order: this object, then the base, then mElementIds.
			// The nested finally blocks make each later step run even when an earlier one throws.
			if (disposing)
			{
				try
				{
					DisposingNativeObject();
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

				return;
			}
			// The finalizer path only reaches the base. mElementIds is not touched here because
			// another finalizable object may already have been finalized.
			base.Dispose(false);

		}

		/// <summary>
		/// Create new instance.
		/// </summary>
		/// <param name="newDataType"><see cref="Jalranix.BrxEnums.NewDataType"/>.</param>
		public override object createNew(NewDataType newDataType)
		{
			BrxSubcomponentData subcomponentData;
			BrxIData createdData;
			BrxIStandardManager standardManager;

			// Only kDirectNew builds the object with new. Every other mode asks the standard
			// manager, so the active standard decides which concrete class is created.
			switch (newDataType)
			{
				case NewDataType.kNewInstance:
					return new BrxSubcomponentData();
				default:
					createdData = null;

					standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
					if (standardManager == null)
					{
						BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", typeof(BrxSubcomponentData).Name));
						return null;
					}

					standardManager.createData(ref createdData, DataType.kBbiSubcomponentData);
					// When the standard manager produces data that is not a BrxSubcomponentData,
					// the cast yields null and the caller gets null rather than a wrong type.
					subcomponentData = createdData as BrxSubcomponentData;
					if (subcomponentData == null)
					{
						BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", typeof(BrxSubcomponentData).Name));
						return null;
					}

					return subcomponentData;
			}
		}

		/// <summary>
		/// Create instance.
		/// </summary>
		public static BrxSubcomponentData createInstance()
		{
			// The cached object serves only as a prototype. Callers receive a fresh instance made
			// from it, never the cached object itself.
			var data = BrxCacheManager.getObject(DataType.kBbiSubcomponentData) as BrxSubcomponentData;
			if (data == null)
				return null;

			//return new instance from the cache object
			return data.createNew(NewDataType.kNewCompleteData) as BrxSubcomponentData;
		}

		/// <summary>
		/// Get data id associated with this object.
		/// </summary>
		/// <param name="context"><see cref="Jalranix.BrxData.BrxDataId.EContext"/> will default to kCurrentDatabase when matadata is not specified.</param>
		/// <returns><see cref="Jalranix.BrxData.BrxDataId"/> if valid, otherwise null.</returns>
		public override object getDataId(int context)
		{
			// The context argument is ignored, so every context receives the same id.
			return mnId;
		}

		public override void copyFrom(object obj, int context)
		{
			// A source of any other type is ignored completely, and base fields are not copied
			// either.
			var source = obj as BrxSubcomponentData;
			if (source == null)
				return;

			// The list is cleared first so the source ids replace the current ones. Without the
			// clear they would be appended to them.
			mElementIds.clear();
			mElementIds.add(source.mElementIds);

			base.copyFrom(obj, context);
		}

		/// <summary>
		/// Compare with another object.
		/// </summary>
		/// <param name="obj">Object to compare against.</param>
		/// <param name="context">Context variable should use its queried values and store them in the proper internal variables.
		/// A value of 0 is used to specify a default context, or only if another specifc context is not needed (pass null).
		/// Context will define a specific section to use, the UI for instance. This data will have already assigned a value when new dialog was created (createProperties with 
		/// BrxPropertiesContext), so you can store this in a member as well to be used internally.</param>
		/// <returns>
		/// Positive if this object is greater than the &lt;paramref name="obj"/&gt;, negative if this object is smaller than &lt;paramref name="obj"/&gt;, 
		/// and zero if they are equal (see IComparable).
		/// </returns>
		public override int CompareTo(object obj, int context)
		{
			var nRetValue = base.CompareTo(obj, context);

			// Outside the element auto-sorting context only the base comparison counts.
			if (context != (int)QuantityDataContextTypes.kElementAutoSorting)
				return nRetValue;

			var anotherSubComp = obj as BrxSubcomponentData;
			if (anotherSubComp == null)
				return nRetValue;

			//get element id for both objects
			var thisElementId = this.ElementId != null ? this.ElementId.getElement() : null;
			var anotherElementId = anotherSubComp.ElementId != null ? anotherSubComp.ElementId.getElement() : null;

			// The type of the main element is compared first, then the type of the first id in
			// ElementIds. If either comparison differs, the base result is returned. If both
			// match, or either side lacks an element or type, the result is 0 whatever the base
			// returned.
			var result = thisElementId != null && thisElementId.GetTypeId() != null &&
						   anotherElementId != null && anotherElementId.GetTypeId() != null 
						   ? BrxUtil.compare(BrxElementId.getElement(thisElementId.GetTypeId()), BrxElementId.getElement(anotherElementId.GetTypeId())) : 0;
			if (result != 0)
				return nRetValue;


			//get element id for both objects
			var thisElementIds = this.ElementIds != null && this.ElementIds.Count > 0 ? BrxElementId.getElement(this.ElementIds.getElementIdAt(0)) : null;
			var anotherElementIds = anotherSubComp.ElementIds != null && anotherSubComp.ElementIds.Count > 0 ? BrxElementId.getElement(anotherSubComp.ElementIds.getElementIdAt(0)) : null;

			result = thisElementIds != null && thisElementIds.GetTypeId() != null &&
						   anotherElementIds != null && anotherElementIds.GetTypeId() != null
						   ? BrxUtil.compare(BrxElementId.getElement(thisElementIds.GetTypeId()), BrxElementId.getElement(anotherElementIds.GetTypeId())) : 0;
			if (result != 0)
				return nRetValue;

			return 0;
		}

		/// <summary>
		/// Create properties displayed in dialog.
		/// </summary>
		/// <param name="context"><see cref="Jalranix.BrxPropertiesContext"/>.</param>
		/// <returns><see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null)
				return ResultStatus.kFail;
			if (context.Properties == null)
				return ResultStatus.kFail;
			if (context.Properties.DataGridView == null)
				return ResultStatus.kFail;

			bool invisibleProp = false;
			if(context.ParentDataProperties != null)
			{
				// Only an exact BrxCurtainWallData parent hides the three middle columns. A class
				// derived from it does not match this type test and keeps them visible.
				if (context.ParentDataProperties.GetType() == typeof(BrxCurtainWallData))
					invisibleProp = true;
			}

			BrxInvisibleColumnsData columnVisible = new BrxInvisibleColumnsData(true, invisibleProp, invisibleProp, invisibleProp, false);
			createInvisiblePropertiesToDialog("FieldGroupBbiCurtainWall", context, columnVisible);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Called when a property was modified.
		/// </summary>
		/// <param name="property"><see cref="Jalranix.BrxData.BrxProperties.BrxPropertyBase"/>.</param>
		/// <param name="context"><see cref="Jalranix.BrxPropertiesContext"/>.</param>
		/// <returns><see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			var result = base.onPropertyModified(propertyModified, context);
			if (result != ResultStatus.kOk)
				return result;

			if (propertyModified == null)
				return ResultStatus.kFail;

			// The base handler must succeed first. After that, a property with no Parent is
			// reported as kFailed.
			return propertyModified.Parent != null ? ResultStatus.kOk : ResultStatus.kFail;
		}

		/// <summary>
		/// Sets data fields to dialog editor.
		/// </summary>
		/// <param name="context"><see cref="Jalranix.BrxPropertiesContext"/>.</param>
		/// <returns><see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			base.setDataToDialog(context);

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Set highlight or isolate mode / color.
		/// </summary>
		/// <param name="obj">See remarks.</param>
		/// <returns><see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		public override ResultStatus highlight(object obj)
		{
			var highlightParameters = obj as BrxHighlightContext;
			if (highlightParameters == null)
				return ResultStatus.kFail;

			var currentType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
			BrxBuildingData buildingData = null;
			if(currentType != null)
				buildingData = currentType.BuildingData;
			if(buildingData != null)
			{
				BrxIntArray quantityIds = null; 
				var dataToRegister = null as BrxQuantityElementBaseData;
				// Each quantity id that the current building data resolves to an element gets the
				// same highlight context, so linked quantity elements are highlighted along with
				// this one.
				getFieldValue((int)BrxSubcomponentData.EFields.kQuantityId, ref quantityIds);
				
				if(quantityIds != null) 
				{
					for (int ii=0; ii<quantityIds.Count; ii++)
					{
						if (buildingData.getElementByQuantityID(quantityIds[ii], ref dataToRegister) == ResultStatus.kOk)
						{
							if(dataToRegister != null)
							{
								dataToRegister.highlight(obj);
							}
						}
					}
				}
			}

			BrxElementIdArray elementToSetTratrants = null;
			BrxElementIdArray elementToIsolate = null;

			//set the transparence for elements under highlight when in mode transparent
			if (highlightParameters.HighlightElements)
			{
				if(highlightParameters.HighlightMethod == HighlightMethod.kTransparency)
				{
					// In transparence mode the own ids are only appended to the shared list, and
					// related elements are not collected.
					highlightParameters.ElementIds.add(mElementIds);
				}

				//in Strong mode, sublevels are also colored
				if (highlightParameters.HighlightMethod != HighlightMethod.kTransparency)
				{
					var elementIds = new BrxElementIdArray();
					// The temporary array is disposed when the using block ends.
					// elementToSetTratrants therefore must not be read after this block.
					using (elementIds)
					{
						elementToSetTratrants = elementIds;

						// Ids already in the shared list are copied in and then removed again
						// after the related elements are gathered. This leaves only newly found
						// elements to pass on, so the shared list never receives duplicates.
						elementToSetTratrants.copyFrom(highlightParameters.ElementToSetTransparencyIds);

						for (var ii = 0; ii < mElementIds.Count; ++ii)
						{
							BrxUtil.getRelatedElements(mElementIds.getElementAt(ii), true, true, elementToSetTratrants);
						}

						elementToSetTratrants.remove(highlightParameters.ElementToSetTransparencyIds);

						//Add the received elementId to the list of elements to set transparent or opaque
						//verify if there is a transparency to apply to other doc elements.
						BrxBuildingBookManager.instance().getElementsForIsolate(elementToSetTratrants, highlightParameters.ElementToSetTransparencyIds);
					}
				}
			}

			//If isolate elements, add their sublevels to the list to isolate, only used when isolating faces
			if (highlightParameters.IsolateElements && highlightParameters.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateFace)
			{
				var elementIds = new BrxElementIdArray();
				using (elementIds)
				{
					elementToIsolate = elementIds;

					elementToIsolate.copyFrom(highlightParameters.ElementToIsolateIds);

					for (var i = 0; i < mElementIds.Count; ++i)
					{
						BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, elementToIsolate);
					}

					// As with transparency, ids the caller already has are stripped so that only
					// the newly found related elements are passed on.
					elementToIsolate.remove(highlightParameters.ElementToIsolateIds);

					//Add the received elementId to the list of elements to set transparent or opaque
					//verify if there is a transparency to apply to other doc elements.
					BrxBuildingBookManager.instance().getElementsForIsolate(elementToIsolate, highlightParameters.ElementToIsolateIds);
				}
			}
			
			return ResultStatus.kOk;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			// Formula and unity specification code come from the parent quantity element. Without
			// such a parent they, like every other string field, report kIsNull.
			if (nIndex == (int)GeneralFields.kFormula || nIndex == (int)GeneralFields.kUnitySpecificationCode)
			{
				var parentQuantityElement = mParentData as BrxQuantityElementBaseData;
				if (parentQuantityElement != null)
				{
					return parentQuantityElement.getGeneralFieldValueExt(nIndex, ref sValue);
				}
			}

			if (nIndex == (int)GeneralFields.kConditionalFormula)
			{
				var parentQuantityElement = mParentData as BrxQuantityElementBaseData;
				if (parentQuantityElement != null)
				{
					return parentQuantityElement.getGeneralFieldValueExt((int)GeneralFields.kConditionalFormula, ref sValue);
				}
			}
			return ResultStatus.kNullReference;
		}


		/// <summary>
		/// This method is being using by BuildingBook Manager to get generic field values.
		/// </summary>
		/// <param name="field">The generic field of value to retrieve.
		/// The set of available generic fields are: "EGenericFields"</param>
		/// <param name="value">The field's value.</param>
		/// <returns>Returns <see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		/// <remarks>The method is overridden for all parent classes previously using <see cref="getGeneralFieldValue"/>.</remarks>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			// This field is forwarded to the parent unchanged. Every other boolean field reports
			// kIsNull.
			if (nIndex == 491)
			{
				var parentQuantityElement = mParentData as BrxQuantityElementBaseData;
				if (parentQuantityElement != null)
				{
					return parentQuantityElement.getGeneralFieldValueExt(491, ref bValue);
				}
			}
						
			return ResultStatus.kNullReference;
		}

		/// <summary>
		/// This method is being using by BuildingBook Manager to get generic field values.
		/// </summary>
		/// <param name="field">The generic field of value to retrieve.
		/// The set of available generic fields are: "EGenericFields"</param>
		/// <param name="value">The field's value.</param>
		/// <returns>Returns <see cref="Jalranix.BrxEnums.ResultStatus"/>.</returns>
		/// <remarks>The method is overridden for all parent classes previously using <see cref="getGeneralFieldValue"/>.</remarks>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			// Size fields are answered here before the parent is asked. This way a subcomponent
			// never reports its parent's area, height, length, thickness or volume as its own.
			switch (nIndex)
			{
				case (int)GeneralFields.kArea:
				case (int)GeneralFields.kHeight:
				case (int)GeneralFields.kLength:
				case (int)GeneralFields.kThickness:
				case (int)GeneralFields.kVolume:
					return ResultStatus.kSucceededButCannotApply;
			}

			if (mParentData is BrxQuantityElementBaseData)
			{

				var parentQuantityElement = mParentData as BrxQuantityElementBaseData;

				if (parentQuantityElement != null)
				{
					return parentQuantityElement.getGeneralFieldValueExt(nIndex, ref dValue);
				}
			}

			return ResultStatus.kNullReference;
		}

		/// <summary>
		/// Register data so it can fully support Serialization and  De-serialization.
		/// </summary>
		/// <param name="registerContextData"><see cref="Jalranix.BrxRegisterContextData"/>.</param>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if(registerContextData != null)
			{
				// The kRegister pass only raises the priority and stops there. A null context and
				// every other pass go on to register the configuration and the fields.
				if(registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
				{
					registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
					return;
				}
			}

			Jalranix.CyvivikData.CyvivikQuantityConfigurationData qtyCfgData = null;
			qtyCfgData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

			if (qtyCfgData != null)
			{
				// Both fields are added only for the kNcs2015tchtarif standard.
				qtyCfgData.addField(BuildingBookStandard.kInternational, Fields.kBbiSubcomponentName);
				qtyCfgData.addField(BuildingBookStandard.kInternational, Fields.kBbiSubcomponentQuantityId);
			}

			registerData(registerContextData, qtyCfgData);

			registerFields();
		}

		/// <summary>
		/// Register data fields.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus res = ResultStatus.kOk;

			var pFieldsManager = BrxFieldsManager.instance();
			if (pFieldsManager == null)
				return ResultStatus.kFail;

			//register field category
			var pFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
			if (pFieldDefinitionGroupData != null)
			{
				pFieldDefinitionGroupData.Name.set("FieldGroupBbiSubcomponent", true, Modules.kBuildingBookInternational, Culture.kInvalid);
				pFieldDefinitionGroupData.Index = 0;
				pFieldDefinitionGroupData.TreeLevels = 1;
				// res is overwritten by each later add, so the method returns the status of the
				// last field definition registered.
				res = pFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiSubcomponent, DataType.kBbiSubcomponentData, pFieldDefinitionGroupData);

				var pFieldDefinitionDataString = new BrxFieldDefinitionDataString();
				if (pFieldDefinitionDataString != null)
				{
					pFieldDefinitionDataString.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					pFieldDefinitionDataString.UiGroupData = pFieldDefinitionGroupData;
					pFieldDefinitionDataString.UiIndex = 20;
					// DataIndex ties the column to EFields, so reordering EFields changes which
					// value each column shows.
					pFieldDefinitionDataString.DataIndex = (int)EFields.kName;
					pFieldDefinitionDataString.UiEditable = true;
					// The name is shown read-only while still marked editable. Together with
					// UiProcessModified false, edits here do not reach onPropertyModified.
					pFieldDefinitionDataString.UiReadOnly = true;
					pFieldDefinitionDataString.UiProcessReadOnly = true;
					pFieldDefinitionDataString.UiProcessModified = false;
					pFieldDefinitionDataString.UiMultiEdit = true;
					pFieldDefinitionDataString.UIColumnCanBeHidden = false;
					 pFieldDefinitionDataString.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
					
					res = pFieldsManager.addFieldDefinition(Fields.kBbiSubcomponentName, pFieldDefinitionDataString);
				}
				

				var pFieldDefinitionDataIntegerArray = new BrxFieldDefinitionDataIntegerArray();
				if (pFieldDefinitionDataIntegerArray != null)
				{
					pFieldDefinitionDataIntegerArray.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					pFieldDefinitionDataIntegerArray.UiGroupData = pFieldDefinitionGroupData;
					pFieldDefinitionDataIntegerArray.UiIndex = 21;
					pFieldDefinitionDataIntegerArray.DataIndex = (int)EFields.kQuantityId;
					pFieldDefinitionDataIntegerArray.UiEditable = true;
					pFieldDefinitionDataIntegerArray.Sorted = true;
					
					var strValueNotAvailable = new BrxStringResource();
					if (strValueNotAvailable == null)
						return ResultStatus.kFail;
					strValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);


					// When no quantity id is set, the grid shows this resource string instead of
					// an empty cell.
					pFieldDefinitionDataIntegerArray.UiShowWhenValueNotSet = strValueNotAvailable;
					
					res = pFieldsManager.addFieldDefinition(Fields.kBbiSubcomponentQuantityId, pFieldDefinitionDataIntegerArray);
				}				
			}
			return res;
		}

		/// <summary>
		/// Data type is used to register and identify data individually.
		/// </summary>
		public override Jalranix.BrxEnums.DataType getDataType()
		{
			return DataType.kBbiSubcomponentData;
		}

		/// <summary>
		/// The most common process is for updating quantity values. This method returns kSucceeded in case calculation succeeds.
		/// BrxBuildingBookManager will treat each subcomponent quantity element and finally update quantity data.
		/// </summary>
		/// <param name="processType">ProcessType, see <see cref="Jalranix.BrxEnums.ResultStatus"/>.</param>
		/// <param name="pContext">Context for processing.</param>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			var pData = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
			BrxBuildingData buildingData= null;
			if (pData != null)
				buildingData = pData.BuildingData;
			if (processType == ProcessType.kGetStatus)
			{
				// This status check succeeds as soon as one non-null id is found. An empty list,
				// or one holding only null ids, reports kFailedButSubcomponentNotFound.
				if (context.IntValue == (int)ModifiedDataIndex.kEditCantoProfile)
				{
					// if list of subcomponent has a valid id, returns kSucceeded
					for (int nIndex = 0; nIndex < mElementIds.Count; ++nIndex)
					{
						if (mElementIds.getElementIdAt(nIndex) != null)
						{
							return ResultStatus.kOk;
						}
					}

					return ResultStatus.kFailedButSubcomponentNotFound;
				}
				else
					return base.process(processType, context);
			}
			return base.process(processType, context);
		}

		/// <summary>
		/// Sets the subcomponent size to the dialog.
		/// <para>Virtual method that should be overriden in the final element.</para>
		/// </summary>
		/// <param name="context">Dialog context.</param>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			// The reference id is disposed when the method returns. When there are no
			// subcomponents it stays unset.
			using (var pRefElementId = new BrxElementId())
			{
				var componentCount = mElementIds.Size;
				if (context == null)
					return ResultStatus.kFail;

				// The component count is written before the parent group is checked, so it appears
				// even when the method returns early below.
				Jalranix.BrxUtils.BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, null, componentCount, false, false);

				if (componentCount > 0)
				{
					pRefElementId.setElement(mElementIds.getElementIdAt(0));
				}

				var res = Jalranix.BrxUtils.BrxBuildingbookUtil.notAvailableSetDataToDialog(context, "FieldLevel", null, false);

				var quantityData = mParentData as BrxQuantityElementBaseData;
				BrxFieldDefinitionGroupData pFieldDefinitionGroupData = null;

				if (quantityData != null)
					pFieldDefinitionGroupData = quantityData.FieldDefinitionGroupData;

				// Without a parent quantity element or its field group, only the count and the
				// "not available" level are shown. The result of the level step is returned.
				if (pFieldDefinitionGroupData == null)
				{
					return res;
				}
				
				bool invisibleProp = false;
				if (context.ParentDataProperties != null)
				{
					if (context.ParentDataProperties.GetType() == typeof(BrxCurtainWallData))
						invisibleProp = true;
				}

				BrxInvisibleColumnsData columnVisible = new BrxInvisibleColumnsData(true, invisibleProp, invisibleProp, invisibleProp, false);
				res = addInvisiblePropertiesToDialog(pFieldDefinitionGroupData.Name.StringValue, context, columnVisible);

				return res;
			}
		}

		/// <summary>
		/// Get list of subcomponent ids
		/// </summary>
		public BrxElementIdArray ElementIds
		{
			get
			{
				return mElementIds;
			}
		}
		
		/// <summary>
		/// This array is readonly and owned by this object. Dispose releases it, and ElementIds
		/// exposes the same instance, not a copy.
		/// </summary>
		protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
	}
}
