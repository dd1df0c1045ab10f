using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxCommandDriverTests
    {
        class ProbeCmd : RrxExternalCommand
        {
            public RrxExternalCommand ActiveDuringRun;
            public Document DocumentDuringRun;
            public Result Execute(ExternalCommandData data, ref string message, ElementSet elements)
            {
                return init(Projects.kRoomBook, data, ref message, elements);
            }
            public override Result run()
            {
                ActiveDuringRun = getActiveCommand();
                DocumentDuringRun = RrxContext.currentContext().document();
                return Result.Cancelled;
            }
        }

        // The module commands run through init: the active document's context is set up, the
        // command is the active one while it runs, and its result goes back to the host.
        [Fact]
        public void InitRunsTheCommandInTheActiveDocumentsContext()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p013_" + System.Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(path, "<model title=\"p013\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/></model>");
            try
            {
                UIApplication app = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
                Document document = app.OpenAndActivateDocument(path).Document;
                ProbeCmd cmd = new ProbeCmd();
                string message = "";
                Assert.Equal(Result.Cancelled, cmd.Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                Assert.Same(cmd, cmd.ActiveDuringRun);
                Assert.Same(document, cmd.DocumentDuringRun);
                Assert.Equal(Result.Cancelled, cmd.Result);
                Assert.Null(RrxExternalCommand.getActiveCommand());
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
