using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUi;
using Xunit;

namespace Jalranix.Tests.p001
{
    // The room commands run as the host runs them, on the selection set in the active view.
    [Collection("p004 WinForms")]
    public class DrxRoomCommandsTests
    {
        // Level 1: Office 20 x 10 (room 200) and Kitchen 10 x 10 (room 201); the room group tag,
        // room assignment type (Living 1.0, Storage 0.5), area schedule tag and floor area tag
        // families; two area schedule tags placed (410, 411) and the room group tag "Ground" 1 (420).
        const string Rooms = "<model title=\"p001\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<room id=\"200\" name=\"Office\" number=\"101\" level=\"20\" height=\"10\"><loop>"
            + "<segment><line from=\"0,0,0\" to=\"20,0,0\"/></segment><segment><line from=\"20,0,0\" to=\"20,10,0\"/></segment>"
            + "<segment><line from=\"20,10,0\" to=\"0,10,0\"/></segment><segment><line from=\"0,10,0\" to=\"0,0,0\"/></segment></loop></room>"
            + "<room id=\"201\" name=\"Kitchen\" number=\"102\" level=\"20\" height=\"10\"><loop>"
            + "<segment><line from=\"20,0,0\" to=\"30,0,0\"/></segment><segment><line from=\"30,0,0\" to=\"30,10,0\"/></segment>"
            + "<segment><line from=\"30,10,0\" to=\"20,10,0\"/></segment><segment><line from=\"20,10,0\" to=\"20,0,0\"/></segment></loop></room>"
            + "<family id=\"320\" name=\"Room Group Tag\" category=\"OST_GenericAnnotation\"><param name=\"Room Group Name\" type=\"string\" value=\"\" instance=\"true\"/>"
            + "<param name=\"Room Group Number\" type=\"string\" value=\"\" instance=\"true\"/><symbol id=\"321\" name=\"Room Group Tag\"/></family>"
            + "<family id=\"330\" name=\"Room Assignment Type\" category=\"OST_GenericAnnotation\">"
            + "<param name=\"Roof Signature\" type=\"string\" value=\"Room Assignment Type\"/>"
            + "<symbol id=\"331\" name=\"Living\"><param name=\"Roof Signature\" type=\"string\" value=\"Room Assignment Type\"/><param name=\"Room Type\" type=\"string\" value=\"Living\"/>"
            + "<param name=\"Calculation Factor\" type=\"double\" value=\"1\"/><param name=\"Comments\" type=\"string\" value=\"full\"/></symbol>"
            + "<symbol id=\"332\" name=\"Storage\"><param name=\"Roof Signature\" type=\"string\" value=\"Room Assignment Type\"/><param name=\"Room Type\" type=\"string\" value=\"Storage\"/>"
            + "<param name=\"Calculation Factor\" type=\"double\" value=\"0.5\"/><param name=\"Comments\" type=\"string\" value=\"half\"/></symbol></family>"
            + "<instance id=\"420\" symbol=\"321\" level=\"20\" point=\"15,5,0\"><param name=\"Room Group Name\" type=\"string\" value=\"Ground\"/>"
            + "<param name=\"Room Group Number\" type=\"string\" value=\"1\"/></instance>"
            + "<family id=\"340\" name=\"Area Schedule Tag\" category=\"OST_GenericAnnotation\"><symbol id=\"341\" name=\"Room\"/></family>"
            + "<instance id=\"410\" symbol=\"341\" level=\"20\" point=\"10,5,0\"/><instance id=\"411\" symbol=\"341\" level=\"20\" point=\"25,5,0\"/>"
            + "<family id=\"350\" name=\"Floor Area Tag\" category=\"OST_GenericAnnotation\"><symbol id=\"351\" name=\"Floor Area\"/></family>"
            + "<view id=\"500\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"20\" active=\"true\"/></model>";

        // Runs the command as its button does, with the given elements selected.
        static Result run(UIApplication uiapp, IExternalCommand command, params int[] selection)
        {
            uiapp.ActiveUIDocument.Selection.SetElementIds(selection.Select(i => new ElementId(i)).ToList());
            string message = "";
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // Edit Rooms shows each selected room's name and number in turn, its sub-area (one row) and
        // the plan views to pick manual sub-areas in, and offers the room assignment types of the
        // family as room types; what is typed or chosen and confirmed with OK (a room factor typed
        // into its cell too) is written to that room, with the room's area data in its shared
        // parameters.
        [Fact]
        public void EditRoomsWritesTheConfirmedDataToEachSelectedRoom()
        {
            Host.Open(Rooms, uiapp =>
            {
                Dialogs.Answer(form =>
                {
                    Assert.Equal("Office", Dialogs.Find<ComboBox>(form, "cmbName").Text);
                    Assert.Equal("101", Dialogs.Find<TextBox>(form, "edtNumber").Text);
                    Assert.Equal(new[] { "Level 1" }, Dialogs.Find<ComboBox>(form, "cbUseView").Items.Cast<string>());
                    Assert.Equal(1, Dialogs.Find<DataGridView>(form, "grdSubareas").Rows.Count);
                    Dialogs.Find<ComboBox>(form, "cmbName").Text = "Lab";
                    Dialogs.Find<TextBox>(form, "edtNumber").Text = "105";
                    DrxUiPropertyListView grid = Dialogs.Find<DrxUiPropertyListView>(form);
                    DrxPropertyArray room = null;
                    grid.PropertyArrayArray.getPropertyArray(ref room, "Room");
                    DataGridViewComboBoxCell type = (DataGridViewComboBoxCell)grid.getCell((DrxPropertyBase)room.get("Room type"));
                    Assert.Equal(new[] { "Living", "Not defined", "Storage" }, type.Items.Cast<string>().OrderBy(t => t));
                    type.Value = "Storage";
                    grid.CurrentCell = grid.getCell((DrxPropertyBase)room.get("Room factor"));
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "50";
                    grid.EndEdit();
                    Dialogs.Press(form, "btnOK");
                }, form =>
                {
                    Assert.Equal("Kitchen", Dialogs.Find<ComboBox>(form, "cmbName").Text);
                    Dialogs.Find<TextBox>(form, "edtNumber").Text = "106";
                    Dialogs.Press(form, "btnOK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomEditCmd(), 200, 201));
                Assert.Equal("106", uiapp.ActiveUIDocument.Document.GetElement(new ElementId(201)).get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString());
                Element room = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(200));
                Assert.Equal("105", room.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString());
                Assert.Equal("Lab", room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString());
                Assert.Equal("None", room.LookupParameter("Reduction Type").AsString());
                Assert.Equal("Storage", room.LookupParameter("Room Category").AsString());
                Assert.Equal(50, room.LookupParameter("Room Calculation Factor").AsInteger());
            }, new DrxAreaCalculationApp());
        }

        // Room Assignments lists the types of the room assignment type family with the first
        // one's data; a value edited, a type duplicated and one deleted are kept in the family
        // on OK. (The answer goes on after the dialog shows, so that the duplicate dialog it
        // opens gets the next answer.)
        [Fact]
        public void RoomAssignmentsEditsAddsAndDeletesTypesOfTheFamily()
        {
            Host.Open(Rooms, uiapp =>
            {
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                {
                    ComboBox types = Dialogs.Find<ComboBox>(form, "mComboBoxType");
                    Assert.Equal(new[] { "Living", "Storage" }, types.Items.Cast<string>());
                    DataGridView grid = Dialogs.Find<DataGridView>(form);
                    Assert.Equal(new[] { "Living", "100", "full" }, grid.Rows.Cast<DataGridViewRow>().Skip(1).Select(r => "" + r.Cells[1].FormattedValue));
                    grid.CurrentCell = grid.Rows[3].Cells[1];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "whole";
                    grid.EndEdit();
                    Dialogs.Answer(duplicate => { Dialogs.Find<TextBox>(duplicate, "mTextBoxName").Text = "Office"; Dialogs.Press(duplicate, "OK"); });
                    Dialogs.Press(form, "mButtonDuplicate");
                    types.Text = "Storage";
                    Dialogs.Press(form, "mButtonDelete");
                    Dialogs.Press(form, "btnOK");
                })));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomAssignmentsEditCmd()));
                var family = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                    .Where(t => t.Family.Name == "Room Assignment Type").ToDictionary(t => t.Name);
                Assert.Equal(new[] { "Living", "Office" }, family.Keys.OrderBy(n => n));
                Assert.Equal("whole", family["Living"].LookupParameter("Comments").AsString());
                Assert.Equal("Living", family["Office"].LookupParameter("Room Type").AsString());
                Assert.Equal(1.0, family["Office"].LookupParameter("Calculation Factor").AsDouble());
            }, new DrxAreaCalculationApp());
        }

        // The rooms inside four 0.6562 ft walls around them (100-103).
        static readonly string RoomsInWalls = Rooms.Replace("<room id=\"200\"", "<material id=\"10\" name=\"Concrete\"/><wallType id=\"30\" name=\"W\"><layer width=\"0.6562\" function=\"Structure\" material=\"10\"/></wallType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall><wall id=\"101\" type=\"30\" level=\"20\" height=\"10\"><line from=\"30,0,0\" to=\"30,10,0\"/></wall>"
            + "<wall id=\"102\" type=\"30\" level=\"20\" height=\"10\"><line from=\"30,10,0\" to=\"0,10,0\"/></wall><wall id=\"103\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,10,0\" to=\"0,0,0\"/></wall><room id=\"200\"");

        // Add Floor Area opens its dialog at the picked point; Automatic detection on a wall of the
        // four 0.6562 ft walls around the rooms adds a gross floor area row of their outline
        // (30.6562 x 10.6562 less the four open corners of 0.3281 x 0.3281: 326.25 ft2, 30.31 m2
        // in the project's unit as the construction rows); Construction
        // elements on two walls adds a construction floor area row each (30 x 0.6562 = 19.69 ft2,
        // 1.83 m2; 10 x 0.6562 = 6.56 ft2, 0.61 m2); its net floor area rows (the project's rooms,
        // added with the net floor area's selection) are built without the room edit's lists. The
        // floor area's tag stands there in the plan and keeps its totals and rows (in ft2). The
        // dialog offers the plan views to select in (no 3D view), the active one chosen.
        [Fact]
        public void AddFloorAreaPlacesItsTagAtThePickedPoint()
        {
            Host.Open(RoomsInWalls.Replace("</model>", "<view id=\"501\" name=\"{3D}\" viewType=\"ThreeD\"/></model>"), uiapp =>
            {
                uiapp.ActiveUIDocument.Selection.Points.Add(new XYZ(5, 5, 0));
                Dialogs.Answer(form =>
                {
                    ComboBox views = Dialogs.Find<ComboBox>(form, "cbGFAUseView");
                    Assert.Equal(new[] { "Level 1" }, views.Items.Cast<string>());
                    Assert.Equal("Level 1", views.Text);
                    Dialogs.Press(form, "butGFASelAutomaticDetection");
                }, form =>
                {
                    Assert.Contains("(5, 5, 0)", Dialogs.Find<Label>(form, "labelTagLocation").Text);
                    DataGridView gfa = Dialogs.Find<DataGridView>(form, "gridGFA");
                    DataGridViewColumn area = gfa.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Floor area GFA total");
                    Assert.Equal(new[] { "30.31" }, gfa.Rows.Cast<DataGridViewRow>().Select(r => "" + r.Cells[area.Index].FormattedValue));
                    uiapp.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(100), new ElementId(101) });
                    Dialogs.Find<TabControl>(form).SelectedIndex = 1;
                    Dialogs.Press(form, "butCFASelConstructionElements");
                }, form =>
                {
                    DataGridView cfa = Dialogs.Find<DataGridView>(form, "gridCFA");
                    DataGridViewColumn cfaArea = cfa.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Floor area CFA total");
                    Assert.Equal(new[] { "1.83", "0.61" }, cfa.Rows.Cast<DataGridViewRow>().Select(r => "" + r.Cells[cfaArea.Index].FormattedValue));
                    Dialogs.Find<TabControl>(form).SelectedIndex = 2;
                    Dialogs.Press(form, "butNFASel");
                    Assert.Equal(new[] { "101", "102" }, Dialogs.Find<DataGridView>(form, "gridNFA").Rows.Cast<DataGridViewRow>().Select(r => "" + r.Cells[3].Value));
                    Dialogs.Press(form, "btnOk");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxFloorAreaAddCmd(), 100));
                AnnotationSymbol tag = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(AnnotationSymbol))
                    .Cast<AnnotationSymbol>().Single(t => t.AnnotationSymbolType.Id.IntegerValue == 351);
                Assert.True(new XYZ(5, 5, 0).IsAlmostEqualTo((tag.Location as LocationPoint).Point));
                Assert.Equal(500, tag.OwnerViewId.IntegerValue);
                string kept = tag.LookupParameter("JALRANIX_EXTENDED_DATA_ACI_GENERICANNOTATION").AsString();
                Assert.StartsWith("GFA=326.248; CFA=26.248; ", kept);
                Assert.Contains("; GFA area1=+326.248; CFA lines1=19.686; CFA lines2=6.562", kept);
            }, new DrxAreaCalculationApp());
        }

        // Under DIN 277-2016, chosen with the options' Change..., the next command takes the
        // project's standard: the gross floor area of Automatic detection (326.25 ft2, regular
        // case R by default) is written to the DIN 277-2016 floor area tag's R parameter.
        [Fact]
        public void AddFloorAreaUnderDIN277_2016WritesTheTotalsToItsTag()
        {
            Host.Open(RoomsInWalls, uiapp =>
            {
                uiapp.DialogBoxShowing += (s, e) => ((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).OverrideResult((int)TaskDialogResult.CommandLink1);
                Dialogs.Answer(form => form.BeginInvoke(new Action(() => { Dialogs.Press(form, "btnChange"); Dialogs.Press(form, "OK"); })), form =>
                {
                    Dialogs.Find<ComboBox>(form, "mComboBoxStandard").Text = "DIN 277 (2016)";
                    Dialogs.Press(form, "OK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaCalculationOptionsCmd()));
                uiapp.ActiveUIDocument.Selection.Points.Add(new XYZ(5, 5, 0));
                Dialogs.Answer(form => Dialogs.Press(form, "butGFASelAutomaticDetection"), form => Dialogs.Press(form, "btnOk"));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxFloorAreaAddCmd(), 100));
                Parameter gross = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(AnnotationSymbol))
                    .Select(t => t.LookupParameter("GFA Regular Case R")).Single(p => p != null);
                Assert.Equal(326.25, gross.AsDouble(), 2);
            }, new DrxAreaCalculationApp());
        }

        // Options: after Change... to DIN 277 (Germany) the grid shows the new standard's options;
        // a text that is no length ("abc") typed in Height line 1 is refused with the base
        // library's message, and 2.5 (m, in feet 8.2021) typed then and 10 (%) under H1 in its
        // factors are what the project keeps on OK, beside the default 50 (%) between H1 and H2.
        [Fact]
        public void OptionsKeepAValueTypedAfterChange()
        {
            Host.Open(Rooms, uiapp =>
            {
                System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
                uiapp.DialogBoxShowing += (s, e) =>
                {
                    messages.Add(((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).Message);
                    ((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).OverrideResult((int)TaskDialogResult.CommandLink1);
                };
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                {
                    Dialogs.Press(form, "btnChange");
                    DrxUiPropertyListView grid = Dialogs.Find<DrxUiPropertyListView>(form);
                    DrxPropertyArray lines = null, factors = null;
                    grid.PropertyArrayArray.getPropertyArray(ref lines, "Height lines");
                    grid.PropertyArrayArray.getPropertyArray(ref factors, "Factors");
                    foreach (var (group, name, typed) in new[] { (lines, "Height line 1", "abc"), (lines, "Height line 1", "2.5"), (factors, "Under H1", "10") })
                    {
                        grid.CurrentCell = grid.getCell((DrxPropertyBase)group.get(name));
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = typed;
                        grid.EndEdit();
                    }
                    Dialogs.Press(form, "OK");
                })), form =>
                {
                    Dialogs.Find<ComboBox>(form, "mComboBoxStandard").Text = "DIN 277 (Germany)";
                    Dialogs.Press(form, "OK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaCalculationOptionsCmd()));
                string[] kept = uiapp.ActiveUIDocument.Document.ProjectInformation.LookupParameter("AreaCalculationInternationalOptions").AsString().Split(';');
                Assert.Equal("152", kept[0]);
                Assert.Equal(2.5 / 0.3048, double.Parse(kept[1], System.Globalization.CultureInfo.InvariantCulture), 9);
                Assert.Equal("10", kept[4]);
                Assert.Equal("50", kept[5]);
                Assert.Contains("The value could not be read.", messages);
            }, new DrxAreaCalculationApp());
        }

        // A closed chain of four model lines, 4 x 2, inside the Office (600-603), as the model file holds them.
        const string Chain = "<modelLine id=\"600\"><line from=\"2,2,0\" to=\"6,2,0\"/></modelLine><modelLine id=\"601\"><line from=\"6,2,0\" to=\"6,4,0\"/></modelLine>"
            + "<modelLine id=\"602\"><line from=\"6,4,0\" to=\"2,4,0\"/></modelLine><modelLine id=\"603\"><line from=\"2,4,0\" to=\"2,2,0\"/></modelLine>";

        // Edit Rooms' Add manual subareas on a line of the chain lists its contour as a sub-area
        // of the Office; on OK the next Calculate deducts it (200 - 4 x 2 = 192 ft2).
        [Fact]
        public void EditRoomsAddsAManualSubareaThatTheNextCalculateDeducts()
        {
            Host.Open(Rooms.Replace("<view id=\"500\"", Chain + "<view id=\"500\""), uiapp =>
            {
                Dialogs.Answer(form => { Dialogs.Find<TabControl>(form).SelectedIndex = 1; Dialogs.Press(form, "btnAddSubAreas"); }, form =>
                {
                    Assert.Equal(2, Dialogs.Find<DataGridView>(form, "grdSubareas").Rows.Count);
                    Dialogs.Press(form, "btnOK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomEditCmd(), 200, 601));
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp));
                Assert.Equal(192.0, uiapp.ActiveUIDocument.Document.GetElement(new ElementId(200)).LookupParameter("Real Area").AsDouble(), 9);
            }, new DrxAreaCalculationApp());
        }

        // Edit Rooms in a model with no plan view (only a 3D view, the use-view list empty): Add
        // manual subareas on a line of the chain still lists its contour as a sub-area of the Office.
        [Fact]
        public void EditRoomsAddsAManualSubareaWithNoPlanViewToUse()
        {
            Host.Open(Rooms.Replace("<view id=\"500\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"20\"", Chain + "<view id=\"500\" name=\"{3D}\" viewType=\"ThreeD\""), uiapp =>
            {
                Dialogs.Answer(form =>
                {
                    Assert.Empty(Dialogs.Find<ComboBox>(form, "cbUseView").Items);
                    Dialogs.Find<TabControl>(form).SelectedIndex = 1;
                    Dialogs.Press(form, "btnAddSubAreas");
                }, form =>
                {
                    Assert.Equal(2, Dialogs.Find<DataGridView>(form, "grdSubareas").Rows.Count);
                    Dialogs.Press(form, "btnOK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomEditCmd(), 200, 601));
            }, new DrxAreaCalculationApp());
        }

        // With the subrooms' project data, Calculate puts out the manual sub-area's row: a tag of
        // the area schedule tag's Sub Room type (the shipped family's category, to which the
        // schedule parameters are bound) holding its name and area (8 ft2, 0.74 m2); the next
        // Calculate writes the same tag again.
        [Fact]
        public void CalculatePutsOutTheSubareaRow()
        {
            Host.Open(Rooms.Replace("category=\"OST_GenericAnnotation\"><symbol id=\"341\" name=\"Room\"/>", "category=\"OST_SpecialityEquipment\"><symbol id=\"341\" name=\"Room\"/><symbol id=\"342\" name=\"Sub Room\"/>").Replace("<view id=\"500\"", Chain + "<view id=\"500\""), uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                Dialogs.Answer(form => { Dialogs.Find<TabControl>(form).SelectedIndex = 1; Dialogs.Press(form, "btnAddSubAreas"); }, form => Dialogs.Press(form, "btnOK"));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomEditCmd(), 200, 601));
                Func<Element[]> rows = () => new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Where(e => e.GetTypeId().IntegerValue == 342).ToArray();
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp, "subroom"));
                Element row = rows().Single();
                Assert.Equal("Manual 1", row.LookupParameter("AB Subarea Name").AsString());
                Assert.Equal(8.0, row.LookupParameter("AB Real Area").AsDouble(), 9);
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp, "subroom"));
                Assert.Equal(row.Id, rows().Single().Id);
            }, new DrxAreaCalculationApp());
        }

        // Options under DIN 277 (Germany), chosen with Change..., its minimum area typed (m2),
        // then a manual sub-area (4 x 2 ft, 0.74 m2) in the Office: Calculate deducts it above a
        // minimum of 0.5 m2 (192 ft2); at or below a minimum of 1 m2 (Ignore on, its default) the
        // next ignores it, leaving the Office at 200 ft2.
        [Fact]
        public void CalculateIgnoresASubareaAtOrBelowTheGermanMinimumArea()
        {
            Host.Open(Rooms.Replace("<view id=\"500\"", Chain + "<view id=\"500\""), uiapp =>
            {
                // Change... confirmed; the next Calculate keeps DIN 277 (Germany) (not DIN 277-2016).
                uiapp.DialogBoxShowing += (s, e) => ((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).OverrideResult((int)(((Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs)e).Message.Contains("DIN277 2016")
                    ? TaskDialogResult.CommandLink2 : TaskDialogResult.CommandLink1));
                double[] office = new double[2];
                for (int i = 0; i < 2; i++)
                {
                    string minimum = i == 0 ? "0.5" : "1";
                    Action<Form> change = form =>
                    {
                        Dialogs.Find<ComboBox>(form, "mComboBoxStandard").Text = "DIN 277 (Germany)";
                        Dialogs.Press(form, "OK");
                    };
                    Dialogs.Answer(new Action<Form>[] { form => form.BeginInvoke(new Action(() =>
                    {
                        if (minimum == "0.5")
                            Dialogs.Press(form, "btnChange");
                        DrxUiPropertyListView grid = Dialogs.Find<DrxUiPropertyListView>(form);
                        DrxPropertyArray byArea = null;
                        grid.PropertyArrayArray.getPropertyArray(ref byArea, "Ignore by area");
                        grid.CurrentCell = grid.getCell((DrxPropertyBase)byArea.get("Minimum area"));
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = minimum;
                        grid.EndEdit();
                        Dialogs.Press(form, "OK");
                    })), change }.Take(2 - i).ToArray());
                    Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaCalculationOptionsCmd()));
                    if (i == 0)
                    {
                        Dialogs.Answer(form => { Dialogs.Find<TabControl>(form).SelectedIndex = 1; Dialogs.Press(form, "btnAddSubAreas"); }, form => Dialogs.Press(form, "btnOK"));
                        Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomEditCmd(), 200, 601));
                    }
                    Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp));
                    office[i] = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(200)).LookupParameter("Real Area").AsDouble();
                }
                Assert.Equal(192.0, office[0], 9);
                Assert.Equal(200.0, office[1], 9);
            }, new DrxAreaCalculationApp());
        }

        // Contours on one of four detail lines of the plan closing a 20 x 15 rectangle (as the
        // model file holds them) adds a gross floor area row of the chain the line is joined into
        // (300 ft2, 27.87 m2).
        [Fact]
        public void AddFloorAreaContoursFollowTheJoinedLines()
        {
            string chain = "<detailLine id=\"610\" view=\"500\"><line from=\"40,0,0\" to=\"60,0,0\"/></detailLine><detailLine id=\"611\" view=\"500\"><line from=\"60,0,0\" to=\"60,15,0\"/></detailLine>"
                + "<detailLine id=\"612\" view=\"500\"><line from=\"60,15,0\" to=\"40,15,0\"/></detailLine><detailLine id=\"613\" view=\"500\"><line from=\"40,15,0\" to=\"40,0,0\"/></detailLine>";
            Host.Open(Rooms.Replace("</model>", chain + "</model>"), uiapp =>
            {
                uiapp.ActiveUIDocument.Selection.Points.Add(new XYZ(5, 5, 0));
                Dialogs.Answer(form => Dialogs.Press(form, "butGFASelContours"), form =>
                {
                    DataGridView gfa = Dialogs.Find<DataGridView>(form, "gridGFA");
                    DataGridViewColumn area = gfa.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Floor area GFA total");
                    Assert.Equal(new[] { "27.87" }, gfa.Rows.Cast<DataGridViewRow>().Select(r => "" + r.Cells[area.Index].FormattedValue));
                    Dialogs.Press(form, "btnOk");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxFloorAreaAddCmd(), 612));
            }, new DrxAreaCalculationApp());
        }

        static AnnotationSymbol groupTag(UIApplication uiapp, int id)
        {
            return uiapp.ActiveUIDocument.Document.GetElement(new ElementId(id)) as AnnotationSymbol;
        }

        // Add Room Group groups the picked rooms under the next free number (the project's group
        // "Ground" has 1): its tag stands amid them with a leader to each.
        [Fact]
        public void AddRoomGroupGroupsThePickedRoomsUnderTheNextFreeNumber()
        {
            Host.Open(Rooms, uiapp =>
            {
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomGroupAddCmd(), 200, 201));
                AnnotationSymbol tag = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(AnnotationSymbol))
                    .Cast<AnnotationSymbol>().Single(t => t.Id.IntegerValue != 420 && t.AnnotationSymbolType.Id.IntegerValue == 321);
                Assert.Equal("2", tag.LookupParameter("Room Group Number").AsString());
                Assert.True(new XYZ(17.5, 5, 0).IsAlmostEqualTo((tag.Location as LocationPoint).Point));
                Assert.Equal(new[] { 10.0, 25.0 }, tag.GetLeaders().Select(l => l.End.X).OrderBy(x => x));
            }, new DrxAreaCalculationApp());
        }

        // Edit Room Groups puts the rooms picked after a group's tag into the group, and takes
        // out again a room that is in it; the tag's leaders follow its rooms.
        [Fact]
        public void EditRoomGroupsAddsAndRemovesThePickedRooms()
        {
            Host.Open(Rooms, uiapp =>
            {
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomGroupEditCmd(), 420, 200, 201));
                Assert.Equal(new[] { 10.0, 25.0 }, groupTag(uiapp, 420).GetLeaders().Select(l => l.End.X).OrderBy(x => x));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxRoomGroupEditCmd(), 420, 200));
                Assert.Equal(new[] { 25.0 }, groupTag(uiapp, 420).GetLeaders().Select(l => l.End.X));
                Assert.Equal("Ground", groupTag(uiapp, 420).LookupParameter("Room Group Name").AsString());
            }, new DrxAreaCalculationApp());
        }

        // A calculation type made with Duplicate... in the calculation dialog is kept in the
        // project information: a dictionary opened anew on the document (as the next session's)
        // lists it beside the default type, and so does the next Calculate of the same run.
        [Fact]
        public void CalculateListsTheTypeDuplicatedBefore()
        {
            Host.Open(Rooms, uiapp =>
            {
                string[] types = null;
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                {
                    Dialogs.Answer(duplicate => { Dialogs.Find<TextBox>(duplicate, "mTextBoxName").Text = "Upper floors"; Dialogs.Press(duplicate, "OK"); });
                    Dialogs.Press(form, "mButtonDuplicate");
                    Dialogs.Press(form, "OK");
                })));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaCalculationCmd()));
                Assert.NotNull(uiapp.ActiveUIDocument.Document.ProjectInformation.LookupParameter("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE"));
                using (new Jalranix.DrxUtils.DrxContext(uiapp.ActiveUIDocument.Document))
                using (var fresh = new Jalranix.DrxData.DrxDictionaryAreaCalculationType())
                {
                    fresh.open();
                    Assert.Equal(new[] { "Standard", "Upper floors" }, Enumerable.Range(0, fresh.getDictionaryItems().size()).Select(i => ((Jalranix.DrxData.DrxDictionaryItemData)fresh.getDictionaryItems().getAt(i)).Name).OrderBy(n => n));
                }
                Dialogs.Answer(form => { types = Dialogs.Find<ComboBox>(form, "mComboBoxType").Items.Cast<string>().ToArray(); Dialogs.Press(form, "Cancel"); });
                run(uiapp, new DrxAreaCalculationCmd());
                Assert.Contains("Upper floors", types);
            }, new DrxAreaCalculationApp());
        }

        // Renaming a calculation type to the name of another one is refused: both types stay,
        // each under its own name.
        [Fact]
        public void RenamingATypeToAnotherTypesNameIsRefused()
        {
            Host.Open(Rooms, uiapp =>
            {
                using (new Jalranix.DrxUtils.DrxContext(uiapp.ActiveUIDocument.Document))
                using (var types = new Jalranix.DrxData.DrxDictionaryAreaCalculationType())
                {
                    types.open();
                    Assert.Equal(Jalranix.DrxEnums.ResultStatus.kOk, types.duplicateItem("Standard", "Upper floors"));
                    Assert.Equal(Jalranix.DrxEnums.ResultStatus.kAlreadyInList, types.renameItem("Upper floors", "Standard"));
                    Assert.Equal(new[] { "Standard", "Upper floors" }, Enumerable.Range(0, types.getDictionaryItems().size()).Select(i => ((Jalranix.DrxData.DrxDictionaryItemData)types.getDictionaryItems().getAt(i)).Name).OrderBy(n => n));
                    Assert.NotNull(types.getDictionaryItems().get("Upper floors", -2));
                }
            }, new DrxAreaCalculationApp());
        }

        // Calculate without project data writes the rooms' areas (Office 20 x 10, Kitchen 10 x 10)
        // and leaves the area schedule tags as they are; with the rooms' project data it places a
        // tag for each room, keeps the model's own tags (410, 411) and purges the one whose room
        // (299) is gone.
        [Fact]
        public void CalculatePurgesOnlyTheTagsWhoseRoomIsGone()
        {
            string gone = "<instance id=\"412\" symbol=\"341\" level=\"20\" point=\"40,5,0\"><param name=\"AB Room ID\" guid=\"70546a10-d2f9-4013-96eb-32fff5f66fcf\" type=\"int\" value=\"299\"/></instance>";
            Host.Open(Rooms.Replace("<family id=\"350\"", gone + "<family id=\"350\""), uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                Func<int[]> tags = () => new FilteredElementCollector(document).OfClass(typeof(FamilyInstance))
                    .Where(e => e.GetTypeId().IntegerValue == 341).Select(e => e.Id.IntegerValue).OrderBy(i => i).ToArray();
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp));
                Assert.Equal(200.0, document.GetElement(new ElementId(200)).LookupParameter("Real Area").AsDouble(), 9);
                Assert.Equal(100.0, document.GetElement(new ElementId(201)).LookupParameter("Real Area").AsDouble(), 9);
                Assert.Equal(new[] { 410, 411, 412 }, tags());
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp, "room"));
                Assert.Equal(4, tags().Length);
                Assert.Equal(new[] { 410, 411 }, tags().Take(2));
            }, new DrxAreaCalculationApp());
        }

        // After a calculation that generated the rooms' project data (their area schedule tags
        // placed beside the two the model held), Show/Hide IDs hides the area book's tags in the
        // active view on its first press and shows them again on the next.
        [Fact]
        public void ShowHideIDsHidesTheTagsThenShowsThemAgain()
        {
            Host.Open(Rooms, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                Autodesk.Revit.DB.View plan = document.ActiveView;
                Assert.Equal(Result.Succeeded, DrxAreaCalculationAppTests.calculate(uiapp, "room"));
                ElementId[] tags = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance))
                    .Where(e => e.GetTypeId().IntegerValue == 341).Select(e => e.Id).ToArray();
                Assert.Equal(4, tags.Length);
                Assert.Contains(new ElementId(410), tags);
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaToggleIDsCmd()));
                Assert.All(tags, id => Assert.True(plan.IsHidden(id)));
                Assert.False(plan.IsHidden(new ElementId(420)));
                Assert.Equal(Result.Succeeded, run(uiapp, new DrxAreaToggleIDsCmd()));
                Assert.All(tags, id => Assert.False(plan.IsHidden(id)));
            }, new DrxAreaCalculationApp());
        }

        // Generating the floor area's per-level lists under DIN 277 and DIN 277-2016 with both the
        // gross and the construction floor area given by formula (their formula entries on the
        // active view's level): each list gets its own entry for Level 1.
        [Fact]
        public void GeneratedFloorAreaListsTakeAnEntryPerLevelEachWhenGrossAndConstructionAreDerived()
        {
            DrxScheduleExportTests.withModel(Rooms, document =>
            {
                var manager = Jalranix.DrxDataManagers.DrxAreaCalculationInternationalizationManager.instance();
                try
                {
                    foreach (int standard in new[] { 152, 153 })
                    {
                        manager.setStandardAndCustomManager(standard);
                        manager.createOptionsData(standard);
                        Jalranix.DrxData.DrxFloorData data = new Jalranix.DrxData.DrxFloorData();
                        data.GFAData.UseSelection = Jalranix.DrxEnums.YesNo.kNo;
                        data.CFAData.UseSelection = Jalranix.DrxEnums.YesNo.kNo;
                        Jalranix.DrxDataManagers.DrxFloorManager.instance().FloorAreaData = data;
                        data.computeAreas(new Jalranix.DrxData.DrxFloorAreaCalculationContext(Jalranix.DrxEnums.FloorAreaCalculationType.kForOutput));
                        Assert.Equal(20, ((Jalranix.DrxData.DrxFloorAreaCFAData)data.GFAFormulaData.getAt(0)).Level.Id.IntegerValue);
                        Assert.Equal(1, data.CFAFormulaData.size());
                        Assert.Equal(20, ((Jalranix.DrxData.DrxFloorAreaCFAData)data.CFAFormulaData.getAt(0)).Level.Id.IntegerValue);
                    }
                }
                finally
                {
                    // As at a command's end.
                    manager.reset();
                    Jalranix.DrxDataManagers.DrxFloorManager.instance().FloorAreaData = null;
                }
            });
        }
    }
}
