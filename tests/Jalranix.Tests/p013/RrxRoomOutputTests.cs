using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxRoomOutputTests
    {
        // The style's output, as its Output button writes it, of a room computed with 300 ft2 of
        // walls, 200 ft2 of floor and ceiling and a 60 ft circumference.
        class OutputCmd : RrxExternalCommand
        {
            public RrxRoomQuantityCalculationStyle.EOutputType Type;
            public Result Execute(ExternalCommandData data, ref string message, ElementSet elements)
            {
                return init(Projects.kRoomBook, data, ref message, elements);
            }
            public override Result run()
            {
                // The first language, whose folder the template is in (the config file names it).
                RrxLocalisation.setUiCulture(Culture.kFirst);
                RrxRoomQuantityCalculationStyle style = new RrxRoomQuantityCalculationStyle { Name = "Rooms", OutputType = Type, OutputTemplate = "Standard.xltx" };
                RrxRoomQuantityData room = new RrxRoomQuantityData { Room = RrxContext.currentContext().document().GetElement(new ElementId(200)) as Room };
                room.WallSurfaces.add(new RrxWallSurfaceData { Area = 300 });
                room.FloorSurfaces.add(new RrxFloorSurfaceData { Area = 200 });
                room.SlabSurfaces.add(new RrxSlabSurfaceData { Area = 200 });
                room.Circumferences.add(new RrxRoomCircumferenceData { Length = 60, SignPositive = YesNo.kYes });
                style.RoomQuantityDataArray.add(room);
                Assert.Equal(ResultStatus.kOk, RrxRoomOutputManagerInt.instance().doRoomQntOutput(style.OutputTemplate, style));
                return Result.Succeeded;
            }
        }

        static string output(RrxRoomQuantityCalculationStyle.EOutputType type, string extension)
        {
            string dir = Path.Combine(Path.GetTempPath(), "p013o_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "flat.xml");
            File.WriteAllText(path, "<model title=\"flat\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<room id=\"200\" name=\"Office\" number=\"1\" level=\"20\" height=\"10\"><loop><segment><line from=\"0,0,0\" to=\"20,0,0\"/></segment>"
                + "<segment><line from=\"20,0,0\" to=\"20,10,0\"/></segment><segment><line from=\"20,10,0\" to=\"0,10,0\"/></segment>"
                + "<segment><line from=\"0,10,0\" to=\"0,0,0\"/></segment></loop></room></model>");
            RrxCommonApp common = new RrxCommonApp();
            RrxRoomBookInternationalApp app = new RrxRoomBookInternationalApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            try
            {
                Assert.Equal(Result.Succeeded, common.OnStartup(host));
                Assert.Equal(Result.Succeeded, app.OnStartup(host));
                host.UIApp.OpenAndActivateDocument(path);
                string message = "";
                Assert.Equal(Result.Succeeded, new OutputCmd { Type = type }.Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                return Path.Combine(dir, "flat_Rooms" + extension);
            }
            finally
            {
                app.OnShutdown(host);
                common.OnShutdown(host);
            }
        }

        // The workbook, from the template's "#START#" cell (A1): the header, then the room's row.
        [Fact]
        public void OutputWritesTheWorkbookFromTheTemplate()
        {
            using (XLWorkbook book = new XLWorkbook(output(RrxRoomQuantityCalculationStyle.EOutputType.kExcel, ".xlsx")))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal(new[] { "Number", "Name", "Walls", "Floors", "Ceilings", "Circumference", "Furniture" }, sheet.Row(1).CellsUsed().Select(c => c.GetString()));
                Assert.Equal(new[] { "1", "Office", "300.00", "200.00", "200.00", "60.00", "0" }, sheet.Row(2).CellsUsed().Select(c => c.GetFormattedString()));
            }
        }

        // The CSV output writes the same rows to a CSV file beside the project.
        [Fact]
        public void OutputWritesTheCsvFile()
        {
            string[] lines = File.ReadAllLines(output(RrxRoomQuantityCalculationStyle.EOutputType.kCSV, ".csv"));
            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { "1", "Office", "300.00", "200.00", "200.00", "60.00", "0" }, lines[1].Split(',', ';').Take(7));
        }
    }
}
