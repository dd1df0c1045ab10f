using System;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.CyvivikUi;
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
                var handle = tabs.Handle;
                tabs.SelectedIndex = 1;
                Assert.False(tabs.LastTabChangeFailed);
                tabs.Deselecting += (s, e) => e.Cancel = true;
                tabs.SelectedIndex = 2;
                Assert.True(tabs.LastTabChangeFailed);
            }
        }

        [Fact]
        public void TextBoxButtonColumnTakesOnlyItsOwnCell()
        {
            using (var column = new BrxUiTextBoxButtonColumn())
            {
                Assert.IsType<BrxUiTextBoxButtonCell>(column.CellTemplate);
                Assert.Throws<InvalidCastException>(() => column.CellTemplate = new DataGridViewButtonCell());
            }
        }

        [Fact]
        public void DisableCheckBoxColumnMakesDisableCheckBoxCells()
        {
            using (var column = new CyvivikUiDataGridViewDisableCheckBoxColumn())
            {
                var cell = Assert.IsType<BrxUiDataGridViewDisableCheckBoxCell>(column.CellTemplate);
                cell.NotAvailable = true;
                Assert.IsType<BrxUiDataGridViewDisableCheckBoxCell>(cell.Clone());
            }
        }
    }
}
