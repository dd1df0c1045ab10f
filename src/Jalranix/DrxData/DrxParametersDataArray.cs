/*
 * A List of DrxParametersData whose Dispose only calls an empty disposeManaged and suppresses
 * finalization, leaving the contained items undisposed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Names the List indexer, Item, as the default member for reflection.
    /// </summary>
    [DefaultMember("Item")]
    public class DrxParametersDataArray : List<DrxParametersData>, IDisposable
    {
        private void disposeManaged() { }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposeManaged();
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
