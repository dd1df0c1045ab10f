/*
 * A combo box editor that a DataGridView hosts while a BrxUiDataGridViewExtendedComboBoxCell is
 * being edited. The grid gives it the owning grid and the row index. Each change of selected index
 * marks the value as changed and reports the current cell dirty, so the grid knows there is an
 * edit to commit. The formatted value is the combo box text, both when it is read and when it is
 * written.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUi
{
    public class BrxUiDataGridViewExtendedComboBoxEditingControl : Jalranix.CyvivikUi.CyvivikUiComboBoxExtended,
                                                                   IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        bool valueChanged;
        /// <summary>
        /// This starts at -1 until the grid assigns a row.
        /// </summary>
        int rowIndex;

        public BrxUiDataGridViewExtendedComboBoxEditingControl() : base()
        {
            dataGridView = null;
            valueChanged = false;
            rowIndex = -1;
            SelectedIndexChanged += new EventHandler(ExtCombo_SelectedIndexChanged);
        }

        public void ExtCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            EditingControlValueChanged = true;
            // Mono's grid selects the cell's value in the control before it assigns
            // EditingControlDataGridView; that first selection has no grid to notify yet.
            if (dataGridView != null)
                dataGridView.NotifyCurrentCellDirty(true);
            GC.KeepAlive(this);
        }

// *** implement IDataGridViewEditingControl

        public virtual object EditingControlFormattedValue
        {
            get { return this.Text; }
            // A value that is not a string throws InvalidCastException from the cast.
            set { this.Text = (string)value; }
        }
 
        /// <summary>
        /// The context is ignored, so every context gets the same text.
        /// </summary>
        public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }
 
         /// <summary>
         /// No style is applied, so the control keeps its own font and colours.
         /// </summary>
         public virtual void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }
 
        public virtual int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }
 
        public virtual bool EditingControlWantsInputKey(Keys key, [MarshalAs(UnmanagedType.Bool)] bool dataGridViewWantsInputKey)
        {
            // Masking with KeyCode drops the modifiers, so Shift+Down is also kept by the control.
            // Any other key goes to the control only when the grid does not want it; for example,
            // Tab with dataGridViewWantsInputKey true returns false.
            switch (key & Keys.KeyCode)
            {
            case Keys.Left:  
            case Keys.Up:
            case Keys.Down:
            case Keys.Right:
            case Keys.Home:
            case Keys.End:
            case Keys.PageDown:
            case Keys.PageUp:
                return true;

            default:
                return !dataGridViewWantsInputKey;
            }
        }
 
        public virtual void PrepareEditingControlForEdit([MarshalAs(UnmanagedType.Bool)] bool selectAll)
        {
        }
 
        /// <summary>
        /// The grid does not move or resize the control after a value change.
        /// </summary>
        public virtual bool RepositionEditingControlOnValueChange
        {
            [return: MarshalAs(UnmanagedType.Bool)]
            get { return false; }
        }

        public virtual DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }
 
        public virtual bool EditingControlValueChanged
        {
            [return: MarshalAs(UnmanagedType.Bool)]
            get { return valueChanged; }
            [param: MarshalAs(UnmanagedType.Bool)]
            set { valueChanged = value; }
        }
        
        public virtual Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }
    }
}
