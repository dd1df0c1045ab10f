/*
 * Caches a shaft opening on top of the shared window/door/opening element data: its host elements,
 * a list of opening solids and one profile. Dispose(true) releases the profile through denit, then
 * runs the base disposal in a finally, so the base still cleans up if releasing the profile
 * throws. Dispose(false) goes straight to the base.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheWDOShaftOpeningData : BrxCacheWDOElementData
    {
        /// <summary>
        /// Releases and nulls the profile, so a second call is harmless.
        /// </summary>
        void denit()
        {
            if (null != mOpeningProfile)
            {
                mOpeningProfile.Dispose();
                mOpeningProfile = null;
            }

        }

        public ElementArray Hosts { get { return mHosts; } }

        /// <summary>
        /// Both setters replace the reference; a replaced profile is not disposed here.
        /// </summary>
        public List<Jalranix.BrxGeometry.BrxSolid> OpeningBodies { get { return mOpeningBodies; } set { mOpeningBodies = value; } }

        public Jalranix.BrxGeometry.BrxGeProfile OpeningProfile { get { return mOpeningProfile; } set { mOpeningProfile = value; } }

        protected override void Dispose(bool_t disposing)
        {
            if (disposing)
            {
                try
                {
                    denit();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private ElementArray mHosts;

        /// <summary>
        /// This class never disposes the solids in this list; dispose releases only the profile.
        /// </summary>
        private List<Jalranix.BrxGeometry.BrxSolid> mOpeningBodies;

        private Jalranix.BrxGeometry.BrxGeProfile mOpeningProfile;
    }
}
