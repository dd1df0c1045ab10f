/*
 * Checks that a command derived from RrxExternalCommand and started through init with
 * Projects.kRoomBook runs in the active document's context. It also checks that the command is the
 * active command only while run executes, and that run's result is what Execute returns.
 */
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
                // init does the setup and calls run; whatever it returns is what Execute hands
                // back to the host.
                return init(Projects.kRoomBook, data, ref message, elements);
            }
            public override Result run()
            {
                // Captured during run, since once init returns no command is active any more.
                ActiveDuringRun = getActiveCommand();
                DocumentDuringRun = RrxContext.currentContext().document();
                // Cancelled rather than Succeeded, so the asserts show run's own result passing
                // through and not a default.
                return Result.Cancelled;
            }
        }

        // The module commands run through init: the active document's context is set up, the
        // command is the active one while it runs, and its result goes back to the host.
        [Fact]
        public void InitRunsTheCommandInTheActiveDocumentsContext()
        {
            Host.Open("<model title=\"p013\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/></model>", app =>
            {
                ProbeCmd cmd = new ProbeCmd();
                string message = "";
                Assert.Equal(Result.Cancelled, cmd.Execute(new ExternalCommandData(app), ref message, new ElementSet()));
                Assert.Same(cmd, cmd.ActiveDuringRun);
                Assert.Same(app.ActiveUIDocument.Document, cmd.DocumentDuringRun);
                // init also keeps run's result on the command itself.
                Assert.Equal(Result.Cancelled, cmd.Result);
                // After init returns, the active command is cleared again.
                Assert.Null(RrxExternalCommand.getActiveCommand());
            });
        }
    }
}
