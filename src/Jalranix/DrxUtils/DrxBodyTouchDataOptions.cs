using System;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    public class DrxBodyTouchDataOptions : IDisposable
    {
        // member variables
        double mdTolLen;
        /// <summary>
        /// The length tolerance and this angle tolerance are written back together by finalize.
        /// </summary>
        double mdTolAng;
        bool mbUseGlobalLengthTolerance;
        /// <summary>
        /// This is owned by this object and disposed with it. Its own dispose restores the absolute
        /// and normal tolerances.
        /// </summary>
        readonly DrxAModelerOptions mAModelerOptions = new DrxAModelerOptions();

        /// <summary>
        /// Restores the stored length and angle tolerances and the ring flag to global state. Every
        /// later tolerance-dependent call sees these values.
        /// </summary>
        void finalize()
        {
            // set tolerances
            Module1.setTolerance(mdTolLen, mdTolAng);
            // set use of global length tolerance
            Jalranix.DrxGeometry.DrxGeRing.setUseGlobalLengthTolerance(mbUseGlobalLengthTolerance);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the DrxBodyTouchDataOptions and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Specify true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // finalize runs before the nested options are disposed. Both write global
                    // tolerances, so the nested options' values are applied last.
                    finalize();
                }
                finally
                {
                    // This runs in finally, so the nested options restore their values even if
                    // finalize throws.
                    mAModelerOptions.Dispose();
                }
            }
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
