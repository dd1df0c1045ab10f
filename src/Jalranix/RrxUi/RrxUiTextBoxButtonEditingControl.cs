/*
 * The editor the grid hosts for RrxUiTextBoxButtonCell, mapping IDataGridViewEditingControl onto
 * the control's TextBoxValue. When the text box is validated, the control marks itself changed and
 * the grid's current cell dirty. A button click is forwarded to the grid when the grid implements
 * RrxIPropertyGrid.
 */
using System;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{

    public class RrxUiTextBoxButtonEditingControl : RrxUiTextBoxButtonControl, IDataGridViewEditingControl
	{
		/// <summary>
		/// The grid, row index and changed flag are set and read by the grid through the interface
		/// properties below.
		/// </summary>
		private DataGridView dataGridView;
		private bool valueChanged;
		private int rowIndex;

		public RrxUiTextBoxButtonEditingControl()
		{
			dataGridView = null;
			valueChanged = false;
			rowIndex = -1;

			TextBoxValidated += mTextBoxValidated;
			ButtonClicked += mTextBoxClicked;
		}

		public virtual object EditingControlFormattedValue
		{
			get
			{
				return TextBoxValue;
			}

			set
			{
				TextBoxValue = (string) value;
			}
		}

		public virtual object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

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
		/// Arrow, paging, Home and End keys stay in the editor so they move the caret; any other
		/// key goes to the editor only when the grid does not want it, so for example Tab that the
		/// grid wants returns false.
		/// </summary>
		public virtual bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			switch (key & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.PageUp:
				case Keys.Right:
				case Keys.PageDown:
				case Keys.Up:
				case Keys.Down:
				case Keys.Home:
				case Keys.End:
					return true;

				default:
					return !dataGridViewWantsInputKey;
			}
		}

		public virtual void PrepareEditingControlForEdit(bool selectAll)
		{
		}

		/// <summary>
		/// False keeps the grid from moving the editor when the value changes.
		/// </summary>
		public virtual bool RepositionEditingControlOnValueChange
		{
		    get { return false; }
		}

		public virtual DataGridView EditingControlDataGridView
		{
			get { return dataGridView; }

		    set { dataGridView = value; }
		}

		public virtual bool EditingControlValueChanged
		{
			get { return valueChanged; }
            set { valueChanged = value; }
		}

		public virtual Cursor EditingPanelCursor
		{
            get {return this.Cursor; }
		}

		/// <summary>
		/// Notifying the grid that the current cell is dirty lets it commit the value later through
		/// EditingControlFormattedValue; EditingControlDataGridView must be set before this runs.
		/// </summary>
		protected virtual void OnValueChanged(EventArgs eventargs)
		{
			valueChanged = true;
			EditingControlDataGridView.NotifyCurrentCellDirty(true);
			EditingControlFormattedValue = TextBoxValue;
		}

		protected void mTextBoxValidated(object sender, EventArgs e)
		{
			OnValueChanged(e);
		}

		/// <summary>
		/// The grid receives this editing control as the sender, not the inner control that raised
		/// the click.
		/// </summary>
		protected void mTextBoxClicked(object sender, EventArgs e)
		{
			var oIsPropGrid = dataGridView as RrxIPropertyGrid;

			if (oIsPropGrid != null)
			{
				oIsPropGrid.eventTextButtonClicked(this, e);
			}
		}
	}
}
