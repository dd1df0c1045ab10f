/*
 * Translates building-book filter categories between integer values, localized display names, grid
 * default sizes, cached element data objects and element categories, and groups categories into
 * fixed index lists. The class keeps two static tables that every instance shares, and both are
 * built lazily on first use. mCategoryNames is a 37-slot list of string ids indexed by category
 * value, and initCategoryNameAndDataTypeList must fill it before either string conversion reads
 * it. mCategoryIndex holds eight group arrays, which getFirstLastIndexByElementCategory builds on
 * its first call. The other static methods are stateless else-if chains, and each unrecognized
 * category falls to a neutral result: an empty string, kInvalid, kNone or kInvalidInput.
 */
using System;
using System.Collections.Generic;
using Jalranix.BrxDataManagers;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Handle data structure of Category
    /// </summary>
    public class BrxBuildingbookFilterCategoryEnumHandleData : BrxEnumHandleData
    {
        /// <summary>
        /// The constructor is empty because everything this class reads or builds lives in static
        /// fields, so every instance works on the same name table and the same group arrays.
        /// </summary>
        public BrxBuildingbookFilterCategoryEnumHandleData()
        {
        }

        /// <summary>
        /// Convert integer value to Category string
        /// </summary>
        /// <param name="item">integer value</param>
        /// <returns>Category string</returns>
        public override string convertEnumItemToString(int item)
        {
            // Fills the shared name table on the first call, because the lookup below would
            // otherwise index an empty list and throw. Later calls return at once, since the list
            // is then no longer empty.
            initCategoryNameAndDataTypeList();

            // Accepts only 0 through the value of kIsolated_Foundations, inclusive. The slot holds
            // a string id that BrxUiCmnStringResources resolves at call time, so the text follows
            // the resources currently loaded. For example, item -1 or any value above
            // kIsolated_Foundations skips the lookup.
            if (item >= 0 && item <= (int)EFilterCategory.kIsolated_Foundations)
                return BrxUiCmnStringResources.getString(mCategoryNames[item]);

            // Items out of range yield null rather than an empty string, so callers must test for
            // null before showing the result.
            return null;
        }

        /// <summary>
        /// Convert Category string to integer value
        /// </summary>
        /// <param name="str">Category string</param>
        /// <returns>integer value</returns>
        public override int convertStringToEnumItem(string str)
        {
            // A null string is rejected before the table is touched, and it maps to -1, the same
            // result an unknown name gets.
            if (str == null)
                return -1;

            // The table must be filled before the scan below, which reads all 37 slots by index.
            initCategoryNameAndDataTypeList();

            // i is declared outside the loop so that its final value tells the check below whether
            // the scan stopped on a match or ran past the end.
            int i = 0;
            // Scans the 37 slots that initCategoryNameAndDataTypeList creates, in ascending order.
            // If two slots localize to the same text, the lower index wins. Any slot still holding
            // kInvalid is compared against the localized text of kInvalid like any other slot.
            for (; i < 37; ++i)
            {
                // The C# string == operator compares ordinally, so case, whitespace and accents
                // must match the localized text exactly.
                if (str == BrxUiCmnStringResources.getString(mCategoryNames[i]))
                    break;
            }

            // The loop reaches 37 only when nothing matched. For example, a name typed in another
            // language or misspelled returns -1.
            if (i >= 37)
                return -1;

            // On a match, the slot index is itself the category value, because the table is
            // indexed by EFilterCategory value. A string produced by convertEnumItemToString for
            // item 3 comes back as 3, unless a lower slot has identical text.
            return i;
        }

        /// <summary>
        /// Get default size of category to init the grid cell width
        /// </summary>
        /// <returns>default size</returns>
        public static string getGridDefaultSize(EFilterCategory elemCategory)
        {
            // Default sizes come from the resource manager registered for
            // kBuildingBookInternational, looked up again on each call.
            BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBuildingBookInternational);
            // Without a resource manager the caller gets an empty string, the same as for a
            // category with no size key, rather than an exception.
            if (resMgr == null)
                return string.Empty;

            // Each recognized category maps to one resource key, and the resource text is returned
            // as is, without parsing. kOpenings and the seven specific opening categories share
            // the GRID_Default_BB_Openings key. Group values such as kWalls, kCeilings_Result,
            // kRoofs_Result and kStructural_Result match no branch and get an empty string.
            if (elemCategory == EFilterCategory.kBasic_Walls)
                return resMgr.getString("GRID_Default_BB_Wall");
            else if (elemCategory == EFilterCategory.kMultiElments)
                return resMgr.getString("GRID_Default_BB_Multielems");
            else if (elemCategory == EFilterCategory.kWindows)
                return resMgr.getString("GRID_Default_BB_Windows");
            else if (elemCategory == EFilterCategory.kDoors)
                return resMgr.getString("GRID_Default_BB_Doors");
            else if (elemCategory == EFilterCategory.kOpenings)
                return resMgr.getString("GRID_Default_BB_Openings");
            else if (elemCategory == EFilterCategory.kCurtain_Walls)
                return resMgr.getString("GRID_Default_BB_CurtainWalls");
            else if (elemCategory == EFilterCategory.kCurtain_Systems)
                return resMgr.getString("GRID_Default_BB_CurtainSystems");
            else if (elemCategory == EFilterCategory.kMullions)
                return resMgr.getString("GRID_Default_BB_CurtainMullions");
            else if (elemCategory == EFilterCategory.kPanels)
                return resMgr.getString("GRID_Default_BB_CurtainPanels");
            else if (elemCategory == EFilterCategory.kStacked_Walls)
                return resMgr.getString("GRID_Default_BB_StackedWalls");
            else if ((elemCategory == EFilterCategory.kFloor_Openings) ||
                     (elemCategory == EFilterCategory.kShaft_Openings) ||
                     (elemCategory == EFilterCategory.kWall_Openings) ||
                     (elemCategory == EFilterCategory.kCornice_Openings) ||
                     (elemCategory == EFilterCategory.kStringerCut_Openings) ||
                     (elemCategory == EFilterCategory.kRoofOpening_Openings) ||
                     (elemCategory == EFilterCategory.kSlab_Edge_Openings))
                return resMgr.getString("GRID_Default_BB_Openings");
            else if (elemCategory == EFilterCategory.kFloors)
                return resMgr.getString("GRID_Default_BB_Floors");
            else if (elemCategory == EFilterCategory.kColumns)
                return resMgr.getString("GRID_Default_BB_Columns");
            else if (elemCategory == EFilterCategory.kStructuralColumns)
                return resMgr.getString("GRID_Default_BB_StructuralColumns");
            else if (elemCategory == EFilterCategory.kStructuralFramings)
                return resMgr.getString("GRID_Default_BB_StructuralFramings");
            else if (elemCategory == EFilterCategory.kTrusses)
                return resMgr.getString("GRID_Default_BB_Trusses");
            else if (elemCategory == EFilterCategory.kBeamSystems)
                return resMgr.getString("GRID_Default_BB_BeamSystem");
            else if (elemCategory == EFilterCategory.kCeilings_Basic)
                return resMgr.getString("GRID_Default_BB_CeilingBasic");
            else if (elemCategory == EFilterCategory.kCeilings_Compound)
                return resMgr.getString("GRID_Default_BB_CeilingCompound");
            else if (elemCategory == EFilterCategory.kRoofs_Basic)
                return resMgr.getString("GRID_Default_BB_RoofBasic");
            else if (elemCategory == EFilterCategory.kRoofs_Glazing)
                return resMgr.getString("GRID_Default_BB_RoofGlazing");
            else if (elemCategory == EFilterCategory.kRoofs_Soffit)
                return resMgr.getString("GRID_Default_BB_RoofSoffit");
            else if (elemCategory == EFilterCategory.kFoundation_Slabs)
                return resMgr.getString("GRID_Default_BB_StructuralFoundationSlabs");
            else if (elemCategory == EFilterCategory.kIsolated_Foundations)
                return resMgr.getString("GRID_Default_BB_StructuralFoundationUserFamilies");
            else if (elemCategory == EFilterCategory.kStairs)
                return resMgr.getString("GRID_Default_BB_Stairs");
            else if (elemCategory == EFilterCategory.kRamps)
                return resMgr.getString("GRID_Default_BB_Ramps");
            else if (elemCategory == EFilterCategory.kRailings)
                return resMgr.getString("GRID_Default_BB_Railings");
            else
                return string.Empty;
        }

        /// <summary>
        /// Get the model element data structure function by surface type
        /// </summary>
        /// <param name="surfType">surface type</param>
        /// <returns>model element data structure</returns>
        public static BrxQuantityElementBaseData getDataStructure(EFilterCategory surfType)
        {
            // Starts at kInvalid, so a category that matches no branch below, such as kWalls or
            // kCeilings_Result, is still passed to the cache lookup as kInvalid.
            DataType type = DataType.kInvalid;
            // Both kColumns and kStructuralColumns map to DataType.kBbiColumnData, and every specific
            // opening category shares kOpenings, so the reverse mapping from data type back to
            // filter category is not one to one.
            if (surfType == EFilterCategory.kBasic_Walls)
                type = DataType.kBbiWallData;
            else if (surfType == EFilterCategory.kCurtain_Walls)
                type = DataType.kBbiCurtainWallData;
            else if (surfType == EFilterCategory.kStacked_Walls)
                type = DataType.kBbiStackedWallData;
            else if (surfType == EFilterCategory.kWindows)
                type = DataType.kBbiWindows;
            else if (surfType == EFilterCategory.kDoors)
                type = DataType.kBbiDoors;
            else if (surfType == EFilterCategory.kCurtain_Systems)
                type = DataType.kBbiCurtainSystemData;
            else if (surfType == EFilterCategory.kPanels)
                type = DataType.kBbiCurtainPanelData;
            else if (surfType == EFilterCategory.kMullions)
                type = DataType.kBbiCurtainMullionData;
            else if (surfType == EFilterCategory.kMultiElments)
                type = DataType.kBbiMultiElementPartData;
            else if ((surfType == EFilterCategory.kOpenings) ||
                     (surfType == EFilterCategory.kFloor_Openings) ||
                     (surfType == EFilterCategory.kShaft_Openings) ||
                     (surfType == EFilterCategory.kWall_Openings) ||
                     (surfType == EFilterCategory.kCornice_Openings) ||
                     (surfType == EFilterCategory.kStringerCut_Openings) ||
                     (surfType == EFilterCategory.kRoofOpening_Openings) ||
                     (surfType == EFilterCategory.kSlab_Edge_Openings))
                type = DataType.kBbiOpenings;
            else if (surfType == EFilterCategory.kFloors)
                type = DataType.kBbiFloorData;
            else if (surfType == EFilterCategory.kColumns)
                type = DataType.kBbiColumnData;
            else if (surfType == EFilterCategory.kStructuralColumns)
                type = DataType.kBbiColumnData;
            else if (surfType == EFilterCategory.kStructuralFramings)
                type = DataType.kBbiStructuralFramingData;
            else if (surfType == EFilterCategory.kTrusses)
                type = DataType.kBbiTrussData;
            else if (surfType == EFilterCategory.kBeamSystems)
                type = DataType.kBbiBeamSystemData;
            else if (surfType == EFilterCategory.kCeilings_Basic)
                type = DataType.kBbiBasicCeilingData;
            else if (surfType == EFilterCategory.kCeilings_Compound)
                type = DataType.kBbiCompoundCeilingData;
            else if (surfType == EFilterCategory.kRoofs_Basic)
                type = DataType.kBbiBasicRoofData;
            else if (surfType == EFilterCategory.kRoofs_Glazing)
                type = DataType.kBbiGlazingRoofData;
            else if (surfType == EFilterCategory.kRoofs_Soffit)
                type = DataType.kBbiRoofSoffitData;
            else if (surfType == EFilterCategory.kStairs)
                type = DataType.kBbiStairData;
            else if (surfType == EFilterCategory.kRamps)
                type = DataType.kBbiRampData;
            else if (surfType == EFilterCategory.kRailings)
                type = DataType.kBbiRailingData;
            else if (surfType == EFilterCategory.kFoundation_Slabs)
                type = DataType.kBbiFoundationSlabData;
            else if (surfType == EFilterCategory.kIsolated_Foundations)
                type = DataType.kBbiIsolatedFoundationData;

            // The instance returned here is discarded. The call is made only for its effect, and
            // the lookup itself goes through the static getObject on the next line.
            BrxCacheManager.instance();
            // The as cast yields null when getObject returns null or an object that is not a
            // BrxQuantityElementBaseData, so callers must handle a null result.
            return BrxCacheManager.getObject(type) as BrxQuantityElementBaseData;
        }

        /// <summary>
        /// Convert filter category to element category
        /// </summary>
        /// <param name="filterCateg">filter category</param>
        /// <returns>element category</returns>
        public static EElementCategory filterCategoryToElementCategory(EFilterCategory filterCateg)
        {
            // kBasic_Walls maps to kFirst, and the other 25 recognized filter categories map to
            // element categories of matching names. The seven specific opening categories and
            // group values such as kWalls, kCeilings_Result or kRoofs_Result match no branch, so
            // they all collapse to kNone and cannot be told apart afterwards.
            if (filterCateg == EFilterCategory.kBasic_Walls)
                return EElementCategory.kFirst;
            else if (filterCateg == EFilterCategory.kStacked_Walls)
                return EElementCategory.kStackedWalls;
            else if (filterCateg == EFilterCategory.kCurtain_Walls)
                return EElementCategory.kCurtainWalls;
            else if (filterCateg == EFilterCategory.kWindows)
                return EElementCategory.kWindows;
            else if (filterCateg == EFilterCategory.kDoors)
                return EElementCategory.kDoors;
            else if (filterCateg == EFilterCategory.kOpenings)
                return EElementCategory.kOpenings;
            else if (filterCateg == EFilterCategory.kCurtain_Systems)
                return EElementCategory.kCurtainSystems;
            else if (filterCateg == EFilterCategory.kPanels)
                return EElementCategory.kCurtainPanels;
            else if (filterCateg == EFilterCategory.kMullions)
                return EElementCategory.kCurtainMullions;
            else if (filterCateg == EFilterCategory.kMultiElments)
                return EElementCategory.kMultiElementParts;
            else if (filterCateg == EFilterCategory.kFloors)
                return EElementCategory.kFloors;
            else if (filterCateg == EFilterCategory.kColumns)
                return EElementCategory.kColumns;
            else if (filterCateg == EFilterCategory.kStructuralColumns)
                return EElementCategory.kStructuralColumns;
            else if (filterCateg == EFilterCategory.kStructuralFramings)
                return EElementCategory.kStructuralFramings;
            else if (filterCateg == EFilterCategory.kTrusses)
                return EElementCategory.kTrusses;
            else if (filterCateg == EFilterCategory.kBeamSystems)
                return EElementCategory.kBeamSystems;
            else if (filterCateg == EFilterCategory.kCeilings_Basic)
                return EElementCategory.kCeilingsBasic;
            else if (filterCateg == EFilterCategory.kCeilings_Compound)
                return EElementCategory.kCeilingsCompound;
            else if (filterCateg == EFilterCategory.kRoofs_Basic)
                return EElementCategory.kRoofsBasic;
            else if (filterCateg == EFilterCategory.kRoofs_Glazing)
                return EElementCategory.kRoofsGlazing;
            else if (filterCateg == EFilterCategory.kRoofs_Soffit)
                return EElementCategory.kRoofsSoffit;
            else if (filterCateg == EFilterCategory.kFoundation_Slabs)
                return EElementCategory.kFoundationSlabs;
            else if (filterCateg == EFilterCategory.kIsolated_Foundations)
                return EElementCategory.kIsolatedFoundations;
            else if (filterCateg == EFilterCategory.kStairs)
                return EElementCategory.kStairs;
            else if (filterCateg == EFilterCategory.kRamps)
                return EElementCategory.kRamps;
            else if (filterCateg == EFilterCategory.kRailings)
                return EElementCategory.kRailings;
            else
                return EElementCategory.kNone;
        }

        /// <summary>
        /// Convert element category to filter category
        /// </summary>
        /// <param name="elementCateg">element category</param>
        /// <returns>filter category</returns>
        public static EFilterCategory elementCategoryToFilterCategory(EElementCategory elementCateg)
        {
            // Mirrors filterCategoryToElementCategory over the same 26 pairs, including kFirst
            // back to kBasic_Walls, so a change to one chain needs the matching change in the
            // other. No element category maps back to a specific opening category such as
            // kFloor_Openings. Any element category not named here returns kInvalid, not a default
            // category.
            if (elementCateg == EElementCategory.kFirst)
                return EFilterCategory.kBasic_Walls;
            else if (elementCateg == EElementCategory.kStackedWalls)
                return EFilterCategory.kStacked_Walls;
            else if (elementCateg == EElementCategory.kCurtainWalls)
                return EFilterCategory.kCurtain_Walls;
            else if (elementCateg == EElementCategory.kWindows)
                return EFilterCategory.kWindows;
            else if (elementCateg == EElementCategory.kDoors)
                return EFilterCategory.kDoors;
            else if (elementCateg == EElementCategory.kOpenings)
                return EFilterCategory.kOpenings;
            else if (elementCateg == EElementCategory.kCurtainSystems)
                return EFilterCategory.kCurtain_Systems;
            else if (elementCateg == EElementCategory.kCurtainPanels)
                return EFilterCategory.kPanels;
            else if (elementCateg == EElementCategory.kCurtainMullions)
                return EFilterCategory.kMullions;
            else if (elementCateg == EElementCategory.kMultiElementParts)
                return EFilterCategory.kMultiElments;
            else if (elementCateg == EElementCategory.kFloors)
                return EFilterCategory.kFloors;
            else if (elementCateg == EElementCategory.kColumns)
                return EFilterCategory.kColumns;
            else if (elementCateg == EElementCategory.kStructuralColumns)
                return EFilterCategory.kStructuralColumns;
            else if (elementCateg == EElementCategory.kStructuralFramings)
                return EFilterCategory.kStructuralFramings;
            else if (elementCateg == EElementCategory.kTrusses)
                return EFilterCategory.kTrusses;
            else if (elementCateg == EElementCategory.kBeamSystems)
                return EFilterCategory.kBeamSystems;
            else if (elementCateg == EElementCategory.kCeilingsBasic)
                return EFilterCategory.kCeilings_Basic;
            else if (elementCateg == EElementCategory.kCeilingsCompound)
                return EFilterCategory.kCeilings_Compound;
            else if (elementCateg == EElementCategory.kRoofsBasic)
                return EFilterCategory.kRoofs_Basic;
            else if (elementCateg == EElementCategory.kRoofsGlazing)
                return EFilterCategory.kRoofs_Glazing;
            else if (elementCateg == EElementCategory.kRoofsSoffit)
                return EFilterCategory.kRoofs_Soffit;
            else if (elementCateg == EElementCategory.kFoundationSlabs)
                return EFilterCategory.kFoundation_Slabs;
            else if (elementCateg == EElementCategory.kIsolatedFoundations)
                return EFilterCategory.kIsolated_Foundations;
            else if (elementCateg == EElementCategory.kStairs)
                return EFilterCategory.kStairs;
            else if (elementCateg == EElementCategory.kRamps)
                return EFilterCategory.kRamps;
            else if (elementCateg == EElementCategory.kRailings)
                return EFilterCategory.kRailings;
            else
                return EFilterCategory.kInvalid;
        }

        /// <summary>
        /// get the category indexes belonging to a category group
        /// </summary>
        public static ResultStatus getFirstLastIndexByElementCategory(EFilterCategory elementCateg,
            ref BrxIntArray categoryIndexArray)
        {
            // Init the category index only one time after find the first element
            if (mCategoryIndex == null)
            {
                // The position of each group in this list is what the selection chain at the end
                // of the method indexes. Adding a group therefore means appending it after the
                // existing eight and adding a matching branch there. Inserting it earlier would
                // shift every later index.
                mCategoryIndex = new List<BrxIntArray>();
                if (mCategoryIndex == null)
                    return ResultStatus.kError;

                BrxIntArray eAll = new BrxIntArray();
                if (eAll == null)
                    return ResultStatus.kError;
                // Group 0, for categAll_Result, holds 37 values: the same 21 model-level values as
                // group 1, in the same order, followed by the same 16 sub-categories as group 2,
                // in the same order.
                eAll.Add((int)EFilterCategory.kWalls); eAll.Add((int)EFilterCategory.kWindows); eAll.Add((int)EFilterCategory.kDoors);
                eAll.Add((int)EFilterCategory.kOpenings); eAll.Add((int)EFilterCategory.kFloors); eAll.Add((int)EFilterCategory.kCeilings_Result);
                eAll.Add((int)EFilterCategory.kRoofs_Result); eAll.Add((int)EFilterCategory.kRoofs_Soffit); eAll.Add((int)EFilterCategory.kColumns);
                eAll.Add((int)EFilterCategory.kStructuralColumns); eAll.Add((int)EFilterCategory.kStructuralFramings); eAll.Add((int)EFilterCategory.kStructural_Result);
                eAll.Add((int)EFilterCategory.kTrusses); eAll.Add((int)EFilterCategory.kBeamSystems); eAll.Add((int)EFilterCategory.kCurtain_Systems);
                eAll.Add((int)EFilterCategory.kPanels); eAll.Add((int)EFilterCategory.kMullions); eAll.Add((int)EFilterCategory.kStairs);
                eAll.Add((int)EFilterCategory.kRamps); eAll.Add((int)EFilterCategory.kRailings); eAll.Add((int)EFilterCategory.kMultiElments);
                eAll.Add((int)EFilterCategory.kBasic_Walls); eAll.Add((int)EFilterCategory.kCurtain_Walls); eAll.Add((int)EFilterCategory.kStacked_Walls);
                eAll.Add((int)EFilterCategory.kFloor_Openings); eAll.Add((int)EFilterCategory.kShaft_Openings); eAll.Add((int)EFilterCategory.kWall_Openings);
                eAll.Add((int)EFilterCategory.kCornice_Openings); eAll.Add((int)EFilterCategory.kStringerCut_Openings); eAll.Add((int)EFilterCategory.kRoofOpening_Openings);
                eAll.Add((int)EFilterCategory.kSlab_Edge_Openings); eAll.Add((int)EFilterCategory.kCeilings_Basic); eAll.Add((int)EFilterCategory.kCeilings_Compound);
                eAll.Add((int)EFilterCategory.kRoofs_Basic); eAll.Add((int)EFilterCategory.kRoofs_Glazing);
                eAll.Add((int)EFilterCategory.kFoundation_Slabs); eAll.Add((int)EFilterCategory.kIsolated_Foundations);
                // Appended first, so this array is index 0 in the selection below.
                mCategoryIndex.Add(eAll);

                BrxIntArray eModels = new BrxIntArray();
                if (eModels == null)
                    return ResultStatus.kError;
                // Group 1, for categModel_Result, holds 21 values. It mixes single categories with
                // the group values kWalls, kOpenings, kCeilings_Result, kRoofs_Result and
                // kStructural_Result, whose members are listed in groups 3 to 7.
                eModels.Add((int)EFilterCategory.kWalls); eModels.Add((int)EFilterCategory.kWindows); eModels.Add((int)EFilterCategory.kDoors);
                eModels.Add((int)EFilterCategory.kOpenings); eModels.Add((int)EFilterCategory.kFloors); eModels.Add((int)EFilterCategory.kCeilings_Result);
                eModels.Add((int)EFilterCategory.kRoofs_Result); eModels.Add((int)EFilterCategory.kRoofs_Soffit); eModels.Add((int)EFilterCategory.kColumns);
                eModels.Add((int)EFilterCategory.kStructuralColumns); eModels.Add((int)EFilterCategory.kStructuralFramings); eModels.Add((int)EFilterCategory.kStructural_Result);
                eModels.Add((int)EFilterCategory.kTrusses); eModels.Add((int)EFilterCategory.kBeamSystems); eModels.Add((int)EFilterCategory.kCurtain_Systems);
                eModels.Add((int)EFilterCategory.kPanels); eModels.Add((int)EFilterCategory.kMullions); eModels.Add((int)EFilterCategory.kStairs);
                eModels.Add((int)EFilterCategory.kRamps); eModels.Add((int)EFilterCategory.kRailings); eModels.Add((int)EFilterCategory.kMultiElments);
                // Appended second, so this array is index 1.
                mCategoryIndex.Add(eModels);

                BrxIntArray eSubCategories = new BrxIntArray();
                if (eSubCategories == null)
                    return ResultStatus.kError;
                // Group 2 is returned for categOpening_Result. It holds the 16 sub-categories,
                // which equal groups 3 to 7 joined in the same order (3 + 7 + 2 + 2 + 2 = 16).
                eSubCategories.Add((int)EFilterCategory.kBasic_Walls);
                eSubCategories.Add((int)EFilterCategory.kCurtain_Walls);
                eSubCategories.Add((int)EFilterCategory.kStacked_Walls);
                eSubCategories.Add((int)EFilterCategory.kFloor_Openings);
                eSubCategories.Add((int)EFilterCategory.kShaft_Openings);
                eSubCategories.Add((int)EFilterCategory.kWall_Openings);
                eSubCategories.Add((int)EFilterCategory.kCornice_Openings);
                eSubCategories.Add((int)EFilterCategory.kStringerCut_Openings);
                eSubCategories.Add((int)EFilterCategory.kRoofOpening_Openings);
                eSubCategories.Add((int)EFilterCategory.kSlab_Edge_Openings);
                eSubCategories.Add((int)EFilterCategory.kCeilings_Basic);
                eSubCategories.Add((int)EFilterCategory.kCeilings_Compound);
                eSubCategories.Add((int)EFilterCategory.kRoofs_Basic);
                eSubCategories.Add((int)EFilterCategory.kRoofs_Glazing);
                eSubCategories.Add((int)EFilterCategory.kFoundation_Slabs);
                eSubCategories.Add((int)EFilterCategory.kIsolated_Foundations);
                // Appended third, so this array is index 2.
                mCategoryIndex.Add(eSubCategories);

                BrxIntArray eWalls = new BrxIntArray();
                if (eWalls == null)
                    return ResultStatus.kError;
                // Group 3, for kWalls, holds the three wall kinds.
                eWalls.Add((int)EFilterCategory.kBasic_Walls);
                eWalls.Add((int)EFilterCategory.kCurtain_Walls);
                eWalls.Add((int)EFilterCategory.kStacked_Walls);
                // Appended fourth, so this array is index 3.
                mCategoryIndex.Add(eWalls);

                BrxIntArray eOpenings = new BrxIntArray();
                if (eOpenings == null)
                    return ResultStatus.kError;
                // Group 4, for kOpenings, holds the seven specific opening kinds. kOpenings itself
                // is not a member, unlike in groups 0 and 1.
                eOpenings.Add((int)EFilterCategory.kFloor_Openings);
                eOpenings.Add((int)EFilterCategory.kShaft_Openings);
                eOpenings.Add((int)EFilterCategory.kWall_Openings);
                eOpenings.Add((int)EFilterCategory.kCornice_Openings);
                eOpenings.Add((int)EFilterCategory.kStringerCut_Openings);
                eOpenings.Add((int)EFilterCategory.kRoofOpening_Openings);
                eOpenings.Add((int)EFilterCategory.kSlab_Edge_Openings);
                // Appended fifth, so this array is index 4.
                mCategoryIndex.Add(eOpenings);

                BrxIntArray eCeilings = new BrxIntArray();
                if (eCeilings == null)
                    return ResultStatus.kError;
                // Group 5, for kCeilings_Result, holds the two ceiling kinds.
                eCeilings.Add((int)EFilterCategory.kCeilings_Basic);
                eCeilings.Add((int)EFilterCategory.kCeilings_Compound);
                // Appended sixth, so this array is index 5.
                mCategoryIndex.Add(eCeilings);

                BrxIntArray eRoofs = new BrxIntArray();
                if (eRoofs == null)
                    return ResultStatus.kError;
                // Group 6, for kRoofs_Result, holds the basic and glazing roof kinds.
                // kRoofs_Soffit stays outside this group and appears only in groups 0 and 1.
                eRoofs.Add((int)EFilterCategory.kRoofs_Basic);
                eRoofs.Add((int)EFilterCategory.kRoofs_Glazing);
                // Appended seventh, so this array is index 6.
                mCategoryIndex.Add(eRoofs);

                BrxIntArray eStructurals = new BrxIntArray();
                if (eStructurals == null)
                    return ResultStatus.kError;
                // Group 7, for kStructural_Result, holds the two foundation kinds.
                eStructurals.Add((int)EFilterCategory.kFoundation_Slabs);
                eStructurals.Add((int)EFilterCategory.kIsolated_Foundations);
                // Appended last, so this array is index 7, the highest index the chain below
                // reads.
                mCategoryIndex.Add(eStructurals);
            }

            // Exactly eight values act as group keys, each tied to one list position. For example,
            // kWalls yields group 3 with its three wall kinds. Any other value, including a single
            // category like kWindows, returns kInvalidInput and leaves categoryIndexArray as the
            // caller passed it.
            if (elementCateg == EFilterCategory.categAll_Result)
                categoryIndexArray = mCategoryIndex[0];
            else if (elementCateg == EFilterCategory.categModel_Result)
                categoryIndexArray = mCategoryIndex[1];
            else if (elementCateg == EFilterCategory.categOpening_Result)
                categoryIndexArray = mCategoryIndex[2];
            else if (elementCateg == EFilterCategory.kWalls)
                categoryIndexArray = mCategoryIndex[3];
            else if (elementCateg == EFilterCategory.kOpenings)
                categoryIndexArray = mCategoryIndex[4];
            else if (elementCateg == EFilterCategory.kCeilings_Result)
                categoryIndexArray = mCategoryIndex[5];
            else if (elementCateg == EFilterCategory.kRoofs_Result)
                categoryIndexArray = mCategoryIndex[6];
            else if (elementCateg == EFilterCategory.kStructural_Result)
                categoryIndexArray = mCategoryIndex[7];
            else
                return ResultStatus.kInvalidInput;

            // kOk is returned only after categoryIndexArray has been assigned one of the eight
            // cached groups.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// init the m_pCategoryNames
        /// </summary>
        static private void initCategoryNameAndDataTypeList()
        {
            // Init the category name only one time after find the first element
            if (mCategoryNames.Count != 0)
                return;

            // Seeds 37 kInvalid placeholders so that the indexed assignments below can write slots
            // by enum value. The count must match the 37 that convertStringToEnumItem scans, and
            // every category value used as an index below must be under 37, or the list indexer
            // throws.
            for (int i = 37; i > 0; --i)
                mCategoryNames.Add(BrxUiCmnStringResources.EStrings.kInvalid);


            // Each slot is addressed by its EFilterCategory value, not by its place in this
            // sequence, so the order of these 37 assignments does not matter. A slot that no
            // assignment reaches keeps kInvalid.
            mCategoryNames[(int)EFilterCategory.kWalls] = BrxUiCmnStringResources.EStrings.kElementCategoryWalls;
            mCategoryNames[(int)EFilterCategory.kWindows] = BrxUiCmnStringResources.EStrings.kElementCategoryWindows;
            mCategoryNames[(int)EFilterCategory.kDoors] = BrxUiCmnStringResources.EStrings.kElementCategoryDoors;
            mCategoryNames[(int)EFilterCategory.kOpenings] = BrxUiCmnStringResources.EStrings.kElementCategoryOpenings;
            mCategoryNames[(int)EFilterCategory.kCurtain_Systems] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainSystems;
            mCategoryNames[(int)EFilterCategory.kPanels] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainPanels;
            mCategoryNames[(int)EFilterCategory.kMullions] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainMullions;
            mCategoryNames[(int)EFilterCategory.kMultiElments] = BrxUiCmnStringResources.EStrings.kElementCategoryMultiElementParts;
            mCategoryNames[(int)EFilterCategory.kFloors] = BrxUiCmnStringResources.EStrings.kElementCategoryFloors;
            mCategoryNames[(int)EFilterCategory.kColumns] = BrxUiCmnStringResources.EStrings.kElementCategoryColumns;
            mCategoryNames[(int)EFilterCategory.kStructuralColumns] = BrxUiCmnStringResources.EStrings.kElementCategoryStructuralColumns;
            mCategoryNames[(int)EFilterCategory.kStructuralFramings] = BrxUiCmnStringResources.EStrings.kElementCategoryStructuralFramings;
            mCategoryNames[(int)EFilterCategory.kTrusses] = BrxUiCmnStringResources.EStrings.kElementCategoryTrusses;
            mCategoryNames[(int)EFilterCategory.kBeamSystems] = BrxUiCmnStringResources.EStrings.kElementCategoryBeamSystems;
            mCategoryNames[(int)EFilterCategory.kCeilings_Result] = BrxUiCmnStringResources.EStrings.kElementCategoryCeilings;
            mCategoryNames[(int)EFilterCategory.kRoofs_Result] = BrxUiCmnStringResources.EStrings.kElementCategoryRoofs;
            mCategoryNames[(int)EFilterCategory.kRoofs_Soffit] = BrxUiCmnStringResources.EStrings.kElementCategoryRoofsSoffit;
            mCategoryNames[(int)EFilterCategory.kStructural_Result] = BrxUiCmnStringResources.EStrings.kElementCategoryStructuralFoundations;
            mCategoryNames[(int)EFilterCategory.kStairs] = BrxUiCmnStringResources.EStrings.kElementCategoryStairs;
            mCategoryNames[(int)EFilterCategory.kRamps] = BrxUiCmnStringResources.EStrings.kElementCategoryRamps;
            mCategoryNames[(int)EFilterCategory.kRailings] = BrxUiCmnStringResources.EStrings.kElementCategoryRailings;
            mCategoryNames[(int)EFilterCategory.kBasic_Walls] = BrxUiCmnStringResources.EStrings.kElementCategoryBasicWalls;
            mCategoryNames[(int)EFilterCategory.kCurtain_Walls] = BrxUiCmnStringResources.EStrings.kElementCategoryCurtainWalls;
            mCategoryNames[(int)EFilterCategory.kStacked_Walls] = BrxUiCmnStringResources.EStrings.kElementCategoryStackedWall;
            mCategoryNames[(int)EFilterCategory.kFloor_Openings] = BrxUiCmnStringResources.EStrings.kOpeningsFloor;
            mCategoryNames[(int)EFilterCategory.kShaft_Openings] = BrxUiCmnStringResources.EStrings.kOpeningsShaft;
            mCategoryNames[(int)EFilterCategory.kWall_Openings] = BrxUiCmnStringResources.EStrings.kOpeningsWall;
            mCategoryNames[(int)EFilterCategory.kCornice_Openings] = BrxUiCmnStringResources.EStrings.kOpeningsStructural;
            mCategoryNames[(int)EFilterCategory.kStringerCut_Openings] = BrxUiCmnStringResources.EStrings.kElementCategoryStairStringerCarriage;
            mCategoryNames[(int)EFilterCategory.kRoofOpening_Openings] = BrxUiCmnStringResources.EStrings.kOpeningsRoof;
            mCategoryNames[(int)EFilterCategory.kSlab_Edge_Openings] = BrxUiCmnStringResources.EStrings.kElementEdgeSlab;
            mCategoryNames[(int)EFilterCategory.kCeilings_Basic] = BrxUiCmnStringResources.EStrings.kElementCategoryCeilingsBasic;
            mCategoryNames[(int)EFilterCategory.kCeilings_Compound] = BrxUiCmnStringResources.EStrings.kElementCategoryCeilingsCompound;
            mCategoryNames[(int)EFilterCategory.kRoofs_Basic] = BrxUiCmnStringResources.EStrings.kElementCategoryRoofsBasic;
            mCategoryNames[(int)EFilterCategory.kRoofs_Glazing] = BrxUiCmnStringResources.EStrings.kElementCategoryRoofsGlazing;
            mCategoryNames[(int)EFilterCategory.kFoundation_Slabs] = BrxUiCmnStringResources.EStrings.kElementCategoryStructuralFoundationSlabs;
            // This is the slot for the highest item that convertEnumItemToString accepts, so that
            // upper bound resolves to the name set here.
            mCategoryNames[(int)EFilterCategory.kIsolated_Foundations] = BrxUiCmnStringResources.EStrings.kElementStructuralIsolatedFoundation;
        }

        /// <summary>
        /// Static and shared by every instance: slot n holds the string id for the category whose
        /// value is n, and the id is localized only when read. readonly fixes the list reference,
        /// not its contents, which initCategoryNameAndDataTypeList fills once.
        /// </summary>
        private static readonly List<BrxUiCmnStringResources.EStrings> mCategoryNames = new List<BrxUiCmnStringResources.EStrings>();
        /// <summary>
        /// Null until getFirstLastIndexByElementCategory first runs. Afterwards it holds the eight
        /// group arrays in the order that the method's selection chain relies on, and they are
        /// never rebuilt.
        /// </summary>
        static private List<BrxIntArray> mCategoryIndex = null;
    };
}
