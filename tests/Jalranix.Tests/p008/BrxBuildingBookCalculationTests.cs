using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using System.Linq;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxBuildingBookCalculationTests
    {
        // Runs what the calculation dialog's Compute button runs, with the default calculation
        // type, inside the module's command (started, run in the active document, ended); then
        // Then, as the dialog's Output button would.
        internal class ComputeCmd : BrxExternalCommand
        {
            public BrxBuildingBookCalculationTypeData Data;
            public System.Action<BrxBuildingBookCalculationTypeData> Before = data => { }, Then = data => { };
            public Result Execute(ExternalCommandData data, ref string message, ElementSet elements)
            {
                return init(Projects.kBuildingBook, data, ref message, elements);
            }
            public override BrxExternalApplication externalApplication()
            {
                return BrxBuildingBookApp.getApplication();
            }
            public override Result run()
            {
                BrxDictionaryBaseData dictionary = BrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE", true);
                Data = dictionary.getDictionaryItems().get(dictionary.DefaultItemName, -2) as BrxBuildingBookCalculationTypeData;
                // The dialog shows the default selection method as it opens.
                Data.SelectionFilter.SelectionMethod = BuildingBookSelectionMethod.kFilterElementsOnDialog;
                Data.SelectionFilter.initData();
                Before(Data);
                BrxBuildingBookManager.instance().CurrentEditedCalculationType = Data;
                BrxBuildingBookManager.instance().CalculationContextData.reset();
                Assert.Equal(ResultStatus.kOk, BrxBuildingBookManager.instance().computeBuildingBookCalculation(Data));
                Then(Data);
                return Result.Succeeded;
            }
        }

        static double value(BrxQuantityData data, int field)
        {
            double d = 0;
            Assert.Equal(ResultStatus.kOk, data.getFieldValue(field, ref d));
            return d;
        }

        // The quantity data of an element's layers (their second field).
        static BrxQuantityDataArray layersOf(BrxQuantityData element)
        {
            BrxQuantityDataArray layers = null;
            element.getFieldValue(1, ref layers);
            return layers;
        }

        // A 20 x 10 ft plan: a 3-layer wall 20 ft long and 10 ft high (plaster 0.1, brick 0.8,
        // plaster 0.1) with a 3 x 7 ft door and a 4 x 5 ft window, a 2-layer floor (0.1 + 0.9 ft),
        // a 0.1 ft ceiling at 9 ft and a 1 ft roof at 10 ft.
        internal const string Model = "<model title=\"p008 calculate\"><material id=\"10\" name=\"Concrete\"/><material id=\"11\" name=\"Plaster\"/>"
            + "<material id=\"12\" name=\"Tiles\"/><material id=\"13\" name=\"Brick\"/><material id=\"14\" name=\"Gypsum\"/>"
            + "<level id=\"20\" name=\"Level 1\" elevation=\"0\"/><level id=\"21\" name=\"Level 2\" elevation=\"10\"/>"
            + "<wallType id=\"30\" name=\"Ext 1.0\"><layer width=\"0.1\" function=\"Finish1\" material=\"11\"/><layer width=\"0.8\" function=\"Structure\" material=\"13\"/>"
            + "<layer width=\"0.1\" function=\"Finish2\" material=\"11\"/></wallType>"
            + "<floorType id=\"31\" name=\"Slab 1.0\"><layer width=\"0.1\" function=\"Finish1\" material=\"12\"/><layer width=\"0.9\" function=\"Structure\" material=\"10\"/></floorType>"
            + "<ceilingType id=\"33\" name=\"Ceil 0.1\"><layer width=\"0.1\" function=\"Finish1\" material=\"14\"/></ceilingType>"
            + "<roofType id=\"34\" name=\"Roof 1.0\"><layer width=\"1.0\" function=\"Structure\" material=\"10\"/></roofType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"20,0,0\"/></wall>"
            + "<floor id=\"110\" type=\"31\" level=\"20\"><loop><line from=\"0,0,0\" to=\"20,0,0\"/><line from=\"20,0,0\" to=\"20,10,0\"/>"
            + "<line from=\"20,10,0\" to=\"0,10,0\"/><line from=\"0,10,0\" to=\"0,0,0\"/></loop></floor>"
            + "<ceiling id=\"120\" type=\"33\" level=\"20\" offset=\"9\"><loop><line from=\"0,0,9\" to=\"20,0,9\"/><line from=\"20,0,9\" to=\"20,10,9\"/>"
            + "<line from=\"20,10,9\" to=\"0,10,9\"/><line from=\"0,10,9\" to=\"0,0,9\"/></loop></ceiling>"
            + "<roof id=\"130\" type=\"34\" level=\"21\"><loop><line from=\"0,0,10\" to=\"20,0,10\"/><line from=\"20,0,10\" to=\"20,10,10\"/>"
            + "<line from=\"20,10,10\" to=\"0,10,10\"/><line from=\"0,10,10\" to=\"0,0,10\"/></loop></roof>"
            + "<family id=\"300\" name=\"Single-Flush\" category=\"OST_Doors\"><symbol id=\"301\" name=\"D 3x7\">"
            + "<param builtin=\"DOOR_WIDTH\" type=\"double\" value=\"3\"/><param builtin=\"DOOR_HEIGHT\" type=\"double\" value=\"7\"/></symbol></family>"
            + "<family id=\"310\" name=\"Fixed\" category=\"OST_Windows\"><symbol id=\"311\" name=\"W 4x5\">"
            + "<param builtin=\"WINDOW_WIDTH\" type=\"double\" value=\"4\"/><param builtin=\"WINDOW_HEIGHT\" type=\"double\" value=\"5\"/></symbol></family>"
            + "<instance id=\"400\" symbol=\"301\" host=\"100\" level=\"20\" point=\"5,0,0\"/>"
            + "<instance id=\"401\" symbol=\"311\" host=\"100\" level=\"20\" point=\"14,0,3\"><param builtin=\"INSTANCE_ELEVATION_PARAM\" type=\"double\" value=\"3\"/></instance>"
            + "<view id=\"500\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"20\" active=\"true\"/></model>";

        // Calculate as the host runs it: the style dialog shows the default style, Compute
        // calculates (Results opens up), Results shows the results and OK ends the command; the
        // quantity ids' anchor and tag families come from the building book library, and each
        // calculated element has its quantity id in the model.
        [Fact]
        public void CalculateComputesAndEndsWithOK()
        {
            Host.Open(Model, uiapp =>
            {
                string type = null, results = null;
                bool computed = false;
                int resultRows = 0;
                System.Collections.Generic.List<string> families = null;
                BrxBuildingData building = null;
                Dialogs.Answer(style =>
                {
                    type = Dialogs.Find<Jalranix.CyvivikUi.CyvivikUiComboBoxExtended>(style, "mComboBoxType").Text;
                    Dialogs.Press(style, "mButtonCompute");
                    computed = Dialogs.Find<System.Windows.Forms.Button>(style, "mButtonResults").Enabled;
                    building = BrxBuildingBookManager.instance().CurrentEditedCalculationType.BuildingData;
                    // Results opens its dialog once this answer has returned (an answer is not
                    // given while another is under way).
                    style.BeginInvoke(new System.Action(() =>
                    {
                        Dialogs.Press(style, "mButtonResults");
                        Dialogs.Press(style, "OK");
                    }));
                }, view =>
                {
                    results = view.GetType().Name;
                    System.Windows.Forms.DataGridView grid = Dialogs.Find<System.Windows.Forms.DataGridView>(view, "mGridBbi");
                    // The basic walls of Level 1 (a level's node shows no rows of its own).
                    Jalranix.BrxUi.BrxUiTreeViewExtended tree = Dialogs.Find<Jalranix.BrxUi.BrxUiTreeViewExtended>(view, "mTreeCategory");
                    tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
                    resultRows = grid.Rows.Count;
                    families = System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Windows.Forms.DataGridViewRow>(grid.Rows),
                        r => r.Cells[grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().First(c => c.HeaderText == "Family").Index].FormattedValue as string).ToList();
                    view.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal("Standard", type);
                Assert.True(computed);
                Assert.Equal("BrxUiDialogBbiViewResults", results);
                Assert.True(resultRows > 0);
                // The wall's layer rows show its family (not the first shared name, the level).
                Assert.Contains("Basic Wall", families);
                Assert.DoesNotContain("Level 1", families);
                // The wall, its door and window, the floor, the ceiling and the roof.
                Assert.Equal(6, building.TotalCalculatedElements);
                Document document = uiapp.ActiveUIDocument.Document;
                Assert.Contains(new FilteredElementCollector(document).OfClass(typeof(Family)).ToElements(), f => f.Name == "BB_Anchor");
                Assert.Contains(new FilteredElementCollector(document).OfClass(typeof(Family)).ToElements(), f => f.Name == "BB_QuantityIdTag");
                Assert.Equal(6, System.Linq.Enumerable.Count(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).ToElements(),
                    e => (e as FamilyInstance).Symbol.Family.Name == "BB_Anchor"));
                // The door and the window stand after the calculation (it read their host without
                // them in a sub-transaction it rolled back).
                Assert.NotNull(document.GetElement(new ElementId(400)));
                Assert.NotNull(document.GetElement(new ElementId(401)));

                // The wall by layer: 200 ft2 on its axis less the door's 21 and the window's 20 ft2,
                // 159 ft2 each; 15.9, 127.2 and 15.9 ft3 by thickness; the wall 159 ft2, 159 ft3.
                BrxWallData wall = building.Walls.getAt(0) as BrxWallData;
                // Named by category, number, family and type.
                string wallName = null, windowName = null;
                wall.getFieldValue((int)BrxWallData.EFields.kName, ref wallName);
                (building.Windows.getAt(0) as BrxQuantityData).getFieldValue((int)BrxWDOBaseData.EFields.kType, ref windowName);
                Assert.Equal("Basic walls1: Basic wall: Ext 1.0", wallName);
                Assert.Equal("Window1: Fixed: W 4x5", windowName);
                BrxQuantityDataArray layers = layersOf(wall);
                Assert.Equal(3, layers.size());
                double[] volumes = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    BrxQuantityData layer = layers.getAt(i) as BrxQuantityData;
                    Assert.Equal(159, value(layer, (int)BrxWallLayerData.EFields.kArea), 6);
                    volumes[i] = System.Math.Round(value(layer, (int)BrxWallLayerData.EFields.kVolume), 6);
                    // The layer's part, then the openings the sum deducts.
                    BrxQuantityDataArray subareas = layersOf(layer);
                    Assert.Equal(3, subareas.size());
                    for (int k = 1; k < 3; k++)
                    {
                        bool sign = true;
                        (subareas.getAt(k) as BrxQuantityData).getFieldValue((int)BrxWallLayerSubareaData.EFields.kSign, ref sign);
                        Assert.False(sign);
                    }
                }
                System.Array.Sort(volumes);
                Assert.Equal(new[] { 15.9, 15.9, 127.2 }, volumes);
                Assert.Equal(159, value(wall, (int)BrxWallData.EFields.kArea), 6);
                Assert.Equal(159, value(wall, (int)BrxWallData.EFields.kVolume), 6);

                // The door and the window: their openings' width, height, area and perimeter.
                BrxQuantityData door = building.Doors.getAt(0) as BrxQuantityData, window = building.Windows.getAt(0) as BrxQuantityData;
                Assert.Equal(new double[] { 3, 7, 21, 20, 4, 5, 20, 18 }, System.Linq.Enumerable.Select(new[] {
                    value(door, (int)BrxWDOBaseData.EFields.kMeasuredWidth), value(door, (int)BrxWDOBaseData.EFields.kMeasuredHeight),
                    value(door, (int)BrxWDOBaseData.EFields.kElementArea), value(door, (int)BrxWDOBaseData.EFields.kElementCircumference),
                    value(window, (int)BrxWDOBaseData.EFields.kMeasuredWidth), value(window, (int)BrxWDOBaseData.EFields.kMeasuredHeight),
                    value(window, (int)BrxWDOBaseData.EFields.kElementArea), value(window, (int)BrxWDOBaseData.EFields.kElementCircumference) },
                    v => System.Math.Round(v, 6)));

                // The floor's layers 200 ft2 each, 20 and 180 ft3; the floor 200 ft2, 200 ft3.
                BrxFloorData floor = building.Floors.getAt(0) as BrxFloorData;
                Assert.Equal(20, value(layersOf(floor).getAt(0) as BrxQuantityData, (int)BrxFloorLayerData.EFields.kVolume), 6);
                Assert.Equal(180, value(layersOf(floor).getAt(1) as BrxQuantityData, (int)BrxFloorLayerData.EFields.kVolume), 6);
                Assert.Equal(200, value(floor, (int)BrxFloorData.EFields.kSurface), 6);
                Assert.Equal(200, value(floor, (int)BrxFloorData.EFields.kVolume), 6);

                // The compound ceiling summed from its layer: 200 ft2, 20 ft3.
                BrxQuantityData ceiling = building.CeilingsCompound.getAt(0) as BrxQuantityData;
                Assert.Equal(200, value(ceiling, (int)BrxCeilingData.EFields.kSurface), 6);
                Assert.Equal(20, value(ceiling, (int)BrxCeilingData.EFields.kVolume), 6);

                // The roof, 1 ft thick: its layer's and its own exterior and interior surfaces
                // 200 ft2, volume 200 ft3; its eaves 60 ft around.
                BrxRoofData roof = building.RoofsBasic.getAt(0) as BrxRoofData;
                BrxQuantityData roofLayer = layersOf(roof).getAt(0) as BrxQuantityData;
                Assert.Equal(200, value(roofLayer, (int)BrxRoofLayerData.EFields.kExteriorSurface), 6);
                Assert.Equal(200, value(roofLayer, (int)BrxRoofLayerData.EFields.kInteriorSurface), 6);
                Assert.Equal(200, value(roofLayer, (int)BrxRoofLayerData.EFields.kVolume), 6);
                Assert.Equal(200, value(roof, (int)BrxRoofData.EFields.kExteriorSurface), 6);
                Assert.Equal(200, value(roof, (int)BrxRoofData.EFields.kVolume), 6);
                Assert.Equal(60, value(roof, (int)BrxRoofData.EFields.kEaveLength), 6);
            }, new BrxBuildingBookApp());
        }

        // Results as the user reads them, with the ceiling of a type without layers (a basic
        // ceiling, which the calculation lists as invalid): Level 1, selected as the dialog
        // opens, counts the wall, floor, door, window and niche and the invalid ceiling, and its grid
        // stays empty; the Windows node shows its window's row, and Level 2's basic roofs their
        // roof. The wall's and the floor's rows hold their level and quantity id, their layers'
        // rows none; the empty Railings node can be selected; Level 1's material totals count
        // each wall once, its brick 159 ft2 under its type and under all types, a material's
        // row under its type's, and the niche under the openings by its family and type.
        [Fact]
        public void ResultsCountTheLevelAndShowACategorysRows()
        {
            string model = Model.Replace("<ceilingType id=\"33\" name=\"Ceil 0.1\"><layer width=\"0.1\" function=\"Finish1\" material=\"14\"/></ceilingType>",
                "<ceilingType id=\"33\" name=\"Ceil 0.1\"/>").Replace("<view ", BrxCategoryAssignmentTests.Niche + "<view ");
            Host.Open(model, uiapp =>
            {
                string valid = null, invalid = null, window = null, typeCount = null, niches = null;
                string[] wallLevels = null, floorLevels = null, brickAreas = null;
                int levelRows = -1, roofRows = -1;
                Dialogs.Answer(style =>
                {
                    Dialogs.Press(style, "mButtonCompute");
                    style.BeginInvoke(new System.Action(() => { Dialogs.Press(style, "mButtonResults"); Dialogs.Press(style, "OK"); }));
                }, invalidElements => invalidElements.DialogResult = System.Windows.Forms.DialogResult.OK, view =>
                {
                    System.Windows.Forms.DataGridView grid = Dialogs.Find<System.Windows.Forms.DataGridView>(view, "mGridBbi");
                    Jalranix.BrxUi.BrxUiTreeViewExtended tree = Dialogs.Find<Jalranix.BrxUi.BrxUiTreeViewExtended>(view, "mTreeCategory");
                    valid = Dialogs.Find<System.Windows.Forms.Label>(view, "lblComputedCount").Text;
                    invalid = Dialogs.Find<System.Windows.Forms.Label>(view, "lblInvalidPartCount").Text;
                    levelRows = grid.Rows.Count;
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<System.Windows.Forms.TreeNode>().First(n => n.Text == "Windows");
                    window = grid.Rows[0].Cells[grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().First(c => c.HeaderText == "Element").Index].FormattedValue as string;
                    tree.SelectedNode = tree.Nodes[1].Nodes.Cast<System.Windows.Forms.TreeNode>().First(n => n.Text == "Roofs").Nodes[0];
                    roofRows = grid.Rows.Count;
                    System.Func<System.Windows.Forms.DataGridView, string, string[]> column = (g, header) =>
                    {
                        (g as Jalranix.BrxUi.BrxUiPropertyTreeGridView).expandAll();
                        int index = g.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().First(c => c.HeaderText == header).Index;
                        return g.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => r.Cells[index].FormattedValue as string).ToArray();
                    };
                    tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
                    wallLevels = column(grid, "Level").Concat(column(grid, "Quantity ID")).ToArray();
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<System.Windows.Forms.TreeNode>().First(n => n.Text == "Floors");
                    floorLevels = column(grid, "Level");
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<System.Windows.Forms.TreeNode>().First(n => n.Text == "Railings");
                    tree.SelectedNode = tree.Nodes[0];
                    Dialogs.Find<System.Windows.Forms.TabControl>(view, "tabCtrl").SelectedIndex = 1;
                    System.Windows.Forms.DataGridView totals = Dialogs.Find<System.Windows.Forms.DataGridView>(view, "grdProjectSummary");
                    string[] names = column(totals, "Name"), counts = column(totals, "Count"), areas = column(totals, "Area surface");
                    typeCount = counts[System.Array.IndexOf(names, "Ext 1.0")];
                    niches = counts[System.Array.IndexOf(names, "Niche Opening: Niche 60")];
                    // Each with the depth of its row in the tree (category, family, type, material).
                    brickAreas = Enumerable.Range(0, names.Length).Where(i => names[i] == "Brick")
                        .Select(i => areas[i] + " at " + (totals as Jalranix.BrxUi.BrxUiPropertyGridView).getRowDisplayName(i).Split('.').Length).ToArray();
                    view.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal("5", valid);
                Assert.Equal("1", invalid);
                Assert.Equal(0, levelRows);
                Assert.Equal("Window1: Fixed: W 4x5", window);
                Assert.Equal(1, roofRows);
                Assert.Equal(new[] { "Level 1", "", "", "", "", "", "" }, wallLevels.Where((v, i) => i != 4));
                Assert.NotEmpty(wallLevels[4]);
                Assert.Equal(new[] { "Level 1", "", "" }, floorLevels);
                Assert.Equal("1", typeCount);
                Assert.Equal("1", niches);
                Assert.Equal(new[] { "159 at 4", "159 at 4" }, brickAreas);
            }, new BrxBuildingBookApp());
        }

        // A floor (20 x 10 ft) of two Tiles layers, 0.1 and 0.6 ft: each layer counts its own
        // 200 ft2 and 20 / 120 ft3 (both parts landed on the first layer, with the floor's whole
        // Tiles quantities each); the copy of Tiles that tells the layers apart is gone after.
        [Fact]
        public void LayersOfOneMaterialCountEachItsOwn()
        {
            string model = Model.Replace("<layer width=\"0.9\" function=\"Structure\" material=\"10\"/></floorType>",
                "<layer width=\"0.6\" function=\"Structure\" material=\"12\"/></floorType>");
            Host.Open(model, uiapp =>
            {
                double[] layers = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxQuantityDataArray floorLayers = layersOf(data.BuildingData.Floors.getAt(0) as BrxQuantityData);
                    layers = Enumerable.Range(0, floorLayers.size()).SelectMany(i => new[] {
                        value(floorLayers.getAt(i) as BrxQuantityData, (int)BrxFloorLayerData.EFields.kSurface),
                        value(floorLayers.getAt(i) as BrxQuantityData, (int)BrxFloorLayerData.EFields.kVolume) }).Select(v => System.Math.Round(v, 6)).ToArray();
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new double[] { 200, 20, 200, 120 }, layers);
                Assert.DoesNotContain(new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(Material)).ToElements(), m => m.Name.StartsWith("Tiles_"));
            }, new BrxBuildingBookApp());
        }

        // Under the German standard, wall openings of at most 1.9 m2 ignored: the 4 x 5 ft window
        // (1.86 m2) is not deducted from the wall's layers, the 3 x 7 ft door (1.95 m2) is: 200 ft2
        // less the door's 21 (the rule reached nothing: both deducted, 159).
        [Fact]
        public void GermanRuleLeavesSmallOpeningsInTheWall()
        {
            Host.Open(Model, uiapp =>
            {
                Assert.Equal(Result.Succeeded, BrxBuildingBookOptionsTests.options(uiapp, "German"));
                BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.QuantityData.setFieldValue(
                    (int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByAreaMaxValue, 1.9 / 0.09290304);
                double[] areas = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxQuantityDataArray layers = layersOf(data.BuildingData.Walls.getAt(0) as BrxQuantityData);
                    areas = Enumerable.Range(0, layers.size()).Select(i => System.Math.Round(value(layers.getAt(i) as BrxQuantityData, (int)BrxWallLayerData.EFields.kArea), 6)).ToArray();
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(Result.Succeeded, BrxBuildingBookOptionsTests.options(uiapp, "International"));
                Assert.Equal(new double[] { 179, 179, 179 }, areas);
            }, new BrxBuildingBookApp());
        }

        // A type made with Duplicate... and kept with OK is listed by the next Calculate.
        [Fact]
        public void ADuplicatedTypeIsListedByTheNextCalculate()
        {
            Host.Open(Model, uiapp =>
            {
                string[] types = null;
                Dialogs.Answer(style => style.BeginInvoke(new System.Action(() =>
                {
                    Dialogs.Press(style, "mButtonDuplicate");
                    Dialogs.Press(style, "OK");
                })), duplicate =>
                {
                    Dialogs.Find<System.Windows.Forms.TextBox>(duplicate, "mTextBoxName").Text = "Dup";
                    Dialogs.Press(duplicate, "OK");
                }, style =>
                {
                    types = Dialogs.Find<Jalranix.CyvivikUi.CyvivikUiComboBoxExtended>(style, "mComboBoxType").Items.Cast<object>().Select(o => o.ToString()).ToArray();
                    style.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                Assert.Equal(new[] { "Dup", "Standard" }, types.OrderBy(t => t).ToArray());
            }, new BrxBuildingBookApp());
        }

        // A project whose calculation types' parameter is bound to its project information but
        // still empty (nothing stored yet): Calculate offers the default type as on a new project.
        [Fact]
        public void AnEmptyStoredTypeListStillOffersTheDefaultType()
        {
            string model = Model.Replace("<wall id=", "<binding name=\"JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE\" type=\"string\" category=\"OST_ProjectInformation\"/><wall id=");
            Host.Open(model, uiapp =>
            {
                string[] types = null;
                Dialogs.Answer(style =>
                {
                    types = Dialogs.Find<Jalranix.CyvivikUi.CyvivikUiComboBoxExtended>(style, "mComboBoxType").Items.Cast<object>().Select(o => o.ToString()).ToArray();
                    style.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                });
                string message = "";
                new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                Assert.Equal(new[] { "Standard" }, types);
            }, new BrxBuildingBookApp());
        }

        // A gable roof's body (10 ft wide, 5 ft high, 4 ft deep) cut at half its height gives
        // the 5 x 4 ft it spans there, not its 10 x 4 ft plan; above it there is none.
        [Fact]
        public void RoofSectionIsItsOutlineAtThatHeight()
        {
            XYZ[] gable = { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(5, 0, 5) };
            CurveLoop loop = CurveLoop.Create(new System.Collections.Generic.List<Curve> {
                Line.CreateBound(gable[0], gable[1]), Line.CreateBound(gable[1], gable[2]), Line.CreateBound(gable[2], gable[0]) });
            Jalranix.BrxGeometry.BrxSolid roof = new Jalranix.BrxGeometry.BrxSolid();
            roof.setSolid(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop }, XYZ.BasisY, 4));
            Jalranix.BrxGeometry.BrxGeProfile section = null;
            Assert.Equal(ResultStatus.kOk, roof.elevationSectionProfile(2.5, ref section));
            Assert.Equal(20, System.Math.Abs(section.Area), 6);
            Assert.Equal(ResultStatus.kNotFound, roof.elevationSectionProfile(6, ref section));
        }

        // Two doors in the wall: 400 as placed (its hand a quarter turn right of its facing) is
        // DIN right, 402 mirrored (its hand turned over, left of its facing) DIN left.
        [Fact]
        public void AMirroredDoorIsDINLeft()
        {
            Host.Open(Model.Replace("<view ", "<instance id=\"402\" symbol=\"301\" host=\"100\" level=\"20\" point=\"9,0,0\"/><view "), uiapp =>
            {
                FamilyInstance mirrored = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(402)) as FamilyInstance;
                typeof(FamilyInstance).GetProperty("HandOrientation").SetValue(mirrored, mirrored.HandOrientation.Negate());
                string[] dins = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxQuantityDataArray doors = data.BuildingData.Doors;
                    dins = Enumerable.Range(0, doors.size()).Select(i => doors.getAt(i) as BrxWDOBaseData).Select(door =>
                    {
                        int din = -2;
                        door.getFieldValue((int)BrxWDODoorData.EFields.kDIN, ref din);
                        return door.ElementId.getElement().Id.IntegerValue + " " + (WDODoorDIN)din;
                    }).OrderBy(d => d).ToArray();
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new[] { "400 kRight", "402 kLeft" }, dins);
            }, new BrxBuildingBookApp());
        }

        // The detection's ceiling steps, reached from a test.
        internal class Detect : BrxAlgorithmDetectElements
        {
            public ResultStatus splitCeilingLayer(Element ceiling, BrxCacheFloorData data, BrxElementIntersectionData parts, System.Collections.Generic.List<Jalranix.BrxGeometry.BrxSolid> solids)
            {
                return splitCeilingLayerGeometryWithIntersectingElements(ceiling, data, parts, solids);
            }
            public ResultStatus ceilingsSubareaGeometry(System.Collections.Generic.List<ElementId> ceilings)
            {
                return getCeilingsSubareaGeometry(ceilings);
            }
            public ResultStatus wallsSubarea(System.Collections.Generic.List<ElementId> walls)
            {
                return getWallsSubareaGeometry(walls, false);
            }
        }

        // The ceiling's layer part (200 ft2, 0.1 ft: 20 ft3) is gone and made anew: the new part,
        // which covers the gone part's cached solid, takes its place in the layer's solids.
        [Fact]
        public void AGoneCeilingPartIsTakenOverByThePartThatCoversIt()
        {
            Host.Open(Model, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new Jalranix.BrxUtils.BrxContext(doc))
                using (Transaction transaction = new Transaction(doc, "Parts"))
                {
                    transaction.Start();
                    System.Func<Part> makePart = () =>
                    {
                        PartUtils.CreateParts(doc, new[] { new ElementId(120) });
                        return doc.GetElement(PartUtils.GetAssociatedParts(doc, new ElementId(120), true, true).Single()) as Part;
                    };
                    Part gone = makePart();
                    BrxCachePartData partData = new BrxCachePartData();
                    partData.PartIds.add(gone.Id);
                    partData.Solid = new Jalranix.BrxGeometry.BrxSolid(SolidUtils.Clone(BrxBodyManager.instance().getSolid(gone, 1).getSolid()));
                    doc.Delete(gone.Id);
                    Part made = makePart();
                    BrxCacheFloorData data = new BrxCacheFloorData();
                    data.Layers.Add(new BrxCacheLayerData());
                    data.Layers[0].Parts.Add(partData);
                    System.Collections.Generic.List<Jalranix.BrxGeometry.BrxSolid> solids = new System.Collections.Generic.List<Jalranix.BrxGeometry.BrxSolid>();
                    BrxElementIntersectionData parts = new BrxElementIntersectionData();
                    parts.getPartIds(null);
                    Assert.Equal(ResultStatus.kOk, new Detect().splitCeilingLayer(doc.GetElement(new ElementId(120)), data, parts, solids));
                    Assert.Single(solids);
                    Assert.Equal(20, solids[0].Volume, 6);
                    transaction.RollBack();
                }
            }, new BrxBuildingBookApp());
        }

        // The ceiling (20 ft3) is in two pieces (each 2 x 0.5 x 0.1 ft, at x = 2 and x = 12), the
        // wall 100 cuts both and a cross wall one each (102 at x = 3, 103 at x = 13), so the wall
        // shares a piece with each cross wall. The wall is merged first, with its partner 102 in
        // the first piece; 102 is then not merged again with the merged wall, and keeps the body
        // its own round gave it, the ceiling less that piece (19.9 ft3).
        [Fact]
        public void ACeilingInsertMergedAsAPartnerIsNotMergedAgain()
        {
            string model = Model.Replace("<ceiling ", "<wall id=\"102\" type=\"30\" level=\"20\" height=\"10\"><line from=\"3,-2,0\" to=\"3,5,0\"/></wall>"
                + "<wall id=\"103\" type=\"30\" level=\"20\" height=\"10\"><line from=\"13,-2,0\" to=\"13,5,0\"/></wall><ceiling ");
            Host.Open(model, uiapp =>
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                using (new Jalranix.BrxUtils.BrxContext(doc))
                using (Transaction transaction = new Transaction(doc, "Pieces"))
                {
                    transaction.Start();
                    Element ceiling = doc.GetElement(new ElementId(120));
                    BrxCacheFloorData data = new BrxCacheFloorData();
                    data.ElementId.setElement(ceiling.Id);
                    data.getBody();
                    // The pieces are where the ceiling meets two 2 x 0.5 ft boxes standing through it.
                    System.Func<double, Solid> box = x => GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.Create(new System.Collections.Generic.List<Curve> {
                        Line.CreateBound(new XYZ(x, 0, 8), new XYZ(x + 2, 0, 8)), Line.CreateBound(new XYZ(x + 2, 0, 8), new XYZ(x + 2, 0.5, 8)),
                        Line.CreateBound(new XYZ(x + 2, 0.5, 8), new XYZ(x, 0.5, 8)), Line.CreateBound(new XYZ(x, 0.5, 8), new XYZ(x, 0, 8)) }) }, XYZ.BasisZ, 2);
                    data.SolidBaseConfiguration = new Jalranix.BrxGeometry.BrxSolid(BooleanOperationsUtils.ExecuteBooleanOperation(box(2), box(12), BooleanOperationsType.Union));
                    BrxBuildingBookManager.instance().CalculationContextData.reset();
                    BrxBuildingBookManager.instance().CalculationContextData.addElementCacheData(data, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);
                    Jalranix.BrxUtils.BrxCacheManager.instance().setElementReferences(ceiling, new System.Collections.Generic.List<ElementId> { new ElementId(100), new ElementId(102), new ElementId(103) });
                    Assert.Equal(ResultStatus.kOk, new Detect().ceilingsSubareaGeometry(new System.Collections.Generic.List<ElementId> { ceiling.Id }));
                    Assert.Equal(19.9, data.getInsertCacheData(new ElementId(102)).Solid.Volume, 6);
                    transaction.RollBack();
                }
            }, new BrxBuildingBookApp());
        }

        // A wall (with a door and a window) that another wall crosses, whose base configuration
        // has no solid, so that the subtraction for its opening bodies gives none: the walls'
        // subarea geometry step still ends with success.
        [Fact]
        public void ACrossedWallWithoutOpeningBodiesGetsItsSubareaGeometry()
        {
            Host.Open(Model, uiapp =>
            {
                ResultStatus status = ResultStatus.kFail;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxCacheWallData wall = BrxCacheWallData.getCacheWallData(uiapp.ActiveUIDocument.Document.GetElement(new ElementId(100)), false);
                    wall.Computed = false;
                    wall.SolidBaseConfiguration = null;
                    Jalranix.BrxGeometry.BrxSolid crossing = new Jalranix.BrxGeometry.BrxSolid();
                    crossing.extrude(new System.Collections.Generic.List<XYZ> { new XYZ(10, -2, 0), new XYZ(11, -2, 0), new XYZ(11, 2, 0), new XYZ(10, 2, 0) }, new XYZ(0, 0, 10), true);
                    wall.IntersectingWalls.Add(new BrxCacheCuttingWallData { Solid = crossing });
                    status = new Detect().wallsSubarea(new System.Collections.Generic.List<ElementId> { new ElementId(100) });
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(ResultStatus.kOk, status);
            }, new BrxBuildingBookApp());
        }

        // The type node of an element type in the categories filter's tree (null when not there).
        static System.Windows.Forms.TreeNode typeNode(System.Windows.Forms.TreeNodeCollection nodes, int type)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                System.Windows.Forms.TreeNode found = node.Tag is int tag && tag == type ? node : typeNode(node.Nodes, type);
                if (found != null)
                    return found;
            }
            return null;
        }

        // A user's click on a check box (it toggles and raises Click).
        static void click(System.Windows.Forms.CheckBox box)
        {
            typeof(System.Windows.Forms.Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(box, new object[] { System.EventArgs.Empty });
        }

        // Two basic wall types, a wall of each.
        const string FilterModel = "<model title=\"p008 filter\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wallType id=\"30\" name=\"Brick\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
            + "<wallType id=\"31\" name=\"Concrete\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
            + "<wall id=\"101\" type=\"31\" level=\"20\" height=\"10\"><line from=\"0,10,0\" to=\"30,10,0\"/></wall>"
            + "<view id=\"500\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"20\" active=\"true\"/></model>";

        // Opens Calculate's categories filter (the style's Categories button) on the default
        // style, the answer given, within the module's command; the wall types selected after it.
        static int[] editFilter(UIApplication uiapp, System.Action<System.Windows.Forms.Form, System.Windows.Forms.TreeView> answer)
        {
            int[] walls = null;
            Dialogs.Answer(form => answer(form, Dialogs.Find<Jalranix.BrxUi.BrxUiTreeViewExtended>(form, "mTreeView")));
            string message = "";
            Assert.Equal(Result.Succeeded, new ComputeCmd
            {
                Before = type =>
                {
                    var filter = new Jalranix.BrxUi.BrxUiDialogBbiEditFilter(Jalranix.BrxUi.BrxBbiPrompt.mDefaultData, Jalranix.BrxUtils.BrxUtil.getHelpExecutor()) { SelectionFilter = type.SelectionFilter };
                    Assert.Equal(System.Windows.Forms.DialogResult.OK, filter.showDialog());
                    walls = type.SelectionFilter.SelectedWallFamiliesAndTypes.Cast<Element>().Select(e => e.Id.IntegerValue).ToArray();
                }
            }.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            return walls;
        }

        // The categories filter lists the model's wall types, each checked; OK keeps them both.
        [Fact]
        public void CategoriesFilterListsTheTypesAndOKKeepsThem()
        {
            Host.Open(FilterModel, uiapp =>
            {
                bool listed = false;
                int[] walls = editFilter(uiapp, (form, tree) =>
                {
                    listed = typeNode(tree.Nodes, 30)?.Checked == true && typeNode(tree.Nodes, 31)?.Checked == true;
                    Dialogs.Press(form, "btnOK");
                });
                Assert.True(listed);
                Assert.Equal(new[] { 30, 31 }, walls);
            }, new BrxBuildingBookApp());
        }

        // The default style hides unchecked types: hiding turned off and on again, one wall type
        // is unchecked (and goes); hiding turned off, it stays unchecked, and OK keeps only the
        // other type.
        [Fact]
        public void CategoriesFilterKeepsAChangeMadeWhileUncheckedTypesWereHidden()
        {
            Host.Open(FilterModel, uiapp =>
            {
                bool hidden = false, checkedAgain = true, hiding = false;
                int[] walls = editFilter(uiapp, (form, tree) =>
                {
                    System.Windows.Forms.CheckBox hide = Dialogs.Find<System.Windows.Forms.CheckBox>(form, "checkBoxHideUncheckedTypes");
                    click(hide);
                    click(hide);
                    hiding = hide.Checked;
                    typeNode(tree.Nodes, 30).Checked = false;
                    hidden = typeNode(tree.Nodes, 30) == null;
                    click(hide);
                    hiding &= !hide.Checked;
                    checkedAgain = typeNode(tree.Nodes, 30).Checked;
                    Dialogs.Press(form, "btnOK");
                });
                Assert.True(hiding);
                Assert.True(hidden);
                Assert.False(checkedAgain);
                Assert.Equal(new[] { 31 }, walls);
            }, new BrxBuildingBookApp());
        }

        // A wall, a floor and a ceiling each with a membrane between two layers: after Compute,
        // with a null entry added to the outer neighbour layer's parts and a part without a gross
        // solid put first in the inner one's (as computeSolids allows both), the membrane's
        // surface is still where its neighbours touch: the floor's and the ceiling's 200 ft2,
        // 175 beside a 5 x 5 ft insert through them; the wall's query takes such neighbours too.
        [Fact]
        public void MembraneQueriesLeaveOutNeighbourPartsWithoutSolids()
        {
            const string membrane = "<layer width=\"0\" function=\"Membrane\" material=\"12\"/>";
            string model = Model.Replace("material=\"12\"/><layer width=\"0.9\"", "material=\"12\"/>" + membrane + "<layer width=\"0.9\"")
                .Replace("<layer width=\"0.8\"", membrane + "<layer width=\"0.8\"")
                .Replace("<layer width=\"0.1\" function=\"Finish1\" material=\"14\"/>",
                    "<layer width=\"0.05\" function=\"Finish1\" material=\"14\"/>" + membrane + "<layer width=\"0.05\" function=\"Finish2\" material=\"11\"/>");
            Host.Open(model, uiapp =>
            {
                double[] surfaces = new double[4];
                ResultStatus wallStatus = ResultStatus.kFail;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    Document document = uiapp.ActiveUIDocument.Document;
                    BrxCacheWallData wall = BrxCacheWallData.getCacheWallData(document.GetElement(new ElementId(100)), false);
                    BrxCacheFloorData floor = BrxCacheFloorData.getCacheFloorData(document.GetElement(new ElementId(110)), false);
                    BrxCacheFloorData ceiling = BrxCacheFloorData.getCacheFloorData(document.GetElement(new ElementId(120)), false);
                    foreach (BrxCacheLayerDataArray layers in new[] { wall.Layers, floor.Layers, ceiling.Layers })
                    {
                        layers[0].Parts.Add(null);
                        layers[2].Parts.Insert(0, new BrxCachePartData());
                    }
                    // The queries read the calculation type as the calculation sets it.
                    BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType = data;
                    Jalranix.BrxGeometry.BrxSolid insert = new Jalranix.BrxGeometry.BrxSolid();
                    insert.extrude(new System.Collections.Generic.List<XYZ> { new XYZ(0, 0, -2), new XYZ(5, 0, -2), new XYZ(5, 5, -2), new XYZ(0, 5, -2) }, new XYZ(0, 0, 14));
                    floor.Layers[1].getFloorFacesForMembrane(floor, 1, BrxFloorLayerSubareaData.createInstance(), ref surfaces[0], new CurveArrArray());
                    floor.Layers[1].getFloorSubAreaFacesForMembrane(floor, insert, 1, BrxFloorLayerSubareaData.createInstance(), ref surfaces[1], new CurveArrArray());
                    ceiling.Layers[1].getCeilingFacesForMembrane(ceiling, 1, BrxFloorLayerSubareaData.createInstance(), ref surfaces[2], new CurveArrArray());
                    ceiling.Layers[1].getCeilingSubAreaFacesForMembrane(ceiling, insert, 1, BrxFloorLayerSubareaData.createInstance(), ref surfaces[3], new CurveArrArray());
                    double area = 0;
                    wallStatus = wall.Layers[1].getWallWrapFacesForMembrane(wall, 1, BrxWallLayerSubareaData.createInstance(),
                        ((LocationCurve)document.GetElement(new ElementId(100)).Location).Curve, ref area, new CurveArrArray());
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new double[] { 200, 175, 200, 175 }, surfaces.Select(v => System.Math.Round(v, 6)));
                Assert.Equal(ResultStatus.kOk, wallStatus);
            }, new BrxBuildingBookApp());
        }

        // The roof step's layer computation, as the calculation runs it for each layer.
        class RoofLayer : BrxAlgorithmBuildingBookRoof
        {
            public ResultStatus compute(Element roof, BrxRoofData roofData, BrxCacheRoofData cache, BrxBuildingBookCalculationTypeData type)
            {
                return computeRoofLayer(roof, roofData, cache, new Jalranix.BrxUtils.BrxIntArray(), null, true, 0, type);
            }
        }

        // A roof layer (1 ft thick, 20 x 10 ft) whose unsubtracted solid is missing while its
        // part has one: the layer computation builds it from the part, 200 ft3, and finds the
        // layer's exterior and interior faces (its top and its bottom).
        [Fact]
        public void RoofLayerWithoutASolidIsBuiltFromItsParts()
        {
            Host.Open(Model, uiapp =>
            {
                double volume = 0;
                int[] faces = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    Element roof = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(130));
                    BrxCacheRoofData cache = BrxCacheRoofData.getCacheRoofData(roof.Id);
                    BrxCacheRoofLayerData layer = cache.Layers[0] as BrxCacheRoofLayerData;
                    layer.SolidWithoutSubstraction = null;
                    layer.ExteriorFacesWS.Clear();
                    layer.InteriorFacesWS.Clear();
                    Assert.Equal(ResultStatus.kOk, new RoofLayer().compute(roof, data.BuildingData.RoofsBasic.getAt(0) as BrxRoofData, cache, data));
                    volume = layer.SolidWithoutSubstraction?.Volume ?? 0;
                    faces = new[] { layer.ExteriorFacesWS.Size, layer.InteriorFacesWS.Size };
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(200, volume, 6);
                Assert.Equal(new[] { 1, 1 }, faces);
            }, new BrxBuildingBookApp());
        }

        // A roof layer without type layer data (as a layer made from a part is) whose part has no
        // original part's material: the layer computation ends with success, adding the layer
        // with no material set.
        [Fact]
        public void RoofLayerWithoutTypeLayerDataIsComputedWithoutAMaterial()
        {
            Host.Open(Model, uiapp =>
            {
                ResultStatus status = ResultStatus.kFail;
                ElementId material = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    Element roof = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(130));
                    BrxCacheRoofData cache = BrxCacheRoofData.getCacheRoofData(roof.Id);
                    cache.Layers[0].TypeLayerData = null;
                    BrxRoofData roofData = data.BuildingData.RoofsBasic.getAt(0) as BrxRoofData;
                    status = new RoofLayer().compute(roof, roofData, cache, data);
                    BrxQuantityDataArray layers = layersOf(roofData);
                    (layers.getAt(layers.size() - 1) as BrxQuantityData).getFieldValue((int)BrxRoofLayerData.EFields.kMaterial, ref material);
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(ResultStatus.kOk, status);
                Assert.Null(material);
            }, new BrxBuildingBookApp());
        }

        // The floor step's layer computation, as the calculation runs it for each layer.
        class FloorLayer : BrxAlgorithmBuildingBookFloor
        {
            public ResultStatus compute(Element floor, BrxFloorData floorData, BrxCacheFloorData cache, BrxBuildingBookCalculationTypeData type)
            {
                return computeFloorLayer(floor, floorData, cache, new Jalranix.BrxUtils.BrxIntArray(), null, true, 0, type);
            }
        }

        // A floor layer without type layer data (as a layer made from a part is) whose part has no
        // original part's material: the layer computation adds the layer, with no material set.
        [Fact]
        public void FloorLayerWithoutTypeLayerDataIsComputedWithoutAMaterial()
        {
            Host.Open(Model, uiapp =>
            {
                ResultStatus status = ResultStatus.kFail;
                ElementId material = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    Element floor = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(110));
                    BrxCacheFloorData cache = BrxCacheFloorData.getCacheFloorData(floor, false);
                    cache.Layers[0].TypeLayerData = null;
                    BrxFloorData floorData = data.BuildingData.Floors.getAt(0) as BrxFloorData;
                    status = new FloorLayer().compute(floor, floorData, cache, data);
                    BrxQuantityDataArray layers = layersOf(floorData);
                    (layers.getAt(layers.size() - 1) as BrxQuantityData).getFieldValue((int)BrxFloorLayerData.EFields.kMaterial, ref material);
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(ResultStatus.kOk, status);
                Assert.Null(material);
            }, new BrxBuildingBookApp());
        }

        // A calculated door and its copy (of one id, so the base compare finds them equal) that
        // differ in the DIN side or the materials (also where the door's materials text was never
        // set) are not the same in the compare that merges equal rows (context 5), nor are two
        // beam systems or two curtain walls of one id that differ in area; equal ones are.
        [Fact]
        public void DataOfOneIdThatDifferDoNotCompareEqual()
        {
            Host.Open(Model, uiapp =>
            {
                int[] doors = null, beams = null;
                int curtainWalls = 0;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxWDODoorData door = data.BuildingData.Doors.getAt(0) as BrxWDODoorData, copy = BrxWDODoorData.createInstance();
                    copy.copyFrom(door, 0);
                    int din = 0;
                    door.getFieldValue((int)BrxWDODoorData.EFields.kDIN, ref din);
                    doors = new int[4];
                    doors[0] = door.CompareTo(copy, 5);
                    copy.setFieldValue((int)BrxWDODoorData.EFields.kDIN, din + 1);
                    doors[1] = door.CompareTo(copy, 5);
                    copy.setFieldValue((int)BrxWDODoorData.EFields.kDIN, din);
                    copy.setFieldValue((int)BrxWDODoorData.EFields.kMaterials, "Steel");
                    doors[2] = door.CompareTo(copy, 5);
                    door.setFieldValue((int)BrxWDODoorData.EFields.kMaterials, (string)null);
                    doors[3] = door.CompareTo(copy, 5);

                    BrxBeamSystemData system = BrxBeamSystemData.createInstance(), other = BrxBeamSystemData.createInstance();
                    system.Id = other.Id = 7;
                    system.setFieldValue((int)BrxBeamSystemData.EFields.kArea, 20.0);
                    other.setFieldValue((int)BrxBeamSystemData.EFields.kArea, 20.0);
                    beams = new int[2];
                    beams[0] = system.CompareTo(other, 5);
                    other.setFieldValue((int)BrxBeamSystemData.EFields.kArea, 30.0);
                    beams[1] = system.CompareTo(other, 5);

                    BrxCurtainWallData wall = BrxCurtainWallData.createInstance(), otherWall = BrxCurtainWallData.createInstance();
                    wall.Id = otherWall.Id = 7;
                    wall.setFieldValue((int)BrxCurtainWallData.EFields.kArea, 20.0);
                    otherWall.setFieldValue((int)BrxCurtainWallData.EFields.kArea, 30.0);
                    curtainWalls = wall.CompareTo(otherWall, 5);
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(0, doors[0]);
                Assert.NotEqual(0, doors[1]);
                Assert.NotEqual(0, doors[2]);
                Assert.NotEqual(0, doors[3]);
                Assert.Equal(0, beams[0]);
                Assert.NotEqual(0, beams[1]);
                Assert.NotEqual(0, curtainWalls);
            }, new BrxBuildingBookApp());
        }

        // A calculated wall's layers give their construction as general field 493 (the layer's
        // function, as no part sets one), with success; so does a roof soffit's layer (its part's
        // construction).
        [Fact]
        public void LayersGiveTheirConstructionText()
        {
            Host.Open(Model, uiapp =>
            {
                string[] texts = null;
                ResultStatus[] statuses = null;
                ComputeCmd compute = new ComputeCmd();
                compute.Then = data =>
                {
                    BrxQuantityDataArray wallLayers = layersOf(data.BuildingData.Walls.getAt(0) as BrxQuantityData);
                    texts = new string[wallLayers.size()];
                    statuses = new ResultStatus[wallLayers.size()];
                    for (int i = 0; i < texts.Length; i++)
                        statuses[i] = (wallLayers.getAt(i) as BrxQuantityData).getGeneralFieldValue(493, ref texts[i]);
                };
                string message = "";
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new[] { ResultStatus.kOk, ResultStatus.kOk, ResultStatus.kOk }, statuses);
                Assert.Equal(new[] { "Finish1", "Structure", "Finish2" }, texts);
            }, new BrxBuildingBookApp());

            string text = null;
            Assert.Equal(ResultStatus.kOk, new BrxRoofSoffitLayerData { PartConstruction = "Screed" }.getGeneralFieldValue(493, ref text));
            Assert.Equal("Screed", text);
        }
    }
}
