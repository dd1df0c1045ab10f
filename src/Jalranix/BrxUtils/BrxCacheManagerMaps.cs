using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// The part of BrxCacheManager that builds the stacked-wall maps and finds families and their
    /// elements.
    /// </summary>
    public partial class BrxCacheManager
    {
        /// <summary>
        /// Built once (until reset): each stacked wall with its member walls, and each member
        /// wall with its stacked wall.
        /// </summary>
        private void initStackedWallToWallsMap()
        {
            if (mStackedWallToWallsMap != null)
                return;
            BrxContext context = BrxContext.currentContext();
            Document document = (context != null) ? context.document() : null;
            if (document == null)
                return;
            mStackedWallToWallsMap = new BrxElementIdToElementIdArrayMap();
            mWallToStackedWallMap = new BrxElementIdToElementIdArrayMap();
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Wall)))
            {
                Wall wall = element as Wall;
                if (wall == null || !wall.IsStackedWallMember)
                    continue;
                mStackedWallToWallsMap.add(wall.StackedWallOwnerId, wall.Id);
                mWallToStackedWallMap.add(wall.Id, wall.StackedWallOwnerId);
            }
        }

        /// <summary>
        /// The loaded family of that name; kFamilyNotFound when there is none.
        /// </summary>
        public ResultStatus getFamilyByName(string familyName, ref Family family)
        {
            return BrxUtil.isFamilyLoaded(familyName, ref family);
        }

        /// <summary>
        /// The instances of the family's types in the current document, appended to elements.
        /// </summary>
        public ResultStatus getElementsOfFamily(Family family, ref ElementArray elements)
        {
            if (family == null)
                return ResultStatus.kInvalidInput;
            if (elements == null)
                elements = new ElementArray();
            Document document = family.Document;
            if (document == null)
                return ResultStatus.kNullReference;
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType())
            {
                ElementType type = document.GetElement(element.GetTypeId()) as ElementType;
                FamilySymbol symbol = type as FamilySymbol;
                if (symbol != null && symbol.Family != null && symbol.Family.Id == family.Id)
                    elements.Append(element);
            }
            return ResultStatus.kOk;
        }
    }
}
