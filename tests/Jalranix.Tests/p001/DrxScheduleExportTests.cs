using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxScheduleExportTests
    {
        // The area schedule tag family: one type with its 3D anchor off, one with it on, and one
        // tag placed; the plan the host activates.
        const string Tags = "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
            + "<family id=\"30\" name=\"Area Schedule Tag\" category=\"OST_GenericAnnotation\">"
            + "<symbol id=\"31\" name=\"Room\"><param name=\"Visibility 3D Finish Anchor\" type=\"int\" value=\"0\"/></symbol>"
            + "<symbol id=\"32\" name=\"Floor Area\"><param name=\"Visibility 3D Finish Anchor\" type=\"int\" value=\"1\"/></symbol></family>"
            + "<instance id=\"40\" symbol=\"31\" level=\"10\" point=\"1,1,0\"/><view id=\"50\" name=\"Level 1\" viewType=\"FloorPlan\" level=\"10\" active=\"true\"/></model>";

        // Opens the model xml in a context of its own, with the module's resources known as its
        // start makes them, and runs job on it.
        internal static void withModel(string xml, Action<Document> job)
        {
            foreach (Modules module in new[] { Modules.kDrxBase, Modules.kDrxBase_Project, Modules.kAreaCalculation, Modules.kAreaCalculationInternational, Modules.kBaseUi })
                DrxResourceManagerProvider.setResourceAssembly(module, typeof(DrxRoomManager).Assembly);
            Host.Open(xml, uiapp =>
            {
                using (new DrxContext(uiapp.ActiveUIDocument.Document))
                {
                    job(uiapp.ActiveUIDocument.Document);
                    // The host's command end clears the caches of what was read; here no command ran.
                    DrxCacheManager.instance().reset();
                }
            });
        }

        static int anchor(Document document, int typeId)
        {
            return document.GetElement(new ElementId(typeId)).LookupParameter("Visibility 3D Finish Anchor").AsInteger();
        }

        // While the host exports a file (FileExporting and FileExported raised around it) the
        // schedule tags show their 3D anchors; afterwards only the types that had them off are
        // switched back.
        [Fact]
        public void FileExportShowsTheTagAnchorsAndThenRestoresThem()
        {
            // The start stands for a new process: no handler is held from the module's earlier starts.
            typeof(DrxApplicationEvents).GetField("mInstance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Host.Open(Tags, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                int[] during = null;
                Assert.True(uiapp.Application.ExportFile(document, document.PathName + ".txt", () => during = new[] { anchor(document, 31), anchor(document, 32) }));
                Assert.Equal(new[] { 1, 1 }, during);
                Assert.Equal(0, anchor(document, 31));
                Assert.Equal(1, anchor(document, 32));
            }, new DrxAreaCalculationApp());
        }

        // A family of eleven tag types, all with their 3D anchors off: during the export all
        // eleven show them, afterwards all are off again.
        [Fact]
        public void FileExportShowsTheAnchorsOfMoreThanTenTagTypes()
        {
            typeof(DrxApplicationEvents).GetField("mInstance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            string symbols = "";
            for (int id = 101; id <= 111; id++)
                symbols += "<symbol id=\"" + id + "\" name=\"Type " + id + "\"><param name=\"Visibility 3D Finish Anchor\" type=\"int\" value=\"0\"/></symbol>";
            string model = Tags.Substring(0, Tags.IndexOf("<symbol ")) + symbols + Tags.Substring(Tags.IndexOf("</family>")).Replace("symbol=\"31\"", "symbol=\"101\"");
            Host.Open(model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                int[] during = null;
                Assert.True(uiapp.Application.ExportFile(document, document.PathName + ".txt", () => during = Enumerable.Range(101, 11).Select(id => anchor(document, id)).ToArray()));
                Assert.Equal(Enumerable.Repeat(1, 11), during);
                Assert.Equal(Enumerable.Repeat(0, 11), Enumerable.Range(101, 11).Select(id => anchor(document, id)));
            }, new DrxAreaCalculationApp());
        }
    }
}
