/*
 * Exercises check box, button and multiple properties, and the row and value model behind them,
 * against a property set built without a form or with a throwaway one. createProperty returns the
 * existing property for a repeated name. Unknown names give kNotFound from setPropertyValue but
 * kNullReference from getPropertyValue. A button press is forwarded to the set's
 * DataPropertyEditor. A multiple property works through its current alternative. setPropertyValue
 * either appends or rewrites rows, and in list multi-edit it folds differing values into a marker.
 * DrxPropertyValue comparisons between unlike types return -10.
 */
using System.Windows.Forms;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;
using Xunit;

namespace Jalranix.Tests.p006
{
    /// <summary>
    /// Runs serially with the other classes in the same WinForms collection.
    /// </summary>
    [Collection("p006 WinForms")]
    public class DrxPropertyTests
    {
        // A dialog's property set: one group holding the given property with one row of value.
        private static DrxPropertyArray Group(DrxPropertyArrayArray all)
        {
            DrxPropertyArray group = null;
            // The assert makes a failure to create the group stop the test here.
            Assert.Equal(ResultStatus.kOk, all.createPropertyArray(ref group, "General", 0));
            return group;
        }

        [Fact]
        public void CheckBoxTakesOnlyBoolsAndReportsModification()
        {
            var all = new DrxPropertyArrayArray();
            DrxPropertyArray group = Group(all);
            DrxPropertyCheckBox box = DrxPropertyCheckBox.createProperty("chkHeated", group, 0, false);
            // A second create with the same name, even with another index and flag, returns the
            // first property.
            Assert.Same(box, DrxPropertyCheckBox.createProperty("chkHeated", group, 5, true));
            // The set finds the property by its own name plus its group's name.
            Assert.Same(box, all.getPropertyByName("chkHeated", "General"));
            using (var parameters = new DrxPropertyParameters())
            {
                parameters.setValue(false, true, false, false, null);
                Assert.Equal(ResultStatus.kOk, DrxPropertyBase.setPropertyValue("chkHeated", group, parameters));
                // The unknown name gives kNotFound, and the group is left as it was.
                Assert.Equal(ResultStatus.kNotFound, DrxPropertyBase.setPropertyValue("chkOther", group, parameters));
            }

            bool value = true;
            // value is overwritten with false even though the status is kNotModified.
            Assert.Equal(ResultStatus.kNotModified, DrxPropertyCheckBox.getPropertyValue(ref value, "chkHeated", group));
            Assert.False(value);
            // A check box accepts only a bool, not text that spells one.
            Assert.Equal(ResultStatus.kInvalidInput, box.validate("true"));
            Assert.Equal(ResultStatus.kOk, box.validate(true));
            Assert.Equal(ResultStatus.kOk, DrxPropertyCheckBox.getPropertyValue(ref value, "chkHeated", group));
            Assert.True(value);
            // An unknown name here gives kNullReference, unlike the kNotFound from
            // setPropertyValue.
            Assert.Equal(ResultStatus.kNullReference, DrxPropertyCheckBox.getPropertyValue(ref value, "chkOther", group));
        }

        /// <summary>
        /// Stub editor that only records the object passed with a property event; every other
        /// member returns kOk.
        /// </summary>
        private class Editor : DrxIDataPropertiesEditor
        {
            public object Source;
            public ResultStatus getCurrentData(ref DrxIDataProperties data) => ResultStatus.kOk;
            public ResultStatus startSubdialog(object value) => ResultStatus.kOk;
            public ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
            {
                Source = obj;
                return ResultStatus.kOk;
            }
            public ResultStatus getSubDataArray(DrxIDataProperties data, ref Jalranix.DrxUtils.DrxArray dataArr) => ResultStatus.kOk;
        }

        [Fact]
        public void ButtonPressGoesToEditorAndCaptionFollowsValue()
        {
            var all = new DrxPropertyArrayArray();
            DrxPropertyArray group = Group(all);
            DrxPropertyButton button = DrxPropertyButton.createProperty("btnMaterial", group, 0, "...");
            // A null caption makes createProperty return null instead of a property.
            Assert.Null(DrxPropertyButton.createProperty("btnNull", group, 1, null));
            button.Values.add(new DrxPropertyValue("Concrete"));

            // With no editor set on the property set, a button press has nowhere to go.
            Assert.Equal(ResultStatus.kNullReference, button.validate(null));
            var editor = new Editor();
            all.DataPropertyEditor = editor;
            Assert.Equal(ResultStatus.kOk, button.validate(null));
            // The editor receives the button itself as the event's object.
            Assert.Same(button, editor.Source);

            object value = null;
            // Adding a row value does not mark it modified; setting the kModified flag by hand is
            // enough for kOk.
            Assert.Equal(ResultStatus.kNotModified, DrxPropertyButton.getPropertyValue(ref value, "btnMaterial", group));
            button.Value[PropertyStatus.kModified] = true;
            Assert.Equal(ResultStatus.kOk, DrxPropertyButton.getPropertyValue(ref value, "btnMaterial", group));
            Assert.Equal("Concrete", value);

            using (var form = new Form())
            {
                var ctl = new Button { Name = "btnMaterial" };
                form.Controls.Add(ctl);
                // The button's caption is taken from its current value "Concrete".
                Assert.Equal(ResultStatus.kOk, all.connectToControl(form));
                Assert.Equal("Concrete", ctl.Text);
                // With a non-string current value the caption falls back to the "..." given at
                // creation.
                button.Value.ValueCurrent = 3;
                Assert.Equal(ResultStatus.kOk, button.connectToControl(form));
                Assert.Equal("...", ctl.Text);
            }
        }

        [Fact]
        public void MultiplePropertyWorksThroughItsCurrentAlternative()
        {
            var all = new DrxPropertyArrayArray();
            DrxPropertyArray group = Group(all);
            DrxPropertyMultiple multiple = DrxPropertyMultiple.createProperty("Height", group, 0);
            // With no alternatives yet there is no current property to validate against.
            Assert.Equal(ResultStatus.kNullReference, multiple.validate(true));
            // The multiple property's inner collection is parented to the whole set.
            Assert.Same(all, multiple.Properties.Parent);

            var check = new DrxPropertyCheckBox { Name = "HeightAuto", ControlName = "HeightAuto" };
            var button = new DrxPropertyButton { Name = "HeightPick", ControlName = "HeightPick" };
            multiple.addProperty(check);
            multiple.addProperty(button);
            check.Values.add(new DrxPropertyValue(false));
            button.Values.add(new DrxPropertyValue("pick"));
            // The first alternative added becomes current, and each alternative points back to the
            // multiple through GridPropertyColumn.
            Assert.Same(check, multiple.CurrentProperty);
            Assert.Same(multiple, check.GridPropertyColumn);

            // Input goes to the check box, so text is refused and a bool is stored; Value reads
            // the current alternative's row.
            Assert.Equal(ResultStatus.kInvalidInput, multiple.validate("x"));
            Assert.Equal(ResultStatus.kOk, multiple.validate(true));
            Assert.Equal(true, multiple.Value.ValueCurrent);
            // Switching by name makes Value read the button's row instead.
            multiple.setCurrentProperty("HeightPick");
            Assert.Same(button, multiple.CurrentProperty);
            Assert.Equal("pick", multiple.Value.ValueCurrent);
        }

        [Fact]
        public void SettingValuesAddsRowsOrMarksDifferingItems()
        {
            var all = new DrxPropertyArrayArray();
            DrxPropertyArray group = Group(all);
            // An empty caption is allowed, unlike null.
            DrxPropertyButton name = DrxPropertyButton.createProperty("Name", group, 0, "");
            using (var parameters = new DrxPropertyParameters())
            {
                // One row per item; the second row is not available, so it is read-only too.
                parameters.setStringValue("Office", true, false, false);
                DrxPropertyBase.setPropertyValue("Name", group, parameters);
                parameters.setStringValue("Kitchen", true, false, true);
                DrxPropertyBase.setPropertyValue("Name", group, parameters);
                Assert.Equal(2, name.Values.size());
                // Selects the second row across the set, so Value now refers to "Kitchen".
                all.setCurrentRowByIndex(1);
                Assert.Equal("Kitchen", name.Value.ValueCurrent);
                Assert.True(name.Value[PropertyStatus.kUiReadOnly]);
                // Rows added this way start unmodified.
                Assert.False(name.Value[PropertyStatus.kModified]);

                // An update rewrites the current row, leaving it unmodified.
                parameters.setStringValue("Hall", false, false, false);
                // The first flag false rewrites rather than appends; the current row is still
                // index 1, so row 0 keeps "Office".
                DrxPropertyBase.setPropertyValue("Name", group, parameters);
                Assert.Equal("Hall", name.Value.ValueInitial);
                Assert.Equal("Office", name.Values.getValueAt(0).ValueCurrent);

                // Editing several items in one list: differing values show the marker.
                var list = new DrxPropertyArrayArray { EditMode = EditMode.kListMultiEdit };
                DrxPropertyArray listGroup = Group(list);
                DrxPropertyButton listName = DrxPropertyButton.createProperty("Name", listGroup, 0, "");
                parameters.setStringValue("Office", true, false, false);
                DrxPropertyBase.setPropertyValue("Name", listGroup, parameters);
                // Setting the same value twice still shows "Office".
                DrxPropertyBase.setPropertyValue("Name", listGroup, parameters);
                Assert.Equal("Office", listName.Value.ValueCurrent);
                parameters.setStringValue("Kitchen", true, false, false);
                DrxPropertyBase.setPropertyValue("Name", listGroup, parameters);
                // A differing third value replaces the shown value with the multiple-values
                // marker.
                Assert.True(DrxPropertyValue.isValueMultiple(listName.Value.ValueCurrent));
            }
        }

        [Fact]
        public void PropertyValuesCompareOnlyLikeTypes()
        {
            var text = new DrxPropertyValue("Office");
            // Equal strings compare as 0, and "Office" sorts after "Kitchen".
            Assert.Equal(0, text.CompareTo(new DrxPropertyValue("Office")));
            Assert.True(text.CompareTo("Kitchen") > 0);
            // A string against an int, a double against an int, and an empty value against a
            // string all give -10; 1.5 and 2 are not compared numerically.
            Assert.Equal(-10, text.CompareTo(3));
            Assert.Equal(-10, new DrxPropertyValue(1.5).CompareTo(2));
            Assert.True(new DrxPropertyValue(1.5).CompareTo(2.5) < 0);
            Assert.Equal(-10, new DrxPropertyValue().CompareTo("Office"));

            // The "multiple values" marker is told by reference, not by text.
            Assert.True(DrxPropertyValue.isValueMultiple(DrxPropertyValue.getValueMultiple()));
            // A newly allocated string is a distinct object, so it fails the check whatever its
            // characters.
            Assert.False(DrxPropertyValue.isValueMultiple(new string("VARIABLE".ToCharArray())));

            text[PropertyStatus.kModified] = true;
            text[PropertyStatus.kSize] = true;
            var copy = new DrxPropertyValue();
            // Copying with 0 carries the current value and kModified across but not kSize.
            copy.copyFrom(text, 0);
            Assert.True(copy[PropertyStatus.kModified]);
            Assert.False(copy[PropertyStatus.kSize]);
            Assert.Equal("Office", copy.ValueCurrent);
        }
    }
}
