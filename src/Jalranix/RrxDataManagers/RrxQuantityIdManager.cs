using System;
using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Keeps the quantity ids (QIDs) of the project, read from the quantity-id tag instances, and
    /// the tag families they use. The room book adds its own members (RrxQuantityIdManager.RoomBook.cs).
    /// </summary>
    public partial class RrxQuantityIdManager : IDisposable
    {
        private static RrxQuantityIdManager mpManager = null;

        private readonly RrxQuantityIDFamily mQuantityIdFamily = new RrxQuantityIDFamily();
        private readonly RrxQuantityIdDataList mIdsCache = new RrxQuantityIdDataList();
        private bool mbIdsCacheChecked;

        /// <summary>
        /// Created lazily on first call and kept for the life of the process.
        /// </summary>
        public static RrxQuantityIdManager instance()
        {
            if (mpManager == null) { mpManager = new RrxQuantityIdManager(); }
            return mpManager;
        }

        public RrxFamily QuantityIdFamily
        {
            get { return mQuantityIdFamily; }
        }

        /// <summary>
        /// Moves location along direction in steps of 0.0287 m until no other cached QID has its
        /// leader at the same XY. Entries equal to forData do not count. Only location is changed.
        /// </summary>
        public ResultStatus resolveTagLocation(ref XYZ location, XYZ direction, RrxQuantityIdData forData)
        {
            if (location == null)
                return ResultStatus.kInvalidInput;
            if (direction == null)
                return ResultStatus.kInvalidInput;
            double step = RrxContext.currentContext().units().convertMeterToFeetLength(0.0287);
            checkIdsCache();
            bool occupied = true;
            while (occupied)
            {
                occupied = false;
                for (int index = 0; index < mIdsCache.Count && !occupied; index++)
                {
                    RrxQuantityIdData other = mIdsCache[index];
                    occupied = other != null && other != forData && other.LeaderPosition != null
                        && RrxUtilDb.compare(other.LeaderPosition.X, location.X) == CompareStatus.kEquals
                        && RrxUtilDb.compare(other.LeaderPosition.Y, location.Y) == CompareStatus.kEquals;
                }
                if (occupied)
                    location = location + direction * step;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fillings are doors, windows, Opening elements and curtain walls embedded in a host. Elements
        /// without a category never count.
        /// </summary>
        public bool isFilling(Element elem)
        {
            if (elem.Category == null)
                return false;
            return elem.Category.BuiltInCategory == BuiltInCategory.OST_Doors || elem.Category.BuiltInCategory == BuiltInCategory.OST_Windows
                || elem.GetType() == typeof(Opening) || RrxUtil.isElementEmbededCurtainWall(elem);
        }

        /// <summary>
        /// Moves the quantity-id element so its insertion point, where the leader ends, is at
        /// leaderPosition. The tag position itself is kept in the element's stored data.
        /// </summary>
        public ResultStatus setQuantityIdPosition(Element element, View view, XYZ tagPosition, XYZ leaderPosition)
        {
            LocationPoint location = element == null ? null : element.Location as LocationPoint;
            if (location == null || leaderPosition == null)
                return ResultStatus.kInvalidInput;
            if (!location.Point.IsAlmostEqualTo(leaderPosition))
                location.Move(leaderPosition - location.Point);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Drops the cached QIDs, so the next lookup reads them from the project again.
        /// </summary>
        public void resetIdsCache()
        {
            while (mIdsCache.Count > 0)
                mIdsCache.RemoveAt(mIdsCache.Count - 1);
            mbIdsCacheChecked = false;
            mQuantityIdFamily.reset();
            mFinishSymbolFamily.reset();
            mFinishMaterialFamily.reset();
        }

        /// <summary>
        /// Reads every finish symbol of the project once (the symbol keeps its quantity id's
        /// data, as getParameters reads it); entries without valid stored data are skipped. The
        /// flag is set before the scan, so a failed scan is not repeated until resetIdsCache.
        /// </summary>
        private ResultStatus checkIdsCache()
        {
            if (mbIdsCacheChecked)
                return ResultStatus.kOk;
            mbIdsCacheChecked = true;
            using (ElementArray elements = new ElementArray())
            {
                ResultStatus result = mFinishSymbolFamily.getAllElementsInProject(elements);
                if (result != ResultStatus.kOk)
                    return result;
                foreach (Element element in elements)
                {
                    RrxQuantityIdData data = new RrxQuantityIdData();
                    if (data.getParameters(element) == ResultStatus.kOk && data.IsValid)
                        mIdsCache.Add(data);
                }
                return ResultStatus.kOk;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    mIdsCache.Dispose();
                }
                finally
                {
                    mQuantityIdFamily.Dispose();
                }
            }
        }
    }
}
