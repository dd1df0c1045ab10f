using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxCalculationTests
    {
        // Two rooms on the inner faces of 1 ft walls (0.1 plaster, 0.8 concrete, 0.1 plaster),
        // 10 ft high: Office 20 x 15 ft, Store 10 x 15 ft; a tiled floor and a gypsum ceiling at
        // 9 ft in each, a 3 x 7 ft door between them, a 3 x 4 ft window in the Office's south wall.
        internal static readonly string Model = "<model title=\"RrxRooms\">"
            + "<material id=\"10\" name=\"Concrete\"/><material id=\"11\" name=\"Plaster\"/><material id=\"12\" name=\"Tiles\"/><material id=\"13\" name=\"Gypsum\"/>"
            + "<level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wallType id=\"30\" name=\"Plastered\"><layer width=\"0.1\" function=\"Finish1\" material=\"11\"/><layer width=\"0.8\" function=\"Structure\" material=\"10\"/><layer width=\"0.1\" function=\"Finish2\" material=\"11\"/></wallType>"
            + "<floorType id=\"31\" name=\"Tiled\"><layer width=\"0.1\" function=\"Finish1\" material=\"12\"/><layer width=\"0.9\" function=\"Structure\" material=\"10\"/></floorType>"
            + "<ceilingType id=\"32\" name=\"Gypsum\"><layer width=\"0.05\" function=\"Finish1\" material=\"13\"/></ceilingType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"-1,-0.5,0\" to=\"32,-0.5,0\"/></wall>"
            + "<wall id=\"101\" type=\"30\" level=\"20\" height=\"10\"><line from=\"31.5,-1,0\" to=\"31.5,16,0\"/></wall>"
            + "<wall id=\"102\" type=\"30\" level=\"20\" height=\"10\"><line from=\"32,15.5,0\" to=\"-1,15.5,0\"/></wall>"
            + "<wall id=\"103\" type=\"30\" level=\"20\" height=\"10\"><line from=\"-0.5,16,0\" to=\"-0.5,-1,0\"/></wall>"
            + "<wall id=\"104\" type=\"30\" level=\"20\" height=\"10\"><line from=\"20.5,0,0\" to=\"20.5,15,0\"/></wall>"
            + "<floor id=\"110\" type=\"31\" level=\"20\">" + Loop(0, 20) + "</floor><floor id=\"111\" type=\"31\" level=\"20\">" + Loop(21, 31) + "</floor>"
            + "<ceiling id=\"120\" type=\"32\" level=\"20\" offset=\"9\">" + Loop(0, 20) + "</ceiling><ceiling id=\"121\" type=\"32\" level=\"20\" offset=\"9\">" + Loop(21, 31) + "</ceiling>"
            + "<room id=\"200\" name=\"Office\" number=\"1\" level=\"20\" height=\"10\"><loop>" + Seg(100, 0, 0, 20, 0) + Seg(104, 20, 0, 20, 15) + Seg(102, 20, 15, 0, 15) + Seg(103, 0, 15, 0, 0) + "</loop></room>"
            + "<room id=\"201\" name=\"Store\" number=\"2\" level=\"20\" height=\"10\"><loop>" + Seg(100, 21, 0, 31, 0) + Seg(101, 31, 0, 31, 15) + Seg(102, 31, 15, 21, 15) + Seg(104, 21, 15, 21, 0) + "</loop></room>"
            + "<family id=\"300\" name=\"Single-Flush\" category=\"OST_Doors\"><symbol id=\"301\" name=\"3x7\"><param builtin=\"DOOR_WIDTH\" type=\"double\" value=\"3\"/><param builtin=\"DOOR_HEIGHT\" type=\"double\" value=\"7\"/></symbol></family>"
            + "<family id=\"310\" name=\"Fixed\" category=\"OST_Windows\"><symbol id=\"311\" name=\"3x4\"><param builtin=\"WINDOW_WIDTH\" type=\"double\" value=\"3\"/><param builtin=\"WINDOW_HEIGHT\" type=\"double\" value=\"4\"/></symbol></family>"
            + "<instance id=\"400\" symbol=\"301\" host=\"104\" level=\"20\" point=\"20.5,7.5,0\" fromRoom=\"200\" toRoom=\"201\"/>"
            + "<instance id=\"401\" symbol=\"311\" host=\"100\" level=\"20\" point=\"10,-0.5,3\" toRoom=\"200\"><param builtin=\"INSTANCE_ELEVATION_PARAM\" type=\"double\" value=\"3\"/></instance>"
            + "<view id=\"500\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"20\" active=\"true\"/><view id=\"501\" name=\"{3D}\" viewType=\"ThreeD\"/></model>";

        // The Store's east wall a half circle about (31, 7.5), 8 ft to its axis: the Store's outline,
        // floor and ceiling end in the half circle of its inner face, 7.5 ft.
        static readonly string ArcModel = Model.Replace("<line from=\"31.5,-1,0\" to=\"31.5,16,0\"/>", "<arc from=\"31,-0.5,0\" to=\"31,15.5,0\" through=\"39,7.5,0\"/>")
            .Replace("<line from=\"31,0,0\" to=\"31,15,0\"/>", "<arc from=\"31,0,0\" to=\"31,15,0\" through=\"38.5,7.5,0\"/>");

        static string Loop(int x0, int x1)
        {
            return "<loop><line from=\"" + x0 + ",0,0\" to=\"" + x1 + ",0,0\"/><line from=\"" + x1 + ",0,0\" to=\"" + x1 + ",15,0\"/>"
                + "<line from=\"" + x1 + ",15,0\" to=\"" + x0 + ",15,0\"/><line from=\"" + x0 + ",15,0\" to=\"" + x0 + ",0,0\"/></loop>";
        }

        static string Seg(int wall, int x0, int y0, int x1, int y1)
        {
            return "<segment element=\"" + wall + "\"><line from=\"" + x0 + "," + y0 + ",0\" to=\"" + x1 + "," + y1 + ",0\"/></segment>";
        }

        // In the calculation style dialog: the default style's ranges ticked (furniture aside) and
        // the output type picked (kept when null).
        internal static void tickRanges(Form form, string outputType)
        {
            foreach (DataGridViewRow row in Dialogs.Find<DataGridView>(form, "mDataGridView").Rows)
            {
                string name = row.Cells[0].Value as string;
                if (name != null && name.StartsWith("Calculate ") && !name.Contains("furniture"))
                    row.Cells[1].Value = true;
                if (name == "Output type" && outputType != null)
                    row.Cells[1].Value = outputType;
            }
        }

        // Export to schedules ticked (its row, not its group's), then the rows of what it exports
        // (they open once it is set).
        internal static void tickExports(Form form, params string[] exports)
        {
            DataGridView grid = Dialogs.Find<DataGridView>(form, "mDataGridView");
            foreach (DataGridViewRow row in grid.Rows)
                if (row.Cells[0].Value as string == "Export to schedules" && !row.Cells[1].ReadOnly)
                    row.Cells[1].Value = true;
            foreach (DataGridViewRow row in grid.Rows)
                if (exports.Contains(row.Cells[0].Value as string))
                    row.Cells[1].Value = true;
        }

        // Calculate, as a user runs it: the default style's ranges ticked (furniture aside) and the
        // CSV output picked, Compute, then OK (the framework module started first, as the host does).
        // The Office is 20 x 15 ft and 10 ft high: its walls 700 sq ft less its window (3 x 4 ft,
        // from its south wall) and the door (3 x 7 ft, from its east wall); the Store's end in a half circle.
        [Fact]
        public void CalculateComputesTheRoomsSurfaces()
        {
            RrxRoomQuantityData office = null, store = null;
            Host.Open(ArcModel, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                // The project data prompt that the export opens is answered to generate them (the
                // answer runs after the dialog shows, so that the prompt is answered in turn).
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                {
                    tickRanges(form, "CSV");
                    tickExports(form, "Wall surfaces", "Floor surfaces", "Ceiling surfaces");
                    Dialogs.Press(form, "mButtonCompute");
                    RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle;
                    for (int i = 0; i < style.RoomQuantityDataArray.size(); i++)
                        if ((style.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData).Room.Id.IntegerValue == 200)
                            office = style.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                        else
                            store = style.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                    Dialogs.Press(form, "OK");
                })), form => Dialogs.All<Button>(form).First(b => b.Text.StartsWith("Generate")).PerformClick());
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.NotNull(office);
                Assert.Equal(70, office.TotalLength, 6);
                Assert.Equal(300, office[RoomSurfaceType.kFloor], 6);
                Assert.Equal(300, office[RoomSurfaceType.kCeiling], 6);
                // Openings cut through the stand-in's booleans put corners on a 1e-6 ft grid:
                // surfaces summed over several faces hold to 5 places.
                Assert.Equal(700 - 12 - 21, office[RoomSurfaceType.kWall], 5);
                // The Store ends in the half circle (radius 7.5 ft): 35 + 7.5 pi ft round, its walls
                // 10 ft high less the door; the stand-in's wall faces are its 24 chords (0.17 sq ft short).
                Assert.Equal(35 + 7.5 * Math.PI, store.TotalLength, 6);
                // Its floor and ceiling 150 sq ft and the half disc (the arc comes back to 5 places).
                Assert.Equal(150 + 28.125 * Math.PI, store[RoomSurfaceType.kFloor], 5);
                Assert.Equal(150 + 28.125 * Math.PI, store[RoomSurfaceType.kCeiling], 5);
                Assert.Equal(350 + 75 * Math.PI - 21, store[RoomSurfaceType.kWall], 0.17);
                // Exported to the schedule: each quantity id's finish symbol holds its surface.
                Assert.Equal(new[] { "100: 188/200", "102: 200/200", "103: 150/150", "104: 129/150", "110: 300/300", "120: 300/300" },
                    new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Where(e => e.LookupParameter("RB Room Name")?.AsString() == "Office")
                        .Select(e => e.LookupParameter("RB Host Element ID").AsInteger() + ": " + Math.Round(e.LookupParameter("RB Surface Net").AsDouble(), 5) + "/" + Math.Round(e.LookupParameter("RB Surface Gross").AsDouble(), 5))
                        .OrderBy(row => row).ToArray());
                // The Store's: the half circle's wall is one row of its whole curved side, 75 pi sq ft
                // less what the stand-in's 24 chords cut off (0.17 sq ft).
                System.Collections.Generic.Dictionary<int, double> storeRows = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Where(e => e.LookupParameter("RB Room Name")?.AsString() == "Store")
                    .ToDictionary(e => e.LookupParameter("RB Host Element ID").AsInteger(), e => e.LookupParameter("RB Surface Net").AsDouble());
                Assert.Equal(new[] { 100, 101, 102, 104, 111, 121 }, storeRows.Keys.OrderBy(id => id));
                Assert.Equal(new[] { 100.0, 100, 129 }, new[] { 100, 102, 104 }.Select(id => Math.Round(storeRows[id], 5)));
                Assert.Equal(75 * Math.PI, storeRows[101], 0.17);
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }

        // The Store's ceiling and floor reach 1 ft into the Office (from x 19): each room gets its
        // part of them, the Office its own 300 sq ft and 1 x 15 ft of the Store's, the Store 150.
        [Fact]
        public void ACeilingAndFloorOverTwoRoomsCountInEach()
        {
            string model = Model.Replace("\"20\">" + Loop(21, 31), "\"20\">" + Loop(19, 31)).Replace("offset=\"9\">" + Loop(21, 31), "offset=\"9\">" + Loop(19, 31));
            double[] surfaces = new double[4];
            Host.Open(model, uiapp =>
            {
                Dialogs.Answer(form =>
                {
                    tickRanges(form, "CSV");
                    Dialogs.Press(form, "mButtonCompute");
                    RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle;
                    for (int i = 0; i < style.RoomQuantityDataArray.size(); i++)
                    {
                        RrxRoomQuantityData data = style.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                        int store = data.Room.Id.IntegerValue == 201 ? 2 : 0;
                        surfaces[store] = data[RoomSurfaceType.kCeiling];
                        surfaces[store + 1] = data[RoomSurfaceType.kFloor];
                    }
                    Dialogs.Press(form, "OK");
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal(new[] { 315.0, 315, 150, 150 }, surfaces.Select(a => Math.Round(a, 5)));
        }

        // Calculate, Compute, then Results, as a user checks the figures (rrx-rooms): the results
        // dialog lists both rooms and, for the Office's walls, its four faces in the project's m2
        // (188, 200, 150 and 129 sq ft: 667 less the window and the door); OK on both ends the
        // command Succeeded with the rooms' figures. "Rooms to calculate" and a face's Subareas show
        // their buttons.
        [Fact]
        public void ResultsListsBothRoomsQuantities()
        {
            string selection = null, subareas = null;
            string[] rooms = null, walls = null, heights = null, materials = null, figures = null;
            Host.Open(Model, uiapp =>
            {
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                    {
                        tickRanges(form, null);
                        selection = "" + Dialogs.Find<DataGridView>(form, "mDataGridView").Rows.Cast<DataGridViewRow>()
                            .First(row => row.Cells[0].Value as string == "Rooms to calculate").Cells[1].FormattedValue;
                        Dialogs.Press(form, "mButtonCompute");
                        RrxArray computed = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.RoomQuantityDataArray;
                        figures = Enumerable.Range(0, computed.size()).Select(i => computed.getAt(i) as RrxRoomQuantityData).Select(room => string.Join(" ",
                            new[] { room[RoomSurfaceType.kWall], room[RoomSurfaceType.kFloor], room[RoomSurfaceType.kCeiling], room.TotalLength }.Select(value => Math.Round(value, 5)))).ToArray();
                        Dialogs.Press(form, "mButtonResults");
                        Dialogs.Press(form, "OK");
                    })),
                    results =>
                    {
                        Jalranix.RrxUi.RrxUiTreeViewExtended tree = Dialogs.Find<Jalranix.RrxUi.RrxUiTreeViewExtended>(results, "mTreeRooms");
                        rooms = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
                        tree.Nodes[0].Nodes[0].Expand();
                        tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
                        DataGridView grid = Dialogs.Find<DataGridView>(results, "mGrdQuatities");
                        int area = grid.Columns.Cast<DataGridViewColumn>().First(column => column.HeaderText == "Area").Index;
                        walls = grid.Rows.Cast<DataGridViewRow>().Where(row => row.Visible).Select(row => "" + row.Cells[area].FormattedValue).OrderBy(text => text).ToArray();
                        heights = grid.Rows.Cast<DataGridViewRow>().Select(row => "" + row.Cells[grid.Columns.Cast<DataGridViewColumn>().First(column => column.HeaderText == "Height").Index].FormattedValue).ToArray();
                        materials = grid.Rows.Cast<DataGridViewRow>().Select(row => "" + row.Cells[grid.Columns.Cast<DataGridViewColumn>().First(column => column.HeaderText == "Materials").Index].FormattedValue).ToArray();
                        subareas = "" + grid.Rows[0].Cells[grid.Columns["Subareas"].Index].FormattedValue;
                        Dialogs.Press(results, "OK");
                    });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal("Select...", selection);
            Assert.Equal(new[] { "Office : 1", "Store : 2" }, rooms);
            Assert.Equal(new[] { "11.98", "13.94", "17.47", "18.58" }, walls);
            // A wall's surface row has no height of its own (not available: blank), its face the
            // 10 ft of the wall in the room, 3.05 m.
            Assert.Equal(new[] { "", "3.05", "", "3.05", "", "3.05", "", "3.05" }, heights);
            // Its faces' material that of the walls' plaster layers (the surfaces hold none).
            Assert.Equal(new[] { "", "Plaster", "", "Plaster", "", "Plaster", "", "Plaster" }, materials);
            Assert.Equal("Edit...", subareas);
            // Office 667 / 300 / 300 sq ft and 70 ft round, Store 479 / 150 / 150 and 50.
            Assert.Equal(new[] { "667 300 300 70", "479 150 150 50" }, figures);
        }

        // Calculate, Duplicate... (the name offered, "Default 2"), its ranges ticked, OK: the next
        // Calculate of the run (the dictionaries read again from the project) lists both styles,
        // and the duplicate keeps its ticks.
        [Fact]
        public void DuplicatedStyleIsListedByTheNextCalculate()
        {
            string[] styles = null;
            object walls = null;
            Host.Open(Model, uiapp =>
            {
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                    {
                        Dialogs.Press(form, "mButtonDuplicate");
                        tickRanges(form, null);
                        Dialogs.Press(form, "OK");
                    })),
                    duplicate => Dialogs.Press(duplicate, "OK"),
                    form =>
                    {
                        ComboBox type = Dialogs.Find<ComboBox>(form, "mComboBoxType");
                        styles = type.Items.Cast<object>().Select(item => "" + item).ToArray();
                        type.Text = "Default 2";
                        walls = Dialogs.Find<DataGridView>(form, "mDataGridView").Rows.Cast<DataGridViewRow>()
                            .First(row => row.Cells[0].Value as string == "Calculate walls").Cells[1].Value;
                        form.DialogResult = DialogResult.Cancel;
                    });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(Result.Cancelled, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal(new[] { "Default", "Default 2" }, styles);
            Assert.Equal(true, walls);
        }

        // Calculate, the style's structural elements materials set "By host", Duplicate... (the
        // name offered): the duplicate shown takes that setting with it.
        [Fact]
        public void DuplicatedStyleKeepsItsStructuralElementsMaterials()
        {
            object materials = null;
            Host.Open(Model, uiapp =>
            {
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                    {
                        DataGridView grid = Dialogs.Find<DataGridView>(form, "mDataGridView");
                        grid.Rows.Cast<DataGridViewRow>().First(row => row.Cells[0].Value as string == "Structural elements materials").Cells[1].Value = "By host";
                        Dialogs.Press(form, "mButtonDuplicate");
                        materials = grid.Rows.Cast<DataGridViewRow>().First(row => row.Cells[0].Value as string == "Structural elements materials").Cells[1].Value;
                        form.DialogResult = DialogResult.Cancel;
                    })),
                    duplicate => Dialogs.Press(duplicate, "OK"));
                string message = "";
                Assert.Equal(Result.Cancelled, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal("By host", materials);
        }

        // Calculate, the wall between the rooms moved 2 ft east in a transaction of its own (as the
        // host's Move), Idling, Calculate again: the style read back from the project keeps its
        // rooms, and the grown Office 22 x 15 ft (walls 740 less the window and the door, floor and
        // ceiling its own 300 and 15 of the Store's) and the Store 8 x 15 are computed.
        [Fact]
        public void TheNextCalculateComputesTheRoomsAfterAMove()
        {
            var figures = new System.Collections.Generic.List<string>();
            Host.Open(Model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                foreach (XYZ move in new[] { null, new XYZ(2, 0, 0) })
                {
                    if (move != null)
                        using (Transaction transaction = new Transaction(document, "Move"))
                        {
                            transaction.Start();
                            document.GetElement(new ElementId(104)).Location.Move(move);
                            transaction.Commit();
                        }
                    uiapp.RaiseIdling();
                    Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                        {
                            tickRanges(form, null);
                            Dialogs.Press(form, "mButtonCompute");
                            RrxArray computed = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.RoomQuantityDataArray;
                            figures.Add(string.Join(" | ", Enumerable.Range(0, computed.size()).Select(i => computed.getAt(i) as RrxRoomQuantityData).Select(room => string.Join(" ",
                                new[] { room[RoomSurfaceType.kWall], room[RoomSurfaceType.kFloor], room[RoomSurfaceType.kCeiling], room.TotalLength }.Select(value => Math.Round(value, 4))))));
                            Dialogs.Press(form, "OK");
                        })));
                    string message = "";
                    Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                }
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal(new[] { "667 300 300 70 | 479 150 150 50", "707 315 315 74 | 439 120 120 46" }, figures);
        }

        static RrxBody box(double x0, double y0, double x1, double y1, double height)
        {
            RrxBody body = new RrxBody();
            body.extrude(new System.Collections.Generic.List<XYZ> { new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) }, new XYZ(0, 0, height), true);
            return body;
        }

        // A wall's body in modeler mode (as the opening and interference checks switch it) loses
        // the volume of the door through it: 10 x 1 x 10 ft less 3 x 7 ft.
        [Fact]
        public void ModelerBodyOfAWallLosesItsDoorsVolume()
        {
            RrxBody wall = box(0, 0, 10, 1, 10), door = box(4, -1, 7, 2, 7);
            Assert.Equal(ResultStatus.kOk, wall.switchToAModelerBody());
            Assert.Equal(ResultStatus.kOk, door.switchToAModelerBody());
            Assert.Equal(ResultStatus.kOk, wall.boolOper2(door, RrxBoolOperType.kBoolOperSubtract));
            Assert.Equal(79, wall.Volume, 6);
            Assert.True(wall.isValid(1));
        }

        // An arc in a room's outline is put back after tessellation: a half disc of radius 5 ft
        // has 12.5 pi sq ft and 10 + 5 pi ft of perimeter.
        [Fact]
        public void UntessellatedOutlineMeasuresItsArc()
        {
            CurveArray curves = new CurveArray();
            curves.Append(Line.CreateBound(new XYZ(-5, 0, 0), new XYZ(5, 0, 0)));
            curves.Append(Arc.Create(new XYZ(5, 0, 0), new XYZ(-5, 0, 0), new XYZ(0, 5, 0)));
            RrxGeProfile profile = new RrxGeProfile();
            profile.addRing(RrxGeRing.createFromCurves(curves, null));
            profile.untessellate();
            Assert.Equal(12.5 * System.Math.PI, profile.Area, 6);
            Assert.Equal(10 + 5 * System.Math.PI, profile.Perimeter, 6);
        }

        // The Store picked through a room group (a group of it) joins the Office picked directly in
        // the selection that the calculation runs on.
        [Fact]
        public void RoomsOfAPickedRoomGroupAreSelected()
        {
            Host.Open(Model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                using (RrxRoomQuantitySelectionData selection = new RrxRoomQuantitySelectionData())
                using (Transaction transaction = new Transaction(document, "Group"))
                {
                    transaction.Start();
                    selection.RoomGroups.Append(document.Create.NewGroup(new[] { new ElementId(201) }));
                    transaction.Commit();
                    selection.Rooms.Append(document.GetElement(new ElementId(200)));
                    Assert.Equal(ResultStatus.kOk, selection.updateRoomSelection());
                    Assert.Equal(new[] { 200, 201 }, selection.RoomSelection.Cast<Element>().Select(room => room.Id.IntegerValue));
                }
            });
        }

        // A wall face takes its areas from its automatic main subarea: 5 sq ft after a reduction,
        // 6 sq ft without it.
        [Fact]
        public void WallFaceKeepsItsAreaWithoutReduction()
        {
            Host.Open(Model, uiapp =>
            {
                RrxWallSurfaceData surface = new RrxWallSurfaceData { ParentData = new RrxRoomQuantityData() };
                RrxWallFaceData face = new RrxWallFaceData { ParentData = surface };
                face.Subareas.add(new RrxWallSurfaceSubareaData { ParentData = face, Type = SurfaceType.kSubAreaAutomaticAreaCalculation, Area = 5, AreaWoReduction = 6 });
                Assert.Equal(ResultStatus.kOk, face.validateData());
                Assert.Equal(5, face.Area, 6);
                Assert.Equal(6, face.AreaWoReduction, 6);
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }

        // A touching profile of two faces, one outline each (2 x 2 and 1 x 1 ft): the surface
        // area is the sum of both, 5 sq ft.
        [Fact]
        public void SurfaceAreaAddsTheOutlinesOfEveryFace()
        {
            RrxArray faces = new RrxArray();
            foreach (double size in new[] { 2.0, 1.0 })
            {
                RrxGeProfile profile = new RrxGeProfile();
                profile.addRing(RrxGeRing.createFromSortedSegmentCurves(new System.Collections.Generic.List<XYZ> {
                    new XYZ(0, 0, 0), new XYZ(size, 0, 0), new XYZ(size, size, 0), new XYZ(0, size, 0), new XYZ(0, 0, 0) }));
                RrxArray touches = new RrxArray();
                touches.add(new RrxBodyTouchData { Profile = profile });
                faces.add(new RrxFaceBodyTouchData { BodyTouchDataArray = touches });
            }
            double area = 0;
            bool bIntersect = false;
            Assert.Equal(ResultStatus.kOk, RrxAlgorithmComputeWallSurfaces.getElementSurfaceArea(ref area, null, ref faces, null, ref bIntersect));
            Assert.Equal(5.0, area, 9);
        }
    }
}
