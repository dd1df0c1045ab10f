/*
 * Drives the room book material style commands through scripted dialogs against a small model and
 * checks what ends up in the document. Model and room build the model text: two adjoining square
 * rooms on one level, plus a RoomMaterialType family whose symbol carries a signature parameter
 * and, for each of four surface kinds, a source flag and ten material id slots. Each test first
 * queues dialog answers with Dialogs.Answer, in the order the command opens its forms. It then
 * opens the model with Host.Open, runs the command, and asserts on values captured by the handlers
 * and on the document afterwards.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxMaterialStyleTests
    {
        // Two rooms and the room material type family with one style, every material by element.
        static string Model()
        {
            // The signature parameter comes first; the loop then appends the per-kind parameters
            // after it.
            string parameters = "<param name=\"Room Material Type DACH Signature\" value=\"Room Material Type\"/>";
            foreach (string kind in new[] { "Wall", "Floor", "Ceiling", "Circumference" })
            {
                // Each kind gets one source flag and ten material slots, so the four kinds add 4 ×
                // 11 = 44 parameters after the signature.
                parameters += "<param name=\"" + kind + " source\" type=\"int\" value=\"1\"/>";
                for (int i = 1; i <= 10; i++)
                    parameters += "<param name=\"" + kind + " material " + i + "\" type=\"id\" value=\"-1\"/>";
            }
            return "<model title=\"p013\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
                + room(200, "Office", 0) + room(201, "Store", 15)
                + "<family id=\"600\" name=\"RoomMaterialType\"><symbol id=\"601\" name=\"Standard\">" + parameters + "</symbol></family></model>";
        }

        static string room(int id, string name, int x)
        {
            // Corners of a 15 by 15 square starting at x: the Office (x 0) spans 0 to 15 and the
            // Store (x 15) spans 15 to 30, so the two rooms share the edge at x 15.
            string[] p = { x + ",0,0", (x + 15) + ",0,0", (x + 15) + ",15,0", x + ",15,0" };
            string loop = "";
            // (i + 1) % 4 closes the loop: the fourth segment runs from the last corner back to
            // the first.
            for (int i = 0; i < 4; i++)
                loop += "<segment><line from=\"" + p[i] + "\" to=\"" + p[(i + 1) % 4] + "\"/></segment>";
            // The room number repeats the id, and both rooms sit on level 20, which Model
            // declares.
            return "<room id=\"" + id + "\" name=\"" + name + "\" number=\"" + id + "\" level=\"20\" height=\"10\"><loop>" + loop + "</loop></room>";
        }

        static string[] types(Form form)
        {
            // The items are turned into text so the listed type names can be compared with string
            // arrays.
            return Dialogs.Find<ComboBox>(form, "mComboBoxType").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        // Edit Material Styles lists the family's types; a duplicate under a name in use is
        // refused, one under a new name, a rename and a delete are kept in the project.
        [Fact]
        public void EditMaterialStylesDuplicatesRenamesAndDeletesTheFamilyTypes()
        {
            string[] listed = null;
            bool refused = false;
            // Answers a name dialog by typing the name and confirming with OK.
            Action<Form, string> name = (form, text) => { Dialogs.Find<TextBox>(form, "mTextBoxName").Text = text; Dialogs.Press(form, "OK"); };
            // The buttons open their dialogs after the answer returns, so that those are answered.
            Dialogs.Answer(form => form.BeginInvoke(new Action(() =>
            {
                listed = types(form);
                // The first duplicate is answered with Tiled and kept; the second asks for Tiled
                // again, which is by then in use.
                Dialogs.Press(form, "mButtonDuplicate");
                Dialogs.Press(form, "mButtonDuplicate");
                // The rename is answered with Oak; only Oak remains at the end, so the rename
                // turned the Tiled copy into Oak.
                Dialogs.Press(form, "mButtonRename");
                Dialogs.Find<ComboBox>(form, "mComboBoxType").SelectedItem = "Standard";
                // Standard is selected explicitly before the delete, so the original type is
                // removed rather than the renamed copy.
                Dialogs.Press(form, "mButtonDelete");
                Dialogs.Press(form, "OK");
            })),
            form => name(form, "Tiled"),
            form => name(form, "Tiled"),
            form =>
            {
                // The name in use is refused with a message.
                refused = true;
                // Setting DialogResult closes the modal message form so the command can carry on.
                form.DialogResult = DialogResult.OK;
            },
            form => name(form, "Oak"));
            Host.Open(Model(), uiapp =>
            {
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxMaterialStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // The list was read before any button was pressed, so it holds only the family's
                // one original type.
                Assert.Equal(new[] { "Standard" }, listed);
                Assert.True(refused);
                // Every family symbol in the project is listed, and only Oak is left, so both the
                // rename and the delete reached the document.
                Assert.Equal(new[] { "Oak" }, new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(FamilySymbol)).Select(e => e.Name).ToArray());
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }

        // Apply Material Style lists the rooms with their names and styles, and sets the style
        // chosen on the rooms chosen.
        [Fact]
        public void ApplyMaterialStyleSetsTheChosenStyleOnTheChosenRooms()
        {
            string[] rooms = null, styles = null;
            Dialogs.Answer(form =>
            {
                DataGridView grid = Dialogs.Find<DataGridView>(form);
                // Columns are looked up by header name, so the test does not depend on column
                // order.
                int name = grid.Columns["Name"].Index, style = grid.Columns["Material style"].Index;
                rooms = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[name].Value + ": " + r.Cells[style].Value).ToArray();
                ComboBox choice = Dialogs.Find<ComboBox>(form, "mMaterialStylesComboBox");
                styles = choice.Items.Cast<object>().Select(o => o.ToString()).ToArray();
                // Styles are shown as family name : type name.
                choice.SelectedItem = "RoomMaterialType : Standard";
                grid.ClearSelection();
                // Single throws if no row, or more than one row, is named Office.
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[name].Value == "Office").Selected = true;
                Dialogs.Press(form, "mApplyButton");
                Dialogs.Press(form, "OK");
            });
            Host.Open(Model(), uiapp =>
            {
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxApplyMaterialStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Document document = uiapp.ActiveUIDocument.Document;
                Assert.Equal(new[] { "Office: Default", "Store: Default" }, rooms);
                // Sorted, so the order of the combo's items does not matter.
                Assert.Equal(new[] { "Default", "RoomMaterialType : Standard" }, styles.OrderBy(n => n));
                Assert.Equal("RoomMaterialType : Standard", document.GetElement(new ElementId(200)).LookupParameter("Room material type").AsString());
                // ?. turns a missing parameter into null, so the Store passes whether its
                // parameter is absent or empty.
                Assert.True(string.IsNullOrEmpty(document.GetElement(new ElementId(201)).LookupParameter("Room material type")?.AsString()));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
    
        // A style whose walls are custom (Tiles, Gypsum) applied to the Office, then Calculate with
        // the export to schedules: the Office's wall faces take the style's materials, its floor and
        // ceiling their hosts' (by element: the top layer's Tiles, the underside's Gypsum), the Store
        // (default style) its walls' plaster; the finish symbols carry the first material.
        [Fact]
        public void CalculateTakesTheRoomsMaterialStyle()
        {
            string parameters = "<param name=\"Room Material Type DACH Signature\" value=\"Room Material Type\"/>";
            foreach (string kind in new[] { "Wall", "Floor", "Ceiling", "Circumference" })
            {
                // Wall gets source 0 and the other kinds get 1; Wall slots 1 and 2 hold ids 11 +
                // i, that is 12 and 13, and every other slot holds -1.
                parameters += "<param name=\"" + kind + " source\" type=\"int\" value=\"" + (kind == "Wall" ? 0 : 1) + "\"/>";
                for (int i = 1; i <= 10; i++)
                    parameters += "<param name=\"" + kind + " material " + i + "\" type=\"id\" value=\"" + (kind == "Wall" && i < 3 ? 11 + i : -1) + "\"/>";
            }
            // The shared calculation model gains the Tiled family, inserted just before the
            // closing model tag.
            string model = RrxCalculationTests.Model.Replace("</model>", "<family id=\"600\" name=\"RoomMaterialType\"><symbol id=\"601\" name=\"Tiled\">" + parameters + "</symbol></family></model>");
            string[] faces = null;
            Dialogs.Answer(form =>
            {
                DataGridView grid = Dialogs.Find<DataGridView>(form);
                // Tiled is applied to the Office only, so the Store keeps the Default style.
                Dialogs.Find<ComboBox>(form, "mMaterialStylesComboBox").SelectedItem = "RoomMaterialType : Tiled";
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[grid.Columns["Name"].Index].Value == "Office").Selected = true;
                Dialogs.Press(form, "mApplyButton");
                Dialogs.Press(form, "OK");
            }, form => form.BeginInvoke(new Action(() =>
            {
                // Run through BeginInvoke so the calculation dialog is already shown when it is
                // driven.
                RrxCalculationTests.tickRanges(form, "CSV");
                RrxCalculationTests.tickExports(form, "Wall surfaces", "Floor surfaces", "Ceiling surfaces");
                Dialogs.Press(form, "mButtonCompute");
                // Read from the manager's instance right after Compute, while the dialog is still
                // open.
                RrxArray rooms = RrxRoomQuantityCalculationManager.instance().EditedRoomQuantityCalculationStyle.RoomQuantityDataArray;
                // Flattens each room's wall, floor and slab surfaces into their faces, and gives
                // each face as room name, host element id and the material names getMaterialNames
                // returns.
                faces = Enumerable.Range(0, rooms.size()).Select(i => rooms.getAt(i) as RrxRoomQuantityData).SelectMany(room =>
                    new[] { room.WallSurfaces, room.FloorSurfaces, room.SlabSurfaces }.SelectMany(surfaces => Enumerable.Range(0, surfaces.size()).Select(i => surfaces.getAt(i) as RrxSurfaceData))
                        .SelectMany(surface => Enumerable.Range(0, surface.FaceArray.size()).Select(i => surface.FaceArray.getAt(i) as RrxFaceData))
                        .Select(face => { string names = null; face.getMaterialNames(ref names); return room.Room.Name + " " + face.Element.Id.IntegerValue + ": " + names; })).ToArray();
                // The handler queued next answers the following form by clicking the button whose
                // text starts with Generate.
                Dialogs.Press(form, "OK");
            })), form => Dialogs.All<Button>(form).First(b => b.Text.StartsWith("Generate")).PerformClick());
            Host.Open(model, uiapp =>
            {
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxApplyMaterialStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // Office walls list both custom materials, while Store walls 100, 101, 102 and 104
                // take Plaster; floor faces 110 and 111 give Tiles and ceiling faces 120 and 121
                // give Gypsum.
                Assert.Equal(new[] { "Office 100: Gypsum; Tiles", "Office 102: Gypsum; Tiles", "Office 103: Gypsum; Tiles", "Office 104: Gypsum; Tiles", "Office 110: Tiles", "Office 120: Gypsum",
                    "Store 100: Plaster", "Store 101: Plaster", "Store 102: Plaster", "Store 104: Plaster", "Store 111: Tiles", "Store 121: Gypsum" }, faces.OrderBy(f => f));
                // Only family instances that have an RB Room Name are counted; the ids 12 and 13
                // shown are the ones placed in Wall slots 1 and 2.
                Assert.Equal(new[] { "Office 100: Tiles 12", "Office 102: Tiles 12", "Office 103: Tiles 12", "Office 104: Tiles 12", "Office 110: Tiles 12", "Office 120: Gypsum 13",
                    "Store 100: Plaster 11", "Store 101: Plaster 11", "Store 102: Plaster 11", "Store 104: Plaster 11", "Store 111: Tiles 12", "Store 121: Gypsum 13" },
                    new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(FamilyInstance)).Where(e => e.LookupParameter("RB Room Name") != null)
                        .Select(e => e.LookupParameter("RB Room Name").AsString() + " " + e.LookupParameter("RB Host Element ID").AsInteger() + ": " + e.LookupParameter("RB Material Finishing")?.AsString() + " " + e.LookupParameter("RB Material ID")?.AsElementId().IntegerValue).OrderBy(f => f));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
}
}
