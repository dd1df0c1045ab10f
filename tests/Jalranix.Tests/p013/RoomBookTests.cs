/*
 * Checks two room book pieces. Named totals live in a shared map, one per name, and track whether
 * any add happened besides subtractions; final totals keep one such total per quantity type. The
 * calculation style command is available only with an application and an empty category selection.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxData;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RoomBookTests
    {
        [Fact]
        public void TotalsAreKeptOncePerNameAndOnlyAddingMarksThemUsed()
        {
            RrxMap map = new RrxMap();
            RrxARQTotalsData wall = RrxARQTotalsData.getTotalFromMap("Plaster", map);
            // A second lookup under the same name returns the first total, not a new one.
            Assert.Same(wall, RrxARQTotalsData.getTotalFromMap("Plaster", map));
            Assert.Null(RrxARQTotalsData.getTotalFromMap(null, map));

            wall.substract(2.5, 0.5);
            Assert.False(wall.AddUsed);
            // This gives area 10 - 2.5 = 7.5 and reveals 1.0 - 0.5 = 0.5; only this add sets
            // AddUsed.
            wall.add(10.0, 1.0);
            Assert.True(wall.AddUsed);
            Assert.Equal(7.5, wall.Area, 6);
            Assert.Equal(0.5, wall.InnerReveals, 6);

            // The final totals of a material keep one total per quantity type.
            RrxARQFinalTotalsData tiles = RrxARQFinalTotalsData.getFinalTotalFromMap("Tiles", map);
            Assert.Same(tiles, RrxARQFinalTotalsData.getFinalTotalFromMap("Tiles", map));
            // Only the floor surfaces total receives the 4; the wall surfaces total stays unused.
            tiles.add(RrxARQTotalType.kFloorSurfaces, 4.0, 0.0);
            Assert.True(tiles.FloorSurf.AddUsed);
            Assert.False(tiles.WallSurfaces.AddUsed);
            Assert.Equal(4.0, tiles.FloorSurf.Area, 6);
        }

        [Fact]
        public void CalculationStyleButtonIsLiveOnlyWithNothingSelected()
        {
            RrxCalculationStyleCmdAvailability availability = new RrxCalculationStyleCmdAvailability();
            Autodesk.Revit.ApplicationServices.Application revit = new Autodesk.Revit.ApplicationServices.Application();
            UIApplication app = new UIApplication(revit);
            CategorySet selected = new CategorySet();
            Assert.True(availability.IsCommandAvailable(app, selected));
            selected.Insert(revit.NewProjectDocument(null).Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
            Assert.False(availability.IsCommandAvailable(app, selected));
            // A null application is refused even with nothing selected.
            Assert.False(availability.IsCommandAvailable(null, new CategorySet()));
        }
    }
}
