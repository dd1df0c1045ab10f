using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClosedXML.Excel;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxBuildingBookOutputTests
    {
        // The calculation of a wall and a floor on one level, then its output as the calculation
        // style dialog's Output button writes it (the template of the type, else CSV).
        static string output(bool bCSV)
        {
            string file = null;
            Host.Open("<model title=\"house\"><material id=\"10\" name=\"Concrete\"/><material id=\"11\" name=\"Tiles\"/><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
                + "<floorType id=\"31\" name=\"Slab\"><layer width=\"0.1\" function=\"Finish1\" material=\"11\"/><layer width=\"0.9\" function=\"Structure\" material=\"10\"/></floorType>"
                + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
                + "<floor id=\"110\" type=\"31\" level=\"20\"><loop><line from=\"0,0,0\" to=\"30,0,0\"/><line from=\"30,0,0\" to=\"30,15,0\"/>"
                + "<line from=\"30,15,0\" to=\"0,15,0\"/><line from=\"0,15,0\" to=\"0,0,0\"/></loop></floor></model>", uiapp =>
            {
                string dir = Path.GetDirectoryName(uiapp.ActiveUIDocument.Document.PathName);
                string name = null;
                BrxBuildingBookCalculationTests.ComputeCmd cmd = new BrxBuildingBookCalculationTests.ComputeCmd();
                cmd.Then = data =>
                {
                    BrxCalculationSummaryData summary = new BrxCalculationSummaryData();
                    BrxCalculationSummaryDataManager.instance().computeSummary(data, summary);
                    BrxCSVExportManager.instance().IsCSVOutput = bCSV;
                    BrxCSVExportManager.instance().CSVPath = Path.Combine(dir, "out");
                    string template = bCSV ? "" : BrxOutputManager.instance().getOutputFullPath() + "\\Standard.xltx";
                    Assert.Equal(ResultStatus.kOk, BrxOutputManager.instance().doOutput(template, data, summary));
                    BrxCSVExportManager.instance().IsCSVOutput = false;
                    name = data.Name;
                };
                string message = "";
                Assert.Equal(Result.Succeeded, cmd.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                file = bCSV ? Path.Combine(dir, "out.csv") : Path.Combine(dir, "house_" + name + ".xlsx");
            }, new BrxBuildingBookApp());
            return file;
        }

        // The sections start at the template's "#START#" cell (A1), each a title row, the levels
        // and their items below it, the walls' first (the wall's type on Level 1, its record and
        // its layer's material and area) and the floors'; after the last (CurtainMullion) the
        // project summary, each category with the nodes below it: all types and each type carry
        // their materials' areas (the wall's concrete 300 ft2, the floor's concrete and tiles 450).
        [Fact]
        public void OutputWritesTheWorkbookFromTheTemplate()
        {
            using (XLWorkbook book = new XLWorkbook(output(false)))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal(new[] { "Wall", "Level 1" }, new[] { sheet.Cell(1, 1).GetString(), sheet.Cell(2, 1).GetString() });
                Assert.Equal("Generic", sheet.Cell(3, 2).GetString());
                Assert.Equal(new[] { "Concrete", "300" }, new[] { sheet.Cell(6, 4).GetString(), sheet.Cell(6, 6).GetString() });
                int floor = sheet.Column(1).CellsUsed().First(c => c.GetString() == "Floor").Address.RowNumber;
                Assert.Equal("Slab", sheet.Cell(floor + 2, 2).GetString());
                int last = sheet.Column(1).CellsUsed().First(c => c.GetString() == "CurtainMullion").Address.RowNumber;
                Assert.Equal("Walls", sheet.Cell(last + 1, 1).GetString());
                Assert.Equal(new[] { 300.0, 300.0, 450.0, 450.0, 450.0, 450.0 }, sheet.Column(3).CellsUsed().Where(c => c.Address.RowNumber > last && c.GetDouble() > 0).Select(c => c.GetDouble()));
                Assert.Equal("0.00", sheet.Cell(last + 1, 3).Style.NumberFormat.Format);
            }
        }

        // The CSV file (no template) holds the same rows.
        [Fact]
        public void OutputWritesTheCsvFile()
        {
            string[] lines = File.ReadAllLines(output(true));
            Assert.StartsWith("Wall", lines[0]);
            int last = System.Array.FindIndex(lines, l => l.StartsWith("CurtainMullion"));
            Assert.Equal(6, lines.Skip(last + 1).Count(l => l.Split(',', ';')[2].StartsWith("300") || l.Split(',', ';')[2].StartsWith("450")));
        }

        // Data with a field of each kind given at its place: text (t), a list of quantity data
        // (q), a list of ids (a), a number (i), a flag (b).
        static T withFields<T>(T data, string kinds) where T : BrxQuantityData
        {
            foreach (char kind in kinds)
            {
                BrxFieldDefinitionData definition = kind == 'q' ? new BrxFieldDefinitionQuantityDataArray() : kind == 'a' ? new BrxFieldDefinitionDataIntegerArray()
                    : kind == 'i' ? new BrxFieldDefinitionDataInteger() : kind == 'b' ? new BrxFieldDefinitionDataBoolean() : (BrxFieldDefinitionData)new BrxFieldDefinitionDataString();
                BrxFieldData field = definition.createFieldData();
                field.FieldDefinitionData = definition;
                data.FieldArray.Add(field);
            }
            return data;
        }

        // The first layer subarea of a slab.
        static BrxQuantityData subareaOf(BrxQuantityData slab)
        {
            BrxQuantityDataArray layers = null, subareas = null;
            slab.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref layers);
            (layers.getAt(0) as BrxQuantityData).getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref subareas);
            return subareas.getAt(0) as BrxQuantityData;
        }

        // Two equal foundation slabs (of two floors of one type), each with a layer and a
        // user-defined subarea, are listed in one row: the first with host id 7 and quantity id 8
        // (its subarea 9), the second without id lists (its subarea neither) merges in, and the
        // row counts 2 and keeps the first's ids, its subarea 1 and the id 9.
        [Fact]
        public void AMergedSlabWithoutIdsKeepsTheRowsIds()
        {
            string model = BrxBuildingBookCalculationTests.Model.Replace("<ceiling ", "<floor id=\"111\" type=\"31\" level=\"20\"><loop><line from=\"0,20,0\" to=\"20,20,0\"/>"
                + "<line from=\"20,20,0\" to=\"20,30,0\"/><line from=\"20,30,0\" to=\"0,30,0\"/><line from=\"0,30,0\" to=\"0,20,0\"/></loop></floor><ceiling ");
            Host.Open(model, uiapp =>
            {
                BrxOutputExtraData row = null, subarea = null;
                BrxBuildingBookCalculationTests.ComputeCmd cmd = new BrxBuildingBookCalculationTests.ComputeCmd();
                cmd.Then = data =>
                {
                    BrxQuantityDataArray slabs = data.BuildingData.FoundationSlabs;
                    foreach (int floor in new[] { 110, 111 })
                    {
                        BrxFoundationSlabData slab = withFields(new BrxFoundationSlabData(), "tqtttttaatttb");
                        slab.Id = data.BuildingData.NextDataID;
                        slab.ElementId.setElement(new ElementId(floor));
                        BrxFoundationSlabLayerData layer = withFields(new BrxFoundationSlabLayerData(), "tq");
                        BrxQuantityDataArray layers = null, subareas = null;
                        slab.getFieldValue((int)BrxFoundationSlabData.EFields.kLayers, ref layers);
                        layer.getFieldValue((int)BrxFoundationSlabLayerData.EFields.kSubareas, ref subareas);
                        layers.add(layer);
                        subareas.add(withFields(new BrxFoundationSlabLayerSubareaData(), "ttttttttati"));
                        subareaOf(slab).setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, (int)QuantityType.eUserDefined);
                        slabs.add(slab);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        BrxQuantityData slab = slabs.getAt(i) as BrxQuantityData;
                        slab.setFieldValue((int)BrxFoundationSlabData.EFields.kHostQuantityId, i == 0 ? new BrxIntArray { 7 } : null);
                        slab.setFieldValue((int)BrxFoundationSlabData.EFields.kQuantityId, i == 0 ? new BrxIntArray { 8 } : null);
                        subareaOf(slab).setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityId, i == 0 ? new BrxIntArray { 9 } : null);
                    }
                    BrxOutputLevelDataArray levels = new BrxOutputLevelDataArray();
                    Assert.Equal(ResultStatus.kOk, BrxOutputManager.instance().computeStructuralFoundationSlabOutputData(data, levels));
                    BrxOutputItemData type = (levels.getAt(0) as BrxOutputLevelData).Items.getAt(0) as BrxOutputItemData;
                    BrxQuantityDataArray rows = (type.QuantityDataArray.getAt(0) as BrxOutputItemData).QuantityDataArray;
                    Assert.Equal(1, rows.size());
                    row = (rows.getAt(0) as BrxQuantityData).ExtraData as BrxOutputExtraData;
                    subarea = subareaOf(rows.getAt(0) as BrxQuantityData).ExtraData as BrxOutputExtraData;
                };
                string message = "";
                Assert.Equal(Result.Succeeded, cmd.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new[] { 2, 7, 8 }, new[] { row.Count }.Concat(row.HostIDs).Concat(row.IDs));
                Assert.Equal(new[] { 1, 9 }, new[] { subarea.Count }.Concat(subarea.IDs));
            }, new BrxBuildingBookApp());
        }

        // Two foundation slabs and two isolated foundations as the calculation makes their data
        // (with no partly-outside-level flag among their fields), of floors on Level 1 and
        // Level 2: each is listed under its level.
        [Fact]
        public void FoundationsAfterTheFirstAreListed()
        {
            string model = BrxBuildingBookCalculationTests.Model.Replace("<ceiling ", "<floor id=\"111\" type=\"31\" level=\"21\"><loop><line from=\"30,0,10\" to=\"40,0,10\"/>"
                + "<line from=\"40,0,10\" to=\"40,10,10\"/><line from=\"40,10,10\" to=\"30,10,10\"/><line from=\"30,10,10\" to=\"30,0,10\"/></loop></floor><ceiling ");
            Host.Open(model, uiapp =>
            {
                string[] slabLevels = null, footingLevels = null;
                BrxBuildingBookCalculationTests.ComputeCmd cmd = new BrxBuildingBookCalculationTests.ComputeCmd();
                cmd.Then = data =>
                {
                    foreach (int floor in new[] { 110, 111 })
                    {
                        BrxQuantityElementBaseData slab = BrxFoundationSlabData.createInstance(), footing = BrxIsolatedFoundationData.createInstance();
                        foreach (BrxQuantityElementBaseData foundation in new[] { slab, footing })
                        {
                            foundation.Id = data.BuildingData.NextDataID;
                            foundation.ElementId.setElement(new ElementId(floor));
                        }
                        data.BuildingData.FoundationSlabs.add(slab);
                        data.BuildingData.IsolatedFoundations.add(footing);
                    }
                    BrxOutputLevelDataArray slabs = new BrxOutputLevelDataArray(), footings = new BrxOutputLevelDataArray();
                    BrxOutputManager.instance().computeStructuralFoundationSlabOutputData(data, slabs);
                    BrxOutputManager.instance().computeStructuralFoundationIsolatedOutputData(data, footings);
                    slabLevels = Enumerable.Range(0, slabs.size()).Select(i => (slabs.getAt(i) as BrxOutputLevelData).LevelName).ToArray();
                    footingLevels = Enumerable.Range(0, footings.size()).Select(i => (footings.getAt(i) as BrxOutputLevelData).LevelName).ToArray();
                };
                string message = "";
                Assert.Equal(Result.Succeeded, cmd.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new[] { "Level 1", "Level 2" }, slabLevels);
                Assert.Equal(new[] { "Level 1", "Level 2" }, footingLevels);
            }, new BrxBuildingBookApp());
        }

        // A summary row of a category and one without a category come out of a sorted row list
        // in the same order whichever of them was added first.
        [Fact]
        public void SummaryRowsWithAndWithoutACategorySortTheSameWhicheverComesFirst()
        {
            BrxCalculationSummarySubData walls = new BrxCalculationSummarySubData("Alpha", 1) { FilterCategory = EFilterCategory.kWalls };
            BrxCalculationSummarySubData total = new BrxCalculationSummarySubData("Zulu", 1);
            BrxCalculationSummarySubDataArray wallsFirst = new BrxCalculationSummarySubDataArray(), totalFirst = new BrxCalculationSummarySubDataArray();
            int index = 0;
            wallsFirst.add(walls, ref index);
            wallsFirst.add(total, ref index);
            totalFirst.add(total, ref index);
            totalFirst.add(walls, ref index);
            Assert.Same(wallsFirst.getAt(0), totalFirst.getAt(0));
        }
    }
}
