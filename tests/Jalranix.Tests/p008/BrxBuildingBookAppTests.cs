using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxBuildingBookAppTests
    {
        const string Model = "<model title=\"p008\"><level id=\"20\" name=\"Level 1\" elevation=\"0\"/>"
            + "<wall id=\"100\" name=\"Wall\" level=\"20\" height=\"10\"><line from=\"0,0,0\" to=\"30,0,0\"/></wall></model>";

        // The Building Book module starts in the host and puts its commands on its ribbon panel,
        // the quantity-id toggles in their pull-down (they run in BrxQuantityIdTests).
        [Fact]
        public void AppStartsWithItsCommandsOnItsPanel()
        {
            BrxBuildingBookApp app = new BrxBuildingBookApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            List<string> classes = new List<string>();
            foreach (RibbonPanel panel in host.Panels)
                foreach (RibbonItem item in panel.GetItems())
                {
                    if (item is PushButton)
                        classes.Add(((PushButton)item).ClassName);
                    if (item is PulldownButton)
                        foreach (PushButton button in ((PulldownButton)item).GetItems())
                            classes.Add(button.ClassName);
                }
            foreach (string cmd in new[] { "BrxBuildingBookCalculationCmd", "BrxBuildingBookCalcOptCmd", "BrxBuildingBookSelectByQIDCmd",
                "BrxHideShowByCategoryCmd", "BrxChangeUILanguageCmd", "BrxPurgeBPQ2014Cmd", "BrxShowQIDsCmd", "BrxHideQIDsCmd" })
                Assert.Contains("Jalranix.BrxApplication." + cmd, classes);
            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
        }

        // The language chosen in the Language dialog is kept in the module's configuration file
        // (Cancel leaves it) and is in force at the next start: read back there, the dialog shows
        // it selected.
        [Fact]
        public void ChosenLanguageIsKeptAndInForceAtTheNextStart()
        {
            BrxBuildingBookApp app = new BrxBuildingBookApp();
            Culture before = Culture.kInvalid;
            string config = BrxApplicationOptions.getXMLConfigurationFile(), saved = System.IO.File.ReadAllText(config), message = "", shown = null;
            try
            {
                Host.Open(Model, uiapp =>
                {
                    before = BrxLocalisation.getUiCulture();
                    Dialogs.Answer(form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "de-de"; Dialogs.Press(form, "OK"); },
                        form => { Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem = "fr-fr"; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new BrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.Equal(Result.Succeeded, new BrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.Contains("UILanguage=\"deu\"", System.IO.File.ReadAllText(config));
                }, app);

                // The next start stands for a new process: no culture is held and the file is read once more.
                BrxLocalisation.setUiCulture(Culture.kInvalid);
                typeof(BrxApplicationOptions).Assembly.GetType("Module1").GetField("uiCultureReadFromConfigFile", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
                Host.Open(Model, uiapp =>
                {
                    Dialogs.Answer(form => { shown = (string)Dialogs.Find<System.Windows.Forms.ComboBox>(form).SelectedItem; Dialogs.Press(form, "Cancel"); });
                    Assert.Equal(Result.Succeeded, new BrxChangeUILanguageCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                }, app);
                Assert.Equal("de-de", shown);
                BrxLocalisation.setUiCulture(before);
            }
            finally
            {
                System.IO.File.WriteAllText(config, saved);
            }
        }

        // The circumference a schedule row is given is a length: the parameter the module
        // registers for it, and the one its first value adds to a generic model (from the module's
        // shared-parameter file).
        [Fact]
        public void CircumferenceScheduleParameterIsALength()
        {
            Host.Open("<model title=\"p008\"><family id=\"300\" name=\"Box\" category=\"OST_GenericModel\"><symbol id=\"301\" name=\"B\"/></family>"
                + "<instance id=\"400\" symbol=\"301\" point=\"0,0,0\"/><view id=\"500\" name=\"Level 1\" active=\"true\"/></model>", uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                string message = "";
                // The module registers its parameters when its first command starts.
                Assert.Equal(Result.Succeeded, new BrxHideQIDsCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Jalranix.BrxParameters.BrxParameterDefinitionShared definition = null;
                Assert.Equal(ResultStatus.kOk, Jalranix.BrxParameters.BrxParametersManager.instance().getParameterDefinition(Parameters.kBbiScheduleCircumference, ref definition));
                Assert.Equal(ParameterType.Length, definition.Type);
                Element box = document.GetElement(new ElementId(400));
                using (new Jalranix.BrxUtils.BrxContext(document))
                using (Transaction transaction = new Transaction(document, "p008"))
                {
                    transaction.Start();
                    Assert.Equal(ResultStatus.kOk, BrxBuildingBookScheduleParametersManager.instance().setParameter(box, Parameters.kBbiScheduleCircumference, 12.5));
                    transaction.Commit();
                }
                Assert.Equal(ParameterType.Length, box.LookupParameter(definition.Name).Definition.ParameterType);
            }, new BrxBuildingBookApp());
        }
    }
}
