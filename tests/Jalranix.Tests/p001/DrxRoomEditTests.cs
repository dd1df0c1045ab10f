using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.PrilavelData;
using Xunit;

namespace Jalranix.Tests.p001
{
    /// <summary>
    /// Sharing a collection with the other WinForms tests makes xUnit run them one after another,
    /// never in parallel.
    /// </summary>
    [Collection("p004 WinForms")]
    public class DrxRoomEditTests
    {
        const string Office = "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
            + "<view id=\"30\" name=\"Plan A\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/>"
            + "<room id=\"20\" name=\"Office\" number=\"1\" level=\"10\"><loop>"
            + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
            + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment></loop></room></model>";

        // The offset dialog of a sub-area reduced by edges lists one row per edge and draws the
        // outline with its offset one in the preview; each offset edge is matched to its edge.
        [Fact]
        public void OffsetDialogListsTheEdgesAndDrawsTheOffsetOutline()
        {
            DrxScheduleExportTests.withModel(Office, document =>
            {
            CurveArray curves = new CurveArray();
            XYZ[] p = { new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 3, 0), new XYZ(0, 3, 0) };
            // The modulo closes the loop: edge 3 runs from (0,3,0) back to (0,0,0).
            for (int i = 0; i < 4; i++)
                curves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            DrxSubRoomData subRoom = new DrxSubRoomData();
            subRoom.Profile.addRing(Jalranix.DrxGeometry.DrxGeRing.createFromCurves(curves));
            subRoom.IsReductionByEdges = true;
            // Only edge 0 is reduced, by 0.5. The other three keep a zero offset, matching the
            // offsets passed to the matching check below.
            subRoom.ByEdgesReduction.AddRange(new[] { 0.5, 0.0, 0.0, 0.0 });
            using (var dialog = new Jalranix.PrilavelUi.PrilavelUiEditOffset(ref subRoom, RoomState.kInvalid, DrxPrompt.mDefaultData))
            {
                Assert.Equal(4, ((DataGridView)dialog.Controls.Find("grdOffset", true).Single()).Rows.Count);
                Assert.NotNull(((PictureBox)dialog.Controls.Find("pictureBoxCtrl", true).Single()).Image);
                // Offsetting keeps one segment per edge, so the offset ring still has 4 segments.
                Assert.Equal(4, subRoom.ProfileWithFixedReduction[0].SegmentCount);
                for (int i = 0; i < 4; i++)
                    Assert.Equal(i, Jalranix.DrxGeometry.DrxGeRing.getIndexOfCorrespondingOffsetCurve(i, subRoom.ProfileWithFixedReduction[0], subRoom.Profile[0], i == 0 ? 0.5 : 0.0));
            }
            });
        }
    }
}
