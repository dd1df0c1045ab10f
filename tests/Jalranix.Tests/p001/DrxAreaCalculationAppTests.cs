using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;
using Jalranix.PrilavelGeometry;
using Jalranix.DrxUi;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxAreaCalculationAppTests
    {
        static readonly string[] Commands = { "DrxAreaCalculationCmd", "DrxAreaCalculationOptionsCmd", "DrxRoomEditCmd", "DrxRoomAssignmentsEditCmd",
            "DrxRoomGroupAddCmd", "DrxRoomGroupEditCmd", "DrxFloorAreaAddCmd", "DrxAreaToggleIDsCmd", "DrxChangeUILanguageCmd" };

        static string model(string rooms)
        {
            string path = Path.Combine(Path.GetTempPath(), "p001_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>" + rooms + "</model>");
            return path;
        }

        const string Office = "<room id=\"20\" name=\"Office\" number=\"1\" level=\"10\"><loop>"
            + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
            + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment></loop></room>";

        // The module starts as the host starts it and puts one push button a command on its panel,
        // each naming its command class (the commands run in DrxRoomCommandsTests).
        [Fact]
        public void AppStartsWithItsCommandsOnItsPanel()
        {
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            Assert.Same(app, DrxAreaCalculationApp.getApplication());
            List<string> classes = host.Panels.SelectMany(p => p.GetItems()).OfType<PushButton>().Select(b => b.ClassName).ToList();
            Assert.Equal(Commands.Select(c => "Jalranix.DrxApplication." + c), classes);
            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
        }

        // A room's areas follow its subareas: the main area is the room's outline (4 x 3 = 12),
        // a proportional reduction of 10 % takes the real area to 10.8 and a calculation factor
        // of 50 the living area to 5.4; a manual subarea of 2 x 1 with negative sign is taken off
        // (10 unfinished, 9 real, 4.5 living).
        [Fact]
        public void RoomAreasFollowSubareasReductionAndFactor()
        {
            DrxScheduleExportTests.withModel("<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>" + Office + "</model>", document =>
            {
                Element room = document.GetElement(new ElementId(20));
                DrxRoomManager manager = DrxRoomManager.instance();
                manager.reset();
                ElementArray rooms = new ElementArray();
                rooms.Append(room);
                PrilavelRoomData data = null;
                Assert.Equal(ResultStatus.kOk, manager.getRoomData(room, ref data));
                data.ReductionData.ReductionType = RoomReductionType.kProportional;
                data.ReductionData.ProportionalReduction = 10;
                data.Accountability = 50;
                using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    Assert.Equal(ResultStatus.kOk, manager.computeRoomDatas(context, rooms));
                Assert.Equal(12.0, data[AreaCalculationType.kUnfinished], 9);
                Assert.Equal(10.8, data[AreaCalculationType.kReal], 9);
                Assert.Equal(5.4, data[AreaCalculationType.kLiving], 9);
                Assert.Equal(14.0, data.Circumference, 9);

                DrxSubRoomData niche = new DrxSubRoomData { UnfinishedArea = 2.0, RealArea = 1.8, LivingArea = 0.9, SignPositive = YesNo.kNo };
                data.SubRoomDatas.add(niche);
                using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    Assert.Equal(ResultStatus.kOk, manager.computeRoomDatas(context, rooms));
                Assert.Equal(10.0, data[AreaCalculationType.kUnfinished], 9);
                Assert.Equal(9.0, data[AreaCalculationType.kReal], 9);
                Assert.Equal(4.5, data[AreaCalculationType.kLiving], 9);
                manager.reset();
            });
        }

        // Calculate as the host runs it: the dialog's selection button opens the room selection,
        // where all rooms are checked; Compute writes each selected room's areas (office 4 x 3,
        // store 2 x 2) and OK closes the dialog.
        [Fact]
        public void CalculateComputesTheSelectedRoomsAreas()
        {
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            string store = Office.Replace("id=\"20\" name=\"Office\" number=\"1\"", "id=\"21\" name=\"Store\" number=\"2\"").Replace("4,", "2,").Replace(",3,", ",2,");
            string path = model(Office + store + "<view id=\"30\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/>");
            try
            {
                Document document = host.UIApp.OpenAndActivateDocument(path).Document;
                // The selection opens its dialog from the form's own message loop, as a click does.
                Dialogs.Answer(form => form.BeginInvoke((System.Action)(() =>
                {
                    DrxPropertyArray selection = null;
                    Dialogs.Find<DrxUiPropertyListView>(form).PropertyArrayArray.getPropertyArray(ref selection, "Selection");
                    ((DrxIDataPropertiesEditor)form).startSubdialog(selection.get("Rooms and room groups"));
                    Dialogs.Press(form, "Compute");
                    Dialogs.Press(form, "OK");
                })), rooms =>
                {
                    Dialogs.Press(rooms, "btnRoomsCheckAll");
                    Dialogs.Press(rooms, "OK");
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new DrxAreaCalculationCmd().Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                Assert.Equal(12.0, document.GetElement(new ElementId(20)).LookupParameter("Real Area").AsDouble(), 9);
                Assert.Equal(4.0, document.GetElement(new ElementId(21)).LookupParameter("Living Area").AsDouble(), 9);
                app.OnShutdown(host);
            }
            finally
            {
                File.Delete(path);
            }
        }

        static DrxGeRing square(double x, double y, double size)
        {
            CurveArray curves = new CurveArray();
            XYZ[] p = { new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0) };
            for (int i = 0; i < 4; i++)
                curves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            return DrxGeRing.createFromCurves(curves);
        }

        // A subarea's outline moves inward edge by edge (one edge by 1 of a 4 x 4 square leaves
        // 12); two squares 1 apart are 1 apart, crossing ones 0.
        [Fact]
        public void RingOffsetsAndDistancesFollowTheirEdges()
        {
            DrxGeRing ring = square(0, 0, 4);
            List<DrxGeRing> rings = null;
            Assert.Equal(ResultStatus.kOk, ring.offset_NonUniform(new List<double> { 1.0, 0.0, 0.0, 0.0 }, ref rings));
            Assert.Equal(12.0, System.Math.Abs(rings.Single().Area), 6);
            Assert.Equal(ResultStatus.kOk, ring.offset_Uniform(1.0, ref rings));
            Assert.Equal(4.0, System.Math.Abs(rings.Single().Area), 6);
            Assert.True(ring.isPointInsideRing(ring.pointInsideRing()));
            Assert.Equal(1.0, ring.distanceTo(square(5, 0, 2)), 9);
            Assert.Equal(0.0, ring.distanceTo(square(3, 3, 2)), 9);
        }

        // A room body cut at a height gives the room's outline there.
        [Fact]
        public void SolidSectionIsTheOutlineAtThatHeight()
        {
            DrxGeProfile profile = new DrxGeProfile();
            profile.addRing(square(0, 0, 2));
            PrilavelSolid solid = new PrilavelSolid();
            Assert.Equal(ResultStatus.kOk, solid.extrude(profile, new XYZ(0, 0, 3), 0.0));
            DrxGeProfile section = null;
            Assert.Equal(ResultStatus.kOk, solid.slice(Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, new XYZ(0, 0, 1)), ref section, new DrxBoundingBoxXYZ()));
            Assert.Equal(4.0, System.Math.Abs(section.Area), 6);
            Assert.Equal(ResultStatus.kFail, solid.slice(Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, new XYZ(0, 0, 5)), ref section, null));
        }
    }
}
