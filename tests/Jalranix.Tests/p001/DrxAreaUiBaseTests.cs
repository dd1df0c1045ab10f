using System;
using System.Windows.Forms;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxAreaUiBaseTests
    {
        // The four floor-area output kinds read back from their texts; other kinds have no text and
        // unknown text gives kInvalid.
        [Fact]
        public void OutputTypeTextsRoundTrip()
        {
            // The module registers its resources with its assembly at start-up.
            Jalranix.DrxDataManagers.DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase, typeof(DrxUiDialog).Assembly);
            foreach (EOutputType type in new[] { EOutputType.k2BV, EOutputType.kNFA, EOutputType.kGFA, EOutputType.kNRA })
            {
                string text = DrxUiConvertAreas.outputTypeToString(type);
                Assert.False(string.IsNullOrEmpty(text));
                Assert.Equal(type, DrxUiConvertAreas.stringToOutputType(text));
            }
            Assert.Null(DrxUiConvertAreas.outputTypeToString(EOutputType.kRoom));
            Assert.Equal(EOutputType.kInvalid, DrxUiConvertAreas.stringToOutputType("no such output"));
        }

        private class GridDialog : DrxUiDialog
        {
            public readonly DataGridView Grid = new DataGridView { Name = "grdTest" };
            public GridDialog(string name) : base(name, null)
            {
                Grid.Columns.Add("a", "a");
                Controls.Add(Grid);
            }
            public override void addControlsToWindowState() { addControlToWindowState(Grid); }
        }

        // A dialog closed with OK keeps its grid's column widths; the next dialog of that name
        // opens with them.
        [Fact]
        public void WindowStateKeepsGridColumnWidths()
        {
            string name = "DrxTest" + Guid.NewGuid().ToString("N");
            using (var dlg = new GridDialog(name))
            {
                dlg.addControlsToWindowState();
                dlg.Show();
                dlg.Grid.Columns[0].Width = 123;
                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
            }
            using (var dlg = new GridDialog(name))
            {
                dlg.addControlsToWindowState();
                dlg.Show();
                Assert.Equal(123, dlg.Grid.Columns[0].Width);
                dlg.Close();
            }
        }
    }
}
