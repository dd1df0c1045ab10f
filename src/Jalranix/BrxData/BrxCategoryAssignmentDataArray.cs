/*
 * Groups category assignments under one category value: field 0 holds that integer category and
 * field 1 an array whose elements default to BrxCategoryAssignmentData. Its data id is the
 * category value, and CompareTo returns -1 for any input. registerData registers the type with the
 * cache, internationalization and configuration managers and then its field definitions;
 * createInstance only creates the fields, leaving the category to the caller.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    public class BrxCategoryAssignmentDataArray : BrxQuantityData
    {

        /// <summary>
        /// Indices match DataIndex 0 for the category and 1 for the assignment array in
        /// registerFields; kSize is the field count.
        /// </summary>
        public enum EFields
        {
            kNone = -1,

            kRevitCategory = 0,
            kCategoryAssignmentDataArray = 1,
            kSize = 2
        }

        /// <summary>
        /// Private and empty, so instances come from createInstance or createNew.
        /// </summary>
        private BrxCategoryAssignmentDataArray() : base()
        {
        }

        // ##### override functions

        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance gives a bare object for the cache; other values create the fields
            // through createInstance.
            if (newDataType == NewDataType.kNewInstance)
                return new BrxCategoryAssignmentDataArray();
            return createInstance();
        }

        /// <summary>
        /// Returns -1 whatever object and context are passed, so an instance reports itself as less
        /// than any other.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            return -1;
        }

        /// <summary>
        /// The id is the kRevitCategory value as a boxed Int32; for the array seeded by the
        /// building book data that is the kIdNoSubarea value.
        /// </summary>
        public override object getDataId(int context)
        {
            Int32 id = -1;
            getFieldValue((int)BrxCategoryAssignmentDataArray.EFields.kRevitCategory, ref id);

            return id;
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A priority query only reports the element-data priority and registers nothing.
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            DataType type = getDataType();

            Jalranix.CyvivikData.CyvivikQuantityConfigurationData configuration = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            BrxUtils.BrxCacheManager.registerObject(type, createNew(NewDataType.kNewInstance));
            if (registerContextData != null && registerContextData.InternationalizationManager != null)
                registerContextData.InternationalizationManager.registerQuantityData(type);

            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().registerQuantityData(type, configuration);

            if (configuration != null)
            {
                // Both the category field and the assignment array field are listed for the
                // international standard.
                configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiCategoryAssignmentArrayRevitCategory);
                configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiCategoryAssignmentArrayCategoryAssignments);
            }

            registerFields();
        }

        public override DataType getDataType()
        {
            return DataType.kBbiCategoryAssignmentDataArray;
        }

        // ####### static functions

        public static ResultStatus registerFields()
        {
            ResultStatus res = ResultStatus.kOk;

            BrxFieldsManager fieldManager = BrxFieldsManager.instance();
            // Created before the manager check and used as the enum source of the category field.
            BrxCategoryAssignmentEnumHandleData enumHandleData = new BrxCategoryAssignmentEnumHandleData();
            if (null == fieldManager)
            {
                return ResultStatus.kNullReference;
            }

            // create the group data
            BrxFieldDefinitionGroupData groupData = new BrxFieldDefinitionGroupData();
            if (groupData != null)
            {
                groupData.Name.set("FieldGroupBbiCategoryAssignmentArray", true, Modules.kBrxBase, Culture.kInvalid);
                groupData.Index = 0;
                groupData.TreeLevels = 0; // don't show this group in the UI tree

                res = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiCategoryAssignmentArray, DataType.kBbiCategoryAssignmentDataArray, groupData);

                // Category at data index 0, shown at UI position 1 as an enum item from
                // enumHandleData and editable.
                BrxFieldDefinitionDataInteger pRvtCategoryField = new BrxFieldDefinitionDataInteger();

                if (pRvtCategoryField != null)
                {
                    pRvtCategoryField.Name.set("FieldRevitCategory", true, Modules.kBrxBase, Culture.kInvalid);
                    pRvtCategoryField.UiGroupData = groupData;
                    pRvtCategoryField.UiIndex = 1;
                    pRvtCategoryField.DataIndex = 0;
                    pRvtCategoryField.UiEditable = true;
                    pRvtCategoryField.UiReadOnly = false;
                    pRvtCategoryField.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
                    pRvtCategoryField.EnumHandleData = enumHandleData;

                    res = fieldManager.addFieldDefinition(Fields.kBbiCategoryAssignmentArrayRevitCategory, pRvtCategoryField);
                }


                // Assignment array at data index 1, not editable in the UI; its elements default
                // to the single-family data type that the building book getParameters adds.
                BrxFieldDefinitionQuantityDataArray pSubareasField = new BrxFieldDefinitionQuantityDataArray();

                if (pSubareasField != null)
                {
                    pSubareasField.Name.set("FieldSubareas", true, Modules.kBrxBase, Culture.kInvalid);
                    pSubareasField.UiGroupData = groupData;
                    pSubareasField.DataIndex = 1;
                    pSubareasField.UiEditable = false;
                    pSubareasField.DefaultDataType = DataType.kBbiCategoryAssignmentData;

                    res = fieldManager.addFieldDefinition(Fields.kBbiCategoryAssignmentArrayCategoryAssignments, pSubareasField);
                }

            }


            // Returns the status of the last add call made.
            return res;
        }

        /// <summary>
        /// Creates the fields for the international standard only; kRevitCategory must be set by
        /// the caller for getCategoryAssignmentDataArray to find the array.
        /// </summary>
        public static BrxCategoryAssignmentDataArray createInstance()
        {
            BrxCategoryAssignmentDataArray result = new BrxCategoryAssignmentDataArray();
            if (null == result)
                return null;

            result.createFields((int)BuildingBookStandard.kInternational);

            return result;
        }
    }
}
