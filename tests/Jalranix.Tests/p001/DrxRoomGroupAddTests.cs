using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxRoomGroupAddTests
    {
        // Add Room Group places an empty room group tag, of the room group tag family the project
        // holds, at the origin of the active plan view.
        [Fact]
        public void AddRoomGroupPlacesAnEmptyGroupTagInTheActiveView()
        {
            DrxAreaCalculationApp app = new DrxAreaCalculationApp();
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            string path = Path.Combine(Path.GetTempPath(), "p001_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<family id=\"20\" name=\"Room Group Tag\" category=\"OST_GenericAnnotation\"><symbol id=\"21\" name=\"Room Group Tag\"/></family>"
                + "<view id=\"30\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/></model>");
            try
            {
                Document document = host.UIApp.OpenAndActivateDocument(path).Document;
                string message = "";
                Assert.Equal(Result.Succeeded, new DrxRoomGroupAddCmd().Execute(new ExternalCommandData(host.UIApp), ref message, new ElementSet()));
                AnnotationSymbol tag = new FilteredElementCollector(document).OfClass(typeof(AnnotationSymbol)).Cast<AnnotationSymbol>().Single();
                Assert.Equal(21, tag.AnnotationSymbolType.Id.IntegerValue);
                Assert.Equal(30, tag.OwnerViewId.IntegerValue);
                Assert.True(XYZ.Zero.IsAlmostEqualTo((tag.Location as LocationPoint).Point));
                app.OnShutdown(host);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
