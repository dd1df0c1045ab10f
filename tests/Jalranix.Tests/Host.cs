using System;
using System.IO;
using Autodesk.Revit.UI;
using Xunit;

namespace Jalranix.Tests
{
    // Does the host's part for a test: starts the modules given (each OnStartup, in order, as the
    // host starts the add-ins; none, and the model is only opened), opens the model xml (written
    // to a folder of its own, where the outputs go beside it) as the active document and hands the
    // host's application to the job; the modules are shut down after, the last started first.
    public static class Host
    {
        public static void Open(string xml, Action<UIApplication> job, params IExternalApplication[] modules)
        {
            string path = Path.Combine(Path.GetTempPath(), "jalranix_" + Guid.NewGuid().ToString("N"), "model.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml);
            UIControlledApplication host = new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application());
            try
            {
                foreach (IExternalApplication module in modules)
                    Assert.Equal(Result.Succeeded, module.OnStartup(host));
                host.UIApp.OpenAndActivateDocument(path);
                job(host.UIApp);
            }
            finally
            {
                File.Delete(path);
                for (int i = modules.Length - 1; i >= 0; i--)
                    modules[i].OnShutdown(host);
            }
        }
    }
}
