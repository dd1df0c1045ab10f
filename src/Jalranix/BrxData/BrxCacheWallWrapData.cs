/*
 * Holds wall wrapping settings: wall, filling and niche type ids, a filling category Type, flipped
 * and niche flags, a filling profile, reference planes, center planes and per-layer wrap data.
 * Collections are created once and exposed by getters, so callers edit them in place. copyFrom
 * replaces the reference planes with new copies and the center planes with the same Plane
 * references as the source; it leaves the other members unchanged. Disposal releases the three
 * element id holders.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheWallWrapData : IDisposable
    {
        void denit()
        {
        }

        public void copyFrom(BrxCacheWallWrapData data)
        {
            // A null source leaves this object untouched.
            if (null != data)
            {
                {
                    // Clearing first makes the call a replace, not an append. Null source entries
                    // are skipped, so the result can be shorter than the source list.
                    mFillingRefPlanes.Clear();

                    int count = data.mFillingRefPlanes.Count;
                    for (var i = 0; i < count; ++i)
                    {
                        BrxCacheRefPlaneWrapData source = data.mFillingRefPlanes[i];
                        if (null != source)
                        {
                            // Each entry gets a fresh object filled by its own copyFrom, so the
                            // two lists hold separate objects.
                            BrxCacheRefPlaneWrapData copy = new BrxCacheRefPlaneWrapData();
                            if (null != copy)
                            {
                                copy.copyFrom(source);
                                mFillingRefPlanes.Add(copy);
                            }
                        }

                    }
                }

                mFillingRefCenter.Clear();

                int centerCount = data.mFillingRefCenter.Count;
                for (var i = 0; i < centerCount; ++i)
                {
                    // Planes are added as they are, so both objects share the same Plane
                    // references; null entries are kept.
                    Plane plane = data.mFillingRefCenter[i];

                    mFillingRefCenter.Add(plane);

                }
            }
        }

        public BrxElementId WallTypeId { get { return mWallTypeId; } }

        public BrxElementId FillingTypeId { get { return mFillingTypeId; } }

        public Type FillingCategory { get { return mFillingCategory; } set { mFillingCategory = value; } }

        public bool_t Flipped { get { return mbFlipped; } set { mbFlipped = value; } }

        public bool_t IsNiche { get { return mbIsNiche; } set { mbIsNiche = value; } }

        public BrxElementId NicheId { get { return mNicheId; } }

        public List<CurveLoop> FillingProfile { get { return mFillingProfile; } }

        public List<BrxCacheRefPlaneWrapData> FillingRefPlanes { get { return mFillingRefPlanes; } }

        public List<Plane> FillingRefCenter { get { return mFillingRefCenter; } }

        public List<BrxCacheLayerWrapData> LayerWrapData { get { return mLayerWrapData;          } }

        /// <summary>
        /// The releases are chained through finally blocks, so one throwing Dispose still lets the
        /// others run: niche id, then filling type id, then wall type id.
        /// </summary>
        protected virtual void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                try
                {
                    denit();
                }
                finally
                {
                    try
                    {
                        mNicheId.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mFillingTypeId.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mWallTypeId.Dispose();
                            }
                            finally
                            {

                            }
                        }
                    }                        
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly BrxElementId mWallTypeId = new BrxElementId();

        private readonly BrxElementId mFillingTypeId = new BrxElementId();

        private Type mFillingCategory;

        private bool_t mbFlipped;

        private bool_t mbIsNiche;

        private readonly BrxElementId mNicheId = new BrxElementId();

        private readonly List<CurveLoop> mFillingProfile = new List<CurveLoop>();

        private readonly List<BrxCacheRefPlaneWrapData> mFillingRefPlanes = new List<BrxCacheRefPlaneWrapData>();

        private readonly List<Plane> mFillingRefCenter = new List<Plane>();

        private readonly List<BrxCacheLayerWrapData> mLayerWrapData = new List<BrxCacheLayerWrapData>();
    }
}
