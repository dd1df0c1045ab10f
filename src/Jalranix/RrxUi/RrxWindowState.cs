#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using Jalranix.RrxEnums;
using System.Reflection;
using Jalranix.RrxUtils;

//	Using a system registry path this class will load and save the Winodow State for a given
//	dialog. When one of these classes is instatiated it can save the state of any controls
//	that have been added to it. The controls that are supported for state saving and loading
//	are the following: DataGridView, PropertyGrid, SplitContainer, and ComboBoxes
//	you can either call saveControl manually to save the controls state, or you can call
//	AddControlForAutoSave to have the control added to the list of controls to be saved
//	and loaded automatically when the window itself is saved and loaded.

namespace Jalranix.RrxUi
{
    public partial class RrxWindowState
    {

        private List<Control> m_Controls = new List<Control>();

        private WindowStateDelegate LoadStateEvent;
        private WindowStateDelegate SaveStateEvent;

        private bool m_allowSaveMinimized = false;
        private int m_normalHeight;
        private int m_normalLeft;
        private int m_normalTop;
        private int m_normalWidth;
        private bool m_alwaysSave;
        private RrxUiDialog m_parent;
        private string m_regPath;

        private FormWindowState m_windowState;
        public delegate void WindowStateDelegate(object sender, RegistryKey key);
        private bool m_bSuspended;

        //-----------------------------------------------------------------------------
        //RrxWindowState::RrxWindowState
        //        Purpose: Construct by passing in a parent window to Load and Save the
        //                 state of the window using a registry path. If the registry path
        //                 passed in contains any '\' then I assume it is a full path, and
        //                 it will be used as is. If there are no '\'s in regPath then
        //                 I will assume it is a sub path under the help path in the utilities
        //                 registry.
        //         Inputs: RrxUiDialog parent: This is the dialog you wish to Load and Save.
        //                 string regPath: Full registy path, or not.
        //                 bool alwaysSave: Optional value that will save the data even
        //                                  if result of the dialog is Cancel.
        //        Outputs: success
        //----*********************************************************-----

        public RrxWindowState(RrxUiDialog parent, string registryPath, bool alwaysSave)
        {
            init(parent, registryPath);
            m_alwaysSave = alwaysSave;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::RrxWindowState
        //        Purpose: Construct by passing in a parent window to Load and Save the
        //                 state of the window using a registry path. If the registry path
        //                 passed in contains any '\' then I assume it is a full path, and
        //                 it will be used as is. If there are no '\'s in regPath then
        //                 I will assume it is a sub path under the help path in the utilities
        //                 registry. This will only save the state of the window when the
        //                 dialog result is OK.
        //         Inputs: RrxUiDialog parent: This is the dialog you wish to Load and Save.
        //                 string regPath: Full registy path, or not.
        //        Outputs: success
        //----*********************************************************-----

        public RrxWindowState(RrxUiDialog parent, string registryPath)
        {
            init(parent, registryPath);
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::RrxWindowState
        //        Purpose: init. mem.
        //----*********************************************************-----

        public RrxWindowState()
        {
            m_allowSaveMinimized = false;
            m_bSuspended = false;
            m_alwaysSave = false;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::AddControlForAutoSave
        //        Purpose: When this window is told to load or save the window state, this
        //                 control is saved and loaded at the same time. If the control
        //                 being passed is null, then this is a noop.
        //         Inputs: Control ctrl: This is the control you want to add to list of
        //                               controls to save and load when this.SaveWindowState
        //                                         and   this.loadWindowState
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:28) : Added GC check.
        //----*********************************************************-----

        public void AddControlForAutoSave(Control ctrl)
        {
            // Null is ignored; the same control added twice is saved and loaded twice.
            if (ctrl != null)
            {
                m_Controls.Add(ctrl);
            }

            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::suspendSave
        //        Purpose: Temporarily disable saving
        //----*********************************************************-----

        public void suspendSave()
        {
            m_bSuspended = true;
        }
        
        //-----------------------------------------------------------------------------
        //RrxWindowState::restartSave
        //        Purpose: re-enable saving after being suspended
        //----*********************************************************-----

        public void restartSave()
        {
            m_bSuspended = false;
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::saveControl
        //        Purpose: This will save a control out to a registry, so that it can later 
        //                 be loaded with the same settings. This currently supports the following
        //                 control types: DataGridView, PropertyGrid, SplitContainer, ComboBox,
        //                                Checkbox, and Textbox.
        //                 I will create a registry sub folder with the same name as the control
        //                 you are saving passed to it. I will save more than 1 state in this
        //                 registry folder, so there you will be able to get at more than 1
        //                 setting from this control's registry folder.
        //         Inputs: Control ctrl: The control you wish to save.
        //        Outputs: True if successful.
        //----*********************************************************-----

        public bool saveControl(Control ctrl)
        {
            if (null == ctrl)
            {
                return false;
            }


            // The subkey is the control name plus "_" and Tag when Tag is a string, for example
            // "grid1_A" for name grid1 and Tag "A", so controls with the same name can be kept
            // apart by Tag.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + ctrl.Name+((ctrl.Tag!=null && ctrl.Tag.GetType()==typeof(string))? "_" + (string)ctrl.Tag : "" )))
            {
                // The savers are tried in order and the first that recognises the control type
                // wins; every one returns false on a type mismatch, so the order only matters for
                // types that derive from more than one of these.
                if (!saveGridCtrl(ctrl, key))
                {
                    if (!savePropGridCtrl(ctrl, key))
                    {
                        if (!saveSplitCtrl(ctrl, key))
                        {
                            if (!saveComboboxCtrl(ctrl, key))
                            {
                                if (!saveCheckboxCtrl(ctrl, key))
                                {
                                    if (!saveTextBoxCtrl(ctrl, key))
                                    {
                                        if (!saveExpandableGroupCtrl(ctrl, key))
                                        {
                                            if (!saveTrackbarCtrl(ctrl, key))
                                            {
                                                // False means no saver handled the type; the subkey
                                                // has still been created empty.
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadControl
        //        Purpose: This will load a control out from a registry, so that it has the same settings
        //                 that were saved out with saveControl(). This currently supports the following
        //                 control types: DataGridView, PropertyGrid, SplitContainer, ComboBox,
        //                                Checkbox, and Textbox.
        //                 I will create a registry sub folder with the same name as the control
        //                 you are saving passed to it and load the settings from there. Make sure that
        //                 the name of the control and the name it was saved under are the same or you
        //                 will not get the settings you save.
        //         Inputs: Control ctrl: The control you wish to load.
        //        Outputs: True if successful.
        //----*********************************************************-----

        public bool loadControl(Control ctrl)
        {
            if (null == ctrl)
            {
                return false;
            }

            // CreateSubKey is used even for loading, so loading a control creates its subkey if it
            // is missing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + ctrl.Name + ((ctrl.Tag != null && ctrl.Tag.GetType() == typeof(string)) ? "_" + (string)ctrl.Tag : "")))
            {

                if (!loadGridCtrl(ctrl, key))
                {
                    if (!loadPropGridCtrl(ctrl, key))
                    {
                        if (!loadSplitCtrl(ctrl, key))
                        {
                            if (!loadComboboxCtrl(ctrl, key))
                            {
                                // loadCheckboxCtrl, loadExpandableGroupCtrl and loadTrackbarCtrl
                                // also return false when no value was stored, so a stored-nothing
                                // control falls through the remaining loaders and loadControl
                                // returns false.
                                if (!loadCheckboxCtrl(ctrl, key))
                                {
                                    if (!loadTextBoxCtrl(ctrl, key))
                                    {
                                        if (!loadExpandableGroupCtrl(ctrl, key))
                                        {
                                            if (!loadTrackbarCtrl(ctrl, key))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;

        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveIntArrToReg
        //        Purpose: Save an int array out to the given regPath and subKey.
        //         Inputs: string regPath: Path of key to create in System Registry
        //                 string regSubKey: Sub key in above path to save int array.
        //                 List<int> arr: Int list to save out.
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:28) : Added GC check.
        //----*********************************************************-----

        public bool saveIntArrToReg(string regPath, string regSubKey, List<int> arr)
        {
            if (arr == null)
            {
                return false;
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                String strList = "";

                int i = 0;

                // The list is joined with commas and no trailing comma, for example [100, 80, 40]
                // is stored as "100,80,40"; an empty list stores an empty string.
                if (0 < arr.Count)
                {
                    do
                    {
                        if (!String.IsNullOrEmpty(strList))
                            strList = strList + ",";
                        strList = strList + arr[i];
                        ++i;
                    }
                    while (i < arr.Count);
                }

                key.SetValue(regSubKey, strList);

            }

            GC.KeepAlive(this);
            return true;
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::saveStringToReg
        //        Purpose: Save a string value out to the given regPath and subKey.
        //         Inputs: string regPath: Path of key to create in System Registry
        //                 string regSubKey: Sub key in above path to save int array.
        //                 string value: Save this string out.
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:29) : Added GC call.
        //----*********************************************************-----

        public bool saveStringToReg(string regPath, string regSubKey, string value)
        {
            // An empty or null string is not written, so a previously stored value stays and false
            // is returned.
            if (String.IsNullOrEmpty(value))
            {
                GC.KeepAlive(this);
                return false;
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                key.SetValue(regSubKey, value);
            }

            GC.KeepAlive(this);
            return true;

        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadStringFromReg
        //        Purpose: Load a string value out from the given regPath and subKey.
        //         Inputs: string regPath: Path of key to create in System Registry
        //                 string regSubKey: Sub key in above path to save int array.
        //                 ref string value: Load this string out.
        //                 string defValue: Default value to use.
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:29) : Changed type from string to object, and
        //                                    added GC check.
        //----*********************************************************-----

        public bool loadStringFromReg(string regPath, string regSubKey, ref string value, string defValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                object regValue = key.GetValue(regSubKey);
                if (regValue != null)
                {
                    // A non-string value under this name throws here rather than returning false;
                    // defValue is never used and value is left unchanged when nothing is found.
                    string strValue = (string)regValue;
                    if (strValue != null)
                    {
                        value = strValue;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveGridStateToReg
        //        Purpose: Save the given RrxDataGridViewState out to the given reg path.
        //                 The state of the grid is defined by the column widths and the 
        //                 sorted column. If more states are needed, than simply use
        //                 different regPaths. All regPaths given are sub paths from the
        //                 RrxWindowState regPath.
        //         Inputs: string regPath: Path of new sub key to create.
        //                 string subKey: Sub key to save variables out to.
        //                 RrxDataGridViewState state: State of the grid.
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:29) : Added GC call.
        //----*********************************************************-----

        public bool saveGridStateToReg(string regPath, string subKey, RrxDataGridViewState state)
        {
            if (state == null)
            {
                return false;
            }

            // Column widths go under subKey, while the sort column and order always use the fixed
            // names SortedColumn and SortedOrder in the same key, so two grids sharing regPath
            // overwrite each other's sort.
            saveIntArrToReg(regPath, subKey, state.mColWidths);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                key.SetValue("SortedColumn", state.mSortColumn);
                key.SetValue("SortedOrder", state.mSortOrder);
            }

            GC.KeepAlive(this);
            return true;
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::loadGridStateFromReg
        //        Purpose: Load the given RrxDataGridViewState in from the given reg path.
        //                 The state of the grid is defined by the column widths and the 
        //                 sorted column. If more states are needed, than simply use
        //                 different regPaths. All regPaths given are sub paths from the
        //                 RrxWindowState regPath.
        //         Inputs: string regPath: Path of new sub key to create.
        //                 string subKey: Sub key to save variables out to.
        //                 ref RrxDataGridViewState state: State of the grid.
        //                 string defColWidths: Default widths for the columns.
        //                 int defSortColumn: Default column to sort.
        //                 int defSortOrder: Default sort order.
        //        Outputs: success
        //----*********************************************************-----

        public bool loadGridStateFromReg(string regPath, string subKey, 
            ref RrxDataGridViewState state, string defColWidths, int defSortColumn, int defSortOrder)
        {
            int value;
            RrxDataGridViewState s = state;

            if (s == null)
            {
                return false;
            }

            // s.mColWidths is passed by ref, so the list on the caller's state object may be
            // replaced.
            loadIntArrFromReg(regPath, subKey, ref s.mColWidths, defColWidths);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                // Defaults apply only when the value is absent; a stored non-integer value throws
                // here.
                value = (int)key.GetValue("SortedColumn", defSortColumn);
                state.mSortColumn = value;
                value = (int)key.GetValue("SortedOrder", defSortOrder);
                state.mSortOrder = value;


            }

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::init
        //        Purpose: Init the parent and register path member variables along with
        //                 setting up all the needed event handlers. Note that if the
        //                 regPath contains '\' then it is a full path, and will not contain
        //                 the User Registry Path at the beginning. If the path does not
        //                 contain any '\' I will add the User's registry path to the beginning.
        //         Inputs: RrxUiDialog parent: Dialog Window to use as parent.
        //                 string regPath: Use the given regPath. See above for full path information.
        //        Outputs: N/A
        //----*********************************************************-----

        private void init(RrxUiDialog parent, string registryPath)
        {
            m_allowSaveMinimized = false;
            m_parent = parent;
            // Any backslash makes the path absolute under HKEY_CURRENT_USER; with none, for
            // example "MyDlg", it becomes RrxUtilDb.getRegistryPath() + "\MyDlg".
            if (registryPath.IndexOf(@"\") >= 0)
            {
                m_regPath = registryPath;
            }
            else
            {
                m_regPath = RrxUtilDb.getRegistryPath() + @"\" + registryPath;
            }
            m_bSuspended = false;
            // The handlers keep this instance reachable from the parent, so it lives as long as
            // the dialog and is not collected early.
            parent.FormClosing += OnFormClosing;
            parent.Resize += OnResize;
            parent.Move += OnMove;
            parent.Load += OnLoad;
            // Width and Height start from the parent so that a dialog closed without any resize
            // still saves its real size; Left and Top start at 0 until the first Move.
            m_normalWidth = parent.Width;
            m_normalHeight = parent.Height;
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::OnFormClosing
        //        Purpose: If we are suspended, this event will not be triggered.
        //                 This is where the window state is written out to the given parent window
        //                 if the result of the dialog is OK. And if the auto save dp is true the
        //                 settings will be saved out regardless of the dialog result.
        //         Inputs: Standard event inputs: 
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:30) : Changed RrxUiWindow to RrxUiDialog
        //----*********************************************************-----

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Nothing is written when another handler has already cancelled the close, or when
            // saving is suspended.
            if (!m_bSuspended && !e.Cancel)
            {
                // OK and Yes results save; any other result saves only when m_alwaysSave is set.
                if (m_parent.DialogResult == DialogResult.OK ||
                    m_parent.DialogResult == DialogResult.Yes ||
                    m_alwaysSave)
                {
                    // Left, Top, Width and Height come from the fields kept by OnMove and
                    // OnResize, which only update in Normal state, so a maximised window stores
                    // its last normal bounds.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath))
                    {
                        key.SetValue("Left", m_normalLeft);
                        key.SetValue("Top", m_normalTop);
                        key.SetValue("Width", m_normalWidth);
                        key.SetValue("Height", m_normalHeight);
                        RrxUiDialog parent = m_parent;
                        if (parent != null && parent.Collapsible)
                        {
                            key.SetValue("Expanded", m_parent.Expanded ? 1 : 0);
                            key.SetValue("ExpandedWidth", m_parent.ExpandedWidth);
                            key.SetValue("CollapsedWidth", m_parent.CollapsedWidth);
                        }
                        // A minimised window is stored as Normal unless m_allowSaveMinimized is
                        // set, so the dialog never reopens minimised by default.
                        if (!m_allowSaveMinimized && m_windowState == FormWindowState.Minimized)
                        {
                            m_windowState = FormWindowState.Normal;
                        }
                        key.SetValue("WindowState", (int)m_windowState);

                        // SaveStateEvent receives the open root key, so a handler can write extra
                        // values beside the window bounds before the key is closed.
                        if (SaveStateEvent != null)
                        {
                            SaveStateEvent(this, key);
                        }

                        // Go through all the controls we know of and save them out as well.
                        foreach (Control ctrl in m_Controls)
                        {
                            this.saveControl(ctrl);
                        }
                    }
                }
            }
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::OnLoad
        //        Purpose: This will Load in the given state for the controlling dialog at
        //                 the given registry path. If the window is suspended, then this will
        //                 not trigger.
        //         Inputs: Standard event handlers:
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:35) : Changed RrxUiWindow to RrxUiDialog
        //----*********************************************************-----

        private void OnLoad(object sender, EventArgs e)
        {
            // A suspended instance skips one load and then clears the flag, so only the first Load
            // after suspendSave is skipped and saving is enabled again.
            if (m_bSuspended)
            {
                m_bSuspended = false;
            }
            else
            {
                // OpenSubKey returns null when nothing was ever saved, so the window keeps its
                // designer bounds on first use, but the registered controls below are still
                // loaded.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_regPath))
                {
                    if (key != null)
                    {
                        // These casts assume REG_DWORD values; a value of another type stored
                        // under these names throws InvalidCastException.
                        int left = (int)key.GetValue("Left", m_parent.Left);
                        int top = (int)key.GetValue("Top", m_parent.Top);
                        int width = (int)key.GetValue("Width", m_parent.Width);
                        int height = (int)key.GetValue("Height", m_parent.Height);
                        RrxUiDialog parent = m_parent;
                        if (parent != null && parent.Collapsible)
                        {
                            m_parent.ExpandedWidth = (int)key.GetValue("ExpandedWidth", m_parent.ExpandedWidth);
                            m_parent.CollapsedWidth = (int)key.GetValue("CollapsedWidth", m_parent.CollapsedWidth);
                            // The stored Expanded value is 1 or 0; any non-zero number restores
                            // the dialog as expanded.
                            m_parent.Expanded = ((int)key.GetValue("Expanded", m_parent.Expanded ? 1 : 0) != 0) ? true : false;
                        }
                        // The stored integer is cast straight to FormWindowState, so a value
                        // outside the enum is applied as it stands.
                        FormWindowState windowState = (FormWindowState)key.GetValue("WindowState", (int)m_parent.WindowState);

                        Point point = new Point(left, top);
                        m_parent.Location = point;
                        Size size = new Size(width, height);
                        m_parent.Size = size;
                        // WindowState is set after Location and Size so that the restored normal
                        // bounds are in place before the window is maximised or minimised.
                        m_parent.WindowState = windowState;

                        if (LoadStateEvent != null)
                        {
                            LoadStateEvent(this, key);
                        }
                    }
                }

                // Next go through controls we have added, and try to load them in.
                foreach (Control ctrl in m_Controls)
                {
                    this.loadControl(ctrl);
                }
            }

        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::OnMove
        //        Purpose: Save the Window State out.
        //         Inputs: Standard event inputs: 
        //        Outputs: None
        //----*********************************************************-----

        private void OnMove(object sender, EventArgs e)
        {
            // Only Normal-state positions are recorded, so maximising or minimising does not
            // overwrite the bounds to be saved.
            if (m_parent.WindowState == FormWindowState.Normal)
            {
                if (!m_bSuspended)
                {
                    m_normalLeft = m_parent.Left;
                    m_normalTop = m_parent.Top;
                }
                else
                {
                    m_parent.Left = m_normalLeft;
                    m_parent.Top = m_normalTop;
                }
            }
            // The last seen state is kept here, not read on closing, so OnFormClosing saves the
            // state as of the most recent move.
            m_windowState = m_parent.WindowState;
            GC.KeepAlive(this);
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::OnResize
        //        Purpose: Save out the size of the window
        //         Inputs: Standard event inputs: 
        //        Outputs: None
        //----*********************************************************-----

        private void OnResize(object sender, EventArgs e)
        {
            // Maximised and minimised sizes are ignored so that the saved size is the restorable
            // normal size.
            if (m_parent.WindowState == FormWindowState.Normal)
            {
                m_normalWidth = m_parent.Width;
                m_normalHeight = m_parent.Height;
            }
            GC.KeepAlive(this);
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::saveGridCtrl
        //        Purpose: Save out a data grid view control
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:35) : Added GC call when successful
        //----*********************************************************-----

        private bool saveGridCtrl(Control ctrl, RegistryKey key)
        {
            DataGridView dataGridView = ctrl as DataGridView;

            if (null == dataGridView)
            {
                return false;
            }

            DataGridViewColumnCollection columns
                = dataGridView.Columns;

            // With no sorted column both values are stored as -1, so a load can tell an unsorted
            // grid apart.
            if (null != dataGridView.SortedColumn)
            {
                key.SetValue("SortedColumn",
                    dataGridView.SortedColumn.Index);
                key.SetValue("SortedOrder",
                    (int)dataGridView.SortOrder);
            }
            else
            {
                key.SetValue("SortedColumn", -1);
                key.SetValue("SortedOrder", -1);
            }

            String wdths = "";

            if (columns == null)
            {
                GC.KeepAlive(this);
                return true;
            }

            // Widths are stored in collection order, not display order, so restoring depends on
            // the same column order.
            foreach (DataGridViewColumn column in columns)
            {
                if (column == null)
                {
                    continue;
                }
                if (!String.IsNullOrEmpty(wdths))
                    wdths = wdths + ",";
                int nWidth = column.Width;
                wdths = wdths + nWidth.ToString();
            }

            key.SetValue("ColumnWidths", wdths);
            GC.KeepAlive(this);
            return true;
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::savePropGridCtrl
        //        Purpose: Not sure
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:35) : Added GC call when successful
        //----*********************************************************-----

        private bool savePropGridCtrl(Control ctrl, RegistryKey key)
        {
            PropertyGrid propGrid = ctrl as PropertyGrid;

            if (null == propGrid)
            {
                return false;
            }

            int pos = getPropertyGridSplitterPos(propGrid);
            key.SetValue("PropGridSplitter", pos);

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadTextBoxCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:35) : Added GC call when successful
        //----*********************************************************-----

        private bool loadTextBoxCtrl(Control ctrl, RegistryKey key)
        {
            String strValue;
            TextBox textBox = ctrl as TextBox;

            if (null == textBox)
            {
                return false;
            }

            // The default is -1 so that a missing or non-string value yields null through the
            // as-cast and the current text is kept.
            strValue = key.GetValue("Text", -1) as String;
            if (strValue != null)
            {
                textBox.Text = strValue;
            }

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveSplitCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:35) : Added GC call when successful
        //----*********************************************************-----

        private bool saveSplitCtrl(Control ctrl, RegistryKey key)
        {
            SplitContainer split = ctrl as SplitContainer;

            if (null == split)
            {
                return false;
            }

            key.SetValue("Splitter Distance", split.SplitterDistance);

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadSplitCtrl
        //        Purpose: Load a split control's state in from the given registry key.
        //         Inputs: Control ctrl, RegistryKey key
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:35) : Added GC call when successful
        //----*********************************************************-----

        private bool loadSplitCtrl(Control ctrl, RegistryKey key)
        {
            int value;
            SplitContainer split = ctrl as SplitContainer;

            if (null == split)
            {
                return false;
            }

            // Only positive distances are applied; a missing value reads as -1 and zero is skipped
            // too, so the designer distance remains.
            value = (int)key.GetValue("Splitter Distance", -1);
            if (value > 0)
            {
                split.SplitterDistance = value;
            }

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveComboboxCtrl
        //        Purpose: Not Sure
        //         Inputs: Control ctrl, RegistryKey key
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:36) : Added GC call when successfull
        //----*********************************************************-----

        private bool saveComboboxCtrl(Control ctrl, RegistryKey key)
        {
            ComboBox combo = ctrl as ComboBox;

            if (null == combo)
            {
                return false;
            }

            key.SetValue("Selected Index", combo.SelectedIndex);
            // Both the index and the visible text are stored; on load the text is matched first,
            // so a reordered item list still selects the right item.
            key.SetValue("Selected Item", combo.Text);

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadComboboxCtrl
        //        Purpose: Not Sure
        //         Inputs: Control ctrl, RegistryKey key
        //        Outputs: success
        //      Rev. List: 9/24/2012 (6:36) : Added GC call when successfull
        //----*********************************************************-----

        private bool loadComboboxCtrl(Control ctrl, RegistryKey key)
        {
            int value;
            ComboBox combo = ctrl as ComboBox;

            if (null == combo)
            {
                return false;
            }

            // A value under this name that is not an integer throws InvalidCastException.
            value = (int)key.GetValue("Selected Index", -1);
            String strValue = key.GetValue("Selected Item", combo.Text) as String;
            if (strValue != null)
            {
                int index = combo.FindStringExact(strValue);
                if (index >= 0)
                {
                    combo.SelectedIndex = index;
                }
                else if (combo.Items.Count > 0)
                {
                    // Index 0 is not taken from the stored index; it falls to the default branch,
                    // which also selects 0, so the result is the same.
                    if (value > 0 && value < combo.Items.Count)
                        combo.SelectedIndex = value;
                    else
                        combo.SelectedIndex = 0;
                }
            }
            else if (combo.Items.Count > 0)
            {
                if (value > 0 && value < combo.Items.Count)
                    combo.SelectedIndex = value;
                else
                    combo.SelectedIndex = 0;
            }

            GC.KeepAlive(this);
            return true;

        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveCheckboxCtrl
        //        Purpose: Not Sure
        //         Inputs: Control ctrl, RegistryKey key
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:36) : added GC call when successful
        //----*********************************************************-----

        private bool saveCheckboxCtrl(Control ctrl, RegistryKey key)
        {
            CheckBox checkBox = ctrl as CheckBox;

            if (null == checkBox)
            {
                return false;
            }

            int value = (checkBox.Checked) ? 1 : 0;
            key.SetValue("Checked", value);
            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadCheckboxCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //----*********************************************************-----

        private bool loadCheckboxCtrl(Control ctrl, RegistryKey key)
        {
            bool newValue;
            CheckBox checkBox = ctrl as CheckBox;

            if (null == checkBox)
            {
                return false;
            }

            // -1 marks "never saved"; only 0 or 1 from saveCheckboxCtrl are expected.
            int value = (int)key.GetValue("Checked", -1);
            if (value >= 0)
            {
                newValue = (value != 0) ? true : false;
                // The box is first set to the opposite value so that the final assignment always
                // changes Checked and raises CheckedChanged, even when the stored value equals the
                // current one.
                if (checkBox.Checked == newValue)
                {
                    // Raise the other event so they don't both fire.
                    checkBox.Checked = (!newValue) ? true : false;
                }
                checkBox.Checked = newValue;
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveTextBoxCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //----*********************************************************-----

        private bool saveTextBoxCtrl(Control ctrl, RegistryKey key)
        {
            TextBox textBox = ctrl as TextBox;

            if (null == textBox)
            {
                return false;
            }

            key.SetValue("Text", textBox.Text);

            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveExpandableGroupCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //----*********************************************************-----

        private bool saveExpandableGroupCtrl(Control ctrl, RegistryKey key)
        {
            RrxUiExpandableGroupBox expandableGroup = ctrl as RrxUiExpandableGroupBox;

            if (null == expandableGroup)
            {
                return false;
            }
            int value = (expandableGroup.Collapsed) ? 1 : 0;
            key.SetValue("Collapsed", value);
            GC.KeepAlive(this);
            return true;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::loadExpandableGroupCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //----*********************************************************-----

        private bool loadExpandableGroupCtrl(Control ctrl, RegistryKey key)
        {
            RrxUiExpandableGroupBox expandableGroup = ctrl as RrxUiExpandableGroupBox;

            if (null == expandableGroup)
            {
                return false;
            }

            // -1 marks "never saved", in which case the group keeps its current state and false is
            // returned.
            int value = (int)key.GetValue("Collapsed", -1);
            if (value >= 0)
            {
                if (value != 0)
                {
                    expandableGroup.collapse();
                }
                else
                {
                    expandableGroup.expand();
                }

                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::saveTrackbarCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key
        //        Outputs: None
        //      Rev. List: 9/24/2012 (6:37) : added GC call when successful
        //----*********************************************************-----

        private bool saveTrackbarCtrl(Control ctrl, RegistryKey key)
        {
            TrackBar trackbar = ctrl as TrackBar;

            if (null == trackbar)
            {
                return false;
            }


            key.SetValue("Position", trackbar.Value);

            GC.KeepAlive(this);
            return true;
        }


        //-----------------------------------------------------------------------------
        //RrxWindowState::loadTrackbarCtrl
        //        Purpose:
        //         Inputs: Control ctrl, RegistryKey key:
        //        Outputs: None
        //----*********************************************************-----

        private bool loadTrackbarCtrl(Control ctrl, RegistryKey key)
        {
            int value;
            TrackBar trackbar = ctrl as TrackBar;

            if (null == trackbar)
            {
                return false;
            }

            // A stored value outside Minimum..Maximum makes the TrackBar setter throw
            // ArgumentOutOfRangeException.
            value = (int)key.GetValue("Position", -1);
            if (value >= 0)
            {
                trackbar.Value = value;
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------------------
        //RrxWindowState::setPropertyGridSplitterPos
        //        Purpose:  Test code of how to set the Splitter position on a propGrid.
        //         Inputs: PropertyGrid propGrid, int newPos:
        //        Outputs: ResultStatus
        //----*********************************************************-----

        static private ResultStatus setPropertyGridSplitterPos(PropertyGrid propGrid, int newPos)
        {
            // GetType never returns null on an instance, so this check always passes; a null
            // propGrid throws before it.
            Type propGridType = propGrid.GetType();
            if (propGridType == null)
            {
                return ResultStatus.kFail;
            }

            // get private field of PropertyGrid containing the GridView.
            Object gridView = propGridType.InvokeMember("gridView",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
                        null, propGrid, null);
            if (gridView == null)
                return ResultStatus.kFail;

            Type gridViewType = gridView.GetType();
            if (gridViewType == null)
            {
                return ResultStatus.kFail;
            }

            // get private method of GridView that moves the splitter.
            MethodInfo moveSplitterTo = gridViewType.GetMethod("MoveSplitterTo",
                            BindingFlags.Instance | BindingFlags.NonPublic);
            if (moveSplitterTo == null)
            {
                return ResultStatus.kFail;
            }

            // "invoke" that MoveSplitterTo method to set the position of the splitter.
            Object[] args = { newPos };
            // MoveSplitterTo is reached through reflection on a non-public member, so a change to
            // PropertyGrid internals makes this throw or return kFail rather than fail to
            // compile.
            moveSplitterTo.Invoke(gridView, args);
            return ResultStatus.kOk;
        }
    }

    public partial class RrxWindowState
    {
        public bool AllowSaveMinimized { get { return m_allowSaveMinimized; } set { m_allowSaveMinimized = value; } }
        public RrxUiDialog Parent { get { return m_parent; } set { m_parent = value; } }
        public string RegistryPath { get { return m_regPath; } set { m_regPath = value; } }
    }
}
