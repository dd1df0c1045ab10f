/*
 * Hands out one lazily created shared factory whose virtual methods each make a DataGridView cell;
 * every base version returns null, so real cells come only from overrides. Dispose follows the
 * standard pattern, routing into the overridable Dispose(bool).
 */
namespace Jalranix.DrxDataManagers
{
    using System;
    using System.Windows.Forms;

    public class DrxDbFactory : IDisposable
    {
        #region PRIVATE
        #endregion

        #region PROTECTED
        /// <summary>
        /// Derived types can assign this; if it is still null, instanceDb stores a plain
        /// DrxDbFactory, whose create methods all return null.
        /// </summary>
        protected static DrxDbFactory mInstanceDb = null;
        #endregion

        #region PUBLIC
        public DrxDbFactory() { }

        /// <summary>
        /// the db factory's static instance
        /// </summary>
        public static DrxDbFactory instanceDb()
        {
            if (mInstanceDb == null)
            {
                mInstanceDb = new DrxDbFactory();
            }
            return mInstanceDb;
        }

        /// <summary>
        /// Base version returns null, so callers must handle null unless an override supplies a
        /// cell.
        /// </summary>
        public virtual DataGridViewCell createDrxUiTextBoxButtonCell()
        {
            return null;
        }

        public virtual DataGridViewCell createDrxUiDataGridViewDisableButtonCell()
        {
            return null;
        }

        public virtual DataGridViewCell createDrxUiDataGridViewExtendedComboBoxCell()
        {
            return null;
        }

        public virtual DataGridViewCell createDrxUiTreeGridCell()
        {
            return null;
        }

        public virtual DataGridViewCell createDrxUiDataGridViewDisableCheckBoxCell()
        {
            return null;
        }
        /// <summary>
        /// Nothing to release here; overrides place cleanup in this method, which Dispose() reaches
        /// with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Disposal already ran, so the garbage collector is told to skip finalizing this
            // object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
