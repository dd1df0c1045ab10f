/*
 * Moves one double-valued field of a quantity record between its BrxFieldDataDouble in
 * BrxQuantityData.FieldArray and two destinations: a property grid (createProperties,
 * setDataToDialog, getDataFromDialog) and a parameter buffer (getParameters, setParameters). Each
 * data path finds the record value at mnDataIndex and accepts it only when its exact runtime type
 * is BrxFieldDataDouble. createProperties builds the group array and the float property, and
 * setDataToDialog and getDataFromDialog fail unless that group array already exists.
 * getDataFromDialog records edits in ModifiedFields, which setDataToDialog later reads to mark the
 * cell as modified. An unset value is written to the buffer as -9999.0 and, when read back, leaves
 * the field marked unset.
 */
using System;
using System.Runtime.InteropServices;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxParameters;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Field definition holding a double value.
    /// </summary>
    public class BrxFieldDefinitionDataDouble : BrxFieldDefinitionData
    {
        /// <summary>
        /// Shown in the grid only when the context asks for default data or has no data available;
        /// it starts at 0.0 and is never written into a BrxFieldDataDouble.
        /// </summary>
        private Double mdDefaultValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BrxFieldDefinitionDataDouble()
        {
            // The field type is fixed to kDouble here; if this throws, the base part is disposed
            // before the exception is rethrown.
            try
            {
                this.mFieldType = FieldTypes.kDouble;
                this.mdDefaultValue = 0.0;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #region Methods
        /// <summary>
        /// Creates the properties for the Quantities Dialog.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Jalranix.BrxEnums.ResultStatus enum.</returns>
        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            BrxPropertyBase brxPropertyBase = null;
            BrxPropertyArray brxPropertyArray = null;
            // A field that is not editable in the UI gets no property at all, and this is reported
            // as kOk rather than as an error.
            if (!this.mbUiEditable)
            {
                return ResultStatus.kOk;
            }
            if (context == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxPropertyArrayArray properties = context.Properties;
            if (properties == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = this.mUiGroupData;
            if (brxFieldDefinitionGroupData == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // The group array is looked up by group name and created at the group's index only
            // when missing, so every field in the same group adds its property to one shared
            // array.
            properties.getPropertyArray(ref brxPropertyArray, brxFieldDefinitionGroupData.Name.StringValue);
            if (brxPropertyArray == null)
            {
                properties.createPropertyArray(ref brxPropertyArray, this.mUiGroupData.Name.StringValue, this.mUiGroupData.Index);
                if (brxPropertyArray == null)
                {
                    return ResultStatus.kNotThatKindOfElement;
                }
            }
            // The property is keyed by the field name, which setDataToDialog and getDataFromDialog
            // later use to find it again inside the group array.
            brxPropertyBase = BrxPropertyFloat.createProperty(this.mName.StringValue, brxPropertyArray,
                this.mnUiIndex, this.mUiUnits, this.mbUiMultiEdit);
            if (brxPropertyBase == null)
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            // Links the grid property to this field's id, the same id that ModifiedFields stores.
            brxPropertyBase.DataField = this.mDataField;
            // The count > 0 guard is needed because a do-while body runs once even on an empty
            // list, which would read Items[0]. Entries that are not BrxDataValidation are skipped.
            Int32 i = 0;
            int count = this.mUiValidationArray.Items.Count;
            if (0 < count)
            {
                do
                {
                    BrxDataValidation brxDataValidation = this.mUiValidationArray.Items[i] as BrxDataValidation;
                    if (brxDataValidation != null)
                    {
                        brxPropertyBase.ValidationArray.add(brxDataValidation);
                    }
                    i++;
                }
                while (i < count);
            }
            brxPropertyBase.CanBeHidden = this.mbUIColumnCanBeHidden;
            brxPropertyBase.VisibleByDefault = this.mbUIVisibleByDefault;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Sets the data to the property array.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Jalranix.BrxEnums.ResultStatus enum.</returns>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // Disposed in the finally block on every return path, including the early kOk and
            // error returns.
            BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters();
            try
            {
                if (!this.mbUiEditable)
                {
                    return ResultStatus.kOk;
                }
                if (context == null)
                {
                    return ResultStatus.kNotThatKindOfElement;
                }
                BrxPropertyArrayArray properties = context.Properties;
                if (properties == null)
                {
                    return ResultStatus.kNotThatKindOfElement;
                }
                BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = this.mUiGroupData;
                if (brxFieldDefinitionGroupData == null)
                {
                    return ResultStatus.kNotThatKindOfElement;
                }
                BrxPropertyArray brxPropertyArray = null;
                // The group array is found by index here, while createProperties and
                // getDataFromDialog find it by name, so the group's Name and Index must identify
                // the same array.
                properties.getPropertyArray(ref brxPropertyArray, brxFieldDefinitionGroupData.Index);
                if (brxPropertyArray == null)
                {
                    return ResultStatus.kNotThatKindOfElement;
                }
                BrxQuantityData brxQuantityData = null;
                // In the default or not-available case no record is read: brxQuantityData stays
                // null when passed to isUiReadOnly and isUiOverridable, and the cell shows
                // mdDefaultValue.
                if (context.DefaultData || context.DataNotAvailable)
                {
                    brxPropertyParameters.setFloatValue(this.mdDefaultValue, context.Add, this.isUiReadOnly(brxQuantityData, context), context.DataNotAvailable, null);
                    brxPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = this.isUiOverridable(brxQuantityData, context);
                }
                else
                {
                    int fieldIndex = 0;
                    // A direct cast: an ExtraData of another type throws InvalidCastException, and
                    // only null reaches the kFail return.
                    brxQuantityData = (BrxQuantityData)context.ExtraData;
                    if (brxQuantityData == null)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::setDataToDialog, context extra data must be BrxQuantityData!");
                        return ResultStatus.kFail;
                    }
                    int dataIndex = this.mnDataIndex;
                    if (dataIndex >= brxQuantityData.FieldArray.Count)
                    {
                        BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataDouble::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", this.mName.ToString(), dataIndex.ToString()));
                        return ResultStatus.kFail;
                    }
                    BrxFieldData brxFieldData = brxQuantityData.FieldArray[dataIndex];
                    // GetType() is compared exactly, so a subclass of BrxFieldDataDouble is
                    // rejected with kFail.
                    if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataDouble))
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::setDataToDialog, invalid field data type!");
                        return ResultStatus.kFail;
                    }
                    BrxFieldDataDouble brxFieldDataDouble = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataDouble;
                    if (brxFieldDataDouble == null)
                    {
                        return ResultStatus.kNotThatKindOfElement;
                    }
                    bool showsFilterSubstitute = false;
                    // Filter substitution happens only when filtering is on and the mask is a
                    // boxed double that BrxUtilDb.compare finds equal to the stored value. For
                    // example, with mask 0.0 and a stored 0.0, the cell shows
                    // mUiShowWhenFilteredValue instead of the number. If that substitute is not a
                    // double, validation is switched off for the cell.
                    if (this.mbUiFilterValue)
                    {
                        if (this.mUIFilterMask != null && this.mUIFilterMask.GetType() == typeof(double))
                        {
                            double dB = (double)this.mUIFilterMask;
                            if (BrxUtilDb.compare(dB, brxFieldDataDouble.Value) == CompareStatus.kEquals)
                            {
                                brxPropertyParameters.setValue(this.mUiShowWhenFilteredValue, context.Add, this.isUiReadOnly(brxQuantityData, context), this.isUiNotAvailable(brxQuantityData), null);
                                if (this.mUiShowWhenFilteredValue != null)
                                {
                                    if (this.mUiShowWhenFilteredValue.GetType() != typeof(double))
                                    {
                                        brxPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                                    }
                                }
                                showsFilterSubstitute = true;
                            }
                        }
                    }
                    // Without a filter substitute, there are three cases: the record is not
                    // available (an empty, read-only cell), the value is unset and a placeholder
                    // is configured (the placeholder is shown), or the stored number is shown.
                    if (!showsFilterSubstitute)
                    {
                        if (!this.isUiNotAvailable(brxQuantityData))
                        {
                            object uiShowWhenValueNotSet = this.mUiShowWhenValueNotSet;
                            if (brxFieldDataDouble.ValueNotSet && uiShowWhenValueNotSet != null)
                            {
                                // A string resource placeholder is unwrapped to its text, and any
                                // other object is passed on unchanged to setValue.
                                BrxStringResource brxStringResource = uiShowWhenValueNotSet as BrxStringResource;
                                if (brxStringResource != null)
                                {
                                    brxPropertyParameters.setValue(brxStringResource.StringValue, context.Add, this.isUiReadOnly(brxQuantityData, context), context.DataNotAvailable, null);
                                    brxPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = this.isUiOverridable(brxQuantityData, context);
                                }
                                else
                                {
                                    brxPropertyParameters.setValue(uiShowWhenValueNotSet, context.Add, this.isUiReadOnly(brxQuantityData, context), context.DataNotAvailable, null);
                                    brxPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = this.isUiOverridable(brxQuantityData, context);
                                }
                                // Validation is switched off when either substitute is a
                                // non-double, even if only the filtered-value substitute is,
                                // though that substitute is not the one being shown here.
                                if ((this.mUiShowWhenFilteredValue != null && this.mUiShowWhenFilteredValue.GetType() != typeof(double))
                                    || (this.mUiShowWhenValueNotSet != null && this.mUiShowWhenValueNotSet.GetType() != typeof(double)))
                                {
                                    brxPropertyParameters[PropertyParametersStatus.kIgnoreValidation] = true;
                                }
                            }
                            else
                            {
                                // Unlike the placeholder branches, the not-available flag here
                                // comes from the record via isUiNotAvailable rather than from
                                // context.DataNotAvailable.
                                brxPropertyParameters.setFloatValue(brxFieldDataDouble.Value, context.Add, this.isUiReadOnly(brxQuantityData, context), this.isUiNotAvailable(brxQuantityData), null);
                                brxPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = this.isUiOverridable(brxQuantityData, context);
                            }
                        }
                        else
                        {
                            // For a record that is not available, the cell is forced to an empty,
                            // read-only string, cannot be overridden and is flagged not available,
                            // whatever the field's own settings are.
                            brxPropertyParameters.setValue("", context.Add, true, true, null);
                            brxPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = false;
                            brxPropertyParameters[PropertyParametersStatus.kNotAvailable] = true;
                        }
                        // Set whenever the stored value is unset, whichever display branch ran
                        // above.
                        if (brxFieldDataDouble.ValueNotSet)
                        {
                            brxPropertyParameters[PropertyParametersStatus.kInitialValueNotSet] = true;
                        }
                    }
                    // valueInt starts at -1, so if getGeneralFieldValueExt leaves it untouched the
                    // cell is still flagged as initial-value-not-set. Only a result of exactly 5
                    // avoids the flag.
                    if (this.mbUiProcessModified)
                    {
                        int valueInt = -1;
                        brxQuantityData.getGeneralFieldValueExt(490, ref valueInt);
                        if (valueInt != 5)
                        {
                            brxPropertyParameters[PropertyParametersStatus.kInitialValueNotSet] = true;
                        }
                        // ModifiedFields holds field ids added by getDataFromDialog. A hit marks
                        // the cell as modified, and unlocks it only when the field can be
                        // overridden, calculation is not skipped and the field is not process
                        // read-only.
                        if (brxQuantityData.ModifiedFields.find((int)this.mDataField, 0, ref fieldIndex))
                        {
                            brxPropertyParameters[PropertyParametersStatus.kShowModifiedValue] = true;
                            if (this.mbUiCanBeOverriden && !context.SkipCalculation && !this.mbUiProcessReadOnly)
                            {
                                brxPropertyParameters[PropertyParametersStatus.kReadOnly] = false;
                            }
                        }
                    }
                }
                // Parameters built by any branch, including the default branch, are applied by
                // field name. A grid redisplay then also reconnects the property to the
                // DataGridView.
                BrxPropertyBase.setPropertyValue(this.mName.StringValue, brxPropertyArray, brxPropertyParameters);
                if (context.Type == PropertiesContextType.kRedisplayGridData)
                {
                    BrxPropertyBase brxPropertyBase = brxPropertyArray.get(this.mName.StringValue) as BrxPropertyBase;
                    if (brxPropertyBase != null)
                    {
                        if (context.Properties != null)
                        {
                            if (context.Properties.DataGridView != null)
                            {
                                brxPropertyBase.connectToControl(context.Properties.DataGridView, context);
                            }
                        }
                    }
                }
                return ResultStatus.kOk;
            }
            finally
            {
                ((IDisposable)brxPropertyParameters).Dispose();
            }
        }

        /// <summary>
        /// Gets the data from the property array: an edited number is written to the field, which
        /// is marked set and modified.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A Jalranix.BrxEnums.ResultStatus enum.</returns>
        public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            // Errors here use kInvalidInput and kInvalidData, where setDataToDialog uses
            // kNotThatKindOfElement and kFail for the same checks.
            if (!this.mbUiEditable)
            {
                return ResultStatus.kOk;
            }
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            BrxPropertyArrayArray properties = context.Properties;
            if (properties == null || this.mUiGroupData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // A direct cast: an AdditionalData of the wrong type throws, while null is logged and
            // returns kInvalidData.
            BrxQuantityData brxQuantityData = (BrxQuantityData)context.ExtraData;
            if (brxQuantityData == null)
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::getDataFromDialog, context extra data must be BrxQuantityData!");
                return ResultStatus.kInvalidData;
            }
            if (this.mnDataIndex >= brxQuantityData.FieldArray.Count)
            {
                BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataDouble::getDataFromDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", this.mName.ToString(), this.mnDataIndex.ToString()));
                return ResultStatus.kInvalidData;
            }
            BrxFieldData brxFieldData = brxQuantityData.FieldArray[this.mnDataIndex];
            if (brxFieldData == null || brxFieldData.GetType() != typeof(BrxFieldDataDouble))
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::getDataFromDialog, invalid field data type!");
                return ResultStatus.kInvalidData;
            }
            BrxFieldDataDouble brxFieldDataDouble = (BrxFieldDataDouble)brxFieldData;
            BrxPropertyArray brxPropertyArray = null;
            // Looked up by group name, matching createProperties, so the array created there is
            // the one read back.
            properties.getPropertyArray(ref brxPropertyArray, this.mUiGroupData.Name.StringValue);
            if (brxPropertyArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The field is changed only when the dialog gives back an edited value.
            double value = 0.0;
            // On kOk the field stops being unset, and its id is inserted in sorted order into
            // ModifiedFields, where setDataToDialog finds it to show the cell as modified. Any
            // other status leaves the record unchanged and still returns kOk.
            if (BrxPropertyFloat.getPropertyValue(ref value, this.mName.StringValue, brxPropertyArray, true) == ResultStatus.kOk)
            {
                brxFieldDataDouble.Value = value;
                brxFieldDataDouble.ValueNotSet = false;
                brxQuantityData.ModifiedFields.addSorted((int)this.mDataField);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads this field's value from an element-parameters buffer into the record. For XML,
        /// only the parser is checked and nothing is read. Any other persistency type returns kOk
        /// without doing anything.
        /// </summary>
        public override ResultStatus getParameters(BrxPersistencyContext context)
        {
            ResultStatus result = ResultStatus.kOk;
            if (context == null)
            {
                result = ResultStatus.kNotThatKindOfElement;
            }
            else if (context.Type == PersistencyType.kXML)
            {
                if (context.XMLParser == null)
                {
                    result = ResultStatus.kNotThatKindOfElement;
                    return result;
                }
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData bufferData = context.BufferData;
                double value = 0.0;
                // A direct cast, so an AdditionalData of another type throws instead of reaching
                // the null check.
                BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
                if (brxQuantityData == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::getParameters, context additional data must be BrxQuantityData!");
                    result = ResultStatus.kFail;
                    return result;
                }
                if (bufferData == null)
                {
                    result = ResultStatus.kNotThatKindOfElement;
                    return result;
                }
                // Precondition: mnDataIndex must be a valid index into FieldArray, because unlike
                // the dialog methods this path makes no Count check.
                BrxFieldData brxFieldData = brxQuantityData.FieldArray[this.mnDataIndex];
                if (brxFieldData != null)
                {
                    if (brxFieldData.GetType() == typeof(BrxFieldDataDouble))
                    {
                        BrxFieldDataDouble brxFieldDataDouble = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataDouble;
                        if (brxFieldDataDouble == null)
                        {
                            result = ResultStatus.kNotThatKindOfElement;
                        }
                        else
                        {
                            // -9999.0 is the value setParameters writes for an unset field.
                            // Reading it sets Value to 0.0 and leaves ValueNotSet as it was. For
                            // example, unset, then -9999.0 written, then read gives Value 0.0,
                            // still unset. Any other number is stored and marks the field set. The
                            // status of getParameter is returned as is.
                            result = bufferData.getParameter(ref value);
                            if (BrxUtilDb.compare(-9999.0, value) != CompareStatus.kEquals)
                            {
                                brxFieldDataDouble.Value = value;
                                brxFieldDataDouble.ValueNotSet = false;
                            }
                            else
                            {
                                brxFieldDataDouble.Value = 0.0;
                            }
                        }
                        return result;
                    }
                }
                // Reached when the slot is null or is not exactly BrxFieldDataDouble.
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::getParameters, invalid field data type!");
                result = ResultStatus.kFail;
            }
            return result;
        }

        /// <summary>
        /// Sets the parameters into the buffer.
        /// </summary>
        /// <param name="context">The BrxPersistencyContext.</param>
        /// <returns>A Jalranix.BrxEnums.ResultStatus enum.</returns>
        public override ResultStatus setParameters(BrxPersistencyContext context)
        {
            // Writes the field id, cast to short, and then the value into an element-parameters
            // buffer. XML and other persistency types return kOk without writing anything.
            ResultStatus result = ResultStatus.kOk;
            if (context == null)
            {
                result = ResultStatus.kNotThatKindOfElement;
            }
            else
            {
                if (context.Type != PersistencyType.kXML)
                {
                    if (context.Type == PersistencyType.kElementParameters)
                    {
                        BrxParameterBufferData bufferData = context.BufferData;
                        BrxQuantityData brxQuantityData = (BrxQuantityData)context.AdditionalData;
                        if (brxQuantityData == null)
                        {
                            BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::setParameters, context additional data must be BrxQuantityData!");
                            result = ResultStatus.kFail;
                            return result;
                        }
                        if (bufferData == null)
                        {
                            result = ResultStatus.kNotThatKindOfElement;
                            return result;
                        }
                        // As in getParameters, mnDataIndex must already be a valid index into
                        // FieldArray, since no Count check is made.
                        BrxFieldData brxFieldData = brxQuantityData.FieldArray[this.mnDataIndex];
                        if (brxFieldData != null)
                        {
                            if (brxFieldData.GetType() == typeof(BrxFieldDataDouble))
                            {
                                BrxFieldDataDouble brxFieldDataDouble = brxQuantityData.FieldArray[this.mnDataIndex] as BrxFieldDataDouble;
                                if (brxFieldDataDouble == null)
                                {
                                    result = ResultStatus.kNotThatKindOfElement;
                                }
                                else
                                {
                                    // The id always goes in before the value. Its status is not
                                    // kept, so the returned result is the status of the value
                                    // write only.
                                    bufferData.addParameter((short)this.mDataField);
                                    if (brxFieldDataDouble.ValueNotSet)
                                    {
                                        // Unset values are written as -9999.0, the marker that
                                        // getParameters recognises on reading.
                                        result = bufferData.addParameter(-9999.0);
                                    }
                                    else
                                    {
                                        result = bufferData.addParameter(brxFieldDataDouble.Value);
                                    }
                                }
                                return result;
                            }
                        }
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataDouble::setParameters, invalid field data type!");
                        result = ResultStatus.kFail;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a new instance of BrxFieldDataDouble Type.
        /// </summary>
        /// <returns>A BrxFieldData.</returns>
        public override BrxFieldData createFieldData()
        {
            // Produces the exact type that every data path in this class requires, since they
            // reject subclasses and other field data types.
            return new BrxFieldDataDouble();
        }

        /// <summary>
        /// Copies the value and the unset flag only when both arguments are BrxFieldDataDouble (a
        /// subclass also passes this 'as' test). Any other pairing leaves the target unchanged
        /// without reporting it.
        /// </summary>
        public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, Int32 context)
        {
            BrxFieldDataDouble target = fieldDataTo as BrxFieldDataDouble;
            BrxFieldDataDouble source = fieldDataFrom as BrxFieldDataDouble;
            if (target != null)
            {
                if (source != null)
                {
                    target.Value = source.Value;
                    target.ValueNotSet = source.ValueNotSet;
                }
            }
        }
        #endregion Methods

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public Double DefaultValue
        {
            // Changing this only affects setDataToDialog's default or not-available branch.
            // Existing field data keeps its values.
            get
            {
                return this.mdDefaultValue;
            }
            set
            {
                this.mdDefaultValue = value;
            }
        }

        /// <summary>
        /// With disposing false, only the base is disposed. Otherwise the base is disposed in a
        /// finally block after an empty try, since this class holds nothing of its own to release.
        /// The attribute lets catch blocks in this method see corrupted-state exceptions on
        /// runtimes that support it.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
            }
            finally
            {
                base.Dispose(true);
            }
        }
    }
}
