/*
 * Hands out one lazily created shared factory whose cell-creation methods all return null in this
 * class, so usable DataGridViewCell objects come only from a derived class that overrides them.
 */
using System.Windows.Forms;

namespace Jalranix.BrxDataManagers
{
    public class BrxDbFactory : System.IDisposable
    {
        protected static BrxDbFactory mInstanceDb = null;

        public BrxDbFactory() { }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
            else
            {
                // Only the non-disposing branch does anything, and it just prints a debug message;
                // nothing is released on either path.
                System.Diagnostics.Debug.Print("[ERROR] Some unmanaged resources were not but should have been Disposed()!");
            }
        }

        #region: Public Members

        /// <summary>
        /// Builds a plain BrxDbFactory on the first call and returns that same object afterwards;
        /// because the field is protected, a derived class can store its own instance there before
        /// this runs.
        /// </summary>
        public static BrxDbFactory instanceDb()
        {
            if (mInstanceDb == null)
            {
                mInstanceDb = new BrxDbFactory();
            }

            return mInstanceDb;
        }

        public virtual DataGridViewCell createBrxUiTextBoxButtonCell()
        {
            return null;
        }
        public virtual DataGridViewCell createBrxUiDataGridViewDisableButtonCell()
        {
            return null;
        }
        public virtual DataGridViewCell createBrxUiDataGridViewExtendedComboBoxCell()
        {
            return null;
        }
        public virtual DataGridViewCell createBrxUiTreeGridCell()
        {
            return null;
        }
        public virtual DataGridViewCell createBrxUiDataGridViewDisableCheckBoxCell()
        {
            return null;
        }
        #endregion

        #region: IDisposable Member
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
