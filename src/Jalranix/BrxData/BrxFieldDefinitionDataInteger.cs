/*
 * Describes one integer field of a quantity and moves its value between a BrxFieldDataInteger
 * entry in a BrxQuantityData field array, a property dialog, and element parameter buffers.
 * createProperties must run first: it creates the property in its group's property array, which
 * setDataToDialog and getDataFromDialog then look up again. mnDataIndex picks the entry in the
 * field array. mUiFormatType decides whether the value appears as a plain number or as an enum
 * item string. mEnumHandleData converts between the two. getParameters and setParameters write and
 * read the value as one integer, with -9999 marking a value that was never set.
 */
using System;
using System.Linq;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxParameters;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Integer field definition. Its methods operate on the shared field array carried by the
    /// context rather than on data stored here, so one definition serves every quantity that has a
    /// field at mnDataIndex.
    /// </summary>
    public class BrxFieldDefinitionDataInteger : BrxFieldDefinitionData
    {
        /// <summary>
        /// Only kNumber, kEnumItem and kListEnumItem are handled by the switches below. With any
        /// other value createProperties creates no property and returns kInvalidInput,
        /// getDataFromDialog stores nothing, and setDataToDialog writes no property value.
        /// </summary>
        public enum EFormatType
        {
            kNumber,
            kEnumItem,
            kListEnumItem,
            kBrxEnumHandle,
            kCustomFormat,
            kDecimal,
            kEnumHandle,
            kFormatDefault,
            kFormatTypeCombo,
            kHandleEnums,
            kHex,
            kNone,
            kText,
            kUiNoExpansion
        }

        /// <summary>
        /// Value shown in the dialog when the context asks for default data or reports that data is
        /// not available; it is never written into the field entry itself.
        /// </summary>
        private int mnDefaultValue;
        private EFormatType mUiFormatType;
        /// <summary>
        /// Converts between stored integers and enum item strings for the kEnumItem and
        /// kListEnumItem formats. When null, those formats show an empty string or an empty list,
        /// and edits from the dialog are dropped.
        /// </summary>
        private BrxEnumHandleData mEnumHandleData;

        /// <summary>
        /// A new definition is an int field with default 0, shown as a plain number, with no enum
        /// conversion until EnumHandleData is assigned.
        /// </summary>
        public BrxFieldDefinitionDataInteger()
        {
            mFieldType = FieldTypes.kInt;
            mnDefaultValue = 0;
            mUiFormatType = EFormatType.kNumber;
            mEnumHandleData = null;
        }

        public int DefaultValue { get => mnDefaultValue; set => mnDefaultValue = value; }
        public EFormatType UiFormatType { get => mUiFormatType; set => mUiFormatType = value; }
        public BrxEnumHandleData EnumHandleData { get => mEnumHandleData; set => mEnumHandleData = value; }

        public override ResultStatus createProperties(BrxPropertiesContext context)
        {
            BrxPropertyBase               oProperty    = null;
            BrxPropertyArray              oPropertyArray = null;
            BrxArray                      oStringArray = null;

            // A field that is not editable in the UI gets no property, and the call still counts
            // as successful.
            if (mbUiEditable == false)
            {
                return ResultStatus.kOk;
            }
            else if (context == null ||
                     context.Properties == null ||
                     mUiGroupData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            else
            {
                // The group's property array is found by name; if it does not exist yet it is
                // created with the group's index, so several fields of the same group share one
                // array.
                context.Properties.getPropertyArray(ref oPropertyArray, mUiGroupData.Name.StringValue);

                if (oPropertyArray == null)
                {
                    context.Properties.createPropertyArray(ref oPropertyArray, mUiGroupData.Name.StringValue, mUiGroupData.Index);

                    if (oPropertyArray == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                }

                switch (mUiFormatType)
                {
                    case EFormatType.kNumber:
                        {
                            oProperty = BrxPropertyInteger.createProperty(mName.StringValue,
                                                                          oPropertyArray,
                                                                          mnUiIndex,
                                                                          mbUiMultiEdit);
                            break;
                        }
                    // kEnumItem shows the converted item as a single string property, with no list
                    // of choices attached.
                    case EFormatType.kEnumItem:
                        {
                            oProperty = BrxPropertyString.createProperty(mName.StringValue,
                                                                         oPropertyArray,
                                                                         mnUiIndex,
                                                                         mbUiMultiEdit);
                            break;
                        }
                    case EFormatType.kListEnumItem:
                        {
                            // The string array is filled with every item string of the enum handle
                            // and passed as the list of choices; it is disposed when the using
                            // block ends, after createProperty returns.
                            using (oStringArray = new BrxArray(false,
                                                               true,
                                                               -1))
                            {
                                mEnumHandleData?.getAllEnumItemStrings(oStringArray);

                                oProperty = BrxPropertyStringList.createProperty(mName.StringValue,
                                                                                 oPropertyArray,
                                                                                 mnUiIndex,
                                                                                 oStringArray,
                                                                                 mbUiMultiEdit);
                            }
                            break;
                        }
                }

                // Reached with a null property when the format type matched no case or the
                // property could not be created.
                if (oProperty == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                else
                {
                    // Ties the property to this field's id so the dialog can map edits back to it.
                    oProperty.DataField = mDataField;

                    for (int i = 0, count = mUiValidationArray.Items.Count; i < count; ++i)
                    {
                        // Only entries that are BrxDataValidation instances are copied; any other
                        // item in the validation array is skipped.
                        if (mUiValidationArray.Items[i] is BrxDataValidation oDataValidation)
                        {
                            oProperty.ValidationArray.add(oDataValidation);
                        }
                    }

                    oProperty.CanBeHidden     = mbUIColumnCanBeHidden;
                    oProperty.VisibleByDefault = mbUIVisibleByDefault;
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Pushes either the default value or the current field value into the property created by
        /// createProperties. All results are gathered in oPropertyParameters, which is disposed
        /// when the method returns.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            using (BrxPropertyParameters    oPropertyParameters = new BrxPropertyParameters())
            {
                BrxQuantityData             oQuantities         = null;
                BrxFieldDataInteger         oField              = null;
                BrxPropertyArray            oProperties         = null;
                BrxPropertyArrayArray       oPropertyArrayArray = null;

                if (mbUiEditable == false)
                {
                    return ResultStatus.kOk;
                }
                else if (context == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                oPropertyArrayArray = context.Properties;

                if (oPropertyArrayArray == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                if (mUiGroupData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // Unlike createProperties and getDataFromDialog, which find the group array by
                // name, this lookup goes by the group's index.
                oPropertyArrayArray.getPropertyArray(ref oProperties, mUiGroupData.Index);

                if (oProperties == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // For default data or unavailable data, mnDefaultValue is passed as an integer
                // whatever the format type. oQuantities is still null at this point when it
                // reaches isUiReadOnly and isUiOverridable.
                if (context.DefaultData || context.DataNotAvailable)
                {
                    oPropertyParameters.setIntValue(mnDefaultValue,
                                                    context.Add,
                                                    isUiReadOnly(oQuantities, context),
                                                    context.DataNotAvailable,
                                                    null);
                    oPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = isUiOverridable(oQuantities, context);
                }
                else
                {
                    // A direct cast: ExtraData of another type throws InvalidCastException, and
                    // only a null ExtraData takes the branch below.
                    oQuantities = (BrxQuantityData)context.ExtraData;

                    if (oQuantities == null)
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setDataToDialog, context extra data must be BrxQuantityData!");
                        return ResultStatus.kInvalidData;
                    }
                    else if (mnDataIndex >= oQuantities.FieldArray.Count)
                    {
                        int nDataIndex = mnDataIndex;
                        BrxUtil.dbgMessage($"Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {mName.ToString()} ; ID : {nDataIndex.ToString()}");
                        return ResultStatus.kInvalidData;
                    }
                    else
                    {
                        BrxFieldData oData = oQuantities.FieldArray[mnDataIndex];

                        // The exact type is required, so an entry of a class derived from
                        // BrxFieldDataInteger is rejected as well.
                        if (oData == null || oData.GetType() != typeof(BrxFieldDataInteger))
                        {
                            BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setDataToDialog, invalid field data type!");
                            return ResultStatus.kInvalidData;
                        }
                        else
                        {
                            oField = oQuantities.FieldArray[mnDataIndex] as BrxFieldDataInteger;

                            if (oField == null)
                            {
                                return ResultStatus.kInvalidInput;
                            }
                            else
                            {
                                switch (mUiFormatType)
                                {
                                    case EFormatType.kNumber:
                                        {
                                            oPropertyParameters.setIntValue(oField.Value,
                                                                            context.Add,
                                                                            isUiReadOnly(oQuantities, context),
                                                                            isUiNotAvailable(oQuantities),
                                                                            null);
                                            oPropertyParameters[PropertyParametersStatus.kCanBeOverriden] = isUiOverridable(oQuantities, context);
                                            break;
                                        }
                                    // Enum formats send the item string instead of the number. The
                                    // overridable flag is not set for them, unlike the kNumber
                                    // branch.
                                    case EFormatType.kEnumItem:
                                    case EFormatType.kListEnumItem:
                                        {
                                            // Stays empty when there is no enum handle, so the
                                            // property then shows a blank value.
                                            string sEnumString = "";

                                            if (mEnumHandleData != null)
                                            {
                                                sEnumString = mEnumHandleData.convertEnumItemToString(oField.Value);
                                            }

                                            oPropertyParameters.setStringValue(sEnumString,
                                                                               context.Add,
                                                                               isUiReadOnly(oQuantities, context),
                                                                               isUiNotAvailable(oQuantities));
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }

                // The prepared parameters are written to the property with the field's name; no
                // property value is written for any other format type.
                switch (mUiFormatType)
                {
                    case EFormatType.kNumber:
                    case EFormatType.kEnumItem:
                        {
                            BrxPropertyBase.setPropertyValue(mName.StringValue, oProperties, oPropertyParameters);
                            break;
                        }
                    case EFormatType.kListEnumItem:
                        {
                            BrxPropertyBase.setPropertyValue(mName.StringValue, oProperties, oPropertyParameters);
                            break;
                        }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the edited property value back into the field entry. It stores a value only when
        /// the property read succeeds, and marks the field as modified. A failed read leaves the
        /// entry unchanged, and the method still returns kOk.
        /// </summary>
        public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            BrxQuantityData      oQuantities         = null;
            BrxFieldDataInteger  oData               = null;
            BrxPropertyArray     oProperties         = null;
            BrxPropertyArrayArray oPropertyArrayArray = null;
            string               sValue          = null;
            int                  nValue          = 0;

            if (mbUiEditable == false)
            {
                return ResultStatus.kOk;
            }
            else if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            oPropertyArrayArray = context.Properties;

            if (oPropertyArrayArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mUiGroupData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Same cast rule as in setDataToDialog: a wrong ExtraData type throws, and only null
            // is reported here.
            oQuantities = (BrxQuantityData)context.ExtraData;

            if (oQuantities == null)
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setDataToDialog, context extra data must be BrxQuantityData!");
                return ResultStatus.kInvalidData;
            }
            else if (mnDataIndex >= oQuantities.FieldArray.Count)
            {
                int nDataIndex = mnDataIndex;
                BrxUtil.dbgMessage($"Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {mName.ToString()} ; ID : {nDataIndex.ToString()}");
                return ResultStatus.kInvalidData;
            }
            else
            {
                BrxFieldData oFieldData = oQuantities.FieldArray[mnDataIndex];

                if (oFieldData == null || oFieldData.GetType() != typeof(BrxFieldDataInteger))
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setDataToDialog, invalid field data type!");
                    return ResultStatus.kInvalidData;
                }
                else
                {
                    oData = oQuantities.FieldArray[mnDataIndex] as BrxFieldDataInteger;

                    if (oData == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    else
                    {
                        // The group array is looked up by name, matching how createProperties
                        // registered it.
                        oPropertyArrayArray.getPropertyArray(ref oProperties, mUiGroupData.Name.StringValue);

                        if (oProperties == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }

                        switch (mUiFormatType)
                        {
                            case EFormatType.kNumber:
                                {
                                    // On success the value is stored and ValueNotSet is cleared.
                                    // The field id is inserted into ModifiedFields with addSorted,
                                    // so the list stays ordered.
                                    if (BrxPropertyInteger.getPropertyValue(ref nValue, mName.StringValue, oProperties, true) == ResultStatus.kOk)
                                    {
                                        oData.Value = nValue;
                                        oData.ValueNotSet = false;
                                        oQuantities.ModifiedFields.addSorted((int)mDataField);
                                    }
                                    break;
                                }
                            case EFormatType.kEnumItem:
                            case EFormatType.kListEnumItem:
                                {
                                    // Reset so that a previous value cannot leak into this read.
                                    sValue = null;

                                    if (BrxPropertyString.getPropertyValue(ref sValue, mName.StringValue, oProperties) == ResultStatus.kOk)
                                    {
                                        // Without an enum handle the string cannot be converted
                                        // back, so the edit is dropped and the field is not
                                        // recorded as modified.
                                        if (mEnumHandleData != null)
                                        {
                                            oData.Value = mEnumHandleData.convertStringToEnumItem(sValue);
                                            oData.ValueNotSet = false;
                                            oQuantities.ModifiedFields.addSorted((int)mDataField);
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Restores the field value from persisted data. The XML path only checks that a parser
        /// exists; it reads nothing and returns kOk.
        /// </summary>
        public override ResultStatus getParameters(BrxPersistencyContext context)
        {
            BrxFieldDataInteger oField      = null;
            BrxQuantityData     oQuantities = null;
            BrxFieldData        oFieldData  = null;
            int                 nValue      = 0;
            BrxParameterBufferData oBufferData = null;
            ResultStatus          eResultStatus = ResultStatus.kOk;

            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            else if (context.Type == PersistencyType.kXML)
            {
                if (context.XMLParser == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                oBufferData = context.BufferData;
                nValue      = 0;

                // Direct cast as in the dialog methods; a non-null AdditionalData of another type
                // throws instead of returning kInvalidData.
                oQuantities = (BrxQuantityData)context.AdditionalData;

                if (oQuantities == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::getParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidData;
                }
                else if (oBufferData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                else
                {
                    // mnDataIndex is not range-checked here, so the indexer handles an index
                    // outside FieldArray.
                    oFieldData = oQuantities.FieldArray[mnDataIndex];

                    if (oFieldData == null || oFieldData.GetType() != typeof(BrxFieldDataInteger))
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::getParameters, invalid field data type!");
                        return ResultStatus.kInvalidData;
                    }
                    else
                    {
                        oField = oQuantities.FieldArray[mnDataIndex] as BrxFieldDataInteger;

                        if (oField == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }
                        else
                        {
                            // Reads a single integer; the field id written first by setParameters
                            // is not read by this method. The value is applied below without
                            // checking eResultStatus, which is only returned to the caller.
                            eResultStatus = oBufferData.getParameter(ref nValue);

                            // -9999 is the marker setParameters writes for an unset value. In that
                            // case Value becomes 0 and ValueNotSet keeps whatever it held; any
                            // other number, e.g. 42, is stored and ValueNotSet is cleared.
                            if (BrxUtilDb.compare(-9999, nValue) != CompareStatus.kEquals)
                            {
                                oField.Value      = nValue;
                                oField.ValueNotSet = false;
                            }
                            else
                            {
                                oField.Value = 0;
                            }
                        }
                    }
                }
            }

            return eResultStatus;
        }

        /// <summary>
        /// Writes the field id followed by its value to the parameter buffer. For XML nothing is
        /// written here and kOk is returned.
        /// </summary>
        public override ResultStatus setParameters(BrxPersistencyContext context)
        {
            BrxFieldDataInteger oField         = null;
            BrxQuantityData     oQuantities    = null;
            BrxParameterBufferData oBufferData    = null;
            ResultStatus        eResultStatus = ResultStatus.kOk;

            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }
            else if (context.Type == PersistencyType.kXML)
            {
                // do nothing here
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                oBufferData = context.BufferData;
                // Direct cast as in getParameters: a wrong AdditionalData type throws rather than
                // reaching the null check.
                oQuantities = (BrxQuantityData)context.AdditionalData;

                if (oQuantities == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidData;
                }
                else if (oBufferData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                else
                {
                    BrxFieldData oData = oQuantities.FieldArray[mnDataIndex];

                    if (oData == null || oData.GetType() != typeof(BrxFieldDataInteger))
                    {
                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionDataInteger::setParameters, invalid field data type!");
                        return ResultStatus.kInvalidData;
                    }
                    else
                    {
                        oField = oQuantities.FieldArray[mnDataIndex] as BrxFieldDataInteger;

                        if (oField == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }
                        else
                        {
                            // The id goes first as a short. Its write status is not kept; only the
                            // status of the value write is returned.
                            oBufferData.addParameter((short)mDataField);

                            // An unset field is written as -9999, which getParameters turns back
                            // into Value 0. A set value that happens to equal -9999 is written the
                            // same way and so reads back as unset.
                            if (oField.ValueNotSet)
                            {
                                eResultStatus = oBufferData.addParameter(-9999);
                            }
                            else
                            {
                                eResultStatus = oBufferData.addParameter(oField.Value);
                            }
                        }
                    }
                }
            }

            return eResultStatus;
        }

        /// <summary>
        /// Creates the field entry type that the other methods require at mnDataIndex, so entries
        /// made here pass their exact-type checks.
        /// </summary>
        public override BrxFieldData createFieldData()
        {
            return new BrxFieldDataInteger();
        }

        /// <summary>
        /// Copies the value together with its unset flag, so an unset source stays unset in the
        /// target. If either argument is not a BrxFieldDataInteger, nothing is copied and no error
        /// is reported.
        /// </summary>
        public override void copyFieldData(BrxFieldData fieldDataTo, BrxFieldData fieldDataFrom, int context)
        {
            BrxFieldDataInteger oDataTo   = fieldDataTo as BrxFieldDataInteger;
            BrxFieldDataInteger oDataFrom = fieldDataFrom as BrxFieldDataInteger;

            if (oDataTo != null && oDataFrom != null)
            {
                oDataTo.Value      = oDataFrom.Value;
                oDataTo.ValueNotSet = oDataFrom.ValueNotSet;
            }
        }
    }
}
