/*
 * Maps each EStrings value to a resource key and fetches the localized text on demand from a
 * resource manager, caching each result. One static instance holds two parallel arrays indexed by
 * the enum's integer value. The constructor fills the key array once, and getString fills the
 * cache array slot by slot as strings are first asked for. resetStrings gets a fresh resource
 * manager and an empty cache, so later lookups reload every string. The Dispose methods only reach
 * an empty release method.
 */
using System;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUi
{
    public class BrxUiStringResources : IDisposable
    {
        /// <summary>
        /// The single shared instance that every static member reads. Its constructor runs as part
        /// of type initialization, so an exception thrown there by getResourceManager would surface
        /// as a TypeInitializationException on the first use of getString or resetStrings.
        /// </summary>
        private static BrxUiStringResources mInstance = new BrxUiStringResources();

        /// <summary>
        /// Resource key names, indexed by (int)EStrings and kSize long. A slot the constructor
        /// never assigns stays null, and getString then returns null for that enum value.
        /// </summary>
        private Array mStringKeys;
        /// <summary>
        /// Cache of loaded strings, with the same length and indexing as mStringKeys. A null or
        /// empty slot counts as not loaded yet. resetStrings replaces the whole array rather than
        /// clearing it.
        /// </summary>
        private Array mStringResources;
        /// <summary>
        /// Source of the localized text. getString returns null without looking anything up
        /// whenever this is null.
        /// </summary>
        private BrxResourceManager mResourceManager;

        /// <summary>
        /// The enum values double as array indexes. Members after kInvalid count up from 0 with no
        /// gaps, so kSize equals the number of real entries. Passing kInvalid (-1) or kSize to
        /// getString makes GetValue throw IndexOutOfRangeException. A new entry needs a matching
        /// SetValue in the constructor, or it resolves to null.
        /// </summary>
        public enum EStrings
        {
            kInvalid = -1,
            kStandard_PropInternational,
            kStandard_PropInternationalDetailed,
            kStandard_PropDeu,
            kStandard_PropDeuDetailed,

            kBuildingBookCalculationType_PropGroupSelection,
            kBuildingBookSelection_PropSelectionMethod,
            kBuildingBookSelection_PropElementFamilyTypeFilter,
            kBuildingBookSelection_PropLevelFilter,
            kBuildingBookSelection_PropGraphicallySelectedItems,

            kBuildingBookSelection_PropSelectionMethodFilterElementsOnDialog,
            kBuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject,

            kBuildingBookSelection_StrSelectedFamiliesAndTypes,
            kBuildingBookSelection_StrSelectedLevels_NO_LEVELS,
            kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS,
            kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED_ONLY,
            kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS_AND_NON_ASSOCIATED,
            kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED,

            kBuildingBookType_DefaultDictionaryItemName,
            kBuildingBookType_PropGroupStandard,
            kBuildingBookType_Standard,
            kBuildingBookType_PropGroupRange,
            kBuildingBookType_PropDetailLevel,
            kBuildingBookType_PropConsideredHeightWidth,

            kBuildingBookType_PropConsiderExistingParts,
            kBuildingBookType_PropReverseDoorStop,
            kBuildingBookType_PropConsiderWallWrap,
            kBuildingBookType_PropConsiderStructuralDeck,

            kBuildingBookType_PropGroupExportToSchedule,
            kBuildingBookType_PropExportToSchedule,
            kBuildingBookType_PropExportToSchedule_CategoryFilter,

            kBuildingBookType_CategoryFilter_ALL_CATEGORIES,
            kBuildingBookType_CategoryFilter_NO_CATEGORY,
            kBuildingBookType_CategoryFilter_CATEGORIES,

            kBuildingBookType_PropGroupOutput,
            kBuildingBookType_PropOutputFormat,
            kBuildingBookType_PropOutput,
            kBuildingBookType_PropOutputFormatExcel,
            kBuildingBookType_PropOutputFormatCSV,
            kBuildingBookType_PropOutputIncludeSketch,
            kBuildingBookType_PropDetailLevelMedium,
            kBuildingBookType_PropDetailLevelFine,
            kBuildingBookType_PropConsideredHeightWidthHeightWidth,
            kBuildingBookType_PropConsideredHeightWidthRoughHeightWidth,
            kBuildingBookType_PropConsideredHeightWidthGeometryBased,

            kBBIElementCategory_OpeningStructural,

            kBuildingBookGraphicalSelection_Selected,
            kBuildingBookGraphicalSelection_Category,
            kBuildingBookGraphicalSelection_Count,

            kBuildingBookHideShowByCategory_Category,
            kBuildingBookHideShowByCategory_ShowQID,
            kBuildingBookHideShowByCategory_ShowMaterialID,

            kCalculationResults_UserArea,

            /// <summary>
            /// Must stay last, because its value sizes both arrays. Counting the members above
            /// gives 52, with valid indexes 0 to 51; a member added after it would index past the
            /// end.
            /// </summary>
            kSize
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BrxUiStringResources()
        {
            // Same module the resetStrings method asks for, so a reset keeps reading from the same
            // kind of source.
            mResourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);

            // Array.CreateInstance of string starts every slot as null. That null is what makes
            // the cache in mStringResources begin empty.
            mStringKeys = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
            mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);

            // Each call writes one key into the slot of its enum value, so the order of the calls
            // has no effect. For example, kStandard_PropDeu is 2, so its key lands in index 2.
            mStringKeys.SetValue("Standard_PropInternational", (int)EStrings.kStandard_PropInternational);
            mStringKeys.SetValue("Standard_PropInternationalDetailed", (int)EStrings.kStandard_PropInternationalDetailed);
            mStringKeys.SetValue("Standard_PropDeu", (int)EStrings.kStandard_PropDeu);
            mStringKeys.SetValue("Standard_PropDeuDetailed", (int)EStrings.kStandard_PropDeuDetailed);

            mStringKeys.SetValue("BuildingBookCalculationType_PropGroupSelection", (int)EStrings.kBuildingBookCalculationType_PropGroupSelection);
            mStringKeys.SetValue("BuildingBookSelection_PropSelectionMethod", (int)EStrings.kBuildingBookSelection_PropSelectionMethod);
            mStringKeys.SetValue("BuildingBookSelection_PropElementFamilyTypeFilter", (int)EStrings.kBuildingBookSelection_PropElementFamilyTypeFilter);
            mStringKeys.SetValue("BuildingBookSelection_PropLevelFilter", (int)EStrings.kBuildingBookSelection_PropLevelFilter);
            mStringKeys.SetValue("BuildingBookSelection_PropGraphicallySelectedItems", (int)EStrings.kBuildingBookSelection_PropGraphicallySelectedItems);

            mStringKeys.SetValue("BuildingBookSelection_PropSelectionMethodFilterElementsOnDialog", (int)EStrings.kBuildingBookSelection_PropSelectionMethodFilterElementsOnDialog);
            mStringKeys.SetValue("BuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject", (int)EStrings.kBuildingBookSelection_PropSelectionMethodSelectGraphicallyInProject);

            mStringKeys.SetValue("BuildingBookSelection_StrSelectedFamiliesAndTypes", (int)EStrings.kBuildingBookSelection_StrSelectedFamiliesAndTypes);
            mStringKeys.SetValue("BuildingBookSelection_StrSelectedLevels_NO_LEVELS", (int)EStrings.kBuildingBookSelection_StrSelectedLevels_NO_LEVELS);
            mStringKeys.SetValue("BuildingBookSelection_StrSelectedLevels_ALL_LEVELS", (int)EStrings.kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS);
            mStringKeys.SetValue("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED_ONLY", (int)EStrings.kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED_ONLY);
            mStringKeys.SetValue("BuildingBookSelection_StrSelectedLevels_ALL_LEVELS_AND_NON_ASSOCIATED", (int)EStrings.kBuildingBookSelection_StrSelectedLevels_ALL_LEVELS_AND_NON_ASSOCIATED);
            mStringKeys.SetValue("BuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED", (int)EStrings.kBuildingBookSelection_StrSelectedLevels_NON_ASSOCIATED);

            mStringKeys.SetValue("BuildingBookType_DefaultDictionaryItemName", (int)EStrings.kBuildingBookType_DefaultDictionaryItemName);

            mStringKeys.SetValue("BuildingBookType_PropGroupStandard", (int)EStrings.kBuildingBookType_PropGroupStandard);
            mStringKeys.SetValue("BuildingBookType_Standard", (int)EStrings.kBuildingBookType_Standard);
            mStringKeys.SetValue("BuildingBookType_PropGroupRange", (int)EStrings.kBuildingBookType_PropGroupRange);
            mStringKeys.SetValue("BuildingBookType_PropDetailLevel", (int)EStrings.kBuildingBookType_PropDetailLevel);
            mStringKeys.SetValue("BuildingBookType_PropConsideredHeightWidth", (int)EStrings.kBuildingBookType_PropConsideredHeightWidth);

            mStringKeys.SetValue("BuildingBookType_PropConsiderExistingParts", (int)EStrings.kBuildingBookType_PropConsiderExistingParts);
            mStringKeys.SetValue("BuildingBookType_PropReverseDoorStop", (int)EStrings.kBuildingBookType_PropReverseDoorStop);
            mStringKeys.SetValue("BuildingBookType_PropConsiderWallWrap", (int)EStrings.kBuildingBookType_PropConsiderWallWrap);
            mStringKeys.SetValue("BuildingBookType_PropConsiderStructuralDeck", (int)EStrings.kBuildingBookType_PropConsiderStructuralDeck);

            mStringKeys.SetValue("BuildingBookType_PropGroupExportToSchedule", (int)EStrings.kBuildingBookType_PropGroupExportToSchedule);
            mStringKeys.SetValue("BuildingBookType_PropExportToSchedule", (int)EStrings.kBuildingBookType_PropExportToSchedule);
            mStringKeys.SetValue("BuildingBookType_PropExportToSchedule_CategoryFilter", (int)EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter);

            mStringKeys.SetValue("BuildingBookType_CategoryFilter_ALL_CATEGORIES", (int)EStrings.kBuildingBookType_CategoryFilter_ALL_CATEGORIES);
            mStringKeys.SetValue("BuildingBookType_CategoryFilter_NO_CATEGORY", (int)EStrings.kBuildingBookType_CategoryFilter_NO_CATEGORY);
            mStringKeys.SetValue("BuildingBookType_CategoryFilter_CATEGORIES", (int)EStrings.kBuildingBookType_CategoryFilter_CATEGORIES);

            mStringKeys.SetValue("BuildingBookType_PropGroupOutput", (int)EStrings.kBuildingBookType_PropGroupOutput);
            mStringKeys.SetValue("BuildingBookType_PropOutputFormat", (int)EStrings.kBuildingBookType_PropOutputFormat);
            mStringKeys.SetValue("BuildingBookType_PropOutput", (int)EStrings.kBuildingBookType_PropOutput);
            mStringKeys.SetValue("BuildingBookType_PropOutputFormatExcel", (int)EStrings.kBuildingBookType_PropOutputFormatExcel);
            mStringKeys.SetValue("BuildingBookType_PropOutputFormatCSV", (int)EStrings.kBuildingBookType_PropOutputFormatCSV);
            mStringKeys.SetValue("BuildingBookType_PropOutputIncludeSketch", (int)EStrings.kBuildingBookType_PropOutputIncludeSketch);
            mStringKeys.SetValue("BuildingBookType_PropDetailLevelMedium", (int)EStrings.kBuildingBookType_PropDetailLevelMedium);
            mStringKeys.SetValue("BuildingBookType_PropDetailLevelFine", (int)EStrings.kBuildingBookType_PropDetailLevelFine);
            // Worked index: kBuildingBookType_PropOutputFormatCSV is member 37, so its key
            // "BuildingBookType_PropOutputFormatCSV" sits at mStringKeys[37].
            mStringKeys.SetValue("BuildingBookType_PropConsideredHeightWidthHeightWidth", (int)EStrings.kBuildingBookType_PropConsideredHeightWidthHeightWidth);
            mStringKeys.SetValue("BuildingBookType_PropConsideredHeightWidthRoughHeightWidth", (int)EStrings.kBuildingBookType_PropConsideredHeightWidthRoughHeightWidth);
            mStringKeys.SetValue("BuildingBookType_PropConsideredHeightWidthGeometryBased", (int)EStrings.kBuildingBookType_PropConsideredHeightWidthGeometryBased);

            mStringKeys.SetValue("BBIElementCategory_OpeningStructural", (int)EStrings.kBBIElementCategory_OpeningStructural);

            // Key text need not follow the enum name. These three use a "GraphSel_" prefix, and
            // getString sends only this string to the resource manager.
            mStringKeys.SetValue("GraphSel_Selected", (int)EStrings.kBuildingBookGraphicalSelection_Selected);
            mStringKeys.SetValue("GraphSel_Category", (int)EStrings.kBuildingBookGraphicalSelection_Category);
            mStringKeys.SetValue("GraphSel_Count", (int)EStrings.kBuildingBookGraphicalSelection_Count);

            // Set here before the HideShow keys even though its enum value (51) comes after theirs
            // (48 to 50). Slots are addressed by value, so the result is the same.
            mStringKeys.SetValue("CalculationResults_UserArea", (int)EStrings.kCalculationResults_UserArea);

            mStringKeys.SetValue("HideShow_ByCategory_Category", (int)EStrings.kBuildingBookHideShowByCategory_Category);
            mStringKeys.SetValue("HideShow_ByCategory_ShowQID", (int)EStrings.kBuildingBookHideShowByCategory_ShowQID);
            mStringKeys.SetValue("HideShow_ByCategory_ShowMaterialID", (int)EStrings.kBuildingBookHideShowByCategory_ShowMaterialID);
        }

        /// <summary>
        /// The body is empty, so Dispose leaves the arrays and the resource manager untouched, and
        /// the instance stays usable afterward.
        /// </summary>
        private void releaseResources()
        {
        }

        /// <summary>
        /// Gets the a string identified by the key parameter.
        /// </summary>
        /// <param name="key">Identifies the desired string</param>
        /// <remarks>
        /// Strings as figure descriptions can be used multiple times, but we want to load them only once.
        /// We check the mStringResources array for cached values and load them from the resources only
        /// if the cache is empty.
        /// </remarks>
        public static string getString(EStrings key)
        {
            // The as cast turns a never-filled slot into null. An out-of-range key throws here,
            // before any null handling.
            string stringValue = mInstance.mStringResources.GetValue((int)key) as string;
            // An empty string is treated as a miss like null. A resource whose text is empty is
            // therefore fetched again on every call, even after it has been stored.
            if (String.IsNullOrEmpty(stringValue))
            {
                // Return if resource manager is already clean
                if (mInstance.mResourceManager == null) return null;

                // Null when the constructor gave this enum value no key. The result is then
                // reported the same way as an unknown resource.
                string stringKey = mInstance.mStringKeys.GetValue((int)key) as string;
                if (stringKey == null) return null;

                // The only call into the resource manager. It runs once per slot while the cache
                // holds a non-empty value for it.
                stringValue = mInstance.mResourceManager.getString(stringKey);

                // Return if not found
                if (stringValue == null) return null;

                mInstance.mStringResources.SetValue(stringValue, (int)key);
            }

            return stringValue;
        }

        /// <summary>
        /// Resets the strings and the resource manager. Use this method to put this class in a "clean" state.
        /// </summary>
        public static void resetStrings()
        {
            // The null assignment is overwritten on the next line. The key array is left as is,
            // since keys are fixed for each enum value.
            mInstance.mResourceManager = null;
            mInstance.mResourceManager = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            mInstance.mStringResources = null;
            // A fresh array of kSize nulls (52 slots), so every string reloads from the new
            // resource manager on its next getString.
            mInstance.mStringResources = Array.CreateInstance(typeof(string), (int)EStrings.kSize);
        }
        #region IDisposable Members

        /// <summary>
        /// Only the disposing path does any work, and that work is the empty releaseResources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                releaseResources();
            }
        }

        /// <summary>
        /// Disposing an instance made with the public constructor has no effect on mInstance. Each
        /// such instance also gets its own key array and resource manager, which the static methods
        /// never read.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
