/*
 * Tests for the property grid: each builds a grid through Grid, which adds string properties to
 * two groups and then runs init, and then checks the rows it lays out. The rows are 0 General, 1
 * Name, 2 Area, 3 Finish, 4 Floor. The tests cover cell values, read-only locking and its colours,
 * collapsing a group by selecting its header, and Down-key moves. KeyGrid exists only to reach the
 * grid's protected arrow-key handling.
 */
using System.Windows.Forms;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Xunit;

namespace Jalranix.Tests.p007
{
    public class DrxUiPropertyListViewTests
    {
        private static DrxPropertyString Add(DrxPropertyArray group, string name, string value)
        {
            // Created at index group.size(), so each property is appended after those already in
            // the group.
            DrxPropertyString property = DrxPropertyString.createProperty(name, group, group.size(), false);
            using (var parameters = new DrxPropertyParameters())
            {
                parameters.setValue(value, true, false, false, null);
                // The value is stored by name through the group; asserting kOk makes a failed set
                // fail the test here, during setup.
                Assert.Equal(ResultStatus.kOk, DrxPropertyBase.setPropertyValue(name, group, parameters));
            }
            return property;
        }

        private class KeyGrid : DrxUiPropertyListView
        {
            /// <summary>
            /// True means the grid handled the key, even when the current cell does not move.
            /// </summary>
            public bool Press(Keys key) => ProcessDataArrowKeys(key, false);
        }

        private static DrxUiPropertyListView Grid(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish)
        {
            return Grid<DrxUiPropertyListView>(out name, out floor, out finish);
        }

        // Two groups, "General" with Name and Area, "Finish" with Floor.
        private static T Grid<T>(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish)
            where T : DrxUiPropertyListView, new()
        {
            var grid = new T { Width = 404, Height = 300 };
            DrxPropertyArray general = null;
            finish = null;
            // Created in this order, General becomes row 0 and Finish row 3, after General's two
            // properties.
            grid.PropertyArrayArray.createPropertyArray(ref general, "General", 0);
            grid.PropertyArrayArray.createPropertyArray(ref finish, "Finish", 1);
            name = Add(general, "Name", "Office");
            Add(general, "Area", "12.5");
            floor = Add(finish, "Floor", "Oak");
            // init runs last so that the rows it builds include every property added above.
            Assert.Equal(ResultStatus.kOk, grid.init());
            return grid;
        }

        [Fact]
        public void InitListsEachGroupFollowedByItsPropertiesWithTheirValues()
        {
            using (DrxUiPropertyListView grid = Grid(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish))
            {
                Assert.Equal(2, grid.ColumnCount);
                Assert.Equal(new object[] { "General", "Name", "Area", "Finish", "Floor" }, new object[] {
                    grid.Rows[0].Cells[0].Value, grid.Rows[1].Cells[0].Value, grid.Rows[2].Cells[0].Value,
                    grid.Rows[3].Cells[0].Value, grid.Rows[4].Cells[0].Value });
                // A group row's value cell carries the group itself in Tag.
                Assert.Same(finish, grid.Rows[3].Cells[1].Tag);
                Assert.Same(grid.Rows[1].Cells[1], grid.getCell(name));
                Assert.Equal("Office", grid.Rows[1].Cells[1].Value);
                Assert.Equal("Oak", grid.getCell(floor).Value);
                // Header value cells and name cells are locked; only a property's value cell is
                // editable.
                Assert.True(grid.Rows[0].Cells[1].ReadOnly);
                Assert.True(grid.Rows[1].Cells[0].ReadOnly);
                Assert.False(grid.Rows[1].Cells[1].ReadOnly);
            }
        }

        [Fact]
        public void SelectingAGroupHeaderCollapsesAndReopensItsRows()
        {
            using (DrxUiPropertyListView grid = Grid(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish))
            {
                // Making a header cell current toggles its group and leaves nothing selected.
                grid.CurrentCell = grid.Rows[3].Cells[0];
                Assert.True(finish.Collapsed);
                Assert.False(grid.Rows[4].Visible);
                Assert.True(grid.Rows[1].Visible);
                Assert.Empty(grid.SelectedCells);

                // Moving to another cell first makes the next selection of the header a new one,
                // so it reopens the group.
                grid.CurrentCell = grid.Rows[1].Cells[1];
                grid.CurrentCell = grid.Rows[3].Cells[0];
                Assert.False(finish.Collapsed);
                Assert.True(grid.Rows[4].Visible);
            }
        }

        [Fact]
        public void ReadOnlyStatusLocksAndUnlocksBothCellsOfTheRow()
        {
            using (DrxUiPropertyListView grid = Grid(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish))
            {
                // The status is written into the property's own flags, and the grid also greys its
                // name cell.
                grid.setStatus(floor, PropertyStatus.kUiReadOnly, true);
                Assert.True(floor.Value[PropertyStatus.kUiReadOnly]);
                Assert.True(grid.getCell(floor).ReadOnly);
                Assert.Equal(grid[DrxUiPropertyListView.EColors.kProperty_TextDisabled], grid.Rows[4].Cells[0].Style.ForeColor);

                grid.setStatus(floor, PropertyStatus.kUiReadOnly, false);
                Assert.False(grid.getCell(floor).ReadOnly);
                Assert.Equal(grid[DrxUiPropertyListView.EColors.kProperty_TextEnabled], grid.Rows[4].Cells[1].Style.ForeColor);
            }
        }

        [Fact]
        public void DownKeySkipsGroupRowsAndReadOnlyProperties()
        {
            using (KeyGrid grid = Grid<KeyGrid>(out DrxPropertyString name, out DrxPropertyString floor, out DrxPropertyArray finish))
            {
                // From Name, Down goes to Area, then jumps over the Finish header (row 3) straight
                // to Floor.
                grid.CurrentCell = grid.Rows[1].Cells[1];
                Assert.True(grid.Press(Keys.Down));
                Assert.Equal(2, grid.CurrentCell.RowIndex);
                Assert.True(grid.Press(Keys.Down));
                Assert.Equal(4, grid.CurrentCell.RowIndex);

                // With Floor locked, Down from Area finds no editable row below, so the current
                // cell stays on row 2.
                grid.setStatus(floor, PropertyStatus.kUiReadOnly, true);
                grid.CurrentCell = grid.Rows[2].Cells[1];
                Assert.True(grid.Press(Keys.Down));
                Assert.Equal(2, grid.CurrentCell.RowIndex);
            }
        }
    }
}
