using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    public partial class BrxCacheManager
    {
        /// <summary>
        /// Once per cache: maps each curtain panel to the family instances it hosts (a door or
        /// window in a curtain wall), and records as invalid the panels that host one (the insert
        /// stands in their place).
        /// </summary>
        private ResultStatus initCurtainPanelsMap()
        {
            if (mCurtainPanelMap != null && mInvalidCurtainPanelIds != null)
                return ResultStatus.kOk;
            Document doc = BrxContext.currentContext().document();
            if (doc == null)
                return ResultStatus.kNullReference;
            mCurtainPanelMap = new BrxElementIdToElementIdArrayMap();
            mInvalidCurtainPanelIds = new BrxElementIdArray();
            foreach (Element elem in new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)))
            {
                FamilyInstance insert = elem as FamilyInstance;
                Element host = insert.Host;
                if (host == null || host.Category == null || host.Category.Id.IntegerValue != (int)BuiltInCategory.OST_CurtainWallPanels)
                    continue;
                mCurtainPanelMap.add(host.Id, insert.Id);
                mInvalidCurtainPanelIds.add(host.Id);
            }
            return ResultStatus.kOk;
        }
    }
}
