/*
 * Caches one shaft opening: two opening bodies created with the cache, and an optional profile
 * assigned from outside. Dispose first clears the profile, then disposes the base and both bodies,
 * with the later steps running even if an earlier one throws.
 */
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class RrxCacheShaftOpeningData : RrxCacheElementData
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxCacheShaftOpeningData()
        {
            mOpeningBody = new RrxBody();
            mOpeningBodyHigher = new RrxBody();
        }

        private ElementArray mHosts;
        private readonly RrxBody mOpeningBody;
        private readonly RrxBody mOpeningBodyHigher;
        /// <summary>
        /// Set only through OpeningProfile; whatever profile is held when clear runs is disposed by
        /// this object, so a caller that hands one over must not dispose it as well.
        /// </summary>
        private RrxGeProfile mOpeningProfile;

        /// <summary>
        /// Disposes the profile and sets it to null, so a repeated call does nothing.
        /// </summary>
        private void clear()
        {
            RrxGeProfile rrxGeProfile = this.mOpeningProfile;
            if (rrxGeProfile != null)
            {
                rrxGeProfile.Dispose();
                this.mOpeningProfile = null;
            }
        }

        public override object createNew()
        {
            return new RrxCacheShaftOpeningData();
        }

        public ElementArray Hosts
        {
            get { return this.mHosts; }
        }

        public RrxBody OpeningBody
        {
            get { return this.mOpeningBody; }
        }

        public RrxBody OpeningBodyHigher
        {
            get { return this.mOpeningBodyHigher; }
        }

        public RrxGeProfile OpeningProfile
        {
            get { return this.mOpeningProfile; }
            set { this.mOpeningProfile = value; }
        }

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
                        // The bodies are disposed in reverse order of creation, the higher one
                        // first.
                        RrxCacheDisposeUtil.disposeInOrder(
                            this.mOpeningBodyHigher,
                            this.mOpeningBody);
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
