/*
 * Holds the quantity data of a Revit floor: a list of layer records plus the floor's totals
 * (surface, volume, side area, circumference), an ignore flag and quantity ids, all stored in
 * slots indexed by EFields. process with kElement2Quantity rolls the non-ignored layer values up
 * into the totals, and update reruns that roll-up after the base update when the element type is
 * unchanged. registerData hands a nine-field configuration to the base and then calls
 * registerFields, which defines the field group and a definition for each slot. Comparison,
 * highlighting, property editing and subarea id collection walk the same kLayers array and
 * delegate to the individual layer records, so copyFrom re-points each copied layer's ParentData
 * at the new owner.
 */
using System;

using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  /// <summary>
  /// The Guid attribute gives the class a fixed identity for COM interop.
  /// </summary>
  [Guid("8E4DBECC-1D59-4958-BC91-A212150B0CC4")]
  public class BrxFloorData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// Storage slot indexes for getFieldValue/setFieldValue and for the DataIndex values in
    /// registerFields: kName is 0, kLayers 1, kSurface 2, kVolume 3, kSideArea 4, kCircumference 5,
    /// kIgnore 6, kQuantityId 7 and kHostQuantityId 8, with kSize and kAdjustArea following at 9
    /// and 10.
    /// </summary>
    public enum EFields { kNone = -1, kName = 0, kLayers, kSurface, kVolume, kSideArea, kCircumference, kIgnore, kQuantityId, kHostQuantityId, kSize, kAdjustArea}

    public BrxFloorData() : base()
    {

    }

    /// <summary>
    /// Only context 5 does a deep comparison; any other context returns the base result unchanged.
    /// In context 5, a non-zero CompareOverrides or element type result is returned as it stands. A
    /// mismatch in any of the four totals, the structural flag, the layer count or any layer pair
    /// returns the base result. Either layer array being missing returns -1, and 0 comes back only
    /// when every check matches.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
      int compare = base.CompareTo(obj, context);

      if (context != 5)
        return compare;

      int result = CompareOverrides(obj);
      if (0 != result)
        return result;

      // A non-floor object cannot be compared field by field, so the base result stands.
      BrxFloorData brxData = obj as BrxFloorData;
      if (null == brxData)
        return compare;

      BrxQuantityDataArray brxDataArrayThis = null;
      BrxQuantityDataArray brxDataArrayOther = null;

      double thisValue = 0.0;
      double otherValue = 0.0;

      // The base call reads this instance's own slot, and the same index is read from the other
      // floor, so both values come from the same field.
      base.getFieldValue((int)EFields.kSurface, ref thisValue);
      brxData.getFieldValue((int)EFields.kSurface, ref otherValue);
      if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
        return compare;

      base.getFieldValue((int)EFields.kVolume, ref thisValue);
      brxData.getFieldValue((int)EFields.kVolume, ref otherValue);
      if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
        return compare;

      base.getFieldValue((int)EFields.kSideArea, ref thisValue);
      brxData.getFieldValue((int)EFields.kSideArea, ref otherValue);
      if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
        return compare;

      base.getFieldValue((int)EFields.kCircumference, ref thisValue);
      brxData.getFieldValue((int)EFields.kCircumference, ref otherValue);
      if (BrxUtilDb.compare(thisValue, otherValue) != CompareStatus.kEquals)
        return compare;

      // The second argument is passed as true; any non-zero result here takes precedence over the
      // base comparison result.
      int resultType = compareElementType(brxData, true);
      if (resultType != 0)
        return resultType;

      // Both ids must resolve to Revit Floor elements. If either does not, the structural check is
      // skipped and comparison moves on to the layers.
      Floor thisFloor = ElementId.getElement() as Floor;
      Floor otherFloor = brxData.ElementId.getElement() as Floor;

      if (null != thisFloor && null != otherFloor)
      {
        // The -1 default means two floors that both lack the structural parameter still compare
        // equal here, while a floor that has it does not match one that lacks it.
        int thisStructural = -1;
        int otherStructural = -1;
        Parameter parStructure = thisFloor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
        if (null != parStructure)
          thisStructural = parStructure.AsInteger();
        parStructure = otherFloor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
        if (null != parStructure)
          otherStructural = parStructure.AsInteger();
        if (BrxUtilDb.compare(thisStructural, otherStructural) != CompareStatus.kEquals)
          return compare;
      }

      // layers

      base.getFieldValue((int)EFields.kLayers, ref brxDataArrayThis);
      brxData.getFieldValue((int)EFields.kLayers, ref brxDataArrayOther);

      // The result is -1 whichever side lacks its layer array, so this outcome does not depend on
      // argument order.
      if (null == brxDataArrayThis)
        return -1;
      if (null == brxDataArrayOther)
        return -1;

      if (BrxUtilDb.compare(brxDataArrayThis.size(), brxDataArrayOther.size()) != CompareStatus.kEquals)
        return compare;

      // Layers are matched by position, not by name. A pair is skipped when either entry is not a
      // BrxFloorLayerData, so such entries never cause a mismatch.
      for (int ii = 0, nSizeThis = brxDataArrayThis.size(); ii < nSizeThis; ++ii)
      {
        BrxFloorLayerData dataThis = brxDataArrayThis.getAt(ii) as BrxFloorLayerData;
        if (null != dataThis)
        {
          BrxFloorLayerData dataOther = brxDataArrayOther.getAt(ii) as BrxFloorLayerData;
          if (null != dataOther)
          {
            if (0 != dataThis.CompareTo(dataOther, context))
              return compare;
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// kNewInstance yields a bare object from the default constructor. Every other request type is
    /// built by the standard manager of the internationalization manager as kBbiFloorData, and the
    /// method returns null when that manager is not set or does not produce a BrxFloorData.
    /// createInstance uses the second path.
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
      if (NewDataType.kNewInstance == newDataType)
        return new BrxFloorData();
      else
      {
        BrxIData data = null;
        BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
        if (null == standardManager)
        {
          // The declaring type name is read by reflection, so the message names this class.
          BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", MethodInfo.GetCurrentMethod().DeclaringType.Name));
          return null;
        }
        standardManager.createData(ref data, DataType.kBbiFloorData);
        BrxFloorData brxData = data as BrxFloorData;
        if (null == brxData)
        {
          BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", MethodInfo.GetCurrentMethod().DeclaringType.Name));
          return null;
        }
        return brxData;
      }
    }

    /// <summary>
    /// Objects that are not BrxFloorData are ignored entirely, and the base copy is not run for
    /// them. After the base copy the layer array belongs to this instance, so each layer's
    /// ParentData is set here, letting the layers reach their new floor rather than the source
    /// floor.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      if (obj is BrxFloorData)
      {
        base.copyFrom(obj, context);

        BrxQuantityDataArray brxDataArray = null;
        getFieldValue((int)EFields.kLayers, ref brxDataArray);

        if (null != brxDataArray)
        {
          for (int ii = 0, nSize = brxDataArray.size(); ii < nSize; ++ii)
          {
            BrxFloorLayerData brxLayerData = brxDataArray.getAt(ii) as BrxFloorLayerData;
            if(null != brxLayerData)
              brxLayerData.ParentData = this;
          }
        }
      }
    }

    /// <summary>
    /// Context, its Properties and its DataGridView must all be present, or kInvalidInput is
    /// returned before anything is built. The context menu is created first and the base properties
    /// second, and either failure stops the sequence. The level parameter property and the
    /// invisible columns of "FieldGroupBbiFloor" come last.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      if (null == context)
        return ResultStatus.kInvalidInput;

      if (null == context.Properties)
        return ResultStatus.kInvalidInput;

      if (null == context.Properties.DataGridView)
        return ResultStatus.kInvalidInput;

      bool dragEnabled = true;
      bool dropEnabled = true;
      bool showLocate = true;
      bool showLocateElement = true;

      ResultStatus status = createContextMenu(context, false, false, dragEnabled, dropEnabled, showLocate, showLocateElement, true);
      if (status != ResultStatus.kOk)
        return status;

      status = base.createProperties(context);
      if (status != ResultStatus.kOk)
        return status;

      // This status becomes the return value; the invisible-column call that follows is not
      // checked.
      status = BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiFloor", 12);

      {
        BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, true, false, true, true);
        createInvisiblePropertiesToDialog("FieldGroupBbiFloor", context, invisibleColumns);
      }

      return status;
    }

    /// <summary>
    /// The base handler runs first, and only when it succeeds is the change routed further. The
    /// modified property's grandparent array holds the grid and the record currently shown. When
    /// that record is a floor layer, the layer handles the change and its status is returned;
    /// otherwise the floor itself has nothing more to do and returns kOk.
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      ResultStatus status = base.onPropertyModified(propertyModified, context);

      if (status != ResultStatus.kOk)
        return status;

      if (null == propertyModified)
        return ResultStatus.kInvalidInput;

      if (null == propertyModified.Parent)
        return ResultStatus.kInvalidInput;

      BrxPropertyArrayArray brxParentArray = propertyModified.Parent.Parent;
      if (null == brxParentArray)
        return ResultStatus.kInvalidInput;

      if (null == brxParentArray.DataGridView)
        return ResultStatus.kInvalidInput;

      if (null == propertyModified.Value)
        return ResultStatus.kInvalidInput;

      if (null == propertyModified.Value.ValueCurrent)
        return ResultStatus.kInvalidInput;

      BrxFloorLayerData dataFloorLayer = brxParentArray.CurrentData as BrxFloorLayerData;

      if (null != dataFloorLayer)
        return dataFloorLayer.onPropertyModified(propertyModified, context);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Invisible columns are added before the base call, so the base sees them when it fills the
    /// dialog. Revit family contexts skip both this step and the floor-specific filling after it. A
    /// missing layer array returns kInvalidInput even though the base already succeeded.
    /// </summary>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      if (null != context && context.Type != PropertiesContextType.kRevitFamily)
      {
        BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData(true, true, false, true, true);
        addInvisiblePropertiesToDialog("FieldGroupBbiFloor", context, invisibleColumns);
      }

      ResultStatus status = base.setDataToDialog(context);
      if (status != ResultStatus.kOk)
        return status;

      if (null != context && context.Type != PropertiesContextType.kRevitFamily)
      {
        if (null == context.Properties)
          return ResultStatus.kInvalidInput;

        // The culture-specific lookup only acts as a guard; the manager actually used is fetched
        // by the plain call below.
        if (null == BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase, Culture.kInvalid))
          return ResultStatus.kInvalidInput;

        BrxResourceManager res = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
        if (null == res)
          return ResultStatus.kInvalidInput;

        BrxPropertyArray propertiesGroup = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiFloor");

        if (null != propertiesGroup)
        {
          // The level value is taken from the Revit element this data refers to.
          BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiFloor", mElementId.getElement(), true);

          using (BrxPropertyParameters propLayerNamesCollectionIncludingAlwaysMixed = new BrxPropertyParameters())
          {
            BrxQuantityDataArray brxDataArray = null;
            getFieldValue((int)EFields.kLayers, ref brxDataArray);
            if (null == brxDataArray)
              return ResultStatus.kInvalidInput;

            status = propLayerNamesCollectionIncludingAlwaysMixed.setStringValue("", true /*dataRead*/, true /*dataWrite*/, true /*dataAnyway*/);

            // The property under the localized "FieldLevel" name is set from the empty-string
            // parameter, and the set is repeated once for each layer; status keeps only the last
            // result.
            for (int ii = brxDataArray.size(); ii > 0; --ii)
              status = BrxPropertyBase.setPropertyValue(res.getString("FieldLevel"), propertiesGroup, propLayerNamesCollectionIncludingAlwaysMixed);
          }
        }
      }

      return status;
    }

    /// <summary>
    /// The argument must be a BrxHighlightContext, or kInvalidInput is returned. Face-count mode
    /// highlights every layer and returns at once, skipping element transparency and isolation. The
    /// element branch handles the five methods that process lists under
    /// kGetHighlightHorseAndPonyIdentifiers. Isolation is added independently when kAllParts is
    /// chosen.
    /// </summary>
    public override ResultStatus highlight(object obj)
    {
      BrxHighlightContext context = obj as BrxHighlightContext;

      if (null == context)
        return ResultStatus.kInvalidInput;

      if (context.CountFacesForHighlightEnabled)
      {
        BrxQuantityDataArray arrayFloorLayer = null;
        this.getFieldValue((int)EFields.kLayers, ref arrayFloorLayer);
        context.highlightQuantityDataArray(arrayFloorLayer, false /*firstOnly*/, false /*isBaseElementDeleted*/);

        return ResultStatus.kOk;
      }

      if (context.HighlightElements)
      {
        // These four methods all highlight the layers. kStructure does the same below but also
        // falls back to the floor element.
        if (context.HighlightMethod == HighlightMethod.kQuantity
         || context.HighlightMethod == HighlightMethod.kToggleOnOff
         || context.HighlightMethod == HighlightMethod.kQuantityHorseAndPony
         || context.HighlightMethod == HighlightMethod.kQuantityFacesHorseAndPony)
        {
          BrxQuantityDataArray arrayFloorLayer = null;
          this.getFieldValue((int)EFields.kLayers, ref arrayFloorLayer);
          context.highlightQuantityDataArray(arrayFloorLayer, false /*firstOnly*/, false /*isBaseElementDeleted*/);
        }
        else if (context.HighlightMethod == HighlightMethod.kStructure)
        {
          BrxQuantityDataArray arrayFloorLayer = null;
          this.getFieldValue((int)EFields.kLayers, ref arrayFloorLayer);
          context.highlightQuantityDataArray(arrayFloorLayer, false /*firstOnly*/, false /*isBaseElementDeleted*/);
          // With no layers there is nothing to highlight through them, so the floor's own element
          // id is highlighted instead.
          if (null == arrayFloorLayer || 0 == arrayFloorLayer.size())
            context.ElementIds.add(ElementId.ElementId);
        }

        // Every element-highlight method except kStructure also makes the floor element and its
        // associated parts transparent.
        if (context.HighlightMethod != HighlightMethod.kStructure)
        {
          ElementId eId = mElementId.ElementId;
          if (eId != null)
          {
            context.ElementToSetTransparencyIds.add(eId);
            using (BrxElementIdArray arrayParts = new BrxElementIdArray())
            {
              BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(eId, arrayParts);
              context.ElementToSetTransparencyIds.add(arrayParts);
            }
          }
        }
      }

      if (context.IsolateElements && context.HighlightIsolateMethod == HighlightIsolateMethod.kAllParts)
      {
        ElementId eId = mElementId.ElementId;
        if (eId != null)
        {
          context.ElementToIsolateIds.add(eId);
          BrxBbiQuantityIdData quantityIdData = null;
          // A failed lookup only skips the quantity id element and tag; the floor element and its
          // parts are still isolated.
          if (ResultStatus.kOk == BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(mElementId.ElementId, ref quantityIdData))
          {
            if (null != quantityIdData)
            {
              if (null != quantityIdData.ElementId)
                context.ElementToIsolateIds.add(quantityIdData.ElementId.ElementId);
              if (null != quantityIdData.TagElement)
                context.ElementToIsolateIds.add(quantityIdData.TagElement.Id);
            }
          }

          using (BrxElementIdArray arrayParts = new BrxElementIdArray())
          {
            BrxBuildingBookManager.instance().getAssociatedPartsForIsolate(eId, arrayParts);
            context.ElementToIsolateIds.add(arrayParts);
          }
        }
      }

      return ResultStatus.kOk;
    }

    // registers this data type for processing
    
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // A priority query only sets kElementData and returns, without building the configuration or
      // registering fields.
      if (null != registerContextData && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
        return;
      }

      // Nine floor fields are listed for the international standard: name, layers, the four
      // totals, ignore and both quantity ids. The base then receives this configuration, and
      // registerFields defines the fields themselves.
      Jalranix.CyvivikData.CyvivikQuantityConfigurationData quantityDesign = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
      if (null != quantityDesign)
      {
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorName);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorLayers);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorSurface);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorSideArea);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorCircumference);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorVolume);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorIgnore);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorQuantityId);
        quantityDesign.addField(BuildingBookStandard.kInternational, Fields.kBbiFloorHostQuantityId);
      }

      base.registerData(registerContextData, quantityDesign);
      registerFields();
    }

    /// <summary>
    /// kElement2Quantity computes the totals from the layers. kCreateReport, the alignment,
    /// proportional-column, highlight-identifier and recursion types are answered here, and every
    /// other type goes to the base.
    /// </summary>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      if (ProcessType.kElement2Quantity == processType)
      {
        double dFieldValue = 0.0;
        double dAreaGross = 0.0;
        double dVolume = 0.0;
        double dSideArea = 0.0;
        double dPerimeter = 0.0;
        // Each layer's kIgnore value is read into bIgnore before it is tested.
        bool bIgnore = true;
        bool bHasAreaChange = false;

        BrxQuantityDataArray brxDataArray = null;
        getFieldValue((int)EFields.kLayers, ref brxDataArray);
        if (null == brxDataArray)
          return ResultStatus.kInvalidInput;

        // Ids at or above kFirstViewportFormsId keep their stored surface when they have no
        // layers; see the write below.
        if (Id >= (int)ReservedId.kFirstViewportFormsId)
          bHasAreaChange = true;

        for (int ii = 0, nSize = brxDataArray.size(); ii < nSize; ++ii)
        {
          BrxFloorLayerData brxFloorLayerData = brxDataArray.getAt(ii) as BrxFloorLayerData;
          if (null != brxFloorLayerData)
          {
            brxFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kIgnore, ref bIgnore);
            if (!bIgnore)
            {
              brxFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kSurface, ref dFieldValue);
              // The surface is the largest layer surface, not a sum, while volume, side area and
              // circumference are summed. For example, layers with surfaces 20 and 18 and volumes
              // 2 and 0.5 give a surface of 20 and a volume of 2.5.
              if (BrxUtilDb.isBigger(dFieldValue, dAreaGross))
                dAreaGross = dFieldValue;
              brxFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kVolume, ref dFieldValue);
              dVolume += dFieldValue;
              brxFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kSideArea, ref dFieldValue);
              dSideArea += dFieldValue;
              brxFloorLayerData.getFieldValue((int)BrxFloorLayerData.EFields.kCircumference, ref dFieldValue);
              dPerimeter += dFieldValue;
            }
          }
        }

        // With no layers, a floor below the viewport id range has its surface reset to 0, while
        // one in that range keeps its stored surface. With at least one layer the surface is
        // always written, even as 0 when every layer is ignored.
        if (!bHasAreaChange || brxDataArray.size() > 0)
          setFieldValue((int)EFields.kSurface, dAreaGross);

        // The other three totals are only written when layers exist, so an empty layer list leaves
        // their old values in place.
        if (brxDataArray.size() > 0)
        {
          setFieldValue((int)EFields.kVolume, dVolume);
          setFieldValue((int)EFields.kSideArea, dSideArea);
          setFieldValue((int)EFields.kCircumference, dPerimeter);
        }

        return ResultStatus.kOk;
      }
      else if (ProcessType.kCreateReport == processType)
      {
        // The base result is not returned; this branch ends with kOk.
        base.process(ProcessType.kCreateReport, context); // format data for report
      }
      else if (ProcessType.kGetReportTemplateDefaultAlignment == processType)
      {
        // Only the surface and volume columns get alignment 1; every other field leaves IntValue
        // untouched.
        if ((int)Fields.kBbiFloorSurface == (int)context.FieldDefinitionData.DataField || (int)Fields.kBbiFloorVolume == (int)context.FieldDefinitionData.DataField)
          context.IntValue = 1; // kRight;
      }
      else if (ProcessType.kGetReportTemplateDefaultProportionalColumn == processType)
      {
        context.IntValue = 0;
        return ResultStatus.kOk;
      }
      else if (ProcessType.kGetHighlightHorseAndPonyIdentifiers == processType)
      {
        // These are the highlight methods highlight() handles for a floor. kQuantityHorseAndPony
        // is offered only when the context reports FoundData.
        BrxIntArray extraData = new BrxIntArray();
        extraData.Add((int)HighlightMethod.kStructure);
        extraData.Add((int)HighlightMethod.kQuantity);

        if (context.FoundData)
          extraData.Add((int)HighlightMethod.kQuantityHorseAndPony);

        extraData.Add((int)HighlightMethod.kToggleOnOff);
        extraData.Add((int)HighlightMethod.kQuantityFacesHorseAndPony);
        context.ExtraData = extraData;
      }
      else if (ProcessType.kGetQuantityRecursion == processType)
      {
        if (null == context)
          return ResultStatus.kInvalidInput;

        // The caller supplies the id collection in ExtraData, and this floor appends the element
        // ids of each subarea of each layer to it.
        BrxElementIdArray brxIds = context.ExtraData as BrxElementIdArray;
        if (null == brxIds)
          return ResultStatus.kInvalidInput;

        BrxQuantityDataArray brxDataArrayLayers = null;
        getFieldValue((int)EFields.kLayers, ref brxDataArrayLayers);

        if (null != brxDataArrayLayers)
        {
          int nSize = brxDataArrayLayers.size();
          for (int ii = 0; ii < nSize; ++ii)
          {
            BrxFloorLayerData brxDataLayer = brxDataArrayLayers.getAt(ii) as BrxFloorLayerData;

            BrxQuantityDataArray brxDataArraySubareas = null;
            brxDataLayer.getFieldValue((int)BrxFloorLayerData.EFields.kSubareas, ref brxDataArraySubareas);
            if (null != brxDataArraySubareas)
            {
              int nSizeSubareas = brxDataArraySubareas.size();
              for (int jj = 0; jj < nSizeSubareas; ++jj)
              {
                BrxFloorLayerSubareaData brxDataSubarea = brxDataArraySubareas.getAt(jj) as BrxFloorLayerSubareaData;

                if (null != brxDataSubarea && null != brxDataSubarea.ElementIds)
                  brxIds.add(brxDataSubarea.ElementIds);
              }
            }
          }
        }
      }
      else
        return base.process(processType, context);

      return ResultStatus.kOk;
    }

    public override DataType getDataType()
    {
      return DataType.kBbiFloorData;
    }

    /// <summary>
    /// getGeneralFieldValue for values as STRING, will be used in property manager, combodialog, special processing as color, layout, report, hide .....
    /// </summary>
    /// <param name="nIndex">field id</param>
    /// <returns>value</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
      // For kStructural the string is reset to empty, filled from the floor's structural parameter
      // when present, and returned as kOk without the base call. For kFunction the type element's
      // function parameter is converted, and the code then falls through to the base call with
      // sValue already set.
      if ((int)GeneralFields.kStructural == nIndex)
      {
        sValue = "";
        Floor floor = (mElementId.getElement()) as Floor;
        if (null != floor)
        {
          Parameter par = floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
          if (null != par)
            BrxUtil.convertSlabStructuralToString(par.AsInteger(), ref sValue);
        }

        return ResultStatus.kOk;
      }
      else if ((int)GeneralFields.kFunction == nIndex)
      {
        sValue = "";
        Element element = mElementId.getElement();
        if (null != element)
        {
          // The function parameter is read from the element's type, not from the instance.
          Element elementType = BrxElementId.getElement(element.GetTypeId());
          if (null != elementType)
          {
            Parameter paramFunctionCalled = elementType.get_Parameter(BuiltInParameter.FLOOR_PARAM_FUNCTION);
            if (null != paramFunctionCalled && true == paramFunctionCalled.HasValue)
              BrxUtil.convertWallFunctionToString((WallFunction)paramFunctionCalled.AsInteger(), ref sValue);
          }
        }
      }

      return base.getGeneralFieldValueExt(nIndex, ref sValue);
    }

    /// <summary>
    /// getGeneralFieldValue for values as BrxQuantityDataArray, will be used in property manager, combodialog, special processing as color, layout, report, hide .....
    /// </summary>
    /// <param name="nIndex">field id</param>
    /// <returns>value</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      // Only kSubDataArray is answered, with the layer array; every other index returns
      // kInvalidData without consulting the base.
      if ((int)GeneralFields.kSubDataArray == nIndex)
        return getFieldValueExt((int)EFields.kLayers, ref arr);

      return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// getGeneralFieldValue for values as BrxIntArray, will be used in property manager, combodialog, special processing as color, layout, report, hide .....
    /// </summary>
    /// <param name="nIndex">field id</param>
    /// <returns>value</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      // Both quantity id arrays come from their own slots; other indexes return kInvalidData.
      if ((int)GeneralFields.kQuantityId == nIndex)
        return getFieldValueExt((int)EFields.kQuantityId, ref intArray);
      else if ((int)GeneralFields.kHostQuantityId == nIndex)
        return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);

      return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// getGeneralFieldValue for values as double, will be used in property manager, combodialog, special processing as color, layout, report, hide .....
    /// </summary>
    /// <param name="nIndex">field id</param>
    /// <returns>value</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      // Each general total maps to its EFields slot of the same name; unknown indexes return
      // kInvalidData rather than falling back to the base.
      if ((int)GeneralFields.kSurface == nIndex)
        return getFieldValueExt((int)EFields.kSurface, ref dValue);
      else if ((int)GeneralFields.kVolume == nIndex)
        return getFieldValueExt((int)EFields.kVolume, ref dValue);
      else if ((int)GeneralFields.kSideArea == nIndex)
        return getFieldValueExt((int)EFields.kSideArea, ref dValue);
      else if ((int)GeneralFields.kCircumference == nIndex)
        return getFieldValueExt((int)EFields.kCircumference, ref dValue);

      return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// getGeneralFieldValue for values as bool, will be used in property manager, combodialog, special processing as color, layout, report, hide .....
    /// </summary>
    /// <param name="nIndex">field id</param>
    /// <returns>value</returns>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      // kIgnore reads the stored flag. kStructural maps a parameter value of 1 to true, and leaves
      // bValue unchanged while still returning kOk when the floor or parameter is missing.
      if ((int)GeneralFields.kIgnore == nIndex)
        return getFieldValueExt((int)EFields.kIgnore, ref bValue);

      if ((int)GeneralFields.kStructural == nIndex)
      {
        Floor floor = (mElementId.getElement()) as Floor;
        if (null != floor)
        {
          Parameter par = floor.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
          if (null != par)
            bValue = (1 == par.AsInteger()) ? true : false;
        }

        return ResultStatus.kOk;
      }
      else if ((int)GeneralFields.kLayerIsStructural == nIndex)
      {
        bValue = false;
        BrxQuantityDataArray brxDataArrayLayer = null;
        getFieldValue((int)EFields.kLayers, ref brxDataArrayLayer);
        if (null == brxDataArrayLayer)
          return ResultStatus.kInvalidInput;

        for (int ii = 0, nSize = brxDataArrayLayer.size(); ii < nSize; ++ii)
        {
          BrxFloorLayerData brxDataLayer = brxDataArrayLayer.getAt(ii) as BrxFloorLayerData;
          if (null != brxDataLayer)
          {
            brxDataLayer.getGeneralFieldValueExt((int)GeneralFields.kStructural, ref bValue);
            if (bValue)
              break;
          }
        }

        return ResultStatus.kOk;
      }

      return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// The old data must be a floor, or kInvalidInput is returned. When the element type id has
    /// changed, nothing is updated and kOk is returned. Otherwise the base update runs and the
    /// totals are recomputed from the layers; the null context is fine because the
    /// kElement2Quantity branch does not read it.
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      BrxFloorData brxOld = oldData as BrxFloorData;
      if (null == brxOld)
        return ResultStatus.kInvalidInput;

      if (mElementTypeId.CompareTo(brxOld.mElementTypeId) != 0)
        return ResultStatus.kOk;

      base.update(oldData, context);
      process(ProcessType.kElement2Quantity, null);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Returns the localized "FamilyFloor" string, or an empty string when the base resource
    /// manager is unavailable.
    /// </summary>
    public override string getFamily()
    {
      BrxResourceManager brxResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
      if (null == brxResourceManager)
        return "";
      else
        return brxResourceManager.getString("FamilyFloor");
    }

    /// <summary>
    /// A cached floor prototype acts as a factory, and kNewCompleteData sends creation through the
    /// standard manager path of createNew. The result is null when no floor is cached.
    /// </summary>
    public static BrxFloorData createInstance()
    {
      BrxFloorData brxFloorData = Jalranix.BrxUtils.BrxCacheManager.getObject(DataType.kBbiFloorData) as BrxFloorData;
      if (null == brxFloorData)
        return null;

      return brxFloorData.createNew(NewDataType.kNewCompleteData) as BrxFloorData;
    }

    /// <summary>
    /// Defines the "FieldGroupBbiFloor" group for kBbiFloorData and one definition per stored
    /// field, each tied to its storage slot through DataIndex. status is overwritten by each
    /// registration, so the return value reflects only the last addFieldDefinition call.
    /// </summary>
    public static ResultStatus registerFields()
    {
      ResultStatus status = ResultStatus.kOk;

      BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();

      // if no element, do not show
      BrxStringResource resValueNotAvailable = new BrxStringResource();
      if (null == resValueNotAvailable)
        return ResultStatus.kInvalidInput;

      // This resource is what the two quantity id fields display when they hold no value.
      resValueNotAvailable.set("StrValueNotAvailable", true, Modules.kBrxBase, Culture.kInvalid);

      if (null == brxFieldsManager)
        return ResultStatus.kInvalidInput;

      BrxFieldDefinitionGroupData brxGroup = new BrxFieldDefinitionGroupData();
      if (null != brxGroup)
      {
        unchecked
        {
          brxGroup.Name.set("FieldGroupBbiFloor", false, Modules.kNone, Culture.kInvalid);
        }
        brxGroup.Index = 0;
        brxGroup.TreeLevels = 0;
        status = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiFloor, DataType.kBbiFloorData, brxGroup);

        BrxFieldDefinitionDataString brxElementDefinition = new BrxFieldDefinitionDataString();
        if (null != brxElementDefinition)
        {
          brxElementDefinition.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kInvalid);
          brxElementDefinition.UiGroupData = brxGroup;
          brxElementDefinition.UiIndex = 0;
          brxElementDefinition.DataIndex = 0;
          brxElementDefinition.UiEditable = true;
          brxElementDefinition.UiProcessModified = false;
          brxElementDefinition.UiReadOnly = false;
          brxElementDefinition.UiProcessReadOnly = true;
          brxElementDefinition.UiMultiEdit = true;
          brxElementDefinition.UIColumnCanBeHidden = false; // no name column
          brxElementDefinition.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kNumber;
          status = brxFieldsManager.addFieldDefinition(Fields.kBbiFloorName, brxElementDefinition);
        }

        BrxFieldDefinitionQuantityDataArray brxLayerHeadersDefinition = new BrxFieldDefinitionQuantityDataArray();
        if (null != brxLayerHeadersDefinition)
        {
          brxLayerHeadersDefinition.Name.set("FieldLayers", true, Modules.kBrxBase, Culture.kInvalid);
          brxLayerHeadersDefinition.UiGroupData = brxGroup;
          brxLayerHeadersDefinition.UiIndex = (int)EFields.kLayers;
          brxLayerHeadersDefinition.DataIndex = (int)EFields.kLayers;
          brxLayerHeadersDefinition.UiEditable = true;
          // New entries in the layer list are created as kBbiFloorLayerData, the type that
          // CompareTo, process and highlight cast each entry to.
          brxLayerHeadersDefinition.DefaultDataType = DataType.kBbiFloorLayerData;
          brxLayerHeadersDefinition.UIColumnCanBeHidden = false; // no name column
          brxLayerHeadersDefinition.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
          status = brxFieldsManager.addFieldDefinition(Fields.kBbiFloorLayers, brxLayerHeadersDefinition);
        }

        // The floor's totals of its layers and its ignore flag, at the slots EFields gives them and
        // the configuration lists between the layers and the quantity ids.
        Fields[] totals = { Fields.kBbiFloorSurface, Fields.kBbiFloorSideArea, Fields.kBbiFloorCircumference, Fields.kBbiFloorVolume };
        for (int i = 0; i < totals.Length; i++)
        {
          BrxFieldDefinitionDataDouble total = new BrxFieldDefinitionDataDouble();
          total.UiGroupData = brxGroup;
          // UI and data indexes run 2 through 5 in the array's order, so for i = 1,
          // kBbiFloorSideArea gets index 3.
          total.UiIndex = total.DataIndex = (int)EFields.kSurface + i;
          // These values are written by process from the layers, so they are shown read-only.
          total.UiReadOnly = true;
          status = brxFieldsManager.addFieldDefinition(totals[i], total);
        }
        BrxFieldDefinitionDataBoolean ignore = new BrxFieldDefinitionDataBoolean();
        ignore.UiGroupData = brxGroup;
        ignore.UiIndex = ignore.DataIndex = (int)EFields.kIgnore;
        status = brxFieldsManager.addFieldDefinition(Fields.kBbiFloorIgnore, ignore);

        BrxFieldDefinitionDataIntegerArray brxQuantityIdDefinition = new BrxFieldDefinitionDataIntegerArray();
        if (null != brxQuantityIdDefinition)
        {
          brxQuantityIdDefinition.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
          brxQuantityIdDefinition.UiGroupData = brxGroup;
          // The display position is kept apart from the storage slot, which is kQuantityId (7).
          brxQuantityIdDefinition.UiIndex = 11; // sort, after gross, net, volume, perimeter
          brxQuantityIdDefinition.DataIndex = (int)EFields.kQuantityId;
          brxQuantityIdDefinition.UiEditable = true;
          // The quantity id values are marked as sorted, unlike the host quantity ids below.
          brxQuantityIdDefinition.Sorted = true;
          brxQuantityIdDefinition.UiShowWhenValueNotSet = resValueNotAvailable;
          status = brxFieldsManager.addFieldDefinition(Fields.kBbiFloorQuantityId, brxQuantityIdDefinition);
        }

        BrxFieldDefinitionDataIntegerArray brxHostQuantityIdDefinition = new BrxFieldDefinitionDataIntegerArray();
        if (null != brxHostQuantityIdDefinition)
        {
          brxHostQuantityIdDefinition.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
          brxHostQuantityIdDefinition.UiGroupData = brxGroup;
          // The display position is 14, while the storage slot is kHostQuantityId (8).
          brxHostQuantityIdDefinition.UiIndex = 14; // independent sorted
          brxHostQuantityIdDefinition.DataIndex = (int)EFields.kHostQuantityId;
          brxHostQuantityIdDefinition.UiEditable = true;
          brxHostQuantityIdDefinition.UiShowWhenValueNotSet = resValueNotAvailable;
          status = brxFieldsManager.addFieldDefinition(Fields.kBbiFloorHostQuantityId, brxHostQuantityIdDefinition);
        }
      }

      return status;
    }
  }
}
