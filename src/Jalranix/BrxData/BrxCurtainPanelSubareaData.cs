/*
 * Holds the quantity data of one curtain panel subarea. It keeps a set of numbered fields (count,
 * name, quantity ids, sizes, area, volume, circumference, ignore, sign, quantity type) and the
 * array of model elements the subarea stands for. registerData publishes the configuration fields
 * and then calls registerFields, which defines how each field index is shown, validated and linked
 * to the curtain panel calculations. The same EFields indexes are read back through getFieldValue
 * by CompareTo, process and the general field getters. New objects come from createInstance, which
 * asks a cached prototype to build complete data through the standard manager, and highlighting
 * hands several modes to the parent curtain panel data while restoring the shared context
 * afterwards.
 */
using System;
using System.Collections;//IDictionary
using System.Collections.Generic;//Dictionary...
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
	/// <summary>
	/// The class adds element-id tracking and subarea-specific sorting, editability and highlight
	/// rules on top of BrxQuantityElementBaseData. The GUID attribute gives the type a fixed COM
	/// identity.
	/// </summary>
	[Guid("CA2AA62F-F34A-47BF-8033-38A7797D9EE6")]
	public class BrxCurtainPanelSubareaData : BrxQuantityElementBaseData
	{
		#region Enumerations
		/// <summary>
		/// Field indexes of this data type. The same numbers are used as DataIndex in
		/// registerFields and as the index argument of getFieldValue, so renumbering one value
		/// changes which stored field every reader gets. kNone marks no field, and kNotHostBbi
		/// takes the next number, 13.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kCount = 0,
			kName = 1,
			kQuantityId = 2,
			kWidth = 3,
			kHeight = 4,
			kThickness = 5,
			kArea = 6,
			kVolume = 7,
			kCircumference = 8,
			kIgnore = 9,
			kSign = 10,
			kQuantityType = 11,
			kSize = 12,
			kNotHostBbi
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the element-id array itself rather than a copy, so a caller that adds to it
		/// changes this object's element list.
		/// </summary>
		public BrxElementIdArray ElementIds
		{
			get { return mElementIds; }
		}
		#endregion

        #region Members
        /// <summary>
        /// The model elements behind this subarea. highlight walks it for selection and isolation,
        /// getDataId returns it in context 2, copyFrom adds another object's ids to it and Dispose
        /// releases it.
        /// </summary>
        protected readonly BrxElementIdArray mElementIds = null;
        #endregion

        #region Class methods
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">Dispose managed resources</param>
		protected override void Dispose(
			bool disposing)
		{
			// Only an explicit dispose releases the element-id array. The finalizer path leaves
			// managed objects alone and just forwards false to the base.
			if (disposing)
			{
				// The base is disposed first inside try, so the element-id array is still released
				// in finally if the base throws.
				try
				{
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)mElementIds).Dispose();
				}
			}
			else
				base.Dispose(false);
		}
		
		/// <summary>
		/// Compare
		/// </summary>
        /// <param name="obj">Compared object</param>
        /// <param name="context">Compared context</param>
        /// <returns>Comparison result</returns>
        public override int CompareTo(
            object obj, 
            int context)
        {
			//Compare base
			int nRes = base.CompareTo(obj, context);
			// Outside the sorting context the base comparison is returned unchanged. The
			// field-by-field equality below applies only when sorting.
			if (context != (int)QuantityDataContextTypes.kSorting)
				return nRes;
			//Check
			BrxCurtainPanelSubareaData data = obj as BrxCurtainPanelSubareaData;
			// Against an object of any other type the base result stands.
			if (data == null) 
				return nRes;
			//Equal only when area, volume, sign and ignore are equal
			bool bTypeSetOn = false, bTypeSetOnOther = false;
			double dArea = 0, dAreaOther = 0;
			double dVolume = 0, dVolumeOther = 0;
			bool bIsIgnoreOn = false, bIsIgnoreOnOther = false;

			// The fields are compared in turn, and the first mismatch returns the base result. For
			// example, areas 2.5 and 2.5, volumes 0.3 and 0.3, both signs on and both ignore flags
			// off make the method return 0, so the two rows sort as equal. If the volumes were 0.3
			// and 0.4, it would return whatever base.CompareTo gave.
			getFieldValue((int)EFields.kArea, ref dArea);
            data.getFieldValue((int)EFields.kArea, ref dAreaOther);
			// Doubles go through BrxUtilDb.compare rather than ==, so equality follows that
			// helper's rule and not exact bit equality.
			if (BrxUtilDb.compare(dArea, dAreaOther) != BrxEnums.CompareStatus.kEquals)
				return nRes;
			getFieldValue((int)EFields.kVolume, ref dVolume);
            data.getFieldValue((int)EFields.kVolume, ref dVolumeOther);
			if (BrxUtilDb.compare(dVolume, dVolumeOther) != BrxEnums.CompareStatus.kEquals)
				return nRes;
			getFieldValue((int)EFields.kSign, ref bTypeSetOn);
			data.getFieldValue((int)EFields.kSign, ref bTypeSetOnOther);
			// The bool flags are mapped to 1 and 0 so they can pass through the same compare
			// helper as the numbers.
			if (BrxUtilDb.compare(bTypeSetOn ? 1 : 0, bTypeSetOnOther ? 1 : 0) != BrxEnums.CompareStatus.kEquals)
				return nRes;
			getFieldValue((int)EFields.kIgnore, ref bIsIgnoreOn);
            data.getFieldValue((int)EFields.kIgnore, ref bIsIgnoreOnOther);
			// Only here, with area, volume, sign and ignore all matching, can the method return 0.
			// A mismatch on the last flag still yields the base result.
			return BrxUtilDb.compare(bIsIgnoreOn ? 1 : 0, bIsIgnoreOnOther ? 1 : 0) == BrxEnums.CompareStatus.kEquals ? 0 : nRes;
        }

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="newDataType">New data type</param>
        /// <returns>Created database access instance</returns>
		public override object createNew(
            NewDataType newDataType)
		{
			// A new instance is only an empty object of this type. Every other request is built
			// through the standard manager, so the instance matches the active building book standard.
			if (newDataType == NewDataType.kNewInstance)
				return new BrxCurtainPanelSubareaData();

            // Stays null unless the standard manager fills it in createData.
            BrxIData dataNew = null;

			//Get standardManager
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			// Without a standard manager no complete object can be built. The method logs a debug
			// message and returns null, and createInstance passes that null on.
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", MethodBase.GetCurrentMethod().DeclaringType.Name));
				return null;
			}
			
			//Create
			standardManager.createData(ref dataNew, DataType.kBbiCurtainPanelSubareaData);
			// The manager may hand back an object of another type. Anything that is not this class
			// counts as failure and yields null.
			BrxCurtainPanelSubareaData dataNewTyped = dataNew as BrxCurtainPanelSubareaData;
			if (dataNewTyped == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", MethodBase.GetCurrentMethod().DeclaringType.Name));
				return null;
			}
			
			//Return
			return dataNewTyped;
		}

		/// <summary>
		/// Copy data from the provided source to this
		/// </summary>
		/// <param name="obj">IBrxData object from which values should be copied - one that holds the same DataType</param>
		/// <param name="context">Copy context</param>
		public override void copyFrom(
			object obj,
			int context)
		{
			// Copies only from another subarea object. Any other type leaves this object
			// unchanged, including the fields the base would copy.
			BrxCurtainPanelSubareaData dataOther = obj as BrxCurtainPanelSubareaData;
			if (dataOther != null)
			{
				// The other object's element ids go through add on this array before the base
				// copies the remaining fields.
				mElementIds.add(dataOther.mElementIds);
				base.copyFrom(obj, context);
			}
		}

		/// <summary>
		/// Get data id to be put to the data base
		/// </summary>
		/// <param name="context">Requested access context</param>
		/// <returns>Data id to be put to the data base</returns>
		public override object getDataId(
            int context)
		{
			// Context 2 (the properties) identifies this entry by its element ids. Every other context
			// uses the numeric id.
			switch(context)
			{
				case 2:
					return mElementIds;

				default:
					return mnId;
			}
		}

		/// <summary>
		/// Create properties and fill it to dialog
		/// </summary>
		/// <returns>Result status</returns>
		public override ResultStatus createProperties(
			BrxPropertiesContext context)
		{
			// A missing context, properties object or grid is rejected with kInvalidInput before
			// any menu or row is built.
			if (context == null)
				return ResultStatus.kInvalidInput;
			if (context.Properties == null)
				return ResultStatus.kInvalidInput;
			if (context.Properties.DataGridView == null)
				return ResultStatus.kInvalidInput;

			// The context menu comes first and the base properties second. The first status that
			// is not kOk stops the chain and is returned as it is. The boolean arguments pick menu
			// entries in the order createContextMenu defines them.
			ResultStatus methodResultStatus = createContextMenu(context, true, true, true, false, false, false, true);
			if (methodResultStatus != ResultStatus.kOk)
				return methodResultStatus;

			methodResultStatus = base.createProperties(context);
			if (methodResultStatus != ResultStatus.kOk)
				return methodResultStatus;

			// The group name passed here is the one registerFields gives the field group, so both
			// strings must stay in step.
			BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData();
			return createInvisiblePropertiesToDialog("FieldGroupBbiCurtainPanelSubarea", context, invisibleColumnsData);
		}

		/// <summary>
		/// On property change
		/// </summary>
		/// <param name="propertyModified">Chagned property</param>
		/// <param name="context">General properties context</param>
		/// <returns>Result</returns>
		public override ResultStatus onPropertyModified(
			BrxPropertyBase propertyModified, 
			BrxPropertiesContext context)
		{
			// The base check runs before any local validation, so a base failure is returned even
			// when the property itself is well formed.
			ResultStatus checkPropertyChangeResult = base.onPropertyModified(propertyModified, context);
			if (checkPropertyChangeResult != ResultStatus.kOk)
				return checkPropertyChangeResult;

			// Walks the chain from the property to its parent, the grandparent's grid and the
			// current value, and any missing link gives kInvalidInput. No change is applied here:
			// a complete chain just returns kOk.
			if (propertyModified == null)
				return ResultStatus.kInvalidInput;
			if (propertyModified.Parent == null)
				return ResultStatus.kInvalidInput;
			if (propertyModified.Parent.Parent == null)
				return ResultStatus.kInvalidInput;
			if (propertyModified.Parent.Parent.DataGridView == null)
				return ResultStatus.kInvalidInput;
			if (propertyModified.Value == null)
				return ResultStatus.kInvalidInput;
			if (propertyModified.Value.ValueCurrent == null)
				return ResultStatus.kInvalidInput;
			return ResultStatus.kOk;
		}

        /// <summary>
        /// Fill data to dialog
        /// </summary>
        /// <returns>Result</returns>
		public override ResultStatus setDataToDialog(
			BrxPropertiesContext context)
		{
			// Adds nothing to the base. The subarea field group is handled by
			// setAdditionalDataToDialog below.
			return base.setDataToDialog(context);
		}

        /// <summary>
        /// Highlight
        /// </summary>
        /// <param name="obj">Context</param>
        /// <returns>Context</returns>
		public override ResultStatus highlight(
			object obj)
		{
			// Anything other than a BrxHighlightContext is rejected with kInvalidInput before any
			// list is touched.
			if (!(obj is BrxHighlightContext context))
				return ResultStatus.kInvalidInput;

			using (CurveArray clPtsForBBField = new CurveArray())
			{
				//If method to count faces in highlighted elements is not enabled
				//We will only handle elements which are set in current data object (List<Element> elts)
				bool bCallBase = true;
				// This block runs only when face counting is off and elements are to be
				// highlighted. Otherwise control goes straight to the isolation check and the base
				// call.
				if (!context.CountFacesForHighlightEnabled && context.HighlightElements)
				{
					//Selection - it has to be handled differently because we are working with wall(s) directly - and not with the thumbnail(s) which have this wall(s) set as parent(s)
					if (context.HighlightMethod == BrxEnums.HighlightMethod.kSelect)
					{
						// Selection is done here from this object's own elements, so the base
						// highlight is skipped for it both in the isolation branch and at the end
						// of the method.
						bCallBase = false;

						// Each id that still resolves to an element is added to the selection
						// list. Ids whose element cannot be found are skipped without error.
						for (int i = 0, nSize = mElementIds.Size; i < nSize; i++)
						{
							Element el = mElementIds.getElementAt(i);
							if (el == null)
								continue;

							//Add element to list for selection
							context.ElementIds.add(el.Id);

							// A stacked wall is also expanded into its member walls, taken from
							// the cache manager. Both the stacked wall and each of those walls end
							// up in the selection list.
							if (BrxUtil.isElementStackedWall(el))
							{
								using (ElementArray clElementArray = new ElementArray())
								{
									BrxCacheManager.instance().getStackedWallWalls(el, clElementArray);
									context.ElementIds.add(clElementArray);
								}
							}
						}
					}

					//If selecting, use base method to handle selecting
					//If it's not set (kNone) or some other method is set (kHighlight, kSetTransparency, kGetTransparency or kResetTransparency) - call parent to handle this (useful for isolating)
					if (context.HighlightMethod != HighlightMethod.kSelect)
					{
						// For a defined method other than select, the parent curtain panel
						// performs the highlight. Its method and isolate flag are set to
						// kUndefined and false for that call and restored afterwards, so the
						// caller sees its context unchanged. With kUndefined, this subarea's
						// elements are instead gathered into the transparency id list.
						if (context.HighlightMethod != HighlightMethod.kUndefined)
						{
							// If the parent is not curtain panel data, this method does nothing
							// more here for that highlight method.
							BrxCurtainPanelData parent = mParentData as BrxCurtainPanelData;
							if (parent != null)
							{
								HighlightMethod originalHighlightMethod = context.HighlightMethod;
								context.HighlightMethod = HighlightMethod.kUndefined;

								bool bOriginalContextIsolate = context.IsolateElements;
								context.IsolateElements = false;

								parent.highlight(context);

								context.HighlightMethod = originalHighlightMethod;
								context.IsolateElements = bOriginalContextIsolate;
							}
						}
						else
						{
							//Get elements for isolate
							BrxBuildingBookManager.instance().getElementsForIsolate(mElementIds, context.ElementToSetTransparencyIds);
						}
					}
				}

				// Curve isolation has two outcomes. If elements are also highlighted and the
				// parent is curtain panel data, the parent handles it and the method returns
				// early. Otherwise this subarea's own elements are added to the isolate list.
				if (context.IsolateElements && context.HighlightIsolateMethod == BrxEnums.HighlightIsolateMethod.kCurves)
				{
					//Get parent data
					BrxCurtainPanelData parent = mParentData as BrxCurtainPanelData;
					if (context.HighlightElements && parent != null)
					{
						//Prevent this code from being called once again and once again in an infinite loop
						context.HighlightElements = false;

						// The parent is called while HighlightElements is false, so a return into
						// this branch finds the flag off and cannot recurse.
						ResultStatus resTmp = parent.highlight(context);

						// The flag is set back to true before the base call, so the base and the
						// caller see it on again.
						context.HighlightElements = true;

						// When the selection branch already ran, bCallBase is false and the
						// parent's status is returned. Otherwise the base status replaces it.
						if (bCallBase)
							resTmp = base.highlight(context);

						return resTmp;
					}

					//Get elements for isolate
					BrxBuildingBookManager.instance().getElementsForIsolate(mElementIds, context.ElementToIsolateIds);
				}

				// Reached on every path that did not return above. The base runs unless this
				// method handled selection itself, and its status is not used.
				if (bCallBase)
					base.highlight(context);
			}

            // On this path kOk is returned whatever the base or parent reported.
            return ResultStatus.kOk;
		}

        /// <summary>
        /// Register data
        /// </summary>
        /// <param name="registerContextData"></param>
		public override void registerData(
			BrxRegisterContextData registerContextData)
		{
			// A priority query only sets the subelement priority and returns. Nothing is
			// registered during that call.
			if (registerContextData != null &&
				registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				//Set low priority
				registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
				return;
			}

			// Twelve fields are listed for the international building book standard, one for each
			// EFields value from kCount to kQuantityType. kSize and kNotHostBbi have no
			// configuration entry.
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData data = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (data != null)
			{
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaCount);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaName);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaQuantityId);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaWidth);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaHeight);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaThickness);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaArea);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaVolume);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaCircumference);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaIgnore);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaSign);
				data.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiCurtainPanelSubareaQuantityType);
			}

			//Register
			registerData(registerContextData, data);

			//Register fields
			registerFields();
		}

		/// <summary>
		/// Process
		/// </summary>
		/// <param name="processType">Process type</param>
		/// <param name="context">Process context</param>
		public override ResultStatus process(
			ProcessType processType,
			BrxProcessContextData context)
		{
			// Process types without a case here skip the base entirely and end at kOk.
			switch (processType)
			{
				// Calculation is left entirely to the base. Its status is dropped and kOk is
				// returned.
				case ProcessType.kCalculate:
					{
						//Get base value
						base.process(processType, context);
						break;
					}
				// Answers whether a cell can be highlighted for the method passed in
				// context.IntValue. Openings never can and get kFail. For selection the answer
				// depends on the parent: kOk when its element is still in the model,
				// kOkNotInProject when it is not, and kInvalidInput when there is no
				// quantity-element parent. Other methods go to the base.
				case ProcessType.kGetCellHighlighted:
					{
						//Get current
						HighlightMethod hlAllHighlightMethod = (HighlightMethod)context.IntValue;

						//Get subtype
						int nSubtype = -1;
						getFieldValue((int)EFields.kQuantityType, ref nSubtype);
						if (nSubtype == (int)BbiElementQuantityType.kPanelSubareaOpening)
							return ResultStatus.kFail;

						if (hlAllHighlightMethod == HighlightMethod.kSelect)
						{
							BrxQuantityElementBaseData parentData = mParentData as BrxQuantityElementBaseData;
							if (parentData == null)
								return ResultStatus.kInvalidInput;
							if (parentData.ElementId.getElement() != null)
								return ResultStatus.kOk;

							return ResultStatus.kOkNotInProject;
						}

						return base.process(ProcessType.kGetCellHighlighted, context);
					}
				// Sets context.IntValue to 1 when the field in FieldDefinitionData counts as
				// editable-equal and to 0 otherwise. The subtype is applied first, then the check
				// for missing values.
				case ProcessType.kCellEditableEqual:
					{
						if (context == null)
							return ResultStatus.kInvalidInput;
						if (context.FieldDefinitionData == null)
							return ResultStatus.kInvalidInput;
						int nSubtype = -1;
						ResultStatus methodResultStatus = getFieldValue((int)EFields.kQuantityType, ref nSubtype);
						if (methodResultStatus != ResultStatus.kOk)
							return methodResultStatus;

						// For an opening, only width, height and thickness get 1. For a mullion,
						// only the ignore field gets 1. Any other subtype leaves IntValue as the
						// caller set it.
						if (nSubtype == (int)BbiElementQuantityType.kPanelSubareaOpening)
						{
							if ((context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaWidth) || 
								(context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaHeight) || 
								(context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaThickness))
								context.IntValue = 1;
							else
								context.IntValue = 0;
						}
						else if (nSubtype == (int)BbiElementQuantityType.kPanelSubareaMullion)
						{
							if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaIgnore)
								context.IntValue = 1;
							else
								context.IntValue = 0;
						}

						//Fields without a value stay editable
						double dLength = -1;
						// Each measured field is read into a value preset to -1, and a negative
						// value counts as unset. If that field is the one being asked about,
						// IntValue becomes 1 whatever the subtype step decided. Example: an
						// opening whose area reads -1 gets 1 for the area cell, although the
						// subtype step set 0. Only a failed area read ends the method; the other
						// reads ignore their status.
						methodResultStatus = getFieldValue((int)EFields.kArea, ref dLength);
						if (methodResultStatus != ResultStatus.kOk)
							return methodResultStatus;
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaArea &&
							dLength < 0)
							context.IntValue = 1;
						// The preset is reset before each read, so a value left by the previous
						// field cannot be taken for this one's.
						dLength = -1;
						getFieldValue((int)EFields.kWidth, ref dLength);
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaWidth &&
							dLength < 0)
							context.IntValue = 1;
						dLength = -1;
						getFieldValue((int)EFields.kHeight, ref dLength);
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaHeight &&
							dLength < 0)
							context.IntValue = 1;
						dLength = -1;
						getFieldValue((int)EFields.kThickness, ref dLength);
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaThickness &&
							dLength < 0)
							context.IntValue = 1;
						dLength = -1;
						getFieldValue((int)EFields.kCircumference, ref dLength);
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaCircumference &&
							dLength < 0)
							context.IntValue = 1;
						dLength = -1;
						getFieldValue((int)EFields.kVolume, ref dLength);
						if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiCurtainPanelSubareaVolume &&
							dLength < 0)
							context.IntValue = 1;
					}
					break;
				// Hands extra data to the name calculation: two fixed entries always, and a third
				// when context.FoundData is set. A new array replaces any ExtraData already on the
				// context.
				case ProcessType.kCalculateNameOnAddMissingData:
					{
						//Extra data
						BrxIntArray extraDataArray = new BrxIntArray();
						extraDataArray.Add(5);
						extraDataArray.Add(0);

						if (context.FoundData)
							extraDataArray.Add(4);

						context.ExtraData = extraDataArray;
					}
					break;
				// Decides whether a cell can be edited at all. Openings are never editable. For
				// other subtypes only the six measured fields (width, height, thickness, area,
				// volume and circumference) give 1, and everything else gives 0.
				case ProcessType.kCellEditable:
					{
						int nSubtype = -1;
						ResultStatus methodResultStatus = getFieldValue((int)EFields.kQuantityType, ref nSubtype);
						if (methodResultStatus != ResultStatus.kOk)
							return methodResultStatus;

						// The quantity type is read before context is checked. A failed read
						// returns that status, and an opening sets 0 for every field.
						if (nSubtype == (int)BbiElementQuantityType.kPanelSubareaOpening)
							context.IntValue = 0;
						else
						{
							if (context == null)
								return ResultStatus.kInvalidInput;
							BrxFieldDefinitionData definitionData = context.FieldDefinitionData;
							if (definitionData == null)
								return ResultStatus.kInvalidInput;
							switch (definitionData.DataField)
							{
								case BrxEnums.Fields.kBbiCurtainPanelSubareaWidth:
								case BrxEnums.Fields.kBbiCurtainPanelSubareaHeight:
								case BrxEnums.Fields.kBbiCurtainPanelSubareaThickness:
								case BrxEnums.Fields.kBbiCurtainPanelSubareaArea:
								case BrxEnums.Fields.kBbiCurtainPanelSubareaVolume:
								case BrxEnums.Fields.kBbiCurtainPanelSubareaCircumference:
									{
										context.IntValue = 1;
										return ResultStatus.kOk;
									}
								default:
									context.IntValue = 0;
									break;
							}
						}
					}
					break;
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Get data type
		/// </summary>
		/// <returns>Database access data type</returns>
		public override DataType getDataType()
		{
			// A fixed type tag. createNew, createInstance and registerFields use the same
			// kBbiCurtainPanelSubareaData value for this class.
			return DataType.kBbiCurtainPanelSubareaData;
		}

		/// <summary>
		/// Update references on opposite data
		/// </summary>
		/// <param name="oldData">Original data object which is going to be killed</param>
		/// <param name="context">Properties context</param>
		/// <returns>Result status</returns>
		public override ResultStatus update(
			BrxQuantityData oldData,
			BrxPropertiesContext context)
		{
			// The base update status is dropped. The name process is then called with a null
			// context, and because process has no case for kCalculateName it falls through to kOk
			// here.
			base.update(oldData, context);
			//Update name
			process(ProcessType.kCalculateName, null);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Get subarea field value (double valued)
		/// </summary>
		/// <param name="nIndex">Field index</param>
		/// <param name="dValue">Field value</param>
		/// <returns>Result status</returns>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			// Only area and volume are served as general double fields. Any other index returns
			// kNotImplementedYet, so callers can tell an unsupported field from a failed read.
			if (nIndex == (int)EFields.kArea)
				return base.getFieldValueExt((int)EFields.kArea, ref dValue);
			else if (nIndex == (int)EFields.kVolume)
				return base.getFieldValueExt((int)EFields.kVolume, ref dValue);
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// The int overload serves only the quantity type, written into the ref parameter despite
		/// its d prefix. Every other index gives kNotImplementedYet.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
		{
			if (nIndex == (int)EFields.kQuantityType)
				return base.getFieldValueExt((int)EFields.kQuantityType, ref dValue);
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Get subarea field value (bool valued)
		/// </summary>
		/// <param name="nIndex">Field index</param>
		/// <param name="bValue">Field value</param>
		/// <returns>Result status</returns>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			// Only the ignore flag is served as a general bool field.
			if (nIndex == (int)EFields.kIgnore)
				return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Set data to dialog
		/// </summary>
		/// <returns>Result status</returns>
		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			// Uses the same field group name as createProperties and registerFields, with a fresh
			// invisible-columns object on each call.
			BrxInvisibleColumnsData invisibleColumnsData = new BrxInvisibleColumnsData();
            return addInvisiblePropertiesToDialog("FieldGroupBbiCurtainPanelSubarea", context, invisibleColumnsData);
		}

		/// <summary>
		/// Create instance
		/// </summary>
        /// <returns>Created database access instance</returns>
		public static BrxCurtainPanelSubareaData createInstance()
		{
			// The cache manager returns the object held for this data type, which serves as a
			// prototype. Asking it for complete data routes creation through the standard manager,
			// so the result is null when the prototype, the manager or the type check fails.
			BrxCurtainPanelSubareaData data = BrxCacheManager.getObject(DataType.kBbiCurtainPanelSubareaData) as BrxCurtainPanelSubareaData;
			if (data == null)
				return null;

			return data.createNew(NewDataType.kNewCompleteData) as BrxCurtainPanelSubareaData;
		}

		/// <summary>
		/// Register fields
		/// </summary>
		/// <returns>Result status</returns>
		public static ResultStatus registerFields()
		{
			// Starts as kOk and is overwritten by each add call. The returned status is therefore
			// that of the last definition added, the quantity type, and earlier failures do not
			// show in it.
			ResultStatus methodResultStatus = ResultStatus.kOk;
			BrxFieldsManager fieldsManager = BrxFieldsManager.instance();
			if (fieldsManager == null)
				return ResultStatus.kInvalidInput;
			BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
			if (groupData != null)
			{
				// createProperties and setAdditionalDataToDialog pass this same string, so
				// renaming the group here means changing them too.
				groupData.Name.set("FieldGroupBbiCurtainPanelSubarea", false, BrxEnums.Modules.kNone, BrxEnums.Culture.kInvalid);
				groupData.Index = 0;
				groupData.TreeLevels = 0;
				methodResultStatus = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiCurtainPanelSubarea, DataType.kBbiCurtainPanelSubareaData, groupData);

				//Helper stuff
				BrxStringResource resNA = new BrxStringResource();
				// One not-available resource is shared by the width, height, thickness, area,
				// volume, circumference and quantity id fields as the text shown when no value is
				// set.
				if (resNA == null)
					return ResultStatus.kInvalidInput;
				resNA.set("StrValueNotAvailable", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);

				// dataCount stays in scope because the circumference calculation below links it as
				// its count field.
				BrxFieldDefinitionDataInteger dataCount = new BrxFieldDefinitionDataInteger();
				if (dataCount != null)
				{
					dataCount.Name.set("FieldCount", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataCount.UiGroupData = groupData;
					dataCount.UiIndex = 0;
					dataCount.DataIndex = (int)EFields.kCount;
					dataCount.UiEditable = true;
					dataCount.UIColumnCanBeHidden = false;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaCount, dataCount);
				}
				{
					// The name field sits in its own block, so its local variable named data does
					// not clash with the other definitions.
					BrxFieldDefinitionDataString data = new BrxFieldDefinitionDataString();
					if (data != null)
					{
						data.Name.set("FieldElement", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
						data.UiGroupData = groupData;
						data.UiIndex = 1;
						data.DataIndex = (int)EFields.kName;
						data.UiEditable = true;
						data.UiProcessModified = false;
						data.UiReadOnly = false;
						data.UiProcessReadOnly = true;
						data.UiMultiEdit = true;
						data.UIColumnCanBeHidden = false;
						data.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

						methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaName, data);
					}
				}
				// dataSign must exist before the area, volume and circumference definitions,
				// because each of them links it as its sign field.
				BrxFieldDefinitionDataBoolean dataSign = new BrxFieldDefinitionDataBoolean();
				if (dataSign != null)
				{
					dataSign.Name.set("FieldSign", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataSign.UiGroupData = groupData;
					dataSign.UiIndex = 2;
					dataSign.DataIndex = (int)EFields.kSign;
					dataSign.UiEditable = true;
					dataSign.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kUp;
					dataSign.UiReadOnly = false;
					dataSign.UiProcessReadOnly = true;
					dataSign.UiMultiEdit = true;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaSign, dataSign);
				}
				// The three size fields follow one pattern. They use length units, are read-only
				// in the grid but can be overridden, are checked by the length validator and show
				// the not-available text when unset.
				BrxFieldDefinitionDataDouble dataWidth = new BrxFieldDefinitionDataDouble();
				if (dataWidth != null)
				{
					dataWidth.Name.set("FieldWidth", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataWidth.UiGroupData = groupData;
					dataWidth.UiIndex = 3;
					dataWidth.DataIndex = (int)EFields.kWidth;
					dataWidth.UiEditable = true;
					dataWidth.UiUnits = BrxEnums.Units.kLength;
					dataWidth.UiProcessModified = true;
					dataWidth.UiCanBeOverriden = true;
					dataWidth.UiReadOnly = true;
					dataWidth.UiProcessReadOnly = true;
					dataWidth.UiProcessNotAvailable = true;
					dataWidth.UiShowWhenValueNotSet = resNA;
					dataWidth.UiValidationArray.add(fieldsManager.ValidatorLength);

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaWidth, dataWidth);
				}
				BrxFieldDefinitionDataDouble dataHeight = new BrxFieldDefinitionDataDouble();
				if (dataHeight != null)
				{
					dataHeight.Name.set("FieldHeight", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataHeight.UiGroupData = groupData;
					dataHeight.UiIndex = 4;
					dataHeight.DataIndex = (int)EFields.kHeight;
					dataHeight.UiEditable = true;
					dataHeight.UiUnits = BrxEnums.Units.kLength;
					dataHeight.UiProcessModified = true;
					dataHeight.UiCanBeOverriden = true;
					dataHeight.UiReadOnly = true;
					dataHeight.UiProcessReadOnly = true;
					dataHeight.UiProcessNotAvailable = true;
					dataHeight.UiShowWhenValueNotSet = resNA;
					dataHeight.UiValidationArray.add(fieldsManager.ValidatorLength);

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaHeight, dataHeight);
				}
				BrxFieldDefinitionDataDouble dataThickness = new BrxFieldDefinitionDataDouble();
				if (dataThickness != null)
				{
					dataThickness.Name.set("FieldThickness", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataThickness.UiGroupData = groupData;
					dataThickness.UiIndex = 5;
					dataThickness.DataIndex = (int)EFields.kThickness;
					dataThickness.UiEditable = true;
					dataThickness.UiUnits = BrxEnums.Units.kLength;
					dataThickness.UiProcessModified = true;
					dataThickness.UiCanBeOverriden = true;
					dataThickness.UiReadOnly = true;
					dataThickness.UiProcessReadOnly = true;
					dataThickness.UiProcessNotAvailable = true;
					dataThickness.UiShowWhenValueNotSet = resNA;
					dataThickness.UiValidationArray.add(fieldsManager.ValidatorLength);

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaThickness, dataThickness);
				}
				BrxFieldDefinitionDataDouble dataArea = new BrxFieldDefinitionDataDouble();
				// The area definition is attached as the child field of the calculation data for
				// the curtain panel area field, with dataSign as its sign field. The calculation
				// data may be null, in which case no link is made.
				BrxFieldCalculationData fieldCalcDataArea = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiCurtainPanelArea, BrxFieldCalculationData.EType.kBbiCurtainPanelArea);
				if (fieldCalcDataArea != null)
				{
					fieldCalcDataArea.ChildFieldDefinitionData = dataArea;
					fieldCalcDataArea.ChildSignFieldDefinitionData = dataSign;
				}
				if (dataArea != null)
				{
					dataArea.Name.set("FieldArea", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataArea.UiGroupData = groupData;
					dataArea.UiIndex = 6;
					dataArea.DataIndex = (int)EFields.kArea;
					dataArea.UiEditable = true;
					dataArea.UiUnits = BrxEnums.Units.kArea;
					dataArea.UiProcessModified = true;
					dataArea.UiCanBeOverriden = true;
					dataArea.UiProcessCanBeOverriden = true;
					dataArea.UiReadOnly = true;
					dataArea.UiProcessReadOnly = true;
					dataArea.UiProcessNotAvailable = true;
					dataArea.UiShowWhenValueNotSet = resNA;
					dataArea.UiValidationArray.add(fieldsManager.ValidatorArea);
					dataArea.FieldCalculationData = fieldCalcDataArea;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaArea, dataArea);
				}
				BrxFieldDefinitionDataDouble dataVolume = new BrxFieldDefinitionDataDouble();
				// The volume definition is linked to the curtain panel volume field in the same
				// way, with the same calculation type and sign field as the area.
				BrxFieldCalculationData fieldCalcDataVolume = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiCurtainPanelVolume, BrxFieldCalculationData.EType.kBbiCurtainPanelArea);
				if (fieldCalcDataVolume != null)
				{
					fieldCalcDataVolume.ChildFieldDefinitionData = dataVolume;
					fieldCalcDataVolume.ChildSignFieldDefinitionData = dataSign;
				}
				if (dataVolume != null)
				{
					dataVolume.Name.set("FieldVolume", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataVolume.UiGroupData = groupData;
					dataVolume.UiIndex = 7;
					dataVolume.DataIndex = (int)EFields.kVolume;
					dataVolume.UiEditable = true;
					dataVolume.UiUnits = BrxEnums.Units.kVolume;
					dataVolume.UiProcessModified = true;
					dataVolume.UiCanBeOverriden = true;
					dataVolume.UiProcessCanBeOverriden = true;
					dataVolume.UiReadOnly = true;
					dataVolume.UiProcessReadOnly = true;
					dataVolume.UiProcessNotAvailable = true;
					dataVolume.UiShowWhenValueNotSet = resNA;
					dataVolume.UiValidationArray.add(fieldsManager.ValidatorVolume);
					dataVolume.FieldCalculationData = fieldCalcDataVolume;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaVolume, dataVolume);
				}
				BrxFieldDefinitionDataDouble dataCircumference = new BrxFieldDefinitionDataDouble();
				// Circumference uses the kIgnoreSignCount calculation type and, unlike area and
				// volume, also links the count field as its count child.
				BrxFieldCalculationData fieldCalcDataCircumference = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiCurtainPanelCircumference, BrxFieldCalculationData.EType.kIgnoreSignCount);
				if (fieldCalcDataCircumference != null)
				{
					fieldCalcDataCircumference.ChildFieldDefinitionData = dataCircumference;
					fieldCalcDataCircumference.ChildSignFieldDefinitionData = dataSign;
					fieldCalcDataCircumference.ChildCountFieldDefinitionData = dataCount;
				}
				if (dataCircumference != null)
				{
					dataCircumference.Name.set("FieldCircumference", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataCircumference.UiGroupData = groupData;
					dataCircumference.UiIndex = 8;
					dataCircumference.DataIndex = (int)EFields.kCircumference;
					dataCircumference.UiEditable = true;
					dataCircumference.UiUnits = BrxEnums.Units.kLength;
					dataCircumference.UiProcessModified = true;
					dataCircumference.UiCanBeOverriden = true;
					dataCircumference.UiProcessCanBeOverriden = true;
					dataCircumference.UiReadOnly = true;
					dataCircumference.UiProcessReadOnly = true;
					dataCircumference.UiProcessNotAvailable = true;
					dataCircumference.UiShowWhenValueNotSet = resNA;
					dataCircumference.UiValidationArray.add(fieldsManager.ValidatorLength);
					dataCircumference.FieldCalculationData = fieldCalcDataCircumference;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaCircumference, dataCircumference);
				}
				// Quantity ids form a sorted integer array with no units or validator.
				// setQuantityId appends to this field.
				BrxFieldDefinitionDataIntegerArray dataQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (dataQuantityId != null)
				{
					dataQuantityId.Name.set("FieldQuantityId", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataQuantityId.UiGroupData = groupData;
					dataQuantityId.UiIndex = 9;
					dataQuantityId.DataIndex = (int)EFields.kQuantityId;
					dataQuantityId.UiEditable = true;
					dataQuantityId.Sorted = true;
					dataQuantityId.UiShowWhenValueNotSet = resNA;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaQuantityId, dataQuantityId);
				}
				// The ignore field uses the yes/no format and the bool validator. It is also
				// stored on the group as its ignore field definition.
				BrxFieldDefinitionDataBoolean dataIgnore = new BrxFieldDefinitionDataBoolean();
				if (dataIgnore != null)
				{
					dataIgnore.Name.set("FieldIgnore", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataIgnore.UiGroupData = groupData;
					dataIgnore.UiIndex = 10;
					dataIgnore.DataIndex = (int)EFields.kIgnore;
					dataIgnore.UiEditable = true;
					dataIgnore.UiReadOnly = false;
					dataIgnore.UiProcessModified = true;
					dataIgnore.UiProcessReadOnly = true;
					dataIgnore.UiProcessNotAvailable = true;
					dataIgnore.UiMultiEdit = true;
					dataIgnore.UiValidationArray.add(fieldsManager.ValidatorBool);
					dataIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
					dataIgnore.UIColumnCanBeHidden = false;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaIgnore, dataIgnore);
					groupData.IgnoreFieldDefinitionData = dataIgnore;
				}
				// The quantity type is shown as an enum item through the building part type enum
				// handle. The group keeps it as its child data type field, which process reads to
				// tell openings and mullions apart.
				BrxFieldDefinitionDataInteger dataQuantityType = new BrxFieldDefinitionDataInteger();
				BrxBuildingPartTypeEnumHandleData enumHandleData = new BrxBuildingPartTypeEnumHandleData();
				if (dataQuantityType != null)
				{
					dataQuantityType.Name.set("FieldQuantityType", true, BrxEnums.Modules.kBrxBase, BrxEnums.Culture.kNeutral);
					dataQuantityType.UiGroupData = groupData;
					dataQuantityType.UiIndex = 12;
					dataQuantityType.DataIndex = (int)EFields.kQuantityType;
					dataQuantityType.UiEditable = true;
					dataQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
					dataQuantityType.EnumHandleData = enumHandleData;
					dataQuantityType.MainDataIdValue = (int)BrxEnums.DataType.kBrxQuantityData;

					methodResultStatus = fieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiCurtainPanelSubareaQuantityType, dataQuantityType);
					groupData.ChildDataTypeFieldDefinitionData = dataQuantityType;
				}
			}
			return methodResultStatus;
		}

		/// <summary>
		/// Set quantity id
		/// </summary>
		/// <param name="elem"></param>
		/// <param name="bodyCentroid"></param>
		/// <returns></returns>
		public ResultStatus setQuantityId(
			Element elem,
			XYZ bodyCentroid,
			bool bCreateUniqueQuantityId)
		{
            // Appends to the quantity-id field array the id of the quantity-id data for this
            // element and body centroid. It takes an existing entry when the manager reports
            // kAlreadyInList and otherwise creates one on the element's level. With
            // bCreateUniqueQuantityId false, nothing is looked up and kOk is returned after an
            // empty loop.
            using (BrxArray clArrayQuantityIdData = new BrxArray())
            {
                BrxBbiQuantityIdData quantityIdData = null;
                BrxIntArray intArrayQuantityId = null;
                if (elem == null)
                    return ResultStatus.kInvalidInput;
                // A missing element or quantity-id array stops the method with kInvalidInput
                // before the manager is asked.
                getFieldValue((int)EFields.kQuantityId, ref intArrayQuantityId);
                if (intArrayQuantityId == null)
                    return ResultStatus.kInvalidInput;
                if (bCreateUniqueQuantityId)
                {
                    // An existing entry counts only with the kAlreadyInList status and non-null
                    // data. Any other result leads to creation.
                    if (BrxBbiQuantityIdManager.instance().getQuantityId(elem, bodyCentroid, ref quantityIdData) == ResultStatus.kAlreadyInList &&
                        quantityIdData != null)
                        clArrayQuantityIdData.add(quantityIdData);
                    else
                    {
                        Level level = null;
                        // The element's level is looked up for the new entry. If none is found,
                        // level stays null and is passed on as is.
                        BrxUtil.getLevel(elem, ref level);
                        if (BrxBbiQuantityIdManager.instance().createQuantityId(elem, bodyCentroid, level, ref quantityIdData) == ResultStatus.kOk &&
                            quantityIdData != null)
                            clArrayQuantityIdData.add(quantityIdData);
                        // The newly created id is appended here directly. The loop below then
                        // finds it already contained and does not add it again.
                        intArrayQuantityId.Add(quantityIdData.Id);
                    }
                }
                // Appends each collected id only when it is not yet present, so repeated calls for
                // the same element keep one entry per id.
                for (int i = 0, nSize = clArrayQuantityIdData.size(); i < nSize; i++)
                {
                    quantityIdData = clArrayQuantityIdData.getAt(i) as BrxBbiQuantityIdData;
                    // A collected entry that is not quantity-id data ends the method with
                    // kInvalidInput. Ids added before it stay in the array.
                    if (quantityIdData == null)
                        return ResultStatus.kInvalidInput;
                    if (!intArrayQuantityId.Contains(quantityIdData.Id))
                        intArrayQuantityId.Add(quantityIdData.Id);
                }
            }
            return ResultStatus.kOk;
		}

		/// <summary>
		/// Set quantity id
		/// </summary>
		/// <param name="elem"></param>
		/// <param name="bCreateUniqueQuantityId"></param>
		/// <returns></returns>
		public ResultStatus setQuantityId(
			Element elem,
			bool bCreateUniqueQuantityId)
		{
            // Works like the centroid overload, but an existing entry is found by the element's id
            // with a kOk status, and creation takes only the element and its level.
            using (BrxArray clArrayQuantityIdData = new BrxArray())
            {
                BrxBbiQuantityIdData quantityIdData = null;
                BrxIntArray intArrayQuantityId = null;
                if (elem == null)
                    return ResultStatus.kInvalidInput;
                getFieldValue((int)EFields.kQuantityId, ref intArrayQuantityId);
                if (intArrayQuantityId == null)
                    return ResultStatus.kInvalidInput;
                if (bCreateUniqueQuantityId)
                {
                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elem.Id, ref quantityIdData) == ResultStatus.kOk &&
                        quantityIdData != null)
                        clArrayQuantityIdData.add(quantityIdData);
                    else
                    {
                        Level level = null;
                        BrxUtil.getLevel(elem, ref level);
                        if (BrxBbiQuantityIdManager.instance().createQuantityId(elem, level, ref quantityIdData) == ResultStatus.kOk &&
                        quantityIdData != null)
                            clArrayQuantityIdData.add(quantityIdData);
                        // As in the other overload, the created id is appended before the loop,
                        // and the Contains check there keeps it from being added a second time.
                        intArrayQuantityId.Add(quantityIdData.Id);
                    }
                }
                // Appends each collected id at most once, so calling this again for the same
                // element leaves the array unchanged.
                for (int i = 0, nSize = clArrayQuantityIdData.size(); i < nSize; i++)
                {
                    quantityIdData = clArrayQuantityIdData.getAt(i) as BrxBbiQuantityIdData;
                    if (quantityIdData == null)
                        return ResultStatus.kInvalidInput;
                    if (!intArrayQuantityId.Contains(quantityIdData.Id))
                        intArrayQuantityId.Add(quantityIdData.Id);
                }
            }
            return ResultStatus.kOk;
		}
        #endregion
	}
}
