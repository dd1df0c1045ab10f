/*
 * Checks two list controls. RrxUiComboBoxExtended should widen its drop-down for an item wider
 * than the box and return to the box width once such items are gone. RrxUiTreeViewExtended holds a
 * tree of RrxUiVirtualTreeNode and rebuilds its visible Nodes from a filter on node type and text.
 */
using Jalranix.RrxUi;
using Xunit;

namespace Jalranix.Tests.p016
{
    public class RrxUiListControlTests
    {
        [Fact]
        public void ComboBoxListGrowsForLongItemsAndShrinksBack()
        {
            using (RrxUiComboBoxExtended combo = new RrxUiComboBoxExtended())
            {
                combo.Width = 60;
                combo.addItem("A");
                // A one-letter item fits, so the drop-down keeps the box width of 60.
                Assert.Equal(60, combo.DropDownWidth);

                combo.insertItem(0, new string('W', 40));
                int wide = combo.DropDownWidth;
                Assert.True(wide > 60);
                Assert.Equal(2, combo.Items.Count);

                combo.removeItemAt(0);
                // Removing the wide item at index 0 brings the width back to 60 and leaves "A" as
                // the only item.
                Assert.Equal(60, combo.DropDownWidth);
                Assert.Equal("A", combo.Items[0]);

                combo.addItem("B");
                combo.clear();
                Assert.Empty(combo.Items);
                // After clear, the drop-down width again equals the box width.
                Assert.Equal(combo.Width, combo.DropDownWidth);
            }
        }

        [Fact]
        public void TreeViewFilterKeepsMatchesTheirAncestorsAndDropsFilteredTypes()
        {
            using (RrxUiTreeViewExtended tree = new RrxUiTreeViewExtended())
            {
                RrxUiVirtualTreeNode level = new RrxUiVirtualTreeNode(0, "Level 1");
                RrxUiVirtualTreeNode kitchen = new RrxUiVirtualTreeNode(0, "Kitchen");
                RrxUiVirtualTreeNode store = new RrxUiVirtualTreeNode(1, "Store");
                level.Nodes.add(kitchen);
                level.Nodes.add(store);
                tree.VirtualNodes.add(level);
                tree.VirtualNodes.add(new RrxUiVirtualTreeNode(0, "Level 2"));

                // No node has type -123 and the text is empty, so every node stays visible: two
                // levels, with two children under Level 1.
                tree.filter(-123, "");
                Assert.Equal(2, tree.Nodes.Count);
                Assert.Equal(2, tree.Nodes[0].Nodes.Count);

                // "kitch" matches "Kitchen" despite the capital K. Level 1 stays as the ancestor
                // of a match, while Level 2 and Store drop out, and Store is marked as filtered by
                // text.
                tree.filter(-123, "kitch");
                Assert.Single(tree.Nodes);
                Assert.Equal("Level 1", tree.Nodes[0].Text);
                Assert.Equal("Kitchen", tree.Nodes[0].Nodes[0].Text);
                Assert.True(store.IsFilteredByText);

                // Type 1 with null text hides only Store. Both levels come back, and Level 1 keeps
                // only Kitchen.
                tree.filter(1, null);
                Assert.Equal(2, tree.Nodes.Count);
                Assert.Single(tree.Nodes[0].Nodes);
                Assert.True(store.IsFilteredByNodeType);
            }
        }
    }
}
