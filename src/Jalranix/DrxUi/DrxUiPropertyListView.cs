/*
 * Shows a two-column property grid with the name in column 0 and a value cell in column 1. Rows
 * come from the owned DrxPropertyArrayArray: a header row for each DrxPropertyArray entry,
 * followed by a row for each of its properties. init builds the columns and rows, then connects
 * the properties back to the grid. Edits flow from cells into properties through
 * OnCellValueChanged and OnCurrentCellDirtyStateChanged, while properties push styling back
 * through setStatus and cellValueChanged. The mbNotificationSuspended flag, read by most event
 * overrides, silences their extra work while rows are rebuilt, and a static guard keeps
 * fixColumnWidths from re-entering itself through column-width events.
 */
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Jalranix.DrxUi
{
	/// <summary>
	/// Builds on DataGridView and implements DrxIUiContextMenu and DrxIPropertyGrid; every row has
	/// exactly the two cells created from the two columns that init adds.
	/// </summary>
	public class DrxUiPropertyListView : DataGridView, DrxIUiContextMenu, DrxIPropertyGrid
	{
		/// <summary>
		/// Color roles resolved by the Color indexer; kInvalid, and any value not listed, falls
		/// back to black.
		/// </summary>
		public enum EColors
		{
			kInvalid = -1,
			kProperty_Back = 0,
			kProperty_TextEnabled = 1,
			kProperty_TextDisabled = 2,
			kPropertyGroup_Back = 3,
			kPropertyGroup_Text = 4
		}

		/// <summary>
		/// Static, so it is shared by every instance: while any grid is inside fixColumnWidths,
		/// calls from all grids return at once. This stops the width changes made there from
		/// re-entering through OnColumnWidthChanged.
		/// </summary>
		private static bool sbFixingColumnWidths;

		protected readonly DrxPropertyArrayArray mPropertyArrayArray;

		/// <summary>
		/// Value cell whose edit is in progress. OnCellBeginEdit sets it for column 1 and
		/// OnCellEndEdit clears it; eventTextButtonClicked and OnEditingControlShowing read it.
		/// </summary>
		protected DataGridViewCell mCellEdited;

		/// <summary>
		/// Row index of the property that init preselected. It stays -1 until set, and init only
		/// preselects while it is still -1; nothing in this class sets it back to -1.
		/// </summary>
		protected int mnLastSelectedCell = -1;

		protected bool mbNotificationSuspended;

		/// <summary>
		/// Re-entry guard for OnSelectionChanged, because toggling a group calls ClearSelection,
		/// which raises another selection change.
		/// </summary>
		protected bool mbOnSelectionChanged;

		/// <summary>
		/// Both icons are loaded on the first paint of a group row and are then cached for later
		/// paints.
		/// </summary>
		protected Icon mIconCollapse;

		protected Icon mIconExpand;

		/// <summary>
		/// Running count of visible rows. It is raised for every added row, lowered for every
		/// removed row, and adjusted when a group collapses or expands. getContentHeight multiplies
		/// it by the first row's height to decide whether the vertical scroll bar takes width.
		/// </summary>
		protected int mnVisibleRows;

		protected bool mbShowMessageWhenEmpty;

		protected string? mMessageWhenEmpty;

		/// <summary>
		/// When true, cellValueChanged shows a value that is no longer its initial value in bold.
		/// </summary>
		protected bool mbShowChangedCells;

		/// <summary>
		/// The grid owns its property array array and is its DataGridView, so that properties
		/// added to it can reach the grid.
		/// </summary>
		public DrxUiPropertyListView()
		{
			mPropertyArrayArray = new DrxPropertyArrayArray();
			mPropertyArrayArray.DataGridView = this;
		}

		public DrxPropertyArrayArray PropertyArrayArray => mPropertyArrayArray;

		public bool ShowMessageWhenEmpty
		{
			get
			{
				return mbShowMessageWhenEmpty;
			}
			set
			{
				mbShowMessageWhenEmpty = value;
			}
		}

		public string? MessageWhenEmpty
		{
			get
			{
				return mMessageWhenEmpty;
			}
			set
			{
				mMessageWhenEmpty = value;
			}
		}

		public bool ShowChangedCells
		{
			get
			{
				return mbShowChangedCells;
			}
			set
			{
				mbShowChangedCells = value;
			}
		}

		/// <summary>
		/// Maps each role to a system color, so the grid follows the desktop color scheme.
		/// IndexerName exposes the indexer under the name Color to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Color")]
		public Color this[EColors col]
		{
			get
			{
				if (col == EColors.kProperty_Back)
				{
					return SystemColors.Window;
				}
				if (col == EColors.kProperty_TextEnabled)
				{
					return SystemColors.ControlText;
				}
				if (col == EColors.kProperty_TextDisabled)
				{
					return SystemColors.GrayText;
				}
				if (col == EColors.kPropertyGroup_Back)
				{
					return SystemColors.ActiveCaption;
				}
				if (col == EColors.kPropertyGroup_Text)
				{
					return SystemColors.ActiveCaptionText;
				}
				return Color.Black;
			}
		}

		/// <summary>
		/// Virtual and empty, so menu item clicks have no effect unless a subclass overrides it.
		/// </summary>
		public virtual void OnMenuItemClick(MenuItems value)
		{
		}

		/// <summary>
		/// Finds the value cell whose tag matches property_.GridPropertyColumn (the
		/// DrxPropertyMultiple it belongs to) or, when it has none, the property itself, by a linear
		/// scan of column 1. Returns null for a null property, an empty grid, or any column count other
		/// than two.
		/// </summary>
		public virtual DataGridViewCell? getCell(DrxPropertyBase property_)
		{
			int nIndex = 0;
			if (property_ == null)
			{
				return null;
			}
			if (base.ColumnCount != 2)
			{
				return null;
			}
			int nRowCount = base.RowCount;
			if (0 < nRowCount)
			{
				DataGridViewCell cell;
				while (true)
				{
					cell = base.Rows[nIndex].Cells[1];
					// Equals is called on the property side, so a cell with a null Tag never
					// matches. The header cells of groups carry DrxPropertyArray tags and match
					// only if that array is passed in.
					if (cell != null && (property_.GridPropertyColumn ?? property_).Equals(cell.Tag))
					{
						break;
					}
					nIndex++;
					if (nIndex >= nRowCount)
					{
						return null;
					}
				}
				return cell;
			}
			return null;
		}

		public virtual bool isCurrentCellDirty()
		{
			return base.IsCurrentCellDirty;
		}

		public virtual bool commitEdit(DataGridViewDataErrorContexts context)
		{
			return CommitEdit(context);
		}

		/// <summary>
		/// Reads the cell back from the grid at the recorded position and opens the property
		/// editor's subdialog for that cell's property. The bounds checks skip a position that no
		/// longer exists after rows were removed.
		/// </summary>
		public virtual void eventTextButtonClicked(object sender, EventArgs e)
		{
			if (mCellEdited.RowIndex < base.RowCount && mCellEdited.ColumnIndex < base.ColumnCount && mCellEdited.RowIndex >= 0 && mCellEdited.ColumnIndex >= 0)
			{
				DataGridViewCell? val = base.Rows[mCellEdited.RowIndex].Cells[mCellEdited.ColumnIndex];
				if (val != null)
				{
					DrxPropertyBase? drxPropertyBase = val.Tag as DrxPropertyBase;
					if (drxPropertyBase != null && mPropertyArrayArray.DataPropertyEditor != null)
					{
						mPropertyArrayArray.DataPropertyEditor.startSubdialog(drxPropertyBase);
					}
				}
			}
		}

		/// <summary>
		/// Suspend and restore do not nest: a single restore clears the flag however many suspends
		/// came before. get/setEventNotificationsStatus allow saving the previous state and putting
		/// it back instead.
		/// </summary>
		public virtual void suspendEventNotifications()
		{
			mbNotificationSuspended = true;
		}

		public virtual void restoreEventNotifications()
		{
			mbNotificationSuspended = false;
		}

		public virtual bool getEventNotificationsStatus()
		{
			return mbNotificationSuspended;
		}

		public virtual void setEventNotificationsStatus(bool newState)
		{
			mbNotificationSuspended = newState;
		}

		/// <summary>
		/// Only the font weight of the property's cell changes here; the value argument is not
		/// used. With mbShowChangedCells off, or for an initial value, the cell goes back to
		/// regular weight, so reloading initial values removes the bold marking.
		/// </summary>
		public virtual void cellValueChanged(DrxPropertyBase property_, object value, bool initialValue)
		{
			DataGridViewCell cell = getCell(property_);
			if (cell != null)
			{
				if (mbShowChangedCells && !initialValue)
				{
					cell.Style.Font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
				}
				else
				{
					cell.Style.Font = new Font(SystemFonts.MenuFont, FontStyle.Regular);
				}
			}
		}

		/// <summary>
		/// Sets the grid's behavior, creates the two columns when none exist, then appends the rows
		/// for every group and property. Returns kNullReference if the resource manager or either
		/// column title is missing.
		/// </summary>
		public ResultStatus init()
		{
			DrxResourceManager dataModeResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase, Assembly.GetExecutingAssembly());
			if (dataModeResourceManager == null)
			{
				return ResultStatus.kNullReference;
			}
			base.RowHeadersVisible = false;
			base.AllowUserToAddRows = false;
			base.AllowUserToDeleteRows = false;
			base.AllowUserToResizeRows = false;
			base.AllowUserToOrderColumns = false;
			base.SelectionMode = DataGridViewSelectionMode.CellSelect;
			Font = SystemFonts.MenuFont;
			base.DefaultCellStyle.Font = SystemFonts.MenuFont;
			base.RowHeadersDefaultCellStyle.Font = SystemFonts.MenuFont;
			base.RowsDefaultCellStyle.Font = SystemFonts.MenuFont;
			// Notifications stay off while rows are added, so OnRowsAdded and OnColumnAdded skip
			// fixColumnWidths for each row. A single fixColumnWidths call follows once building is
			// done.
			suspendEventNotifications();
			// Columns are created only on an empty grid, so an init after reset rebuilds them,
			// while a repeated init keeps the existing ones.
			if (base.ColumnCount == 0)
			{
				DataGridViewCellStyle columnHeadersDefaultCellStyle = base.ColumnHeadersDefaultCellStyle;
				if (columnHeadersDefaultCellStyle != null)
				{
					columnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
				}
				string paramColumnTitle = dataModeResourceManager.getString("PropertyListView_ColumnTitleParameter");
				if (paramColumnTitle == null)
				{
					return ResultStatus.kNullReference;
				}
				base.Columns.Add(paramColumnTitle, paramColumnTitle);
				string valueColumnTitle = dataModeResourceManager.getString("PropertyListView_ColumnTitleValue");
				if (valueColumnTitle == null)
				{
					return ResultStatus.kNullReference;
				}
				base.Columns.Add(valueColumnTitle, valueColumnTitle);
				base.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
				base.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
				base.Columns[0].ReadOnly = true;
				// Splits the width evenly to start with; for a width of 304, (304 - 4) / 2 gives
				// 150 for each column. fixColumnWidths later recomputes both columns.
				int widthOfColumns = (base.Width - 4) / 2;
				base.Columns[0].Width = widthOfColumns;
				base.Columns[1].Width = base.Columns[0].Width;
			}
			int nArray = 0;
			int nArrangementSize = mPropertyArrayArray.size();
			if (0 < nArrangementSize)
			{
				do
				{
					// Entries that are not a DrxPropertyArray produce no rows at all.
					DrxPropertyArray ppArray = mPropertyArrayArray.getAt(nArray, 0) as DrxPropertyArray;
					if (ppArray != null)
					{
						DataGridViewRow nGroupRow = new DataGridViewRow();
						if (nGroupRow != null)
						{
							nGroupRow.DefaultCellStyle.Font = SystemFonts.MenuFont;
							// CreateCells builds one cell per grid column, which is why the
							// columns must exist before any row is built.
							nGroupRow.CreateCells(this);
							initCell(nGroupRow, 0, ppArray);
							initCell(nGroupRow, 1, ppArray);
							base.Rows.Add(nGroupRow);
							int nProp = 0;
							int nGroupSize = ppArray.size();
							if (0 < nGroupSize)
							{
								do
								{
									DrxPropertyBase? ppBase = ppArray.getAt(nProp, 0) as DrxPropertyBase;
									if (ppBase != null)
									{
										DataGridViewRow nPropRow = new DataGridViewRow();
										if (nPropRow != null)
										{
											nPropRow.DefaultCellStyle.Font = SystemFonts.MenuFont;
											nPropRow.CreateCells(this);
											initCell(nPropRow, 0, null, ppBase);
											initCell(nPropRow, 1, null, ppBase);
											base.Rows.Add(nPropRow);
											// The value cell of the first property that is not
											// read-only is selected. Selection events are
											// suspended at this point, so this does not start an
											// edit.
											if (mnLastSelectedCell == -1 && !ppBase.Value[PropertyStatus.kUiReadOnly])
											{
												nPropRow.Cells[1].Selected = true;
												mnLastSelectedCell = base.RowCount - 1;
											}
											// Rows of a collapsed group are added hidden.
											// OnRowsAdded has already counted them as visible, so
											// the count is taken back here.
											if (ppArray.Collapsed)
											{
												nPropRow.Visible = false;
												mnVisibleRows--;
											}
										}
									}
									nProp++;
								}
								while (nProp < nGroupSize);
							}
						}
					}
					nArray++;
				}
				while (nArray < nArrangementSize);
			}
			// Properties are connected only after every row exists and while notifications are
			// still off, so cell value changes during the connection skip the write-back in
			// OnCellValueChanged.
			mPropertyArrayArray.connectToControl(this);
			restoreEventNotifications();
			fixColumnWidths(0);
			// Makes the name cell of the first row that is not a group header the current cell. A
			// grid holding only group rows returns kOk without setting a current cell.
			int nRow = 0;
			if (0 < base.RowCount)
			{
				DataGridViewCell? nCurrentCell = null;
				while (true)
				{
					if (base.Rows[nRow].Cells != null && base.Rows[nRow].Cells.Count > 0)
					{
						nCurrentCell = base.Rows[nRow].Cells[0];
						if (nCurrentCell != null && !(nCurrentCell.Tag != null && nCurrentCell.Tag!.GetType() == typeof(DrxPropertyArray)))
						{
							break;
						}
					}
					nRow++;
					if (nRow >= base.RowCount)
					{
						return ResultStatus.kOk;
					}
				}
				base.CurrentCell = nCurrentCell;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Only single-edit list mode reconnects the properties to the grid; every other mode
		/// returns kOk without changes.
		/// </summary>
		public ResultStatus update()
		{
			if (mPropertyArrayArray.EditMode == Jalranix.DrxEnums.EditMode.kListSingleEdit)
			{
				mPropertyArrayArray.connectToControl(this);
			}
			else
			{
				_ = mPropertyArrayArray.EditMode;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Clears the selection re-entry guard, so the next selection change is handled.
		/// </summary>
		public void parentShown()
		{
			mbOnSelectionChanged = false;
		}

		/// <summary>
		/// Stores the flag on the property first, even when the grid has no row for it. Only
		/// kUiReadOnly changes the display: the name and value cells both become read-only with
		/// gray text, or editable with control text, and are repainted.
		/// </summary>
		public void setStatus(DrxPropertyBase property_, PropertyStatus status, bool flag)
		{
			if (property_ == null)
			{
				return;
			}
			property_.Value[status] = flag;
			if (base.ColumnCount != 2)
			{
				return;
			}
			DataGridViewCell? cell = getCell(property_);
			if (cell == null)
			{
				return;
			}
			DataGridViewCell? actualCell = base.Rows[cell.RowIndex].Cells[0];
			if (actualCell == null)
			{
				return;
			}
			if (status == PropertyStatus.kUiReadOnly)
			{
				cell.ReadOnly = flag;
				actualCell.ReadOnly = flag;
				EColors color = EColors.kProperty_TextEnabled;
				if (flag)
				{
					color = EColors.kProperty_TextDisabled;
				}
				Color foreColor = this[color];
				cell.Style.ForeColor = foreColor;
				Color foreColor2 = this[color];
				actualCell.Style.ForeColor = foreColor2;
				base.InvalidateCell(cell);
				base.InvalidateCell(actualCell);
			}
		}

		/// <summary>
		/// Rebuilds a property's row at the same index. A fresh row is built with initCell and
		/// swapped in, keeping the old row's visibility, and the property is then reconnected with
		/// notifications off.
		/// </summary>
		public virtual ResultStatus recreateRow(DrxPropertyBase? property_)
		{
			if (property_ == null)
			{
				return ResultStatus.kNullReference;
			}
			DataGridViewCell? cell = getCell(property_);
			if (cell == null)
			{
				return ResultStatus.kNullReference;
			}
			int index = cell.RowIndex;
			if (base.Rows[index].Cells[0] == null)
			{
				return ResultStatus.kNullReference;
			}
			// The grid itself is not remembered as the focused control, so focus is put back only
			// when it was in some other control.
			Control focusedControl = FindFocusedControl(base.Parent);
			if (focusedControl == this)
			{
				focusedControl = null;
			}
			DataGridViewRow row = new DataGridViewRow();
			if (row == null)
			{
				return ResultStatus.kNullReference;
			}
			row.CreateCells(this);
			initCell(row, 0, null, property_);
			initCell(row, 1, null, property_);
			bool visible = base.Rows[index].Visible;
			// Removal happens before the suspend, so OnRowsRemoved lowers mnVisibleRows and refits
			// the widths. The insert then raises the count again without a width pass.
			base.Rows.RemoveAt(index);
			suspendEventNotifications();
			base.Rows.Insert(index, row);
			row.Visible = visible;
			property_.connectToControl(this);
			restoreEventNotifications();
			Control newFocusedControl = FindFocusedControl(base.Parent);
			if (focusedControl != null && focusedControl != newFocusedControl)
			{
				focusedControl.Focus();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Clears the property data, then removes every row and every column from last to first
		/// with notifications off, so a later init creates the columns again.
		/// </summary>
		public ResultStatus reset()
		{
			suspendEventNotifications();
			mPropertyArrayArray.reset();
			for (int nRow = base.Rows.Count - 1; nRow >= 0; nRow--)
			{
				base.Rows.RemoveAt(nRow);
			}
			for (int nCol = base.Columns.Count - 1; nCol >= 0; nCol--)
			{
				base.Columns.RemoveAt(nCol);
			}
			restoreEventNotifications();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Blanks the area below a band twice the header height (twice the font height when there
		/// are no columns) with the background color, then draws the text centered there. For
		/// 22-pixel headers on a 200-pixel grid, the area starts at y 44 and is 155 pixels tall.
		/// </summary>
		public static void showMessage(string? text, DataGridView? gridView, Brush? brush)
		{
			if (text != null && gridView != null && brush != null)
			{
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				int nTop = gridView.Font.Height * 2;
				if (gridView.ColumnCount > 0)
				{
					Size size = gridView.Columns[0].HeaderCell.Size;
					nTop = size.Height * 2;
				}
				int nHeight = gridView.Height - nTop - 1;
				Rectangle rect = new Rectangle(1, nTop, gridView.Width - 2, nHeight);
				Graphics g = gridView.CreateGraphics();
				SolidBrush backBrush = new SolidBrush(gridView.BackgroundColor);
				g.FillRectangle(backBrush, rect);
				RectangleF layout = rect;
				g.DrawString(text, gridView.Font, brush, layout, format);
			}
		}

		/// <summary>
		/// Follows ActiveControl down through nested ContainerControls and returns the first
		/// control that is not a container. It returns null once a container has no active control.
		/// A start control that is not a container is returned unchanged.
		/// </summary>
		public static Control FindFocusedControl(Control? startControl)
		{
			ContainerControl control = startControl as ContainerControl;
			if (control != null)
			{
				do
				{
					startControl = control.ActiveControl;
					control = startControl as ContainerControl;
				}
				while (control != null);
			}
			return startControl;
		}

		/// <summary>
		/// Selecting a group cell toggles that group: its rows are shown if it was collapsed and
		/// hidden otherwise, the visible-row count follows, and the selection is cleared. Selecting
		/// any other tagged cell starts editing with all text selected. The exception is a
		/// string-button property, whether direct or as a multiple's current property. Widths are
		/// refitted only when handling runs to the end without an early return.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs? e)
		{
			base.OnSelectionChanged(e);
			if (mbOnSelectionChanged || mbNotificationSuspended)
			{
				return;
			}
			mbOnSelectionChanged = true;
			try
			{
				if (base.SelectedCells.Count == 1)
				{
					DataGridViewCell val = base.SelectedCells[0];
					if (val == null)
					{
						return;
					}
					if (val.Tag != null && val.Tag!.GetType() == typeof(DrxPropertyArray))
					{
						DrxPropertyArray? ppArray = val.Tag as DrxPropertyArray;
						if (ppArray == null)
						{
							return;
						}
						// The state before the toggle equals the new visibility: a collapsed group
						// (true) becomes expanded and its rows become visible.
						bool visible = ppArray.Collapsed;
						ppArray.Collapsed = !ppArray.Collapsed;
						for (int nProp = 0; nProp < ppArray.size(); nProp++)
						{
							DrxPropertyBase? ppBase = ppArray.getAt(nProp) as DrxPropertyBase;
							if (ppBase == null)
							{
								continue;
							}
							DataGridViewCell? ppCell = getCell(ppBase);
							if (ppCell == null)
							{
								continue;
							}
							base.Rows[ppCell.RowIndex].Visible = visible;
							if (visible)
							{
								mnVisibleRows++;
							}
							else
							{
								mnVisibleRows--;
							}
						}
						base.ClearSelection();
					}
					else
					{
						DataGridViewCell selectedCell = base.SelectedCells[0];
						if (selectedCell == null)
						{
							return;
						}
						if (selectedCell.Tag != null)
						{
							bool beginEdit = selectedCell.Tag!.GetType() != typeof(DrxPropertyStringButton);
							if (selectedCell.Tag!.GetType() == typeof(DrxPropertyMultiple))
							{
								DrxPropertyMultiple drxPropertyMultiple = selectedCell.Tag as DrxPropertyMultiple;
								if (drxPropertyMultiple != null && drxPropertyMultiple.CurrentProperty != null && drxPropertyMultiple.CurrentProperty!.GetType() == typeof(DrxPropertyStringButton))
								{
									beginEdit = false;
								}
							}
							if (beginEdit)
							{
								BeginEdit(selectAll: true);
							}
						}
					}
				}
			}
			finally
			{
				mbOnSelectionChanged = false;
			}
			fixColumnWidths(0);
		}

		/// <summary>
		/// Lets the cell's property validate the value, with ShowErrors on only during that call.
		/// On a cancel, focus goes back to the editing control so the user stays on the value. This
		/// is skipped when the grid's parent or grandparent is a TabPage. Without an editor, the
		/// cell is made current and editing restarts.
		/// </summary>
		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			base.OnCellValidating(e);
			if (mbNotificationSuspended || e == null)
			{
				return;
			}
			DataGridViewCell? val = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (val == null)
			{
				return;
			}
			DrxPropertyBase? drxPropertyBase = val.Tag as DrxPropertyBase;
			if (drxPropertyBase == null)
			{
				return;
			}
			drxPropertyBase.ShowErrors = true;
			drxPropertyBase.eventValidating(this, e);
			drxPropertyBase.ShowErrors = false;
			if (!e.Cancel)
			{
				return;
			}
			if (base.EditingControl != null)
			{
				if ((base.Parent == null || base.Parent.GetType() != typeof(TabPage)) && (base.Parent == null || base.Parent.Parent == null || base.Parent.Parent.GetType() != typeof(TabPage)))
				{
					base.EditingControl.Focus();
				}
			}
			else if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				base.CurrentCell = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
				BeginEdit(selectAll: false);
			}
		}

		/// <summary>
		/// Paints every cell itself and marks the event handled, replacing the default rendering. A
		/// group cell draws one band from the name cell to the right border with the group name and
		/// an expand or collapse icon, and it does so for both cells of the row. Name cells draw
		/// their text on their back color, and value cells use the default painting. Both get a
		/// solid line in the cell's back color overdrawn by a dotted grid-colored line.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);
			if (e == null || e.RowIndex < 0 || e.ColumnIndex < 0)
			{
				return;
			}
			DataGridViewCell? cell = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (cell == null)
			{
				return;
			}
			DrxResourceManager DataModeResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase, Assembly.GetExecutingAssembly());
			if (DataModeResourceManager == null)
			{
				return;
			}
			bool bArray = cell.Tag != null && cell.Tag!.GetType() == typeof(DrxPropertyArray);
			Pen GridPen = new Pen(base.GridColor);
			float[] dashValues = new float[2] { 1f, 1f };
			GridPen.DashPattern = dashValues;
			Pen GroupPen;
			if ((e.State & DataGridViewElementStates.Selected) != 0)
			{
				GroupPen = new Pen(e.CellStyle.SelectionBackColor);
			}
			else
			{
				GroupPen = new Pen(e.CellStyle.BackColor);
			}
			// The band stops 3 pixels before the grid's right edge, less the scroll bar width when
			// the estimated content is taller than the grid.
			int RightBorder = base.Width - 3;
			if (getContentHeight() > base.Height)
			{
				RightBorder -= base.VerticalScrollBar.Width;
			}
			if (bArray)
			{
				DataGridViewCell? parentArray = null;
				Rectangle squareRect = default(Rectangle);
				DrxPropertyArray cArray = cell.Tag as DrxPropertyArray;
				DrxResourceManager DataModeResourceManagerIcon = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase, Assembly.GetExecutingAssembly());
				if (cArray == null)
				{
					return;
				}
				if (DataModeResourceManagerIcon == null)
				{
					return;
				}
				bool collapsed = cArray.Collapsed;
				if (base.Rows.Count > e.RowIndex && base.Rows[e.RowIndex].Cells.Count > 0)
				{
					parentArray = base.Rows[e.RowIndex].Cells[0];
				}
				if (parentArray != null)
				{
					// When column 0 is scrolled out of view, its display rectangle is empty, so
					// the band is measured from column 1 and shifted left. With columns 100 and
					// 200 wide and 150 pixels of column 1 showing, padding is 200 + (100 - 150) =
					// 150. Otherwise padding is the hidden part of column 0, for example 100 - 60
					// = 40.
					squareRect = base.GetCellDisplayRectangle(0, e.RowIndex, cutOverflow: true);
					int padding = 0;
					if (squareRect.Left == squareRect.Right)
					{
						squareRect = base.GetCellDisplayRectangle(1, e.RowIndex, cutOverflow: true);
						if (base.Columns.Count > 1)
						{
							int toAdd = base.Columns[0].Width - squareRect.Width;
							padding = base.Columns[1].Width + toAdd;
						}
					}
					else if (base.Columns.Count > 0)
					{
						padding = base.Columns[0].Width - squareRect.Width;
					}
					squareRect.X -= padding;
					// The band's width becomes RightBorder plus the padding it was moved left, so
					// it still reaches the right border.
					squareRect.Width = RightBorder;
					squareRect.Width += padding;
				}
				SolidBrush backBrush = new SolidBrush(cell.Style.BackColor);
				if (backBrush != null)
				{
					int nLeftArr = squareRect.Left - 1;
					e.Graphics.FillRectangle(backBrush, nLeftArr, squareRect.Top, squareRect.Width, squareRect.Height);
				}
				SolidBrush frontBrush = new SolidBrush(cell.Style.ForeColor);
				// Centers the text vertically, clamped to 0 when the font is taller than the row.
				int nFontY = (squareRect.Height - e.CellStyle.Font.Height) / 2;
				nFontY = ((nFontY >= 0) ? nFontY : 0);
				if (frontBrush != null && parentArray != null && parentArray!.Value != null)
				{
					float yPos = (float)squareRect.Top + (float)nFontY;
					float xPos = (float)squareRect.Left + 2f;
					e.Graphics.DrawString(parentArray!.Value!.ToString(), e.CellStyle.Font, frontBrush, xPos, yPos);
				}
				if (mIconCollapse == null)
				{
					mIconCollapse = DataModeResourceManagerIcon.getIcon("Collapse");
				}
				if (mIconExpand == null)
				{
					mIconExpand = DataModeResourceManagerIcon.getIcon("Expand");
				}
				Icon? icon2;
				// A collapsed group shows the expand icon, and an expanded group shows the
				// collapse icon.
				if (collapsed)
				{
					icon2 = mIconExpand;
				}
				else
				{
					Icon? iconCollapse = mIconCollapse;
					icon2 = iconCollapse;
				}
				int heightPadding = (e.CellBounds.Height - icon2.Height) / 2;
				heightPadding = ((heightPadding >= 0) ? heightPadding : 0);
				// The icon is placed 2 pixels in from its own right border, which subtracts the
				// scroll bar only when the scroll bar is actually visible.
				int rightBorder = base.Width;
				if (base.VerticalScrollBar.Visible)
				{
					rightBorder = base.Width + (-1 - base.VerticalScrollBar.Width);
				}
				if (icon2 != null)
				{
					int yPos = squareRect.Top + heightPadding;
					int xPos = rightBorder - icon2.Width - 2;
					e.Graphics.DrawIcon(icon2, xPos, yPos);
				}
			}
			else
			{
				if (e.ColumnIndex == 0)
				{
					SolidBrush backBrush = new SolidBrush(cell.Style.BackColor);
					if (backBrush != null)
					{
						e.Graphics.FillRectangle(backBrush, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Width, e.CellBounds.Height - 1);
					}
					SolidBrush frontBrush = new SolidBrush(cell.Style.ForeColor);
					if (frontBrush != null)
					{
						int nFontY = (e.CellBounds.Height - e.CellStyle.Font.Height) / 2;
						float yPos = (float)e.CellBounds.Top + (float)nFontY;
						float xPos = (float)e.CellBounds.Left + 2f;
						e.Graphics.DrawString(cell.Value.ToString(), e.CellStyle.Font, frontBrush, xPos, yPos);
					}
				}
				else if (e.ColumnIndex == 1)
				{
					Rectangle Rect = e.CellBounds;
					e.Paint(Rect, DataGridViewPaintParts.All);
				}
				if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
				{
					e.Graphics.DrawLine(GroupPen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);
					e.Graphics.DrawLine(GroupPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
					e.Graphics.DrawLine(GridPen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);
					e.Graphics.DrawLine(GridPen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Only value cells (column 1) of data rows can be edited. Any other cell is cancelled
		/// before the base handler runs, so CellBeginEdit handlers never see it.
		/// </summary>
		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			if (e == null)
			{
				return;
			}
			if (e.RowIndex >= 0 && e.ColumnIndex == 1)
			{
				base.OnCellBeginEdit(e);
				DataGridViewCell? nCell = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
				mCellEdited = nCell;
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

		/// <summary>
		/// A click on a button property opens its subdialog unless the property is read-only.
		/// Clicks on the header row (index -1) are ignored.
		/// </summary>
		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (e.RowIndex < 0)
			{
				return;
			}
			DataGridViewCell? val = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if (val == null)
			{
				return;
			}
			DrxPropertyButton? drxPropertyButton = val.Tag as DrxPropertyButton;
			if (drxPropertyButton != null && !drxPropertyButton.Value[PropertyStatus.kUiReadOnly] && mPropertyArrayArray.DataPropertyEditor != null)
			{
				mPropertyArrayArray.DataPropertyEditor.startSubdialog(drxPropertyButton);
			}
		}

		/// <summary>
		/// Lets the property behind the cell recorded by OnCellBeginEdit set up the editing control
		/// as it appears.
		/// </summary>
		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			base.OnEditingControlShowing(e);
			if (e != null)
			{
				DataGridViewCell? cell = mCellEdited;
				if (cell != null)
				{
					DrxPropertyBase? drxPropertyBase = cell.Tag as DrxPropertyBase;
					if (drxPropertyBase != null)
					{
						drxPropertyBase.eventBeginEdit(mCellEdited, e);
					}
				}
			}
		}

		/// <summary>
		/// Shows the attached context menu at the pointer when the right button is released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right && this.ContextMenuStrip != null)
			{
				Point point = new Point(e.X, e.Y);
				this.ContextMenuStrip.Show(this, point);
			}
		}

		/// <summary>
		/// Data errors never open the default error dialog, and Cancel is forced to false after any
		/// handlers ran, overriding what they set.
		/// </summary>
		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			base.OnDataError(displayErrorDialogIfNoHandler: false, e);
			if (e != null)
			{
				e.Cancel = false;
			}
		}

		/// <summary>
		/// Repaints everything on scroll, because group bands are drawn from display rectangles
		/// that move with scrolling.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs e)
		{
			base.OnScroll(e);
			base.Invalidate();
		}

		/// <summary>
		/// A drag on either column refits both columns. The index tells fixColumnWidths which
		/// column moved.
		/// </summary>
		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			fixColumnWidths(e.Column.Index);
		}

		/// <summary>
		/// An open combo box editor's drop-down width follows the new width of the value column.
		/// </summary>
		protected override void OnResize(EventArgs? e)
		{
			base.OnResize(e);
			fixColumnWidths(0);
			if (base.EditingControl != null && base.EditingControl is ComboBox comboCtrl && base.ColumnCount >= 2 && base.Columns[1] != null)
			{
				comboCtrl.DropDownWidth = base.Columns[1].Width;
			}
		}

		/// <summary>
		/// Fits the widths once the second column exists. During init notifications are suspended,
		/// and init fits the widths itself afterward.
		/// </summary>
		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			base.OnColumnAdded(e);
			if (2 == base.ColumnCount && !mbNotificationSuspended)
			{
				fixColumnWidths(0);
			}
		}

		/// <summary>
		/// Every new row gets 1.3 times the icon title font height, truncated, so a 16-pixel font
		/// gives 20-pixel rows. All added rows count as visible here, whatever their Visible state.
		/// </summary>
		protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
		{
			base.OnRowsAdded(e);
			int i = 0;
			if (0 < e.RowCount)
			{
				do
				{
					int rowIndex = e.RowIndex + i;
					DataGridViewRow? val = base.Rows[rowIndex];
					if (val != null)
					{
						val.Height = (int)(SystemFonts.IconTitleFont.Height * 1.3);
					}
					i++;
				}
				while (i < e.RowCount);
			}
			mnVisibleRows += e.RowCount;
			if (!mbNotificationSuspended)
			{
				fixColumnWidths(0);
			}
		}

		protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
		{
			base.OnRowsRemoved(e);
			// Subtracts every removed row, whether it was hidden or not.
			mnVisibleRows -= e.RowCount;
			if (!mbNotificationSuspended)
			{
				fixColumnWidths(0);
			}
		}

		/// <summary>
		/// Up, Down and Tab go to ProcessDataArrowKeys first, both when the grid handles keys
		/// itself and when they arrive as dialog keys.
		/// </summary>
		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			if (Keys.Up == e.KeyCode || Keys.Down == e.KeyCode || Keys.Tab == e.KeyCode)
			{
				if (ProcessDataArrowKeys(e.KeyCode, e.Shift))
				{
					return true;
				}
			}
			return base.ProcessDataGridViewKey(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			if (Keys.Up == key || Keys.Down == key || Keys.Tab == key)
			{
				// Shift must be the only modifier; Ctrl+Shift+Tab counts as unshifted.
				bool isShift = (keyData & Keys.Modifiers) == Keys.Shift;
				if (ProcessDataArrowKeys(key, isShift))
				{
					return true;
				}
			}
			// Enter on the last visible cell becomes a Shift+Tab instead of the grid's default
			// Enter handling.
			if (Keys.Enter == key && isCurrentCellLastVisible())
			{
				ProcessTabKey(Keys.Shift | Keys.Tab);
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// In list edit modes, moves to the nearest value cell above or below that is visible, not
		/// read-only, and tagged with a type derived from DrxPropertyBase but not from
		/// DrxPropertyArray. Before moving, the property being left is validated with errors shown,
		/// and a cancel keeps the current cell. Returns true whenever the current row index is in
		/// range, even in other edit modes, so the grid's own handling of these keys is skipped
		/// then.
		/// </summary>
		protected virtual bool ProcessDataArrowKeys(Keys keyData, bool isShift)
		{
			if (base.CurrentCell == null)
			{
				return false;
			}
			if (base.CurrentCell.RowIndex <= base.RowCount && base.CurrentCell.RowIndex >= 0)
			{
				if (mPropertyArrayArray.EditMode == Jalranix.DrxEnums.EditMode.kListSingleEdit || mPropertyArrayArray.EditMode == Jalranix.DrxEnums.EditMode.kListMultiEdit)
				{
					int selectIndex = base.CurrentCell.RowIndex;
					int moveIndex = selectIndex;
					if (Keys.Up == keyData || Keys.Down == keyData || Keys.Tab == keyData)
					{
						bool up = false;
						// Shift+Tab and Up move toward row 0; plain Tab and Down move toward the
						// end.
						if ((Keys.Tab == keyData && isShift) || Keys.Up == keyData)
						{
							up = true;
						}
						while (true)
						{
							if (!up)
							{
								moveIndex++;
								if (moveIndex >= base.RowCount)
								{
									if (Keys.Tab == keyData && !isShift)
									{
										// Past the last row, plain Tab focuses the control three
										// steps forward in the parent's tab order.
										Control? control = base.Parent.GetNextControl(base.Parent.GetNextControl(base.Parent.GetNextControl(this, forward: true), forward: true), forward: true);
										if (control != null)
										{
											control.Focus();
										}
									}
									break;
								}
							}
							else
							{
								moveIndex--;
								if (moveIndex < 0)
								{
									if (Keys.Tab == keyData && isShift)
									{
										// Before the first row, Shift+Tab focuses the previous
										// control in the parent's tab order.
										Control? control2 = base.Parent.GetNextControl(this, forward: false);
										if (control2 != null)
										{
											control2.Focus();
										}
									}
									break;
								}
							}
							if (moveIndex == selectIndex)
							{
								break;
							}
							DataGridViewCell cell2 = base.Rows[moveIndex].Cells[1];
							DataGridViewCell cell = base.Rows[selectIndex].Cells[1];
							if (cell2 == null || cell2.Tag == null || !cell2.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyBase)) || cell2.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyArray)))
							{
								continue;
							}
							DrxPropertyBase? nNextProperty = cell2.Tag as DrxPropertyBase;
							if (nNextProperty != null && !nNextProperty.Value[PropertyStatus.kUiReadOnly] && cell2.Visible)
							{
								if (cell != null && cell.Tag != null && cell.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyBase)) && !cell.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyArray)))
								{
									DrxPropertyBase nPrevProperty = cell.Tag as DrxPropertyBase;
									if (nPrevProperty != null)
									{
										CancelEventArgs eventArg = new CancelEventArgs();
										nPrevProperty.ShowErrors = true;
										nPrevProperty.eventValidating(this, eventArg);
										nPrevProperty.ShowErrors = false;
										if (eventArg.Cancel)
										{
											break;
										}
									}
								}
								base.CurrentCell = cell2;
								break;
							}
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// An editable, visible check box is validated on each click rather than when the cell is
		/// left. On a cancel, the edit ends with notifications off and the previous value is put
		/// back in both the property and the cell. On success the edit commits at once, so
		/// OnCellValueChanged writes the new value. Other dirty cells commit immediately too.
		/// </summary>
		protected override void OnCurrentCellDirtyStateChanged(EventArgs? e)
		{
			if (!mbNotificationSuspended)
			{
				DataGridViewCell? currentCell = base.CurrentCell;
				if (currentCell != null && currentCell.Tag != null && currentCell.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyBase)) && !currentCell.Tag!.GetType().IsSubclassOf(typeof(DrxPropertyArray)))
				{
					DrxPropertyCheckBox? checkBox = currentCell.Tag as DrxPropertyCheckBox;
					if (checkBox != null)
					{
						bool currentAllFlag = checkBox.Value[PropertyStatus.kUiReadOnly];
						if (currentAllFlag || !currentCell.Visible)
						{
							return;
						}
						CancelEventArgs ev = new CancelEventArgs();
						// The cast requires the check box's current value to be a bool.
						bool previousValue = (bool)checkBox.Value.ValueCurrent;
						checkBox.ShowErrors = true;
						checkBox.eventValidating(this, ev);
						checkBox.ShowErrors = false;
						if (ev.Cancel)
						{
							mbNotificationSuspended = true;
							base.EndEdit();
							checkBox.Value.ValueCurrent = previousValue;
							if (base.CurrentCell != null)
							{
								base.CurrentCell.Value = previousValue;
								base.InvalidateCell(base.CurrentCell);
							}
							mbNotificationSuspended = false;
						}
						else
						{
							CommitEdit(DataGridViewDataErrorContexts.Commit);
						}
						return;
					}
				}
			}
			if (IsCurrentCellDirty)
			{
				CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		/// <summary>
		/// Writes the cell's value into its property according to the property type. For a
		/// DrxPropertyMultiple, the write goes to its current property. Check boxes and string
		/// lists read the cell's value. A list property takes the open combo box's selected item
		/// when one is selected, and the cell's value otherwise. Other property types are not
		/// written here.
		/// </summary>
		protected override void OnCellValueChanged(DataGridViewCellEventArgs? e)
		{
			if (!mbNotificationSuspended && e.RowIndex < base.RowCount && e.ColumnIndex < base.ColumnCount && e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				DataGridViewCell? cell = base.Rows[e.RowIndex].Cells[e.ColumnIndex];
				if (cell == null)
				{
					return;
				}
				DrxPropertyBase? currentCell = cell.Tag as DrxPropertyBase;
				if (currentCell == null)
				{
					return;
				}
				if (currentCell!.GetType() == typeof(DrxPropertyMultiple))
				{
					currentCell = (currentCell as DrxPropertyMultiple).CurrentProperty;
				}
				if (currentCell!.GetType() == typeof(DrxPropertyCheckBox))
				{
					if (cell is not DataGridViewCheckBoxCell nCell1)
					{
						return;
					}
					currentCell.setValueCurrent(nCell1.Value);
				}
				else if (currentCell!.GetType() == typeof(DrxPropertyStringList))
				{
					if (cell is not DataGridViewComboBoxCell nCell2)
					{
						return;
					}
					currentCell.setValueCurrent(nCell2.Value);
				}
				else if (currentCell!.GetType() == typeof(DrxPropertyList))
				{
					ComboBox nCombo = base.EditingControl as ComboBox;
					if (nCombo != null && nCombo.SelectedIndex >= 0 && nCombo.SelectedIndex < nCombo.Items.Count)
					{
						object value = nCombo.Items[nCombo.SelectedIndex];
						currentCell.setValueCurrent(value);
					}
					else
					{
						if (cell is not DataGridViewComboBoxCell nCell3)
						{
							return;
						}
						currentCell.setValueCurrent(nCell3.Value);
					}
				}
				base.InvalidateCell(e.ColumnIndex, e.RowIndex);
			}
		}

		protected override void OnPaint(PaintEventArgs? e)
		{
			base.OnPaint(e);
			// The empty message is drawn after the base painting so that it covers the grid's
			// empty area.
			if (mbShowMessageWhenEmpty && base.RowCount <= 0)
			{
				showMessage(mMessageWhenEmpty, this, SystemBrushes.ButtonHighlight);
			}
		}

		/// <summary>
		/// Disposes in a fixed order, each step running even if the one before throws:
		/// deleteObject, then the grid, then the owned property array array.
		/// </summary>
		protected override void Dispose(bool bDeleteObject)
		{
			if (bDeleteObject)
			{
				try
				{
					deleteObject();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						((IDisposable)mPropertyArrayArray).Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Sets up one cell of a new row. For a group, both cells get a bold font, the caption
		/// colors, read-only state and the group as tag; column 0 shows the group name and column 1
		/// is right-aligned. For a property, only column 1 is tagged, and column 1 may be swapped
		/// for the property's own cell type. Both property cells take the window back color.
		/// </summary>
		protected void initCell(DataGridViewRow row, int cellIndex, DrxPropertyArray? propertyArray = null, DrxPropertyBase? property_ = null)
		{
			if (row == null || (cellIndex != 0 && cellIndex != 1))
			{
				return;
			}
			DataGridViewCell? cell = row.Cells[cellIndex];
			if (cell == null)
			{
				return;
			}
			if (propertyArray != null)
			{
				cell.Style.Font = new Font(SystemFonts.IconTitleFont, FontStyle.Bold);
				cell.ReadOnly = true;
				cell.Tag = propertyArray;
				Color nPropertyGroupBack3 = this[EColors.kPropertyGroup_Back];
				cell.Style.BackColor = nPropertyGroupBack3;
				Color nPropertyGroupText3 = this[EColors.kPropertyGroup_Text];
				cell.Style.ForeColor = nPropertyGroupText3;
				if (cellIndex == 0)
				{
					cell.Value = propertyArray.Name;
				}
				else
				{
					cell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			}
			else
			{
				if (property_ == null)
				{
					return;
				}
				cell.Style.Font = new Font(SystemFonts.IconTitleFont, FontStyle.Regular);
				EColors nEColor = EColors.kProperty_TextEnabled;
				if (property_.Value != null)
				{
					EColors nEColorTmp = nEColor;
					// Read-only properties use the disabled text color; a property without a Value
					// keeps the enabled color.
					nEColor = ((!property_.Value[PropertyStatus.kUiReadOnly]) ? nEColorTmp : EColors.kProperty_TextDisabled);
				}
				if (cellIndex == 1)
				{
					DataGridViewCell? newCell = property_.createDataGridViewCell();
					if (newCell != null)
					{
						// Replaced by removing and inserting: Mono's cell collection inserts on
						// an indexed set, leaving the row a cell more than the grid's columns.
						cell = newCell;
						row.Cells.RemoveAt(1);
						row.Cells.Insert(1, newCell);
					}
					cell.Tag = property_;
					Color cellColor = this[nEColor];
					cell.Style.ForeColor = cellColor;
				}
				else if (cellIndex == 0)
				{
					cell.Value = property_.Name;
					Color nPropertyBack3 = this[EColors.kProperty_Back];
					// The selection colors equal the normal colors, so a selected name cell looks
					// unselected.
					cell.Style.SelectionBackColor = nPropertyBack3;
					Color nPropertyText4 = this[nEColor];
					cell.Style.SelectionForeColor = nPropertyText4;
					Color nPropertyText5 = this[nEColor];
					cell.Style.ForeColor = nPropertyText5;
				}
				Color nPropertyBack4 = this[EColors.kProperty_Back];
				cell.Style.BackColor = nPropertyBack4;
			}
		}

		protected void initRow(int nRowIndex)
		{
			if (base.Rows[nRowIndex] == null)
			{
			}
		}

		/// <summary>
		/// Keeps column 0's width and gives column 1 the rest of the usable width: the grid width
		/// minus 3, minus the scroll bar when content overflows. If column 0 takes more than three
		/// quarters of that width, column 1 gets the full usable width instead. Example with 400
		/// usable: column 0 at 120 leaves column 1 at 280, and column 0 at 320 gives column 1 400.
		/// The two branches differ only when column 0 is exactly three quarters.
		/// </summary>
		protected void fixColumnWidths(int col)
		{
			if (sbFixingColumnWidths)
			{
				return;
			}
			sbFixingColumnWidths = true;
			if (base.ColumnCount == 2)
			{
				int widthToDistribute = base.Columns[0].Width;
				int columnWidths = base.Width - 3;
				if (getContentHeight() > base.Height)
				{
					columnWidths -= base.VerticalScrollBar.Width;
				}
				int spareWidth;
				if (0 == col)
				{
					spareWidth = ((!((double)widthToDistribute > (double)columnWidths * 0.75)) ? (columnWidths - widthToDistribute) : columnWidths);
				}
				else if ((double)widthToDistribute < (double)columnWidths * 0.75)
				{
					spareWidth = columnWidths - widthToDistribute;
				}
				else
				{
					spareWidth = columnWidths;
				}
				base.Columns[0].Width = widthToDistribute;
				base.Columns[1].Width = spareWidth;
				// After column 1 is dragged while horizontal scrolling is active, the view scrolls
				// right by column 0's width.
				if (1 == col && base.HorizontalScrollBar.Visible)
				{
					base.HorizontalScrollingOffset = widthToDistribute;
				}
			}
			sbFixingColumnWidths = false;
		}

		/// <summary>
		/// Estimates the content height as the header height, plus the first row's height times the
		/// visible-row count, plus 2. Example: a 23-pixel header and 10 visible rows of 20 pixels
		/// give 225. The estimate holds while all rows share the height set in OnRowsAdded.
		/// </summary>
		protected int getContentHeight()
		{
			int nRows = 0;
			if (base.Rows.Count > 0)
			{
				int nRowsCount = mnVisibleRows;
				nRows = base.Rows[0].Height * nRowsCount;
			}
			return base.ColumnHeadersHeight + nRows + 2;
		}

		/// <summary>
		/// True only when the current cell is in the last visible column and no visible row follows
		/// it. No current cell, or a cell in the header row, gives false.
		/// </summary>
		protected bool isCurrentCellLastVisible()
		{
			if (base.CurrentCell != null && base.CurrentCell.RowIndex != -1)
			{
				if (null == base.Columns.GetNextColumn(base.Columns[base.CurrentCell.ColumnIndex], DataGridViewElementStates.Visible, DataGridViewElementStates.None) && -1 == base.Rows.GetNextRow(base.CurrentCell.RowIndex, DataGridViewElementStates.Visible))
				{
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Called first from Dispose; it does nothing here.
		/// </summary>
		public void deleteObject()
		{
		}
	}
}
