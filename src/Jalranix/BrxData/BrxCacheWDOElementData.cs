/*
 * Adds only an empty denit hook on top of BrxCacheHostElementData and chains disposal to it.
 */
using System;

using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
    using bool_t = System.Boolean;

    public class BrxCacheWDOElementData : BrxCacheHostElementData
    {
        public BrxCacheWDOElementData()
        { }

        void denit()
        {
        }

        /// <summary>
        /// On dispose, denit runs first and base.Dispose(true) sits in a finally block, so the base
        /// releases its state even if denit throws; the false path goes straight to the base.
        /// </summary>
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
    }
}
