/*
 * Checks the tree layer over the property grid: nodes are put in the grid's rows and linked under
 * a parent, and collapse, expand, expandAll and saving or restoring the grid state decide which
 * rows are visible. The last case uses bare nodes with no grid to show that Level follows the
 * parent chain as it is when read.
 */
using Jalranix.RrxUi;
using Xunit;

namespace Jalranix.Tests.p016
{
    public class RrxUiTreeGridTests
    {
        /// <summary>
        /// Each node is both a row of the grid, with cells made for its columns, and a child under
        /// parent in the tree; visibility is checked through these rows.
        /// </summary>
        private static RrxUiTreeGridNode addRow(RrxUiPropertyTreeGridView grid, RrxUiTreeGridNode parent)
        {
            RrxUiTreeGridNode node = new RrxUiTreeGridNode();
            node.CreateCells(grid);
            grid.Rows.Add(node);
            parent.addChildNode(node);
            return node;
        }

        [Fact]
        public void CollapseHidesTheSubtreeAndExpandBringsBackWhatWasOpen()
        {
            using (RrxUiPropertyTreeGridView grid = new RrxUiPropertyTreeGridView())
            {
                // The column gives CreateCells a cell to build for each row.
                grid.Columns.Add("Name", "Name");
                RrxUiTreeGridNode parent = addRow(grid, grid.Root);
                RrxUiTreeGridNode child = addRow(grid, parent);
                RrxUiTreeGridNode grandChild = addRow(grid, child);
                RrxUiTreeGridNode second = addRow(grid, parent);

                grid.expandAll();
                Assert.True(child.Visible && grandChild.Visible && second.Visible);
                // Root counts as level 0, so parent is at 1 and child at 2.
                Assert.Equal(2, child.Level);
                Assert.Equal(2, second.TreeIndex);

                // Collapsing child hides only its own subtree; its sibling second stays shown.
                child.collapse();
                Assert.False(grandChild.Visible);
                Assert.True(second.Visible);

                parent.collapse();
                Assert.False(child.Visible || grandChild.Visible || second.Visible);

                // The child stays collapsed, so its own child stays hidden.
                parent.expand();
                Assert.True(child.Visible && second.Visible);
                Assert.False(grandChild.Visible);
            }
        }

        [Fact]
        public void GridStateRestoresTheExpandedNodes()
        {
            using (RrxUiPropertyTreeGridView grid = new RrxUiPropertyTreeGridView())
            {
                grid.Columns.Add("Name", "Name");
                RrxUiTreeGridNode first = addRow(grid, grid.Root);
                RrxUiTreeGridNode firstChild = addRow(grid, first);
                RrxUiTreeGridNode last = addRow(grid, grid.Root);
                RrxUiTreeGridNode lastChild = addRow(grid, last);
                first.expand();

                // Only first is expanded when the state is saved, so restoring after expandAll
                // opens first again and closes last.
                grid.saveGridState();
                grid.expandAll();
                Assert.True(lastChild.Visible);

                grid.restoreGridState();
                Assert.True(firstChild.Visible);
                Assert.False(lastChild.Visible);
            }
        }

        // A branch whose levels were read before it was added under the root: the node added
        // and the node below it count the new level above them.
        [Fact]
        public void LevelCountsAParentAddedAfterItWasRead()
        {
            RrxUiTreeGridNode root = new RrxUiTreeGridNode(), parent = new RrxUiTreeGridNode(), child = new RrxUiTreeGridNode();
            parent.addChildNode(child);
            Assert.Equal(0, parent.Level);
            Assert.Equal(1, child.Level);
            root.addChildNode(parent);
            Assert.Equal(1, parent.Level);
            Assert.Equal(2, child.Level);
        }
    }
}
