using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Xunit;

namespace Jalranix.Tests.p008
{
    // The quantity ids a calculation places (an anchor and a tag each), found, hidden and shown
    // by the module's commands in the active plan.
    public class BrxQuantityIdTests
    {
        // A wall (quantity id 1) and a floor (2) on the level of the active plan.
        const string Model = "<model title=\"p008 ids\"><material id=\"10\" name=\"Concrete\"/><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wallType id=\"30\" name=\"Generic\"><layer width=\"0.5\" function=\"Structure\" material=\"10\"/></wallType>"
            + "<floorType id=\"31\" name=\"Slab\"><layer width=\"1\" function=\"Structure\" material=\"10\"/></floorType>"
            + "<wall id=\"100\" type=\"30\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall>"
            + "<floor id=\"110\" type=\"31\" level=\"20\"><loop><line from=\"0,0,0\" to=\"30,0,0\"/><line from=\"30,0,0\" to=\"30,15,0\"/>"
            + "<line from=\"30,15,0\" to=\"0,15,0\"/><line from=\"0,15,0\" to=\"0,0,0\"/></loop></floor>"
            + "<view id=\"500\" name=\"Level 1\" level=\"20\" active=\"true\"/></model>";

        static Result run(UIApplication uiapp, IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        static void calculate(UIApplication uiapp)
        {
            string message = "";
            Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationTests.ComputeCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        // The anchor and the tag of the quantity id of an element (its data on the anchor names
        // the element second and the tag last).
        static int[] idsOf(Document document, int element)
        {
            foreach (Element anchor in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).ToElements().Where(e => e.Name == "BB_Anchor"))
            {
                string[] data = anchor.LookupParameter("BuildingbookQIDExtendedData").AsString().Split('|');
                if (data[1] == element.ToString())
                    return new[] { anchor.Id.IntegerValue, int.Parse(data[11]) };
            }
            return new int[0];
        }

        static bool hidden(Document document, int[] ids)
        {
            Assert.Equal(2, ids.Length);
            return ids.All(id => document.ActiveView.IsHidden(new ElementId(id)));
        }

        [Fact]
        public void SelectByQidSelectsItsElementAndTheTogglesShowAndHideTheIds()
        {
            Host.Open(Model, uiapp =>
            {
                calculate(uiapp);
                Document document = uiapp.ActiveUIDocument.Document;
                Dialogs.Answer(form => { Dialogs.Find<TextBox>(form, "textBoxQID").Text = "1"; Dialogs.Press(form, "OK"); });
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxBuildingBookSelectByQIDCmd()));
                Assert.Equal(new[] { 100 }, uiapp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue));
                // An id no element has is told, and the selection stays.
                string said = null;
                Dialogs.Answer(form => { Dialogs.Find<TextBox>(form, "textBoxQID").Text = "99"; form.BeginInvoke(new System.Action(() => Dialogs.Press(form, "OK"))); },
                    message => { said = string.Join(" ", Dialogs.All<Label>(message).Select(label => label.Text)); Dialogs.Press(message, "OK"); });
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxBuildingBookSelectByQIDCmd()));
                Assert.Equal("No element has the quantity ID 99.", said);
                Assert.Equal(new[] { 100 }, uiapp.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue));

                Assert.Equal(Result.Succeeded, run(uiapp, new BrxShowQIDsCmd()));
                Assert.False(hidden(document, idsOf(document, 100)) || hidden(document, idsOf(document, 110)));
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxHideQIDsCmd()));
                Assert.True(hidden(document, idsOf(document, 100)) && hidden(document, idsOf(document, 110)));
            }, new BrxBuildingBookApp());
        }

        // A calculation that exports windows and doors to the schedule places one material label
        // each (the window's names its host wall, neither a demolished phase); Show and Hide
        // Material IDs show and hide them.
        [Fact]
        public void MaterialIdsShowAndHideTheLabelsAnExportPlaces()
        {
            Host.Open(BrxBuildingBookCalculationTests.Model, uiapp =>
            {
                // Export to schedule on, windows and doors checked in its Categories.
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxBuildingBookCalculationTests.ComputeCmd
                {
                    Before = type =>
                    {
                        type.ExportToSchedule = true;
                        type[Jalranix.BrxData.EFilterCategory.kWindows] = true;
                        type[Jalranix.BrxData.EFilterCategory.kDoors] = true;
                    }
                }.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Document document = uiapp.ActiveUIDocument.Document;
                Element[] labels = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).ToElements()
                    .Where(e => (e as FamilyInstance).Symbol.Family.Name == "BB_MaterialLabel").ToArray();
                Assert.Equal(2, labels.Length);
                Assert.Contains(labels, label => label.LookupParameter("BB Element ID")?.AsInteger() == 401 && label.LookupParameter("BB Host element ID").AsString() == "100");
                // Neither is demolished in a phase.
                Assert.All(labels, label => Assert.Equal("None", label.LookupParameter("BB Phase demolished").AsString()));

                Assert.Equal(Result.Succeeded, run(uiapp, new BrxShowMaterialIDsCmd()));
                Assert.All(labels, label => Assert.False(document.ActiveView.IsHidden(label.Id)));
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxHideMaterialIDsCmd()));
                Assert.All(labels, label => Assert.True(document.ActiveView.IsHidden(label.Id)));
            }, new BrxBuildingBookApp());
        }

        // Sets the check of a category's column in Hide/Show by Category's grid, as a user edits it.
        static void check(Form form, string category, bool value)
        {
            DataGridView grid = Dialogs.Find<DataGridView>(form);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row => (string)row.Cells[0].Value == category)
                .Cells[grid.Columns.Cast<DataGridViewColumn>().First(column => column.HeaderText == "Show QID").Index];
            grid.BeginEdit(true);
            grid.EditingControl.Text = value.ToString();
            grid.EndEdit();
        }

        [Fact]
        public void HideShowByCategoryHidesAndShowsTheIdsOfACategory()
        {
            Host.Open(Model, uiapp =>
            {
                calculate(uiapp);
                Document document = uiapp.ActiveUIDocument.Document;
                int categories = 0;
                Dialogs.Answer(form =>
                {
                    categories = Dialogs.Find<DataGridView>(form).Rows.Count;
                    Dialogs.Press(form, "mBtnQidCheckAll");
                    check(form, "Basic walls", false);
                    Dialogs.Press(form, "OK");
                });
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxHideShowByCategoryCmd()));
                Assert.Equal(37, categories);
                Assert.True(hidden(document, idsOf(document, 100)));
                Assert.False(hidden(document, idsOf(document, 110)));
                Dialogs.Answer(form => { check(form, "Basic walls", true); Dialogs.Press(form, "OK"); });
                Assert.Equal(Result.Succeeded, run(uiapp, new BrxHideShowByCategoryCmd()));
                Assert.False(hidden(document, idsOf(document, 100)));
            }, new BrxBuildingBookApp());
        }

        // Flushing every cached id (the overload without lists) writes them back: their anchors
        // and tags stay in the model.
        [Fact]
        public void FlushingEveryIdKeepsItsAnchorAndTag()
        {
            Host.Open(Model, uiapp =>
            {
                calculate(uiapp);
                Document document = uiapp.ActiveUIDocument.Document;
                int[] ids = idsOf(document, 100).Concat(idsOf(document, 110)).ToArray();
                Assert.Equal(4, ids.Length);
                Jalranix.BrxDataManagers.BrxBbiQuantityIdManager manager = Jalranix.BrxDataManagers.BrxBbiQuantityIdManager.instance();
                using (new Jalranix.BrxUtils.BrxContext(document))
                using (Transaction transaction = new Transaction(document, "Flush"))
                {
                    transaction.Start();
                    Assert.Equal(Jalranix.BrxEnums.ResultStatus.kOk, manager.flushTagData());
                    transaction.Commit();
                }
                // The cache is emptied, as at the end of a command, for the next document.
                manager.resetIdsCache();
                Assert.All(ids, id => Assert.NotNull(document.GetElement(new ElementId(id))));
            }, new BrxBuildingBookApp());
        }

        // The wall deleted and the calculation run again, its quantity id goes with its anchor
        // and its tag; the floor's stays.
        [Fact]
        public void CalculatingAfterAnElementIsDeletedRemovesItsIdAnchorAndTag()
        {
            Host.Open(Model, uiapp =>
            {
                calculate(uiapp);
                Document document = uiapp.ActiveUIDocument.Document;
                int[] wall = idsOf(document, 100), floor = idsOf(document, 110);
                using (Transaction transaction = new Transaction(document, "Delete"))
                {
                    transaction.Start();
                    document.Delete(new ElementId(100));
                    transaction.Commit();
                }
                calculate(uiapp);
                Assert.All(wall, id => Assert.Null(document.GetElement(new ElementId(id))));
                Assert.Equal(floor, idsOf(document, 110));
                Assert.All(floor, id => Assert.NotNull(document.GetElement(new ElementId(id))));
            }, new BrxBuildingBookApp());
        }
    }
}
