/*
 * Models one room-surface face as a list of subareas, such as the automatic main area, openings,
 * components and manual areas, and derives the face's area, materials, quantity ids and schedule
 * rows from that list. The owning room's quantity data is always reached through
 * mParentData.ParentData, so a face without a parent surface fails most owner-dependent
 * operations. update merges a previous copy of the face into the current one by pairing subareas
 * on elements and type. It then appends the manual subareas and recomputes the area from the
 * signed, counted subareas. groupSubareas folds negative subareas of the same family and type into
 * one entry, and setParameters writes the face onto the finish symbol of its first quantity id.
 */
namespace Jalranix.RrxData
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Drawing;
  using System.Windows.Forms;

  using Autodesk.Revit.DB;
  using Jalranix.RrxData.RrxProperties;
  using Jalranix.RrxDataManagers;
  using Jalranix.RrxEnums;
  using Jalranix.RrxUi;
  using Jalranix.RrxUtils;

  /// <summary>
  /// A face of a room surface that sits between its parent surface data and its subareas, and that
  /// answers the property grid, highlighting, persistency and quantity processing for that face.
  /// </summary>
  public class RrxFaceData
    : RrxSurfaceBaseData
    , RrxProperties.RrxIDataProperties
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    public RrxFaceData()
    {
      // Both containers are readonly and are created here, so they are never null for the object's
      // lifetime, and copyFrom fills them instead of replacing them.
      mSubareas = new RrxSurfaceSubareaDataArray();
      mAttachedDataArray = new RrxUtils.RrxArray();
    }

    #region Declarations
    /// <summary>
    /// The surface this face belongs to. Its ParentData is the owning room quantity data, so null
    /// here makes getOwnerRoomQuantityData return null and makes update, validateData, getMaterials
    /// and setQuantityId fail.
    /// </summary>
    protected RrxSurfaceData mParentData;
    /// <summary>
    /// Subareas of the face: the automatic main subarea (kSubAreaAutomaticAreaCalculation or
    /// kComponentAreaAutomatic) and any openings, components and manual areas; updateArea sums them
    /// into mdArea.
    /// </summary>
    protected readonly RrxSurfaceSubareaDataArray mSubareas;
    /// <summary>
    /// Other face data attached to this face; getOtherAttachedData picks one whose ID differs from
    /// a given face.
    /// </summary>
    protected readonly RrxUtils.RrxArray mAttachedDataArray;
    /// <summary>
    /// Revit geometry of the face; copyFrom copies this reference from the source rather than
    /// building new geometry.
    /// </summary>
    protected Autodesk.Revit.DB.Face mGeoFace;
    /// <summary>
    /// Index of the body the face came from; copied as is by copyFrom.
    /// </summary>
    protected int mnBodyIndex;
    #endregion

    #region Class Attributes
    public RrxSurfaceData ParentData
    {
      get { return mParentData; }
      set { mParentData = value; }
    }
    /// <summary>
    /// Returns the live container, so callers that add or remove rows change this face's area input
    /// directly.
    /// </summary>
    public RrxSurfaceSubareaDataArray Subareas
    {
      get { return mSubareas; }
    }
    public RrxUtils.RrxArray AttachedDataArray
    {
      get { return mAttachedDataArray; }
    }
    public Autodesk.Revit.DB.Face GeoFace
    {
      get { return mGeoFace; }
      set { mGeoFace = value; }
    }
    public int BodyIndex
    {
      get { return mnBodyIndex; }
      set { mnBodyIndex = value; }
    }
    #endregion

    #region Class Methods

    #region Public Persistency Methods
    /// <summary>
    /// RrxIPersistency: the export to the schedule, when the style exports this kind of surface
    /// (the face array hands it on). In the counting pass the face counts one item; then its
    /// quantity, room and host are written onto the finish symbol of its quantity id, a row of
    /// the room book's schedule.
    /// </summary>
    public override ResultStatus setParameters(RrxPersistencyContext context)
    {
      // The cast decides the path: anything that is not a surface context, or a context that is
      // not for the schedule, is handed to the base class unchanged.
      RrxSurfacePersistencyContext surfaceContext = context as RrxSurfacePersistencyContext;
      RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
      if (surfaceContext == null || context.Type != PersistencyType.kSchedule)
        return base.setParameters(context);
      // The style's export flags are tested as a bit mask with the room surface type as the bit; a
      // face whose subclass returns kInvalid is tested with that value. With no current style
      // nothing is written and kOk is still returned.
      if (style == null || !style.ExportToScheduleType.isSetFlag((uint)getRoomSurfaceType()))
        return ResultStatus.kOk;
      // Counting pass: nothing is written, only the item counter grows. Math.Max treats a negative
      // start as 0, so a counter of -1 becomes 1 and a counter of 4 becomes 5.
      if (surfaceContext.ExportToScheduleType == RrxSurfacePersistencyContext.EExportToScheduleType.kCountItems)
      {
        surfaceContext.ExportToScheduleItemNumber = Math.Max(surfaceContext.ExportToScheduleItemNumber, 0) + 1;
        return ResultStatus.kOk;
      }
      RrxQuantityIdData quantityId = null;
      Element symbol = null;
      // Only the first quantity id is used. If the face has none or the lookup fails, symbol stays
      // null and the face is skipped without an error.
      if (QuantityIds.Count > 0 && RrxQuantityIdManager.instance().getQuantityIdDataFromId(QuantityIds[0], ref quantityId) == ResultStatus.kOk)
        symbol = quantityId.Element;
      Autodesk.Revit.DB.Architecture.Room room = surfaceContext.RoomQuantityData == null ? null : surfaceContext.RoomQuantityData.Room;
      // Both the finish symbol and the room are needed, because every parameter below is written
      // onto the symbol and half of them describe the room.
      if (symbol == null || room == null)
        return ResultStatus.kOk;
      RrxScheduleParametersManager schedule = RrxScheduleParametersManager.instance();
      schedule.setParameter(symbol, Parameters.kRbiScheduleQuantityElementId, symbol.Id.IntegerValue);
      schedule.setParameter(symbol, Parameters.kRbiScheduleQuantityId, quantityId.Id);
      schedule.setParameter(symbol, Parameters.kRbiScheduleMainCategory, RrxUiConvertRmq.roomSurfaceTypeToString(getRoomSurfaceType()));
      schedule.setParameter(symbol, Parameters.kRbiScheduleRoomId, room.Id.IntegerValue);
      schedule.setParameter(symbol, Parameters.kRbiScheduleRoomNumber, room.Number);
      schedule.setParameter(symbol, Parameters.kRbiScheduleRoomName, room.Name);
      // A room without a level writes an empty string instead of failing on Level.Name.
      schedule.setParameter(symbol, Parameters.kRbiScheduleRoomLevel, room.Level == null ? string.Empty : room.Level.Name);
      // Host element id and name are written only when the face has a host element; otherwise
      // those parameters keep whatever the symbol already held.
      if (Element != null)
      {
        schedule.setParameter(symbol, Parameters.kRbiScheduleHostElementId, Element.Id.IntegerValue);
        schedule.setParameter(symbol, Parameters.kRbiScheduleHostElementName, Element.Name);
      }
      schedule.setParameter(symbol, Parameters.kRbiScheduleHostFaceId, ID);
      schedule.setParameter(symbol, Parameters.kRbiScheduleHostElementSurfaceName, Description);
      // Only the first material of the face is exported; a face with no materials leaves both
      // material parameters untouched.
      Material material = mMaterialsData.Materials.Size > 0 ? mMaterialsData.Materials.getElementAt(0) as Material : null;
      if (material != null)
      {
        schedule.setParameter(symbol, Parameters.kRbiScheduleMaterialFinishing, material.Name);
        schedule.setParameter(symbol, Parameters.kRbiScheduleMaterialId, material.Id);
      }
      // The height parameter exists only for wall faces; other face types skip it.
      RrxWallFaceData wallFace = this as RrxWallFaceData;
      if (wallFace != null)
        schedule.setParameter(symbol, Parameters.kRbiScheduleHeightDepth, wallFace.Height);
      // Net area is the face's Area, which updateArea computes as the signed sum over subareas
      // multiplied by each one's Number.
      schedule.setParameter(symbol, Parameters.kRbiScheduleSurfaceNet, Area);
      // The gross area is the face's before its openings and other negative subareas.
      double gross = 0.0;
      // Gross sums only the positive subareas and does not multiply by Number or look at Ignore.
      // Example: main area 20 plus a negative window of 2 gives gross 20, while net after
      // updateArea is 18.
      for (int i = 0; i < mSubareas.size(); i++)
      {
        RrxSurfaceSubareaData subarea = mSubareas.getAt(i) as RrxSurfaceSubareaData;
        if (subarea != null && subarea.SignPositive == YesNo.kYes)
          gross += subarea.Area;
      }
      schedule.setParameter(symbol, Parameters.kRbiScheduleSurfaceGross, gross);
      // makeStep2 runs once for each face actually written, so faces that were counted or skipped
      // do not call it.
      if (surfaceContext.ExportToScheduleAlgorithm != null)
        surfaceContext.ExportToScheduleAlgorithm.makeStep2();
      return ResultStatus.kOk;
    }
    #endregion

    #region Public Dialog Methods
    /// <summary>
    /// Builds the base property rows and then adds an edit button at propIndexSubareas that opens
    /// the subarea editor. The base call's status is returned, and the button is added even if that
    /// call failed.
    /// </summary>
    public ResultStatus createProperties(RrxProperties.RrxPropertyArray properties, 
                                         int propIndexArea, 
                                         int propIndexType, 
                                         int propIndexDescription, 
                                         int propIndexMaterials, 
                                         int propIndexQuantityIds, 
                                         int propIndexIgnore, 
                                         int propIndexSubareas, 
                                         bool useTreView)
    {
      if (properties == null)
      {
        return ResultStatus.kFail;
      }

      ResultStatus status = createProperties(properties, 
                                             propIndexArea, 
                                             propIndexType, 
                                             propIndexDescription, 
                                             propIndexMaterials, 
                                             propIndexQuantityIds, 
                                             propIndexIgnore, 
                                             useTreView);

      RrxProperties.RrxPropertyButton.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEdit),
                                                     properties, 
                                                     propIndexSubareas, 
                                                     RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEditText),
                                                     RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEditToolTip));
      return status;
    }
    /// <summary>
    /// The two-level property array is not supported for a single face; kNotSet lets callers tell
    /// this apart from a failure.
    /// </summary>
    public override ResultStatus createProperties(RrxProperties.RrxPropertyArrayArray properties)
    {
      return ResultStatus.kNotSet;
    }
    /// <summary>
    /// Fills the base property values, then configures the subareas edit button. The
    /// RrxPropertyParameters object is disposed on every exit path, including the early return for
    /// a null array.
    /// </summary>
    public ResultStatus setDataToDialog(RrxProperties.RrxPropertyArray properties, bool bAdd)
    {
      using (RrxProperties.RrxPropertyParameters propParams = new RrxProperties.RrxPropertyParameters())
      {
        if (properties == null)
        {
          return ResultStatus.kFail;
        }

        base.setDataToDialog(properties, bAdd);

        /*
           Subareas 
        */
        propParams.setValue(mSubareas, bAdd, getPropertyReadOnly(EProperty.kEdit, false, false), false, null);
        // With more than one subarea the button parameters get the kAdd flag set; with zero or one
        // subarea the flag is left as setValue set it.
        if (mSubareas.size() > 1)
        {
          propParams[PropertyParametersStatus.kAdd] = true;
        }
        RrxProperties.RrxPropertyButton.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropEdit), properties, propParams);
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Not supported for a single face; returns kNotSet, as the other two-level overloads do.
    /// </summary>
    public override ResultStatus setDataToDialog(RrxProperties.RrxPropertyArrayArray properties, bool bAdd)
    {
      return ResultStatus.kNotSet;
    }
    /// <summary>
    /// Reads the base values back from the grid, then looks again at the materials row so that an
    /// unchanged material text does not count as an override.
    /// </summary>
    public ResultStatus getDataFromDialog(RrxProperties.RrxPropertyArray properties)
    {
      string sMaterials = null;
      string sTmpString = null;

      if (properties == null)
      {
        return ResultStatus.kFail;
      }
      base.getDataFromDialog(properties);
      // The materials row is compared only when it is both enabled and editable; otherwise the
      // override flag keeps what the base read produced.
      if (getPropertyEnabled(EProperty.kMaterials) &&
          !getPropertyReadOnly(EProperty.kMaterials, false, false))
      {
        if (RrxProperties.RrxPropertyStringButton.getPropertyValue(ref sMaterials, getPropertyName(EProperty.kMaterials), properties) == ResultStatus.kOk)
        {
          if (sMaterials != null)
          {
            // The current materials are turned into the same name string the grid shows, so an
            // exact ordinal string match means the user left the materials as they were. In that
            // case the override flag is cleared and setMaterialsToSubAreas will treat the face as
            // not overriding.
            RrxMaterialsManager.instance().convertMaterialElementArrayToNames(mMaterialsData.Materials, ref sTmpString);
            if (String.Compare(sMaterials, sTmpString) == 0)
            {
              mbHasMaterialsDataOverride = false;
            }
          }
        }
      }
      return ResultStatus.kOk;
    }
    public override ResultStatus getDataFromDialog(RrxProperties.RrxPropertyArrayArray properties)
    {
      return ResultStatus.kNotSet;
    }
    #endregion

    #region public RrxSurfaceData implementation
    /// <summary>
    /// Property edits are not handled at face level; kNotSet tells the caller to deal with the
    /// change elsewhere.
    /// </summary>
    public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
    {
      return ResultStatus.kNotSet;
    }
    /// <summary>
    /// Adds this face to a highlight request. obj must be an RrxSelectionData with a highlight
    /// context, otherwise kFail.
    /// </summary>
    public override ResultStatus highlight(Object obj)
    {
      RrxSelectionData selectedData;
      RrxHighlightContext highlightContext;

      selectedData = obj as RrxSelectionData;
      if (selectedData == null)
      {
        return ResultStatus.kFail;
      }

      highlightContext = selectedData.HighlightContext;
      if (highlightContext == null)
      {
        return ResultStatus.kFail;
      }

      // When face counting is off and a room is being highlighted, a face already marked as
      // highlighted is skipped once and its flag is cleared. This keeps the same face from being
      // added twice in one room pass.
      if (!highlightContext.CountFacesForHighlightEnabled && 
          selectedData.IsRoom &&
          AlreadyHighlighted)
      {
        AlreadyHighlighted = false;
        return ResultStatus.kOk;
      }

      if (highlightContext.HighlightElements)
      {
        // A face with subareas delegates to its automatic main subarea and fails if there is none.
        // A face with no subareas adds its element ids only when the highlight method is by area.
        if (Subareas.size() > 0)
        {
          RrxSurfaceSubareaData subareaData = getSubAreaAutomaticMain();
          if (subareaData == null)
          {
            return ResultStatus.kFail;
          }
          subareaData.highlight(obj);
        }
        else
        {
          if (highlightContext.HighlightMethod == HighlightMethod.kArea)
          {
            selectedData.ElementIds.add(Elements);
          }
        }
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Routes a processing pass to the face and its subareas. For kUpdate and kSetSurfaceNextID the
    /// base class runs first and the returned status is the subareas'. For
    /// kAdjustQuantityParameters only the subareas run. Any other type does nothing and returns
    /// kNotSet.
    /// </summary>
    public override ResultStatus process(ProcessType processType, Object data)
    {
      ResultStatus status = ResultStatus.kNotSet;
      switch (processType)
      {
        case ProcessType.kUpdate:
        case ProcessType.kSetSurfaceNextID:
          base.process(processType, data);
          status = mSubareas.process(processType, data);
          break;
        case ProcessType.kAdjustQuantityParameters:
          status = mSubareas.process(processType, data);
          break;
      }
      return status;
    }

    /// <summary>
    /// Context -3 copies only the base data and accepts any object. Any other context copies face
    /// data only when obj is an RrxFaceData; otherwise nothing is copied.
    /// </summary>
    public override void copyFrom(Object    obj,
                                  int       context)
    {
      RrxFaceData data = obj as RrxFaceData;
      if (context == -3)
      {
        base.copyFrom(obj, 
                      -3);
      }
      else if (data != null)
      {
        base.copyFrom(obj, context);
        mParentData = data.mParentData;
        // The container's parent is set to this face before copying, so the copied subareas belong
        // to this face and not to the source face.
        mSubareas.ParentData = this;
        mSubareas.copyFrom(data.mSubareas, -1);

        mAttachedDataArray.copyFrom(data.mAttachedDataArray, -1);

        // Geometry and body index are taken over as references and values, so both faces then
        // point to the same Revit Face.
        mGeoFace = data.mGeoFace;
        mnBodyIndex = data.mnBodyIndex;

        // The material list is cleared first so that the source's materials replace, and do not
        // add to, this face's materials.
        mMaterialsData.Materials.Clear();
        mMaterialsData.Materials.add(data.mMaterialsData.Materials);
      }
    }
    /// <summary>
    /// Default for faces without a material kind; subclasses override it.
    /// </summary>
    public virtual Jalranix.RrxEnums.MaterialType getMaterialType()
    {
      return Jalranix.RrxEnums.MaterialType.kInvalid;
    }
    /// <summary>
    /// Default room surface type. kInvalid makes setParameters test the style flag with kInvalid,
    /// and makes setQuantityIdOnFaceAndMainSubarea check for an embedded curtain wall.
    /// </summary>
    public virtual RoomSurfaceType getRoomSurfaceType()
    {
      return RoomSurfaceType.kInvalid;
    }
    /// <summary>
    /// Places a tag on a curve. location and direction must be non-null on entry, otherwise kFail;
    /// both are then replaced. A bound curve is evaluated at its normalized midpoint 0.5. An
    /// unbound curve is evaluated at raw parameter 0.
    /// </summary>
    public static ResultStatus getTagLocation(Curve curve, ref Autodesk.Revit.DB.XYZ location, ref Autodesk.Revit.DB.XYZ direction)
    {
      Transform tmpTransform;

      if (curve == null)
      {
        return ResultStatus.kFail;
      }
      if (location == null)
      {
        return ResultStatus.kFail;
      }
      if (direction == null)
      {
        return ResultStatus.kFail;
      }
      if (curve.IsBound)
      {
        location = curve.Evaluate(0.5, true);
        tmpTransform = curve.ComputeDerivatives(0.5, true);
      }
      else
      {
        location = curve.Evaluate(0.0, false);
        tmpTransform = curve.ComputeDerivatives(0.0, false);
      }
      if (tmpTransform == null)
      {
        return ResultStatus.kFail;
      }

      // BasisX of the derivative transform is the curve's first derivative, the tangent, so the
      // tag direction is the normalized perpendicular to the curve at the tag point.
      direction = RrxUtil.perpendicular(tmpTransform.BasisX).Normalize();
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Finds a tag position from the host element's location. A point location gives that point and
    /// the X axis. A curve location uses the static overload and reports kOk whatever that overload
    /// returned.
    /// </summary>
    public override ResultStatus getTagLocation(ref Autodesk.Revit.DB.XYZ location, ref Autodesk.Revit.DB.XYZ direction)
    {
      Autodesk.Revit.DB.Element element;

      element = Element;
      if (element != null && element.Location != null)
      {
        Autodesk.Revit.DB.LocationPoint locationPoint = element.Location as Autodesk.Revit.DB.LocationPoint;
        if (locationPoint != null)
        {
          location = locationPoint.Point;
          direction = Autodesk.Revit.DB.XYZ.BasisX;
          return ResultStatus.kOk;
        }
        
        else
        {
          Autodesk.Revit.DB.LocationCurve locationCurve = element.Location as Autodesk.Revit.DB.LocationCurve;
          if (locationCurve != null)
          {
            getTagLocation(locationCurve.Curve, ref location, ref direction);
            return ResultStatus.kOk;
          }
          else
          {
            // Neither a point nor a curve: the position is the bounding box in a temporary 3D
            // view, centred in X and Y and at the bottom Z. This path, and a face without an
            // element or location, still return kNotSet, and direction is left unchanged.
            Autodesk.Revit.DB.View view = null;
            RrxViewsManager.instance().getTemporary3DView(ref view);
            if (view == null)
            {
              return ResultStatus.kFail;
            }

            BoundingBoxXYZ bbox = element.get_BoundingBox(view);
            if (bbox != null)
            {
              var centerXY = (bbox.Min + bbox.Max) / 2.0;
              location = new Autodesk.Revit.DB.XYZ(centerXY.X, centerXY.Y, bbox.Min.Z);
            }
          }
        }
      }
      return ResultStatus.kNotSet;
    }
    /// <summary>
    /// Equivalent to setQuantityId(true).
    /// </summary>
    public override ResultStatus setQuantityId()
    {
      return setQuantityId(true);
    }
    /// <summary>
    /// Sets the face's quantity ids from its element in the owning room. The host's quantity-id
    /// settings are not kept apart here, so bApplySettings changes nothing.
    /// </summary>
    public ResultStatus setQuantityId(bool bApplySettings)
    {
      // Both the host element and the owning room are required. The ids are written into
      // mQuantityIds, with the fifth argument fixed to false whatever bApplySettings is.
      RrxRoomQuantityData owner = getOwnerRoomQuantityData();
      if (Element == null || owner == null)
        return ResultStatus.kFail;
      return setQuantityId(Element, owner.Room, getRoomSurfaceType(), mType, false, mQuantityIds);
    }
    /// <summary>
    /// Sets the face's quantity ids and then appends them to the automatic main subarea, so both
    /// carry the same ids.
    /// </summary>
    public ResultStatus setQuantityIdOnFaceAndMainSubarea()
    {
      bool applyBIM360AndQuantityIDSettings = true;

      // The curtain-wall test runs only for faces whose type is kInvalid. Its result is passed as
      // bApplySettings, which setQuantityId does not act on.
      if (RoomSurfaceType.kInvalid == this.getRoomSurfaceType())
      {
        if (RrxUtil.isElementEmbededCurtainWall(this.Element) == true)
        {
          applyBIM360AndQuantityIDSettings = false;
        }
      }

      ResultStatus status = setQuantityId(applyBIM360AndQuantityIDSettings);

      RrxSurfaceSubareaData subareaData = getSubAreaAutomaticMain();
      if (subareaData != null)
      {
        // AddRange appends to the main subarea's existing ids instead of replacing them.
        subareaData.QuantityIds.AddRange(this.mQuantityIds);
      }

      return status;
    }

    /// <summary>
    /// Recomputes mdArea from the subareas as the sum of Area times Number times sign. Example:
    /// main 20 positive with Number 1, and a window of 1.5 negative with Number 2, gives 20 − 3 =
    /// 17. The returned status is the last status from the subareas.
    /// </summary>
    public ResultStatus updateArea(RrxFaceData referenceSurfaceData, bool updateAttachedData)
    {
      RrxIntIntId id = null;
      int row;
      ResultStatus status = ResultStatus.kOk;
      double area = 0;
      bool first = false;
      int count;
      int currentSign = 0;
      int originalSign = 0;
      int originalItemNumber = 0;

      mdArea = 0.0f;
      using (id = new RrxIntIntId(0, 0))
      {
        for (row = 0, count = mSubareas.size(); row < count; ++row)
        {
          RrxSurfaceSubareaData subareaData = mSubareas.getAt(row) as RrxSurfaceSubareaData;
          if (subareaData != null)
          {
            // Ignored subareas add nothing. An ignored component-by-object subarea that has
            // component subareas also has its Area set to 0.
            if (subareaData.Ignore)
            {
              if (subareaData.Type == SurfaceType.kComponentAreaByObject &&
                  subareaData.ComponentData != null &&
                  subareaData.ComponentData.Subareas.size() > 0)
              {
                subareaData.Area = 0;
              }
            }
            else
            {
              first = true;
              // Id1 is reset before each update so the value read back belongs to this subarea.
              // When the subarea reports 21 in Id1, it is updated but left out of the sum.
              id.Id1 = 0;
              status = subareaData.process(ProcessType.kUpdate, id);

              if (id.Id1 == 21)
              {
                first = false;
              }
              // A subarea with components first recomputes the component face's area recursively
              // and takes it as its own Area, even when it is then left out of the sum.
              if (subareaData.ComponentData != null)
              {
                status = subareaData.ComponentData.updateArea(null, false);
                subareaData.Area = subareaData.ComponentData.Area;
              }

              if (first == true)
              {
                // A subarea whose SignPositive is anything but kYes subtracts from the face.
                currentSign = 1;
                if (subareaData.SignPositive != YesNo.kYes)
                {
                  currentSign = -currentSign;
                }
                originalSign = currentSign;
                originalItemNumber = subareaData.Number;

                area = subareaData.Area * originalItemNumber * originalSign;
                mdArea += area;
              }
            }
          }
        }
      }
      return status;
    }
    /// <summary>
    /// Recomputes the area with no reference face; equivalent to updateArea(null, true).
    /// </summary>
    public ResultStatus updateArea()
    {
      return updateArea(null, true);
    }
    /// <summary>
    /// Merges subareas from arrayFrom (a previous state) into arrayTo (the current state). The
    /// first pass pairs each arrayTo entry with an arrayFrom entry that has the same elements and
    /// type, and calls update on it. The second pass brings the manual arrayFrom subareas over into
    /// arrayTo. Either array being null gives kFail.
    /// </summary>
    public ResultStatus update(RrxUtils.RrxArray arrayTo, RrxUtils.RrxArray arrayFrom, RrxUtils.RrxMap surfaceMap)
    {
      int toRow;
      int fromRow;
      int toRow2;
      int fromRow2;
      RrxSurfaceSubareaData subareaData1;
      RrxSurfaceSubareaData subareaData2 = null;
      RrxIntIntId id = null;
      int subSubRow, subSubCount;
      int count;
      RrxSurfaceSubareaData subSubAreaData;
      int nextId;
      ResultStatus status = ResultStatus.kOk;

      if (arrayTo == null)
      {
        return ResultStatus.kFail;
      }
      if (arrayFrom == null)
      {
        return ResultStatus.kFail;
      }

      for (toRow = arrayTo.size() - 1; toRow >= 0; --toRow)
      {
        subareaData1 = arrayTo.getAt(toRow) as RrxSurfaceSubareaData;
        if (subareaData1 == null)
        {
          continue;
        }
        for (fromRow = arrayFrom.size() - 1; fromRow >= 0; --fromRow)
        {
          subareaData2 = arrayFrom.getAt(fromRow) as RrxSurfaceSubareaData;
          if (subareaData2 == null)
          {
            continue;
          }
          // A candidate must cover the same elements and have the same type. Several rows can
          // share the same elements, so the surrounding rows are inspected to pair them by
          // position.
          if (subareaData1.Elements.CompareTo(subareaData2.Elements) == 0 &&
              subareaData2.Type == subareaData1.Type)
          {
            int fromFirstPos;
            int toFirstPos;
            int toRow1;
            int fromRow1;
            bool toFound;
            bool fromFound;
            RrxSurfaceSubareaData tmpSubareaData;

            toRow2 = 0;
            fromRow2 = 0;
            toFirstPos = 0;
            fromFirstPos = 0;
            fromFound = false;
            toFound = false;
            // Both scans run backwards. toFirstPos ends as the highest row with these elements and
            // toRow2 as the lowest; fromFirstPos and fromRow2 are found the same way in arrayFrom.
            for (toRow1 = arrayTo.size() - 1; toRow1 >= 0; --toRow1)
            {
              tmpSubareaData = arrayTo.getAt(toRow1) as RrxSurfaceSubareaData;
              if (tmpSubareaData == null)
              {
                continue;
              }
              if (subareaData1.Elements.CompareTo(tmpSubareaData.Elements) == 0)
              {
                if (toFound == true)
                {
                  toRow2 = toRow1;
                }
                else
                {
                  toRow2 = toRow1;
                  toFirstPos = toRow1;
                  toFound = true;
                }
              }
            }

            for (fromRow1 = arrayFrom.size() - 1; fromRow1 >= 0; --fromRow1)
            {
              tmpSubareaData = arrayFrom.getAt(fromRow1) as RrxSurfaceSubareaData;
              if (tmpSubareaData == null)
              {
                continue;
              }
              if (subareaData1.Elements.CompareTo(tmpSubareaData.Elements) == 0)
              {
                if (fromFound == true)
                {
                  fromRow2 = fromRow1;
                }
                else
                {
                  fromRow2 = fromRow1;
                  fromFirstPos = fromRow1;
                  fromFound = true;
                }
              }
            }
            // Only one arrayFrom row has these elements, so the candidate found is used as the
            // match.
            if (fromRow2 == fromFirstPos)
            {
              break;
            }
            // Runs of different length cannot be paired by position, so the candidate found is
            // used as the match.
            if (fromRow2 - fromFirstPos != toRow2 - toFirstPos)
            {
              break;
            }
            // Runs of equal length are paired by their offset from the highest row. Example:
            // arrayTo rows 3–4 and arrayFrom rows 5–6 give toFirstPos 4 and fromFirstPos 6, so
            // toRow 3 picks 6 − 4 + 3 = 5. If that entry's type differs, the search goes on.
            subareaData2 = arrayFrom.getAt(fromFirstPos - toFirstPos + toRow) as RrxSurfaceSubareaData;
            if (subareaData2 != null)
            {
              if (subareaData2.Type == subareaData1.Type)
              {
                break;
              }
            }
          }
        }
        // fromRow stays at or above zero only after a break, meaning a match; when the inner loop
        // runs out it ends at -1 and the entry is not updated.
        if (fromRow >= 0)
        {
          status = subareaData1.update(subareaData2, surfaceMap);
        }
      }
      // The owner is needed for NextSurfaceID. If it is missing, kFail comes back after the first
      // pass has already updated the paired entries.
      RrxRoomQuantityData ownerRoomQuantityData = getOwnerRoomQuantityData();
      if (ownerRoomQuantityData == null)
      {
        return ResultStatus.kFail;
      }

      using (id = new RrxIntIntId())
      {
        // When the current style reports IsTypeImportedAndNotUpdated, every manual subarea taken
        // over receives the owner's next surface id.
        bool setSubareaIdToNextSurfaceId = false;

        if (RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle != null)
        {
          setSubareaIdToNextSurfaceId = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle.IsTypeImportedAndNotUpdated;
        }

        // Automatic subareas are skipped here because the current list already has its own; only
        // manual areas are carried over.
        for (fromRow = 0, count = arrayFrom.size(); fromRow < count; ++fromRow)
        {
          subareaData1 = arrayFrom.getAt(fromRow) as RrxSurfaceSubareaData;
          if (subareaData1 == null ||
              subareaData1.IsAutomatic)
          {
            continue;
          }

          /*
            Get the manual entered IDs.
          */
          id.Id1 = -1;
          // With Id1 preset to -1, the update pass reports the highest manually entered id, and
          // NextSurfaceID is raised past it. Example: an id of 7 with NextSurfaceID 5 makes it 8;
          // with NextSurfaceID 9 it stays 9.
          subareaData1.process(ProcessType.kUpdate, id);

          /*
            Update next ID next to the last (i.e. max) manually entered ID.
              Note: Surfaces and manual entered Area.
          */
          nextId = id.Id1 + 1;
          if (ownerRoomQuantityData.NextSurfaceID < nextId)
          {
            ownerRoomQuantityData.NextSurfaceID = id.Id1 + 1;
          }

          if (setSubareaIdToNextSurfaceId)
          {
            subareaData1.ID = ownerRoomQuantityData.NextSurfaceID;
          }

          // Reparented before validation, since validateData needs to reach the owning room
          // through the parent chain.
          subareaData1.ParentData = this;
          status = subareaData1.validateData();
          // Only subareas that validate are taken over. Their quantity ids are refreshed for the
          // element count and room, and their components are reparented.
          if (status == ResultStatus.kOk)
          {
            RrxQuantityIdManager.instance().updateQidsForManualAreas(subareaData1.QuantityIds, subareaData1.Element, 
                                                                     subareaData1.Elements.Count, subareaData1.getOwnerRoomQuantityData().Room);

            /* If surface has components, set surface data to subareas. */
            if (subareaData1.ComponentData != null)
            {
              // The component face data is attached to this face's parent surface, while each
              // component subarea is attached to this face.
              subareaData1.ComponentData.ParentData = mParentData;
              for (subSubRow = 0, subSubCount = subareaData1.ComponentData.Subareas.size(); subSubRow < subSubCount; ++subSubRow)
              {
                subSubAreaData = subareaData1.ComponentData.Subareas.getAt(subSubRow) as RrxSurfaceSubareaData;
                if (subSubAreaData != null)
                {
                  subSubAreaData.ParentData = this;
                }
              }
            }

            subareaData1.process(ProcessType.kSetSurfaceNextID, surfaceMap);

            // A subarea whose kFirst modified flag is set keeps its name; others are renamed
            // against the entries already in arrayTo.
            if (subareaData1[RoomSurfaceModifiedFields.kFirst] == false)
            {
              subareaData1.formatName(arrayTo, -1);
            }
            status = arrayTo.add(subareaData1);
          }
        }
      }
      return status;
    }
    /// <summary>
    /// Brings a face up to date. With bUpdateArea false, the user edits are taken from surfaceData
    /// (which must be non-null), the subareas are merged if asked, and the area is recomputed only
    /// while a calculation update is running. With bUpdateArea true, surfaceData is not read and
    /// only the area is recomputed.
    /// </summary>
    public virtual ResultStatus update(RrxFaceData surfaceData, bool bUpdateArea, bool bUpdateSubareas, RrxUtils.RrxMap surfaceMap)
    {
      bool bTmpValue;
      ResultStatus status = ResultStatus.kOk;

      if (bUpdateArea == false)
      {
        if (surfaceData == null)
        {
          return ResultStatus.kFail;
        }

        // Description and Ignore are taken over only when surfaceData marks them as modified; the
        // modified-field flags themselves are then copied as a whole.
        if (surfaceData[RoomSurfaceModifiedFields.kFirst])
        {
          msDescription = surfaceData.msDescription;
        }
        if (surfaceData[RoomSurfaceModifiedFields.kIgnore])
        {
          mbIgnore = surfaceData.mbIgnore;
        }
        mModifiedMembers.op_Assign(surfaceData.mModifiedMembers);

        // The override flag is always taken from surfaceData, but its materials are copied only
        // when it overrides; otherwise this face keeps its current materials.
        bTmpValue = surfaceData.mbHasMaterialsDataOverride;
        mbHasMaterialsDataOverride = bTmpValue;
        if (bTmpValue == true)
        {
          mMaterialsData.copyFrom(surfaceData.mMaterialsData);
        }

        if (bUpdateSubareas)
        {
          status = update(mSubareas, surfaceData.mSubareas, surfaceMap);
        }

        if (RrxRoomQuantityCalculationManager.instance().UpdateInProgress)
        {
          updateArea();
        }
      }
      else
      {
        updateArea();
      }

      return status;
    }
    /// <summary>
    /// Checks that the face has an owning room. Only faces of type kComponentAreaAutomatic also
    /// validate their subareas, and then the returned status is the last subarea's.
    /// </summary>
    public override ResultStatus validateData()
    {
      int subSubRow, subSubCount;
      RrxSurfaceSubareaData subSubAreaData;
      ResultStatus status = ResultStatus.kOk;

      if (getOwnerRoomQuantityData() == null)
      {
        return ResultStatus.kFail;
      }
      if (mType == SurfaceType.kComponentAreaAutomatic)
      {
        // need to do the following in case we have areas that need to be calculated using the component method
        //
        for (subSubRow = 0, subSubCount = mSubareas.size(); subSubRow < subSubCount; ++subSubRow)
        {
          subSubAreaData = mSubareas.getAt(subSubRow) as RrxSurfaceSubareaData;
          if (subSubAreaData != null)
          {
            status = subSubAreaData.validateData();
          }
        }
      }
      return status;
    }
    /// <summary>
    /// Adjusts the face's own quantity parameters and then each subarea's; always returns kOk.
    /// </summary>
    public override ResultStatus adjustQuantityParameters()
    {
      int row;
      int count;
      RrxSurfaceSubareaData subareaData;

      base.adjustQuantityParameters();

      for (row = 0, count = mSubareas.size(); row < count; ++row)
      {
        subareaData = mSubareas.getAt(row) as RrxSurfaceSubareaData;
        if (subareaData != null)
        {
          subareaData.adjustQuantityParameters();
        }
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Needs a non-null output list and an owning room before the base class fills the materials.
    /// </summary>
    public override ResultStatus getMaterials(RrxElementIdArray materials)
    {
      RrxRoomQuantityData roomQuantityData = getOwnerRoomQuantityData();
      if (materials == null)
      {
        return ResultStatus.kFail;
      }
      if (roomQuantityData == null)
      {
        return ResultStatus.kFail;
      }
      return base.getMaterials(materials);
    }
    /// <summary>
    /// Pushes the face's materials down to its subareas. Always returns kOk.
    /// </summary>
    public ResultStatus setMaterialsToSubAreas()
    {
      RrxSurfaceSubareaData subareaData;
      RrxSurfaceSubareaData subareaData2;

      int row;
      int row2;
      for (row = 0; row < this.mSubareas.size(); ++row)
      {
        subareaData = mSubareas.getAt(row) as RrxSurfaceSubareaData;
        if (subareaData != null)
        {
          // For a subarea with components, the main subarea takes the face's materials even if it
          // overrides them. Its component subareas take them unless they override or are of the
          // hidden automatic type.
          if (subareaData.ComponentData != null && subareaData.ComponentData.Subareas.size() > 0)
          {
            if (subareaData.IsMainSubarea)
            {
              subareaData.MaterialsData.copyFrom(mMaterialsData);
            }
            for (row2 = 0; row2 < subareaData.ComponentData.Subareas.size(); ++row2)
            {
              subareaData2 = subareaData.ComponentData.Subareas.getAt(row2) as RrxSurfaceSubareaData;
              if (subareaData2 != null)
              {
                if (subareaData2.HasMaterialsDataOverride == false && subareaData2.Type != SurfaceType.kDoNotUse_ComponentAreaAutomaticHidden)
                {
                  subareaData2.MaterialsData.copyFrom(mMaterialsData);
                }
              }
            }
          }
          else
          {
            // A subarea without components takes the face's materials only when it has no override
            // of its own.
            if (subareaData.HasMaterialsDataOverride == false)
            {
              subareaData.MaterialsData.copyFrom(mMaterialsData);
            }
          }
        }
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The owning room is two levels up: face to surface to room quantity data.
    /// </summary>
    public override RrxRoomQuantityData getOwnerRoomQuantityData()
    {
      if (mParentData == null)
      {
        return null;
      }
      else
      {
        return mParentData.ParentData;
      }
    }
    public override RrxSurfaceData getOwnerSurfaceData()
    {
      return mParentData;
    }
    /// <summary>
    /// Builds a new context menu for the subarea grid and installs it on the grid, replacing the
    /// previous one. The grid must implement RrxIUiContextMenu, and the menu texts come from the
    /// resource manager for Modules.kNone.
    /// </summary>
    public ResultStatus createContextMenu(RrxProperties.RrxPropertyArrayArray propertyArrayArray)
    {
      ContextMenuStrip contextMenu;
      RrxIUiContextMenu ownerNode;
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kNone);

      bool enabled = true;
      if (propertyArrayArray == null)
      {
        return ResultStatus.kFail;
      }
      else if (propertyArrayArray.DataGridView == null)
      {
        return ResultStatus.kFail;
      }
      else if (resourceManager == null)
      {
        return ResultStatus.kFail;
      }

      ownerNode = propertyArrayArray.DataGridView as RrxIUiContextMenu;
      if (ownerNode == null)
      {
        return ResultStatus.kFail;
      }

      contextMenu = new ContextMenuStrip();
      if (contextMenu == null)
      {
        return ResultStatus.kFail;
      }

      // Add, delete and delete-overrides are enabled only when the edited calculation style is
      // Updated. Highlight, expand all and collapse all use the overload without an enabled
      // argument.
      enabled &= RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.Updated;

      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_AddRowSelectElements"), MenuItems.kAddSelection, 
                                enabled, propertyArrayArray.getImageForIndex(13));
      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_AddRowSelectFace"), MenuItems.kAddFaceSelection, 
                                enabled, propertyArrayArray.getImageForIndex(12));
      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_DeleteRow"), MenuItems.kDelete, 
                                enabled, propertyArrayArray.getImageForIndex(4));

      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_Highlight"), MenuItems.kHighlight, 
                                propertyArrayArray.getImageForIndex(0));
      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_DeleteOverrides"), MenuItems.kDeleteOverrides, 
                                enabled, propertyArrayArray.getImageForIndex(5));

      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_ExpandAll"), MenuItems.kExpandAll, 
                                propertyArrayArray.getImageForIndex(1));
      RrxUiMenuItem.addMenuItem(contextMenu, ownerNode, resourceManager.getString("MenuItem_CollapseAll"), MenuItems.kCollapseAll, 
                                propertyArrayArray.getImageForIndex(2));


      propertyArrayArray.DataGridView.ContextMenuStrip = contextMenu;

      return ResultStatus.kOk;
    }
    /// <summary>
    /// Rebuilds the names of the non-main subareas that have an element, passing each one's own row
    /// so that formatName knows its position. Always kOk.
    /// </summary>
    public ResultStatus renameSubareas()
    {
      int row;
      int count;
      RrxSurfaceSubareaData subareaData;

      for (row = 0, count = mSubareas.size(); row < count; ++row)
      {
        subareaData = mSubareas.getAt(row) as RrxSurfaceSubareaData;
        if (subareaData != null)
        {
          if (subareaData.IsMainSubarea == false && subareaData.Element != null)
          {
            subareaData.formatName(mSubareas, row);
          }
        }
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Picks the main subarea: the first kSubAreaAutomaticAreaCalculation entry, otherwise the
    /// first kComponentAreaAutomatic entry, otherwise null.
    /// </summary>
    public RrxSurfaceSubareaData getSubAreaAutomaticMain()
    {
      RrxSurfaceSubareaData returnSubAreaData;

      returnSubAreaData = RrxFaceData.getSubAreaByType(mSubareas, SurfaceType.kSubAreaAutomaticAreaCalculation);
      if (returnSubAreaData == null)
      {
        returnSubAreaData = RrxFaceData.getSubAreaByType(mSubareas, SurfaceType.kComponentAreaAutomatic);
      }
      return returnSubAreaData;
    }
    /// <summary>
    /// Linear search that returns the first entry of the given type; a null array or no match gives
    /// null.
    /// </summary>
    public static RrxSurfaceSubareaData getSubAreaByType(RrxUtils.RrxArray subareas, SurfaceType type)
    {
      int subareaRow;
      int subareaCount;
      RrxSurfaceSubareaData subareaData;

      if (subareas != null)
      {
        for (subareaRow = 0, subareaCount = subareas.size(); subareaRow < subareaCount; ++subareaRow)
        {
          subareaData = subareas.getAt(subareaRow) as RrxSurfaceSubareaData;
          if (subareaData != null && subareaData.Type == type)
          {
            return subareaData;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the first subarea of the given type whose Elements contain the element's integer id.
    /// element is dereferenced for each entry of that type.
    /// </summary>
    public static RrxSurfaceSubareaData getSubAreaByElementAndType(RrxUtils.RrxArray subareas, Autodesk.Revit.DB.Element element, SurfaceType type)
    {
      int subareaRow;
      int subareaCount;
      RrxSurfaceSubareaData subareaData;
      int column = 0;

      if (subareas != null)
      {
        for (subareaRow = 0, subareaCount = subareas.size(); subareaRow < subareaCount; ++subareaRow)
        {
          subareaData = subareas.getAt(subareaRow) as RrxSurfaceSubareaData;
          if (subareaData != null && subareaData.Type == type && subareaData.Elements.find(element.Id.IntegerValue, ref column))
          {
            return subareaData;
          }
        }
      }

      return null;
    }
    /// <summary>
    /// Looks for the subarea whose Elements contain the id. The ref argument is overwritten on
    /// every row, so after kNotFound it holds the last row's entry, and it is unchanged only when
    /// there are no subareas.
    /// </summary>
    public ResultStatus getSubareaDataByElement(int elemIntegerId, ref RrxSurfaceSubareaData subareaData)
    {
      RrxSurfaceSubareaData returnSubareaData;
      int surRow, surCount;

      int column = 0;

      for (surRow = 0, surCount = mSubareas.size(); surRow < surCount; ++surRow)
      {
        returnSubareaData = mSubareas.getAt(surRow) as RrxSurfaceSubareaData;
        subareaData = returnSubareaData;
        if (returnSubareaData != null)
        {
          if (returnSubareaData.Elements.find(elemIntegerId, ref column))
          {
            return ResultStatus.kFound;
          }
        }
      }
      return ResultStatus.kNotFound;
    }
    /// <summary>
    /// With at least two attached faces, returns the first whose ID differs from
    /// currentAttachedData's; otherwise, or when currentAttachedData is null, returns null.
    /// </summary>
    public RrxFaceData getOtherAttachedData(RrxFaceData currentAttachedData)
    {
      int attachedRow;
      int attachedCount;
      RrxFaceData returnAttachedData;

      if (currentAttachedData != null)
      {
        if (mAttachedDataArray.size() > 1)
        {
          for (attachedRow = 0, attachedCount = mAttachedDataArray.size(); attachedRow < attachedCount; ++attachedRow)
          {
            returnAttachedData = mAttachedDataArray.getAt(attachedRow) as RrxFaceData;
            if (returnAttachedData != null)
            {
              if (returnAttachedData.ID != currentAttachedData.ID)
                return returnAttachedData;
            }
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Merges negative subareas that have the same type, family name and type name into one entry,
    /// recursing into component subareas first. Main-type, positive and element-less subareas are
    /// kept as they are. After the pass, the entries not kept are disposed. The array is then
    /// refilled with the kept ones in their original order. Example: two separate windows of the
    /// same family and type, each with Number 1, become one entry with Number 2 that lists both
    /// elements.
    /// </summary>
    public ResultStatus groupSubareas(RrxUtils.RrxArray subareasArray)
    {
      int row, size;
      RrxUtils.RrxArray positiveSubareas = null;
      RrxUtils.RrxArray foundSubareas = null;
      RrxUtils.RrxArray foundSubareasAux = null;
      RrxSurfaceSubareaData subareaData;
      RrxSurfaceSubareaData subareaData2;
      Autodesk.Revit.DB.Element element;
      Autodesk.Revit.DB.Element element2;
      string familyName = null, typeName = string.Empty;
      string tmpFamilyName = null, tmpTypeName = string.Empty;
      RrxUtils.RrxBodyTouchData bodyTouchData;
      int surfaceRow;
      int surfaceCount;
      int hiddenBodyTouchDataRow;


      // The three working lists are disposed when grouping ends; subareasArray remains the only
      // owner of the kept entries.
      using (positiveSubareas = new RrxArray())
      {
        using (foundSubareasAux = new RrxArray())
        {
          using (foundSubareas = new RrxArray())
          {
            surfaceCount = subareasArray.size();
            for (surfaceRow = 0; surfaceRow < surfaceCount; ++surfaceRow)
            {
              subareaData = subareasArray.getAt(surfaceRow) as RrxSurfaceSubareaData;
              if (subareaData == null)
              {
                continue;
              }

              /* Do not look at the main surface */
              if (subareaData.Type == SurfaceType.kComponentAreaAutomatic ||
                  subareaData.Type == SurfaceType.kSubAreaAutomaticAreaCalculation ||
                  subareaData.Type == SurfaceType.kDoNotUse_ComponentAreaAutomaticShared ||
                  subareaData.Type == SurfaceType.kSurfaceAreaAutomatic)
              {
                positiveSubareas.add(subareaData);
                continue;
              }

              if (subareaData.ComponentData != null)
              {
                if (subareaData.ComponentData.Subareas != null)
                {
                  groupSubareas(subareaData.ComponentData.Subareas);
                }
              }
              if (subareaData.SignPositive == YesNo.kYes)
              {
                positiveSubareas.add(subareaData);
                continue;
              }

              // The family name and the type name (through the element's type id in the current
              // document) form the grouping key; an empty family name never groups.
              familyName = null;
              typeName = string.Empty;
              RrxUiUtil.getElementFamilyName(subareaData.Element, ref familyName);
              element = null;
              if (subareaData.Element == null)
              {
                positiveSubareas.add(subareaData);
                continue;
              }
              if (subareaData.Element.GetTypeId() != null)
              {
                element = RrxContext.currentContext().document().GetElement(subareaData.Element.GetTypeId());
              }
              if (element != null)
              {
                typeName = element.Name;
              }
              // An entry already absorbed into another one is neither grouped nor kept. It is
              // disposed below unless it is already in the kept list. An entry with a user-set
              // name is kept without being grouped.
              if (foundSubareas.find(surfaceRow) == false &&
                  subareaData[RoomSurfaceModifiedFields.kFirst] == false)
              {
                // Every other row is a candidate unless it has already been absorbed, is a main
                // subarea or main type, has no element, has a different type, or has its kFirst
                // flag set.
                for (row = 0; row < subareasArray.size(); ++row)
                {
                  if (foundSubareas.find(row) == false && row != surfaceRow)
                  {
                    subareaData2 = subareasArray.getAt(row) as RrxSurfaceSubareaData;
                    if (subareaData2 == null)
                    {
                      continue;
                    }
                    if (subareaData2.IsMainSubarea == true)
                    {
                      continue;
                    }
                    switch (subareaData2.Type)
                    {
                      case SurfaceType.kComponentAreaAutomatic:
                      case SurfaceType.kSubAreaAutomaticAreaCalculation:
                      case SurfaceType.kDoNotUse_ComponentAreaAutomaticShared:
                        continue;
                    }

                    if (subareaData2.Element == null)
                    {
                      continue;
                    }
                    if (subareaData2.Type != subareaData.Type)
                    {
                      continue;
                    }
                    if (subareaData2[RoomSurfaceModifiedFields.kFirst] == true)
                    {
                      continue;
                    }
                    tmpFamilyName = null;
                    tmpTypeName = string.Empty;
                    RrxUiUtil.getElementFamilyName(subareaData2.Element, ref tmpFamilyName);
                    element2 = null;
                    if (subareaData2.Element.GetTypeId() != null)
                    {
                      element2 = RrxContext.currentContext().document().GetElement(subareaData2.Element.GetTypeId());
                    }
                    if (element2 != null)
                    {
                      tmpTypeName = element2.Name;
                    }

                    if (String.IsNullOrEmpty(familyName) == false &&
                        typeName != null &&
                        String.IsNullOrEmpty(tmpFamilyName) == false &&
                        tmpTypeName != null &&
                        familyName == tmpFamilyName &&
                        typeName == tmpTypeName)
                    {
                      // The two entries are merged only when groupWith on the candidate agrees.
                      // The counts then add up, the quantity ids and element are appended, and the
                      // candidate's row is marked as absorbed.
                      if (subareaData2.groupWith(subareaData))
                      {
                        subareaData.Number = subareaData2.Number + subareaData.Number;
                        for (int i = 0, count = subareaData2.QuantityIds.Count; i < count; ++i)
                        {
                          subareaData.QuantityIds.Add(subareaData2.QuantityIds[i]);
                        }

                        /*
                         "combine" the two
                         */
                        subareaData.Elements.add(subareaData2.Element);

                        /*
                         Remove the invisible surface id making the combined one entry.
                         */
                        foundSubareas.add(row);

                        /*
                         Copy the hidden body touch data as we have "combined" the two
                        */
                        if (subareaData2.TouchingProfile != null &&
                            subareaData2.TouchingProfile.size() > 0)
                        {
                          if (subareaData.TouchingProfile == null)
                          {
                            subareaData.TouchingProfile = new RrxUtils.RrxArray(false, false, -1);
                          }
                          // The candidate's touching-profile entries are appended to the kept
                          // entry, so later area subtraction covers both.
                          for (hiddenBodyTouchDataRow = subareaData2.TouchingProfile.size() - 1; hiddenBodyTouchDataRow >= 0; --hiddenBodyTouchDataRow)
                          {
                            bodyTouchData = subareaData2.TouchingProfile.getAt(hiddenBodyTouchDataRow) as RrxUtils.RrxBodyTouchData;
                            if (bodyTouchData != null)
                            {
                              subareaData.TouchingProfile.add(bodyTouchData);
                            }
                          }
                        }
                      }
                    }
                  }
                }

                positiveSubareas.add(subareaData);
              }
              else if (subareaData[RoomSurfaceModifiedFields.kFirst] == true)
              {
                positiveSubareas.add(subareaData);
              }
            }
            // Runs from the end, disposing each entry that was absorbed and not kept, before the
            // array is emptied.
            for (row = subareasArray.size() - 1; row >= 0; --row)
            {
              subareaData = subareasArray.getAt(row) as RrxSurfaceSubareaData;
              if (subareaData != null && positiveSubareas.find(subareaData) == false)
              {
                subareaData.Dispose();
              }
            }
            subareasArray.removeAll();
            for (row = 0, size = positiveSubareas.size(); row < size; ++row)
            {
              subareaData = positiveSubareas.getAt(row) as RrxSurfaceSubareaData;
              if (subareaData != null)
              {
                // Names are rebuilt against the partly refilled array, so each name can depend on
                // the entries added before it. Automatic surface-area entries keep their names.
                if (subareaData.Type != SurfaceType.kSurfaceAreaAutomatic)
                {
                  subareaData.formatName(subareasArray, -1);
                }
                subareasArray.add(subareaData);
              }
            }
          }
        }
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Groups this face's own subareas in place.
    /// </summary>
    public ResultStatus groupSubareas()
    {
      return groupSubareas(mSubareas);
    }

    /// <summary>
    /// Takes the automatic main subarea, which needs component data and an owning room, removes
    /// every main subarea from the list, and appends the found one at the end with the owner's
    /// NextSurfaceID.
    /// </summary>
    public ResultStatus moveComponentAreaAutomaticHiddenToMainSubarea()
    {
      int subareaRow;
      int subareaCount;
      RrxRoomQuantityData roomQuantityData;
      RrxSurfaceSubareaData subareaData;
      RrxSurfaceSubareaData subareaData2;

      roomQuantityData = getOwnerRoomQuantityData();
      subareaData = getSubAreaAutomaticMain();
      if (subareaData == null)
      {
        return ResultStatus.kFail;
      }
      if (subareaData.ComponentData == null)
      {
        return ResultStatus.kFail;
      }
      if (roomQuantityData == null)
      {
        return ResultStatus.kFail;
      }

      for (subareaRow = 0, subareaCount = mSubareas.size(); subareaRow < subareaCount; ++subareaRow)
      {
        subareaData2 = mSubareas.getAt(subareaRow) as RrxSurfaceSubareaData;
        if (subareaData2 == null)
        {
          continue;
        }
        if (subareaData2.IsMainSubarea == false)
        {
          continue;
        }

        // After a removal the index and count are stepped back, so the row that moved into this
        // position is checked next.
        mSubareas.removeAt(subareaRow);
        --subareaRow;
        --subareaCount;
      }
      if (mParentData == null)
      {
        return ResultStatus.kFail;
      }
      subareaData.ID = roomQuantityData.NextSurfaceID;
      mSubareas.add(subareaData);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Builds the order the dialog shows: the automatic main subarea first, then every non-main
    /// subarea in list order, each reparented to this face. The new array is assigned to subareas
    /// before the main subarea is looked up, so on kFail the caller holds an empty array.
    /// </summary>
    public ResultStatus sortSubareasForDialog(ref RrxUtils.RrxArray subareas)
    {
      int count;
      RrxSurfaceSubareaData subareaData;
      int row;
      RrxSurfaceSubareaDataArray outputArray;
      ResultStatus status;

      count = mSubareas.size();
      outputArray = new RrxSurfaceSubareaDataArray(false, true, -1);
      if (outputArray == null)
      {
        return ResultStatus.kFail;
      }
      outputArray.ParentData = this;
      subareas = outputArray;
      subareas.DefaultData = mSubareas.DefaultData;
      subareaData = getSubAreaAutomaticMain();
      if (subareaData == null)
      {
        return ResultStatus.kFail;
      }
      // The returned status is that of the last add.
      status = subareas.add(subareaData);
      for (row = 0; row < count; ++row)
      {
        subareaData = mSubareas.getAt(row) as RrxSurfaceSubareaData;
        if (subareaData != null)
        {
          if (subareaData.IsMainSubarea == false)
          {
            subareaData.ParentData = this;
            status = subareas.add(subareaData);
          }
        }
      }
      return status;
    }

    /// <summary>
    /// Writes the face's base parameters and then each subarea as "item[row]: description" followed
    /// by its own listing, inside an RrxFaceData block. A null stream writes nothing.
    /// </summary>
    public void listAllParameters(RrxStreamWriterText stream)
    {
      int subareaRow, subareaCount;

      if (stream != null)
      {
        stream.writeBlockStart("RrxFaceData");
        base.listAllParameters(stream);
        for (subareaRow = 0, subareaCount = mSubareas.size(); subareaRow < subareaCount; ++subareaRow)
        {
          RrxSurfaceSubareaData subareaData = mSubareas.getAt(subareaRow) as RrxSurfaceSubareaData;
          if (subareaData != null)
          {
            stream.writeLine(String.Format("item[{0}]: {1}", subareaRow, subareaData.Description));
            subareaData.listAllParameters(stream);
          }
        }
        stream.writeBlockEnd("RrxFaceData");
      }
    }

    /// <summary>
    /// Removes the given hidden faces from this face's touching profile, changing mTouchingProfile
    /// in place. It then recomputes the area from what remains and stores it as both Area and
    /// AreaWoReduction of the main subarea; a null main argument means the automatic main subarea.
    /// </summary>
    public ResultStatus subtractHiddenSubarea(RrxUtils.RrxArray hiddenBodyTouchDataArray,
                                              RrxSurfaceSubareaData mainSubareaData)
    {
      bool geoError = false;
      double area = 0.0;

      if (hiddenBodyTouchDataArray == null)
      {
        return ResultStatus.kFail;
      }
      if (mainSubareaData == null)
      {
        mainSubareaData = getSubAreaAutomaticMain();
        if (mainSubareaData == null)
        {
          return ResultStatus.kFail;
        }
      }
      RrxBodyTouchData.subtractFaces(mTouchingProfile, hiddenBodyTouchDataArray);

      RrxAlgorithmComputeWallSurfaces.getElementSurfaceArea(ref area, null, ref mTouchingProfile, null, ref geoError);
      mainSubareaData.Area = area;
      mainSubareaData.AreaWoReduction = area;
      return ResultStatus.kOk;
    }
    #endregion
    #endregion

    #region Protected
    /// <summary>
    /// Only materials, description and area have grid names here; any other property gets null. The
    /// description label uses the wall-surface text.
    /// </summary>
    protected override string getPropertyName(EProperty prop)
    {
      switch (prop)
      {
        case EProperty.kMaterials:
          return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropMaterials);

        case EProperty.kDescription:
          return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kWallSurface_PropDescription);

        case EProperty.kArea:
          return RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropArea);
      }
      return null;
    }
    /// <summary>
    /// Description is the only property that can be edited for several faces at once.
    /// </summary>
    protected override bool getPropertyMultiEdit(EProperty prop)
    {
      bool multiEdit = false;

      switch (prop)
      {
        case EProperty.kDescription:
          multiEdit = true;
          break;
      }
      return multiEdit;
    }
    /// <summary>
    /// Only the quantity ids have a value here, shown as one string; every other property returns
    /// null.
    /// </summary>
    protected override Object getPropertyValue(EProperty prop)
    {
      switch (prop)
      {
        case EProperty.kQuantityIds:
          return RrxSurfaceBaseData.quantityIdsToString(mQuantityIds);
      }
      return null;
    }
    #endregion

    #region Private
    /// <summary>
    /// Empties the subarea list; Dispose runs this before disposing the containers.
    /// </summary>
    void removeAllSubareas()
    {
      mSubareas.removeAll();
    }
    #endregion

    #region Virtual
    /// <summary>
    /// Default for faces that export nothing themselves: returns kNotModified without touching the
    /// element.
    /// </summary>
    virtual protected ResultStatus exportToSchedule(Autodesk.Revit.DB.Element exportToScheduleElement)
    {
      /*
      * by default system should not export anything to the schedule.
      */
      return ResultStatus.kNotModified;
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool bDisposing)
    {
      // The nested try/finally blocks make each step run even if an earlier one throws: clear the
      // subareas, dispose the base, then the attached array, then the subarea container. The
      // finalizer path only lets the base release its part.
      if (bDisposing)
      {
        {
          try
          {
            removeAllSubareas();
          }
          finally
          {
            {
              try
              {
                base.Dispose(true);
              }
              finally
              {
                {
                  try
                  {
                    mAttachedDataArray.Dispose();
                  }
                  finally
                  {
                    {
                      try
                      {
                        mSubareas.Dispose();
                      }
                      finally
                      {
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
    #endregion
  }
}
