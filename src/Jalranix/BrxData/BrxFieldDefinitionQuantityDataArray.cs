/*
 * Defines a field whose value is a list of quantity-data items, together with the field-data class
 * that holds that list. The definition finds its own entry in a BrxQuantityData record by
 * mnDataIndex. For dialogs the record comes from the context's ExtraData, and for persistence from
 * AdditionalData. It checks that the entry is a BrxFieldQuantityDataArray before using it. Toward
 * the dialog it either writes one button property or forwards the call to each item in the list,
 * depending on FormatType. For element parameters it writes the field id and then delegates to the
 * list; when reading, it first makes sure the list has a default item of DefaultDataType.
 */
using Jalranix.BrxDiagnosis;
using Jalranix.BrxUtils;
using System;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
    public class BrxFieldDefinitionQuantityDataArray : BrxFieldDefinitionData
    {
        /// <summary>
        /// Owned by the definition and disposed with it in Dispose.
        /// </summary>
        private readonly BrxStringResource mUiText = new BrxStringResource();

        /// <summary>
        /// Only kButton and kAddDataToDialog change what setDataToDialog does; every other value
        /// makes it return Ok without writing a property.
        /// </summary>
        public enum EFormatType
        {
            kAddDataToDialog, // by default
            kButton,
            kAnyData,
            kArrayOfItems,
            kDataString,
            kEditForm,
            kEllipsis,
            kExternalLink,
            kFormatHeaderNone,
            kFormatReadOnlyTextBox,
            kFormatTypeCollapsed,
            kFormatTypeName,
            kMultiValues,
            kMultilineNoSerial,
            kNone,
            kNormal,
            kQuantityArray,
            kQuantityDataList,
            kSize,
            kString,
            kSubareas,
            kTable,
            kTypeAndProperName
        }

        /// <summary>
        /// Type passed to the cache manager in getParameters to get the default item placed on the
        /// list before it reads its parameters.
        /// </summary>
        public DataType DefaultDataType
        {
            get
            {
                return mDefaultDataType;
            }
            set
            {
                mDefaultDataType = value;
            }
        }

        public EFormatType FormatType
        {
            get
            {
                return mFormatType;
            }
            set
            {
                mFormatType = value;
            }
        }

        public BrxStringResource UiText
        {
            get { return mUiText; }
        }

        /// <summary>
        /// Returns Ok without doing any work when the field is not UI-editable. A null context,
        /// property set or group, or a missing property array, gives kInvalidInput. A null record,
        /// an out-of-range index or a wrong entry type gives kInvalidData after a debug message.
        /// </summary>
        public override ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            using BrxPropertyParameters param = new();

            if (!mbUiEditable)
            {
                return ResultStatus.kOk;
            }

            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;

            if (mUiGroupData == null)
                return ResultStatus.kInvalidInput;

            BrxPropertyArray props = null;
            context.Properties.getPropertyArray(ref props, mUiGroupData.Index);
            if (props == null)
                return ResultStatus.kInvalidInput;

            BrxQuantityData qd = null;
            // Real-data path, taken unless the context asks for defaults or marks the data as
            // unavailable.
            if (!context.DefaultData && !context.DataNotAvailable)
            {
                // The cast throws for an ExtraData of another type; only a null value reaches the
                // check below.
                qd = (BrxQuantityData)context.ExtraData;
                if (qd == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setDataToDialog, context extra data must be BrxQuantityData!");
                    return ResultStatus.kInvalidData;
                }
                int i = mnDataIndex;
                // Example: with five entries in FieldArray, index 4 passes this check and index 5
                // is rejected.
                if (i >= qd.FieldArray.Count)
                {
                    BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), i.ToString()));
                    return ResultStatus.kInvalidData;
                }
                BrxFieldQuantityDataArray fd = qd.FieldArray[i] as BrxFieldQuantityDataArray;
                if (fd == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setDataToDialog, invalid field data type!");
                    return ResultStatus.kInvalidData;
                }

                switch (mFormatType)
                {
                    case EFormatType.kButton:
                        {
                            param.setValue(fd.Value, context.Add, isUiReadOnly(qd, context), isUiNotAvailable(qd), null);
                            // Flags kInitialValueNotSet for a list of two or more items; an empty
                            // or one-item list leaves the flag unset.
                            if (fd.Value != null && fd.Value.size() > 1)
                            {
                                param[PropertyParametersStatus.kInitialValueNotSet] = true;
                            }
                            break;
                        }
                    case EFormatType.kAddDataToDialog:
                        {
                            // Set before the loop so each item can reach its parent record through
                            // the context while it writes its own properties.
                            context.ParentDataProperties = qd;

                            // Items that are not BrxIDataProperties are skipped, and the items'
                            // results are not checked; this case returns Ok without writing the
                            // button property.
                            for (int j = 0, n = fd.Value.size(); j < n; ++j)
                            {
                                BrxIDataProperties cd = fd.Value.getAt(j) as BrxIDataProperties;

                                if (cd != null)
                                {
                                    cd.setDataToDialog(context);
                                }
                            }

                            return ResultStatus.kOk;
                        }
                    default:
                        return ResultStatus.kOk;
                }
            }
            else
            {
                // Without real data, only the button format writes a property, with a null value
                // and the context's not-available flag.
                if (mFormatType != EFormatType.kButton)
                {
                    return ResultStatus.kOk;
                }
                param.setValue(null, context.Add, isUiReadOnly(qd, context), context.DataNotAvailable, null);
            }

            // Reached only by the button format, in either branch; the property is found by this
            // field's name inside the group's array.
            BrxPropertyBase.setPropertyValue(mName.StringValue, props, param);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Checks the same preconditions as setDataToDialog but reads nothing back from the dialog.
        /// It returns Ok only when the entry exists and is exactly a BrxFieldQuantityDataArray;
        /// this exact type check rejects subclasses that the as cast in setDataToDialog accepts.
        /// </summary>
        public override ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            if (!mbUiEditable)
            {
                return ResultStatus.kOk;
            }

            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Properties == null)
                return ResultStatus.kInvalidInput;

            if (mUiGroupData == null)
                return ResultStatus.kInvalidInput;

            BrxQuantityData qd = (BrxQuantityData)context.ExtraData;
            if (qd == null)
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setDataToDialog, context extra data must be BrxQuantityData!");
                return ResultStatus.kInvalidData;
            }
            int i = mnDataIndex;
            if (i >= qd.FieldArray.Count)
            {
                BrxUtil.dbgMessage(string.Format("Jalranix ERROR, BrxFieldDefinitionDataBoolean::setDataToDialog, You're trying to access a field that's not defined!. Field name : {0} ; ID : {1}", mName.ToString(), i.ToString()));
                return ResultStatus.kInvalidData;
            }
            BrxFieldData fd = qd.FieldArray[i];
            if ((fd == null) || (fd.GetType() != typeof(BrxFieldQuantityDataArray)))
            {
                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setDataToDialog, invalid field data type!");
                return ResultStatus.kInvalidData;
            }

            return (qd.FieldArray[mnDataIndex] != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// In XML mode it only checks for a parser and returns Ok; in element-parameter mode it
        /// reads the list from context.BufferData.
        /// </summary>
        public override ResultStatus getParameters(BrxPersistencyContext context)
        {
            ResultStatus res = ResultStatus.kOk;
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Type == PersistencyType.kXML)
            {
                if (context.XMLParser == null)
                    return ResultStatus.kInvalidInput;
            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData bu = context.BufferData;

                BrxQuantityData qd = (BrxQuantityData)context.AdditionalData;
                if (qd == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::getParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidData;
                }

                if (bu == null)
                    return ResultStatus.kInvalidInput;

                BrxFieldData fd = qd.FieldArray[mnDataIndex];
                if ((fd == null) || (fd.GetType() != typeof(BrxFieldQuantityDataArray)))
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::getParameters, invalid field data type!");
                    return ResultStatus.kInvalidData;
                }

                BrxFieldQuantityDataArray fdef = qd.FieldArray[mnDataIndex] as BrxFieldQuantityDataArray;
                if (fdef == null)
                    return ResultStatus.kInvalidInput;
                // The items read back are made of the definition's default data type.
                if (fdef.Value.DefaultData == null)
                    fdef.Value.DefaultData = BrxCacheManager.getObject(mDefaultDataType) as BrxICreate;
                res = fdef.Value.getParameters(context);
            }

            return res;
        }

        /// <summary>
        /// Counterpart of getParameters: writes the field id and then the list's own parameters
        /// into the buffer; XML mode writes nothing and returns Ok.
        /// </summary>
        public override ResultStatus setParameters(BrxPersistencyContext context)
        {
            ResultStatus res = ResultStatus.kOk;
            if (context == null)
                return ResultStatus.kInvalidInput;

            if (context.Type == PersistencyType.kXML)
            {

            }
            else if (context.Type == PersistencyType.kElementParameters)
            {
                BrxParameterBufferData bu = context.BufferData;

                BrxQuantityData qd = (BrxQuantityData)context.AdditionalData;
                if (qd == null)
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setParameters, context additional data must be BrxQuantityData!");
                    return ResultStatus.kInvalidData;
                }

                if (bu == null)
                    return ResultStatus.kInvalidInput;

                BrxFieldData fd = qd.FieldArray[mnDataIndex];
                if ((fd == null) || (fd.GetType() != typeof(BrxFieldQuantityDataArray)))
                {
                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldDefinitionQuantityDataArray::setParameters, invalid field data type!");
                    return ResultStatus.kInvalidData;
                }

                BrxFieldQuantityDataArray fdef = qd.FieldArray[mnDataIndex] as BrxFieldQuantityDataArray;
                if (fdef == null)
                    return ResultStatus.kInvalidInput;
                // mDataField is narrowed to short and written ahead of the list's parameters.
                bu.addParameter((short)mDataField);
                res = fdef.Value.setParameters(context);
            }

            return res;
        }

        /// <summary>
        /// Creates the field data of this definition: an empty quantity array (as the other field
        /// definitions create theirs).
        /// </summary>
        public override BrxFieldData createFieldData()
        {
            return new BrxFieldQuantityDataArray();
        }

        /// <summary>
        /// Copies only when both arguments are quantity arrays, passing the context value through
        /// to the list's copyFrom unchanged; a null or mismatched argument leaves the target
        /// untouched.
        /// </summary>
        public override void copyFieldData(BrxFieldData fieldDataTo,
                                        BrxFieldData fieldDataFrom,
                                        int context)
        {
            BrxFieldQuantityDataArray fdTo = fieldDataTo as BrxFieldQuantityDataArray;
            BrxFieldQuantityDataArray fdFrom = fieldDataFrom as BrxFieldQuantityDataArray;

            if ((fdTo != null) && (fdFrom != null))
            {
                fdTo.Value.copyFrom(fdFrom.Value, context);
            }
        }

        /// <summary>
        /// The finally block disposes the UI text even if the base dispose throws; the finalizer
        /// path calls only the base and leaves managed members alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mUiText).Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private DataType mDefaultDataType;
        private EFormatType mFormatType;
    }

    /// <summary>
    /// Holds the list for one record. The list is created with the field, owned by it and disposed
    /// with it; because the field is readonly and initialized, Value never returns null.
    /// </summary>
    class BrxFieldQuantityDataArray : BrxFieldData
    {
        public BrxQuantityDataArray Value { get { return mValue; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    ((IDisposable)mValue).Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        protected readonly BrxQuantityDataArray mValue = new BrxQuantityDataArray();
    }
}
