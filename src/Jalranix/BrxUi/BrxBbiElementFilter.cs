/*
 * Two Revit selection filters decide which picked elements a user may select, and a tree-data
 * class holds the level, filter category and data array of a category tree node.
 * BrxBbiElementFilter tests an element against a chain of branches, where the first matching
 * branch decides: walls, curtain elements, parts traced back to their original elements, broad
 * host categories, and family instances that are in-place or hosted. BrxBbiExteriorElementFilter
 * accepts a narrower set: walls, curtain systems, and merged parts built from at least two
 * originals that include a plain wall. Both filters reject every Reference, so only whole-element
 * picks can pass. The tree-data class orders instances by tree level first and then by filter
 * category.
 */
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;

namespace Jalranix.BrxUi
{
    public class BrxBbiElementFilter : ISelectionFilter
    {
        public virtual bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // Elements without a category are rejected here, before any later branch reads
            // Category.BuiltInCategory.
            if (element == null || element.Category == null)
                return false;

            // A wall is accepted unless it sits inside a stacked wall, and this returns before any
            // category list below is reached.
            if (BrxUtil.isWall(element))
                return !BrxUtil.isWallInsideStackedWall(element);
            if (BrxUtil.isCurtainSystem(element) || BrxUtil.isCurtainWallPanel(element) || BrxUtil.isCurtainWallMullion(element))
                return true;

            // A part passes only if it is not excluded and at least one original element is a
            // wall, floor, ceiling, column, beam system, truss, framing, foundation, roof or
            // soffit that is not a curtain, embedded curtain or stacked wall and not inside a
            // stacked wall. For example, a part cut from an ordinary floor passes, while one cut
            // only from a curtain wall fails.
            if (BrxUtil.isPart(element))
            {
                Part part = element as Part;
                if (part == null)
                    return false;

                if (part.Excluded)
                    return false;

                // The using declaration disposes the id array whenever the block exits, including
                // through the early return inside the loop.
                using var ids = new BrxElementIdArray();
                BrxUtil.getPartOriginalElementIds(part, ids);
                for (int i = 0, s = ids.Size; i < s; ++i)
                {
                    // An id that yields no element is skipped, so it neither accepts nor rejects
                    // the part on its own.
                    Autodesk.Revit.DB.Element orgElem = ids.getElementAt(i);
                    if (orgElem == null)
                        continue;

                    if (BrxUtil.isWall(orgElem) || BrxUtil.isFloor(orgElem)
                        || BrxUtil.isCeiling(orgElem) || BrxUtil.isColumnOrStructuralColumn(orgElem) || BrxUtil.isBeamSystem(orgElem)
                        || BrxUtil.isElementTruss(orgElem) || BrxUtil.isStructuralFraming(orgElem) || BrxUtil.isStructuralFoundation(orgElem)
                        || BrxUtil.isRoof(orgElem) || BrxUtil.isRoofSoffit(orgElem))
                    {
                        if (!BrxUtil.isElementCurtainWall(orgElem)
                            && !BrxUtil.isElementEmbededCurtainWall(orgElem)
                            && !BrxUtil.isElementStackedWall(orgElem)
                            && !BrxUtil.isWallInsideStackedWall(orgElem)
                            )
                            return true;
                    }
                }
                // Reached when the part has no originals or none of them qualifies.
                return false;
            }

            // Stairs and ramps are accepted here, so of the later stair list only railings,
            // balusters, landings and runs still reach it.
            if (element.Category.BuiltInCategory == BuiltInCategory.OST_Walls
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Floors
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Ceilings
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Roofs
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Stairs
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Ramps
                || element.Category.BuiltInCategory == BuiltInCategory.OST_BeamSystem
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Truss)
                return true;
            // Generic models and cornices pass only as family instances that are in-place or have
            // a host, so an unhosted loadable generic model is rejected. This branch always
            // returns, so these two categories never reach the list further down.
            if (element.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Cornices)
            {
                Autodesk.Revit.DB.FamilyInstance ins = element as Autodesk.Revit.DB.FamilyInstance;
                if (ins == null)
                    return false;

                if (ins.Symbol != null && ins.Symbol.Family != null && ins.Symbol.Family.IsInPlace)
                    return true;

                return ins.Host != null;
            }
            // Mullion instances pass when in-place, or when their host is a wall, column, floor,
            // roof, ceiling, beam, brace, curtain wall or curtain panel. Having no host, or any
            // other host, rejects them, and since this branch always returns, mullions never reach
            // the later list.
            if (element.Category.BuiltInCategory == BuiltInCategory.OST_CurtainWallMullions)
            {
                Autodesk.Revit.DB.FamilyInstance famIns = element as Autodesk.Revit.DB.FamilyInstance;
                if (famIns == null)
                    return false;

                if (famIns.Symbol != null && famIns.Symbol.Family != null && famIns.Symbol.Family.IsInPlace)
                    return true;

                Autodesk.Revit.DB.Element host = famIns.Host;
                if (host == null)
                    return false;

                if (BrxUtil.isWall(host) || BrxUtil.isColumnOrStructuralColumn(host) || BrxUtil.isFloor(host) || BrxUtil.isRoof(host) || BrxUtil.isCeiling(host)
                    || BrxUtil.isElementBeam(host) || BrxUtil.isElementBrace(host) || BrxUtil.isElementCurtainWall(host) || BrxUtil.isCurtainWallPanel(host))
                    return true;
                return false;
            }
            // Wall foundations are rejected before the stair and family-instance lists can accept
            // them.
            if (BrxUtil.isWallFoundation(element))
                return false;

            if (element.Category.BuiltInCategory == BuiltInCategory.OST_Stairs
                || element.Category.BuiltInCategory == BuiltInCategory.OST_StairsRailing
                || element.Category.BuiltInCategory == BuiltInCategory.OST_StairsRailBaluster
                || element.Category.BuiltInCategory == BuiltInCategory.OST_StairsLandings
                || element.Category.BuiltInCategory == BuiltInCategory.OST_StairsRuns
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Ramps
                )
                return true;

            // Remaining instances in these categories pass when their family is in-place or they
            // have a host, and an element of these categories that is not a FamilyInstance is
            // rejected.
            if (element.Category.BuiltInCategory == BuiltInCategory.OST_Doors
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Windows
                || element.Category.BuiltInCategory == BuiltInCategory.OST_CurtainWallMullions
                || element.Category.BuiltInCategory == BuiltInCategory.OST_CurtainWallPanels
                || element.Category.BuiltInCategory == BuiltInCategory.OST_EntourageTags
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Casework
                || element.Category.BuiltInCategory == BuiltInCategory.OST_FurnitureSystems
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Furniture
                || element.Category.BuiltInCategory == BuiltInCategory.OST_SpecialityEquipment
                || element.Category.BuiltInCategory == BuiltInCategory.OST_MedicalEquipment
                || element.Category.BuiltInCategory == BuiltInCategory.OST_GenericModel
                || element.Category.BuiltInCategory == BuiltInCategory.OST_FoodServiceEquipment
                || element.Category.BuiltInCategory == BuiltInCategory.OST_Cornices
                || element.Category.BuiltInCategory == BuiltInCategory.OST_ElectricalFixtures
                || element.Category.BuiltInCategory == BuiltInCategory.OST_ElectricalFixtureTags
                || element.Category.BuiltInCategory == BuiltInCategory.OST_EntourageTags
                )
            {
                Autodesk.Revit.DB.FamilyInstance ins = element as Autodesk.Revit.DB.FamilyInstance;
                if (ins == null)
                    return false;

                if (ins.Symbol != null && ins.Symbol.Family != null && ins.Symbol.Family.IsInPlace)
                    return true;

                return ins.Host != null;
            }
            // Any category not handled above is rejected.
            return false;
        }

        /// <summary>
        /// Returning false for every reference means picks of faces, edges or points never succeed
        /// with this filter.
        /// </summary>
        public virtual bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the filter above, this one has no category fallbacks, so doors, floors, roofs and the
    /// like are always rejected.
    /// </summary>
    public class BrxBbiExteriorElementFilter : ISelectionFilter
    {
        public virtual bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            if (element == null || element.Category == null)
                return false;

            if (BrxUtil.isWall(element))
                return !BrxUtil.isWallInsideStackedWall(element);
            if (BrxUtil.isCurtainSystem(element))
                return true;

            if (BrxUtil.isPart(element))
            {
                Part part = element as Part;
                if (part == null)
                    return false;
                if (!part.Excluded)
                {
                    // Only merged parts are examined. An unmerged or excluded part falls through
                    // to the rejection below.
                    if (PartUtils.IsMergedPart(part))
                    {
                        using var ids = new BrxElementIdArray();
                        BrxUtil.getPartOriginalElementIds(part, ids);
                        // A merged part traced to fewer than two originals is rejected outright.
                        if (ids.Size < 2)
                            return false;
                        for (int i = 0, s = ids.Size; i < s; ++i)
                        {
                            Autodesk.Revit.DB.Element orgElem = ids.getElementAt(i);
                            // One plain wall among the originals is enough. For example, a part
                            // merged from two basic walls passes, while one merged from two floors
                            // fails.
                            if (orgElem != null && BrxUtil.isWall(orgElem)
                                && !BrxUtil.isElementCurtainWall(orgElem)
                                && !BrxUtil.isElementEmbededCurtainWall(orgElem)
                                && !BrxUtil.isElementStackedWall(orgElem)
                                && !BrxUtil.isWallInsideStackedWall(orgElem)
                                )
                                return true;
                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        public virtual bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    /// <summary>
    /// Instances are ordered through IComparable, so sorting a list of them groups them by tree
    /// level and then by filter category.
    /// </summary>
    public class BrxUiBuildingBookCategoryTreeData : IComparable
    {
        // Member variables.
        protected BrxArray mDataArray;
        protected BuildingBookCategoryTreeLevel mTreeLevel;
        protected EFilterCategory mFilterCategory;
        protected BrxUiVirtualTreeNode mParent;

        public BrxUiBuildingBookCategoryTreeData(BrxUiVirtualTreeNode parent, BuildingBookCategoryTreeLevel level, BrxArray dataArray, EFilterCategory filterCategory)
        {
            mParent = parent;
            mFilterCategory = filterCategory;
            mDataArray = dataArray;
            mTreeLevel = level;
        }

        /// <summary>
        /// The default instance is marked kInvalid with the kNbr category and no data array, and
        /// mParent stays null.
        /// </summary>
        public BrxUiBuildingBookCategoryTreeData()
        {
            mFilterCategory = EFilterCategory.kNbr;
            mDataArray = null;
            mTreeLevel = BuildingBookCategoryTreeLevel.kInvalid;
        }

        /// <summary>
        /// The ref overload copies the category and level, and copies the array contents into the
        /// existing mDataArray through copyFrom. mDataArray must therefore already exist, which is
        /// not the case after the default constructor. The parent is never copied.
        /// </summary>
        public void op_Assign(ref BrxUiBuildingBookCategoryTreeData tag)
        {
            mFilterCategory = tag.mFilterCategory;
            mDataArray.copyFrom(tag.mDataArray, -1);
            mTreeLevel = tag.mTreeLevel;
        }

        /// <summary>
        /// This overload copies only the category and level, leaves the data array and parent
        /// untouched, and ignores a null tag.
        /// </summary>
        public void op_Assign(BrxUiBuildingBookCategoryTreeData tag)
        {
            if(tag != null)
            {
                mFilterCategory = tag.mFilterCategory;
                mTreeLevel = tag.mTreeLevel;
            }
        }

        /// <summary>
        /// A null object or one of another type returns -1, placing this instance first. Otherwise
        /// the result is the difference of the level values, then of the categories. For example,
        /// kCategory (1) against kFamily (2) gives -1, so the category node sorts first.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null) return -1;

            int result = -1;

            if(obj is BrxUiBuildingBookCategoryTreeData tag)
            {
                result = (int)mTreeLevel - (int)tag.mTreeLevel;

                if (result == 0)
                {
                    result = (int)mFilterCategory - (int)tag.mFilterCategory;
                }
            }

            return result;
        }

        //Getters
        public BrxArray DataArray { get { return mDataArray; } set { mDataArray = value; } }
        /// <summary>
        /// The setters accept any value unchecked, and changing the level or category of a sorted
        /// item changes its order.
        /// </summary>
        public BuildingBookCategoryTreeLevel TreeLevel { get { return mTreeLevel; } set { mTreeLevel = value; } }
        public EFilterCategory FilterCategory { get { return mFilterCategory; } set { mFilterCategory = value; } }
        /// <summary>
        /// The parent can be set only through the constructor.
        /// </summary>
        public BrxUiVirtualTreeNode Parent { get { return mParent; } }

        /// <summary>
        /// This sets the same three fields as the full constructor but leaves the parent unchanged.
        /// </summary>
        protected void init(BuildingBookCategoryTreeLevel level, BrxArray dataArray, EFilterCategory filterCategory)
        {
            mFilterCategory = filterCategory;
            mDataArray = dataArray;
            mTreeLevel = level;
        }

        /// <summary>
        /// kFirst, kLevel and kProject share the value 0, so CompareTo treats them as the same
        /// level, and kInvalid (-1) sorts before all the others.
        /// </summary>
        public enum BuildingBookCategoryTreeLevel
        {
            kInvalid = -1,
            kFirst = 0,
            kLevel = 0,
            kProject = 0,
            kCategory = 1,
            kFamily = 2,
            kType = 3,
            kSize = 4,
        }
    }
}
