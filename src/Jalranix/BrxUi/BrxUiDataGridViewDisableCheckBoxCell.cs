using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUi
{
    /// <summary>
    /// Check box cell that carries an extra NotAvailable flag; the flag is only stored here and
    /// does not change how the base cell paints or edits.
    /// </summary>
    public class BrxUiDataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        protected Boolean mbNotAvailable;

        public BrxUiDataGridViewDisableCheckBoxCell() : base()
        {
            mbNotAvailable = false;
        }

        /// <summary>
        /// Relies on the base clone to copy base state, and copies NotAvailable here
        /// so clones keep it.
        /// </summary>
        public override Object Clone()
        {
            BrxUiDataGridViewDisableCheckBoxCell oCell = (BrxUiDataGridViewDisableCheckBoxCell)base.Clone();
            oCell.mbNotAvailable = mbNotAvailable;
            return oCell;
        }

        public Boolean NotAvailable
        {
            [return: MarshalAs(UnmanagedType.Bool)]
            get { return mbNotAvailable; }
            [param: MarshalAs(UnmanagedType.Bool)]
            set { mbNotAvailable = value; }
        }

    }
}
