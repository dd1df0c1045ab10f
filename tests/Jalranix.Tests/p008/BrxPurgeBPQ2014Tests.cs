using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxParameters;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxPurgeBPQ2014Tests
    {
        const string Bpq = "<family id=\"600\" name=\"BPQ_Anchor\" category=\"OST_SpecialityEquipment\"><symbol id=\"601\" name=\"Anchor\"/></family>"
            + "<family id=\"610\" name=\"BPQ_Info\" category=\"OST_SpecialityEquipment\"><symbol id=\"611\" name=\"Info\"/></family>"
            + "<instance id=\"620\" symbol=\"601\" level=\"20\" point=\"5,0,0\"/><instance id=\"621\" symbol=\"611\" level=\"20\" point=\"0,0,0\"/>"
            + "<binding name=\"DACH_DICTIONARY_BPQ_CALCULATION_STYLE\" category=\"OST_ProjectInformation\"/>"
            + "<binding name=\"BPQ Element name\" guid=\"5F96657A-0D9B-4e45-A5FB-552D02EBB0B4\" category=\"OST_SpecialityEquipment\"/></model>";

        // Presses the command link of the option whose text the resource key names.
        static void option(Form form, string key)
        {
            string text = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi).getString(key);
            Dialogs.All<Button>(form).First(b => b.Text.StartsWith(text)).PerformClick();
        }

        // Runs the command, choosing Purge where it asks; answers the texts of the dialog that
        // ends it. No element of the model's BPQ families is left, the wall stays.
        static string[] purge(string xml, bool asks)
        {
            string[] said = null;
            Host.Open(xml, uiapp =>
            {
                System.Action<Form> saying = form =>
                {
                    said = Dialogs.All<Control>(form).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
                    form.Close();
                };
                if (asks)
                    Dialogs.Answer(form => option(form, "TaskDialog_PurgeBPQ2014_Option_Purge"), saying);
                else
                    Dialogs.Answer(saying);
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxPurgeBPQ2014Cmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Document document = uiapp.ActiveUIDocument.Document;
                foreach (int id in new[] { 600, 601, 610, 611, 620, 621 })
                    Assert.Null(document.GetElement(new ElementId(id)));
                Assert.NotNull(document.GetElement(new ElementId(100)));
                // Of the bindings only the building book's own options are left.
                System.Collections.Generic.List<string> bound = new System.Collections.Generic.List<string>();
                for (DefinitionBindingMapIterator binding = document.ParameterBindings.ForwardIterator(); binding.MoveNext(); )
                    bound.Add(binding.Key.Name);
                Assert.Equal(new[] { "BuildingbookInternationalOptions" }, bound);
            }, new BrxBuildingBookApp());
            return said;
        }

        // Asked, the purge removes the 2014 families with their types and instances and says what
        // it removed.
        [Fact]
        public void PurgeRemovesTheBpqFamiliesAndSaysWhat()
        {
            string[] said = purge(BrxCategoryAssignmentTests.Model.Replace("</model>", Bpq), true);
            Assert.Contains(said, t => t.Contains("Family 600 \"BPQ_Anchor\"") && t.Contains("FamilyInstance 621")
                && t.Contains("Parameter \"DACH_DICTIONARY_BPQ_CALCULATION_STYLE\"") && t.Contains("Parameter \"BPQ Element name\""));
        }

        // On a project without them the command asks nothing and says so.
        [Fact]
        public void PurgeSaysWhenThereIsNothingToPurge()
        {
            string[] said = purge(BrxCategoryAssignmentTests.Model, false);
            Assert.Contains(BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi).getString("TaskDialog_PurgeBPQ2014_NothingFound"), said);
        }

        // Looking for the 2014 resources tries each culture in turn; afterwards their parameters'
        // group is back in the culture it had before.
        [Fact]
        public void PurgeCheckLeavesTheParameterGroupInItsCulture()
        {
            Host.Open(BrxCategoryAssignmentTests.Model, uiapp =>
            {
                BrxProjectResourceManager.instance().init();
                BrxParameterDefinitionGroup group = BrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kBuildingPartsSchedule);
                Culture culture = group.ResourceName.Culture;
                Dialogs.Answer(form => form.Close());
                string message = "";
                Assert.Equal(Result.Succeeded, new BrxPurgeBPQ2014Cmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                Assert.Equal(culture, group.ResourceName.Culture);
            }, new BrxBuildingBookApp());
        }
    }
}
