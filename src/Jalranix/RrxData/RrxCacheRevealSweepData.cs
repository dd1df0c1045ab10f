/*
 * Caches one reveal or sweep element with its body; the body is created with the cache and
 * disposed after the base during Dispose, even if clearing or base disposal throws.
 */
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class RrxCacheRevealSweepData : RrxCacheElementData
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxCacheRevealSweepData()
        {
            mBody = new RrxBody();
        }

        private ElementArray mHosts;
        private readonly RrxBody mBody;

        /// <summary>
        /// Has nothing to release; the body is disposed directly in Dispose.
        /// </summary>
        private void clear()
        {
        }

        public override object createNew()
        {
            return new RrxCacheRevealSweepData();
        }

        public ElementArray Hosts
        {
            get { return this.mHosts; }
        }

        public RrxBody Body
        {
            get { return this.mBody; }
        }

        /// <summary>
        /// The finalizer path only reaches the base and leaves the body untouched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.clear();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        this.mBody.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
