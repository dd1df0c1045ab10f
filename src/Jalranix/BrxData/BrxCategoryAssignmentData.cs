/*
 * Stores one family's category assignment: a family name string and an integer category shown in
 * the UI as a list of enum items, plus an IsUsedInProject flag that is not one of its fields.
 * registerData registers the type with the cache, internationalization and configuration managers,
 * then registers its field group and two field definitions. createInstance creates the fields for
 * the international standard.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
    public class BrxCategoryAssignmentData : BrxQuantityIntIdData
    {

        /// <summary>
        /// Indices match DataIndex 0 for the family name and 1 for the category in registerFields;
        /// kSize is the field count.
        /// </summary>
        public enum EFields
        {
            kNone = -1,

            kFamilyName = 0,
            kJALRANIXCategory = 1,
            kSize = 2
        }

        /// <summary>
        /// Not among EFields and starts false; the building book getParameters sets it to true for
        /// entries whose generic model family exists in the document.
        /// </summary>
        private bool mbIsUsedInProject;

        public bool IsUsedInProject
        {
            get { return mbIsUsedInProject; }
            set { mbIsUsedInProject = value; }
        }

        private BrxCategoryAssignmentData() : base()
        {
            mbIsUsedInProject = false;
        }

        // ##### override functions

        public override object createNew(NewDataType newDataType)
        {
            // kNewInstance gives a bare object for the cache; other values create the fields
            // through createInstance.
            if (newDataType == NewDataType.kNewInstance)
                return new BrxCategoryAssignmentData();
            return createInstance();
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
                // Both fields are listed for the international standard.
                configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiCategoryAssignmentFamilyName);
                configuration.addField(BuildingBookStandard.kInternational, Fields.kBbiCategoryAssignmentJALRANIXCategory);
            }

            registerFields();
        }

        public override DataType getDataType()
        {
            return DataType.kBbiCategoryAssignmentData;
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
                groupData.Name.set("FieldGroupBbiCategoryAssignment", true, Modules.kBrxBase, Culture.kInvalid);
                groupData.Index = 0;
                groupData.TreeLevels = 0; // don't show this group in the UI tree

                res = fieldManager.addFieldDefinitionGroup(FieldGroups.kBbiCategoryAssignment, DataType.kBbiCategoryAssignmentData, groupData);

                // Family name at data index 0, shown at UI position 2 and marked read-only.
                BrxFieldDefinitionDataString pFamilyField = new BrxFieldDefinitionDataString();

                if (pFamilyField != null)
                {
                    pFamilyField.Name.set("FieldFamily", true, Modules.kBrxBase, Culture.kInvalid);
                    pFamilyField.UiGroupData = groupData;
                    pFamilyField.UiIndex = 2;
                    pFamilyField.DataIndex = 0;
                    pFamilyField.UiEditable = true;
                    pFamilyField.UiReadOnly = true;

                    res = fieldManager.addFieldDefinition(Fields.kBbiCategoryAssignmentFamilyName, pFamilyField);
                }

                // Category at data index 1, shown at UI position 3 as a list of enum items from
                // enumHandleData; it can be edited, also for several entries at once.
                BrxFieldDefinitionDataInteger pEnumField = new BrxFieldDefinitionDataInteger();

                if (pEnumField != null)
                {
                    pEnumField.Name.set("FieldCategorizeAs", true, Modules.kBrxBase, Culture.kInvalid);
                    pEnumField.UiGroupData = groupData;
                    pEnumField.UiIndex = 3;
                    pEnumField.DataIndex = 1;
                    pEnumField.UiEditable = true;
                    pEnumField.UiReadOnly = false;
                    pEnumField.UiMultiEdit = true;
                    pEnumField.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kListEnumItem;
                    pEnumField.EnumHandleData = enumHandleData;

                    res = fieldManager.addFieldDefinition(Fields.kBbiCategoryAssignmentJALRANIXCategory, pEnumField);
                }
            }


            // Returns the status of the last add call made.
            return res;
        }

        /// <summary>
        /// Creates the fields for the international standard; the family name and category are set
        /// afterwards by the caller, as the building book getParameters does.
        /// </summary>
        public static BrxCategoryAssignmentData createInstance()
        {
            BrxCategoryAssignmentData result = new BrxCategoryAssignmentData();
            if (null == result)
                return null;

            result.createFields((int)BuildingBookStandard.kInternational);

            return result;
        }
    }
}
