using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxBuildingBookOptionsTests
    {
        const string Model = "<model title=\"p008 options\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/></model>";

        // Runs Options, choosing the standard named (Change..., then confirming the change) before OK.
        internal static Result options(UIApplication uiapp, string standard)
        {
            Dialogs.Answer(settings => change(settings), change =>
            {
                Dialogs.Find<ComboBox>(change, "mComboBoxStandard").Text = standard;
                later(change, "OK");
            }, confirm);
            return options(uiapp);
        }

        // A button that opens another dialog is pressed once the answer has returned, so that the
        // next answer gets that dialog.
        static void later(Form form, params string[] buttons)
        {
            form.BeginInvoke((System.Action)(() =>
            {
                foreach (string button in buttons)
                    Dialogs.Press(form, button);
            }));
        }

        static void change(Form settings)
        {
            later(settings, "Change...", "OK");
        }

        // The change of the project's standard confirmed.
        static void confirm(Form taskDialog)
        {
            System.Linq.Enumerable.First(Dialogs.All<Button>(taskDialog), b => b.Text.StartsWith("Change the standard")).PerformClick();
        }

        static Result options(UIApplication uiapp)
        {
            string message = "";
            return new BrxBuildingBookCalcOptCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // Options, Change...: the standards file lists the German standard; choosing it (and
        // confirming the change) switches the project to it with its options, OK stores them in
        // the project, and the next run shows them again.
        [Fact]
        public void OptionsSwitchToTheChosenStandardAndKeepItsOptions()
        {
            Host.Open(Model, uiapp =>
            {
                string[] standards = null;
                string active = null;
                Dialogs.Answer(settings =>
                {
                    active = Dialogs.Find<TextBox>(settings, "textActiveStandard").Text;
                    change(settings);
                }, change =>
                {
                    ComboBox list = Dialogs.Find<ComboBox>(change, "mComboBoxStandard");
                    standards = new string[list.Items.Count];
                    for (int i = 0; i < standards.Length; i++)
                        standards[i] = list.Items[i].ToString();
                    list.Text = "German";
                    later(change, "OK");
                }, confirm);
                Assert.Equal(Result.Succeeded, options(uiapp));
                Assert.Equal("International", active);
                Assert.Equal(new[] { "German", "International" }, standards);

                BrxBuildingBookOptionsData data = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
                Assert.Equal((int)BuildingBookStandard.kDeu, data.CurrentStandard);
                // The German defaults: walls under 2.5 m2 are ignored (26.91 ft2).
                double maxArea = 0;
                Assert.Equal(ResultStatus.kOk, data.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByAreaMaxValue, ref maxArea));
                Assert.Equal(26.91, maxArea, 2);
                Parameter stored = uiapp.ActiveUIDocument.Document.ProjectInformation.LookupParameter("BuildingbookInternationalOptions");
                Assert.False(string.IsNullOrEmpty(stored?.AsString()));

                string shown = null;
                int rows = 0;
                Dialogs.Answer(settings =>
                {
                    shown = Dialogs.Find<TextBox>(settings, "textActiveStandard").Text;
                    rows = Dialogs.Find<Jalranix.BrxUi.BrxUiPropertyListView>(settings, "mGrdOptions").getPropertyArrayArray().size();
                    Dialogs.Press(settings, "Cancel");
                });
                Assert.Equal(Result.Cancelled, options(uiapp));
                Assert.Equal("German", shown);
                Assert.Equal(4, rows);
                // Back to the standard the other tests run under.
                Assert.Equal(Result.Succeeded, options(uiapp, "International"));
                Assert.Equal((int)BuildingBookStandard.kInternational, BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard);
            }, new BrxBuildingBookApp());
        }

        // The value cell of the row named in the group named.
        static DataGridViewCell cell(Form settings, string group, string name)
        {
            DataGridView list = Dialogs.Find<Jalranix.BrxUi.BrxUiPropertyListView>(settings, "mGrdOptions");
            int row = 0;
            while ((string)list.Rows[row].Cells[0].Value != group)
                row++;
            while ((string)list.Rows[row].Cells[0].Value != name)
                row++;
            return list.Rows[row].Cells[1];
        }

        // Options under the German standard: a number typed in the grid (walls ignored under
        // 3.75 m2) is what OK keeps, 40.36 ft2, and the next run shows it.
        [Fact]
        public void OptionsKeepATypedNumber()
        {
            Host.Open(Model, uiapp =>
            {
                Assert.Equal(Result.Succeeded, options(uiapp, "German"));
                Dialogs.Answer(settings =>
                {
                    cell(settings, "Ignore walls by area", "Maximum area").Value = "3.75";
                    Dialogs.Press(settings, "OK");
                });
                Assert.Equal(Result.Succeeded, options(uiapp));
                double maxArea = 0;
                BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kWallIgnoreByAreaMaxValue, ref maxArea);
                Assert.Equal(3.75 / 0.09290304, maxArea, 6);

                string shown = null;
                Dialogs.Answer(settings =>
                {
                    shown = cell(settings, "Ignore walls by area", "Maximum area").FormattedValue as string;
                    Dialogs.Press(settings, "Cancel");
                });
                Assert.Equal(Result.Cancelled, options(uiapp));
                Assert.Equal("3.75", shown);
                Assert.Equal(Result.Succeeded, options(uiapp, "International"));
            }, new BrxBuildingBookApp());
        }
    }
}
