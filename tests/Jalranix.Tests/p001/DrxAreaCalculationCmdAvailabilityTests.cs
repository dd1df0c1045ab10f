using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxAreaCalculationCmdAvailabilityTests
    {
        // The Area Calculation button is live with nothing selected or with walls among the
        // selected categories, and not for a selection of other categories only.
        [Fact]
        public void AvailableWithNoSelectionOrWallsOnly()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            var uiApp = new UIApplication(app);
            Document doc = app.NewProjectDocument("");
            var availability = new DrxAreaCalculationCmdAvailability();

            var selected = new CategorySet();
            Assert.True(availability.IsCommandAvailable(uiApp, selected));

            selected.Insert(Category.GetCategory(doc, BuiltInCategory.OST_Doors));
            Assert.False(availability.IsCommandAvailable(uiApp, selected));

            selected.Insert(Category.GetCategory(doc, BuiltInCategory.OST_Walls));
            Assert.True(availability.IsCommandAvailable(uiApp, selected));

            Assert.False(availability.IsCommandAvailable(null, selected));
        }
    }
}
