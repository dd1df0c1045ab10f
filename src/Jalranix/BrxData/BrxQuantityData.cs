using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{

/// <summary>
/// Quantity data
/// </summary>
[System.Runtime.InteropServices.Guid("CAB0BDB3-B907-48FA-AD64-95439273F5C2")]
public class BrxQuantityData : BrxIPersistency, BrxIDataProperties, BrxIRegisterData, IDisposable
{
    /// <summary>
    /// Reads the fields from the context's buffer as setParameters wrote them: their count, then
    /// each field's id and its value, read by the definition of the field with that id.
    /// </summary>
    public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
    {
        if (context == null || context.BufferData == null)
            return ResultStatus.kInvalidInput;

        int count = 0;
        ResultStatus res = context.BufferData.getParameter(ref count);
        for (int i = 0; res == ResultStatus.kOk && i < count; i++)
        {
            short field = 0;
            res = context.BufferData.getParameter(ref field);
            BrxFieldData fieldData = null;
            for (int j = 0; j < mFieldArray.Count && fieldData == null; j++)
            {
                if (mFieldArray[j] != null && mFieldArray[j].FieldDefinitionData != null && (short)mFieldArray[j].FieldDefinitionData.DataField == field)
                    fieldData = mFieldArray[j];
            }
            // A value whose field this data lacks can't be skipped: its length is unknown.
            if (fieldData == null)
                return ResultStatus.kInvalidData;
            context.AdditionalData = this;
            res = fieldData.FieldDefinitionData.getParameters(context);
        }
        return res;
    }

    /// <summary>
    /// Writes the fields to the context's buffer: their count, then each field as its definition
    /// writes it (the field's id, then its value).
    /// </summary>
    public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
    {
        if (context == null || context.BufferData == null)
            return ResultStatus.kInvalidInput;

        ResultStatus res = context.BufferData.addParameter(mFieldArray.Count);
        for (int i = 0; res == ResultStatus.kOk && i < mFieldArray.Count; i++)
        {
            if (mFieldArray[i] == null || mFieldArray[i].FieldDefinitionData == null)
                return ResultStatus.kInvalidData;
            context.AdditionalData = this;
            res = mFieldArray[i].FieldDefinitionData.setParameters(context);
        }
        return res;
    }

    #region Private Members
    /// <summary>
    /// Field array
    /// </summary>
    protected readonly BrxFieldDataArray mFieldArray = new BrxFieldDataArray();

    /// <summary>
    /// Modified fields
    /// </summary>
    protected readonly BrxIntSortedArray mModifiedFields = new BrxIntSortedArray();

    /// <summary>
    /// Parent data
    /// </summary>
    protected object mParentData;

    /// <summary>
    /// Extra data
    /// </summary>
    protected object mExtraData;

    /// <summary>
    /// Quantity field definition group data
    /// </summary>
    protected BrxFieldDefinitionGroupData mFieldDefinitionGroupData;
    #endregion

    #region Construction and destruction
    /// <summary>
    /// Dispose
    /// </summary>
    private void destroy()
    {
    }

    /// <summary>
    /// Dispose
    /// </summary>
    /// <param name="disposing">Release managed resources</param>
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          // Each dispose step runs in a finally block so that a throw in one step still disposes
          // the rest.
          destroy();
        }
        finally
        {
          try
          {
            mModifiedFields.Dispose();
          }
          finally
          {
            mFieldArray.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Compare to other data
    /// </summary>
    /// <param name="obj">Data to compare</param>
    /// <param name="context">Comparation context</param>
    /// <returns>-1, 0 or 1</returns>
    public virtual int CompareTo(object obj, int context)
    {
      return -1;
    }

    /// <summary>
    /// Compare to other data
    /// </summary>
    /// <param name="obj">Data to compare</param>
    /// <returns>-1, 0 or 1</returns>
    public virtual int CompareTo(object obj)
    {
      return -1;
    }

    /// <summary>
    /// Return data id
    /// </summary>
    /// <param name="context">Context where data id are used</param>
    /// <returns>Data id</returns>
    public virtual object getDataId(int context)
    {
      return null;
    }

    /// <summary>
    /// Create the new data
    /// </summary>
    /// <param name="newDataType">Whether it's used for childs or not</param>
    /// <returns>New data</returns>
    public virtual object createNew(NewDataType newDataType)
    {
      return null;
    }

    /// <summary>
    /// Copy from other data
    /// </summary>
    /// <param name="obj">Data to be copied from</param>
    /// <param name="context">Copy context</param>
    public virtual void copyFrom(object obj, int context)
    {
      BrxQuantityData quantityData = obj as BrxQuantityData;

      BrxFieldsManager fieldManager = BrxFieldsManager.instance();

      // A null source or a different field count is ignored silently and leaves this record
      // unchanged.
      if (quantityData == null || mFieldArray.Count != quantityData.mFieldArray.Count)
        return;

      for (int i = 0, iSize = mFieldArray.Count; i < iSize; i++)
      {
        BrxFieldData fieldData = mFieldArray[i];

        if (fieldData == null || fieldData.FieldDefinitionData == null)
          continue;

        BrxFieldData fieldDataSrc = quantityData.mFieldArray[i];

        if (fieldDataSrc == null || fieldDataSrc.FieldDefinitionData == null)
          continue;

        // During an update, calculated fields are not copied, so they keep the values computed for
        // this record.
        if (context == (int)NewDataAdditionalContext.kUpdateInProgress &&
              fieldDataSrc.FieldDefinitionData.FieldCalculationData != null)
          continue;

        // The copy stops at the first definition mismatch, and fields before it remain copied. In
        // that case the modified-field list and the parent are not copied either.
        if (fieldData.FieldDefinitionData.DataField != fieldDataSrc.FieldDefinitionData.DataField)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::copyFrom, field data must have the same DataType!");
          return;
        }

        fieldData.FieldDefinitionData.copyFieldData(fieldData, fieldDataSrc, context);
      }

      // Reset ModifiedFields
      mModifiedFields.Clear();
      mModifiedFields.copyFrom(quantityData.mModifiedFields);

      // NOTE: copy parent data too
      mParentData = quantityData.mParentData;
    }

    /// <summary>
    /// Create properties
    /// </summary>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus createProperties(BrxPropertiesContext context)
    {
      int i = 0;
      BrxPropertyArrayArray properties;

      int iFieldArraySize = mFieldArray.Count;

      if (context == null)
        return ResultStatus.kInvalidInput;

      properties = context.Properties;

      if (properties == null)
        return ResultStatus.kInvalidInput;

      context.ExtraData = this;

      // Update field definition group data
      for (; i < iFieldArraySize; i++)
      {
        BrxFieldData fieldData = mFieldArray[i];
        if (fieldData == null)
          continue;

        BrxFieldDefinitionData fieldDefinitionData = fieldData.FieldDefinitionData;
        if (fieldDefinitionData == null)
          continue;

        fieldDefinitionData.createProperties(context);
      }

      int groupSize = properties.size();

      // NOTE: important to first create all fields and then create groups!!!
      context.Properties.setPropertyGroupSize(groupSize);

      // Each property group is re-added at its own Index, so group order follows Index and not
      // creation order.
      for (i = 0, iFieldArraySize = properties.size(); i < iFieldArraySize; i++)
      {
        BrxPropertyArray propertyField = properties.getAt(i) as BrxPropertyArray;
        if (propertyField != null)
        {
          int index = propertyField.Index;
          properties.add(propertyField, ref index);
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Set data to dialog
    /// </summary>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      int iFieldArraySize;

      BrxPropertyArrayArray dataInfoArray;

      if (context == null)
        return ResultStatus.kInvalidInput;

      dataInfoArray = context.Properties;

      if (dataInfoArray == null)
        return ResultStatus.kInvalidInput;

      iFieldArraySize = mFieldArray.Count;
      if (iFieldArraySize == 0)
        return ResultStatus.kOk;

      // Get field definition
      BrxFieldData fieldData = mFieldArray[0];

      if (fieldData == null)
        return ResultStatus.kInvalidInput;

      BrxFieldDefinitionData fieldDefinitionData = fieldData.FieldDefinitionData;
      if (fieldDefinitionData == null)
        return ResultStatus.kInvalidInput;

      BrxFieldDefinitionGroupData uiGroupData = fieldDefinitionData.UiGroupData;
      if (uiGroupData == null)
        return ResultStatus.kInvalidInput;

      // Begin setting data
      if (context.DataProperties != null)
        dataInfoArray.beginSetingData(context.DataProperties, context.Add, uiGroupData.TreeLevels);
      else
        dataInfoArray.beginSetingData(this, context.Add, uiGroupData.TreeLevels);

      int groupSize;
      object extraData = context.ExtraData;
      context.ExtraData = this;

      for (int i = 0; i < iFieldArraySize; i++)
      {
        fieldData = mFieldArray[i];

        if (fieldData == null)
          continue;

        fieldDefinitionData = fieldData.FieldDefinitionData;

        if (fieldDefinitionData == null)
          continue;

        // Data arrays written into the same grid (their items as sub-rows) are skipped here. They
        // are written once the other fields and the backfill pass below are done, so that all
        // this record's values stand in its own row before its sub-rows follow.
        if (fieldDefinitionData.GetType() == typeof(BrxFieldDefinitionQuantityDataArray))
        {
          BrxFieldDefinitionQuantityDataArray fieldDefinitionQuantityDataArray = fieldDefinitionData as BrxFieldDefinitionQuantityDataArray;
          if (fieldDefinitionQuantityDataArray != null &&
                fieldDefinitionQuantityDataArray.FormatType == BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog)
            continue;
        }

        fieldDefinitionData.setDataToDialog(context);
      }

      // Backfill and the workbook pass are skipped while a command is initializing.
      if (context.Type != PropertiesContextType.kInitContext)
      {
        setAdditionalDataToDialog(context);

        var contextBackup = new BrxPropertiesContext(context.Properties);
        try
        {
          contextBackup.Type = PropertiesContextType.kPropertyRestoreOldData;
          groupSize = dataInfoArray.DataInfoArray.size();
          // DataNotAvailable is raised while properties with fewer values than rows are refilled.
          // This stops sub-data propagation in updateFieldPropertyValue from firing on partial
          // data.
          context.DataNotAvailable = true;

          for (int i = 0, iSize = dataInfoArray.size(); i < iSize; i++)
          {
            BrxPropertyArray propertyArray = dataInfoArray.getAt(i, 0) as BrxPropertyArray;
            if (propertyArray != null)
            {
              for (int j = 0, jSize = propertyArray.size(); j < jSize; j++)
              {
                BrxPropertyBase propertyField = propertyArray.getAt(j, 0) as BrxPropertyBase;
                if (propertyField != null)
                {
                  fieldDefinitionData = null;

                  // A property with fewer values than there are rows was not filled for every
                  // record, so its definition fills it again.
                  if (propertyField.Values.size() < groupSize)
                  {
                    fieldDefinitionData = BrxFieldsManager.instance().getFieldDefinition(propertyField.DataField);
                    if (fieldDefinitionData == null)
                      continue;
                    fieldDefinitionData.setDataToDialog(context);
                  }

                  // Every processed property is replayed through onPropertyModified with a
                  // restore-old-data context. This lets dependent state be rebuilt from the loaded
                  // values.
                  if(fieldDefinitionData != null || (fieldDefinitionData = BrxFieldsManager.instance().getFieldDefinition(propertyField.DataField)) != null)
                    if(fieldDefinitionData.UiProcessModified)
                      dataInfoArray.WorkWithData.onPropertyModified(propertyField, contextBackup);
                }
              }
            }
          }

          context.DataNotAvailable = false;

          for (int i = 0, iSize = mFieldArray.Count; i < iSize; i++)
          {
            fieldData = mFieldArray[i];

            if (fieldData == null)
              continue;

            fieldDefinitionData = fieldData.FieldDefinitionData;

            if (fieldDefinitionData == null)
              continue;

            if (fieldDefinitionData.GetType() == typeof(BrxFieldDefinitionQuantityDataArray))
            {
              BrxFieldDefinitionQuantityDataArray fieldDefinitionQuantityDataArray = fieldDefinitionData as BrxFieldDefinitionQuantityDataArray;
              if (fieldDefinitionQuantityDataArray != null &&
                    fieldDefinitionQuantityDataArray.FormatType == BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog)
              {
                fieldDefinitionData.setDataToDialog(context);
              }
            }
          }

        }
        finally
        {
          contextBackup.Dispose();
        }
      }

      // The caller's ExtraData is restored. Some fields need this record as ExtraData during the
      // calls above.
      context.ExtraData = extraData;

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Get data from dialog
    /// </summary>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
    {
      int iFieldArraySize = mFieldArray.Count;

      if (context == null)
        return ResultStatus.kInvalidInput;

      if (context.Properties == null)
        return ResultStatus.kInvalidInput;

      object contextExtraData = context.ExtraData;
      context.ExtraData = this;

      for (int i = 0; i < iFieldArraySize; i++)
      {
        BrxFieldData fieldData = mFieldArray[i];

        if (fieldData == null)
          continue;

        BrxFieldDefinitionData fieldDefinitionData = fieldData.FieldDefinitionData;
        if (fieldDefinitionData == null)
          continue;

        // Workbook arrays are read back last, after the additional data, because their rows in the
        // second dialog may depend on the fields read first.
        if (fieldDefinitionData.GetType() == typeof(BrxFieldDefinitionQuantityDataArray))
        {
          BrxFieldDefinitionQuantityDataArray fieldDefinitionQuantityDataArray = fieldDefinitionData as BrxFieldDefinitionQuantityDataArray;
          if (fieldDefinitionQuantityDataArray != null &&
                fieldDefinitionQuantityDataArray.FormatType == BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog)
            continue;
        }

        fieldDefinitionData.getDataFromDialog(context);
      }

      getAdditionalDataFromDialog(context);

      // Current row data in the second dialog is changed and get data back
      for (int i = 0, iSize = mFieldArray.Count; i < iSize; i++)
      {
        BrxFieldData fieldData = mFieldArray[i];
        if (fieldData == null)
          continue;

        BrxFieldDefinitionData fieldDefinitionData = fieldData.FieldDefinitionData;
        if (fieldDefinitionData == null)
          continue;

        if (fieldDefinitionData.GetType() == typeof(BrxFieldDefinitionQuantityDataArray))
        {
          BrxFieldDefinitionQuantityDataArray fieldDefinitionQuantityDataArray = fieldDefinitionData as BrxFieldDefinitionQuantityDataArray;
          if (fieldDefinitionQuantityDataArray != null &&
                fieldDefinitionQuantityDataArray.FormatType == BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog)
            fieldDefinitionData.getDataFromDialog(context);
        }
      }

      context.ExtraData = contextExtraData;

      return ResultStatus.kOk;
    }

    /// <summary>
    /// On property modified
    /// </summary>
    /// <param name="propertyModified">Property modified</param>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      // Property always exists as this class is dynamic and constructs 
      // its properties from specs and sets it to BrxPropertyArrayArray

      ResultStatus result = ResultStatus.kOk;

      if (propertyModified == null)
        return ResultStatus.kInvalidInput;

      BrxFieldDefinitionData fieldDefinitionData = BrxFieldsManager.instance().getFieldDefinition(propertyModified.DataField);
      if (fieldDefinitionData == null)
      {
        result = ResultStatus.kInvalidInput;
      }
      else if (!fieldDefinitionData.UiProcessModified)
      {
        // Fields that are not processed on modification return kInterrupted, so callers stop
        // further handling.
        result = ResultStatus.kTransactionAborted;
      }
      else
      {
        // Check if the field has FieldCalculationData assigned and if so
        // make sure other dependent fields are modified as well

        BrxFieldCalculationData fieldCalculationData = fieldDefinitionData.FieldCalculationData;

        if (context == null)
          return ResultStatus.kInvalidInput;

        // Override handling is staged by context.Type: the conflict check detects a conflict,
        // the conflict dialog asks the user, and setting the override records it. These stages are meant to run in this order for a single edit.
        if (context.Type == PropertiesContextType.kEventMenuItemSetOverride_CheckFieldOverrideConflict)
        {
          if (fieldCalculationData != null && fieldCalculationData.isChildMainToParentNetSyncronized())
            result = checkCalculatedFieldOverrideConflict(fieldDefinitionData, context);
        }
        else if (context.Type == PropertiesContextType.kEventMenuItemSetOverride_ShowDialogFieldOverrideConflict)
        {
          result = showDialogCalculatedFieldOverrideConflict(context);
        }
        else if (context.Type == PropertiesContextType.kEventMenuItemSetOverride)
        {
          // The field is looked up by the definition's DataIndex, so DataIndex must be a valid
          // position in mFieldArray.
          BrxFieldData fieldData = mFieldArray[fieldDefinitionData.DataIndex];
          bool updateField = true;

          if (fieldCalculationData != null && fieldCalculationData.isChildMainToParentNetSyncronized())
          {
            result = resolveCalculatedFieldOverrideConflict(fieldDefinitionData, context);

            // do not continue updating field
            if (result != ResultStatus.kOk)
            {
              context.IgnoreData = true;
              updateField = false;
            }
          }

          // The field is recorded as user-modified only when conflict resolution succeeded.
          // addSorted keeps mModifiedFields ordered for the binary lookups made by find.
          if (updateField)
            mModifiedFields.addSorted((int)fieldDefinitionData.DataField);

          // ValueNotSet is cleared even when resolution failed, because the user did enter a
          // value.
          if (fieldData != null)
            fieldData.ValueNotSet = false;
        }
        else if (context.Type == PropertiesContextType.kEventMenuItemRemoveOverride)
        {
          result = removeFieldOverride(fieldDefinitionData, propertyModified, context);
        }
        else if (context.Type == PropertiesContextType.kPropertyModifiedSetDataToDialog)
        {
          result = updateFieldPropertyValue(propertyModified, context);
        }
      }

      return result;
    }

    public virtual ResultStatus highlight(object obj)
    {
      return ResultStatus.kNotImplementedYet;
    }

    public virtual void registerData(BrxRegisterContextData registerContextData)
    {

    }

    /// <summary>
    /// Create all fields for the specified context
    /// </summary>
    /// <param name="context">Current context</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus createFields(int context)
    {
      int i = 0;

      BrxFieldData fieldData;
      BrxFieldDefinitionData fieldDefinitionData;
      BrxIntArray intArray;
      int intArraySize;
      BrxFieldsManager fieldManager;

      var dataType = getDataType();
      var qcd = Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().getQuantityConfigurationData(dataType);
      if ( qcd == null )
        return ResultStatus.kNotFound;

      // context is cast to BuildingBookStandard to select the configured field list. Each created
      // field is appended, so calling this twice duplicates the fields.
      intArray = qcd.getFieldArray((BuildingBookStandard)context);
      fieldManager = BrxFieldsManager.instance();

      if (fieldManager == null)
        return ResultStatus.kInvalidInput;

      if (intArray == null)
        return ResultStatus.kInvalidInput;

      intArraySize = intArray.Count;
      for (; i < intArraySize; i++)
      {
        Fields fieldTag = (Fields)intArray[i];
        fieldDefinitionData = fieldManager.getFieldDefinition(fieldTag);
        if (fieldDefinitionData != null)
        {
          fieldData = fieldDefinitionData.createFieldData();
          if(fieldData != null)
          {
            // DataIndex is already set!!!
            fieldData.FieldDefinitionData = fieldDefinitionData;
            // Field order follows the configuration array. DataIndex from the definition is
            // assumed to match this position.
            mFieldArray.Add(fieldData);
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Return data type
    /// </summary>
    /// <returns>DataType</returns>
    public virtual DataType getDataType()
    {
      return DataType.kInvalid;
    }

    /// <summary>
    /// Process the requested operation
    /// </summary>
    /// <param name="processType">Requested operation</param>
    /// <param name="context">Requested operation arguments</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      if (processType == ProcessType.kUiReadOnly)
      {
        if (context == null)
          return ResultStatus.kInvalidInput;

        BrxPropertiesContext dataPropertiesContext = context.PropertiesContext;

        if (dataPropertiesContext == null)
          return ResultStatus.kInvalidInput;

        // With SkipCalculation set, only non-ignored CalculationField entries are editable. The
        // result convention here is IntValue 0 for editable and 1 for read-only.
        if (dataPropertiesContext.SkipCalculation)
        {
          BrxFieldDefinitionData fieldDefinitionDataTemp = context.FieldDefinitionData;
          if(fieldDefinitionDataTemp != null && fieldDefinitionDataTemp.FieldCalculationData != null && !dataPropertiesContext.IgnoreData)
              context.IntValue = 0;
            else
              context.IntValue = 1;
        }
        else
        {
          BrxFieldDefinitionData fieldDefinitionData = context.FieldDefinitionData;
          BrxFieldDefinitionData groupedFieldDefinitionData = null;

          if (fieldDefinitionData == null)
            return ResultStatus.kInvalidInput;

          if (!dataPropertiesContext.IgnoreData && !context.PropertiesContext.SkipCalculation)
          {
            context.IntValue = 0;

            // Read-only fields are never editable unless UiProcessReadOnly is set. When adding,
            // they become editable only once overridden. Otherwise they stay read-only while the
            // grid value is neither UI- nor CAD-modified.
            if (fieldDefinitionData.UiReadOnly)
            {
              // If UiReadOnly is set, then fields can be only overriden but ...
              if (!fieldDefinitionData.UiProcessReadOnly)
              {
                context.IntValue = 1;
              }
              else
              {
                int pos = 0;
                if (context.PropertiesContext.Add /* dialog always add new values */)
                {
                  if (mModifiedFields.find((int)fieldDefinitionData.DataField, 0, ref pos))
                    context.IntValue = 0;
                  else
                    context.IntValue = 1;
                }
                else
                {
                  BrxPropertyBase propertyField = fieldDefinitionData.getProperty(context.PropertiesContext);

                  if (propertyField == null)
                    return ResultStatus.kInvalidInput;

                  BrxPropertyValue propertyValue = propertyField.Value;

                  if (propertyValue != null)
                  {
                    if (!propertyValue[PropertyStatus.kModified] && !propertyValue[PropertyStatus.kModified])
                      context.IntValue = 1;
                  }
                }
              }
            }
            else if (context.FoundData)
            {
              // Value is always enabled in search dialog
              if ((int)fieldDefinitionData.DataField == (int)GeneralFields.kTypeName)
                context.IntValue = 1;
            }

          }
          else
          {
            // This property is not embedded
            context.IntValue = 1;

            // Try to get grouped field data
            BrxFieldDefinitionGroupData fieldGroupData = fieldDefinitionData.UiGroupData;
            if (fieldGroupData != null)
              groupedFieldDefinitionData = fieldGroupData.IgnoreFieldDefinitionData;

            // The property is grouped one with Ignore property
            if (groupedFieldDefinitionData != null && fieldDefinitionData.DataField == groupedFieldDefinitionData.DataField)
              context.IntValue = 0;
          }

          int genericOverride = -1;

          getGeneralFieldValueExt((int)Fields.kBbiHaveOverride, ref genericOverride);

          // A record whose Overriden field holds the TypeId code is editable only in fields
          // already overridden. Fields that are not yet overridden stay read-only.
          if (genericOverride == (int)YesNo.kNo)
          {
            int modifiedFieldsPos = 0;
            if (mModifiedFields.find((int)fieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
              context.IntValue = 0;
            else
              context.IntValue = 1;
          }

          // InstanceId in Overriden makes every field editable unless the data is ignored. This
          // applies after the rules above.
          if((genericOverride == (int)YesNo.kYes) && !dataPropertiesContext.IgnoreData)
            context.IntValue = 0;
        }
      }
      else if (processType == ProcessType.kUiPropertyResettable)
      {
        int contextOverride = -1;

        getGeneralFieldValueExt((int)Fields.kBbiHaveOverride, ref contextOverride);

        // For InstanceId-level overrides no field offers a reset. Otherwise the definition
        // decides. context must be non-null here because it is not checked in this branch.
        if (contextOverride == (int)YesNo.kYes)
        {
          context.IntValue = 0;
        }
        else
        {
          int intValueTemp = context.FieldDefinitionData.isUiOverridable(this, context.PropertiesContext) ? 1 : 0;

          context.IntValue = intValueTemp;
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Update the current data with additional information that we might need to store
    /// </summary>
    /// <param name="oldData">Old data</param>
    /// <param name="context">Addition context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      if (oldData == null)
        return ResultStatus.kInvalidInput;

      if (context == null)
        return ResultStatus.kInvalidInput;

      // The id is needed only as the key for backed-up values. Those values are recorded only for
      // integer ids.
      object curId = getDataId((int)NewDataAdditionalContext.kUpdateDataChange);
      if (curId == null)
        return ResultStatus.kInvalidInput;
        
      BrxIntInfoSortedArray additionalPropertyInfo = context.ExtraData as BrxIntInfoSortedArray;
      if (additionalPropertyInfo == null)
        return ResultStatus.kInvalidInput;

      for (int i = 0, iSize = oldData.mFieldArray.Count; i < iSize; i++)
      {
        BrxFieldData fieldData = oldData.mFieldArray[i];

        if (fieldData == null)
          continue;

        BrxFieldDefinitionData fieldDefinitionData = fieldData.FieldDefinitionData;

        if (fieldDefinitionData == null)
          continue;

        // Child arrays are updated recursively and skip the override handling below. mFieldArray
        // must match oldData's layout index by index.
        if (fieldDefinitionData.GetType() == typeof(BrxFieldDefinitionQuantityDataArray))
        {
          BrxFieldQuantityDataArray quantityDataArray = mFieldArray[i] as BrxFieldQuantityDataArray;
          BrxFieldQuantityDataArray oldCuantityDataArray = fieldData as BrxFieldQuantityDataArray;

          // update children id's
          if (quantityDataArray != null && oldCuantityDataArray != null)
            quantityDataArray.Value.update(oldCuantityDataArray.Value, context);

          continue;
        }

        int posOld = -1;

        // Only fields that the old record had overridden are carried over. Other fields keep this
        // record's freshly computed values.
        if (oldData.mModifiedFields.find((int)fieldDefinitionData.DataField, 0, ref posOld))
        {
          // Target quantity data
          BrxFieldData fieldTargetData = mFieldArray[i];

          if (fieldTargetData == null)
            continue;

          BrxFieldDefinitionData fieldTargetDefinition = fieldTargetData.FieldDefinitionData;
          if (fieldTargetDefinition == null)
            continue;

          if (fieldDefinitionData.DataField != fieldTargetDefinition.DataField)
          {
            BrxUtil.dbgMessage("BrxQuantityData::update() - field definitions not match!");
            continue;
          }

          // Save modified property value so when we get back new id we can update that property
          if (fieldTargetDefinition.UiCanBeOverriden)
          {
            // Backup double, integer and element id properties
            if (curId.GetType() == typeof(int))
            {
              BrxFieldDataDouble nonFormatDataTemp = fieldTargetData as BrxFieldDataDouble;
              if (nonFormatDataTemp != null)
                additionalPropertyInfo.insertSorted_IntInfoSortedArray((int)curId, (int)fieldTargetDefinition.DataField, nonFormatDataTemp.Value);

              // Backup formated double properties
              // BrxFieldDataDoubleArray
              BrxFieldDataDoubleArray fieldDataDoubleArray = fieldTargetData as BrxFieldDataDoubleArray;
              if (fieldDataDoubleArray != null && fieldDataDoubleArray.Value != null && fieldDataDoubleArray.FieldDefinitionData != null)
                additionalPropertyInfo.insertSorted_IntInfoSortedArray((int)curId, (int)fieldTargetDefinition.DataField, fieldDataDoubleArray.Value.formatText(fieldDataDoubleArray.FieldDefinitionData.UiUnits));

              BrxFieldDataInteger fieldDataIntegerTemp = fieldTargetData as BrxFieldDataInteger;
              if (fieldDataIntegerTemp != null)
                additionalPropertyInfo.insertSorted_IntInfoSortedArray((int)curId, (int)fieldTargetDefinition.DataField, fieldDataIntegerTemp.Value);

              if (fieldTargetData.FieldDefinitionData != null)
              {
                BrxFieldCalculationData fieldCalculationData = fieldTargetData.FieldDefinitionData.FieldCalculationData;
                if (fieldCalculationData != null)
                {
                  // For calculated fields, the main child's value is backed up too. Both the
                  // double and the int getters are tried, so whichever type matches is stored.
                  BrxQuantityIntIdData mainChildData = getMainChildData(null) as BrxQuantityIntIdData;
                  BrxFieldDefinitionData childFieldData = fieldCalculationData.ChildFieldDefinitionData;

                  if (mainChildData != null && childFieldData != null)
                  {
                    double dataChildOverride = 0.0;
                    if (mainChildData.getFieldValue(childFieldData.DataIndex, ref dataChildOverride) == ResultStatus.kOk)
                      additionalPropertyInfo.insertSorted_IntInfoSortedArray(mainChildData.Id, (int)childFieldData.DataField, dataChildOverride);

                    int dataChildOverrideInt = 0;
                    if (mainChildData.getFieldValue(childFieldData.DataIndex, ref dataChildOverrideInt) == ResultStatus.kOk)
                      additionalPropertyInfo.insertSorted_IntInfoSortedArray(mainChildData.Id, (int)childFieldData.DataField, dataChildOverrideInt);
                  }
                }
              }
            }

            fieldTargetDefinition.copyFieldData(fieldTargetData, fieldData, -1);
          }
          else
          {
            // We read back formated value, so we need to update quantities
            fieldTargetDefinition.copyFieldData(fieldTargetData, fieldData, -1);
          }
        }
      }

      // We need to make sure that old data modified data gets copied as well

      if (oldData.mModifiedFields.Count > 0)
        mModifiedFields.copyFrom(oldData.mModifiedFields);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Set additional data to dialog
    /// </summary>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
    {
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Get additional data from dialog
    /// </summary>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getAdditionalDataFromDialog(BrxPropertiesContext context)
    {
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="arr">Returns quantity data array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref BrxQuantityDataArray arr)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldQuantityDataArray fieldData = mFieldArray[nIndex] as BrxFieldQuantityDataArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        arr = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="elemId">Returns Revit element id</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref ElementId elemId)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataElementId fieldData = mFieldArray[nIndex] as BrxFieldDataElementId;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        elemId = fieldData.Value.ElementId;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="sValue">Returns string value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref string sValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataString fieldData = mFieldArray[nIndex] as BrxFieldDataString;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        sValue = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="doubleArray">Returns double array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref BrxDoubleArray doubleArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDoubleArray fieldData = mFieldArray[nIndex] as BrxFieldDataDoubleArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        doubleArray = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="intArray">Returns int array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref BrxIntArray intArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataIntegerArray fieldData = mFieldArray[nIndex] as BrxFieldDataIntegerArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        intArray = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="nValue">Returns integer value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref int nValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataInteger fieldData = mFieldArray[nIndex] as BrxFieldDataInteger;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        nValue = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="dValue">Returns double value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref double dValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDouble fieldData = mFieldArray[nIndex] as BrxFieldDataDouble;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        dValue = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="bValue">Returns boolean value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValue(int nIndex, ref bool bValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataBoolean fieldData = mFieldArray[nIndex] as BrxFieldDataBoolean;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        bValue = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="elemIdArray">Returns element id array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref BrxElementIdArray elemIdArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataElementIdArray fieldData = mFieldArray[nIndex] as BrxFieldDataElementIdArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        elemIdArray = fieldData.Value;

        // This overload reports not-set but never kOverriden.
        return (fieldData.ValueNotSet) ? ResultStatus.kNotSet : ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="arr">Returns quantity data array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldQuantityDataArray fieldData = mFieldArray[nIndex] as BrxFieldQuantityDataArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        // The quantity array variant never reports not-set or overridden.
        arr = fieldData.Value;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="elemId">Returns Revit element id</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref ElementId elemId)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataElementId fieldData = mFieldArray[nIndex] as BrxFieldDataElementId;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        elemId = fieldData.Value.ElementId;

        return (fieldData.ValueNotSet) ? ResultStatus.kNotSet : ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="sValue">Returns string value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref string sValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataString fieldData = mFieldArray[nIndex] as BrxFieldDataString;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        // The out value is set before the status is chosen, so callers get the value even for
        // kValueNotSet. Not-set takes precedence over overridden.
        sValue = fieldData.Value;

        if (fieldData.ValueNotSet)
          return ResultStatus.kNotSet;

        int modifiedFieldsPos = 0;
        if (fieldData.FieldDefinitionData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
          return ResultStatus.kValueOverridden;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="doubleArray">Returns double array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref BrxDoubleArray doubleArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDoubleArray fieldData = mFieldArray[nIndex] as BrxFieldDataDoubleArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        doubleArray = fieldData.Value;

        return (fieldData.ValueNotSet) ? ResultStatus.kNotSet : ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="intArray">Returns int array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataIntegerArray fieldData = mFieldArray[nIndex] as BrxFieldDataIntegerArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        intArray = fieldData.Value;

        return (fieldData.ValueNotSet) ? ResultStatus.kNotSet : ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="nValue">Returns integer value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref int nValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataInteger fieldData = mFieldArray[nIndex] as BrxFieldDataInteger;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        nValue = fieldData.Value;

        if (fieldData.ValueNotSet)
          return ResultStatus.kNotSet;

        int modifiedFieldsPos = 0;
        if (fieldData.FieldDefinitionData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
          return ResultStatus.kValueOverridden;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="dValue">Returns double value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref double dValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDouble fieldData = mFieldArray[nIndex] as BrxFieldDataDouble;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        dValue = fieldData.Value;

        if (fieldData.ValueNotSet)
          return ResultStatus.kNotSet;

        int modifiedFieldsPos = 0;
        if (fieldData.FieldDefinitionData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
          return ResultStatus.kValueOverridden;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field value - can return overriden and not set info codes
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="bValue">Returns bool value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getFieldValueExt(int nIndex, ref bool bValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataBoolean fieldData = mFieldArray[nIndex] as BrxFieldDataBoolean;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        bValue = fieldData.Value;

        if (fieldData.ValueNotSet)
          return ResultStatus.kNotSet;

        int modifiedFieldsPos = 0;
        if (fieldData.FieldDefinitionData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
          return ResultStatus.kValueOverridden;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="elemId">Revit element id</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, ElementId elemId)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataElementId fieldData = mFieldArray[nIndex] as BrxFieldDataElementId;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value.setElement(elemId);
        // Every setter clears ValueNotSet, but none of them touches mModifiedFields. Overrides are
        // tracked separately from writes.
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="sValue">String value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, string sValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataString fieldData = mFieldArray[nIndex] as BrxFieldDataString;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = sValue;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="doubleArray">Double array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, BrxDoubleArray doubleArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDoubleArray fieldData = mFieldArray[nIndex] as BrxFieldDataDoubleArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = doubleArray;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="intArray">Integer array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, BrxIntArray intArray)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataIntegerArray fieldData = mFieldArray[nIndex] as BrxFieldDataIntegerArray;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = intArray;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="nValue">Integer value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, int nValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataInteger fieldData = mFieldArray[nIndex] as BrxFieldDataInteger;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = nValue;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="dValue">Double value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, double dValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataDouble fieldData = mFieldArray[nIndex] as BrxFieldDataDouble;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = dValue;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Set field value
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <param name="bValue">Boolean value</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldValue(int nIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bValue)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldDataBoolean fieldData = mFieldArray[nIndex] as BrxFieldDataBoolean;
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        fieldData.Value = bValue;
        fieldData.ValueNotSet = false;  // Set inproper value - Value is set now

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Reset field value not set flag
    /// </summary>
    /// <param name="nIndex">Index in the array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus reset_ValueNotSet_FieldFlag(int nIndex)
    {
      if (nIndex >= 0 && nIndex < mFieldArray.Count)
      {
        BrxFieldData fieldData = mFieldArray[nIndex];
        if (fieldData == null)
          return ResultStatus.kInvalidInput;

        // The value is not cleared. The flag alone makes the Ext getters return kValueNotSet.
        fieldData.ValueNotSet = true;

        return ResultStatus.kOk;
      }
      else
        return ResultStatus.kInvalidData;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="arr">Returns quantity data array</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref BrxQuantityDataArray arr)
    {
      var res = getGeneralFieldValueExt(nIndex, ref arr);
      // kValueNotSet is reported as kOK, so callers of the non-Ext getters cannot tell an unset
      // field from a set one.
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="elemId">Returns Revit element id</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref ElementId elemId)
    {
      var res = getGeneralFieldValueExt(nIndex, ref elemId);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="sValue">Returns string value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref string sValue)
    {
      var res = getGeneralFieldValueExt(nIndex, ref sValue);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="doubleArray">Returns double array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref BrxDoubleArray doubleArray)
    {
      var res = getGeneralFieldValueExt(nIndex, ref doubleArray);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="intArray">Returns integer array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref BrxIntArray intArray)
    {
      var res = getGeneralFieldValueExt(nIndex, ref intArray);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="nValue">Returns integer value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref int nValue)
    {
      var res = getGeneralFieldValueExt(nIndex, ref nValue);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="dValue">Returns double value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref double dValue)
    {
      var res = getGeneralFieldValueExt(nIndex, ref dValue);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="bValue">Returns boolean value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValue(int nIndex, ref bool bValue)
    {
      var res = getGeneralFieldValueExt(nIndex, ref bValue);
      return ((res == ResultStatus.kNotSet) ? ResultStatus.kOk : res);
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="arr">Returns quantity data array</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="elemId">Returns Revit element id</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref ElementId elemId)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="sValue">Returns string value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="doubleArray">Returns double array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxDoubleArray doubleArray)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="intArray">Returns integer array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxIntArray intArray)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="nValue">Returns integer value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref int nValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="dValue">Returns double</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Return field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="bValue">Returns boolean value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="elemId">Revit element id</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, ElementId elemId)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="sValue">String value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, string sValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="doubleArray">Double array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, BrxDoubleArray doubleArray)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="intArray">Integer array value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, BrxIntArray intArray)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="nValue">Integer value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, int nValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="dValue">Double value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, double dValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Set field generic value based on index. 
    /// Needed e.g. in the student version to access an array even if we have a student id
    /// </summary>
    /// <param name="nIndex">Field index</param>
    /// <param name="bValue">Boolean value</param>
    /// <returns>ResultStatus</returns>
    public virtual ResultStatus setGeneralFieldValue(int nIndex, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bValue)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Update read only status
    /// </summary>
    /// <param name="propertyModified">Property modified</param>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus updateReadOnlyStatus(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      BrxProcessContextData consultContext;
      BrxPropertyBase property;
      int i, j;
      BrxPropertyArrayArray dataInfoArray;
      ResultStatus result = ResultStatus.kOk;

      if (propertyModified == null)
        return ResultStatus.kInvalidInput;

      if (propertyModified.Parent == null)
        return ResultStatus.kInvalidInput;

      BrxFieldDefinitionData fieldDefinitionData;
      BrxPropertyArray propertyArray;
      BrxUiPropertyGridView uiPropertyGridView;

      BrxPropertyValue propertyValue = propertyModified.Value;

      BrxFieldsManager fieldManager = BrxFieldsManager.instance();

      // This is allocated before the argument checks and not disposed on the early returns.
      consultContext = new BrxProcessContextData();

      if (propertyValue == null)
        return ResultStatus.kInvalidInput;

      if (propertyValue.ValueCurrent == null)
        return ResultStatus.kInvalidInput;

      if (context == null)
        return ResultStatus.kInvalidInput;

      if (fieldManager == null)
        return ResultStatus.kInvalidInput;

      dataInfoArray = context.Properties;

      if (dataInfoArray == null)
        return ResultStatus.kInvalidInput;

      uiPropertyGridView = dataInfoArray.DataGridView as BrxUiPropertyGridView;
      if (uiPropertyGridView == null)
        return ResultStatus.kInvalidInput;

      consultContext.PropertiesContext = context;

      for (i = 0; i < dataInfoArray.size(); i++)
      {
        propertyArray = dataInfoArray.getAt(i, 0) as BrxPropertyArray;
        if (propertyArray != null)
        {
          for (j = 0; j < propertyArray.size(); j++)
          {
            property = propertyArray.getAt(j, 0) as BrxPropertyBase;
            if (property != null)
            {
              // When command is executing we need to recalculate all fields
              // however command does not have connection to a field so
              // we have to apply this --- ignore skip calculation property
              if (context.SkipCalculation == false)
              {
                // Nothing to do with the same property
                if (propertyModified.DataField == property.DataField)
                  continue;
              }

              fieldDefinitionData = fieldManager.getFieldDefinition(property.DataField);
              if (fieldDefinitionData == null || !fieldDefinitionData.UiProcessReadOnly)
                continue;

              consultContext.FieldDefinitionData = fieldDefinitionData;

              result = process(ProcessType.kUiReadOnly, consultContext);
              if (result == ResultStatus.kOk)
              {
                // The read-only mark follows the modifiable query. The overridden mark is set only
                // when the edited boolean value is false and the field is resettable. ValueCurrent
                // must be a bool or the cast throws.
                uiPropertyGridView.setStatus(property, PropertyStatus.kUiReadOnly, (consultContext.IntValue == 1));
                result = process(ProcessType.kUiPropertyResettable, consultContext);

                uiPropertyGridView.setStatus(property, PropertyStatus.kForceValueModified, (((bool)propertyValue.ValueCurrent) == false && consultContext.IntValue == 1));
              }
            }
          }
        }
      }

      return result;
    }
    #endregion

    #region Static C Methods
    /// <summary>
    /// Return row count for data array
    /// </summary>
    /// <param name="dataArray">Data array</param>
    /// <param name="context">Properties context</param>
    /// <param name="bUseLevel">Count only data on the given level</param>
    /// <param name="sLevelName">Level name</param>
    /// <param name="bGetDataFromDialog">Read data from dialog first</param>
    /// <param name="nCountValid">Returns valid element count</param>
    /// <param name="nCountInvalid">Returns invalid element count</param>
    /// <param name="nCountOverriden">Returns overriden element count</param>
    /// <returns>ResultStatus</returns>
    public static ResultStatus getDataArrayElementCount(BrxArray dataArray, BrxPropertiesContext context, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bUseLevel, string sLevelName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bGetDataFromDialog, ref int nCountValid, ref int nCountInvalid, ref int nCountOverriden)
    {
      BrxPropertyArrayArray dataInfoArray = null;
      BrxQuantityData quantityData;
      int i;
      object id;
      ResultStatus result;
      int retRow = -1;
      bool hide = false;
      bool validData = true;
      string levelName = null;

      if (dataArray == null)
        return ResultStatus.kInvalidInput;

      if (context != null)
        dataInfoArray = context.Properties;

      if (dataInfoArray != null)
      {
        if (bGetDataFromDialog)
          retRow = dataInfoArray.CurrentRow;

        // This result is discarded. The call is made only for any effect the editor has when the
        // backup array is requested.
        if (dataInfoArray.DataPropertyEditor != null)
          dataInfoArray.DataPropertyEditor.getPropertyValueBackupArray();
      }

      for (i = 0; i < dataArray.size(); i++)
      {
        quantityData = dataArray.getAt(i) as BrxQuantityData;
        if (quantityData != null)
        {
          if (bUseLevel)
          {
            // levelName is reused across iterations. If a record's getter leaves it unchanged, the
            // previous record's level is compared instead. String.Compare treats two nulls as
            // equal, so a null sLevelName matches records whose level stays null.
            quantityData.getGeneralFieldValueExt((int)GeneralFields.kLevel, ref levelName);
            if (String.Compare(levelName, sLevelName) != 0)
              continue;
          }

          // Set data to dialog from one at a time
          if (dataInfoArray != null && bGetDataFromDialog)
          {
            // Each record is made the current row before its values are read back from the dialog,
            // because getDataFromDialog reads from the current row. The original row, saved in
            // retRow, is restored after the loop.
            dataInfoArray.setCurrentRowById(quantityData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange));
            quantityData.getDataFromDialog(context);
          }

          // Get hidden status
          if (validData)
          {
            // The hidden check runs only while validData is still true. Once one record returns a
            // status other than kOK, kOverriden or kValueNotSet, validData stays false for the
            // rest of the loop, and later records are counted even if they are hidden.
            result = quantityData.getGeneralFieldValueExt((int)GeneralFields.kIgnore, ref hide);
            switch (result)
            {
              case ResultStatus.kOk:
              case ResultStatus.kValueOverridden:
              case ResultStatus.kNotSet:
                // A hidden record is skipped entirely, so it adds to none of the three counters.
                // kValueNotSet is treated like kOK here because hide keeps whatever it held before
                // the call.
                if (hide)
                  continue;
                break;

              default:
                validData = false;
                break;
            }
          }

          // Retrieve normal values
          id = quantityData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange);
          if (id != null)
          {
            if (id.GetType() == typeof(int))
            {
              // An integer id at or above 3000000 is counted as invalid and anything below as
              // valid. The boundary value itself, 3000000, falls on the invalid side, so 2999999
              // counts as valid and 3000000 as invalid.
              if ((int)id >= 3000000)
                nCountInvalid++;
              else
                nCountValid++;
            }
            else
            {
              BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getDataArrayElementCount, data id is not integer type!");
            }

            // Override counting is independent of the valid and invalid split. Any record with a
            // non-null id is checked, including one whose id is not an int.
            if (quantityData.isOverriden(true))
              nCountOverriden++;
          }
        }
      }

      // This restores the row that was current before counting began. If bGetDataFromDialog was
      // false, retRow stays -1 and this call is not made.
      if (dataInfoArray != null && bGetDataFromDialog)
        dataInfoArray.setCurrentRowByIndex(retRow);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Get overriden fields
    /// </summary>
    /// <param name="overridenFields">Returns list of overriden fields</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getOverridenFieldsAsString(ref string overridenFields)
    {
      int pos = 0;
      BrxMap map = null;
      BrxFieldData fieldData;
      int i;
      int size;

      ResultStatus result;

      int genericOverride = -1;

      string overridenFieldValue;

      IComparable uiOrderOfTheField = null;

      object uiNodeValue = null;

      if (mModifiedFields == null)
        return ResultStatus.kInvalidInput;

      result = getGeneralFieldValueExt((int)Fields.kBbiHaveOverride, ref genericOverride);

      // InstanceId-level overrides report an empty list, matching isOverriden returning false.
      if(result == ResultStatus.kOk || result == ResultStatus.kValueOverridden)
        if (genericOverride == (int)YesNo.kYes)
        {
          overridenFields = "";
          return result;
        }

      overridenFields = string.Empty;

      overridenFieldValue = string.Empty;

      uiOrderOfTheField = null;
      uiNodeValue = null;

      // Names are keyed by DataIndex so that the joined string follows field order. The result
      // looks like "A, B".
      using (map = new BrxMap())
      {
        // Build map holding all overriden fields
        for (i = 0, size = mFieldArray.Count; i < size; i++)
        {
          fieldData = mFieldArray[i];
          // FieldDefinitionData is dereferenced without a null check, so every field here must
          // have a definition.
          if (fieldData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref pos))
            if (fieldData.FieldDefinitionData.UiCanBeOverriden)
            {
              overridenFieldValue = fieldData.FieldDefinitionData.Name.StringValue;
              map.add(fieldData.FieldDefinitionData.DataIndex, overridenFieldValue);
            }
        }

        // Build string of sorted values
        for (i = 0, size = map.size(); i < size; i++)
        {
          map.getAt(i, ref uiOrderOfTheField, ref uiNodeValue);
          string strTemp = uiNodeValue as string;
          if (strTemp != null)
          {
            if (string.IsNullOrEmpty(overridenFields))
              overridenFields = strTemp;
            else
              overridenFields += ", " + strTemp;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Get overriden fields
    /// </summary>
    /// <param name="overrideList">Returns overriden list of fields codes</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getOverridenFieldsAsInt(List<int> overrideList)
    {
      BrxFieldData fieldData;
      int i;
      int size;
      ResultStatus result;
      int pos = 0;

      // Do not read overriden fields for quantity data
      int genericOverride = -1;

      result = getGeneralFieldValueExt((int)Fields.kBbiHaveOverride, ref genericOverride);

      if (result == ResultStatus.kOk || result == ResultStatus.kValueOverridden)
        if (genericOverride == (int)YesNo.kYes)
        {
          overrideList.Clear();
          return result;
        }

      // Build map holding all overriden fields
      for (i = 0, size = mFieldArray.Count; i < size; i++)
      {
        fieldData = mFieldArray[i];
        if (fieldData != null && mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref pos))
          if (fieldData.FieldDefinitionData.UiCanBeOverriden)
            overrideList.Add(fieldData.FieldDefinitionData.DataIndex);
      }

      // Indexes are returned in ascending order and appended to whatever the list already holds.
      overrideList.Sort();

      return result;
    }

    /// <summary>
    /// Check if any property of this data is overriden, optionally with children
    /// </summary>
    /// <param name="bIncludeChildren">Include children data</param>
    /// <returns>True or false</returns>
    public bool isOverriden([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool bIncludeChildren)
    {
      int modifiedFieldsPos = 0;

      // Do not read overriden fields for quantity data
      int contextOverride = -1;

      getGeneralFieldValueExt((int)Fields.kBbiHaveOverride, ref contextOverride);

      // InstanceId-level overrides never count as overridden fields.
      if (contextOverride == (int)YesNo.kYes)
        return false;

      // Any of our properties are overriden
      if (mModifiedFields.Count > 0)
      {
        // A modified field counts only if its definition allows overriding.
        for (int i = 0, iSize = mFieldArray.Count; i < iSize; i++)
        {
          BrxFieldData fieldData = mFieldArray[i];

          if (fieldData != null && fieldData.FieldDefinitionData != null && fieldData.FieldDefinitionData.UiCanBeOverriden)
            if (mModifiedFields.find((int)fieldData.FieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
              return true;
        }
      }

      // Any of children properties are overriden?
      if (bIncludeChildren)
      {
        BrxQuantityDataArray childDataArray = null;

        // Need to get data array from data itself as UI links to
        // data quantities!
        BrxFieldDefinitionGroupData fieldDefinitionGroupData = mFieldDefinitionGroupData;
        // The child array comes from this record's field when the group defines one. Otherwise it
        // comes from the generic accessor.
        if (fieldDefinitionGroupData != null && fieldDefinitionGroupData.ChildDataArrayFieldDefinitionData != null)
          getChildDataArray(ref childDataArray);
        else
          getGeneralFieldValueExt((int)GeneralFields.kSubDataArray, ref childDataArray);

        if (childDataArray != null)
        {
          for (int i = 0, iSize = childDataArray.size(); i < iSize; i++)
          {
            BrxQuantityData quantityData = childDataArray.getAt(i) as BrxQuantityData;
            if (quantityData != null)
              if (quantityData.isOverriden(bIncludeChildren))
                return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Get child data array
    /// </summary>
    /// <param name="childDataArray">Returns child data array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus getChildDataArray(ref BrxQuantityDataArray childDataArray)
    {
      // A non-null argument is returned unchanged, so callers pass null to fetch the array. The
      // debug texts name getMainChildData.
      if (childDataArray != null)
        return ResultStatus.kOk;

      BrxFieldDefinitionData childDataFieldDefinitionData;

      BrxFieldDefinitionGroupData fieldDefinitionGroupData = mFieldDefinitionGroupData;
      if (fieldDefinitionGroupData == null)
      {
        BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getMainChildData, mFieldDefinitionGroupData not set!");
        return ResultStatus.kInvalidInput;
      }

      childDataFieldDefinitionData = fieldDefinitionGroupData.ChildDataArrayFieldDefinitionData;

      if (childDataFieldDefinitionData == null)
      {
        BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getMainChildData, ChildDataArrayFieldDefinitionData not set!");
        return ResultStatus.kInvalidInput;
      }

      getFieldValue(childDataFieldDefinitionData.DataIndex, ref childDataArray);

      return (childDataArray != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
    }

    /// <summary>
    /// Get main child data
    /// </summary>
    /// <param name="quantityDataArray">Child data array</param>
    /// <returns>BrxQuantityData</returns>
    public BrxQuantityData getMainChildData(BrxQuantityDataArray quantityDataArray)
    {
      int id = -1;

      if (quantityDataArray == null)
      {
        getChildDataArray(ref quantityDataArray);
        if (quantityDataArray == null)
          return null;
      }

      int size, i = 0;
      size = quantityDataArray.size();
      if (size == 0)
        return null;

      BrxQuantityData quantityData = quantityDataArray.getAt(0) as BrxQuantityData;

      if (quantityData == null)
        return null;

      BrxFieldDefinitionGroupData fieldDefinitionGroupData = quantityData.mFieldDefinitionGroupData;
      if (fieldDefinitionGroupData == null)
      {
        BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getMainChildData, child data mFieldDefinitionGroupData not set!");
        return null;
      }

      BrxFieldDefinitionData childDataTypeFieldDefinitionData = fieldDefinitionGroupData.ChildDataTypeFieldDefinitionData;
      if (childDataTypeFieldDefinitionData == null)
      {
        BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getMainChildData, child data ChildDataTypeFieldDefinitionData not set!");
        return null;
      }

      // The main child is the first child whose type field equals MainDataIdValue. A non-integer
      // MainDataIdValue or no match returns null.
      if (childDataTypeFieldDefinitionData.MainDataIdValue == null)
      {
        BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::getMainChildData, child data MainDataIdValue not set!");
        return null;
      }

      // We currently support 2 children types (main and detail)
      if (childDataTypeFieldDefinitionData.MainDataIdValue.GetType() == typeof(int))
      {
        int dataType = (int)childDataTypeFieldDefinitionData.MainDataIdValue;

        // We need to sort out main child type
        for (; i < size; i++)
        {
          quantityData = quantityDataArray.getAt(i) as BrxQuantityData;
          if (quantityData != null)
          {
            // id keeps the previous child's value if this getter fails.
            quantityData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref id);
            if (id == dataType)
              return quantityData;
          }
        }

        return null; // No main detail child even if there are more children defined
      }
      else
      {
        return null; // No main detail child even if there are more children defined
      }
    }

    /// <summary>
    /// Calculate child data array costs
    /// </summary>
    /// <param name="childDataArray">Child data array</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus calculateAllFieldValues(BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
    {
      int i = 0;

      BrxFieldCalculationData fieldCalculationData;
      BrxFieldDefinitionData fieldDefinitionData;
      BrxFieldData fieldData;

      if (childDataArray == null)
      {
        getChildDataArray(ref childDataArray);
        if (childDataArray == null)
          return ResultStatus.kInvalidInput;
      }

      for (int iSize = mFieldArray.Count; i < iSize; i++)
      {
        fieldData = mFieldArray[i];
        if (fieldData == null)
          continue;

        fieldDefinitionData = fieldData.FieldDefinitionData;
        if (fieldDefinitionData == null)
          continue;

        fieldCalculationData = fieldDefinitionData.FieldCalculationData;
        if (fieldCalculationData == null)
          continue;

        fieldCalculationData.calculate(this, childDataArray, context);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Update all total quantity property values
    /// </summary>
    /// <param name="backupQuantityData">Backup quantity data</param>
    /// <param name="childDataArray">Child data array</param>
    /// <param name="context">Properties context</param>
    public ResultStatus updateAllFieldPropertyValues(BrxQuantityData backupQuantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
    {
      ResultStatus result = ResultStatus.kOk;

      using (BrxPropertiesContext propertiesContext = new BrxPropertiesContext())
      {
        // The check sits inside the using block so that the temporary context is disposed on every
        // early return.
        if (context == null)
          return ResultStatus.kInvalidInput;

        BrxPropertyArrayArray properties = context.Properties;
        if (properties == null)
          return ResultStatus.kInvalidInput;

        BrxUiPropertyGridView uiPropertyGridView = properties.DataGridView as BrxUiPropertyGridView;
        if (uiPropertyGridView == null)
          return ResultStatus.kInvalidInput;

        propertiesContext.Type = PropertiesContextType.kRedisplayGridData;

        if (childDataArray == null)
        {
          result = getChildDataArray(ref childDataArray);
          if (childDataArray == null)
            return ResultStatus.kInvalidInput;
        }

        BrxPropertyBase fieldProperty;
        double percentageValue = 0.0;
        int i, iSize;
        BrxFieldCalculationData calculationData;
        BrxFieldDefinitionData fieldDef;
        BrxFieldData parentFieldData;

        BrxIntInfoSortedArray additionalPropertyInfo = null;

        int modifiedFieldsPos = -1;

        // if, after refresh, the user did not override any property then we have to call calculateAllFieldValues to reset
        // all overriden flags
        bool processCalculationResult = (CompareTo(backupQuantityData) == 0);

        int saveRow = properties.CurrentRow;

        for (i = 0, iSize = mFieldArray.Count; i < iSize; i++)
        {
          parentFieldData = mFieldArray[i];
          if (parentFieldData == null)
            continue;

          fieldDef = parentFieldData.FieldDefinitionData;
          if (fieldDef == null)
            continue;

          calculationData = fieldDef.FieldCalculationData;
          if (calculationData == null)
            continue;

          // Each calculation writes through the current row, so this record's row is selected
          // before every field is calculated. The row saved before the loop is restored after it.
          properties.setCurrentRowById(getDataId((int)NewDataAdditionalContext.kUpdateDataChange));

          calculationData.calculate(this, childDataArray, context);

          // The calculated value is read back from this record by DataIndex. If the field is not a
          // double field, percentageValue keeps the previous field's value, or 0.0 for the first
          // field.
          result = getFieldValue(fieldDef.DataIndex, ref percentageValue);

          fieldProperty = fieldDef.getProperty(context);
          if (fieldProperty != null)
          {
            // A field that was overridden in the backup but is no longer overridden here has its
            // grid override mark cleared. This happens only when the data is available and the
            // compare result allows it. additionalPropertyInfo is always null at this point.
            if (!context.DataNotAvailable && processCalculationResult)
            {
              if (!mModifiedFields.find((int)fieldProperty.DataField, 0, ref modifiedFieldsPos))
              {
                if (backupQuantityData.mModifiedFields.find((int)fieldProperty.DataField, 0, ref modifiedFieldsPos))
                {
                  uiPropertyGridView.setOverride(false, fieldProperty.Value, null, fieldProperty, this, additionalPropertyInfo, context);
                }
              }
            }

            // For kIgnoreSignValueExt calculations that produced no value, the localized "value
            // not available" string is shown instead of the number.
            if (calculationData.Type == BrxFieldCalculationData.EType.kIgnoreSignValueExt)
            {
              if (calculationData.ValueNotSet)
              {
                // The resource singleton is created first so the static getString call that
                // follows has resources to read from.
                BrxUiCmnStringResources.instance();
                result = fieldProperty.setValueCurrent(BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kStrValueNotAvailable), propertiesContext);
              }
              else
                result = fieldProperty.setValueCurrent(percentageValue, propertiesContext);
            }
            else
            {
              result = fieldProperty.setValueCurrent(percentageValue, propertiesContext);
            }
          }
        }

        properties.setCurrentRowByIndex(saveRow);

        return result;
      }
    }

    /// <summary>
    /// Update field property values
    /// </summary>
    /// <param name="propertyModified">Property</param>
    /// <param name="context">Properties context</param>
    public ResultStatus updateFieldPropertyValue(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      BrxPropertyArrayArray properties;
      int saveRow;
      double percentageValue = 0.0;

      BrxPropertiesContext propertiesContext = null;
      BrxPropertiesContext additonalPropertiesContext = null;

      BrxFieldDefinitionData fieldDefinitionData;
      BrxFieldCalculationData fieldCalculationData;
      ResultStatus result;

      result = ResultStatus.kOk;

      if (propertyModified == null)
        return ResultStatus.kInvalidInput;

      fieldDefinitionData = BrxFieldsManager.instance().getFieldDefinition(propertyModified.DataField);
      if (fieldDefinitionData == null)
        return ResultStatus.kInvalidInput;

      fieldCalculationData = fieldDefinitionData.FieldCalculationData;
      if (fieldCalculationData != null)
      {
        BrxFieldDefinitionData parentFieldDefinitionData = fieldCalculationData.ParentFieldDefinitionData;
        if (parentFieldDefinitionData == null)
          return ResultStatus.kInvalidInput;

        // True when the edited field is the parent side of its calculation pair, and false when it
        // is the child or dependent side.
        bool modifiedFieldParent = (fieldDefinitionData.CompareTo(parentFieldDefinitionData) == 0);

        if (context == null)
          return ResultStatus.kInvalidInput;

        properties = context.Properties;
        if (properties == null)
          return ResultStatus.kInvalidInput;

        // Net properties calculated from child data (entire net volume) are automatically syncronized
        if (fieldCalculationData.isChildMainToParentNetSyncronized() == false)
        {
          BrxQuantityData localQuantityData = properties.CurrentData as BrxQuantityData;
          if (localQuantityData == null)
            return ResultStatus.kInvalidInput;

          BrxQuantityData currQuantityData = localQuantityData.mParentData as BrxQuantityData;
          if (currQuantityData == null)
            return ResultStatus.kInvalidInput;

          using (propertiesContext = new BrxPropertiesContext())
          {
            localQuantityData.getDataFromDialog(context);
            // update all calculated fields for these data only
            // not so optimal but we don't have many child data here
            fieldCalculationData.calculate(currQuantityData, null, context);

            // update all dependent values
            saveRow = properties.CurrentRow;
            properties.setCurrentRowById(currQuantityData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange));

            currQuantityData.getFieldValue(parentFieldDefinitionData.DataIndex, ref percentageValue);
            propertiesContext.Type = PropertiesContextType.kRedisplayGridData;
            result = propertyModified.setValueCurrent(percentageValue, propertiesContext);

            // restore current row
            properties.setCurrentRowByIndex(saveRow);
          }
        }
        else
        {
          // dependent field (child of calculated field)
          if (modifiedFieldParent == false)
          {
            int modifiedFieldsPos = 0;

            BrxFieldDefinitionData childFieldDefinitionData = fieldCalculationData.ChildFieldDefinitionData;
            if (childFieldDefinitionData == null)
              return ResultStatus.kInvalidInput;

            BrxQuantityData localQuantityData = properties.CurrentData as BrxQuantityData;
            if (localQuantityData == null)
              return ResultStatus.kInvalidInput;

            BrxQuantityData currQuantityData = localQuantityData.mParentData as BrxQuantityData;
            if (currQuantityData == null)
              return ResultStatus.kInvalidInput;

            // A dependent (child) field of a synchronized pair is refreshed only when the parent
            // field is overridden in the parent record. In that case the second dialog's data is
            // read back, everything is recalculated, and the main child's value is written to the
            // property.
            if (currQuantityData.mModifiedFields.find((int)parentFieldDefinitionData.DataField, 0, ref modifiedFieldsPos))
            {
              // read data from dialog 1 data in
              using (additonalPropertiesContext = new BrxPropertiesContext())
              {

                BrxUiDialog dialog = (properties.DataPropertyEditor as BrxUiDialog);
                if (dialog == null)
                  return ResultStatus.kInvalidInput;

                BrxQuantityDataArray dataCollection = dialog.Data as BrxQuantityDataArray;
                if (dataCollection == null)
                  return ResultStatus.kInvalidInput;

                additonalPropertiesContext.Type = PropertiesContextType.kRedisplayGridData;

                // read data and put it into dialog one
                properties.getDataFromDialog(dataCollection);

                // calculate properties for all
                // note this is not the best approach (calculates each data) when we might have many child data
                currQuantityData.calculateAllFieldValues(dataCollection, context);

                // get child data
                BrxQuantityData mainChildData = currQuantityData.getMainChildData(dataCollection);
                if (mainChildData == null)
                  return ResultStatus.kInvalidInput;

                // get value and assign it to dialog one
                int savedRow = properties.CurrentRow;
                properties.setCurrentRowById(mainChildData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange));
                mainChildData.getFieldValue(childFieldDefinitionData.DataIndex, ref percentageValue);
                result = propertyModified.setValueCurrent(percentageValue, additonalPropertiesContext);

                // restore current row
                properties.setCurrentRowByIndex(savedRow);
              }
            }
          }
          else
          {
            // The parent field of a synchronized pair is recalculated in place on the current
            // record, with no child array passed in.
            BrxQuantityData localQuantityData = properties.CurrentData as BrxQuantityData;
            if (localQuantityData == null)
              return ResultStatus.kInvalidInput;

            localQuantityData.getDataFromDialog(context);
            fieldCalculationData.calculate(localQuantityData, null, context);
          }
        }
      }
      else
      {
        BrxFieldDefinitionGroupData groupData = fieldDefinitionData.UiGroupData;
        if (groupData != null)
        {
          BrxFieldDefinitionData ignoreField = groupData.IgnoreFieldDefinitionData;
          // Toggling the group's Ignore field sets context.IgnoreData from the new boolean. It
          // then recomputes the read-only and overridden state of every other field. A non-boolean
          // value returns kFlagNotSet and skips the work below.
          if (ignoreField != null && fieldDefinitionData.DataField == ignoreField.DataField)
          {
            BrxPropertyValue propertyValue = propertyModified.Value;
            object value = null;

            if (propertyValue != null)
              value = propertyValue.ValueCurrent;

            if (value != null && (value.GetType() == typeof(bool)))
            {
              context.IgnoreData = (bool)value;
              result = updateReadOnlyStatus(propertyModified, context);
            }
            else
              return ResultStatus.kNotSet;
          }
        }

        // If data is not available, several other properties depend
        // on the one that got the data
        if (fieldDefinitionData.UiApplyToSubDataField != Fields.kInvalid && context.DataNotAvailable == false)
          result = fieldDefinitionData.applyToSubDataField(propertyModified, context);

        properties = context.Properties;

        if (properties == null)
          return ResultStatus.kOk;

        // Get internal field values (when display value changed it is inprecise and slightly off value
        // But when fields depend on this private value we need to get precise internal value
        // otherwise slight changes in one value can influence next iteration in the loop

        BrxPropertyValue modifiedValue = propertyModified.Value;
        // When the value came from the model (kCadModified), the record is re-read from the
        // dialog. Dependent fields then use the precise internal value rather than the rounded
        // display value.
        if (modifiedValue != null && modifiedValue[PropertyStatus.kModified])
        {
          BrxQuantityData currQuantityData = properties.CurrentData as BrxQuantityData;
          if (currQuantityData == null)
            return ResultStatus.kInvalidInput;

          // The temporary context is created only for its using scope and is not passed to the
          // read.
          using (propertiesContext = new BrxPropertiesContext())
          {
            currQuantityData.getDataFromDialog(context);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Resolve calculated field override conflicts
    /// </summary>
    /// <param name="fieldDefinitionData">Field data definition</param>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus resolveCalculatedFieldOverrideConflict(BrxFieldDefinitionData fieldDefinitionData, BrxPropertiesContext context)
    {
      object value = null;

      BrxFieldDefinitionData fieldDataDefPar = null;
      BrxFieldDefinitionData fieldDataDefChild = null;

      BrxQuantityIntIdData quantityDataPar = null;
      BrxQuantityIntIdData quantityDataChild = null;

      BrxFieldCalculationData fieldCalculationData = null;
      BrxPropertyArrayArray properties = null;
      ResultStatus result = ResultStatus.kOk;
      BrxFieldDefinitionGroupData fieldDefinitionGroupData;

      BrxIntInfoSortedArray propertyValueColBackup = null;

      bool modifiedFieldParent;
      int mainIdValue;
      int dataId = 0;

      value = null;

      if (context == null)
        return ResultStatus.kInvalidInput;

      properties = context.Properties;
      if (properties == null)
        return ResultStatus.kInvalidInput;

      if (fieldDefinitionData == null)
        return ResultStatus.kInvalidInput;

      fieldCalculationData = fieldDefinitionData.FieldCalculationData;
      if (fieldCalculationData == null)
        return ResultStatus.kInvalidInput;

      fieldDataDefPar = fieldCalculationData.ParentFieldDefinitionData;
      if (fieldDataDefPar == null)
        return ResultStatus.kInvalidInput;

      fieldDataDefChild = fieldCalculationData.ChildFieldDefinitionData;
      if (fieldDataDefChild == null)
        return ResultStatus.kInvalidInput;

      // The edited field is the parent when it compares equal to the calculation's parent
      // definition. The parent path needs this record's main child. The child path needs this
      // record to be the main child and to have a parent.
      modifiedFieldParent = (fieldDefinitionData.CompareTo(fieldDataDefPar) == 0);

      // We need child and parent for handling
      if (modifiedFieldParent)
      {
        quantityDataChild = getMainChildData(null) as BrxQuantityIntIdData;
        if (quantityDataChild == null)
          return ResultStatus.kInvalidInput;
      }
      else
      {
        fieldDefinitionGroupData = mFieldDefinitionGroupData;

        if (fieldDefinitionGroupData == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data mFieldDefinitionGroupData not set!");
          return ResultStatus.kInvalidInput;
        }

        BrxFieldDefinitionData childDataTypeFieldDefinitionData = fieldDefinitionGroupData.ChildDataTypeFieldDefinitionData;
        if (childDataTypeFieldDefinitionData == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data ChildDataTypeFieldDefinitionData not set!");
          return ResultStatus.kInvalidInput;
        }

        if (childDataTypeFieldDefinitionData.MainDataIdValue == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data MainDataIdValue not set!");
          return ResultStatus.kInvalidInput;
        }

        // Non Detail id is always of integer type
        if (childDataTypeFieldDefinitionData.MainDataIdValue.GetType() == typeof(int))
        {
          mainIdValue = (int)childDataTypeFieldDefinitionData.MainDataIdValue;
          result = getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref dataId);
          // A child record that is not the main child returns here with kOK, so only the main
          // child's edit clears the parent's override.
          if (result != ResultStatus.kOk || dataId != mainIdValue)
            return result;

          quantityDataPar = mParentData as BrxQuantityIntIdData;
          if (quantityDataPar == null)
            return ResultStatus.kInvalidInput;
        }
        else
        {
          return ResultStatus.kInvalidInput;
        }
      }

      // This recomputes the same comparison as above. Neither side changed in between.
      modifiedFieldParent = (fieldDefinitionData.CompareTo(fieldDataDefPar) == 0);

      if (properties.DataPropertyEditor != null)
         propertyValueColBackup = properties.DataPropertyEditor.getPropertyValueBackupArray();

      // User decided to leave existing data
      if (modifiedFieldParent)
      {
        quantityDataChild.mModifiedFields.remove((int)fieldDataDefChild.DataField);
        if (propertyValueColBackup != null)
          value = propertyValueColBackup.getAt_IntInfoSortedArray(quantityDataChild.Id, (int)fieldDataDefChild.DataField);

        if (value != null && value.GetType() == typeof(double))
          quantityDataChild.setFieldValue(fieldDataDefChild.DataIndex, (double)value);
      }
      else
      {
        quantityDataPar.mModifiedFields.remove((int)fieldDataDefPar.DataField);
        if (propertyValueColBackup != null)
          value = propertyValueColBackup.getAt_IntInfoSortedArray(quantityDataPar.Id, (int)fieldDataDefPar.DataField);

        if (value != null && value.GetType() == typeof(double))
          quantityDataPar.setFieldValue(fieldDataDefPar.DataIndex, (double)value);
      }

      return result;
    }

    /// <summary>
    /// This asks the user whether to proceed with overriding a synchronized value or to leave the
    /// existing one. It returns kOK to proceed and kInterrupted otherwise.
    /// </summary>
    public static ResultStatus showDialogCalculatedFieldOverrideConflict(BrxPropertiesContext context)
    {
      BrxFieldDefinitionData fieldDef;
      BrxFieldDefinitionData parentField = null;
      BrxFieldCalculationData calcData;
      BrxPropertyBase property;
      int i;
      bool overriden = true;
      BrxFieldsManager fieldManager = BrxFieldsManager.instance();

      string variableString;
      string details, leaveExistingDetails, overrideString, mainString;
      string detailsString = null;

      BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);

      if (resourceManager == null)
        return ResultStatus.kInvalidInput;

      if (context == null)
        return ResultStatus.kInvalidInput;

      if (fieldManager == null)
        return ResultStatus.kInvalidInput;

      variableString = resourceManager.getString("TaskDialog_OverrideParameter_MainInstructions");

      overrideString = resourceManager.getString("StrNetValue");
      mainString = resourceManager.getString("StrMainValue");

      // ExtraDataArray is expected to hold the properties in conflict. Their names are joined with
      // ", " to form {THIS}. The direction of the wording comes from the first property that has a
      // definition.
      for (i = 0; i < context.ExtraDataArray.Count; i++)
      {
        property = context.ExtraDataArray[i] as BrxPropertyBase;

        if (property != null)
        {
          fieldDef = fieldManager.getFieldDefinition(property.DataField);
          if (fieldDef != null)
          {
            // The separator test uses the loop index, not whether a name was already added. If
            // element 0 has no definition, the string starts with ", " and detailsString may be
            // null when the separator is appended.
            if (i == 0)
            {
              detailsString = fieldDef.Name.StringValue;
            }
            else
            {
              detailsString += ", ";
              detailsString += fieldDef.Name.StringValue;
            }

            if (parentField == null)
            {
              calcData = fieldDef.FieldCalculationData;
              if (calcData == null)
                return ResultStatus.kInvalidInput;

              parentField = calcData.ParentFieldDefinitionData;
              if (parentField == null)
                return ResultStatus.kInvalidInput;

              // True when the first conflicting field is the parent. {OVERRIDEN} then names the
              // main value and {OVERRIDE} names the net value. A child field swaps the two.
              overriden = (fieldDef.CompareTo(parentField) == 0);
            }
          }
        }
      }

      variableString = variableString.Replace("{THIS}", detailsString);

      // The singular wording is used only for exactly one conflicting property. Zero or more uses
      // the plural wording.
      if (context.ExtraDataArray.Count == 1)
      {
        variableString = variableString.Replace("{PARAMETER}", resourceManager.getString("TaskDialog_OverrideParameterParameterSingular"));
        details = "TaskDialog_OverrideParameterProceedDetailedSingular";
        leaveExistingDetails = "TaskDialog_OverrideParameterLeaveExistingDetailedSingular";
      }
      else
      {
        variableString = variableString.Replace("{PARAMETER}", resourceManager.getString("TaskDialog_OverrideParameterParameterPlural"));
        details = "TaskDialog_OverrideParameterProceedDetailedPlural";
        leaveExistingDetails = "TaskDialog_OverrideParameterLeaveExistingDetailedPlural";
      }

      if (overriden)
      {
        variableString = variableString.Replace("{OVERRIDEN}", mainString);
        variableString = variableString.Replace("{OVERRIDE}", overrideString);
      }
      else
      {
        variableString = variableString.Replace("{OVERRIDEN}", overrideString);
        variableString = variableString.Replace("{OVERRIDE}", mainString);
      }

      switch (BrxUiManager.instance().showTaskDialog_OptionsCommandLinks(
        BrxUiManager.instance().getCurrentDialog(),
        resourceManager.getString("TaskDialog_OverrideParameter_Title"),
        variableString, null,
        TaskDialogButtons.kOption1,
        resourceManager.getString("TaskDialog_OverrideParameterProceed"),
        resourceManager.getString(details),
        resourceManager.getString("TaskDialog_OverrideParameterLeaveExisting"),
        resourceManager.getString(leaveExistingDetails),
        null, null, null, null,
        TaskDialogButtons.kCancel))
      {
        // Only the Proceed command link returns kOK. Leave Existing, Cancel and closing the dialog
        // all return kInterrupted.
        case TaskDialogButtons.kOption1:
          return ResultStatus.kOk;
      }

      return ResultStatus.kTransactionAborted;
    }

    /// <summary>
    /// Check calculated field conflicts
    /// </summary>
    /// <param name="fieldDefinitionData">Field definition data</param>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus checkCalculatedFieldOverrideConflict(BrxFieldDefinitionData fieldDefinitionData, BrxPropertiesContext context)
    {
      int mainIdValue;

      BrxFieldDefinitionData fieldDataDefPar = null;
      BrxFieldDefinitionData fieldDataDefChild = null;

      BrxQuantityIntIdData quantityDataPar = null;
      BrxQuantityIntIdData quantityDataChild = null;

      BrxFieldCalculationData fieldCalculationData = null;
      ResultStatus result = ResultStatus.kOk;
      BrxFieldDefinitionGroupData fieldDefinitionGroupData;

      bool modifiedFieldParent = false;
      int dataId = 0;
      int modifiedFieldsPos = 0;

      if (context == null)
        return ResultStatus.kInvalidInput;

      if (context.Properties == null)
        return ResultStatus.kInvalidInput;

      if (fieldDefinitionData == null)
        return ResultStatus.kInvalidInput;

      fieldCalculationData = fieldDefinitionData.FieldCalculationData;
      if (fieldCalculationData == null)
        return ResultStatus.kInvalidInput;

      fieldDataDefPar = fieldCalculationData.ParentFieldDefinitionData;
      if (fieldDataDefPar == null)
        return ResultStatus.kInvalidInput;

      fieldDataDefChild = fieldCalculationData.ChildFieldDefinitionData;
      if (fieldDataDefChild == null)
        return ResultStatus.kInvalidInput;

      modifiedFieldParent = (fieldDefinitionData.CompareTo(fieldDataDefPar) == 0);

      // For a parent edit, a conflict exists when the main child has overridden the child field.
      if (modifiedFieldParent)
      {
        quantityDataChild = getMainChildData(null) as BrxQuantityIntIdData;
        if (quantityDataChild == null)
          return ResultStatus.kInvalidInput;

        modifiedFieldParent = quantityDataChild.mModifiedFields.find((int)fieldDataDefChild.DataField, 0, ref modifiedFieldsPos);
      }
      else
      {
        fieldDefinitionGroupData = mFieldDefinitionGroupData;

        if (fieldDefinitionGroupData == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data mFieldDefinitionGroupData not set!");
          return ResultStatus.kInvalidInput;
        }

        BrxFieldDefinitionData childDataTypeFieldDefinitionData = fieldDefinitionGroupData.ChildDataTypeFieldDefinitionData;
        if (childDataTypeFieldDefinitionData == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data ChildDataTypeFieldDefinitionData not set!");
          return ResultStatus.kInvalidInput;
        }

        if (childDataTypeFieldDefinitionData.MainDataIdValue == null)
        {
          BrxUtil.dbgMessage("Jalranix ERROR, BrxQuantityData::resolveCalculatedFieldOverrideConflict, child data MainDataIdValue not set!");
          return ResultStatus.kInvalidInput;
        }

        // Non Detail id is always of integer type
        if (childDataTypeFieldDefinitionData.MainDataIdValue.GetType() == typeof(int))
        {
          mainIdValue = (int)childDataTypeFieldDefinitionData.MainDataIdValue;
          result = getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref dataId);
          if (result != ResultStatus.kOk || dataId != mainIdValue)
            return result;

          quantityDataPar = mParentData as BrxQuantityIntIdData;

          if (quantityDataPar == null)
            return ResultStatus.kInvalidInput;

          modifiedFieldParent = quantityDataPar.mModifiedFields.find((int)fieldDataDefPar.DataField, 0, ref modifiedFieldsPos);
        }
        else
        {
          return ResultStatus.kInvalidInput;
        }
      }

      // A conflict is reported through both the context flag and kInterrupted. The caller can then
      // ask the user before anything is applied.
      if (modifiedFieldParent)
      {
        context.IsFieldOverrideConflict = true;
        result = ResultStatus.kTransactionAborted;
      }

      return result;
    }

    /// <summary>
    /// Remove field override
    /// </summary>
    /// <param name="fieldDefinitionData">Field definition data</param>
    /// <param name="propertyModified">Property to be modified</param>
    /// <param name="context">Properties context</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus removeFieldOverride(BrxFieldDefinitionData fieldDefinitionData, BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      BrxPropertyArrayArray properties;
      BrxQuantityIntIdData quantityData;

      object value;
      ResultStatus result = ResultStatus.kOk;

      if (context == null)
        return ResultStatus.kInvalidInput;

      properties = context.Properties;
      if (properties == null)
        return ResultStatus.kInvalidInput;

      if (fieldDefinitionData == null)
        return ResultStatus.kInvalidInput;

      BrxFieldCalculationData fieldCalculationData = fieldDefinitionData.FieldCalculationData;
      // Net properties calculated from child (entire net volume) are automatically calculated
      if (fieldCalculationData != null)
      {
        BrxFieldDefinitionData fieldDataDefPar = fieldCalculationData.ParentFieldDefinitionData;
        if (fieldDataDefPar == null)
          return ResultStatus.kInvalidInput;

        if (fieldCalculationData.isChildMainToParentNetSyncronized() == false)
        {
          result = updateFieldPropertyValue(propertyModified, context);
        }
        else
        {
          BrxFieldDefinitionData fieldDefinitionDataChild = fieldCalculationData.ChildFieldDefinitionData;
          if (fieldDefinitionDataChild == null)
            return ResultStatus.kInvalidInput;

          // Resetting the parent field of a synchronized pair also restores the main child's
          // backed-up child value and drops its override. This record is then queued in
          // ExtraDataArray so the caller can refresh it.
          if (fieldDefinitionData.CompareTo(fieldDataDefPar) == 0)
          {
            BrxIntInfoSortedArray propertyValueColBackup = null;

            value = null;

            quantityData = getMainChildData(null) as BrxQuantityIntIdData;
            if (quantityData == null)
              return ResultStatus.kInvalidInput;

            if (properties.DataPropertyEditor != null)
              propertyValueColBackup = properties.DataPropertyEditor.getPropertyValueBackupArray();

            if(propertyValueColBackup != null)
              value = propertyValueColBackup.getAt_IntInfoSortedArray(quantityData.Id, (int)fieldDefinitionDataChild.DataField);

            if (value != null && value.GetType() == typeof(double))
            {
              result = quantityData.setFieldValue(fieldDefinitionDataChild.DataIndex, (double)value);
              quantityData.mModifiedFields.remove((int)fieldDefinitionDataChild.DataField);

              if(context.ExtraDataArray != null)
                context.ExtraDataArray.Add(this);
            }
          }
        }
      }

      BrxUiPropertyGridView uiPropertyGridView = properties.DataGridView as BrxUiPropertyGridView;

      // Even if gridview is not set we still have to update modified status as data might not be
      // available yet (we might generate data mannualy)
      mModifiedFields.remove((int)fieldDefinitionData.DataField);
      
      // Children are included, so the row stays marked as overridden while any descendant still
      // holds an override.
      bool overriden = isOverriden(true);

      if (uiPropertyGridView != null && overriden == false)
      {
        uiPropertyGridView.markCurrentRowAsOverriden(false);

        // Recursively update parent track!
        // Make sure root quantity is in the current tree
        BrxQuantityData parentQuantityData = mParentData as BrxQuantityData;
        if (parentQuantityData != null)
        {
          int currRow = 0;

          object dataId = parentQuantityData.getDataId((int)NewDataAdditionalContext.kUpdateDataChange);

          if (properties.findDataId(dataId, ref currRow))
          {
            int saveRow = properties.CurrentRow;
            properties.setCurrentRowById(dataId);

            uiPropertyGridView.markCurrentRowAsOverriden(parentQuantityData.isOverriden(true));

            properties.setCurrentRowByIndex(saveRow);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Set status for a given property
    /// </summary>
    /// <param name="sourceProperty">Data property currently modified</param>
    /// <param name="strPropGroupName">Grid view group in which the property to be set resides</param>
    /// <param name="strPropName">Property name</param>
    /// <param name="status">Status</param>
    /// <param name="flag">Flag</param>
    /// <returns>ResultStatus</returns>
    public ResultStatus setFieldStatus(BrxPropertyBase sourceProperty, string strPropGroupName, string strPropName, PropertyStatus status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool flag)
    {
      BrxPropertyBase uiProperty;
      BrxPropertyArray uiGroup = null;

      if (sourceProperty == null)
        return ResultStatus.kInvalidInput;
      if (sourceProperty.Parent == null)
        return ResultStatus.kInvalidInput;
      if (sourceProperty.Parent.Parent == null)
        return ResultStatus.kInvalidInput;
      if (sourceProperty.Parent.Parent.DataGridView == null)
        return ResultStatus.kInvalidInput;
      if(strPropGroupName == null)
        return ResultStatus.kInvalidInput;
      if(strPropName == null)
        return ResultStatus.kInvalidInput;

      BrxResourceManager brxResManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
      if(brxResManager == null)
        return ResultStatus.kInvalidInput;
      BrxResourceManager resourceManagerEng;
      resourceManagerEng = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase, Culture.kNeutral);
      if (resourceManagerEng == null)
        return ResultStatus.kInvalidInput;

      uiGroup = null;
      BrxUiPropertyGridView pGdview = sourceProperty.Parent.Parent.DataGridView as BrxUiPropertyGridView;
      BrxUiPropertyListView listView = sourceProperty.Parent.Parent.DataGridView as BrxUiPropertyListView;
      // The group is tried by its raw name, then by its localized name, then by its English name.
      // The property is tried by its localized name, then by its English name.
      sourceProperty.Parent.Parent.getPropertyArray(ref uiGroup, strPropGroupName);
      if (uiGroup == null)
      {
        sourceProperty.Parent.Parent.getPropertyArray(ref uiGroup, brxResManager.getString(strPropGroupName)); // localized group name
        if (uiGroup == null)
        {
          sourceProperty.Parent.Parent.getPropertyArray(ref uiGroup, resourceManagerEng.getString(strPropGroupName)); // english group name
        }
      }
      if (uiGroup == null)
        return ResultStatus.kInvalidInput;
      uiProperty = uiGroup.get(brxResManager.getString(strPropName)) as BrxPropertyBase;
      if (uiProperty == null)
      {
        uiProperty = uiGroup.get(resourceManagerEng.getString(strPropName)) as BrxPropertyBase;
        if (uiProperty == null)
        {
          return ResultStatus.kInvalidInput;
        }
      }
      // Only the read-only status is ever applied, whatever status is passed in.
      if (pGdview != null)
        pGdview.setStatus(uiProperty, PropertyStatus.kUiReadOnly, flag);
      else if (listView != null)
        listView.setStatus(uiProperty, PropertyStatus.kUiReadOnly, flag);
      return ResultStatus.kOk;
    }
    #endregion

    #region Property
    /// <summary>
    /// Return field array
    /// </summary>
    public BrxFieldDataArray FieldArray
    {
      get { return mFieldArray; }
    }

    /// <summary>
    /// Return modified fields
    /// </summary>
    public BrxIntSortedArray ModifiedFields
    {
      get { return mModifiedFields; }
    }

    /// <summary>
    /// Get/Set parent data
    /// </summary>
    public object ParentData
    {
      get { return mParentData; }
      set { mParentData = value; }
    }

    /// <summary>
    /// Get/Set field definition group data
    /// </summary>
    public BrxFieldDefinitionGroupData FieldDefinitionGroupData
    {
      get { return mFieldDefinitionGroupData; }
      set { mFieldDefinitionGroupData = value; }
    }

    /// <summary>
    /// Get/Set extra data
    /// </summary>
    public object ExtraData
    {
      get { return mExtraData; }
      set { mExtraData = value; }
    }
    #endregion
  };
}
