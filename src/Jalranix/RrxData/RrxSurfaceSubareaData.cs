/*
 * Models one subarea of a room-surface face: its number, sign, the face that lists it, an optional
 * nested component face with subareas of its own, a hole-in-host flag and a transform. The
 * component face is owned by the subarea: copyFrom clones it, Dispose releases it, and highlight,
 * process and adjustQuantityParameters pass through to its subareas. addFacesAsComponentAreas
 * fills that component face from body-touch data, making one wall or slab subarea per touch item.
 * The flat property-grid methods add number and sign rows on top of the rows the base class
 * builds. Owner lookups go upward through mParentData to the surface and then to the room quantity
 * data.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxParameters;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxData
{
    /// <summary>
    /// Abstract base for the concrete subarea kinds; each subclass must implement groupWith.
    /// </summary>
    public abstract class RrxSurfaceSubareaData : RrxSurfaceBaseData, RrxIDataProperties
    {
        /// <summary>
        /// Starts at 1 in the constructor, appears as an integer row in the grid, and is copied
        /// only by a full copy (context -1).
        /// </summary>
        protected int mnNumber;
        /// <summary>
        /// Tri-state that starts as kNone. The dialog shows the positive sign only for kYes, so
        /// kNone and kNo are displayed the same way.
        /// </summary>
        protected YesNo mSignPositive;
        /// <summary>
        /// The face whose Subareas list holds this subarea. It is shared by reference and is never
        /// disposed here; owner lookups and getSubAreaSurfaceNameParameter go through it.
        /// </summary>
        protected RrxFaceData mParentData;
        /// <summary>
        /// Owned nested face whose subareas break this subarea down into components. Dispose
        /// releases it, copyFrom clones it, and addFacesAsComponentAreas and
        /// getParameterSurfaceDataId assign a new one.
        /// </summary>
        protected RrxFaceData mComponentData;
        protected YesNo mMakesHoleInHost;
        /// <summary>
        /// Deep-copied by copyFrom, so two subareas never share one Transform instance.
        /// </summary>
        protected Transform mEcsTransform;

        protected static RrxSurfaceSubareaData mActiveSubareaWithComponentData = null;
        protected static bool isComponentIgnored = false;

        public int Number
        {
            get
            {
                return this.mnNumber;
            }
            set
            {
                this.mnNumber = value;
            }
        }

        /// <summary>
        /// Reads and writes msDescription, the same field that update() takes over when the
        /// kDescription flag is set.
        /// </summary>
        public string Name
        {
            get
            {
                return this.msDescription;
            }
            set
            {
                this.msDescription = value;
            }
        }

        public YesNo SignPositive
        {
            get
            {
                return this.mSignPositive;
            }
            set
            {
                this.mSignPositive = value;
            }
        }

        public RrxFaceData ParentData
        {
            get
            {
                return this.mParentData;
            }
            set
            {
                this.mParentData = value;
            }
        }

        public RrxFaceData ComponentData
        {
            get
            {
                return this.mComponentData;
            }
            set
            {
                this.mComponentData = value;
            }
        }

        public YesNo MakesHoleInHost
        {
            get
            {
                return this.mMakesHoleInHost;
            }
            set
            {
                this.mMakesHoleInHost = value;
            }
        }

        public Transform EcsTransform
        {
            get
            {
                return this.mEcsTransform;
            }
            set
            {
                this.mEcsTransform = value;
            }
        }

        /// <summary>
        /// Subclass hook that decides whether another subarea may be grouped with this one; the
        /// bool is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool groupWith(RrxSurfaceSubareaData subareaData);

        /// <summary>
        /// Sets defaults inside a try block. If any assignment throws, flag stays false and the
        /// finally block calls base.Dispose(true), which releases base resources before the
        /// exception propagates.
        /// </summary>
        public RrxSurfaceSubareaData()
        {
            bool flag = false;
            try
            {
                this.mnNumber = 1;
                this.mSignPositive = YesNo.kNone;
                this.mParentData = null;
                this.mComponentData = null;
                this.mMakesHoleInHost = YesNo.kNone;
                // mTouchingProfile is dereferenced here, so the base constructor must already have
                // created it; this call turns off UniqueItems on that array.
                this.mTouchingProfile.UniqueItems = false;
                this.mEcsTransform = null;
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Disposes the component face and sets the field to null, so calling it a second time does
        /// nothing.
        /// </summary>
        private void releaseComponentData()
        {
            RrxFaceData rrxFaceData = this.mComponentData;
            if (rrxFaceData != null)
            {
                rrxFaceData.Dispose();
                this.mComponentData = null;
            }
        }

        /// <summary>
        /// On the disposing path the component face is released inside try, so base.Dispose still
        /// runs if the component's own Dispose throws. The finalizer path (disposing false) leaves
        /// the managed component object alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    this.releaseComponentData();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Returns silently unless obj is a subarea. Context -3 copies base data only; 4 also takes
        /// the sign when bit 1 of the modified flags is set; -1 performs a full copy of every
        /// field; any other context copies base data only.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            RrxSurfaceSubareaData source = obj as RrxSurfaceSubareaData;
            if (source == null)
                return;
            base.copyFrom(obj, context);
            if (context == -3)
                return;
            if (context == 4)
            {
                // Bit 1 of mModifiedMembers marks the sign as user-modified, so a context-4 copy
                // only overwrites a sign that carries that mark.
                if (this.mModifiedMembers.isSetFlag(1u))
                    this.mSignPositive = source.mSignPositive;
            }
            else if (context == -1)
            {
                this.mnNumber = source.mnNumber;
                this.mSignPositive = source.mSignPositive;
                // The parent is shared by reference. The component face is cloned, so each object
                // owns and disposes its own component data.
                this.mParentData = source.mParentData;
                RrxFaceData sourceComponentData = source.mComponentData;
                if (sourceComponentData != null)
                {
                    // createNew makes an empty face of the source's type, which is then filled
                    // with a full (-1) copy. If the result is not an RrxFaceData, mComponentData
                    // ends up null.
                    RrxFaceData componentCopy = sourceComponentData.createNew() as RrxFaceData;
                    if (componentCopy != null)
                        componentCopy.copyFrom(sourceComponentData, -1);
                    this.mComponentData = componentCopy;
                }
                else
                    this.mComponentData = null;
                this.mMakesHoleInHost = source.mMakesHoleInHost;
                Transform ecsTransform = source.mEcsTransform;
                // new Transform(...) makes an independent copy, so later changes to either
                // subarea's transform do not affect the other.
                if (ecsTransform != null)
                    this.mEcsTransform = new Transform(ecsTransform);
                else
                    this.mEcsTransform = null;
            }
        }

        /// <summary>
        /// Builds the common rows through the shorter base-level overload, passing propIndexIgnore
        /// and useTreView along, then appends the number row and the sign row. Only the status of
        /// the common rows is returned; the results of the two appended rows are not checked.
        /// </summary>
        public ResultStatus createProperties(RrxPropertyArray properties, int propIndexArea, int propIndexType, int propIndexDescription, int propIndexMaterials, int propIndexQuantityIds, int propIndexNumber, int propIndexSign, int propIndexCalculationVOB, int propIndexAttached, int propIndexIgnore, [MarshalAs(UnmanagedType.U1)] bool useTreView)
        {
            if (properties == null)
                return ResultStatus.kInvalidInput;
            ResultStatus status = this.createProperties(properties, propIndexArea, propIndexType, propIndexDescription, propIndexMaterials, propIndexQuantityIds, propIndexIgnore, useTreView);
            RrxPropertyInteger.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropNumber), properties, propIndexNumber, false);
            RrxPropertyUtil.createPropertyStringListSign(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign), properties, propIndexSign, true);
            return status;
        }

        /// <summary>
        /// Same as the full overload with useTreView set to false.
        /// </summary>
        public ResultStatus createProperties(RrxPropertyArray properties, int propIndexArea, int propIndexType, int propIndexDescription, int propIndexMaterials, int propIndexQuantityIds, int propIndexNumber, int propIndexSign, int propIndexCalculationVOB, int propIndexAttached, int propIndexIgnore)
        {
            return this.createProperties(properties, propIndexArea, propIndexType, propIndexDescription, propIndexMaterials, propIndexQuantityIds, propIndexNumber, propIndexSign, propIndexCalculationVOB, propIndexAttached, propIndexIgnore, false);
        }

        /// <summary>
        /// The array-of-arrays grid variants answer kNotFound at this level; subareas are filled
        /// through the flat RrxPropertyArray overloads.
        /// </summary>
        public override ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// The base fills the common rows first and its result is ignored. The number is then
        /// written through a temporary RrxPropertyParameters, which the finally block disposes even
        /// if a setter throws. Returns kOk once the rows are written.
        /// </summary>
        public ResultStatus setDataToDialog(RrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd)
        {
            RrxPropertyParameters parameters = null;
            if (properties == null)
                return ResultStatus.kInvalidInput;
            base.setDataToDialog(properties, bAdd);
            try
            {
                parameters = new RrxPropertyParameters();
                parameters.setIntValue(this.mnNumber, bAdd, true, false, null);
                RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropNumber), properties, parameters);
                // Passes true only for kYes. Whether the sign row is read-only comes from
                // getPropertyReadOnly for kSign.
                RrxPropertyUtil.setPropertyValueStringListSign(this.mSignPositive == YesNo.kYes, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurfaceSubarea_PropSign), properties, bAdd, this.getPropertyReadOnly(RrxSurfaceBaseData.EProperty.kSign, false, false), false);
            }
            finally
            {
                if (parameters != null)
                    parameters.Dispose();
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd)
        {
            return ResultStatus.kNotFound;
        }

        public override ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
        {
            return ResultStatus.kNotFound;
        }

        public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// obj must be an RrxSelectionData with a HighlightContext, otherwise kInvalidInput is
        /// returned. The method adds area geometry or element ids to that selector, recurses into
        /// the component subareas with the same obj, and finally collects elements to isolate when
        /// the selector asks for isolation.
        /// </summary>
        public override ResultStatus highlight(object obj)
        {
            CurveArray newCurveArr = new CurveArray();
            RrxSelectionData curveArraySelector = null;
            RrxHighlightContext highlightContext;
            try
            {
                curveArraySelector = obj as RrxSelectionData;
                if (curveArraySelector == null)
                    return ResultStatus.kInvalidInput;
                highlightContext = curveArraySelector.HighlightContext;
                if (highlightContext == null)
                    return ResultStatus.kInvalidInput;
                // Outside a counting pass, a room selection that meets a subarea already flagged
                // AlreadyHighlighted clears the flag and returns kOk. That call adds no geometry
                // and does no isolation, so the subarea is skipped once and is drawn again on the
                // next call.
                if (!highlightContext.CountFacesForHighlightEnabled && curveArraySelector.IsRoom && this.AlreadyHighlighted)
                {
                    this.AlreadyHighlighted = false;
                    return ResultStatus.kOk;
                }
                if (highlightContext.HighlightElements)
                {
                    if (highlightContext.HighlightMethod == HighlightMethod.kArea)
                    {
                        // The touching profile takes precedence. The curve-element fallback runs
                        // only when no profile exists and the element is a room boundary or a
                        // CurveElement subclass.
                        if (this.mTouchingProfile != null)
                            RrxBodyTouchData.generateHashLines(this.mTouchingProfile, curveArraySelector);
                        else if (RrxUtil.isRoomBoundary(this.Element) || this.Element.GetType().IsSubclassOf(typeof(CurveElement)))
                        {
                            // A counting pass only adds 1 to TotalCountOfFacesForHighlight for
                            // each subarea that reaches this point; it collects no curves.
                            if (highlightContext.CountFacesForHighlightEnabled)
                            {
                                int totalCountOfFacesForHighlight = highlightContext.TotalCountOfFacesForHighlight;
                                highlightContext.TotalCountOfFacesForHighlight = totalCountOfFacesForHighlight + 1;
                            }
                            else
                            {
                                foreach (Element element in this.Elements)
                                {
                                    if (element != null)
                                    {
                                        CurveElement curveElement = element as CurveElement;
                                        if (curveElement != null)
                                        {
                                            CurveArray curveArray = new CurveArray();
                                            curveArray.Append(curveElement.GeometryCurve);
                                            // In line mode the curve goes straight to the
                                            // selector. Otherwise it is wrapped as a single-loop
                                            // boundary on the element's sketch-plane plane, and a
                                            // curve element with no sketch plane contributes
                                            // nothing.
                                            if (highlightContext.HighlightMode == HighlightMode.kLines)
                                            {
                                                curveArraySelector.addCurves(curveArray);
                                            }
                                            else
                                            {
                                                Plane plane = null;
                                                if (curveElement.SketchPlane != null)
                                                    plane = curveElement.SketchPlane.GetPlane();
                                                if (plane != null)
                                                {
                                                    CurveArrArray boundaries = new CurveArrArray();
                                                    boundaries.Append(curveArray);
                                                    HighLightCurves item = new HighLightCurves();
                                                    item.cArrArray = boundaries;
                                                    item.isRoom = curveArraySelector.IsRoom;
                                                    highlightContext.addCurves(plane, item);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (highlightContext.HighlightMethod == HighlightMethod.kElement)
                    {
                        // Element mode records ids instead of geometry: the main Element when
                        // present, plus the whole Elements collection.
                        if (this.Element != null)
                            curveArraySelector.ElementIds.add(this.Element);
                        curveArraySelector.ElementIds.add(this.Elements);
                    }
                    RrxSurfaceSubareaData surfaceSubareaData;
                    // Component subareas receive the same obj, so their curves, ids or counts
                    // accumulate in the same selector and context. In a counting pass each of them
                    // adds another 1.
                    if (mComponentData != null && mComponentData.Subareas != null && this.mComponentData.Subareas.size() > 0)
                    {
                        int index = 0;
                        for (int size = this.mComponentData.Subareas.size(); index < size; ++index)
                        {
                            surfaceSubareaData = this.mComponentData.Subareas.getAt(index) as RrxSurfaceSubareaData;
                            if (surfaceSubareaData != null)
                                surfaceSubareaData.highlight(obj);
                        }
                    }
                }
                // The isolation step runs even when HighlightElements is false; it is skipped only
                // when the selector does not request isolation.
                if (!curveArraySelector.isIsolateActiveOnSelection())
                    return ResultStatus.kOk;
                // Related elements of every non-null entry in Elements are gathered into a
                // temporary id array. The manager then maps them into ElementToIsolateIds, and the
                // finally block disposes the array.
                RrxElementIdArray ecElementIds = new RrxElementIdArray();
                try
                {
                    foreach (Element elem in this.Elements)
                    {
                        if (elem != null)
                        {
                            RrxUtil.getRelatedElements(elem, true, true, ecElementIds);
                        }
                    }
                    RrxRoomQuantityCalculationManager.instance().getElementsForIsolate(ecElementIds, highlightContext.ElementToIsolateIds);
                }
                finally
                {
                    if (ecElementIds != null)
                        ecElementIds.Dispose();
                }
                return ResultStatus.kOk;
            }
            finally
            {
                if (newCurveArr != null)
                    newCurveArr.Dispose();
            }
        }

        /// <summary>
        /// kUpdate and kUpdateHeightReduction run the base step and then forward to the component
        /// subareas. kIsValid succeeds and also forwards. kInvalid returns kNotFound at once.
        /// kListNameAndID runs the base only, and any other type yields kNotFound.
        /// </summary>
        public override ResultStatus process(ProcessType processType, object data)
        {
            ResultStatus resultStatus = ResultStatus.kNotFound;
            bool flag = false;
            switch (processType)
            {
                case ProcessType.kUpdate:
                case ProcessType.kUpdateHeightReduction:
                    resultStatus = base.process(processType, data);
                    flag = true;
                    break;
                case ProcessType.kIsValid:
                    resultStatus = ResultStatus.kOk;
                    flag = true;
                    break;
                case ProcessType.kInvalid:
                    return ResultStatus.kNotFound;
                case ProcessType.kListNameAndID:
                    resultStatus = base.process(processType, data);
                    break;
            }
            // When the call is forwarded, the component subareas' status replaces this subarea's
            // own. For example, a base kOk followed by a failing component update returns the
            // failure.
            if (flag)
            {
                RrxFaceData componentData = this.mComponentData;
                if (componentData != null)
                    resultStatus = componentData.Subareas.process(processType, data);
            }
            return resultStatus;
        }

        /// <summary>
        /// location and direction must be non-null on input even though both are overwritten. A
        /// bound curve is evaluated at normalized parameter 0.5, the middle of its parameter range.
        /// An unbound curve is evaluated at raw parameter 0.
        /// </summary>
        public static ResultStatus getTagLocation(Curve curve, ref XYZ location, ref XYZ direction)
        {
            if (curve == null)
                return ResultStatus.kInvalidInput;
            if (location == null)
                return ResultStatus.kInvalidInput;
            if (direction == null)
                return ResultStatus.kInvalidInput;
            Transform transform;
            if (curve.IsBound)
            {
                location = curve.Evaluate(0.5, true);
                transform = curve.ComputeDerivatives(0.5, true);
            }
            else
            {
                location = curve.Evaluate(0.0, false);
                transform = curve.ComputeDerivatives(0.0, false);
            }
            if (transform == null)
                return ResultStatus.kInvalidInput;
            // BasisX of ComputeDerivatives is the first derivative, the tangent at that point. The
            // tag direction is the unit vector perpendicular to it.
            direction = RrxUtil.perpendicular(transform.BasisX).Normalize();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Point-located elements use their point with BasisX as direction, and curve-located
        /// elements use the curve's midpoint through the static overload; both return kOk.
        /// Otherwise the centre of the bounding box in a temporary 3D view sets location, but the
        /// method still ends at kNotFound and direction keeps its input. An element with no
        /// Location leaves both outputs untouched.
        /// </summary>
        public override ResultStatus getTagLocation(ref XYZ location, ref XYZ direction)
        {
            Element element = this.Element;
            if (element != null && element.Location != null)
            {
                Level ownerLevel = null;
                RrxUtil.getLevel(element, ref ownerLevel);
                LocationPoint locationPoint = element.Location as LocationPoint;
                if (locationPoint != null)
                {
                    location = locationPoint.Point;
                    direction = XYZ.BasisX;
                    // Only an element whose exact type is FamilyInstance is dropped to its level.
                    // For example, a point at Z 3.5 on a level with ProjectElevation 0 gets an
                    // offset of (0, 0, -3.5) and lands at Z 0. Its direction becomes
                    // FacingOrientation.
                    if (element.GetType() == typeof(FamilyInstance))
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (ownerLevel != null)
                        {
                            XYZ xyz = new XYZ(0.0, 0.0, ownerLevel.ProjectElevation - location.Z);
                            location = location.Add(xyz);
                        }
                        if (familyInstance.FacingOrientation != null)
                            direction = familyInstance.FacingOrientation;
                    }
                    return ResultStatus.kOk;
                }
                LocationCurve locationCurve = element.Location as LocationCurve;
                if (locationCurve != null)
                {
                    RrxSurfaceSubareaData.getTagLocation(locationCurve.Curve, ref location, ref direction);
                    if (element.GetType() == typeof(FamilyInstance) && ownerLevel != null)
                    {
                        XYZ xyz = new XYZ(0.0, 0.0, ownerLevel.ProjectElevation - location.Z);
                        location = location.Add(xyz);
                    }
                    return ResultStatus.kOk;
                }
                Autodesk.Revit.DB.View view3D = null;
                RrxViewsManager.instance().getTemporary3DView(ref view3D);
                if (view3D == null)
                    return ResultStatus.kInvalidInput;
                BoundingBoxXYZ boundingBoxXyz = element.get_BoundingBox(view3D);
                if (boundingBoxXyz != null)
                {
                    // X and Y are taken from the box centre and Z from Min.Z, so the location sits
                    // at the bottom of the box.
                    XYZ xyz = (boundingBoxXyz.Min + boundingBoxXyz.Max) / 2.0;
                    location = new XYZ(xyz.X, xyz.Y, boundingBoxXyz.Min.Z);
                }
            }
            return ResultStatus.kNotFound;
        }

        public ResultStatus computeAreaFromComponentData(RrxUiPropertyGridView grid)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Scans arr from the last item to the first for a subarea whose component face holds this
        /// subarea's mnID, and returns kFound with ownerSubareaData set to it. On kNotFound the ref
        /// holds the cast of arr's first item, which may be non-null, so callers must check the
        /// status. An empty arr leaves the ref unchanged.
        /// </summary>
        public ResultStatus getOwnerSurfaceSubareaData(RrxArray arr, ref RrxSurfaceSubareaData ownerSubareaData)
        {
            if (arr == null)
                return ResultStatus.kInvalidInput;
            for (int index = arr.size() - 1; index >= 0; --index)
            {
                ownerSubareaData = arr.getAt(index) as RrxSurfaceSubareaData;
                if (ownerSubareaData != null && ownerSubareaData.ComponentData != null && ownerSubareaData.ComponentData.Subareas.get(this.mnID) != null)
                    return ResultStatus.kFound;
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// Takes over the fields the other subarea marks as modified (description, sign, ignore),
        /// then its modified flags and its materials override.
        /// </summary>
        public virtual ResultStatus update(RrxSurfaceSubareaData surfaceSubareaData, RrxMap surfaceMap)
        {
            // A null source returns kFail and changes nothing.
            if (surfaceSubareaData == null)
                return ResultStatus.kFail;
            if (surfaceSubareaData[RoomSurfaceModifiedFields.kDescription])
                msDescription = surfaceSubareaData.msDescription;
            if (surfaceSubareaData[RoomSurfaceModifiedFields.kSign])
                mSignPositive = surfaceSubareaData.mSignPositive;
            if (surfaceSubareaData[RoomSurfaceModifiedFields.kIgnore])
                mbIgnore = surfaceSubareaData.mbIgnore;
            // The flag checks above read the source's flags, not this subarea's. The source's
            // whole flag set is then copied in, replacing the previous flags.
            mModifiedMembers.op_Assign(surfaceSubareaData.mModifiedMembers);
            mbHasMaterialsDataOverride = surfaceSubareaData.mbHasMaterialsDataOverride;
            // Materials are copied only when the source has an override. Without one, the flag
            // becomes false but the existing materials data stays as it is.
            if (mbHasMaterialsDataOverride)
                mMaterialsData.copyFrom(surfaceSubareaData.mMaterialsData);
            return ResultStatus.kOk;
        }

        public override ResultStatus validateData()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Adjusts the base quantities and then the component face. Both results are ignored, so
        /// the method returns kOk whenever it completes.
        /// </summary>
        public override ResultStatus adjustQuantityParameters()
        {
            base.adjustQuantityParameters();
            if (mComponentData != null)
                mComponentData.adjustQuantityParameters();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The materials row is disabled when the subarea is a component area (automatic or by
        /// object) and its component face has at least one subarea. Every other property is always
        /// enabled.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool getPropertyEnabled(RrxSurfaceBaseData.EProperty prop)
        {
            if (prop == RrxSurfaceBaseData.EProperty.kMaterials)
            {
                if ((this.Type == SurfaceType.kComponentAreaAutomatic || this.mType == SurfaceType.kComponentAreaByObject) && this.ComponentData != null && this.ComponentData.Subareas != null && this.ComponentData.Subareas.size() != 0)
                    return false;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Follows the chain subarea → parent face → surface → room quantity data, returning null
        /// as soon as any link is missing.
        /// </summary>
        public override RrxRoomQuantityData getOwnerRoomQuantityData()
        {
            RrxSurfaceData rrxSurfaceData = this.mParentData != null ? this.mParentData.ParentData : null;
            return rrxSurfaceData != null ? rrxSurfaceData.ParentData : null;
        }

        public override RrxSurfaceData getOwnerSurfaceData()
        {
            return this.mParentData != null ? this.mParentData.ParentData : null;
        }

        /// <summary>
        /// Requires a non-null element, touch array and default face, plus a parent face that has
        /// an automatic main subarea. It replaces mComponentData with an empty face of the default
        /// face's type, clears mQuantityIds, and adds one subarea per usable touch item. itemCount
        /// is increased, never reset, and the status of the last step is returned.
        /// </summary>
        public ResultStatus addFacesAsComponentAreas(Element element, RrxArray bodyTouchDataArray, SurfaceType surfaceType, RrxFaceData defaultFaceData, [MarshalAs(UnmanagedType.U1)] bool bSetQuantityIds, ref int itemCount)
        {
            ResultStatus status = ResultStatus.kOk;
            RrxWallSurfaceSubareaData wallSubareaData = null;
            RrxFloorSlabSurfaceSubareaData slabSubareaData = null;
            RrxCurveVectorBox curveVectorBox = new RrxCurveVectorBox();
            try
            {
                double depth = 0.0;
                double width = 0.0;
                double perimeter = 0.0;
                Room room = null;
                if (element == null || bodyTouchDataArray == null || defaultFaceData == null)
                    return ResultStatus.kInvalidInput;
                RoomSurfaceType roomSurfaceType = defaultFaceData.getRoomSurfaceType();
                this.mComponentData = defaultFaceData.createNew() as RrxFaceData;
                if (this.mComponentData == null)
                    return ResultStatus.kInvalidInput;
                RrxFaceData parentData = this.mParentData;
                if (parentData == null || parentData.getSubAreaAutomaticMain() == null)
                    return ResultStatus.kInvalidInput;
                RrxRoomQuantityData roomQuantityData = this.mParentData.getOwnerRoomQuantityData();
                if (roomQuantityData != null)
                    room = roomQuantityData.Room;
                this.mQuantityIds.Clear();
                // Wall or slab handling is chosen by the exact runtime type of defaultFaceData;
                // subclasses of those face types match neither check.
                bool isWall = defaultFaceData.GetType() == typeof(RrxWallFaceData);
                bool isSlab = defaultFaceData.GetType() == typeof(RrxSlabFaceData) || defaultFaceData.GetType() == typeof(RrxFloorFaceData);
                for (int index = 0; index < bodyTouchDataArray.size(); ++index)
                {
                    RrxBodyTouchData bodyTouchData = bodyTouchDataArray.getAt(index) as RrxBodyTouchData;
                    if (bodyTouchData == null)
                    {
                        // An item is either a single RrxBodyTouchData or an RrxFaceBodyTouchData
                        // that groups several bodies on one face. Items of any other type are
                        // skipped.
                        RrxFaceBodyTouchData faceBodyTouchData = bodyTouchDataArray.getAt(index) as RrxFaceBodyTouchData;
                        if (faceBodyTouchData == null)
                            continue;
                        RrxSurfaceSubareaData faceSubareaData;
                        double area = 0.0;
                        if (isWall)
                        {
                            RrxBoundingBoxXYZ boundingBox = new RrxBoundingBoxXYZ();
                            try
                            {
                                boundingBox.reset();
                                // Sums the profile areas of all bodies and takes the height from
                                // the combined bounding box's Z range. The length is derived as
                                // area / height, for example 12 / 3 = 4. A height of 1e-6 or less
                                // gives length 0 instead of a near-zero division.
                                for (int i = faceBodyTouchData.BodyTouchDataArray.size() - 1; i >= 0; --i)
                                {
                                    RrxBodyTouchData touchData = faceBodyTouchData.BodyTouchDataArray.getAt(i) as RrxBodyTouchData;
                                    if (touchData != null)
                                    {
                                        boundingBox.add(touchData);
                                        if (touchData.Profile != null)
                                            area += touchData.Profile.Area;
                                    }
                                }
                                double height = boundingBox.RangeZ.Distance;
                                double length = height > 1e-06 ? area / height : 0.0;
                                status = RrxWallFaceData.addSubarea(this.mComponentData.Subareas, this.mParentData, element, null, surfaceType, area, length, height, YesNo.kYes, null, false, ref wallSubareaData);
                            }
                            finally
                            {
                                boundingBox.Dispose();
                            }
                            if (status != ResultStatus.kOk || wallSubareaData == null)
                                continue;
                            faceSubareaData = wallSubareaData;
                        }
                        else if (isSlab)
                        {
                            // Width and depth stay 0 for a face item. The area is summed over the
                            // bodies, and the perimeter adds the approximate lengths of the edges
                            // in the face's first edge loop.
                            depth = 0.0;
                            width = 0.0;
                            perimeter = 0.0;
                            for (int i = faceBodyTouchData.BodyTouchDataArray.size() - 1; i >= 0; --i)
                            {
                                RrxBodyTouchData touchData = faceBodyTouchData.BodyTouchDataArray.getAt(i) as RrxBodyTouchData;
                                if (touchData != null && touchData.Profile != null)
                                    area += touchData.Profile.Area;
                            }
                            if (faceBodyTouchData.Face != null)
                            {
                                foreach (Edge edge in faceBodyTouchData.Face.EdgeLoops[0])
                                    perimeter += edge.ApproximateLength;
                            }
                            slabSubareaData = null;
                            status = RrxSlabFaceData.addSubarea(this.mComponentData.Subareas, this.mParentData, element, null, surfaceType, area, width, depth, perimeter, YesNo.kYes, null, null, null, false, ref slabSubareaData);
                            if (status != ResultStatus.kOk || slabSubareaData == null)
                                continue;
                            faceSubareaData = slabSubareaData;
                        }
                        else
                        {
                            // The first usable item of an unsupported face type ends the call.
                            // Subareas added for earlier items stay in mComponentData.
                            RrxUtil.dbgMessage("This method works for wall, slab, ceiling surface type only!");
                            return ResultStatus.kNotThatKindOfElement;
                        }
                        // Each new subarea computes its own quantity ids, and its first id is
                        // collected into this subarea's mQuantityIds. The setQuantityId status
                        // overwrites the running status.
                        if (bSetQuantityIds)
                        {
                            status = faceSubareaData.setQuantityId(element, room, roomSurfaceType, surfaceType, true, faceSubareaData.QuantityIds);
                            if (faceSubareaData.QuantityIds.Count > 0)
                                this.mQuantityIds.Add(faceSubareaData.QuantityIds[0]);
                        }
                        if (surfaceType == SurfaceType.kComponentAreaAutomatic)
                        {
                            // For automatic component areas, materials are read from the split
                            // face when one exists, and from the original face otherwise.
                            Face face = faceBodyTouchData.SplitFace != null ? faceBodyTouchData.SplitFace : faceBodyTouchData.Face;
                            faceSubareaData.setMaterials(face);
                        }
                        faceSubareaData.TouchingProfile = faceBodyTouchData.BodyTouchDataArray;
                        ++itemCount;
                    }
                    else
                    {
                        // A single body is wrapped in a one-item array to serve as its touching
                        // profile. A local box is set up at the plane point, with X along the
                        // plane direction and Y as direction × normal. The body is then added, so
                        // RangeX and RangeZ of that box give the wall's length and height.
                        RrxArray touchingProfile = new RrxArray(false, false, -1);
                        touchingProfile.add(bodyTouchData);
                        curveVectorBox.reset();
                        curveVectorBox.init(bodyTouchData.PlanePoint, bodyTouchData.PlaneDirection, bodyTouchData.PlaneDirection.CrossProduct(bodyTouchData.Plane.Normal));
                        status = curveVectorBox.add(bodyTouchData);
                        // Bodies without a profile are skipped after the box has been built. The
                        // status from curveVectorBox.add is overwritten by later steps.
                        if (bodyTouchData.Profile == null)
                            continue;
                        double area = bodyTouchData.Profile.Area;
                        RrxSurfaceSubareaData bodySubareaData;
                        if (isWall)
                        {
                            double length = curveVectorBox.RangeX.Distance;
                            double height = curveVectorBox.RangeZ.Distance;
                            status = RrxWallFaceData.addSubarea(this.mComponentData.Subareas, this.mParentData, element, null, surfaceType, area, length, height, YesNo.kYes, null, false, ref wallSubareaData);
                            if (status != ResultStatus.kOk || wallSubareaData == null)
                                continue;
                            bodySubareaData = wallSubareaData;
                        }
                        else if (isSlab)
                        {
                            // A FamilyInstance supplies its hand orientation; any other element
                            // uses the profile's own orientation. Depth, width and perimeter are
                            // then measured from the profile along that direction.
                            FamilyInstance familyInstance = element as FamilyInstance;
                            XYZ orientation = familyInstance != null ? familyInstance.HandOrientation : bodyTouchData.Profile.getOrientation();
                            bodyTouchData.Profile.getDepthWidthDiameter(orientation, ref depth, ref width, ref perimeter);
                            slabSubareaData = null;
                            status = RrxSlabFaceData.addSubarea(this.mComponentData.Subareas, this.mParentData, element, null, surfaceType, area, width, depth, perimeter, YesNo.kYes, null, null, null, false, ref slabSubareaData);
                            if (status != ResultStatus.kOk || slabSubareaData == null)
                                continue;
                            bodySubareaData = slabSubareaData;
                        }
                        else
                        {
                            RrxUtil.dbgMessage("This method works for wall, slab, ceiling surface type only!");
                            return ResultStatus.kNotThatKindOfElement;
                        }
                        if (bSetQuantityIds)
                        {
                            status = bodySubareaData.setQuantityId(element, room, roomSurfaceType, surfaceType, true, bodySubareaData.QuantityIds);
                            if (bodySubareaData.QuantityIds.Count > 0)
                                this.mQuantityIds.Add(bodySubareaData.QuantityIds[0]);
                        }
                        // Automatic body subareas get their materials list emptied, whereas face
                        // items take their materials from the face.
                        if (bodySubareaData.mType == SurfaceType.kComponentAreaAutomatic)
                            bodySubareaData.mMaterialsData.Materials.clear();
                        bodySubareaData.TouchingProfile = touchingProfile;
                        ++itemCount;
                    }
                }
                return status;
            }
            finally
            {
                curveVectorBox.Dispose();
            }
        }

        /// <summary>
        /// Builds the category name followed by a 1-based ordinal. The ordinal counts the earlier
        /// subareas in the parent's list whose element has the same category id, stopping at this
        /// subarea's mnID. Returns null when the category name, element, category or parent is
        /// missing.
        /// </summary>
        public string getSubAreaSurfaceNameParameter()
        {
            string categoryName = this.getCategoryName();
            if (categoryName == null || this.Element == null || this.Element.Category == null)
                return null;
            RrxFaceData parentData = this.mParentData;
            if (parentData == null)
                return null;
            int index1 = 0;
            int num = 0;
            for (int size = parentData.Subareas.size(); index1 < size; ++index1)
            {
                RrxSurfaceSubareaData surfaceSubareaData = this.mParentData.Subareas.getAt(index1) as RrxSurfaceSubareaData;
                if (surfaceSubareaData != null)
                {
                    if (this.mnID == surfaceSubareaData.mnID)
                        break;
                    Element element = surfaceSubareaData.Element;
                    if (element != null && element.Category != null && this.Element.Category.Id.IntegerValue == element.Category.Id.IntegerValue)
                        ++num;
                }
            }
            // Example: parent subareas with categories Walls, Doors, Walls, where this is the
            // third, give num 1 and a result of category name plus "2". If this subarea is not
            // found in the list, every matching subarea is counted.
            return string.Format("{0}{1}", categoryName, (num + 1));
        }

        /// <summary>
        /// Requires a grid that implements RrxIUiContextMenu and a base-UI resource manager. The
        /// row-editing and delete-overrides items are enabled only while the edited calculation
        /// style reports Updated. The highlight, expand and collapse items use the overload without
        /// an enabled flag. The finished menu replaces the grid's context menu.
        /// </summary>
        protected ResultStatus createContextMenu(RrxPropertyArrayArray propertyArrayArray)
        {
          RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
          bool flag = true;
          if (propertyArrayArray == null || propertyArrayArray.DataGridView == null || resourceManager == null)
            return ResultStatus.kInvalidInput;
          RrxIUiContextMenu rrxIuiContextMenu = propertyArrayArray.DataGridView as RrxIUiContextMenu;
          if (rrxIuiContextMenu == null)
            return ResultStatus.kInvalidInput;
          ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
          bool canEditRoomQuantity;
          if (RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated)
            canEditRoomQuantity = flag;
          else
            canEditRoomQuantity = false;
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_AddRowSelectElements"), MenuItems.kAddSelection, canEditRoomQuantity, propertyArrayArray.getImageForIndex(13));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_AddRow"), MenuItems.kAdd, canEditRoomQuantity, propertyArrayArray.getImageForIndex(3));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_DeleteRow"), MenuItems.kDelete, canEditRoomQuantity, propertyArrayArray.getImageForIndex(4));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_Highlight"), MenuItems.kHighlight, propertyArrayArray.getImageForIndex(0));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_DeleteOverrides"), MenuItems.kDeleteOverrides, canEditRoomQuantity, propertyArrayArray.getImageForIndex(5));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_ExpandAll"), MenuItems.kExpandAll, propertyArrayArray.getImageForIndex(1));
          RrxUiMenuItem.addMenuItem(contextMenuStrip, rrxIuiContextMenu, resourceManager.getString("MenuItem_CollapseAll"), MenuItems.kCollapseAll, propertyArrayArray.getImageForIndex(2));
          propertyArrayArray.DataGridView.ContextMenuStrip = contextMenuStrip;
          return ResultStatus.kOk;
        }

        /// <summary>
        /// Labels are supplied for materials, description and area only; every other property
        /// returns null.
        /// </summary>
        protected override string getPropertyName(RrxSurfaceBaseData.EProperty prop)
        {
            if (prop == RrxSurfaceBaseData.EProperty.kMaterials)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropMaterials);
            if (prop == RrxSurfaceBaseData.EProperty.kDescription)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription);
            if (prop == RrxSurfaceBaseData.EProperty.kArea)
                return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropArea);
            return null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool getPropertyMultiEdit(RrxSurfaceBaseData.EProperty prop)
        {
            // Description is the only property that can be edited for several rows at once.
            return prop == RrxSurfaceBaseData.EProperty.kDescription;
        }

        protected override object getPropertyValue(RrxSurfaceBaseData.EProperty prop)
        {
            // Quantity ids are the only value supplied here, formatted as a string by
            // quantityIdsToString; every other property returns null.
            if (prop == RrxSurfaceBaseData.EProperty.kQuantityIds)
                return RrxSurfaceBaseData.quantityIdsToString(this.mQuantityIds);
            return null;
        }

        /// <summary>
        /// Reads one int from the buffer. A non-negative value creates a face that carries only
        /// that ID and, when bComponentData is set, stores it as the component face. A negative
        /// value, as written by addParameterSurfaceDataId when there is no component, leaves the
        /// field unchanged.
        /// </summary>
        protected ResultStatus getParameterSurfaceDataId(RrxParameterBufferData bufferData, [MarshalAs(UnmanagedType.U1)] bool bComponentData)
        {
            if (bufferData == null)
                return ResultStatus.kInvalidInput;
            int data = -1;
            ResultStatus parameter = bufferData.getParameter(ref data);
            if (parameter != ResultStatus.kOk) {
              return parameter;
            }
            if (data >= 0) {
              RrxFaceData rrxFaceData = new RrxFaceData();
              rrxFaceData.ID = data;
              if (bComponentData) {
                this.mComponentData = rrxFaceData;
              }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the component face's ID, or -1 when there is no component or bComponentData is
        /// false; getParameterSurfaceDataId reads that value back.
        /// </summary>
        protected ResultStatus addParameterSurfaceDataId(RrxParameterBufferData bufferData, [MarshalAs(UnmanagedType.U1)] bool bComponentData)
        {
            if (bufferData == null)
                return ResultStatus.kInvalidInput;
            int data = -1;
            if (bComponentData && this.mComponentData != null)
                data = this.mComponentData.ID;
            return bufferData.addParameter(data);
        }

        protected virtual ResultStatus exportToSchedule(Element exportToScheduleElement)
        {
            return ResultStatus.kNotImplementedYet;
        }
    }
}
