/*
 * Checks that the NFA output of two computed rooms gives the same rows whether written as a
 * workbook or as a CSV file. One helper opens the model, computes the rooms' data in the shared
 * room manager, runs the output manager on both rooms, then reads the written file back as rows of
 * four trimmed cells. The CSV flag and the room manager are shared instances, so both are reset in
 * a finally block. Both facts compare the helper's rows with one expected table.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using ClosedXML.Excel;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxAreaOutputTests
    {
        // Office (4 x 3) on level 1, Store (5 x 2) on level 2.
        const string Model = "<model title=\"areas\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/><level id=\"11\" name=\"Level 2\" elevation=\"10\"/>"
            + "<room id=\"20\" name=\"Office\" number=\"1\" level=\"10\"><loop>"
            + "<segment><line from=\"0,0,0\" to=\"4,0,0\"/></segment><segment><line from=\"4,0,0\" to=\"4,3,0\"/></segment>"
            + "<segment><line from=\"4,3,0\" to=\"0,3,0\"/></segment><segment><line from=\"0,3,0\" to=\"0,0,0\"/></segment></loop></room>"
            + "<room id=\"21\" name=\"Store\" number=\"2\" level=\"11\"><loop>"
            + "<segment><line from=\"0,0,10\" to=\"5,0,10\"/></segment><segment><line from=\"5,0,10\" to=\"5,2,10\"/></segment>"
            + "<segment><line from=\"5,2,10\" to=\"0,2,10\"/></segment><segment><line from=\"0,2,10\" to=\"0,0,10\"/></segment></loop></room></model>";

        // The computed rooms put out by the international standard's NFA output: per level its
        // name, one row a room (number, name, area) and the level's total; the total of both levels
        // last.
        static string[][] output(bool bCSV)
        {
            string[][] rows = null;
            DrxScheduleExportTests.withModel(Model, document =>
            {
                string dir = Path.GetDirectoryName(document.PathName);
                DrxRoomManager manager = DrxRoomManager.instance();
                // Reset before computing so room data left by an earlier test is not mixed in; it
                // is reset again after output.
                manager.reset();
                ElementArray rooms = new ElementArray();
                rooms.Append(document.GetElement(new ElementId(20)));
                rooms.Append(document.GetElement(new ElementId(21)));
                using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
                    Assert.Equal(ResultStatus.kOk, manager.computeRoomDatas(context, rooms));
                // A GUID in the type name gives each run its own file names in the model's folder,
                // so a file from an earlier run is never read back.
                DrxAreaCalculationType type = new DrxAreaCalculationType { Name = "Rooms" + System.Guid.NewGuid().ToString("N") };
                DrxElementIdArray selection = new DrxElementIdArray();
                selection.add(rooms);
                DrxFlaNFADataArray data = new DrxFlaNFADataArray();
                DrxCSVExportManager.instance().IsCSVOutput = bCSV;
                // CSVPath is a prefix: the file read below is that prefix followed by "NFA.csv".
                DrxCSVExportManager.instance().CSVPath = Path.Combine(dir, type.Name + "_");
                try
                {
                    // initData runs on the shared output manager before computeOutputData fills
                    // the data array.
                    DrxOutputManagerInt.instance().initData();
                    Assert.Equal(ResultStatus.kOk, DrxOutputManagerInt.instance().computeOutputData(selection, new DrxElementIdArray(), data));
                    Assert.Equal(ResultStatus.kOk, DrxOutputManagerInt.instance().doNFAOutput(type, data));
                }
                finally
                {
                    // Switched off in finally so that a failed assertion does not leave later
                    // tests writing CSV.
                    DrxCSVExportManager.instance().IsCSVOutput = false;
                    manager.reset();
                }
                if (bCSV)
                {
                    // Splitting on both comma and semicolon accepts either separator; only the
                    // first four cells are kept, trimmed, to match the expected rows.
                    rows = File.ReadAllLines(Path.Combine(dir, type.Name + "_NFA.csv")).Select(l => l.Split(',', ';').Take(4).Select(c => c.Trim()).ToArray()).ToArray();
                    return;
                }
                // The workbook is named after the model title "areas", an underscore and the type
                // name.
                using (XLWorkbook book = new XLWorkbook(Path.Combine(dir, "areas_" + type.Name + ".xlsx")))
                {
                    IXLWorksheet sheet = book.Worksheet(1);
                    // Rows 1 through the last used row, columns 1 to 4, read as formatted strings
                    // so that areas compare as text such as "12.00".
                    rows = Enumerable.Range(1, sheet.LastRowUsed().RowNumber())
                        .Select(r => Enumerable.Range(1, 4).Select(c => sheet.Cell(r, c).GetFormattedString()).ToArray()).ToArray();
                }
            });
            return rows;
        }

        /// <summary>
        /// Areas follow from the rectangles: Office 4 x 3 = 12 and Store 5 x 2 = 10, giving 22 over
        /// both levels.
        /// </summary>
        static readonly string[][] Expected =
        {
            new[] { "Level 1", "", "", "" }, new[] { "", "1", "Office", "12.00" }, new[] { "", "", "Total", "12.00" },
            new[] { "Level 2", "", "", "" }, new[] { "", "2", "Store", "10.00" }, new[] { "", "", "Total", "10.00" },
            new[] { "Total", "", "", "22.00" },
        };

        [Fact]
        public void NFAOutputWritesTheWorkbookFromTheTemplate()
        {
            Assert.Equal(Expected, output(false));
        }

        [Fact]
        public void NFAOutputWritesTheCsvFile()
        {
            Assert.Equal(Expected, output(true));
        }
    }
}
