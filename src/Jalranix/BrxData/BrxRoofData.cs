/*
 * Holds the quantity data of a Revit roof element: a layer array in field 1, the exterior surface,
 * interior surface and volume in fields 2 to 4 (computed from the layers), ridge height and edge
 * lengths in fields 8 to 13, and five BrxFaceData objects holding the grid lines of each edge
 * kind. process with kCheckForChanges rolls the layer values up into the roof totals, and update
 * reruns that roll-up after merging old data. CompareTo reads the same fields plus the layers to
 * decide whether two roofs group together. registerData lists the roof fields in a configuration
 * and then calls registerFields, which defines how each field is stored and shown in the grid. The
 * property-grid, highlight and associated-element paths hand layer-specific work to
 * BrxRoofLayerData.
 */
namespace Jalranix.BrxData
{
    using Jalranix.BrxData.BrxProperties;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using Units = Jalranix.BrxEnums.Units;

    /// <summary>
    /// The Guid attribute gives the class a fixed identity for COM interop through
    /// System.Runtime.InteropServices, so changing the value changes that identity for anything
    /// that looks the class up by it.
    /// </summary>
    [Guid("49798C33-5585-42F1-8404-B682019BC3D1")]
    public class BrxRoofData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Each face holds the grid lines of one edge kind. highlight reads them for counting and
        /// curve display, copyFrom copies them from another roof, and Dispose releases them. They
        /// are readonly, so the instances live as long as the roof and change only through
        /// copyFrom.
        /// </summary>
        protected readonly BrxFaceData mFaceGableLength = new BrxFaceData();
        /// <summary>
        /// The eave grid lines, used when the highlight method is kEaveLength.
        /// </summary>
        protected readonly BrxFaceData mFaceEaveLength = new BrxFaceData();
        /// <summary>
        /// The ridge grid lines, used when the highlight method is kRidgeLength.
        /// </summary>
        protected readonly BrxFaceData mFaceRidgeLength = new BrxFaceData();
        /// <summary>
        /// The hip rafter grid lines, used when the highlight method is kHipRafterLength.
        /// </summary>
        protected readonly BrxFaceData mFaceHipRafterLength = new BrxFaceData();
        /// <summary>
        /// The valley grid lines, used when the highlight method is kValleyLength. This face is the
        /// first released in Dispose.
        /// </summary>
        protected readonly BrxFaceData mFaceValleyLength = new BrxFaceData();

        /// <summary>
        /// Orders roofs for grouping. It is equal (0) only when the overrides, the surface, volume
        /// and edge fields, the element type and the layers all match.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            // Stays null when obj is not a roof, and then the base result is returned unchanged.
            BrxRoofData roofData;
            double value;
            double otherValue;
            // Both layer arrays start as null so that the null checks after getFieldValue(1, ...)
            // can tell whether each roof has a layer field.
            BrxQuantityDataArray layers = null;
            BrxQuantityDataArray otherLayers = null;
            // Every field mismatch below returns this base result, not a value drawn from the roof
            // field that differed. The order between two differing roofs therefore comes from the
            // base comparison. If the base calls them equal, a differing surface still returns 0
            // from this point.
            int result = base.CompareTo(obj, context);
            // Only context 5 goes on to the detailed roof comparison. Any other context returns
            // the base result as it is.
            if (context != 5)
            {
                return result;
            }
            // Overrides are compared first, and their result takes precedence over every field
            // check below.
            int overridesResult = this.CompareOverrides(obj);
            // A nonzero override result is returned as it is, so two roofs with different
            // overrides are never compared on their fields.
            if (overridesResult != 0)
            {
                return overridesResult;
            }
            // An object of another type is not treated as an error. The method returns whatever
            // the base comparison produced.
            roofData = obj as BrxRoofData;
            if (roofData == null)
            {
                return result;
            }
            // These resets repeat the declarations' starting state. Each getFieldValue call below
            // overwrites value and otherValue before they are compared.
            layers = null;
            otherLayers = null;
            value = 0.0;
            otherValue = 0.0;
            // Fields 2, 3 and 4 are exterior surface, interior surface and volume, and fields 8 to
            // 13 are ridge height and the edge lengths (see EFields). The first one that differs
            // returns the base result.
            base.getFieldValue(2, ref value);
            roofData.getFieldValue(2, ref otherValue);
            // BrxUtilDb.compare is used instead of == so that both doubles go through the shared
            // comparison helper. Only kEquals lets the check continue to the next field.
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(3, ref value);
            roofData.getFieldValue(3, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(4, ref value);
            roofData.getFieldValue(4, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            // Field 8 is the ridge height. It is compared before the five edge lengths in fields 9
            // to 13.
            base.getFieldValue(8, ref value);
            roofData.getFieldValue(8, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(9, ref value);
            roofData.getFieldValue(9, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(10, ref value);
            roofData.getFieldValue(10, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(11, ref value);
            roofData.getFieldValue(11, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(12, ref value);
            roofData.getFieldValue(12, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            base.getFieldValue(13, ref value);
            roofData.getFieldValue(13, ref otherValue);
            if (BrxUtilDb.compare(value, otherValue) != CompareStatus.kEquals)
            {
                return result;
            }
            // The element type is compared only after all the quantity fields match.
            int typeResult = this.compareElementType(roofData, true);
            if (typeResult != 0)
            {
                return typeResult;
            }
            // Field 1 is the layer array. The same call pattern is used for doubles and for this
            // array.
            base.getFieldValue(1, ref layers);
            roofData.getFieldValue(1, ref otherLayers);
            // When either roof has no layer array, -1 is returned whichever side is missing, so
            // the result does not depend on the base comparison here.
            if (layers == null)
            {
                return -1;
            }
            if (otherLayers == null)
            {
                return -1;
            }
            // Layers are compared by position, so two roofs with the same layers in a different
            // order count as different.
            if (BrxUtilDb.compare(layers.size(), otherLayers.size()) != CompareStatus.kEquals)
            {
                return result;
            }
            int index = 0;
            // The count is taken from this roof's array. The sizes were just checked equal, so
            // index stays in range for both arrays.
            int count = layers.size();
            while (index < count)
            {
                BrxRoofLayerData layer = layers.getAt(index) as BrxRoofLayerData;
                // A slot where either side is not a BrxRoofLayerData is skipped rather than
                // treated as a difference.
                if (layer != null)
                {
                    BrxRoofLayerData otherLayer = otherLayers.getAt(index) as BrxRoofLayerData;
                    // Each layer pair is compared in the same context 5, so the layers' own
                    // detailed rules decide whether the roofs differ.
                    if ((otherLayer != null) && (layer.CompareTo(otherLayer, 5) != 0))
                    {
                        return result;
                    }
                }
                index++;
            }
            // Zero means equal only after the overrides, all the quantity fields, the type and
            // every layer pair have matched.
            return 0;
        }

        /// <summary>
        /// Has an empty body. Dispose calls it first inside the outermost try, so anything placed
        /// here runs before the base and the faces are released.
        /// </summary>
        private void brp()
        {
        }

        /// <summary>
        /// Default returns a plain instance. Any other request goes through the standard manager so
        /// that the registered roof subtype is built, and null is returned if that manager is
        /// missing or produces another type.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            BrxRoofData data;
            BrxIData dataObj = null;
            // kNewInstance needs no manager: it builds a bare roof with fresh faces and default
            // fields.
            if (newDataType == NewDataType.kNewInstance)
            {
                return new BrxRoofData();
            }
            // The standard manager comes from the internationalization singleton. Without it no
            // roof can be built for the other request types.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage($"{ "BrxRoofData"}::createInstance; standard manager not set!");
                return null;
            }
            // The manager fills dataObj through the ref parameter with whatever it has registered
            // for kBbiBasicRoofData.
            standardManager.createData(ref dataObj, DataType.kBbiBasicRoofData);
            // The result must be a BrxRoofData or a subclass of it. Any other type, or null, gives
            // the debug message and a null return.
            if ((data = dataObj as BrxRoofData) == null)
            {
                BrxUtil.dbgMessage($"{ "BrxRoofData"}::createInstance; failed!");
                return null;
            }
            return data;
        }

        /// <summary>
        /// Only a BrxRoofData source is copied; any other object leaves this instance unchanged.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            // The cast decides whether any copying happens, so obj may be any type.
            BrxRoofData data = obj as BrxRoofData;
            if (data != null)
            {
                int index;
                BrxQuantityDataArray array = null;
                // The base copy brings over the layer array, so the layers must then be pointed
                // back at this roof as their parent.
                base.copyFrom(obj, context);
                // This reads this roof's own field 1 after the base copy, so it sees the array
                // just brought over from the source.
                base.getFieldValue(1, ref array);
                if (array != null)
                {
                    index = 0;
                    int count = array.size();
                    // The do-while runs only when count is above zero, so an empty layer array
                    // skips the loop but the faces below are still copied.
                    if (0 < count)
                    {
                        do
                        {
                            // Slots that are not BrxRoofLayerData are left as they are and keep
                            // their existing parent.
                            BrxRoofLayerData layer = array.getAt(index) as BrxRoofLayerData;
                            if (layer != null)
                            {
                                // The copied layers still reference the source roof until their
                                // ParentData is reset here.
                                layer.ParentData = this;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                    // The edge faces are copied only when the layer array exists, so a roof with
                    // no layer field keeps its own faces.
                    this.mFaceGableLength.copyFrom(data.mFaceGableLength);
                    this.mFaceEaveLength.copyFrom(data.mFaceEaveLength);
                    this.mFaceRidgeLength.copyFrom(data.mFaceRidgeLength);
                    this.mFaceHipRafterLength.copyFrom(data.mFaceHipRafterLength);
                    this.mFaceValleyLength.copyFrom(data.mFaceValleyLength);
                }
            }
        }

        /// <summary>
        /// The context, its Properties and the grid must all be present. The context menu and base
        /// properties are created first, and any failure from them is returned.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            // Each missing link in the chain from context to Properties to DataGridView gives
            // kInvalidData before anything is added to the grid.
            if (context == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (context.Properties == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (context.Properties.DataGridView == null)
            {
                return ResultStatus.kInvalidData;
            }
            // The context menu is built before the base properties, so a menu failure stops the
            // method before any base property is created.
            ResultStatus status = this.createContextMenu(context, false, false, true, true, true, true, true);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // The base properties are created only after the menu succeeded, and the roof group's
            // level parameter is added after them.
            status = base.createProperties(context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // The level parameter's status becomes the result. The invisible columns are added
            // afterwards, and their outcome is not reported.
            status = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiRoof", 0x11);
            // The same five flags are passed in setDataToDialog, so the invisible columns created
            // here are the ones filled there.
            BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, true, true);
            this.createInvisiblePropertiesToDialog("FieldGroupBbiRoof", context, data);
            return status;
        }

        /// <summary>
        /// The base handler runs first. The edit is then passed on only when the grid row's current
        /// data is a roof layer, and any other row reports success.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            BrxPropertyArrayArray parent;
            BrxRoofLayerData currentData;
            // The base handler sees every edit first. Its failure stops the method before the
            // parameter checks.
            ResultStatus status = base.onPropertyModified(propertyModified, context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // These checks run after the base call, so a null property can still reach the base
            // handler.
            if (propertyModified == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (propertyModified.Parent == null)
            {
                return ResultStatus.kInvalidData;
            }
            // The edited property must sit two levels deep (property, then array, then array of
            // arrays); otherwise the edit is rejected.
            if ((parent = propertyModified.Parent.Parent) == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (parent.DataGridView == null)
            {
                return ResultStatus.kInvalidData;
            }
            // Both the value and its current value must be present before a layer is asked to
            // apply the edit.
            if (propertyModified.Value == null)
            {
                return ResultStatus.kInvalidData;
            }
            if (propertyModified.Value.ValueCurrent == null)
            {
                return ResultStatus.kInvalidData;
            }
            // CurrentData belongs to the array-of-arrays parent, which is the grid row being
            // edited. A roof-layer row gets the edit and its status is returned.
            if ((currentData = parent.CurrentData as BrxRoofLayerData) != null)
            {
                return currentData.onPropertyModified(propertyModified, context);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the property grid with this roof's values. Grid-only steps run around the base
        /// call, and export contexts get only the base behaviour.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            BrxPropertyArray group;
            BrxResourceManager resourceManager;
            // Export contexts skip all grid-only work, both before and after the base call.
            if ((context != null) && (context.Type != PropertiesContextType.kExport))
            {
                // The invisible columns are filled before the base call, using the same flags that
                // createProperties used to create them.
                BrxInvisibleColumnsData data = new BrxInvisibleColumnsData(true, false, false, true, true);
                this.addInvisiblePropertiesToDialog("FieldGroupBbiRoof", context, data);
            }
            // The base call runs even when context is null. Its failure is returned before any
            // roof-specific filling.
            ResultStatus status = base.setDataToDialog(context);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if ((context != null) && (context.Type != PropertiesContextType.kExport))
            {
                if (context.Properties == null)
                {
                    // A missing Properties object is caught only here, after the base call has
                    // already run.
                    return ResultStatus.kInvalidData;
                }
                // The user-culture and default resource managers must both be available before the
                // grid is filled.
                if (BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational, Culture.kInvalid) == null)
                {
                    return ResultStatus.kInvalidData;
                }
                if ((resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational)) == null)
                {
                    return ResultStatus.kInvalidData;
                }
                // When the roof group is missing from the grid, nothing more is filled and the
                // base status is returned.
                if ((group = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiRoof")) != null)
                {
                    // The level parameter is filled from the Revit element behind this roof.
                    BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiRoof", this.mElementId.getElement(), true);
                    // The using block disposes the parameters object on every exit, including the
                    // kInvalidData return when the layer array is missing.
                    using (BrxPropertyParameters parameters = new BrxPropertyParameters())
                    {
                        BrxQuantityDataArray array = null;
                        base.getFieldValue(1, ref array);
                        if (array == null)
                        {
                            return ResultStatus.kInvalidData;
                        }
                        // The parameters carry an empty string, and the same object is passed to
                        // every setPropertyValue call in the loop below.
                        status = parameters.setStringValue("", true, true, true);
                        // setPropertyValue runs once per layer and status keeps only the last
                        // result. For a roof with 3 layers there are 3 calls, and the third call's
                        // status is returned.
                        int count = array.size();
                        if (0 < count)
                        {
                            int remaining = count;
                            do
                            {
                                // The property name comes from the resource string "FieldLevel" in
                                // the group found above.
                                status = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldLevel"), group, parameters);
                                remaining--;
                            }
                            while (remaining > 0);
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// There are three passes. Face counting returns early. Otherwise, highlighting and
        /// isolating can each apply, one after the other.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            BrxHighlightContext context;
            BrxBbiQuantityIdData data;
            BrxQuantityDataArray array = null;
            data = null;
            // Any object other than a highlight context is rejected before any counting or
            // highlighting.
            if ((context = obj as BrxHighlightContext) == null)
            {
                return ResultStatus.kInvalidData;
            }
            // In counting mode a roof adds at most one to the total, and only when the chosen edge
            // has grid lines. Layer-based methods delegate to the layers instead.
            if (context.CountFacesForHighlightEnabled)
            {
                // Only one edge kind is counted per call. The GridLines null check comes first so
                // that Size is read only on an existing collection.
                if (context.HighlightMethod == HighlightMethod.kGableLength)
                {
                    if ((this.mFaceGableLength.GridLines != null) && (this.mFaceGableLength.GridLines.Size > 0))
                    {
                        context.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (context.HighlightMethod == HighlightMethod.kEaveLength)
                {
                    if ((this.mFaceEaveLength.GridLines != null) && (this.mFaceEaveLength.GridLines.Size > 0))
                    {
                        context.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (context.HighlightMethod == HighlightMethod.kRidgeLength)
                {
                    if ((this.mFaceRidgeLength.GridLines != null) && (this.mFaceRidgeLength.GridLines.Size > 0))
                    {
                        context.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (context.HighlightMethod == HighlightMethod.kHipRafterLength)
                {
                    if ((this.mFaceHipRafterLength.GridLines != null) && (this.mFaceHipRafterLength.GridLines.Size > 0))
                    {
                        context.TotalCountOfFacesForHighlight++;
                    }
                }
                else if (context.HighlightMethod == HighlightMethod.kValleyLength)
                {
                    if ((this.mFaceValleyLength.GridLines != null) && (this.mFaceValleyLength.GridLines.Size > 0))
                    {
                        context.TotalCountOfFacesForHighlight++;
                    }
                }
                else
                {
                    // Layer-based methods, including the surfaces, volume and Name, pass the layer
                    // array to the context, which handles the counting for the layers.
                    base.getFieldValue(1, ref array);
                    context.highlightQuantityDataArray(array, false, false);
                }
                // Counting mode returns here, so no highlighting or isolating happens in the same
                // call.
                return ResultStatus.kOk;
            }
            // Highlighting and isolating are separate flags, so one call can do both, highlighting
            // first.
            if (context.HighlightElements)
            {
                // The three layer surface/volume methods highlight through the layers. The others
                // highlight the roof itself or its edge curves.
                if ((context.HighlightMethod != HighlightMethod.kExteriorSurface) && ((context.HighlightMethod != HighlightMethod.kInteriorSurface) && (context.HighlightMethod != HighlightMethod.kVolume)))
                {
                    if (context.HighlightMethod == HighlightMethod.kName)
                    {
                        // Name highlights through the layers, as the surface and volume methods
                        // do.
                        base.getFieldValue(1, ref array);
                        context.highlightQuantityDataArray(array, false, false);
                        // A roof with no layers is highlighted as its own element, so the Name
                        // method still shows something.
                        if ((array == null) || (array.size() == 0))
                        {
                            // ElementId.ElementId is the roof's own Revit element id, added so
                            // that a roof without layers is still highlighted as a whole.
                            context.ElementIds.add(ElementId.ElementId);
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kGableLength)
                    {
                        if (this.mFaceGableLength.GridLines != null)
                        {
                            // The gable grid lines are added as curves only when present. A face
                            // without grid lines adds nothing.
                            context.addCurves(this.mFaceGableLength.GridLines, true, 1);
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kEaveLength)
                    {
                        if (this.mFaceEaveLength.GridLines != null)
                        {
                            context.addCurves(this.mFaceEaveLength.GridLines, true, 1);
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kRidgeLength)
                    {
                        if (this.mFaceRidgeLength.GridLines != null)
                        {
                            context.addCurves(this.mFaceRidgeLength.GridLines, true, 1);
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kHipRafterLength)
                    {
                        if (this.mFaceHipRafterLength.GridLines != null)
                        {
                            context.addCurves(this.mFaceHipRafterLength.GridLines, true, 1);
                        }
                    }
                    else if ((context.HighlightMethod == HighlightMethod.kValleyLength) && (this.mFaceValleyLength.GridLines != null))
                    {
                        context.addCurves(this.mFaceValleyLength.GridLines, true, 1);
                    }
                }
                else
                {
                    // The three surface and volume methods highlight each layer's contribution
                    // instead of the roof.
                    base.getFieldValue(1, ref array);
                    context.highlightQuantityDataArray(array, false, false);
                }
                // Except for Name, the roof element and its associated parts are made transparent
                // so that the highlighted curves or layers stand out.
                if (context.HighlightMethod != HighlightMethod.kName)
                {
                    // Without a Revit element id neither the roof nor its parts are made
                    // transparent.
                    ElementId id = this.mElementId.ElementId;
                    if (id != null)
                    {
                        context.ElementToSetTransparencyIds.add(id);
                        using (BrxElementIdArray partIds = new BrxElementIdArray())
                        {
                            // The parts associated with the roof go into a temporary array. The
                            // using block disposes it after its ids have been added to the
                            // context.
                            BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(id, partIds);
                            context.ElementToSetTransparencyIds.add(partIds);
                        }
                    }
                }
            }
            // Isolating runs independently of the highlight flag and after it.
            if (context.IsolateElements)
            {
                // Only the MainElement method isolates. It adds the roof, the element and tag of
                // its quantity id when one is found, and its associated parts.
                if (context.HighlightIsolateMethod == HighlightIsolateMethod.kMainElement)
                {
                    ElementId mainId = this.mElementId.ElementId;
                    if (mainId != null)
                    {
                        // The roof's own id is added before the quantity id lookup, so it is
                        // isolated even when the lookup fails.
                        context.ElementToIsolateIds.add(mainId);
                        data = null;
                        // The lookup fills data through the ref parameter. Both the status and a
                        // non-null result are required before its element and tag are used.
                        if ((BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(this.mElementId.ElementId, ref data) == ResultStatus.kOk) && (data != null))
                        {
                            if (data.ElementId != null)
                            {
                                // The quantity id's element and its tag element are each added
                                // only when present.
                                context.ElementToIsolateIds.add(data.ElementId.ElementId);
                            }
                            if (data.TagElement != null)
                            {
                                context.ElementToIsolateIds.add(data.TagElement.Id);
                            }
                        }
                        using (BrxElementIdArray partIds = new BrxElementIdArray())
                        {
                            // The same associated-parts lookup as the highlight pass, here feeding
                            // the isolate list.
                            BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(mainId, partIds);
                            context.ElementToIsolateIds.add(partIds);
                        }
                    }
                }
            }
            // Reaching this point always reports success, even when nothing was highlighted or
            // isolated.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The nested finally blocks make every face's Dispose run even if an earlier step throws.
        /// Faces are released in the reverse of their declaration order.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, brp, the base and the five faces are released in order. Each
            // step sits in a finally block, so an exception in one still lets the rest run before
            // it propagates.
            if (disposing)
            {
                try
                {
                    this.brp();
                }
                finally
                {
                    try
                    {
                        // The base is disposed before the faces, so the faces are still alive
                        // while the base releases its own resources.
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            this.mFaceValleyLength.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                this.mFaceHipRafterLength.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    this.mFaceRidgeLength.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        this.mFaceEaveLength.Dispose();
                                    }
                                    finally
                                    {
                                        this.mFaceGableLength.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With disposing false only the base is called, and the faces are not touched.
                base.Dispose(false);
            }
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // Registering to the standard manager only raises the priority. Every other context
            // registers the field configuration and the field definitions.
            if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
            {
                // A priority request returns after setting kElementData, without building a
                // configuration or defining fields.
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
            }
            else
            {
                // The configuration lists the roof fields in this order for the international
                // building-book standard. The data and UI indices are set separately in
                // registerFields.
                Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
                if (configurationData != null)
                {
                    // The fields are added in order: name, layers, the four filter values, the two
                    // quantity ids, ridge height, five edge lengths, slope, extension and gable
                    // extension.
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofName);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofLayers);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofFilterValue1);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofFilterValue2);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofFilterValue3);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofFilterValue4);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofQuantityId);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofHostQuantityId);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofRidgeHeight);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofGableLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofEaveLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofRidgeLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofHipRafterLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofValleyLength);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofSlope);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofExtension);
                    configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiRoofGableExtension);
                }
                // The configuration is passed to the base registration overload before the field
                // definitions are registered.
                this.registerData(registerContextData, configurationData);
                // registerFields is static and runs on every non-priority registration. Its
                // returned status is not used here.
                registerFields();
            }
        }

        /// <summary>
        /// Builds a roof from the cached prototype. It returns null when the cache holds no roof.
        /// </summary>
        public static BrxRoofData createInstance()
        {
            BrxRoofData data;
            // The cache supplies a roof prototype for kBbiBasicRoofData. A missing or non-roof
            // cache entry gives null.
            if ((data = BrxCacheManager.getObject(DataType.kBbiBasicRoofData) as BrxRoofData) == null)
            {
                return null;
            }
            // kNewCompleteData is not kNewInstance, so createNew goes through the standard manager
            // and may return a registered roof subtype, or null.
            return (data.createNew(NewDataType.kNewCompleteData) as BrxRoofData);
        }

        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            // Shared by the kCheckForChanges and kGetAssociatedElement branches. Each resets it
            // before reading field 1.
            BrxQuantityDataArray array = null;
            if (processType == ProcessType.kCheckForChanges)
            {
                // Surfaces take the largest value over the counted layers, while volume is their
                // sum. For example, two layers with exterior surfaces 40 and 42 and volumes 2 and
                // 3 give an exterior surface of 42 and a volume of 5.
                double maxExteriorSurface = 0.0;
                double maxInteriorSurface = 0.0;
                double volume = 0.0;
                double value = 0.0;
                bool ignore = true;
                bool isHighId = false;
                array = null;
                // Without a layer array the roof totals are left as they are and kInvalidData is
                // returned.
                base.getFieldValue(1, ref array);
                if (array == null)
                {
                    return ResultStatus.kInvalidData;
                }
                // Ids at or above this threshold count as high Ids; for them an empty layer list
                // must not reset the stored surfaces to zero.
                if (base.Id >= 0x2dc6c0)
                {
                    isHighId = true;
                }
                // array.size() is re-read on each pass. Non-layer slots are skipped without
                // affecting the totals.
                for (int i = 0; i < array.size(); i++)
                {
                    BrxRoofLayerData layer = array.getAt(i) as BrxRoofLayerData;
                    if (layer != null)
                    {
                        // A layer counts only if its field 5 (ignore flag) reads false. The flag
                        // starts as true, so the layer's value decides.
                        layer.getFieldValue(5, ref ignore);
                        if (!ignore)
                        {
                            // Fields 2, 3 and 4 of a layer are its exterior surface, interior
                            // surface and volume, matching the roof's own indices.
                            layer.getFieldValue(2, ref value);
                            // The running maximum starts at 0.0, so negative layer values never
                            // win and an empty or all-ignored list yields 0.0.
                            if (BrxUtilDb.isBigger(value, maxExteriorSurface))
                            {
                                maxExteriorSurface = value;
                            }
                            layer.getFieldValue(3, ref value);
                            if (BrxUtilDb.isBigger(value, maxInteriorSurface))
                            {
                                maxInteriorSurface = value;
                            }
                            layer.getFieldValue(4, ref value);
                            // Volume is summed, so it can fall below zero if a counted layer
                            // reports a negative volume.
                            volume += value;
                        }
                    }
                }
                // The surfaces are written unless the roof has a high Id and no layers. For
                // example, a low-Id roof with an empty list gets 0.0 for both surfaces, while a
                // high-Id roof with an empty list keeps its stored values.
                if ((!isHighId || (array.size() > 0)))
                {
                    base.setFieldValue(2, maxExteriorSurface);
                    base.setFieldValue(3, maxInteriorSurface);
                }
                // With no layers the volume is not written, so an empty roof keeps its previous
                // volume rather than becoming zero.
                if (array.size() > 0)
                {
                    // This write needs at least one layer, whatever the Id.
                    base.setFieldValue(4, volume);
                }
            }
            else if (processType == ProcessType.kIsValid)
            {
                // The base validation runs, but its status is not passed on. The method returns
                // kOk.
                base.process(ProcessType.kIsValid, context);
            }
            else if (processType == ProcessType.kOption)
            {
                // Only filter values 1 and 2 get the option flag set.
                if ((context.FieldDefinitionData.DataField == Fields.kBbiRoofFilterValue1) || (context.FieldDefinitionData.DataField == Fields.kBbiRoofFilterValue2))
                {
                    context.IntValue = 1;
                }
            }
            else
            {
                if (processType == ProcessType.kHidden)
                {
                    // An in-place void element reports 0 and every other element reports 1.
                    if (BrxUtil.isElementInPlaceVoid(ElementId.getElement()))
                    {
                        context.IntValue = 0;
                        return ResultStatus.kOk;
                    }
                    context.IntValue = 1;
                    return ResultStatus.kOk;
                }
                if (processType == ProcessType.kGetFormatExData)
                {
                    // The fields are name-independent data indices: ignore, exterior and interior
                    // surface, volume only when data was found, then 16 to 20.
                    BrxIntArray formatFields = new BrxIntArray {
                        5,
                        2,
                        3
                    };
                    if (context.FoundData)
                    {
                        formatFields.Add(4);
                    }
                    formatFields.Add(0x10);
                    formatFields.Add(0x11);
                    formatFields.Add(0x12);
                    formatFields.Add(0x13);
                    formatFields.Add(20);
                    context.ExtraData = formatFields;
                }
                else if (processType == ProcessType.kGetAssociatedElement)
                {
                    if (context == null)
                    {
                        return ResultStatus.kInvalidData;
                    }
                    // The caller supplies the array that collects the element ids of every layer
                    // subarea.
                    BrxElementIdArray extraData = context.ExtraData as BrxElementIdArray;
                    if (extraData == null)
                    {
                        return ResultStatus.kInvalidData;
                    }
                    array = null;
                    base.getFieldValue(1, ref array);
                    if (array != null)
                    {
                        int layerCount = array.size();
                        for (int j = 0; j < layerCount; j++)
                        {
                            BrxRoofLayerData layer = array.getAt(j) as BrxRoofLayerData;
                            BrxQuantityDataArray subareas = null;
                            // Field 1 of a layer holds its subareas. Layers without a subarea
                            // array add nothing.
                            layer.getFieldValue(1, ref subareas);
                            if (subareas != null)
                            {
                                int subareaCount = subareas.size();
                                for (int k = 0; k < subareaCount; k++)
                                {
                                    BrxRoofLayerSubareaData subarea = subareas.getAt(k) as BrxRoofLayerSubareaData;
                                    if ((subarea != null) && (subarea.ElementIds != null))
                                    {
                                        // Each subarea's id array is added as a whole to the
                                        // caller's array, so a roof with 2 layers of 3 subareas
                                        // each contributes 6 arrays.
                                        extraData.add(subarea.ElementIds);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (processType == ProcessType.kExtendedExport)
                {
                    // Extended export and every unhandled type go to the base and return its
                    // status, while the handled types above end with kOk.
                    return base.process(ProcessType.kExtendedExport, context);
                }
                else
                {
                    return base.process(processType, context);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Defines the roof field group and its fields. The status returned is that of the last
        /// definition added, so earlier failures are not reported.
        /// </summary>
        public static ResultStatus registerFields()
        {
            BrxFieldDefinitionGroupData definition;
            ResultStatus status = ResultStatus.kOk;
            BrxFieldsManager manager = BrxFieldsManager.instance();
            // One string resource is shared by every definition that sets UiShowWhenValueNotSet,
            // so they all show the same text.
            BrxStringResource resource = new BrxStringResource();
            if (resource == null)
            {
                return ResultStatus.kInvalidData;
            }
            // Shown in place of an unset value for every field that uses this resource.
            resource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
            if (manager == null)
            {
                return ResultStatus.kInvalidData;
            }
            // The group definition is registered under kBbiBasicRoof for the roof data type, and
            // every field below is attached to it through UiGroupData.
            if ((definition = new BrxFieldDefinitionGroupData()) != null)
            {
                // The group name uses a neutral culture and no module, unlike the field names,
                // which use resources from the international module.
                definition.Name.set("FieldGroupBbiRoof", false, Modules.kNone, Culture.kNeutral);
                definition.Index = 0;
                definition.TreeLevels = 0;
                status = manager.addFieldDefinitionGroup(FieldGroups.kBbiBasicRoof, DataType.kBbiBasicRoofData, definition);
                // The name field is stored at data index 0 and shown first. It cannot be hidden
                // and uses the internal string format.
                BrxFieldDefinitionDataString dataDef = new BrxFieldDefinitionDataString();
                if (dataDef != null)
                {
                    dataDef.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    dataDef.UiGroupData = definition;
                    dataDef.UiIndex = 0;
                    dataDef.DataIndex = 0;
                    dataDef.UiEditable = true;
                    dataDef.UiProcessModified = false;
                    dataDef.UiReadOnly = false;
                    dataDef.UiProcessReadOnly = true;
                    dataDef.UiMultiEdit = true;
                    dataDef.UIColumnCanBeHidden = false;
                    dataDef.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kInternal;
                    status = manager.addFieldDefinition(Fields.kBbiRoofName, dataDef);
                }
                // The layer array is stored at index 1. New entries default to roof layer data,
                // and the array format accepts any data type.
                BrxFieldDefinitionQuantityDataArray layersDefinition = new BrxFieldDefinitionQuantityDataArray();
                if (layersDefinition != null)
                {
                    layersDefinition.Name.set("FieldLayers", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    layersDefinition.UiGroupData = definition;
                    layersDefinition.UiIndex = 1;
                    layersDefinition.DataIndex = 1;
                    layersDefinition.UiEditable = true;
                    // This default type is the one the layer loops cast to when they read field 1.
                    layersDefinition.DefaultDataType = DataType.kBbiBasicRoofLayerData;
                    layersDefinition.UIColumnCanBeHidden = false;
                    layersDefinition.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAnyData;
                    status = manager.addFieldDefinition(Fields.kBbiRoofLayers, layersDefinition);
                }
                // Ridge height and the five edge lengths share one pattern: lengths in length
                // units with the length validator, read-only in the grid, overridable, and showing
                // the shared resource when unset.
                BrxFieldDefinitionDataDouble ridgeHeightDefinition = new BrxFieldDefinitionDataDouble();
                if (ridgeHeightDefinition != null)
                {
                    ridgeHeightDefinition.Name.set("FieldRidgeHeight", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    ridgeHeightDefinition.UiGroupData = definition;
                    ridgeHeightDefinition.UiIndex = 9;
                    // UiIndex and DataIndex differ: DataIndex addresses the stored field
                    // (EFields), while UiIndex only orders the grid columns.
                    ridgeHeightDefinition.DataIndex = 8;
                    ridgeHeightDefinition.UiEditable = true;
                    // The edge and ridge fields are read-only in the grid but can be overridden,
                    // so a user value replaces the computed one.
                    ridgeHeightDefinition.UiProcessModified = true;
                    ridgeHeightDefinition.UiCanBeOverriden = true;
                    ridgeHeightDefinition.UiProcessCanBeOverriden = true;
                    ridgeHeightDefinition.UiReadOnly = true;
                    ridgeHeightDefinition.UiProcessReadOnly = true;
                    ridgeHeightDefinition.UiUnits = Units.kLength;
                    ridgeHeightDefinition.UiProcessNotAvailable = true;
                    ridgeHeightDefinition.UiShowWhenValueNotSet = resource;
                    // The length validator comes from the manager, so every edge definition uses
                    // the same validator instance.
                    ridgeHeightDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofRidgeHeight, ridgeHeightDefinition);
                }
                // The edge lengths keep UiIndex one above DataIndex: gable 10 and 9, eave 11 and
                // 10, ridge 12 and 11, hip rafter 13 and 12, valley 14 and 13.
                BrxFieldDefinitionDataDouble gableLengthDefinition = new BrxFieldDefinitionDataDouble();
                if (gableLengthDefinition != null)
                {
                    gableLengthDefinition.Name.set("FieldGableLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    gableLengthDefinition.UiGroupData = definition;
                    gableLengthDefinition.UiIndex = 10;
                    gableLengthDefinition.DataIndex = 9;
                    gableLengthDefinition.UiEditable = true;
                    gableLengthDefinition.UiProcessModified = true;
                    gableLengthDefinition.UiCanBeOverriden = true;
                    gableLengthDefinition.UiProcessCanBeOverriden = true;
                    gableLengthDefinition.UiReadOnly = true;
                    gableLengthDefinition.UiProcessReadOnly = true;
                    gableLengthDefinition.UiUnits = Units.kLength;
                    gableLengthDefinition.UiProcessNotAvailable = true;
                    gableLengthDefinition.UiShowWhenValueNotSet = resource;
                    gableLengthDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofGableLength, gableLengthDefinition);
                }
                BrxFieldDefinitionDataDouble eaveLengthDefinition = new BrxFieldDefinitionDataDouble();
                if (eaveLengthDefinition != null)
                {
                    eaveLengthDefinition.Name.set("FieldEaveLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    eaveLengthDefinition.UiGroupData = definition;
                    eaveLengthDefinition.UiIndex = 11;
                    eaveLengthDefinition.DataIndex = 10;
                    eaveLengthDefinition.UiEditable = true;
                    eaveLengthDefinition.UiProcessModified = true;
                    eaveLengthDefinition.UiCanBeOverriden = true;
                    eaveLengthDefinition.UiProcessCanBeOverriden = true;
                    eaveLengthDefinition.UiReadOnly = true;
                    eaveLengthDefinition.UiProcessReadOnly = true;
                    eaveLengthDefinition.UiUnits = Units.kLength;
                    eaveLengthDefinition.UiProcessNotAvailable = true;
                    eaveLengthDefinition.UiShowWhenValueNotSet = resource;
                    eaveLengthDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofEaveLength, eaveLengthDefinition);
                }
                BrxFieldDefinitionDataDouble ridgeLengthDefinition = new BrxFieldDefinitionDataDouble();
                if (ridgeLengthDefinition != null)
                {
                    ridgeLengthDefinition.Name.set("FieldRidgeLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    ridgeLengthDefinition.UiGroupData = definition;
                    ridgeLengthDefinition.UiIndex = 12;
                    ridgeLengthDefinition.DataIndex = 11;
                    ridgeLengthDefinition.UiEditable = true;
                    ridgeLengthDefinition.UiProcessModified = true;
                    ridgeLengthDefinition.UiCanBeOverriden = true;
                    ridgeLengthDefinition.UiProcessCanBeOverriden = true;
                    ridgeLengthDefinition.UiReadOnly = true;
                    ridgeLengthDefinition.UiProcessReadOnly = true;
                    ridgeLengthDefinition.UiUnits = Units.kLength;
                    ridgeLengthDefinition.UiProcessNotAvailable = true;
                    ridgeLengthDefinition.UiShowWhenValueNotSet = resource;
                    ridgeLengthDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofRidgeLength, ridgeLengthDefinition);
                }
                BrxFieldDefinitionDataDouble hipRafterLengthDefinition = new BrxFieldDefinitionDataDouble();
                if (hipRafterLengthDefinition != null)
                {
                    hipRafterLengthDefinition.Name.set("FieldHipRafterLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    hipRafterLengthDefinition.UiGroupData = definition;
                    hipRafterLengthDefinition.UiIndex = 13;
                    hipRafterLengthDefinition.DataIndex = 12;
                    hipRafterLengthDefinition.UiEditable = true;
                    hipRafterLengthDefinition.UiProcessModified = true;
                    hipRafterLengthDefinition.UiCanBeOverriden = true;
                    hipRafterLengthDefinition.UiProcessCanBeOverriden = true;
                    hipRafterLengthDefinition.UiReadOnly = true;
                    hipRafterLengthDefinition.UiProcessReadOnly = true;
                    hipRafterLengthDefinition.UiUnits = Units.kLength;
                    hipRafterLengthDefinition.UiProcessNotAvailable = true;
                    hipRafterLengthDefinition.UiShowWhenValueNotSet = resource;
                    hipRafterLengthDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofHipRafterLength, hipRafterLengthDefinition);
                }
                BrxFieldDefinitionDataDouble valleyLengthDefinition = new BrxFieldDefinitionDataDouble();
                if (valleyLengthDefinition != null)
                {
                    valleyLengthDefinition.Name.set("FieldValleyLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    valleyLengthDefinition.UiGroupData = definition;
                    valleyLengthDefinition.UiIndex = 14;
                    valleyLengthDefinition.DataIndex = 13;
                    valleyLengthDefinition.UiEditable = true;
                    valleyLengthDefinition.UiProcessModified = true;
                    valleyLengthDefinition.UiCanBeOverriden = true;
                    valleyLengthDefinition.UiProcessCanBeOverriden = true;
                    valleyLengthDefinition.UiReadOnly = true;
                    valleyLengthDefinition.UiProcessReadOnly = true;
                    valleyLengthDefinition.UiUnits = Units.kLength;
                    valleyLengthDefinition.UiProcessNotAvailable = true;
                    valleyLengthDefinition.UiShowWhenValueNotSet = resource;
                    valleyLengthDefinition.UiValidationArray.add(manager.ValidatorLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofValleyLength, valleyLengthDefinition);
                }
                // The roof's totals of its layers (exterior and interior surface, volume) and its
                // ignore flag, at the slots EFields gives them and the configuration lists between
                // the layers and the quantity ids (as the floor's).
                Fields[] totals = { Fields.kBbiRoofFilterValue1, Fields.kBbiRoofFilterValue2, Fields.kBbiRoofFilterValue3 };
                for (int i = 0; i < totals.Length; i++)
                {
                    BrxFieldDefinitionDataDouble total = new BrxFieldDefinitionDataDouble();
                    total.UiGroupData = definition;
                    // UiIndex and DataIndex are set together from the enum. For example, i = 0
                    // gives 2 (exterior surface), i = 1 gives 3 and i = 2 gives 4 (volume).
                    total.UiIndex = total.DataIndex = (int)EFields.kExteriorSurface + i;
                    // These totals are filled by process with kCheckForChanges, so the grid shows
                    // them read-only.
                    total.UiReadOnly = true;
                    status = manager.addFieldDefinition(totals[i], total);
                }
                BrxFieldDefinitionDataBoolean ignore = new BrxFieldDefinitionDataBoolean();
                ignore.UiGroupData = definition;
                // The ignore flag uses index 5 for both the grid and storage, the field that the
                // layer roll-up and index 0x1e4 read.
                ignore.UiIndex = ignore.DataIndex = (int)EFields.kIgnore;
                status = manager.addFieldDefinition(Fields.kBbiRoofFilterValue4, ignore);

                // The quantity id is an integer array at data index 6, kept sorted and editable.
                BrxFieldDefinitionDataIntegerArray quantityIdDefinition = new BrxFieldDefinitionDataIntegerArray();
                if (quantityIdDefinition != null)
                {
                    quantityIdDefinition.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    quantityIdDefinition.UiGroupData = definition;
                    quantityIdDefinition.UiIndex = 15;
                    // DataIndex 6 and 7 are the quantity-id and host quantity-id fields. UiIndex
                    // jumps to 0x12 for the host id.
                    quantityIdDefinition.DataIndex = 6;
                    quantityIdDefinition.UiEditable = true;
                    quantityIdDefinition.Sorted = true;
                    quantityIdDefinition.UiShowWhenValueNotSet = resource;
                    status = manager.addFieldDefinition(Fields.kBbiRoofQuantityId, quantityIdDefinition);
                }
                // The host quantity id is stored at index 7 and shown at 0x12. Unlike the quantity
                // id, it is not marked as sorted.
                BrxFieldDefinitionDataIntegerArray hostQuantityIdDefinition = new BrxFieldDefinitionDataIntegerArray();
                if (hostQuantityIdDefinition != null)
                {
                    hostQuantityIdDefinition.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    hostQuantityIdDefinition.UiGroupData = definition;
                    hostQuantityIdDefinition.UiIndex = 0x12;
                    hostQuantityIdDefinition.DataIndex = 7;
                    hostQuantityIdDefinition.UiEditable = true;
                    hostQuantityIdDefinition.UiShowWhenValueNotSet = resource;
                    status = manager.addFieldDefinition(Fields.kBbiRoofHostQuantityId, hostQuantityIdDefinition);
                }
                // The slope is an array of angles at data index 14, checked by the array slope
                // validator rather than the length validator.
                BrxFieldDefinitionDataDoubleArray slopeDefinition = new BrxFieldDefinitionDataDoubleArray();
                if (slopeDefinition != null)
                {
                    slopeDefinition.Name.set("FieldSlope", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    // Slope and the two overhang arrays sit at UiIndex 50 to 52, after the other
                    // columns, and are hidden until shown.
                    slopeDefinition.DataIndex = 14;
                    slopeDefinition.UiUnits = Units.kAngle;
                    slopeDefinition.Sorted = true;
                    slopeDefinition.UiIndex = 50;
                    slopeDefinition.UiEditable = true;
                    slopeDefinition.UIVisibleByDefault = false;
                    slopeDefinition.UiShowWhenValueNotSet = resource;
                    slopeDefinition.UiGroupData = definition;
                    slopeDefinition.UiCanBeOverriden = true;
                    slopeDefinition.UiProcessCanBeOverriden = true;
                    slopeDefinition.UiProcessModified = true;
                    slopeDefinition.UiProcessReadOnly = true;
                    slopeDefinition.UiValidationArray.add(manager.ValidatorForArraySlope);
                    status = manager.addFieldDefinition(Fields.kBbiRoofSlope, slopeDefinition);
                }
                // The overhang is stored at index 15 (kExtension) and shown at 0x33.
                BrxFieldDefinitionDataDoubleArray overhangDefinition = new BrxFieldDefinitionDataDoubleArray();
                if (overhangDefinition != null)
                {
                    overhangDefinition.Name.set("FieldOverhang", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    overhangDefinition.DataIndex = 15;
                    overhangDefinition.UiUnits = Units.kLength;
                    overhangDefinition.UiIndex = 0x33;
                    overhangDefinition.UiEditable = true;
                    overhangDefinition.UIVisibleByDefault = false;
                    overhangDefinition.Sorted = true;
                    overhangDefinition.UiShowWhenValueNotSet = resource;
                    overhangDefinition.UiGroupData = definition;
                    overhangDefinition.UiCanBeOverriden = true;
                    overhangDefinition.UiProcessCanBeOverriden = true;
                    overhangDefinition.UiProcessModified = true;
                    overhangDefinition.UiProcessReadOnly = true;
                    overhangDefinition.UiValidationArray.add(manager.ValidatorForArrayLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofExtension, overhangDefinition);
                }
                // The gable overhang is stored at 0x10 (kGableExtension) and shown at 0x34. Both
                // overhangs use the array length validator.
                BrxFieldDefinitionDataDoubleArray gableOverhangDefinition = new BrxFieldDefinitionDataDoubleArray();
                if (gableOverhangDefinition != null)
                {
                    gableOverhangDefinition.Name.set("FieldGableOverhang", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    gableOverhangDefinition.DataIndex = 0x10;
                    gableOverhangDefinition.UiUnits = Units.kLength;
                    gableOverhangDefinition.UiIndex = 0x34;
                    gableOverhangDefinition.UiEditable = true;
                    gableOverhangDefinition.UIVisibleByDefault = false;
                    gableOverhangDefinition.Sorted = true;
                    gableOverhangDefinition.UiShowWhenValueNotSet = resource;
                    gableOverhangDefinition.UiGroupData = definition;
                    gableOverhangDefinition.UiCanBeOverriden = true;
                    gableOverhangDefinition.UiProcessCanBeOverriden = true;
                    gableOverhangDefinition.UiProcessModified = true;
                    gableOverhangDefinition.UiProcessReadOnly = true;
                    gableOverhangDefinition.UiValidationArray.add(manager.ValidatorForArrayLength);
                    status = manager.addFieldDefinition(Fields.kBbiRoofGableExtension, gableOverhangDefinition);
                }
            }
            // status holds the result of the last addFieldDefinition, the gable overhang, or the
            // group registration when no fields were added.
            return status;
        }

        /// <summary>
        /// Each face property returns the roof's own instance, so changes made through it change
        /// this roof's grid lines directly.
        /// </summary>
        public BrxFaceData FaceGableLength =>
            this.mFaceGableLength;

        public BrxFaceData FaceEaveLength =>
            this.mFaceEaveLength;

        public BrxFaceData FaceRidgeLength =>
            this.mFaceRidgeLength;

        public BrxFaceData FaceHipRafterLength =>
            this.mFaceHipRafterLength;

        public BrxFaceData FaceValleyLength =>
            this.mFaceValleyLength;

        /// <summary>
        /// Matches the data type used in createNew, createInstance and registerFields to look up
        /// and register roofs.
        /// </summary>
        public override DataType getDataType() => 
            DataType.kBbiBasicRoofData;

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            // Index 0x1ed yields the function of the roof's type as text, or an empty string when
            // the element, its type or the parameter is missing. The base is still called
            // afterwards with that value.
            if (nIndex == 0x1ed)
            {
                // sValue is cleared first, so a missing element, type or parameter yields an empty
                // string rather than the caller's old value.
                sValue = "";
                Element element = this.mElementId.getElement();
                if (element != null)
                {
                    // The type element comes from the instance's type id, and the function
                    // parameter is read from the type, not the instance.
                    Element type = BrxElementId.getElement(element.GetTypeId());
                    if (type != null)
                    {
                        Parameter parameter = type.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
                        if ((parameter != null) && parameter.HasValue)
                        {
                            // The function parameter is read as an integer and cast to
                            // WallFunction for the string conversion.
                            WallFunction function = (WallFunction) parameter.AsInteger();
                            BrxUtil.convertWallFunctionToString(function, ref sValue);
                        }
                    }
                }
            }
            // The base call runs for every index, including 0x1ed, so its status is what the
            // caller gets.
            return base.getGeneralFieldValueExt(nIndex, ref sValue);
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            BrxQuantityDataArray array = null;
            if (nIndex != 0x1e4)
            {
                if (nIndex != 0x1ee)
                {
                    // Indices other than 0x1e4 and 0x1ee give kFail, and bValue is left as it was.
                    return ResultStatus.kFail;
                }
                // Index 0x1ee is true when any layer reports true for the same index; the search
                // stops at the first such layer.
                bValue = false;
                array = null;
                base.getFieldValue(1, ref array);
                if (array == null)
                {
                    // bValue is already false by this point, so a missing layer array returns
                    // kInvalidData with false.
                    return ResultStatus.kInvalidData;
                }
                int index = 0;
                int count = array.size();
                while (index < count)
                {
                    BrxRoofLayerData layer = array.getAt(index) as BrxRoofLayerData;
                    if (layer != null)
                    {
                        // Each layer overwrites bValue through the ref parameter. For example,
                        // with layers reporting false, true and false, the loop stops at the
                        // second layer and returns true.
                        layer.getGeneralFieldValueExt(0x1ee, ref bValue);
                        if (bValue)
                        {
                            break;
                        }
                    }
                    index++;
                }
                return ResultStatus.kOk;
            }
            // Index 0x1e4 maps to field 5, the ignore flag.
            return base.getFieldValueExt(5, ref bValue);
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == 0x1e5)
            {
                // Only 0x1e5 maps to an array, the layer field 1. Other indices give kFail and
                // leave arr as it was.
                return base.getFieldValueExt(1, ref arr);
            }
            return ResultStatus.kFail;
        }

        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
        {
            // 0x1db reads the quantity ids (field 6) and 0x1e9 reads the host quantity ids (field
            // 7). Any other index gives kFail.
            if (nIndex == 0x1db)
            {
                return base.getFieldValueExt(6, ref intArray);
            }
            if (nIndex == 0x1e9)
            {
                return base.getFieldValueExt(7, ref intArray);
            }
            return ResultStatus.kFail;
        }

        /// <summary>
        /// Indices 0x1de to 0x1e0 map to the surfaces and volume (fields 2 to 4), and 0x1f6 to
        /// 0x1fa map to the edge lengths (fields 9 to 13).
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
        {
            // Each index reads one stored double directly, with no recomputation from the layers.
            if (nIndex == 0x1de)
            {
                return base.getFieldValueExt(2, ref dValue);
            }
            if (nIndex == 0x1df)
            {
                return base.getFieldValueExt(3, ref dValue);
            }
            if (nIndex == 0x1e0)
            {
                return base.getFieldValueExt(4, ref dValue);
            }
            if (nIndex == 0x1f6)
            {
                return base.getFieldValueExt(9, ref dValue);
            }
            if (nIndex == 0x1f7)
            {
                return base.getFieldValueExt(10, ref dValue);
            }
            if (nIndex == 0x1f8)
            {
                return base.getFieldValueExt(11, ref dValue);
            }
            if (nIndex == 0x1f9)
            {
                return base.getFieldValueExt(12, ref dValue);
            }
            // Unknown indices give kFail and leave dValue as it was. 0x1fa falls through to the
            // valley length.
            if (nIndex != 0x1fa)
            {
                return ResultStatus.kFail;
            }
            return base.getFieldValueExt(13, ref dValue);
        }

        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            BrxRoofData data;
            // Old data that is not a roof gives kInvalidData and nothing is merged.
            if ((data = oldData as BrxRoofData) == null)
            {
                return ResultStatus.kInvalidData;
            }
            // A roof whose type changed keeps its new data and skips the merge with the old one,
            // yet still reports success.
            if (this.mElementTypeId.CompareTo(data.mElementTypeId) != 0)
            {
                return ResultStatus.kOk;
            }
            // The base merge's status is not checked. The method reports kOk after the
            // recomputation.
            base.update(oldData, context);
            // After merging, the surfaces and volume are recomputed from the layers.
            this.process(ProcessType.kCheckForChanges, null);
            return ResultStatus.kOk;
        }

        public override string getFamily()
        {
            BrxResourceManager manager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
            if (manager == null)
            {
                // Without the resource manager the family name is an empty string.
                return "";
            }
            // The family name is the localized string "FamilyRoofBasic" from the international
            // module.
            return manager.getString("FamilyRoofBasic");
        }

        /// <summary>
        /// These are the data indices used with getFieldValue and setFieldValue. kSize is the count
        /// of fields, not a field.
        /// </summary>
        public enum EFields
        {
            /// <summary>
            /// kNone is -1, outside the stored range 0 to 16.
            /// </summary>
            kNone = -1,
            kName = 0,
            kLayers = 1,
            kExteriorSurface = 2,
            kInteriorSurface = 3,
            kVolume = 4,
            kIgnore = 5,
            kQuantityId = 6,
            kHostQuantityId = 7,
            kRidgeHeight = 8,
            kGableLength = 9,
            kEaveLength = 10,
            kRidgeLength = 11,
            kHipRafterLength = 12,
            kValleyLength = 13,
            kSlope = 14,
            kExtension = 15,
            /// <summary>
            /// The gable extension at 0x10 (16) is the last stored field.
            /// </summary>
            kGableExtension = 0x10,
            /// <summary>
            /// kSize is 0x11 (17), one above the last stored index, so it counts fields 0 to 16.
            /// </summary>
            kSize = 0x11,
            /// <summary>
            /// Without an explicit value this member takes 0x12, the value after kSize.
            /// </summary>
            kIsAComponent
        }
    }
}
