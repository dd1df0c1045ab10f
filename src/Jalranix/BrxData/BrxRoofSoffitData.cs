/*
 * Keeps the quantity data of one roof soffit element, whose fields are addressed by the EFields
 * indexes and include an array of per-layer data. The layer array feeds most of the logic: process
 * totals the layers' values into this element's surface, volume, side area and circumference,
 * CompareTo compares the layers one by one, and highlight and isolate requests gather element ids
 * from the layers and their subareas. New objects come from a cached prototype through
 * createInstance, which relies on createNew and the standard manager. registerData and
 * registerFields describe the fields to the configuration and field managers under the
 * "FieldGroupBbiRoofSoffit" group name, which the property dialog methods also use.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
	/// <summary>
	/// The fixed GUID gives the class a stable COM identity that does not change between builds.
	/// </summary>
	[Guid("34513167-42FA-4F92-8742-917ECD4EB5BB")]
	public class BrxRoofSoffitData : BrxQuantityElementBaseData
	{
		public BrxRoofSoffitData()
		{
		}

		private void releaseResources()
		{
		}

		/// <summary>
		/// Indexes passed to getFieldValue and setFieldValue. process reads layer data with these
		/// same indexes, so a layer keeps its ignore flag, surface, volume, side area and
		/// circumference at 6, 2, 3, 4 and 5.
		/// </summary>
		public enum EFields
		{
			kNone = -1,
			kName = 0,
			kLayers = 1,
			kSurface = 2,
			kVolume = 3,
			kSideArea = 4,
			kCircumference = 5,
			kIgnore = 6,
			kQuantityId = 7,
			kHostQuantityId = 8,
			kSize = 9,
			/// <summary>
			/// Has no explicit value, so by C# enum rules it takes 10, and the next two members
			/// take 11 and 12.
			/// </summary>
			kAllElementIds,
			kAllHostElementIds,
			kModelMark
		}

		/// <summary>
		/// With disposing set, own resources are released first and base.Dispose(true) runs in the
		/// finally block, so the base is disposed even if the release throws. The finalizer path
		/// passes false straight to the base. The bool is marshalled as a single byte.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
                try
                {
                    releaseResources();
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
		/// Outside the kFull context the base result is returned unchanged. In kFull, a nonzero
		/// override comparison wins. After that, if the other object is a soffit, surface, volume,
		/// side area, circumference, element type and layers are checked in that order. A numeric
		/// or layer mismatch returns the base result, not an ordering of its own. Only when every
		/// check matches is 0 returned, even if the base result was nonzero.
		/// </summary>
		public override int CompareTo(object obj, int context)
		{
			int num = base.CompareTo(obj, context);

            if (context != (int)BrxEnums.QuantityDataContextTypes.kFull)
            {
                return num;
            }

            int overridesResult = CompareOverrides(obj);

            if (overridesResult != 0)
			{
				return overridesResult;
			}

			// A non-soffit object cannot be compared field by field, so the base result decides.
			BrxRoofSoffitData otherSoffit = obj as BrxRoofSoffitData;

			if (otherSoffit == null)
			{
				return num;
			}

			BrxQuantityDataArray brxQuantityDataArray = null;
			BrxQuantityDataArray otherLayers = null;

			// Both buffers are reused for each of the four numeric fields below.
			double thisValue = 0.0;
			double otherValue = 0.0;
            
			// Index 2 is kSurface. Example: surfaces 12.0 and 12.5 do not compare as kEquals, so
			// the base result is returned and volume is never read.
			base.getFieldValue(2, ref thisValue);
			otherSoffit.getFieldValue(2, ref otherValue);

			if (BrxUtilDb.compare(thisValue, otherValue) != BrxEnums.CompareStatus.kEquals)
			{
				return num;
			}

			// Index 3 is kVolume.
			base.getFieldValue(3, ref thisValue);
			otherSoffit.getFieldValue(3, ref otherValue);

			if (BrxUtilDb.compare(thisValue, otherValue) != BrxEnums.CompareStatus.kEquals)
			{
				return num;
			}

			// Index 4 is kSideArea.
			base.getFieldValue(4, ref thisValue);
			otherSoffit.getFieldValue(4, ref otherValue);

			if (BrxUtilDb.compare(thisValue, otherValue) != BrxEnums.CompareStatus.kEquals)
			{
				return num;
			}

			// Index 5 is kCircumference.
			base.getFieldValue(5, ref thisValue);
			otherSoffit.getFieldValue(5, ref otherValue);

			if (BrxUtilDb.compare(thisValue, otherValue) != BrxEnums.CompareStatus.kEquals)
			{
				return num;
			}

			// Unlike the numeric checks, a nonzero element type result is returned directly and
			// sets the order.
			int elementTypeResult = compareElementType(otherSoffit, true);

			if (elementTypeResult != 0)
			{
				return elementTypeResult;
			}

			base.getFieldValue((int)EFields.kLayers, ref brxQuantityDataArray);
			otherSoffit.getFieldValue((int)EFields.kLayers, ref otherLayers);

			// An item without a layer array sorts before one that has layers, and two items that
			// both lack layers are equal.
			if (brxQuantityDataArray == null)
			{
				return otherLayers == null ? 0 : -1;
			}

			if (otherLayers == null)
			{
				return 1;
			}

			// Layer arrays of different sizes make the items differ, and the base result is
			// returned.
			if (BrxUtilDb.compare(brxQuantityDataArray.size(), otherLayers.size()) != BrxEnums.CompareStatus.kEquals)
			{
				return num;
			}

			// Layers are compared by position. An entry that is not a BrxRoofSoffitLayerData on
			// either side is skipped, so it never causes a mismatch.
			int i = 0;
			for (int layerCount = brxQuantityDataArray.size(); i < layerCount; i++)
			{
				BrxRoofSoffitLayerData brxRoofSoffitLayerData = brxQuantityDataArray.getAt(i) as BrxRoofSoffitLayerData;

				if (brxRoofSoffitLayerData != null)
				{
					BrxRoofSoffitLayerData otherLayer = otherLayers.getAt(i) as BrxRoofSoffitLayerData;

					// Each layer pair is compared in the kFull context, and the first unequal pair
					// ends the comparison.
					if (otherLayer != null && brxRoofSoffitLayerData.CompareTo(otherLayer, (int)BrxEnums.QuantityDataContextTypes.kFull) != 0)
					{
						return num;
					}
				}
			}

			return 0;
		}
		public override object createNew(BrxEnums.NewDataType newDataType)
		{
			// A new instance is an empty object;
			// any other kind is built by the standard manager so that standard-specific data is
			// used.
			if (newDataType == BrxEnums.NewDataType.kNewInstance)
			{
				return new BrxRoofSoffitData();
			}

            // Filled by reference by createData below.
            BrxIData brxIData = null;

            // The standard manager comes from the internationalization manager singleton. Without
            // it nothing can be built, so a debug message is logged and null is returned, which
            // callers must handle.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;

            if (standardManager == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxRoofSoffitData"));
				return null;
			}

			// Asks for the kBbiRoofSoffitData type, the same type getDataType reports. If the
			// manager yields anything that is not a BrxRoofSoffitData, the cast gives null and the
			// method logs and returns null.
			standardManager.createData(ref brxIData, DataType.kBbiRoofSoffitData);

			BrxRoofSoffitData brxRoofSoffitData = brxIData as BrxRoofSoffitData;

			if (brxRoofSoffitData == null)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxRoofSoffitData"));
				return null;
			}

			return brxRoofSoffitData;
		}
		/// <summary>
		/// Copies only from another soffit. For any other object nothing happens, and no error is
		/// reported.
		/// </summary>
		public override void copyFrom(object obj, int context)
		{
			if (obj is BrxRoofSoffitData)
			{
				base.copyFrom(obj, context);

				BrxQuantityDataArray brxQuantity = null;

				// Reads the layer array this object holds after the base copy.
				base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

				if (brxQuantity != null)
				{
					int i = 0;

					for (int num = brxQuantity.size(); i < num; i++)
					{
                        BrxRoofSoffitLayerData layer = brxQuantity.getAt(i) as BrxRoofSoffitLayerData;

						if (layer != null)
						{
                            // Points each layer back at this object as its parent, so layer-level
                            // code that follows ParentData reaches the owner that now holds the
                            // layer.
                            layer.ParentData = this;
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs a context whose Properties and DataGridView are set, otherwise it returns kError.
		/// The context menu, the base properties and the level parameter property are then created
		/// in that order, and the first failing step's status is returned.
		/// </summary>
		public override ResultStatus createProperties(BrxPropertiesContext context)
		{
			if (context == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (context.Properties == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (context.Properties.DataGridView == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			BrxEnums.ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);

			if (resultStatus != BrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			resultStatus = base.createProperties(context);

			if (resultStatus != BrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			// Its status is the one returned. The invisible-column setup that follows does not
			// change it.
			resultStatus = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiRoofSoffit", 12);

            // The same column flags are used again in setDataToDialog, so both methods hide the
            // same columns in the FieldGroupBbiRoofSoffit group.
            BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, true, true);

            createInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffit", context, data);

			return resultStatus;
		}

		/// <summary>
		/// The base handler runs first, and any status other than kOk stops here. After that the
		/// property, its parent chain, the grid and the current value must all be set, or the
		/// result is kError. The edit is then handed to the layer shown in the grid, if the grid's
		/// current data is a layer.
		/// </summary>
		public override BrxEnums.ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			BrxEnums.ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);

			if (resultStatus != BrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (propertyModified == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (propertyModified.Parent == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			// The modified property sits two levels below the array of arrays that owns the grid.
			// That array's CurrentData tells which layer row was edited.
			BrxPropertyArrayArray parent = propertyModified.Parent.Parent;

			if (parent == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (parent.DataGridView == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (propertyModified.Value == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (propertyModified.Value.ValueCurrent == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			BrxRoofSoffitLayerData brxRoofSoffitLayerData = parent.CurrentData as BrxRoofSoffitLayerData;

			if (brxRoofSoffitLayerData != null)
			{
				// The layer's status is returned as is. When the current data is not a layer, the
				// edit counts as handled and kOk is returned.
				return brxRoofSoffitLayerData.onPropertyModified(propertyModified, context);
			}

			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Invisible properties are added before the base fills the dialog, and are skipped for
		/// delete contexts. With a null context only the base result is returned.
		/// </summary>
		public override ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			BrxPropertyParameters brxPropertyParameters = null;

            if (context != null && context.Type != BrxEnums.PropertiesContextType.kDeleteData)
            {
                BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, true, true);

                addInvisiblePropertiesToDialog("FieldGroupBbiRoofSoffit", context, data);
            }

			ResultStatus resultStatus = base.setDataToDialog(context);

			if (resultStatus != BrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (context != null)
			{
                if (context.Type != BrxEnums.PropertiesContextType.kDeleteData)
                {
                    if (context.Properties == null)
                    {
                        return BrxEnums.ResultStatus.kError;
                    }

                    // The resource manager of the international module is checked with an invalid
                    // culture first, then fetched again with the default culture for the
                    // FieldLevel string. Either one missing gives kError.
                    if (BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid) == null)
                    {
                        return BrxEnums.ResultStatus.kError;
                    }

                    BrxResourceManager brxResourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

                    if (brxResourceManager == null)
                    {
                        return BrxEnums.ResultStatus.kError;
                    }

                    // Without the FieldGroupBbiRoofSoffit group in the dialog, nothing more is
                    // written and the base status is kept.
                    BrxPropertyArray properties = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiRoofSoffit");

                    if (properties != null)
                    {
                        BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiRoofSoffit", mElementId.getElement(), true);

                        // The parameters object is disposed when the block ends, including on the
                        // early kError return for a missing layer array.
                        using (brxPropertyParameters = new BrxPropertyParameters())
                        {
                            BrxQuantityDataArray brxQuantity = null;

                            base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

                            if (brxQuantity == null)
                            {
                                return BrxEnums.ResultStatus.kError;
                            }

                            // The parameters carry an empty string value, which the loop writes to
                            // the FieldLevel property.
                            resultStatus = brxPropertyParameters.setStringValue("", true, true, true);

                            // Runs once per layer. With zero layers it does not run, and the
                            // method returns setStringValue's status.
                            for (int num = brxQuantity.size(); num > 0; num--)
                            {
                                resultStatus = BrxPropertyBase.setPropertyValue(brxResourceManager.getString("FieldLevel"), properties, brxPropertyParameters);
                            }
                        }
                    }
                }
            }

			return resultStatus;
		}

		/// <summary>
		/// Fills the highlight context from this element. A non-BrxHighlightContext argument gives
		/// kError. Face-count mode highlights the layers and returns at once. Element highlighting
		/// highlights the layers for face, print, face material and clipboard methods, and adds to
		/// the isolate list for the isolate method. Outline isolation collects ids to isolate.
		/// </summary>
		public override BrxEnums.ResultStatus highlight(object obj)
		{
            BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;

            BrxQuantityDataArray brxQuantity = null;
            BrxBbiQuantityIdData quantityIdData = null;
            BrxElementIdArray brxElementIdArray = null;

			if (brxHighlightContext == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (brxHighlightContext.CountFacesForHighlightEnabled)
			{
				base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

				// The layer array may be null here. The highlight context receives it as read.
				brxHighlightContext.highlightQuantityDataArray(brxQuantity, false, false);

				return BrxEnums.ResultStatus.kOk;
			}

			if (brxHighlightContext.HighlightElements)
			{
				if (brxHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kFace ||
                    brxHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kPrint ||
                    brxHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kFaceMaterial ||
                    brxHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kCopyToClipboard)
                {
					base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

					brxHighlightContext.highlightQuantityDataArray(brxQuantity, false, false);
				}
                else if (brxHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kIsolate)
                {
                    base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

                    brxHighlightContext.highlightQuantityDataArray(brxQuantity, false, false);

                    // A soffit without layers would leave nothing to isolate, so the element's own
                    // id is added to the context's element list.
                    if (brxQuantity == null || brxQuantity.size() == 0)
                    {
                        brxHighlightContext.ElementIds.add(ElementId.ElementId);
                    }
                }

                // For every method except isolate, the element and its associated parts are added
                // to the list of ids made transparent.
                if (brxHighlightContext.HighlightMethod != BrxEnums.HighlightMethod.kIsolate)
                {
                    ElementId elementId = mElementId.ElementId;

                    if (elementId != null)
                    {
                        brxHighlightContext.ElementToSetTransparencyIds.add(elementId);

                        using (brxElementIdArray = new BrxElementIdArray())
                        {
                            BrxEnums.ResultStatus resultStatus = BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, brxElementIdArray);

                            brxHighlightContext.ElementToSetTransparencyIds.add(brxElementIdArray);
                        }
                    }
                }
            }

            // Outline isolation collects the element, its quantity id element and tag if present,
            // and its associated parts. It is independent of the HighlightElements branch, so both
            // may run for one call.
            if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod == BrxEnums.HighlightIsolateMethod.kOutlineElement)
            {
                ElementId elementId = mElementId.ElementId;

                if (elementId != null)
                {
                    brxHighlightContext.ElementToIsolateIds.add(elementId);

                    quantityIdData = null;

                    // Quantity id data is used only when the lookup returns kOk and gives a
                    // non-null object.
                    if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref quantityIdData) == BrxEnums.ResultStatus.kOk && quantityIdData != null)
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

                    using (brxElementIdArray = new BrxElementIdArray())
                    {
                        BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(elementId, brxElementIdArray);

                        brxHighlightContext.ElementToIsolateIds.add(brxElementIdArray);
                    }
                }
            }

			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// A priority query only reports kElementData and registers nothing. Any other request,
		/// including a null one, builds the configuration and registers the field definitions.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;

				return;
			}

			// Nine fields are added for the international standard, including both the framing
			// side area and the plain side area.
			Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

			if (brxQuantityConfigurationData != null)
			{
				brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitName);
				brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitLayers);
				brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitSurface);
				brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitVolume);
                brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitSideAreaFraming);
                brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitSideArea);
                brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitCircumference);
                brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitQuantityId);
                brxQuantityConfigurationData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofSoffitHostQuantityId);
            }

			// The configuration goes to the base registration before the field definitions are
			// registered.
			registerData(registerContextData, brxQuantityConfigurationData);
            registerFields();
		}

		/// <summary>
		/// Dispatches on the process type. Types not handled here go to the base, except the
		/// isolate-id request, which this method answers itself. Branches that fall through return
		/// kOk.
		/// </summary>
		public override BrxEnums.ResultStatus process(BrxEnums.ProcessType processType, BrxProcessContextData context)
		{
			BrxIntArray brxIntArray;
			BrxQuantityDataArray brxQuantity = null;

			// Totals the non-ignored layers. Surface is the largest layer surface, and volume,
			// side area and circumference are sums. Example: layers with surfaces 10 and 12 and
			// volumes 2 and 1.5, plus an ignored layer, give surface 12 and volume 3.5.
			if (processType == BrxEnums.ProcessType.kSetCalculationsFromQuantity)
			{
                double maxSurface = 0.0;

                double totalVolume = 0.0;
				double totalSideArea = 0.0;
				double totalCircumference = 0.0;
				double layerValue = 0.0;

				base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

                // Without a layer array no totals can be computed, so stored values stay as they
                // are.
                if (brxQuantity == null)
                {
                    return BrxEnums.ResultStatus.kError;
                }

				bool flag = false;

                // Ids at or above kFirstViewportFormsId mark data whose surface is kept when there
                // are no layers.
                if (base.Id >= (int)ReservedId.kFirstViewportFormsId)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }

                // Preset to true, so a layer whose ignore flag cannot be read into it is left out
                // of the totals.
                bool bValue = true;

                int i = 0;
				for (int num = brxQuantity.size(); i < num; i++)
				{
					BrxRoofSoffitLayerData brxRoofSoffitLayerData = brxQuantity.getAt(i) as BrxRoofSoffitLayerData;

					if (brxRoofSoffitLayerData != null)
					{
						brxRoofSoffitLayerData.getFieldValue((int)EFields.kIgnore, ref bValue);

						if (!bValue)
						{
							brxRoofSoffitLayerData.getFieldValue((int)EFields.kSurface, ref layerValue);

							// isBigger picks the largest surface. Layers are not summed for
							// surface.
							if (BrxUtilDb.isBigger(layerValue, maxSurface))
							{
								maxSurface = layerValue;
							}

							brxRoofSoffitLayerData.getFieldValue((int)EFields.kVolume, ref layerValue);

							totalVolume = layerValue + totalVolume;

							brxRoofSoffitLayerData.getFieldValue((int)EFields.kSideArea, ref layerValue);

							totalSideArea = layerValue + totalSideArea;

							brxRoofSoffitLayerData.getFieldValue((int)EFields.kCircumference, ref layerValue);

							totalCircumference = layerValue + totalCircumference;
						}
					}
				}

				// With no layers, surface is reset to 0 only for ids below kFirstViewportFormsId.
				// With at least one layer it is always written, even if every layer is ignored,
				// giving 0.
				if (!flag || brxQuantity.size() > 0)
				{
					base.setFieldValue((int)EFields.kSurface, maxSurface);
				}

				// The summed values are written only when the array has entries. An empty array
				// keeps the stored volume, side area and circumference.
				if (brxQuantity.size() > 0)
				{
					base.setFieldValue((int)EFields.kVolume, totalVolume);
					base.setFieldValue((int)EFields.kSideArea, totalSideArea);
					base.setFieldValue((int)EFields.kCircumference, totalCircumference);
				}
			}
			else if (processType == BrxEnums.ProcessType.kGetMethodDuringAssignement)
			{
				// The base handles this type, but its status is dropped and kOk is returned.
				base.process(BrxEnums.ProcessType.kGetMethodDuringAssignement, context);
			}
			else if (processType == BrxEnums.ProcessType.kShouldFieldBeProcessed)
			{
                // Marks the surface and side area fields for processing. Other fields keep
                // whatever IntValue the caller set. The context is used without a null check here.
                if (context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiRoofSoffitSurface || context.FieldDefinitionData.DataField == BrxEnums.Fields.kBbiRoofSoffitSideArea)
                {
					context.IntValue = 1;
				}
			}
			else if (processType == BrxEnums.ProcessType.kCheckRecalculateOnStart)
			{
				// 0 means no recalculation is requested when the data is loaded.
				context.IntValue = 0;

				return BrxEnums.ResultStatus.kOk;
			}
			else if (processType == BrxEnums.ProcessType.kGetValidViews)
			{
				// Valid views are section, plan, schedule (only when FoundData is set), face
				// material and print, in that order, handed back through ExtraData.
				brxIntArray = new BrxIntArray();

                brxIntArray.Add((int)EView.kSectionView);
                brxIntArray.Add((int)EView.kPlanView);

				if (context.FoundData)
				{
					brxIntArray.Add((int)EView.kSchedule);
				}

                brxIntArray.Add((int)EView.kFaceMaterialView);
                brxIntArray.Add((int)EView.kPrintView);

				context.ExtraData = brxIntArray;
			}
			else
			{
				if (processType != BrxEnums.ProcessType.kGetElementIdsForIsolate)
				{
                    return base.process(processType, context);
                }

                if (context == null)
				{
					return BrxEnums.ResultStatus.kError;
				}

				// The caller supplies the target array in ExtraData. Ids are appended to it, not
				// returned.
				BrxElementIdArray brxElementIdArray = context.ExtraData as BrxElementIdArray;

				if (brxElementIdArray == null)
				{
					return BrxEnums.ResultStatus.kError;
				}

				brxQuantity = null;

				base.getFieldValue((int)EFields.kLayers, ref brxQuantity);

				if (brxQuantity != null)
				{
					int i = 0;

					for (int num = brxQuantity.size(); i < num; i++)
					{
						BrxRoofSoffitLayerData brxRoofSoffitLayerData = brxQuantity.getAt(i) as BrxRoofSoffitLayerData;

						BrxQuantityDataArray brxQuantityDataArray = null;

						// Index 1 of a layer holds its subarea array. Each subarea's element ids
						// are added.
						brxRoofSoffitLayerData.getFieldValue(1, ref brxQuantityDataArray);

						if (brxQuantityDataArray != null)
						{
							int j = 0;

							for (int subareaCount = brxQuantityDataArray.size(); j < subareaCount; j++)
							{
								BrxRoofSoffitLayerSubareaData brxRoofSoffitLayerSubareaData = brxQuantityDataArray.getAt(j) as BrxRoofSoffitLayerSubareaData;

								if (brxRoofSoffitLayerSubareaData != null && brxRoofSoffitLayerSubareaData.ElementIds != null)
								{
									brxElementIdArray.add(brxRoofSoffitLayerSubareaData.ElementIds);
								}
							}
						}
					}
				}
			}

			return BrxEnums.ResultStatus.kOk;
		}

		public override BrxEnums.DataType getDataType()
		{
			return BrxEnums.DataType.kBbiRoofSoffitData;
		}

		/// <summary>
		/// For general index 493, the Function parameter of the element's type is converted to a
		/// string. sValue is cleared first, so a missing element, type or parameter leaves it
		/// empty. The base override is still called for every index and its status is returned.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
		{
			if (nIndex == 493)
			{
				sValue = "";

				Element element = mElementId.getElement();

				if (element != null)
				{
                    Element elementType = BrxElementId.getElement(element.GetTypeId());

					if (elementType != null)
					{
						Parameter parameter = elementType.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
						if (parameter != null && parameter.HasValue)
						{
                            BrxUtil.convertWallFunctionToString((WallFunction)parameter.AsInteger(), ref sValue);
						}
					}
				}
			}

			return base.getGeneralFieldValueExt(nIndex, ref sValue);
		}

		/// <summary>
		/// Index 485 maps to the layer array. Other indexes return kNotSet without asking the base.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
		{
			if (nIndex == 485)
			{
				return base.getFieldValueExt((int)EFields.kLayers, ref arr);
			}

			return BrxEnums.ResultStatus.kNotSet;
		}

		/// <summary>
		/// Indexes 475 and 489 map to the quantity id and host quantity id arrays.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
		{
			if (nIndex == 475)
			{
				return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
			}

			if (nIndex == 489)
			{
				return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
			}

			return BrxEnums.ResultStatus.kNotSet;
		}

		/// <summary>
		/// Indexes 477, 480, 483 and 507 map to surface, volume, side area and circumference. Other
		/// indexes give kNotSet.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
		{
			if (nIndex == 477)
			{
				return base.getFieldValueExt((int)EFields.kSurface, ref dValue);
			}

			if (nIndex == 480)
			{
				return base.getFieldValueExt((int)EFields.kVolume, ref dValue);
			}

			if (nIndex == 483)
			{
				return base.getFieldValueExt((int)EFields.kSideArea, ref dValue);
			}

			if (nIndex == 507)
			{
				return base.getFieldValueExt((int)EFields.kCircumference, ref dValue);
			}

			return BrxEnums.ResultStatus.kNotSet;
		}

		/// <summary>
		/// Index 484 reads the ignore flag. Index 494 is true when any layer reports true for the
		/// same index, and the scan stops at the first such layer. With no layers it stays false
		/// and returns kOk. With no layer array it returns kError after setting false.
		/// </summary>
		public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
		{
			if (nIndex == 484)
			{
				return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
			}

			if (nIndex == 494)
			{
				bValue = false;

				BrxQuantityDataArray brxQuantityDataArray = null;

				base.getFieldValue(1, ref brxQuantityDataArray);

				if (brxQuantityDataArray == null)
				{
					return BrxEnums.ResultStatus.kError;
				}

				int i = 0;

				for (int num = brxQuantityDataArray.size(); i < num; i++)
				{
					BrxRoofSoffitLayerData brxRoofSoffitLayerData = brxQuantityDataArray.getAt(i) as BrxRoofSoffitLayerData;

					if (brxRoofSoffitLayerData != null)
					{
						brxRoofSoffitLayerData.getGeneralFieldValueExt(494, ref bValue);

						if (bValue)
						{
							break;
						}
					}
				}

				return BrxEnums.ResultStatus.kOk;
			}

			return BrxEnums.ResultStatus.kNotSet;
		}

		/// <summary>
		/// Old data that is not a soffit gives kError. When the element type has changed, nothing
		/// is updated and kOk is returned. Otherwise the base update runs and the totals are
		/// rebuilt from the layers. process's status is not checked, so a missing layer array still
		/// yields kOk.
		/// </summary>
		public override BrxEnums.ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
		{
			BrxRoofSoffitData BrxRoofSoffitData = oldData as BrxRoofSoffitData;

			if(BrxRoofSoffitData == null)
			{
				return BrxEnums.ResultStatus.kError;
			}

			if (mElementTypeId.CompareTo(BrxRoofSoffitData.mElementTypeId) != 0)
			{
				return BrxEnums.ResultStatus.kOk;
			}

			base.update(oldData, context);

            process(BrxEnums.ProcessType.kSetCalculationsFromQuantity, null);

			return BrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// Returns the localized family name, or an empty string when the international resource
		/// manager is unavailable.
		/// </summary>
		public override string getFamily()
		{
			BrxResourceManager brxResourceManager;

			brxResourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);

			if (brxResourceManager == null)
			{
				return "";
			}

			return brxResourceManager.getString("FamilyRoofSoffit");
		}

		/// <summary>
		/// Hides the base createInstance. The cached prototype for kBbiRoofSoffitData is asked for
		/// kNewCompleteData, which goes through the standard manager path of createNew. It returns
		/// null if there is no prototype or if that path fails.
		/// </summary>
		public static new BrxRoofSoffitData createInstance()
		{
			BrxRoofSoffitData brxRoofSoffitData;

			brxRoofSoffitData = BrxCacheManager.getObject(BrxEnums.DataType.kBbiRoofSoffitData) as BrxRoofSoffitData;

			if(brxRoofSoffitData == null)
			{
				return null;
			}

			return brxRoofSoffitData.createNew(BrxEnums.NewDataType.kNewCompleteData) as BrxRoofSoffitData;
		}

		/// <summary>
		/// Defines the FieldGroupBbiRoofSoffit group and four of its fields. Each definition's
		/// DataIndex matches EFields: name 0, layers 1, quantity id 7, host quantity id 8.
		/// resultStatus is overwritten by each add, so only the last registration's status is
		/// returned.
		/// </summary>
		public static ResultStatus registerFields()
		{
            ResultStatus resultStatus = ResultStatus.kOk;

            BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();

            BrxStringResource brxStringResource;

            brxStringResource = new BrxStringResource();
            if (brxStringResource == null)
            {
                return BrxEnums.ResultStatus.kError;
            }

            // One shared resource is used by both quantity id fields as the text shown when no
            // value is set.
            brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

            if (brxFieldsManager == null)
            {
                return BrxEnums.ResultStatus.kError;
            }

			BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();

			if (brxFieldDefinitionGroupData != null)
			{
				brxFieldDefinitionGroupData.Name.set("FieldGroupBbiRoofSoffit", false, BrxEnums.Modules.kNone, BrxEnums.Culture.kInvalid);
				// Index and TreeLevels are both 0 for this group.
				brxFieldDefinitionGroupData.Index = 0;
				brxFieldDefinitionGroupData.TreeLevels = 0;

                resultStatus = brxFieldsManager.addFieldDefinitionGroup(BrxEnums.FieldGroups.kBbiRoofSoffit, BrxEnums.DataType.kBbiRoofSoffitData, brxFieldDefinitionGroupData);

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
					brxFieldDefinitionDataString.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kTrimSerial;
					
                    resultStatus = brxFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiRoofSoffitName, brxFieldDefinitionDataString);
				}

				BrxFieldDefinitionQuantityDataArray brxFieldDefinitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();

				if (brxFieldDefinitionQuantityDataArray != null)
				{
					brxFieldDefinitionQuantityDataArray.Name.set("FieldLayers", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					brxFieldDefinitionQuantityDataArray.UiGroupData = brxFieldDefinitionGroupData;
					brxFieldDefinitionQuantityDataArray.UiIndex = 1;
					brxFieldDefinitionQuantityDataArray.DataIndex = 1;
					brxFieldDefinitionQuantityDataArray.UiEditable = true;
					// New entries in the layer array are created as kBbiRoofSoffitLayerData, the
					// type that CompareTo, process and highlight cast layers to.
					brxFieldDefinitionQuantityDataArray.DefaultDataType = BrxEnums.DataType.kBbiRoofSoffitLayerData;
					brxFieldDefinitionQuantityDataArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kMultilineNoSerial;
					brxFieldDefinitionQuantityDataArray.UIColumnCanBeHidden = false;

                    resultStatus = brxFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiRoofSoffitLayers, brxFieldDefinitionQuantityDataArray);
				}

				BrxFieldDefinitionDataIntegerArray brxFieldDefinitionDataIntegerArray = new BrxFieldDefinitionDataIntegerArray();

				if (brxFieldDefinitionDataIntegerArray != null)
				{
					brxFieldDefinitionDataIntegerArray.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					brxFieldDefinitionDataIntegerArray.UiGroupData = brxFieldDefinitionGroupData;
					// UiIndex 11 sets the display position and DataIndex 7 sets the storage slot
					// (kQuantityId), so display and storage order can differ.
					brxFieldDefinitionDataIntegerArray.UiIndex = 11;
					brxFieldDefinitionDataIntegerArray.DataIndex = 7;
					brxFieldDefinitionDataIntegerArray.UiEditable = true;
					// Only this id field is marked Sorted. The host id field below is not.
					brxFieldDefinitionDataIntegerArray.Sorted = true;
					brxFieldDefinitionDataIntegerArray.UiShowWhenValueNotSet = brxStringResource;

                    resultStatus = brxFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiRoofSoffitQuantityId, brxFieldDefinitionDataIntegerArray);
                }

				BrxFieldDefinitionDataIntegerArray fieldHostQuantityId = new BrxFieldDefinitionDataIntegerArray();

				if (fieldHostQuantityId != null)
				{
					fieldHostQuantityId.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
					fieldHostQuantityId.UiGroupData = brxFieldDefinitionGroupData;
					fieldHostQuantityId.UiIndex = 14;
					fieldHostQuantityId.DataIndex = 8;
					fieldHostQuantityId.UiEditable = true;
					fieldHostQuantityId.UiShowWhenValueNotSet = brxStringResource;

                    resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofSoffitHostQuantityId, fieldHostQuantityId);
				}
			}

            return resultStatus;
		}
	}
}
