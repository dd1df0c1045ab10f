using Jalranix.BrxDataManagers;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
    /// @brief Base class of the window, door and opening data: the element data with the field
    /// indexes the three share (their own fields start at 11).
    public class BrxWDOBaseData : BrxQuantityElementBaseData
    {
        /// @brief Class default constructor.
        public BrxWDOBaseData() : base()
        {
        }

        /// @brief Registers the definitions of the shared fields (the kBbiWDO* group), once for
        /// the three data classes, as the element base data registers its own. Each of the three
        /// lists these fields first in its configuration; the configuration is ordered by data
        /// index, so they take positions 0 to 10 and the class's own fields follow from 11.
        /// @param[io] registerContextData Context register data.
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData;
                return;
            }

            // Register data in upper hierarchy
            base.registerData(registerContextData);

            BrxFieldsManager mgr = BrxFieldsManager.instance();
            if (mgr == null) return;

            BrxFieldDefinitionGroupData group = new BrxFieldDefinitionGroupData();
            group.Name.set("FieldGroupBbiWDO", false, Modules.kNone, Culture.kInvalid);
            group.Index = 0;
            group.TreeLevels = 0;
            // The group serves three data types, so it is kept by group only (no data type).
            mgr.addFieldDefinitionGroup(FieldGroups.kBbiWDO, DataType.kInvalid, group);

            BrxFieldDefinitionDataString name = new BrxFieldDefinitionDataString();
            name.Name.set("FieldElement", true, Modules.kBrxBase, Culture.kInvalid);
            name.UiGroupData = group;
            name.UiIndex = (int)EFields.kType;
            name.DataIndex = (int)EFields.kType;
            name.UiEditable = true;
            name.UiProcessReadOnly = true;
            name.UiMultiEdit = true;
            name.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
            mgr.addFieldDefinition(Fields.kBbiWDOName, name);

            BrxFieldDefinitionDataElementId level = new BrxFieldDefinitionDataElementId();
            level.Name.set("FieldLevel", true, Modules.kBrxBase, Culture.kInvalid);
            level.UiGroupData = group;
            level.UiIndex = (int)EFields.kLevel;
            level.DataIndex = (int)EFields.kLevel;
            level.UiEditable = true;
            level.UiReadOnly = true;
            level.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kName;
            mgr.addFieldDefinition(Fields.kBbiWDOLevel, level);

            BrxFieldDefinitionDataIntegerArray quantityIds = new BrxFieldDefinitionDataIntegerArray();
            quantityIds.Name.set("FieldQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
            quantityIds.UiGroupData = group;
            quantityIds.UiIndex = (int)EFields.kQuantityIds;
            quantityIds.DataIndex = (int)EFields.kQuantityIds;
            quantityIds.UiEditable = true;
            quantityIds.Sorted = true;
            mgr.addFieldDefinition(Fields.kBbiWDOQuantityId, quantityIds);

            addDoubleDefinition(mgr, group, Fields.kBbiWDOHeight, "FieldHeight", EFields.kMeasuredHeight, Units.kLength, mgr.ValidatorLength);
            addDoubleDefinition(mgr, group, Fields.kBbiWDOWidth, "FieldWidth", EFields.kMeasuredWidth, Units.kLength, mgr.ValidatorLength);
            addDoubleDefinition(mgr, group, Fields.kBbiWDOArea, "FieldArea", EFields.kQuantity, Units.kArea, mgr.ValidatorArea);
            addDoubleDefinition(mgr, group, Fields.kBbiWDOElementArea, "FieldElementArea", EFields.kElementArea, Units.kArea, mgr.ValidatorArea);
            addDoubleDefinition(mgr, group, Fields.kBbiWDOCircumference, "FieldCircumference", EFields.kCost, Units.kLength, mgr.ValidatorLength);
            addDoubleDefinition(mgr, group, Fields.kBbiWDOElementCircumference, "FieldElementCircumference", EFields.kElementCircumference, Units.kLength, mgr.ValidatorLength);

            BrxFieldDefinitionDataBoolean ignore = new BrxFieldDefinitionDataBoolean();
            ignore.Name.set("FieldIgnore", true, Modules.kBrxBase, Culture.kInvalid);
            ignore.UiGroupData = group;
            ignore.UiIndex = (int)EFields.kOriented;
            ignore.DataIndex = (int)EFields.kOriented;
            ignore.UiEditable = true;
            ignore.UiProcessModified = true;
            ignore.UiProcessReadOnly = true;
            ignore.UiMultiEdit = true;
            ignore.UiValidationArray.add(mgr.ValidatorBool);
            ignore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
            mgr.addFieldDefinition(Fields.kBbiWDOIgnore, ignore);
            group.IgnoreFieldDefinitionData = ignore;

            BrxFieldDefinitionDataIntegerArray hostQuantityIds = new BrxFieldDefinitionDataIntegerArray();
            hostQuantityIds.Name.set("FieldHostQuantityId", true, Modules.kBrxBase, Culture.kInvalid);
            hostQuantityIds.UiGroupData = group;
            hostQuantityIds.UiIndex = (int)EFields.kHostQuantityId;
            hostQuantityIds.DataIndex = (int)EFields.kHostQuantityId;
            hostQuantityIds.UiEditable = true;
            mgr.addFieldDefinition(Fields.kBbiWDOHostQuantityId, hostQuantityIds);
        }

        /// @brief Adds the definition of one measured value (length, area) of the shared group.
        private static ResultStatus addDoubleDefinition(BrxFieldsManager mgr, BrxFieldDefinitionGroupData group, Fields field, string name, EFields index, Units units, BrxDataValidation validator)
        {
            BrxFieldDefinitionDataDouble def = new BrxFieldDefinitionDataDouble();
            def.Name.set(name, true, Modules.kBrxBase, Culture.kInvalid);
            def.UiGroupData = group;
            def.UiIndex = (int)index;
            def.DataIndex = (int)index;
            def.UiEditable = true;
            def.UiProcessModified = true;
            def.UiCanBeOverriden = true;
            def.UiReadOnly = true;
            def.UiProcessReadOnly = true;
            def.UiUnits = units;
            def.UiValidationArray.add(validator);
            return mgr.addFieldDefinition(field, def);
        }

        /// @brief The quantity ids and the host's quantity ids by their general fields.
        public override ResultStatus getGeneralFieldValueExt(int nIndex, ref Jalranix.BrxUtils.BrxIntArray intArray)
        {
            if (nIndex == (int)GeneralFields.kQuantityId)
                return getFieldValueExt((int)EFields.kQuantityIds, ref intArray);
            if (nIndex == (int)GeneralFields.kHostQuantityId)
                return getFieldValueExt((int)EFields.kHostQuantityId, ref intArray);
            return base.getGeneralFieldValueExt(nIndex, ref intArray);
        }

        /// @brief Values of the shared fields.
        public enum EFields
        {
            kNone = -1,           ///< No value.
            kType = 0,            ///< Type name.
            kLevel = 1,           ///< Level id.
            kQuantityIds = 2,     ///< Quantity ids.
            kMeasuredHeight = 3,  ///< Measured height.
            kMeasuredWidth = 4,   ///< Measured width.
            kQuantity = 5,        ///< Quantity.
            kElementArea = 6,     ///< Element area.
            kCost = 7,            ///< Cost.
            kElementCircumference = 8, ///< Element circumference.
            kOriented = 9,        ///< Marked as oriented.
            kHostQuantityId = 10, ///< Host quantity ids.
            kSize = 11,           ///< Size. Number of fields.
        }
    }
}
