/*
 * Defines how one boolean field appears in the property dialog and how it moves to and from stored
 * parameters. createProperties builds a property in its group's property array, and the display
 * format picks a yes/no list, a check box or a sign list. setDataToDialog then fills that property
 * from the BrxQuantityData found at mnDataIndex, or from the default value. getDataFromDialog
 * reads the edited value back and records the field as modified. getParameters and setParameters
 * read and write the value through a parameter buffer for element-parameter persistency and do
 * nothing for XML. The three dialog methods return kOk at once and do nothing when the field is
 * not UI-editable.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Defines a boolean field
    /// </summary>
    public class BrxFieldDefinitionDataBoolean : BrxFieldDefinitionData
    {
        // display format of the boolean value
        public enum EFormatType
        {
            /// <summary>
            /// Only kYesNo, kCheckBox and kSign are handled by the dialog methods below. With any
            /// other value createProperties finds no property and returns kNullReference, and
            /// setDataToDialog writes nothing.
            /// </summary>
            kYesNo,
            kCheckBox,
            kSign,
            kBool,
            kBoolean,
            kDirect,
            kEllipsis,
            kEnabledDisabled,
            kFivePointYesNo,
            kFormatTypeFalseTrue,
            kIgnoreFormat,
            kLocal,
            kNumieric,
            kOk,
            kOn,
            kOnOff,
            kPlusMinus,
            kPlusMinus1,
            kResource,
            kShowPlusMinus,
            kString,
            kTrueFalse,
            kUp,
            kYesNo10
        }

        /// <summary>
        /// The defaults mean a new definition shows as a yes/no list with false as its default,
        /// until UiFormatType or DefaultValue are set.
        /// </summary>
        public BrxFieldDefinitionDataBoolean()
            : base()
        {
            // Set the data members to default values...
            mFieldType = FieldTypes.kBoolean;
            mbDefaultValue = false;
            mUiFormatType = EFormatType.kYesNo;
        }

        /// <summary>
        /// Runs only when Dispose was not called, so it passes false and releases no managed
        /// objects.
        /// </summary>
        ~BrxFieldDefinitionDataBoolean()
        {
            Dispose(false);
        }

        // IDisposable
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // dispose all managed resources even if exceptions occur in nested calls.
            if (disposing)
            {
                // The empty try exists so that the finally block always calls the base Dispose.
                try
                {
                }
                finally
                {
                    // call base class dispose
                    base.Dispose(disposing);
                }
            }
            else
            {
                // Finalizer path: only the base class cleanup runs, with disposing false.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Create UI CTreePropertyDef
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
        {
            // Stays null unless the format matches one of the cases below, which is what the null
            // check after them relies on.
            BrxPropertyBase property = null;
            BrxPropertyArray groupNameArray = null;
            int i;

            // A field that is not editable gets no property, and setDataToDialog and
            // getDataFromDialog skip it the same way, so the three stay consistent.
            if (mbUiEditable == false)
            {
                return BrxEnums.ResultStatus.kOk;
            }

            if (context == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            BrxPropertyArrayArray propArrayArray = context.Properties;
            if (propArrayArray == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // retrieve the group data property (like a folder)
            // this one must exist else we have a definition problem
            BrxFieldDefinitionGroupData fieldDefinitionGroupData = mUiGroupData;

            if (fieldDefinitionGroupData == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // The group's property array is looked up by group name. The first field of a group
            // that reaches here creates it, and later fields of the same group reuse it.
            propArrayArray.getPropertyArray(ref groupNameArray, fieldDefinitionGroupData.Name.StringValue);

            // add it to the not yet defined group arrays
            if (groupNameArray == null)
            {
                // The array is created with the group's name and index. setDataToDialog later
                // finds it by that index, and getDataFromDialog finds it by that name.
                propArrayArray.createPropertyArray(ref groupNameArray,
                                                   mUiGroupData.Name.StringValue, mUiGroupData.Index);

                if (groupNameArray == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }
            }

            // The switch covers kYesNo and kCheckBox, and kSign is handled by the if after it.
            // Each helper receives the field name, target array, UI index and multi-edit flag.
            switch (mUiFormatType)
            {
                case EFormatType.kYesNo:
                    property = BrxPropertyUtil.createPropertyStringListYesNo(mName.StringValue, groupNameArray,
                                                                             mnUiIndex, mbUiMultiEdit);
                    break;

                case EFormatType.kCheckBox:
                    property = BrxPropertyCheckBox.createProperty(mName.StringValue, groupNameArray,
                                                                  mnUiIndex, mbUiMultiEdit);
                    break;
            }

            if (mUiFormatType == EFormatType.kSign)
            {
                property = BrxPropertyUtil.createPropertyStringListSign(mName.StringValue, groupNameArray,
                                                                        mnUiIndex, mbUiMultiEdit);
            }

            // A format with no helper lands here. If the group array was created above, it stays
            // created even though the call fails.
            if (property == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // associate the Jalranix.BrxEnums.Fields defined by field-name definition
            property.DataField = mDataField;

            // validators, only add validators not the messages
            int numItems = mUiValidationArray.Items.Count;
            // Only items that cast to BrxDataValidation are copied. Anything else in the
            // validation array is skipped without error.
            for (i = 0; i < numItems; ++i)
            {
                BrxDataValidation validator = mUiValidationArray.Items[i] as BrxDataValidation;
                if (validator != null)
                {
                    property.ValidationArray.add(validator);
                }
            }

            // columns
            property.CanBeHidden = mbUIColumnCanBeHidden;
            property.VisibleByDefault = mbUIVisibleByDefault;

            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Associate a single field to the tree view
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // The parameters object is disposed on every return path, including the early returns
            // before it is used.
            using (BrxPropertyParameters parameters = new BrxPropertyParameters())
            {
                if (mbUiEditable == false)
                {
                    return BrxEnums.ResultStatus.kOk;
                }

                if (context == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }

                BrxPropertyArrayArray propArrayArray = context.Properties;
                if (propArrayArray == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }

                BrxFieldDefinitionGroupData fieldDefinitionGroupData = mUiGroupData;
                if (fieldDefinitionGroupData == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }

                BrxPropertyArray groupNameArray = null;
                // Looked up by group index, not by name as in createProperties, so
                // createProperties must already have created this group's array, or the call ends
                // with kNullReference.
                propArrayArray.getPropertyArray(ref groupNameArray, fieldDefinitionGroupData.Index);

                if (groupNameArray == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }

                // For default or unavailable data, the value is always written as a yes/no string
                // list whatever the format. It uses mbDefaultValue, is not read-only, and is
                // marked unavailable when DataNotAvailable is set.
                if (context.DefaultData || context.DataNotAvailable)
                {
                    BrxPropertyUtil.setPropertyValueStringListYesNo(mbDefaultValue, mName.StringValue,
                                                                    groupNameArray, context.Add,
                                                                    false, context.DataNotAvailable);
                }
                else
                {
                    // fields
                    BrxQuantityData qtyData = (BrxQuantityData)context.ExtraData;

                    if (qtyData == null)
                    {
                        BrxUtil.dbgMessage(
                                    "Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, context extra data must be BrxQuantityData!");

                        return BrxEnums.ResultStatus.kInvalidInput;
                    }

                    int nDataIndex = mnDataIndex;

                    // Only the upper bound is checked. For example, with 5 fields, index 5 or
                    // higher is rejected with kInvalidInput.
                    if (nDataIndex >= qtyData.FieldArray.Count)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, " +
                                "You're trying to access a field that's not defined!. Field name : " +
                                mName + " ; ID : " + nDataIndex);
                        return BrxEnums.ResultStatus.kInvalidInput;
                    }

                    BrxFieldData fieldData = qtyData.FieldArray[nDataIndex];

                    // Requires the exact type BrxFieldDataBoolean, so data of a derived type is
                    // rejected as well.
                    if (fieldData == null || fieldData.GetType() != typeof(BrxFieldDataBoolean))
                    {
                        BrxUtil.dbgMessage(
                                    "Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, invalid field data type!");
                        return BrxEnums.ResultStatus.kInvalidInput;
                    }

                    BrxFieldDataBoolean fieldDataBoolean = qtyData.FieldArray[mnDataIndex] as BrxFieldDataBoolean;

                    if (fieldDataBoolean == null)
                    {
                        return BrxEnums.ResultStatus.kNullReference;
                    }

                    // Each format writes through its own helper. Read-only and not-available
                    // states come from isUiReadOnly and isUiNotAvailable, which are evaluated for
                    // this quantity data.
                    if (mUiFormatType == EFormatType.kYesNo)
                    {
                        BrxPropertyUtil.setPropertyValueStringListYesNo(fieldDataBoolean.Value,
                                                                        mName.StringValue, groupNameArray,
                                                                        context.Add, isUiReadOnly(qtyData, context),
                                                                        isUiNotAvailable(qtyData));
                    }

                    if (mUiFormatType == EFormatType.kSign)
                    {
                        BrxPropertyUtil.setPropertyValueStringListSign(fieldDataBoolean.Value,
                                                                       mName.StringValue, groupNameArray,
                                                                       context.Add, isUiReadOnly(qtyData, context),
                                                                       isUiNotAvailable(qtyData));
                    }

                    // The check box goes through the generic setPropertyValue with a parameters
                    // object. Here the not-available flag also turns on when the whole context has
                    // no data, which the two string-list branches do not do.
                    if (mUiFormatType == EFormatType.kCheckBox)
                    {
                        parameters.setValue(fieldDataBoolean.Value,
                                            context.Add,
                                            isUiReadOnly(qtyData, context),
                                            context.DataNotAvailable || isUiNotAvailable(qtyData),
                                            null);
                        BrxPropertyBase.setPropertyValue(mName.StringValue,
                                                         groupNameArray, parameters);
                    }
                }

                // kOk is returned whatever the format, including formats that wrote nothing.
                return BrxEnums.ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Store the results of the user modifications in dialogs to Rx components
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override BrxEnums.ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            // Each of the reads below overwrites this status. Only a kOk result from them stores
            // the value.
            BrxEnums.ResultStatus status;
            BrxPropertyArray groupNameArray = null;
            int nDataIndex;
            BrxFieldData fieldData;

            if (mbUiEditable == false)
            {
                return BrxEnums.ResultStatus.kOk;
            }

            if (context == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // retrieve all the properties
            BrxPropertyArrayArray propArrayArray = context.Properties;
            if (propArrayArray == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // retrieve the group data for this specific column
            if (mUiGroupData == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // retrieve the extra data - for fields, extradata is the quantitydata
            BrxQuantityData qtyData = (BrxQuantityData)context.ExtraData;
            if (qtyData == null)
            {
                BrxUtil.dbgMessage(
                    "Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, context extra data must be BrxQuantityData!");
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            // Starts as false so that a read that fails leaves a defined value, which is then not
            // stored.
            bool bValue = false; // store the result

            nDataIndex = mnDataIndex;

            // The same bounds and exact-type checks as setDataToDialog, done before the group
            // array is looked up.
            if (nDataIndex >= qtyData.FieldArray.Count)
            {
                BrxUtil.dbgMessage(string.Format(
                    "Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}",
                    mName.ToString(), nDataIndex.ToString()));

                return BrxEnums.ResultStatus.kInvalidInput;
            }

            fieldData = qtyData.FieldArray[nDataIndex];

            if (fieldData == null || fieldData.GetType() != typeof(BrxFieldDataBoolean))
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, invalid field data type!");
                return BrxEnums.ResultStatus.kInvalidInput;
            }

            BrxFieldDataBoolean fieldDataBoolean = qtyData.FieldArray[mnDataIndex] as BrxFieldDataBoolean;
            if (fieldDataBoolean == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // The group array is found by name here, matching how createProperties registered it.
            status = propArrayArray.getPropertyArray(ref groupNameArray, mUiGroupData.Name.StringValue);
            if (groupNameArray == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // read the value according to the display format
            if (mUiFormatType == EFormatType.kYesNo)
            {
                status = BrxPropertyUtil.getPropertyValueStringListYesNo(ref bValue, mName.StringValue, groupNameArray);
            }

            if (mUiFormatType == EFormatType.kSign)
            {
                status = BrxPropertyUtil.getPropertyValueStringListSign(ref bValue, mName.StringValue, groupNameArray);
            }

            if (mUiFormatType == EFormatType.kCheckBox)
            {
                status = BrxPropertyCheckBox.getPropertyValue(ref bValue, mName.StringValue, groupNameArray);
            }

            // no error
            if (status == BrxEnums.ResultStatus.kOk)
            {
                fieldDataBoolean.Value = bValue;
                fieldDataBoolean.ValueNotSet = false;

                // update the modified data list
                qtyData.ModifiedFields.addSorted((int)mDataField);
            }

            // A failed read leaves the field data untouched but still returns kOk.
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Retrieve data from objects
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            BrxEnums.ResultStatus status = BrxEnums.ResultStatus.kOk;

            if (context == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // For XML only the parser is checked. No value is read, and the method returns kOk.
            if (context.Type == BrxEnums.PersistencyType.kXML)
            {
                if (context.XMLParser == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }
            }
            else if (context.Type == BrxEnums.PersistencyType.kElementParameters)
            {
                BrxParameterBufferData parameterBufferData;

                parameterBufferData = context.BufferData;

                bool bValue = false;
                // The quantity data comes from AdditionalData here, not ExtraData as in the dialog
                // methods. Another type throws on the cast.
                BrxQuantityData qtyData = (BrxQuantityData)context.AdditionalData;

                if (qtyData == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::getParameters, context additional data must be BrxQuantityData!");
                    return BrxEnums.ResultStatus.kInvalidInput;
                }

                if (parameterBufferData == null)
                {
                    return BrxEnums.ResultStatus.kNullReference;
                }

                // Unlike the dialog methods, there is no bounds check on mnDataIndex here.
                BrxFieldData fieldData = qtyData.FieldArray[mnDataIndex];
                if (fieldData != null && fieldData.GetType() == typeof(BrxFieldDataBoolean))
                {
                    BrxFieldDataBoolean fieldDataBoolean = qtyData.FieldArray[mnDataIndex] as BrxFieldDataBoolean;

                    if (fieldDataBoolean == null)
                    {
                        return BrxEnums.ResultStatus.kNullReference;
                    }

                    // Reads one boolean from the buffer into the field and marks it as set. The
                    // buffer's status becomes the result of the method.
                    status = parameterBufferData.getParameter(ref bValue);

                    fieldDataBoolean.Value = bValue;
                    fieldDataBoolean.ValueNotSet = false;
                }
                else
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::getParameters, invalid field data type!");
                    return BrxEnums.ResultStatus.kInvalidInput;
                }
            }

            return status;
        }

        /// <summary>
        /// Store data to objects
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            BrxEnums.ResultStatus status = BrxEnums.ResultStatus.kOk;

            if (context == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // XML writes nothing. Only element parameters store the value.
            if (context.Type != BrxEnums.PersistencyType.kXML)
            {
                if (context.Type == BrxEnums.PersistencyType.kElementParameters)
                {
                    BrxParameterBufferData parameterBufferData;

                    parameterBufferData = context.BufferData;
                    BrxQuantityData qtyData = (BrxQuantityData)context.AdditionalData;

                    if (qtyData == null)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setParameters, context additional data must be BrxQuantityData!");
                        return BrxEnums.ResultStatus.kInvalidInput;
                    }

                    if (parameterBufferData == null)
                    {
                        return BrxEnums.ResultStatus.kNullReference;
                    }
                    BrxFieldData fieldData = qtyData.FieldArray[mnDataIndex];

                    if (fieldData != null && fieldData.GetType() == typeof(BrxFieldDataBoolean))
                    {
                        BrxFieldDataBoolean fieldDataBoolean = qtyData.FieldArray[mnDataIndex] as BrxFieldDataBoolean;

                        if (fieldDataBoolean == null)
                        {
                            return BrxEnums.ResultStatus.kNullReference;
                        }

                        // Writes the Fields id as a short and then the value. getParameters reads
                        // only the boolean, so the id in front of it is not consumed there.
                        parameterBufferData.addParameter((short)mDataField);
                        // The method returns the status of the value write.
                        status = parameterBufferData.addParameter(fieldDataBoolean.Value);
                    }
                    else
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setParameters, invalid field data type!");
                        return BrxEnums.ResultStatus.kInvalidInput;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Create a fieldData
        /// </summary>
        /// <returns></returns>
        public override BrxFieldData createFieldData()
        {
            // Gives the matching field-data type for this definition, which the type checks in the
            // methods above require.
            return new BrxFieldDataBoolean();
        }

        /// <summary>
        /// Copy field - take into account not available
        /// </summary>
        /// <param name="fieldDataTo"></param>
        /// <param name="fieldDataFrom"></param>
        public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
        {
            // Both objects must cast to BrxFieldDataBoolean. If either does not, nothing is copied
            // and nothing reports it. The context argument is not read.
            BrxFieldDataBoolean fieldDataToBoolean = fieldDataTo as BrxFieldDataBoolean;
            BrxFieldDataBoolean fieldDataFromBoolean = fieldDataFrom as BrxFieldDataBoolean;

            if (fieldDataToBoolean != null && fieldDataFromBoolean != null)
            {
                fieldDataToBoolean.Value = fieldDataFromBoolean.Value;
                // ValueNotSet is copied with the value, so a source that was never set stays unset
                // in the copy.
                fieldDataToBoolean.ValueNotSet = fieldDataFromBoolean.ValueNotSet;
            }
        }

        //==================================================================================
        // accesssors
        public bool DefaultValue
        {
            // Marshals the bool as one byte across interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbDefaultValue;
            }

            // Same one-byte marshalling for the value being set.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbDefaultValue = value;
            }
        }

        /// <summary>
        /// createProperties, setDataToDialog and getDataFromDialog each read this on every call to
        /// pick their helpers. It has to keep the same value between creating the properties and
        /// filling or reading them.
        /// </summary>
        public EFormatType UiFormatType
        {
            get
            {
                return mUiFormatType;
            }

            set
            {
                mUiFormatType = value;
            }
        }

        //==================================================================================
        //
        // Protected data
        //
        // UI data
        // default values if not set
        bool mbDefaultValue;

        // display format
        EFormatType mUiFormatType;
    }
}
