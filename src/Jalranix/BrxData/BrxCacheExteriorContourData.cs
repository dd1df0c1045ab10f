/*
 * Pairs an exterior ring contour with a list of per-curve records built from it. Dispose calls
 * only the empty cleanup, so it releases nothing.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Collections.Generic;

    public class BrxCacheExteriorContourData : IDisposable
    {
        /// <summary>
        /// Null until assigned through Contour.
        /// </summary>
        private Jalranix.BrxGeometry.BrxGeRing mContour;
        private readonly List<BrxCacheExteriorCurveData> mCurvesData = new List<BrxCacheExteriorCurveData>();

        public BrxCacheExteriorContourData()
        {
            mContour = null;
        }

        private void cleanup()
        {
        }

        public Jalranix.BrxGeometry.BrxGeRing Contour
        {
            get => mContour;
            set => mContour = value;
        }

        public List<BrxCacheExteriorCurveData> CurvesData => mCurvesData;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
