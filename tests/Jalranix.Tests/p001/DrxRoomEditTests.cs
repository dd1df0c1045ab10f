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
            for (int i = 0; i < 4; i++)
                curves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            DrxSubRoomData subRoom = new DrxSubRoomData();
            subRoom.Profile.addRing(Jalranix.DrxGeometry.DrxGeRing.createFromCurves(curves));
            subRoom.IsReductionByEdges = true;
            subRoom.ByEdgesReduction.AddRange(new[] { 0.5, 0.0, 0.0, 0.0 });
            using (var dialog = new Jalranix.PrilavelUi.PrilavelUiEditOffset(ref subRoom, RoomState.kInvalid, DrxPrompt.mDefaultData))
            {
                Assert.Equal(4, ((DataGridView)dialog.Controls.Find("grdOffset", true).Single()).Rows.Count);
                Assert.NotNull(((PictureBox)dialog.Controls.Find("pictureBoxCtrl", true).Single()).Image);
                Assert.Equal(4, subRoom.ProfileWithFixedReduction[0].SegmentCount);
                for (int i = 0; i < 4; i++)
                    Assert.Equal(i, Jalranix.DrxGeometry.DrxGeRing.getIndexOfCorrespondingOffsetCurve(i, subRoom.ProfileWithFixedReduction[0], subRoom.Profile[0], i == 0 ? 0.5 : 0.0));
            }
            });
        }

        // A manual sub-area whose lines are moved is computed again from its new outline under
        // the same fixed reduction: its reduced area is that of the new outline, not the old one.
        [Fact]
        public void MovedManualSubareaTakesItsReducedAreaFromTheNewOutline()
        {
            string lines = "";
            XYZ[] p = { new XYZ(1, 1, 0), new XYZ(2, 1, 0), new XYZ(2, 2, 0), new XYZ(1, 2, 0) };
            for (int i = 0; i < 4; i++)
                lines += "<detailLine id=\"" + (40 + i) + "\" view=\"30\"><line from=\"" + p[i].X + "," + p[i].Y + ",0\" to=\"" + p[(i + 1) % 4].X + "," + p[(i + 1) % 4].Y + ",0\"/></detailLine>";
            DrxScheduleExportTests.withModel(Office.Replace("</model>", lines + "</model>"), document =>
            {
                Element room = document.GetElement(new ElementId(20));
                PrilavelRoomData roomData = null;
                DrxRoomManager.instance().getRoomData(room, ref roomData);
                roomData.ReductionData.ReductionType = RoomReductionType.kFixedGlobal;
                roomData.ReductionData.FixedReductionGlobal = 0.1;
                ElementArray curves = new ElementArray();
                CurveArray ringCurves = new CurveArray();
                for (int i = 0; i < 4; i++)
                {
                    curves.Append(document.GetElement(new ElementId(40 + i)));
                    ringCurves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
                }
                DrxSubRoomData subRoom = new DrxSubRoomData();
                Assert.Equal(ResultStatus.kOk, subRoom.initFromManualSelection(Jalranix.DrxGeometry.DrxGeRing.createFromCurves(ringCurves), curves, "Manual", room));
                roomData.SubRoomDatas.add(subRoom);
                using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    roomData.computeArea(context);
                // A deducted sub-area grows with the reduction: 1.2 x 1.2 ft.
                Assert.Equal(1.2 * 1.2, subRoom.RealArea, 6);
                // The sub-area's right side moves 1 ft east: 2 x 1 ft, 2.2 x 1.2 ft with the offset.
                p[1] = new XYZ(3, 1, 0);
                p[2] = new XYZ(3, 2, 0);
                for (int i = 0; i < 3; i++)
                    ((CurveElement)document.GetElement(new ElementId(40 + i))).GeometryCurve = Line.CreateBound(p[i], p[i + 1]);
                using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    roomData.computeArea(context);
                Assert.Equal(2.0, subRoom.UnfinishedArea, 6);
                Assert.Equal(2.2 * 1.2, subRoom.RealArea, 6);
            });
        }

        // Merging a room's computed sub-areas with its old ones whose main area was appended after
        // a manual sub-area: the main areas pair up and the manual one that is gone is reported
        // as removed.
        [Fact]
        public void ComputedSubareasPairTheOldMainAreaWhereverItStands()
        {
            DrxSubRoomDataArray oldSubRooms = new DrxSubRoomDataArray();
            DrxSubRoomData manual = new DrxSubRoomData();
            manual.SubRoomType = SubRoomType.kManualArea;
            oldSubRooms.add(manual);
            oldSubRooms.checkMainArea(true);
            DrxSubRoomDataArray computed = new DrxSubRoomDataArray();
            computed.checkMainArea(true);
            DrxSubRoomDataArray result = new DrxSubRoomDataArray();
            var map = new System.Collections.Generic.List<Modify>();
            Assert.Equal(ResultStatus.kOk, computed.compare(oldSubRooms, result, map, false, null));
            Assert.Equal(new[] { Modify.kModify, Modify.kErase }, map.ToArray());
            Assert.Same(manual, result.getAt(1));
        }

        // Edit Room builds the reduced profiles before it computes the room, whose main area then
        // takes the room's outline: its reduced area is that of the outline moved 0.1 ft inward
        // (4 x 3 ft, 3.8 x 2.8 ft reduced), as when the room is computed without that step.
        [Fact]
        public void EditedRoomTakesItsMainReducedAreaFromTheRoomsOutline()
        {
            DrxScheduleExportTests.withModel(Office, document =>
            {
                double[] realAreas = new double[2];
                for (int pass = 0; pass < 2; pass++)
                {
                    // The room is read afresh, as in a new command.
                    DrxRoomManager.instance().reset();
                    PrilavelRoomData roomData = null;
                    DrxRoomManager.instance().getRoomData(document.GetElement(new ElementId(20)), ref roomData);
                    roomData.ReductionData.ReductionType = RoomReductionType.kFixedGlobal;
                    roomData.ReductionData.FixedReductionGlobal = 0.1;
                    if (pass == 1)
                        roomData.createProfilesWithFixedReduction();
                    using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                        roomData.computeArea(context);
                    realAreas[pass] = roomData.RealArea;
                }
                Assert.Equal(3.8 * 2.8, realAreas[0], 6);
                Assert.Equal(realAreas[0], realAreas[1], 6);
            });
        }

        // Merging again after the room's outline gained an edge: the old main area's four per-edge
        // reductions no longer line up with the five edges, so the computed ones stay.
        [Fact]
        public void ComputedMainAreaKeepsItsEdgeReductionsWhenTheEdgeCountChanged()
        {
            DrxSubRoomDataArray oldSubRooms = new DrxSubRoomDataArray();
            oldSubRooms.checkMainArea(true).ByEdgesReduction.AddRange(new[] { 0.5, 0.0, 0.0, 0.0 });
            DrxSubRoomDataArray computed = new DrxSubRoomDataArray();
            computed.checkMainArea(true).ByEdgesReduction.AddRange(new[] { 0.1, 0.1, 0.1, 0.1, 0.1 });
            DrxSubRoomDataArray result = new DrxSubRoomDataArray();
            Assert.Equal(ResultStatus.kOk, computed.compare(oldSubRooms, result, new System.Collections.Generic.List<Modify>(), false, null));
            Assert.Equal(new[] { 0.1, 0.1, 0.1, 0.1, 0.1 }, ((DrxSubRoomData)result.getAt(0)).ByEdgesReduction);
        }
    }
}
