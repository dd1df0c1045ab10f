/*
 * Tests for the dialog helpers: context menu items that pass their id to a receiver, and
 * BrxWindowState, which keeps grid states, control column widths, the window state and single
 * strings in the current user's registry. Each registry test works under RegistryRoot and deletes
 * that key tree in finally, so values left by a failed run do not reach the next one. The class
 * shares the p004 WinForms collection, so it runs one test at a time together with the other form
 * tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Microsoft.Win32;
using Xunit;

namespace Jalranix.Tests.p004
{
    [Collection("p004 WinForms")]
    public class BrxUiDialogTests
    {
        /// <summary>
        /// Registry path under the current user where the window state of the dialog named p004test
        /// lands; the tests read their values back from here.
        /// </summary>
        private const string RegistryRoot = "SOFTWARE\\Autodesk\\BuildingbookRevit\\27.0\\p004test";

        private sealed class MenuReceiver : BrxIUiContextMenu
        {
            /// <summary>
            /// Records each id in click order.
            /// </summary>
            public readonly List<MenuItems> Clicked = new List<MenuItems>();
            public void OnMenuItemClick(MenuItems value) => Clicked.Add(value);
        }

        [Fact]
        public void MenuItemClickReachesTheReceiverWithItsId()
        {
            var receiver = new MenuReceiver();
            using (var menu = new ContextMenuStrip())
            {
                BrxUiMenuItem.addMenuItem(menu, receiver, "Expand all", MenuItems.kExpandAll, null);
                BrxUiMenuItem.addSubMenuItem(menu, receiver, "Columns", "Hide this column", MenuItems.kHideThisColumn);
                // A top-level item and a submenu item each report their own id when clicked.
                menu.Items[0].PerformClick();
                ((ToolStripMenuItem)menu.Items[1]).DropDownItems[0].PerformClick();
                // Clicking Columns, which only holds the submenu, reports nothing, so only two ids
                // are recorded.
                menu.Items[1].PerformClick();
                Assert.Equal(new[] { MenuItems.kExpandAll, MenuItems.kHideThisColumn }, receiver.Clicked.ToArray());
            }
        }

        [Fact]
        public void WindowStateReadsBackGridStateAndGridColumns()
        {
            try
            {
                using (var dialog = new BrxUiDialog("p004test", null, null))
                using (var grid = new DataGridView { Name = "grid" })
                {
                    var windowState = new BrxWindowState(dialog, "p004test");
                    // Sort column, sort order and column widths are what the round trip checks.
                    var saved = new BrxDataGridViewState { mSortColumn = 1, mSortOrder = 2 };
                    saved.mColWidths.AddRange(new[] { 120, 80 });
                    windowState.saveGridStateToReg("state", saved);
                    var loaded = new BrxDataGridViewState();
                    // For a saved entry the stored values win over the defaults passed in.
                    Assert.True(windowState.loadGridStateFromReg("state", ref loaded, "", "1,0", "", -1, -1));
                    Assert.Equal(new[] { 120, 80 }, loaded.mColWidths);
                    Assert.Equal(1, loaded.mSortColumn);

                    var defaults = new BrxDataGridViewState();
                    // For a name never saved, the comma-separated default strings are parsed into
                    // widths 50, 60 and column order 1, 0.
                    windowState.loadGridStateFromReg("unsaved", ref defaults, "50,60", "1,0", "", 0, 1);
                    Assert.Equal(new[] { 50, 60 }, defaults.mColWidths);
                    Assert.Equal(new[] { 1, 0 }, defaults.mColOrder);

                    grid.Columns.Add("a", "a");
                    grid.Columns.Add("b", "b");
                    grid.Columns[0].Width = 140;
                    grid.Columns[1].Width = 70;
                    // saveControl stores the grid's column widths; shrinking both to 30 before
                    // loadControl shows that the stored 140 and 70 come back.
                    windowState.saveControl(grid);
                    grid.Columns[0].Width = 30;
                    grid.Columns[1].Width = 30;
                    Assert.True(windowState.loadControl(grid));
                    Assert.Equal(140, grid.Columns[0].Width);
                    Assert.Equal(70, grid.Columns[1].Width);
                }
            }
            finally
            {
                // With false the delete stays quiet when the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(RegistryRoot, false);
            }
        }

        // A dialog that opens minimized and closes with OK keeps its minimized state in the
        // registry when the window state allows saving it.
        [Fact]
        public void WindowStateSavesMinimizedWhenAllowed()
        {
            try
            {
                using (var dialog = new BrxUiDialog("p004test", null, null))
                {
                    var windowState = new BrxWindowState(dialog, "p004test");
                    // The flag is set before the dialog is shown and closed, so it is in force
                    // when the test later finds the value in the registry.
                    windowState.AllowSaveMinimized = true;
                    dialog.WindowState = FormWindowState.Minimized;
                    dialog.Show();
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                    using (var key = Registry.CurrentUser.OpenSubKey(RegistryRoot))
                    {
                        // The state is stored under the value name WindowState as the integer of
                        // FormWindowState.
                        Assert.Equal((int)FormWindowState.Minimized, key.GetValue("WindowState"));
                    }
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryRoot, false);
            }
        }

        // A registry path set after construction is where the settings go from then on.
        [Fact]
        public void WindowStateSavesUnderTheRegistryPathSetLater()
        {
            try
            {
                using (var dialog = new BrxUiDialog("p004test", null, null))
                {
                    // The path given at construction, p004old, is replaced by RegistryRoot before
                    // anything is written.
                    var windowState = new BrxWindowState(dialog, "p004old");
                    windowState.RegistryPath = RegistryRoot;
                    // saveString writes one named string value into the key at the current path.
                    windowState.saveString("Filter", "Walls");
                    using (var key = Registry.CurrentUser.OpenSubKey(RegistryRoot))
                    {
                        Assert.Equal("Walls", key.GetValue("Filter"));
                    }
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryRoot, false);
            }
        }
    }
}
