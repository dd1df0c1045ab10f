/*
 * Represents one curtain mullion subarea as a quantity record, together with the drawing elements
 * it covers; its field values are read through getFieldValue by EFields index. registerData
 * declares the eight fields to the quantity configuration, and registerFields then creates their
 * definitions, linking length and volume to calculation data that references the count and sign
 * fields. New instances come from a cached prototype and the standard manager. Copying replaces
 * the element ids before the base copy, and comparison in context 5 looks at the measured fields.
 * Highlighting either hands element ids to the caller, defers to the parent mullion, or gathers
 * related elements for transparency or isolation, while process decides from the quantity type
 * which fields are editable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using DLib = Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
  /// <summary>
  /// The GuidAttribute gives the class an explicit, fixed GUID instead of one generated for the
  /// type.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("C2BCC2EC-68FF-4581-BD57-5D37BFB23AAF")]

  public class BrxCurtainMullionSubareaData : BrxQuantityElementBaseData
  {
    /// <summary>
    /// Element ids covered by this subarea. ElementIds and getDataId for context 2 expose this
    /// collection as-is, copyFrom refills it, highlight walks it, and Dispose(true) disposes it
    /// last.
    /// </summary>
    protected readonly BrxElementIdArray mElementIds = null;

    //---------------------------------------------------------------------
    private void this_PropertySubscribe()
    {
    }

    /// <summary>
    /// Outside context 5 this is just the base ordering. In context 5 the base result is replaced
    /// by 0 only when length, volume, sign and ignore all compare equal through BrxUtilDb.compare,
    /// and the first difference returns the base result unchanged. Example: lengths 2.5 and 2.5,
    /// volumes 0.1 and 0.1, both signs true and both ignore flags false give 0, whatever the base
    /// returned.
    /// </summary>
    public override System.Int32 CompareTo(object obj, int context)
    {
      int sdsds =  base.CompareTo(obj, context);
      if (context != 5)
        return sdsds;

      BrxCurtainMullionSubareaData data = obj as BrxCurtainMullionSubareaData;
      // A null object or one of another type keeps the base result.
      if (data == null)
        return sdsds;

      // The same value pairs are reused for each field, and every getFieldValue call overwrites
      // them, so each check sees only the current field.
      bool bOtherValue = false, bValue = false;
      double dOtherValue = 0;
      double dValue = 0;

      getFieldValue((int)EFields.kLength, ref dValue);
      data.getFieldValue((int)EFields.kLength, ref dOtherValue);
      if (BrxUtilDb.compare(dValue, dOtherValue) != CompareStatus.kEquals)
        return sdsds;

      getFieldValue((int)EFields.kVolume, ref dValue);
      data.getFieldValue((int)EFields.kVolume, ref dOtherValue);
      if (BrxUtilDb.compare(dValue, dOtherValue) != CompareStatus.kEquals)
        return sdsds;

      // Booleans are mapped to 1 and 0 so the same compare routine serves them.
      getFieldValue((int)EFields.kSign, ref bValue);
      data.getFieldValue((int)EFields.kSign, ref bOtherValue);
      if (BrxUtilDb.compare(bValue?1:0, bOtherValue?1:0) != CompareStatus.kEquals)
        return sdsds;

      getFieldValue((int)EFields.kIgnore, ref bValue);
      data.getFieldValue((int)EFields.kIgnore, ref bOtherValue);
      bool bRet = (BrxUtilDb.compare(bValue?1:0, bOtherValue?1:0) == CompareStatus.kEquals);

      return bRet ? 0 : sdsds;
    }

    public override object createNew(NewDataType newDataType)
    {
      // A new instance is a bare new object. Every other request goes through the standard manager, so
      // it fails while no manager is set.
      if (newDataType == NewDataType.kNewInstance)
        return new BrxCurtainMullionSubareaData();

      BrxIData realData = null;
      BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      if (standardManager == null)
      {
        #pragma warning disable C1107
        BrxUtil.dbgMessage(String.Format("{0}::createInstance; standard manager not set!", "BrxCurtainMullionSubareaData"));
        #pragma warning restore C1107
        return null;
      }

      // The manager fills realData. A result that is null or not of this type is reported and
      // turned into null.
      standardManager.createData(ref realData, DataType.kBbiCurtainMullionSubareaData);

      BrxCurtainMullionSubareaData newInstance = realData as BrxCurtainMullionSubareaData;
      if (newInstance == null)
      {
        #pragma warning disable C1107
        BrxUtil.dbgMessage(String.Format("{0}::createInstance; failed!", "BrxCurtainMullionSubareaData"));
        #pragma warning restore C1107
        return null;
      }

      return newInstance;
    }

    public override void copyFrom(object obj, int context)
    {
      BrxCurtainMullionSubareaData impBrxCurtainMullionSubareaData = obj as BrxCurtainMullionSubareaData;
      // Only another subarea is copied from. Any other object leaves this instance untouched, and
      // the base copy is skipped as well.
      if (impBrxCurtainMullionSubareaData != null)
      {
        // The ids are replaced, not merged: cleared first, then the other instance's ids are
        // added, and only then does the base class copy its own state.
        mElementIds.clear();
        mElementIds.add(impBrxCurtainMullionSubareaData.mElementIds);
        
        base.copyFrom(obj, context);
      }
    }

    /// <summary>
    /// For context 2 (the group info) the element id collection itself is returned, not a copy; every
    /// other context gets the plain id.
    /// </summary>
    public override Object getDataId(int context)
    {
      // QuantityElementsGroupInfo
      if (context == 2)
        return mElementIds;

      return mnId;
    }

    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      // A missing context, Properties or grid view stops with kError before any menu or property
      // row is built.
      if(context == null)
        return ResultStatus.kError;
      
      if( context.Properties == null )
        return ResultStatus.kError;
      
      if (context.Properties.DataGridView == null)
        return ResultStatus.kError;

      // The context menu is set up first, then the base class adds its rows, then the invisible
      // properties of the subarea field group are added. The group name must match the one
      // registered in registerFields.
      createContextMenu(context, true, true, true, false, false, false, true);
      base.createProperties(context);

      BrxInvisibleColumnsData inVisibleColumns = new BrxInvisibleColumnsData();
      // The status returned is that of the invisible-property step; the base result above is not
      // checked.
      return createInvisiblePropertiesToDialog("FieldGroupBbiCurtainMullionSubarea", context, inVisibleColumns);
    }

    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      // The base result is discarded; the subarea adds nothing of its own and always reports kOk.
      base.setDataToDialog(context);

      return ResultStatus.kOk;
    }

    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      if (propertyModified == null)
        return ResultStatus.kError;

      if (propertyModified.Parent == null)
        return ResultStatus.kError;

      // The grid is reached through the property's grandparent array. The edit goes to the base
      // only when that grid is a BrxUiPropertyGridView; every other case returns kError.
      BrxPropertyArrayArray propertyArray = propertyModified.Parent.Parent;
      if (propertyArray == null)
        return ResultStatus.kError;
      if (propertyArray.DataGridView == null)
        return ResultStatus.kError;

      if (!(propertyArray.DataGridView is BrxUiPropertyGridView))
        return ResultStatus.kError;

      return base.onPropertyModified(propertyModified, context);
    }

    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // A priority query only sets kSubelementData and returns, so no fields are registered on
      // that call.
      if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
        return;
      }

      Jalranix.CyvivikData.CyvivikQuantityConfigurationData nConf = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

      if (nConf != null)
      {
        // The eight fields are listed for the international standard in the same order as EFields.
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaCount);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaName);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaSign);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaLength);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaVolume);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaQuantityId);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaIgnore);
        nConf.addField(BuildingBookStandard.kInternational, Fields.kBbiCurtainMullionSubareaQuantityType);
      }

      // The configuration is registered before registerFields creates the matching field
      // definitions; the status of registerFields is not checked here.
      registerData(registerContextData, nConf);

      registerFields();

    }

    // Enable zoom and selection in the drawing
    #region Highlighting related items
    public override ResultStatus highlight(object obj)
    {
      // Anything other than a BrxHighlightContext gives kError. bReleaseHighlight decides whether
      // base.highlight runs; it turns false only for the element method, which puts ids into the
      // context's ElementIds instead.
      BrxHighlightContext highlightContext = obj as BrxHighlightContext;
      if (highlightContext == null)
        return ResultStatus.kError;

      using (DLib.CurveArray crv = new DLib.CurveArray())
      {
        List<DLib.ElementId> allSubelements = new List<DLib.ElementId>();
        bool bReleaseHighlight = true;
        {
          // The gathering below runs only when face counting is off and elements are to be
          // highlighted.
          if ((highlightContext.CountFacesForHighlightEnabled == false)
            && (highlightContext.HighlightElements))
          {
            if(highlightContext.HighlightMethod == HighlightMethod.kElement)
            {
              bReleaseHighlight = false;
              // Each element that resolves adds its id. A stacked wall also adds its member walls
              // from the cache, so they are included too.
              for (int j = 0; j < mElementIds.Size; ++j)
              {
                DLib.Element elem = mElementIds.getElementAt(j);
                if (elem != null)
                {
                  highlightContext.ElementIds.add(elem.Id);
                  
                  if (BrxUtil.isElementStackedWall(elem))
                  {
                    using (DLib.ElementArray elements = new DLib.ElementArray())
                    {
                      BrxCacheManager.instance().getStackedWallWalls(elem, elements);
                      highlightContext.ElementIds.add(elements);
                    }
                  }
                }
              }
            }

            if (highlightContext.HighlightMethod != HighlightMethod.kElement)
            {
              if (highlightContext.HighlightMethod != HighlightMethod.kUndefined)
              {
                // Any other defined method is served by the parent mullion. For that call the
                // method is switched to kUndefined and isolation to false, so the parent sees
                // neither; both are restored afterward, leaving the caller's context unchanged.
                BrxCurtainMullionData parent = this.ParentData as BrxCurtainMullionData;
                if(parent != null)
                {
                  HighlightMethod oldHighlightMethod = highlightContext.HighlightMethod;
                  highlightContext.HighlightMethod = HighlightMethod.kUndefined;
                  bool bIsolateElements = highlightContext.IsolateElements;
                  highlightContext.IsolateElements = false;
                  parent.highlight(highlightContext);
                  highlightContext.HighlightMethod = oldHighlightMethod;
                  highlightContext.IsolateElements = bIsolateElements;
                }
              }
              else
              {
                // kUndefined gathers related elements for transparency. The array is seeded with
                // the current transparency ids, and those ids are removed again afterward, so only
                // ids not already in that list are passed with it to getElementsForIsolate.
                using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
                {
                  brxElementIdArray.copyFrom(highlightContext.ElementToSetTransparencyIds);
                  
                  for (int j = 0; j < mElementIds.Count; ++j)
                    BrxUtil.getRelatedElements(mElementIds.getElementAt(j), true, true, brxElementIdArray);
                  
                  brxElementIdArray.remove(highlightContext.ElementToSetTransparencyIds);
                  
                  BrxBuildingBookManager.instance().getElementsForIsolate(brxElementIdArray, highlightContext.ElementToSetTransparencyIds);
                }
              }
            }
          }

          if (highlightContext.IsolateElements)
          {
            // With no isolate method, isolation is handled either by the parent or by gathering
            // related ids into the isolate list.
            if (highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kNone)
            {
              if (highlightContext.HighlightElements)
              {
                // The parent runs with HighlightElements off, which is set back to true afterward.
                // The result returned is the parent's, or base.highlight's when this subarea still
                // highlights itself.
                BrxCurtainMullionData parent = this.ParentData as BrxCurtainMullionData;
                if (parent != null)
                {
                  highlightContext.HighlightElements = false;
                  ResultStatus rs = parent.highlight(highlightContext);
                  highlightContext.HighlightElements = true;
                  if (bReleaseHighlight)
                    rs = base.highlight(obj);
                  return rs;
                }
              }

              // Uses the same seed-and-remove gathering as the transparency case, this time for
              // ElementToIsolateIds.
              using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
              {
                brxElementIdArray.copyFrom(highlightContext.ElementToIsolateIds);

                for (int j = 0; j < mElementIds.Count; ++j)
                  BrxUtil.getRelatedElements(mElementIds.getElementAt(j), true, true, brxElementIdArray);

                brxElementIdArray.remove(highlightContext.ElementToIsolateIds);

                BrxBuildingBookManager.instance().getElementsForIsolate(brxElementIdArray, highlightContext.ElementToIsolateIds);
              }
            }
            else
            {
              // Any explicit isolate method ends here with kOk, after the optional base highlight.
              if (bReleaseHighlight)
                base.highlight(obj);
              return ResultStatus.kOk;
            }
          }

          // Reached when not isolating, or after gathering isolate ids. The element method skips
          // the base highlight.
          if (bReleaseHighlight)
          {
            base.highlight(obj);
          }
        }
      }

      return ResultStatus.kOk;
    }
    #endregion
    //--------------------------------------------------------------------------------------------------
    public override DataType getDataType()
    {
      return DataType.kBbiCurtainMullionSubareaData;
    }

    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      // kIsChildToDelete defers to the base but ignores its result and reports kOk.
      if (processType == ProcessType.kIsChildToDelete)
      {
        base.process(ProcessType.kIsChildToDelete, context);
      }
      else if (processType == ProcessType.kSetReadOnly)
      {
        // For kSetReadOnly the highlight method arrives in IntValue. Quantity type 5 always gives
        // kNotExecutable. For the element method, success needs a parent quantity element whose id
        // still resolves, with kError or kNotFound otherwise; other methods go to the base.
        HighlightMethod highlightMethod = (HighlightMethod)context.IntValue;
        int curtainSubareaType = -1;
        getFieldValue((int)EFields.kQuantityType, ref curtainSubareaType);
        if (curtainSubareaType == 5)
          return ResultStatus.kNotExecutable;

        if (highlightMethod == HighlightMethod.kElement)
        {
          BrxQuantityElementBaseData parent = mParentData as BrxQuantityElementBaseData;
          if (parent == null)
            return ResultStatus.kError;

          if (parent.ElementId.getElement() == null)
            return ResultStatus.kNotFound;

          return ResultStatus.kOk;
        }
        return base.process(ProcessType.kSetReadOnly, context);
      }
      else if (processType == ProcessType.kInitCreation)
      {
        // kInitCreation sets IntValue only for quantity types 5 and 3; other types leave it as
        // passed and return kOk. A failed read of the quantity type returns that status. Example:
        // type 5 with the volume field sets 0, and with the length field sets 1.
        int curtainSubareaType = -1;  
        if (context == null)
          return ResultStatus.kError;

        if (context.FieldDefinitionData == null)
          return ResultStatus.kError;

        ResultStatus rs = getFieldValue((int)EFields.kQuantityType, ref curtainSubareaType);
        if (rs != ResultStatus.kOk)
          return rs;

        if (curtainSubareaType == 5)
        {
          if(context.FieldDefinitionData.DataField == Fields.kBbiCurtainMullionSubareaLength)
            context.IntValue = 1; // kEditableState_Editable
          else
            context.IntValue = 0; // kEditableState_ReadOnly
        }
        else if (curtainSubareaType == 3)
        {
          if (context.FieldDefinitionData.DataField == Fields.kBbiCurtainMullionSubareaIgnore)
            context.IntValue = 1; // kEditableState_Editable
          else
            context.IntValue = 0; // kEditableState_ReadOnly
        }
      }
      else if (processType == ProcessType.kCheckOverrideValidators)
      {
        // The override validator list always holds 5, plus 4 when FoundData is set, and is handed
        // back through ExtraData; here a BrxIntArray serves as the List<int>.
        List<int> fields = new Jalranix.BrxUtils.BrxIntArray();
        fields.Add(5);
        if (context.FoundData)
          fields.Add(4);

        context.ExtraData = fields;
      }
      else if (processType == ProcessType.kCheckOverrideState)
      {
        // The quantity type is read before context is checked, and a failed read returns that
        // status. Type 5 makes every field read-only; any other type leaves only length and volume
        // editable. Example: type 3 with the length field gives 1, and with the ignore field gives
        // 0.
        int sTipo = -1;
        ResultStatus rs = getFieldValue((int)EFields.kQuantityType, ref sTipo);
        if (rs != ResultStatus.kOk)
          return rs;

        if (sTipo == 5)
        {
          context.IntValue = 0; // kEditableState_ReadOnly
        }
        else
        {
          if (context == null)
            return ResultStatus.kError;

          BrxFieldDefinitionData fieldDefinitionData = context.FieldDefinitionData;
          if (fieldDefinitionData == null)
            return ResultStatus.kError;

          if (fieldDefinitionData.DataField == Fields.kBbiCurtainMullionSubareaLength || fieldDefinitionData.DataField == Fields.kBbiCurtainMullionSubareaVolume)
            context.IntValue = 1; // kEditableState_Editable
          else
            context.IntValue = 0; // kEditableState_ReadOnly
        }
      }
      else return base.process(processType, context);
      

      // Every handled branch that did not return earlier reports kOk.
      return ResultStatus.kOk;
    }

    //--------------------------------------------------------------------------------------------------
    //      General Property Ext
    //--------------------------------------------------------------------------------------------------
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
    {
      // Only the kQuantityType general index is mapped here; all others report kNotImplementedYet.
      if (nIndex == (int)GeneralFields.kQuantityType)
        return getFieldValueExt((int)EFields.kQuantityType, ref dValue);
      
      return ResultStatus.kNotImplementedYet;
    }
    
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      // The general kDim1 index is answered with the volume field.
      if (nIndex == (int)GeneralFields.kDim1)
        return getFieldValueExt((int)EFields.kVolume, ref dValue);
      
      return ResultStatus.kNotImplementedYet;
    }
    
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      // The general kWrapAxis index is answered with the ignore flag.
      if (nIndex == (int)GeneralFields.kWrapAxis)
        return getFieldValueExt((int)EFields.kIgnore, ref bValue);
      
      return ResultStatus.kNotImplementedYet;
    }

    //------------------------------------------------------------------------------
    public enum EFields
    {
      /// <summary>
      /// kNone is -1, and the rest run from 0 (kCount) to 7 (kQuantityType). They serve as
      /// DataIndex values in registerFields and as getFieldValue indices, so reordering them shifts
      /// which value each field reads. kSize, 8, is the field count.
      /// </summary>
      kNone = -1,
      kCount,
      kName,
      kSign,
      kLength,
      kVolume,         
      kQuantityId,
      kIgnore,
      kQuantityType,
      kSize
    };

    public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      // Adds the invisible properties of the same field group as createProperties, using a newly
      // created invisible column set.
      BrxInvisibleColumnsData inVisibleColumns = new BrxInvisibleColumnsData();
      return addInvisiblePropertiesToDialog("FieldGroupBbiCurtainMullionSubarea", context, inVisibleColumns);
    }

    public static ResultStatus registerFields()
    {
      // A missing fields manager stops with kError before anything is registered.
      Jalranix.BrxDataManagers.BrxFieldsManager manager = Jalranix.BrxDataManagers.BrxFieldsManager.instance();
      if (manager == null)
        return ResultStatus.kError;

      BrxBuildingPartTypeEnumHandleData bbptehd = new BrxBuildingPartTypeEnumHandleData();
      // Every add call overwrites result, so the returned value is the status of the last
      // registration made, normally the volume field.
      ResultStatus result = ResultStatus.kOk;

      // new group
      BrxFieldDefinitionGroupData fieldsGroup = new BrxFieldDefinitionGroupData();
      if (fieldsGroup != null)
      {
        // createProperties and setAdditionalDataToDialog pass this group name when adding
        // invisible properties.
        fieldsGroup.Name.set("FieldGroupBbiCurtainMullionSubarea", false, Modules.kNone, Culture.kInvalid);
        fieldsGroup.Index = 0;

        result = manager.addFieldDefinitionGroup(FieldGroups.kBbiCurtainMullionSubarea, DataType.kBbiCurtainMullionSubareaData, fieldsGroup);

        // count
        BrxFieldDefinitionDataInteger fieldCount = new BrxFieldDefinitionDataInteger();
        if (fieldCount != null)
        {
          fieldCount.Name.set("FieldCount", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldCount.UiGroupData = fieldsGroup;
          // UiIndex orders the fields in the UI, while DataIndex ties each field to its EFields
          // slot.
          fieldCount.UiIndex = 1;
          fieldCount.DataIndex = (int)EFields.kCount;
          fieldCount.UiEditable = true;
          fieldCount.UIColumnCanBeHidden = false;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaCount, fieldCount);
        }

        // element
        BrxFieldDefinitionData fieldElement = new BrxFieldDefinitionDataString();
        if (fieldElement != null)
        {
          fieldElement.Name.set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldElement.UiGroupData = fieldsGroup;
          fieldElement.UiIndex = 2;
          fieldElement.DataIndex = (int)EFields.kName;
          fieldElement.UiEditable = true;

          fieldElement.UiReadOnly = false;
          fieldElement.UiProcessModified = false;
          fieldElement.UiProcessReadOnly = true;
          fieldElement.UiMultiEdit = true;
          fieldElement.UIColumnCanBeHidden = false;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaName, fieldElement);
        }

        // multiplicador
        BrxFieldDefinitionDataBoolean fieldSign = new BrxFieldDefinitionDataBoolean();
        if (fieldSign != null)
        {
          fieldSign.Name.set("FieldSign", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldSign.UiGroupData = fieldsGroup;
          fieldSign.UiIndex = 3;
          fieldSign.DataIndex = (int)EFields.kSign;
          fieldSign.UiEditable = true;

          // Shown in sign format. This field is also the sign input for the length and volume
          // calculations below, so it must be created before them.
          fieldSign.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;

          fieldSign.UiReadOnly = false;
          fieldSign.UiProcessReadOnly = true;

          fieldSign.UiMultiEdit = true;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaSign, fieldSign);
        }

        // element id
        BrxFieldDefinitionDataIntegerArray fieldQuantityId = new BrxFieldDefinitionDataIntegerArray();
        if (fieldQuantityId != null)
        {
          fieldQuantityId.Name.set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldQuantityId.UiGroupData = fieldsGroup;
          fieldQuantityId.UiIndex = 6;
          fieldQuantityId.DataIndex = (int)EFields.kQuantityId;
          fieldQuantityId.UiEditable = true;
          // Quantity id values are kept sorted.
          fieldQuantityId.Sorted = true;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaQuantityId, fieldQuantityId);
        }

        // ignore
        BrxFieldDefinitionDataBoolean fieldIgnore = new BrxFieldDefinitionDataBoolean();
        if (fieldIgnore != null)
        {
          fieldIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldIgnore.UiGroupData = fieldsGroup;
          fieldIgnore.UiIndex = 7;
          fieldIgnore.DataIndex = (int)EFields.kIgnore;
          fieldIgnore.UiEditable = true;

          fieldIgnore.UiReadOnly = false;
          fieldIgnore.UiProcessModified = true;
          fieldIgnore.UiProcessReadOnly = true;
          fieldIgnore.UiProcessNotAvailable = true;

          fieldIgnore.UiMultiEdit = true;

          fieldIgnore.UiValidationArray.add(manager.ValidatorBool);
          fieldIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kIgnoreFormat;

          fieldIgnore.UIColumnCanBeHidden = false;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaIgnore, fieldIgnore);
          // Also registered as the group's ignore field; process makes it the only editable field
          // for quantity type 3 at creation.
          fieldsGroup.IgnoreFieldDefinitionData = fieldIgnore;
        }

        // quantity type
        BrxFieldDefinitionDataInteger fieldQuantityType = new BrxFieldDefinitionDataInteger();
        if (fieldQuantityType != null)
        {
          fieldQuantityType.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldQuantityType.UiGroupData = fieldsGroup;
          fieldQuantityType.UiIndex = 9;
          fieldQuantityType.DataIndex = (int)EFields.kQuantityType;
          fieldQuantityType.UiEditable = true;
          fieldQuantityType.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
          // Values are shown as enum items through the building part type handler. MainDataIdValue
          // is 3, and this field becomes the group's child data type field.
          fieldQuantityType.EnumHandleData = bbptehd;
          fieldQuantityType.MainDataIdValue = 3;

          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaQuantityType, fieldQuantityType);
          fieldsGroup.ChildDataTypeFieldDefinitionData = fieldQuantityType;
        }

        // length
        BrxFieldDefinitionDataDouble fieldlength = new BrxFieldDefinitionDataDouble();
        // Length gets kIgnoreSignCount calculation data linked to itself and to the sign and count
        // fields, which is why those fields are built first. If no calculation data is found,
        // FieldCalculationData is set to null.
        BrxFieldCalculationData fieldLengthCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCurtainMullionSubareaLength, BrxFieldCalculationData.EType.kIgnoreSignCount);
        if (fieldLengthCalculationData != null)
        {
          fieldLengthCalculationData.ChildFieldDefinitionData = fieldlength;
          fieldLengthCalculationData.ChildSignFieldDefinitionData = fieldSign;
          fieldLengthCalculationData.ChildCountFieldDefinitionData = fieldCount;
        }
        if (fieldlength != null)
        {
          fieldlength.Name.set("FieldLength", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldlength.UiGroupData = fieldsGroup;
          fieldlength.UiIndex = 4;
          fieldlength.DataIndex = (int)EFields.kLength;
          fieldlength.UiEditable = true;

          fieldlength.UiProcessModified = true;
          // Read-only in the UI but overridable; process also decides per quantity type whether
          // the field is editable.
          fieldlength.UiCanBeOverriden = true;
          fieldlength.UiProcessCanBeOverriden = true;
          fieldlength.UiReadOnly = true;
          fieldlength.UiProcessReadOnly = true;

          fieldlength.UiValidationArray.add(manager.ValidatorLength);
          fieldlength.UiUnits = BrxEnums.Units.kLength;

          fieldlength.FieldCalculationData = fieldLengthCalculationData;
          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaLength, fieldlength);
        }

        // volume
        BrxFieldDefinitionDataDouble fieldVolume = new BrxFieldDefinitionDataDouble();
        // Volume is built like length, with its own calculation data and validator, and it also
        // allows multi-edit.
        BrxFieldCalculationData fieldVolumeCalculationData = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiCurtainMullionSubareaVolume, BrxFieldCalculationData.EType.kIgnoreSignCount);
        if (fieldVolumeCalculationData != null)
        {
          fieldVolumeCalculationData.ChildFieldDefinitionData = fieldVolume;
          fieldVolumeCalculationData.ChildSignFieldDefinitionData = fieldSign;
          fieldVolumeCalculationData.ChildCountFieldDefinitionData = fieldCount;
        }
        if (fieldVolume != null)
        {
          fieldVolume.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldVolume.UiGroupData = fieldsGroup;
          fieldVolume.UiIndex = 5;
          fieldVolume.DataIndex = (int)EFields.kVolume;
          fieldVolume.UiEditable = true;

          fieldVolume.UiProcessModified = true;
          fieldVolume.UiCanBeOverriden = true;
          fieldVolume.UiProcessCanBeOverriden = true;
          fieldVolume.UiReadOnly = true;
          fieldVolume.UiProcessReadOnly = true;
          fieldVolume.UiValidationArray.add(manager.ValidatorVolume);
          fieldVolume.UiUnits = BrxEnums.Units.kArea;

          fieldVolume.UiMultiEdit = true;
          fieldVolume.FieldCalculationData = fieldVolumeCalculationData;
          result = manager.addFieldDefinition(Fields.kBbiCurtainMullionSubareaVolume, fieldVolume);
        }
      }

      return result;
    }

    public static BrxCurtainMullionSubareaData createInstance()
    {
      // Creation starts from the cached prototype for this data type and goes through createNew
      // with kNewCompleteData, so it uses the standard manager. Either step failing yields null.
      BrxCurtainMullionSubareaData prototype = BrxCacheManager.getObject(DataType.kBbiCurtainMullionSubareaData) as BrxCurtainMullionSubareaData;
      if (prototype == null)
        return null;

      return prototype.createNew(NewDataType.kNewCompleteData) as BrxCurtainMullionSubareaData;
    }

    public BrxElementIdArray ElementIds
    {
      // Returns the live collection, not a copy, so changes made by callers affect this subarea.
      get { return mElementIds; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The nested finally blocks make base disposal and element id disposal run even if an
        // earlier step throws, and the ids are disposed last. The non-disposing path only calls
        // the base.
        try
        {
          this_PropertySubscribe();
        }
        finally
        {
          try
          {
            base.Dispose(true);
          }
          finally
          {
            mElementIds.Dispose();
          }
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
