/*
 * Remembers a dialog's window bounds, window state, collapse widths and the state of chosen child
 * controls in the current user's registry. It restores them when the dialog loads and writes them
 * when it closes. The constructors hook the dialog's Load, Move, Resize and FormClosing events.
 * Move and Resize keep the last Normal-state bounds and window state in fields, which the closing
 * handler then writes. Each registered control gets its own subkey, and saveControl/loadControl
 * try type-specific handlers in a fixed order until one claims the control. Public helpers also
 * store integer lists, grid-view states, strings and ints under the same base path, and a suspend
 * flag pauses saving and restoring.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
	public partial class BrxWindowState
	{
		/// <summary>
		/// Controls registered through AddControlForAutoSave, kept in insertion order. OnLoad loads
		/// and OnFormClosing saves each entry, so a control added twice is handled twice.
		/// </summary>
		private readonly List<Control> m_Controls = new List<Control>();

		/// <summary>
		/// Invoked by OnLoad with the open window key after the window values are applied, and by
		/// OnFormClosing after WindowState is written. A handler can therefore read or add its own
		/// values under the same key.
		/// </summary>
		private WindowStateDelegate LoadStateEvent;
		private WindowStateDelegate SaveStateEvent;

		private bool m_allowSaveMinimized;
		/// <summary>
		/// When false, a window last seen minimized is saved as Normal, so it never reopens
		/// minimized.
		/// </summary>
		public bool AllowSaveMinimized
		{
			get
			{
				return this.m_allowSaveMinimized;
			}
			set
			{
				this.m_allowSaveMinimized = value;
			}
		}

		/// <summary>
		/// Bounds of the window while in Normal state, updated by OnResize and OnMove only in that
		/// state. A maximized window therefore saves the size and position it restores to.
		/// </summary>
		private int m_normalHeight;

		private int m_normalLeft;

		private int m_normalTop;

		private int m_normalWidth;

		/// <summary>
		/// When true, OnFormClosing saves whatever the DialogResult is.
		/// </summary>
		private bool m_alwaysSave;

		/// <summary>
		/// Read by the splitter handlers. When set, Panel1's collapsed flag is saved and restored;
		/// when clear, loading always shows Panel1.
		/// </summary>
		private bool mSaveCollapsedState;

		/// <summary>
		/// Same as the two-argument form, then sets m_alwaysSave. The closing handler only reads it
		/// later, so setting it after init changes nothing.
		/// </summary>
		public BrxWindowState(BrxUiDialog parent, string registryPath, [MarshalAs(UnmanagedType.U1)] bool alwaysSave)
		{
			this.mSaveCollapsedState = false;
			this.init(parent, registryPath);
			this.m_alwaysSave = alwaysSave;
		}

		public BrxWindowState(BrxUiDialog parent, string registryPath)
		{
			this.mSaveCollapsedState = false;
			this.init(parent, registryPath);
		}

		/// <summary>
		/// Hooks no dialog events and sets no registry path, so the window is neither restored nor
		/// saved automatically. Assigning Parent afterwards does not subscribe to its events
		/// either.
		/// </summary>
		public BrxWindowState()
		{
			this.m_allowSaveMinimized = false;
			this.m_bSuspended = false;
			this.m_alwaysSave = false;
			this.mSaveCollapsedState = false;
		}

		private BrxUiDialog m_parent;

		public BrxUiDialog Parent
		{
			get
			{
				return this.m_parent;
			}
			set
			{
				this.m_parent = value;
			}
		}

		private string m_regPath;

		public string RegistryPath
		{
			get
			{
				return this.m_regPath;
			}
			set
			{
				this.m_regPath = value;
			}
		}

		private FormWindowState m_windowState;

		/// <summary>
		/// Set by suspendSave; see OnLoad, OnMove and OnFormClosing for its effects.
		/// </summary>
		private bool m_bSuspended;

		/// <summary>
		/// Registers a control for automatic restore on Load and save on close; null is ignored.
		/// Controls must be added before the dialog's Load fires to be restored.
		/// </summary>
		public void AddControlForAutoSave(Control ctrl)
		{
			if (null != ctrl)
			{
				this.m_Controls.Add(ctrl);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// While suspended, closing writes nothing and moves in Normal state snap back to the
		/// recorded position. The next Load skips restoring and clears the flag itself.
		/// </summary>
		public void suspendSave()
		{
			this.m_bSuspended = true;
		}

		public void restartSave()
		{
			this.m_bSuspended = false;
		}

		//
		// 요약:
		//     Saves a control's state to the registry.
		//
		// 매개 변수:
		//   ctrl:
		//     the control that should be saved
		//
		// 반환 값:
		//     Returns true if successful, otherwise false
		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveControl(Control ctrl)
		{
			if(null == ctrl)
			{
				return false;
			}
			// The subkey is the control's Name under the base path, plus "_" and the Tag when the
			// Tag is a string. For example, Name "grid1" with Tag "Left" gives "...\grid1_Left",
			// so controls sharing a Name are told apart by Tag. The key is created even if no
			// handler below matches.
			var controlKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + ctrl.Name + ((ctrl.Tag != null && ctrl.Tag.GetType() == typeof(System.String))? "_" + (string)ctrl.Tag : ""));
			// Handlers are tried in this order, and the first that recognizes the control's type
			// writes its values. A control of a type none of them handles returns false.
			if(this.saveGridCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.savePropGridCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveSplitCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveComboboxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveCheckboxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveTextBoxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveExpandableGroupCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.saveTrackbarCtrl(ctrl, controlKey))
			{
				return true;
			}
			return false;
		}

		//
		// 요약:
		//     Loads a control's state from the registry.
		//
		// 매개 변수:
		//   ctrl:
		//     the control that should be loaded
		//
		// 반환 값:
		//     Returns true if successful, otherwise false
		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadControl(Control ctrl)
		{
			if(null == ctrl)
			{
				return false;
			}
			// Uses CreateSubKey as the save path does, so loading a never-saved control leaves an
			// empty subkey behind.
			var controlKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + ctrl.Name + ((ctrl.Tag != null && ctrl.Tag.GetType() == typeof(System.String)) ? "_" + (string)ctrl.Tag : ""));
			// Same order as saveControl. Some handlers (checkbox, expandable group, trackbar)
			// return false for their own type when no value is stored, and the remaining handlers
			// are then tried.
			if(this.loadGridCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadPropGridCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadSplitCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadComboboxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadCheckboxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadTextBoxCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadExpandableGroupCtrl(ctrl, controlKey))
			{
				return true;
			}
			else if(this.loadTrackbarCtrl(ctrl, controlKey))
			{
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveIntArrToReg(string regPath, string regSubKey, BrxIntArray arr)
		{
			if(null == arr)
			{
				return false;
			}
			// The list goes under regPath inside the base path, as value regSubKey. For example,
			// [120, 80, 45] becomes "120,80,45", and an empty list becomes an empty string.
			var regKey = Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + regPath);
			var value = "";
			for(var i = 0; i < arr.Count; ++i)
			{
				// value is never empty once a number has been appended, so a comma goes before
				// every element but the first.
				if(!string.IsNullOrEmpty(value))
				{
					value += ",";
				}
				value += arr[i];
			}
			regKey.SetValue(regSubKey, value);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Reads back a list saveIntArrToReg wrote ("120,80,45"); defValue stands in when nothing
		/// is saved. Entries that are not numbers are skipped.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadIntArrFromReg(string regPath, string regSubKey, ref BrxIntArray arr, string defValue)
		{
			var regKey = Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + regPath);
			var value = regKey.GetValue(regSubKey, defValue) as string;
			// A null arr is replaced by a new list that the caller receives through ref; an
			// existing one is cleared and refilled.
			if(null == arr)
			{
				arr = new BrxIntArray();
			}
			arr.Clear();
			foreach(var item in (value ?? "").Split(','))
			{
				int number;
				if(int.TryParse(item, out number))
				{
					arr.Add(number);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveGridStateToReg(string regPath, BrxDataGridViewState state)
		{
			if(null == state)
			{
				return false;
			}
			// The three lists go under the same subkey as the sort values below, so
			// loadGridStateFromReg must be given the same regPath.
			this.saveIntArrToReg(regPath, "ColumnWidths", state.mColWidths);
			this.saveIntArrToReg(regPath, "ColumnOrder", state.mColOrder);
			this.saveIntArrToReg(regPath, "ColumnVisibility", state.mColVisibility);

			var regKey = Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + regPath);
			regKey.SetValue("SortedColumn", state.mSortColumn);
			regKey.SetValue("SortedOrder", state.mSortOrder);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadGridStateFromReg(string regPath, ref BrxDataGridViewState state, string defColWidths, string defColOrder, string defColVisibility, int defSortColumn, int defSortOrder)
		{
			// gridState is the same object as state, so the null check covers both.
			var gridState = state;
			if(null == gridState)
			{
				return false;
			}
			this.loadIntArrFromReg(regPath, "ColumnWidths", ref gridState.mColWidths, defColWidths);
			this.loadIntArrFromReg(regPath, "ColumnOrder", ref state.mColOrder, defColOrder);
			this.loadIntArrFromReg(regPath, "ColumnVisibility", ref state.mColVisibility, defColVisibility);

			var regKey = Registry.CurrentUser.CreateSubKey(this.m_regPath + "\\" + regPath);
			// Missing values fall back to the defaults, and Convert.ToInt32 turns the stored DWORD
			// back into an int.
			var sortCol = Convert.ToInt32(regKey.GetValue("SortedColumn", defSortColumn));
			state.mSortColumn = sortCol;
			var sortOrder = Convert.ToInt32(regKey.GetValue("SortedOrder", defSortOrder));
			state.mSortOrder = sortOrder;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Affects only splitter controls saved or loaded after the call.
		/// </summary>
		public void setSaveCollapseState([MarshalAs(UnmanagedType.U1)] bool bSave)
		{
			this.mSaveCollapsedState = bSave;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getSaveCollapseState()
		{
			return this.mSaveCollapsedState;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveString(string objName, string val)
		{
			if(null == objName)
			{
				GC.KeepAlive(this);
				return false;
			}
			var regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(m_regPath);
			regKey.SetValue(objName, val);
			GC.KeepAlive(this);
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadString(string objName, ref string val)
		{
			if(null == objName)
			{
				GC.KeepAlive(this);
				return false;
			}
			var regkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(m_regPath);
			// The default -1 is not a string, so a missing value, or one stored as a number, gives
			// null. val is then set to null and the method returns false.
			var value = regkey.GetValue(objName, -1) as string;
			val = value;
			if(null == value)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool loadInt(string objName, ref int val)
		{
			var regkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.m_regPath);
			// A missing value yields -1, and the method returns true in every case, so -1 is the
			// only sign that nothing was stored.
			var value = regkey.GetValue(objName, -1);
			val = Convert.ToInt32(value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool saveInt(string objName, ref int val)
		{
			var regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.m_regPath);
			regKey.SetValue(objName, val);
			GC.KeepAlive(this);
			return true;
		}

		private void init(BrxUiDialog parent, string registryPath)
		{
			this.m_allowSaveMinimized = false;
			this.m_parent = parent;
			// A path containing a backslash is taken as the full path under HKEY_CURRENT_USER; a
			// bare name is placed under a fixed base path. Both parent and registryPath are
			// dereferenced here, so neither may be null.
			if(registryPath.IndexOf("\\") >= 0)
			{
				this.m_regPath = registryPath;
			}
			else
			{
				this.m_regPath = string.Format("SOFTWARE\\Autodesk\\BuildingbookRevit\\{0}{1}{2}", "27.0", "\\", registryPath);
			}
			this.m_bSuspended = false;
			// These four handlers drive all automatic saving and restoring.
			parent.FormClosing += this.OnFormClosing;
			parent.Resize += this.OnResize;
			parent.Move += this.OnMove;
			parent.Load += this.OnLoad;
			// Seeds the normal size in case the dialog closes before any Resize. The normal
			// position is not seeded and stays 0 until the first Move in Normal state.
			this.m_normalWidth = parent.Width;
			this.m_normalHeight = parent.Height;
			GC.KeepAlive(this);
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if(this.m_bSuspended)
			{
				return;
			}
			// Another FormClosing handler that ran earlier may have cancelled the close, and
			// nothing is saved for a close that does not happen.
			if(e.Cancel)
			{
				return;
			}
			// Only OK, Yes or No results are saved unless m_alwaysSave is set. Any other result,
			// such as Cancel, leaves the stored state untouched.
			if(this.m_parent.DialogResult != DialogResult.OK && this.m_parent.DialogResult != DialogResult.Yes && this.m_parent.DialogResult != DialogResult.No && !this.m_alwaysSave)
			{
				return;
			}
			// The bounds written here were recorded by OnMove and OnResize, not read from the form
			// at this point.
			var regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.m_regPath);
			regKey.SetValue("Left", this.m_normalLeft);
			regKey.SetValue("Top", this.m_normalTop);
			regKey.SetValue("Width", this.m_normalWidth);
			regKey.SetValue("Height", this.m_normalHeight);

			var parent = this.m_parent;
			if(null != parent && parent.Collapsible)
			{
				// Expanded is stored as 1 or 0. OnLoad reads it back with Convert.ToBoolean, where
				// any nonzero value means expanded.
				var expanded = this.m_parent.Expanded ? 1 : 0;
				regKey.SetValue("Expanded", expanded);
				var expandedKey = "ExpandedWidth";
				regKey.SetValue(expandedKey, this.m_parent.ExpandedWidth);
				var collapsedKey = "CollapsedWidth";
				regKey.SetValue(collapsedKey, this.m_parent.CollapsedWidth);
			}
			// m_windowState is the state seen at the last Move.
			if(!this.m_allowSaveMinimized && this.m_windowState == FormWindowState.Minimized)
			{
				this.m_windowState = FormWindowState.Normal;
			}
			regKey.SetValue("WindowState", (int)this.m_windowState);
			if(null != this.SaveStateEvent)
			{
				this.SaveStateEvent(this, regKey);
			}
			// Controls are saved after the window values, each into its own subkey.
			foreach(var ctrl in this.m_Controls)
			{
				this.saveControl(ctrl);
			}
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			if(this.m_bSuspended)
			{
				this.m_bSuspended = false;
				return;
			}
			// OpenSubKey gives null when nothing was ever saved. The window then keeps its current
			// bounds and only the controls are loaded.
			var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.m_regPath);
			if(null != regKey)
			{
				var left = Convert.ToInt32(regKey.GetValue("Left", this.m_parent.Left));
				var top = Convert.ToInt32(regKey.GetValue("Top", this.m_parent.Top));
				var width = Convert.ToInt32(regKey.GetValue("Width", this.m_parent.Width));
				var height = Convert.ToInt32(regKey.GetValue("Height", this.m_parent.Height));
				if(this.m_parent.Collapsible)
				{
					var expKey = "ExpandedWidth";
					this.m_parent.ExpandedWidth = Convert.ToInt32(regKey.GetValue(expKey, this.m_parent.ExpandedWidth));
					var collKey = "CollapsedWidth";
					this.m_parent.CollapsedWidth = Convert.ToInt32(regKey.GetValue(collKey, this.m_parent.CollapsedWidth));
					var expand = "Expanded";
					this.m_parent.Expanded = Convert.ToBoolean(regKey.GetValue(expand, this.m_parent.Expanded));
				}
				var windowKey = "WindowState";
				// The stored int unboxes directly to FormWindowState; the default is the form's
				// current state.
				var windowState = (FormWindowState)regKey.GetValue(windowKey, this.m_parent.WindowState);
				// Location and Size are set before WindowState, so a window restored as Maximized
				// returns to the saved normal bounds when it is restored.
				var loc = new Point(left, top);
				this.m_parent.Location = loc;
				var size = new Size(width, height);
				this.m_parent.Size = size;

				this.m_parent.WindowState = windowState;
				if(null != this.LoadStateEvent)
				{
					this.LoadStateEvent(this, regKey);
				}
			}
			// Controls are loaded even when no window key exists, and each handler supplies its
			// own defaults.
			foreach(var ctrl in this.m_Controls)
			{
				this.loadControl(ctrl);
			}
		}

		private void OnMove(object sender, EventArgs e)
		{
			// Only Normal-state positions are kept, so moving a maximized or minimized window does
			// not overwrite the bounds saved on close.
			if(this.m_parent.WindowState == FormWindowState.Normal)
			{
				if(!this.m_bSuspended)
				{
					this.m_normalLeft = this.m_parent.Left;
					this.m_normalTop = this.m_parent.Top;
				}
				else
				{
					// While suspended, a move in Normal state is undone by putting the window back
					// at the recorded position.
					this.m_parent.Left = this.m_normalLeft;
					this.m_parent.Top = this.m_normalTop;
				}
			}
			// Recorded on every Move, whatever the state, and written by OnFormClosing.
			this.m_windowState = this.m_parent.WindowState;
			GC.KeepAlive(this);
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			if(this.m_parent.WindowState == FormWindowState.Normal)
			{
				this.m_normalWidth = this.m_parent.Width;
				this.m_normalHeight = this.m_parent.Height;
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveGridCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var gridCtrl = ctrl as System.Windows.Forms.DataGridView;
			if(null == gridCtrl)
			{
				return false;
			}
			var columns = gridCtrl.Columns;
			// With no sorted column, both values are -1, which loadGridCtrl skips.
			if(null != gridCtrl.SortedColumn)
			{
				key.SetValue("SortedColumn", gridCtrl.SortedColumn.Index);
				key.SetValue("SortedOrder", (int)gridCtrl.SortOrder);
			}
			else
			{
				key.SetValue("SortedColumn", -1);
				key.SetValue("SortedOrder", -1);
			}

			var value = "";
			if(null == columns)
			{
				GC.KeepAlive(this);
				return true;
			}
			// Widths are listed in Columns collection order, not display order, e.g. "120,80,45".
			foreach(DataGridViewColumn column in columns)
			{
				if(null == column)
				{
					continue;
				}
				if(!string.IsNullOrEmpty(value))
				{
					value += ",";
				}
				var width = column.Width;
				value += width.ToString();
			}
			key.SetValue("ColumnWidths", value);
			value = "";
			// Each column's DisplayIndex, again in collection order, so loadGridCtrl can put entry
			// i back on column i.
			foreach(DataGridViewColumn column in columns)
			{
				if(null == column)
				{
					continue;
				}
				if(!string.IsNullOrEmpty(value))
				{
					value += ",";
				}
				var index = column.DisplayIndex;
				value += index.ToString();
			}
			key.SetValue("ColumnOrder", value);
			// The list of hidden columns always starts with "-123", which loadGridCtrl checks
			// before applying visibility. Each hidden column then appends its property Index, so
			// hidden columns with Index 4 and 7 give "-123,4,7". A hidden column whose Tag is not
			// such a property adds an empty entry.
			value = "-123";
			foreach(DataGridViewColumn column in columns)
			{
				if(null == column)
				{
					continue;
				}
				if(!column.Visible)
				{
					if(!string.IsNullOrEmpty(value))
					{
						value += ",";
					}
					var prop = column.Tag as BrxData.BrxProperties.BrxPropertyBase;
					if(null != prop)
					{
						value += prop.Index;
					}
				}
			}
			key.SetValue("ColumnVisibility", value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool savePropGridCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var propCtrl = ctrl as PropertyGrid;
			if(null == propCtrl)
			{
				return false;
			}
			// -1 is stored when the splitter cannot be read, and loadPropGridCtrl skips negative
			// values.
			var splitterPos = this.getPropertyGridSplitterPos(propCtrl);
			key.SetValue("PropGridSplitter", splitterPos);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Puts back what saveGridCtrl stored: widths and display order by column position, the
		/// hidden columns by their property Index (after the leading "-123"), and the sort.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadGridCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var gridCtrl = ctrl as System.Windows.Forms.DataGridView;
			if(null == gridCtrl)
			{
				return false;
			}
			var columns = gridCtrl.Columns;
			// A missing or non-string value becomes "", which splits into one empty entry that
			// TryParse rejects.
			var widths = ((key.GetValue("ColumnWidths", "") as string) ?? "").Split(',');
			var order = ((key.GetValue("ColumnOrder", "") as string) ?? "").Split(',');
			var hidden = ((key.GetValue("ColumnVisibility", "") as string) ?? "").Split(',');
			for(var i = 0; i < columns.Count; ++i)
			{
				int number;
				// Values are matched to columns by position. Widths of 0 or less and display
				// indexes outside the column range are skipped.
				if(i < widths.Length && int.TryParse(widths[i], out number) && number > 0)
				{
					columns[i].Width = number;
				}
				if(i < order.Length && int.TryParse(order[i], out number) && number >= 0 && number < columns.Count)
				{
					columns[i].DisplayIndex = number;
				}
				var prop = columns[i].Tag as BrxData.BrxProperties.BrxPropertyBase;
				// Split always yields at least one entry, so hidden[0] exists. Without the leading
				// "-123", visibility is left as it is. With it, a column is hidden exactly when
				// its property Index appears after that entry, so "-123,4,7" hides Index 4 and
				// shows Index 5.
				if(hidden[0] == "-123" && null != prop)
				{
					columns[i].Visible = Array.IndexOf(hidden, prop.Index.ToString(), 1) < 0;
				}
			}
			var sortColumn = Convert.ToInt32(key.GetValue("SortedColumn", -1));
			var sortOrder = Convert.ToInt32(key.GetValue("SortedOrder", -1));
			// SortedColumn is a collection index, so -1 or an index beyond the current columns
			// skips sorting. Only a stored Descending order sorts descending; anything else sorts
			// ascending.
			if(sortColumn >= 0 && sortColumn < columns.Count)
			{
				gridCtrl.Sort(columns[sortColumn], sortOrder == (int)SortOrder.Descending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadPropGridCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var propCtrl = ctrl as PropertyGrid;
			if(null == propCtrl)
			{
				return false;
			}
			// A missing value (-1) leaves the splitter where it is.
			var splitterPos = Convert.ToInt32(key.GetValue("PropGridSplitter", -1));
			if(splitterPos >= 0)
			{
				setPropertyGridSplitterPos(propCtrl, splitterPos);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Reads the label column width from the grid's internal view (the non-public "gridView"
		/// field and its "labelWidth" field), the width setPropertyGridSplitterPos moves; -1 when
		/// the framework has no such members.
		/// </summary>
		private int getPropertyGridSplitterPos(PropertyGrid propGrid)
		{
			var gridView = typeof(PropertyGrid).GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(propGrid);
			var labelWidth = gridView?.GetType().GetField("labelWidth", BindingFlags.NonPublic | BindingFlags.Instance);
			if(null == labelWidth)
			{
				return -1;
			}
			return Convert.ToInt32(labelWidth.GetValue(gridView));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadTextBoxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var textCtrl = ctrl as System.Windows.Forms.TextBox;
			if(null == textCtrl)
			{
				return false;
			}

			// The default -1 is not a string, so a missing value leaves the text unchanged. The
			// method still returns true, so loadControl stops here for every TextBox.
			var textValue = key.GetValue("Text", -1) as string;
			if(textValue != null)
			{
				textCtrl.Text = textValue;
			}
			GC.KeepAlive(this);
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveSplitCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var splitCtrl = ctrl as System.Windows.Forms.SplitContainer;
			if(null == splitCtrl)
			{
				return false;
			}
			// The distance is always saved; the collapsed flag only when mSaveCollapsedState is
			// set.
			key.SetValue("Splitter Distance", splitCtrl.SplitterDistance);
			if(this.mSaveCollapsedState)
			{
				key.SetValue("Panel1 Collapsed", splitCtrl.Panel1Collapsed ? 1 : 0);
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadSplitCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var splitCtrl = ctrl as System.Windows.Forms.SplitContainer;
			if(null == splitCtrl)
			{
				return false;
			}
			var splitterDistance = Convert.ToInt32(key.GetValue("Splitter Distance", -1));
			// A stored 0 or a missing value (-1) keeps the current distance.
			if(splitterDistance > 0)
			{
				splitCtrl.SplitterDistance = splitterDistance;
			}

			// With collapse saving off, Panel1 is forced visible, so any collapse set elsewhere is
			// discarded on load.
			if(this.mSaveCollapsedState)
			{
				splitCtrl.Panel1Collapsed = Convert.ToInt32(key.GetValue("Panel1 Collapsed", 0)) != 0;
			}
			else
			{
				splitCtrl.Panel1Collapsed = false;
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveComboboxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var comboboxCtrl = ctrl as System.Windows.Forms.ComboBox;
			if(null == comboboxCtrl)
			{
				return false;
			}
			// Both the index and the text are saved. Loading prefers the text, which still matches
			// if items are reordered.
			key.SetValue("Selected Index", comboboxCtrl.SelectedIndex);
			key.SetValue("Selected Item", comboboxCtrl.Text);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadComboboxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var comboboxCtrl = ctrl as System.Windows.Forms.ComboBox;
			if(null == comboboxCtrl)
			{
				return false;
			}
			var selectedIndex = Convert.ToInt32(key.GetValue("Selected Index", -1));
			var selectedText = key.GetValue("Selected Item", comboboxCtrl.Text) as string;
			if(selectedText != null)
			{
				// An exact text match wins. Otherwise the saved index is used if it is within the
				// current items: with text "Metric" not found, saved index 2 and five items, index
				// 2 is selected.
				var foundIndex = comboboxCtrl.FindStringExact(selectedText);
				if(foundIndex >= 0)
				{
					comboboxCtrl.SelectedIndex = foundIndex;
					GC.KeepAlive(this);
					return true;
				}
			}
			if(comboboxCtrl.Items.Count > 0)
			{
				// Index 0, -1 or an out-of-range index selects the first item, so a combo box with
				// items always ends with a selection.
				if(selectedIndex > 0 && selectedIndex < comboboxCtrl.Items.Count)
				{
					comboboxCtrl.SelectedIndex = selectedIndex;
				}
				else
				{
					comboboxCtrl.SelectedIndex = 0;
				}
			}
			GC.KeepAlive(this);
			return true;
		}


		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveCheckboxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var checkboxCtrl = ctrl as System.Windows.Forms.CheckBox;
			if(null == checkboxCtrl)
			{
				return false;
			}
			var value = checkboxCtrl.Checked ? 1 : 0;
			key.SetValue("Checked", value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadCheckboxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var checkboxCtrl = ctrl as System.Windows.Forms.CheckBox;
			if(null == checkboxCtrl)
			{
				return false;
			}
			// -1 means no saved value. The method then returns false, and loadControl goes on to
			// the remaining handlers.
			var value = Convert.ToInt32(key.GetValue("Checked", -1));
			if(value >= 0)
			{
				var setValue = (value == 0) ? (byte)0 : (byte)1;
				var changeValue = setValue != 0;
				if(checkboxCtrl.Checked != changeValue)
				{
					checkboxCtrl.Checked = changeValue;
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveTextBoxCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var textboxCtrl = ctrl as System.Windows.Forms.TextBox;
			if(null == textboxCtrl)
			{
				return false;
			}
			var keyValue = "Text";
			key.SetValue(keyValue, textboxCtrl.Text);
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Reaches the grid's internal view through reflection on the non-public "gridView" field
		/// and its "MoveSplitterTo" method. Any missing step returns kFail instead of throwing, so a
		/// framework that renames these members only loses the splitter position. kOk is
		/// returned only after the invoke runs.
		/// </summary>
		private static ResultStatus setPropertyGridSplitterPos(PropertyGrid propGrid, int newPos)
		{
			var type = propGrid.GetType();
			if(null == type)
			{
				return ResultStatus.kFail;
			}
			var gridView = type.InvokeMember("gridView", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, propGrid, null);
			if(null == gridView)
			{
				return ResultStatus.kFail;
			}
			var viewType = gridView.GetType();
			if(null == viewType)
			{
				return ResultStatus.kFail;
			}
			var methodInfo = viewType.GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
			if(null == methodInfo)
			{
				return ResultStatus.kFail;
			}
			var pos = new object[]
			{
				newPos
			};
			methodInfo.Invoke(gridView, pos);
			return ResultStatus.kOk;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveExpandableGroupCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var groupCtrl = ctrl as BrxUiExpandableGroupBox;
			if(null == groupCtrl)
			{
				return false;
			}
			var keyValue = "Collapsed";
			var value = groupCtrl.Collapsed ? 1 : 0;
			key.SetValue(keyValue, value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadExpandableGroupCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var groupCtrl = ctrl as BrxUiExpandableGroupBox;
			if(null == groupCtrl)
			{
				return false;
			}
			// -1 means nothing saved and returns false, as with the checkbox. A stored nonzero
			// value calls collapse(), and zero calls expand().
			var value = Convert.ToInt32(key.GetValue("Collapsed", -1));
			if(value >= 0)
			{
				var isCollapsed = (value == 0) ? (byte)0 : (byte)1;
				if(isCollapsed != 0)
				{
					groupCtrl.collapse();
				}
				else
				{
					groupCtrl.expand();
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool saveTrackbarCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var trackBarCtrl = ctrl as System.Windows.Forms.TrackBar;
			if(null == trackBarCtrl)
			{
				return false;
			}
			var keyValue = "Position";
			key.SetValue(keyValue, trackBarCtrl.Value);
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool loadTrackbarCtrl(Control ctrl, Microsoft.Win32.RegistryKey key)
		{
			var trackBarCtrl = ctrl as System.Windows.Forms.TrackBar;
			if(null == trackBarCtrl)
			{
				return false;
			}
			// A missing value (-1) returns false and leaves the trackbar alone. A stored value
			// outside Minimum..Maximum makes the Value setter throw ArgumentOutOfRangeException.
			var value = Convert.ToInt32(key.GetValue("Position", -1));
			if(value >= 0)
			{
				trackBarCtrl.Value = value;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Signature of LoadStateEvent and SaveStateEvent. The sender is this BrxWindowState, and
		/// key is the window's own registry key.
		/// </summary>
		public delegate void WindowStateDelegate(object sender, Microsoft.Win32.RegistryKey key);
	}
}
