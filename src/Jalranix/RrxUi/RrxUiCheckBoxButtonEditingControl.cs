/*
 * Hosts a RrxUiCheckBoxButtonControl inside a DataGridView as the editing control for
 * RrxUiCheckBoxButtonCell, exposing its check-box state as the formatted value. A check-box change
 * marks the control changed and the grid's current cell dirty. When the grid is an
 * RrxIPropertyGrid, a button click is passed on to its eventTextButtonClicked. The grid supplies
 * EditingControlDataGridView and the row index, and value changes need the grid set first.
 */
using System.Windows.Forms;

using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxUi
{
    public class RrxUiCheckBoxButtonEditingControl : RrxUiCheckBoxButtonControl, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private bool valueChanged;
        private int rowIndex;

        public RrxUiCheckBoxButtonEditingControl()
        {
            // bException becomes true only after both handlers are attached, so the finally block
            // disposes the control only when an exception cut the constructor short.
            bool bException= false;
            try
            {
                dataGridView = null;
                valueChanged = false;
                rowIndex= -1;

                CheckBoxCheckedChanged += new System.EventHandler(mCheckBoxCheckedChanged);
                ButtonClicked += new System.EventHandler(mTextBoxClicked);
                bException = true;
            }
            finally
            {
                if(! bException)
                    this.Dispose();
            }
        }
        public virtual object EditingControlFormattedValue
        {
            get
            {
                return CheckBoxChecked;
            }
            set
            {
                // The setter unboxes value, so only a bool is accepted.
                CheckBoxChecked = (bool)value;
            }
        }

        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Style isn't applied here; the cell sets the font in InitializeEditingControl and the
        /// back color while painting.
        /// </summary>
        public virtual void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public virtual int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                rowIndex = value;
            }
        }

        /// <summary>
        /// A key goes to the control only when the grid itself doesn't want it.
        /// </summary>
        public virtual bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            return !dataGridViewWantsInputKey;
        }

        public virtual void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public virtual bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        public virtual DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridView;
            }
            set
            {
                dataGridView = value;
            }
        }

        public virtual bool EditingControlValueChanged
        {
            get
            {
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        public virtual Cursor EditingPanelCursor
        {
            get
            {
                return Cursor;
            }
        }

        protected virtual void OnValueChanged(System.EventArgs eventargs)
        {
            valueChanged = true;
            // NotifyCurrentCellDirty goes through the grid, so a check-box change before
            // EditingControlDataGridView is set would throw.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            EditingControlFormattedValue= CheckBoxChecked;
        }

        protected void mCheckBoxCheckedChanged(object sender, System.EventArgs e)
        {
            OnValueChanged(e);
        }

        protected void mTextBoxClicked(object sender, System.EventArgs e)
        {
            // Clicks are dropped when no grid is set or when the grid isn't an RrxIPropertyGrid.
            if (!(dataGridView is RrxIPropertyGrid grid))
                return;
            grid.eventTextButtonClicked(this, e);
        }
    }
}
