/*
 * Checks that RrxWindowState writes a DataGridView's column widths and sort to the current user's
 * registry and puts them back, both through saveControl and loadControl and through an
 * RrxDataGridViewState given directly. It also checks that strings go under a RegistryPath set
 * after construction, read back with Registry.CurrentUser.
 */
using System.Windows.Forms;
using Jalranix.RrxUi;
using Microsoft.Win32;
using Xunit;

namespace Jalranix.Tests.p016
{
    public class RrxWindowStateTests
    {
        [Fact]
        public void GridColumnWidthsAndSortComeBackFromTheRegistry()
        {
            using (RrxUiDialog dialog = new RrxUiDialog("P016WindowStateTest", null))
            using (DataGridView grid = new DataGridView())
            {
                RrxWindowState state = new RrxWindowState(dialog, "P016WindowStateTest");
                grid.Name = "Grid";
                grid.Columns.Add("A", "A");
                grid.Columns.Add("B", "B");
                grid.Rows.Add("2", "x");
                grid.Rows.Add("1", "y");
                grid.Columns[0].Width = 120;
                grid.Columns[1].Width = 45;
                grid.Sort(grid.Columns[0], System.ComponentModel.ListSortDirection.Descending);
                Assert.True(state.saveControl(grid));

                // Every saved setting is changed first, so loadControl is seen to restore widths
                // 120 and 45 and the descending sort on column A.
                grid.Columns[0].Width = 60;
                grid.Columns[1].Width = 60;
                grid.Sort(grid.Columns[1], System.ComponentModel.ListSortDirection.Ascending);
                Assert.True(state.loadControl(grid));

                Assert.Equal(120, grid.Columns[0].Width);
                Assert.Equal(45, grid.Columns[1].Width);
                Assert.Same(grid.Columns[0], grid.SortedColumn);
                Assert.Equal(SortOrder.Descending, grid.SortOrder);

                // A state with three widths is saved under GridState and Widths and read back into
                // a fresh object, with no grid involved.
                RrxDataGridViewState saved = new RrxDataGridViewState();
                saved.mColWidths.AddRange(new[] { 30, 40, 50 });
                saved.mSortColumn = 2;
                saved.mSortOrder = 1;
                state.saveGridStateToReg("GridState", "Widths", saved);
                RrxDataGridViewState loaded = new RrxDataGridViewState();
                state.loadGridStateFromReg("GridState", "Widths", ref loaded, "", -1, -1);
                Assert.Equal(new[] { 30, 40, 50 }, loaded.mColWidths);
                Assert.Equal(2, loaded.mSortColumn);
            }
        }

        // A registry path set after construction is where the settings go from then on.
        [Fact]
        public void StringsGoUnderTheRegistryPathSetLater()
        {
            using (RrxUiDialog dialog = new RrxUiDialog("P016WindowStateTest", null))
            {
                RrxWindowState state = new RrxWindowState(dialog, "P016WindowStateTest");
                state.RegistryPath = @"SOFTWARE\P016WindowStateMoved";
                Assert.True(state.saveStringToReg("Sub", "Name", "Kitchen"));
                // The key is opened straight under HKEY_CURRENT_USER at the new path plus the
                // section name, to confirm where the value went.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\P016WindowStateMoved\Sub"))
                {
                    Assert.Equal("Kitchen", key.GetValue("Name"));
                }
                // The moved tree is removed again; false keeps the call from throwing if it is
                // already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\P016WindowStateMoved", false);
            }
        }
    }
}
