/*
 * Holds the quantity record for one Revit structural framing element. Scalar values such as name,
 * volume, length, width, depth, face areas, circumference and quantity ids, plus the layer array,
 * are read and written through the base class's indexed field accessors using EFields. Lists of
 * face geometry sit alongside them: the add*Area methods fill these lists, highlight draws from
 * them, and copyFrom carries them to another instance. process rebuilds volume from the layers,
 * and the getGeneralFieldValueExt overloads map generic field indices onto EFields. registerData
 * and registerFields declare the field group and field definitions that these indices refer to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  /// <summary>
  /// The fixed Guid gives the class a stable identity for COM interop.
  /// </summary>
  [Guid("AB551222-BC5D-41cf-A282-EC1160F57BE4")]
  public class BrxStructuralFramingData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// Each face list holds one BrxFaceData per face. addFrontFacesArea appends to this list from a
    /// Revit Face, and the other three lists are appended to from curve loops. highlight reads the
    /// list that matches the chosen highlight method.
    /// </summary>
    protected readonly List<BrxFaceData> mFrontFacesArea = new List<BrxFaceData>();
    protected readonly List<BrxFaceData> mFacesGirthedArea = new List<BrxFaceData>();
    protected readonly List<BrxFaceData> mFreeFacesArea = new List<BrxFaceData>();
    protected readonly List<BrxFaceData> mUpperFacesArea = new List<BrxFaceData>();
    /// <summary>
    /// A single face whose GridLines are drawn, or counted, when highlighting by circumference.
    /// Because the field is readonly, copyFrom copies into this same object instead of replacing
    /// it, and Dispose releases it.
    /// </summary>
    protected readonly BrxFaceData mFaceCircumference = new BrxFaceData();

    /// <summary>
    /// The base comparison runs first and is the only result for any context other than 5. In
    /// context 5 the method checks, in a fixed order, overrides, ten scalar fields, element type, a
    /// type parameter and the layers, stopping at the first difference. A field difference returns
    /// the base result, while an override or element-type difference returns its own value. It
    /// returns 0 only when every check passes.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
      int nCompare = base.CompareTo(obj, context);

      if (context != 5)
      {
        return nCompare;
      }

      BrxQuantityDataArray arr1 = null;
      BrxQuantityDataArray arr2 = null;

      // Compara override
      int iCompareOverride = this.CompareOverrides(obj);

      // A nonzero override comparison settles the outcome before any field is read.
      if (iCompareOverride != 0)
      {
        return iCompareOverride;
      }

      // Compara el length
      BrxStructuralFramingData iData = obj as BrxStructuralFramingData;

      // When the other object is not framing data, there is nothing to compare field by field, so
      // the base result stands.
      if (iData == null)
      {
        return nCompare;
      }

      arr1 = null;
      arr2 = null;

      double dValue1 = 0.0;
      double dValue2 = 0.0;

      // dValue1 and dValue2 are reused for every scalar field below, and each pair of reads
      // overwrites both before BrxUtilDb.compare checks them.
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kLength, ref dValue1);
      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kLength, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Volume
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kVolume, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kVolume, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Free Area
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kFreeFacesArea, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kFreeFacesArea, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Top Area
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kUpperFacesArea, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kUpperFacesArea, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Girthed Area
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kGirthedArea, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kGirthedArea, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Front Area
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kFrontFacesArea, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kFrontFacesArea, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Circumference
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kCircumference, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kCircumference, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Width
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kWidth, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kWidth, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Compara Depth
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kDepth, ref dValue1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kDepth, ref dValue2);

      if (BrxUtilDb.compare(dValue1, dValue2) != 0)
      {
        return nCompare;
      }

      // Unlike the field checks, a difference in element type is returned as its own value and not
      // replaced by the base result.
      int iDiff = 0;
      iDiff = this.compareElementType(iData, true);
      if (iDiff != 0)
      {
        return iDiff;
      }

      // Instance
      Element el = ElementId.getElement();
      Element iEl = iData.ElementId.getElement();
      if (null != el && null != iEl)
      {
        int iInstanceEl1 = -1;
        int iInstanceEl2 = -1;

        Parameter par1 = iEl.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
        if (par1 != null)
        {
          iInstanceEl1 = par1.AsInteger();
        }

        Parameter par2 = el.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
        if (par2 != null)
        {
          iInstanceEl2 = par2.AsInteger();
        }

        if (BrxUtilDb.compare(iInstanceEl1, iInstanceEl2) != 0)
        {
          return nCompare;
        }
      }

      // A missing layer array on either side ends the comparison with -1.
      this.getFieldValue((int)BrxStructuralFramingData.EFields.kLayers, ref arr1);

      iData.getFieldValue((int)BrxStructuralFramingData.EFields.kLayers, ref arr2);

      if (arr1 == null)
      {
        return -1;
      }

      if (arr2 == null)
      {
        return -1;
      }

      // Layers are compared one by one by position, so arrays of different length already differ.
      if (BrxUtilDb.compare(arr1.size(), arr2.size()) != 0)
      {
        return nCompare;
      }

      // Entries that are not layer data on either side are skipped, so two arrays holding the same
      // layers in a different order can still differ.
      for (int i = 0; i < arr1.size(); i++)
      {
        BrxStructuralFramingLayerData iItem1 = arr1.getAt(i) as BrxStructuralFramingLayerData;
        if (iItem1 != null)
        {
          // Compara layers
          BrxStructuralFramingLayerData iItem2 = arr2.getAt(i) as BrxStructuralFramingLayerData;
          if (iItem2 != null)
          {
            if (iItem1.CompareTo(iItem2, 5) != 0)
            {
              return nCompare;
            }
          }
        }
      }

      // Every check passed, so the two records count as equal in context 5.
      return 0;
    }

    /// <summary>
    /// A new instance is a bare object, and any other request goes through the standard manager
    /// so the standard's own subclass is built.
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
      // Any other request, such as the kNewCompleteData request from createInstance, goes through
      // the standard manager.
      if (newDataType == NewDataType.kNewInstance)
      {
        return new BrxStructuralFramingData();
      }

      BrxIData iData = null;

      BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;

      // Without a standard manager the method logs a debug message and returns null, so callers
      // must handle a null result.
      if (standardManager == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", typeof(BrxStructuralFramingData).Name));

        return null;
      }

      // The manager may return any data object. Only a BrxStructuralFramingData is accepted, and
      // anything else leads to a null result after a debug message.
      standardManager.createData(ref iData, DataType.kBbiStructuralFramingData);
      BrxStructuralFramingData iNewData = iData as BrxStructuralFramingData;

      if (iNewData == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", typeof(BrxStructuralFramingData).Name));

        return null;
      }

      return iNewData;
    }

    /// <summary>
    /// Only framing data is copied. Any other object is ignored completely, including its base
    /// fields.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      BrxStructuralFramingData iData = obj as BrxStructuralFramingData;

      if (iData != null)
      {
        // The base copy runs first so the layer array read next is the copied one. Each layer is
        // then pointed back to this instance as its parent.
        base.copyFrom(obj, context);

        BrxQuantityDataArray arr = null;

        this.getFieldValue((int)EFields.kLayers, ref arr);

        // The face geometry is copied only when this object holds a layer array after the base
        // copy.
        if (arr != null)
        {
          for (int i = 0; i < arr.size(); ++i)
          {
            BrxStructuralFramingLayerData iItem = arr.getAt(i) as BrxStructuralFramingLayerData;

            if (null != iItem)
            {
              iItem.ParentData = this;
            }
          }

          // The circumference face is copied into this instance's own object. The four lists, in
          // contrast, receive references to the source's BrxFaceData objects, so both instances
          // share those face objects afterwards.
          this.mFaceCircumference.copyFrom(iData.mFaceCircumference);

          this.mFrontFacesArea.Clear();
          this.mFrontFacesArea.AddRange(iData.mFrontFacesArea);

          this.mFacesGirthedArea.Clear();
          this.mFacesGirthedArea.AddRange(iData.mFacesGirthedArea);

          this.mFreeFacesArea.Clear();
          this.mFreeFacesArea.AddRange(iData.mFreeFacesArea);

          this.mUpperFacesArea.Clear();
          this.mUpperFacesArea.AddRange(iData.mUpperFacesArea);
        }
      }
    }

    /// <summary>
    /// The group name matches the field group that registerFields declares, which ties the level
    /// row and the invisible columns to that group.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      string sFieldGroupName = "FieldGroupBbiStructuralFrame";

      // Each missing piece of context is rejected before anything is added to the grid.
      if (null == context)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == context.Properties)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == context.Properties.DataGridView)
      {
        return ResultStatus.kInvalidInput;
      }

      // The context menu is built first, and a failure stops the method before the base properties
      // are created.
      ResultStatus status = createContextMenu(context, false, false, true, true, true, true, true);
      if (status != ResultStatus.kOk)
      {
        return status;
      }

      status = base.createProperties(context);

      if (status != ResultStatus.kOk)
      {
        return status;
      }

      // The level parameter row is placed at index kSize. Its status becomes the result, and the
      // invisible-columns step that follows does not change it.
      status = BrxBuildingbookUtil.levelParameterCreateProperty(context, sFieldGroupName, (int)EFields.kSize);

      // These flags are the same ones setAdditionalDataToDialog uses, so creating the dialog and
      // filling it agree on which columns are hidden.
      BrxInvisibleColumnsData iData = new BrxInvisibleColumnsData(true, false, true, false, false);
      createInvisiblePropertiesToDialog(sFieldGroupName, context, iData);

      return status;
    }

    /// <summary>
    /// The base class handles the change first, and any non-Ok status from it is returned
    /// unchanged. The modified property's grandparent array holds the row currently being edited.
    /// When that row is a framing layer, the change is passed to the layer, and otherwise the
    /// method returns kOk.
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      // Comprueba el modelo base
      ResultStatus status = base.onPropertyModified(propertyModified, context);

      if (status != ResultStatus.kOk)
      {
        return status;
      }

      // Each link from the property to its value is checked, so that a missing link returns
      // kInvalidInput before the current row is looked up.
      if (null == propertyModified)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == propertyModified.Parent)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxPropertyArrayArray brxPropertyArrayArray = propertyModified.Parent.Parent;

      if (null == brxPropertyArrayArray)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == brxPropertyArrayArray.DataGridView)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == propertyModified.Value)
      {
        return ResultStatus.kInvalidInput;
      }

      if (null == propertyModified.Value.ValueCurrent)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxStructuralFramingLayerData iCurrentData = brxPropertyArrayArray.CurrentData as BrxStructuralFramingLayerData;

      if (iCurrentData != null)
      {
        return iCurrentData.onPropertyModified(propertyModified, context);
      }

      return ResultStatus.kOk;
    }

    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      return base.setDataToDialog(context);
    }

    /// <summary>
    /// The CurveArray is created before any branch and disposed when the using block ends,
    /// whichever path returns. Each face in the face-list branches writes hash lines into it and
    /// then hands it to the context.
    /// </summary>
    public override ResultStatus highlight(object obj)
    {
      BrxHighlightContext hlContext = obj as BrxHighlightContext;

      using (CurveArray cvArr = new CurveArray())
      {
        if (null == hlContext)
        {
          return ResultStatus.kInvalidInput;
        }

        // Counting pass: faces are only counted, and nothing is drawn. Circumference counts one
        // face when grid lines exist, and every other method leaves the counting to the layer
        // array.
        if (true == hlContext.CountFacesForHighlightEnabled)
        {
          if (hlContext.HighlightMethod == HighlightMethod.kCircumference)
          {
            if ((mFaceCircumference.GridLines != null) && (mFaceCircumference.GridLines.Size > 0))
            {
              hlContext.TotalCountOfFacesForHighlight++;
            }
            return ResultStatus.kOk;
          }

          BrxQuantityDataArray arr = null;
          getFieldValue((int)EFields.kLayers, ref arr);
          hlContext.highlightQuantityDataArray(arr, false, false);
          return ResultStatus.kOk;
        }

        // Drawing pass. The four face-area methods draw their own list, circumference draws its
        // grid lines, and kLayer highlights layers. kUndefined and kFace fall to the else branch,
        // which highlights the layer array.
        if (hlContext.HighlightElements)
        {
          if (hlContext.HighlightMethod != HighlightMethod.kUndefined && hlContext.HighlightMethod != HighlightMethod.kFace)
          {
            if (hlContext.HighlightMethod == HighlightMethod.kFrontFacesArea)
            {
              foreach (BrxFaceData iFaceData in this.FrontFacesArea)
              {
                iFaceData.generateHashLines(hlContext, cvArr);
                hlContext.addCurves(cvArr, 1);
              }
            }
            else if (hlContext.HighlightMethod == HighlightMethod.kGirthedArea)
            {
              foreach (BrxFaceData iFaceData in this.FacesGirthedArea)
              {
                iFaceData.generateHashLines(hlContext, cvArr);
                hlContext.addCurves(cvArr, 1);
              }
            }
            else if (hlContext.HighlightMethod == HighlightMethod.kFreeFacesArea)
            {
              foreach (BrxFaceData iFaceData in this.FreeFacesArea)
              {
                iFaceData.generateHashLines(hlContext, cvArr);
                hlContext.addCurves(cvArr, 1);
              }
            }
            else if (hlContext.HighlightMethod == HighlightMethod.kUpperFacesArea)
            {
              foreach (BrxFaceData iFaceData in this.UpperFacesArea)
              {
                iFaceData.generateHashLines(hlContext, cvArr);
                hlContext.addCurves(cvArr, 1);
              }
            }
            else if (hlContext.HighlightMethod == HighlightMethod.kCircumference)
            {
              if (mFaceCircumference.GridLines != null)
              {
                hlContext.addCurves(mFaceCircumference.GridLines, true, 1);
              }
            }
            else if (hlContext.HighlightMethod == HighlightMethod.kLayer)
            {
              // Gets the layers and highlights the layer under the cursor
              BrxQuantityDataArray arr = null;
              getFieldValue((int)EFields.kLayers, ref arr);
              hlContext.highlightQuantityDataArray(arr, false, false);

              if ((null == arr) || (arr.size() == 0))
              {
                hlContext.ElementIds.add(ElementId.ElementId);
              }
            }
          }
          else
          {
            BrxQuantityDataArray arr = null;
            getFieldValue((int)EFields.kLayers, ref arr);
            hlContext.highlightQuantityDataArray(arr, false, false);
          }

          // Filter flag to set Column transparent
          if (hlContext.HighlightMethod != HighlightMethod.kLayer)
          {
            ElementId iElementId = mElementId.ElementId;
            if (iElementId != null)
            {
              hlContext.ElementToSetTransparencyIds.add(iElementId);

              using (BrxElementIdArray ids = new BrxElementIdArray())
              {
                BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(iElementId, ids);
                hlContext.ElementToSetTransparencyIds.add(ids);

                Element iElement = mElementId.getElement();

                if (null != iElement)
                {
                  hlContext.ElementToSetTransparencyIds.add(SolidSolidCutUtils.GetCuttingSolids(iElement));
                }
              }
            }
          }
        }

        // Isolation runs only when it is switched on and the isolate method is kObject.
        if (!hlContext.IsolateElements)
        {
          return ResultStatus.kOk;
        }

        if (hlContext.HighlightIsolateMethod != HighlightIsolateMethod.kObject)
        {
          return ResultStatus.kOk;
        }

        // Add related elements
        using (BrxElementIdArray ids = new BrxElementIdArray())
        {
          // The related elements are collected and expanded by the manager into the isolate list.
          // If the element no longer resolves, its cutting solids are skipped.
          BrxUtil.getRelatedElements(mElementId.getElement(), true, true, ids);
          BrxBuildingBookManager.instance().getElementsForIsolate(ids, hlContext.ElementToIsolateIds);

          Element element = mElementId.getElement();
          if (element == null)
          {
            return ResultStatus.kOk;
          }

          hlContext.ElementToIsolateIds.add(SolidSolidCutUtils.GetCuttingSolids(element));
        }

        return ResultStatus.kOk;
      }
    }

    /// <summary>
    /// This method works in two modes. A priority query is answered with element-data priority. Any
    /// other call builds a configuration listing this type's fields for the international standard,
    /// passes it to the base overload and then registers the field definitions.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      if ((registerContextData != null) && (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority))
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
      }
      else
      {
        // Query element to create its data contexts

        // Creates query element to create data context

        Jalranix.CyvivikData.CyvivikQuantityConfigurationData iConfigData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
        if (null != iConfigData)
        {
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingName);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingIgnore);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kLevelOrViewName);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLayers);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingLength);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingWidth);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingDepth);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingFreeSurface);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingUpperFace);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingGirthedArea);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingFrontFaces);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingCircumference);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingQuantityId);
          iConfigData.addField(BuildingBookStandard.kInternational, Fields.kBbiStructuralFramingQuantityId);
        }

        // General method to add context data
        registerData(registerContextData, iConfigData);

        // Adds specific handled fields
        registerFields();
      }
    }

    /// <summary>
    /// Recalculation sets volume to the sum of the volumes of the layers that are not ignored. For
    /// example, with layers of 0.5 and 0.3 where the second is ignored, volume becomes 0.5. A
    /// missing layer array returns kInvalidInput, and an empty array leaves the stored volume as it
    /// was. The kRecalculateFieldValues branch never reads context, which is why update can pass
    /// null.
    /// </summary>
    public override ResultStatus process(ProcessType processType,
                                          BrxProcessContextData context)
    {
      if (processType == ProcessType.kRecalculateFieldValues)
      {
        double dTotalVolume = 0.0;

        bool bIgnored = true;

        BrxQuantityDataArray arrBrxData = null;
        getFieldValue((int)EFields.kLayers, ref arrBrxData);
        if (null == arrBrxData)
        {
          return ResultStatus.kInvalidInput;
        }

        for (int i = 0; i < arrBrxData.size(); ++i)
        {
          // Layer fields are read with this class's EFields indices kIgnore and kVolume.
          BrxStructuralFramingLayerData iData = arrBrxData.getAt(i) as BrxStructuralFramingLayerData;
          if (null != iData)
          {
            iData.getFieldValue((int)EFields.kIgnore, ref bIgnored);
            if (!bIgnored)
            {
              double dVolume = 0.0;
              iData.getFieldValue((int)EFields.kVolume, ref dVolume);
              dTotalVolume += dVolume;
            }
          }
        }

        if (arrBrxData.size() > 0)
        {
          setFieldValue((int)EFields.kVolume, dTotalVolume);
        }
      }
      else if (processType == ProcessType.kIgnore)
      {
        base.process(processType, context);
      }
      else if (processType == ProcessType.kUiReadOnly)
      {
        if (BrxUtil.isElementInPlaceVoid(ElementId.getElement()))
        {
          context.IntValue = 0;
        }
        else
        {
          switch (context.FieldDefinitionData.DataField)
          {
            case Fields.kBbiStructuralFramingLength:
            case Fields.kBbiStructuralFramingDepth:
            case Fields.kBbiStructuralFramingWidth:
            case Fields.kBbiStructuralFramingFreeSurface:
            case Fields.kBbiStructuralFramingUpperFace:
            case Fields.kBbiStructuralFramingGirthedArea:
            case Fields.kBbiStructuralFramingFrontFaces:
            case Fields.kBbiStructuralFramingCircumference:
              context.IntValue = 1;
              break;
            default:
              context.IntValue = 0;
              break;
          }
        }

        return ResultStatus.kOk;
      }
      else if (processType == ProcessType.kLookupValues)
      {
        BrxIntArray ids = new BrxIntArray();
        ids.Add(5);

        if (context.FoundData)
        {
          ids.Add(0);
          ids.Add(4);
          ids.Add(13);
          ids.Add(14);
          ids.Add(9);
          ids.Add(11);
          ids.Add(15);
        }

        context.ExtraData = ids;
      }
      else
      {
        // Unhandled process types return the base status, while the types handled here end with
        // kOk.
        return base.process(processType, context);
      }

      return ResultStatus.kOk;
    }

    public override DataType getDataType()
    {
      return DataType.kBbiStructuralFramingData;
    }

    /// <summary>
    /// The quantity type is the element name. Structural usage converts the element's
    /// SLANTED_COLUMN_TYPE_PARAM integer into enum text, and it stays empty, still with kOk, when
    /// the element or the parameter is missing.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
      if (nIndex == (int)GeneralFields.kQuantityType)
      {
        return getFieldValueExt((int)EFields.kName, ref sValue);
      }

      if (nIndex == (int)GeneralFields.kStructuralUsage)
      {
        sValue = "";

        Element element = mElementId.getElement();

        if (null != element)
        {
          Parameter parameter = element.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);

          if (null != parameter)
          {
            BrxEnumStructuralUsageData iEnumStructuralUsageData = new BrxEnumStructuralUsageData();
            sValue = iEnumStructuralUsageData.convertEnumItemToString(parameter.AsInteger());
          }
        }

        return ResultStatus.kOk;
      }

      return base.getGeneralFieldValueExt(nIndex, ref sValue);
    }

    /// <summary>
    /// Only kLayer is answered here. Other indices return kNotImplementedYet and are not passed to
    /// the base class.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      if (nIndex == (int)GeneralFields.kLayer)
      {
        return getFieldValueExt((int)EFields.kLayers, ref arr);
      }

      return ResultStatus.kNotImplementedYet;
    }

    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      if (nIndex == (int)GeneralFields.kQuantityId)
      {
        return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
      }

      if (nIndex == (int)GeneralFields.kQtyIdWhereRelated)
      {
        return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
      }

      return ResultStatus.kNotImplementedYet;
    }

    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      if (nIndex == (int)GeneralFields.kVolume)
      {
        return getFieldValueExt((int)EFields.kVolume, ref dValue);
      }

      // Each framing record counts as exactly one item, so the count is fixed at 1.0 and not read
      // from a field.
      if (nIndex == (int)GeneralFields.kCount)
      {
        dValue = 1.0;

        return ResultStatus.kOk;
      }

      if (nIndex == (int)GeneralFields.kSumFrondFacesArea)
      {
        return getFieldValueExt((int)EFields.kFrontFacesArea, ref dValue);
      }

      if (nIndex == (int)GeneralFields.kSumTouchingFaceArea)
      {
        return getFieldValueExt((int)EFields.kGirthedArea, ref dValue);
      }

      if (nIndex == (int)GeneralFields.kSumFreeSurfaceArea)
      {
        return getFieldValueExt((int)EFields.kFreeFacesArea, ref dValue);
      }

      if (nIndex == (int)GeneralFields.kSumTopArea)
      {
        return getFieldValueExt((int)EFields.kUpperFacesArea, ref dValue);
      }

      if (nIndex == (int)GeneralFields.kCircumference)
      {
        return getFieldValueExt((int)EFields.kCircumference, ref dValue);
      }

      return ResultStatus.kNotImplementedYet;
    }

    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {

      if (nIndex == (int)GeneralFields.kIgnore)
      {
        return getFieldValueExt((int)EFields.kIgnore, ref bValue);
      }

      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Old data that is not framing data is rejected. If the element type differs, the update is
    /// skipped and reported as kOk. Otherwise the base update runs and volume is recalculated from
    /// the layers.
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData,
                                         BrxPropertiesContext context)
    {
      // Check if the elements id is the same, if not ignore this update
      BrxStructuralFramingData iItem = oldData as BrxStructuralFramingData;
      if (null == iItem)
      {
        return ResultStatus.kInvalidInput;
      }

      if (mElementTypeId.CompareTo(iItem.mElementTypeId) != 0)
      {
        return ResultStatus.kOk;
      }

      base.update(oldData, context);

      process(ProcessType.kRecalculateFieldValues, null);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// This fills the level row and the invisible columns for the same group and flags that
    /// createProperties set up.
    /// </summary>
    public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      BrxBuildingbookUtil.levelParameterSetDataToDialog(context,
                                                        "FieldGroupBbiStructuralFrame",
                                                        mElementId.getElement(),
                                                        true);

      BrxInvisibleColumnsData iData = new BrxInvisibleColumnsData(true, false, true, false, false);
      return addInvisiblePropertiesToDialog("FieldGroupBbiStructuralFrame", context, iData);
    }

    /// <summary>
    /// The cached object serves only as a prototype. createNew with kNewCompleteData builds the
    /// real instance through the standard manager, and the result is null if nothing is cached or
    /// creation fails.
    /// </summary>
    public static BrxStructuralFramingData createInstance()
    {
      BrxStructuralFramingData structuralFloorData = BrxCacheManager.getObject(DataType.kBbiStructuralFramingData)
                                                      as BrxStructuralFramingData;

      if (structuralFloorData == null)
      {
        return null;
      }

      return structuralFloorData.createNew(NewDataType.kNewCompleteData) as BrxStructuralFramingData;
    }

    /// <summary>
    /// These are the data indices used with getFieldValue and setFieldValue and given as DataIndex
    /// in registerFields. The column order in the UI comes from the separate UiIndex values.
    /// </summary>
    public enum EFields
    {
      kNone = -1,
      kName = 0,
      kVolume = 1,
      kIgnore = 2,
      kLayers = 3,
      kLength = 4,
      kWidth = 5,
      kDepth = 6,
      kFreeFacesArea = 7,
      kUpperFacesArea = 8,
      kGirthedArea = 9,
      kFrontFacesArea = 10,
      kCircumference = 11,
      kQuantityId = 12,
      kHostQuantityId = 13,
      kSize = 14
    };

    /// <summary>
    /// The method registers the field group and then one definition per field. Every registration
    /// overwrites resultStatus, so the status returned is that of the last call.
    /// </summary>
    public static ResultStatus registerFields()
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      BrxFieldsManager fieldsManager =  BrxFieldsManager.instance();

      BrxStringResource strNA = new BrxStringResource();
      if (strNA == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // A single "not available" string is shared by all numeric and id fields to show when a
      // value is not set.
      strNA.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

      if (null == fieldsManager)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
      if (null != groupData)
      {
        groupData.Name.set("FieldGroupBbiStructuralFrame", false, Modules.kNone, Culture.kInvalid);
        groupData.Index = 0;
        groupData.TreeLevels = 0;

        // The group has to exist before the fields, because each field definition refers to
        // groupData.
        resultStatus = fieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiStructuralFraming, DataType.kBbiStructuralFramingData, groupData);

        BrxFieldDefinitionDataString fieldElementName = new BrxFieldDefinitionDataString();
        if (fieldElementName != null)
        {
          fieldElementName.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldElementName.UiGroupData = groupData;
          fieldElementName.UiIndex = (int)EFields.kName;
          fieldElementName.DataIndex = (int)EFields.kName;
          fieldElementName.UiEditable = true;
          fieldElementName.UiProcessModified = false;
          fieldElementName.UiReadOnly = false;
          fieldElementName.UiProcessReadOnly = true;
          fieldElementName.UiMultiEdit = true;
          fieldElementName.UIColumnCanBeHidden = false;
          fieldElementName.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingName, fieldElementName);
        }

        BrxFieldDefinitionQuantityDataArray fieldLayers = new BrxFieldDefinitionQuantityDataArray();
        if (fieldLayers != null)
        {
          fieldLayers.Name.set("FieldLayers", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldLayers.UiGroupData = groupData;
          fieldLayers.DataIndex = (int)EFields.kLayers;
          fieldLayers.UiEditable = true;
          fieldLayers.DefaultDataType = DataType.kBbiStructuralFramingLayerData;
          fieldLayers.UIColumnCanBeHidden = false;
          fieldLayers.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingLayers, fieldLayers);

          // Making the layer field the group's child array definition lets layer rows nest under
          // this group.
          groupData.ChildDataArrayFieldDefinitionData = fieldLayers;
        }

        BrxFieldDefinitionDataDouble fieldLength = new BrxFieldDefinitionDataDouble();
        if (fieldLength != null)
        {
          fieldLength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldLength.UiGroupData = groupData;
          // UiIndex sets the column position, and it does not follow DataIndex. Length is at 9
          // while its data index is 4, and the resulting order is free 5, upper 6, girthed 7,
          // front 8, length 9, width 10, depth 11, circumference 12, quantity id 13, host id 17.
          fieldLength.UiIndex = 9;
          fieldLength.DataIndex = (int)EFields.kLength;
          fieldLength.UiEditable = true;
          // The measured fields are read-only but can be overridden, and with UiProcessReadOnly
          // set, process also decides read-only state through its kUiReadOnly branch.
          fieldLength.UiCanBeOverriden = true;
          fieldLength.UiProcessCanBeOverriden = true;
          fieldLength.UiUnits = Jalranix.BrxEnums.Units.kLength;
          fieldLength.UiReadOnly = true;
          fieldLength.UiProcessReadOnly = true;
          fieldLength.UiProcessModified = true;
          fieldLength.UiValidationArray.add(fieldsManager.ValidatorLength);
          fieldLength.UiShowWhenValueNotSet = strNA;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingLength, fieldLength);
        }

        BrxFieldDefinitionDataDouble fieldWidth = new BrxFieldDefinitionDataDouble();
        if (fieldWidth != null)
        {
          fieldWidth.Name.set("FieldWidth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldWidth.UiGroupData = groupData;
          fieldWidth.UiIndex = 10;
          fieldWidth.DataIndex = (int)EFields.kWidth;
          fieldWidth.UiEditable = true;
          fieldWidth.UiCanBeOverriden = true;
          fieldWidth.UiProcessCanBeOverriden = true;
          fieldWidth.UiUnits = Jalranix.BrxEnums.Units.kLength;
          fieldWidth.UiReadOnly = true;
          fieldWidth.UiProcessReadOnly = true;
          fieldWidth.UiProcessModified = true;
          fieldWidth.UiValidationArray.add(fieldsManager.ValidatorLength);
          fieldWidth.UiShowWhenValueNotSet = strNA;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingWidth, fieldWidth);
        }

        BrxFieldDefinitionDataDouble fieldDepth = new BrxFieldDefinitionDataDouble();
        if (fieldDepth != null)
        {
          fieldDepth.Name.set("FieldDepth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDepth.UiGroupData = groupData;
          fieldDepth.UiIndex = 11;
          fieldDepth.DataIndex = (int)EFields.kDepth;
          fieldDepth.UiEditable = true;
          fieldDepth.UiCanBeOverriden = true;
          fieldDepth.UiProcessCanBeOverriden = true;
          fieldDepth.UiUnits = Jalranix.BrxEnums.Units.kLength;
          fieldDepth.UiReadOnly = true;
          fieldDepth.UiProcessReadOnly = true;
          fieldDepth.UiProcessModified = true;
          fieldDepth.UiValidationArray.add(fieldsManager.ValidatorLength);
          fieldDepth.UiShowWhenValueNotSet = strNA;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingDepth, fieldDepth);
        }

        BrxFieldDefinitionDataDouble fieldGirthed = new BrxFieldDefinitionDataDouble();
        if (fieldGirthed != null)
        {
          // fieldGirthed defines the circumference field, with length units and data index
          // kCircumference.
          fieldGirthed.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldGirthed.UiGroupData = groupData;
          fieldGirthed.UiIndex = 12;
          fieldGirthed.DataIndex = (int)EFields.kCircumference;
          fieldGirthed.UiEditable = true;
          fieldGirthed.UiUnits = Jalranix.BrxEnums.Units.kLength;
          fieldGirthed.UiReadOnly = true;
          fieldGirthed.UiCanBeOverriden = true;
          fieldGirthed.UiProcessCanBeOverriden = true;
          fieldGirthed.UiProcessReadOnly = true;
          fieldGirthed.UiProcessModified = true;
          fieldGirthed.UiValidationArray.add(fieldsManager.ValidatorLength);
          fieldGirthed.UiShowWhenValueNotSet = strNA;

          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingCircumference, fieldGirthed);
        }

        BrxFieldDefinitionDataDouble fieldFrontFaces = new BrxFieldDefinitionDataDouble();
        if (fieldFrontFaces != null)
        {
          fieldFrontFaces.Name.set("FieldFrontFaces", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldFrontFaces.UiGroupData = groupData;
          fieldFrontFaces.UiIndex = 8;
          fieldFrontFaces.DataIndex = (int)EFields.kFrontFacesArea;
          fieldFrontFaces.UiEditable = true;
          fieldFrontFaces.UiUnits = Jalranix.BrxEnums.Units.kArea;
          fieldFrontFaces.UiReadOnly = true;
          fieldFrontFaces.UiCanBeOverriden = true;
          fieldFrontFaces.UiProcessCanBeOverriden = true;
          fieldFrontFaces.UiProcessReadOnly = true;
          fieldFrontFaces.UiProcessModified = true;
          fieldFrontFaces.UiValidationArray.add(fieldsManager.ValidatorArea);
          fieldFrontFaces.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingFrontFaces, fieldFrontFaces);
        }

        BrxFieldDefinitionDataDouble fieldGirthedArea = new BrxFieldDefinitionDataDouble();
        if (fieldGirthedArea != null)
        {
          fieldGirthedArea.Name.set("FieldGirthedArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldGirthedArea.UiGroupData = groupData;
          fieldGirthedArea.UiIndex = 7;
          fieldGirthedArea.DataIndex = (int)EFields.kGirthedArea;
          fieldGirthedArea.UiEditable = true;
          fieldGirthedArea.UiUnits = Jalranix.BrxEnums.Units.kArea;
          fieldGirthedArea.UiReadOnly = true;
          fieldGirthedArea.UiCanBeOverriden = true;
          fieldGirthedArea.UiProcessCanBeOverriden = true;
          fieldGirthedArea.UiProcessReadOnly = true;
          fieldGirthedArea.UiProcessModified = true;
          fieldGirthedArea.UiValidationArray.add(fieldsManager.ValidatorArea);
          fieldGirthedArea.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingGirthedArea, fieldGirthedArea);
        }

        BrxFieldDefinitionDataDouble fieldTouchingFaces = new BrxFieldDefinitionDataDouble();
        if (fieldTouchingFaces != null)
        {
          // fieldTouchingFaces defines the upper-face area field, with data index kUpperFacesArea
          // and column 6.
          fieldTouchingFaces.Name.set("FieldTouchingFace", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldTouchingFaces.UiGroupData = groupData;
          fieldTouchingFaces.UiIndex = 6;
          fieldTouchingFaces.DataIndex = (int)EFields.kUpperFacesArea;
          fieldTouchingFaces.UiEditable = true;
          fieldTouchingFaces.UiUnits = Jalranix.BrxEnums.Units.kArea;
          fieldTouchingFaces.UiReadOnly = true;
          fieldTouchingFaces.UiCanBeOverriden = true;
          fieldTouchingFaces.UiProcessCanBeOverriden = true;
          fieldTouchingFaces.UiProcessReadOnly = true;
          fieldTouchingFaces.UiProcessModified = true;
          fieldTouchingFaces.UiValidationArray.add(fieldsManager.ValidatorArea);
          fieldTouchingFaces.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingUpperFace, fieldTouchingFaces);
        }

        BrxFieldDefinitionDataDouble fieldFreeFaces = new BrxFieldDefinitionDataDouble();
        if (fieldFreeFaces != null)
        {
          fieldFreeFaces.Name.set("FieldFreeSurface", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldFreeFaces.UiGroupData = groupData;
          fieldFreeFaces.UiIndex = 5;
          fieldFreeFaces.DataIndex = (int)EFields.kFreeFacesArea;
          fieldFreeFaces.UiEditable = true;
          fieldFreeFaces.UiUnits = Jalranix.BrxEnums.Units.kArea;
          fieldFreeFaces.UiReadOnly = true;
          fieldFreeFaces.UiCanBeOverriden = true;
          fieldFreeFaces.UiProcessCanBeOverriden = true;
          fieldFreeFaces.UiProcessReadOnly = true;
          fieldFreeFaces.UiProcessModified = true;
          fieldFreeFaces.UiValidationArray.add(fieldsManager.ValidatorArea);
          fieldFreeFaces.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingFreeSurface, fieldFreeFaces);
        }

        BrxFieldDefinitionDataIntegerArray fieldID = new BrxFieldDefinitionDataIntegerArray();
        if (fieldID != null)
        {
          fieldID.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldID.UiGroupData = groupData;
          fieldID.UiIndex = 13;
          fieldID.DataIndex = (int)EFields.kQuantityId;
          fieldID.UiEditable = true;
          // Sorted is set on both id-array fields.
          fieldID.Sorted = true;
          fieldID.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingQuantityId, fieldID);
        }

        BrxFieldDefinitionDataIntegerArray fieldIDWhereInserted = new BrxFieldDefinitionDataIntegerArray();
        if (fieldIDWhereInserted != null)
        {
          fieldIDWhereInserted.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldIDWhereInserted.UiGroupData = groupData;
          fieldIDWhereInserted.UiIndex = 17;
          fieldIDWhereInserted.DataIndex = (int)EFields.kHostQuantityId;
          fieldIDWhereInserted.UiEditable = true;
          fieldIDWhereInserted.Sorted = true;
          fieldIDWhereInserted.UiShowWhenValueNotSet = strNA;
          resultStatus = fieldsManager.addFieldDefinition(Fields.kBbiStructuralFramingQuantityId, fieldIDWhereInserted);
        }
      }
      return resultStatus;
    }

    /// <summary>
    /// A Revit Face is converted into face data, which is appended only when setGeometry succeeds.
    /// On failure its status is returned and the list is unchanged.
    /// </summary>
    public virtual ResultStatus addFrontFacesArea(Face face)
    {
      if (face == null)
      {
        return ResultStatus.kInvalidInput;
      }

      BrxFaceData iFaceData = new BrxFaceData();
      if (iFaceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      ResultStatus status = iFaceData.setGeometry(face);
      if (ResultStatus.kOk != status)
      {
        return status;
      }

      mFrontFacesArea.Add(iFaceData);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// This method shares its steps with addUpperFacesArea and addFreeFacesArea, and the three
    /// differ only in the list they append to. The curves are turned into lines and arcs, built
    /// into loops, oriented and merged where collinear, and each non-null loop is then added to the
    /// face.
    /// </summary>
    public virtual ResultStatus addFacesGirthedArea(CurveArrArray cvArr, Curve baseCurve, XYZ normal)
    {
      Curve curve = baseCurve;
      BrxFaceData iFaceData = new BrxFaceData();
      if (cvArr == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (iFaceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // The face is appended before its loops are filled. The list holds the same object, so it
      // sees the loops once they are added below.
      mFacesGirthedArea.Add(iFaceData);

      BrxGeometryUtils.convertCurveArrayToLinesAndArcs(cvArr);

      BrxGeometryUtils.getCurveLoops(cvArr, true);
      BrxGeometryUtils.orientCurves(cvArr);
      // The base curve is passed by ref, so the curve stored in the face is whatever the merge
      // step leaves there.
      BrxGeometryUtils.joinCollinearCurves(cvArr, true, true, ref curve);

      foreach (CurveArray iCvArr in cvArr)
      {
        if (iCvArr == null)
        {
          continue;
        }

        iFaceData.addLoop(iCvArr);
      }

      iFaceData.Curve = curve;
      iFaceData.Normal = normal;
      // Info is reset to 0 for every face built from curve loops.
      iFaceData.Info = 0;
      return ResultStatus.kOk;
    }

    public virtual ResultStatus addUpperFacesArea(CurveArrArray cvArr, Curve baseCurve, XYZ normal)
    {
      Curve curve = baseCurve;
      BrxFaceData iFaceData = new BrxFaceData();
      if (cvArr == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (iFaceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      mUpperFacesArea.Add(iFaceData);

      BrxGeometryUtils.convertCurveArrayToLinesAndArcs(cvArr);

      BrxGeometryUtils.getCurveLoops(cvArr, true);
      BrxGeometryUtils.orientCurves(cvArr);
      BrxGeometryUtils.joinCollinearCurves(cvArr, true, true, ref curve);
      

      foreach (CurveArray iCvArr in cvArr)
      {
        if (iCvArr == null)
        {
          continue;
        }

        iFaceData.addLoop(iCvArr);
      }

      iFaceData.Curve = curve;
      iFaceData.Normal = normal;
      iFaceData.Info = 0;
      return ResultStatus.kOk;
    }

    public virtual ResultStatus addFreeFacesArea(CurveArrArray cvArr, Curve baseCurve, XYZ normal)
    {
      Curve curve = baseCurve;
      BrxFaceData iFaceData = new BrxFaceData();
      if (cvArr == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (iFaceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      mFreeFacesArea.Add(iFaceData);

      BrxGeometryUtils.convertCurveArrayToLinesAndArcs(cvArr);

      BrxGeometryUtils.getCurveLoops(cvArr, true);
      BrxGeometryUtils.orientCurves(cvArr);
      BrxGeometryUtils.joinCollinearCurves(cvArr, true, true, ref curve);

      foreach (CurveArray iCvArr in cvArr)
      {
        if (iCvArr == null)
        {
          continue;
        }

        iFaceData.addLoop(iCvArr);
      }

      iFaceData.Curve = curve;
      iFaceData.Normal = normal;
      iFaceData.Info = 0;
      return ResultStatus.kOk;
    }

    /// <summary>
    /// The live lists are returned and not copies, so callers that change them change this
    /// instance's highlight geometry.
    /// </summary>
    public List<BrxFaceData> FrontFacesArea
    {
      get {  return mFrontFacesArea; }
    }

    public List<BrxFaceData> FacesGirthedArea
    {
      get { return mFacesGirthedArea; }
    }

    public List<BrxFaceData> FreeFacesArea
    {
      get { return mFreeFacesArea; }
    }

    public List<BrxFaceData> UpperFacesArea
    {
      get { return mUpperFacesArea; }
    }

    public BrxFaceData FaceCircumference
    {
      get { return mFaceCircumference; }
    }

    /// <summary>
    /// The attribute lets the handlers here see corrupted-state exceptions. The nested finally
    /// disposes the circumference face even if base.Dispose throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool bDispose)
    {
      if (bDispose)
      {
        try
        {
        }
        finally
        {
          try
          {
            base.Dispose(true);
          }
          finally
          {
            mFaceCircumference.Dispose();
          }
        }
      }
      else
      {
        // On the finalizer path only the base class is disposed, and the owned face object is left
        // alone.
        base.Dispose(false);
      }
    }
  }
}
