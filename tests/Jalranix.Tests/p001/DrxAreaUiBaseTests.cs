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

        // A surface context takes over the element and data of the context it is made from, and
        // hands out surface ids counting down from -1.
        [Fact]
        public void SurfaceContextTakesOverItsContext()
        {
            using (var context = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
                context.AdditionalData = 12.5;
                using (var surface = new DrxSurfacePersistencyContext(context))
                {
                    Assert.Equal(PersistencyType.kElementParameters, surface.Type);
                    Assert.Equal(12.5, surface.AdditionalData);
                    Assert.Equal(-1, surface.NextSurfaceID);
                    Assert.Equal(-2, surface.NextSurfaceID);
                }
            }
        }

        // A copy of an area calculation type carries its output settings and export flags.
        [Fact]
        public void AreaCalculationTypeCopiesItsSettings()
        {
            var type = new DrxAreaCalculationType();
            type.OutputType = EOutputType.kNFA;
            type.OutputFormat = DrxAreaCalculationType.EOutputFormat.kCSV;
            type.ExportToSchedule.setFlag(0u, true);

            var copy = (DrxAreaCalculationType)type.createNew();
            copy.copyFrom(type, 0);
            Assert.Equal(EOutputType.kNFA, copy.OutputType);
            Assert.Equal(DrxAreaCalculationType.EOutputFormat.kCSV, copy.OutputFormat);
            Assert.True(copy.ExportToSchedule.isSetFlag(0u));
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
