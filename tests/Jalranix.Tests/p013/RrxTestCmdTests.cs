using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxTestCmdTests
    {
        // The test command's Data dialog confirmed with its defaults (room boxes and grid): the
        // rooms' air space is computed in the progress dialog ("Get room air space") and drawn, each
        // drawing a group of model lines: the grid one unit outside each side of the elements'
        // extent (walls -1..32 x -1..16, floors and walls -1..10 high), and each room's air.
        [Fact]
        public void TestCommandComputesAndDrawsTheRoomsAirSpace()
        {
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                Dialogs.Answer(form => Dialogs.Press(form, "OK"));
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxTestCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                List<List<XYZ>> groups = new FilteredElementCollector(document).OfClass(typeof(Group)).Cast<Group>()
                    .Select(g => g.GetMemberIds().Select(id => ((CurveElement)document.GetElement(id)).GeometryCurve).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList()).ToList();
                Assert.Contains(groups, g => g.All(p => p.Z == -2));
                Assert.Contains(groups, g => g.All(p => p.Y == -2));
                Assert.Contains(groups, g => g.All(p => p.X == -2));
                // The rooms' air, each between its walls, on its floor and under its ceiling: the
                // Office 0..20 x 0..15 x 0..9 (2700 ft3), the Store 21..31 x 0..15 x 0..9 (1350 ft3).
                List<string> air = groups.Select(g => new[] { g.Min(p => p.X), g.Max(p => p.X), g.Min(p => p.Y), g.Max(p => p.Y), g.Min(p => p.Z), g.Max(p => p.Z) })
                    .Where(e => e[1] > e[0] && e[3] > e[2] && e[5] > e[4]).OrderBy(e => e[0])
                    .Select(e => $"{e[0]:0.##}..{e[1]:0.##} x {e[2]:0.##}..{e[3]:0.##} x {e[4]:0.##}..{e[5]:0.##}: {(e[1] - e[0]) * (e[3] - e[2]) * (e[5] - e[4]):0.##}").ToList();
                Assert.Equal(new[] { "0..20 x 0..15 x 0..9: 2700", "21..31 x 0..15 x 0..9: 1350" }, air);
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
    }
}
