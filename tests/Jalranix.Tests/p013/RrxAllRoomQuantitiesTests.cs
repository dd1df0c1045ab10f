using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxDeu;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxAllRoomQuantitiesTests
    {
        // Calculate, as a user runs it on RrxCalculationTests' two rooms: the ranges ticked
        // (furniture aside), Export to schedules and its "All room quantities" ticked, Compute, OK
        // (the project data generated); compute runs on the style when given. The rows it leaves:
        // room, surface, net area or length and material, ordered.
        static string[] calculate(UIApplication uiapp, Action<RrxRoomQuantityCalculationStyle> compute = null)
        {
            Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
            {
                RrxCalculationTests.tickRanges(form, null);
                RrxCalculationTests.tickExports(form, "All room quantities");
                Dialogs.Press(form, "mButtonCompute");
                compute?.Invoke(RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle);
                Dialogs.Press(form, "OK");
            })), form => Dialogs.All<Button>(form).First(b => b.Text.StartsWith("Generate")).PerformClick());
            string message = "";
            Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            return new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(FamilyInstance))
                .Where(e => e.LookupParameter("RB Subcategory")?.AsString() == "All room quantities")
                .Select(e => e.LookupParameter("RB Room Name").AsString() + " " + e.LookupParameter("RB Host Element Surface Name").AsString() + " "
                    + Math.Round(e.LookupParameter("RB Surface Net").AsDouble() + e.LookupParameter("RB Length Width").AsDouble(), 5)
                    + " " + e.Document.GetElement(e.LookupParameter("RB Material ID").AsElementId())?.Name)
                .OrderBy(row => row).ToArray();
        }

        // Each calculated room writes its row and one a total by material and kind, its material id
        // the material's (the room's row, the circumference and the Office's window area no
        // material): Office walls 667 sq ft of plaster (700 less the 3 x 4 ft window and the 3 x 7
        // ft door), window 12, tiled floor and gypsum ceiling 300, 70 ft round; Store 479, 150,
        // 150, 50 ft; the door thresholds none. A second Calculate replaces the rows.
        [Fact]
        public void AllRoomQuantitiesAreWrittenPerRoomAndReplacedByTheNextCalculate()
        {
            var runs = new List<string[]>();
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                runs.Add(calculate(uiapp));
                runs.Add(calculate(uiapp));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            string[] rows = { "Office  0 <No material>", "Office Ceilings 300 Gypsum", "Office Door thresholds 0 Tiles", "Office Floors 300 Tiles", "Office Room circumference 70 <No material>",
                "Office Walls 667 Plaster", "Office Walls: Window area 12 <No material>", "Store  0 <No material>", "Store Ceilings 150 Gypsum", "Store Door thresholds 0 Tiles", "Store Floors 150 Tiles",
                "Store Room circumference 50 <No material>", "Store Walls 479 Plaster" };
            Assert.Equal(rows, runs[0]);
            Assert.Equal(rows, runs[1]);
        }

        // Options, Change... to German (DIN/VOB), the wall openings ignored up to 1.5 m2, OK; then
        // Calculate: the Office's window (12 sq ft, 1.11 m2) is no VOB quantity, its door (21 sq ft,
        // 1.95 m2) is; its all-room plaster wall row counts the window zero (667 + 12), its window row 12.
        [Fact]
        public void SmallWallOpeningsIgnoredUnderVobCountZero()
        {
            var vob = new List<string>();
            string[] rows = null;
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                RrxCalculationOptionsTests.answerChangingToGerman(options =>
                {
                    Dialogs.Press(options, "Change...");
                    DataGridView grid = Dialogs.Find<DataGridView>(options);
                    int walls = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value as string == "VOB wall openings").Index;
                    grid.CurrentCell = grid.Rows[walls + 1].Cells[1];
                    grid.BeginEdit(true);
                    ((ComboBox)grid.EditingControl).SelectedItem = "Yes";
                    grid.EndEdit();
                    grid.CurrentCell = grid.Rows[walls + 2].Cells[1];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "1.5";
                    grid.EndEdit();
                    Dialogs.Press(options, "OK");
                });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationOptionsCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                rows = calculate(uiapp, style =>
                {
                    RrxRoomQuantityData office = style.getRoomQuantityData((Autodesk.Revit.DB.Architecture.Room)uiapp.ActiveUIDocument.Document.GetElement(new ElementId(200)), false);
                    for (int i = 0; i < office.WallSurfaces.size(); i++)
                    {
                        RrxFaceDataArray faces = (office.WallSurfaces.getAt(i) as RrxSurfaceData).FaceArray;
                        for (int j = 0; j < faces.size(); j++)
                        {
                            RrxSurfaceSubareaDataArray subareas = (faces.getAt(j) as RrxFaceData).Subareas;
                            for (int k = 0; k < subareas.size(); k++)
                            {
                                RrxSurfaceSubareaData subarea = subareas.getAt(k) as RrxSurfaceSubareaData;
                                if (subarea.SignPositive != YesNo.kYes)
                                    vob.Add(subarea.Element.Category.Name + " " + (subarea.getCustomData(null, 0) as RrxDeuVOBData).CalculationVOB);
                            }
                        }
                    }
                });
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.Equal(new[] { "Doors kYes", "Windows kNo" }, vob.OrderBy(v => v));
            Assert.Contains("Office Walls 679 Plaster", rows);
            Assert.Contains("Office Walls: Window area 12 <No material>", rows);
        }
    }
}
