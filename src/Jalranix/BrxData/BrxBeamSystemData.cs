/*
 * Defines the beam-system quantity record for a field-based data framework: each value lives in a
 * numbered slot given by EFields, and registerFields ties those slots to UI field definitions
 * through DataIndex. registerData first answers priority queries and otherwise builds a field
 * configuration, registers it and then calls registerFields. Property-grid work runs through
 * createProperties and setAdditionalDataToDialog, which both add entries to the
 * "FieldGroupBbiBeamSystem" group. CompareTo, copyFrom and update act on whole records. Creation
 * goes from createInstance to a cached prototype, then createNew, then the standard manager.
 */
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using System.Runtime.InteropServices;
using System;

namespace Jalranix.BrxData
{
  /// <summary>
  /// The fixed Guid gives the class a stable COM identity through System.Runtime.InteropServices,
  /// so changing it changes how COM clients see the type.
  /// </summary>
  [Guid("D37F391A-E907-4100-9D6C-138E31EBA7E2")]
  public class BrxBeamSystemData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// createNew uses this constructor directly for NewDataType.kNewInstance, which returns a bare
    /// record that skips the standard manager.
    /// </summary>
    public BrxBeamSystemData() { }


    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    override protected void Dispose(bool disposing)
    {
      // Only the managed path (disposing == true) runs this class's own cleanup; the finalizer
      // path passes false straight to the base.
      if (disposing)
      {
        // The finally block makes sure base.Dispose(true) still runs if _Dispose throws.
        try
        {
          _Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
    /// <summary>
    /// Called only from Dispose(true), before the base class releases its own resources.
    /// </summary>
    private void _Dispose()
    {


    }

    /// <summary>
    /// The values are slot indices into the record's field storage, and registerFields binds them
    /// to field definitions through DataIndex. CompareTo loops from kArea to kWidth (2 to 5), so
    /// the four double fields must stay contiguous and in this order. kSize is 9, one past the last
    /// real slot, and kNone (-1) lies outside the slot range.
    /// </summary>
    public enum EFields
    {
      kNone = -1,
      kName,
      kComponents,
      kArea,
      kCircumference,
      kLength,
      kWidth,
      kIgnore,
      kQuantityId,
      kHostQuantityId,
      kSize
    }

    public override int CompareTo(object obj, int context)
    {
      // Each mismatch below returns the base result rather than a fixed non-zero value (-1 where
      // the base result is 0, as for two systems of one id), so 0 comes back only when every check
      // passes.
      int retVal = base.CompareTo(obj, context);
      // The field-by-field equality below applies only to context 5 (the field compare); every other
      // context keeps the base ordering unchanged.
      if (context != 5)
        return retVal;
      // If the other object is not a beam system, the base ordering comes back unchanged and no
      // field is checked.
      BrxBeamSystemData data = obj as BrxBeamSystemData;
      if (data == null)
        return retVal;
      if (retVal == 0)
        retVal = -1;

      // The indices run 2, 3, 4, 5, which cover area, circumference, length and width as doubles.
      // For example, an area of 12.5 on both sides passes, but any pair that BrxUtilDb.compare
      // does not report as kEquals ends the comparison as a mismatch.
      for (int i = (int)EFields.kArea; i <= (int)EFields.kWidth; ++i)
      {
        double value = 0.0, valueData = 0.0;
        getFieldValue(i, ref value);
        data.getFieldValue(i, ref valueData);
        if (BrxUtilDb.compare(value, valueData) != CompareStatus.kEquals)
          return retVal;
      }
      // The element types are compared only when both records have element ids and both elements
      // resolve with a type id. If either element cannot be resolved, this check is skipped
      // instead of counted as a difference.
      if(ElementId != null && data.ElementId != null)
      {
        Autodesk.Revit.DB.Element bbiElement = ElementId.getElement();
        Autodesk.Revit.DB.Element otherElement = data.ElementId.getElement();
        if (bbiElement != null && bbiElement.GetTypeId() != null && otherElement != null && otherElement.GetTypeId() != null)
        {
          Autodesk.Revit.DB.Element type1Element = BrxElementId.getElement(bbiElement.GetTypeId());
          Autodesk.Revit.DB.Element type2Element = BrxElementId.getElement(otherElement.GetTypeId());
          if (BrxUtil.compare(type1Element, type2Element) != CompareStatus.kEquals)
            return retVal;
        }
      }
      // The components list is required. If either side lacks one, the method returns -1 directly
      // instead of retVal, so two records without components never compare equal.
      BrxQuantityDataArray l1 = null, l2 = null;
      getFieldValue((int)EFields.kComponents, ref l1);
      data.getFieldValue((int)EFields.kComponents, ref l2);
      if (l1 == null)
        return -1;
      if (l2 == null)
        return -1;
      // Lists of different lengths differ at once, so the element-by-element loop below can index
      // l2 at every position of l1.
      if (BrxUtilDb.compare(l1.size(), l2.size()) != CompareStatus.kEquals)
        return retVal;
      BrxQuantityData c1, c2;
      // Components are matched by position with the same field context 5, so a different order of
      // otherwise equal children counts as a mismatch. Entries that are not BrxQuantityData on
      // either side are skipped and do not make the records differ.
      for (int i = 0; i < l1.size(); i++)
      {
        c1 = l1.getAt(i) as BrxQuantityData;
        if (c1 != null)
        {
          c2 = l2.getAt(i) as BrxQuantityData;
          if (c2 != null && c1.CompareTo(c2, 5) != 0)
            return retVal;
        }
      }
      // This is reached only when every numeric field, the element type and every component pair
      // matched.
      return 0;
    }

    /// <summary>
    /// kNewInstance gives an empty object. Any other request goes through the standard manager,
    /// which builds a record of DataType.kBbiBeamSystemData. The manager's status is not checked;
    /// the result only has to cast to this class, or null is returned after a debug message.
    /// </summary>
    public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
    {
      if (newDataType == NewDataType.kNewInstance)
        return new BrxBeamSystemData();
      BrxIData idata = null;
      BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      if (standardManager == null)
      {
        BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", typeof(BrxBeamSystemData).Name));
        return null;
      }
      ResultStatus rs = standardManager.createData(ref idata, DataType.kBbiBeamSystemData);
      BrxBeamSystemData data = idata as BrxBeamSystemData;
      if (data == null)
      {
        BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", typeof(BrxBeamSystemData).Name));
        return null;
      }
      return data;
    }

    /// <summary>
    /// If obj is not a beam system, nothing is copied, including the base fields. Otherwise the
    /// element and type ids are copied first, then the base fields, and then each copied component
    /// gets this record as its ParentData, so the children no longer point at the source record.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
      BrxQuantityDataArray arr = null;
      BrxBeamSystemData data = obj as BrxBeamSystemData; if (data != null)
      {
        mElementId.setElement(data.mElementId);
        mElementTypeId.setElement(data.mElementTypeId);
        base.copyFrom(obj, context);
        arr = null;
        getFieldValue((int)EFields.kComponents, ref arr);
        if (arr != null)
        {
          for (int i = 0; i < arr.size(); i++)
          {
            BrxQuantityData qd = arr.getAt(i) as BrxQuantityData;
            if (qd != null)
              qd.ParentData = this;
          }
        }
      }
    }

    /// <summary>
    /// The three null checks have to pass before the context menu is built. Each later step stops
    /// at the first status that is not kOk, so base properties are created only after the menu
    /// succeeds.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      if (context == null) return ResultStatus.kNullReference;
      if (context.Properties == null) return ResultStatus.kNullReference;
      if (context.Properties.DataGridView == null) return ResultStatus.kNullReference;

      ResultStatus rs = createContextMenu(context, false, false, true, true, true, true, true);
      if (rs != ResultStatus.kOk)
        return rs;

      rs = base.createProperties(context);

      if (rs != ResultStatus.kOk)
        return rs;

      // The extra rows get 3 and 10, two values that registerFields does not use as a UiIndex (it
      // uses 2, 4, 5, 6, 7, 9, 11 and 12).
      BrxBuildingbookUtil.componentCountParameterCreateProperty(context, "FieldGroupBbiBeamSystem", 3);
      BrxBuildingbookUtil.levelParameterCreateProperty(context, "FieldGroupBbiBeamSystem", 10);

      return createInvisiblePropertiesToDialog("FieldGroupBbiBeamSystem", context);
    }

    /// <summary>
    /// The base result is thrown away, so callers always get kOk from this method.
    /// </summary>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      base.setDataToDialog(context);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The base handler runs first, and its failure is passed on. After that the method only checks
    /// that the property, its parent chain, the grid and the current value are all present. It
    /// changes nothing itself, so the result tells only whether those references exist.
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      ResultStatus rs = base.onPropertyModified(propertyModified, context);
      if (rs != ResultStatus.kOk)
        return rs;

      if (propertyModified == null) return ResultStatus.kNullReference;
      if (propertyModified.Parent == null) return ResultStatus.kNullReference;
      if (propertyModified.Parent.Parent == null) return ResultStatus.kNullReference;
      if (propertyModified.Parent.Parent.DataGridView == null)
        return ResultStatus.kNullReference;
      if (propertyModified.Value == null) return ResultStatus.kNullReference;
      if (propertyModified.Value.ValueCurrent == null) return ResultStatus.kNullReference;

      return ResultStatus.kOk;
    }
    /// <summary>
    /// Elements related to this record's element are gathered twice under separate switches.
    /// Highlighting needs HighlightElements and a defined HighlightMethod, and it feeds
    /// ElementToSetTransparencyIds. Isolation needs IsolateElements with kIsolateSkipThis, and it
    /// feeds ElementToIsolateIds. The base highlight runs after both, but its status is ignored and
    /// kOk is returned.
    /// </summary>
    public override ResultStatus highlight(object obj)
    {

      BrxHighlightContext context = obj as BrxHighlightContext;
      if (context == null)
        return ResultStatus.kNullReference;
      BrxElementIdArray resultElements = null;
      BrxElementIdArray resultElementsIsolate = null;
      if (context.HighlightElements && context.HighlightMethod != HighlightMethod.kUndefined)
      {
        using (BrxElementIdArray res = new BrxElementIdArray())
        {
          resultElements = res;
          BrxUtil.getRelatedElements(mElementId.getElement(), true, true, resultElements);
          BrxBuildingBookManager.instance().getElementsForIsolate(resultElements, context.ElementToSetTransparencyIds);
        }
      }
      if (context.IsolateElements && context.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateSkipThis)
      {
        using (BrxElementIdArray res = new BrxElementIdArray())
        {
          resultElementsIsolate = res;
          BrxUtil.getRelatedElements(mElementId.getElement(), true, true, resultElementsIsolate);
          BrxBuildingBookManager.instance().getElementsForIsolate(resultElementsIsolate, context.ElementToIsolateIds);
        }
      }

      base.highlight(obj);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// A priority query only reports kElementData and returns before any registration happens.
    /// Every other call registers the nine beam-system fields under the international standard and
    /// then registers their definitions.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      if (registerContextData != null &&
          registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
        return;
      }

      Jalranix.CyvivikData.CyvivikQuantityConfigurationData config = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
      if (config != null)
      {
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Name);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Components);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Area);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Circumference);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Width);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Length);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_QuantityId);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_HostQuantityId);
        config.addField(BuildingBookStandard.kInternational, Fields.kBbiBeamSystem_Ignore);
      }
      registerData(registerContextData, config);
      registerFields();
    }
    /// <summary>
    /// Updates from the dialog or from the building-book manager need no work in this class and
    /// return kOk without reaching the base. kHighlightWithContext dereferences context, so context
    /// must not be null for it. Every other process type goes to the base.
    /// </summary>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      switch (processType)
      {
        case ProcessType.kUpdatedFromDialog:
        case ProcessType.kUpdatedFromBuildingBookManager:
          {
            break;
          }
        case ProcessType.kHighlightWithContext:
          {
            // ExtraData receives [5, 0], which are the width and name slots in that order.
            BrxIntArray arr = new BrxIntArray();
            arr.Add((int)EFields.kWidth);
            arr.Add((int)EFields.kName);
            context.ExtraData = arr;
            break;
          }
        default:
          {
            return base.process(processType, context);
          }
      }
      return ResultStatus.kOk;
    }
    public override DataType getDataType()
    {
      return DataType.kBbiBeamSystemData;
    }
    /// <summary>
    /// The getGeneralFieldValueExt overloads turn the framework's generic GeneralFields indices
    /// into this class's own slots, so shared code can read the ignore flag, components, ids and
    /// area without knowing EFields. Any index that an overload does not map returns
    /// kNotImplementedYet.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      if (nIndex == (int)GeneralFields.kIgnore)
        return base.getFieldValueExt((int)BrxBeamSystemData.EFields.kIgnore, ref bValue);
      return ResultStatus.kNotImplementedYet;
    }
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      if (nIndex == (int)GeneralFields.kSubDataArray)
        return base.getFieldValueExt((int)BrxBeamSystemData.EFields.kComponents, ref arr);
      return ResultStatus.kNotImplementedYet;
    }
    /// <summary>
    /// Quantity ids and host quantity ids are both integer arrays, so this single overload handles
    /// both mappings.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      if (nIndex == (int)GeneralFields.kQuantityId)
        return base.getFieldValueExt((int)BrxBeamSystemData.EFields.kQuantityId, ref intArray);
      if (nIndex == (int)GeneralFields.kHostQuantityId)
        return base.getFieldValueExt((int)BrxBeamSystemData.EFields.kHostQuantityId, ref intArray);
      return ResultStatus.kNotImplementedYet;
    }
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      if (nIndex == (int)GeneralFields.kArea)
        return base.getFieldValueExt((int)BrxBeamSystemData.EFields.kArea, ref dValue);
      return ResultStatus.kNotImplementedYet;
    }
    /// <summary>
    /// When the element type differs from the old record's type, the update is skipped silently and
    /// kOk is returned. Otherwise the base update runs, then the dialog-update processing, and kOk
    /// is returned whatever either step reports.
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      BrxBeamSystemData bbiOldData = oldData as BrxBeamSystemData;
      if (bbiOldData == null)
        return ResultStatus.kNullReference;
      if (mElementTypeId.CompareTo(bbiOldData.mElementTypeId) != 0)
        return ResultStatus.kOk; // Can't change type

      base.update(oldData, context);
      ResultStatus rs = process(ProcessType.kUpdatedFromDialog, null);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// This fills the component-count and level rows that createProperties added to the same group,
    /// and then the group's invisible properties.
    /// </summary>
    public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      if (context == null) return ResultStatus.kNullReference;
      BrxBuildingbookUtil.componentCountParameterSetDataToDialog(context, "FieldGroupBbiBeamSystem", (int)EFields.kComponents, true, true);
      BrxBuildingbookUtil.levelParameterSetDataToDialog(context, "FieldGroupBbiBeamSystem", mElementId.getElement(), true);

      return addInvisiblePropertiesToDialog("FieldGroupBbiBeamSystem", context);
    }

    /// <summary>
    /// A non-blank family from the base wins. If there is none, the localized "FamilyBeamSystem"
    /// string is used, and an empty string comes back when no resource manager is available.
    /// </summary>
    public override string getFamily()
    {
      string family = base.getFamily();
      if (!string.IsNullOrWhiteSpace(family))
        return family;
      BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
      if (resourceManager == null)
        return "";
      return resourceManager.getString("FamilyBeamSystem");
    }
    /// <summary>
    /// This needs a cached prototype of kBbiBeamSystemData and returns null without one.
    /// kNewCompleteData sends the creation through the standard manager instead of the bare
    /// constructor.
    /// </summary>
    public static BrxBeamSystemData createInstance()
    {
      BrxBeamSystemData data = BrxCacheManager.getObject(DataType.kBbiBeamSystemData) as BrxBeamSystemData;
      if (data == null)
        return null;
      return data.createNew(NewDataType.kNewCompleteData) as BrxBeamSystemData;
    }
    /// <summary>
    /// The group is registered first so each field can reference it. Every definition links a UI
    /// column (UiIndex) to a storage slot (DataIndex). Only the status of the final
    /// addFieldDefinition is returned, and the earlier ones are not checked.
    /// </summary>
    public static ResultStatus registerFields()
    {
      BrxFieldsManager fm = BrxFieldsManager.instance();
      if (fm == null) return ResultStatus.kNullReference;
      BrxFieldDefinitionData fieldDefinitionData;
      BrxFieldDefinitionGroupData fieldDefinitionGroup = new BrxFieldDefinitionGroupData();
      fieldDefinitionGroup.Name.set("FieldGroupBbiBeamSystem", false, Modules.kNone, Culture.kInvalid);
      fieldDefinitionGroup.Index = 0;
      fieldDefinitionGroup.TreeLevels = 0;
      fm.addFieldDefinitionGroup(FieldGroups.kBbiBeamSystem, DataType.kBbiBeamSystemData, fieldDefinitionGroup);

      // The name is the only string field; it is editable in multi-edit and cannot be hidden as a
      // column.
      BrxFieldDefinitionData fName = new BrxFieldDefinitionDataString();
      fName.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fName.UiGroupData = fieldDefinitionGroup;
      fName.UiIndex = 2;
      fName.DataIndex = (int)EFields.kName;
      fName.UiEditable = true;
      fName.UiProcessModified = false;
      fName.UiReadOnly = false;
      fName.UiProcessReadOnly = true;
      fName.UiMultiEdit = true;
      fName.UIColumnCanBeHidden = false;
      ((BrxFieldDefinitionDataString)fName).UiFormatType = BrxFieldDefinitionDataString.EFormatType.kEllipsis;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Name, fName);

      // No UiIndex is set for the components field, and it is shown as a button instead of an
      // inline value.
      BrxFieldDefinitionQuantityDataArray compArr = new BrxFieldDefinitionQuantityDataArray();
      compArr.Name.set("FieldComponents", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      compArr.UiGroupData = fieldDefinitionGroup;
      compArr.DataIndex = (int)EFields.kComponents;
      compArr.UiEditable = true;
      compArr.DefaultDataType = DataType.kInvalid;
      compArr.UIColumnCanBeHidden = false;
      compArr.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kButton;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Components, compArr);

      // The area is read-only but can be overridden by the user. It is validated as an area in
      // area units, unlike the three length-type doubles that follow.
      fieldDefinitionData = new BrxFieldDefinitionDataDouble();
      fieldDefinitionData.Name.set("FieldArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiGroupData = fieldDefinitionGroup;
      fieldDefinitionData.UiIndex = 4;
      fieldDefinitionData.DataIndex = (int)EFields.kArea;
      fieldDefinitionData.UiEditable = true;
      fieldDefinitionData.UiProcessModified = true;
      fieldDefinitionData.UiCanBeOverriden = true;
      fieldDefinitionData.UiReadOnly = true;
      fieldDefinitionData.UiProcessReadOnly = true;
      fieldDefinitionData.UiUnits = Units.kArea;
      fieldDefinitionData.UiValidationArray.add(fm.ValidatorArea);
      fieldDefinitionData.UiProcessNotAvailable = true;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Area, fieldDefinitionData);

      // The ignore flag sits at column 11 and is validated as a boolean.
      BrxFieldDefinitionDataBoolean fIgnore = new BrxFieldDefinitionDataBoolean();
      fIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fIgnore.UiGroupData = fieldDefinitionGroup;
      fIgnore.UiIndex = 11;
      fIgnore.DataIndex = (int)EFields.kIgnore;
      fIgnore.UiEditable = true;
      fIgnore.UiProcessModified = true;
      fIgnore.UiReadOnly = false;
      fIgnore.UiProcessReadOnly = true;
      fIgnore.UiProcessModified = true;
      fIgnore.UiMultiEdit = true;
      fIgnore.UiValidationArray.add(fm.ValidatorBool);
      fIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kEllipsis;
      fIgnore.UIColumnCanBeHidden = false;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Ignore, fIgnore);
      // Linking the flag to the group marks it as the group's ignore field, in addition to its
      // ordinary registration under Fields.kBbiBeamSystem_Ignore.
      fieldDefinitionGroup.IgnoreFieldDefinitionData = fIgnore;

      // The circumference uses length units and the length validator, but unlike length and width
      // it sets no "not available" text for an unset value.
      fieldDefinitionData = new BrxFieldDefinitionDataDouble();
      fieldDefinitionData.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiGroupData = fieldDefinitionGroup;
      fieldDefinitionData.UiIndex = 5;
      fieldDefinitionData.DataIndex = (int)EFields.kCircumference;
      fieldDefinitionData.UiEditable = true;
      fieldDefinitionData.UiProcessModified = true;
      fieldDefinitionData.UiCanBeOverriden = true;
      fieldDefinitionData.UiReadOnly = true;
      fieldDefinitionData.UiProcessReadOnly = true;
      fieldDefinitionData.UiUnits = Units.kLength;
      fieldDefinitionData.UiValidationArray.add(fm.ValidatorLength);
      fieldDefinitionData.UiProcessNotAvailable = true;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Circumference, fieldDefinitionData);

      fieldDefinitionData = new BrxFieldDefinitionDataDouble();
      fieldDefinitionData.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiGroupData = fieldDefinitionGroup;
      fieldDefinitionData.UiIndex = 6;
      fieldDefinitionData.DataIndex = (int)EFields.kLength;
      fieldDefinitionData.UiEditable = true;
      fieldDefinitionData.UiUnits = Units.kLength;
      fieldDefinitionData.UiProcessModified = true;
      fieldDefinitionData.UiCanBeOverriden = true;
      fieldDefinitionData.UiReadOnly = true;
      fieldDefinitionData.UiProcessReadOnly = true;
      fieldDefinitionData.UiProcessNotAvailable = true;
      fieldDefinitionData.UiValidationArray.add(fm.ValidatorLength);
      // Each field gets a fresh BrxStringResource for its unset-value text instead of sharing one
      // instance.
      BrxStringResource notAvailable = new BrxStringResource();
      notAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiShowWhenValueNotSet = notAvailable;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Length, fieldDefinitionData);

      // The width sits at UiIndex 7 right after length, and it matches the highest slot that
      // CompareTo's numeric loop covers.
      fieldDefinitionData = new BrxFieldDefinitionDataDouble();
      fieldDefinitionData.Name.set("FieldWidth", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiGroupData = fieldDefinitionGroup;
      fieldDefinitionData.UiIndex = 7;
      fieldDefinitionData.DataIndex = (int)EFields.kWidth;
      fieldDefinitionData.UiEditable = true;
      fieldDefinitionData.UiProcessModified = true;
      fieldDefinitionData.UiCanBeOverriden = true;
      fieldDefinitionData.UiReadOnly = true;
      fieldDefinitionData.UiProcessReadOnly = true;
      fieldDefinitionData.UiUnits = Units.kLength;
      fieldDefinitionData.UiProcessNotAvailable = true;
      fieldDefinitionData.UiValidationArray.add(fm.ValidatorLength);
      notAvailable = new BrxStringResource();
      notAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      fieldDefinitionData.UiShowWhenValueNotSet = notAvailable;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_Width, fieldDefinitionData);

      // The quantity ids are kept as a sorted integer array and shown at column 9.
      BrxFieldDefinitionDataIntegerArray intData = new BrxFieldDefinitionDataIntegerArray();
      intData.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      intData.UiGroupData = fieldDefinitionGroup;
      intData.UiIndex = 9;
      intData.DataIndex = (int)EFields.kQuantityId;
      intData.UiEditable = true;
      intData.Sorted = true;
      notAvailable = new BrxStringResource();
      notAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      intData.UiShowWhenValueNotSet = notAvailable;
      fm.addFieldDefinition(Fields.kBbiBeamSystem_QuantityId, intData);

      // The host quantity ids are built the same way as the quantity ids, but at column 12 and in
      // their own slot.
      intData = new BrxFieldDefinitionDataIntegerArray();
      intData.Name.set("FieldHostQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      intData.UiGroupData = fieldDefinitionGroup;
      intData.UiIndex = 12;
      intData.DataIndex = (int)EFields.kHostQuantityId;
      intData.UiEditable = true;
      intData.Sorted = true;
      notAvailable = new BrxStringResource();
      notAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);
      intData.UiShowWhenValueNotSet = notAvailable;
      return fm.addFieldDefinition(Fields.kBbiBeamSystem_HostQuantityId, intData);
    }
    /// <summary>
    /// Formats the family and type name of the subcomponent's first element and writes it to field
    /// slot 0. Nothing changes when the subcomponent, that element or the formatted name is null.
    /// </summary>
    public static void setSubcomponentProperName(BrxSubcomponentData subcomponentData)
    {
      string temp = null;
      if (subcomponentData != null)
      {
        Autodesk.Revit.DB.Element element = subcomponentData.ElementIds.getElementAt(0);
        if (element != null)
        {
          temp = null;
          BrxBuildingBookManager.instance().formatElementFamilyAndTypeName(element, ref temp);
          if (temp != null)
            subcomponentData.setFieldValue(0, temp);
        }
      }
    }

  }
}
