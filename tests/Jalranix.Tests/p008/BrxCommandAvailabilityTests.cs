/*
 * Checks that the calculation command and its options command are available with nothing selected
 * or with a selection that includes walls. They must be unavailable for doors alone and without an
 * application. A new project document supplies the categories that select packs into a set.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxApplication;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxCommandAvailabilityTests
    {
        /// <summary>
        /// Looks each built-in category up in the document's settings, so the set holds that
        /// document's category objects.
        /// </summary>
        static CategorySet select(Document doc, params BuiltInCategory[] categories)
        {
            CategorySet set = new CategorySet();
            foreach (BuiltInCategory bic in categories)
                set.Insert(doc.Settings.Categories.get_Item(bic));
            return set;
        }

        [Fact]
        public void CalculationIsLiveWithNoSelectionOrWithWallsOnly()
        {
            Application app = new Application();
            UIApplication uiApp = new UIApplication(app);
            Document doc = app.NewProjectDocument(null);
            foreach (IExternalCommandAvailability availability in new IExternalCommandAvailability[]
                { new BrxBuildingBookCalculationCmdAvailability(), new BrxBuildingBookCalcOptCmdAvailability() })
            {
                Assert.True(availability.IsCommandAvailable(uiApp, new CategorySet()));
                Assert.True(availability.IsCommandAvailable(uiApp, select(doc, BuiltInCategory.OST_Doors, BuiltInCategory.OST_Walls)));
                Assert.False(availability.IsCommandAvailable(uiApp, select(doc, BuiltInCategory.OST_Doors)));
                // With no application the answer is false even for an empty selection.
                Assert.False(availability.IsCommandAvailable(null, new CategorySet()));
            }
        }
    }
}
