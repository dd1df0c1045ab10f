using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using Jalranix.RrxApplication;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxRoomOutputTests
    {
        // Calculate as a user runs it on RrxCalculationTests' two rooms: the ranges ticked (furniture
        // aside) and the output type picked (the default, a workbook, when null), Compute, Output,
        // OK. The output is written beside the project as its title and the style's name.
        static string output(string type, string extension)
        {
            string dir = null;
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                dir = Path.GetDirectoryName(uiapp.ActiveUIDocument.Document.PathName);
                Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
                {
                    RrxCalculationTests.tickRanges(form, type);
                    Dialogs.Press(form, "mButtonCompute");
                    Dialogs.Press(form, "mButtonOutput");
                    Dialogs.Press(form, "OK");
                })));
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            return Path.Combine(dir, "RrxRooms_Default" + extension);
        }

        // The workbook, from the template's "#START#" cell (A1): the header, then a row a room
        // (Office 20 x 15 ft, Store 10 x 15 ft, both 10 ft high; less the door and window cut from their walls).
        [Fact]
        public void OutputWritesTheWorkbookFromTheTemplate()
        {
            using (XLWorkbook book = new XLWorkbook(output(null, ".xlsx")))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal(new[] { "Number", "Name", "Walls", "Floors", "Ceilings", "Circumference", "Furniture" }, sheet.Row(1).CellsUsed().Select(c => c.GetString()));
                Assert.Equal(new[] { "1", "Office", "667.00", "300.00", "300.00", "70.00", "0" }, sheet.Row(2).CellsUsed().Select(c => c.GetFormattedString()));
                Assert.Equal(new[] { "2", "Store", "479.00", "150.00", "150.00", "50.00", "0" }, sheet.Row(3).CellsUsed().Select(c => c.GetFormattedString()));
            }
        }

        // The CSV output writes the same rows to a CSV file.
        [Fact]
        public void OutputWritesTheCsvFile()
        {
            string[] lines = File.ReadAllLines(output("CSV", ".csv"));
            Assert.Equal(3, lines.Length);
            Assert.Equal(new[] { "1", "Office", "667.00", "300.00", "300.00", "70.00", "0" }, lines[1].Split(',', ';').Take(7));
        }
    }
}
