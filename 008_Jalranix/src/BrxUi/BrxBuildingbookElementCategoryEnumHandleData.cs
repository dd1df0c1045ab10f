using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Jalranix.BrxUi
{
    /// <summary>
    /// Maps building book element category numbers (0 to 30) to localized singular or plural names
    /// and back, and maps each category to its data type. The lookup tables are static and shared
    /// by every instance; only the plural choice belongs to each instance.
    /// </summary>
    public class BrxBuildingbookElementCategoryEnumHandleData : BrxEnumHandleData
    {
        public BrxBuildingbookElementCategoryEnumHandleData() 
            : base()
        {
            // Plural names are the default for this handler; callers switch to singular through
            // UsePlural.
            mbUsePlural = true;
        }

        /// <summary>
        /// Typically converts the enum item to the GUI string via resource manager
        /// e.g. BrxEmnModuleToCategoryIdEnumHandleData
        /// Default behavior returns null
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            // The tables are filled lazily on first use, so every public entry point must call
            // this before indexing them.
            initCategoryNameAndDataTypeList();
            // Indices outside 0..CategoryCount-1 return null rather than throwing. For example,
            // with 31 categories, item 31 or -1 gives null.
            if (item >= 0 && item <= CategoryCount - 1)
            {
                if (mbUsePlural)
                    return BrxUiCmnStringResources.getString(mCategoryNamePluralList[item]);
                else
                    return BrxUiCmnStringResources.getString(mCategoryNameSingularList[item]);
            }
            else
                return null;
        }

        /// <summary>
        /// Typically converts the GUI text to the enum item
        /// Default behavior returns -1
        /// </summary>
        public override int convertStringToEnumItem(string str)
        {
            // A null string never matches, so it returns -1 at once without building the tables.
            if (str == null)
                return -1;
            initCategoryNameAndDataTypeList();
            // Matching uses only the current form: a plural name is not found while UsePlural is
            // false, and the reverse also holds. The comparison is exact and case sensitive
            // against the localized text.
            if (mbUsePlural)
            {
                // The first match wins. Categories that share a resource id give the same text, so
                // the lower category number is returned. With singular names, both model view
                // categories map to the same id, so the lower number always wins.
                for (int i = 0; i < CategoryCount; i++)
                    if (str == BrxUiCmnStringResources.getString(mCategoryNamePluralList[i]))
                        return i;
            }
			else
			{
				for (int i = 0; i < CategoryCount; i++)
					if (str == BrxUiCmnStringResources.getString(mCategoryNameSingularList[i]))
						return i;
			}
            // -1 means no category name matched the text.
            return -1;
        }

        /// <summary>
        /// Usable without an instance because all tables are static. A category outside 0..30 gives
        /// DataType.kInvalid.
        /// </summary>
        public static Jalranix.BrxEnums.DataType getDataTypeFromElementCategory(Jalranix.BrxData.EElementCategory elemCategory)
        {
            initCategoryNameAndDataTypeList();
            // The check uses < CategoryCount, so it covers the same range as
            // convertEnumItemToString.
            if (((int)elemCategory) >= 0 && ((int)elemCategory) < CategoryCount)
                return mDataTypeList[(int)elemCategory];
            return Jalranix.BrxEnums.DataType.kInvalid;
        }

        public bool UsePlural
        {
			// U1 marshals the bool as a single byte when the property is reached through interop.
			[return: MarshalAs(UnmanagedType.U1)]
            get
            { return mbUsePlural; }
			[param: MarshalAs(UnmanagedType.U1)]
            set
            { mbUsePlural = value; }
        }

        /// <summary>
        /// Fills the three parallel tables, each indexed by category number, on first call. Each
        /// table is checked on its own, so a table that is already filled is left as it is.
        /// </summary>
        private static void 
            initCategoryNameAndDataTypeList()
        {
            // Every slot is first added with INVALID, so indexed assignment below cannot go out of
            // range. Categories not assigned below keep INVALID.
            if (mDataTypeList.Count == 0)
            {
                // The table length must equal CategoryCount. Every category enum value used below
                // must be less than 31, or the assignment throws ArgumentOutOfRangeException.
                for (uint i = 0; i < CategoryCount; i++)
                    mDataTypeList.Add(Jalranix.BrxEnums.DataType.kInvalid);

                // general
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = Jalranix.BrxEnums.DataType.CONFIGURATION;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = Jalranix.BrxEnums.DataType.BASIC;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = Jalranix.BrxEnums.DataType.ELMTTYPE;

                // main data
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = Jalranix.BrxEnums.DataType.BLDGPART;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = Jalranix.BrxEnums.DataType.SURFACE;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = Jalranix.BrxEnums.DataType.OPENING;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = Jalranix.BrxEnums.DataType.SPACE;

                // tools
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = Jalranix.BrxEnums.DataType.SCHEDULE;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = Jalranix.BrxEnums.DataType.EXPORT;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = Jalranix.BrxEnums.DataType.BLDGSIZEHIER;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = Jalranix.BrxEnums.DataType.NMBRINGOPTS;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = Jalranix.BrxEnums.DataType.NMBRING;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = Jalranix.BrxEnums.DataType.BLDGEDIT;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = Jalranix.BrxEnums.DataType.CONFIGUPDT;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = Jalranix.BrxEnums.DataType.CHECK;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = Jalranix.BrxEnums.DataType.QUANTITIES;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = Jalranix.BrxEnums.DataType.MATERIAL;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = Jalranix.BrxEnums.DataType.LEVEL;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = Jalranix.BrxEnums.DataType.ZONE;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = Jalranix.BrxEnums.DataType.IMPORT;

                // views
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = Jalranix.BrxEnums.DataType.MODEL3DVIEW;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = Jalranix.BrxEnums.DataType.MODELVIEW;

                // All five script view categories share SCOPEVIEW, so the data type alone cannot
                // tell them apart.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = Jalranix.BrxEnums.DataType.SCOPEVIEW;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = Jalranix.BrxEnums.DataType.SCOPEVIEW;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = Jalranix.BrxEnums.DataType.SCOPEVIEW;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = Jalranix.BrxEnums.DataType.SCOPEVIEW;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = Jalranix.BrxEnums.DataType.SCOPEVIEW;

                // The string table category is a general data entry, but it is assigned here with
                // the view entries. Order has no effect because each assignment targets its own
                // index.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = Jalranix.BrxEnums.DataType.OBJSTRTAB;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = Jalranix.BrxEnums.DataType.SCRIPTDIR;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = Jalranix.BrxEnums.DataType.SCRIPTLIB;
                // The template and library categories both map to SCRIPTLIB.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = Jalranix.BrxEnums.DataType.SCRIPTLIB;
            }

            // Slots not assigned below fall back to the ID_MODELBUILDER text.
            if (mCategoryNameSingularList.Count == 0)
            {
                // Each default must be added first so the table has CategoryCount slots before it
                // is indexed.
                for (int i = 0; i < CategoryCount; i++)
                    mCategoryNameSingularList.Add(BrxUiCmnStringResources.EStrings.ID_MODELBUILDER);

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODULE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_PROPERTY_LIST;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_ELEMENT_TYPE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_OBJECT_STRING_TABLE;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = BrxUiCmnStringResources.EStrings.ID_PART;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = BrxUiCmnStringResources.EStrings.ID_SURFACE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = BrxUiCmnStringResources.EStrings.ID_OPENING;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = BrxUiCmnStringResources.EStrings.ID_BUILDSPACE;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCHEDULE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = BrxUiCmnStringResources.EStrings.ID_EXPORT;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = BrxUiCmnStringResources.EStrings.ID_BUILDING_SIZE_HIERARCHY;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = BrxUiCmnStringResources.EStrings.ID_BUILDING_NUMBERING_OPTIONS;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = BrxUiCmnStringResources.EStrings.ID_NUMBERING;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_UPDATE_DATA;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = BrxUiCmnStringResources.EStrings.ID_BUILDING_CONFIGURATION_UPDATE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_CHECK;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_QUANTITY;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MATERIAL;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_LEVEL;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_ZONE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = BrxUiCmnStringResources.EStrings.ID_IMPORT;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODEL;
                // Both model view categories use the same singular text. In singular mode, looking
                // up that text returns only the lower of the two numbers.
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODEL;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_WALL;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_FLOOR;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_OPENING;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_SPACE;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_PART;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_USER_DIRECTORY;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_LIBRARY;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_TEMPLATE;
            }

            // The plural table uses the same ID_MODELBUILDER default and must cover the same
            // categories as the singular table, so both forms resolve for every category.
            if (mCategoryNamePluralList.Count == 0)
            {
                for (int i = 0; i < CategoryCount; i++)
                    mCategoryNamePluralList.Add(BrxUiCmnStringResources.EStrings.ID_MODELBUILDER);

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODULES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_PROPERTY_LISTS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_ELEMENT_TYPES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_OBJECT_STRING_TABLES;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_PARTS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SURFACES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_OPENINGS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_BUILDING_SPACES;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCHEDULES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_EXPORTS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_BUILDING_SIZE_HIERARCHY;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_BUILDING_NUMBERING_OPTIONS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_NUMBERINGS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_UPDATES_DATA;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_BUILDING_CONFIGURATIONS_UPDATES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_CHECKS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_QUANTITIES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MATERIALS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_LEVELS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_ZONES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_IMPORTS;

                // Unlike the singular table, the two model view categories get different plural
                // ids, so the reverse lookup can tell them apart in plural mode.
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODELS_3D;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_MODELS;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_WALLS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_FLOORS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_OPENINGS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_SPACES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_PARTS;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_USER_DIRECTORIES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_LIBRARIES;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = BrxUiCmnStringResources.EStrings.ID_CMN_UI_SCRIPT_TEMPLATES;
            }
        }

        /// <summary>
        /// This must equal the number of element categories. Every index written in
        /// initCategoryNameAndDataTypeList must be below it, and all range checks depend on it.
        /// </summary>
        private const int CategoryCount = 31;
        /// <summary>
        /// Static and filled once per process. The lazy initialization has no locking, so it is not
        /// guarded against concurrent first use.
        /// </summary>
        private static readonly List<Jalranix.BrxEnums.DataType> mDataTypeList = new List<Jalranix.BrxEnums.DataType>();
        private static readonly List<BrxUiCmnStringResources.EStrings> mCategoryNameSingularList = new List<BrxUiCmnStringResources.EStrings>();
        private static readonly List<BrxUiCmnStringResources.EStrings> mCategoryNamePluralList = new List<BrxUiCmnStringResources.EStrings>();
        /// <summary>
        /// Per-instance choice between the plural and singular name tables. It affects both
        /// conversion directions.
        /// </summary>
        private bool mbUsePlural;
    }
}
