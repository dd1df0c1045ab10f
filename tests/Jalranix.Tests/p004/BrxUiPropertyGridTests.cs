/*
 * Tests for the property grids that show data objects as rows. Room is the data object:
 * createProperties builds a Rooms group with a Name property, setDataToDialog fills that property
 * from the room and hands its Level on, and getDataFromDialog writes the edited name back into the
 * room. The grids take their Name column and their rows from these calls, return edits through the
 * property groups, and in the tree grid nest rows by Level, expand them and filter them.
 */
using System.Linq;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p004
{
    [Collection("p004 WinForms")]
    public class BrxUiPropertyGridTests
    {
        private sealed class Room : BrxIDataProperties
        {
            public int Id;
            public string Name;
            public int Level;

            public int CompareTo(object obj, int context) => CompareTo(obj);
            /// <summary>
            /// Rooms order by Id; comparing with anything that is not a Room gives -1.
            /// </summary>
            public int CompareTo(object obj) => obj is Room room ? Id.CompareTo(room.Id) : -1;
            /// <summary>
            /// getDataId hands out the Id, the same key CompareTo orders by.
            /// </summary>
            public object getDataId(int context) => Id;
            public object createNew(NewDataType newDataType) => null;
            public void copyFrom(object obj, int context) { }
            public ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus highlight(object obj) => ResultStatus.kOk;

            public ResultStatus createProperties(BrxPropertiesContext context)
            {
                BrxPropertyArray list = null;
                // Creates the Rooms group and its Name property, whose name becomes the grid
                // column header.
                context.Properties.createPropertyArray(ref list, "Rooms", 0);
                BrxPropertyString.createProperty("Name", list, 0, false);
                return ResultStatus.kOk;
            }

            public ResultStatus setDataToDialog(BrxPropertiesContext context)
            {
                // Called before any value is set, it passes the room, whether it is being added,
                // and its Level.
                context.Properties.beginSetingData(this, context.Add, Level);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Rooms");
                using (var parameters = new BrxPropertyParameters())
                {
                    parameters.setStringValue(Name, context.Add, false, false);
                    return BrxPropertyBase.setPropertyValue("Name", list, parameters);
                }
            }

            public ResultStatus getDataFromDialog(BrxPropertiesContext context)
            {
                // beginGettingData names this room as the target before its Name is read back from
                // the Rooms group.
                context.Properties.beginGettingData(this);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Rooms");
                // Name is passed by ref, so the edited text lands in the field itself.
                return BrxPropertyString.getPropertyValue(ref Name, "Name", list);
            }
        }

        [Fact]
        public void PropertyGridShowsOneRowPerDataAndHandsEditsBack()
        {
            var rooms = new BrxArray(false, false, -1);
            var kitchen = new Room { Id = 1, Name = "Kitchen" };
            var hall = new Room { Id = 2, Name = "Hall" };
            rooms.add(kitchen);
            rooms.add(hall);
            using (var grid = new BrxUiPropertyGridView { AllowUserToAddRows = false })
            {
                // init builds one column per property and one row per room, in the array's order.
                Assert.Equal(ResultStatus.kOk, grid.init(rooms));
                Assert.Equal("Name", grid.Columns[0].HeaderText);
                Assert.Equal(2, grid.RowCount);
                Assert.Equal("Kitchen", grid.Rows[0].Cells[0].Value);
                Assert.Equal("Hall", grid.Rows[1].Cells[0].Value);

                // The room does not see the edited cell until getDataFromDialog pulls the grid
                // values back; only Hall's row changed, so Kitchen keeps its name.
                grid.Rows[1].Cells[0].Value = "Lobby";
                grid.getPropertyArrayArray().getDataFromDialog(rooms);
                Assert.Equal("Lobby", hall.Name);
                Assert.Equal("Kitchen", kitchen.Name);
            }
        }


        // Two floors, the first with two rooms below it.
        static BrxArray floors()
        {
            // Level 1 puts Kitchen and Hall under the Level 0 row before them, Ground floor.
            BrxArray rooms = new BrxArray(false, false, -1);
            rooms.add(new Room { Id = 1, Name = "Ground floor" });
            rooms.add(new Room { Id = 2, Name = "Kitchen", Level = 1 });
            rooms.add(new Room { Id = 3, Name = "Hall", Level = 1 });
            rooms.add(new Room { Id = 4, Name = "First floor" });
            return rooms;
        }

        [Fact]
        public void TreeGridShowsTopLevelRowsUntilExpanded()
        {
            var rooms = floors();
            // In VirtualMode the grid asks for cell values as rows are shown instead of storing
            // them.
            using (var grid = new BrxUiPropertyTreeGridView { VirtualMode = true })
            {
                grid.init(rooms);
                // Before expansion only the two Level 0 rows count, so First floor is row 1.
                Assert.Equal(2, grid.RowCount);
                Assert.Equal("First floor", grid.Rows[1].Cells[0].Value);
                grid.expandAll();
                Assert.Equal(4, grid.RowCount);
                // Expanding inserts the children right below their parent, in their own order.
                Assert.Equal(new[] { "Ground floor", "Kitchen", "Hall", "First floor" },
                    new[] { 0, 1, 2, 3 }.Select(i => (string)grid.Rows[i].Cells[0].Value));
                // Once expanded, the grid's Level is 1, the Level given to Kitchen and Hall.
                Assert.Equal(1, grid.Level);
            }
        }

        // A filter on the tree grid walks the rows below the root: it keeps the matching row and
        // its parent, hides the rest and reports success.
        [Fact]
        public void TreeGridFilterKeepsMatchingRows()
        {
            var rooms = floors();
            using (var grid = new BrxUiPropertyTreeGridView { VirtualMode = true })
            using (var filter = new BrxPropertyFilterSet())
            {
                grid.init(rooms);
                grid.expandAll();
                filter.Filter1.PropertyName = "Name";
                filter.Filter1.Operator = FilterOperator.kContains;
                filter.Filter1.Value = "Kit";
                filter.Filter1.Level = 0;
                int failedFilterIndex = 0;
                // failedFilterIndex comes back -1 when no filter fails; Ground floor stays as the
                // parent of Kitchen, while Hall and First floor are hidden.
                Assert.Equal(ResultStatus.kOk, grid.applyFilter(filter, ref failedFilterIndex));
                Assert.Equal(-1, failedFilterIndex);
                Assert.Equal(new[] { "Ground floor", "Kitchen" },
                    Enumerable.Range(0, grid.RowCount).Select(i => (string)grid.Rows[i].Cells[0].Value));
            }
        }

        // A branch whose child's level was read before the branch was added under the root: the
        // child counts the new level above it.
        [Fact]
        public void TreeGridNodeLevelCountsAParentAddedAfterItWasRead()
        {
            // Levels count from the root at 0 and are not kept from an earlier read: child reads 1
            // under a parent with no root, then 2 once that parent sits under root.
            BrxTreeGridNode root = new BrxTreeGridNode(), parent = new BrxTreeGridNode(), child = new BrxTreeGridNode();
            parent.addChildNode(child);
            Assert.Equal(1, child.Level);
            root.addChildNode(parent);
            Assert.Equal(1, parent.Level);
            Assert.Equal(2, child.Level);
        }
    }
}
