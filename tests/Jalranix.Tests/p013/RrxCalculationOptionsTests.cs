using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxDataManagers;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxCalculationOptionsTests
    {
        static Result runOptions(UIApplication app)
        {
            string message = "";
            return new RrxCalculationOptionsCmd().Execute(new ExternalCommandData(app), ref message, new ElementSet());
        }

        static DataGridViewRow row(Form form, string name)
        {
            return Dialogs.Find<DataGridView>(form).Rows.Cast<DataGridViewRow>().First(r => (r.Cells[0].Value as string) == name);
        }

        // Types text into a property's value cell, as a user does (the first row of that name);
        // false when the property refuses it (the cell then goes back to its value).
        static bool type(Form form, string name, string text)
        {
            DataGridView grid = Dialogs.Find<DataGridView>(form);
            grid.CurrentCell = row(form, name).Cells[1];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            if (grid.EndEdit())
                return true;
            grid.CancelEdit();
            return false;
        }

        // Answers Options with answer, which presses its Change...: the standard chosen there is
        // German (DIN/VOB), the materials kept. Buttons that open further dialogs are pressed from
        // the dialog's message loop, so that the answers reach the dialogs they open.
        internal static void answerChangingToGerman(Action<Form> answer)
        {
            Dialogs.Answer(
                options => options.BeginInvoke((MethodInvoker)(() => answer(options))),
                change =>
                {
                    Dialogs.Find<ComboBox>(change, "mComboBoxStandard").Text = "German (DIN/VOB)";
                    change.BeginInvoke((MethodInvoker)(() => Dialogs.Press(change, "OK")));
                },
                confirm => Dialogs.All<Button>(confirm).First(b => b.Text.StartsWith("Change the standard and keep")).PerformClick());
        }

        // Options, Change... to German (DIN/VOB), the floor openings' "Ignore small openings" on
        // and a minimum area of 25 typed (m2, the project's unit), OK: the next Options shows
        // 25.00; -5 is refused there with the range's message (0 to 1000000 m2) and 25.00 stays.
        [Fact]
        public void TypedMinimumAreaIsKept()
        {
            bool typed = false, refused = false;
            string shown = null, kept = null, message = null;
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                answerChangingToGerman(options =>
                    {
                        Dialogs.Press(options, "Change...");
                        DataGridView grid = Dialogs.Find<DataGridView>(options);
                        grid.CurrentCell = row(options, "Ignore small openings").Cells[1];
                        grid.BeginEdit(true);
                        ((ComboBox)grid.EditingControl).SelectedItem = "Yes";
                        grid.EndEdit();
                        typed = type(options, "Minimum area", "25");
                        Dialogs.Press(options, "OK");
                    });
                Assert.Equal(Result.Succeeded, runOptions(uiapp));

                Dialogs.Answer(
                    options => options.BeginInvoke((MethodInvoker)(() =>
                    {
                        shown = "" + row(options, "Minimum area").Cells[1].FormattedValue;
                        refused = !type(options, "Minimum area", "-5");
                        kept = "" + row(options, "Minimum area").Cells[1].FormattedValue;
                        Dialogs.Press(options, "Cancel");
                    })),
                    error =>
                    {
                        message = string.Join(" ", Dialogs.All<Control>(error).Select(c => c.Text));
                        error.DialogResult = DialogResult.OK;
                    });
                Assert.Equal(Result.Cancelled, runOptions(uiapp));
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
            Assert.True(typed);
            Assert.Equal("25.00", shown);
            Assert.True(refused);
            Assert.Contains("between 0.00 and 1000000.00", message);
            Assert.Equal("25.00", kept);
        }

        // Options, as a user works them: Change... to the German standard (keeping the materials),
        // the floor openings' "Ignore small openings" switched, OK. The options are stored in the
        // project; the next run, on options read again from there, shows the German standard with
        // the switched option, and Restore defaults brings the standards file's value back.
        [Fact]
        public void OptionChangedAndConfirmedIsReadBackFromTheProject()
        {
            string before = null, chosen = null, standard = null, readBack = null, restored = null;
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                answerChangingToGerman(options =>
                    {
                        before = Dialogs.Find<TextBox>(options, "textActiveStandard").Text;
                        Dialogs.Press(options, "Change...");
                        DataGridView grid = Dialogs.Find<DataGridView>(options);
                        grid.CurrentCell = row(options, "Ignore small openings").Cells[1];
                        grid.BeginEdit(true);
                        ComboBox combo = (ComboBox)grid.EditingControl;
                        combo.SelectedItem = combo.Items.Cast<object>().First(item => item.ToString() != combo.Text);
                        chosen = combo.Text;
                        grid.EndEdit();
                        Dialogs.Press(options, "OK");
                    });
                Assert.Equal(Result.Succeeded, runOptions(uiapp));
                Assert.Equal("International", before);
                Assert.Equal("Yes", chosen);
                Parameter stored = uiapp.ActiveUIDocument.Document.ProjectInformation.LookupParameter("RoomBookInternationalOptions");
                Assert.False(string.IsNullOrEmpty(stored?.AsString()));

                RrxRoomQuantityCalculationManager.instance().reset(true);
                Dialogs.Answer(options => options.BeginInvoke((MethodInvoker)(() =>
                {
                    standard = Dialogs.Find<TextBox>(options, "textActiveStandard").Text;
                    readBack = (string)row(options, "Ignore small openings").Cells[1].Value;
                    Dialogs.Press(options, "Restore defaults");
                    restored = (string)row(options, "Ignore small openings").Cells[1].Value;
                    Dialogs.Press(options, "Cancel");
                })));
                Assert.Equal(Result.Cancelled, runOptions(uiapp));
                Assert.Equal("German (DIN/VOB)", standard);
                Assert.Equal("Yes", readBack);
                Assert.Equal("No", restored);
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
    }
}
