/*
 * Holds the data of one room surface: its area with and without reduction, ID, surface type,
 * description, Revit elements, materials with a user override and the originals, a geometric
 * profile, touching-profile entries, quantity ids and ignore and modified flags. Property dialogs
 * go through three steps: createProperties adds the rows, setDataToDialog fills them and
 * getDataFromDialog reads back the editable ones. The last two find rows by the names
 * createProperties used, so it must run first. copyFrom copies different member sets depending on
 * a context code, and CompareTo orders surfaces by ID. setQuantityId looks up or creates quantity
 * ids through RrxQuantityIdManager. Derived classes supply row names, multi-edit, values,
 * validation and the owning room or surface.
 */
namespace Jalranix.RrxData
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using System.Runtime.CompilerServices;
  using System.Runtime.ExceptionServices;

  using Autodesk.Revit.DB;
  using Autodesk.Revit.UI;

  using Jalranix.RrxEnums;
  using Jalranix.RrxUtils;
  using Jalranix.RrxGeometry;
  using Jalranix.RrxUi;
  using Jalranix.RrxData;
  using Jalranix.RrxDataManagers;
  using Jalranix.RrxData.RrxProperties;

  using Units = Jalranix.RrxEnums.Units;

  public abstract partial class RrxSurfaceBaseData : RrxStandardData, RrxIMembers
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    protected RrxSurfaceBaseData()
    {
      mElements = new RrxElementIdArray();
      mMaterialsData = new RrxMaterialsData();
      mQuantityIds = new List<int>();
      // One bit per EProperty entry, kSize of them; the ModifiedMembers indexer only touches bits
      // 0 to 2.
      mModifiedMembers = new RrxBitFlag((uint)EProperty.kSize);
      mOriginalMaterials = new RrxElementIdArray();
      mTouchingProfile = new RrxArray(false, false, -1);
    }

    /// <summary>
    /// Row keys for the property dialogs. kSize counts the real entries and sizes mModifiedMembers;
    /// kInvalid marks no property.
    /// </summary>
    public enum EProperty
    {
      kInvalid = -1,
      kArea,
      kType,
      kDescription,
      kMaterials,
      kQuantityIds,
      kEdit,         // Edit button to edit ellaborated vob data.
      kIgnore,
      kSign,
      kCalculationVOB,
      kAttached,
      // The furnishing objects' dialog rows.
      kShortDescription,
      kNumber,
      kComments,
      kNotes,
      kSize
    }

    #region Destructs
    /// <summary>
    /// Lets this Dispose handle corrupted-state exceptions under .NET Framework rules.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    override protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The nested try/finally blocks make each later disposal run even when an earlier one
      // throws. The order is the profiles first, then the base class, then original materials,
      // modified flags, materials data and elements. mQuantityIds is a plain list and is not
      // disposed.
      if (disposing)
      {
        // Destruct managed objects
        try
        {
          destroyFields();
        }
        finally
        {
          // Call base class dispose
          try { base.Dispose(true); }
          finally
          {
            try { mOriginalMaterials.Dispose(); }
            finally
            {
              try { mModifiedMembers.Dispose(); }
              finally
              {
                try { mMaterialsData.Dispose(); }
                finally { mElements.Dispose(); }
              }
            }
          }
        }
      }
      else
        base.Dispose(false);
    }
    #endregion

    [MethodImpl(MethodImplOptions.Synchronized)]
    abstract public ResultStatus validateData();

    [MethodImpl(MethodImplOptions.Synchronized)]
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool getPropertyReadOnly(EProperty prop, [MarshalAs(UnmanagedType.U1)] bool bFromDialog, [MarshalAs(UnmanagedType.U1)] bool bIgnore)
    {
      // An ignored surface's properties are read-only, all but Ignore itself. The dialogs pass
      // their Ignore check box, the data's own property lists use the surface's flag.
      if (prop == EProperty.kIgnore)
        return false;
      // setDataToDialog passes bFromDialog false, so its rows take read-only from mbIgnore.
      return bFromDialog ? bIgnore : mbIgnore;
    }

    /// <summary>
    /// Each returned name is also the key setDataToDialog and getDataFromDialog use to find a row,
    /// so it must stay the same between calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    protected abstract string getPropertyName(EProperty prop);
    /// <summary>
    /// Only the description row uses this, and only when it is built as a plain string row.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    [return: MarshalAs(UnmanagedType.U1)]
    protected abstract bool getPropertyMultiEdit(EProperty prop);
    [MethodImpl(MethodImplOptions.Synchronized)]
    protected abstract object getPropertyValue(EProperty prop);

    /// <summary>
    /// Releases the two profile members this object owns and sets both to null, so a second call
    /// does nothing. The touching-profile entries are removed before the array itself is disposed.
    /// </summary>
    private void destroyFields()
    {
      RrxGeProfile poProfile = mProfile;
      if (!(poProfile == null))
      {
        poProfile.Dispose();
        mProfile = null;
      }
      if (mTouchingProfile != null)
        mTouchingProfile.removeAll();
      if (mTouchingProfile == null)
        return;
      mTouchingProfile.Dispose();
      mTouchingProfile = null;
    }

    public override int CompareTo(object obj, int context)
    {
      // Only context -1 is supported; any other context logs a debug message and returns -10.
      if (context == -1)
        return CompareTo(obj);
      RrxUtil.dbgMessage("RrxSurfaceBaseData::CompareTo fail");
      return -10;
    }

    /// <summary>
    /// Orders surfaces by mnID. A boxed int is compared directly with the ID, so a surface can be
    /// found by its number. Any other object returns 1, placing this surface after it.
    /// </summary>
    public override int CompareTo(object obj)
    {
      RrxSurfaceBaseData rrxSurfaceBaseData = obj as RrxSurfaceBaseData;
      if (rrxSurfaceBaseData != null)
        return mnID.CompareTo(rrxSurfaceBaseData.mnID);
      if (obj.GetType() == typeof (int))
      {
        int num = (int) obj;
        return mnID.CompareTo(num);
      }
      return 1;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public override object getDataId(int context)
    {
      return mnID;
    }

    // Override to get a valid pointer. See RrxDataManager.
    public override object createNew()
    {
      return null;
    }

    /// <summary>
    /// Context -3 copies only the ID, and context -5 only a deep copy of the touching profile.
    /// Context 4 copies the modified flags, plus Ignore when flag bit 2 is set. Context -1 copies
    /// every member. Contexts 4 and -1, and any other code, also run the base copy first.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      RrxSurfaceBaseData rrxSurfaceBaseData = obj as RrxSurfaceBaseData;
      if (rrxSurfaceBaseData == null)
        return;
      if (context == -3)
        mnID = rrxSurfaceBaseData.mnID;
      else if (context == -5)
      {
        // If the source has no touching profile, the current one is kept as it is.
        if (rrxSurfaceBaseData.mTouchingProfile == null)
          return;
        if (mTouchingProfile != null)
          mTouchingProfile.deleteAll();
        else
        {
          mTouchingProfile = new RrxArray(false, false, -1);
          if (mTouchingProfile == null)
            return;
        }
        // Walks the source from its last entry back to its first. Each RrxBodyTouchData entry is
        // cloned with createNew and copyFrom(-1), so the two surfaces never share entries.
        for (int index = rrxSurfaceBaseData.mTouchingProfile.size() - 1; index >= 0; --index)
        {
          RrxBodyTouchData sourceData = rrxSurfaceBaseData.mTouchingProfile.getAt(index) as RrxBodyTouchData;
          if (sourceData != null)
          {
            RrxBodyTouchData copy = sourceData.createNew() as RrxBodyTouchData;
            if (copy != null)
            {
              copy.copyFrom(sourceData, -1);
              mTouchingProfile.add(copy);
            }
          }
        }
      }
      else
      {
        base.copyFrom(rrxSurfaceBaseData, context);
        if (context == 4)
        {
          mModifiedMembers.op_Assign(rrxSurfaceBaseData.mModifiedMembers);
          // Ignore is taken only when bit 2 of the copied flags is set, that is when the source
          // marks that member as modified.
          if (!mModifiedMembers.isSetFlag(2U))
            return;
          mbIgnore = rrxSurfaceBaseData.mbIgnore;
        }
        else if (context == -1)
        {
          mdArea = rrxSurfaceBaseData.mdArea;
          mdAreaWoReduction = rrxSurfaceBaseData.mdAreaWoReduction;
          mnID = rrxSurfaceBaseData.mnID;
          mType = rrxSurfaceBaseData.mType;
          msDescription = rrxSurfaceBaseData.msDescription;
          // Elements, quantity ids and materials are cleared and refilled rather than replaced,
          // because those containers are readonly fields.
          mElements.clear();
          mElements.add(rrxSurfaceBaseData.mElements);
          mQuantityIds.Clear();
          mQuantityIds.AddRange(rrxSurfaceBaseData.mQuantityIds);
          mMaterialsData.copyFrom(rrxSurfaceBaseData.mMaterialsData);
          mbHasMaterialsDataOverride = rrxSurfaceBaseData.mbHasMaterialsDataOverride;
          mModifiedMembers.op_Assign(rrxSurfaceBaseData.mModifiedMembers);
          mbIgnore = rrxSurfaceBaseData.mbIgnore;
          mbDataModifiedInDialog = rrxSurfaceBaseData.mbDataModifiedInDialog;
          if (rrxSurfaceBaseData.TouchingProfile != null)
          {
            mTouchingProfile = new RrxArray(false, false, -1);
            if (TouchingProfile != null)
              mTouchingProfile.copyFrom(rrxSurfaceBaseData.TouchingProfile, -1);
          }
          else
            mTouchingProfile = null;
          // The profile is rebuilt from the source's rings, so this surface gets its own
          // RrxGeProfile rather than a reference to the source's.
          if (rrxSurfaceBaseData.mProfile != null)
          {
            RrxGeProfile rrxGeProfile = new RrxGeProfile();
            mProfile = rrxGeProfile;
            rrxGeProfile.addRingsFrom(rrxSurfaceBaseData.mProfile);
          }
          else
            mProfile = null;
        }
      }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual string getMemberString(int context)
    {
      // Only context -2 yields a string, the description; every other context gives null.
      if (context == -2)
        return msDescription;
      return null;
    }

    /// <summary>
    /// Each row goes into properties at the index the caller passes. Description, quantity ids,
    /// ignore and type rows are always added; materials and area rows only when getPropertyEnabled
    /// allows them. Returns kNullReference on a null array, else kOk.
    /// </summary>
    public ResultStatus createProperties(
      RrxPropertyArray properties,
      int propIndexArea,
      int propIndexType,
      int propIndexDescription,
      int propIndexMaterials,
      int propIndexQuantityIds,
      int propIndexIgnore,
      [MarshalAs(UnmanagedType.U1)] bool useTreView)
    {
      if (properties == null)
        return ResultStatus.kNullReference;
      string propertyName1 = getPropertyName(EProperty.kDescription);
      // In tree view the description row becomes a tree-grid row, and the multi-edit setting is
      // not consulted.
      if (useTreView)
        RrxPropertyTreeGrid.createProperty(propertyName1, properties, propIndexDescription);
      else
        RrxPropertyString.createProperty(propertyName1, properties, propIndexDescription, getPropertyMultiEdit(EProperty.kDescription));
      if (getPropertyEnabled(EProperty.kMaterials))
      {
        string propertyName2 = getPropertyName(EProperty.kMaterials);
        // The "..." button on the materials row is how materials are edited; the row text shows
        // only their names.
        RrxPropertyStringButton.createProperty(propertyName2, properties, propIndexMaterials, "...", true);
      }
      if (getPropertyEnabled(EProperty.kArea))
      {
        string propertyName2 = getPropertyName(EProperty.kArea);
        RrxPropertyBase rrxPropertyBase = RrxPropertyFloat.createProperty(propertyName2, properties, propIndexArea, Units.kArea, true);
        // The standard area validator is attached so that values entered for the area row are
        // checked.
        rrxPropertyBase.ValidationArray.add(RrxUiManager.instance().getStdAreaValidator(), rrxPropertyBase);
      }
      string @string = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropId);
      RrxPropertyString.createProperty(@string, properties, propIndexQuantityIds, false);
      string string2 = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropIgnore);
      RrxPropertyCheckBox.createProperty(string2, properties, propIndexIgnore, true);
      string string3 = RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropType);
      RrxPropertyString.createProperty(string3, properties, propIndexType, false);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Fills the rows createProperties made: description, materials, area, quantity ids, ignore
    /// and type.
    /// </summary>
    public ResultStatus setDataToDialog(RrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd)
    {
      if (properties == null)
        return ResultStatus.kNullReference;
      // The same parameters object is refilled for each row before that row is written, and the
      // using block disposes it afterwards.
      using (RrxPropertyParameters parameters = new RrxPropertyParameters())
      {
        parameters.setStringValue(msDescription, bAdd, getPropertyReadOnly(EProperty.kDescription, false, false), false);
        RrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kDescription), properties, parameters);
        // A surface, whose materials are its faces', writes the row as not available (each row
        // writes every column).
        string materials = null;
        getMaterialNames(ref materials);
        parameters.setStringValue(materials, bAdd, getPropertyReadOnly(EProperty.kMaterials, false, false), !getPropertyEnabled(EProperty.kMaterials));
        RrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kMaterials), properties, parameters);
        if (getPropertyEnabled(EProperty.kArea))
        {
          parameters.setFloatValue(mdArea, bAdd, getPropertyReadOnly(EProperty.kArea, false, false), false, null);
          RrxPropertyBase.setPropertyValue(getPropertyName(EProperty.kArea), properties, parameters);
        }
        // Quantity ids and type are always written read-only; getDataFromDialog never reads them
        // back.
        parameters.setStringValue(quantityIdsToString(mQuantityIds), bAdd, true, false);
        RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropId), properties, parameters);
        parameters.setValue(mbIgnore, bAdd, getPropertyReadOnly(EProperty.kIgnore, false, false), false, null);
        RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropIgnore), properties, parameters);
        parameters.setStringValue(RrxUiConvertRmq.surfaceTypeToString(mType), bAdd, true, false);
        RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropType), properties, parameters);
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads back the editable rows: description, area and ignore; a changed value marks the data
    /// as modified in the dialog.
    /// </summary>
    public ResultStatus getDataFromDialog(RrxPropertyArray properties)
    {
      if (properties == null)
        return ResultStatus.kNullReference;
      // Each value is taken only when its row reads back with kOk, so rows that are missing or
      // unreadable leave the member unchanged.
      string description = null;
      if (RrxPropertyString.getPropertyValue(ref description, getPropertyName(EProperty.kDescription), properties) == ResultStatus.kOk)
      {
        msDescription = description;
        mbDataModifiedInDialog = true;
      }
      // Area is read only when its row exists, matching the check createProperties used.
      if (getPropertyEnabled(EProperty.kArea))
      {
        double area = mdArea;
        if (RrxPropertyFloat.getPropertyValue(ref area, getPropertyName(EProperty.kArea), properties) == ResultStatus.kOk)
        {
          mdArea = area;
          mbDataModifiedInDialog = true;
        }
      }
      bool bIgnore = mbIgnore;
      // Changing Ignore does not set mbDataModifiedInDialog, unlike description and area.
      if (RrxPropertyCheckBox.getPropertyValue(ref bIgnore, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kSurface_PropIgnore), properties) == ResultStatus.kOk)
        mbIgnore = bIgnore;
      return ResultStatus.kOk;
    }

    public override ResultStatus process(ProcessType processType, object data)
    {
      // Process types not handled here return kNotImplementedYet. kIsValid is forwarded to the
      // base class.
      ResultStatus resultStatus = ResultStatus.kNotImplementedYet;
      if (processType == ProcessType.kComputeMaxId)
      {
        // Raises Id1 to this ID when it is larger. Run over every surface with one shared
        // RrxIntIntId, Id1 ends up as the largest ID; for IDs 4, 9 and 2 from a start of 0 it ends
        // as 9.
        RrxIntIntId rrxIntIntId = data as RrxIntIntId;
        if (rrxIntIntId == null)
          return ResultStatus.kNullReference;
        int mnId = mnID;
        if (mnId > rrxIntIntId.Id1)
          rrxIntIntId.Id1 = mnId;
        resultStatus = ResultStatus.kOk;
      }
      else if (processType == ProcessType.kSetSurfaceNextID)
      {
        // This class returns no owner, so the step ends with kNullReference unless a subclass
        // supplies one.
        RrxRoomQuantityData oOwnerRoomQuantityData = getOwnerRoomQuantityData();
        int out1;
        int out2 = out1 = -1;
        RrxMap rrxMap = data as RrxMap;
        if (rrxMap == null)
          return ResultStatus.kNullReference;
        if (oOwnerRoomQuantityData == null)
          return ResultStatus.kNullReference;
        // Finds this surface in the map and in its array by the old ID. It is removed from both
        // and given the owner's NextSurfaceID. Then it is re-added to the array and put back into
        // the map under the new ID. The result is still kOk when the ID is not found.
        if (rrxMap.find(mnID, ref out1))
        {
          RrxArray rrxArray = rrxMap.Values[out1] as RrxArray;
          if (rrxArray != null)
          {
            if (rrxArray.find(mnID, ref out2))
            {
              RrxSurfaceBaseData rrxSurfaceBaseData = rrxArray.getAt(out2) as RrxSurfaceBaseData;
              if (rrxSurfaceBaseData != null)
              {
                rrxArray.removeAt(out2);
                rrxSurfaceBaseData.ID = oOwnerRoomQuantityData.NextSurfaceID;
                rrxArray.add(rrxSurfaceBaseData);
                rrxMap.removeAt(out1);
                rrxMap.add(rrxSurfaceBaseData, rrxArray);
              }
              else
                RrxUtil.dbgMessage("Surface find in array but invalid surface data at that index!");
            }
            else
              RrxUtil.dbgMessage("Surface found in map and not found in array!");
          }
        }
        resultStatus = ResultStatus.kOk;
      }
      else if (processType != ProcessType.kUpdate && processType == ProcessType.kIsValid)
        resultStatus = base.process(ProcessType.kIsValid, data);
      return resultStatus;
    }

    /// <summary>
    /// Gathers the material ids into a temporary array, which is disposed on return, and then turns
    /// them into names through the materials manager.
    /// </summary>
    public ResultStatus getMaterialNames(ref string materials)
    {
      using (RrxElementIdArray materials1 = new RrxElementIdArray())
      {
        getMaterials(materials1);
        return RrxMaterialsManager.instance().convertMaterialElementArrayToNames(materials1, ref materials);
      }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual ResultStatus getMaterials(RrxElementIdArray materials)
    {
      if (materials == null)
        return ResultStatus.kNullReference;
      // Adds to whatever the caller's array already holds; it is not cleared first.
      return materials.add(mMaterialsData.Materials);
    }

    // Helper method for populating materials Array as string
    public ResultStatus getMaterialList(RrxArray materials)
    {
      using (RrxElementIdArray materials1 = new RrxElementIdArray())
      {
        getMaterials(materials1);
        return RrxMaterialsManager.instance().convertMaterialElementArrayToNames(materials1, materials);
      }
    }

    public virtual ResultStatus update(RrxSurfaceBaseData surfaceData)
    {
      return ResultStatus.kNotImplementedYet;
    }

    public virtual ResultStatus getTagLocation(ref XYZ location, ref XYZ direction)
    {
      return ResultStatus.kFail;
    }

    // Formats the name of a surface.
    public ResultStatus formatName(
      RrxArray parentSurfaceArray,
      int maxIndexCount,
      RrxPropertyString propertyName)
    {
      return formatName(parentSurfaceArray, maxIndexCount, propertyName, null);
    }

    public ResultStatus formatName(
      RrxArray parentSurfaceArray,
      int maxIndexCount)
    {
      return formatName(parentSurfaceArray, maxIndexCount, null, null);
    }

    /// <summary>
    /// Names the surface after its category and its number among the entries of the same category
    /// in parentSurfaceArray and newDataArray ("Wall 3"); maxIndexCount of 0 or more gives the
    /// number itself. The name also goes into the dialog row propertyName when one is given.
    /// </summary>
    public ResultStatus formatName(
      RrxArray parentSurfaceArray,
      int maxIndexCount,
      RrxPropertyString propertyName,
      RrxArray newDataArray)
    {
      string category = getCategoryName();
      if (category == null)
        return ResultStatus.kFail;
      // With maxIndexCount 4 and no counting, the name uses 5. A negative maxIndexCount instead
      // counts this surface's category among both arrays: two other walls give number 3.
      int number = maxIndexCount + 1;
      if (maxIndexCount < 0)
      {
        number = 1;
        foreach (RrxArray array in new RrxArray[] { parentSurfaceArray, newDataArray })
        {
          if (array == null)
            continue;
          for (int index = 0; index < array.size(); index++)
          {
            RrxSurfaceBaseData other = array.getAt(index) as RrxSurfaceBaseData;
            // Entries present in both arrays count twice. Entries with a null category never
            // match, because this method has already returned kFail for a null category of its
            // own.
            if (other != null && other != this && other.getCategoryName() == category)
              number++;
          }
        }
      }
      // A main subarea takes the category name alone with no number.
      msDescription = IsMainSubarea ? category : string.Format("{0} {1}", category, number);
      if (propertyName != null)
        propertyName.setValueToControl(msDescription);
      return ResultStatus.kOk;
    }

    /// <summary>The main subarea of a face (its full profile).</summary>
    public bool IsMainSubarea
    {
      get
      {
        return mType == SurfaceType.kSubAreaAutomaticMain || mType == SurfaceType.kSubAreaByObjectMain
          || mType == SurfaceType.kDoNotUse_ComponentAreaAutomaticHiddenMain || mType == SurfaceType.kDoNotUse_ComponentAreaByObjectHiddenMain;
      }
    }

    /// <summary>Computed by the calculation (rebuilt on recalculation), not entered by the user.</summary>
    public bool IsAutomatic
    {
      get
      {
        switch (mType)
        {
          case SurfaceType.kSubAreaAutomaticMain:
          case SurfaceType.kSubAreaAutomatic:
          case SurfaceType.kSubAreaAutomaticAreaCalculation:
          case SurfaceType.kDoNotUse_ComponentAreaAutomaticShared:
          case SurfaceType.kDoNotUse_ComponentAreaAutomaticHidden:
          case SurfaceType.kSurfaceAreaAutomatic:
          case SurfaceType.kDoNotUse_SubAreaAutomaticShared:
          case SurfaceType.kDoNotUse_ComponentAreaAutomaticHiddenMain:
          case SurfaceType.kComponentAreaAutomatic:
          case SurfaceType.kSurfaceAreaAutomaticRoomSeparation:
            return true;
          default:
            return false;
        }
      }
    }

    public string getCategoryName()
    {
      // The checks run in order: a resource manager must exist, the type must be valid, main
      // subareas and numerical subareas get fixed strings, and only then is the first element
      // needed.
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      if (resourceManager == null)
        return null;
      if (mType == SurfaceType.kInvalid)
        return null;
      if (IsMainSubarea)
        return RrxUiCmnStringResources.instance().getString(RrxUiCmnStringResources.EStrings.kStrMain);
      if (mType == SurfaceType.kSubAreaNumerical)
        return resourceManager.getString("Calculation_Results_UserArea");
      Element element = Element;
      if (element == null)
        return null;
      // Group elements get one shared label instead of their category's name.
      if (RrxUtil.isGroupElement(element))
        return resourceManager.getString("Surface_GroupElement");
      return RrxUiCmnStringResources.instance().getElementNameByCategory(element);
    }

    public virtual ResultStatus setQuantityId()
    {
      return ResultStatus.kFail;
    }

    public ResultStatus setQuantityId(
      Element elem,
      Autodesk.Revit.DB.Architecture.Room room,
      RoomSurfaceType surface,
      SurfaceType type,
      Transform trans,
      [MarshalAs(UnmanagedType.U1)] bool bCreateUniqueQuantityId,
      List<int> quantityIds)
    {
      using (RrxArray rrxArray = new RrxArray())
      {
        // The room is the parent by default. Model and detail lines and arcs get no parent, so
        // their quantity ids are not tied to the room.
        Element parent = room;
        if (elem == null || room == null || quantityIds == null)
          return ResultStatus.kNullReference;
        if (elem.GetType() == typeof (ModelLine) || elem.GetType() == typeof (ModelArc) || (elem.GetType() == typeof (DetailLine) || elem.GetType() == typeof (DetailArc)))
          parent = null;
        RrxUtil.isWall(elem);
        RrxUtil.isColumn(elem);
        RrxUtil.isRoomBoundary(elem);
        bool flag = false;
        RrxContext.currentContext().units().convertMeterToFeetLength(0.4);
        RrxQuantityIdData poQuantityId = null;
        // With bCreateUniqueQuantityId, a new id is always created for this ID. Otherwise existing
        // ids are searched first: by touching profile for subareas, then by boundary curve for
        // model curves, then by element and transform. kNotModified from getQuantityId means an
        // existing id was found.
        if (bCreateUniqueQuantityId)
        {
          ResultStatus quantityId = RrxQuantityIdManager.instance().createQuantityId(mnID, elem, room, ref poQuantityId);
          if (quantityId == ResultStatus.kOk && poQuantityId != null)
            rrxArray.add(poQuantityId);
        }
        else
        {
          RrxSurfaceSubareaData rrxSurfaceSubareaData = this as RrxSurfaceSubareaData;
          if (rrxSurfaceSubareaData != null)
          {
            ResultStatus quantityId = RrxQuantityIdManager.instance().getQuantityId(rrxSurfaceSubareaData.TouchingProfile, elem, parent, surface, ref poQuantityId);
            if (quantityId == ResultStatus.kNotModified && poQuantityId != null)
            {
              rrxArray.add(poQuantityId);
              flag = true;
            }
          }
          if (!flag && elem is ModelCurve)
          {
            IList<BoundarySegment> segments = null;
            RrxUtil.getRoomSegments(elem, room, ref segments);
            if (segments != null && segments.Count > 0)
            {
              Curve first = segments[0].GetCurve();
              Curve second = segments[segments.Count - 1].GetCurve();
              if (first != null && second != null)
              {
                RrxCurveCore poCurve1;
                // When the first room segment is a bound line and the last is bound too, the curve
                // runs from the first segment's start to the last segment's end. Otherwise it is
                // the first segment's own curve.
                if (first.GetType() == typeof (Line) && first.IsBound && second.IsBound)
                {
                  XYZ endPoint1 = first.GetEndPoint(0);
                  XYZ endPoint2 = second.GetEndPoint(1);
                  poCurve1 = new RrxCurveCore(endPoint1, endPoint2);
                }
                else
                  poCurve1 = new RrxCurveCore(first);
                ResultStatus quantityId = RrxQuantityIdManager.instance().getQuantityId(poCurve1, -1, elem, parent, ref poQuantityId);
                if (quantityId == ResultStatus.kNotModified && poQuantityId != null)
                {
                  rrxArray.add(poQuantityId);
                  flag = true;
                }
                poCurve1?.Dispose();
              }
            }
          }
          if (!flag)
          {
            RrxArray quantityIdArray = rrxArray;
            // The element lookup fills rrxArray by reference. Creating starts only when that
            // lookup did not report kNotModified or found nothing. It follows the same order as
            // the search: touching profile, curve, then element.
            if (RrxQuantityIdManager.instance().getQuantityId(elem, parent, trans, ref quantityIdArray) != ResultStatus.kNotModified || rrxArray.size() <= 0)
            {
              if (rrxSurfaceSubareaData != null)
              {
                ResultStatus quantityId = RrxQuantityIdManager.instance().createQuantityId(rrxSurfaceSubareaData.TouchingProfile, elem, parent, surface, ref poQuantityId);
                if (quantityId == ResultStatus.kOk && poQuantityId != null)
                {
                  rrxArray.add(poQuantityId);
                  flag = true;
                }
              }
              if (!flag && elem is ModelCurve)
              {
                IList<BoundarySegment> segments = null;
                RrxUtil.getRoomSegments(elem, room, ref segments);
                if (segments != null && segments.Count > 0)
                {
                  Curve first = segments[0].GetCurve();
                  Curve second = segments[segments.Count - 1].GetCurve();
                  if (first != null && second != null)
                  {
                    RrxCurveCore poCurve1;
                    if (first.GetType() == typeof (Line) && first.IsBound && second.IsBound)
                    {
                      XYZ endPoint1 = first.GetEndPoint(0);
                      XYZ endPoint2 = second.GetEndPoint(1);
                      poCurve1 = new RrxCurveCore(endPoint1, endPoint2);
                    }
                    else
                      poCurve1 = new RrxCurveCore(first);
                    ResultStatus quantityId = RrxQuantityIdManager.instance().createQuantityId(poCurve1, -1, elem, parent, ref poQuantityId);
                    if (quantityId == ResultStatus.kOk && poQuantityId != null)
                    {
                      rrxArray.add(poQuantityId);
                      flag = true;
                    }
                    poCurve1?.Dispose();
                  }
                }
              }
              if (!flag)
              {
                RrxArray rrxArray2 = rrxArray;
                RrxQuantityIdManager.instance().createQuantityId(elem, parent, trans, ref rrxArray2);
              }
            }
          }
        }
        // Each found or created id is stamped with trans and added to quantityIds unless already
        // present, so repeated calls add no duplicates. A non-quantity-id entry stops the loop
        // with kNullReference, and ids added before it remain.
        int index = 0;
        int num2 = rrxArray.size();
        for (; index < num2; ++index)
        {
          RrxQuantityIdData rrxQuantityIdData = rrxArray.getAt(index) as RrxQuantityIdData;
          if (rrxQuantityIdData == null)
            return ResultStatus.kNullReference;
          if (!quantityIds.Contains(rrxQuantityIdData.Id))
          {
            rrxQuantityIdData.Trans = trans;
            quantityIds.Add(rrxQuantityIdData.Id);
          }
        }
        return ResultStatus.kOk;
      }
    }

    public ResultStatus setQuantityId(
      Element elem,
      Autodesk.Revit.DB.Architecture.Room room,
      RoomSurfaceType surface,
      SurfaceType type,
      [MarshalAs(UnmanagedType.U1)] bool bCreateUniqueQuantityId,
      List<int> quantityIds)
    {
      // Same as the overload above, with the identity transform.
      return setQuantityId(elem, room, surface, type, Transform.Identity, bCreateUniqueQuantityId, quantityIds);
    }

    /// <summary>
    /// Rounds value to the nearest whole multiple of a fixed step for length or area; other units
    /// leave it as it is. At 2.5 steps the floor is 2 and the ceiling 3, and the value is not above
    /// the midpoint 2.5, so it becomes 2 steps. Exact halves round down, and a value already on a
    /// multiple stays.
    /// </summary>
    public static ResultStatus adjustQuantityParameters(ref double value, Units units)
    {
      int areaSteps;
      int lengthSteps;
      int areaStepsUp;
      if (units == Units.kLength)
      {
        lengthSteps = (int) Math.Floor(value / 0.0032808398950131233);
        int lengthStepsUp = (int) Math.Ceiling(value / 0.0032808398950131233);
        if (value > (lengthStepsUp + lengthSteps) * 0.0032808398950131233 * 0.5)
          lengthSteps = lengthStepsUp;
        value = lengthSteps * 0.0032808398950131233;
      }
      else if (units == Units.kArea)
      {
        areaSteps = (int) Math.Floor(value / 1.076391041671E-05);
        areaStepsUp = (int) Math.Ceiling(value / 1.076391041671E-05);
        if (value > (areaStepsUp + areaSteps) * 1.076391041671E-05 * 0.5)
          areaSteps = areaStepsUp;
        value = areaSteps * 1.076391041671E-05;
      }
      return ResultStatus.kOk;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual ResultStatus adjustQuantityParameters()
    {
      // Only the area is rounded here; mdAreaWoReduction is left as it is.
      adjustQuantityParameters(ref mdArea, Units.kArea);
      return ResultStatus.kOk;
    }

    // Virtual methods
    //
    // RrxRoomQuantityData
    public virtual RrxRoomQuantityData getOwnerRoomQuantityData()
    {
      return null;
    }

    // RrxSurfaceData
    public virtual RrxSurfaceData getOwnerSurfaceData()
    {
      return null;
    }

    public CompareStatus compareArea(double dArea)
    {
      // The tolerance object lives only for the duration of the comparison of mdArea with dArea.
      using (RrxTolerance rrxTolerance = new RrxTolerance(1E-05))
        return RrxUtilDb.compare(mdArea, dArea);
    }

    /// <summary>
    /// Joins the ids with ", ", so [3, 7, 12] gives "3, 7, 12". A null or empty list gives an empty
    /// string.
    /// </summary>
    public static string quantityIdsToString(List<int> arr)
    {
      string str = string.Empty;
      if (arr == null)
        return str;
      int index = 0;
      int count = arr.Count;
      if (0 < count)
      {
        int lastIndex = count - 1;
        do
        {
          str = str + arr[index].ToString();
          if (index < lastIndex)
            str += ", ";
          ++index;
        }
        while (index < count);
      }
      return str;
    }

    public static RoomBookExportToScheduleType convertRoomSurfaceTypeToExportToScheduleType(
      RoomSurfaceType type)
    {
      // Surface types without a schedule counterpart map to kInvalid.
      switch (type)
      {
        case RoomSurfaceType.kCeiling:
          return RoomBookExportToScheduleType.kCeiling;
        case RoomSurfaceType.kFloor:
          return RoomBookExportToScheduleType.kFloor;
        case RoomSurfaceType.kWall:
          return RoomBookExportToScheduleType.kWall;
        case RoomSurfaceType.kRoomCircumference:
          return RoomBookExportToScheduleType.kRoomCircumference;
        case RoomSurfaceType.kFurnitureObjects:
          return RoomBookExportToScheduleType.kFurnitureObjects;
        default:
          return RoomBookExportToScheduleType.kInvalid;
      }
    }

    public void listAllParameters(RrxStreamWriterText stream)
    {
      if (stream == null)
        return;
      // Writes the members inside a named block, so the matching writeBlockEnd must follow the
      // element dump.
      stream.writeBlockStart("RrxSurfaceBaseData");
      stream.writeLine("Description: ", msDescription);
      stream.writeArea("Area: ", mdArea);
      stream.writeArea("AreaWoReduction: ", mdAreaWoReduction);
      stream.writeLine("SurfaceType:", RrxUiConvertRmq.surfaceTypeToString(mType));
      stream.writeLine("Ignore: ", mbIgnore);
      mElements.listAllParameters(stream);
      stream.writeBlockEnd("RrxSurfaceBaseData");
    }

    public ResultStatus setMaterials(Face face)
    {
      return setMaterials(face, null);
    }

    /// <summary>
    /// The surface's material: materialId when given, else the face's own material, or for a face
    /// whose group in its room's material style is custom the style's list; kept as the original
    /// materials too unless the user overrode them.
    /// </summary>
    public ResultStatus setMaterials(Face face, ElementId materialId)
    {
      ElementId id = materialId;
      // A null or invalid materialId falls back to the face's material.
      if ((id == null || id == ElementId.InvalidElementId) && face != null)
        id = face.MaterialElementId;
      mOriginalMaterials.Clear();
      RrxFaceData faceData = this as RrxFaceData;
      // A material style is looked up only for face data that has an owning room with a style; it
      // is indexed by the face's material type.
      RrxMaterialsData style = faceData == null || getOwnerRoomQuantityData() == null ? null : getOwnerRoomQuantityData().MaterialStyle?[faceData.getMaterialType()];
      if (style != null && style.Source == MaterialSource.kCustom)
        mOriginalMaterials.add(style.Materials);
      else if (id != null && id != ElementId.InvalidElementId)
        mOriginalMaterials.add(id.IntegerValue);
      // With an override the current materials stay, but the originals are still refreshed, so a
      // later resetMaterials restores the new values.
      if (mbHasMaterialsDataOverride)
        return ResultStatus.kOk;
      mMaterialsData.Materials.Clear();
      mMaterialsData.Materials.add(mOriginalMaterials);
      return ResultStatus.kOk;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual ResultStatus resetMaterials()
    {
      // Drops the user override and copies the original materials back into the materials data.
      mbHasMaterialsDataOverride = false;
      mMaterialsData.Materials.Clear();
      mMaterialsData.Materials.add(mOriginalMaterials);
      return ResultStatus.kOk;
    }

    public double Area
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        return mdArea;
      }
      [MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mdArea = value;
      }
    }

    public double AreaWoReduction
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        return mdAreaWoReduction;
      }
      [MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mdAreaWoReduction = value;
      }
    }

    public int ID
    {
      get
      {
        return mnID;
      }
      set
      {
        mnID = value;
      }
    }

    public SurfaceType Type
    {
      get
      {
        return mType;
      }
      set
      {
        mType = value;
      }
    }

    public string Description
    {
      get
      {
        return msDescription;
      }
      set
      {
        msDescription = value;
      }
    }

    public RrxElementIdArray Elements
    {
      get
      {
        return mElements;
      }
    }

    public virtual Autodesk.Revit.DB.Element Element
    {
      get
      {
        // The first of mElements; getCategoryName needs it for non-main, non-numerical surfaces.
        return mElements.getElementAt(0);
      }
    }

    public RrxMaterialsData MaterialsData
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        return mMaterialsData;
      }
    }

    public RrxMaterialsData MaterialsDataOverride
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        // Returns the same object as MaterialsData, but only while the override flag is set.
        if (mbHasMaterialsDataOverride)
          return mMaterialsData;
        return null;
      }
    }

    public bool HasMaterialsDataOverride
    {
      [MethodImpl(MethodImplOptions.Synchronized)][return: MarshalAs(UnmanagedType.U1)] get
      {
        return mbHasMaterialsDataOverride;
      }
      [param: MarshalAs(UnmanagedType.U1)][MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mbHasMaterialsDataOverride = value;
      }
    }

    public RrxGeProfile Profile
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        return mProfile;
      }
      [MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mProfile = value;
      }
    }

    public RrxArray TouchingProfile
    {
      [MethodImpl(MethodImplOptions.Synchronized)] get
      {
        return mTouchingProfile;
      }
      [MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mTouchingProfile = value;
      }
    }

    public List<int> QuantityIds
    {
      get
      {
        return mQuantityIds;
      }
    }

    [IndexerName("ModifiedMembers")]
    public bool this[RoomSurfaceModifiedFields field]
    {
      [MethodImpl(MethodImplOptions.Synchronized)][return: MarshalAs(UnmanagedType.U1)] get
      {
        // Fields 0 to 2 are tracked. Larger or negative values read as false and writes to them
        // are ignored, since the uint cast turns negatives into large numbers.
        if ((uint) field <= 2U)
          return mModifiedMembers.isModified((uint) field);
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)][MethodImpl(MethodImplOptions.Synchronized)] set
      {
        if ((uint) field > 2U)
          return;
        mModifiedMembers.setModified((uint) field, value);
      }
    }

    public bool Ignore
    {
      [MethodImpl(MethodImplOptions.Synchronized)][return: MarshalAs(UnmanagedType.U1)] get
      {
        return mbIgnore;
      }
      [param: MarshalAs(UnmanagedType.U1)][MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mbIgnore = value;
      }
    }

    public bool DataModifiedInDialog
    {
      [MethodImpl(MethodImplOptions.Synchronized)][return: MarshalAs(UnmanagedType.U1)] get
      {
        return mbDataModifiedInDialog;
      }
      [param: MarshalAs(UnmanagedType.U1)][MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mbDataModifiedInDialog = value;
      }
    }

    public RrxElementIdArray OriginalMaterials
    {
      get
      {
        return mOriginalMaterials;
      }
    }

    public bool AlreadyHighlighted
    {
      [MethodImpl(MethodImplOptions.Synchronized)][return: MarshalAs(UnmanagedType.U1)] get
      {
        return mbAlreadyHighlighted;
      }
      [param: MarshalAs(UnmanagedType.U1)][MethodImpl(MethodImplOptions.Synchronized)] set
      {
        mbAlreadyHighlighted = value;
      }
    }

    /// <summary>
    /// In this class only materials and area are enabled. The dialog methods check this before
    /// adding, filling or reading those rows.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual bool getPropertyEnabled(EProperty prop)
    {
      if (prop == EProperty.kMaterials)
        return true;
      return prop == EProperty.kArea;
    }

    protected double mdArea;
    protected double mdAreaWoReduction;
    /// <summary>
    /// Key for CompareTo, getDataId and the ID lookups in process.
    /// </summary>
    protected int mnID;
    protected SurfaceType mType;
    protected string msDescription;
    /// <summary>
    /// The first entry is the surface's Revit element returned by Element.
    /// </summary>
    protected readonly RrxElementIdArray mElements;
    protected readonly RrxMaterialsData mMaterialsData;
    /// <summary>
    /// While set, setMaterials leaves mMaterialsData alone and MaterialsDataOverride returns it.
    /// </summary>
    protected bool mbHasMaterialsDataOverride;
    /// <summary>
    /// Owned by this object and disposed in destroyFields.
    /// </summary>
    protected RrxGeProfile mProfile;
    /// <summary>
    /// Holds RrxBodyTouchData entries; the context -5 copy clones them one by one.
    /// </summary>
    protected RrxArray mTouchingProfile;
    protected readonly List<int> mQuantityIds;
    protected readonly RrxBitFlag mModifiedMembers;
    protected bool mbIgnore;
    /// <summary>
    /// Set when getDataFromDialog takes a description or area value from a row.
    /// </summary>
    protected bool mbDataModifiedInDialog;
    /// <summary>
    /// Filled by setMaterials; resetMaterials copies it back into mMaterialsData.
    /// </summary>
    protected readonly RrxElementIdArray mOriginalMaterials;
    protected bool mbAlreadyHighlighted;
  }
}
