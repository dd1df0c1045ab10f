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
using Jalranix.DrxUtils;
using Jalranix.PrilavelData;
using Jalranix.PrilavelGeometry;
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

        // The room manager reads a placed room into its cache once and computes its real area
        // from the host room; the living area is the real area times the room's accountability.
        [Fact]
        public void RoomAreasAreComputedFromTheHostRoom()
        {
            // The module's start registers where its resources are; here no module started.
            foreach (Modules module in new[] { Modules.kDrxBase, Modules.kDrxBase_Project, Modules.kAreaCalculation, Modules.kAreaCalculationInternational })
                DrxResourceManagerProvider.setResourceAssembly(module, typeof(DrxRoomManager).Assembly);
            string path = model(Office);
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    DrxRoomManager manager = DrxRoomManager.instance();
                    manager.reset();
                    ElementArray rooms = new ElementArray();
                    rooms.Append(document.GetElement(new ElementId(20)));
                    using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                        Assert.Equal(ResultStatus.kOk, manager.computeRoomDatas(context, rooms));
                    PrilavelRoomData data = null;
                    Assert.Equal(ResultStatus.kOk, manager.getRoomData(document.GetElement(new ElementId(20)), ref data));
                    Assert.Equal(12.0, data[AreaCalculationType.kReal], 9);
                    Assert.Equal(12.0 * data.Accountability / 100.0, data[AreaCalculationType.kLiving], 9);
                    Assert.Same(data, manager.getCachedRoomData(document.GetElement(new ElementId(20))).mRoomData);
                    manager.reset();
                    Assert.Null(manager.getCachedRoomData(document.GetElement(new ElementId(20))));
                }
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
