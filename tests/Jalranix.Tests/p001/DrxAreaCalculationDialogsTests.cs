using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p001
{
    // The dialogs make forms: they run in the WinForms collection, one at a time.
    [Collection("p004 WinForms")]
    public class DrxAreaCalculationDialogsTests
    {
        // Options: a height line inside its range is taken and one outside refused with the
        // range's status (whole-number factors too); what OK confirms is kept in the project and
        // read back when the next command starts (the manager's options made anew).
        [Fact]
        public void OptionsInTheirRangeAreKeptInTheProjectAndReadBack()
        {
            object value = null;
            var heights = new DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, false, Jalranix.DrxEnums.Units.kLength);
            Assert.Equal(ResultStatus.kOk, heights.validate("1.5", ref value));
            Assert.Equal(1.5, value);
            Assert.Equal(ResultStatus.kOutOfRange, heights.validate("-1", ref value));
            var factors = new DrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, Jalranix.DrxEnums.Units.kPercent);
            Assert.Equal(ResultStatus.kOutOfRange, factors.validate("101", ref value));

            // Two levels, the first with two plans: the dialog lists each level with its plans, the
            // level's plan chosen.
            string xml = "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/><level id=\"11\" name=\"Level 2\" elevation=\"10\"/>"
                + "<view id=\"30\" name=\"Plan A\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/><view id=\"31\" name=\"Plan B\" viewType=\"FloorPlan\" level=\"10\"/>"
                + "<view id=\"32\" name=\"Plan C\" viewType=\"FloorPlan\" level=\"11\"/></model>";
            try
            {
                Host.Open(xml, uiapp =>
                {
                    string message = "";
                    DrxAreaCalculationOptionsData shown = null;
                    // The first answer runs once the dialog has filled its options.
                    Dialogs.Answer(form => form.BeginInvoke(new System.Action(() =>
                    {
                        var views = Dialogs.Find<DataGridView>(form, "grdViews");
                        Assert.Equal(2, views.Rows.Count);
                        var cell = (DataGridViewComboBoxCell)views.Rows[0].Cells[1];
                        Assert.Equal(new[] { "Plan A", "Plan B" }, cell.Items.Cast<string>());
                        Assert.Equal("Plan A", cell.Value);
                        DrxPropertyArray heightLines = null;
                        Dialogs.Find<DrxUiPropertyListView>(form, "mGrdOptions").PropertyArrayArray.getPropertyArray(ref heightLines, "Height lines");
                        Assert.Equal(ResultStatus.kOk, (heightLines.get("Height line 1") as DrxPropertyBase).validate("1.5"));
                        ((DrxAreaCalculationOptionsData)((DrxUiDialog)form).Data).RoomGroupLastUsedNumber = "7";
                        Dialogs.Press(form, "OK");
                    })), form =>
                    {
                        shown = (DrxAreaCalculationOptionsData)((DrxUiDialog)form).Data;
                        Dialogs.Press(form, "Cancel");
                    });
                    Assert.Equal(Result.Succeeded, new DrxAreaCalculationOptionsCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    DrxAreaCalculationInternationalizationManager.instance().reset();
                    Assert.Equal(Result.Cancelled, new DrxAreaCalculationOptionsCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.Equal(1.5, shown.HeightLine1 * 0.3048, 9);   // typed in the project's meters, kept in feet
                    Assert.Equal("7", shown.RoomGroupLastUsedNumber);
                }, new DrxAreaCalculationApp());
            }
            finally
            {
                DrxAreaCalculationInternationalizationManager.instance().reset();
            }
        }
    }
}
