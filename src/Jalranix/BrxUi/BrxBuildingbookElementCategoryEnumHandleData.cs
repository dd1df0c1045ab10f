/*
 * Translates element categories, given as ints from 0 to 30, into localized display names and
 * back, and maps a category to its DataType. Three static lists of 31 entries, shared by every
 * instance, hold the data types and the singular and plural string resource ids.
 * initCategoryNameAndDataTypeList fills each list on first use, and every method that reads a list
 * calls it first, so none of them can see an empty list. An instance only decides, through
 * UsePlural, which of the two name lists it reads. The visible text comes from
 * BrxUiCmnStringResources.getString at the time of each call.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Jalranix.BrxUi
{
    /// <summary>
    /// The int that the overrides take and return is a position in the static lists, which is the
    /// same as the EElementCategory value cast to int.
    /// </summary>
    public class BrxBuildingbookElementCategoryEnumHandleData : BrxEnumHandleData
    {
        /// <summary>
        /// A new handler reads plural names until UsePlural is set to false.
        /// </summary>
        public BrxBuildingbookElementCategoryEnumHandleData() 
            : base()
        {
            mbUsePlural = true;
        }

        /// <summary>
        /// Typically converts the enum item to the GUI string via resource manager
        /// e.g. BrxEmnModuleToCategoryIdEnumHandleData
        /// Default behavior returns null
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            // The lists must be filled before they are indexed; reading an unfilled List<T> by
            // index would throw rather than return null.
            initCategoryNameAndDataTypeList();
            // Same test as item < 31, so for example -1 or 31 gives null. Any value in range
            // returns a string, even for a slot that was never named below and still holds the
            // kIdModelbuilder default.
            if (item >= 0 && item <= CategoryCount - 1)
            {
                // The plural flag is read on each call, so changing UsePlural changes the result
                // for every later conversion.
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
            // A null string returns -1 before the lists are touched, so it never reaches getString
            // or the comparison.
            if (str == null)
                return -1;
            // The reverse lookup needs the same filled lists as the forward one.
            initCategoryNameAndDataTypeList();
            // A name is only found in the list that the current UsePlural setting selects. Text
            // produced in plural mode returns -1 if it is looked up after switching to singular
            // mode.
            if (mbUsePlural)
            {
                // Linear scan that calls getString for each index, up to 31 resource lookups per
                // call. The == comparison is an exact, case-sensitive string match, and the first
                // index that matches wins.
                for (int i = 0; i < CategoryCount; i++)
                    if (str == BrxUiCmnStringResources.getString(mCategoryNamePluralList[i]))
                        return i;
            }
			else
			{
				// In the singular list VIEWS_MODEL_3D and VIEWS_MODEL share kIdCmnUiModel, so
				// their common name always resolves to whichever of the two has the lower index.
				for (int i = 0; i < CategoryCount; i++)
					if (str == BrxUiCmnStringResources.getString(mCategoryNameSingularList[i]))
						return i;
			}
            // -1 means no name matched, the same result the base class gives by default.
            return -1;
        }

        /// <summary>
        /// Usable without an instance because all tables are static. A category outside 0..30 gives
        /// DataType.kInvalid.
        /// </summary>
        public static Jalranix.BrxEnums.DataType getDataTypeFromElementCategory(Jalranix.BrxData.EElementCategory elemCategory)
        {
            // Static, so it fills the shared lists even when no handler instance has been created
            // yet.
            initCategoryNameAndDataTypeList();
            // The enum is cast to int and checked against 0..30; for example a value of 31 or -1
            // skips the indexer and yields kInvalid.
            if (((int)elemCategory) >= 0 && ((int)elemCategory) < CategoryCount)
                return mDataTypeList[(int)elemCategory];
            // kInvalid is also what an in-range slot returns if it was never assigned below, so
            // callers cannot tell the two cases apart.
            return Jalranix.BrxEnums.DataType.kInvalid;
        }

        /// <summary>
        /// Selects which name list both conversion methods use; the getter and setter only touch
        /// this instance's flag.
        /// </summary>
        public bool UsePlural
        {
			// MarshalAs U1 makes the getter's bool cross to unmanaged code as a one-byte value.
			[return: MarshalAs(UnmanagedType.U1)]
            get
            { return mbUsePlural; }
			// The setter takes its bool as a one-byte value when it is called from unmanaged code.
			[param: MarshalAs(UnmanagedType.U1)]
            set
            { mbUsePlural = value; }
        }

        /// <summary>
        /// Fills the three shared lists. Each list has its own empty-count guard, so a list is
        /// built once and later calls return without work.
        /// </summary>
        private static void 
            initCategoryNameAndDataTypeList()
        {
            // After the first fill Count is 31, so this block runs only once per process for this
            // list.
            if (mDataTypeList.Count == 0)
            {
                // Pads the list to 31 kInvalid entries so that the indexed assignments below land
                // on existing slots. Assigning to an index that does not exist yet would throw.
                for (uint i = 0; i < CategoryCount; i++)
                    mDataTypeList.Add(Jalranix.BrxEnums.DataType.kInvalid);

                // general
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = Jalranix.BrxEnums.DataType.kConfiguration;
                // The assignments set entries by enum value, so the order of these lines does not
                // matter; a value of 31 or more would throw because the list has only 31 slots.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = Jalranix.BrxEnums.DataType.kBasic;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = Jalranix.BrxEnums.DataType.kElmttype;

                // main data
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = Jalranix.BrxEnums.DataType.kBldgpart;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = Jalranix.BrxEnums.DataType.kSurface;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = Jalranix.BrxEnums.DataType.kOpening;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = Jalranix.BrxEnums.DataType.kSpace;

                // tools
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = Jalranix.BrxEnums.DataType.kSchedule;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = Jalranix.BrxEnums.DataType.kExport;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = Jalranix.BrxEnums.DataType.kBldgsizehier;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = Jalranix.BrxEnums.DataType.kNmbringopts;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = Jalranix.BrxEnums.DataType.kNmbring;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = Jalranix.BrxEnums.DataType.kBldgedit;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = Jalranix.BrxEnums.DataType.kConfigupdt;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = Jalranix.BrxEnums.DataType.kCheck;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = Jalranix.BrxEnums.DataType.kQuantities;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = Jalranix.BrxEnums.DataType.kMaterial;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = Jalranix.BrxEnums.DataType.kLevel;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = Jalranix.BrxEnums.DataType.kZone;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = Jalranix.BrxEnums.DataType.kImport;

                // views
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = Jalranix.BrxEnums.DataType.kModel3dview;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = Jalranix.BrxEnums.DataType.kModelview;

                // The five script categories all map to kScopeview, so the mapping is many-to-one
                // and a DataType cannot be turned back into one category.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = Jalranix.BrxEnums.DataType.kScopeview;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = Jalranix.BrxEnums.DataType.kScopeview;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = Jalranix.BrxEnums.DataType.kScopeview;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = Jalranix.BrxEnums.DataType.kScopeview;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = Jalranix.BrxEnums.DataType.kScopeview;

                // This general-data category is assigned here next to the script entries, and its
                // slot is set no matter where the line sits.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = Jalranix.BrxEnums.DataType.kObjstrtab;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = Jalranix.BrxEnums.DataType.kScriptdir;
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = Jalranix.BrxEnums.DataType.kScriptlib;
                // SCRIPT_TEMPLATE shares kScriptlib with SCRIPT_LIBRARY.
                mDataTypeList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = Jalranix.BrxEnums.DataType.kScriptlib;
            }

            // Built separately from the data type list, guarded by its own count.
            if (mCategoryNameSingularList.Count == 0)
            {
                // kIdModelbuilder is the placeholder name for any slot that no line below
                // overwrites.
                for (int i = 0; i < CategoryCount; i++)
                    mCategoryNameSingularList.Add(BrxUiCmnStringResources.EStrings.kIdModelbuilder);

                // Each entry holds a resource id, not text; the text is looked up by getString
                // when a conversion runs.
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = BrxUiCmnStringResources.EStrings.kIdCmnUiModule;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = BrxUiCmnStringResources.EStrings.kIdCmnUiPropertyList;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = BrxUiCmnStringResources.EStrings.kIdCmnUiElementType;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptObjectStringTable;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = BrxUiCmnStringResources.EStrings.kIdPart;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = BrxUiCmnStringResources.EStrings.kIdSurface;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = BrxUiCmnStringResources.EStrings.kIdOpening;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = BrxUiCmnStringResources.EStrings.kIdBuildspace;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = BrxUiCmnStringResources.EStrings.kIdCmnUiSchedule;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = BrxUiCmnStringResources.EStrings.kIdExport;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = BrxUiCmnStringResources.EStrings.kIdBuildingSizeHierarchy;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = BrxUiCmnStringResources.EStrings.kIdBuildingNumberingOptions;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = BrxUiCmnStringResources.EStrings.kIdNumbering;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = BrxUiCmnStringResources.EStrings.kIdCmnUiUpdateData;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = BrxUiCmnStringResources.EStrings.kIdBuildingConfigurationUpdate;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = BrxUiCmnStringResources.EStrings.kIdCmnUiCheck;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = BrxUiCmnStringResources.EStrings.kIdCmnUiQuantity;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = BrxUiCmnStringResources.EStrings.kIdCmnUiMaterial;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = BrxUiCmnStringResources.EStrings.kIdCmnUiLevel;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = BrxUiCmnStringResources.EStrings.kIdCmnUiZone;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = BrxUiCmnStringResources.EStrings.kIdImport;

                // Both model views get the same singular name, so convertStringToEnumItem cannot
                // tell them apart in singular mode.
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = BrxUiCmnStringResources.EStrings.kIdCmnUiModel;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = BrxUiCmnStringResources.EStrings.kIdCmnUiModel;

                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptWall;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptFloor;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptOpening;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptSpace;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptPart;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptUserDirectory;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptLibrary;
                mCategoryNameSingularList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptTemplate;
            }

            // The plural list follows the same padding and assignment pattern, again with
            // kIdModelbuilder as the placeholder.
            if (mCategoryNamePluralList.Count == 0)
            {
                for (int i = 0; i < CategoryCount; i++)
                    mCategoryNamePluralList.Add(BrxUiCmnStringResources.EStrings.kIdModelbuilder);

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_MODULES] = BrxUiCmnStringResources.EStrings.kIdCmnUiModules;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES] = BrxUiCmnStringResources.EStrings.kIdCmnUiPropertyLists;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES] = BrxUiCmnStringResources.EStrings.kIdCmnUiElementTypes;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptObjectStringTables;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_PART] = BrxUiCmnStringResources.EStrings.kIdCmnUiParts;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SURFACE] = BrxUiCmnStringResources.EStrings.kIdCmnUiSurfaces;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_OPENING] = BrxUiCmnStringResources.EStrings.kIdCmnUiOpenings;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_MAIN_SPACE] = BrxUiCmnStringResources.EStrings.kIdCmnUiBuildingSpaces;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SCHEDULE] = BrxUiCmnStringResources.EStrings.kIdCmnUiSchedules;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EXPORT] = BrxUiCmnStringResources.EStrings.kIdCmnUiExports;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY] = BrxUiCmnStringResources.EStrings.kIdCmnUiBuildingSizeHierarchy;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS] = BrxUiCmnStringResources.EStrings.kIdCmnUiBuildingNumberingOptions;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_NUMBERING] = BrxUiCmnStringResources.EStrings.kIdCmnUiNumberings;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_EDIT] = BrxUiCmnStringResources.EStrings.kIdCmnUiUpdatesData;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE] = BrxUiCmnStringResources.EStrings.kIdCmnUiBuildingConfigurationsUpdates;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_CHECK] = BrxUiCmnStringResources.EStrings.kIdCmnUiChecks;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_QUANTITIES] = BrxUiCmnStringResources.EStrings.kIdCmnUiQuantities;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_MATERIALS] = BrxUiCmnStringResources.EStrings.kIdCmnUiMaterials;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_LEVELS] = BrxUiCmnStringResources.EStrings.kIdCmnUiLevels;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_ZONES] = BrxUiCmnStringResources.EStrings.kIdCmnUiZones;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_TOOLS_IMPORT] = BrxUiCmnStringResources.EStrings.kIdCmnUiImports;

                // Unlike the singular list, the two model views have different plural names, so a
                // reverse lookup in plural mode can tell them apart.
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL_3D] = BrxUiCmnStringResources.EStrings.kIdCmnUiModels3d;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_MODEL] = BrxUiCmnStringResources.EStrings.kIdCmnUiModels;

                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptWalls;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptFloors;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptOpenings;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptSpaces;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPTS_PART] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptParts;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_DIR] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptUserDirectories;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptLibraries;
                mCategoryNamePluralList[(int)Jalranix.BrxData.EElementCategory.BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE] = BrxUiCmnStringResources.EStrings.kIdCmnUiScriptTemplates;
            }
        }

        /// <summary>
        /// Sets both the size of each list and the valid index range 0..30. An EElementCategory
        /// value of 31 or more would need this raised, or the fill would throw at its indexer.
        /// </summary>
        private const int CategoryCount = 31;
        /// <summary>
        /// readonly fixes only the reference; the contents are filled once and then shared by all
        /// instances and by the static method.
        /// </summary>
        private static readonly List<Jalranix.BrxEnums.DataType> mDataTypeList = new List<Jalranix.BrxEnums.DataType>();
        /// <summary>
        /// Resource ids for singular names, indexed by category value.
        /// </summary>
        private static readonly List<BrxUiCmnStringResources.EStrings> mCategoryNameSingularList = new List<BrxUiCmnStringResources.EStrings>();
        /// <summary>
        /// Resource ids for plural names, indexed by category value.
        /// </summary>
        private static readonly List<BrxUiCmnStringResources.EStrings> mCategoryNamePluralList = new List<BrxUiCmnStringResources.EStrings>();
        /// <summary>
        /// Per-instance choice between the two name lists; the constructor sets it to true.
        /// </summary>
        private bool mbUsePlural;
    }
}
