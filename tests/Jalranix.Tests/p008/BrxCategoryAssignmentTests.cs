/*
 * Tests a hosted model with one wall and one niche, a generic model family instance hosted in that
 * wall. The category assignment command should list the niche's family, keep the category picked
 * in its grid, and make a later calculation count the niche by that category. Two dialog answers
 * are queued before the command runs twice: the first sets the niche's family to the wall category
 * and presses OK, and the second records the grid and cancels. The calculation then runs on the
 * same model and reads the wall and opening ids it collected.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxCategoryAssignmentTests
    {
        /// <summary>
        /// Internal so other test classes can reuse it; its last text is the closing model tag, so
        /// more elements can be appended by replacing that tag.
        /// </summary>
        internal const string Model = "<model title=\"p008\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\"/></wallType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
            + Niche + "</model>";

        // A niche (a generic model opening) in wall 100 on level 20.
        internal const string Niche = "<family id=\"320\" name=\"Niche Opening\" category=\"OST_GenericModel\"><symbol id=\"321\" name=\"Niche 60\"/></family>"
            + "<instance id=\"403\" symbol=\"321\" host=\"100\" level=\"20\" point=\"10,0,2\"/>";

        /// <summary>
        /// Builds the expected names from the same enum-to-text conversion the dialog uses, so the
        /// assertions do not hard-code labels.
        /// </summary>
        static string name(ECategoryAssignment category)
        {
            return new BrxCategoryAssignmentEnumHandleData().convertEnumItemToString((int)category);
        }

        // The dialog lists the model's generic model family with the default category, and the
        // categories it can be counted as in its drop-down; the one chosen with OK is stored in
        // the project and shown by the next run, and the calculation counts the family's niche
        // with the walls, no longer with the openings.
        [Fact]
        public void AssignmentListsTheFamilyAndKeepsTheChosenCategory()
        {
            Host.Open(Model, uiapp =>
            {
                string[] rows = null, categories = null, choices = null, shownAgain = null;
                // The first answer handles the first run's dialog and the second handles the next
                // run's, since the dialogs open in that order.
                Dialogs.Answer(form =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(form, "mGridBbi");
                    categories = Dialogs.Find<ComboBox>(form, "cmbCategory").Items.Cast<string>().ToArray();
                    // Each row reads as family name, then category, for example "Niche Opening|"
                    // followed by the default category's text.
                    rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + "|" + r.Cells[0].Value).ToArray();
                    // This stays null unless the category cell is a drop-down cell, and then the
                    // assertion on choices fails.
                    choices = (grid.Rows[0].Cells[0] as DataGridViewComboBoxCell)?.Items.Cast<string>().ToArray();
                    // The value is set straight on the cell before OK, so the stored category is
                    // the wall one.
                    grid.Rows[0].Cells[0].Value = name(ECategoryAssignment.kAsWall);
                    Dialogs.Press(form, "btnOK");
                }, form =>
                {
                    DataGridView grid = Dialogs.Find<DataGridView>(form, "mGridBbi");
                    shownAgain = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + "|" + r.Cells[0].Value).ToArray();
                    Dialogs.Press(form, "btnCancel");
                });
                // The assignment is stored in the command's transaction (a storage element added).
                System.Collections.Generic.List<Element> added = new System.Collections.Generic.List<Element>();
                // Collects every element added to any document from here on; only the storage
                // check below uses the list.
                uiapp.Application.DocumentChanged += (s, e) => added.AddRange(e.GetAddedElementIds().Select(e.GetDocument().GetElement));
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxCategoryAssignmentCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Contains(added, e => e is Autodesk.Revit.DB.ExtensibleStorage.DataStorage);
                // The second run reaches the second answer, which presses Cancel.
                Assert.Equal(Result.Cancelled, new BrxCategoryAssignmentCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // Compute, as Calculate's button runs it on this model's elements.
                int[] walls = null, openings = null;
                BrxBuildingBookCalculationTests.ComputeCmd compute = new BrxBuildingBookCalculationTests.ComputeCmd();
                // Then runs after the computation, while the manager's context still holds the
                // collected ids.
                compute.Then = data =>
                {
                    BrxBuildingBookCalculationContextData context = BrxBuildingBookManager.instance().CalculationContextData;
                    // The ids are sorted so the check does not depend on the order of collection;
                    // 403 appears because the niche now counts as a wall.
                    walls = context.WallIds.Cast<Element>().Select(e => e.Id.IntegerValue).OrderBy(id => id).ToArray();
                    openings = context.OpeningIds.Cast<Element>().Select(e => e.Id.IntegerValue).ToArray();
                };
                Assert.Equal(Result.Succeeded, compute.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(new[] { 100, 403 }, walls);
                Assert.Empty(openings);
                // The category box offers only the no-subarea entry.
                Assert.Equal(new[] { name(ECategoryAssignment.kIdNoSubarea) }, categories);
                Assert.Equal(new[] { "Niche Opening|" + name(ECategoryAssignment.kDefault) }, rows);
                // The drop-down has seven choices, default first.
                Assert.Equal(new[] { ECategoryAssignment.kDefault, ECategoryAssignment.kAsWall, ECategoryAssignment.kAsWindow, ECategoryAssignment.kAsDoor,
                    ECategoryAssignment.kAsFloor, ECategoryAssignment.kAsCurtainPanel, ECategoryAssignment.kAsCurtainMullion }.Select(name), choices);
                Assert.Equal(new[] { "Niche Opening|" + name(ECategoryAssignment.kAsWall) }, shownAgain);
            }, new BrxBuildingBookApp());
        }
    }
}
