/*
 * Gathers the ids of all Parts-category elements from the cache manager, minus an optional
 * exclusion list, and adds one null solid slot to mSolidList for each collected id. The fetch runs
 * only on the first getPartIds call, because mbInit guards it. Dispose releases only the id array.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    public class BrxElementIntersectionData : IDisposable
    {
        public Jalranix.BrxEnums.ResultStatus getPartIds(BrxElementIdArray initialPartIdList)
        {
            // The flag is set before the fetch, so every later call returns kOk at once, even when
            // it passes a different exclusion list.
            if (mbInit)
            {
                return Jalranix.BrxEnums.ResultStatus.kOk;
            }
            mbInit = true;
            BrxCacheManager.instance();
            BrxCacheManager.getElementsByCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Parts, true, false, mPartIds);
            if (initialPartIdList != null)
            {
                mPartIds.remove(initialPartIdList);
            }
            // One null is added per remaining id so that mSolidList.Count matches mPartIds.Size.
            // For example, 5 parts minus 2 excluded leaves 3 ids and adds 3 null entries.
            for (int i = mPartIds.Size; i > 0; i--)
            {
                mSolidList.Add(null);
            }
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }
        public void Parts_Close()
        {
        }
#region Disposable
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mPartIds.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion

        public readonly BrxElementIdArray mPartIds = new BrxElementIdArray();

        public readonly List<Jalranix.BrxGeometry.BrxSolidConst> mSolidList = new List<Jalranix.BrxGeometry.BrxSolidConst>();

        public bool mbInit;
    }
}
