/*
 * Persists a form's last normal-state bounds, its window state and the layout of registered grids
 * and splitters in the current user's registry, and restores them when the form loads. The
 * constructor hooks the form's Load, Move, Resize and FormClosing events. Move and Resize keep the
 * last Normal-state position and size in fields, so a window closed while maximized still saves
 * bounds it can be restored to. On closing, those fields go to the form's key, and each registered
 * control writes to a sub key built by controlPath. Load reads the same keys back, so controls
 * must be registered before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Jalranix.DrxUi
{
    /// <summary>
    /// Loads and saves a dialog's bounds and the state of its registered controls (grid column
    /// widths, splitter distance) under a registry path.
    /// </summary>
    public class DrxWindowState
    {
        /// <summary>
        /// Each control's key comes from its Name and optional string Tag, so two controls with the
        /// same name and tag share one key.
        /// </summary>
        private readonly List<Control> m_Controls = new List<Control>();
        private Form m_parent;
        private string m_regPath;
        /// <summary>
        /// Set by suspendSave. It blocks saving on close and makes the next load be skipped; that
        /// load also clears it.
        /// </summary>
        private bool m_bSuspended;
        private bool m_bSaveCollapseState;
        /// <summary>
        /// These are the last bounds seen while the window was Normal. They, not the current
        /// bounds, are what gets saved.
        /// </summary>
        private int m_normalLeft;
        private int m_normalTop;
        private int m_normalWidth;
        private int m_normalHeight;
        /// <summary>
        /// Updated only in OnMove, so it holds the state as of the last move event.
        /// </summary>
        private FormWindowState m_windowState;

        /// <summary>
        /// A path with a backslash is taken as it stands under HKEY_CURRENT_USER; otherwise it is
        /// a sub key of the Area Calculation settings.
        /// </summary>
        public DrxWindowState(DrxUiDialog parent, string registryPath)
        {
            m_parent = parent;
            // For example, a plain name such as "Main" is appended to the fixed settings path,
            // while any path containing a backslash is opened unchanged.
            m_regPath = (registryPath.IndexOf(@"\") >= 0) ? registryPath : @"SOFTWARE\Autodesk\AreabookRevit\27.0\" + registryPath;
            parent.FormClosing += OnFormClosing;
            parent.Resize += OnResize;
            parent.Move += OnMove;
            parent.Load += OnLoad;
            // Size starts from the form's current size, so a dialog closed without any
            // Normal-state resize still saves usable dimensions. Position stays at 0,0 until a
            // move is recorded.
            m_normalWidth = parent.Width;
            m_normalHeight = parent.Height;
        }

        /// <summary>
        /// Leaves every field at its default and hooks no events, so this instance never loads or
        /// saves anything.
        /// </summary>
        public DrxWindowState()
        {
        }

        /// <summary>The control is saved and loaded with the window; null is ignored.</summary>
        public void AddControlForAutoSave(Control ctrl)
        {
            if (ctrl != null)
            {
                m_Controls.Add(ctrl);
            }
        }

        /// <summary>Temporarily disable saving.</summary>
        public void suspendSave()
        {
            m_bSuspended = true;
        }

        /// <summary>Whether a splitter's collapsed first panel is saved and restored too.</summary>
        public void setSaveCollapseState(bool bSave)
        {
            m_bSaveCollapseState = bSave;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved only when the dialog closes with OK or Yes, and saving is not suspended.
            if (m_bSuspended || e.Cancel ||
                (m_parent.DialogResult != DialogResult.OK && m_parent.DialogResult != DialogResult.Yes))
            {
                return;
            }
            // CreateSubKey opens the key, or creates it if it is absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath))
            {
                key.SetValue("Left", m_normalLeft);
                key.SetValue("Top", m_normalTop);
                key.SetValue("Width", m_normalWidth);
                key.SetValue("Height", m_normalHeight);
                // A minimized window is stored as Normal, so the dialog never reopens minimized.
                key.SetValue("WindowState", (int)(m_windowState == FormWindowState.Minimized ? FormWindowState.Normal : m_windowState));
            }
            foreach (Control ctrl in m_Controls)
            {
                // Each control is saved under its own sub key beneath the dialog's key.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(controlPath(ctrl)))
                {
                    if (ctrl is DataGridView grid)
                    {
                        List<string> widths = new List<string>();
                        foreach (DataGridViewColumn column in grid.Columns)
                        {
                            widths.Add(column.Width.ToString());
                        }
                        // Widths are stored as one comma-separated string in column index order.
                        // For example, three columns of 100, 80 and 60 pixels give "100,80,60".
                        key.SetValue("ColumnWidths", String.Join(",", widths));
                    }
                    else if (ctrl is SplitContainer split)
                    {
                        key.SetValue("Splitter Distance", split.SplitterDistance);
                        if (m_bSaveCollapseState)
                        {
                            // Stored as 1 or 0, and read back the same way on load.
                            key.SetValue("Panel1 Collapsed", split.Panel1Collapsed ? 1 : 0);
                        }
                    }
                }
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // A suspended instance skips one load and then saves again.
            if (m_bSuspended)
            {
                m_bSuspended = false;
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_regPath))
            {
                if (key != null)
                {
                    // Stored values are cast back to int. Missing values fall back to the form's
                    // current bounds and window state.
                    m_parent.Location = new Point((int)key.GetValue("Left", m_parent.Left), (int)key.GetValue("Top", m_parent.Top));
                    m_parent.Size = new Size((int)key.GetValue("Width", m_parent.Width), (int)key.GetValue("Height", m_parent.Height));
                    m_parent.WindowState = (FormWindowState)key.GetValue("WindowState", (int)m_parent.WindowState);
                }
            }
            foreach (Control ctrl in m_Controls)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(controlPath(ctrl)))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    // A missing or empty string leaves the grid's widths as they are.
                    if (ctrl is DataGridView grid && key.GetValue("ColumnWidths", null) is string wdths && wdths.Length > 0)
                    {
                        string[] items = wdths.Split(',');
                        // Surplus stored widths or surplus columns are ignored. Widths apply to
                        // columns by index, so a column added or reordered since saving receives
                        // its neighbour's width.
                        for (int i = 0; i < items.Length && i < grid.Columns.Count; i++)
                        {
                            // Entries that do not parse, or that are zero or negative, keep that
                            // column's current width.
                            if (int.TryParse(items[i], out int nWidth) && nWidth > 0)
                            {
                                grid.Columns[i].Width = nWidth;
                            }
                        }
                    }
                    else if (ctrl is SplitContainer split)
                    {
                        // A missing value defaults to -1 and, like zero, leaves the splitter where
                        // it is.
                        if (key.GetValue("Splitter Distance", -1) is int value && value > 0)
                        {
                            split.SplitterDistance = value;
                        }
                        // Without collapse-state saving, Panel1 is always shown on load.
                        split.Panel1Collapsed = m_bSaveCollapseState && key.GetValue("Panel1 Collapsed", 0) is int collapsed && collapsed != 0;
                    }
                }
            }
        }

        private void OnMove(object sender, EventArgs e)
        {
            // Position is recorded only in the Normal state and only while saving is not
            // suspended.
            if (m_parent.WindowState == FormWindowState.Normal && !m_bSuspended)
            {
                m_normalLeft = m_parent.Left;
                m_normalTop = m_parent.Top;
            }
            m_windowState = m_parent.WindowState;
        }

        private void OnResize(object sender, EventArgs e)
        {
            // Size is tracked even while saving is suspended, unlike position in OnMove.
            if (m_parent.WindowState == FormWindowState.Normal)
            {
                m_normalWidth = m_parent.Width;
                m_normalHeight = m_parent.Height;
            }
        }

        private string controlPath(Control ctrl)
        {
            // For a control named grid1 with Tag "A", this gives m_regPath + "\grid1_A". A Tag
            // that is not a string adds nothing.
            return m_regPath + @"\" + ctrl.Name + ((ctrl.Tag is string tag) ? "_" + tag : "");
        }
    }
}
