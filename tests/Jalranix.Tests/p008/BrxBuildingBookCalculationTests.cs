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

        [Fact]
        public void CalculationGivesTheWallsAndTheFloorsQuantities()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p008_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, "<model title=\"p008\"><material id=\"10\" name=\"Concrete\"/><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
                + "<floorType id=\"31\" name=\"Slab\"><layer width=\"1\" function=\"Structure\" material=\"10\"/></floorType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
                + "<floor id=\"110\" type=\"31\" level=\"20\"><loop><line from=\"0,0,0\" to=\"30,0,0\"/><line from=\"30,0,0\" to=\"30,15,0\"/>"
                + "<line from=\"30,15,0\" to=\"0,15,0\"/><line from=\"0,15,0\" to=\"0,0,0\"/></loop></floor></model>");
            BrxBuildingBookApp app = new BrxBuildingBookApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            try
            {
                Assert.Equal(Result.Succeeded, app.OnStartup(host));
                host.UIApp.OpenAndActivateDocument(path);
                ComputeCmd cmd = new ComputeCmd();
                string message = "";
                Assert.Equal(Result.Succeeded, cmd.Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                // One quantity each for the wall and the floor, made from their elements; the wall's
                // layer 30 ft long, 0.5 ft thick, 300 ft2 on its axis, 150 ft3; the floor's layer 450 ft2
                // and 450 ft3.
                Assert.Equal(2, cmd.Data.BuildingData.TotalCalculatedElements);
                BrxWallData wall = cmd.Data.BuildingData.Walls.getAt(0) as BrxWallData;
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
            }
            finally
            {
                System.IO.File.Delete(path);
                app.OnShutdown(host);
            }
        }
    }
}
