using System;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Utilities for temporarily set absolut and normal tolerances, and reset to previous values at exit.
    /// </summary>
    public class RrxAModelerOptions : IDisposable
    {
        private double mdEpsAbs = 0;
        private double mdEpsNor = 0;
        #region Constructor/Destructor
        /// <summary>
        /// Keeps the tolerances in force now; they are written back by reset and on disposal.
        /// </summary>
        public RrxAModelerOptions()
        {
            mdEpsAbs = RrxUtilsApp.AbsoluteTolerance;
            mdEpsNor = RrxUtilsApp.NormalTolerance;
        }

        private void restoreTolerances()
        {
            reset();
        }

        /// <summary>
        /// Public, so callers can write the stored absolute and normal tolerances back before
        /// disposal; the absolute tolerance is always written before the normal one.
        /// </summary>
        public void reset()
        {
            RrxUtilsApp.RevitSetAbsoluteTolerance(mdEpsAbs);
            RrxUtilsApp.RevitSetNormalTolerance(mdEpsNor);
        }

        /// <summary>
        /// Only the disposing path restores anything, so the restore happens only through
        /// Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                restoreTolerances();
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
