/*
 * Holds the quantity data for one Revit wall and derives the wall's totals from the layer objects
 * kept in its layers field. process with kProcessQuantity reads each layer that is not ignored: it
 * keeps the largest layer area and sums volume, inner reveals and outer reveals into this object's
 * own fields. update reruns that step after merging old data. CompareTo, copyFrom, highlight and
 * the general-field getters also read the same layers array. registerData gives the standard
 * framework this data's field list and then calls registerFields, which defines how each EFields
 * slot appears in the properties grid.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	[Guid("2BD52D5E-B121-42A0-A3F6-97E283962A3A")]
	public class BrxWallData : BrxQuantityElementBaseData
	{
		#region Constants, ...

		/// <summary>
		/// Context value that CompareTo answers with its detailed comparison; it is passed on
		/// unchanged to each layer's CompareTo.
		/// </summary>
		private const int kCompareWideDataTwoDims = 5;

		// indices of the general fields
		private const int GeneralFieldQuantityId = 475;
		private const int GeneralFieldArea = 476;
		private const int GeneralFieldVolume = 480;
		private const int GeneralFieldInnerReveals = 481;
		private const int GeneralFieldOuterReveals = 482;
		private const int GeneralFieldIgnore = 484;
		private const int GeneralFieldLayers = 485;
		private const int GeneralFieldHostQuantityId = 489;
		private const int GeneralFieldStructural = 491;
		private const int GeneralFieldStructuralUsage = 492;
		private const int GeneralFieldWallFunction = 493;
		private const int GeneralFieldCalculateAsTotalField = 494;

		/// <summary>
		/// Slot indices into this object's field storage, used with getFieldValue/setFieldValue and
		/// as DataIndex in registerFields; kSize follows the last slot.
		/// </summary>
		public enum EFields
		{
			kNone = -1,      // No field set
			kName = 0,      // OmniClass Number, family name, type name
			kLayers = 1,       // All the layers of the wall
			kArea = 2,
			kVolume = 3,
			kInnerReveals = 4,
			kOuterReveals = 5, // All outer subareas without layer width
			kIgnore = 6,

			kQuantityId = 7,  // unique quantity id created by the quantity id manager.
			kHostQuantityId = 8, //hosted wall quantity data
			kSize = 9
		};

		#endregion

		#region Constructor / Destructor

		public BrxWallData()
		{
		}

		private void freeResources()
		{
		}

		/// <summary>
		/// freeResources runs inside try so that base.Dispose(true) in the finally block still runs
		/// if it throws; on the finalizer path only the base is disposed.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(
			[MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					freeResources();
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
		
		#endregion

		#region Public Methods/Attributes

		#region ICompareData

		/// <summary>
		/// Compares this data object with the data object provided in obj
		/// </summary>
		/// <param name="obj">The object to compare to the current instance.</param>
		/// <param name="context">Gathered context</param>
		/// <returns>
		/// An integer that indicates the relative positions of the compared objects in the sort order.
		/// </returns>
		public override int CompareTo(object obj, int context)
		{
			// The base result is what every early exit below returns, so a difference in any wall
			// value falls back to the base ordering. Contexts other than kCompareWideDataTwoDims
			// return it unchanged.
			int result = base.CompareTo(obj, context);

			switch (context)
			{
				// Overrides are compared first, then the four totals with BrxUtilDb.compare, then
				// element type, then layer count, then each layer pair. Only when every step
				// matches is the result forced to 0.
				case kCompareWideDataTwoDims:
					int resultOverrides = CompareOverrides(obj);
					if (resultOverrides != 0)
					{
						return resultOverrides;
					}
					// If the other object is not a wall, no wall values can be compared, so the
					// base result stands.
					BrxWallData d = obj as BrxWallData;
					if (d == null)
					{
						return result;
					}
					BrxQuantityDataArray layerareas = null;
					BrxQuantityDataArray layerareasObj = null;
					{
						double compDouble = 0;
						double compDoubleObj = 0;

						// The same two locals are reused for area, volume, inner and outer
						// reveals; each pair is read fresh before it is compared.
						getFieldValue((int)EFields.kArea, ref compDouble);
						d.getFieldValue((int)EFields.kArea, ref compDoubleObj);
						if (BrxUtilDb.compare(compDouble, compDoubleObj) != CompareStatus.kEquals)
						{
							return result;
						}

						getFieldValue((int)EFields.kVolume, ref compDouble);
						d.getFieldValue((int)EFields.kVolume, ref compDoubleObj);
						if (BrxUtilDb.compare(compDouble, compDoubleObj) != CompareStatus.kEquals)
						{
							return result;
						}

						getFieldValue((int)EFields.kInnerReveals, ref compDouble);
						d.getFieldValue((int)EFields.kInnerReveals, ref compDoubleObj);
						if (BrxUtilDb.compare(compDouble, compDoubleObj) != CompareStatus.kEquals)
						{
							return result;
						}

						getFieldValue((int)EFields.kOuterReveals, ref compDouble);
						d.getFieldValue((int)EFields.kOuterReveals, ref compDoubleObj);
						if (BrxUtilDb.compare(compDouble, compDoubleObj) != CompareStatus.kEquals)
						{
							return result;
						}

						// Unlike the value checks above, a difference in element type is returned
						// directly instead of the base result.
						int compElementType = compareElementType(d, true);
						if (compElementType != 0)
						{
							return compElementType;
						}

						getFieldValue((int)EFields.kLayers, ref layerareas);
						d.getFieldValue((int)EFields.kLayers, ref layerareasObj);
						// Both layer arrays must exist before the loop below can index them; a
						// missing array on either side returns -1.
						if (layerareas == null)
						{
							return -1;
						}
						if (layerareasObj == null)
						{
							return -1;
						}
						if (BrxUtilDb.compare(layerareas.size(), layerareasObj.size()) != CompareStatus.kEquals)
						{
							return result;
						}
					}
					// Layers are matched by position, so two walls with the same layers in a
					// different order do not compare equal. A pair where either entry is not a
					// BrxWallLayerData is skipped.
					for (int i = 0, siz = layerareas.size(); i < siz; ++i)
					{
						BrxWallLayerData thisLayerData = layerareas.getAt(i) as BrxWallLayerData;
						BrxWallLayerData comparisonLayerData = layerareasObj.getAt(i) as BrxWallLayerData;
						if (thisLayerData != null && comparisonLayerData != null &&
							thisLayerData.CompareTo(comparisonLayerData, kCompareWideDataTwoDims) != 0)
						{
							return result;
						}
					}
					// Reached only when totals, type, layer count and every comparable layer pair
					// matched, so the two walls are treated as equal.
					result = 0;
					break;
			}
			return result;
		}

		#endregion

		#region Data

		/// <summary>
		/// Creates an object with the same class as this data object.
		/// </summary>
		/// <param name="newDataType">The type of data object to create.</param>
		/// <returns>A new object of the same type as this object.</returns>
		public override object createNew(NewDataType newDataType)
		{
			switch (newDataType)
			{
				// A new instance is a plain new object (the standard manager asks for one).
				// Every other request is built by the standard manager so that its defaults apply.
				case NewDataType.kNewInstance:
					return new BrxWallData();
				default:
					{
						// get it from the standard manager
						BrxIData data = null;

						// Any request other than kNewInstance goes to the standard manager. A null
						// is returned when no manager is set or when it does not produce a
						// BrxWallData.
						BrxIStandardManager mgr = BrxBuildingBookInternationalizationManager.instance().StandardManager;
						if (mgr == null)
						{
							BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxWallData"));
							return null;
						}

						mgr.createData(ref data, DataType.kBbiWallData);

						BrxWallData d = data as BrxWallData;
						if (d == null)
						{
							BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxWallData"));
							return null;
						}

						return d;
					}
			}
		}

		public override void copyFrom(object obj, int context)
		{
			// Objects that are not walls are ignored entirely, so neither the base copy nor the
			// re-parenting happens.
			if (obj is BrxWallData)
			{
				base.copyFrom(obj, context);

				// After the base copy, the layers now held in this object's layers field get this
				// object as their ParentData, so they report this wall as their parent.
				BrxQuantityDataArray layerAreas = null;
				getFieldValue((int)EFields.kLayers, ref layerAreas);
				if (layerAreas != null)
					for (int i = 0, size = layerAreas.size(); i < size; ++i)
						if (layerAreas.getAt(i) is BrxWallLayerData wallLayerData)
							wallLayerData.ParentData = this;
			}
		}

		#endregion

		#region Properties framework

		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			// Each of the context, its properties and its grid must be present; otherwise nothing
			// is built and kFail is returned.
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

			// The context menu is built before the base properties, and the level parameter row
			// and hidden columns are added after them. A failure at the first two steps stops the
			// rest.
			ResultStatus result = createContextMenu(context, false, false,
				true, true,
				true, true, true);
			if (result != ResultStatus.kOk) { return result; }

			result = base.createProperties(context);
			if (result != ResultStatus.kOk)
			{
				return result;
			}

			// The returned status is the level parameter's status; the result of adding the
			// invisible columns is not checked.
			result = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiWall", 12);

			var invisibleColumns = new BrxInvisibleColumnsData(true, true, 
				true, true, true);
			createInvisiblePropertiesToDialog("FieldGroupBbiWall", context, invisibleColumns);

			return result;
		}

		public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			// The base handler runs first, and its failure stops the checks below.
			ResultStatus result = base.onPropertyModified(propertyModified, context);
			if (result != ResultStatus.kOk) { return result; }

			if (propertyModified == null)
				return ResultStatus.kFail;
			if (propertyModified.Parent == null)
				return ResultStatus.kFail;

			// The grid's property array sits two levels above the modified property. When its
			// current row holds a wall layer, the change is handled by that layer.
			BrxPropertyArrayArray pay = propertyModified.Parent.Parent;
			if (pay == null)
				return ResultStatus.kFail;

			if (pay.DataGridView == null)
				return ResultStatus.kFail;
			if (propertyModified.Value == null)
				return ResultStatus.kFail;
			if (propertyModified.Value.ValueCurrent == null)
				return ResultStatus.kFail;

			if (pay.CurrentData is BrxWallLayerData layerData)
				return layerData.onPropertyModified(propertyModified, context);

			return ResultStatus.kOk;
		}

		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			return base.setDataToDialog(context);
		}

		#endregion

		#region Draw

		public override ResultStatus highlight(object obj)
		{
			BrxHighlightContext highlightContext = obj as BrxHighlightContext;
			if (highlightContext == null)
			{
				return ResultStatus.kFail;
			}
			// With face counting enabled, only the layers are highlighted and the method returns
			// before any element, isolation or host handling.
			if (highlightContext.CountFacesForHighlightEnabled)
			{
				BrxQuantityDataArray da = null;
				getFieldValue((int)EFields.kLayers, ref da);
				highlightContext.highlightQuantityDataArray(da, false, false);
				return ResultStatus.kOk;
			}

			if (highlightContext.HighlightElements)
			{
				// These four methods highlight the layers only. kTransparentOthers also highlights
				// the layers, and when the wall has no layers it adds the element id held by this
				// data instead, so the wall is still shown.
				if (highlightContext.HighlightMethod == HighlightMethod.kGeometry ||
					highlightContext.HighlightMethod == HighlightMethod.kFinish ||
					highlightContext.HighlightMethod == HighlightMethod.kTentative ||
					highlightContext.HighlightMethod == HighlightMethod.kTransparency)
				{
					BrxQuantityDataArray layerArray = null;
					getFieldValue((int)EFields.kLayers, ref layerArray);
					highlightContext.highlightQuantityDataArray(layerArray, false, false);
				}
				else if (highlightContext.HighlightMethod == HighlightMethod.kTransparentOthers)
				{
					BrxQuantityDataArray layerArray = null;
					getFieldValue((int)EFields.kLayers, ref layerArray);
					highlightContext.highlightQuantityDataArray(layerArray, false, false);
					if (layerArray == null || layerArray.size() == 0)
					{
						highlightContext.ElementIds.add(ElementId.ElementId);
					}
				}
				// For every method except kTransparentOthers, the wall element, its associated
				// parts and its stacked wall (if the cache returns one) are added to the
				// transparency set before the host is handled.
				if (highlightContext.HighlightMethod != HighlightMethod.kTransparentOthers)
				{
					ElementId eltId = mElementId.ElementId;
					if (eltId != null)
					{
						highlightContext.ElementToSetTransparencyIds.add(eltId);
						// The temporary id array is disposed when the using block ends, after its
						// ids have been added to the context.
						using (BrxElementIdArray currArray = new BrxElementIdArray())
						{
							BrxElementIdArray subParts = currArray;
							BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(eltId, subParts);
							highlightContext.ElementToSetTransparencyIds.add(subParts);
							Element eltStackedWall = null;
							BrxCacheManager.instance().getWallStackedWall(mElementId.getElement(), ref eltStackedWall);
							if (eltStackedWall != null)
								highlightContext.ElementToSetTransparencyIds.add(eltStackedWall.Id);
						}
					}
					BrxAlgorithmBuildingBookWall.highlightIsolateHost(ParentData as BrxBuildingData, this, false, highlightContext);
				}
			}

			// Whole-element isolation collects the wall, the element and tag of its quantity id
			// record, its associated parts and its stacked wall. highlightIsolateHost is then
			// called with true, where the transparency path above passes false.
			if (highlightContext.IsolateElements && 
				highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kWhole)
			{
				ElementId eltId = mElementId.ElementId;
				if (eltId != null)
				{
					highlightContext.ElementToIsolateIds.add(eltId);
					BrxBbiQuantityIdData quantityIdData = null;
					// The quantity id ids are added only when the lookup returns kOk and a record;
					// each of its element and tag is checked on its own.
					if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, 
						ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
					{
						if (quantityIdData.ElementId != null)
						{
							highlightContext.ElementToIsolateIds.add(quantityIdData.ElementId.ElementId);
						}
						if (quantityIdData.TagElement != null)
						{
							highlightContext.ElementToIsolateIds.add(quantityIdData.TagElement.Id);
						}
					}
					// add parts associated with the wall
					using (BrxElementIdArray currArray = new BrxElementIdArray())
					{
						BrxElementIdArray subParts = currArray;
						BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(eltId, subParts);
						highlightContext.ElementToIsolateIds.add(subParts);
						Element eltStackedWall = null;
						BrxCacheManager.instance().getWallStackedWall(mElementId.getElement(), ref eltStackedWall);
						if (eltStackedWall != null)
							highlightContext.ElementToIsolateIds.add(eltStackedWall.Id);
					}
				}
				BrxAlgorithmBuildingBookWall.highlightIsolateHost(ParentData as BrxBuildingData, this, true, highlightContext);
			}

			return ResultStatus.kOk;
		}

		#endregion

		#region Standard data framework

		public override void registerData(BrxRegisterContextData registerContextData)
		{
			// A priority query only reports kElementData and returns, without building a
			// configuration or registering fields.
			if (registerContextData != null &&
				registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
				return;
			}
			// The configuration lists nine fields of the international standard. It is passed to
			// the base registerData, and only then are the field definitions registered.
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData qcd = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
			{
				if (qcd != null)
				{
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallName);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallLayers);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallCode);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallClass);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallSubClass);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallSubGroupClass);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallKeynote);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallQuantityId);
					qcd.addField(BuildingBookStandard.kInternational, Fields.kBbiWallHostQuantityId);
				}
			}
			registerData(registerContextData, qcd);

			registerFields();
		}

		public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
		{
			switch (processType)
			{
				case ProcessType.kProcessQuantity:
					{
						// Area is the largest area among the layers that are not ignored. Volume
						// and both reveals are summed. For example, layers with areas 10 and 12
						// and volumes 2 and 3 give area 12 and volume 5.
						double area = 0;
						double innerReveals = 0;
						double outerReveals = 0;
						double volume = 0;
					
						double dV = 0; // value

						BrxQuantityDataArray dataArray = null;
						// Without a layers array there is nothing to total, and kFail leaves the
						// stored totals as they were.
						getFieldValue((int)EFields.kLayers, ref dataArray);
						if (dataArray == null)
						{
							return ResultStatus.kFail;
						}

						// Marks data whose Id is at or above the reserved kFirstViewportFormsId;
						// this decides below whether an empty wall still writes its area.
						bool bHosted = (Id >= (int)ReservedId.kFirstViewportFormsId);

						bool ignore = true;
						for (int i = 0, nSize = dataArray.size(); i < nSize; ++i)
						{
							BrxWallLayerData subData = dataArray.getAt(i) as BrxWallLayerData;
							if (subData != null)
							{
								// The slot indices are this class's EFields values, read from the
								// layer objects.
								subData.getFieldValue((int)EFields.kIgnore, ref ignore);

								if (ignore == false)
								{
									subData.getFieldValue((int)EFields.kArea, ref dV);
									// BrxUtilDb.isBigger decides the maximum, so a layer area must
									// exceed the current maximum by that comparison to replace it.
									if (BrxUtilDb.isBigger(dV, area))
										area = dV;
									subData.getFieldValue((int)EFields.kVolume, ref dV);
									volume += dV;
									subData.getFieldValue((int)EFields.kInnerReveals, ref dV);
									innerReveals += dV;
									subData.getFieldValue((int)EFields.kOuterReveals, ref dV);
									outerReveals += dV;
								}
							}
						}

						// Only a non-empty wall set its own area
						if (bHosted == false || dataArray.size() > 0)
						{
							// When the data is not hosted, area is written even with no layers,
							// which sets it to 0.
							setFieldValue((int)EFields.kArea, area);
						}

						// Volume and reveals are written only when there is at least one layer, so
						// an empty wall keeps its previous values for them.
						if (dataArray.size() > 0)
						{
							setFieldValue((int)EFields.kVolume, volume);
							setFieldValue((int)EFields.kInnerReveals, innerReveals);
							setFieldValue((int)EFields.kOuterReveals, outerReveals);
						}
					}
					break;
				case ProcessType.kInitializeBeforeFirstProcess:
					base.process(ProcessType.kInitializeBeforeFirstProcess, context);
					break;
				// Only the code field gets a default of 1; for other fields IntValue is left as it
				// came in.
				case ProcessType.kDefaultValueForTotalsUi:
					if (context.FieldDefinitionData.DataField == Fields.kBbiWallCode)
					{
						context.IntValue = 1;
					}
					break;
				case ProcessType.kSetDefaultTotalsUi:
					context.IntValue = (int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeNone;
					return ResultStatus.kOk;
				case ProcessType.kGetModeForTotalsUi:
					{
						// The offered modes are All, None, PerSection (only when the context found
						// data), ModelSelection and Complex, in that order.
						BrxIntArray modifierArray = new BrxIntArray();
						modifierArray.Add((int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeAll);
						modifierArray.Add((int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeNone);
						if (context.FoundData == true)
						{
							modifierArray.Add((int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModePerSection);
						}
						modifierArray.Add((int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeModelSelection);
						modifierArray.Add((int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeComplex);

						context.ExtraData = modifierArray;
					}
					break;
				case ProcessType.kGetElementIdsForTotalInModelFunction:
					{
						if (context == null)
						{
							return ResultStatus.kFail;
						}

						// The caller supplies the array to fill through ExtraData; without one,
						// nothing can be collected.
						BrxElementIdArray qdArray = context.ExtraData as BrxElementIdArray;
						if (qdArray == null)
						{
							return ResultStatus.kFail;
						}

						BrxQuantityDataArray array = null;
						getFieldValue((int)EFields.kLayers, ref array);
						if (array != null)
						{
							for (int i = 0, nSize = array.size(); i < nSize; ++i)
							{
								BrxWallLayerData subData = array.getAt(i) as BrxWallLayerData;

								// the subareas of the layer
								BrxQuantityDataArray areas = null;
								// Slot 1 of a layer is read as its array of subareas, and each
								// subarea's element ids are appended to the caller's array.
								subData.getFieldValue(1, ref areas);
								if (areas != null)
								{
									for (int j = 0, nSubSize = areas.size(); j < nSubSize; ++j)
									{
										BrxWallLayerSubareaData area = areas.getAt(j) as BrxWallLayerSubareaData;
										if (area != null && area.ElementIds != null)
											qdArray.add(area.ElementIds);
									}
								}
							}
						}
					}
					return ResultStatus.kOk;
				case ProcessType.kProcessValidity:
					// Invalid data is rejected for every totals mode except All. In all other
					// cases the base validity check decides.
					if (context.IntValue != (int)BrxBuildingbookGlobals.ETotalsInWorksheetMode.kTotalsInWorksheetModeAll &&
						mbIsValid == false)
					{
						return ResultStatus.kInvalidInput;
					}
					return base.process(processType, context);
				default:
					return base.process(processType, context);
			}

			return ResultStatus.kOk;
		}

		public override DataType getDataType()
		{
			return DataType.kBbiWallData;
		}

		#region Extended retrieval of general field

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			// The structural flag is turned into text with BrxUtil.convertSlabStructuralToString.
			// If there is no wall or parameter, sValue stays empty and kOk is still returned.
			if (nIndex == GeneralFieldStructural)
			{
				sValue = "";
				Wall wall = mElementId.getElement() as Wall;
				if (wall != null)
				{
					Parameter para = wall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT);
					if (para != null)
					{
						BrxUtil.convertSlabStructuralToString(para.AsInteger(), ref sValue);
					}
				}
				return ResultStatus.kOk;
			}
			else if (nIndex == GeneralFieldStructuralUsage)
			{
				// Structural usage comes straight from the Revit wall. A non-wall element gives an
				// empty string with kOk.
				sValue = "";
				Wall wall = mElementId.getElement() as Wall;
				if (wall != null)
				{
					BrxUtil.convertStructuralWallUsageToString(wall.StructuralUsage, ref sValue);
				}
				return ResultStatus.kOk;
			}
			else if (nIndex == GeneralFieldWallFunction)
			{
				// Wall function is read from the element's type, not from the instance, and is
				// converted only when the parameter has a value.
				sValue = "";
				Element baseTypeElt = mElementId.getElement();
				if (baseTypeElt != null)
				{
					Element typeElt = BrxElementId.getElement(baseTypeElt.GetTypeId());
					if (typeElt != null)
					{
						Parameter para = typeElt.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
						if (para != null && para.HasValue)
						{
							BrxUtil.convertWallFunctionToString((WallFunction)para.AsInteger(), ref sValue);
						}
					}
				}
			}

			return base.getGeneralFieldValueExt(nIndex, ref sValue);
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			// Only the layers general field is answered here; every other index gives kInvalidData
			// instead of going to the base.
			if (nIndex == GeneralFieldLayers)
			{
				return getFieldValueExt((int)EFields.kLayers, ref arr);
			}
			return ResultStatus.kInvalidData;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
		{
			// Both id fields return integer arrays from their EFields slots; other indices give
			// kInvalidData.
			if (nIndex == GeneralFieldQuantityId)
			{
				return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
			}
			else if (nIndex == GeneralFieldHostQuantityId)
			{
				return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
			}
			return ResultStatus.kInvalidData;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			// Each general field number maps to one stored total; any other index gives
			// kInvalidData.
			if (nIndex == GeneralFieldArea)
			{
				return getFieldValueExt((int)EFields.kArea, ref dValue);
			}
			else if (nIndex == GeneralFieldVolume)
			{
				return getFieldValueExt((int)EFields.kVolume, ref dValue);
			}

			else if (nIndex == GeneralFieldInnerReveals)
			{
				return getFieldValueExt((int)EFields.kInnerReveals, ref dValue);
			}

			else if (nIndex == GeneralFieldOuterReveals)
			{
				return getFieldValueExt((int)EFields.kOuterReveals, ref dValue);
			}
			return ResultStatus.kInvalidData;
		}

		public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == GeneralFieldIgnore)
			{
				return getFieldValueExt((int)EFields.kIgnore, ref bValue);
			}
			else if (nIndex == GeneralFieldStructural)
			{
				Wall wall = mElementId.getElement() as Wall;
				if (wall != null)
				{
					Parameter para = wall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT);
					if (para != null)
					{
						// bValue becomes true only when the parameter's integer is exactly 1. If
						// there is no wall or parameter, bValue is left as passed in and kOk is
						// still returned.
						int iA = (para.AsInteger() == 1) ? 1 : 0;
						bValue = iA != 0;
					}
				}
				return ResultStatus.kOk;
			}
			else if (nIndex == GeneralFieldCalculateAsTotalField)
			{
				// The wall reports true as soon as any layer reports true for the same general
				// field; with no layers that do, it stays false.
				bValue = false;
				BrxQuantityDataArray tempData = null;
				getFieldValue((int)EFields.kLayers, ref tempData);
				if (tempData == null)
				{
					return ResultStatus.kFail;
				}
				for (int i = 0, nSize = tempData.size(); i < nSize; ++i)
				{
					BrxWallLayerData subData = tempData.getAt(i) as BrxWallLayerData;
					if (subData != null)
					{
						subData.getGeneralFieldValueExt(GeneralFieldCalculateAsTotalField, ref bValue);
						if (bValue == true)
						{
							break;
						}
					}
				}
				return ResultStatus.kOk;
			}
			return ResultStatus.kInvalidData;
		}

		#endregion

		public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			BrxWallData d = oldData as BrxWallData;
			if (d == null)
			{
				return ResultStatus.kFail;
			}
			// A changed element type returns kOk straight away and skips the merge and
			// recomputation below.
			if (mElementTypeId.CompareTo(d.mElementTypeId) != 0)
			{
				// type was changed, so data will be created again
				return ResultStatus.kOk;
			}

			base.update(oldData, context);
			// Totals are rebuilt from the merged layers. The null context is acceptable here
			// because the kProcessQuantity branch never reads it.
			process(ProcessType.kProcessQuantity, null);

			return ResultStatus.kOk;
		}

		#endregion
		
		#region Properties framework

		public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
		{
			// The level parameter row is filled from the Revit element of this data, and its
			// status is what the method returns. Hidden columns are added after it.
			ResultStatus result = BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiWall", mElementId.getElement(), true);

			var invisibleColumns = new BrxInvisibleColumnsData(true, true, 
				true, true, true);
			addInvisiblePropertiesToDialog("FieldGroupBbiWall", context, invisibleColumns);

			return result;
		}
		#endregion

		#region Misc

		public override string getFamily()
		{
			// Without a resource manager for the base module the family name is an empty string.
			BrxResourceManager manager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (manager == null)
			{
				return "";
			}
			return manager.getString("FamilyWallBasic");
		}
		
		#endregion

		public static BrxWallData createInstance()
		{
			// The cached object for kBbiWallData acts as a prototype. Its createNew with
			// kNewCompleteData goes through the standard manager, so null comes back when no
			// prototype is cached or that manager fails.
			BrxWallData prototype = BrxCacheManager.getObject(DataType.kBbiWallData) as BrxWallData;
			if (prototype == null)
			{
				return null;
			}

			return prototype.createNew(NewDataType.kNewCompleteData) as BrxWallData;
		}

		#region Fields registration

		public static ResultStatus registerFields()
		{
			ResultStatus status = ResultStatus.kOk;

			BrxFieldsManager f = BrxFieldsManager.instance();
			if (f == null)
			{
				return ResultStatus.kFail;
			}
			// Every definition below gets this group as UiGroupData, so it appears under
			// "FieldGroupBbiWall". status keeps only the result of the last add.
			BrxFieldDefinitionGroupData dg = new BrxFieldDefinitionGroupData();
			if (dg != null)
			{
				dg.Name.set("FieldGroupBbiWall", false, Modules.kNone, Culture.kInvalid); // non localized
				dg.Index = 0;
				dg.TreeLevels = 0;
				status = f.addFieldDefinitionGroup(FieldGroups.kBbiWall, DataType.kBbiWallData, dg);

				BrxFieldDefinitionDataString ws = new BrxFieldDefinitionDataString();
				if (ws != null)
				{
					// The element name is editable in the grid and edits are not processed. Its
					// column cannot be hidden.
					ws.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kInvalid);
					ws.UiGroupData = dg;
					ws.UiIndex = 0;
					ws.DataIndex = (int)EFields.kName;
					ws.UiEditable = true;
					ws.UiProcessModified = false;
					ws.UiReadOnly = false;
					ws.UiProcessReadOnly = true;
					ws.UiMultiEdit = true;
					ws.UIColumnCanBeHidden = false;
					ws.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kFormatOutdated;

					status = f.addFieldDefinition(Fields.kBbiWallName, ws);
				}


				// The layers field holds kBbiWallLayerData entries and adds them to the dialog;
				// its column cannot be hidden.
				BrxFieldDefinitionQuantityDataArray layers = new BrxFieldDefinitionQuantityDataArray();
				if (layers != null)
				{
					layers.Name.set("FieldLayers", true, Modules.kBrxBase, Culture.kInvalid);
					layers.UiGroupData = dg;
					layers.UiIndex = 1;
					layers.DataIndex = (int)EFields.kLayers;
					layers.UiEditable = true;
					layers.DefaultDataType = DataType.kBbiWallLayerData;
					layers.UIColumnCanBeHidden = false;
					layers.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
					status = f.addFieldDefinition(Fields.kBbiWallLayers, layers);
				}


				// The wall's totals of its layers (area, volume, inner and outer reveals) and its
				// ignore flag, at the slots process fills and the configuration lists between the
				// layers and the quantity ids.
				Fields[] totals = { Fields.kBbiWallCode, Fields.kBbiWallClass, Fields.kBbiWallSubClass, Fields.kBbiWallSubGroupClass };
				// Each loop pass pairs a field with consecutive UI and data slots: i = 0..3 gives
				// UiIndex 2..5 and DataIndex kArea(2), kVolume(3), kInnerReveals(4),
				// kOuterReveals(5), all read-only.
				for (int i = 0; i < totals.Length; i++)
				{
					BrxFieldDefinitionDataDouble total = new BrxFieldDefinitionDataDouble();
					total.UiGroupData = dg;
					total.UiIndex = 2 + i;
					total.DataIndex = (int)EFields.kArea + i;
					total.UiReadOnly = true;
					status = f.addFieldDefinition(totals[i], total);
				}
				// The ignore flag takes UI slot 6 and the kIgnore data slot.
				BrxFieldDefinitionDataBoolean ignore = new BrxFieldDefinitionDataBoolean();
				ignore.UiGroupData = dg;
				ignore.UiIndex = 6;
				ignore.DataIndex = (int)EFields.kIgnore;
				status = f.addFieldDefinition(Fields.kBbiWallKeynote, ignore);

				// Quantity ids are sorted and shown with the "StrValueNotAvailable" resource when
				// unset. A failing string resource aborts registration with kFail.
				BrxFieldDefinitionDataIntegerArray quantityId = new BrxFieldDefinitionDataIntegerArray();
				if (quantityId != null)
				{
					quantityId.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
					quantityId.UiGroupData = dg;
					quantityId.UiIndex = 11;
					quantityId.DataIndex = (int)EFields.kQuantityId;
					quantityId.UiEditable = true;
					quantityId.Sorted = true;
					BrxStringResource str = new BrxStringResource();
					if (str == null)
					{
						return ResultStatus.kFail;
					}
					str.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
					quantityId.UiShowWhenValueNotSet = str;

					status = f.addFieldDefinition(Fields.kBbiWallQuantityId, quantityId);
				}

				// The host quantity ids use UI slot 14 and the same not-available text as the
				// quantity ids, but are not marked sorted.
				BrxFieldDefinitionDataIntegerArray hostQuantityId = new BrxFieldDefinitionDataIntegerArray();
				if (hostQuantityId != null)
				{
					hostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
					hostQuantityId.UiGroupData = dg;
					hostQuantityId.UiIndex = 14;
					hostQuantityId.DataIndex = (int)EFields.kHostQuantityId;
					hostQuantityId.UiEditable = true;
					BrxStringResource str = new BrxStringResource();
					if (str == null)
					{
						return ResultStatus.kFail;
					}
					str.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);
					hostQuantityId.UiShowWhenValueNotSet = str;

					status = f.addFieldDefinition(Fields.kBbiWallHostQuantityId, hostQuantityId);
				}
			}
			return status;
		}

		#endregion

		#endregion
	}
}
