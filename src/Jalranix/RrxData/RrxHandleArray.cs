/*
 * An RrxArray subtype that adds only an empty managed-release hook, which runs during disposal.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    public class RrxHandleArray : RrxArray
    {
        public RrxHandleArray()
        {
        }

        private void ReleaseManaged()
        {
        }

        /// <summary>
        /// ReleaseManaged runs before base disposal, which sits in a finally so it still runs if
        /// the hook throws. The finalizer path calls only the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([In][MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
