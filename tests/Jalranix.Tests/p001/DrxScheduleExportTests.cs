using System;
using System.IO;
using Autodesk.Revit.DB;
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
        // tag placed.
        const string Tags = "<model title=\"p001\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
            + "<family id=\"30\" name=\"Area Schedule Tag\" category=\"OST_GenericAnnotation\">"
            + "<symbol id=\"31\" name=\"Room\"><param name=\"Visibility 3D Finish Anchor\" type=\"int\" value=\"0\"/></symbol>"
            + "<symbol id=\"32\" name=\"Floor Area\"><param name=\"Visibility 3D Finish Anchor\" type=\"int\" value=\"1\"/></symbol></family>"
            + "<instance id=\"40\" symbol=\"31\" level=\"10\" point=\"1,1,0\"/></model>";

        // Opens the model xml in a context of its own, with the module's resources known as its
        // start makes them, and runs job on it.
        internal static void withModel(string xml, Action<Document> job)
        {
            foreach (Modules module in new[] { Modules.kDrxBase, Modules.kDrxBase_Project, Modules.kAreaCalculation, Modules.kAreaCalculationInternational, Modules.kBaseUi })
                DrxResourceManagerProvider.setResourceAssembly(module, typeof(DrxRoomManager).Assembly);
            string path = Path.Combine(Path.GetTempPath(), "p001_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, xml);
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    job(document);
                    // The host's command end clears the caches of what was read; here no command ran.
                    DrxCacheManager.instance().reset();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        static int anchor(Document document, int typeId)
        {
            return document.GetElement(new ElementId(typeId)).LookupParameter("Visibility 3D Finish Anchor").AsInteger();
        }

        // While a file is exported the schedule tags show their 3D anchors; afterwards only the
        // types that had them off are switched back.
        [Fact]
        public void FileExportShowsTheTagAnchorsAndThenRestoresThem()
        {
            withModel(Tags, document =>
            {
                DrxScheduleExportManager manager = DrxScheduleExportManager.instance();
                Assert.Equal(ResultStatus.kOk, manager.onEvent(document, EventArgs.Empty, EventType.kFileExporting));
                Assert.Equal(1, anchor(document, 31));
                Assert.Equal(1, anchor(document, 32));
                Assert.Equal(ResultStatus.kOk, manager.onEvent(document, EventArgs.Empty, EventType.kFileExported));
                Assert.Equal(0, anchor(document, 31));
                Assert.Equal(1, anchor(document, 32));
            });
        }
    }
}
