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
        // type, inside the module's command (started, run in the active document, ended).
        class ComputeCmd : BrxExternalCommand
        {
            public BrxBuildingBookCalculationTypeData Data;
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
                return Result.Succeeded;
            }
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
                // One quantity each for the wall and the floor, made from their elements.
                Assert.Equal(2, cmd.Data.BuildingData.TotalCalculatedElements);
                Assert.Equal(100, (cmd.Data.BuildingData.Walls.getAt(0) as BrxWallData).ElementId.ElementId.IntegerValue);
                Assert.Equal(110, (cmd.Data.BuildingData.Floors.getAt(0) as BrxFloorData).ElementId.ElementId.IntegerValue);
            }
            finally
            {
                System.IO.File.Delete(path);
                app.OnShutdown(host);
            }
        }
    }
}
