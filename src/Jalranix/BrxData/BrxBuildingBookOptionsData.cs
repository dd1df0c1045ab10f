/*
 * Holds the building book options: per-category visibility flags for quantity and material IDs, an
 * owned element id for category assignment storage, and, through the inherited quantity data, the
 * eight DEU ignore-by-area and ignore-by-volume settings. registerData registers this type with
 * the cache and quantity configuration managers, lists the eight DEU fields in the quantity
 * configuration, and defines their groups and UI metadata through registerFields. createFields
 * then builds the quantity data's fields, but only for the DEU standard, and restoreDefaults fills
 * them; getParameters does both when the standards XML reaches the current standard. In the
 * properties dialog, toggling an Enabled field switches the matching max-value field between
 * editable and read-only.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Description: this object is a copy-on-write object
    /// </summary>
    [Guid("759267CC-E5C2-467F-B54A-79CA8707F513")]
    public class BrxBuildingBookOptionsData : BrxOptionsData
    {
        /// <summary>
        /// One static instance shared by all callers, created during type initialization through
        /// the parameterless constructor.
        /// </summary>
        public static BrxBuildingBookOptionsData mDefaultData = new BrxBuildingBookOptionsData();
        private Jalranix.BrxEnums.YesNo mFirstTimeExecuted;
        /// <summary>
        /// One bit per EFilterCategory value, sized by kNbr. It is read and written through
        /// get_/set_QuantityIdVisibilityByCategory and setQuantityIdVisibilityForAllCategories, and
        /// copied by copyFrom.
        /// </summary>
        private readonly BrxBitFlag mQuantityIdVisibilityByCategory = new BrxBitFlag((uint)EFilterCategory.kNbr);
        /// <summary>
        /// Same layout as the quantity ID flags. It is accessed through the
        /// MaterialIdVisibilityByCategory indexer and copied by copyFrom.
        /// </summary>
        private readonly BrxBitFlag mMaterialIdVisibilityByCategory = new BrxBitFlag((uint)EFilterCategory.kNbr);
        /// <summary>
        /// Owned by this object: Dispose disposes it, so holders of CategoryAssignmentDataStorageId
        /// must not dispose it themselves.
        /// </summary>
        private readonly BrxElementId mCategoryAssignmentDataStorageId = new BrxElementId();
        
        public enum EFields
        {
            kNone = -1,
            kSize = 0
        }

        /// <summary>
        /// Each value is the DataIndex of one DEU field in the quantity data. registerFields
        /// assigns these indexes and restoreDefaults writes defaults by them, so reordering changes
        /// which slot each field and its default lands in. kSize is the count, 8.
        /// </summary>
        public enum EFieldsDEU
        {
            kWallIgnoreByAreaEnabled,
            kWallIgnoreByAreaMaxValue,
            kWallIgnoreByVolumeEnabled,
            kWallIgnoreByVolumeMaxValue,
            kFloorIgnoreByAreaEnabled,
            kFloorIgnoreByAreaMaxValue,
            kFloorIgnoreByVolumeEnabled,
            kFloorIgnoreByVolumeMaxValue,
            kSize
        };

        public enum EPropertyGroupIndex
        {
            kWorkingFamilies,
            kHeightLines,
            kFactors,
            kSize,
        };

        /// <summary>
        /// Parser status values. Here only kBuildingBookStandard is used: getParameters pushes it
        /// so later records are read as belonging to the current standard. The values start at 2,
        /// apart from the status 0 that getParameters checks for Itemlist records.
        /// </summary>
        public enum EXMLStatus
        {
            kBuildingBookStandard = 2,
            kWallIgnoreByArea,
            kWallIgnoreByVolume,
            kFloorIgnoreByArea,
            kFloorIgnoreByVolume
        }

        // Release any resources used by BrxBuildingBookOptionsData
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, the nested finally blocks make sure each of the three owned objects
            // is disposed even if base.Dispose or an earlier Dispose throws. The order is base,
            // storage id, material flags, then quantity flags.
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mCategoryAssignmentDataStorageId).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mMaterialIdVisibilityByCategory).Dispose();
                        }
                        finally
                        {
                            ((IDisposable)mQuantityIdVisibilityByCategory).Dispose();
                        }
                    }
                }
                return;
            }
            // On the non-disposing path only the base is called; the three owned objects are not
            // touched here.
            base.Dispose(false);
        }

        /// <summary>
        /// Creation of new object of this type of data
        /// CreateNew should create instance of this storage type
        /// </summary>
        /// <param name="newDataType"> Type of data to create </param>
        /// <returns></returns>
        public override object createNew(Jalranix.BrxEnums.NewDataType newDataType)
        {
            // Both branches start from a fresh object; they differ only in whether createFields is
            // called on it.
            BrxBuildingBookOptionsData bData = new BrxBuildingBookOptionsData();

            // kNewInstance returns the bare object with no fields created, as registerData uses
            // for cache registration. Any other type also calls createFields with kInternational,
            // which only sets up the quantity data, since createFields builds fields for kDeu
            // alone.
            if (Jalranix.BrxEnums.NewDataType.kNewInstance == newDataType)
            {
                return bData;
            }

            bData.createFields((int)Jalranix.BrxEnums.BuildingBookStandard.kInternational);

            return bData;
        }

        public override void copyFrom(object pNewData, int context)
        {
            // The base copies first. After that, the two visibility flag sets are the only fields
            // of this class copied, and only when the source is this type; a source of another
            // type leaves the flags as they were.
            base.copyFrom(pNewData, context);
            BrxBuildingBookOptionsData pSource = pNewData as BrxBuildingBookOptionsData;
            if (null != pSource)
            {
                mQuantityIdVisibilityByCategory.op_Assign(pSource.mQuantityIdVisibilityByCategory);
                mMaterialIdVisibilityByCategory.op_Assign(pSource.mMaterialIdVisibilityByCategory);
            }
        }

        /// <summary>
        /// Get data ID from the dataModel; the data ID identifies the data type.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override object getDataId(int context)
        {
return 1;
        }

        /// <summary>
        /// Create properties items (name and value) in order to fill properties dialog box
        /// </summary>
        /// <param name="context"> context reference for properties run </param>
        /// <returns></returns>
        /// <summary>
        /// From the standards file (kXML): each standard's Itemlist goes to the list of standards
        /// being collected, and the current standard's gets its option fields with their defaults
        /// and gives the project language; from the project, the stored options (base).
        /// </summary>
        public override Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            if (context == null)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            if (context.Type != Jalranix.BrxEnums.PersistencyType.kXML)
                return base.getParameters(context);
            BrxXMLParser parser = context.XMLParser;
            if (parser == null)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            int standard = -1;
            string language = null;
            // A top-level Itemlist record with a UID attribute names one standard. Every such
            // standard is added to the manager's standard name list, whether or not it is the
            // current one.
            if (parser.isStatus(0) && parser.CurrentRecordName == "Itemlist" && parser.getAttributeValue("UID", ref standard) == Jalranix.BrxEnums.ResultStatus.kOk)
            {
                BrxBuildingBookInternationalizationManager.instance().StandardNameArray?.add(standard);
                // Example: with mnCurrentStandard equal to kDeu, only the Itemlist whose UID
                // matches kDeu pushes the standard status, builds the eight DEU fields if none
                // exist yet, and resets them to defaults. Other Itemlists are only collected.
                if (standard == mnCurrentStandard)
                {
                    parser.pushStatus((int)EXMLStatus.kBuildingBookStandard);
                    // Fields are created only when missing or empty. A later matching Itemlist
                    // keeps the existing fields but still resets their values.
                    if (mQuantityData == null || mQuantityData.FieldArray.Count == 0)
                        createFields(standard);
                    restoreDefaults();
                }
            }
            else if (parser.isStatus((int)EXMLStatus.kBuildingBookStandard) && parser.CurrentRecordName == "Default"
                && parser.getAttributeValue("ProjectLanguage", ref language) == Jalranix.BrxEnums.ResultStatus.kOk && language != null)
            {
                mFirstProjectCulture = BrxLocalisation.getCultureFromText(language);
            }
            // Records that match neither branch are skipped and still give kOk.
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public override Jalranix.BrxEnums.ResultStatus createProperties(BrxPropertiesContext context)
        {
            if (null == context)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // Both the context and its property collection must exist before the base builds the
            // properties. kOk is returned whatever the base returns.
            if (null == context.Properties)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // base class calls
            base.createProperties(context);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Set object data to properties dialog box
        /// </summary>
        /// <param name="context"> context reference for properties run </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            // Only the context is checked here; kOk is returned whatever the base returns.
            if (null == context)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // base class calls
            base.setDataToDialog(context);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Get properties dialog box values and store it in object
        /// </summary>
        /// <param name="context"> context reference for properties run </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            if (null == context)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            base.getDataFromDialog(context);

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// This function is called when a property has been modified in property dialog
        /// </summary>
        /// <param name="propertyModified"> modified property reference </param>
        /// <param name="context"> context reference for properties run </param>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus onPropertyModified(BrxProperties.BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            // The modified property must sit two parent levels below an owner that has a
            // DataGridView. Any missing link gives kInvalidInput before the base runs.
            if (null == propertyModified)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            if (null == propertyModified.Parent)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            if (null == propertyModified.Parent.Parent)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            if (null == propertyModified.Parent.Parent.DataGridView)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            // The base handles the change first. If it fails, its status is returned and no field
            // status is changed.
            Jalranix.BrxEnums.ResultStatus eStatus = base.onPropertyModified(propertyModified, context);
            if (Jalranix.BrxEnums.ResultStatus.kOk != eStatus)
                return eStatus;

            // DataField, DataIndex and UiEditable are used for properties activation management
            if ((Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaEnabled == propertyModified.DataField)
                || (Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeEnabled == propertyModified.DataField)
                || (Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaEnabled == propertyModified.DataField)
                || (Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeEnabled == propertyModified.DataField))
            {
                // ValueCurrent is read as a yes/no string, and that one enabled state drives
                // whichever of the four branches below matches.
                Boolean bEnabled = BrxUiConvert.yesNoToBool(propertyModified.Value.ValueCurrent as String);

                if (Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaEnabled == propertyModified.DataField)
                {
                    // The value is inverted. Enabled yes gives bEnabled true, ucEnabled 0 and
                    // Convert.ToBoolean(0) false, so the max-value field is not read-only. Enabled
                    // no gives 1, then true, so the field becomes read-only.
                    Byte ucEnabled = (Byte)(bEnabled ? 0 : 1);
                    // The group and field names are the ones registerFields gives the wall area
                    // group and its max-value field.
                    mQuantityData.setFieldStatus(propertyModified, "FieldGroupBbiDeuOptionsWallIgnoreByArea", "FieldIgnoreByAreaMaxValue", Jalranix.BrxEnums.PropertyStatus.kUiReadOnly, Convert.ToBoolean(ucEnabled));
                }

                else if (Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeEnabled == propertyModified.DataField)
                {
                    Byte ucEnabled = (Byte)(bEnabled ? 0 : 1);
                    // Same inversion, applied to the wall volume group and its max-value field.
                    mQuantityData.setFieldStatus(propertyModified, "FieldGroupBbiDeuOptionsWallIgnoreByVolume", "FieldIgnoreByVolumeMaxValue", Jalranix.BrxEnums.PropertyStatus.kUiReadOnly, Convert.ToBoolean(ucEnabled));
                }

                else if (Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaEnabled == propertyModified.DataField)
                {
                    Byte ucEnabled = (Byte)(bEnabled ? 0 : 1);
                    // The floor groups reuse the wall max-value field names, so the group name is
                    // what tells the floor field apart.
                    mQuantityData.setFieldStatus(propertyModified, "FieldGroupBbiDeuOptionsFloorIgnoreByArea", "FieldIgnoreByAreaMaxValue", Jalranix.BrxEnums.PropertyStatus.kUiReadOnly, Convert.ToBoolean(ucEnabled));
                }

                else if (Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeEnabled == propertyModified.DataField)
                {
                    Byte ucEnabled = (Byte)(bEnabled ? 0 : 1);
                    // Same inversion, applied to the floor volume group and its max-value field.
                    mQuantityData.setFieldStatus(propertyModified, "FieldGroupBbiDeuOptionsFloorIgnoreByVolume", "FieldIgnoreByVolumeMaxValue", Jalranix.BrxEnums.PropertyStatus.kUiReadOnly, Convert.ToBoolean(ucEnabled));
                }
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // never register on base migration priority if destination manager is an old client
            if ((null != registerContextData) && (BrxRegisterContextData.EType.kGetRegistrationPriority == registerContextData.Type))
            {
                // A priority query only sets the priority to kElementData + 2 and returns, without
                // registering anything.
                registerContextData.Priority = BrxRegisterContextData.EPriority.kElementData + 2;
                return;
            }

            // create data quantity configuration
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData quantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();

            // The cache receives a new field-less instance of this type.
            BrxCacheManager.registerObject(DataType.kBbiOptionsData, createNew(Jalranix.BrxEnums.NewDataType.kNewInstance));

            if ((null != registerContextData) && (null != registerContextData.InternationalizationManager))
            {
                // Registered with the context's manager only when one is given; the other
                // registrations happen regardless.
                registerContextData.InternationalizationManager.registerQuantityData(Jalranix.BrxEnums.DataType.kBbiOptionsData);
            }

            // The configuration object is handed to the manager before its fields are added, and
            // the adds below go to that same object.
            Jalranix.CyvivikDataManagers.CyvivikCyvivikQuantityConfigurationManager.instance().registerQuantityData(DataType.kBbiOptionsData, quantityConfigurationData);

            if (null != quantityConfigurationData)
            {

                // These are the eight DEU fields, all under kDeu, in EFieldsDEU order.
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaEnabled);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaMaxValue);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeEnabled);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeMaxValue);

                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaEnabled);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaMaxValue);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeEnabled);
                quantityConfigurationData.addField(Jalranix.BrxEnums.BuildingBookStandard.kDeu, Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeMaxValue);
            }

            // Field definitions are registered after the configuration, and this runs on every
            // non-priority call.
            registerFields();
        }

        /// <summary>
        /// Reset options values to default
        /// </summary>
        /// <returns></returns>
        public override Jalranix.BrxEnums.ResultStatus resetToDefault()
        {
            // reset values
            restoreDefaults();

            // read current format data
            Jalranix.BrxEnums.ResultStatus eStatus;

            // Values are reset before the standards file is read, and the base reset runs last.
            // The status returned is the file read's, not the base's.
            eStatus = Jalranix.BrxDataManagers.BrxBuildingBookInternationalizationManager.instance().readStandardsXMLFile(this);

            base.resetToDefault();

            return eStatus;
        }

        public Jalranix.BrxEnums.ResultStatus createFields(int context)
        {
            // The quantity data is made once and kept; later calls reuse it.
            if (null == mQuantityData)
            {
                BrxQuantityIntIdData intIdQuantityData = new OptionsQuantityData();
                if (null == intIdQuantityData)
                    return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                intIdQuantityData.Id = 1;
                mQuantityData = intIdQuantityData;
                // The options are the quantity data's fields.
                mDataModel = InternationalizationDataModel.kFieldArray;
            }

            // Only kDeu gets fields. For kInternational or any other value, the method just makes
            // sure the quantity data exists and returns kOk.
            if ((int)Jalranix.BrxEnums.BuildingBookStandard.kDeu == context)
            {
				mQuantityData.createFields((int)Jalranix.BrxEnums.BuildingBookStandard.kDeu);
            }

            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Static: it registers field definitions once for the whole type. eStatus keeps only the
        /// result of the last add, so earlier failures are overwritten.
        /// </summary>
        /// <summary>
        /// The options' fields: quantity data of the options' data type, whose configured fields
        /// (registerData) createFields builds.
        /// </summary>
        private class OptionsQuantityData : BrxQuantityIntIdData
        {
            /// <summary>
            /// Ties this quantity data to kBbiOptionsData, the type under which registerData lists
            /// the DEU fields in the quantity configuration.
            /// </summary>
            public override DataType getDataType()
            {
                return DataType.kBbiOptionsData;
            }
        }

        /// <summary>
        /// Defines four groups, with group Index 0 to 3 for wall area, wall volume, floor area and
        /// floor volume. Each has a boolean Enabled field at UiIndex 0 and a double max-value field
        /// at UiIndex 1, and onPropertyModified links the two. Each field's DataIndex is its
        /// EFieldsDEU slot.
        /// </summary>
        public static Jalranix.BrxEnums.ResultStatus registerFields()
        {
            Jalranix.BrxEnums.ResultStatus eStatus = Jalranix.BrxEnums.ResultStatus.kOk;

            BrxFieldsManager pFieldsManager = BrxFieldsManager.instance();
            // Without the fields manager nothing is registered.
            if (null == pFieldsManager)
                return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

            BrxFieldDefinitionGroupData fieldDefinitionGroup;

            ///////////////////////
            // Group DEU Options Wall Ignore By Area//
            ///////////////////////
            fieldDefinitionGroup = new BrxFieldDefinitionGroupData();
            if (null != fieldDefinitionGroup)
            {
                // These group names are the ones onPropertyModified passes to setFieldStatus.
                fieldDefinitionGroup.Name.set("FieldGroupBbiDeuOptionsWallIgnoreByArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);

                fieldDefinitionGroup.Index = 0;

                eStatus = pFieldsManager.addFieldDefinitionGroup(Jalranix.BrxEnums.FieldGroups.kBbiDeuOptionsWallIgnoreByArea, Jalranix.BrxEnums.DataType.kBbiOptionsData, fieldDefinitionGroup);

                BrxFieldDefinitionData fieldDefinition = new BrxFieldDefinitionDataBoolean();
                if (null != fieldDefinition)
                {
                    // DEU Field Wall Ignore By Area Enabled
                    fieldDefinition.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    // All four Enabled fields share the name FieldIgnore; they are told apart by
                    // their group and their Fields id.
                    fieldDefinition.UiGroupData = fieldDefinitionGroup;
                    fieldDefinition.UiIndex = 0;
                    fieldDefinition.DataIndex = (int)EFieldsDEU.kWallIgnoreByAreaEnabled;
                    fieldDefinition.UiEditable = true;
                    fieldDefinition.UiReadOnly = false; // so the default value will be written to the database.
                    // Only the Enabled fields set UiProcessModified, matching the four fields
                    // onPropertyModified reacts to.
                    fieldDefinition.UiProcessModified = true;
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaEnabled, fieldDefinition);
                }

                BrxFieldDefinitionData fieldDefinitionDouble = new BrxFieldDefinitionDataDouble();
                if (null != fieldDefinitionDouble)
                {
                    // DEU Field Wall Ignore By Area Max Value
                    fieldDefinitionDouble.Name.set("FieldIgnoreByAreaMaxValue", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinitionDouble.UiGroupData = fieldDefinitionGroup;
                    fieldDefinitionDouble.UiIndex = 1;
                    fieldDefinitionDouble.DataIndex = (int)EFieldsDEU.kWallIgnoreByAreaMaxValue;
                    fieldDefinitionDouble.UiEditable = true;
                    fieldDefinitionDouble.UiReadOnly = false; // so the default value will be written to the database.
                    // Area units with the area validator; the volume max-value fields use kVolume
                    // and the volume validator instead.
                    fieldDefinitionDouble.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    fieldDefinitionDouble.UiValidationArray.add(pFieldsManager.ValidatorArea);
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByAreaMaxValue, fieldDefinitionDouble);
                }
            }

            ///////////////////////
            // Group DEU Options Wall Ignore By Volume //
            ///////////////////////
            fieldDefinitionGroup = new BrxFieldDefinitionGroupData();
            if (null != fieldDefinitionGroup)
            {
                fieldDefinitionGroup.Name.set("FieldGroupBbiDeuOptionsWallIgnoreByVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);

                // Index 1 places the wall volume group after the wall area group (0); the floor
                // groups follow at 2 and 3.
                fieldDefinitionGroup.Index = 1;

                eStatus = pFieldsManager.addFieldDefinitionGroup(Jalranix.BrxEnums.FieldGroups.kBbiDeuOptionsWallIgnoreByVolume, Jalranix.BrxEnums.DataType.kInvalid, fieldDefinitionGroup);

                BrxFieldDefinitionData fieldDefinition = new BrxFieldDefinitionDataBoolean();
                if (null != fieldDefinition)
                {
                    // DEU Field Wall Ignore By Volume Enabled
                    fieldDefinition.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinition.UiGroupData = fieldDefinitionGroup;
                    fieldDefinition.UiIndex = 0;
                    fieldDefinition.DataIndex = (int)EFieldsDEU.kWallIgnoreByVolumeEnabled;
                    fieldDefinition.UiEditable = true;
                    fieldDefinition.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinition.UiProcessModified = true;
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeEnabled, fieldDefinition);
                }

                BrxFieldDefinitionData fieldDefinitionDouble = new BrxFieldDefinitionDataDouble();
                if (null != fieldDefinitionDouble)
                {
                    // DEU Field Wall Ignore By Volume Max Value
                    fieldDefinitionDouble.Name.set("FieldIgnoreByVolumeMaxValue", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinitionDouble.UiGroupData = fieldDefinitionGroup;
                    fieldDefinitionDouble.UiIndex = 1;
                    fieldDefinitionDouble.DataIndex = (int)EFieldsDEU.kWallIgnoreByVolumeMaxValue;
                    fieldDefinitionDouble.UiEditable = true;
                    fieldDefinitionDouble.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinitionDouble.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                    fieldDefinitionDouble.UiValidationArray.add(pFieldsManager.ValidatorVolume);
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsWallIgnoreByVolumeMaxValue, fieldDefinitionDouble);
                }
            }

            ///////////////////////
            // Group DEU Options Floor Ignore By Area//
            ///////////////////////
            fieldDefinitionGroup = new BrxFieldDefinitionGroupData();
            if (null != fieldDefinitionGroup)
            {
                fieldDefinitionGroup.Name.set("FieldGroupBbiDeuOptionsFloorIgnoreByArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);

                fieldDefinitionGroup.Index = 2;

                eStatus = pFieldsManager.addFieldDefinitionGroup(Jalranix.BrxEnums.FieldGroups.kBbiDeuOptionsFloorIgnoreByArea, Jalranix.BrxEnums.DataType.kBbiOptionsData, fieldDefinitionGroup);

                BrxFieldDefinitionData fieldDefinition = new BrxFieldDefinitionDataBoolean();
                if (null != fieldDefinition)
                {
                    // DEU Field Floor Ignore By Area Enabled
                    fieldDefinition.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinition.UiGroupData = fieldDefinitionGroup;
                    fieldDefinition.UiIndex = 0;
                    fieldDefinition.DataIndex = (int)EFieldsDEU.kFloorIgnoreByAreaEnabled;
                    fieldDefinition.UiEditable = true;
                    fieldDefinition.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinition.UiProcessModified = true;
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaEnabled, fieldDefinition);
                }

                BrxFieldDefinitionData fieldDefinitionDouble = new BrxFieldDefinitionDataDouble();
                if (null != fieldDefinitionDouble)
                {
                    // DEU Field Floor Ignore By Area Max Value
                    fieldDefinitionDouble.Name.set("FieldIgnoreByAreaMaxValue", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinitionDouble.UiGroupData = fieldDefinitionGroup;
                    fieldDefinitionDouble.UiIndex = 1;
                    fieldDefinitionDouble.DataIndex = (int)EFieldsDEU.kFloorIgnoreByAreaMaxValue;
                    fieldDefinitionDouble.UiEditable = true;
                    fieldDefinitionDouble.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinitionDouble.UiUnits = Jalranix.BrxEnums.Units.kArea;
                    fieldDefinitionDouble.UiValidationArray.add(pFieldsManager.ValidatorArea);
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByAreaMaxValue, fieldDefinitionDouble);
                }
            }

            ///////////////////////
            // Group DEU Options Floor Ignore By Volume //
            ///////////////////////
            fieldDefinitionGroup = new BrxFieldDefinitionGroupData();
            if (null != fieldDefinitionGroup)
            {
                fieldDefinitionGroup.Name.set("FieldGroupBbiDeuOptionsFloorIgnoreByVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);

                fieldDefinitionGroup.Index = 3;

                eStatus = pFieldsManager.addFieldDefinitionGroup(Jalranix.BrxEnums.FieldGroups.kBbiDeuOptionsFloorIgnoreByVolume, Jalranix.BrxEnums.DataType.kInvalid, fieldDefinitionGroup);

                BrxFieldDefinitionData fieldDefinition = new BrxFieldDefinitionDataBoolean();
                if (null != fieldDefinition)
                {
                    // DEU Field Floor Ignore By Volume Enabled
                    fieldDefinition.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinition.UiGroupData = fieldDefinitionGroup;
                    fieldDefinition.UiIndex = 0;
                    fieldDefinition.DataIndex = (int)EFieldsDEU.kFloorIgnoreByVolumeEnabled;
                    fieldDefinition.UiEditable = true;
                    fieldDefinition.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinition.UiProcessModified = true;
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeEnabled, fieldDefinition);
                }

                BrxFieldDefinitionData fieldDefinitionDouble = new BrxFieldDefinitionDataDouble();
                if (null != fieldDefinitionDouble)
                {
                    // DEU Field Floor Ignore By Volume Max Value
                    fieldDefinitionDouble.Name.set("FieldIgnoreByVolumeMaxValue", true, Modules.kBuildingBookInternational, Culture.kInvalid);
                    fieldDefinitionDouble.UiGroupData = fieldDefinitionGroup;
                    fieldDefinitionDouble.UiIndex = 1;
                    fieldDefinitionDouble.DataIndex = (int)EFieldsDEU.kFloorIgnoreByVolumeMaxValue;
                    fieldDefinitionDouble.UiEditable = true;
                    fieldDefinitionDouble.UiReadOnly = false; // so the default value will be written to the database.
                    fieldDefinitionDouble.UiUnits = Jalranix.BrxEnums.Units.kVolume;
                    fieldDefinitionDouble.UiValidationArray.add(pFieldsManager.ValidatorVolume);
                    eStatus = pFieldsManager.addFieldDefinition(Jalranix.BrxEnums.Fields.kBbiDeuOptionsFloorIgnoreByVolumeMaxValue, fieldDefinitionDouble);
                }
            }

            return eStatus;
        }

        public Jalranix.BrxEnums.ResultStatus restoreDefaults()
        {
            BrxQuantityData quantityData;
            // mnCurrentStandard is read as a BuildingBookStandard. Only kDeu has defaults, so for
            // kInternational or any other value nothing is written and kOk is returned.
            Jalranix.BrxEnums.BuildingBookStandard eStandard = (Jalranix.BrxEnums.BuildingBookStandard)mnCurrentStandard;

            switch (eStandard)
            {
                case BuildingBookStandard.kDeu:
                    quantityData = mQuantityData;
                    // For kDeu the quantity data must already exist, created by createFields;
                    // otherwise the result is kInvalidInput.
                    if (null == quantityData)
                        return Jalranix.BrxEnums.ResultStatus.kInvalidInput;

                    // Every Enabled field defaults to true. Area limits start at 2.5 and volume
                    // limits at 0.5, given in metre units and passed through the current context's
                    // unit conversion before they are stored.
                    quantityData.setFieldValue((int)(EFieldsDEU.kWallIgnoreByAreaEnabled), true);
                    quantityData.setFieldValue((int)(EFieldsDEU.kWallIgnoreByAreaMaxValue), BrxContext.currentContext().units().convertMeterToFeetArea(2.5));
                    quantityData.setFieldValue((int)(EFieldsDEU.kWallIgnoreByVolumeEnabled), true);
                    quantityData.setFieldValue((int)(EFieldsDEU.kWallIgnoreByVolumeMaxValue), BrxContext.currentContext().units().convertMeterToFeetVolume(0.5));

                    quantityData.setFieldValue((int)(EFieldsDEU.kFloorIgnoreByAreaEnabled), true);
                    quantityData.setFieldValue((int)(EFieldsDEU.kFloorIgnoreByAreaMaxValue), BrxContext.currentContext().units().convertMeterToFeetArea(2.5));
                    quantityData.setFieldValue((int)(EFieldsDEU.kFloorIgnoreByVolumeEnabled), true);
                    quantityData.setFieldValue((int)(EFieldsDEU.kFloorIgnoreByVolumeMaxValue), BrxContext.currentContext().units().convertMeterToFeetVolume(0.5));
                    break;
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        public void setQuantityIdVisibilityForAllCategories([MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            // Sets every flag in the set to the same value; for example, false hides quantity IDs
            // for all categories.
            mQuantityIdVisibilityByCategory.setAllFlags(bVisible);
        }

        public void setMaterialIdVisibilityForAllCategories([MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            mMaterialIdVisibilityByCategory.setAllFlags(bVisible);
        }

        public Jalranix.BrxEnums.YesNo FirstTimeExecuted
        {
            get { return mFirstTimeExecuted; }
            set { mFirstTimeExecuted = value; }
        }

       [return: MarshalAs(UnmanagedType.U1)]
        public bool get_QuantityIdVisibilityByCategory(EFilterCategory category)
        {
            // Indexes above 36 read as false. The uint cast turns negative values such as -1 into
            // large numbers, so they also read as false instead of indexing the flags.
            return ((uint)category > 36u)
                ? default(bool)
                : mQuantityIdVisibilityByCategory.isModified((uint)category);
        }

        public void set_QuantityIdVisibilityByCategory(EFilterCategory category, [MarshalAs(UnmanagedType.U1)] bool visible)
        {
            // Out-of-range indexes, including negative ones through the cast, are ignored without
            // error.
            if ((uint)category > 36u)
                return;
            mQuantityIdVisibilityByCategory.setModified((uint)category, visible);
        }

        /// <summary>
        /// Named indexer for the material ID flags, following the same range rule as the quantity
        /// ID accessors.
        /// </summary>
        [IndexerName("MaterialIdVisibilityByCategory")]
        public bool this[EFilterCategory category]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return ((uint)category > 36u) ? default(bool) : mMaterialIdVisibilityByCategory.isModified((uint)category); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { if ((uint)category > 36u)
                return;
            mMaterialIdVisibilityByCategory.setModified((uint)category, value); }
        }

        public BrxElementId CategoryAssignmentDataStorageId
        {
            get
            {
                // Returns the owned instance itself, which is disposed together with this object.
                return mCategoryAssignmentDataStorageId;
            }
        }}
}
