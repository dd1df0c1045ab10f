/*
 * Lets an extended ComboBox act as the in-cell editor of a DataGridView, and supplies a combo-box
 * column whose cell template is the extended cell type. The grid hands the control its row index
 * and a reference to itself through the interface properties. It also reads the edited value back
 * as the control's Text. Each change of selection raises the changed flag and, once the grid
 * reference is set, marks the grid's current cell dirty so the grid knows an edit is pending. Both
 * constructors dispose the partly built object and rethrow if setup fails.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Jalranix.RrxUi;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
////////////////////////////////////////////////////////////////////////////////
  public class RrxUiDataGridViewExtendedComboBoxEditingControl : RrxUiComboBoxExtended, IDataGridViewEditingControl
  { //a ComboBox that can be hosted in a DataGridViewCell

  ////////////////////////////////////////////////////////////////////////////////
    public RrxUiDataGridViewExtendedComboBoxEditingControl()
    : base() {
      // If registering the handler fails, the half-built control is released before the exception
      // propagates.
      try {
        this.dataGridView = null;
        this.valueChanged = false;
        // -1 stands for no row until the grid assigns EditingControlRowIndex.
        this.rowIndex     = -1;
        this.SelectedIndexChanged += new System.EventHandler(this.ExtCombo_SelectedIndexChanged);
      }
      catch (Exception) {
        base.Dispose(true);
        throw;
      }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public void ExtCombo_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
      // The flag is raised even before a grid is attached; only the grid, through the property
      // setter, lowers it again.
      this.EditingControlValueChanged = true;
      // Mono's grid selects the cell's value in the control before it assigns
      // EditingControlDataGridView; that first selection has no grid to notify yet.
      if (this.dataGridView != null)
        this.dataGridView.NotifyCurrentCellDirty(true);
      GC.KeepAlive(this);
    }


  ////////////////////////////////////////////////////////////////////////////////
    //Implements the IDataGridViewEditingControl interface.

  ////////////////////////////////////////////////////////////////////////////////
    public virtual System.Object EditingControlFormattedValue {
      get {
        // The displayed text is returned, not the selected item object, so the grid receives a
        // string.
        return this.Text;
      }

      set {
        // Cast fails with an exception when the grid passes a non-string value.
        this.Text = ((string)(value));
      }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual System.Object GetEditingControlFormattedValue(System.Windows.Forms.DataGridViewDataErrorContexts context) {
      // The error context is ignored; every context gets the same Text value.
      return this.EditingControlFormattedValue;
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual void ApplyCellStyleToEditingControl(System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle) { }

  ////////////////////////////////////////////////////////////////////////////////
    public virtual int EditingControlRowIndex {
      get { return this.rowIndex; }
      set { this.rowIndex = value; }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual bool EditingControlWantsInputKey(System.Windows.Forms.Keys key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dataGridViewWantsInputKey) {

      // Let the ComboBox handle the keys listed
      switch (key & System.Windows.Forms.Keys.KeyCode) {
        // Masking with KeyCode strips modifiers, so Shift+Down still matches Down and stays with
        // the ComboBox.
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
        case Keys.Home:
        case Keys.End:
        case Keys.PageDown:
        case Keys.PageUp:
          return true;
        default:
          // Any other key goes to the control only when the grid does not claim it; for example,
          // Enter with dataGridViewWantsInputKey true is left to the grid.
          return !dataGridViewWantsInputKey;
      }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual void PrepareEditingControlForEdit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool selectAll) {
    } // No preparation needs to be done


  ////////////////////////////////////////////////////////////////////////////////
    public virtual bool RepositionEditingControlOnValueChange {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {
        // Changing the value never resizes the cell, so the grid need not move this control.
        return false;
      }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual System.Windows.Forms.DataGridView EditingControlDataGridView {
      // Stays null until the grid assigns it, which is why the selection handler checks it before
      // notifying.
      get { return this.dataGridView; }
      set { this.dataGridView = value; }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual bool EditingControlValueChanged {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get { return this.valueChanged; }
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set { this.valueChanged = value; }
    }


  ////////////////////////////////////////////////////////////////////////////////
    public virtual System.Windows.Forms.Cursor EditingPanelCursor {
      get {
        // The panel shows the same cursor as the control itself.
        return base.Cursor;
      }
    }


  ////////////////////////////////////////////////////////////////////////////////
    private System.Windows.Forms.DataGridView dataGridView;
    /// <summary>
    /// Raised by the selection handler and read or cleared by the grid through
    /// EditingControlValueChanged.
    /// </summary>
    private bool   valueChanged;
    /// <summary>
    /// Holds whatever row index the grid last assigned; it is not checked against the grid's row
    /// count.
    /// </summary>
    private int    rowIndex;
  } // RrxUiDataGridViewExtendedComboBoxEditingControl

////////////////////////////////////////////////////////////////////////////////
  public class RrxUiDataGridViewExtendedComboBoxColumn : DataGridViewComboBoxColumn
  {
    /// <summary>
    /// The template is swapped in the constructor so cells the column creates are copies of the
    /// extended cell rather than the plain combo-box cell.
    /// </summary>
    public RrxUiDataGridViewExtendedComboBoxColumn() : base() {
      try {
        // Each cell of this column uses the extended cell template; its editor is expected to be
        // the control above.
        this.CellTemplate = new RrxUiDataGridViewExtendedComboBoxCell();
      }
      catch (Exception) {
        // Releases the partly constructed column before rethrowing, as the editing control's
        // constructor does.
        base.Dispose(true);
        throw;
      }
    }

  }; // RrxUiDataGridViewExtendedComboBoxColumn
////////////////////////////////////////////////////////////////////////////////
}
