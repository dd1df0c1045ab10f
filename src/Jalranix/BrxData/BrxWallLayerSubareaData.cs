/*
 * Holds the quantity data for one subarea of a wall layer. It keeps the element ids it came from,
 * its solids, and the inner and outer reveal faces built from boundary curves. It plugs into the
 * shared quantity-data framework by overriding the base hooks. Those hooks cover comparison,
 * copying, property-grid display and editing, registration, calculation-flag queries and Revit
 * highlighting. It uses its parent wall layer and grandparent wall data for context.
 * registerFields builds the field definitions whose DataIndex values line up with EFields and
 * EFieldsDEU. handleIgnore can spread an Ignore change to matching subareas in other layers of the
 * same wall, after asking the user once.
 */
#region Namespaces
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
#endregion

namespace Jalranix.BrxData
{
  /// <summary>
  /// Subarea level of the wall quantity hierarchy: its ParentData is expected to be a
  /// BrxWallLayerData, whose ParentData is a BrxWallData. Several methods walk that chain and
  /// return kInvalidInput when either cast fails.
  /// </summary>
  [System.Runtime.InteropServices.Guid("2F6B916C-67F2-460A-8300-0F8AD096F59D")]
  public class BrxWallLayerSubareaData : BrxQuantityElementBaseData
  {
    #region Constructors

    #endregion Constructors

    #region Enums

    /// <summary>
    /// Data slot indices used with getFieldValue/setFieldValue and as DataIndex in registerFields.
    /// Counting from kCount = 0, kSize ends up as 14, and kCircumference takes EFieldsDEU.kSize
    /// (16), so kSideArea is 17.
    /// </summary>
    public enum EFields
    {
      kNone = -1,
      kCount,
      kName,
      kSign,
      kThickness,
      kLength,
      kHeight,
      kArea,
      kVolume,
      kInnerReveals,
      kOuterReveals,
      kQuantityId,
      kIgnore,
      kQuantityType,
      kHostQuantityId,
      kSize,
      kCircumference = EFieldsDEU.kSize,
      kSideArea
    }

    /// <summary>
    /// German VOB slots continue right after the international ones: kAreaVOB = EFields.kSize = 14,
    /// kVolumeVOB = 15, and kSize = 16 marks the end. Adding an EFields member before kSize shifts
    /// all of these values and EFields.kCircumference with them.
    /// </summary>
    public enum EFieldsDEU
    {
      kAreaVOB = EFields.kSize,
      kVolumeVOB,

      kSize
    }

    #endregion Enums

    #region Overrides

    /// <summary>
    /// Only for context 5 does this refine the base result. It returns 0 when the two subareas
    /// agree on area, volume, inner and outer reveals, sign, height, length, thickness and ignore.
    /// Any difference, or a non-subarea argument, falls back to the base comparison.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
      int nRes = base.CompareTo(obj, context);
      // Every other context uses the base ordering unchanged.
      if (context != 5)
        return nRes;

      BrxWallLayerSubareaData otherSubareaData = obj as BrxWallLayerSubareaData;
      if (otherSubareaData == null)
        return nRes;

      // The same two locals are reused for each double field in turn. Each read overwrites both
      // before the comparison, so no value carries over between checks.
      double dValue = 0.0, dValueOther = 0.0;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, ref dValueOther);
      // Doubles are compared through BrxUtilDb.compare rather than ==, so values within that
      // helper's tolerance count as equal.
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kVolume, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kVolume, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kInnerReveals, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kInnerReveals, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kOuterReveals, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kOuterReveals, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      // Booleans are mapped to 1 or 0 so that the same numeric compare helper can be used for
      // them.
      bool bRes = false, bResOther = false;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kSign, ref bRes);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kSign, ref bResOther);
      if (BrxUtilDb.compare(bRes ? 1 : 0, bResOther ? 1 : 0) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kHeight, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kHeight, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kThickness, ref dValue);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kThickness, ref dValueOther);
      if (BrxUtilDb.compare(dValue, dValueOther) != BrxEnums.CompareStatus.kEquals)
        return nRes;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, ref bRes);
      otherSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, ref bResOther);
      // The ignore flag is the last check. Only when it also matches does the method return 0;
      // otherwise it returns the base result, even if the base said the objects differ.
      return BrxUtilDb.compare(bRes ? 1 : 0, bResOther ? 1 : 0) == BrxEnums.CompareStatus.kEquals ? 0 : nRes;
    }

    /// <summary>
    /// kNewInstance returns a bare new object. Every other NewDataType goes through the standard
    /// manager of the internationalization singleton, which creates the data for
    /// kBbiWallLayerSubareaData. The method returns null when no manager is set or when the created
    /// object is not a BrxWallLayerSubareaData.
    /// </summary>
    public override object createNew(BrxEnums.NewDataType newDataType)
    {
      if (newDataType == BrxEnums.NewDataType.kNewInstance)
        return new BrxWallLayerSubareaData();

      BrxIData pData = null;
      BrxIStandardManager pStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      if (pStandardManager == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", nameof(BrxWallLayerSubareaData)));
        return null;
      }
      // pData is filled by reference. A null or differently typed result is caught by the cast
      // check below.
      pStandardManager.createData(ref pData, BrxEnums.DataType.kBbiWallLayerSubareaData);
      BrxWallLayerSubareaData pWallLayerSubareaData = pData as BrxWallLayerSubareaData;
      if (pWallLayerSubareaData == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", nameof(BrxWallLayerSubareaData)));
        return null;
      }

      return pWallLayerSubareaData;
    }

    /// <summary>
    /// Copies only when obj is a BrxWallLayerSubareaData; otherwise nothing is copied, not even the
    /// base part. The element ids, solids and both reveal face lists are cleared and refilled with
    /// the other object's entries, because the fields are readonly and can't be reassigned.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      BrxWallLayerSubareaData pDataOther = obj as BrxWallLayerSubareaData;
      if (pDataOther != null)
      {
        mElementIds.clear();
        mElementIds.add(pDataOther.mElementIds);
        mSolidSolids.Clear();
        mSolidSolids.AddRange(pDataOther.mSolidSolids);
        mFacesInnerReveals.Clear();
        mFacesInnerReveals.AddRange(pDataOther.mFacesInnerReveals);
        mFacesOuterReveals.Clear();
        mFacesOuterReveals.AddRange(pDataOther.mFacesOuterReveals);

        // The base copy runs after the subarea lists, so base fields are taken from the same
        // source object.
        base.copyFrom(obj, context);
      }
    }

    /// <summary>
    /// Context 2 asks for the element id array itself; every other context gets the inherited mnId.
    /// </summary>
    public override object getDataId(int context)
    {
      if (context == 2)
        return mElementIds;

      return mnId;
    }

    /// <summary>
    /// Fails with kInvalidInput unless the context, its Properties and their DataGridView are all
    /// present. It then adds the context menu and the base properties, and last the hidden columns
    /// of this field group.
    /// </summary>
    public override BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
    {
      if (context == null)
        return BrxEnums.ResultStatus.kInvalidInput;
      if (context.Properties == null)
        return BrxEnums.ResultStatus.kInvalidInput;
      if (context.Properties.DataGridView == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      createContextMenu(context, true, true, true, false, false, false, true);

      base.createProperties(context);

      // Hidden fields for quant elements.
      BrxInvisibleColumnsData pInvisibleCols = new BrxInvisibleColumnsData();
      // The group name must match the one registered in registerFields, or the hidden columns are
      // not found.
      return createInvisiblePropertiesToDialog("FieldGroupBbiWallLayerSubarea", context, pInvisibleCols);
    }

    /// <summary>
    /// Handles a property edit in the grid. It climbs from the property through its parent to the
    /// parent array, and needs that array's DataGridView to be a BrxUiPropertyGridView. Changes to
    /// the Ignore field in a part-construction context go through handleIgnore first; all edits
    /// then reach the base handler, unless the user cancels.
    /// </summary>
    public override BrxEnums.ResultStatus onPropertyModified(BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      if (propertyModified == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      if (propertyModified.Parent == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      // The property's grandparent is the array of arrays that owns the grid and the data row
      // being edited.
      BrxProperties.BrxPropertyArrayArray pParentArray = propertyModified.Parent.Parent;

      if (pParentArray == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      if (pParentArray.DataGridView == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      BrxUiPropertyGridView pPropertyGridView = pParentArray.DataGridView as BrxUiPropertyGridView;

      if (pPropertyGridView == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      if (propertyModified.DataField == BrxEnums.Fields.kBbiWallLayerSubareaIgnore)
      {
        BrxWallLayerSubareaData wallLayerSubareaData = pParentArray.CurrentData as BrxWallLayerSubareaData;
        if (wallLayerSubareaData == null)
          return BrxEnums.ResultStatus.kInvalidInput;

        if (context.Type == BrxEnums.PropertiesContextType.kPartConstruction)
        {
          // The grid view's Tag stores the last dialog answer. Because handleIgnore skips the
          // dialog when dlgRes is already Yes, No or Cancel, later calls that see the stored
          // answer reuse it without asking again.
          BrxEnums.TaskDialogButtons dlgRes = BrxEnums.TaskDialogButtons.kNone;
          if (pPropertyGridView.Tag != null)
            dlgRes = (BrxEnums.TaskDialogButtons)pPropertyGridView.Tag;

          // The value read here comes from this instance, and its negation is passed on as the
          // requested ignore state.
          bool bIgnore = false;
          getFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, ref bIgnore);
          wallLayerSubareaData.handleIgnore(!bIgnore, ref dlgRes);
          pPropertyGridView.Tag = dlgRes;
          // A Cancel answer aborts the transaction and skips the base handler, so the edit is not
          // applied.
          if (dlgRes == BrxEnums.TaskDialogButtons.kCancel)
            return BrxEnums.ResultStatus.kTransactionAborted;
        }
      }
      return base.onPropertyModified(propertyModified, context);
    }


    /// <summary>
    /// Fills the dialog through the base class first and passes on any non-kOk result. On success
    /// it adds the hidden columns for the same field group name used in createProperties.
    /// </summary>
    public override BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      BrxEnums.ResultStatus retVal = base.setDataToDialog(context);
      if (retVal != BrxEnums.ResultStatus.kOk)
        return retVal;

      // Hidden fields for quant elements.
      BrxInvisibleColumnsData pInvisibleCols = new BrxInvisibleColumnsData();
      return addInvisiblePropertiesToDialog("FieldGroupBbiWallLayerSubarea", context, pInvisibleCols);
    }

    /// <summary>
    /// A priority query only reports kSubelementData and returns. Any other call, including a null
    /// context, builds the field configuration, registers it through the base overload and then
    /// registers the field definitions.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
        return;
      }
      // International fields are always listed. The two VOB fields are added under the German
      // standard only.
      Jalranix.CyvivikData.CyvivikQuantityConfigurationData pContextCfgData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
      if (pContextCfgData != null)
      {
        //======================================================
        // Standard lv1_sum
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaCount);
        // The 14 international fields, from count through host quantity id, are added in EFields
        // order, after kCount on the line above.
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaName);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaSign);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaThickness);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaLength);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaHeight);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaArea);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaVolume);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaInnerReveals);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaOuterReveals);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaQuantityId);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaIgnore);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaQuantityType);
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kInternational, BrxEnums.Fields.kBbiWallLayerSubareaHostQuantityId);
        // Standard lv1_mul
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kDeu, BrxEnums.Fields.kBbiWallLayerSubareaAreaVOB);
        // Together with AreaVOB on the line above, these are the only fields tied to
        // BuildingBookStandard.kDeu.
        pContextCfgData.addField(BrxEnums.BuildingBookStandard.kDeu, BrxEnums.Fields.kBbiWallLayerSubareaVolumeVOB);
        //======================================================
      }

      // The configuration must be built before this call, and registerFields runs after it, so
      // both happen on every non-priority call.
      registerData(registerContextData, pContextCfgData);
      registerFields();
    }

    /// <summary>
    /// Drives highlighting for this subarea. Face counting and highlight modes are chosen by the
    /// BrxHighlightContext passed as obj. In quantity selection mode it collects Revit element ids.
    /// In geometry modes it draws hash lines on reveal faces and delegates to the parent layer. It
    /// also handles isolation, and calls the base highlight unless quantity selection already did
    /// the work.
    /// </summary>
    public override BrxEnums.ResultStatus highlight(object obj)
    {
      BrxHighlightContext pHighlightContext = obj as BrxHighlightContext;
      // pGridLines is one scratch CurveArray reused for every face. Each face writes into it and
      // its curves are handed to the context right away.
      using (Autodesk.Revit.DB.CurveArray pGridLines = new Autodesk.Revit.DB.CurveArray())
      {
        bool bCallBaseHighlight = true;

        #region Check the highlight context.

        if (pHighlightContext == null)
          return BrxEnums.ResultStatus.kInvalidInput;

        #endregion Check the highlight context.

        #region Count the faces.

        // In counting mode nothing is drawn. The count of inner or outer reveal faces is added to
        // the running total and the method returns. Example: a total of 4 with 3 inner faces
        // becomes 7 under kInnerReveals.
        if (pHighlightContext.CountFacesForHighlightEnabled)
        {
          if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kInnerReveals)
            pHighlightContext.TotalCountOfFacesForHighlight = mFacesInnerReveals.Count + pHighlightContext.TotalCountOfFacesForHighlight;
          else if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kOuterReveals)
            pHighlightContext.TotalCountOfFacesForHighlight = mFacesOuterReveals.Count + pHighlightContext.TotalCountOfFacesForHighlight;
          return BrxEnums.ResultStatus.kOk;
        }

        #endregion Count the faces.

        #region Highlight the related elements of this quant element.

        if (pHighlightContext.HighlightElements == true)
        {
          #region Highlight for element selection

          // Quantity selection gathers element ids only and turns off the final base highlight.
          if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kQuantitySelection)
          {
            bCallBaseHighlight = false;
            int nHighlightLevel = 0;
            getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref nHighlightLevel);
            bool bOriginalPartAdded = false;
            // At quantity type 3, a parent layer that comes from an original part is shown through
            // that part's element alone, and the subarea's own elements are skipped.
            if (nHighlightLevel == ET_CatWallLayerSubarea)
            {
              BrxWallLayerData parentWallLayerData = this.ParentData as BrxWallLayerData;
              if (parentWallLayerData != null && parentWallLayerData.IsFromOriginalPart)
              {
                pHighlightContext.ElementIds.add(parentWallLayerData.OriginalPartElement.ElementId);
                bOriginalPartAdded = true;
              }
            }
            // Otherwise each stored element is added, skipping null entries, and extra related ids
            // are added depending on the kind of element.
            if (!bOriginalPartAdded)
            {
              int nCount = mElementIds.Size;
              for (int i = 0; i < nCount; i++)
              {
                Autodesk.Revit.DB.Element pElement = mElementIds.getElementAt(i);
                if (pElement == null)
                  continue;
                pHighlightContext.ElementIds.add(pElement.Id);
                // A stacked wall adds its member walls, which the cache manager fills into a
                // temporary ElementArray.
                if (BrxUtil.isElementStackedWall(pElement) == true)
                {
                  using (Autodesk.Revit.DB.ElementArray pStackedWalls = new Autodesk.Revit.DB.ElementArray())
                  {
                    BrxCacheManager.instance().getStackedWallWalls(pElement, pStackedWalls);
                    pHighlightContext.ElementIds.add(pStackedWalls);
                  }
                }
                else if (BrxUtil.isElementCurtainWall(pElement) == true)
                {
                  // A curtain wall adds its grid panels and mullions when the grid and the id
                  // collections are present.
                  CurtainGrid pGrid = BrxUtil.getWallCurtainGrid(pElement as Autodesk.Revit.DB.Wall);
                  if (pGrid != null)
                  {
                    ICollection<ElementId> pPanelIds = BrxUtil.getCurtainGridPanelIds(pGrid);
                    if (pPanelIds != null)
                      pHighlightContext.ElementIds.add(pPanelIds);
                    ICollection<ElementId> pMullionIds = BrxUtil.getCurtainGridMullionIds(pGrid);
                    if (pMullionIds != null)
                      pHighlightContext.ElementIds.add(pMullionIds);
                  }
                }
                else if (i == 0 && (BrxUtil.isReveal(pElement) || BrxUtil.isSweep(pElement)))
                {
                  // A reveal or sweep adds the host wall id, taken from the grandparent wall data,
                  // but only when it is the first stored element.
                  BrxWallLayerData pLayerData = this.ParentData as BrxWallLayerData;
                  if (pLayerData != null)
                  {
                    BrxWallData pWallData = pLayerData.ParentData as BrxWallData;
                    if (pWallData != null)
                      pHighlightContext.ElementIds.add(pWallData.ElementId.ElementId);
                  }
                }
              }
            }
          }

          #endregion Highlight for element selection

          #region Highlight for geometry selection

          else
          {
            // Geometry modes draw hash lines for each face of the chosen reveal side. Other
            // methods draw nothing here.
            if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kInnerReveals)
              foreach (BrxFaceData faceData in mFacesInnerReveals)
              {
                faceData.generateHashLines(pHighlightContext, pGridLines);
                pHighlightContext.addCurves(pGridLines, 1);
              }
            else if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kOuterReveals)
              foreach (BrxFaceData faceData in mFacesOuterReveals)
              {
                faceData.generateHashLines(pHighlightContext, pGridLines);
                pHighlightContext.addCurves(pGridLines, 1);
              }
          }

          #endregion Highlight for geometry selection

          if (pHighlightContext.HighlightMethod != BrxEnums.HighlightMethod.kQuantitySelection)
          {
            #region Set the highlight parent's constructor.

            // An undefined method collects related elements of every stored element into a copy of
            // the transparency ids. The ids already present are removed, so only the new ones are
            // passed to getElementsForIsolate, together with the context's transparency list.
            if (pHighlightContext.HighlightMethod == BrxEnums.HighlightMethod.kUndefined)
            {
              using (BrxElementIdArray pSetTransparencyIdsOther = new BrxElementIdArray())
              {
                pSetTransparencyIdsOther.copyFrom(pHighlightContext.ElementToSetTransparencyIds);
                for (int n = 0; n < mElementIds.Count; n++)
                  BrxUtil.getRelatedElements(mElementIds.getElementAt(n), true, true, pSetTransparencyIdsOther);
                pSetTransparencyIdsOther.remove(pHighlightContext.ElementToSetTransparencyIds);
                BrxBuildingBookManager.instance().getElementsForIsolate(pSetTransparencyIdsOther, pHighlightContext.ElementToSetTransparencyIds);
              }
            }
            else
            {
              // For inner or outer reveals, the parent layer is highlighted with method undefined
              // and isolation off. Both settings are saved first and restored afterwards, so the
              // caller's context is unchanged.
              BrxWallLayerData pWallLayerData = this.ParentData as BrxWallLayerData;
              if (pWallLayerData != null)
              {
                BrxEnums.HighlightMethod eHighlightMethod = pHighlightContext.HighlightMethod;
                pHighlightContext.HighlightMethod = BrxEnums.HighlightMethod.kUndefined;
                bool bIsolateElements = pHighlightContext.IsolateElements;
                pHighlightContext.IsolateElements = false;

                pWallLayerData.highlight(pHighlightContext);
                pHighlightContext.HighlightMethod = eHighlightMethod;
                pHighlightContext.IsolateElements = bIsolateElements;
              }
            }

            #endregion Set the highlight parent's constructor.
          }
        }

        #endregion Highlight the related elements of this quant element.

        // Isolation runs only when IsolateElements is set and the isolate method is kIsolate.
        if (pHighlightContext.IsolateElements == true && pHighlightContext.HighlightIsolateMethod == BrxEnums.HighlightIsolateMethod.kIsolate)
        {
          #region Isolate Part

          BrxWallLayerData pWallLayerData = this.ParentData as BrxWallLayerData;
          // With a parent layer present, the layer handles isolation: HighlightElements is
          // switched off for that call and then back on. The method returns from here, and when
          // the base highlight runs its result replaces the layer's result.
          if (pHighlightContext.HighlightElements == true && pWallLayerData != null)
          {
            pHighlightContext.HighlightElements = false;
            BrxEnums.ResultStatus retVal = pWallLayerData.highlight(pHighlightContext);
            pHighlightContext.HighlightElements = true;

            if (bCallBaseHighlight)
              retVal = base.highlight(obj);

            return retVal;
          }

          // Without a parent layer, related elements are gathered the same way as the transparency
          // ids above, but into the isolate id list.
          using (BrxElementIdArray pIsolateIdsOther = new BrxElementIdArray())
          {
            pIsolateIdsOther.copyFrom(pHighlightContext.ElementToIsolateIds);
            for (int n = 0; n < mElementIds.Count; n++)
              BrxUtil.getRelatedElements(mElementIds.getElementAt(n), true, true, pIsolateIdsOther);
            pIsolateIdsOther.remove(pHighlightContext.ElementToIsolateIds);
            BrxBuildingBookManager.instance().getElementsForIsolate(pIsolateIdsOther, pHighlightContext.ElementToIsolateIds);
          }

          #endregion Isolate Part
        }

        #region Highlight Elements

        // The base highlight runs unless quantity selection turned it off. Its result is ignored
        // and kOk is returned.
        if (bCallBaseHighlight)
          base.highlight(obj);

        return BrxEnums.ResultStatus.kOk;

        #endregion Highlight Elements
      }
    }

    /// <summary>
    /// Type tag that createNew and createInstance use to create this data through the standard
    /// manager and the cache.
    /// </summary>
    public override BrxEnums.DataType getDataType()
    {
      return BrxEnums.DataType.kBbiWallLayerSubareaData;
    }

    /// <summary>
    /// Answers framework queries chosen by processType, mostly by writing a flag to
    /// context.IntValue or a list to context.ExtraData. Unhandled types return kOk.
    /// </summary>
    public override BrxEnums.ResultStatus process(BrxEnums.ProcessType processType, BrxProcessContextData context)
    {
      if (processType == BrxEnums.ProcessType.kShouldCalculateWithCanBeOverriden)
        base.process(BrxEnums.ProcessType.kShouldCalculateWithCanBeOverriden, context);
      else if (processType == BrxEnums.ProcessType.kGetDefaultShouldCalculateWithCanBeOverriden)
      {
        // Default calculation flag: quantity type 5 gives 0 for every field. Any other type gives
        // 1 for the seven measurement fields, thickness through outer reveals, and 0 for the rest.
        int nQuantityType = -1;
        BrxEnums.ResultStatus retVal = getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref nQuantityType);
        if (retVal != BrxEnums.ResultStatus.kOk)
          return retVal;

        if (nQuantityType == ET_DatWallLayerSubarea)
          context.IntValue = 0;
        else
        {
          if (context == null)
            return BrxEnums.ResultStatus.kInvalidInput;

          BrxFieldDefinitionData pFieldDefinitionData = context.FieldDefinitionData;
          if (pFieldDefinitionData == null)
            return BrxEnums.ResultStatus.kInvalidInput;

          BrxEnums.Fields eField = pFieldDefinitionData.DataField;
          switch (eField)
          {
            case BrxEnums.Fields.kBbiWallLayerSubareaThickness:
            case BrxEnums.Fields.kBbiWallLayerSubareaLength:
            case BrxEnums.Fields.kBbiWallLayerSubareaHeight:
            case BrxEnums.Fields.kBbiWallLayerSubareaVolume:
            case BrxEnums.Fields.kBbiWallLayerSubareaArea:
            case BrxEnums.Fields.kBbiWallLayerSubareaInnerReveals:
            case BrxEnums.Fields.kBbiWallLayerSubareaOuterReveals:
              context.IntValue = 1;
              break;

            default:
              context.IntValue = 0;
              break;
          }
        }
        return BrxEnums.ResultStatus.kOk;
      }
      else if (processType == BrxEnums.ProcessType.kShouldCalculateWithoutCanBeOverridenProcessing)
      {
        // Per-field calculation flag. Quantity type 5 sets 1 for thickness, length and height;
        // type 3 sets 1 for ignore only; any other type leaves IntValue as it was. Later checks
        // can still force 1.
        if (context == null)
          return BrxEnums.ResultStatus.kInvalidInput;

        BrxFieldDefinitionData pFieldDefinitionData = context.FieldDefinitionData;
        if (pFieldDefinitionData == null)
          return BrxEnums.ResultStatus.kInvalidInput;

        BrxEnums.Fields eField = pFieldDefinitionData.DataField;

        // ePropertyLevel
        int ePropertyLevel = -1;
        BrxEnums.ResultStatus retVal = getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref ePropertyLevel);
        if (retVal != BrxEnums.ResultStatus.kOk)
          return retVal;

        if (ePropertyLevel == ET_DatWallLayerSubarea)
        {
          if (eField == BrxEnums.Fields.kBbiWallLayerSubareaThickness || eField == BrxEnums.Fields.kBbiWallLayerSubareaLength || eField == BrxEnums.Fields.kBbiWallLayerSubareaHeight)
            context.IntValue = 1;
          else
            context.IntValue = 0;
        }
        else if (ePropertyLevel == ET_CatWallLayerSubarea)
        {
          if (eField == BrxEnums.Fields.kBbiWallLayerSubareaIgnore)
            context.IntValue = 1;
          else
            context.IntValue = 0;
        }

        // dValue is reused for length, height and area. Each read replaces it before its check,
        // and a failed read returns that status.
        double dValue = -1.0;
        BrxEnums.ResultStatus retVal3 = getFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, ref dValue);
        if (retVal3 != BrxEnums.ResultStatus.kOk)
          return retVal3;
        // A negative length or height, or an area equal to -9999.0 by compare, forces 1. Example:
        // the length field at type 3 with a stored length of -1.0 is set to 0 first, then to 1
        // here.
        if (eField == BrxEnums.Fields.kBbiWallLayerSubareaLength && dValue < 0.0)
          context.IntValue = 1;

        BrxEnums.ResultStatus retVal4 = getFieldValue((int)BrxWallLayerSubareaData.EFields.kHeight, ref dValue);
        if (retVal4 != BrxEnums.ResultStatus.kOk)
          return retVal4;
        if (eField == BrxEnums.Fields.kBbiWallLayerSubareaHeight && dValue < 0.0)
          context.IntValue = 1;

        BrxEnums.ResultStatus retVal5 = getFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, ref dValue);
        if (retVal5 != BrxEnums.ResultStatus.kOk)
          return retVal5;
        if (eField == BrxEnums.Fields.kBbiWallLayerSubareaArea && BrxUtilDb.compare(dValue, -9999.0) == BrxEnums.CompareStatus.kEquals)
          context.IntValue = 1;
        return BrxEnums.ResultStatus.kOk;
      }
      else if (processType == BrxEnums.ProcessType.kRelaxFields)
      {
        // Relax fields returns slot indices in this order: height, count, length only when
        // context.FoundData is set, then area and volume. That gives [5, 0, 4, 6, 7] or [5, 0, 6,
        // 7].
        BrxIntArray pIndices = new BrxIntArray();
        pIndices.Add((int)BrxWallLayerSubareaData.EFields.kHeight);
        pIndices.Add((int)BrxWallLayerSubareaData.EFields.kCount);
        if (context.FoundData)
          pIndices.Add((int)BrxWallLayerSubareaData.EFields.kLength);
        pIndices.Add((int)BrxWallLayerSubareaData.EFields.kArea);
        pIndices.Add((int)BrxWallLayerSubareaData.EFields.kVolume);
        context.ExtraData = pIndices;
        return BrxEnums.ResultStatus.kOk;
      }
      else if (processType == BrxEnums.ProcessType.kGraphicsHighlighting)
      {
        #region Get the coloring data.

        // For graphics highlighting, the highlight method arrives through context.IntValue.
        // Quantity type 5 returns kQuantDataCanBeHighlighted right away.
        BrxEnums.HighlightMethod eHighlightMethod = (BrxEnums.HighlightMethod)context.IntValue;
        int nHighlightLevel = -1;
        getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref nHighlightLevel);

        if (nHighlightLevel == ET_DatWallLayerSubarea)
          return BrxEnums.ResultStatus.kQuantDataCanBeHighlighted;

        if (eHighlightMethod == BrxEnums.HighlightMethod.kQuantitySelection)
        {
          Autodesk.Revit.DB.Element pElement = null;
          // At type 3 the element comes from the grandparent quantity data, reached through two
          // ParentData steps. Any break in that chain returns kInvalidInput.
          if (nHighlightLevel == ET_CatWallLayerSubarea)
          {
            BrxQuantityElementBaseData pParentData = mParentData as BrxQuantityElementBaseData;
            if (pParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            if (pParentData.ParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            pParentData = pParentData.ParentData as BrxQuantityElementBaseData;
            if (pParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            pElement = pParentData.ElementId.getElement();
          }
          else
          {
            // Otherwise pElement ends up as the last entry of mElementIds. An empty array leaves
            // it null.
            int nCount = mElementIds.Size;
            for (int i = 0; i < nCount; i++)
              pElement = mElementIds.getElementAt(i);
          }
          // With no element found, the search reports kUnsucsessfullHighlightSearch. If an element
          // is found, control reaches the final kOk.
          if (pElement == null)
            return BrxEnums.ResultStatus.kUnsucsessfullHighlightSearch;
        }
        else
        {
          if (nHighlightLevel == ET_CatWallLayerSubarea)
          {
            BrxQuantityElementBaseData pParentData = mParentData as BrxQuantityElementBaseData;
            if (pParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            if (pParentData.ParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            pParentData = pParentData.ParentData as BrxQuantityElementBaseData;
            if (pParentData == null)
              return BrxEnums.ResultStatus.kInvalidInput;
            // Outside quantity selection, a type 3 subarea whose grandparent is no longer valid
            // reports kOwningElementChanged before the base handler is asked.
            if (pParentData.IsValid == false)
              return BrxEnums.ResultStatus.kOwningElementChanged;
          }

          return base.process(BrxEnums.ProcessType.kGraphicsHighlighting, context);
        }

        #endregion Get the coloring data.
      }

      return BrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Maps the general indices 476, 480, 481 and 482 to the area, volume, inner reveals and outer
    /// reveals slots, read through the base class. Any other index returns kNotExecutable.
    /// </summary>
    public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      if (nIndex == 476)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kArea, ref dValue);
      else if (nIndex == 480)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kVolume, ref dValue);
      else if (nIndex == 481)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kInnerReveals, ref dValue);
      else if (nIndex == 482)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kOuterReveals, ref dValue);
      else
        return BrxEnums.ResultStatus.kNotExecutable;
    }

    /// <summary>
    /// Only general index 490 is served, as the quantity type slot.
    /// </summary>
    public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
    {
      if (nIndex == 490)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref dValue);

      return BrxEnums.ResultStatus.kNotExecutable;
    }

    /// <summary>
    /// Only general index 484 is served, as the ignore flag.
    /// </summary>
    public override BrxEnums.ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      if (nIndex == 484)
        return base.getFieldValueExt((int)BrxWallLayerSubareaData.EFields.kIgnore, ref bValue);

      return BrxEnums.ResultStatus.kNotExecutable;
    }

    #endregion Overrides

    #region Methods

    /// <summary>
    /// Turns a set of boundary loops into one reveal face and adds it to the outer list when bOuter
    /// is set, else to the inner list. The loops are first converted to lines and arcs, sorted into
    /// curve loops, oriented, and then collinear curves are joined. The order matters, because
    /// joining expects oriented loops. curve and normal must be non-null, since Clone and Normalize
    /// are called on them.
    /// </summary>
    public BrxEnums.ResultStatus addFacesReveals(Autodesk.Revit.DB.CurveArrArray faceArray, Curve curve, Autodesk.Revit.DB.XYZ normal, [MarshalAs(UnmanagedType.U1)] bool bOuter)
    {
      // The caller's curve is kept for the face data. The helper below works on a clone passed by
      // reference, so its changes don't reach faceData.Curve.
      Autodesk.Revit.DB.Curve orientCurve = curve;

      if (faceArray == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      // Curves defining the boundary are lines or arcs.
      BrxGeometryUtils.convertCurveArrayToLinesAndArcs(faceArray);

      // Sort curves by CurveLoop.
      BrxGeometryUtils.getCurveLoops(faceArray, true);

      // Orient curves in CCW or CW direction.
      BrxGeometryUtils.orientCurves(faceArray);

      // Try to join collinear curves.
      Autodesk.Revit.DB.Curve splitCurve = curve.Clone();
      BrxGeometryUtils.joinCollinearCurves(faceArray, true, true, ref splitCurve);

      // One face data holds all loops of faceArray, and null loops are skipped. The normal is
      // stored as a unit vector.
      BrxFaceData faceData = new BrxFaceData();

      foreach (Autodesk.Revit.DB.CurveArray pCurveArray in faceArray)
      {
        if (pCurveArray == null)
          continue;
        faceData.addLoop(pCurveArray);
      }
      faceData.Curve = orientCurve;
      faceData.Normal = normal.Normalize();
      if (!bOuter)
        mFacesInnerReveals.Add(faceData);
      else
        mFacesOuterReveals.Add(faceData);
      return BrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Adds reveal faces from two optional sources, to the outer list when bOuter is set, else to
    /// the inner list. Each non-null curve array becomes its own face data with those curves as
    /// GridLines, and a non-null face adds one more face data built from its geometry. With both
    /// arguments null nothing is added and kOk is returned.
    /// </summary>
    public BrxEnums.ResultStatus addFacesRevealsExtra(CurveArrArray curves, Autodesk.Revit.DB.Face face, [MarshalAs(UnmanagedType.U1)] bool bOuter)
    {
      if (curves != null)
      {
        foreach (Autodesk.Revit.DB.CurveArray array in curves)
        {
          if (array == null)
            continue;

          BrxFaceData faceData = new BrxFaceData();
          if (faceData == null)
            continue;
          faceData.GridLines = array;
          if (!bOuter)
            mFacesInnerReveals.Add(faceData);
          else
            mFacesOuterReveals.Add(faceData);
        }
      }

      if (face != null)
      {
        BrxFaceData faceData = new BrxFaceData();
        if (faceData == null)
          return BrxEnums.ResultStatus.kInvalidInput;
        faceData.setGeometry(face);
        if (!bOuter)
          mFacesInnerReveals.Add(faceData);
        else
          mFacesOuterReveals.Add(faceData);
      }

      return BrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Defines the field group and every field definition for this data type, each with its
    /// DataIndex from EFields or EFieldsDEU and its UiIndex as the column position. Sign, count,
    /// AreaVOB and VolumeVOB must be defined before area, volume and the reveals, because their
    /// calculation data link to those definitions. retVal is overwritten by each registration, so
    /// the last registration's status is returned.
    /// </summary>
    public static BrxEnums.ResultStatus registerFields()
    {
      BrxFieldsManager pFieldsManager = BrxFieldsManager.instance();
      if (pFieldsManager == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      BrxEnums.ResultStatus retVal = BrxEnums.ResultStatus.kOk;

      // The group name here must stay in sync with the name used by createProperties and
      // setDataToDialog.
      BrxFieldDefinitionGroupData pFdgUiWallLayerSubarea = new BrxFieldDefinitionGroupData();
      if (pFdgUiWallLayerSubarea != null)
      {
        // Layer Subarea

        pFdgUiWallLayerSubarea.Name.set("FieldGroupBbiWallLayerSubarea", false, BrxEnums.Modules.kNone, BrxEnums.Culture.kInvalid);
        pFdgUiWallLayerSubarea.Index = 0;
        retVal = pFieldsManager.addFieldDefinitionGroup(BrxEnums.FieldGroups.kBbiWallLayerSubarea, BrxEnums.DataType.kBbiWallLayerSubareaData, pFdgUiWallLayerSubarea);

        //Standard layer subarea
        // kCount
        BrxFieldDefinitionDataInteger pFddCount = new BrxFieldDefinitionDataInteger();
        // UiIndex sets the column order, and it differs from the EFields order: count 1, name 2,
        // sign 3, length 4, height 5, thickness 6, area 7, AreaVOB 8, volume 9, VolumeVOB 10,
        // reveals 11 and 12, then the id and type fields from 14 on.
        if (pFddCount != null)
        {
          pFddCount.Name.set("FieldCount", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddCount.UiGroupData = pFdgUiWallLayerSubarea;
          pFddCount.UiIndex = 1;
          pFddCount.DataIndex = (int)BrxWallLayerSubareaData.EFields.kCount;
          pFddCount.UiEditable = true;
          pFddCount.UIColumnCanBeHidden = false;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaCount, pFddCount);
        }

        // kName
        BrxFieldDefinitionDataString pFddName = new BrxFieldDefinitionDataString();
        if (pFddName != null)
        {
          pFddName.Name.set("FieldElement", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddName.UiGroupData = pFdgUiWallLayerSubarea;
          pFddName.UiIndex = 2;
          pFddName.DataIndex = (int)BrxWallLayerSubareaData.EFields.kName;
          pFddName.UiEditable = true;
          pFddName.UiProcessModified = false;
          pFddName.UiReadOnly = false;
          pFddName.UiProcessReadOnly = true;
          pFddName.UiMultiEdit = true;
          pFddName.UIColumnCanBeHidden = false;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaName, pFddName);
        }

        // kSign
        BrxFieldDefinitionDataBoolean pFddSign = new BrxFieldDefinitionDataBoolean();
        if (pFddSign != null)
        {
          pFddSign.Name.set("FieldSign", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddSign.UiGroupData = pFdgUiWallLayerSubarea;
          pFddSign.UiIndex = 3;
          pFddSign.DataIndex = (int)BrxWallLayerSubareaData.EFields.kSign;
          pFddSign.UiEditable = true;
          pFddSign.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;
          pFddSign.UiReadOnly = false;
          pFddSign.UiProcessReadOnly = true;
          pFddSign.UiMultiEdit = true;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaSign, pFddSign);
        }

        // kThickness
        BrxFieldDefinitionDataDouble pFddThickness = new BrxFieldDefinitionDataDouble();
        if (pFddThickness != null)
        {
          pFddThickness.Name.set("FieldThickness", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddThickness.UiGroupData = pFdgUiWallLayerSubarea;
          pFddThickness.UiIndex = 6;
          pFddThickness.DataIndex = (int)BrxWallLayerSubareaData.EFields.kThickness;
          pFddThickness.UiEditable = true;
          pFddThickness.UiProcessNotAvailable = true;
          pFddThickness.UiUnits = BrxEnums.Units.kLength;
          pFddThickness.UiFilterValue = true;
          pFddThickness.UiProcessModified = true;
          pFddThickness.UiCanBeOverriden = true;
          pFddThickness.UiReadOnly = true;
          pFddThickness.UiProcessReadOnly = true;
          // Thickness turns on UiFilterValue with a mask of -2.0, and the "Variable" resource is
          // set as the text shown when the value is filtered.
          pFddThickness.UIFilterMask = -2.0;
          pFddThickness.UiValidationArray.add(pFieldsManager.ValidatorLength);

          // Returns kInvalidInput before registering thickness if the resource object is null,
          // leaving the later fields unregistered.
          BrxStringResource pStrShowWhenIgnored = new BrxStringResource();
          if (pStrShowWhenIgnored == null)
            return BrxEnums.ResultStatus.kInvalidInput;
          pStrShowWhenIgnored.set("Variable", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddThickness.UiShowWhenFilteredValue = pStrShowWhenIgnored;

          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaThickness, pFddThickness);
        }

        // kLength Width
        BrxFieldDefinitionDataDouble pFddLength = new BrxFieldDefinitionDataDouble();
        if (pFddLength != null)
        {
          pFddLength.Name.set("FieldLengthWidth", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddLength.UiGroupData = pFdgUiWallLayerSubarea;
          pFddLength.UiIndex = 4;
          pFddLength.DataIndex = (int)BrxWallLayerSubareaData.EFields.kLength;
          pFddLength.UiEditable = true;
          pFddLength.UiProcessNotAvailable = true;
          pFddLength.UiProcessModified = true;
          pFddLength.UiCanBeOverriden = true;
          pFddLength.UiReadOnly = true;
          pFddLength.UiProcessReadOnly = true;
          pFddLength.UiUnits = BrxEnums.Units.kLength;
          pFddLength.UiValidationArray.add(pFieldsManager.ValidatorLength);
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaLength, pFddLength);
        }

        // kHeight
        BrxFieldDefinitionDataDouble pFddHeight = new BrxFieldDefinitionDataDouble();
        if (pFddHeight != null)
        {
          pFddHeight.Name.set("FieldHeight", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddHeight.UiGroupData = pFdgUiWallLayerSubarea;
          pFddHeight.UiIndex = 5;
          pFddHeight.DataIndex = (int)BrxWallLayerSubareaData.EFields.kHeight;
          pFddHeight.UiEditable = true;
          pFddHeight.UiProcessModified = true;
          pFddHeight.UiCanBeOverriden = true;
          pFddHeight.UiReadOnly = true;
          pFddHeight.UiProcessReadOnly = true;
          pFddHeight.UiProcessNotAvailable = true;
          pFddHeight.UiUnits = BrxEnums.Units.kLength;
          pFddHeight.UiValidationArray.add(pFieldsManager.ValidatorLength);
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaHeight, pFddHeight);
        }

        // kQuantityId
        BrxFieldDefinitionDataIntegerArray pFddQuantityId = new BrxFieldDefinitionDataIntegerArray();
        if (pFddQuantityId != null)
        {
          pFddQuantityId.Name.set("FieldQuantityId", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddQuantityId.UiGroupData = pFdgUiWallLayerSubarea;
          pFddQuantityId.UiIndex = 14;
          pFddQuantityId.DataIndex = (int)BrxWallLayerSubareaData.EFields.kQuantityId;
          pFddQuantityId.UiEditable = true;
          // The quantity id array is kept sorted. handleIgnore compares these arrays by their
          // string form, so a stable order keeps equal id sets matching.
          pFddQuantityId.Sorted = true;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaQuantityId, pFddQuantityId);
        }

        // kIgnore
        BrxFieldDefinitionDataBoolean pFddIgnore = new BrxFieldDefinitionDataBoolean();
        if (pFddIgnore != null)
        {
          pFddIgnore.Name.set("FieldIgnore", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddIgnore.UiGroupData = pFdgUiWallLayerSubarea;
          pFddIgnore.UiIndex = 15;
          pFddIgnore.DataIndex = (int)BrxWallLayerSubareaData.EFields.kIgnore;
          pFddIgnore.UiEditable = true;
          pFddIgnore.UiReadOnly = false;
          pFddIgnore.UiProcessModified = true;
          pFddIgnore.UiProcessReadOnly = true;
          pFddIgnore.UiProcessNotAvailable = true;
          pFddIgnore.UiMultiEdit = true;
          pFddIgnore.UiValidationArray.add(pFieldsManager.ValidatorBool);
          pFddIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
          pFddIgnore.UIColumnCanBeHidden = false;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaIgnore, pFddIgnore);
          // The group keeps a link to the ignore definition so that group-level code can find the
          // field that excludes a row.
          pFdgUiWallLayerSubarea.IgnoreFieldDefinitionData = pFddIgnore;
        }

        // kQuantityType
        BrxFieldDefinitionDataInteger pFddQuantityType = new BrxFieldDefinitionDataInteger();
        if (pFddQuantityType != null)
        {
          pFddQuantityType.Name.set("FieldQuantityType", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddQuantityType.UiGroupData = pFdgUiWallLayerSubarea;
          pFddQuantityType.UiIndex = 16;
          pFddQuantityType.DataIndex = (int)BrxWallLayerSubareaData.EFields.kQuantityType;
          pFddQuantityType.UiEditable = true;
          pFddQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kUiNoExpansion;
          // Quantity type values are shown through the building-part enum handler and tied to this
          // data type through MainDataIdValue. The group also records this field as its child-type
          // field.
          pFddQuantityType.EnumHandleData = new BrxUi.BrxBuildingPartTypeEnumHandleData();
          pFddQuantityType.MainDataIdValue = (int)BrxEnums.DataType.kBbiWallLayerSubareaData;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaQuantityType, pFddQuantityType);
          pFdgUiWallLayerSubarea.ChildDataTypeFieldDefinitionData = pFddQuantityType;
        }

        // kHostQuantityId
        BrxFieldDefinitionDataIntegerArray pFddHostQuantityId = new BrxFieldDefinitionDataIntegerArray();
        if (pFddHostQuantityId != null)
        {
          pFddHostQuantityId.Name.set("FieldHostQuantityId", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddHostQuantityId.UiGroupData = pFdgUiWallLayerSubarea;
          pFddHostQuantityId.UiIndex = 17;
          pFddHostQuantityId.DataIndex = (int)BrxWallLayerSubareaData.EFields.kHostQuantityId;
          pFddHostQuantityId.UiEditable = false;

          BrxStringResource pStrValueNotAvailable = new BrxStringResource();
          if (pStrValueNotAvailable == null)
            return BrxEnums.ResultStatus.kInvalidInput;
          pStrValueNotAvailable.set("StrValueNotAvailable", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          // Host quantity id is not editable and shows the "StrValueNotAvailable" resource when no
          // value is set.
          pFddHostQuantityId.UiShowWhenValueNotSet = pStrValueNotAvailable;

          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaHostQuantityId, pFddHostQuantityId);
        }
        //======================================================
        // German VOB
        // kAreaVOB
        BrxFieldDefinitionDataBoolean pFddAreaVOB = new BrxFieldDefinitionDataBoolean();
        if (pFddAreaVOB != null)
        {
          pFddAreaVOB.Name.set("FieldAreaVOB", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddAreaVOB.UiGroupData = pFdgUiWallLayerSubarea;
          pFddAreaVOB.UiIndex = 8;
          // DataIndex 14 comes from EFieldsDEU, so the VOB flags are stored right after the host
          // quantity id slot (13).
          pFddAreaVOB.DataIndex = (int)BrxWallLayerSubareaData.EFieldsDEU.kAreaVOB;
          pFddAreaVOB.UiEditable = true;
          pFddAreaVOB.UiReadOnly = false;
          pFddAreaVOB.UiProcessReadOnly = true;
          pFddAreaVOB.UiMultiEdit = true;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaAreaVOB, pFddAreaVOB);
        }

        // kVolumeVOB
        BrxFieldDefinitionDataBoolean pFddVolumeVOB = new BrxFieldDefinitionDataBoolean();
        if (pFddVolumeVOB != null)
        {
          pFddVolumeVOB.Name.set("FieldVolumeVOB", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddVolumeVOB.UiGroupData = pFdgUiWallLayerSubarea;
          pFddVolumeVOB.UiIndex = 10;
          pFddVolumeVOB.DataIndex = (int)BrxWallLayerSubareaData.EFieldsDEU.kVolumeVOB;
          pFddVolumeVOB.UiEditable = true;
          pFddVolumeVOB.UiReadOnly = false;
          pFddVolumeVOB.UiProcessReadOnly = true;
          pFddVolumeVOB.UiMultiEdit = true;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaVolumeVOB, pFddVolumeVOB);
        }
        //======================================================

        // kArea
        BrxFieldDefinitionData pFddArea = new BrxFieldDefinitionDataDouble();
        // The area calculation takes the sign and count definitions plus the AreaVOB flag as its
        // filter, so AreaVOB must already be defined.
        BrxFieldCalculationData pFieldAreaCalculationData = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiWallLayerSubareaArea, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
        if (pFieldAreaCalculationData != null)
        {
          pFieldAreaCalculationData.ChildFieldDefinitionData = pFddArea;
          pFieldAreaCalculationData.ChildSignFieldDefinitionData = pFddSign;
          pFieldAreaCalculationData.ChildCountFieldDefinitionData = pFddCount;
          pFieldAreaCalculationData.ChildCalculationFilterFieldDefinitionData = pFddAreaVOB;
        }
        if (pFddArea != null)
        {
          pFddArea.Name.set("FieldArea", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddArea.UiGroupData = pFdgUiWallLayerSubarea;
          pFddArea.UiIndex = 7;
          pFddArea.DataIndex = (int)BrxWallLayerSubareaData.EFields.kArea;
          pFddArea.UiEditable = true;
          pFddArea.UiProcessModified = true;
          pFddArea.UiCanBeOverriden = true;
          pFddArea.UiProcessCanBeOverriden = true;
          pFddArea.UiReadOnly = true;
          pFddArea.UiProcessReadOnly = true;
          pFddArea.UiProcessNotAvailable = true;
          pFddArea.UiValidationArray.add(pFieldsManager.ValidatorArea);
          pFddArea.UiUnits = BrxEnums.Units.kArea;
          pFddArea.UiMultiEdit = true;
          // Linking the calculation data ties the computed area to this definition. A null
          // calculation data leaves the field without it.
          pFddArea.FieldCalculationData = pFieldAreaCalculationData;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaArea, pFddArea);
        }

        // kVolume
        BrxFieldDefinitionData pFddVolume = new BrxFieldDefinitionDataDouble();
        // Volume uses the same sign and count links, but filters on the VolumeVOB flag instead of
        // AreaVOB.
        BrxFieldCalculationData pFieldVolumeCalculationData = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiWallLayerSubareaVolume, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
        if (pFieldVolumeCalculationData != null)
        {
          pFieldVolumeCalculationData.ChildFieldDefinitionData = pFddVolume;
          pFieldVolumeCalculationData.ChildSignFieldDefinitionData = pFddSign;
          pFieldVolumeCalculationData.ChildCountFieldDefinitionData = pFddCount;
          pFieldVolumeCalculationData.ChildCalculationFilterFieldDefinitionData = pFddVolumeVOB;
        }
        if (pFddVolume != null)
        {
          pFddVolume.Name.set("FieldVolume", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddVolume.UiGroupData = pFdgUiWallLayerSubarea;
          pFddVolume.UiIndex = 9;
          pFddVolume.DataIndex = (int)BrxWallLayerSubareaData.EFields.kVolume;
          pFddVolume.UiEditable = true;
          pFddVolume.UiProcessModified = true;
          pFddVolume.UiCanBeOverriden = true;
          pFddVolume.UiProcessCanBeOverriden = true;
          pFddVolume.UiReadOnly = true;
          pFddVolume.UiProcessReadOnly = true;
          pFddVolume.UiValidationArray.add(pFieldsManager.ValidatorVolume);
          pFddVolume.UiUnits = BrxEnums.Units.kVolume;
          pFddVolume.UiMultiEdit = true;
          pFddVolume.FieldCalculationData = pFieldVolumeCalculationData;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaVolume, pFddVolume);
        }

        // kInnerReveals
        BrxFieldDefinitionData pFddInnerReveals = new BrxFieldDefinitionDataDouble();
        BrxFieldCalculationData pFieldInnerRevealsCalculationData = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiWallLayerSubareaInnerReveals, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
        if (pFieldInnerRevealsCalculationData != null)
        {
          pFieldInnerRevealsCalculationData.ChildFieldDefinitionData = pFddInnerReveals;
          pFieldInnerRevealsCalculationData.ChildSignFieldDefinitionData = pFddSign;
          pFieldInnerRevealsCalculationData.ChildCountFieldDefinitionData = pFddCount;
          // The inner reveals calculation filters on the AreaVOB flag, and the outer reveals
          // calculation below does the same.
          pFieldInnerRevealsCalculationData.ChildCalculationFilterFieldDefinitionData = pFddAreaVOB;
        }
        if (pFddInnerReveals != null)
        {
          pFddInnerReveals.Name.set("FieldInnerReveals", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddInnerReveals.UiGroupData = pFdgUiWallLayerSubarea;
          pFddInnerReveals.UiIndex = 11;
          pFddInnerReveals.DataIndex = (int)BrxWallLayerSubareaData.EFields.kInnerReveals;
          pFddInnerReveals.UiEditable = true;
          pFddInnerReveals.UiProcessModified = true;
          pFddInnerReveals.UiCanBeOverriden = true;
          pFddInnerReveals.UiProcessCanBeOverriden = true;
          pFddInnerReveals.UiReadOnly = true;
          pFddInnerReveals.UiProcessReadOnly = true;
          pFddInnerReveals.UiValidationArray.add(pFieldsManager.ValidatorArea);
          pFddInnerReveals.UiUnits = BrxEnums.Units.kArea;
          pFddInnerReveals.UiMultiEdit = true;
          pFddInnerReveals.FieldCalculationData = pFieldInnerRevealsCalculationData;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaInnerReveals, pFddInnerReveals);
        }

        // kOuterReveals
        BrxFieldDefinitionData pFddOuterReveals = new BrxFieldDefinitionDataDouble();
        BrxFieldCalculationData pFieldOuterRevealsCalculationData = BrxFieldCalculationData.getFieldCalculationData(BrxEnums.Fields.kBbiWallLayerSubareaOuterReveals, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
        if (pFieldOuterRevealsCalculationData != null)
        {
          pFieldOuterRevealsCalculationData.ChildFieldDefinitionData = pFddOuterReveals;
          pFieldOuterRevealsCalculationData.ChildSignFieldDefinitionData = pFddSign;
          pFieldOuterRevealsCalculationData.ChildCountFieldDefinitionData = pFddCount;
          pFieldOuterRevealsCalculationData.ChildCalculationFilterFieldDefinitionData = pFddAreaVOB;
        }
        if (pFddOuterReveals != null)
        {
          pFddOuterReveals.Name.set("FieldOuterReveals", true, BrxEnums.Modules.kBuildingBookInternational, BrxEnums.Culture.kInvalid);
          pFddOuterReveals.UiGroupData = pFdgUiWallLayerSubarea;
          pFddOuterReveals.UiIndex = 12;
          pFddOuterReveals.DataIndex = (int)BrxWallLayerSubareaData.EFields.kOuterReveals;
          pFddOuterReveals.UiEditable = true;
          pFddOuterReveals.UiProcessModified = true;
          pFddOuterReveals.UiCanBeOverriden = true;
          pFddOuterReveals.UiProcessCanBeOverriden = true;
          pFddOuterReveals.UiReadOnly = true;
          pFddOuterReveals.UiProcessReadOnly = true;
          pFddOuterReveals.UiValidationArray.add(pFieldsManager.ValidatorArea);
          pFddOuterReveals.UiUnits = BrxEnums.Units.kArea;
          pFddOuterReveals.UiMultiEdit = true;
          pFddOuterReveals.FieldCalculationData = pFieldOuterRevealsCalculationData;
          retVal = pFieldsManager.addFieldDefinition(BrxEnums.Fields.kBbiWallLayerSubareaOuterReveals, pFddOuterReveals);
        }
      }

      return retVal;
    }

    #endregion Methods

    #region Operations

    /// <summary>
    /// Takes the cached prototype for this data type and asks it for complete new data. That goes
    /// through the standard manager, so the result is null when the cache has no entry or the
    /// manager can't create one.
    /// </summary>
    public static BrxWallLayerSubareaData createInstance()
    {
      BrxWallLayerSubareaData wallLayerSubareaData = BrxCacheManager.getObject(BrxEnums.DataType.kBbiWallLayerSubareaData) as BrxWallLayerSubareaData;
      if (wallLayerSubareaData == null)
        return null;
      return wallLayerSubareaData.createNew(BrxEnums.NewDataType.kNewCompleteData) as BrxWallLayerSubareaData;
    }

    #endregion Operations

    #region Properties

    /// <summary>
    /// These properties return the live lists, not copies, so callers that add to them change this
    /// object directly.
    /// </summary>
    public BrxElementIdArray ElementIds
    {
      get { return mElementIds; }
    }

    public List<BrxSolid> SolidSolids
    {
      get { return mSolidSolids; }
    }

    public List<BrxFaceData> FacesInnerReveals
    {
      get { return mFacesInnerReveals; }
    }

    public List<BrxFaceData> FacesOuterReveals
    {
      get { return mFacesOuterReveals; }
    }

    #endregion Properties

    #region Variables

    /// <summary>
    /// Quantity type values compared against the kQuantityType slot. Value 3 triggers the parent
    /// and grandparent paths and value 5 skips most processing.
    /// </summary>
    private const int ET_CatWallLayerSubarea = 3;
    private const int ET_DatWallLayerSubarea = 5;

    /// <summary>
    /// The references are readonly, so copyFrom has to refill these collections rather than replace
    /// them. Dispose releases the element id array.
    /// </summary>
    protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
    protected readonly List<BrxSolid> mSolidSolids = new List<BrxSolid>();
    protected readonly List<BrxFaceData> mFacesInnerReveals = new List<BrxFaceData>();
    protected readonly List<BrxFaceData> mFacesOuterReveals = new List<BrxFaceData>();

    #endregion Variables

    #region Helpers

    /// <summary>
    /// Applies an ignore change to matching subareas in other layers of the same wall. A subarea
    /// matches when its quantity id array has the same string form as this subarea's. When at least
    /// two layers hold a match, the user is asked, unless dlgRes already carries Yes, No or Cancel.
    /// Only a Yes answer writes bIgnore to the first match in each layer and marks the field as
    /// modified.
    /// </summary>
    protected BrxEnums.ResultStatus handleIgnore(bool bIgnore, ref BrxEnums.TaskDialogButtons dlgRes)
    {
      // Get the resource manager.
      BrxResourceManager pResMgr = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
      if (pResMgr == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      // Check the reference structure element.

      BrxWallLayerData wallLayerData = mParentData as BrxWallLayerData;
      // The parent must be a wall layer and the grandparent a wall; otherwise kInvalidInput is
      // returned.
      if (wallLayerData == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      BrxWallData wallData = wallLayerData.ParentData as BrxWallData;
      if (wallData == null)
        return BrxEnums.ResultStatus.kInvalidInput;

      int iHighlightLevel = -1;
      BrxIntArray pIdArray = null;
      BrxIntArray pIdArrayOther = null;
      getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, ref iHighlightLevel);
      // Subareas of quantity type 5 are left alone and report kOk.
      if (iHighlightLevel == ET_DatWallLayerSubarea)
        return BrxEnums.ResultStatus.kOk;

      // Get the sub areas on the same level (with same thickness) containing references on other elements.

      BrxQuantityDataArray pSubareas = null;
      BrxQuantityDataArray pLayerSubareas = null;
      // Field 1 of the wall data holds its layers. With fewer than two layers there is nothing to
      // spread the change to.
      BrxEnums.ResultStatus retVal = wallData.getFieldValue(1, ref pSubareas);
      // If there are no layer sub areas, just return.
      if (pSubareas == null || pSubareas.size() <= 1)
        return retVal;
      int iSameThicknessCount = 0;
      retVal = getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ref pIdArray);
      if (pIdArray == null)
        return BrxEnums.ResultStatus.kInvalidInput;
      // Counts the layers that contain at least one match, breaking after the first match in each
      // layer. The scan stops once the count passes 1. Example: an id string found in layers 0 and
      // 2 of three gives a count of 2.
      for (int i = 0; i < pSubareas.size(); i++)
      {
        wallLayerData = pSubareas.getAt(i) as BrxWallLayerData;
        if (wallLayerData == null)
          continue;
        retVal = wallLayerData.getFieldValue(1, ref pLayerSubareas);
        if (pLayerSubareas == null)
          continue;
        for (int j = 0; j < pLayerSubareas.size(); j++)
        {
          BrxWallLayerSubareaData wallLayerSubareaData = pLayerSubareas.getAt(j) as BrxWallLayerSubareaData;
          if (wallLayerSubareaData == null)
            continue;
          retVal = wallLayerSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ref pIdArrayOther);
          if (pIdArrayOther == null)
            return BrxEnums.ResultStatus.kInvalidInput;
          if (string.Compare(pIdArray.ToString(), pIdArrayOther.ToString()) == 0)
          {
            iSameThicknessCount++;
            break;
          }
        }
        if (iSameThicknessCount > 1)
          break;
      }
      // A single matching layer needs no dialog. The status of the last read is returned.
      if (iSameThicknessCount <= 1)
        return retVal;

      // Ask the user what to do.
      if (iSameThicknessCount > 1)
      {
        const BrxEnums.TaskDialogButtons buttons = BrxEnums.TaskDialogButtons.kNo;
        // An answer that is already Yes, No or Cancel, taken from the grid Tag, is reused.
        // Anything else shows the ignore or the consider dialog, depending on bIgnore, and Cancel
        // is its default.
        switch (dlgRes)
        {
          case BrxEnums.TaskDialogButtons.kYes:
          case BrxEnums.TaskDialogButtons.kNo:
          case BrxEnums.TaskDialogButtons.kCancel:
            break;

          default:
            dlgRes = BrxEnums.TaskDialogButtons.kNone;
            if (bIgnore)
              dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), pResMgr.getString("TaskDialog_Title_IgnoreSubarea"), pResMgr.getString("TaskDialog_IgnoreSubarea_MainInstructions"), null, buttons, pResMgr.getString("TaskDialog_IgnoreSubareaAllComponents"), pResMgr.getString("TaskDialog_IgnoreSubareaAllComponentsDetailed"), pResMgr.getString("TaskDialog_IgnoreSubareaThisComponent"), pResMgr.getString("TaskDialog_IgnoreSubareaThisComponentDetailed"), null, null, null, null, BrxEnums.TaskDialogButtons.kCancel);
            else
              dlgRes = BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(BrxUiManager.instance().getCurrentDialog(), pResMgr.getString("TaskDialog_Title_ConsiderSubarea"), pResMgr.getString("TaskDialog_ConsiderSubarea_MainInstructions"), null, buttons, pResMgr.getString("TaskDialog_ConsiderSubareaAllComponents"), pResMgr.getString("TaskDialog_ConsiderSubareaAllComponentsDetailed"), pResMgr.getString("TaskDialog_ConsiderSubareaThisComponent"), pResMgr.getString("TaskDialog_ConsiderSubareaThisComponentDetailed"), null, null, null, null, BrxEnums.TaskDialogButtons.kCancel);
            break;
        }

        // No and Cancel change nothing here. The caller turns Cancel into an aborted transaction.
        if (BrxEnums.TaskDialogButtons.kYes == dlgRes)
        {
          retVal = getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ref pIdArray);
          if (pIdArray == null)
            return BrxEnums.ResultStatus.kInvalidInput;
          for (int i = 0; i < pSubareas.size(); i++)
          {
            wallLayerData = pSubareas.getAt(i) as BrxWallLayerData;
            if (wallLayerData == null)
              continue;
            retVal = wallLayerData.getFieldValue(1, ref pLayerSubareas);
            if (pLayerSubareas == null)
              continue;
            for (int j = 0; j < pLayerSubareas.size(); j++)
            {
              BrxWallLayerSubareaData wallLayerSubareaData = pLayerSubareas.getAt(j) as BrxWallLayerSubareaData;
              if (wallLayerSubareaData == null)
                continue;
              retVal = wallLayerSubareaData.getFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ref pIdArrayOther);
              if (pIdArrayOther == null)
                return BrxEnums.ResultStatus.kInvalidInput;
              if (string.Compare(pIdArray.ToString(), pIdArrayOther.ToString()) == 0)
              {
                // Only the first match per layer is updated. Its modified-field list gets the
                // ignore field inserted in sorted position.
                wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, bIgnore);
                wallLayerSubareaData.ModifiedFields.addSorted((int)BrxEnums.Fields.kBbiWallLayerSubareaIgnore);
                break;
              }
            }
          }
          return retVal;
        }
      }

      return retVal;

    }

    private void exControlRelease()
    {
    }

    /// <summary>
    /// When disposing, the base and the element id array are released through nested finally
    /// blocks, so the ids are disposed even if an earlier step throws. The finalizer path only
    /// calls the base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          exControlRelease();
        }
        finally
        {
          try
          {
            base.Dispose(disposing);
          }
          finally
          {
            mElementIds.Dispose();
          }
        }
      }
      else
        base.Dispose(false);
    }

    #endregion Helpers
  }
}
