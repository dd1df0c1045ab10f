/*
 * Checks that text entered into bound WinForms controls is filtered, parsed and unit-converted
 * before it becomes a property's current value, and that a refused entry puts the stored value
 * back into the control. Each test builds one "General" group through Group and seeds one row per
 * property through Add. Controls are then bound by matching names with connectToControl. validate
 * is then called, and getPropertyValue reads the result back: kNotModified means the stored value
 * did not change and kOk means it did. The global unit converter is replaced by Metres and
 * restored in finally.
 */
using System.Globalization;
using System.Windows.Forms;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p006
{
    /// <summary>
    /// Test classes sharing this xUnit collection name run one after another, never in parallel
    /// with each other.
    /// </summary>
    [Collection("p006 WinForms")]
    public class DrxPropertyEntryTests
    {
        /// <summary>
        /// The whole set is returned through out because connectToControl works on the set, while
        /// properties are created in the returned group.
        /// </summary>
        private static DrxPropertyArray Group(out DrxPropertyArrayArray all)
        {
            all = new DrxPropertyArrayArray();
            DrxPropertyArray group = null;
            all.createPropertyArray(ref group, "General", 0);
            return group;
        }

        /// <summary>
        /// Seeds the property's first row; the assert makes a name that is not in the group fail
        /// here rather than later.
        /// </summary>
        private static void Add(DrxPropertyArray group, string name, object value)
        {
            using (var parameters = new DrxPropertyParameters())
            {
                parameters.setValue(value, true, false, false, null);
                Assert.Equal(ResultStatus.kOk, DrxPropertyBase.setPropertyValue(name, group, parameters));
            }
        }

        /// <summary>
        /// Formats every value with two decimals and a " m" suffix in the invariant culture, so 2.5
        /// shows as "2.50 m" on any machine; the unit type is ignored.
        /// </summary>
        private class Metres : DrxUnitBase
        {
            public override ResultStatus toString(Units unitType, double value, ref string str)
            {
                str = value.ToString("0.00", CultureInfo.InvariantCulture) + " m";
                return ResultStatus.kOk;
            }

            public override ResultStatus fromString(Units unitType, string str, ref double newVal)
            {
                // "2.5 m" becomes "2.5" and parses to 2.5, "3.25" parses unchanged, and "high"
                // fails, giving kNotNumeric.
                return double.TryParse(str.Replace(" m", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out newVal)
                    ? ResultStatus.kOk : ResultStatus.kNotNumeric;
            }
        }

        [Fact]
        public void EntriesAreCheckedAndConvertedBeforeTheyAreStored()
        {
            DrxPropertyArray group = Group(out DrxPropertyArrayArray all);
            DrxPropertyString name = DrxPropertyString.createProperty("txtName", group, 0, false);
            DrxPropertyInteger count = DrxPropertyInteger.createProperty("txtCount", group, 1, false);
            DrxPropertyFloat height = DrxPropertyFloat.createProperty("txtHeight", group, 2, Units.kLength, false);
            Add(group, "txtName", "Office");
            Add(group, "txtCount", 3);
            Add(group, "txtHeight", 2.5);
            // An alphanumeric filter on the name property means a space makes the text invalid.
            name.ValidationArray.add(new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAlphaNumeric, null), name);

            DrxUnitBase before = DrxUtilDb.unitConverter;
            DrxUtilDb.unitConverter = new Metres();
            try
            {
                using (var form = new Form())
                {
                    var txtName = new TextBox { Name = "txtName" };
                    var txtCount = new TextBox { Name = "txtCount" };
                    var txtHeight = new TextBox { Name = "txtHeight" };
                    form.Controls.AddRange(new Control[] { txtName, txtCount, txtHeight });
                    // Binding fills each control from its row: 3 becomes "3", and 2.5 goes through
                    // Metres to "2.50 m".
                    Assert.Equal(ResultStatus.kOk, all.connectToControl(form));
                    Assert.Equal("Office", txtName.Text);
                    Assert.Equal("3", txtCount.Text);
                    Assert.Equal("2.50 m", txtHeight.Text);

                    // A refused text puts the stored value back into the control.
                    txtName.Text = "Office 2";
                    // The space fails the filter, so the control is reset to "Office".
                    Assert.Equal(ResultStatus.kInvalidInput, name.validate(txtName.Text));
                    Assert.Equal("Office", txtName.Text);
                    string text = null;
                    // The refused text left the stored value untouched.
                    Assert.Equal(ResultStatus.kNotModified, DrxPropertyString.getPropertyValue(ref text, "txtName", group));
                    // setValueCurrent changes the value without going through the control or its
                    // filter.
                    Assert.Equal(ResultStatus.kOk, name.setValueCurrent("Office2"));
                    Assert.Equal(ResultStatus.kOk, DrxPropertyString.getPropertyValue(ref text, "txtName", group));
                    Assert.Equal("Office2", text);

                    int n = 0;
                    // "3" equals the stored value, so nothing counts as modified.
                    Assert.Equal(ResultStatus.kOk, count.validate("3"));
                    Assert.Equal(ResultStatus.kNotModified, DrxPropertyInteger.getPropertyValue(ref n, "txtCount", group));
                    Assert.Equal(ResultStatus.kNotInteger, count.validate("three"));
                    Assert.Equal("3", txtCount.Text);
                    // The leading space is accepted and 12 is stored.
                    Assert.Equal(ResultStatus.kOk, count.validate(" 12"));
                    Assert.Equal(ResultStatus.kOk, DrxPropertyInteger.getPropertyValue(ref n, "txtCount", group));
                    Assert.Equal(12, n);

                    double h = 0;
                    // "2.5 m" converts back to 2.5, equal to the stored value, so the status stays
                    // kNotModified.
                    Assert.Equal(ResultStatus.kOk, height.validate("2.5 m"));
                    Assert.Equal(ResultStatus.kNotModified, DrxPropertyFloat.getPropertyValue(ref h, "txtHeight", group));
                    // A number without the suffix is accepted too.
                    Assert.Equal(ResultStatus.kOk, height.validate("3.25"));
                    Assert.Equal(ResultStatus.kOk, DrxPropertyFloat.getPropertyValue(ref h, "txtHeight", group));
                    Assert.Equal(3.25, h);
                    Assert.Equal(ResultStatus.kNotNumeric, height.validate("high"));
                    // After "high" is refused, the restored text is 3.25 formatted by Metres.
                    Assert.Equal("3.25 m", txtHeight.Text);
                }
            }
            finally
            {
                // Restored even on failure so other tests keep the original converter.
                DrxUtilDb.unitConverter = before;
            }
        }

        [Fact]
        public void ListChoiceMustBeOneOfTheEntries()
        {
            DrxPropertyArray group = Group(out DrxPropertyArrayArray all);
            var entries = new DrxArray(false, true, -1);
            entries.add("Living");
            entries.add("Traffic");
            // The list property gets its allowed entries at creation.
            DrxPropertyStringList usage = DrxPropertyStringList.createProperty("cmbUsage", group, 0, entries, false);
            Add(group, "cmbUsage", "Living");
            using (var form = new Form())
            {
                var combo = new ComboBox { Name = "cmbUsage" };
                form.Controls.Add(combo);
                Assert.Equal(ResultStatus.kOk, all.connectToControl(form));
                // Binding loads both entries into the combo box and sets DropDownList, so no free
                // text can be typed.
                Assert.Equal(2, combo.Items.Count);
                Assert.Equal(ComboBoxStyle.DropDownList, combo.DropDownStyle);
            }
            string value = null;
            // validate works on the property itself, so it still works after the form is disposed.
            Assert.Equal(ResultStatus.kOk, usage.validate("Traffic"));
            Assert.Equal(ResultStatus.kOk, DrxPropertyStringList.getPropertyValue(ref value, "cmbUsage", group));
            Assert.Equal("Traffic", value);
            // "Garage" is not one of the entries, so it is refused.
            Assert.Equal(ResultStatus.kInvalidData, usage.validate("Garage"));
        }
    }
}
