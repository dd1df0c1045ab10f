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
        // extent (walls -1..32 x -1..16, floors and walls -1..10 high), and the rooms' air.
        [Fact]
        public void TestCommandComputesAndDrawsTheRoomsAirSpace()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p013_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, RrxCalculationTests.Model);
            RrxCommonApp common = new RrxCommonApp();
            RrxRoomBookInternationalApp app = new RrxRoomBookInternationalApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            try
            {
                Assert.Equal(Result.Succeeded, common.OnStartup(host));
                Assert.Equal(Result.Succeeded, app.OnStartup(host));
                Document document = host.UIApp.OpenAndActivateDocument(path).Document;
                Dialogs.Answer(form => Dialogs.Press(form, "OK"), progress => { });
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxTestCmd().Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                List<List<XYZ>> groups = new FilteredElementCollector(document).OfClass(typeof(Group)).Cast<Group>()
                    .Select(g => g.GetMemberIds().Select(id => ((CurveElement)document.GetElement(id)).GeometryCurve).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList()).ToList();
                Assert.Contains(groups, g => g.All(p => p.Z == -2));
                Assert.Contains(groups, g => g.All(p => p.Y == -2));
                Assert.Contains(groups, g => g.All(p => p.X == -2));
                Assert.Contains(groups, g => g.Any(p => p.Z >= 0 && p.Z <= 9 && p.X >= 0 && p.X <= 20));
            }
            finally
            {
                System.IO.File.Delete(path);
                app.OnShutdown(host);
                common.OnShutdown(host);
            }
        }
    }
}
