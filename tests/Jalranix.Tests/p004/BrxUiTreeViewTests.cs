/*
 * Builds a virtual tree of two branches and filters it twice, first by text across all node types,
 * then by hiding one node type, checking which tree nodes are shown and how counts appear in a
 * branch's label.
 */
using System.Linq;
using System.Windows.Forms;
using Jalranix.BrxUi;
using Xunit;

namespace Jalranix.Tests.p004
{
    [Collection("p004 WinForms")]
    public class BrxUiTreeViewTests
    {
        [Fact]
        public void TreeViewFilterKeepsOnlyMatchingBranches()
        {
            using (var tree = new BrxUiTreeViewExtended())
            {
                var walls = new BrxUiVirtualTreeNode(0, "Walls");
                walls.Nodes.add(new BrxUiVirtualTreeNode(0, "Basic Wall"));
                // With this format the test expects the label "Floors (1/2)": the name, the number
                // of children that match, then the number of children in all.
                var floors = new BrxUiVirtualTreeNode(1, "Floors", "{0} ({1}/{2})");
                floors.Nodes.add(new BrxUiVirtualTreeNode(1, "Slab"));
                floors.Nodes.add(new BrxUiVirtualTreeNode(1, "Ramp"));
                tree.VirtualNodes.add(walls);
                tree.VirtualNodes.add(floors);

                // "slab" is expected to match "Slab", so only the Floors branch with that one
                // child stays.
                tree.filter((int)BrxUiTreeViewExtended.NodeType.kIgnoreFiltering, "slab");
                Assert.Equal(new[] { "Floors (1/2)" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Slab" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

                // An empty text with node type 1 hides the type-1 branch, leaving Walls and
                // marking Floors as filtered.
                tree.filter(1, "");
                Assert.Equal(new[] { "Walls" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.True(floors.IsFiltered);
            }
        }
    }
}
