using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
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
            public System.Action<BrxBuildingBookCalculationTypeData> Then = data => { };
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
                BrxBuildingBookManager.instance().CurrentEditedCalculationType = Data;
                BrxBuildingBookManager.instance().CalculationContextData.reset();
                Assert.Equal(ResultStatus.kOk, BrxBuildingBookManager.instance().computeBuildingBookCalculation(Data));
                Then(Data);
                return Result.Succeeded;
            }
        }

        // The first subarea of an element's first layer (layers and subareas are the second field).
        static BrxQuantityData firstSubarea(BrxQuantityData element)
        {
            BrxQuantityDataArray layers = null, subareas = null;
            element.getFieldValue(1, ref layers);
            (layers.getAt(0) as BrxQuantityData).getFieldValue(1, ref subareas);
            return subareas.getAt(0) as BrxQuantityData;
        }

        static double value(BrxQuantityData data, int field)
        {
            double d = 0;
            Assert.Equal(ResultStatus.kOk, data.getFieldValue(field, ref d));
            return d;
        }

        // Starts the module as the host does, opens the model (xml) and hands the host's
        // application to the job; the module is shut down after.
        internal static void withBuildingBook(string xml, System.Action<UIApplication> job)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p008_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, xml);
            BrxBuildingBookApp app = new BrxBuildingBookApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            try
            {
                Assert.Equal(Result.Succeeded, app.OnStartup(host));
                host.UIApp.OpenAndActivateDocument(path);
                job(host.UIApp);
            }
            finally
            {
                System.IO.File.Delete(path);
                app.OnShutdown(host);
            }
        }

        // Calculate as the host runs it: the style dialog shows the default style, Compute
        // calculates (Results opens up) and OK ends the command; the quantity ids' anchor and tag
        // families come from the building book library.
        [Fact]
        public void CalculateComputesAndEndsWithOK()
        {
            withBuildingBook("<model title=\"p008 calculate\"><material id=\"10\" name=\"Concrete\"/><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall></model>", uiapp =>
            {
                string type = null;
                bool computed = false;
                Dialogs.Answer(style =>
                {
                    type = Dialogs.Find<Jalranix.CyvivikUi.CyvivikUiComboBoxExtended>(style, "mComboBoxType").Text;
                    Dialogs.Press(style, "mButtonCompute");
                    computed = Dialogs.Find<System.Windows.Forms.Button>(style, "mButtonResults").Enabled;
                    Dialogs.Press(style, "OK");
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal("Standard", type);
                Assert.True(computed);
                Document document = uiapp.ActiveUIDocument.Document;
                Assert.Contains(new FilteredElementCollector(document).OfClass(typeof(Family)).ToElements(), f => f.Name == "BB_Anchor");
                Assert.Contains(new FilteredElementCollector(document).OfClass(typeof(Family)).ToElements(), f => f.Name == "BB_QuantityIdTag");
            });
        }

        [Fact]
        public void CalculationGivesTheWallsAndTheFloorsQuantities()
        {
            withBuildingBook("<model title=\"p008\"><material id=\"10\" name=\"Concrete\"/><material id=\"11\" name=\"Plaster\"/><material id=\"12\" name=\"Tiles\"/>"
                + "<level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
                + "<wallType id=\"32\" name=\"Layered\"><layer width=\"0.1\" function=\"Finish1\" material=\"11\"/><layer width=\"0.8\" function=\"Structure\" material=\"10\"/>"
                + "<layer width=\"0.1\" function=\"Finish2\" material=\"12\"/></wallType>"
                + "<wall id=\"101\" type=\"32\" level=\"20\" height=\"10\"><line from=\"0,20,0\" to=\"20,20,0\"/></wall>"
                + "<floorType id=\"31\" name=\"Slab\"><layer width=\"1\" function=\"Structure\" material=\"10\"/></floorType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
                + "<floor id=\"110\" type=\"31\" level=\"20\"><loop><line from=\"0,0,0\" to=\"30,0,0\"/><line from=\"30,0,0\" to=\"30,15,0\"/>"
                + "<line from=\"30,15,0\" to=\"0,15,0\"/><line from=\"0,15,0\" to=\"0,0,0\"/></loop></floor></model>", uiapp =>
            {
                ComputeCmd cmd = new ComputeCmd();
                string message = "";
                Assert.Equal(Result.Succeeded, cmd.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // One quantity each for the wall and the floor, made from their elements; the wall's
                // layer 30 ft long, 0.5 ft thick, 300 ft2 on its axis, 150 ft3; the floor's layer 450 ft2
                // and 450 ft3.
                Assert.Equal(3, cmd.Data.BuildingData.TotalCalculatedElements);
                BrxWallData wall = cmd.Data.BuildingData.Walls.getAt(0) as BrxWallData;
                if (wall.ElementId.ElementId.IntegerValue != 100)
                    wall = cmd.Data.BuildingData.Walls.getAt(1) as BrxWallData;
                BrxFloorData floor = cmd.Data.BuildingData.Floors.getAt(0) as BrxFloorData;
                Assert.Equal(100, wall.ElementId.ElementId.IntegerValue);
                Assert.Equal(110, floor.ElementId.ElementId.IntegerValue);
                BrxQuantityData wallPart = firstSubarea(wall), floorPart = firstSubarea(floor);
                Assert.Equal(30, value(wallPart, (int)BrxWallLayerSubareaData.EFields.kLength), 6);
                Assert.Equal(0.5, value(wallPart, (int)BrxWallLayerSubareaData.EFields.kThickness), 6);
                Assert.Equal(300, value(wallPart, (int)BrxWallLayerSubareaData.EFields.kArea), 6);
                Assert.Equal(150, value(wallPart, (int)BrxWallLayerSubareaData.EFields.kVolume), 6);
                Assert.Equal(450, value(floorPart, (int)BrxFloorLayerSubareaData.EFields.kSurface), 6);
                Assert.Equal(450, value(floorPart, (int)BrxFloorLayerSubareaData.EFields.kVolume), 6);
                // The elements' totals summed from their layers.
                Assert.Equal(300, value(wall, (int)BrxWallData.EFields.kArea), 6);
                Assert.Equal(150, value(wall, (int)BrxWallData.EFields.kVolume), 6);
                Assert.Equal(450, value(floor, (int)BrxFloorData.EFields.kSurface), 6);
                Assert.Equal(450, value(floor, (int)BrxFloorData.EFields.kVolume), 6);
                // The layered wall, 20 ft long, by its parts: one layer each, 200 ft2 on its axis,
                // 20, 160 and 20 ft3; 200 ft2 and 200 ft3 in all.
                BrxWallData layered = cmd.Data.BuildingData.Walls.getAt(cmd.Data.BuildingData.Walls.getAt(0) == wall ? 1 : 0) as BrxWallData;
                BrxQuantityDataArray layers = null;
                layered.getFieldValue(1, ref layers);
                Assert.Equal(3, layers.size());
                double[] volumes = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    BrxQuantityDataArray subareas = null;
                    (layers.getAt(i) as BrxQuantityData).getFieldValue(1, ref subareas);
                    Assert.Equal(200, value(subareas.getAt(0) as BrxQuantityData, (int)BrxWallLayerSubareaData.EFields.kArea), 6);
                    volumes[i] = value(subareas.getAt(0) as BrxQuantityData, (int)BrxWallLayerSubareaData.EFields.kVolume);
                }
                System.Array.Sort(volumes);
                Assert.Equal(new[] { 20.0, 20.0, 160.0 }, System.Linq.Enumerable.Select(volumes, v => System.Math.Round(v, 6)));
                Assert.Equal(200, value(layered, (int)BrxWallData.EFields.kArea), 6);
                Assert.Equal(200, value(layered, (int)BrxWallData.EFields.kVolume), 6);
            });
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
    }
}
