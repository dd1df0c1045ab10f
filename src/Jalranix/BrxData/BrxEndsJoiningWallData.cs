/*
 * Holds one wall's id, its cached wall data, its location curve and a flipped flag, all as public
 * fields that callers set directly. Dispose releases only the id; the cache data and the curve are
 * not disposed here.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    public class BrxEndsJoiningWallData : IDisposable
    {
        public void Parts_Close()
        {
        }
#region Disposable
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mWallId.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
        public readonly BrxElementId mWallId = new BrxElementId();

        public BrxCacheWallData mCacheWallData;

        public Autodesk.Revit.DB.Curve mLocationCurve;

        public bool bIsFlipped;
    }
}
