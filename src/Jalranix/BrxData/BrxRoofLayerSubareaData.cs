/*
 * Stores the quantities of one roof layer subarea and the geometry behind them. The quantities are
 * count, name, sign, thickness, exterior and interior surface, volume, quantity id, ignore flag,
 * quantity type and host quantity id, each addressed by an EFields index. Beside them sit the
 * source element ids and the exterior and interior face lists. registerData passes the field list
 * to the base and then calls registerFields, which builds the property-grid definitions and ties
 * the surface and volume fields to roof layer totals through the sign and count fields.
 * addFacesSurface and addFacesSurfaceExtra fill the face lists, which highlight draws as hatch
 * lines, while the element ids drive element highlighting and isolation. process answers the
 * grid's read-only, not-available and highlight queries mainly from the quantity type, and an edit
 * of the ignore field can go through handleIgnore to subareas with equal quantity ids in the other
 * layers of the same roof.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
/// <summary>
/// Quantity data node whose ParentData is expected to be a BrxRoofLayerData, which in turn has a
/// BrxRoofData as its parent (handleIgnore walks this chain); the Guid attribute fixes the type's
/// identity for interop.
/// </summary>
[Guid("7E161B24-7140-4A0E-8970-3C146FD1B734")]
public class BrxRoofLayerSubareaData : BrxQuantityElementBaseData
{
  /// <summary>
  /// Represents the fields available in BrxRoofLayerSubareaData class.
  /// </summary>
  public enum EFields
  {
    /// <summary>
    /// invalid value
    /// </summary>
    kNone = -1,

    /// <summary>
    /// Number of component.
    /// </summary>
    kCount = 0,

    /// <summary>
    /// Represent the name of the item. Name is a combination of BuildingComponent Number and part#
    /// </summary>
    kName,

    /// <summary>
    /// The sign to be used on the sum
    /// </summary>
    kSign,

    /// <summary>
    /// Thickness of associated object
    /// </summary>
    kThickness,

    /// <summary>
    /// Value of the exterior surface
    /// </summary>
    kExteriorSurface,

    /// <summary>
    /// Value of the interior surface
    /// </summary>
    kInteriorSurface,

    /// <summary>
    /// Value of the volume
    /// </summary>
    kVolume,


    /// <summary>
    /// Id of the group that this quantity belongs to
    /// </summary>
    kQuantityId,

    /// <summary>
    /// If this quantity should be ignored or not
    /// </summary>
    kIgnore,

    /// <summary>
    /// The quantity type ( Roof also is a quantity whose parent is a solid/void info)
    /// </summary>
    kQuantityType,

    /// <summary>
    /// If this quantity is from a subelement, id of the associated host
    /// </summary>
    kHostQuantityId,

    /// <summary>
    /// Invalid value - used as next available index.
    /// </summary>
    kSize
  };

  /// <summary>
  /// Ids of the model elements this subarea was taken from; replaced wholesale by copyFrom,
  /// returned by getDataId for context 2, read by highlight and process, and disposed only on the
  /// explicit Dispose(true) path.
  /// </summary>
  protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();

  // this value will be used only when the parent is a solid or void and the stuff can not be extracted from the building component
  protected readonly List<Jalranix.BrxGeometry.BrxSolid> mSolidSolids = new List<Jalranix.BrxGeometry.BrxSolid>();

  // geometry data
  //
  protected readonly List<Jalranix.BrxGeometry.BrxFaceData> mFacesExteriorSurface = new List<Jalranix.BrxGeometry.BrxFaceData>();
  /// <summary>
  /// Exterior and interior face lists receive three kinds of entries: loop faces from
  /// addFacesSurface, grid-line-only faces and geometry faces from addFacesSurfaceExtra; highlight
  /// counts or draws the list that matches the highlight method.
  /// </summary>
  protected readonly List<Jalranix.BrxGeometry.BrxFaceData> mFacesInteriorSurface = new List<Jalranix.BrxGeometry.BrxFaceData>();


  #region 3. Constructors and Destructor

  /// <summary>
  /// Empty hook run first in Dispose(true), before the base and the element id array are released.
  /// </summary>
  private void OnDispose()
  {
  }

  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose(bool disposing)
  {
    // The nested try/finally blocks keep the order OnDispose, base.Dispose, mElementIds.Dispose
    // and make sure each later step still runs if an earlier one throws.
    if (disposing)
    {
      try
      {
        OnDispose();
      }
      finally
      {
        try
        {
          base.Dispose(disposing);
        }
        finally
        {
          // The element id array is released last, after the base, and only when disposing is
          // true.
          mElementIds.Dispose();
        }
      }
    } // if (disposing)
    else
    {
      // On the finalizer path (disposing false) only the base runs; managed members such as
      // mElementIds are left alone.
      base.Dispose(disposing);
    } // if(disposing) else...
  } // Dispose()

  #endregion // 3. Constructors and Destructor


  #region 6. Callbacks, Event Handlers, and Commands

  /// <summary>
  /// CompareTo() is used to compare this instance to a specified object and return an indication of their relative values. 
  /// Return less than zero if this instnace is less than object, zero if this instance is equal to object, or greater 
  /// than zero if this instance is greater than object. 
  /// </summary>
  /// <param name="obj"> object to compare to</param>
  /// <param name="context"> comparison context. Default is to compare all fields. </param>
  /// <returns> the relative values </returns>
  public override int CompareTo(object obj, int context)
  {
    // set the return value as the base class value.
    int returnValue = base.CompareTo(obj, context);

    // Only the kModifiedFieldNotMultipleEdit context gets the field-by-field check below; every
    // other context returns the base result unchanged.
    if (context != (int)BrxEnums.QuantityDataContextTypes.kModifiedFieldNotMultipleEdit)
      return returnValue;

    // If obj is not a subarea, the base result is returned as is.
    BrxRoofLayerSubareaData pContextData = obj as BrxRoofLayerSubareaData;
    if (pContextData == null)
      return returnValue;

    // The same two locals are reused for each pair of fields; every mismatch returns the base
    // result, and only a full match reaches the final return 0, e.g. exterior 12.5 vs 12.5,
    // interior equal, volume 3.0 vs 3.1 returns the base value.
    double dFirst = 0.0; double dSecond = 0.0;
    // surfaces and volume
    getFieldValue((int)EFields.kExteriorSurface, ref dFirst);
    pContextData.getFieldValue((int)EFields.kExteriorSurface, ref dSecond);
    // Equality of doubles is whatever BrxUtilDb.compare reports as kEquals, not the == operator.
    if (BrxUtilDb.compare(dFirst, dSecond) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    getFieldValue((int)EFields.kInteriorSurface, ref dFirst);
    pContextData.getFieldValue((int)EFields.kInteriorSurface, ref dSecond);
    if (BrxUtilDb.compare(dFirst, dSecond) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    getFieldValue((int)EFields.kVolume, ref dFirst);
    pContextData.getFieldValue((int)EFields.kVolume, ref dSecond);
    if (BrxUtilDb.compare(dFirst, dSecond) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    // Boolean fields are compared as the integers 1 and 0 through the same compare helper.
    bool bFirst = false; bool bSecond = false;
    // sign
    getFieldValue((int)EFields.kSign, ref bFirst);
    pContextData.getFieldValue((int)EFields.kSign, ref bSecond);
    if (BrxUtilDb.compare(bFirst ? 1 : 0, bSecond ? 1 : 0) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    getFieldValue((int)EFields.kThickness, ref dFirst);
    pContextData.getFieldValue((int)EFields.kThickness, ref dSecond);
    if (BrxUtilDb.compare(dFirst, dSecond) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    // Ignore is the last field checked; quantity id, name, count and type take no part in this
    // comparison.
    getFieldValue((int)EFields.kIgnore, ref bFirst);
    pContextData.getFieldValue((int)EFields.kIgnore, ref bSecond);
    if (BrxUtilDb.compare(bFirst ? 1 : 0, bSecond ? 1 : 0) != BrxEnums.CompareStatus.kEquals)
      return returnValue;

    // When all six compared fields match, 0 is returned even if the base comparison gave a nonzero
    // result.
    return 0;
  } // CompareTo()

  #endregion // 6. Callbacks, Event Handlers, and Commands

  #region 8. New / Create

  /// Create a new brep data instance.
  ///
  /// Note that this function and createInstance are basically the same thing, 
  /// but that this one is called explicitly, and that one is stored in the cache 
  /// for future use.
  public override object createNew(BrxEnums.NewDataType newDataType)
  {
    BrxIData pData = null;

    // A new instance is only an empty object of this exact class.
    // Every other request goes through the standard manager, so the concrete type it registers for
    // kRoofLayerSubareaData is the one created.
    if (newDataType == BrxEnums.NewDataType.kNewInstance) {
      return new BrxRoofLayerSubareaData();
    }

    // Any request other than kNewInstance, such as kNewCompleteData from createInstance, needs the
    // standard manager of the internationalization manager; without it a debug message is written
    // and null returned.
    BrxIStandardManager pStandardManager =
      BrxBuildingBookInternationalizationManager.instance().StandardManager;
    if (null == pStandardManager)
    {
      BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxRoofLayerSubareaData"));
      return null;
    }

    pData = null;
    // The manager creates the data for kBbiBasicRoofLayerSubareaData; if the object it produces is
    // not this class or a subclass, the caller gets null after a debug message.
    pStandardManager.createData(ref pData, BrxEnums.DataType.kBbiBasicRoofLayerSubareaData);
    BrxRoofLayerSubareaData pResult = pData as BrxRoofLayerSubareaData;
    if (pResult == null)
    {
      BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxRoofLayerSubareaData"));
      return null;
    }

    return pResult;
  }

  /// <summary>
  /// Copy data from an object to this one.
  /// </summary>
  /// <param name="obj">data to copy from</param>
  /// <param name="context">copy context</param>
  public override void copyFrom(object obj, int context)
  {
    // Copying only happens when obj is a subarea; for any other type nothing is copied, not even
    // the base fields.
    BrxRoofLayerSubareaData pObject = obj as BrxRoofLayerSubareaData;
    if (pObject != null)
    {
      // Each collection is cleared before the source's entries are added, so the result mirrors
      // the source instead of appending to it.
      mElementIds.clear();
      mElementIds.add(pObject.mElementIds);

      mSolidSolids.Clear();
      mSolidSolids.AddRange(pObject.mSolidSolids);
      mFacesExteriorSurface.Clear();
      mFacesExteriorSurface.AddRange(pObject.mFacesExteriorSurface);
      mFacesInteriorSurface.Clear();
      mFacesInteriorSurface.AddRange(pObject.mFacesInteriorSurface);

      // Base fields are copied after the own collections.
      base.copyFrom(obj, context);
    }
  } // copyFrom()

  #endregion // 8. New / Create

  #region 10. Accessors (properties)

  /// <summary>
  /// Returns the live array held by this instance, so changes made through it alter this data and
  /// what highlight and process see.
  /// </summary>
  public BrxElementIdArray ElementIds
  {
    get { return mElementIds; }
  }

      /// <summary>
      /// Represents the faces of the exterior surface. 
      /// </summary>
      public List<Jalranix.BrxGeometry.BrxFaceData> FacesExteriorSurface
  { get { return mFacesExteriorSurface; } }

  /// <summary>
  /// Represents the faces of the interior surface. 
  /// </summary>
  public List<Jalranix.BrxGeometry.BrxFaceData> FacesInteriorSurface
  { get { return mFacesInteriorSurface; } }

  /// <summary>
  /// Represents the solids used when the parent is a solid or void. 
  /// </summary>
  public List<Jalranix.BrxGeometry.BrxSolid> SolidSolids
  { get { return mSolidSolids; } }

  #endregion // 10. Accessors (properties)

  #region 12. getDataId()


  /// <summary>
  /// Any context other than 2 returns the base numeric id mnId.
  /// </summary>
  public override object getDataId(int context)
  {
    // context 2 is the element-id context, as in the other subarea data
    //
    if (2 == context)
      return mElementIds;

    return mnId;
  } // getDataId()

  /// <summary>
  /// This data type value is the key used by createNew, by the cache lookup in createInstance and
  /// by the field group added in registerFields.
  /// </summary>
  public override BrxEnums.DataType getDataType()
  {
    return BrxEnums.DataType.kBbiBasicRoofLayerSubareaData;
  } // getDataType()

  #endregion // 12. getDataId()


  #region 14. UI functions.

  #region 14.2 Manipulate data on UI/Create Properties

  /// <summary>
  /// Create a new dialog, with a grid contents, and a context menu
  /// This function will create a new grid for this kind of objects
  /// It will add the items to the grid and to the context menu
  /// </summary>
  /// <param name="context">Context for the new grid, including the Dialog, and the Data/parent data</param>
  /// <returns>Success or an error code</returns>
  public override BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
  {
    // Each of context, its Properties and the grid view must exist; a missing one fails before any
    // menu or column is created.
    if (context == null)
      return BrxEnums.ResultStatus.kFail;

    if (context.Properties == null)
      return BrxEnums.ResultStatus.kFail;

    if (context.Properties.DataGridView == null)
      return BrxEnums.ResultStatus.kFail;

    // The context menu is built before the base adds the visible columns.
    createContextMenu(context, true, true, true, false, false, false, true);

    //  Add all visible columns of the grid in "base.createProperties(context)".
    //
    base.createProperties(context);

    // Hidden columns are added under the group name "FieldGroupBbiRoofLayerSubarea", the same name
    // registerFields gives the group; the status of this call is returned and the base status is
    // not checked.
    BrxInvisibleColumnsData pInvisibleColumnsData = new BrxInvisibleColumnsData();
    return createInvisiblePropertiesToDialog(
      "FieldGroupBbiRoofLayerSubarea",
      context,
      pInvisibleColumnsData);
  } // createProperties()

  /// <summary>
  /// Updates to this and to the UI after a modification
  /// </summary>
  /// <param name="propertyModified">View property that was modified</param>
  /// <param name="context">Context for the process</param>
  /// <returns>status of the operation</returns>
  public override BrxEnums.ResultStatus onPropertyModified(
    BrxProperties.BrxPropertyBase propertyModified,
    BrxPropertiesContext context)
  {
    // The entries array is reached through property.Parent.Parent; any missing link or a grid that
    // is not a BrxUiPropertyGridView fails, because that grid's Tag carries the dialog answer
    // between edits.
    if (propertyModified == null)
      return BrxEnums.ResultStatus.kFail;

    if (propertyModified.Parent == null)
      return BrxEnums.ResultStatus.kFail;

    BrxProperties.BrxPropertyArrayArray pPropertyEntries = propertyModified.Parent.Parent;
    if (pPropertyEntries == null)
      return BrxEnums.ResultStatus.kFail;

    if (pPropertyEntries.DataGridView == null)
      return BrxEnums.ResultStatus.kFail;

    BrxUi.BrxUiPropertyGridView pPropertyGridView = pPropertyEntries.DataGridView as BrxUi.BrxUiPropertyGridView;
    if (pPropertyGridView == null)
      return BrxEnums.ResultStatus.kFail;

    // Only the ignore field gets the dialog handling; every other field goes straight to the base.
    if (BrxEnums.Fields.kBbiRoofLayerSubareaIgnore == propertyModified.DataField)
    {
      BrxRoofLayerSubareaData pContextData = pPropertyEntries.CurrentData as BrxRoofLayerSubareaData;
      if (pContextData == null)
        return BrxEnums.ResultStatus.kFail;

      // The dialog logic runs only for the kChangeModified context type; other contexts fall
      // through to the base.
      if (context.Type == BrxEnums.PropertiesContextType.kChangeModified)
      {
        BrxEnums.TaskDialogButtons dlgRes = BrxEnums.TaskDialogButtons.kNone;
        // A previous answer stored in Tag is reused, so in multiple editing handleIgnore can skip
        // showing the dialog again.
        if (pPropertyGridView.Tag != null)
          dlgRes = (BrxEnums.TaskDialogButtons)pPropertyGridView.Tag;

        bool bIgnore = false;
        // The ignore value is read from this instance and negated before the call, e.g. a stored
        // false gives bUseIgnore 1 and handleIgnore(true); the call is made on the entries'
        // current data.
        getFieldValue((int)EFields.kIgnore, ref bIgnore);

        byte bUseIgnore = (byte)(!bIgnore ? 1 : 0);
        pContextData.handleIgnore(bUseIgnore == 0 ? false : true, ref dlgRes);

        // The answer is stored back in Tag even when no dialog was shown, so the next edited row
        // sees it.
        pPropertyGridView.Tag = dlgRes; // For multiple editing to not show the message again
        // The kOption4 answer aborts the transaction and the base is not called.
        if (BrxEnums.TaskDialogButtons.kOption4 == dlgRes)
        {
          return BrxEnums.ResultStatus.kTransactionAborted;
        }
      } // if (BrxEnums.PropertiesContextType.kChangeModified == context.Type)
    } // if (BrxEnums.Fields.kQuantitySubareaIgnore == propertyModified.DataField)

    // Every path that does not abort ends in the base handler, which processes the modification
    // itself.
    return base.onPropertyModified(propertyModified, context);
  }// onPropertyModified()

  /// <summary>
  /// This functions updates the UI
  /// </summary>
  /// <param name="context"></param>
  /// <returns></returns>
  public override BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
  {
    // The base fills the visible columns first; on failure its status is returned and hidden
    // columns are not touched.
    BrxEnums.ResultStatus nRes = base.setDataToDialog(context);
    if (BrxEnums.ResultStatus.kOk != nRes)
      return nRes;
    BrxInvisibleColumnsData pInvisibleColumnsData = new BrxInvisibleColumnsData();
    nRes = addInvisiblePropertiesToDialog("FieldGroupBbiRoofLayerSubarea",
      context, pInvisibleColumnsData);
    return nRes;
  }// setDataToDialog()

  #endregion  // 14.2 Manipulate data on UI/Create Properties

  #region 14.3 Data processing

  ///<param name="registerContextData">A received register data context, may contain a context type and registration priority value if it was needed. </param>
  public override void registerData(BrxRegisterContextData registerContextData)
  {
    // A priority query only reports kSubelementData and returns without registering anything.
    if ((registerContextData != null) &&
        (BrxRegisterContextData.EType.kGetRegistrationPriority == registerContextData.Type))
    {
      registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
      return;
    }

    // The configuration lists the eleven fields for the international standard in the same order
    // as EFields from kCount to kHostQuantityId.
    Jalranix.CyvivikData.CyvivikQuantityConfigurationData pData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
    if (pData != null)
    {
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaCount);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaName);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaSign);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaThickness);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaExteriorSurface);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaInteriorSurface);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaVolume);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaQuantityId);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaIgnore);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaQuantityType);
      pData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiRoofLayerSubareaHostQuantityId);

    }
    // The base registers with this configuration, then registerFields adds the field definitions;
    // both run on every call that is not a priority query.
    base.registerData(registerContextData, pData);
    registerFields();
  } // registerData()

  /// <summary>
  /// Highlights or isolates the elements and faces of this subarea.
  /// </summary>
  /// <param name="obj">highlight context</param>
  /// <returns>status of the operation</returns>
  public override BrxEnums.ResultStatus highlight(object obj)
  {
    // A context that is not a BrxHighlightContext yields kFail; the check sits inside the using
    // block so the curve array is still disposed.
    BrxHighlightContext pContext = obj as BrxHighlightContext;
    // One CurveArray serves every face: generateHashLines fills it and addCurves consumes it
    // before the next face.
    using (Autodesk.Revit.DB.CurveArray pCurves = new Autodesk.Revit.DB.CurveArray())
    {
      bool bHighlightBase = true;
      if (pContext == null)
        return BrxEnums.ResultStatus.kFail;

      // Counting pass: only the face count of the chosen surface is added and kOk returned, with
      // no drawing, isolation or base call, e.g. 4 exterior faces with kExteriorSurface add 4;
      // kElement adds nothing.
      if (pContext.CountFacesForHighlightEnabled)
      {
        if (pContext.HighlightMethod == BrxEnums.HighlightMethod.kExteriorSurface)
          pContext.TotalCountOfFacesForHighlight += mFacesExteriorSurface.Count;
        if (pContext.HighlightMethod == BrxEnums.HighlightMethod.kInteriorSurface)
          pContext.TotalCountOfFacesForHighlight += mFacesInteriorSurface.Count;
        return BrxEnums.ResultStatus.kOk;
      }

      if (pContext.HighlightElements)
      {
        // For element highlighting the base highlight is skipped at the end through
        // bHighlightBase.
        if (pContext.HighlightMethod == BrxEnums.HighlightMethod.kElement)
        {
          bHighlightBase = false;
          int iQuantityType = 0;
          getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
          BrxRoofLayerData pLayerData = null;
          // Only the kElementAutomatic quantity type looks at the parent layer; when that layer
          // comes from an original part, its single element id is used instead of this subarea's
          // ids.
          if ((int)BrxEnums.BuildingPartType.kElementAutomatic == iQuantityType)
            pLayerData = ParentData as BrxRoofLayerData;

          if ((pLayerData != null) && pLayerData.IsFromOriginalPart)
          {
            pContext.ElementIds.add(pLayerData.OriginalPartElement.ElementId);
          }
          else
          {
            // Otherwise each stored id that still resolves to an element is added; unresolved ids
            // are skipped.
            int nSize = mElementIds.Size;
            for (int i = 0; i < nSize; ++i)
            {
              Autodesk.Revit.DB.Element pElement = mElementIds.getElementAt(i);
              if (pElement != null)
                pContext.ElementIds.add(pElement.Id);
            }
          }
        }
        else if (pContext.HighlightMethod == BrxEnums.HighlightMethod.kExteriorSurface)
        {
          // Each exterior face is turned into hash lines and handed to the context.
          foreach (Jalranix.BrxGeometry.BrxFaceData pFace in mFacesExteriorSurface)
          {
            pFace.generateHashLines(pContext, pCurves);
            pContext.addCurves(pCurves, 1);
          }
        }
        else if (pContext.HighlightMethod == BrxEnums.HighlightMethod.kInteriorSurface)
        {
          // Same as the exterior branch, over the interior face list.
          foreach (Jalranix.BrxGeometry.BrxFaceData pFace in mFacesInteriorSurface)
          {
            pFace.generateHashLines(pContext, pCurves);
            pContext.addCurves(pCurves, 1);
          }
        }

        // For surface methods the parent layer is highlighted too, with the method set to
        // kUndefined and isolation switched off; both settings are put back afterwards so later
        // steps see the caller's values.
        if (pContext.HighlightMethod != BrxEnums.HighlightMethod.kElement)
        {
          if (pContext.HighlightMethod != BrxEnums.HighlightMethod.kUndefined)
          {
            BrxRoofLayerData pLayerData = ParentData as BrxRoofLayerData;
            if (pLayerData != null)
            {
              BrxEnums.HighlightMethod eMethod = pContext.HighlightMethod;
              pContext.HighlightMethod = BrxEnums.HighlightMethod.kUndefined;
              bool bIsolate = pContext.IsolateElements;
              pContext.IsolateElements = false;
              pLayerData.highlight(pContext);
              pContext.HighlightMethod = eMethod;
              pContext.IsolateElements = bIsolate;
            }
          }
          else
          {
            // kUndefined: starts from the context's transparency ids, adds the related elements of
            // each own element, then removes the ids already in the context so only new ones are
            // passed, together with the context list, to getElementsForIsolate.
            using (BrxElementIdArray pTransparentIds = new BrxElementIdArray())
            {
              pTransparentIds.copyFrom(pContext.ElementToSetTransparencyIds);
              for (int i = 0; i < mElementIds.Count; ++i)
                BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pTransparentIds);
              pTransparentIds.remove(pContext.ElementToSetTransparencyIds);
              BrxBuildingBookManager.instance().getElementsForIsolate(pTransparentIds, pContext.ElementToSetTransparencyIds);
            }
          }
        }
      }

      // Parent isolation: when elements are highlighted and the parent is a roof layer, the layer
      // does the isolation with HighlightElements turned off and then set back to true, and its
      // result is returned unless the base highlight runs and replaces it.
      if (pContext.IsolateElements &&
          (pContext.HighlightIsolateMethod == BrxEnums.HighlightIsolateMethod.kParent))
      {
        BrxRoofLayerData pParentLayerData = null;
        if (pContext.HighlightElements)
          pParentLayerData = ParentData as BrxRoofLayerData;

        if (pParentLayerData != null)
        {
          pContext.HighlightElements = false;
          BrxEnums.ResultStatus eResult = pParentLayerData.highlight(pContext);
          pContext.HighlightElements = true;
          if (bHighlightBase)
            eResult = base.highlight(obj);
          return eResult;
        }

        // Without such a parent, the isolate ids are collected the same way as the transparency
        // ids above: existing plus related, minus those already present.
        using (BrxElementIdArray pIsolateIds = new BrxElementIdArray())
        {
          pIsolateIds.copyFrom(pContext.ElementToIsolateIds);
          for (int i = 0; i < mElementIds.Count; ++i)
            BrxUtil.getRelatedElements(mElementIds.getElementAt(i), true, true, pIsolateIds);
          pIsolateIds.remove(pContext.ElementToIsolateIds);
          BrxBuildingBookManager.instance().getElementsForIsolate(pIsolateIds, pContext.ElementToIsolateIds);
        }
      }

      // The base result is not used; this path always reports kOk.
      if (bHighlightBase)
        base.highlight(obj);
      return BrxEnums.ResultStatus.kOk;
    }
  } // highlight()

  /// <summary>
  /// Processes a request on this data.
  /// </summary>
  /// <param name="processType">type of the request</param>
  /// <param name="context">context of the request</param>
  /// <returns>status of the operation</returns>
  public override BrxEnums.ResultStatus process(BrxEnums.ProcessType processType, BrxProcessContextData context)
  {
    // Update is delegated to the base; the base status is ignored and kOk returned.
    if (processType == BrxEnums.ProcessType.kUpdate)
    {
      base.process(BrxEnums.ProcessType.kUpdate, context);
      return BrxEnums.ResultStatus.kOk;
    }

    // For the highlightability query, the method to test comes in context.IntValue; voids are
    // never highlightable.
    if (processType == BrxEnums.ProcessType.kUiCanBeHighlighted)
    {
      BrxEnums.HighlightMethod eMethod = (BrxEnums.HighlightMethod)context.IntValue;
      int iQuantityType = -1;
      getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
      if ((int)BrxEnums.BuildingPartType.kVoid == iQuantityType)
        return BrxEnums.ResultStatus.kNotExecutable;

      // Only element highlighting is checked here; the other methods are answered by the base.
      if (eMethod != BrxEnums.HighlightMethod.kElement)
        return base.process(BrxEnums.ProcessType.kUiCanBeHighlighted, context);

      Autodesk.Revit.DB.Element pElement = null;
      if ((int)BrxEnums.BuildingPartType.kElementAutomatic == iQuantityType)
      {
        // For automatic quantities, the element is taken from the grandparent: this layer's
        // parent, which must also be quantity data.
        BrxQuantityElementBaseData pData = mParentData as BrxQuantityElementBaseData;
        if (pData == null)
          return BrxEnums.ResultStatus.kFail;
        if (pData.ParentData == null)
          return BrxEnums.ResultStatus.kFail;

        pData = pData.ParentData as BrxQuantityElementBaseData;
        pElement = pData.ElementId.getElement();
      }
      else
      {
        // The loop overwrites pElement on each step, so the result depends only on the last stored
        // id; an empty array leaves it null and gives kNotFound.
        int nSize = mElementIds.Size;
        for (int i = 0; i < nSize; ++i)
          pElement = mElementIds.getElementAt(i);
      }

      if (pElement == null)
        return BrxEnums.ResultStatus.kNotFound;
      return BrxEnums.ResultStatus.kOk;
    }

    // Read-only query: a failed read of the quantity type is returned as is.
    if (processType == BrxEnums.ProcessType.kUiReadOnly)
    {
      int iQuantityType = -1;
      BrxEnums.ResultStatus eRes = getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
      if (eRes != BrxEnums.ResultStatus.kOk)
        return eRes;

      // Voids report 0 for every field; other types report 1 only for thickness, volume and the
      // two surfaces, e.g. the name field of an automatic subarea gets 0.
      if ((int)BrxEnums.BuildingPartType.kVoid == iQuantityType)
      {
        context.IntValue = 0;
      }
      else
      {
        if (context == null)
          return BrxEnums.ResultStatus.kFail;
        BrxFieldDefinitionData pFieldDefinitionData = context.FieldDefinitionData;
        if (pFieldDefinitionData == null)
          return BrxEnums.ResultStatus.kFail;

        switch (pFieldDefinitionData.DataField)
        {
          case BrxEnums.Fields.kBbiRoofLayerSubareaThickness:
          case BrxEnums.Fields.kBbiRoofLayerSubareaVolume:
          case BrxEnums.Fields.kBbiRoofLayerSubareaExteriorSurface:
          case BrxEnums.Fields.kBbiRoofLayerSubareaInteriorSurface:
            context.IntValue = 1;
            break;
          default:
            context.IntValue = 0;
            break;
        }
      }
    }
    else if (processType == BrxEnums.ProcessType.kUiNotAvailable)
    {
      // Not-available query: voids flag only thickness and automatic subareas flag only ignore;
      // other quantity types leave IntValue as the caller set it.
      int iQuantityType = -1;
      if (context == null)
        return BrxEnums.ResultStatus.kFail;
      BrxFieldDefinitionData pFieldDefinitionData = context.FieldDefinitionData;
      if (pFieldDefinitionData == null)
        return BrxEnums.ResultStatus.kFail;

      BrxEnums.Fields eField = pFieldDefinitionData.DataField;
      BrxEnums.ResultStatus eRes = getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
      if (eRes != BrxEnums.ResultStatus.kOk)
        return eRes;

      if ((int)BrxEnums.BuildingPartType.kVoid == iQuantityType)
        context.IntValue = (eField == BrxEnums.Fields.kBbiRoofLayerSubareaThickness) ? 1 : 0;
      else if ((int)BrxEnums.BuildingPartType.kElementAutomatic == iQuantityType)
        context.IntValue = (eField == BrxEnums.Fields.kBbiRoofLayerSubareaIgnore) ? 1 : 0;

      // A surface field is also flagged when its own stored value compares equal to -9999.0; this
      // comes after the type rule and overrides it, e.g. a void's exterior field first gets 0 and
      // then 1.
      double dValue = -1.0;
      eRes = getFieldValue((int)EFields.kExteriorSurface, ref dValue);
      if (eRes != BrxEnums.ResultStatus.kOk)
        return eRes;
      if ((eField == BrxEnums.Fields.kBbiRoofLayerSubareaExteriorSurface) &&
          (BrxUtilDb.compare(dValue, -9999.0) == BrxEnums.CompareStatus.kEquals))
        context.IntValue = 1;

      dValue = -1.0;
      eRes = getFieldValue((int)EFields.kInteriorSurface, ref dValue);
      if (eRes != BrxEnums.ResultStatus.kOk)
        return eRes;
      if ((eField == BrxEnums.Fields.kBbiRoofLayerSubareaInteriorSurface) &&
          (BrxUtilDb.compare(dValue, -9999.0) == BrxEnums.CompareStatus.kEquals))
        context.IntValue = 1;
    }
    else if (processType == BrxEnums.ProcessType.kUiGetSupportedHighlightMethods)
    {
      // Element and both surface methods are always offered; kSolids is added only when
      // context.FoundData is set, and the list goes back through ExtraData.
      BrxIntArray pMethods = new BrxIntArray();
      pMethods.Add((int)BrxEnums.HighlightMethod.kElement);
      pMethods.Add((int)BrxEnums.HighlightMethod.kExteriorSurface);
      pMethods.Add((int)BrxEnums.HighlightMethod.kInteriorSurface);
      if (context.FoundData)
        pMethods.Add((int)BrxEnums.HighlightMethod.kSolids);
      context.ExtraData = pMethods;
    }

    // Any process type not handled above ends with kOk.
    return BrxEnums.ResultStatus.kOk;
  } // process()

  /// <summary>
  /// Maps global field ids to this class's EFields indexes for the double fields; any other id
  /// gives kOutOfRange.
  /// </summary>
  public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
  {
    if ((int)BrxEnums.Fields.kBbiRoofLayerSubareaExteriorSurface == nIndex)
      return getFieldValueExt((int)EFields.kExteriorSurface, ref dValue);
    if ((int)BrxEnums.Fields.kBbiRoofLayerSubareaInteriorSurface == nIndex)
      return getFieldValueExt((int)EFields.kInteriorSurface, ref dValue);
    if ((int)BrxEnums.Fields.kBbiRoofLayerSubareaVolume == nIndex)
      return getFieldValueExt((int)EFields.kVolume, ref dValue);
    return BrxEnums.ResultStatus.kOutOfRange;
  } // getGeneralFieldValueExt()

  /// <summary>
  /// Integer overload: only the quantity type is mapped.
  /// </summary>
  public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
  {
    if ((int)BrxEnums.Fields.kBbiRoofLayerSubareaQuantityType == nIndex)
      return getFieldValueExt((int)EFields.kQuantityType, ref dValue);
    return BrxEnums.ResultStatus.kOutOfRange;
  } // getGeneralFieldValueExt()

  /// <summary>
  /// Boolean overload: only the ignore flag is mapped.
  /// </summary>
  public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
  {
    if ((int)BrxEnums.Fields.kBbiRoofLayerSubareaIgnore == nIndex)
      return getFieldValueExt((int)EFields.kIgnore, ref bValue);
    return BrxEnums.ResultStatus.kOutOfRange;
  } // getGeneralFieldValueExt()

  /// <summary>
  /// Adds a face built from the given curve loops to the exterior or interior surface.
  /// </summary>
  public BrxEnums.ResultStatus addFacesSurface(Autodesk.Revit.DB.CurveArrArray faceArray, Autodesk.Revit.DB.Curve curve,
    Autodesk.Revit.DB.XYZ normal, EFaceType faceType, bool bExterior)
  {
    // Only faceArray is checked; the steps below change it in place, converting to lines and arcs,
    // building loops, orienting them and joining collinear curves.
    if (faceArray == null)
      return BrxEnums.ResultStatus.kFail;

    BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);
    BrxGeometryUtils.getCurveLoops(faceArray, true);
    BrxGeometryUtils.orientCurves(faceArray);
    // Joining works on a clone of curve passed by ref, while the face stores the curve that was
    // passed in.
    Autodesk.Revit.DB.Curve pJoinCurve = curve.Clone();
    BrxGeometryUtils.joinCollinearCurves(faceArray, true, true, ref pJoinCurve);

    // All non-null loops go into a single face; the normal is stored normalized and the face type
    // as a byte in Info.
    Jalranix.BrxGeometry.BrxFaceData pFace = new Jalranix.BrxGeometry.BrxFaceData();
    foreach (Autodesk.Revit.DB.CurveArray pLoop in faceArray)
    {
      if (pLoop == null)
        continue;
      pFace.addLoop(pLoop);
    }
    pFace.Curve = curve;
    pFace.Normal = normal.Normalize();
    pFace.Info = (byte)faceType;

    // bExterior chooses the list, and the new face is appended after any existing entries.
    if (bExterior)
      mFacesExteriorSurface.Add(pFace);
    else
      mFacesInteriorSurface.Add(pFace);
    return BrxEnums.ResultStatus.kOk;
  } // addFacesSurface()

  /// <summary>
  /// Adds grid lines and an optional face to the exterior or interior surface.
  /// </summary>
  public BrxEnums.ResultStatus addFacesSurfaceExtra(Autodesk.Revit.DB.CurveArrArray curves, Autodesk.Revit.DB.Face face,
    EFaceType faceType, bool bExterior)
  {
    // Each non-null curve array becomes its own face holding only grid lines, with no face type
    // set.
    if (curves != null)
    {
      foreach (Autodesk.Revit.DB.CurveArray pGridLines in curves)
      {
        if (pGridLines == null)
          continue;

        Jalranix.BrxGeometry.BrxFaceData pGridFace = new Jalranix.BrxGeometry.BrxFaceData();
        pGridFace.GridLines = pGridLines;
        if (bExterior)
          mFacesExteriorSurface.Add(pGridFace);
        else
          mFacesInteriorSurface.Add(pGridFace);
      }
    }

    // An optional model face is added after the grid faces, with its geometry and face type; with
    // both inputs null nothing is added and kOk is still returned.
    if (face != null)
    {
      Jalranix.BrxGeometry.BrxFaceData pFace = new Jalranix.BrxGeometry.BrxFaceData();
      pFace.setGeometry(face);
      pFace.Info = (byte)faceType;
      if (bExterior)
        mFacesExteriorSurface.Add(pFace);
      else
        mFacesInteriorSurface.Add(pFace);
    }
    return BrxEnums.ResultStatus.kOk;
  } // addFacesSurfaceExtra()

  /// <summary>
  /// Registers the field definitions of this data type.
  /// </summary>
  /// <returns></returns>
  public static BrxEnums.ResultStatus registerFields()
  {
    // eRetVal is overwritten by each registration call, so the returned status is that of the last
    // call made.
    BrxEnums.ResultStatus eRetVal = BrxEnums.ResultStatus.kOk;

    BrxFieldsManager pFieldManager = BrxFieldsManager.instance();
    // One string resource, keyed "StrValueNotAvailable", is shared by the thickness and host
    // quantity id definitions as the text for an unset value.
    BrxStringResource pNotAvailable = new BrxStringResource();
    if (pNotAvailable == null)
      return BrxEnums.ResultStatus.kFail;
    pNotAvailable.set("StrValueNotAvailable", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
    if (pFieldManager == null)
      return BrxEnums.ResultStatus.kFail;
    // name
    BrxFieldDefinitionGroupData pUiPropertyGroupData = new BrxFieldDefinitionGroupData();
    if (pUiPropertyGroupData != null)
    {
      // The group name matches the one createProperties and setDataToDialog use for hidden
      // columns.
      pUiPropertyGroupData.Name.set("FieldGroupBbiRoofLayerSubarea", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
      pUiPropertyGroupData.Index = 0;
      eRetVal = pFieldManager.addFieldDefinitionGroup(
        BrxEnums.FieldGroups.kBbiBasicRoofLayerSubarea, // eFieldGroup for any group: Must be matched with the pUiPropertyGroupData's name.
        BrxEnums.DataType.kBbiBasicRoofLayerSubareaData, pUiPropertyGroupData);

      // Count
      BrxFieldDefinitionDataInteger pUiPropertyCount = new BrxFieldDefinitionDataInteger();
      if (pUiPropertyCount != null)
      {
        pUiPropertyCount.Name.set(
          "FieldCount", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyCount.UiGroupData = pUiPropertyGroupData;
        // UiIndex sets the column position (1, 2, 3, 6, 7, 8, 9, 14, 15, 16, 17 across this
        // group), while DataIndex links each definition to its EFields slot.
        pUiPropertyCount.UiIndex = 1;
        pUiPropertyCount.DataIndex = (int)EFields.kCount;
        pUiPropertyCount.UiEditable = true;
        pUiPropertyCount.UIColumnCanBeHidden = false;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaCount,
          pUiPropertyCount);
      }
      // Name
      BrxFieldDefinitionDataString pFieldName = new BrxFieldDefinitionDataString();
      if (pFieldName != null)
      {
        pFieldName.Name.set(
          "FieldElement", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pFieldName.UiGroupData = pUiPropertyGroupData;
        pFieldName.UiIndex = 2;
        pFieldName.DataIndex = (int)EFields.kName;
        pFieldName.UiEditable = true;
        pFieldName.UiProcessModified = false;
        pFieldName.UiReadOnly = false;
        pFieldName.UiProcessReadOnly = true;
        pFieldName.UiMultiEdit = true;
        pFieldName.UIColumnCanBeHidden = false;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaName,
          pFieldName);
      }
      // Sign
      BrxFieldDefinitionDataBoolean pSign = new BrxFieldDefinitionDataBoolean();
      if (pSign != null)
      {
        pSign.Name.set(
          "FieldSign", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pSign.UiGroupData = pUiPropertyGroupData;
        pSign.UiIndex = 3;
        pSign.DataIndex = (int)EFields.kSign;
        pSign.UiEditable = true;
        pSign.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;
        pSign.UiReadOnly = false;
        pSign.UiProcessReadOnly = true;
        pSign.UiMultiEdit = true;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaSign,
          pSign);
      }
      // thickness
      BrxFieldDefinitionDataDouble pUiPropertyThickness = new BrxFieldDefinitionDataDouble();
      if (pUiPropertyThickness != null)
      {
        pUiPropertyThickness.Name.set(
          "FieldThickness", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyThickness.UiGroupData = pUiPropertyGroupData;
        pUiPropertyThickness.UiIndex = 6;
        pUiPropertyThickness.DataIndex = (int)EFields.kThickness;
        pUiPropertyThickness.UiEditable = true;
        pUiPropertyThickness.UiProcessNotAvailable = true;
        pUiPropertyThickness.UiUnits = BrxEnums.Units.kLength;
        pUiPropertyThickness.UiFilterValue = true;
        pUiPropertyThickness.UiProcessModified = true;
        pUiPropertyThickness.UiCanBeOverriden = true;
        pUiPropertyThickness.UiReadOnly = true;
        pUiPropertyThickness.UiProcessReadOnly = true;
        // Thickness is read-only, can be overridden and is filtered with this mask; a filtered
        // value is shown with the "Variable" resource set below.
        pUiPropertyThickness.UIFilterMask = -2.0;
        pUiPropertyThickness.UiShowWhenValueNotSet = pNotAvailable;       
        // validate value
        pUiPropertyThickness.UiValidationArray.add(pFieldManager.ValidatorLength);
        BrxStringResource pFiltered = new BrxStringResource();
        if (pFiltered == null)
          return BrxEnums.ResultStatus.kFail;
        pFiltered.set("Variable", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyThickness.UiShowWhenFilteredValue = pFiltered;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaThickness,
          pUiPropertyThickness);
      }
      // Quantity Id
      BrxFieldDefinitionDataIntegerArray pUiPropertyQuantityId = new BrxFieldDefinitionDataIntegerArray();
      if (pUiPropertyQuantityId != null)
      {
        pUiPropertyQuantityId.Name.set(
          "FieldQuantityId", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyQuantityId.UiGroupData = pUiPropertyGroupData;
        pUiPropertyQuantityId.UiIndex = 14;
        pUiPropertyQuantityId.DataIndex = (int)EFields.kQuantityId;
        pUiPropertyQuantityId.UiEditable = true;
        pUiPropertyQuantityId.Sorted = true;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaQuantityId,
          pUiPropertyQuantityId);
      }
      // Ignore
      BrxFieldDefinitionDataBoolean pUiPropertyIgnore = new BrxFieldDefinitionDataBoolean();
      if (pUiPropertyIgnore != null)
      {
        pUiPropertyIgnore.Name.set(
          "FieldIgnore", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyIgnore.UiGroupData = pUiPropertyGroupData;
        pUiPropertyIgnore.UiIndex = 15;
        pUiPropertyIgnore.DataIndex = (int)EFields.kIgnore;
        pUiPropertyIgnore.UiEditable = true;
        pUiPropertyIgnore.UiReadOnly = false;
        pUiPropertyIgnore.UiProcessModified = true;
        pUiPropertyIgnore.UiProcessReadOnly = true;
        pUiPropertyIgnore.UiProcessNotAvailable = true;
        pUiPropertyIgnore.UiMultiEdit = true;
        pUiPropertyIgnore.UiValidationArray.add(pFieldManager.ValidatorBool);      
        pUiPropertyIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
        pUiPropertyIgnore.UIColumnCanBeHidden = false;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaIgnore,
          pUiPropertyIgnore);
        // The group records its ignore definition so the grid can find the ignore field of this
        // data type.
        pUiPropertyGroupData.IgnoreFieldDefinitionData = pUiPropertyIgnore;
      }

      // Quantity Type
      BrxFieldDefinitionDataInteger pUiPropertyQuantityType = new BrxFieldDefinitionDataInteger();
      if (pUiPropertyQuantityType != null)
      {
        pUiPropertyQuantityType.Name.set(
          "FieldQuantityType", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyQuantityType.UiGroupData = pUiPropertyGroupData;
        pUiPropertyQuantityType.UiIndex = 16;
        pUiPropertyQuantityType.DataIndex = (int)EFields.kQuantityType;
        pUiPropertyQuantityType.UiEditable = true;
        pUiPropertyQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kHex;
        BrxUi.BrxBuildingPartTypeEnumHandleData pEnumHandleData = new BrxUi.BrxBuildingPartTypeEnumHandleData();
        pUiPropertyQuantityType.EnumHandleData = pEnumHandleData;
        // The quantity type is shown in hex through the building-part-type enum handler, with
        // kElementAutomatic as the main data id value.
        pUiPropertyQuantityType.MainDataIdValue = (int)BrxEnums.BuildingPartType.kElementAutomatic;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaQuantityType,
          pUiPropertyQuantityType);
        // The group records the quantity type definition as its child data-type field.
        pUiPropertyGroupData.ChildDataTypeFieldDefinitionData = pUiPropertyQuantityType;
      }

      // Host Quantity Id
      BrxFieldDefinitionDataIntegerArray pUiPropertyHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
      if (pUiPropertyHostQuantityId != null)
      {
        pUiPropertyHostQuantityId.Name.set(
          "FieldHostQuantityId", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyHostQuantityId.UiGroupData = pUiPropertyGroupData;
        pUiPropertyHostQuantityId.UiIndex = 17;
        pUiPropertyHostQuantityId.DataIndex = (int)EFields.kHostQuantityId;
        pUiPropertyHostQuantityId.UiEditable = false;
        pUiPropertyHostQuantityId.UiShowWhenValueNotSet = pNotAvailable;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaHostQuantityId,
          pUiPropertyHostQuantityId);
      }

      BrxFieldDefinitionDataDouble pUiPropertyExteriorSurface = new BrxFieldDefinitionDataDouble();
      // The exterior definition is created before its calculation data so the roof layer exterior
      // surface field can be linked to it, together with the sign and count definitions made
      // earlier; this relies on that order.
      BrxFieldCalculationData pFieldCalculationData =
        BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiRoofLayerExteriorSurface,
        BrxFieldCalculationData.EType.kIgnoreSignCount);
      if (pFieldCalculationData != null)
      {
        pFieldCalculationData.ChildFieldDefinitionData = pUiPropertyExteriorSurface;
        pFieldCalculationData.ChildSignFieldDefinitionData = pSign;
        pFieldCalculationData.ChildCountFieldDefinitionData = pUiPropertyCount;
      }
      if (pUiPropertyExteriorSurface != null)
      {
        pUiPropertyExteriorSurface.Name.set(
          "FieldExteriorSurface", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyExteriorSurface.UiGroupData = pUiPropertyGroupData;
        pUiPropertyExteriorSurface.UiIndex = 7;
        pUiPropertyExteriorSurface.DataIndex = (int)EFields.kExteriorSurface;
        pUiPropertyExteriorSurface.UiEditable = true;
        pUiPropertyExteriorSurface.UiProcessModified = true;
        pUiPropertyExteriorSurface.UiCanBeOverriden = true;
        pUiPropertyExteriorSurface.UiProcessCanBeOverriden = true;
        pUiPropertyExteriorSurface.UiReadOnly = true;
        pUiPropertyExteriorSurface.UiProcessReadOnly = true;
        pUiPropertyExteriorSurface.UiProcessNotAvailable = true;
        pUiPropertyExteriorSurface.UiValidationArray.add(pFieldManager.ValidatorArea);      
        pUiPropertyExteriorSurface.UiUnits = BrxEnums.Units.kArea;
        pUiPropertyExteriorSurface.UiMultiEdit = true;
        pUiPropertyExteriorSurface.FieldCalculationData = pFieldCalculationData;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaExteriorSurface,
          pUiPropertyExteriorSurface);
      }

      // Same link as the exterior surface, for the roof layer interior surface and this subarea's
      // interior field.
      BrxFieldDefinitionDataDouble pUiPropertyInteriorSurface = new BrxFieldDefinitionDataDouble();
      BrxFieldCalculationData pFieldCalculationDataInterior =
        BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiRoofLayerInteriorSurface,
        BrxFieldCalculationData.EType.kIgnoreSignCount);
      if (pFieldCalculationDataInterior != null)
      {
        pFieldCalculationDataInterior.ChildFieldDefinitionData = pUiPropertyInteriorSurface;
        pFieldCalculationDataInterior.ChildSignFieldDefinitionData = pSign;
        pFieldCalculationDataInterior.ChildCountFieldDefinitionData = pUiPropertyCount;
      }
      if (pUiPropertyInteriorSurface != null)
      {
        pUiPropertyInteriorSurface.Name.set(
          "FieldInteriorSurface", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyInteriorSurface.UiGroupData = pUiPropertyGroupData;
        pUiPropertyInteriorSurface.UiIndex = 8;
        pUiPropertyInteriorSurface.DataIndex = (int)EFields.kInteriorSurface;
        pUiPropertyInteriorSurface.UiEditable = true;
        pUiPropertyInteriorSurface.UiProcessModified = true;
        pUiPropertyInteriorSurface.UiCanBeOverriden = true;
        pUiPropertyInteriorSurface.UiProcessCanBeOverriden = true;
        pUiPropertyInteriorSurface.UiReadOnly = true;
        pUiPropertyInteriorSurface.UiProcessReadOnly = true;
        pUiPropertyInteriorSurface.UiProcessNotAvailable = true;
        pUiPropertyInteriorSurface.UiValidationArray.add(pFieldManager.ValidatorArea);      
        pUiPropertyInteriorSurface.UiUnits = BrxEnums.Units.kArea;
        pUiPropertyInteriorSurface.UiMultiEdit = true;
        pUiPropertyInteriorSurface.FieldCalculationData = pFieldCalculationDataInterior;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaInteriorSurface,
          pUiPropertyInteriorSurface);
      }

      // volume
      BrxFieldDefinitionDataDouble pUiPropertyVolume = new BrxFieldDefinitionDataDouble();
      // Same link for the roof layer volume; unlike the surfaces, volume has no not-available
      // processing.
      BrxFieldCalculationData pFieldCalculationDataVolume =
        BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiRoofLayerVolume,
        BrxFieldCalculationData.EType.kIgnoreSignCount);
      if (pFieldCalculationDataVolume != null)
      {
        pFieldCalculationDataVolume.ChildFieldDefinitionData = pUiPropertyVolume;
        pFieldCalculationDataVolume.ChildSignFieldDefinitionData = pSign;
        pFieldCalculationDataVolume.ChildCountFieldDefinitionData = pUiPropertyCount;
      }
      if (pUiPropertyVolume != null)
      {
        pUiPropertyVolume.Name.set(
          "FieldVolume", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kNeutral);
        pUiPropertyVolume.UiGroupData = pUiPropertyGroupData;
        pUiPropertyVolume.UiIndex = 9;
        pUiPropertyVolume.DataIndex = (int)EFields.kVolume;
        pUiPropertyVolume.UiEditable = true;
        pUiPropertyVolume.UiProcessModified = true;
        pUiPropertyVolume.UiCanBeOverriden = true;
        pUiPropertyVolume.UiProcessCanBeOverriden = true;
        pUiPropertyVolume.UiReadOnly = true;
        pUiPropertyVolume.UiProcessReadOnly = true;
        pUiPropertyVolume.UiValidationArray.add(pFieldManager.ValidatorVolume);
        pUiPropertyVolume.UiUnits = BrxEnums.Units.kVolume;
        pUiPropertyVolume.UiMultiEdit = true;
        pUiPropertyVolume.FieldCalculationData = pFieldCalculationDataVolume;
        eRetVal = pFieldManager.addFieldDefinition(
          BrxEnums.Fields.kBbiRoofLayerSubareaVolume,
          pUiPropertyVolume);
      }
    }
    // Returns the status of the last addFieldDefinition call.
    return eRetVal;
  } //  registerFields()

  #endregion // 14.3 Data processing

  #endregion // 14. UI functions.

  /// <summary>
  /// The cached prototype for this data type creates the new data through the standard manager.
  /// Without a prototype the result is null.
  /// </summary>
  public static BrxRoofLayerSubareaData createInstance()
  {
    // A cached prototype is needed; if no subarea is cached under this data type, null is
    // returned.
    BrxRoofLayerSubareaData pObject = BrxCacheManager.getObject(BrxEnums.DataType.kBbiBasicRoofLayerSubareaData) as BrxRoofLayerSubareaData;
    if (pObject == null)
      return null;

    // kNewCompleteData sends createNew down the standard manager path, not the empty-object path.
    return pObject.createNew(BrxEnums.NewDataType.kNewCompleteData) as BrxRoofLayerSubareaData;
  } // createInstance()

  /// <summary>
  /// Each link is required: the resource manager, the parent layer and the roof above it; a missing
  /// one fails before any comparison, and voids return kOk with no dialog.
  /// </summary>
  protected BrxEnums.ResultStatus handleIgnore(bool bIgnore, ref BrxEnums.TaskDialogButtons dlgRes)
  {
    var pLocalizationManager = BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
    if (null == pLocalizationManager)
      return BrxEnums.ResultStatus.kFail;

    BrxRoofLayerData pParentData = mParentData as BrxRoofLayerData;
    if (pParentData == null)
      return BrxEnums.ResultStatus.kFail;

    BrxRoofData pRoof = pParentData.ParentData as BrxRoofData;
    if (pRoof == null)
      return BrxEnums.ResultStatus.kFail;

    int iQuantityType = -1;
    BrxIntArray pIdIgnore = null;
    BrxIntArray pIdCompare = null;
    getFieldValue((int)EFields.kQuantityType, ref iQuantityType);
    if ((int)BrxEnums.BuildingPartType.kVoid == iQuantityType)
      return BrxEnums.ResultStatus.kOk;
    pIdIgnore = null;
    BrxQuantityDataArray pRoofLayers = null;
    BrxQuantityDataArray pSubareas = null;
    // A roof with one layer or none returns here, since there is no other layer to compare
    // against.
    BrxEnums.ResultStatus eRetVal = pRoof.getFieldValue((int)BrxRoofData.EFields.kLayers, ref pRoofLayers);
    if ((pRoofLayers != null) && (pRoofLayers.size() <= 1))
      return eRetVal; // We don't do similar calculation for one component as there's nothing to compare it with


    // Counts the layers, including this one, that hold a subarea with the same quantity id; each
    // layer counts at most once because of the break, and the outer loop stops at two.
    int iCheckIdsToIgnore = 0;
    eRetVal = getFieldValue((int)EFields.kQuantityId, ref pIdIgnore);
    if (null == pIdIgnore)
      return BrxEnums.ResultStatus.kFail;
    // Quantity ids are compared by their string form, e.g. [3, 7] matches another [3, 7] but not
    // [3]; a subarea with no id array fails the whole call.
    for (int roof = 0; roof < pRoofLayers.size(); ++roof)
    {
      pParentData = pRoofLayers.getAt(roof) as BrxRoofLayerData;
      if (null == pParentData)
        continue;

        eRetVal = pParentData.getFieldValue((int)BrxRoofLayerData.EFields.kSubareas, ref pSubareas);
        if (null == pSubareas)
          continue;
        for (int comp = 0; comp < pSubareas.size(); ++comp)
        {
          BrxRoofLayerSubareaData pSubareaData = pSubareas.getAt(comp) as BrxRoofLayerSubareaData;
          if (null == pSubareaData)
            continue;

          eRetVal = pSubareaData.getFieldValue((int)EFields.kQuantityId, ref pIdCompare);
          if (null == pIdCompare)
            return BrxEnums.ResultStatus.kFail;

          // compare    
          if (string.Compare(pIdIgnore.ToString(), pIdCompare.ToString()) != 0)
            continue;

          // we found one that matches, no need then for the message
          iCheckIdsToIgnore++;
          break;
        }

        // No need to check another roof when the list includes more than one element
        if (iCheckIdsToIgnore > 1)
          break;
    }

    // With one matching layer or none, no dialog is shown and the value is left to the normal
    // edit.
    if (iCheckIdsToIgnore <= 1)
      return eRetVal;

    // An answer already given during multiple editing (options 1, 3 or 4) is reused; otherwise a
    // task dialog is shown, with ignore or consider texts chosen by bIgnore and option 3 as the
    // default.
    switch (dlgRes)
    {
      case BrxEnums.TaskDialogButtons.kOption1:
      case BrxEnums.TaskDialogButtons.kOption3:
      case BrxEnums.TaskDialogButtons.kOption4:
        break;
      default:
        dlgRes = BrxEnums.TaskDialogButtons.kNone;
        if (bIgnore)
          dlgRes = BrxUi.BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUi.BrxUiManager.instance().getCurrentDialog(), pLocalizationManager.getString("TaskDialog_Title_IgnoreSubarea"), pLocalizationManager.getString("TaskDialog_IgnoreSubarea_MainInstructions"), null, BrxEnums.TaskDialogButtons.kOption3, pLocalizationManager.getString("TaskDialog_IgnoreSubareaAllComponents"), pLocalizationManager.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"), pLocalizationManager.getString("TaskDialog_IgnoreSubareaThisComponent"), pLocalizationManager.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"), null, null, null, null, BrxEnums.TaskDialogButtons.kOption4);
        else
          dlgRes = BrxUi.BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUi.BrxUiManager.instance().getCurrentDialog(), pLocalizationManager.getString("TaskDialog_Title_ConsiderSubarea"), pLocalizationManager.getString("TaskDialog_ConsiderSubarea_MainInstructions"), null, BrxEnums.TaskDialogButtons.kOption3, pLocalizationManager.getString("TaskDialog_ConsiderSubareaAllComponents"), pLocalizationManager.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"), pLocalizationManager.getString("TaskDialog_ConsiderSubareaThisComponent"), pLocalizationManager.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"), null, null, null, null, BrxEnums.TaskDialogButtons.kOption4);
        break;
    }

    // Option 1 applies bIgnore to the first matching subarea of each layer and adds the ignore
    // field to its sorted ModifiedFields list; this subarea is included when it is the first match
    // in its own layer.
    if (BrxEnums.TaskDialogButtons.kOption1 == dlgRes)
    {
      eRetVal = getFieldValue((int)EFields.kQuantityId, ref pIdIgnore);
      if (null == pIdIgnore)
        return BrxEnums.ResultStatus.kFail;
      for (int roof = 0; roof < pRoofLayers.size(); ++roof)
      {
        pParentData = pRoofLayers.getAt(roof) as BrxRoofLayerData;
        if (null == pParentData)
          continue;

          eRetVal = pParentData.getFieldValue((int)BrxRoofLayerData.EFields.kSubareas, ref pSubareas);
          if (null == pSubareas)
            continue;
          for (int comp = 0; comp < pSubareas.size(); ++comp)
          {
            BrxRoofLayerSubareaData pSubareaData = pSubareas.getAt(comp) as BrxRoofLayerSubareaData;
            if (null == pSubareaData)
              continue;

            eRetVal = pSubareaData.getFieldValue((int)EFields.kQuantityId, ref pIdCompare);
            if (null == pIdCompare)
              return BrxEnums.ResultStatus.kFail;

            // compare    
            if (string.Compare(pIdIgnore.ToString(), pIdCompare.ToString()) != 0)
              continue;

            // we found one that matches, apply the same value to it
            pSubareaData.setFieldValue((int)EFields.kIgnore, bIgnore);
            pSubareaData.ModifiedFields.addSorted((int)BrxEnums.Fields.kBbiRoofLayerSubareaIgnore);
            break;
          }
      }
    }

    // Returns the status of the last field read, not whether any value was changed.
    return eRetVal;
  }
} // class BrxRoofLayerSubareaData
} // namespace Jalranix.BrxData
