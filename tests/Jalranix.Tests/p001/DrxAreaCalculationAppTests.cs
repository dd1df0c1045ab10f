using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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

        // The model xml of the rooms on Level 1.
        static string onLevel1(string rooms)
        {
            return "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>" + rooms + "</model>";
        }

        const string Office = "<room id=\"20\" name=\"Office\" number=\"1\" level=\"10\"><loop>"
            + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
            + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment></loop></room>";

        // The module starts as the host starts it and puts one push button a command on its panel,
        // each naming its command class (the commands run in DrxRoomCommandsTests), with its text
        // from the module's resources.
        [Fact]
        public void AppStartsWithItsCommandsOnItsPanel()
        {
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            Assert.Same(app, DrxAreaCalculationApp.getApplication());
            List<PushButton> buttons = host.Panels.SelectMany(p => p.GetItems()).OfType<PushButton>().ToList();
            Assert.Equal(Commands.Select(c => "Jalranix.DrxApplication." + c), buttons.Select(b => b.ClassName));
            Assert.Equal("Room Assignments", buttons[3].ItemText);
            Assert.All(buttons, b => Assert.DoesNotContain("Missing String", b.ItemText));
            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
        }

        // The language chosen in the Language dialog is kept in the module's configuration file
        // (Cancel leaves it) and is in force at the next start: read back there, the dialog shows
        // it selected.
        [Fact]
        public void ChosenLanguageIsKeptAndInForceAtTheNextStart()
        {
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            Culture before = Culture.kInvalid;
            string config = DrxApplicationOptions.getXMLConfigurationFile(), saved = File.ReadAllText(config), message = "", shown = null;
            try
            {
                Host.Open(onLevel1(Office), uiapp =>
                {
                    before = DrxLocalisation.getUiCulture();
                    Dialogs.Answer(form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "de-de"; Dialogs.Press(form, "OK"); },
                        form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "fr-fr"; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new DrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.Equal(Result.Succeeded, new DrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.Contains("UILanguage=\"deu\"", File.ReadAllText(config));
                }, app);

                // The next start stands for a new process: no culture is held, no project is current
                // and the file is read once more.
                DrxLocalisation.setUiCulture(Culture.kInvalid);
                DrxResourceManagerProvider.setCurrentProject(Projects.kNone);
                typeof(DrxContext).Assembly.GetType("Module1").GetField("uiLanguageRead", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
                Host.Open(onLevel1(Office), uiapp =>
                {
                    Dialogs.Answer(form => { shown = (string)Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new DrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                }, app);
                Assert.Equal("de-de", shown);
                DrxLocalisation.setUiCulture(before);
            }
            finally
            {
                File.WriteAllText(config, saved);
            }
        }

        // A room's areas follow its subareas: the main area is the room's outline (4 x 3 = 12),
        // a proportional reduction of 10 % takes the real area to 10.8 and a calculation factor
        // of 50 the living area to 5.4; a manual subarea of 2 x 1 with negative sign is taken off
        // (10 unfinished, 9 real, 4.5 living).
        [Fact]
        public void RoomAreasFollowSubareasReductionAndFactor()
        {
            DrxScheduleExportTests.withModel(onLevel1(Office), document =>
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

        // Runs Calculate as its button does: the dialog's selection button opens the room
        // selection (from the form's own message loop, as a click does), where all rooms and room
        // groups are checked; the project data of the given kinds ("room", "roomgroup") is
        // generated (confirmed where it was off), none (switched off) with no kinds given;
        // Compute, then OK.
        internal static Result calculate(UIApplication uiapp, params string[] generate)
        {
            Dialogs.Answer(form => form.BeginInvoke((System.Action)(() =>
            {
                DrxUiPropertyListView grid = Dialogs.Find<DrxUiPropertyListView>(form);
                DrxPropertyArray selection = null, projectData = null;
                grid.PropertyArrayArray.getPropertyArray(ref selection, "Selection");
                ((DrxIDataPropertiesEditor)form).startSubdialog(selection.get("Rooms and room groups"));
                grid.PropertyArrayArray.getPropertyArray(ref projectData, "Project data");
                if (generate.Length == 0)
                    grid.getCell((DrxPropertyBase)projectData.get("Generate project data")).Value = false;
                foreach (string kind in (generate.Length > 0 ? new[] { "project data" } : new string[0]).Concat(generate))
                {
                    DataGridViewCell cell = grid.getCell((DrxPropertyBase)projectData.get("Generate " + kind));
                    if (kind == "project data" && !(bool)cell.Value)
                        Dialogs.Answer(confirm => Dialogs.Press(confirm, Dialogs.All<Button>(confirm).First(b => b.Text.StartsWith("Generate the project data")).Text));
                    cell.Value = true;
                }
                Dialogs.Press(form, "Compute");
                Dialogs.Press(form, "OK");
            })), rooms =>
            {
                Dialogs.Press(rooms, "btnRoomsCheckAll");
                Dialogs.Press(rooms, "btnGroupsCheckAll");
                Dialogs.Press(rooms, "OK");
            });
            string message = "";
            return new DrxAreaCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // Calculate writes each selected room's areas (office 4 x 3 with a half disc of radius 1.5
        // on its east side, 12 + 1.125 pi; store 2 x 2) to the room and to its area schedule tag,
        // and the areas of the group of both (added before) to the group's schedule tag.
        [Fact]
        public void CalculateComputesTheSelectedRoomsAreas()
        {
            string store = Office.Replace("id=\"20\" name=\"Office\" number=\"1\"", "id=\"21\" name=\"Store\" number=\"2\"").Replace("4,", "2,").Replace(",3,", ",2,");
            string office = Office.Replace("<line from=\"4,0,0\" to=\"4,3,0\"/>", "<arc from=\"4,0,0\" to=\"4,3,0\" through=\"5.5,1.5,0\"/>");
            Host.Open(onLevel1(office + store + "<view id=\"30\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/>"), uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { new ElementId(20), new ElementId(21) });
                string message = "";
                Assert.Equal(Result.Succeeded, new DrxRoomGroupAddCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(Result.Succeeded, calculate(uiapp, "room", "roomgroup"));
                Assert.Equal(12 + 1.125 * System.Math.PI, document.GetElement(new ElementId(20)).LookupParameter("Real Area").AsDouble(), 9);
                Assert.Equal(4.0, document.GetElement(new ElementId(21)).LookupParameter("Living Area").AsDouble(), 9);
                Element[] tags = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_SpecialityEquipment).WhereElementIsNotElementType().ToArray();
                Element tag = tags.Single(e => e.LookupParameter("AB Room ID").AsInteger() == 20);
                Assert.Equal("Office", tag.LookupParameter("AB Room Name").AsString());
                Assert.Equal(12 + 1.125 * System.Math.PI, tag.LookupParameter("AB Real Area").AsDouble(), 9);
                Element groupTag = tags.Single(e => e.LookupParameter("AB Room Group Number")?.AsString() == "1");
                Assert.Equal(16 + 1.125 * System.Math.PI, groupTag.LookupParameter("AB Real Area").AsDouble(), 9);
            }, new DrxAreaCalculationApp());
        }

        // Output as CSV of a calculation type whose output type the export does not take (an NFA
        // output kept in the project) tells that the output could not be written and asks for no
        // file to write it to.
        [Fact]
        public void CsvOutputOfAWrongOutputTypeWritesNothing()
        {
            Host.Open(onLevel1(Office + "<view id=\"30\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/>"), uiapp =>
            {
                List<string> messages = new List<string>();
                bool fileAsked = false;
                uiapp.DialogBoxShowing += (s, e) =>
                {
                    messages.Add(((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).Message);
                    ((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).OverrideResult((int)TaskDialogResult.Ok);
                };
                Dialogs.Answer(form => form.BeginInvoke((System.Action)(() =>
                {
                    DrxUiPropertyListView grid = Dialogs.Find<DrxUiPropertyListView>(form);
                    DrxPropertyArray selection = null, projectData = null;
                    grid.PropertyArrayArray.getPropertyArray(ref selection, "Selection");
                    ((DrxIDataPropertiesEditor)form).startSubdialog(selection.get("Rooms and room groups"));
                    grid.PropertyArrayArray.getPropertyArray(ref projectData, "Project data");
                    grid.getCell((DrxPropertyBase)projectData.get("Generate project data")).Value = false;
                    Dialogs.Press(form, "Compute");
                    DrxIDataProperties data = null;
                    ((DrxIDataPropertiesEditor)form).getCurrentData(ref data);
                    ((DrxAreaCalculationType)data).OutputType = EOutputType.kNFA;
                    ((DrxAreaCalculationType)data).OutputFormat = DrxAreaCalculationType.EOutputFormat.kCSV;
                    Dialogs.Press(form, "mButtonOutput");
                    Dialogs.Press(form, "OK");
                })), rooms =>
                {
                    Dialogs.Press(rooms, "btnRoomsCheckAll");
                    Dialogs.Press(rooms, "OK");
                }, save =>
                {
                    fileAsked = true;
                    save.DialogResult = DialogResult.Cancel;
                });
                string message = "";
                new DrxAreaCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                Assert.Contains("The output could not be written.", messages);
                Assert.False(fileAsked);
            }, new DrxAreaCalculationApp());
        }

        static DrxGeRing square(double x, double y, double size)
        {
            CurveArray curves = new CurveArray();
            XYZ[] p = { new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0) };
            for (int i = 0; i < 4; i++)
                curves.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            return DrxGeRing.createFromCurves(curves);
        }

        // A subarea's outline moves outward edge by edge for a positive offset (one edge by 1 of a
        // 4 x 4 square gives 20, all by 1 give 36); two squares 1 apart are 1 apart, crossing ones 0.
        [Fact]
        public void RingOffsetsAndDistancesFollowTheirEdges()
        {
            DrxGeRing ring = square(0, 0, 4);
            List<DrxGeRing> rings = null;
            Assert.Equal(ResultStatus.kOk, ring.offset_NonUniform(new List<double> { 1.0, 0.0, 0.0, 0.0 }, ref rings));
            Assert.Equal(20.0, System.Math.Abs(rings.Single().Area), 6);
            Assert.Equal(ResultStatus.kOk, ring.offset_Uniform(1.0, ref rings));
            Assert.Equal(36.0, System.Math.Abs(rings.Single().Area), 6);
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

        static DrxBody box(double x0, double y0, double x1, double y1, double height)
        {
            DrxBody body = new DrxBody();
            body.extrude(new List<XYZ> { new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) }, new XYZ(0, 0, height), true);
            return body;
        }

        // A wall body less a door through it only touches the door; their common part is the
        // door's 3 x 1 x 7 ft in the wall; cut at 4 ft the wall keeps what lies below.
        [Fact]
        public void WallBodyLessADoorOnlyTouchesIt()
        {
            DrxBody wall = box(0, 0, 10, 1, 10), door = box(4, -1, 7, 2, 7);
            Assert.Equal(DrxBodyInterferenceType.kBodiesTouch, (wall - door).bodyInterfere(door, 1e-6));
            List<XYZ> common = new List<XYZ>();
            (wall * door).getVertices(common);
            Assert.Equal(new[] { 4.0, 0.0, 0.0, 7.0, 1.0, 7.0 }, new[] { common.Min(p => p.X), common.Min(p => p.Y), common.Min(p => p.Z), common.Max(p => p.X), common.Max(p => p.Y), common.Max(p => p.Z) });
            List<XYZ> below = new List<XYZ>();
            (wall - Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 4))).getVertices(below);
            Assert.Equal(4.0, below.Max(p => p.Z), 9);
        }
    }
}
