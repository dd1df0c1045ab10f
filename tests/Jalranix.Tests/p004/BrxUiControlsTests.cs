/*
 * Checks two control behaviours, in the non-parallel WinForms collection: the expandable group
 * box's height when collapsed and expanded, and the tab control's record of a refused tab change.
 */
using System.Drawing;
using System.Windows.Forms;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Xunit;

namespace Jalranix.Tests.p004
{
    [Collection("p004 WinForms")]
    public class BrxUiControlsTests
    {
        [Fact]
        public void GroupBoxCollapsesToItsButtonAndExpandsBack()
        {
            using (var box = new BrxUiExpandableGroupBox())
            {
                box.Size = new Size(200, 150);
                box.collapse();
                Assert.True(box.Collapsed);
                // Collapsed, the box is 30 high whatever its size, and expanding brings back the
                // 150 set before.
                Assert.Equal(30, box.Height);
                box.expand();
                Assert.Equal(150, box.Height);
            }
        }

        [Fact]
        public void TabControlRemembersACancelledTabChange()
        {
            using (var form = new Form())
            using (var tabs = new BrxUiTabControlExtended())
            {
                tabs.TabPages.Add("a");
                tabs.TabPages.Add("b");
                tabs.TabPages.Add("c");
                form.Controls.Add(tabs);
                form.CreateControl();
                // Reading Handle creates the native control, so the selection changes below run on
                // a live tab control.
                var handle = tabs.Handle;
                tabs.SelectedIndex = 1;
                Assert.False(tabs.LastTabChangeFailed);
                // From here on every deselection is cancelled: the move to index 1 came before
                // this handler, and the move to index 2 is refused and recorded.
                tabs.Deselecting += (s, e) => e.Cancel = true;
                tabs.SelectedIndex = 2;
                Assert.True(tabs.LastTabChangeFailed);
            }
        }
    }
}
