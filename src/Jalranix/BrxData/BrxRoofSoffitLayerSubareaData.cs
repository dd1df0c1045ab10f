/*
 * Holds the quantity data of one subarea under a BrxRoofSoffitLayerData parent and connects it to
 * the field, property-grid and highlighting handling of its base class. Numbered field slots are
 * read and written through the base getFieldValue and setFieldValue: surface, volume, side area,
 * circumference, sign, thickness, ignore, quantity type and quantity ids. The class itself keeps
 * the element ids and face geometry behind those quantities. registerFields defines the slots,
 * registerData ties them to the international standard, and createNew and createInstance build
 * instances through the standard manager and the cache. Changing the ignore flag climbs through
 * the parent layer to the BrxRoofSoffitData grandparent and updates matching subareas in sibling
 * layers. highlight hands part of its work to the parent layer.
 */
namespace Jalranix.BrxData
{
	using global::Jalranix.BrxUtils;

	using global::Jalranix.BrxEnums;

	using global::Jalranix.BrxGeometry;

	using global::Jalranix.BrxData.BrxProperties;

	using global::Jalranix.BrxDataManagers;

	using global::Jalranix.BrxUi;

	using global::Autodesk.Revit.DB;

	using global::System.Collections;

	using global::System.Collections.Generic;

	using global::System.Drawing;

	using global::System.Runtime.ExceptionServices;

	using global::System.Runtime.InteropServices;

	using global::System.Windows.Forms;

	/// <summary>
	/// Subarea record whose mParentData is expected to be a BrxRoofSoffitLayerData, with a
	/// BrxRoofSoffitData above that; handleIgnore fails without both. The Guid attribute gives the
	/// class a fixed identity for COM interop.
	/// </summary>
	[Guid("A60CE688-4D89-4860-A489-CA7D3ED79ADB")]
	public class BrxRoofSoffitLayerSubareaData : BrxQuantityElementBaseData
	{
		/// <summary>
		/// Local slot numbers for getFieldValue and setFieldValue. Each value matches the DataIndex
		/// that registerFields gives the same field; for example kSurface = 4 is the surface
		/// field's DataIndex. kNone marks no field, and kSize is one past the highest registered
		/// slot, which is 11.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kCount = 0,
			kName = 1,
			kSign = 2,
			kThickness = 3,
			kSurface = 4,
			kVolume = 5,
			kSideArea = 6,
			kCircumference = 7,
			kQuantityId = 8,
			kIgnore = 9,
			kQuantityType = 10,
			kHostQuantityId = 11,
			kSize = 12,
			kAllElementIds = EFieldsDEU.kSize,
			kBottomFaceFinish
		}

		/// <summary>
		/// Further slot numbers that continue after EFields.kSize (12). kSize here, 14, is reused
		/// as EFields.kAllElementIds. registerFields registers no field with these indices.
		/// </summary>
		public enum EFieldsDEU
		{
			kSurfaceVOB = 12,
			kVolumeVOB = 13,
			kSize = 14
		}

		/// <summary>
		/// Revit elements that make up this subarea. The array is returned as the data id for
		/// context 2, walked for transparency and isolation highlighting, and scanned by process.
		/// </summary>
		protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();

		/// <summary>
		/// Solids kept alongside the subarea. Within this class the list is only exposed and
		/// replaced as a whole in copyFrom.
		/// </summary>
		protected readonly List<BrxSolid> mSolidSolids = new List<BrxSolid>();

		/// <summary>
		/// One entry per side-area face, appended by addFacesSideArea and addFacesSideAreaExtra.
		/// highlight draws these entries as hatching and counts them toward the context's face
		/// total.
		/// </summary>
		protected readonly List<BrxFaceData> mFacesSideArea = new List<BrxFaceData>();

		/// <summary>
		/// Single face whose GridLines are drawn for material highlighting. copyFrom copies into
		/// this instance rather than replacing it, and Dispose releases it.
		/// </summary>
		protected readonly BrxFaceData mFaceCircumference = new BrxFaceData();

		public BrxElementIdArray ElementIds
		{
			get
			{
				return mElementIds;
			}
		}

		public List<BrxSolid> SolidSolids
		{
			get
			{
				return mSolidSolids;
			}
		}

		public List<BrxFaceData> FacesSideArea
		{
			get
			{
				return mFacesSideArea;
			}
		}

		public BrxFaceData FaceCircumference
		{
			get
			{
				return mFaceCircumference;
			}
		}

		/// <summary>
		/// Only refines the base result. For context 5 against another subarea, it returns 0 when
		/// surface, volume, side area, circumference, sign, thickness and ignore all compare equal.
		/// Otherwise it returns the base result unchanged, so it can report equality but never an
		/// order of its own. Count, name and quantity ids are not checked, so two subareas that
		/// differ only there count as equal. Any other context or object type gets the base result.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int baseResult = base.CompareTo(obj, context);
			BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData;
			if (context == 5 && (brxRoofSoffitLayerSubareaData = (obj as BrxRoofSoffitLayerSubareaData)) != null)
			{
				// The two doubles are reused for every numeric slot; each pair of getFieldValue
				// calls overwrites them before the comparison.
				double theFirst = 0.0;
				double theSecond = 0.0;
				base.getFieldValue(4, ref theFirst);
				brxRoofSoffitLayerSubareaData.getFieldValue(4, ref theSecond);
				if (BrxUtilDb.compare(theFirst, theSecond) != 0)
				{
					return baseResult;
				}
				base.getFieldValue(5, ref theFirst);
				brxRoofSoffitLayerSubareaData.getFieldValue(5, ref theSecond);
				if (BrxUtilDb.compare(theFirst, theSecond) != 0)
				{
					return baseResult;
				}
				base.getFieldValue(6, ref theFirst);
				brxRoofSoffitLayerSubareaData.getFieldValue(6, ref theSecond);
				if (BrxUtilDb.compare(theFirst, theSecond) != 0)
				{
					return baseResult;
				}
				base.getFieldValue(7, ref theFirst);
				brxRoofSoffitLayerSubareaData.getFieldValue(7, ref theSecond);
				if (BrxUtilDb.compare(theFirst, theSecond) != 0)
				{
					return baseResult;
				}
				// Flags are compared as 1 or 0, so the same numeric compare covers sign and
				// ignore.
				bool theFirstFlag = false;
				bool theSecondFlag = false;
				base.getFieldValue(2, ref theFirstFlag);
				brxRoofSoffitLayerSubareaData.getFieldValue(2, ref theSecondFlag);
				if (BrxUtilDb.compare(theFirstFlag ? 1 : 0, theSecondFlag ? 1 : 0) != 0)
				{
					return baseResult;
				}
				base.getFieldValue(3, ref theFirst);
				brxRoofSoffitLayerSubareaData.getFieldValue(3, ref theSecond);
				if (BrxUtilDb.compare(theFirst, theSecond) != 0)
				{
					return baseResult;
				}
				base.getFieldValue(9, ref theFirstFlag);
				brxRoofSoffitLayerSubareaData.getFieldValue(9, ref theSecondFlag);
				// This is the only place that returns 0, and it is reached only after all six
				// earlier slots matched.
				if (BrxUtilDb.compare(theFirstFlag ? 1 : 0, theSecondFlag ? 1 : 0) == 0)
				{
					return 0;
				}
				return baseResult;
			}
			return baseResult;
		}

		/// <summary>
		/// kNewInstance gives a bare object with empty lists. Every other request goes through the
		/// standard manager's createData for this data type. It returns null with a debug message
		/// if no manager is set or if the created object is not a subarea.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			if (newDataType == NewDataType.kNewInstance)
			{
				return new BrxRoofSoffitLayerSubareaData();
			}
			BrxIData data = null;
			BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxRoofSoffitLayerSubareaData"));
				return null;
			}
			standardManager.createData(ref data, DataType.kBbiRoofSoffitLayerSubareaData);
			if (!(data is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData))
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxRoofSoffitLayerSubareaData"));
				return null;
			}
			return brxRoofSoffitLayerSubareaData;
		}

		/// <summary>
		/// Copies only from another subarea; any other object is ignored, including its base state.
		/// Element ids are replaced. The two lists take the source's entries as they are, with no
		/// per-entry copy here. The circumference face is copied into this object's own instance,
		/// so that instance remains the one this object disposes.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			if (obj is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData)
			{
				mElementIds.clear();
				mElementIds.add(brxRoofSoffitLayerSubareaData.mElementIds);
				mSolidSolids.Clear();
				mSolidSolids.AddRange(brxRoofSoffitLayerSubareaData.mSolidSolids);
				mFacesSideArea.Clear();
				mFacesSideArea.AddRange(brxRoofSoffitLayerSubareaData.mFacesSideArea);
				mFaceCircumference.copyFrom(brxRoofSoffitLayerSubareaData.mFaceCircumference);
				// The base copy runs last, after the local ids and geometry are in place.
				base.copyFrom(obj, context);
			}
		}

		/// <summary>
		/// Context 2 identifies the subarea by its element id array, and the live field is handed
		/// out. Any other context uses the base numeric id mnId.
		/// </summary>
		public override object getDataId(int context)
		{
			if (context == 2)
			{
				return mElementIds;
			}
			return mnId;
		}

		/// <summary>
		/// Fails when there is no grid view to fill. The context menu is set up before the base
		/// fills the rows. The columns of the FieldGroupBbiRoofSoffitLayerSubarea group are then
		/// added as invisible columns.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null || context.Properties == null || context.Properties.DataGridView == null)
			{
				return ResultStatus.kFail;
			}
			createContextMenu(context, true, true, true, false, false, false, true);
			base.createProperties(context);
			BrxInvisibleColumnsData brxInvisibleColumnsData = new BrxInvisibleColumnsData();
			return createInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffitLayerSubarea", context, brxInvisibleColumnsData);
		}

		/// <summary>
		/// Walks from the edited property up two parents to the property array array, which must
		/// have a BrxUiPropertyGridView; any missing link returns kFail. Only an ignore edit made
		/// while deleting components does extra work before the base handler runs.
		/// </summary>
		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			if (propertyModified == null)
			{
				return ResultStatus.kFail;
			}
			if (propertyModified.Parent == null)
			{
				return ResultStatus.kFail;
			}
			BrxPropertyArrayArray brxPropertyArrayArray = propertyModified.Parent.Parent;
			if (brxPropertyArrayArray == null)
			{
				return ResultStatus.kFail;
			}
			if (brxPropertyArrayArray.DataGridView == null)
			{
				return ResultStatus.kFail;
			}
			if (!(brxPropertyArrayArray.DataGridView is BrxUiPropertyGridView brxUiPropertyGridView))
			{
				return ResultStatus.kFail;
			}
			if (propertyModified.DataField == Fields.kBbiRoofSoffitLayerSubareaIgnore)
			{
				if (!(brxPropertyArrayArray.CurrentData is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData))
				{
					return ResultStatus.kFail;
				}
				if (context.Type == PropertiesContextType.kDeleteComponents)
				{
					// The grid view's Tag carries the dialog answer from one edited row to the
					// next. An answer given in handleIgnore is therefore reused for later subareas
					// in the same operation instead of asking again.
					TaskDialogButtons buttonPressed = TaskDialogButtons.kNone;
					if (brxUiPropertyGridView.Tag != null)
					{
						buttonPressed = (TaskDialogButtons)brxUiPropertyGridView.Tag;
					}
					bool ignore = false;
					// The ignore flag is read from this object, while handleIgnore runs on the
					// grid's current data. The negated flag is the state passed on.
					base.getFieldValue(9, ref ignore);
					brxRoofSoffitLayerSubareaData.handleIgnore(!ignore, ref buttonPressed);
					brxUiPropertyGridView.Tag = buttonPressed;
					// A cancel in the dialog aborts the transaction and skips the base handler.
					if (buttonPressed == TaskDialogButtons.kCancel)
					{
						return ResultStatus.kTransactionAborted;
					}
				}
			}
			return base.onPropertyModified(propertyModified, context);
		}

		/// <summary>
		/// Spreads an ignore change to subareas in other layers of the same grandparent that carry
		/// the same quantity ids. It needs the resource manager, a layer parent and a
		/// BrxRoofSoffitData grandparent. It returns early for quantity type 5 or when the
		/// grandparent has at most one layer. dlgRes is both input and output: an earlier OK, No or
		/// Cancel is reused without showing a dialog.
		/// </summary>
		protected ResultStatus handleIgnore(bool bIgnore, ref TaskDialogButtons dlgRes)
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (resourceManager == null)
			{
				return ResultStatus.kFail;
			}
			if (!(mParentData is BrxRoofSoffitLayerData brxRoofSoffitLayerData))
			{
				return ResultStatus.kFail;
			}
			if (!(brxRoofSoffitLayerData.ParentData is BrxRoofSoffitData brxRoofSoffitData))
			{
				return ResultStatus.kFail;
			}
			int quantityType = -1;
			BrxIntArray otherQuantityIds = null;
			BrxIntArray quantityIds = null;
			base.getFieldValue(10, ref quantityType);
			if (quantityType == 5)
			{
				return ResultStatus.kOk;
			}
			BrxQuantityDataArray layers = null;
			BrxQuantityDataArray subareas = null;
			// Slot 1 holds the child list, both on the grandparent (its layers) and on each layer
			// (its subareas).
			ResultStatus fieldValue = brxRoofSoffitData.getFieldValue(1, ref layers);
			if (layers != null && layers.size() <= 1)
			{
				return fieldValue;
			}
			// The first pass counts layers that hold a subarea whose quantity ids print the same
			// as this one's, and stops at two. Example: layers A, B and C, where A and B each hold
			// a match. The count reaches 2 at B and the loop breaks, so C is never visited.
			int matchCount = 0;
			fieldValue = base.getFieldValue(8, ref quantityIds);
			if (quantityIds == null)
			{
				return ResultStatus.kFail;
			}
			int i = 0;
			for (int size = layers.size(); i < size; i++)
			{
				brxRoofSoffitLayerData = (layers.getAt(i) as BrxRoofSoffitLayerData);
				if (brxRoofSoffitLayerData == null)
				{
					continue;
				}
				fieldValue = brxRoofSoffitLayerData.getFieldValue(1, ref subareas);
				if (subareas == null)
				{
					continue;
				}
				bool found = false;
				int j = 0;
				for (int subareaCount = subareas.size(); j < subareaCount; j++)
				{
					BrxRoofSoffitLayerSubareaData subareaData = subareas.getAt(j) as BrxRoofSoffitLayerSubareaData;
					if (subareaData == null)
					{
						continue;
					}
					fieldValue = subareaData.getFieldValue(8, ref otherQuantityIds);
					if (otherQuantityIds == null)
					{
						return ResultStatus.kFail;
					}
					// Ids are matched by their string form, so both arrays must print the same
					// items in the same order. The field is registered as sorted.
					if (string.Compare(quantityIds.ToString(), otherQuantityIds.ToString()) == 0)
					{
						found = true;
						break;
					}
				}
				if (found)
				{
					matchCount++;
					if (matchCount > 1)
					{
						break;
					}
				}
			}
			// With at most one matching layer, nothing is shown and nothing changes; fieldValue is
			// returned as it stands.
			if (matchCount > 1)
			{
				switch (dlgRes)
				{
				case TaskDialogButtons.kOk:
				case TaskDialogButtons.kNo:
				case TaskDialogButtons.kCancel:
					break;
				default:
					dlgRes = TaskDialogButtons.kNone;
					// bIgnore selects between the ignore and the consider wording. The dialog's
					// answer replaces dlgRes, so the caller can store it for the next row.
					dlgRes = ((!bIgnore) ? BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_ConsiderSubarea"), resourceManager.getString("TaskDialog_ConsiderSubarea_MainInstructions"), null, TaskDialogButtons.kNo, resourceManager.getString("TaskDialog_ConsiderSubareaAllComponents"), resourceManager.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"), resourceManager.getString("TaskDialog_ConsiderSubareaThisComponent"), resourceManager.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"), null, null, null, null, TaskDialogButtons.kCancel) : BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), resourceManager.getString("TaskDialog_Title_IgnoreSubarea"), resourceManager.getString("TaskDialog_IgnoreSubarea_MainInstructions"), null, TaskDialogButtons.kNo, resourceManager.getString("TaskDialog_IgnoreSubareaAllComponents"), resourceManager.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"), resourceManager.getString("TaskDialog_IgnoreSubareaThisComponent"), resourceManager.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"), null, null, null, null, TaskDialogButtons.kCancel));
					break;
				}
				// Only OK applies the change to the matching subareas; No, Cancel or any other
				// answer leaves them untouched.
				if (dlgRes == TaskDialogButtons.kOk)
				{
					fieldValue = base.getFieldValue(8, ref quantityIds);
					if (quantityIds == null)
					{
						return ResultStatus.kFail;
					}
					// The second pass visits every layer, unlike the counting pass, and updates
					// the first matching subarea in each. In the A, B, C example, both A's and B's
					// matches get bIgnore.
					i = 0;
					for (int size2 = layers.size(); i < size2; i++)
					{
						brxRoofSoffitLayerData = (layers.getAt(i) as BrxRoofSoffitLayerData);
						if (brxRoofSoffitLayerData == null)
						{
							continue;
						}
						fieldValue = brxRoofSoffitLayerData.getFieldValue(1, ref subareas);
						if (subareas == null)
						{
							continue;
						}
						BrxRoofSoffitLayerSubareaData matchingSubarea = null;
						int j = 0;
						for (int subareaCount = subareas.size(); j < subareaCount; j++)
						{
							BrxRoofSoffitLayerSubareaData subareaData = subareas.getAt(j) as BrxRoofSoffitLayerSubareaData;
							if (subareaData == null)
							{
								continue;
							}
							fieldValue = subareaData.getFieldValue(8, ref otherQuantityIds);
							if (otherQuantityIds == null)
							{
								return ResultStatus.kFail;
							}
							if (string.Compare(quantityIds.ToString(), otherQuantityIds.ToString()) == 0)
							{
								matchingSubarea = subareaData;
								break;
							}
						}
						if (matchingSubarea != null)
						{
							matchingSubarea.setFieldValue(9, bIgnore);
							// Records the change in the matched subarea's ModifiedFields, inserted
							// in sorted order.
							matchingSubarea.ModifiedFields.addSorted(402);
						}
					}
				}
			}
			// Returns the status of the last getFieldValue call, not a summary of the updates
			// made.
			return fieldValue;
		}

		/// <summary>
		/// The base fills the dialog first. Any non-zero status from it is returned before the
		/// invisible columns are added.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			ResultStatus resultStatus = base.setDataToDialog(context);
			if (resultStatus != 0)
			{
				return resultStatus;
			}
			BrxInvisibleColumnsData brxInvisibleColumnsData = new BrxInvisibleColumnsData();
			return addInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffitLayerSubarea", context, brxInvisibleColumnsData);
		}

		/// <summary>
		/// A priority query is answered with kSubelementData and ends there. Otherwise the twelve
		/// subarea fields are added to a quantity configuration for the international standard.
		/// That configuration is registered, and then the field definitions themselves are
		/// registered.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
				return;
			}
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			if (brxQuantityConfigurationData != null)
			{
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaCount);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaName);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaSign);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaThickness);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaSurface);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaVolume);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaSideArea);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaCircumference);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaQuantityId);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaIgnore);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaQuantityType);
				brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSoffitLayerSubareaHostQuantityId);
			}
			registerData(registerContextData, brxQuantityConfigurationData);
			registerFields();
		}

		/// <summary>
		/// Works in phases on the shared BrxHighlightContext. A counting pass only adds to the face
		/// total. Otherwise the method draws or collects for the current highlight method, then
		/// handles isolation, then calls the base highlight unless transparency already handled the
		/// elements. The scratch curve array is disposed on every return path.
		/// </summary>
		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
			using (CurveArray curveArray = new CurveArray())
			{
				bool callBaseHighlight = true;
				if (brxHighlightContext == null)
				{
					return ResultStatus.kFail;
				}
				// Counting pass: area hatch adds one per side-area face, and material adds one
				// when the circumference face has grid lines. For example, 3 side faces on a
				// running total of 5 gives 8. Nothing is drawn.
				if (brxHighlightContext.CountFacesForHighlightEnabled)
				{
					if (brxHighlightContext.HighlightMethod == HighlightMethod.kAreaHatch)
					{
						brxHighlightContext.TotalCountOfFacesForHighlight = mFacesSideArea.Count + brxHighlightContext.TotalCountOfFacesForHighlight;
					}
					else if (brxHighlightContext.HighlightMethod == HighlightMethod.kMaterial && mFaceCircumference.GridLines != null && mFaceCircumference.GridLines.Size > 0)
					{
						brxHighlightContext.TotalCountOfFacesForHighlight = brxHighlightContext.TotalCountOfFacesForHighlight + 1;
					}
					return ResultStatus.kOk;
				}
				if (brxHighlightContext.HighlightElements)
				{
					if (brxHighlightContext.HighlightMethod == HighlightMethod.kTransparency)
					{
						// Transparency collects element ids instead of drawing, so the base
						// highlight is skipped later.
						callBaseHighlight = false;
						int quantityType = 0;
						base.getFieldValue(10, ref quantityType);
						// For quantity type 3, when the parent layer comes from an original part,
						// that part's element is added instead of this subarea's own elements.
						if (quantityType == 3 && mParentData is BrxRoofSoffitLayerData originalLayerData && originalLayerData.IsFromOriginalPart)
						{
							brxHighlightContext.ElementIds.add(originalLayerData.OriginalPartElement.ElementId);
						}
						else
						{
							int i = 0;
							for (int size = mElementIds.Size; i < size; i++)
							{
								Element elementAt = mElementIds.getElementAt(i);
								if (elementAt != null)
								{
									brxHighlightContext.ElementIds.add(elementAt.Id);
								}
							}
						}
					}
					else if (brxHighlightContext.HighlightMethod == HighlightMethod.kAreaHatch)
					{
						foreach (BrxFaceData faceData in mFacesSideArea)
						{
							// The same curve array is filled for each face and passed to the
							// context straight away.
							faceData.generateHashLines(brxHighlightContext, curveArray);
							brxHighlightContext.addCurves(curveArray, 1);
						}
					}
					else if (brxHighlightContext.HighlightMethod == HighlightMethod.kMaterial && mFaceCircumference.GridLines != null)
					{
						brxHighlightContext.addCurves(mFaceCircumference.GridLines, true, 1);
					}
					// Every method except transparency and undefined also asks the parent layer to
					// highlight. The layer is called with the method set to undefined and
					// isolation switched off. Both settings are restored afterwards, so the
					// caller's context is left as it was.
					if (brxHighlightContext.HighlightMethod != HighlightMethod.kTransparency)
					{
						if (brxHighlightContext.HighlightMethod != HighlightMethod.kUndefined)
						{
							BrxRoofSoffitLayerData brxRoofSoffitLayerData2 = mParentData as BrxRoofSoffitLayerData;
							if (brxRoofSoffitLayerData2 != null)
							{
								HighlightMethod highlightMethod = brxHighlightContext.HighlightMethod;
								brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
								bool isolateElements = brxHighlightContext.IsolateElements;
								brxHighlightContext.IsolateElements = false;
								brxRoofSoffitLayerData2.highlight(brxHighlightContext);
								brxHighlightContext.HighlightMethod = highlightMethod;
								brxHighlightContext.IsolateElements = isolateElements;
							}
						}
						else
						{
							// Undefined method: gathers the related elements of each subarea
							// element into a copy of the transparency set. The ids already in that
							// set are then removed, so only newly found ids remain. Those are
							// passed with the context's set to getElementsForIsolate.
							using (BrxElementIdArray transparencyIds = new BrxElementIdArray())
							{
								transparencyIds.copyFrom(brxHighlightContext.ElementToSetTransparencyIds);
								int i = 0;
								for (; i < mElementIds.Count; i++)
								{
									BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, transparencyIds);
								}
								transparencyIds.remove(brxHighlightContext.ElementToSetTransparencyIds);
								BrxBuildingBookManager.instance().getElementsForIsolate(transparencyIds, brxHighlightContext.ElementToSetTransparencyIds);
							}
						}
					}
				}
				if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kTransparency)
				{
					// When elements are highlighted and a parent layer exists, isolation is handed
					// to the layer with HighlightElements switched off, then switched back on. The
					// base highlight still runs unless transparency handled the elements. The
					// returned status comes from the base if it ran, otherwise from the layer.
					if (brxHighlightContext.HighlightElements && mParentData is BrxRoofSoffitLayerData brxRoofSoffitLayerData3)
					{
						brxHighlightContext.HighlightElements = false;
						ResultStatus result = brxRoofSoffitLayerData3.highlight(brxHighlightContext);
						brxHighlightContext.HighlightElements = true;
						if (callBaseHighlight)
						{
							result = base.highlight(obj);
						}
						return result;
					}
					// In the remaining cases, isolation collects related elements into the isolate
					// set in the same way as the undefined branch above.
					using (BrxElementIdArray isolateIds = new BrxElementIdArray())
					{
						isolateIds.copyFrom(brxHighlightContext.ElementToIsolateIds);
						int j = 0;
						for (; j < mElementIds.Count; j++)
						{
							BrxUtil.getRelatedElements(mElementIds.getElementAt(j), true, true, isolateIds);
						}
						isolateIds.remove(brxHighlightContext.ElementToIsolateIds);
						BrxBuildingBookManager.instance().getElementsForIsolate(isolateIds, brxHighlightContext.ElementToIsolateIds);
					}
				}
				if (callBaseHighlight)
				{
					base.highlight(obj);
				}
				return ResultStatus.kOk;
			}
		}

		public override DataType getDataType()
		{
			return DataType.kBbiRoofSoffitLayerSubareaData;
		}

		/// <summary>
		/// Answers queries from the field framework by ProcessType, mostly by writing
		/// context.IntValue. Branches that finish normally, and unhandled types, return kOk.
		/// </summary>
		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			if (processType == ProcessType.kComparison)
			{
				base.process(ProcessType.kComparison, context);
			}
			else if (processType == ProcessType.kNonModifiableForHighlight)
			{
				// For this query, context.IntValue carries the highlight method in.
				HighlightMethod highlightMethod = (HighlightMethod)context.IntValue;
				int quantityType = -1;
				base.getFieldValue(10, ref quantityType);
				// Quantity type 5 is reported as invalid for highlighting before the method is
				// looked at.
				if (quantityType == 5)
				{
					return ResultStatus.kInvalidInput;
				}
				if (highlightMethod == HighlightMethod.kTransparency)
				{
					Element element = null;
					// For quantity type 3 the element comes from the grandparent's ElementId.
					// Otherwise the loop keeps whatever mElementIds returns for its last index,
					// which may be null. Either way, a null element gives kNotFound.
					if (quantityType == 3)
					{
						if (!(mParentData is BrxQuantityElementBaseData brxQuantityElementBaseData))
						{
							return ResultStatus.kFail;
						}
						if (brxQuantityElementBaseData.ParentData == null)
						{
							return ResultStatus.kFail;
						}
						brxQuantityElementBaseData = (brxQuantityElementBaseData.ParentData as BrxQuantityElementBaseData);
						element = brxQuantityElementBaseData.ElementId.getElement();
					}
					else
					{
						int i = 0;
						for (int size = mElementIds.Size; i < size; i++)
						{
							element = mElementIds.getElementAt(i);
						}
					}
					if (element == null)
					{
						return ResultStatus.kNotFound;
					}
				}
				else
				{
					ResultStatus result = base.process(ProcessType.kNonModifiableForHighlight, context);
					if (result != 0)
					{
						return result;
					}
				}
			}
			else if (processType == ProcessType.kSetValueAllowedForModification)
			{
				// IntValue 1 marks a field as modifiable. For quantity type 5 no field is.
				// Otherwise only thickness, volume, surface, side area and circumference are. A
				// failed read of the type returns that read's status.
				int quantityType = -1;
				ResultStatus fieldValue = base.getFieldValue(10, ref quantityType);
				if (fieldValue != 0)
				{
					return fieldValue;
				}
				if (quantityType == 5)
				{
					context.IntValue = 0;
				}
				else
				{
					if (context == null)
					{
						return ResultStatus.kFail;
					}
					BrxFieldDefinitionData fieldDefinitionData = context.FieldDefinitionData;
					if (fieldDefinitionData == null)
					{
						return ResultStatus.kFail;
					}
					switch (fieldDefinitionData.DataField)
					{
					case Fields.kBbiRoofSoffitLayerSubareaThickness:
					case Fields.kBbiRoofSoffitLayerSubareaVolume:
					case Fields.kBbiRoofSoffitLayerSubareaSurface:
					case Fields.kBbiRoofSoffitLayerSubareaSideArea:
					case Fields.kBbiRoofSoffitLayerSubareaCircumference:
						context.IntValue = 1;
						break;
					default:
						context.IntValue = 0;
						break;
					}
				}
			}
			else if (processType == ProcessType.kNonNegative)
			{
				// IntValue 1 flags the queried field. For quantity type 5 only thickness is
				// flagged, and for type 3 only ignore. Other types leave IntValue as the caller
				// set it. Afterwards, a stored surface equal to -9999.0 flags the surface field
				// whatever the type.
				int quantityType = -1;
				if (context == null)
				{
					return ResultStatus.kFail;
				}
				BrxFieldDefinitionData fieldDefinitionData2 = context.FieldDefinitionData;
				if (fieldDefinitionData2 == null)
				{
					return ResultStatus.kFail;
				}
				Fields dataField = fieldDefinitionData2.DataField;
				ResultStatus fieldValue = base.getFieldValue(10, ref quantityType);
				if (fieldValue != 0)
				{
					return fieldValue;
				}
				if (quantityType == 5)
				{
					if (dataField == Fields.kBbiRoofSoffitLayerSubareaThickness)
					{
						context.IntValue = 1;
					}
					else
					{
						context.IntValue = 0;
					}
				}
				else if (quantityType == 3)
				{
					if (dataField == Fields.kBbiRoofSoffitLayerSubareaIgnore)
					{
						context.IntValue = 1;
					}
					else
					{
						context.IntValue = 0;
					}
				}
				double surface = -1.0;
				fieldValue = base.getFieldValue(4, ref surface);
				if (fieldValue != 0)
				{
					return fieldValue;
				}
				if (dataField == Fields.kBbiRoofSoffitLayerSubareaSurface && BrxUtilDb.compare(surface, -9999.0) == CompareStatus.kEquals)
				{
					context.IntValue = 1;
				}
			}
			else if (processType == ProcessType.kUiCanBeOverriden)
			{
				// Hands back a fixed list of ids in ExtraData; 4 is included only when
				// context.FoundData is set.
				BrxIntArray brxIntArray = new BrxIntArray();
				brxIntArray.Add(5);
				brxIntArray.Add(1);
				if (context.FoundData)
				{
					brxIntArray.Add(4);
				}
				brxIntArray.Add(8);
				brxIntArray.Add(15);
				context.ExtraData = brxIntArray;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Maps general field indices to this class's slots: 477 to surface, 480 to volume, 483 to
		/// side area and 507 to circumference. For example, a request for 480 reads slot 5. Any
		/// other index returns kNotImplementedYet.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			switch (nIndex)
			{
			case 477:
				return getFieldValueExt(4, ref dValue);
			case 480:
				return getFieldValueExt(5, ref dValue);
			case 483:
				return getFieldValueExt(6, ref dValue);
			case 507:
				return getFieldValueExt(7, ref dValue);
			default:
				return ResultStatus.kNotImplementedYet;
			}
		}

		/// <summary>
		/// Index 490 reads the quantity type slot, 10; other indices return kNotImplementedYet.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
		{
			if (nIndex == 490)
			{
				return getFieldValueExt(10, ref dValue);
			}
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Index 484 reads the ignore slot, 9; other indices return kNotImplementedYet.
		/// </summary>
		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == 484)
			{
				return getFieldValueExt(9, ref bValue);
			}
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Turns curve loops into one side-area face. The loops are changed in place: converted to
		/// lines and arcs, grouped into loops, oriented, then collinear pieces joined, in that
		/// order. Joining writes to a clone of curve, so the face keeps the caller's curve; curve
		/// is cloned and therefore must not be null. The normal is stored as a unit vector. The
		/// method fails only on a null array.
		/// </summary>
		public ResultStatus addFacesSideArea(CurveArrArray faceArray, Curve curve, XYZ normal)
		{
			BrxFaceData brxFaceData = null;
			Curve originalCurve = curve;
			if (faceArray == null)
			{
				return ResultStatus.kFail;
			}
			BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);
			BrxGeometryUtils.getCurveLoops(faceArray, true);
			BrxGeometryUtils.orientCurves(faceArray);
			Curve joinedCurve = curve.Clone();
			BrxGeometryUtils.joinCollinearCurves(faceArray, true, true, ref joinedCurve);
			brxFaceData = new BrxFaceData();
			// Null loops are skipped; an array with no usable loops still yields a face, which is
			// added.
			foreach (CurveArray item in faceArray)
			{
				if (item != null)
				{
					brxFaceData.addLoop(item);
				}
			}
			brxFaceData.Curve = originalCurve;
			brxFaceData.Normal = normal.Normalize();
			mFacesSideArea.Add(brxFaceData);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Adds one face per non-null curve array, storing that array as the face's grid lines. It
		/// adds one more face built from face when face is given. With both inputs null it adds
		/// nothing and still returns kOk.
		/// </summary>
		public ResultStatus addFacesSideAreaExtra(CurveArrArray curves, Face face)
		{
			if (curves != null)
			{
				foreach (CurveArray curve in curves)
				{
					if (curve == null)
					{
						continue;
					}
					BrxFaceData brxFaceData = new BrxFaceData();
					if (brxFaceData != null)
					{
						brxFaceData.GridLines = curve;
						mFacesSideArea.Add(brxFaceData);
					}
				}
			}
			if (face != null)
			{
				BrxFaceData brxFaceData = new BrxFaceData();
				if (brxFaceData == null)
				{
					return ResultStatus.kFail;
				}
				brxFaceData.setGeometry(face);
				mFacesSideArea.Add(brxFaceData);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Defines the field group and its twelve field definitions with the fields manager.
		/// DataIndex is the slot that getFieldValue uses and matches EFields. UiIndex sets the
		/// column order: 1, 2, 3, 6, 7, 9, 11, 12, 14, 15, 16, 17. resultStatus is overwritten by
		/// each addFieldDefinition, so only the last registration's status is returned.
		/// </summary>
		public static ResultStatus registerFields()
		{
			ResultStatus resultStatus = ResultStatus.kOk;
			BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
			BrxStringResource brxStringResource = new BrxStringResource();
			if (brxStringResource == null)
			{
				return ResultStatus.kFail;
			}
			// One not-available text, shared by the thickness, host quantity id and circumference
			// fields, is shown when their values are not set.
			brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
			if (brxFieldsManager == null)
			{
				return ResultStatus.kFail;
			}
			BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
			if (brxFieldDefinitionGroupData != null)
			{
				brxFieldDefinitionGroupData.Name.set("FieldGroupBbiRoofSoffitLayerSubarea", false, Modules.kNone, Culture.kInvalid);
				brxFieldDefinitionGroupData.Index = 0;
				resultStatus = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiRoofSoffitLayerSubarea, DataType.kBbiRoofSoffitLayerSubareaData, brxFieldDefinitionGroupData);
				BrxFieldDefinitionDataInteger countField = new BrxFieldDefinitionDataInteger();
				if (countField != null)
				{
					countField.Name.set("FieldCount", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					countField.UiGroupData = brxFieldDefinitionGroupData;
					countField.UiIndex = 1;
					countField.DataIndex = 0;
					countField.UiEditable = true;
					countField.UIColumnCanBeHidden = false;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaCount, countField);
				}
				BrxFieldDefinitionDataString nameField = new BrxFieldDefinitionDataString();
				if (nameField != null)
				{
					nameField.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					nameField.UiGroupData = brxFieldDefinitionGroupData;
					nameField.UiIndex = 2;
					nameField.DataIndex = 1;
					nameField.UiEditable = true;
					nameField.UiProcessModified = false;
					nameField.UiReadOnly = false;
					nameField.UiProcessReadOnly = true;
					nameField.UiMultiEdit = true;
					nameField.UIColumnCanBeHidden = false;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaName, nameField);
				}
				BrxFieldDefinitionDataBoolean signField = new BrxFieldDefinitionDataBoolean();
				if (signField != null)
				{
					signField.Name.set("FieldSign", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					signField.UiGroupData = brxFieldDefinitionGroupData;
					signField.UiIndex = 3;
					signField.DataIndex = 2;
					signField.UiEditable = true;
					signField.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kString;
					signField.UiReadOnly = false;
					signField.UiProcessReadOnly = true;
					signField.UiMultiEdit = true;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaSign, signField);
				}
				BrxFieldDefinitionData thicknessField = new BrxFieldDefinitionDataDouble();
				if (thicknessField != null)
				{
					thicknessField.Name.set("FieldThickness", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					thicknessField.UiGroupData = brxFieldDefinitionGroupData;
					thicknessField.UiIndex = 6;
					thicknessField.DataIndex = 3;
					thicknessField.UiEditable = true;
					thicknessField.UiProcessNotAvailable = true;
					thicknessField.UiUnits = global::Jalranix.BrxEnums.Units.kLength;
					thicknessField.UiFilterValue = true;
					thicknessField.UiProcessModified = true;
					thicknessField.UiCanBeOverriden = true;
					thicknessField.UiReadOnly = true;
					thicknessField.UiProcessReadOnly = true;
					thicknessField.UIFilterMask = -2.0;
					thicknessField.UiShowWhenValueNotSet = brxStringResource;
					thicknessField.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					BrxStringResource variableResource = new BrxStringResource();
					if (variableResource == null)
					{
						// An early return here leaves the group and the fields added so far
						// registered.
						return ResultStatus.kFail;
					}
					variableResource.set("Variable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					// Sets the text shown for filtered thickness values; UIFilterMask above is
					// -2.0.
					thicknessField.UiShowWhenFilteredValue = variableResource;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaThickness, thicknessField);
				}
				BrxFieldDefinitionDataIntegerArray quantityIdField = new BrxFieldDefinitionDataIntegerArray();
				if (quantityIdField != null)
				{
					quantityIdField.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					quantityIdField.UiGroupData = brxFieldDefinitionGroupData;
					quantityIdField.UiIndex = 14;
					quantityIdField.DataIndex = 8;
					quantityIdField.UiEditable = true;
					quantityIdField.Sorted = true;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaQuantityId, quantityIdField);
				}
				BrxFieldDefinitionDataBoolean ignoreField = new BrxFieldDefinitionDataBoolean();
				if (ignoreField != null)
				{
					ignoreField.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					ignoreField.UiGroupData = brxFieldDefinitionGroupData;
					ignoreField.UiIndex = 15;
					ignoreField.DataIndex = 9;
					ignoreField.UiEditable = true;
					ignoreField.UiReadOnly = false;
					ignoreField.UiProcessModified = true;
					ignoreField.UiProcessReadOnly = true;
					ignoreField.UiProcessNotAvailable = true;
					ignoreField.UiMultiEdit = true;
					ignoreField.UiValidationArray.add(brxFieldsManager.ValidatorBool);
					ignoreField.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kDirect;
					ignoreField.UIColumnCanBeHidden = false;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaIgnore, ignoreField);
					// The group is pointed at this field as its ignore flag definition.
					brxFieldDefinitionGroupData.IgnoreFieldDefinitionData = ignoreField;
				}
				BrxFieldDefinitionDataInteger quantityTypeField = new BrxFieldDefinitionDataInteger();
				if (quantityTypeField != null)
				{
					quantityTypeField.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					quantityTypeField.UiGroupData = brxFieldDefinitionGroupData;
					quantityTypeField.UiIndex = 16;
					quantityTypeField.DataIndex = 10;
					quantityTypeField.UiEditable = true;
					quantityTypeField.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kCustomFormat;
					quantityTypeField.EnumHandleData = new BrxBuildingPartTypeEnumHandleData();
					quantityTypeField.MainDataIdValue = 3;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaQuantityType, quantityTypeField);
					// The group is pointed at this field as its child data type definition; values
					// are formatted through the building part type enum handler.
					brxFieldDefinitionGroupData.ChildDataTypeFieldDefinitionData = quantityTypeField;
				}
				BrxFieldDefinitionDataIntegerArray hostQuantityIdField = new BrxFieldDefinitionDataIntegerArray();
				if (hostQuantityIdField != null)
				{
					hostQuantityIdField.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					hostQuantityIdField.UiGroupData = brxFieldDefinitionGroupData;
					hostQuantityIdField.UiIndex = 17;
					hostQuantityIdField.DataIndex = 11;
					hostQuantityIdField.UiEditable = false;
					hostQuantityIdField.UiShowWhenValueNotSet = brxStringResource;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaHostQuantityId, hostQuantityIdField);
				}
				BrxFieldDefinitionData surfaceField = new BrxFieldDefinitionDataDouble();
				// Surface, volume, side area and circumference each get a kIgnoreSignCount
				// calculation linked to the sign and count fields, so those two must already exist
				// here. The calculation is linked to the field before the field's own settings are
				// filled in.
				BrxFieldCalculationData surfaceCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaSurface, BrxFieldCalculationData.EType.kIgnoreSignCount);
				if (surfaceCalculation != null)
				{
					surfaceCalculation.ChildFieldDefinitionData = surfaceField;
					surfaceCalculation.ChildSignFieldDefinitionData = signField;
					surfaceCalculation.ChildCountFieldDefinitionData = countField;
				}
				if (surfaceField != null)
				{
					surfaceField.Name.set("FieldSurface", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					surfaceField.UiGroupData = brxFieldDefinitionGroupData;
					surfaceField.UiIndex = 7;
					surfaceField.DataIndex = 4;
					surfaceField.UiEditable = true;
					surfaceField.UiProcessModified = true;
					surfaceField.UiCanBeOverriden = true;
					surfaceField.UiProcessCanBeOverriden = true;
					surfaceField.UiReadOnly = true;
					surfaceField.UiProcessReadOnly = true;
					surfaceField.UiProcessNotAvailable = true;
					surfaceField.UiValidationArray.add(brxFieldsManager.ValidatorArea);
					surfaceField.UiUnits = global::Jalranix.BrxEnums.Units.kArea;
					surfaceField.UiMultiEdit = true;
					surfaceField.FieldCalculationData = surfaceCalculation;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaSurface, surfaceField);
				}
				BrxFieldDefinitionData volumeField = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData volumeCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaVolume, BrxFieldCalculationData.EType.kIgnoreSignCount);
				if (volumeCalculation != null)
				{
					volumeCalculation.ChildFieldDefinitionData = volumeField;
					volumeCalculation.ChildSignFieldDefinitionData = signField;
					volumeCalculation.ChildCountFieldDefinitionData = countField;
				}
				if (volumeField != null)
				{
					volumeField.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					volumeField.UiGroupData = brxFieldDefinitionGroupData;
					volumeField.UiIndex = 9;
					volumeField.DataIndex = 5;
					volumeField.UiEditable = true;
					volumeField.UiProcessModified = true;
					volumeField.UiCanBeOverriden = true;
					volumeField.UiProcessCanBeOverriden = true;
					volumeField.UiReadOnly = true;
					volumeField.UiProcessReadOnly = true;
					volumeField.UiValidationArray.add(brxFieldsManager.ValidatorVolume);
					volumeField.UiUnits = global::Jalranix.BrxEnums.Units.kVolume;
					volumeField.UiMultiEdit = true;
					volumeField.FieldCalculationData = volumeCalculation;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaVolume, volumeField);
				}
				BrxFieldDefinitionData sideAreaField = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData sideAreaCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaSideArea, BrxFieldCalculationData.EType.kIgnoreSignCount);
				if (sideAreaCalculation != null)
				{
					sideAreaCalculation.ChildFieldDefinitionData = sideAreaField;
					sideAreaCalculation.ChildSignFieldDefinitionData = signField;
					sideAreaCalculation.ChildCountFieldDefinitionData = countField;
				}
				if (sideAreaField != null)
				{
					sideAreaField.Name.set("FieldSideArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					sideAreaField.UiGroupData = brxFieldDefinitionGroupData;
					sideAreaField.UiIndex = 11;
					sideAreaField.DataIndex = 6;
					sideAreaField.UiEditable = true;
					sideAreaField.UiProcessModified = true;
					sideAreaField.UiCanBeOverriden = true;
					sideAreaField.UiProcessCanBeOverriden = true;
					sideAreaField.UiReadOnly = true;
					sideAreaField.UiProcessReadOnly = true;
					sideAreaField.UiValidationArray.add(brxFieldsManager.ValidatorArea);
					sideAreaField.UiUnits = global::Jalranix.BrxEnums.Units.kArea;
					sideAreaField.UiMultiEdit = true;
					sideAreaField.FieldCalculationData = sideAreaCalculation;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaSideArea, sideAreaField);
				}
				BrxFieldDefinitionData circumferenceField = new BrxFieldDefinitionDataDouble();
				BrxFieldCalculationData circumferenceCalculation = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofSoffitLayerSubareaCircumference, BrxFieldCalculationData.EType.kIgnoreSignCount);
				if (circumferenceCalculation != null)
				{
					circumferenceCalculation.ChildFieldDefinitionData = circumferenceField;
					circumferenceCalculation.ChildSignFieldDefinitionData = signField;
					circumferenceCalculation.ChildCountFieldDefinitionData = countField;
				}
				if (circumferenceField != null)
				{
					circumferenceField.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					circumferenceField.UiGroupData = brxFieldDefinitionGroupData;
					circumferenceField.UiIndex = 12;
					circumferenceField.DataIndex = 7;
					circumferenceField.UiEditable = true;
					circumferenceField.UiUnits = global::Jalranix.BrxEnums.Units.kLength;
					circumferenceField.UiProcessModified = true;
					circumferenceField.UiCanBeOverriden = true;
					circumferenceField.UiProcessCanBeOverriden = true;
					circumferenceField.UiReadOnly = true;
					circumferenceField.UiProcessReadOnly = true;
					circumferenceField.UiProcessNotAvailable = true;
					circumferenceField.UiShowWhenValueNotSet = brxStringResource;
					circumferenceField.UiValidationArray.add(brxFieldsManager.ValidatorLength);
					circumferenceField.FieldCalculationData = circumferenceCalculation;
					resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitLayerSubareaCircumference, circumferenceField);
				}
			}
			return resultStatus;
		}

		/// <summary>
		/// Takes the cached object of this data type and asks it for complete data, which createNew
		/// routes through the standard manager. Returns null if the cache holds no subarea for this
		/// type.
		/// </summary>
		public static BrxRoofSoffitLayerSubareaData createInstance()
		{
			if (!(BrxCacheManager.getObject(DataType.kBbiRoofSoffitLayerSubareaData) is BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData))
			{
				return null;
			}
			return brxRoofSoffitLayerSubareaData.createNew(NewDataType.kNewCompleteData) as BrxRoofSoffitLayerSubareaData;
		}

		/// <summary>
		/// Disposing releases the base state, then the circumference face, then the element ids.
		/// Each step sits in a finally block, so later steps still run if an earlier one throws.
		/// The finalizer path only calls the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						try
						{
							mFaceCircumference.Dispose();
						}
						finally
						{
							mElementIds.Dispose();
						}
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
