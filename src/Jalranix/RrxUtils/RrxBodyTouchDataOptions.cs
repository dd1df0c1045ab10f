using System;
using System.Runtime.ExceptionServices;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Utilities for temporarily set tolerances, and reset to previous values at exit.
    /// </summary>
    public class RrxBodyTouchDataOptions : IDisposable
    {
        private double mdTolLen = 0;
        private double mdTolAng = 0;
        private bool mbUseGlobalLengthTolerance = false;
        private readonly RrxAModelerOptions mAModelerOptions = new RrxAModelerOptions();

        #region Constructor/Destructor
        /// <summary>
        /// Keeps the length and angle tolerances and the global length-tolerance flag in force now;
        /// they are written back on disposal.
        /// </summary>
        public RrxBodyTouchDataOptions()
        {
            mdTolLen = RrxUtilsApp.LengthTolerance;
            mdTolAng = RrxUtilsApp.AngleTolerance;
            mbUseGlobalLengthTolerance = RrxGeRing.getUseGlobalLengthTolerance();
        }

        /// <summary>
        /// Sets the length and angle tolerances for the scope of this object.
        /// </summary>
        public RrxBodyTouchDataOptions(double tolLen, double tolAng)
            : this()
        {
            RrxUtilsApp.RevitSetTolerance(tolLen, tolAng);
        }

        /// <summary>
        /// Length and angle are written together, before the global length-tolerance flag.
        /// </summary>
        private void restoreTolerances()
        {
            RrxUtilsApp.RevitSetTolerance(mdTolLen, mdTolAng);
            RrxGeRing.setUseGlobalLengthTolerance(this.mbUseGlobalLengthTolerance);
        }

        /// <summary>
        /// Lets corrupted-state exceptions raised while restoring reach this method rather than
        /// bypassing it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the absolute and normal tolerance options are still
                // disposed if restoring length, angle or the global flag throws.
                try
                {
                    restoreTolerances();
                }
                finally
                {
                    ((IDisposable)this.mAModelerOptions).Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
