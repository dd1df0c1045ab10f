using System.IO;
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
        static string model(string body)
        {
            string path = Path.Combine(Path.GetTempPath(), "p001_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p001\">" + body + "</model>");
            return path;
        }

        // The module's resources made known and the standard a configuration file would name
        // (the international one) set up, as the module's start and first command do.
        static void startStandard()
        {
            foreach (Modules module in new[] { Modules.kDrxBase, Modules.kDrxBase_Project, Modules.kAreaCalculation, Modules.kAreaCalculationInternational, Modules.kBaseUi })
                DrxResourceManagerProvider.setResourceAssembly(module, typeof(DrxRoomManager).Assembly);
            DrxAreaCalculationInternationalizationManager.instance().setStandardAndCustomManager((int)AreaCalculationStandard.kInternational);
            DrxAreaCalculationInternationalizationManager.instance().createOptionsData((int)AreaCalculationStandard.kInternational);
        }

        // The module's buttons take their texts from the module's resources.
        [Fact]
        public void RibbonButtonsTakeTheirTextsFromTheResources()
        {
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            var buttons = host.Panels.SelectMany(p => p.GetItems()).OfType<PushButton>().ToDictionary(b => b.ClassName.Split('.').Last(), b => b.ItemText);
            Assert.Equal("Options", buttons["DrxAreaCalculationOptionsCmd"]);
            Assert.Equal("Room Assignments", buttons["DrxRoomAssignmentsEditCmd"]);
            Assert.All(buttons, b => Assert.DoesNotContain("Missing String", b.Value));
            app.OnShutdown(host);
        }

        // The options dialog shows the options and lists each level with its floor plans, the
        // level's plan chosen.
        [Fact]
        public void OptionsDialogShowsTheOptionsAndEachLevelsPlans()
        {
            string path = model("<level id=\"10\" name=\"Level 1\" elevation=\"0\"/><level id=\"11\" name=\"Level 2\" elevation=\"10\"/>"
                + "<view id=\"30\" name=\"Plan A\" viewType=\"FloorPlan\" level=\"10\"/><view id=\"31\" name=\"Plan B\" viewType=\"FloorPlan\" level=\"10\"/>"
                + "<view id=\"32\" name=\"Plan C\" viewType=\"FloorPlan\" level=\"11\"/>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    startStandard();
                    DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
                    using (var dialog = new DrxUiDialogAreaCalculationOptions { Data = options })
                    {
                        dialog.setDataToDialog();
                        Assert.True(((DataGridView)dialog.Controls.Find("mGrdOptions", true).Single()).Rows.Count > 0);
                        var grid = (DataGridView)dialog.Controls.Find("grdViews", true).Single();
                        Assert.Equal(2, grid.Rows.Count);
                        var cell = (DataGridViewComboBoxCell)grid.Rows[0].Cells[1];
                        Assert.Equal(new[] { "Plan A", "Plan B" }, cell.Items.Cast<string>());
                        Assert.Equal("Plan A", cell.Value);
                    }
                }
            }
            finally
            {
                // The standard's options stay with the manager otherwise.
                DrxAreaCalculationInternationalizationManager.instance().reset();
                File.Delete(path);
            }
        }
    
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

            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            app.OnStartup(host);
            string path = model("<level id=\"10\" name=\"Level 1\" elevation=\"0\"/><view id=\"30\" name=\"Plan A\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/>");
            try
            {
                host.UIApp.OpenAndActivateDocument(path);
                string message = "";
                DrxAreaCalculationOptionsData shown = null;
                // The first answer runs once the dialog has filled its options.
                Dialogs.Answer(form => form.BeginInvoke(new System.Action(() =>
                {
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
                Assert.Equal(Result.Succeeded, new DrxAreaCalculationOptionsCmd().Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                DrxAreaCalculationInternationalizationManager.instance().reset();
                Assert.Equal(Result.Cancelled, new DrxAreaCalculationOptionsCmd().Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                Assert.Equal(1.5, shown.HeightLine1 * 0.3048, 9);   // typed in the project's meters, kept in feet
                Assert.Equal("7", shown.RoomGroupLastUsedNumber);
                app.OnShutdown(host);
            }
            finally
            {
                DrxAreaCalculationInternationalizationManager.instance().reset();
                File.Delete(path);
            }
        }

        // The floor area dialog offers the plan views to select in (no 3D view), the active one
        // chosen.
        [Fact]
        public void FloorAreaDialogOffersThePlanViews()
        {
            string path = model("<level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<view id=\"30\" name=\"Plan A\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/><view id=\"31\" name=\"{3D}\" viewType=\"ThreeD\"/>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    startStandard();
                    using (var dialog = new DrxUiFloorArea("(0, 0, 0)", DrxPrompt.mDefaultData))
                    {
                        var views = (ComboBox)dialog.Controls.Find("cbGFAUseView", true).Single();
                        Assert.Equal(new[] { "Plan A" }, views.Items.Cast<string>());
                        Assert.Equal("Plan A", views.Text);
                    }
                }
            }
            finally
            {
                // The standard's options stay with the manager otherwise.
                DrxAreaCalculationInternationalizationManager.instance().reset();
                File.Delete(path);
            }
        }
    
        // The room assignment types dialog edits the room assignment dictionary, whose default
        // family is the one the project resources name.
        [Fact]
        public void RoomAssignmentTypesDialogEditsTheRoomAssignmentDictionary()
        {
            // The module's start registers the dictionary.
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            app.OnStartup(host);
            string path = model("<level id=\"10\" name=\"Level 1\" elevation=\"0\"/>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    startStandard();
                    using (var dialog = new DrxUiDialogPropertiesRoomAssignmentType(DrxPrompt.mDefaultData))
                    {
                        dialog.setDataToDialog();
                        var dictionary = Assert.IsType<DrxDictionaryRoomAssignmentTypeData>(dialog.Data);
                        Assert.Equal("Room Assignment Type.rfa", dictionary.FamilyGroup.DefaultFamily.Name);
                    }
                }
            }
            finally
            {
                app.OnShutdown(host);
                // The standard's options stay with the manager otherwise.
                DrxAreaCalculationInternationalizationManager.instance().reset();
                File.Delete(path);
            }
        }
    }
}
