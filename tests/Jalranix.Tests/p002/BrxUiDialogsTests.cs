/*
 * Drives a properties dialog and a material picker without a user, each through the same round
 * trip: put the data into the controls, change a control as a user would, then read the controls
 * back into the data. The two nested data classes feed the properties dialog: createProperties
 * declares a named property array, setDataToDialog pushes a field into it and getDataFromDialog
 * writes the edited value back into the field. In each test the controls are handed over with
 * setDialogControls before setDataToDialog runs. The material picker test opens a model written to
 * a temporary file and deletes the file whatever the outcome.
 */
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.CyvivikUi;
using Xunit;

namespace Jalranix.Tests.p002
{
    // The dialogs make forms: they run in the WinForms collection, one at a time.
    [Collection("p004 WinForms")]
    public class BrxUiDialogsTests
    {
        /// <summary>A persistent data with one text property; setParameters stores what the dialog gave back.</summary>
        private sealed class Style : BrxIPersistency, BrxIDataProperties
        {
            /// <summary>
            /// Name is the value shown in the dialog; getDataFromDialog overwrites it with the
            /// edited text.
            /// </summary>
            public string Name = "Basic";
            /// <summary>
            /// Stored is filled only by setParameters, so it shows that the dialog persisted the
            /// edit rather than only reading it back.
            /// </summary>
            public string Stored;
            public int CompareTo(object obj, int context) => CompareTo(obj);
            /// <summary>
            /// Equal only to this same instance; every other object compares as smaller (-1).
            /// </summary>
            public int CompareTo(object obj) => obj == this ? 0 : -1;
            public object getDataId(int context) => 1;
            public object createNew(NewDataType newDataType) => null;
            public void copyFrom(object obj, int context) { }
            public ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus highlight(object obj) => ResultStatus.kOk;
            public ResultStatus getParameters(BrxPersistencyContext context) => ResultStatus.kOk;
            /// <summary>
            /// Copies Name after the dialog has written it back, so Stored holds the edited text.
            /// </summary>
            public ResultStatus setParameters(BrxPersistencyContext context) { Stored = Name; return ResultStatus.kOk; }

            /// <summary>
            /// Declares one array "Style" holding one string property "Name"; the test expects a
            /// row for the array and a row for the property, two rows in all.
            /// </summary>
            public ResultStatus createProperties(BrxPropertiesContext context)
            {
                BrxPropertyArray list = null;
                // The array name "Style" has to match the name that setDataToDialog and
                // getDataFromDialog look up, or those lookups get a different array.
                context.Properties.createPropertyArray(ref list, "Style", 0);
                BrxPropertyString.createProperty("Name", list, 0, false);
                return ResultStatus.kOk;
            }

            public ResultStatus setDataToDialog(BrxPropertiesContext context)
            {
                // Starts the transfer with this data and the context's Add flag before any value
                // is set.
                context.Properties.beginSetingData(this, context.Add);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Style");
                using (var parameters = new BrxPropertyParameters())
                {
                    parameters.setStringValue(Name, context.Add, false, false);
                    // Writes the prepared string into the "Name" property of the "Style" array and
                    // returns the status of that write.
                    return BrxPropertyBase.setPropertyValue("Name", list, parameters);
                }
            }

            public ResultStatus getDataFromDialog(BrxPropertiesContext context)
            {
                context.Properties.beginGettingData(this);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Style");
                // Name is passed by ref, so the edited text lands in the field itself and the
                // call's status is returned.
                return BrxPropertyString.getPropertyValue(ref Name, "Name", list);
            }
        }

        // The properties part of a dialog fills its list from the data's properties, and an edited
        // value goes back into the data, which then stores it.
        [Fact]
        public void PropertiesDialogFillsItsListAndGivesTheEditBack()
        {
            // The style starts as "Basic", the value the test expects in the property row.
            var style = new Style();
            // The style is handed only to the dialog, so the properties part reaches it through
            // the dialog it is built with.
            using (var dialog = new BrxUiDialog("p002test", null, null) { Data = style })
            using (var list = new BrxUiPropertyListView())
            using (var family = new CyvivikUiComboBoxExtended())
            using (var type = new CyvivikUiComboBoxExtended())
            using (var properties = new BrxUiDialogPropertiesData(dialog, null) { TypeName = "Style", FamilyName = "Styles" })
            {
                // Ten controls go in; only the family and type combos and the list view are
                // checked, and the buttons just fill their places.
                properties.setDialogControls(new Button(), new Button(), new Button(), family, type,
                    new Button(), new Button(), new Button(), new Button(), list);
                dialog.Controls.Add(list);
                properties.setDataToDialog();

                // Row 0 holds the array name, row 1 the property, with its name in cell 0 and its
                // value in cell 1.
                Assert.Equal(2, list.RowCount);
                Assert.Equal("Style", list.Rows[0].Cells[0].Value);
                Assert.Equal("Name", list.Rows[1].Cells[0].Value);
                Assert.Equal("Basic", list.Rows[1].Cells[1].Value);
                // The type box shows the TypeName given when the properties part was built.
                Assert.Equal("Style", type.Text);

                // The cell is edited directly, as a user would; getDataFromDialog then has to
                // update both Name and Stored.
                list.Rows[1].Cells[1].Value = "Brick";
                properties.getDataFromDialog();
                Assert.Equal("Brick", style.Name);
                Assert.Equal("Brick", style.Stored);
            }
        }

        /// <summary>A dictionary item with one text property.</summary>
        private sealed class Finish : BrxDictionaryItemData, BrxIDataProperties
        {
            /// <summary>
            /// Starts empty, so the prototype passed to the dictionary has no colour.
            /// </summary>
            public string Colour = "";
            public override object createNew(NewDataType newDataType) => new Finish();
            /// <summary>
            /// Expects obj to be a Finish: the cast throws for any other type.
            /// </summary>
            public override void copyFrom(object obj, int context) { base.copyFrom(obj, context); Colour = ((Finish)obj).Colour; }
            public ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus highlight(object obj) => ResultStatus.kOk;

            public ResultStatus createProperties(BrxPropertiesContext context)
            {
                BrxPropertyArray list = null;
                // The array is looked up first and built only when missing, so a repeated call
                // still leaves one "Finish" array with one "Colour" property.
                context.Properties.getPropertyArray(ref list, "Finish");
                if (list == null)
                {
                    context.Properties.createPropertyArray(ref list, "Finish", 0);
                    BrxPropertyString.createProperty("Colour", list, 0, false);
                }
                return ResultStatus.kOk;
            }

            public ResultStatus setDataToDialog(BrxPropertiesContext context)
            {
                context.Properties.beginSetingData(this, context.Add);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Finish");
                using (var parameters = new BrxPropertyParameters())
                {
                    parameters.setStringValue(Colour, context.Add, false, false);
                    return BrxPropertyBase.setPropertyValue("Colour", list, parameters);
                }
            }

            public ResultStatus getDataFromDialog(BrxPropertiesContext context)
            {
                context.Properties.beginGettingData(this);
                BrxPropertyArray list = null;
                context.Properties.getPropertyArray(ref list, "Finish");
                return BrxPropertyString.getPropertyValue(ref Colour, "Colour", list);
            }
        }

        // With a dictionary, the type box lists its types; choosing another type keeps the edit in
        // the type left and shows the values of the type chosen.
        [Fact]
        public void PropertiesDialogKeepsTheEditWhenTheTypeChanges()
        {
            // The dictionary gets a Finish prototype and two items: Oak is brown, Pine is yellow.
            var dictionary = new BrxDictionaryData("p002", new Finish());
            dictionary.addItem("Oak", new Finish { Colour = "brown" });
            dictionary.addItem("Pine", new Finish { Colour = "yellow" });
            using (var dialog = new BrxUiDialog("p002test", null, null) { Data = dictionary })
            using (var list = new BrxUiPropertyListView())
            using (var family = new CyvivikUiComboBoxExtended())
            using (var type = new CyvivikUiComboBoxExtended())
            using (var properties = new BrxUiDialogPropertiesData(dialog, null) { FamilyName = "Finishes" })
            {
                properties.setDialogControls(new Button(), new Button(), new Button(), family, type,
                    new Button(), new Button(), new Button(), new Button(), list);
                properties.setDataToDialog();
                // Types are listed in the order they were added, and the first one, Oak, becomes
                // current.
                Assert.Equal(new object[] { "Oak", "Pine" }, new System.Collections.ArrayList(type.Items).ToArray());
                Assert.Equal("Oak", properties.CurrentTypeName);
                Assert.Equal("brown", list.Rows[1].Cells[1].Value);

                // The cell is edited and the type changed with no getDataFromDialog call, so the
                // type change itself has to read the grid back into Oak.
                list.Rows[1].Cells[1].Value = "red";
                type.SelectedIndex = 1;

                Assert.Equal("Pine", properties.CurrentTypeName);
                Assert.Equal("yellow", list.Rows[1].Cells[1].Value);
                // The edit is read back from the stored Oak item, not from the grid, which by now
                // shows Pine.
                Assert.Equal("red", ((Finish)dictionary.getDictionaryItems().get("Oak", -2)).Colour);
            }
        }

        // The material picker lists the document's materials not yet picked on the left and the
        // picked ones on the right; one added and OK pressed, the caller's array holds both.
        [Fact]
        public void ElementSelectionMovesMaterialsIntoThePickedArray()
        {
            // A fresh GUID in "N" form (32 hex digits, no hyphens) keeps each run's model file
            // apart.
            string path = Path.Combine(Path.GetTempPath(), "p002_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Three materials with ids 30 to 32: Brick, Concrete and Glass.
            File.WriteAllText(path, "<model title=\"p002\"><material id=\"30\" name=\"Brick\"/><material id=\"31\" name=\"Concrete\"/>"
                + "<material id=\"32\" name=\"Glass\"/></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new BrxContext(document))
                using (var dialog = new CyvivikUiDialogElementSelection())
                {
                    // Brick (id 30) is picked before the dialog opens; the dialog works on this
                    // same array, which the test reads at the end.
                    var picked = new ElementArray();
                    picked.Append(document.GetElement(new ElementId(30)));
                    dialog.Data = picked;
                    dialog.setDataToDialog();
                    dialog.Show();

                    // Controls.Find with true also searches nested controls; indexing [0] throws
                    // when no control has that name.
                    var from = (ListBox)dialog.Controls.Find("mListBoxFrom", true)[0];
                    var to = (ListBox)dialog.Controls.Find("mListBoxTo", true)[0];
                    // The left list keeps the document's order without the picked Brick; the right
                    // list holds Brick.
                    Assert.Equal(new object[] { "Concrete", "Glass" }, new System.Collections.ArrayList(from.Items).ToArray());
                    Assert.Equal(new object[] { "Brick" }, new System.Collections.ArrayList(to.Items).ToArray());

                    // Glass is selected and Add clicked, so it moves to the right and only
                    // Concrete stays on the left.
                    from.SelectedItem = "Glass";
                    ((Button)dialog.Controls.Find("mButtonAdd", true)[0]).PerformClick();
                    Assert.Equal(new object[] { "Concrete" }, new System.Collections.ArrayList(from.Items).ToArray());
                    ((Button)dialog.Controls.Find("OK", true)[0]).PerformClick();
                    // After OK, getDataFromDialog writes the right list into the array: Brick
                    // first, then the newly added Glass.
                    dialog.getDataFromDialog();

                    Assert.Equal(2, picked.Size);
                    Assert.Equal("Brick", picked.get_Item(0).Name);
                    Assert.Equal("Glass", picked.get_Item(1).Name);
                }
            }
            finally
            {
                // Runs even when an assertion fails; File.Delete does not throw when the file is
                // already gone.
                File.Delete(path);
            }
        }
    }
}
