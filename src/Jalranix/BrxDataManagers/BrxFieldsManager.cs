/*
 * A single shared registry for field metadata, reached through instance(). It keeps field
 * definitions indexed by the Fields enum, group definitions indexed by FieldGroups and also by
 * DataType, and a set of shared validators. The constructor sizes the lists once. Field slots all
 * point to the shared placeholder BrxFieldDefinitionData.mDefaultData, and group slots start as
 * null. Registration puts data into those slots, and lookups treat the placeholder as "not
 * registered". reset reloads the localized names of all registered entries for the current UI
 * culture. The constructor needs BrxUiManager.instance() to supply the standard validators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Manager that handles all fields for Rx components : batten, hardware, all.
    /// </summary>
    public class BrxFieldsManager
    {
        // Get the singleton instance
        public static BrxFieldsManager instance()
        {
            // The instance is created on the first call and reused after that.
            if (mInstance == null)
            {
                mInstance = new BrxFieldsManager();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BrxFieldsManager()
        {
            // The list sizes are fixed here. Only the indexers write to them later, so the counts
            // never change.
            int i;

            // instanciate the arrays with the maximum number of elements they will have to handle
            mFieldDefinitionArray = new List<BrxFieldDefinitionData>();
            mFieldDefinitionGroupArray = new List<BrxFieldDefinitionGroupData>();
            mFieldDefinitionGroupArrayByDataType = new List<BrxFieldDefinitionGroupData>();
            // Adds 472 entries, so Fields values 0 to 471 are valid indexes, and 472 or more is
            // rejected as out of range.
            for (i = 472; --i >= 0;)
            {
                // Every slot holds the same placeholder object. addFieldDefinition and
                // checkFieldDefinition compare by reference to tell an empty slot from a
                // registered one.
                mFieldDefinitionArray.Add(BrxFieldDefinitionData.mDefaultData);
            }
            // 51 group slots indexed by FieldGroups, each null until registered.
            for (i = 51; --i >= 0;)
            {
                mFieldDefinitionGroupArray.Add(null);
            }
            // 50 group slots indexed by DataType, filled only as a side effect of
            // addFieldDefinitionGroup.
            for (i = 50; --i >= 0;)
            {
                mFieldDefinitionGroupArrayByDataType.Add(null);
            }

            // init properties validation
            mValidatorLength = BrxUiManager.instance().getStdLengthValidator();
            mValidatorLength.ErrorProvider = new BrxErrorProvider();
            mValidatorLength.ErrorProvider.Validator = mValidatorLength;

            mValidatorArea = BrxUiManager.instance().getStdAreaValidator();
            mValidatorArea.ErrorProvider = new BrxErrorProvider();
            mValidatorArea.ErrorProvider.Validator = mValidatorArea;

            mValidatorVolume = BrxUiManager.instance().getStdVolumeValidator();
            mValidatorVolume.ErrorProvider = new BrxErrorProvider();
            mValidatorVolume.ErrorProvider.Validator = mValidatorVolume;

            mValidatorBool = new BrxDataValidationBool();
            mValidatorBool.ErrorProvider = new BrxErrorProvider();
            mValidatorBool.ErrorProvider.Validator = mValidatorBool;

            // The array validators are built here instead of coming from the UI manager. Their
            // Unit is set to length or slope.
            mValidatorForArrayLength = new BrxDataValidationForArray();
            mValidatorForArrayLength.Unit = BrxEnums.Units.kLength;
            mValidatorForArrayLength.ErrorProvider = new BrxErrorProvider();
            mValidatorForArrayLength.ErrorProvider.Validator = mValidatorForArrayLength;

            mValidatorForArraySlope = new BrxDataValidationForArray();
            mValidatorForArraySlope.Unit = BrxEnums.Units.kSlope;
            mValidatorForArraySlope.ErrorProvider = new BrxErrorProvider();
            mValidatorForArraySlope.ErrorProvider.Validator = mValidatorForArraySlope;
        }

        /// <summary>
        /// Add a new field definition
        /// </summary>
        /// <param name="field"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public BrxEnums.ResultStatus addFieldDefinition(BrxEnums.Fields field,
                                                        BrxFieldDefinitionData data)
        {
            // check input data
            if (data == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // check if the given field is within our definition
            if ((uint)field < (uint)mFieldDefinitionArray.Count)
            {
                // check if another definition is already defined at this index
                if (mFieldDefinitionArray[(int)field] != null
                    && !object.ReferenceEquals(mFieldDefinitionArray[(int)field], BrxFieldDefinitionData.mDefaultData))
                {
                    return BrxEnums.ResultStatus.kAlreadyInList;
                }

                mFieldDefinitionArray[(int)field] = data;
                // Gives the definition its own Fields id. createProperties later copies it to the
                // UI property as DataField.
                data.DataField = field;

                return BrxEnums.ResultStatus.kOk;
            }

            return BrxEnums.ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Add a new field definition group
        /// </summary>
        /// <param name="fieldGroup"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public BrxEnums.ResultStatus addFieldDefinitionGroup(BrxEnums.FieldGroups fieldGroup,
                                                             BrxEnums.DataType dataType,
                                                             BrxFieldDefinitionGroupData data)
        {
            // check input data
            if (data == null)
            {
                return BrxEnums.ResultStatus.kNullReference;
            }

            // check if the given field group is within our definition
            if ((uint)fieldGroup < (uint)mFieldDefinitionGroupArray.Count)
            {
                // Unlike field definitions, a group is replaced without any duplicate check, so
                // the last registration wins.
                mFieldDefinitionGroupArray[(int)fieldGroup] = data;
                data.FieldGroup = fieldGroup;

                // The DataType index is optional. A dataType out of range still returns kOk, and
                // the group is stored only by FieldGroups.
                if ((uint)dataType < (uint)mFieldDefinitionGroupArrayByDataType.Count)
                {
                    mFieldDefinitionGroupArrayByDataType[(int)dataType] = data;
                }

                return BrxEnums.ResultStatus.kOk;
            }

            return BrxEnums.ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Get a field definition for the given Jalranix.BrxEnums.Fields
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public BrxFieldDefinitionData getFieldDefinition(BrxEnums.Fields field)
        {
            // For a field that was never registered but is in range, this returns the shared
            // placeholder, not null.
            if ((uint)field < (uint)mFieldDefinitionArray.Count)
            {
                return mFieldDefinitionArray[(int)field];
            }

            return null;
        }

        /// <summary>
        ///  Returns true if the given Jalranix.BrxEnums.Fields is defined
        /// </summary>
        /// <param name="field"></param>
        /// <param name="fieldDefinitionData"></param>
        /// <returns></returns>
        public BrxEnums.ResultStatus checkFieldDefinition(BrxEnums.Fields field,
                                                          ref BrxFieldDefinitionData fieldDefinitionData)
        {
            // Three outcomes: out of range gives kInvalidInput with the ref left unchanged; null
            // or placeholder gives kNotFound; a real definition gives kOk.
            if ((uint)field < (uint)mFieldDefinitionArray.Count)
            {
                // The slot's content is assigned to the ref argument before the test, so on
                // kNotFound the ref may hold the placeholder.
                if ((fieldDefinitionData = mFieldDefinitionArray[(int)field]) == null)
                {
                    return BrxEnums.ResultStatus.kNotFound;
                }

                return object.ReferenceEquals(fieldDefinitionData, BrxFieldDefinitionData.mDefaultData) ?
                    BrxEnums.ResultStatus.kNotFound :
                    BrxEnums.ResultStatus.kOk;
            }

            return BrxEnums.ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Get the definition of a field group
        /// </summary>
        /// <param name="fieldGroup"></param>
        /// <returns></returns>
        public BrxFieldDefinitionGroupData getFieldDefinitionGroup(BrxEnums.FieldGroups fieldGroup)
        {
            // Returns null both for a group out of range and for one never registered.
            if ((uint)fieldGroup < (uint)mFieldDefinitionGroupArray.Count)
            {
                return mFieldDefinitionGroupArray[(int)fieldGroup];
            }

            return null;
        }

        /// <summary>
        /// Get the field group definition for the given data type
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public BrxFieldDefinitionGroupData getFieldDefinitionGroupByDataType(BrxEnums.DataType dataType)
        {
            // The same rules apply to the data-type index. A slot is null when no group was
            // registered with that data type.
            if ((uint)dataType < (uint)mFieldDefinitionGroupArrayByDataType.Count)
            {
                return mFieldDefinitionGroupArrayByDataType[(int)dataType];
            }

            return null;
        }

        /// <summary>
        /// Reset all
        /// </summary>
        public void reset()
        {
            int i, j;
            int fieldDefCount = mFieldDefinitionArray.Count;
            int fieldGroupDefCount = mFieldDefinitionGroupArray.Count;
            // The culture is read once, so every name in this pass is reset to the same language.
            Jalranix.BrxEnums.Culture lang = BrxLocalisation.getUiCulture();

            // field groups
            for (j = 0; j < fieldGroupDefCount; ++j)
            {
                BrxFieldDefinitionGroupData fieldGroup = mFieldDefinitionGroupArray[j];
                if (fieldGroup != null)
                {
                    // Group names are reset first, then field names. Empty group slots are
                    // skipped.
                    fieldGroup.Name.reset(lang);
                }
            }

            // and the fields
            for (i = 0; i < fieldDefCount; ++i)
            {
                BrxFieldDefinitionData fieldDef = mFieldDefinitionArray[i];
                if (fieldDef != null)
                {
                    // Unregistered slots hold the shared placeholder, so its name is reset once
                    // for each empty slot.
                    fieldDef.Name.reset(lang);
                    if (fieldDef.UiShowWhenValueNotSet != null)
                    {
                        // The show-when-not-set text is reset only when it is a BrxStringResource.
                        // Other types are left as they are.
                        BrxStringResource showWhenNotSet = fieldDef.UiShowWhenValueNotSet as BrxStringResource;
                        if (showWhenNotSet != null)
                        {
                            showWhenNotSet.reset(lang);
                        }
                    }
                }
            }
        }

        // validator wrapper accesssors
        public BrxDataValidation ValidatorLength
        {
            // Replacing a validator through a setter does not give it an error provider. Only the
            // constructor wires those.
            get { return mValidatorLength; }
            set { mValidatorLength = value; }
        }

        public BrxDataValidation ValidatorArea
        {
            get { return mValidatorArea; }
            set { mValidatorArea = value; }
        }

        public BrxDataValidation ValidatorVolume
        {
            get { return mValidatorVolume; }
            set { mValidatorVolume = value; }
        }

        public BrxDataValidationBool ValidatorBool
        {
            get { return mValidatorBool; }
            set { mValidatorBool = value; }
        }

        public BrxDataValidationForArray ValidatorForArrayLength
        {
            get { return mValidatorForArrayLength; }
            set { mValidatorForArrayLength = value; }
        }

        public BrxDataValidationForArray ValidatorForArraySlope
        {
            get { return mValidatorForArraySlope; }
            set { mValidatorForArraySlope = value; }
        }

        //==================================================================================
        //
        // Singleton data
        //
        // the instance
        private static BrxFieldsManager mInstance = null;

        //==================================================================================
        //
        // Protected data
        //

        // field definition array
        private readonly List<BrxFieldDefinitionData> mFieldDefinitionArray;

        // field definition group array
        private readonly List<BrxFieldDefinitionGroupData> mFieldDefinitionGroupArray;

        // field definition group ordered by Jalranix.BrxEnums.DataType
        private readonly List<BrxFieldDefinitionGroupData> mFieldDefinitionGroupArrayByDataType;

        // validators
        private BrxDataValidation mValidatorLength = null;
        /// <summary>
        /// These are set in the constructor. The setters above can replace them, including with
        /// null.
        /// </summary>
        private BrxDataValidation mValidatorArea = null;
        private BrxDataValidation mValidatorVolume = null;
        private BrxDataValidationBool mValidatorBool = null;
        private BrxDataValidationForArray mValidatorForArrayLength = null;
        private BrxDataValidationForArray mValidatorForArraySlope = null;
    }
}
