/*
 * Holds the quantities of one floor layer and links them in two directions: up to a parent
 * BrxFloorData through ParentData or mParentData, and down to BrxFloorLayerSubareaData children
 * stored in the kSubareas field, whose ParentData points back at the layer. registerFields sets up
 * the layer's field group and field definitions, and createInstance, createNew, copyFrom and
 * update build, copy or refresh instances and re-parent their subareas. highlight turns the
 * subareas' faces, solids or curves into highlight output, depending on the context's method, and
 * then passes the context to the subareas, the parent floor and the base class. onPropertyModified
 * and process recalculate values. getLayerName, which depends on the layer flags, gives the text
 * used by the dialog and by CompareTo.
 */
namespace Jalranix.BrxData
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUtils;
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxData.BrxProperties;
    using Jalranix.BrxUi;
    using Units = Jalranix.BrxEnums.Units;

    /// <summary>
    /// A floor layer record that owns mOriginalPartElement and releases it in Dispose. In dialogs
    /// and comparisons it is known by its layer index, its layer function and its two part-kind
    /// flags.
    /// </summary>
    [Guid("31C2EC8C-086E-40D1-A7A5-CCF5F768B6C4")]
    public class BrxFloorLayerData : BrxQuantityElementBaseData
    {
        /// <summary>
        /// Layer number that getLayerName prints after the part name. getDataId returns it in place
        /// of mnId when asked with context 2.
        /// </summary>
        protected int mnLayerIndex;
        /// <summary>
        /// When set, getLayerName uses the composite mantle name and takes PartConstruction as the
        /// function text. In highlighting by kOriginalPart, the layer adds mOriginalPartElement
        /// instead of the parent floor's element.
        /// </summary>
        protected bool mbIsFromOriginalPart;
        /// <summary>
        /// When set, getLayerName uses the in-place part name and leaves out the function suffix.
        /// Net lining surface highlighting then matches hole faces by plane or arc instead of
        /// copying them into every slice face.
        /// </summary>
        protected bool mbIsInPlace;
        /// <summary>
        /// Stored as a byte and cast to MaterialFunctionAssignment whenever it is turned into text.
        /// CompareTo also compares the raw byte.
        /// </summary>
        protected byte mLayerFunction;
        /// <summary>
        /// Used as the function text in names for original-part layers, where null becomes empty.
        /// It is also returned as the kPartConstruction general field when it is not empty.
        /// </summary>
        protected string msPartConstruction;
        /// <summary>
        /// Created with the object and readonly, so copyFrom changes its element through setElement
        /// instead of swapping the reference. Dispose(true) disposes it last.
        /// </summary>
        protected readonly BrxElementId mOriginalPartElement = new BrxElementId();

        private void boo()
        {
        }

        /// <summary>
        /// With disposing true, nested try/finally blocks make base.Dispose run even if the first
        /// call throws, and make mOriginalPartElement.Dispose run even if base.Dispose throws. With
        /// disposing false, only the base is called and the owned element id is not touched, as the
        /// dispose pattern expects on the finalizer path. The attribute lets this method observe
        /// corrupted-state exceptions on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    boo();
                }
                finally
                {
                    try
                    {
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        mOriginalPartElement.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Runs the base first and returns its status unchanged on failure. It then writes the
        /// layer name, with its function, into the FieldElement property of the FieldGroupBbiFloor
        /// group and registers the invisible-column settings for the same group. The returned
        /// status is the base result, or the setPropertyValue result when the group exists. A null
        /// context, a null Properties or a missing resource manager gives kError.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            ResultStatus base_result = base.setDataToDialog(context);
            if (base_result != ResultStatus.kOk)
                return base_result;

            using (var parameters = new BrxPropertyParameters())
            {
                if (context == null)
                    return ResultStatus.kError;

                if (context.Properties == null)
                    return ResultStatus.kError;

                var resourceManager =
                    BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
                if (resourceManager == null)
                    return ResultStatus.kError;

                BrxPropertyArray propertyArrayGroup =
                    BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiFloor");
                if (propertyArrayGroup != null)
                {
                    // With elem null, non-original layers get their function text from
                    // convertMaterialFunctionToString with no element. For example, layer index 2
                    // gives "<part name> 2: <function>".
                    String name = getLayerName(null, true);
                    parameters.setStringValue(name, false, true, false);

                    BrxPropertyBase property = propertyArrayGroup.get(resourceManager.getString("FieldElement")) as BrxPropertyBase;
                    if (property != null)
                    {
                        // Selects the last row of the FieldElement property's values before the
                        // name is written. Size 4, for example, selects row 3.
                        context.Properties.setCurrentRowByIndex(property.Values.size() - 1);
                    }

                    // This status overwrites the base kOk and becomes the method's return value.
                    base_result = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldElement"),
                        propertyArrayGroup, parameters);
                }

                // The same five flags as in createProperties, so the invisible columns created
                // there and the ones filled here describe the same layout.
                var invisiblePropertyData =
                    new BrxInvisibleColumnsData(true, true, false, true, true);

                this.addInvisiblePropertiesToDialog("FieldGroupBbiFloor", context, invisiblePropertyData);
            }

            return base_result;
        }

        /// <summary>
        /// Checks the context, its Properties and its DataGridView before anything else, and
        /// returns kError if any is null. It then lets the base create its properties, returning
        /// the base status on failure, and creates the invisible properties for the
        /// FieldGroupBbiFloor group with the same flags used by setDataToDialog.
        /// </summary>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (context == null)
                return ResultStatus.kError;
            if (context.Properties == null)
                return ResultStatus.kError;
            if (context.Properties.DataGridView == null)
                return ResultStatus.kError;

            ResultStatus base_result = base.createProperties(context);
            if (base_result != ResultStatus.kOk)
                return base_result;

            var invisiblePropertyData =
                new BrxInvisibleColumnsData(true, true, false, true, true);

            this.createInvisiblePropertiesToDialog("FieldGroupBbiFloor", context, invisiblePropertyData);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Starts from the base result and goes further only for context 5 when obj is also a
        /// BrxFloorLayerData. Field by field it checks surface, volume, side area, circumference,
        /// ignore, quantity type, the layer name without function, the layer function, the material
        /// name, the subarea count and each subarea pair. The first difference returns the base
        /// result unchanged. A full match returns 0 whatever the base said, and a missing subarea
        /// array on either side returns -1.
        /// </summary>
        public override int CompareTo(Object obj, int context)
        {
            int retVal = base.CompareTo(obj, context);

            if (context != 5)
                return retVal;

            BrxFloorLayerData other = obj as BrxFloorLayerData;

            if (other == null)
                return retVal;

            // These locals are reused for each numeric field, and each getFieldValue call
            // overwrites them before the next comparison.
            double dValue = 0.0;
            double dValueOther = 0.0;

            ElementId elementId = null;
            BrxQuantityDataArray arrSubareas = null;
            BrxQuantityDataArray arrSubareasOther = null;

            getFieldValue((int)EFields.kSurface, ref dValue);
            other.getFieldValue((int)EFields.kSurface, ref dValueOther);

            // Values are compared through BrxUtilDb.compare and its CompareStatus result rather
            // than with ==. Any result other than kEquals stops the walk.
            if (BrxUtilDb.compare(dValue, dValueOther) != CompareStatus.kEquals)
                return retVal;

            getFieldValue((int)EFields.kVolume, ref dValue);
            other.getFieldValue((int)EFields.kVolume, ref dValueOther);

            if (BrxUtilDb.compare(dValue, dValueOther) != CompareStatus.kEquals)
                return retVal;

            getFieldValue((int)EFields.kSideArea, ref dValue);
            other.getFieldValue((int)EFields.kSideArea, ref dValueOther);

            if (BrxUtilDb.compare(dValue, dValueOther) != CompareStatus.kEquals)
                return retVal;

            getFieldValue((int)EFields.kCircumference, ref dValue);
            other.getFieldValue((int)EFields.kCircumference, ref dValueOther);

            if (BrxUtilDb.compare(dValue, dValueOther) != CompareStatus.kEquals)
                return retVal;

            bool bValue = false;
            bool bValueOther = false;

            getFieldValue((int)EFields.kIgnore, ref bValue);
            other.getFieldValue((int)EFields.kIgnore, ref bValueOther);

            // The flags are mapped to 0 and 1 so that the integer overload of compare can be used.
            if (BrxUtilDb.compare(bValue ? 1 : 0, bValueOther ? 1 : 0) != CompareStatus.kEquals)
                return retVal;

            int nValue = 0;
            int nValueOther = 0;

            getFieldValue((int)EFields.kQuantityType, ref nValue);
            other.getFieldValue((int)EFields.kQuantityType, ref nValueOther);

            if (BrxUtilDb.compare(nValue, nValueOther) != CompareStatus.kEquals)
                return retVal;

            // Names are built without the function part. Two layers with index 1 and the same part
            // kind both give "<part name> 1" here, and their functions are compared separately on
            // the next check.
            String name = getLayerName(null, false);
            String nameOther = other.getLayerName(null, false);

            if (BrxUtilDb.compare(name, nameOther) != CompareStatus.kEquals)
                return retVal;

            if (BrxUtilDb.compare(mLayerFunction, other.mLayerFunction) != CompareStatus.kEquals)
                return retVal;

            // Material ids are turned into elements and compared by Name, so two different
            // material elements with the same name count as equal. An id without an element gives
            // an empty name.
            getFieldValue((int)EFields.kMaterial, ref elementId);

            BrxElementId brxElementId = new BrxElementId(elementId);
            Element element = brxElementId.getElement();
            if (element != null)
                name = element.Name;
            else
                name = string.Empty;

            other.getFieldValue((int)EFields.kMaterial, ref elementId);

            brxElementId = new BrxElementId(elementId);
            element = brxElementId.getElement();
            if (element != null)
                nameOther = element.Name;
            else
                nameOther = string.Empty;

            if (BrxUtilDb.compare(name, nameOther) != CompareStatus.kEquals)
                return retVal;

            getFieldValue((int)EFields.kSubareas, ref arrSubareas);
            other.getFieldValue((int)EFields.kSubareas, ref arrSubareasOther);

            // A missing subarea array on either side returns -1 directly, not the base result.
            if( arrSubareas == null )
                return -1;

            if(arrSubareasOther == null )
                return -1;

            // Equal counts are required first, so getAt(i) on the other array stays in range
            // inside the loop.
            if (BrxUtilDb.compare(arrSubareas.size(), arrSubareasOther.size()) != CompareStatus.kEquals)
                return retVal;

            int i = 0;
            for (int nCount = arrSubareas.size(); i < nCount; i++)
            {
                // A pair in which either entry is not a BrxFloorLayerSubareaData is skipped and
                // does not count as a difference. Other pairs are compared recursively with
                // context 5.
                BrxFloorLayerSubareaData subarea = arrSubareas.getAt(i) as BrxFloorLayerSubareaData;
                if (subarea != null)
                {
                    BrxFloorLayerSubareaData otherSubarea = arrSubareasOther.getAt(i) as BrxFloorLayerSubareaData;

                    if (otherSubarea != null)
                    {
                        if (subarea.CompareTo(otherSubarea, 5) != 0)
                            return retVal;
                    }
                }
            }

            // Reached only when every check above matched.
            return 0;
        }

        /// <summary>
        /// kNewInstance returns a bare object built with new. Any other request goes through the
        /// standard manager's createData for kBbiFloorLayerData. The method returns null, after a
        /// debug message, when there is no standard manager or the created object is not a
        /// BrxFloorLayerData.
        /// </summary>
        public override Object createNew(NewDataType newDataType)
        {
            if (newDataType == NewDataType.kNewInstance)
                return new BrxFloorLayerData();

            BrxIData obj = null;
            var standardManager =
                BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxFloorLayerData"));
                return null;
            }

            standardManager.createData(ref obj, DataType.kBbiFloorLayerData);

            BrxFloorLayerData instanceBFLD = obj as BrxFloorLayerData;
            if (instanceBFLD == null)
            {
                BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxFloorLayerData"));
                return null;
            }
            return instanceBFLD;
        }

        /// <summary>
        /// The base copy runs first, then the layer's own state is copied from obj when obj is a
        /// BrxFloorLayerData. Finally, each subarea in this object's own kSubareas array has its
        /// ParentData set to this object, so the children of the copy point at the copy and not at
        /// the source. When obj is of another type, only the base copy happens.
        /// </summary>
        public override void copyFrom(Object obj, int context)
        {
            BrxFloorLayerData data = obj as BrxFloorLayerData;

            base.copyFrom(obj, context);
            if (data != null)
            {
                this.mnLayerIndex = data.mnLayerIndex;
                this.mbIsFromOriginalPart = data.mbIsFromOriginalPart;
                this.mbIsInPlace = data.mbIsInPlace;
                this.mLayerFunction = data.mLayerFunction;
                this.msPartConstruction = data.msPartConstruction;

                // Keeps the readonly instance and takes over the source's element reference.
                mOriginalPartElement.setElement(data.mOriginalPartElement);

                BrxQuantityDataArray quantityDataArray = null;

                // Reads this object's array, as left by base.copyFrom, not the source's array.
                this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                if (quantityDataArray != null)
                {
                    int nCount = quantityDataArray.size();
                    int i = 0;
                    if (0 < nCount)
                    {
                        do
                        {
                            BrxFloorLayerSubareaData floorLayerSubareaData =
                                quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                            if (floorLayerSubareaData != null)
                                floorLayerSubareaData.ParentData = this;

                            ++i;
                        }
                        while (i < nCount);
                    }
                }
            }
        }

        /// <summary>
        /// Context 2 returns the layer index and any other context returns mnId.
        /// onPropertyModified, for example, asks the parent floor with -1 to find its row.
        /// </summary>
        public override object getDataId(int context)
        {
            if (context == 2)
                return mnLayerIndex;
            else
                return mnId;
        }

        /// <summary>
        /// obj must be a BrxHighlightContext, otherwise kError. In counting mode the method only
        /// adds face counts and returns early. With HighlightElements set, it builds or collects
        /// geometry according to HighlightMethod and then highlights the subareas and the parent
        /// floor. With isolate-by-layer set, it highlights subareas and parent for isolation.
        /// base.highlight runs at the end unless the kOriginalPart branch cleared isValid.
        /// </summary>
        public override ResultStatus highlight(Object obj)
        {
            BrxHighlightContext context = obj as BrxHighlightContext;

            // One curve array serves as the output buffer for generateHashLines across all
            // side-area faces, and it is disposed when the method returns.
            using (CurveArray curves = new CurveArray())
            {
                // Cleared only in the kOriginalPart branch, which makes the method return before
                // base.highlight.
                bool isValid = true;
                if (context == null)
                    return ResultStatus.kError;

                // Counting pass that draws nothing. For net lining surfaces it adds every
                // subarea's side-area face count: three subareas with 2, 0 and 4 faces add 6. For
                // element outlines it adds one for each subarea with grid lines. base.highlight
                // then runs and the method returns kOk, skipping every later phase.
                if(context.CountFacesForHighlightEnabled == true)
                {
                    if(context.HighlightMethod == HighlightMethod.kHighlightNetLiningSurface)
                    {
                        BrxQuantityDataArray quantityDataArray = null;
                        this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                        if(quantityDataArray != null)
                        {
                            for(int i = 0, n = quantityDataArray.size(); i < n; ++i)
                            {
                                BrxFloorLayerSubareaData subarea =
                                    quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                                if(subarea != null)
                                {
                                    context.TotalCountOfFacesForHighlight = subarea.FacesSideArea.Count + context.TotalCountOfFacesForHighlight;
                                }
                            }
                        }
                    }
                    else if(context.HighlightMethod == HighlightMethod.kHighlightElementOutline)
                    {
                        BrxQuantityDataArray quantityDataArray = null;
                        getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                        if (quantityDataArray != null)
                        {
                            for (int i = 0, n = quantityDataArray.size(); i < n; ++i)
                            {
                                BrxFloorLayerSubareaData subarea =
                                    quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                                if (subarea != null
                                    && subarea.FaceCircumference.GridLines != null
                                    && subarea.FaceCircumference.GridLines.Size > 0)
                                {
                                    // Counts subareas, not lines: a subarea with ten grid lines
                                    // adds 1.
                                    ++context.TotalCountOfFacesForHighlight;
                                }
                            }
                        }
                    }

                    base.highlight(obj);

                    return ResultStatus.kOk;
                }

                if (context.HighlightElements == true)
                {
                    // True only when options data exists and its current standard is
                    // kInternational. Only then are the subareas' fields 12 or 13 read to leave
                    // subareas out of the result.
                    bool bShowMaterialNetLiningArea = false;

                    BrxBuildingBookOptionsData buildingBookOptionsData =
                        BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
                    if (buildingBookOptionsData != null)
                    {
                        bShowMaterialNetLiningArea =
                            buildingBookOptionsData.CurrentStandard == (byte)BuildingBookStandard.kInternational ? true : false;
                    }

                    // Adds exactly one element id: the original part element for original-part
                    // layers, or otherwise the parent floor's element. Nothing is added when the
                    // parent is not a BrxFloorData.
                    if (context.HighlightMethod == HighlightMethod.kOriginalPart)
                    {
                        isValid = false;

                        if (this.IsFromOriginalPart)
                        {
                            context.ElementIds.add(mOriginalPartElement.ElementId);
                        }
                        else
                        {
                            BrxFloorData brxFloorData = this.ParentData as BrxFloorData;
                            if (brxFloorData != null)
                            {
                                context.ElementIds.add(brxFloorData.ElementId.ElementId);
                            }
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kNetLiningSurface)
                    {
                        // Rebuilds this.Faces with the first subarea's faces as the base, then
                        // adds the other subareas' face loops to the element-slice faces. The
                        // rebuild happens only when there are subareas and this.Faces is null,
                        // empty, or has a first face whose Info is not 3.
                        BrxQuantityDataArray quantityDataArray = null;
                        this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);

                        if(quantityDataArray != null && quantityDataArray.size() > 0
                            && (this.Faces == null
                            || this.Faces.Count == 0
                            || this.Faces[0].Info != 3))
                        {
                            if (this.Faces == null)
                            {
                                this.Faces = new BrxFaceDataArray();
                            }

                            // Index 0 supplies the base faces, which are copied into the cleared
                            // Faces array. The loop below therefore starts at 1.
                            BrxFloorLayerSubareaData floorSubArea1 =
                                quantityDataArray.getAt(0) as BrxFloorLayerSubareaData;

                            this.Faces.Clear();
                            if (floorSubArea1.Faces != null)
                            {
                                this.Faces.copyFrom(floorSubArea1.Faces);
                            }

                            bool isInPlaceLayer = this.IsInPlace;
                            bool hasWallLayerholes = false;

                            for (int i = 1, n = quantityDataArray.size(); i < n; i++)
                            {
                                BrxFloorLayerSubareaData floorSubArea =
                                    quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                                if (floorSubArea != null)
                                {
                                    var isUserArea = false;
                                    // A subarea contributes only when field 9 (read into
                                    // isUserArea) is false, field 12 is true where it is read, and
                                    // it has faces. addSubareaNumerical sets field 9 false and,
                                    // under the international standard, field 12 true.
                                    floorSubArea.getFieldValue(9, ref isUserArea);

                                    var isInResult = true;
                                    if (bShowMaterialNetLiningArea)
                                    {
                                        floorSubArea.getFieldValue(12, ref isInResult);
                                    }

                                    if (!isUserArea && isInResult && floorSubArea.Faces != null)
                                    {
                                        // Set as soon as one subarea contributes; it triggers the
                                        // overlap cutting after the loop.
                                        hasWallLayerholes = true;

                                        // For a layer that is not in place, each loop of each
                                        // contributing face is copied into every element-slice
                                        // face. One face with 2 loops and 3 slice faces adds 6
                                        // loops.
                                        if (!isInPlaceLayer)
                                        {
                                            foreach (BrxFaceData faceData in floorSubArea.Faces)
                                            {
                                                foreach (BrxFaceData faceD in this.Faces)
                                                {
                                                    if (faceD.Info != (int)EFaceType.kElementSlice)
                                                        continue;
                                                    foreach (BrxLoop loop2 in faceData.Loops)
                                                    {
                                                        faceD.Loops.Add(new BrxLoop(loop2.CurveArray));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For an in-place layer, each contributing face is
                                            // matched against the slice faces, by plane for line
                                            // curves and by radius and axis for arc curves. Its
                                            // loops go only to the first slice face that matches.
                                            foreach (BrxFaceData faceData in floorSubArea.Faces)
                                            {
                                                using (BrxPlane brxPlane2 = new BrxPlane())
                                                using (BrxPlane brxPlane1 = new BrxPlane())
                                                {
                                                    bool bIsLine = false;
                                                    bool bIsArc = false;
                                                    Arc arc = null;

                                                    if (faceData.Curve != null
                                                        && faceData.Curve.GetType() == typeof(Line))
                                                    {
                                                        bIsLine = true;
                                                    }

                                                    if (faceData.Curve != null
                                                        && faceData.Curve.GetType() == typeof(Arc))
                                                    {
                                                        bIsArc = true;
                                                    }

                                                    if (bIsLine)
                                                    {
                                                        // The plane's normal is the line direction crossed
                                                        // with the face normal, and its origin is the line's
                                                        // start point. The plane therefore contains both the
                                                        // line and the face normal.
                                                        brxPlane2.set((faceData.Curve as Line).Direction.CrossProduct(faceData.Normal), faceData.Curve.GetEndPoint(0));
                                                    }

                                                    if (bIsArc)
                                                    {
                                                        arc = faceData.Curve as Arc;
                                                    }

                                                    List<int> sameFaces = new List<int>();
                                                    for (int j = 0, m = this.Faces.Count; j < m; j++)
                                                    {
                                                        BrxFaceData subFace = this.Faces[j];
                                                        if (subFace.Info != (int)EFaceType.kElementSlice)
                                                            continue;

                                                        // For a line, slice faces whose curve is not a Line
                                                        // are skipped, and a plane built the same way must
                                                        // equal brxPlane2. A slice face with a null curve
                                                        // passes this check.
                                                        if (bIsLine && subFace.Curve != null)
                                                        {
                                                            Line subLine = subFace.Curve as Line;
                                                            if (subLine == null)
                                                                continue;
                                                            brxPlane1.set(subLine.Direction.CrossProduct(subFace.Normal), subFace.Curve.GetEndPoint(0));
                                                            if (!brxPlane2.IsEqualTo(brxPlane1))
                                                                continue;
                                                        }

                                                        if (bIsArc && subFace.Curve != null)
                                                        {
                                                            Arc curveArc = subFace.Curve as Arc;
                                                            if (curveArc == null)
                                                                continue;
                                                            // For an arc, a slice face is kept only when its
                                                            // radius matches, its normal equals the arc normal
                                                            // or its negation, and the normalized vector between
                                                            // the two centres passes the comparison with the arc
                                                            // normal.
                                                            if (BrxUtilDb.compare(arc.Radius, curveArc.Radius) != 0
                                                                || BrxUtil.compare(arc.Normal, curveArc.Normal) != 0 &&
                                                                   BrxUtil.compare(arc.Normal, -curveArc.Normal) != 0
                                                                || BrxUtil.compare((arc.Center - curveArc.Center).Normalize(), arc.Normal) != 0 &&
                                                                BrxUtil.compare((arc.Center - curveArc.Center).Normalize(), arc.Normal) != 0)
                                                                continue;
                                                        }

                                                        // When the subarea face's curve is neither a Line
                                                        // nor an Arc, or is null, every slice face lands
                                                        // here as a match.
                                                        sameFaces.Add(j);
                                                    }

                                                    // A face that matches no slice face adds no loops.
                                                    if (sameFaces.Count <= 0)
                                                        continue;

                                                    foreach (BrxLoop loop2 in faceData.Loops)
                                                    {
                                                        // Only the first matching slice face receives the
                                                        // loops, so a face matching slice faces 2 and 5 goes
                                                        // to 2.
                                                        this.Faces[sameFaces[0]].Loops.Add(new BrxLoop(loop2.CurveArray));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // For each element-slice face, the curve arrays of its loops are
                            // gathered into one CurveArrArray and passed to
                            // cutOverlapingSegmentsFromCurvesOfLoops.
                            if (hasWallLayerholes)
                            {
                                foreach (BrxFaceData faceData in Faces)
                                {
                                    if (faceData.Info == (int)EFaceType.kElementSlice)
                                    {
                                        using (CurveArrArray curveArrArray = new CurveArrArray())
                                        {
                                            foreach (BrxLoop loop in faceData.Loops)
                                            {
                                                curveArrArray.Append(loop.CurveArray);
                                            }
                                            BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(curveArrArray);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kNetLiningSolid)
                    {
                        // Needs at least two subareas. The first subarea's first solid is assigned
                        // into a new BrxSolid, every solid of each other included subarea is
                        // united into it, and the result replaces Solids. With a single subarea,
                        // or when the first subarea has no solid, Solids is left as it is.
                        BrxQuantityDataArray quantityDataArray = null;
                        this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);

                        if(quantityDataArray != null && quantityDataArray.size() > 1)
                        {
                            BrxFloorLayerSubareaData userArea =
                                quantityDataArray.getAt(0) as BrxFloorLayerSubareaData;

                            if (userArea.SolidSolids.Count > 0)
                            {
                                BrxSolid solidClone = new BrxSolid();
                                // boolOper2 works on solidClone, a separate object filled by
                                // op_Assign, rather than on the solid held in the first subarea's
                                // SolidSolids.
                                solidClone.op_Assign(userArea.SolidSolids[0]);

                                for (int i = 1, n = quantityDataArray.size(); i < n; ++i)
                                {
                                    BrxFloorLayerSubareaData quantitySubAreaData =
                                        quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                                    if (quantitySubAreaData != null)
                                    {
                                        var bUserArea = false;
                                        quantitySubAreaData.getFieldValue(9, ref bUserArea);

                                        var bInResult = true;
                                        if (bShowMaterialNetLiningArea)
                                        {
                                            // This solid branch reads field 13, while the surface
                                            // and outline branches read field 12.
                                            quantitySubAreaData.getFieldValue(13, ref bInResult);
                                        }

                                        if (!bUserArea && bInResult)
                                        {
                                            for (int j = 0; j < quantitySubAreaData.SolidSolids.Count; ++j)
                                            {
                                                BrxSolid solid = quantitySubAreaData.SolidSolids[j];

                                                solidClone.boolOper2(solid, BrxBoolOperType.kBoolOperUnite);
                                            }
                                        }
                                    }
                                }

                                Solids.Clear();
                                Solids.setGeometry(solidClone);
                            }
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kHighlightNetLiningSurface)
                    {
                        // Starts at index 0, so the first subarea also takes part. For each
                        // included subarea, hatch lines are generated into the shared buffer for
                        // every side-area face and added to the context with weight argument 1.
                        BrxQuantityDataArray quantityDataArray = null;
                        this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);

                        if (quantityDataArray != null)
                        {
                            for (int i = 0, n = quantityDataArray.size(); i < n; ++i)
                            {
                                BrxFloorLayerSubareaData subarea =
                                    quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;

                                if (subarea != null)
                                {
                                    var bUserArea = false;
                                    subarea.getFieldValue(9, ref bUserArea);

                                    var bInResult = true;
                                    if (bShowMaterialNetLiningArea)
                                    {
                                        subarea.getFieldValue(13, ref bInResult);
                                    }

                                    if (!bUserArea && bInResult)
                                    {
                                        foreach (BrxFaceData brxFaceData in subarea.FacesSideArea)
                                        {
                                            brxFaceData.generateHashLines(context, curves);
                                            context.addCurves(curves, 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (context.HighlightMethod == HighlightMethod.kHighlightElementOutline)
                    {
                        // Adds the FaceCircumference grid lines of each included subarea to the
                        // context. Inclusion is decided by field 9 and, under the international
                        // standard, by field 12.
                        BrxQuantityDataArray quantityDataArray = null;
                        getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                        if (quantityDataArray != null)
                        {
                            for (int i = 0, n = quantityDataArray.size(); i < n; ++i)
                            {
                                BrxFloorLayerSubareaData subarea =
                                    quantityDataArray.getAt(i) as BrxFloorLayerSubareaData;
                                if (subarea != null)
                                {
                                    var bUserArea = false;
                                    subarea.getFieldValue(9, ref bUserArea);

                                    var bInResult = true;
                                    if (bShowMaterialNetLiningArea)
                                    {
                                        subarea.getFieldValue(12, ref bInResult);
                                    }

                                    if (!bUserArea && bInResult)
                                    {
                                        context.addCurves(subarea.FaceCircumference.GridLines, true, 1);
                                    }
                                }
                            }
                        }
                    }

                    // For every method except kOriginalPart, the subareas are highlighted with the
                    // method set to kUndefined and isolation off. The saved method and isolation
                    // flag are put back before the context is read again.
                    if (context.HighlightMethod != HighlightMethod.kOriginalPart)
                    {
                        HighlightMethod savedHighlightMethod = context.HighlightMethod;
                        context.HighlightMethod = HighlightMethod.kUndefined;

                        bool savedIsolateElements = context.IsolateElements;
                        context.IsolateElements = false;

                        BrxQuantityDataArray quantityDataArray = null;
                        this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                        context.highlightQuantityDataArray(quantityDataArray, false, false);

                        context.HighlightMethod = savedHighlightMethod;
                        context.IsolateElements = savedIsolateElements;

                        // This reads the restored method, so a call that came in with kUndefined
                        // does not go on to the parent floor. The parent is highlighted under the
                        // same temporary reset as the subareas.
                        if (context.HighlightMethod != HighlightMethod.kUndefined)
                        {
                            BrxFloorData brxFloorData = this.mParentData as BrxFloorData;

                            if (brxFloorData != null)
                            {
                                savedHighlightMethod = context.HighlightMethod;
                                context.HighlightMethod = HighlightMethod.kUndefined;

                                savedIsolateElements = context.IsolateElements;
                                context.IsolateElements = false;

                                brxFloorData.highlight(context);

                                context.HighlightMethod = savedHighlightMethod;
                                context.IsolateElements = savedIsolateElements;
                            }
                        }
                    }
                }

                // Runs whenever isolation by layer is on, whether or not HighlightElements was
                // set. Subareas are highlighted with the first flag true, and the parent floor is
                // highlighted with HighlightElements switched off for the call and then restored.
                if (context.IsolateElements == true
                    && context.HighlightIsolateMethod == HighlightIsolateMethod.kHighlightIsolateByLayer)
                {
                    BrxQuantityDataArray quantityDataArray = null;
                    getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                    context.highlightQuantityDataArray(quantityDataArray, true, false);

                    BrxFloorData brxFloorData = this.mParentData as BrxFloorData;

                    if (brxFloorData != null)
                    {
                        bool savedHighlightElements = context.HighlightElements;
                        context.HighlightElements = false;
                        brxFloorData.highlight(context);
                        context.HighlightElements = savedHighlightElements;
                    }
                }

                // Only the kOriginalPart branch reaches this return, so its single added element
                // id is not followed by the base highlight.
                if (!isValid)
                    return ResultStatus.kOk;

                base.highlight(obj);

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// After the base succeeds, acts only in multi-edit or modify contexts, when the changed
        /// field is the layer volume or side area and the parent is a BrxFloorData. In multi-edit
        /// it first reads the dialog values into this layer. It then recalculates the floor and
        /// rewrites the floor's row. The remembered row index is selected again afterwards, and
        /// context.Type is left as kNone.
        /// </summary>
        public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified,
            BrxPropertiesContext context)
        {
            ResultStatus base_result = base.onPropertyModified(propertyModified, context);
            if (base_result != ResultStatus.kOk)
                return base_result;

            if (context != null && propertyModified != null)
            {
                if (context.Type == PropertiesContextType.kEventHandleMultiEdit
                    || context.Type == PropertiesContextType.kModify)
                {
                    if (propertyModified.DataField == Fields.kBbiFloorLayerVolume
                        || propertyModified.DataField == Fields.kBbiFloorLayerSideArea)
                    {
                        BrxFloorData floorData = base.ParentData as BrxFloorData;

                        if (floorData != null)
                        {
                            if (context.Type == PropertiesContextType.kEventHandleMultiEdit)
                            {
                                getDataFromDialog(context);
                            }

                            // Recalculating the parent with a null process context is allowed,
                            // because process dereferences the context only for kFindData,
                            // kGetDataLevel and kCheckValidity.
                            floorData.process(ProcessType.kRecalculateFieldValues, null);

                            BrxPropertyArrayArray arr = context.Properties;

                            if (arr == null)
                                return ResultStatus.kError;

                            // The current row is saved by index, the floor's row is selected by
                            // its id for the refresh, and the saved index is selected again
                            // afterwards.
                            int nCurrRow = arr.CurrentRow;

                            arr.setCurrentRowById(floorData.getDataId(-1));

                            // kNone is set before the floor writes its dialog data, and the type
                            // is not restored afterwards.
                            context.Type = PropertiesContextType.kNone;
                            floorData.setDataToDialog(context);
                            arr.setCurrentRowByIndex(nCurrRow);
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// A priority query is answered with kLayerData and nothing else happens. Any other call
        /// lists eight layer fields for the international standard, hands that configuration to the
        /// two-argument registerData, and then calls registerFields. Field registration therefore
        /// repeats on each non-priority call.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null
                && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
                return;
            }

            Jalranix.CyvivikData.CyvivikQuantityConfigurationData quantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (quantityConfigurationData != null)
            {
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerMaterial);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSubareas);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSurface);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerVolume);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerSideArea);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerCircumference);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerIgnore);
                quantityConfigurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayerQuantityType);
            }

            registerData(registerContextData, quantityConfigurationData);

            BrxFloorLayerData.registerFields();
        }

        /// <summary>
        /// kRecalculateFieldValues recomputes every field and ignores the context. kFindData marks
        /// the data as found and passes on to the base. kGetDataLevel reports level 1.
        /// kCheckValidity with IntValue 5 checks the parent floor, and any other value goes to the
        /// base. All other process types return kOk without doing anything. Every branch except
        /// recalculation dereferences context.
        /// </summary>
        public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
        {
            if (processType == ProcessType.kRecalculateFieldValues)
            {
                this.calculateAllFieldValues(null, null);
                return ResultStatus.kOk;
            }
            else if (processType == ProcessType.kFindData)
            {
                context.FoundData = true;
                base.process(processType, context);
                return ResultStatus.kOk;
            }
            else if (processType != ProcessType.kGetDataLevel)
            {
                if (processType == ProcessType.kCheckValidity)
                {
                    // kOk when there is no BrxFloorData parent, or when the parent's element still
                    // exists and the parent is valid. A floor whose element is gone or which is
                    // invalid gives kElementInvalid.
                    if (context.IntValue == 5)
                    {
                        BrxFloorData parentData = this.ParentData as BrxFloorData;
                        if (parentData == null || (parentData.ElementId.getElement() != null &&
                                                   parentData.IsValid))
                            return ResultStatus.kOk;
                        return ResultStatus.kElementInvalid;
                    }
                    return base.process(processType, context);
                }
            }
            else
            {
                context.IntValue = 1;
                return ResultStatus.kOk;
            }
            return ResultStatus.kOk;
        }

        public override DataType getDataType()
        {
            return DataType.kBbiFloorLayerData;
        }

        /// <summary>
        /// The structural and function fields come from the parent floor when there is one, and
        /// otherwise fall through to kNotSet. kPartConstruction fills sValue with PartConstruction
        /// when that is not empty, or else with the layer function text resolved against the
        /// floor's element. That path still returns kNotSet, with sValue filled.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
        {
            if (nIndex == (int)GeneralFields.kStructural
                || nIndex == (int)GeneralFields.kFunction)
            {
                BrxFloorData floorData = this.mParentData as BrxFloorData;
                if (floorData != null)
                {
                    return floorData.getGeneralFieldValueExt(nIndex, ref sValue);
                }
            }

            if (nIndex == (int)GeneralFields.kPartConstruction)
            {
                // Starts empty, so a layer without PartConstruction and without a resolvable floor
                // element yields "".
                sValue = "";

                if (!string.IsNullOrEmpty(this.PartConstruction))
                {
                    sValue = this.PartConstruction;
                }
                else
                {
                    BrxFloorData floorData = this.mParentData as BrxFloorData;
                    if (floorData != null)
                    {
                        Element element = floorData.ElementId.getElement();
                        if (element != null)
                        {
                            BrxUtil.convertMaterialFunctionToString(element, (MaterialFunctionAssignment)this.LayerFunction, ref sValue);
                        }
                    }
                }
            }

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Only kSubDataArray is answered, with this layer's subarea array. Every other index
        /// returns kNotSet.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
        {
            if (nIndex == (int)GeneralFields.kSubDataArray)
            {
                return getFieldValueExt((int)EFields.kSubareas, ref arr);
            }
            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Maps each general numeric index to this class's field. GeneralFields.kVolume, for
        /// example, reads EFields.kVolume, which is index 3.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref Double dValue)
        {
            if (nIndex == (int)GeneralFields.kSurface)
            {
                return getFieldValueExt((int)EFields.kSurface, ref dValue);
            }

            if (nIndex == (int)GeneralFields.kVolume)
            {
                return getFieldValueExt((int)EFields.kVolume, ref dValue);
            }

            if (nIndex == (int)GeneralFields.kSideArea)
            {
                return getFieldValueExt((int)EFields.kSideArea, ref dValue);
            }

            if (nIndex == (int)GeneralFields.kCircumference)
            {
                return getFieldValueExt((int)EFields.kCircumference, ref dValue);
            }

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// kIgnore reads the layer's own flag and kStructural is forwarded to the parent floor.
        /// kHaveSubelements is true only for more than one subarea, so a size of 1 gives false and
        /// 2 gives true. A missing subarea array gives kError with bValue false.
        /// </summary>
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
        {
            BrxQuantityDataArray quantityDataArray = null;

            if (nIndex == (int)GeneralFields.kIgnore)
            {
                return getFieldValueExt((int)EFields.kIgnore, ref bValue);
            }

            if (nIndex == (int)GeneralFields.kStructural)
            {
                BrxFloorData floorData = this.mParentData as BrxFloorData;
                if (floorData != null)
                {
                    return floorData.getGeneralFieldValueExt(nIndex, ref bValue);
                }
                return ResultStatus.kNotSet;
            }

            if (nIndex == (int)GeneralFields.kHaveSubelements)
            {
                bValue = false;

                quantityDataArray = null;
                this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
                if(quantityDataArray == null)
                    return ResultStatus.kError;

                int arraySize = quantityDataArray.size();
                bValue = arraySize > 1;

                return ResultStatus.kOk;
            }

            return ResultStatus.kNotSet;
        }

        /// <summary>
        /// Creates a subarea, attaches it to this layer and appends it to the subarea array. Both
        /// out parameters are cleared first and stay null on any error before creation. It needs a
        /// BrxFloorData parent with an int array in field 7, a BrxBuildingData above that floor,
        /// and a subarea array on this layer. Each missing piece returns kError.
        /// </summary>
        public ResultStatus addSubareaNumerical(
            ref BrxFloorLayerSubareaData wallLayerSubareaData,
            ref BrxBbiQuantityIdData quantityIdData)
        {
            BrxQuantityDataArray quantityDataArray = null;

            wallLayerSubareaData = null;
            quantityIdData = null;

            BrxFloorData floorData = this.mParentData as BrxFloorData;
            if (floorData == null)
                return ResultStatus.kError;

            BrxIntArray quantityIdArray = null;
            floorData.getFieldValue(7, ref quantityIdArray);

            if (quantityIdArray == null)
                return ResultStatus.kError;

            BrxBuildingData buildingData = floorData.ParentData as BrxBuildingData;

            if (buildingData == null)
                return ResultStatus.kError;

            ResultStatus result = this.getFieldValue((int)EFields.kSubareas, ref quantityDataArray);
            if (quantityDataArray == null)
                return ResultStatus.kError;

            BrxFloorLayerSubareaData floorLayerSubareaData =
                BrxFloorLayerSubareaData.createInstance();

            wallLayerSubareaData = floorLayerSubareaData;

            if (floorLayerSubareaData == null)
                return ResultStatus.kError;

            floorLayerSubareaData.ParentData = this;

            if (wallLayerSubareaData == null)
                return ResultStatus.kError;

            // The new subarea's id comes from the building's NextDataID.
            wallLayerSubareaData.Id = buildingData.NextDataID;

            // Picks the lowest unused "<user area> n" name among the existing subareas.
            String strUserArea = getUserAreaName(quantityDataArray);

            BrxIntArray brxArray = new BrxIntArray();

            // Stays -1 when the floor has no element, when createQuantityId fails, or when it
            // returns no data. The -1 is still stored in field 8.
            int nQuantityId = -1;

            Element buildingPart = floorData.ElementId.getElement();
            if (buildingPart != null)
            {
                Level level = null;
                BrxUtil.getLevel(buildingPart, ref level);

                // result is overwritten here. Without a floor element it keeps the status of the
                // earlier subarea lookup.
                result =
                    BrxBbiQuantityIdManager.instance().createQuantityId(buildingPart, level, ref quantityIdData);
            }

            if (result == ResultStatus.kOk)
            {
                BrxBbiQuantityIdData data = quantityIdData;
                if (data != null)
                {
                    nQuantityId = data.Id;
                }
            }

            brxArray.Add(nQuantityId);

            // Fields 0 to 11 are set in order: 0 is 1, 1 is the name, 2 is false, 3 to 7 are zero,
            // 8 is the new quantity id array, 9 is false, 10 is 5 and 11 is the floor's quantity
            // id array. update later carries forward old subareas whose field 10 is 5.
            floorLayerSubareaData.setFieldValue(0, 1);
            floorLayerSubareaData.setFieldValue(1, strUserArea);
            floorLayerSubareaData.setFieldValue(2, false);
            floorLayerSubareaData.setFieldValue(3, 0.0);
            floorLayerSubareaData.setFieldValue(4, 0.0);
            floorLayerSubareaData.setFieldValue(5, 0.0);
            floorLayerSubareaData.setFieldValue(6, 0.0);
            floorLayerSubareaData.setFieldValue(7, 0.0);
            floorLayerSubareaData.setFieldValue(8, brxArray);
            floorLayerSubareaData.setFieldValue(9, false);
            floorLayerSubareaData.setFieldValue(10, 5);
            floorLayerSubareaData.setFieldValue(11, quantityIdArray);

            // Under the international standard, fields 12 and 13 are set true. highlight reads
            // exactly these fields to decide whether a subarea is included.
            if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard
                == (byte)BuildingBookStandard.kInternational)
            {
                floorLayerSubareaData.setFieldValue(12, true);
                floorLayerSubareaData.setFieldValue(13, true);
            }

            // wallLayerSubareaData and floorLayerSubareaData refer to the same object here.
            quantityDataArray.add(wallLayerSubareaData);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Registers the FieldGroupBbiFloorLayer group for kBbiFloorLayerData, then eight field
        /// definitions whose DataIndex values 0 to 7 follow EFields kMaterial to kQuantityType,
        /// shown at UI positions 4 to 9, 12 and 13. The returned status is that of the last
        /// addFieldDefinition call, so earlier failures are overwritten.
        /// </summary>
        public static ResultStatus registerFields()
        {
            ResultStatus result = ResultStatus.kOk;

            BrxFieldsManager rxFieldsManager = BrxFieldsManager.instance();
            BrxFieldDefinitionData layerPerimeter;

            BrxBuildingPartTypeEnumHandleData buildingPartTypeEnumHandleData = new BrxBuildingPartTypeEnumHandleData();

            BrxStringResource brxStrValueNA = new BrxStringResource();

            if (brxStrValueNA == null)
                return ResultStatus.kError;

            // This single "not available" resource is shared by the volume, side area and
            // circumference definitions as the text shown when no value is set.
            brxStrValueNA.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);

            if (rxFieldsManager == null)
                return ResultStatus.kError;

            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData != null)
            {
                groupData.Name.set("FieldGroupBbiFloorLayer", false, Modules.kNone, Culture.kInvalid);
                groupData.Index = 1;
                groupData.TreeLevels = 1;
                result = rxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiFloorLayer, DataType.kBbiFloorLayerData, groupData);

                BrxFieldDefinitionDataElementId brxFieldDefinitionDataElementId = new BrxFieldDefinitionDataElementId();
                if (brxFieldDefinitionDataElementId != null)
                {
                    brxFieldDefinitionDataElementId.Name.set("FieldMaterial", true, Modules.kBrxBase, Culture.kInvalid);
                    brxFieldDefinitionDataElementId.UiGroupData = groupData;
                    // UiIndex sets the column position in the dialog, and DataIndex must match the
                    // EFields value used with getFieldValue, here 0 for kMaterial.
                    brxFieldDefinitionDataElementId.UiIndex = 4;
                    brxFieldDefinitionDataElementId.DataIndex = 0;
                    brxFieldDefinitionDataElementId.UiEditable = true;
                    brxFieldDefinitionDataElementId.UiReadOnly = true;
                    brxFieldDefinitionDataElementId.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kString;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerMaterial,
                        brxFieldDefinitionDataElementId);
                }

                BrxFieldDefinitionQuantityDataArray definitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();
                if (definitionQuantityDataArray != null)
                {
                    definitionQuantityDataArray.Name.set("FieldSubareas", true, Modules.kBrxBase, Culture.kInvalid);
                    definitionQuantityDataArray.UiGroupData = groupData;
                    definitionQuantityDataArray.UiIndex = 5;
                    definitionQuantityDataArray.DataIndex = 1;
                    definitionQuantityDataArray.UiEditable = true;
                    definitionQuantityDataArray.DefaultDataType = DataType.kBbiFloorLayerSubareaData;
                    definitionQuantityDataArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
                    definitionQuantityDataArray.UiReadOnly = false;
                    definitionQuantityDataArray.UiProcessReadOnly = true;
                    definitionQuantityDataArray.UIColumnCanBeHidden = false;
                    definitionQuantityDataArray.UiText.set("...", false, Modules.kBrxBase, Culture.kInvalid);
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSubareas, definitionQuantityDataArray);
                    // The subarea definition also becomes the group's child array definition.
                    groupData.ChildDataArrayFieldDefinitionData = definitionQuantityDataArray;
                }

                BrxFieldDefinitionData rxuiQuantityTypeArea = new BrxFieldDefinitionDataDouble();
                // The layer surface definition takes the calculation data of the subarea surface
                // field and becomes that data's parent definition. Volume, side area and
                // circumference repeat this with their own subarea fields.
                BrxFieldCalculationData fieldCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSubareaSurface, BrxFieldCalculationData.EType.kNumericalQuantity);
                if (fieldCalculationData != null)
                {
                    fieldCalculationData.ParentFieldDefinitionData = rxuiQuantityTypeArea;
                }
                if (rxuiQuantityTypeArea != null)
                {
                    rxuiQuantityTypeArea.Name.set("FieldSurface", true, Modules.kBrxBase, Culture.kInvalid);
                    rxuiQuantityTypeArea.UiGroupData = groupData;
                    rxuiQuantityTypeArea.UiIndex = 6;
                    rxuiQuantityTypeArea.DataIndex = 2;
                    rxuiQuantityTypeArea.UiEditable = true;
                    rxuiQuantityTypeArea.UiProcessReadOnly = true;
                    rxuiQuantityTypeArea.UiProcessModified = true;
                    rxuiQuantityTypeArea.UiCanBeOverriden = true;
                    rxuiQuantityTypeArea.UiProcessCanBeOverriden = true;
                    rxuiQuantityTypeArea.UiReadOnly = true;
                    rxuiQuantityTypeArea.UiUnits = Units.kArea;
                    rxuiQuantityTypeArea.UiProcessNotAvailable = true;
                    rxuiQuantityTypeArea.UiValidationArray.add(rxFieldsManager.ValidatorArea);
                    // Surface, volume and side area name the subarea field as their sub-data
                    // target, with kRecalculateFieldValues as the process type.
                    rxuiQuantityTypeArea.UiApplyToSubDataField = Fields.kBbiFloorLayerSubareas;
                    rxuiQuantityTypeArea.UiApplyToSubDataProcessType = ProcessType.kRecalculateFieldValues;
                    rxuiQuantityTypeArea.FieldCalculationData = fieldCalculationData;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSurface, rxuiQuantityTypeArea);
                }

                BrxFieldDefinitionData rxuiQuantityTypeVolume = new BrxFieldDefinitionDataDouble();
                BrxFieldCalculationData ruiQuantityTypeVolumeCalc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSubareaVolume, BrxFieldCalculationData.EType.kNumericalQuantity);
                if (ruiQuantityTypeVolumeCalc != null)
                {
                    ruiQuantityTypeVolumeCalc.ParentFieldDefinitionData = rxuiQuantityTypeVolume;
                }
                if (rxuiQuantityTypeVolume != null)
                {
                    rxuiQuantityTypeVolume.Name.set("FieldVolume", true, Modules.kBrxBase, Culture.kInvalid);
                    rxuiQuantityTypeVolume.UiGroupData = groupData;
                    rxuiQuantityTypeVolume.UiIndex = 7;
                    rxuiQuantityTypeVolume.DataIndex = 3;
                    rxuiQuantityTypeVolume.UiEditable = true;
                    rxuiQuantityTypeVolume.UiProcessModified = true;
                    rxuiQuantityTypeVolume.UiCanBeOverriden = true;
                    rxuiQuantityTypeVolume.UiProcessCanBeOverriden = true;
                    rxuiQuantityTypeVolume.UiReadOnly = true;
                    rxuiQuantityTypeVolume.UiProcessReadOnly = true;
                    rxuiQuantityTypeVolume.UiUnits = Units.kVolume;
                    rxuiQuantityTypeVolume.UiValidationArray.add(rxFieldsManager.ValidatorVolume);
                    rxuiQuantityTypeVolume.UiApplyToSubDataField = Fields.kBbiFloorLayerSubareas;
                    rxuiQuantityTypeVolume.UiApplyToSubDataProcessType = ProcessType.kRecalculateFieldValues;
                    rxuiQuantityTypeVolume.FieldCalculationData = ruiQuantityTypeVolumeCalc;
                    rxuiQuantityTypeVolume.UiShowWhenValueNotSet = brxStrValueNA;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerVolume, rxuiQuantityTypeVolume);
                }

                BrxFieldDefinitionData areaFromSides = new BrxFieldDefinitionDataDouble();
                // Side area and circumference use kNumericalQuantityExt, while surface and volume
                // use kNumericalQuantity.
                BrxFieldCalculationData areaFromSidesCalc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSubareaSideArea, BrxFieldCalculationData.EType.kNumericalQuantityExt);
                if (areaFromSidesCalc != null)
                {
                    areaFromSidesCalc.ParentFieldDefinitionData = areaFromSides;
                }
                if (areaFromSides != null)
                {
                    areaFromSides.Name.set("FieldSideArea", true, Modules.kBrxBase, Culture.kInvalid);
                    areaFromSides.UiGroupData = groupData;
                    areaFromSides.UiIndex = 8;
                    areaFromSides.DataIndex = 4;
                    areaFromSides.UiEditable = true;
                    areaFromSides.UiProcessModified = true;
                    areaFromSides.UiCanBeOverriden = true;
                    areaFromSides.UiProcessCanBeOverriden = true;
                    areaFromSides.UiReadOnly = true;
                    areaFromSides.UiProcessReadOnly = true;
                    areaFromSides.UiUnits = Units.kArea;
                    areaFromSides.UiValidationArray.add(rxFieldsManager.ValidatorArea);
                    areaFromSides.UiApplyToSubDataField = Fields.kBbiFloorLayerSubareas;
                    areaFromSides.UiApplyToSubDataProcessType = ProcessType.kRecalculateFieldValues;
                    areaFromSides.FieldCalculationData = areaFromSidesCalc;
                    areaFromSides.UiShowWhenValueNotSet = brxStrValueNA;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerSideArea, areaFromSides);
                }

                layerPerimeter = new BrxFieldDefinitionDataDouble();
                BrxFieldCalculationData fieldClcLayerPerimeter = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiFloorLayerSubareaCircumference, BrxFieldCalculationData.EType.kNumericalQuantityExt);
                if (fieldClcLayerPerimeter != null)
                {
                    fieldClcLayerPerimeter.ParentFieldDefinitionData = layerPerimeter;
                }
                // Unlike surface, volume, side area and ignore, the circumference definition sets
                // no sub-data target field.
                if (layerPerimeter != null)
                {
                    layerPerimeter.Name.set("FieldCircumference", true, Modules.kBrxBase, Culture.kInvalid);
                    layerPerimeter.UiGroupData = groupData;
                    layerPerimeter.UiIndex = 9;
                    layerPerimeter.DataIndex = 5;
                    layerPerimeter.UiEditable = true;
                    layerPerimeter.UiProcessModified = true;
                    layerPerimeter.UiCanBeOverriden = true;
                    layerPerimeter.UiReadOnly = true;
                    layerPerimeter.UiProcessReadOnly = true;
                    layerPerimeter.UiUnits = Units.kLength;
                    layerPerimeter.UiProcessNotAvailable = true;
                    layerPerimeter.UiShowWhenValueNotSet = brxStrValueNA;
                    layerPerimeter.UiValidationArray.add(rxFieldsManager.ValidatorLength);
                    layerPerimeter.FieldCalculationData = fieldClcLayerPerimeter;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerCircumference, layerPerimeter);
                }

                BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
                if (fieldIgnore != null)
                {
                    fieldIgnore.Name.set("FieldIgnore", true, Modules.kBrxBase, Culture.kInvalid);
                    fieldIgnore.UiGroupData = groupData;
                    fieldIgnore.UiIndex = 12;
                    fieldIgnore.DataIndex = 6;
                    fieldIgnore.UiEditable = true;
                    fieldIgnore.UiReadOnly = false;
                    fieldIgnore.UiProcessReadOnly = true;
                    fieldIgnore.UiProcessModified = true;
                    fieldIgnore.UiMultiEdit = true;
                    fieldIgnore.UiValidationArray.add(rxFieldsManager.ValidatorBool);
                    fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
                    fieldIgnore.UiApplyToSubDataField = Fields.kBbiFloorLayerSubareas;
                    fieldIgnore.UIColumnCanBeHidden = false;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerIgnore, fieldIgnore);
                    // Besides being a normal field, this definition is stored as the group's
                    // ignore field. It allows multi-edit and shows as a checkbox.
                    groupData.IgnoreFieldDefinitionData = fieldIgnore;
                }

                BrxFieldDefinitionDataInteger fieldDefinitionDataInteger = new BrxFieldDefinitionDataInteger();
                if (fieldDefinitionDataInteger != null)
                {
                    fieldDefinitionDataInteger.Name.set("FieldQuantityType", true, Modules.kBrxBase, Culture.kInvalid);
                    fieldDefinitionDataInteger.UiGroupData = groupData;
                    fieldDefinitionDataInteger.UiIndex = 13;
                    fieldDefinitionDataInteger.DataIndex = 7;
                    fieldDefinitionDataInteger.UiEditable = false;
                    fieldDefinitionDataInteger.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
                    // The quantity type is not editable and shows as an enum item through the
                    // building part type handler.
                    fieldDefinitionDataInteger.EnumHandleData = buildingPartTypeEnumHandleData;
                    result = rxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayerQuantityType, fieldDefinitionDataInteger);
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the cached prototype for kBbiFloorLayerData and asks it for kNewCompleteData,
        /// which goes through the standard manager in createNew. Returns null when the cache has no
        /// suitable object.
        /// </summary>
        public static BrxFloorLayerData createInstance()
        {
            BrxFloorLayerData floorLayerData = BrxCacheManager.getObject(DataType.kBbiFloorLayerData) as BrxFloorLayerData;
            if (floorLayerData == null)
                return null;
            return floorLayerData.createNew(NewDataType.kNewCompleteData) as BrxFloorLayerData;
        }

        /// <summary>
        /// After the base update, carries over from oldData each subarea whose field 10 is 5, the
        /// value addSubareaNumerical sets. Each such subarea's Id is raised by 100000, the same
        /// instance is added to this layer's array, its quantity id is marked existing, its name
        /// may be rewritten, and it is re-parented to this layer. Field values are recalculated at
        /// the end. The status returned is the last one assigned to result, not the
        /// recalculation's.
        /// </summary>
        public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
        {
            ResultStatus result;

            BrxFloorLayerData floorLayerData = oldData as BrxFloorLayerData;

            int nType = -1;

            String id = null;

            result = base.update(oldData, context);
            if (floorLayerData == null)
                return ResultStatus.kError;

            BrxQuantityDataArray arrSubareas = null;
            this.getFieldValue((int)EFields.kSubareas, ref arrSubareas);

            if (arrSubareas == null)
                return ResultStatus.kError;

            BrxQuantityDataArray arrOldSubareas = null;
            result = floorLayerData.getFieldValue((int)EFields.kSubareas, ref arrOldSubareas);

            if (arrOldSubareas == null)
                return ResultStatus.kError;

            int i = 0;

            int count = arrOldSubareas.size();

            int foundIndex = 0;

            if (0 < count)
            {
                do
                {
                    BrxFloorLayerSubareaData floorSubareaData = arrOldSubareas.getAt(i) as BrxFloorLayerSubareaData;
                    if (floorSubareaData != null)
                    {
                        result = floorSubareaData.getFieldValue(10, ref nType);
                        if (nType == 5)
                        {
                            // Raises the carried subarea's Id by 100000 before it joins this
                            // layer's array.
                            floorSubareaData.Id = floorSubareaData.Id + 100000;
                            arrSubareas.add(floorSubareaData);

                            BrxIntArray quantityIdArray = null;
                            floorSubareaData.getFieldValue(8, ref quantityIdArray);

                            // Only the first quantity id in field 8 is looked up and marked as
                            // existing.
                            if (quantityIdArray != null && quantityIdArray.Count > 0)
                            {
                                BrxBbiQuantityIdData quantityIdData = null;
                                BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(
                                    quantityIdArray[0],
                                    ref quantityIdData);

                                if(quantityIdData != null)
                                    quantityIdData.markAsExisting();
                            }

                            // The name is rewritten only when ModifiedFields holds no entry 225,
                            // searching from 0.
                            if (!floorSubareaData.ModifiedFields.find(225, 0, ref foundIndex))
                            {
                                floorSubareaData.getFieldValue(1, ref id);
                                // The first run of digits in the old name is kept and joined to
                                // the current localized user-area prefix. "<old prefix> 3" becomes
                                // "<user area> 3", and "A12b 4" keeps 12. A name without digits is
                                // left unchanged.
                                var match =
                                    System.Text.RegularExpressions.Regex.Match(id, "(\\d+)");

                                if (match.Success)
                                {
                                    id = BrxUiStringResources.getString(
                                            BrxUiStringResources.EStrings.kCalculationResults_UserArea)
                                        + " " + match.Groups[1].Value;

                                    floorSubareaData.setFieldValue(1, id);
                                }
                            }

                            floorSubareaData.ParentData = this;
                        }
                    }
                    ++i;
                }
                while (i < count);
            }

            process(ProcessType.kRecalculateFieldValues, null);
            return result;
        }

        /// <summary>
        /// The part name is chosen with original part first, then in place, then the composite
        /// layer name. With bIncludeFunction on a layer that is not in place, the result is
        /// "&lt;part&gt; &lt;index&gt;: &lt;function&gt;", where the function is PartConstruction
        /// for original parts and the material function text otherwise. In every other case it is
        /// "&lt;part&gt; &lt;index&gt;", such as "&lt;layer&gt; 3".
        /// </summary>
        public String getLayerName(Element elem, bool bIncludeFunction)
        {
            string pszName = null;
            string partName;
            if (this.mbIsFromOriginalPart)
            {
                BrxUiCmnStringResources.instance();
                partName = BrxUiCmnStringResources.getString(
                    BrxUiCmnStringResources.EStrings.kBbiCompositeMantleName);
            }
            else if (this.mbIsInPlace)
            {
                BrxUiCmnStringResources.instance();
                partName = BrxUiCmnStringResources.getString(
                    BrxUiCmnStringResources.EStrings.kPartInPlaceName);
            }
            else
            {
                BrxUiCmnStringResources.instance();
                partName = BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kBbiCompositeLayerName);
            }

            string retVal;

            if (bIncludeFunction && !this.mbIsInPlace)
            {
                if (this.mbIsFromOriginalPart)
                {
                    pszName = this.msPartConstruction;
                    if (pszName == null)
                        pszName = "";
                }
                else
                {
                    // pszName starts null; String.Format renders a null argument as empty, so the
                    // result then ends with ": ".
                    BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)this.mLayerFunction, ref pszName);
                }

                retVal = String.Format("{0} {1}: {2}", partName, this.mnLayerIndex, pszName);
            }
            else
            {
                retVal = String.Format("{0} {1}", partName, this.mnLayerIndex);
            }

            return retVal;
        }

        /// <summary>
        /// Tries "&lt;user area&gt; 1", "&lt;user area&gt; 2" and so on, returning the first name
        /// that no subarea holds in field 1. The comparison is the culture-sensitive,
        /// case-sensitive String.Compare. With names 1 and 3 taken, the result is "&lt;user
        /// area&gt; 2". An empty array returns "&lt;user area&gt; 1" at once.
        /// </summary>
        public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
        {
            BrxFloorLayerSubareaData hatchQuantityData;
            string str;
            string strUserAreaName = null;
            int nRetVal;
            string retVal = BrxUiStringResources.getString(
                                BrxUiStringResources.EStrings.kCalculationResults_UserArea);

            int i = 1;
            do
            {
                nRetVal = i;
                str = retVal + " " + i;
                int n = 0;
                int nSizeOfArray = quantityDataArray.size();
                if (0 >= nSizeOfArray)
                    break;
                do
                {
                    // Entries that are not BrxFloorLayerSubareaData are skipped. A match breaks
                    // out early with n below the size, which moves on to the next number.
                    hatchQuantityData = quantityDataArray.getAt(n) as BrxFloorLayerSubareaData;
                    if (hatchQuantityData != null)
                    {
                        strUserAreaName = null;
                        hatchQuantityData.getFieldValue(1, ref strUserAreaName);
                        if (String.Compare(str, strUserAreaName) == 0)
                            break;
                    }

                    ++n;
                }
                while (n < nSizeOfArray);

                // Running through the whole array without a match means the candidate is free and
                // becomes the result.
                if (n >= nSizeOfArray)
                    break;

                ++i;
            }
            while (nRetVal != i && i > 0);

            return str;
        }

        public int LayerIndex
        {
            get { return this.mnLayerIndex; }
            set { this.mnLayerIndex = value; }
        }

        public bool IsFromOriginalPart
        {
            get { return this.mbIsFromOriginalPart; }
            set { this.mbIsFromOriginalPart = value; }
        }

        public bool IsInPlace
        {
            get { return this.mbIsInPlace; }
            set { this.mbIsInPlace = value; }
        }

        public byte LayerFunction
        {
            get { return this.mLayerFunction; }
            set { this.mLayerFunction = value; }
        }

        public string PartConstruction
        {
            get { return this.msPartConstruction; }
            set { this.msPartConstruction = value; }
        }

        /// <summary>
        /// Exposes the instance owned and disposed by this layer. There is no setter, since
        /// copyFrom changes the element inside it instead.
        /// </summary>
        public BrxElementId OriginalPartElement
        {
            get { return this.mOriginalPartElement; }
        }

        /// <summary>
        /// Values 0 to 7 are the field indexes passed to getFieldValue and match the DataIndex
        /// values given in registerFields. kSize is 8, kStructure takes EFieldsDEU.kSize, which is
        /// 9, and kAreaPercentage continues from it as 10.
        /// </summary>
        public enum EFields
        {
            kNone = -1,
            kMaterial = 0,
            kSubareas = 1,
            kSurface = 2,
            kVolume = 3,
            kSideArea = 4,
            kCircumference = 5,
            kIgnore = 6,
            kQuantityType = 7,
            kSize = 8,
            kStructure = EFieldsDEU.kSize,
            kAreaPercentage
        }

        /// <summary>
        /// Continues the numbering after the common fields: kFirst equals EFields.kSize, 8, and
        /// kSize is 9.
        /// </summary>
        public enum EFieldsDEU
        {
            kFirst = 8,
            kSize = 9,
        }
    }
}
