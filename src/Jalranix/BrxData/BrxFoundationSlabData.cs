/*
 * Holds quantity data for a Revit Floor handled as a foundation slab. Per-layer records
 * (BrxFoundationSlabLayerData) live in the kLayers array, and kUpdateProcessingOfFields rolls
 * their surface, volume, side area and circumference up into the slab's own fields. CompareTo in
 * context 5 treats two slabs as equal only if those totals, the element type, the floor's
 * structural parameter and every layer pair all match. The property-dialog methods build and fill
 * the "FieldGroupBbiSlab" group and pass edits on to the layer record shown in the grid.
 * registerData registers the field definitions through the static registerFields, while highlight
 * and kGetAssociatedParts collect Revit element ids from the slab, its layers and their subareas.
 */
using System;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    public class BrxFoundationSlabData : BrxQuantityElementBaseData
    {
        #region EFields
        /// <summary>
        /// Indices passed to getFieldValue/setFieldValue. Values after kName count up by one, so
        /// kLayers = 1, kSurface = 2, kVolume = 3, kSideArea = 4, kCircumference = 5, kIgnore = 6,
        /// kQuantityId = 7, kHostQuantityId = 8, up to kPartialyOutsideLevel = 12. Several calls
        /// below use raw numbers that match these, so reordering members changes what those calls
        /// read and write.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kName = 0,
            kLayers, // BrxFoundationSlabLayerData
            kSurface, // double
            kVolume, // double
            kSideArea, // double
            kCircumference, // double
            kIgnore, // bool
            kQuantityId, // int
            kHostQuantityId, // int
            kCategory,
            kSize,
            kIsFiltered,
            kPartialyOutsideLevel
        }
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BrxFoundationSlabData()
            : base()
        {
        }

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing managed state, the base class is disposed in a finally block, so base
            // cleanup still runs if disposeManaged throws.
            if (disposing)
            {
                try
                {
                    disposeManaged();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Returns 0 only when every check below finds equality. A mismatch in a total, the
        /// structural flag, the layer count or any layer falls back to the base ordering.
        /// Element-type and override differences return their own nonzero result instead.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            int base_result = base.CompareTo(obj, context);

            // The slab-specific equality checks apply only in comparison context 5. Every other
            // context uses the base result unchanged.
            if (context != 5) 
                return base_result; 

            // A nonzero result from the override comparison decides the order before any slab
            // values are read.
            int overrideResult = CompareOverrides(obj);
            if (0 != overrideResult) return overrideResult;

            // Comparing against something that is not a foundation slab keeps the base ordering.
            BrxFoundationSlabData slabData = obj as BrxFoundationSlabData;
            if (null == slabData)
                return base_result;

            BrxQuantityDataArray info = null;
            BrxQuantityDataArray infoOther = null;

            double inValue = 0.0, inOtherValue = 0.0;

            // The four totals are compared in turn through BrxUtilDb.compare. The first one that
            // is not kEquals ends the comparison with base_result, so later fields and the layers
            // are never visited.
            getFieldValue((int) EFields.kSurface, ref inValue);
            slabData.getFieldValue((int) EFields.kSurface, ref inOtherValue);
            if (!BrxUtilDb.compare(inValue, inOtherValue).Equals(CompareStatus.kEquals)) return base_result;
            getFieldValue((int) EFields.kVolume, ref inValue);
            slabData.getFieldValue((int) EFields.kVolume, ref inOtherValue);
            if (!BrxUtilDb.compare(inValue, inOtherValue).Equals(CompareStatus.kEquals)) return base_result;
            getFieldValue((int)EFields.kSideArea, ref inValue);
            slabData.getFieldValue((int)EFields.kSideArea, ref inOtherValue);
            if (!BrxUtilDb.compare(inValue, inOtherValue).Equals(CompareStatus.kEquals)) return base_result;
            getFieldValue((int)EFields.kCircumference, ref inValue);
            slabData.getFieldValue((int)EFields.kCircumference, ref inOtherValue);
            if (!BrxUtilDb.compare(inValue, inOtherValue).Equals(CompareStatus.kEquals)) return base_result;
            
            // Unlike the other checks, a differing element type returns its own result rather than
            // base_result.
            int nCompareType = compareElementType(slabData, true);
            if (nCompareType != 0) return nCompareType;
            // The structural check runs only if both elements resolve to Revit Floors. Otherwise
            // it is skipped and comparison goes on to the layers.
            Floor caller = ElementId.getElement() as Floor;
            Floor compareData = slabData.ElementId.getElement() as Floor;

            if (caller != null && compareData != null)
            {
                // -1 stands for a missing FLOOR_PARAM_IS_STRUCTURAL parameter, so a floor without
                // it matches only another floor without it.
                int nCaller = -1;
                int nCompare = -1;

                // Despite the variable names, nCaller is read from this slab's floor and nCompare
                // from the other slab's floor.
                Parameter compareStructure = caller.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                if (compareStructure != null)
                    nCaller = compareStructure.AsInteger();

                Parameter callerStructure = compareData.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                if (callerStructure != null)
                    nCompare = callerStructure.AsInteger();

                if (!BrxUtilDb.compare(nCaller, nCompare).Equals(CompareStatus.kEquals)) return base_result;
            }

            // Layers are compared last because walking them costs the most.
            getFieldValue((int)EFields.kLayers, ref info);
            slabData.getFieldValue((int)EFields.kLayers, ref infoOther);

            // A missing layer array on either side orders this slab first with -1, even when both
            // arrays are missing.
            if ((null == info) || (null == infoOther))
                return -1;

            if (!BrxUtilDb.compare(info.size(), infoOther.size()).Equals(CompareStatus.kEquals)) return base_result;

            // Layers are paired by position, not by name, so the same layers in a different order
            // compare as unequal. A pair where either entry is not a layer record is skipped
            // rather than treated as different.
            for (int i = 0, nSize = info.size(); i < nSize; ++i)
            {
                BrxFoundationSlabLayerData layerDataParent = info.getAt(i) as BrxFoundationSlabLayerData;
                if (null == layerDataParent)
                    continue;

                BrxFoundationSlabLayerData layerData = infoOther.getAt(i) as BrxFoundationSlabLayerData;
                if (null == layerData)
                    continue;

                if (0 != layerDataParent.CompareTo(layerData, context)) return base_result;
            }
            
            return 0;
        }

        /// <summary>
        /// Creates a new slab data object
        /// </summary>
        /// <returns></returns>
        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance returns a bare object directly. Every other request type goes through
            // the international standard manager, which creates the data for
            // kBbiFoundationSlabData.
            if (newDataType == NewDataType.kNewInstance)
                return new BrxFoundationSlabData();

            BrxIData data = null;
            // With no standard manager registered, creation fails with a debug message and null.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
			if (null == standardManager)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxFoundationSlabData"));
				return null;
			}
			standardManager.createData(ref data, DataType.kBbiFoundationSlabData);
			if (null == data)
			{
				BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxFoundationSlabData"));
				return null;
			}
            // The standard manager may hand back data of another class. That case is also reported
            // as a failure and returns null.
            BrxFoundationSlabData fsd = data as BrxFoundationSlabData;
			if (null == fsd)
            {
                BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxFoundationSlabData"));
				return null;
            }

			return fsd;
		}
        /// <summary>
        /// Copies the data from another slab
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="context"></param>
        public override void copyFrom(object obj, int context)
        {
            // Objects that are not foundation slabs are ignored entirely, including the base copy.
            if (!(obj is BrxFoundationSlabData)) return; 

            base.copyFrom(obj, context);

            BrxQuantityDataArray info = null;
            getFieldValue((int) EFields.kLayers, ref info);
            if (null != info)
            {
                // After the base copy, every layer now held in kLayers gets this slab as its
                // ParentData, so the layers report the slab that holds them.
                for (int i = 0, nSize = info.size(); i < nSize; ++i)
                {
                    BrxFoundationSlabLayerData data = info.getAt(i) as BrxFoundationSlabLayerData;
                    if (null != data)
                        data.ParentData = this;
                }
            }
        }
        /// <summary>
        /// Create properties dialog
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // The context, its Properties and its grid must all exist before anything is added to
            // the dialog.
            if (null == context) 
                return ResultStatus.kError; 
            if (null == context.Properties) 
                return ResultStatus.kError; 
            if (null == context.Properties.DataGridView) 
                return ResultStatus.kError; 

			// The context menu is created before the base properties. A failure there stops before
			// any fields are added.
			ResultStatus retValProp = createContextMenu(
				context,
				false,
				false,
				true,
				true,
				true,
				true,
				true);

			if (retValProp != ResultStatus.kOk)
				return retValProp;
            
            retValProp = base.createProperties(context);
            if (retValProp != ResultStatus.kOk)
                return retValProp;
            // The status of the level-parameter property is what this method returns. The
            // invisible-column call below does not change it.
            retValProp = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiSlab", 12);


            // These column flags match the ones setDataToDialog uses for the same group, so
            // creation and later filling hide the same columns.
            BrxInvisibleColumnsData invisibleData = new BrxInvisibleColumnsData(true, true, false, true, true);
            createInvisiblePropertiesToDialog("FieldGroupBbiSlab", context, invisibleData);

            return retValProp;
        }
        /// <summary>
        /// Called when property is modified
        /// </summary>
        /// <param name="propertyModified"></param>
        /// <returns></returns>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            // The base handler runs first, and any status other than kOk is passed on without
            // slab-level handling.
            ResultStatus retVal = base.onPropertyModified(propertyModified, context);
            if (retVal != ResultStatus.kOk)
                return retVal;

            if (null == propertyModified)
                return ResultStatus.kError;
            if (null == propertyModified.Parent)
                return ResultStatus.kError;
            // The grandparent of the modified property is the array-of-arrays that owns the grid.
            // Its CurrentData tells which record the edited row belongs to.
            BrxPropertyArrayArray arrayArray = propertyModified.Parent.Parent;
            if (null ==arrayArray)
                return ResultStatus.kError;
            if (null == arrayArray.DataGridView)
                return ResultStatus.kError;

            if (null == propertyModified.Value)
                return ResultStatus.kError;
            if (null == propertyModified.Value.ValueCurrent)
                return ResultStatus.kError;

            // are we beeing called by one of our field groups?
            BrxFoundationSlabLayerData currentData = arrayArray.CurrentData as BrxFoundationSlabLayerData;
            // Edits made while a layer record is current are handled by that layer. Edits to
            // slab-level rows need nothing more here and return kOk.
            if (null != currentData)
                return currentData.onPropertyModified(propertyModified, context);

            return ResultStatus.kOk;
        }

        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // Invisible columns are registered before the base fills the dialog, except in the
            // object-info view.
            if (null != context)
            {
                if (context.Type != PropertiesContextType.kObjectInfo)
                {
                    BrxInvisibleColumnsData invisibleData = new BrxInvisibleColumnsData(true, true, false, true, true);
                    addInvisiblePropertiesToDialog("FieldGroupBbiSlab", context, invisibleData);
                }
            }

            ResultStatus retVal = base.setDataToDialog(context);
            if (retVal != ResultStatus.kOk)
                return retVal;

            if (null != context)
            {
                if (context.Type != PropertiesContextType.kObjectInfo)
                {
                    if (null == context.Properties)
                        return ResultStatus.kError;
                    // The resource manager is checked first with Culture.kInvalid and then fetched
                    // again with the default culture for the label lookup. Either lookup failing
                    // returns kError.
                    if (null == BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid))
                        return ResultStatus.kError;

                    BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
                    if (null == resourceManager)
                        return ResultStatus.kError;

                    BrxPropertyArray propGroupOverride = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiSlab");
                    if (null != propGroupOverride)
                    {
                        // The level parameter is written into the group only when the
                        // "FieldGroupBbiSlab" group already exists in the dialog.
                        BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiSlab", mElementId.getElement(), true);

                        // The dummy parameters object is disposed when this block ends, after all
                        // layer rows are written.
                        using (BrxPropertyParameters propertyParametersDummy = new BrxPropertyParameters())
                        {
                            BrxQuantityDataArray layers = null;
                            getFieldValue(1, ref layers);
                            if (null == layers)
                                return ResultStatus.kError;

                            // With zero layers the loop below does not run, and this call's status
                            // is what the method returns.
                            retVal = propertyParametersDummy.setStringValue(string.Empty, true, true, true);

                            int nCount = layers.size();
                            // Writes the same empty dummy value under the localized "FieldLevel"
                            // label once per layer, counting down from the layer count. retVal
                            // ends up holding the status of the last write.
                            for (int i = nCount; 0 < i; --i)
                                retVal = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldLevel"), propGroupOverride, propertyParametersDummy);
                        }
                    }
              	 }
            }

            return retVal;
        }

        public override ResultStatus highlight(object obj)
        {
            // Any argument that is not a BrxHighlightContext is rejected with kError.
            BrxHighlightContext context = obj as BrxHighlightContext;
            if (null == context) 
                return ResultStatus.kError;

            BrxQuantityDataArray quantitiesArray = null; 

            // Face-count highlighting only passes the layer quantities on and returns. Element
            // highlighting, transparency and isolation are skipped in that mode.
            if (context.CountFacesForHighlightEnabled)
            {
                getFieldValue((int)EFields.kLayers, ref quantitiesArray);
                context.highlightQuantityDataArray(quantitiesArray, false, false);
                return ResultStatus.kOk;
            }
            else
            {
                if (context.HighlightElements)
                {
                    // Select, highlight, white-out and recursive select all highlight just the
                    // layer quantities. The slab's own id is added to the transparency list
                    // further down.
                    if ((context.HighlightMethod == HighlightMethod.kSelect) ||
                        (context.HighlightMethod == HighlightMethod.kHighlight) ||
                        (context.HighlightMethod == HighlightMethod.kWhiteOutTransparency) ||
                        (context.HighlightMethod == HighlightMethod.kSelectRecursive))
                    {
                        getFieldValue((int)EFields.kLayers, ref quantitiesArray);
                        context.highlightQuantityDataArray(quantitiesArray, false, false);
                    }
                    else if (context.HighlightMethod == HighlightMethod.kZoomTo)
                    {
                        getFieldValue((int)EFields.kLayers, ref quantitiesArray);
                        context.highlightQuantityDataArray(quantitiesArray, false, false);
                        // If there are no layers to zoom to, the slab's own element id is added,
                        // so the zoom still has a target.
                        if ((null == quantitiesArray) || (quantitiesArray.size() == 0))
                            context.ElementIds.add(ElementId.ElementId);
                    }

                    // Every method other than zoom-to marks the slab and its associated parts for
                    // transparency, including methods not listed above.
                    if (context.HighlightMethod != HighlightMethod.kZoomTo)
                    {
                        ElementId id = mElementId.ElementId;
                        if (null != id)
                        {
                            context.ElementToSetTransparencyIds.add(id);
                            using (BrxElementIdArray associatedIds = new BrxElementIdArray())
                            {
                                BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(id, associatedIds);
                                context.ElementToSetTransparencyIds.add(associatedIds);
                            }
                        }
                    }
                }

                // Isolation is checked apart from HighlightElements, so it can run even when
                // element highlighting is off.
                if (context.IsolateElements && context.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateParts)
                {
                    ElementId id = mElementId.ElementId;
                    if (null != id)
                    {
                        context.ElementToIsolateIds.add(id);
                        BrxBbiQuantityIdData data = null;
                        // If the quantity-id manager knows this element, its linked element and
                        // tag element are isolated along with the slab.
                        if ((ResultStatus.kOk == BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref data)) && (null != data))
                        {
                            if (null != data.ElementId)
                                context.ElementToIsolateIds.add(data.ElementId.ElementId);
                            if (null != data.TagElement)
                                context.ElementToIsolateIds.add(data.TagElement.Id);
                        }
                        using (BrxElementIdArray associatedIds = new BrxElementIdArray())
                        {
                            BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(id, associatedIds);
                            context.ElementToIsolateIds.add(associatedIds);
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority request only sets kElementData. Every other call, including one with a
            // null context, registers the configuration and field definitions.
            if (null != registerContextData && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            else
            {
                // Lists the nine international-standard fields this slab data exposes: slab name,
                // layers, three layer fields, and the quantity and host quantity ids of both layer
                // and slab.
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData data = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (null != data)
                {
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabName);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayers);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerIgnore);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerSurface);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerVolume);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerQuantityId);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerHostQuantityId);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabQuantityId);
                    data.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabHostQuantityId);
                }
                registerData(registerContextData, data);
                registerFields();
            }
        }
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            switch (processType)
            {
                // Rebuilds the slab totals from its layers. Surface is the largest layer surface,
                // while volume, side area and circumference are summed. For example, layers with
                // surfaces 12.5 and 10 and volumes 2.5 and 1.0 give surface 12.5 and volume 3.5.
                // Ignored layers do not count.
                case ProcessType.kUpdateProcessingOfFields:
                    double maxSurface = 0;
                    double volume = 0;
                    double sideSurface = 0;
                    double circumference = 0;

                    double fieldTemp = 0;
                    bool anyIsIgnore = true;
                    BrxQuantityDataArray info = null;
                    getFieldValue((int)EFields.kLayers, ref info);
                    if (null == info)
                        return ResultStatus.kError;
                    bool isUnstruckedSlab = false;

                    // Ids at or above kFirstViewportFormsId mark the slab as unstruck, which only
                    // changes when surface is written below.
                    if (this.Id >= (int)ReservedId.kFirstViewportFormsId)
                        isUnstruckedSlab = true;

                    // Each layer is read at index 6 as a bool and at indices 2 to 5 as doubles.
                    // These are the same numbers the slab uses for kIgnore and kSurface through
                    // kCircumference.
                    for (int i = 0, nSize = info.size(); i < nSize; ++i)
                    {
                        BrxFoundationSlabLayerData data = info.getAt(i) as BrxFoundationSlabLayerData;
                        if (null != data)
                        {
                            data.getFieldValue(6, ref anyIsIgnore);
                            if(!anyIsIgnore)
                            {
                                data.getFieldValue(2, ref fieldTemp);
                                // isBigger against a running maximum that starts at 0 means
                                // negative layer surfaces never replace it.
                                if (BrxUtilDb.isBigger(fieldTemp, maxSurface))
                                    maxSurface = fieldTemp;
                                data.getFieldValue(3, ref fieldTemp);
                                volume += fieldTemp;
                                data.getFieldValue(4, ref fieldTemp);
                                sideSurface += fieldTemp;
                                data.getFieldValue(5, ref fieldTemp);
                                circumference += fieldTemp;
                            }
                        }
                    }
                    // Ordinary slabs always get a surface, 0 when there are no layers. Unstruck
                    // slabs keep their stored surface unless at least one layer exists.
                    if (!isUnstruckedSlab || info.size() > 0  )
                        setFieldValue(2, maxSurface); // surface
                    // With an empty layer array, volume, side area and circumference keep their
                    // stored values. With layers that are all ignored, they are set to 0.
                    if (info.size() > 0)
                    {
                        setFieldValue(3, volume);
                        setFieldValue(4, sideSurface);
                        setFieldValue(5, circumference);
                    }

                    break;
                case ProcessType.kTransform:
                    // The base transform status is discarded, and this case reports kOk.
                    base.process(ProcessType.kTransform, context);
                    break;
                case ProcessType.kSetElementFieldGroupLockedValues:
                    // Only the layer-ignore and layer quantity-id fields are reported as locked
                    // (1). Other fields leave IntValue unchanged.
                    if ((Fields.kBbiSlabLayerIgnore == context.FieldDefinitionData.DataField) ||
                        (Fields.kBbiSlabLayerQuantityId == context.FieldDefinitionData.DataField))
                        context.IntValue = 1;
                    break;
                case ProcessType.kSetElementFieldGroupLocked:
                    context.IntValue = 0;
                    return ResultStatus.kOk;
                case ProcessType.kFlipHostOrientation:
                    // Hands back, in insertion order, the field indices 5, kLayers and, when
                    // FoundData is set, 4, then kHostQuantityId and 15. The caller reads them from
                    // ExtraData.
                    BrxIntArray flipArray = new BrxIntArray();
                    flipArray.Add(5);
                    flipArray.Add((int)EFields.kLayers);
                    if(context.FoundData)
                        flipArray.Add(4);
                    flipArray.Add((int)EFields.kHostQuantityId);
                    flipArray.Add(15);
                    context.ExtraData = flipArray;
                    break;

                case ProcessType.kGetAssociatedParts:
                    {
                        // The caller must pass a BrxElementIdArray in ExtraData. The element ids
                        // of every layer subarea are appended to it.
                        if (null == context) return ResultStatus.kError;
                        BrxElementIdArray idsArray = context.ExtraData as BrxElementIdArray;
                        if (null == idsArray) return ResultStatus.kError;

                        BrxQuantityDataArray layers = null;
                        getFieldValue((int)EFields.kLayers, ref layers);
                        if (null == layers) break;

                        // A missing layer array ends the collection with kOk and nothing added.
                        for (int i = 0, nSize = layers.size(); i < nSize; ++i)
                        {
                            BrxFoundationSlabLayerData data = layers.getAt(i) as BrxFoundationSlabLayerData;

                            BrxQuantityDataArray subAreas = null;
                            // Index 1 of each layer is read as its subarea array. Subareas without
                            // element ids are skipped.
                            data.getFieldValue(1, ref subAreas);
                            if (null == subAreas) continue;

                            for (int j = 0, nSizeJ = subAreas.size(); j < nSizeJ; ++j)
                            {
                                BrxFoundationSlabLayerSubareaData subData = subAreas.getAt(j) as BrxFoundationSlabLayerSubareaData;
                                if (null == subData) continue;
                                if (null == subData.ElementIds) continue;
                                idsArray.add(subData.ElementIds);
                            }

                        }
                        break;
                    }

                default:
                    return base.process(processType, context);
            }
            return ResultStatus.kOk;
        }
        #endregion
        public override DataType getDataType()
        {
            return DataType.kBbiFoundationSlabData;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            // Structural is turned into text from the floor's FLOOR_PARAM_IS_STRUCTURAL value. The
            // result is empty when the element is not a Floor or lacks the parameter, and the
            // status is still kOk.
            if (nIndex == (int)GeneralFields.kStructural)
            {
                sValue = string.Empty;

                Floor floor = mElementId.getElement() as Floor;
                if (null != floor)
                {
                    Parameter structure = floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                    if (null != structure)
                        BrxUtil.convertSlabStructuralToString(structure.AsInteger(), ref sValue);
                }

                return ResultStatus.kOk;
            }


            // The function text is read from WALL_FUNCTION_PARAM on the element's type, not on the
            // element itself.
            if (nIndex == (int)GeneralFields.kFunction)
            {
                sValue = string.Empty;

                Element slab = mElementId.getElement();
                if (null != slab)
                {
                    Element slabType = BrxElementId.getElement(slab.GetTypeId());
                    if (null != slabType)
                    {
                        Parameter parameter = slabType.get_Parameter(BuiltInParameter.WALL_FUNCTION_PARAM);
                        if (null != parameter && parameter.HasValue)
                            BrxUtil.convertWallFunctionToString((WallFunction)parameter.AsInteger(), ref sValue);
                    }
                }
            }

            // Control reaches the base call after the kFunction branch as well, so the base result
            // is what is returned for that index too.
            return base.getGeneralFieldValueExt(nIndex, ref sValue);
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            // Only the sub-data index maps to the layer array. Other indices get
            // kNotImplementedYet without asking the base class.
            if (nIndex == (int)GeneralFields.kSubDataArray)
                return base.getFieldValueExt((int)EFields.kLayers, ref arr);

            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // The general quantity-id indices map to this slab's kQuantityId and kHostQuantityId
            // integer arrays.
            if (nIndex == (int)GeneralFields.kQuantityId)
                return base.getFieldValueExt((int)EFields.kQuantityId, ref intArray);
            else if (nIndex == (int)GeneralFields.kHostQuantityId)
                return base.getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);

            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // The four general measurement indices map one-to-one to the slab totals that
            // kUpdateProcessingOfFields writes.
            if (nIndex == (int)GeneralFields.kSurface)
                return base.getFieldValueExt((int)EFields.kSurface, ref dValue);
            else if (nIndex == (int)GeneralFields.kVolume)
                return base.getFieldValueExt((int)EFields.kVolume, ref dValue);
            else if (nIndex == (int)GeneralFields.kSideArea)
                return base.getFieldValueExt((int)EFields.kSideArea, ref dValue);
            else if (nIndex == (int)GeneralFields.kCircumference)
                return base.getFieldValueExt((int)EFields.kCircumference, ref dValue);
            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            // kIgnore reads the slab's own flag. The structural indices below are worked out from
            // layers or from the Revit floor instead.
            if (nIndex == (int)GeneralFields.kIgnore)
                return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);
            else if (nIndex == (int)GeneralFields.kStructural)
            {
                BrxQuantityDataArray layers = null;  
                if (nIndex == (int)GeneralFields.kStructural)
                {
                    // The slab counts as structural as soon as one layer reports structural. With
                    // no layers, or none structural, the value stays false. A missing layer array
                    // gives kError.
                    bValue = false;
                    getFieldValue((int)EFields.kLayers, ref layers);
                    if (null == layers)
                        return ResultStatus.kError;
                    for (int i = 0, nSize = layers.size(); i < nSize; ++i)
                    {
                        BrxFoundationSlabLayerData layerData = layers.getAt(i) as BrxFoundationSlabLayerData;
                        if (null != layerData)
                        {
                            layerData.getGeneralFieldValueExt((int)GeneralFields.kStructural, ref bValue);
                            if (bValue)
                                break;
                        }
                    }
                    return ResultStatus.kOk;
                }
            }
            else if (nIndex == (int)GeneralFields.kLayerIsStructural)
            {
                // Reads the floor parameter directly: 1 means true and any other value false.
                // bValue is left untouched when the element is not a Floor or lacks the parameter.
                Floor floor = mElementId.getElement() as Floor;
                if (null != floor)
                {
                    Parameter structure = floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                    if (null != structure)
                    {
                        int nValue = 1 == structure.AsInteger() ? 1 : 0;
                        bValue = nValue == 0 ? false : true;
                    }
                }
                return ResultStatus.kOk;
            }
            return ResultStatus.kNotImplementedYet;
        }

        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            // Updating from data of another class is an error.
            BrxFoundationSlabData updateData = oldData as BrxFoundationSlabData;
            if (null == updateData)
                return ResultStatus.kError;
            // If the element type has changed, the old data is not merged and the call still
            // reports kOk.
            if (0 != mElementTypeId.CompareTo(updateData.mElementTypeId))
                return ResultStatus.kOk;
           
            base.update(oldData, context);
            // The totals are recomputed after the base update. The kUpdateProcessingOfFields case
            // does not read its context, so null is passed.
            process(ProcessType.kUpdateProcessingOfFields, null);

            return ResultStatus.kOk;
        }

        public override string getFamily()
        {
            // Returns the localized "FamilySlab" label, or an empty string when no resource
            // manager is available.
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (null == resourceManager)
                return string.Empty;
            return resourceManager.getString("FamilySlab");
        }

        #region Methods
        /// <summary>
        /// Uses the cached prototype for kBbiFoundationSlabData to build a complete instance
        /// through createNew. Returns null if no prototype is cached.
        /// </summary>
        public static BrxFoundationSlabData createInstance()
        {
            BrxFoundationSlabData dataManager = BrxCacheManager.getObject(DataType.kBbiFoundationSlabData) as BrxFoundationSlabData;

            if (null == dataManager)
                return null;

            return dataManager.createNew(NewDataType.kNewCompleteData) as BrxFoundationSlabData;
        }
        /// <summary>
        /// Registers the "FieldGroupBbiSlab" group for this data type and its four field
        /// definitions: name, layers, quantity id and host quantity id. result is overwritten by
        /// each registration, so only the last addFieldDefinition status is returned.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus result = ResultStatus.kOk;

            BrxFieldsManager fieldManager = BrxFieldsManager.instance();

            BrxStringResource value_not_available = new BrxStringResource();
            if (null == value_not_available)
                return ResultStatus.kError;
            // Shared text for the quantity-id fields when they hold no value.
            value_not_available.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

            if (null == fieldManager)
                return ResultStatus.kError;

            // Name, layers, quantity id and host quantity id definitions all use this group as
            // their UI group.
            BrxFieldDefinitionGroupData fieldGroup = new BrxFieldDefinitionGroupData();
            if (null != fieldGroup)
            {
                fieldGroup.Name.set("FieldGroupBbiSlab", false, Modules.kNone, Culture.kInvalid);
                fieldGroup.Index = 0;
                fieldGroup.TreeLevels = 0;

                result = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiSlab, DataType.kBbiFoundationSlabData, fieldGroup);

                BrxFieldDefinitionDataString nameField = new BrxFieldDefinitionDataString();
                if (null != nameField)
                {
                    nameField.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    nameField.UiGroupData = fieldGroup;
                    nameField.UiIndex = 0;
                    nameField.DataIndex = 0;
                    nameField.UiEditable = true;
                    nameField.UiProcessModified = false;
                    nameField.UiReadOnly = false;
                    nameField.UiProcessReadOnly = true;
                    nameField.UiMultiEdit = true;
                    nameField.UIColumnCanBeHidden = false;
                    nameField.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
                    result = fieldManager.addFieldDefinition(Fields.kBbiSlabName, nameField);
                }

                // Layers are shown as a nested array whose new entries default to
                // BrxFoundationSlabLayerData, with their rows added to the same dialog.
                BrxFieldDefinitionQuantityDataArray layerFieldContainer = new BrxFieldDefinitionQuantityDataArray();
                if (null != layerFieldContainer)
                {
                    layerFieldContainer.Name.set("FieldLayers", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    layerFieldContainer.UiGroupData = fieldGroup;
                    layerFieldContainer.UiIndex = 1;
                    layerFieldContainer.DataIndex = 1;
                    layerFieldContainer.UiEditable = true;
                    layerFieldContainer.DefaultDataType = DataType.kBbiFoundationSlabLayerData;
                    layerFieldContainer.UIColumnCanBeHidden = false;
                    layerFieldContainer.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;

                    result = fieldManager.addFieldDefinition(Fields.kBbiSlabLayers, layerFieldContainer);
                }

                // The quantity-id definition stores at kQuantityId (7) but sits at UI position 11,
                // and its values are kept sorted.
                BrxFieldDefinitionDataIntegerArray quantityIdField = new BrxFieldDefinitionDataIntegerArray();
                if (null != quantityIdField)
                {
                    quantityIdField.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    quantityIdField.UiGroupData = fieldGroup;
                    quantityIdField.UiIndex = 11;
                    quantityIdField.DataIndex = (int)EFields.kQuantityId;
                    quantityIdField.UiEditable = true;
                    quantityIdField.Sorted = true;
                    quantityIdField.UiShowWhenValueNotSet = value_not_available;

                    result = fieldManager.addFieldDefinition(Fields.kBbiSlabQuantityId, quantityIdField);
                }

                // The host quantity-id definition stores at kHostQuantityId (8) and sits at UI
                // position 14.
                BrxFieldDefinitionDataIntegerArray hostQuantityIdField = new BrxFieldDefinitionDataIntegerArray();
                if (null != hostQuantityIdField)
                {
                    hostQuantityIdField.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    hostQuantityIdField.UiGroupData = fieldGroup;
                    hostQuantityIdField.UiIndex = 14;
                    hostQuantityIdField.DataIndex = (int)EFields.kHostQuantityId;
                    hostQuantityIdField.UiEditable = true;
                    hostQuantityIdField.UiShowWhenValueNotSet = value_not_available;

                    result = fieldManager.addFieldDefinition(Fields.kBbiSlabHostQuantityId, hostQuantityIdField);
                }
            }

            return result;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Called by Dispose only when disposing is true, before the base class disposes.
        /// </summary>
        private void disposeManaged()
        {
        }
        #endregion
    }
}
