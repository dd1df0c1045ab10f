/*
 * Checks the application manager and the body manager, both reached through instance() and so
 * shared by every test in the process. The first test registers a counting application, sends it
 * command starts and ends and unregisters it in a finally block, so its entry never stays behind.
 * The second test writes a one-floor model to a temporary file, builds the floor's body twice and
 * checks the copies it gets back.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxApplication;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p005
{
    public class DrxApplicationTests
    {
        /// <summary>
        /// Counts how often the manager calls it; the remaining overrides do nothing and report
        /// success.
        /// </summary>
        private class CountingApp : DrxExternalApplication
        {
            public int Registered, Started, Ended;
            public override ResultStatus commandStarted() { Started++; return ResultStatus.kOk; }
            public override ResultStatus commandEnded() { Ended++; return ResultStatus.kOk; }
            public override string name() { return "counting"; }
            public override Modules module() { return Modules.kAreaCalculation; }
            public override ResultStatus registerObjects() { Registered++; return ResultStatus.kOk; }
            public override ResultStatus UILanguageChanged() { return ResultStatus.kOk; }
            public override DrxInternationalizationManager getInternationalizationManager() { return null; }
            public override ResultStatus checkFamilyFiles() { return ResultStatus.kOk; }
        }

        // A registered application is found by its module, is told when commands start and end,
        // and registers its objects only with the first command.
        [Fact]
        public void RegisteredApplicationIsFoundAndNotifiedOfCommands()
        {
            DrxApplicationManager manager = DrxApplicationManager.instance();
            CountingApp app = new CountingApp();
            try
            {
                Assert.Equal(ResultStatus.kOk, manager.registerApplication(app));
                // A second registration of the same application must not add a second entry, as
                // the next check shows.
                manager.registerApplication(app);
                Assert.Single(manager.Applications.FindAll(a => a == app));
                Assert.Same(app, manager[Modules.kAreaCalculation]);

                // The manager is shared, so objects are registered only if no command has run in
                // this process yet; the expected count of Registered follows from this.
                bool firstRun = !manager.FirstJALRANIXCommandStarted;
                manager.commandStarted(app);
                manager.commandEnded(app);
                manager.commandStarted(app);
                manager.commandEnded(app);
                Assert.Equal(2, app.Started);
                Assert.Equal(2, app.Ended);
                Assert.Equal(firstRun ? 1 : 0, app.Registered);
                // A null application is refused with kInvalidInput.
                Assert.Equal(ResultStatus.kInvalidInput, manager.commandStarted(null));
            }
            finally
            {
                // Unregistering in finally keeps the counting application out of the shared
                // manager even when an assertion fails.
                manager.unregisterApplication(app);
            }
            // Once unregistered, looking up its module gives null.
            Assert.Null(manager[Modules.kAreaCalculation]);
        }

        // The body manager builds an element's body from its geometry (the floor's slab, 1 below
        // its level) and hands out copies of the cached body.
        [Fact]
        public void BodyManagerBuildsAndCachesAnElementsBody()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p005_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // A 10 by 5 floor on a level at elevation 0 with thickness 1, so its slab reaches down
            // to z = -1.
            System.IO.File.WriteAllText(path, "<model title=\"p005\"><level id=\"10\" name=\"Level 1\" elevation=\"0\"/>"
                + "<floor id=\"20\" level=\"10\" thickness=\"1\"><loop><line from=\"0,0,0\" to=\"10,0,0\"/><line from=\"10,0,0\" to=\"10,5,0\"/>"
                + "<line from=\"10,5,0\" to=\"0,5,0\"/><line from=\"0,5,0\" to=\"0,0,0\"/></loop></floor></model>");
            try
            {
                Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
                using (new DrxContext(document))
                {
                    Element floor = document.GetElement(new ElementId(20));
                    DrxBody first = DrxBodyManager.instance().getBody(floor);
                    DrxBody second = DrxBodyManager.instance().getBody(floor);
                    // Two calls give two distinct objects, so each caller gets its own copy.
                    Assert.NotSame(first, second);
                    List<XYZ> corners = new List<XYZ>();
                    second.getVertices(corners);
                    // The corner (10, 5, -1) is at the bottom of the slab, one unit below the
                    // level.
                    Assert.Contains(corners, p => System.Math.Abs(p.X - 10) < 1e-6 && System.Math.Abs(p.Y - 5) < 1e-6 && System.Math.Abs(p.Z + 1) < 1e-6);
                    // Two copies of the same body occupy the same space, so they interfere.
                    Assert.Equal(DrxBodyInterferenceType.kBodiesInterfere, first.bodyInterfere(second));
                    // The copies belong to the caller, which disposes them.
                    first.Dispose();
                    second.Dispose();
                }
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
