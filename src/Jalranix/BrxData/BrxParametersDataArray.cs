/*
 * A list of parameter data objects that can be used in a using block. Dispose runs an empty
 * cleanup and neither disposes nor removes the contained items.
 */
namespace Jalranix.BrxData
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [DefaultMember("Item")]
    public class BrxParametersDataArray : List<BrxParametersData>, IDisposable
    {
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.releaseResources();
            }
        }

        private void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
