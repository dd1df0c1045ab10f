/*
 * Holds a roof's solid, a downward-extruded solid and a projected profile as public fields, all
 * null at construction.
 */
namespace Jalranix.BrxData
{
    using global::System;

    public class BrxCacheRoofForExteriorData : IDisposable
    {
        public Jalranix.BrxGeometry.BrxSolid mSolid;
        public Jalranix.BrxGeometry.BrxSolid mSolidExtrudedDown;
        public Jalranix.BrxGeometry.BrxGeProfile mProjectedProfile;
        public BrxCacheRoofForExteriorData()
        {
            mSolid = null;
            mSolidExtrudedDown = null;
            mProjectedProfile = null;
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// Assigns all three fields from data. A null argument leaves this object unchanged.
        /// </summary>
        public void copyFrom(BrxCacheRoofForExteriorData data)
        {
            if (data != null)
            {
                mSolid = data.mSolid;
                mSolidExtrudedDown = data.mSolidExtrudedDown;
                mProjectedProfile = data.mProjectedProfile;
            }
        }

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
