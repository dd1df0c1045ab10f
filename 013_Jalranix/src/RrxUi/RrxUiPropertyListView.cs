using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Two-column property grid: column 0 holds the name, column 1 the value. Group rows carry
    /// their RrxPropertyArray in both cell tags, property rows carry the RrxPropertyBase in the value
    /// cell tag. Written for the Room Book dialogs (only the members they call), after the Drx
    /// family's property list view.
    /// </summary>
    public class RrxUiPropertyListView : DataGridView, RrxIPropertyGrid
    {
        public enum EColors
        {
            kInvalid = -1,
            kProperty_Back = 0,
            kProperty_TextEnabled = 1,
            kProperty_TextDisabled = 2,
            kPropertyGroup_Back = 3,
            kPropertyGroup_Text = 4
        }

        private static bool sbFixingColumnWidths;

        protected readonly RrxPropertyArrayArray mPropertyArrayArray;
        protected DataGridViewCell mCellEdited;
        protected int mnLastSelectedCell = -1;
        protected bool mbNotificationSuspended;
        protected bool mbOnSelectionChanged;
        protected bool mbShowMessageWhenEmpty;
        protected string mMessageWhenEmpty;
        protected bool mbShowChangedCells;

        public RrxUiPropertyListView()
        {
            mPropertyArrayArray = new RrxPropertyArrayArray();
            mPropertyArrayArray.DataGridView = this;
        }

        public RrxPropertyArrayArray PropertyArrayArray => mPropertyArrayArray;

        public bool ShowMessageWhenEmpty { get { return mbShowMessageWhenEmpty; } set { mbShowMessageWhenEmpty = value; } }

        public string MessageWhenEmpty { get { return mMessageWhenEmpty; } set { mMessageWhenEmpty = value; } }

        public bool ShowChangedCells { get { return mbShowChangedCells; } set { mbShowChangedCells = value; } }

        public Color this[EColors col]
        {
            get
            {
                switch (col)
                {
                    case EColors.kProperty_Back: return SystemColors.Window;
                    case EColors.kProperty_TextEnabled: return SystemColors.ControlText;
                    case EColors.kProperty_TextDisabled: return SystemColors.GrayText;
                    case EColors.kPropertyGroup_Back: return SystemColors.ActiveCaption;
                    case EColors.kPropertyGroup_Text: return SystemColors.ActiveCaptionText;
                }
                return Color.Black;
            }
        }

        /// <summary>The value cell whose tag is the property's grid column or the property itself.</summary>
        public virtual DataGridViewCell getCell(RrxPropertyBase property_)
        {
            if (property_ == null || ColumnCount != 2)
                return null;
            object key = property_.GridPropertyColumn ?? property_;
            for (int nIndex = 0; nIndex < RowCount; nIndex++)
            {
                DataGridViewCell cell = Rows[nIndex].Cells[1];
                if (cell != null && key.Equals(cell.Tag))
                    return cell;
            }
            return null;
        }

        public virtual bool isCurrentCellDirty()
        {
            return IsCurrentCellDirty;
        }

        public virtual bool commitEdit(DataGridViewDataErrorContexts context)
        {
            return CommitEdit(context);
        }

        public virtual void eventTextButtonClicked(object sender, EventArgs e)
        {
            if (mCellEdited != null && mCellEdited.RowIndex >= 0 && mCellEdited.RowIndex < RowCount && mCellEdited.ColumnIndex >= 0 && mCellEdited.ColumnIndex < ColumnCount)
            {
                RrxPropertyBase property_ = Rows[mCellEdited.RowIndex].Cells[mCellEdited.ColumnIndex].Tag as RrxPropertyBase;
                if (property_ != null && mPropertyArrayArray.DataPropertyEditor != null)
                    mPropertyArrayArray.DataPropertyEditor.startSubdialog(property_);
            }
        }

        public virtual void suspendEventNotifications() { mbNotificationSuspended = true; }

        public virtual void restoreEventNotifications() { mbNotificationSuspended = false; }

        public virtual bool getEventNotificationsStatus() { return mbNotificationSuspended; }

        public virtual void setEventNotificationsStatus(bool newState) { mbNotificationSuspended = newState; }

        /// <summary>A changed value shows in bold when ShowChangedCells is on.</summary>
        public virtual void cellValueChanged(RrxPropertyBase property_, object value, bool initialValue)
        {
            DataGridViewCell cell = getCell(property_);
            if (cell != null)
                cell.Style.Font = new Font(SystemFonts.MenuFont, mbShowChangedCells && !initialValue ? FontStyle.Bold : FontStyle.Regular);
        }

        /// <summary>
        /// Builds the two columns once, then one group row per property array followed by one row
        /// per property, and connects the properties to their cells.
        /// </summary>
        public ResultStatus init()
        {
            RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase, Assembly.GetExecutingAssembly());
            if (resourceManager == null)
                return ResultStatus.kNullReference;
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            AllowUserToOrderColumns = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            Font = SystemFonts.MenuFont;
            DefaultCellStyle.Font = SystemFonts.MenuFont;
            suspendEventNotifications();
            if (ColumnCount == 0)
            {
                ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                string paramColumnTitle = resourceManager.getString("PropertyListView_ColumnTitleParameter");
                string valueColumnTitle = resourceManager.getString("PropertyListView_ColumnTitleValue");
                if (paramColumnTitle == null || valueColumnTitle == null)
                    return ResultStatus.kNullReference;
                Columns.Add(paramColumnTitle, paramColumnTitle);
                Columns.Add(valueColumnTitle, valueColumnTitle);
                Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
                Columns[0].ReadOnly = true;
                Columns[0].Width = (Width - 4) / 2;
                Columns[1].Width = Columns[0].Width;
            }
            for (int nArray = 0, nArrays = mPropertyArrayArray.size(); nArray < nArrays; nArray++)
            {
                RrxPropertyArray ppArray = mPropertyArrayArray.getAt(nArray, 0) as RrxPropertyArray;
                if (ppArray == null)
                    continue;
                DataGridViewRow groupRow = new DataGridViewRow();
                groupRow.CreateCells(this);
                initCell(groupRow, 0, ppArray);
                initCell(groupRow, 1, ppArray);
                Rows.Add(groupRow);
                for (int nProp = 0, nProps = ppArray.size(); nProp < nProps; nProp++)
                {
                    RrxPropertyBase ppBase = ppArray.getAt(nProp, 0) as RrxPropertyBase;
                    if (ppBase == null)
                        continue;
                    DataGridViewRow propRow = new DataGridViewRow();
                    propRow.CreateCells(this);
                    initCell(propRow, 0, null, ppBase);
                    initCell(propRow, 1, null, ppBase);
                    Rows.Add(propRow);
                    if (mnLastSelectedCell == -1 && !ppBase.Value[PropertyStatus.kUiReadOnly])
                    {
                        propRow.Cells[1].Selected = true;
                        mnLastSelectedCell = RowCount - 1;
                    }
                    if (ppArray.Collapsed)
                        propRow.Visible = false;
                }
            }
            mPropertyArrayArray.connectToControl(this);
            restoreEventNotifications();
            fixColumnWidths(0);
            for (int nRow = 0; nRow < RowCount; nRow++)
            {
                DataGridViewCell cell = Rows[nRow].Cells.Count > 0 ? Rows[nRow].Cells[0] : null;
                if (cell != null && !(cell.Tag is RrxPropertyArray))
                {
                    CurrentCell = cell;
                    break;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>Reconnects the properties to their cells in single-edit list mode.</summary>
        public ResultStatus update()
        {
            if (mPropertyArrayArray.EditMode == Jalranix.RrxEnums.EditMode.kListSingleEdit)
                mPropertyArrayArray.connectToControl(this);
            return ResultStatus.kOk;
        }

        public void parentShown()
        {
            mbOnSelectionChanged = false;
        }

        /// <summary>
        /// The status is always written to the property; kUiReadOnly also makes both cells of its
        /// row read-only and grey, or editable with normal text.
        /// </summary>
        public void setStatus(RrxPropertyBase property_, PropertyStatus status, bool flag)
        {
            if (property_ == null)
                return;
            property_.Value[status] = flag;
            DataGridViewCell cell = getCell(property_);
            if (cell == null)
                return;
            DataGridViewCell nameCell = Rows[cell.RowIndex].Cells[0];
            if (status == PropertyStatus.kUiReadOnly)
            {
                cell.ReadOnly = flag;
                nameCell.ReadOnly = flag;
                Color foreColor = this[flag ? EColors.kProperty_TextDisabled : EColors.kProperty_TextEnabled];
                cell.Style.ForeColor = foreColor;
                nameCell.Style.ForeColor = foreColor;
                InvalidateCell(cell);
                InvalidateCell(nameCell);
            }
        }

        /// <summary>Replaces the row of property_ with a freshly built one at the same index.</summary>
        public virtual ResultStatus recreateRow(RrxPropertyBase property_)
        {
            DataGridViewCell cell = getCell(property_);
            if (cell == null)
                return ResultStatus.kNullReference;
            int index = cell.RowIndex;
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(this);
            initCell(row, 0, null, property_);
            initCell(row, 1, null, property_);
            bool visible = Rows[index].Visible;
            Rows.RemoveAt(index);
            suspendEventNotifications();
            Rows.Insert(index, row);
            row.Visible = visible;
            property_.connectToControl(this);
            restoreEventNotifications();
            return ResultStatus.kOk;
        }

        /// <summary>Empties the property array array and removes every row and column.</summary>
        public ResultStatus reset()
        {
            suspendEventNotifications();
            mPropertyArrayArray.reset();
            for (int nRow = Rows.Count - 1; nRow >= 0; nRow--)
                Rows.RemoveAt(nRow);
            for (int nCol = Columns.Count - 1; nCol >= 0; nCol--)
                Columns.RemoveAt(nCol);
            restoreEventNotifications();
            return ResultStatus.kOk;
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 1)
            {
                base.OnCellBeginEdit(e);
                mCellEdited = Rows[e.RowIndex].Cells[e.ColumnIndex];
            }
            else
            {
                e.Cancel = true;
            }
        }

        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            base.OnCellEndEdit(e);
            mCellEdited = null;
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            RrxPropertyButton button = Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as RrxPropertyButton;
            if (button != null && !button.Value[PropertyStatus.kUiReadOnly] && mPropertyArrayArray.DataPropertyEditor != null)
                mPropertyArrayArray.DataPropertyEditor.startSubdialog(button);
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            RrxPropertyBase property_ = mCellEdited?.Tag as RrxPropertyBase;
            if (property_ != null)
                property_.eventBeginEdit(mCellEdited, e);
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            fixColumnWidths(e.Column.Index);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            fixColumnWidths(0);
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            base.OnCurrentCellDirtyStateChanged(e);
            if (IsCurrentCellDirty)
                CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Copies the new cell value into the property (for a RrxPropertyMultiple, into its current
        /// property). A RrxPropertyList prefers the item selected in the open combo box.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (mbNotificationSuspended || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= RowCount || e.ColumnIndex >= ColumnCount)
                return;
            DataGridViewCell cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
            RrxPropertyBase property_ = cell.Tag as RrxPropertyBase;
            if (property_ is RrxPropertyMultiple multiple)
                property_ = multiple.CurrentProperty;
            if (property_ == null)
                return;
            object value = cell.Value;
            if (property_.GetType() == typeof(RrxPropertyList) && EditingControl is ComboBox combo && combo.SelectedIndex >= 0 && combo.SelectedIndex < combo.Items.Count)
                value = combo.Items[combo.SelectedIndex];
            property_.setValueCurrent(value);
            InvalidateCell(e.ColumnIndex, e.RowIndex);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mbShowMessageWhenEmpty && RowCount <= 0 && mMessageWhenEmpty != null)
            {
                int nTop = ColumnCount > 0 ? Columns[0].HeaderCell.Size.Height * 2 : Font.Height * 2;
                Rectangle rect = new Rectangle(1, nTop, Width - 2, Height - nTop - 1);
                StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
                e.Graphics.DrawString(mMessageWhenEmpty, Font, SystemBrushes.ButtonHighlight, rect, format);
            }
        }

        /// <summary>Fills cell 0 or 1 of a row for either a group (propertyArray) or a property.</summary>
        protected void initCell(DataGridViewRow row, int cellIndex, RrxPropertyArray propertyArray = null, RrxPropertyBase property_ = null)
        {
            DataGridViewCell cell = row.Cells[cellIndex];
            if (propertyArray != null)
            {
                cell.Style.Font = new Font(SystemFonts.IconTitleFont, FontStyle.Bold);
                cell.ReadOnly = true;
                cell.Tag = propertyArray;
                cell.Style.BackColor = this[EColors.kPropertyGroup_Back];
                cell.Style.ForeColor = this[EColors.kPropertyGroup_Text];
                if (cellIndex == 0)
                    cell.Value = propertyArray.Name;
                return;
            }
            if (property_ == null)
                return;
            EColors textColor = property_.Value != null && property_.Value[PropertyStatus.kUiReadOnly] ? EColors.kProperty_TextDisabled : EColors.kProperty_TextEnabled;
            if (cellIndex == 1)
            {
                DataGridViewCell newCell = property_.createDataGridViewCell();
                if (newCell != null)
                {
                    cell = newCell;
                    row.Cells[1] = newCell;
                }
                cell.Tag = property_;
            }
            else
            {
                cell.Value = property_.Name;
                cell.Style.SelectionBackColor = this[EColors.kProperty_Back];
                cell.Style.SelectionForeColor = this[textColor];
            }
            cell.Style.Font = new Font(SystemFonts.IconTitleFont, FontStyle.Regular);
            cell.Style.ForeColor = this[textColor];
            cell.Style.BackColor = this[EColors.kProperty_Back];
        }

        /// <summary>Keeps the name column's width and gives the value column the rest.</summary>
        protected void fixColumnWidths(int col)
        {
            if (sbFixingColumnWidths || ColumnCount != 2)
                return;
            sbFixingColumnWidths = true;
            int nameWidth = Columns[0].Width;
            int available = Width - 3;
            if (VerticalScrollBar.Visible)
                available -= VerticalScrollBar.Width;
            Columns[1].Width = Math.Max(nameWidth > available * 0.75 ? available : available - nameWidth, Columns[1].MinimumWidth);
            sbFixingColumnWidths = false;
        }
    }
}
