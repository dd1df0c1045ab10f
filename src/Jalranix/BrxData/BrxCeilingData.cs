using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  /// <summary>
  /// Data which define a ceiling element.
  /// </summary>
  /// <seealso cref="BrxQuantityElementBaseData" />
  [Guid("B3C566E7-6C07-4A80-845D-2558B29FF432")]
  public class BrxCeilingData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// All fields of this group starts with this index.
    /// </summary>
    public enum EFields
    {
      /// <summary>
      /// None Field
      /// </summary>
      kNone = -1,

      /// <summary>
      /// Name
      /// </summary>
      kName = 0,

      /// <summary>
      /// Array of Layers of this Ceiling. Each Layer will hold additionally 
      /// a array of Areas of this Ceilinglayer.
      /// </summary>
      kLayers = 1,

      /// <summary>
      /// Surface
      /// </summary>
      kSurface = 2,

      /// <summary>
      /// Volume
      /// </summary>
      kVolume = 3,

      /// <summary>
      /// Side Area
      /// </summary>
      kSideArea = 4,

      /// <summary>
      /// Circumference
      /// </summary>
      kCircumference = 5,

      /// <summary>
      /// Ignore. If "true" this Ceiling will not be listed in 
      /// BuildingBook Reports realized as "Bill of Quantities" tabular reports.
      /// </summary>
      kIgnore = 6,

      /// <summary>
      /// Id which must be unique in all BuildingBook Quantities. If "-1" 
      /// no Id may be given to this Quantity.
      /// If an Id is given a line in BuildingBook Bill of Quantities tabular 
      /// reports must be linked with the very same Id to this Quantity.
      /// If the link (same Id) is broken no information regarding this Quantity 
      /// will be listed in a BuildingBook – BoQ tabular report 
      /// (the Quantities are them in the Ignore state internally).
      /// </summary>
      kQuantityId = 7,

      /// <summary>
      /// Id of a host Quantity (Bim Quantity). In this case value is equal with the 
      /// "QuantityId" of the Host's data.
      /// </summary>
      kHostQuantityId = 8,

      /// <summary>
      /// Size
      /// </summary>
      kSize = 9,
      kElementIds,
      kIsAComponent
    }

    /// <summary>
    /// Creates the properties of the ceiling, including the level parameter
    /// and the invisible columns.
    /// </summary>
    /// <param name="context"></param>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      if (context == null)
        return ResultStatus.kFail;
      if (context.Properties == null)
        return ResultStatus.kFail;
      if (context.Properties.DataGridView == null)
        return ResultStatus.kFail; // not enough information
      // The context menu is built before the base properties, and any failure stops the property
      // setup there.
      ResultStatus resultStatus = createContextMenu(context, false, false, true, true, true, true, true);
      if (resultStatus != ResultStatus.kOk)
        return resultStatus;

      resultStatus = base.createProperties(context);
      if (resultStatus != ResultStatus.kOk)
        return resultStatus;

      //-----------------------
      // LEVEL
      //-----------------------
      resultStatus = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiCeiling", 12);

      // These invisible-column flags must match the ones in setDataToDialog, so the same columns
      // are hidden when the dialog is created and when it is filled.
      BrxInvisibleColumnsData invData = new BrxInvisibleColumnsData(true, false, false, true, true);
      createInvisiblePropertiesToDialog("FieldGroupBbiCeiling", context, invData);

      return resultStatus;
    }

    /// <summary>
    /// This method is called when the value of a parameter has been modified.
    /// </summary>
    /// <param name="propertyModified">the modified property</param>
    /// <param name="context">property context</param>
    /// <returns></returns>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
      if (resultStatus != ResultStatus.kOk)
        return resultStatus;
      if (propertyModified == null)
        return ResultStatus.kFail;
      if (propertyModified.Parent == null)
        return ResultStatus.kFail;

      // first thing: get a data grid. Fails if data doesn't know what a data grid is
      BrxPropertyArrayArray group = propertyModified.Parent.Parent;
      if (group == null)
        return ResultStatus.kFail;
      if (group.DataGridView == null)
        return ResultStatus.kFail; // problem with data callback
      if (propertyModified.Value == null)
        return ResultStatus.kFail; // problem with grid
      if (propertyModified.Value.ValueCurrent == null)
        return ResultStatus.kFail; // problem with grid

      // Edits are passed to a layer only when the grid's current data is a ceiling layer. Any
      // other current data returns Ok without changes.
      BrxCeilingLayerData ceilingLayerData = group.CurrentData as BrxCeilingLayerData;
      if (ceilingLayerData != null)
      {
        return ceilingLayerData.onPropertyModified(propertyModified, context);
      }

      return ResultStatus.kOk;
    }


    /// <summary>
    /// This is a callback to set the default values of a data into a dialog.
    /// </summary>
    /// <param name="context">the dialog</param>
    /// <returns>result of operation</returns>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      if (context != null)
      {
        // The invisible columns are added before the base fills the dialog. Contexts that connect
        // a parameter to a component are skipped.
        if (context.Type != PropertiesContextType.kElementParameterConnectToComponent)
        {
          BrxInvisibleColumnsData invData = new BrxInvisibleColumnsData(true, false, false, true, true);
          addInvisiblePropertiesToDialog("FieldGroupBbiCeiling", context, invData);
        }
      }

      ResultStatus resultStatus = base.setDataToDialog(context);
      if (resultStatus != ResultStatus.kOk)
        return resultStatus;

      if (context != null)
      {
        if (context.Type != PropertiesContextType.kElementParameterConnectToComponent)
        {
          if (context.Properties == null)
            return ResultStatus.kFail; // problem with data callback

          // The English resource manager must exist as well as the one for the current culture, or
          // the call fails.
          if (BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase, Culture.kNeutral) == null)
            return ResultStatus.kFail;

          BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
          if (resourceManager == null)
            return ResultStatus.kFail;

          BrxPropertyArray layerProperty = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiCeiling");
          if (layerProperty != null)
          {
            // mElementId.getElement() may return null, and the level helper is called with it as
            // is.
            BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiCeiling", mElementId.getElement(), true);
            using (BrxPropertyParameters value = new BrxPropertyParameters( ))
            {
              BrxQuantityDataArray layerArr = null;
              getFieldValue((int)EFields.kLayers, ref layerArr);
              if (layerArr == null)
                return ResultStatus.kFail;

              // The empty string value is written to the level property once for each layer, so
              // with no layers it is not written at all.
              resultStatus = value.setStringValue("", true, true, true);
              int nSize = layerArr.size();
              for (int i = nSize; i > 0; i--)
              {
                resultStatus = BrxPropertyBase.setPropertyValue(resourceManager.getString("FieldLevel"), layerProperty, value);
              }

            }
          }
        }
      }
      return resultStatus;
    }

    /// <summary>
    /// Highlight interface of the database object.
    /// </summary>
    /// <param name="obj">The highlight context.</param>
    /// <returns>the result of the highlight operation</returns>
    public override ResultStatus highlight(object obj)
    {
      BrxHighlightContext context = obj as BrxHighlightContext;
      if (context == null)
        return ResultStatus.kFail;
      BrxBbiQuantityIdData existing = null;
      BrxQuantityDataArray layersArray = null;

      // When face counting is on, only the layers are highlighted. Transparency and isolation
      // below are skipped.
      if (context.CountFacesForHighlightEnabled)
      {
        getFieldValue((int)EFields.kLayers, ref layersArray);
        context.highlightQuantityDataArray(layersArray, false, false);
      }
      else
      {
        if (context.HighlightElements)
        {
          if (context.HighlightMethod == HighlightMethod.kDeleteBeforeHighlightingAgain ||
                context.HighlightMethod == HighlightMethod.kForceToHighlightInNextHighlightCall ||
                context.HighlightMethod == HighlightMethod.kHighlightOnlyIfBoQEntitySelected ||
                context.HighlightMethod == HighlightMethod.kHighlightOnlyIfBoQEntitySelectedIfMultipleElements)
          {
            getFieldValue((int)EFields.kLayers, ref layersArray);
            context.highlightQuantityDataArray(layersArray, false, false);
          }
          else if (context.HighlightMethod == HighlightMethod.kHighlightOnlyIfBIMAndBoQEntitySelected)
          {
            getFieldValue((int)EFields.kLayers, ref layersArray);
            context.highlightQuantityDataArray(layersArray, false, false);
            // The layers are highlighted first. The ceiling's own ElementId is added only when
            // there are no layers, so an element created from a new BoQ entity still has something
            // to highlight.
            if (layersArray == null || layersArray.size() == 0)
            {
              // If Revit element ids are missing highlight wont be executed.
              // Fix it by adding the ElementId of the structure element. (this happens for items 
              // being created by new BoQEntities))
              context.ElementIds.add(ElementId.ElementId);
            }
          }

          // In the BIM-and-BoQ mode, the ceiling and its parts are not made transparent.
          if (context.HighlightMethod != HighlightMethod.kHighlightOnlyIfBIMAndBoQEntitySelected)
          {
            // Make the element and its associated parts transparent
            ElementId ceilingId = mElementId.ElementId;
            if (ceilingId != null)
            {
              context.ElementToSetTransparencyIds.add(ceilingId);
              // The parts found for isolation are also made transparent, so they match the
              // visibility of the ceiling.
              using (BrxElementIdArray partIds = new BrxElementIdArray())
              {
                BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(ceilingId, partIds);
                context.ElementToSetTransparencyIds.add(partIds);
              }
            }
          }

        }

        if (context.IsolateElements)
        {
          if (context.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateQuantityEntityAndBIMElement)
          {
            ElementId wallId = mElementId.ElementId;
            if (wallId != null)
            {
              context.ElementToIsolateIds.add(wallId);
              existing = null;
              // The element and tag of a linked quantity id are isolated together with the
              // ceiling, when such a record exists.
              if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref existing) == ResultStatus.kOk && existing != null)
              {
                if (existing.ElementId != null)
                {
                  context.ElementToIsolateIds.add(existing.ElementId.ElementId);
                }
                if (existing.TagElement != null)
                {
                  context.ElementToIsolateIds.add(existing.TagElement.Id);
                }
              }
              using (BrxElementIdArray partIds = new BrxElementIdArray())
              {
                BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(wallId, partIds);
                context.ElementToIsolateIds.add(partIds);
              }
            }
          }
        }
      }
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Register the data and its fields.
    /// </summary>
    /// <param name="registerContextData">the register context</param>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // A priority query only sets the priority to High. Every other request, including a null
      // context, registers the configuration and the fields.
      if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
      }
      else
      {
        Jalranix.CyvivikData.CyvivikQuantityConfigurationData configurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
        if (configurationData != null)
        {
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingName);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingLayers);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingSurface);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingVolume);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingSideArea);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingCircumference);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingIgnore);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingQuantityId);
          configurationData.addField(BuildingBookStandard.kInternational, Fields.kBbiCeilingHostQuantityId);
        }
        // registerData receives the configuration before registerFields runs. This happens on
        // every call that is not a priority query.
        registerData(registerContextData, configurationData);
        registerFields();
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public BrxCeilingData()
    {
    }

    /// <summary>
    /// Disposal
    /// </summary>
    /// <param name="disposing">disposal</param>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The managed cleanup runs first, and base disposal runs in the finally block even if that
      // cleanup throws.
      if (disposing)
      {
        try
        {
          disposeManaged();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }

    private void disposeManaged()
    {
    }

    /// <summary>
    /// Compare another BrxCeilingData against this.
    /// </summary>
    /// <param name="obj">the object to compare against this</param>
    /// <param name="context">context</param>
    /// <returns>0 if both are equal, otherwise a value not equal to 0</returns>
    public override int CompareTo(object obj, int context)
    {
      // The base result, or 1 when the base finds no difference, is returned whenever a
      // ceiling-specific value differs. For any context other than kCompletely, only the base
      // comparison counts.
      int nResult = base.CompareTo(obj, context);

      if (context != (int)QuantityDataContextTypes.kFull)
      {
        return nResult;
      }

      // Overrides are compared before the ceiling fields, so a different override decides the
      // result even when all quantities match.
      int nResultOverride = CompareOverrides(obj);
      if (nResultOverride != 0)
      {
        return nResultOverride;
      }

      BrxCeilingData rhs;

      rhs = obj as BrxCeilingData;
      // If obj is not a BrxCeilingData, only the base result is returned.
      if (rhs == null)
        return nResult;
      if (nResult == 0)
        nResult = 1;

      BrxQuantityDataArray thisArray = null;
      BrxQuantityDataArray rhsArray = null;

      double thisValue = 0;
      double rhsValue = 0;
      getFieldValue((int)EFields.kSurface, ref thisValue);
      rhs.getFieldValue((int)EFields.kSurface, ref rhsValue);
      // Values are compared through BrxUtilDb.compare rather than with ==, so small floating-point
      // differences can still count as equal.
      if (BrxUtilDb.compare(thisValue, rhsValue) != CompareStatus.kEquals)
        return nResult;

      getFieldValue((int)EFields.kVolume, ref thisValue);
      rhs.getFieldValue((int)EFields.kVolume, ref rhsValue);
      if (BrxUtilDb.compare(thisValue, rhsValue) != CompareStatus.kEquals)
        return nResult;

      getFieldValue((int)EFields.kSideArea, ref thisValue);
      rhs.getFieldValue((int)EFields.kSideArea, ref rhsValue);
      if (BrxUtilDb.compare(thisValue, rhsValue) != CompareStatus.kEquals)
        return nResult;

      getFieldValue((int)EFields.kCircumference, ref thisValue);
      rhs.getFieldValue((int)EFields.kCircumference, ref rhsValue);
      if (BrxUtilDb.compare(thisValue, rhsValue) != CompareStatus.kEquals)
        return nResult;

      int nResultType = compareElementType(rhs, true);
      if (nResultType != 0)
        return nResultType;

      getFieldValue((int)EFields.kLayers, ref thisArray);
      rhs.getFieldValue((int)EFields.kLayers, ref rhsArray);

      // A missing layer array on either side returns -1, regardless of which side it is missing
      // on.
      if (thisArray == null)
        return -1;
      if (rhsArray == null)
        return -1;
      if (BrxUtilDb.compare(thisArray.size(), rhsArray.size()) != CompareStatus.kEquals)
        return nResult;

      int i;
      int nSize = thisArray.size();
      for (i = 0; i < nSize; i++)
      {
        // Pairs of layers at the same index are compared only when both are BrxCeilingLayerData. A
        // pair where either side is another type counts as equal.
        BrxCeilingLayerData pLayerDataLhs = thisArray.getAt(i) as BrxCeilingLayerData;
        if (pLayerDataLhs != null)
        {
          BrxCeilingLayerData pLayerDataRhs = rhsArray.getAt(i) as BrxCeilingLayerData;

          if (pLayerDataRhs != null)
          {
            if (pLayerDataLhs.CompareTo(pLayerDataRhs, (int)QuantityDataContextTypes.kFull) != 0)
              break;
          }
        }
      }
      // The loop stops early only when a layer pair differs, so i < nSize means a mismatch was
      // found.
      if (i < nSize)
        return nResult;

      return 0;
    }

    /// <summary>
    /// Create a instance of <see cref="BrxCeilingData" />
    /// </summary>
    /// <returns>the new instance</returns>
    public static BrxCeilingData createInstance()
    {
      BrxCeilingData pCeilingData = BrxCacheManager.getObject(DataType.kBbiCompoundCeilingData) as BrxCeilingData;
      if (pCeilingData == null)
        return null;
      // A cached prototype is asked for an abstract instance. This returns null if the cache has
      // no ceiling object.
      return pCeilingData.createNew(NewDataType.kNewCompleteData) as BrxCeilingData;
    }

    /// <summary>
    /// Create a new instance of BrxCeilingData
    /// </summary>
    /// <param name="newDataType">the neW data type see <see cref="NewDataType"/></param>
    /// <returns>the new instance</returns>
    public override object createNew(NewDataType newDataType)
    {
      // Only an empty request builds the object directly. Every other request goes through the
      // standard manager for the current standard.
      if (newDataType == NewDataType.kNewInstance)
      {
        return new BrxCeilingData();
      }

      BrxIData data = null;

      BrxIStandardManager pStandardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      if (pStandardManager == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", "BrxCeilingData"));
        return null;
      }

      pStandardManager.createData(ref data, DataType.kBbiCompoundCeilingData);

      BrxCeilingData pCeilingData = data as BrxCeilingData;
      if (pCeilingData == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", "BrxCeilingData"));
        return null;
      }

      return pCeilingData;
    }

    /// <summary>
    /// copyFrom
    /// </summary>
    /// <param name="obj">object to copy from</param>
    /// <param name="context">context</param>
    public override void copyFrom(object obj, int context)
    {
      // Objects of any other type are ignored completely, so not even the base copy runs for them.
      if (obj is BrxCeilingData)
      {
        BrxQuantityDataArray pLayerArray = null;
        base.copyFrom(obj, context);

        getFieldValue((int)EFields.kLayers, ref pLayerArray);
        if (pLayerArray != null)
        {
          int i;
          int nSize = pLayerArray.size();
          for (i = 0; i < nSize; i++)
          {
            BrxCeilingLayerData pLayerData = pLayerArray.getAt(i) as BrxCeilingLayerData;
            if (pLayerData != null)
            {
              // The copied layers must point back to this ceiling rather than to the source.
              pLayerData.ParentData = this;
            }
          }
        }
      }
    }

    /// <summary>
    /// getDataType
    /// </summary>
    /// <returns>return the <see cref="BrxCeilingData" /> the classe's datatype</returns>
    public override DataType getDataType()
    {
      return DataType.kBbiCompoundCeilingData;
    }

    /// <summary>
    /// This is a callback to receive the value of a field. This method uses the 2. argument
    /// register to return the value
    /// </summary>
    /// <param name="nIndex">the child field index</param>
    /// <param name="sValue">the value</param>
    /// <returns>the result of the operation</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
      // The host family name is built from the FUNCTION_PARAM of the element's type. sValue is
      // first set to empty and then passed on to the base, which may override it.
      if (nIndex == (int)GeneralFields.kFamilyName)
      {
        sValue = "";
        Element hostWallElement = mElementId.getElement();
        if (hostWallElement != null)
        {
          Element pWallTypeElement = BrxElementId.getElement(hostWallElement.GetTypeId());
          if (pWallTypeElement != null)
          {
            const BuiltInParameter funcParam = BuiltInParameter.FUNCTION_PARAM;
            Parameter functionParameter = pWallTypeElement.get_Parameter(funcParam);
            if (functionParameter != null && functionParameter.HasValue)
            {
              // The integer parameter value is cast straight to WallFunction before it is
              // converted to a string.
              BrxUtil.convertWallFunctionToString((WallFunction)functionParameter.AsInteger(), ref sValue);
            }
          }
        }
      }
      return base.getGeneralFieldValueExt(nIndex, ref sValue);
    }

    /// <summary>
    /// This is a callback to receive the value of a field. This method uses the 2. argument
    /// register to return the value
    /// </summary>
    /// <param name="nIndex">the child field index</param>
    /// <param name="arr">the value</param>
    /// <returns>the result of the operation</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      // Only the layer array is served here. Any other index returns NotImplemented.
      if (nIndex == (int)GeneralFields.kSubDataArray)
      {
        return getFieldValueExt((int)EFields.kLayers, ref arr);
      }
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// This is a callback to receive the value of a field. This method uses the 2. argument
    /// register to return the value
    /// </summary>
    /// <param name="nIndex">the child field index</param>
    /// <param name="intArray">the value</param>
    /// <returns>the result of the operation</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      if (nIndex == (int)GeneralFields.kQuantityId)
      {
        return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
      }
      if (nIndex == (int)GeneralFields.kHostQuantityId)
      {
        return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
      }
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// This is a callback to receive the value of a field. This method uses the 2. argument
    /// register to return the value
    /// </summary>
    /// <param name="nIndex">the child field index</param>
    /// <param name="dValue">the value</param>
    /// <returns>the result of the operation</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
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
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// This is a callback to receive the value of a field. This method uses the 2. argument
    /// register to return the value
    /// </summary>
    /// <param name="nIndex">the child field index</param>
    /// <param name="bValue">the value</param>
    /// <returns>the result of the operation</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      if (nIndex == (int)GeneralFields.kIgnore)
      {
        return getFieldValueExt((int)EFields.kIgnore, ref bValue);
      }
      if (nIndex == (int)GeneralFields.kHost)
      {
        // Host insert is true if any layer reports it. The search stops at the first layer that
        // does, and with no layers it stays false.
        bValue = false;
        BrxQuantityDataArray pLayerArr = null;
        getFieldValue((int)EFields.kLayers, ref pLayerArr);
        // A missing layer array fails, while an empty one returns Ok with false.
        if (pLayerArr == null)
          return ResultStatus.kFail;
        int i;
        int nSize = pLayerArr.size();
        for (i = 0; i < nSize; i++)
        {
          BrxCeilingLayerData pLayer = pLayerArr.getAt(i) as BrxCeilingLayerData;
          if (pLayer != null)
          {
            pLayer.getGeneralFieldValueExt((int)GeneralFields.kHost, ref bValue);
            if (bValue)
              break;
          }
        }
        return ResultStatus.kOk;
      }
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// method to update the data value 
    /// </summary>
    /// <param name="oldData">data to update</param>
    /// <param name="context">context</param>
    /// <returns>ok or failed</returns>
    public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      BrxCeilingData oldWallData = oldData as BrxCeilingData;
      if (oldWallData == null)
        return ResultStatus.kFail;

      // If the element type differs from the old data, the update is skipped and Ok is still
      // returned, so the caller sees success with the old values kept.
      if (mElementTypeId.CompareTo(oldWallData.mElementTypeId) != 0)
      {
        return ResultStatus.kOk; // don't update ceiling data, the element type has changed
      }

      // standard update (e.g. move data between cached data depending on the element data)
      base.update(oldData, context);

      // redo the quantity summation
      process(ProcessType.kUpdateQuantitySummation, null);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// get the family name of this data
    /// </summary>
    /// <returns>the family name</returns>
    public override string getFamily()
    {
      BrxResourceManager pResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
      if (pResourceManager == null)
        return "";
      return pResourceManager.getString("FamilyCeilingCompound");
    }

    /// <summary>
    /// Process the data.
    /// </summary>
    /// <param name="processType">the processing type, see <see cref="ProcessType" />.</param>
    /// <param name="context">processing context</param>
    /// <returns>ok or failed</returns>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      if (processType == ProcessType.kUpdateQuantitySummation)
      {
        BrxQuantityDataArray pLayerArray = null;
        getFieldValue((int)EFields.kLayers, ref pLayerArray);
        if (pLayerArray == null)
          return ResultStatus.kFail;

        double dSurface = 0, dResultSize = 0;
        double dVolume = 0;
        double dSideArea = 0;
        double dCircumference = 0;
        int nSize = pLayerArray.size();
        int i;
        bool bIgnore = true;
        bool bSum = false;
        // Ids of 3000000 or more make bSum true, so these records are summed even when they have
        // no layers.
        if (Id >= (int)ReservedId.kFirstViewportFormsId) // not a BIM element? => sum it as good as possible
          bSum = true;
        for (i = 0; i < nSize; i++)
        {
          BrxCeilingLayerData pCeilingData = pLayerArray.getAt(i) as BrxCeilingLayerData;
          if (pCeilingData != null)
          {
            // bIgnore starts as true and is reused for each layer. If a layer's ignore field
            // cannot be read, the previous value decides whether that layer is counted.
            pCeilingData.getFieldValue((int)EFields.kIgnore, ref bIgnore);
            if (!bIgnore)
            {
              // get the biggest value
              pCeilingData.getFieldValue((int)EFields.kSurface, ref dSurface);
              // BrxUtilDb.isBigger picks the maximum. With only zero or negative surfaces, the
              // result stays 0.
              if (BrxUtilDb.isBigger(dSurface, dResultSize))
                dResultSize = dSurface;
              // dSurface is reused as a scratch value for the volume, side area and circumference
              // of the current layer, after its surface has been compared.
              pCeilingData.getFieldValue((int)EFields.kVolume, ref dSurface);
              dVolume += dSurface;
              pCeilingData.getFieldValue((int)EFields.kSideArea, ref dSurface);
              dSideArea += dSurface;
              pCeilingData.getFieldValue((int)EFields.kCircumference, ref dSurface);
              dCircumference += dSurface;

            }
          }
        }

        // Surface is the largest surface among the layers that are not ignored, not a sum. For
        // example, layers of 12.5 and 12.0 give 12.5. With no layers, it is reset to 0 only when
        // bSum is false.
        if (!bSum || pLayerArray.size() > 0)
        {
          setFieldValue((int)EFields.kSurface, dResultSize);
        }
        // Volume, side area and circumference are sums over the layers that are not ignored. With
        // no layers, the stored totals are kept as they are.
        if (pLayerArray.size() > 0)
        {
          setFieldValue((int)EFields.kVolume, dVolume);
          setFieldValue((int)EFields.kSideArea, dSideArea);
          setFieldValue((int)EFields.kCircumference, dCircumference);
        }
      }
      else if (processType == ProcessType.kGetCategories)
      {
        base.process(processType, context);
      }
      else if (processType == ProcessType.kGetSortFields)
      {
        // context is dereferenced without a null check in the sort and data-field branches, so
        // callers must pass a context for these process types.
        if (context.FieldDefinitionData.DataField == Fields.kBbiCeilingSurface ||
            context.FieldDefinitionData.DataField == Fields.kBbiCeilingCircumference)
        {
          // Marks surface and circumference as sort fields. Any other field leaves
          // context.IntValue unchanged.
          context.IntValue = 1;
        }
      }
      else if (processType == ProcessType.kGetDefaultSortFieldValue)
      {
        context.IntValue = 0;
        return ResultStatus.kOk;
      }
      else if (processType == ProcessType.kGetAllDataFields)
      {
        // The numbers added here are passed on unchanged in ExtraData. Entry 4 is included only
        // when context.FoundData is set.
        BrxIntArray pResult = new BrxIntArray();
        pResult.Add(5);
        pResult.Add(1);
        if (context.FoundData)
          pResult.Add(4);
        pResult.Add(8);
        pResult.Add(15);
        context.ExtraData = pResult;
      }
      else if (processType == ProcessType.kGetAssociatedBimElement) /************ GetAssociatedBimElement **************/
      {
        // Build the list of ElementIds that can be highlighted or isolated 
        // This list includes all Revit elements being created by Quantities
        if (context == null)
          return ResultStatus.kFail;
        BrxElementIdArray pResultElementIds = context.ExtraData as BrxElementIdArray;
        if (pResultElementIds == null)
          return ResultStatus.kFail;
        BrxQuantityDataArray pLayerArray = null;
        getFieldValue((int)EFields.kLayers, ref pLayerArray);
        if (pLayerArray != null)
        {
          int i;
          int nSize = pLayerArray.size();
          for (i = 0; i < nSize; i++)
          {
            BrxCeilingLayerData pCeilingData = pLayerArray.getAt(i) as BrxCeilingLayerData;
            BrxQuantityDataArray pSubareas = null;
            // Field 1 of a layer holds its subareas. pCeilingData is used without a null check, so
            // every entry in the layer array must be a BrxCeilingLayerData here.
            pCeilingData.getFieldValue(1, ref pSubareas);
            if (pSubareas != null)
            {
              int nResult;
              int nResultSize = pSubareas.size();
              for (nResult = 0; nResult < nResultSize; nResult++)
              {
                BrxCeilingLayerSubareaData pSubarea = pSubareas.getAt(nResult) as BrxCeilingLayerSubareaData;
                if (pSubarea != null &&
                  pSubarea.ElementIds != null)
                {
                  pResultElementIds.add(pSubarea.ElementIds);
                }
              }
            }
          }
        }
      }
      else
      {
        return base.process(processType, context);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Register all fields which will be used for <see cref="BrxCeilingData" />
    /// </summary>
    /// <returns>success of failed</returns>
    public static ResultStatus registerFields()
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      BrxFieldsManager pFieldManager;
      pFieldManager = BrxFieldsManager.instance();
      BrxStringResource pStrNotAvailable = new BrxStringResource();
      if (pStrNotAvailable == null)
        return ResultStatus.kFail;
      // This "not available" text is shown for the quantity id fields while they have no value.
      pStrNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kNeutral);

      if (pFieldManager == null)
        return ResultStatus.kFail;

      BrxFieldDefinitionGroupData pFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
      if (pFieldDefinitionGroupData != null)
      {
        pFieldDefinitionGroupData.Name.set("FieldGroupBbiCeiling", false, Modules.kNone, Culture.kInvalid);
        // The group is registered before the field definitions, which all refer to
        // pFieldDefinitionGroupData as their UI group.
        pFieldDefinitionGroupData.Index = 0;
        pFieldDefinitionGroupData.TreeLevels = 0;
        resultStatus = pFieldManager.addFieldDefinitionGroup(FieldGroups.kBbiCompoundCeiling, DataType.kBbiCompoundCeilingData, pFieldDefinitionGroupData);
      }

      {
        BrxFieldDefinitionDataString pFieldDefinitionDataString;

        pFieldDefinitionDataString = new BrxFieldDefinitionDataString();

        if (pFieldDefinitionDataString != null)
        {
          pFieldDefinitionDataString.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kNeutral);
          pFieldDefinitionDataString.UiGroupData = pFieldDefinitionGroupData;
          pFieldDefinitionDataString.UiIndex = (int)BrxCeilingData.EFields.kName;
          pFieldDefinitionDataString.DataIndex = (int)BrxCeilingData.EFields.kName;
          pFieldDefinitionDataString.UiEditable = true;
          pFieldDefinitionDataString.UiProcessModified = false;
          pFieldDefinitionDataString.UiReadOnly = false;
          pFieldDefinitionDataString.UiProcessReadOnly = true;
          pFieldDefinitionDataString.UiMultiEdit = true;
          pFieldDefinitionDataString.UIColumnCanBeHidden = false;
          // The name is formatted as a URL in the dialog.
          pFieldDefinitionDataString.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kUrl;

          resultStatus = pFieldManager.addFieldDefinition(Fields.kBbiCeilingName, pFieldDefinitionDataString);
        }
      }
      {
        BrxFieldDefinitionQuantityDataArray pFieldDefinitionDataArrayQuantityItem;

        pFieldDefinitionDataArrayQuantityItem = new BrxFieldDefinitionQuantityDataArray();

        if (pFieldDefinitionDataArrayQuantityItem != null)
        {
          pFieldDefinitionDataArrayQuantityItem.Name.set("FieldLayers", true, Modules.kBrxBase, Culture.kNeutral);
          pFieldDefinitionDataArrayQuantityItem.UiGroupData = pFieldDefinitionGroupData;
          pFieldDefinitionDataArrayQuantityItem.UiIndex = (int)BrxCeilingData.EFields.kLayers;
          pFieldDefinitionDataArrayQuantityItem.DataIndex = (int)BrxCeilingData.EFields.kLayers;
          pFieldDefinitionDataArrayQuantityItem.UiEditable = true;
          pFieldDefinitionDataArrayQuantityItem.DefaultDataType = DataType.kBbiCompoundCeilingLayerData;
          pFieldDefinitionDataArrayQuantityItem.UIColumnCanBeHidden = false;
          pFieldDefinitionDataArrayQuantityItem.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kNormal;

          resultStatus = pFieldManager.addFieldDefinition(Fields.kBbiCeilingLayers, pFieldDefinitionDataArrayQuantityItem);
        }
      }
      // The ceiling's totals of its layers and its ignore flag, at the slots EFields gives them and
      // the configuration lists between the layers and the quantity ids (as the floor's).
      Fields[] totals = { Fields.kBbiCeilingSurface, Fields.kBbiCeilingVolume, Fields.kBbiCeilingSideArea, Fields.kBbiCeilingCircumference };
      for (int i = 0; i < totals.Length; i++)
      {
        BrxFieldDefinitionDataDouble total = new BrxFieldDefinitionDataDouble();
        total.UiGroupData = pFieldDefinitionGroupData;
        total.UiIndex = total.DataIndex = (int)EFields.kSurface + i;
        total.UiReadOnly = true;
        resultStatus = pFieldManager.addFieldDefinition(totals[i], total);
      }
      BrxFieldDefinitionDataBoolean ignore = new BrxFieldDefinitionDataBoolean();
      ignore.UiGroupData = pFieldDefinitionGroupData;
      ignore.UiIndex = ignore.DataIndex = (int)EFields.kIgnore;
      resultStatus = pFieldManager.addFieldDefinition(Fields.kBbiCeilingIgnore, ignore);
      {
        BrxFieldDefinitionDataIntegerArray pFieldDefinitionDataInteger;

        pFieldDefinitionDataInteger = new BrxFieldDefinitionDataIntegerArray();

        if (pFieldDefinitionDataInteger != null)
        {
          pFieldDefinitionDataInteger.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kNeutral);
          pFieldDefinitionDataInteger.UiGroupData = pFieldDefinitionGroupData;
          // The UI index is given as a plain number, not an EFields value, so its dialog position
          // is separate from its data index.
          pFieldDefinitionDataInteger.UiIndex = 11;
          pFieldDefinitionDataInteger.DataIndex = (int)EFields.kQuantityId;
          pFieldDefinitionDataInteger.UiEditable = true;
          pFieldDefinitionDataInteger.Sorted = true;
          pFieldDefinitionDataInteger.UiShowWhenValueNotSet = pStrNotAvailable;

          resultStatus = pFieldManager.addFieldDefinition(Fields.kBbiCeilingQuantityId, pFieldDefinitionDataInteger);
        }
      }
      {
        BrxFieldDefinitionDataIntegerArray pFieldDefinitionDataInteger;

        pFieldDefinitionDataInteger = new BrxFieldDefinitionDataIntegerArray();

        if (pFieldDefinitionDataInteger != null)
        {
          pFieldDefinitionDataInteger.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kNeutral);
          pFieldDefinitionDataInteger.UiGroupData = pFieldDefinitionGroupData;
          pFieldDefinitionDataInteger.UiIndex = 14;
          pFieldDefinitionDataInteger.DataIndex = (int)EFields.kHostQuantityId;
          pFieldDefinitionDataInteger.UiEditable = true;
          pFieldDefinitionDataInteger.UiShowWhenValueNotSet = pStrNotAvailable;

          resultStatus = pFieldManager.addFieldDefinition(Fields.kBbiCeilingHostQuantityId, pFieldDefinitionDataInteger);
        }
      }
      // resultStatus holds only the status of the last definition added. Earlier failures are
      // overwritten.
      return resultStatus;
    }
  }

}
