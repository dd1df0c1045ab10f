// Stand-in for the Revit host program (Revit.exe): it does Revit's part and no more. It reads an
// .addin manifest, loads the add-in assembly, starts each application (OnStartup), opens a model
// file, runs the command named on its command line as Revit does when its ribbon button is pressed
// (the availability class first), prints the result, the message and what the command changed in
// the model or wrote to disk, and shuts the applications down (OnShutdown).
//
//   Revit.exe <manifest.addin> <model.xml> [command class, full or short name]
//
// Exit code: 0 when the command succeeded or was cancelled (or none was named), 1 when it failed,
// was not available, or could not be found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Host
    {
        class AddIn
        {
            public string Type, Name, Assembly, Id, ClassName, AvailabilityClassName;
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Revit.exe <manifest.addin> <model.xml> [command class]");
                return 2;
            }
            string manifest = Path.GetFullPath(args[0]);
            List<AddIn> addIns = ReadManifest(manifest);
            // An add-in's own dependencies (e.g. the reader of its resources) are found beside it.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => addIns
                .Select(a => Path.Combine(Path.GetDirectoryName(a.Assembly), new System.Reflection.AssemblyName(e.Name).Name + ".dll"))
                .Where(File.Exists).Select(System.Reflection.Assembly.LoadFrom).FirstOrDefault();

            var app = new Application();
            var uicapp = new UIControlledApplication(app);
            var started = new List<Tuple<AddIn, IExternalApplication>>();
            foreach (AddIn addIn in addIns.Where(a => a.Type == "Application"))
            {
                Type type = LoadType(addIn.Assembly, addIn.ClassName);
                if (type == null) { Console.WriteLine($"application {addIn.ClassName}: not in the add-in assembly"); continue; }
                var instance = (IExternalApplication)Activator.CreateInstance(type);
                uicapp.ActiveAddInId = new AddInId(new Guid(addIn.Id));
                Result started_ = Result.Failed;
                try { started_ = instance.OnStartup(uicapp); }
                catch (Exception ex) { Console.WriteLine($"application {addIn.ClassName}: OnStartup threw {ex}"); }
                Console.WriteLine($"application {addIn.ClassName}: OnStartup {started_}");
                if (started_ == Result.Succeeded) started.Add(Tuple.Create(addIn, instance));
            }
            foreach (RibbonPanel panel in uicapp.Panels)
            {
                Console.WriteLine($"ribbon panel \"{panel.Title}\" ({panel.Tab}/{panel.Name})");
                foreach (PushButton button in Buttons(panel))
                    Console.WriteLine($"  button \"{button.ItemText}\": {button.ClassName}" +
                                      (button.AvailabilityClassName != null ? $" (available when {button.AvailabilityClassName})" : ""));
            }

            UIApplication uiapp = uicapp.UIApp;
            var changes = new List<string>();
            app.DocumentChanged += (s, e) =>
            {
                foreach (ElementId id in e.GetAddedElementIds()) changes.Add("added " + Describe(e.GetDocument(), id));
                foreach (ElementId id in e.GetModifiedElementIds()) changes.Add("modified " + Describe(e.GetDocument(), id));
                foreach (ElementId id in e.GetDeletedElementIds()) changes.Add("deleted element " + id.IntegerValue);
            };
            string model = Path.GetFullPath(args[1]);
            UIDocument uidoc = uiapp.OpenAndActivateDocument(model);
            Console.WriteLine($"model {model}: {new FilteredElementCollector(uidoc.Document).WhereElementIsNotElementType().ToElements().Count} elements");

            int exit = 0;
            if (args.Length > 2)
                exit = RunCommand(args[2], addIns, uicapp, uiapp, changes);

            uiapp.RaiseApplicationClosing();
            foreach (var a in started.AsEnumerable().Reverse())
                Console.WriteLine($"application {a.Item1.ClassName}: OnShutdown {a.Item2.OnShutdown(uicapp)}");
            return exit;
        }

        static int RunCommand(string name, List<AddIn> addIns, UIControlledApplication uicapp, UIApplication uiapp, List<string> changes)
        {
            bool Named(string className) => className == name || className.EndsWith("." + name);
            // A button that an application put on the ribbon names the command; the manifest's own
            // command entries come next.
            PushButton button = uicapp.Panels.SelectMany(Buttons).FirstOrDefault(b => Named(b.ClassName));
            AddIn entry = addIns.FirstOrDefault(a => a.Type == "Command" && Named(a.ClassName));
            string className = button?.ClassName ?? entry?.ClassName;
            if (className == null) { Console.WriteLine($"command {name}: no button or manifest entry names it"); return 1; }
            string assembly = entry?.Assembly ?? addIns.First().Assembly;
            string availability = button != null ? button.AvailabilityClassName : entry.AvailabilityClassName;

            Type type = LoadType(assembly, className);
            if (type == null) { Console.WriteLine($"command {className}: not in the add-in assembly"); return 1; }
            if (!string.IsNullOrEmpty(availability))
            {
                Type availabilityType = LoadType(assembly, availability);
                var check = (IExternalCommandAvailability)Activator.CreateInstance(availabilityType);
                if (!check.IsCommandAvailable(uiapp, new CategorySet()))
                {
                    Console.WriteLine($"command {className}: not available ({availability})");
                    return 1;
                }
            }

            string folder = Path.GetDirectoryName(uiapp.ActiveUIDocument.Document.PathName) ?? ".";
            DateTime before = DateTime.Now.AddSeconds(-1);
            var command = (IExternalCommand)Activator.CreateInstance(type);
            string message = "";
            Result result;
            try { result = command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()); }
            catch (Exception ex) { result = Result.Failed; message = ex.ToString(); }
            Console.WriteLine($"command {className}: {result}" + (string.IsNullOrEmpty(message) ? "" : $", message: {message}"));
            foreach (string change in changes) Console.WriteLine("  " + change);
            foreach (string dir in new[] { Environment.CurrentDirectory, folder }.Distinct())
                foreach (string file in Directory.GetFiles(dir).Where(f => File.GetLastWriteTime(f) >= before))
                    Console.WriteLine("  wrote " + file);
            return result == Result.Failed ? 1 : 0;
        }

        static IEnumerable<PushButton> Buttons(RibbonPanel panel)
        {
            foreach (RibbonItem item in panel.Items)
            {
                if (item is PushButton push) yield return push;
                else if (item is PulldownButton pulldown) foreach (PushButton b in pulldown.Buttons) yield return b;
            }
        }

        static string Describe(Document doc, ElementId id)
        {
            Element e = doc.GetElement(id);
            return e == null ? "element " + id.IntegerValue : $"{e.GetType().Name} {id.IntegerValue} \"{e.Name}\"";
        }

        static List<AddIn> ReadManifest(string path)
        {
            string folder = Path.GetDirectoryName(path);
            return XDocument.Load(path).Root.Elements("AddIn").Select(a => new AddIn
            {
                Type = (string)a.Attribute("Type"),
                Name = (string)a.Element("Name") ?? (string)a.Element("Text"),
                Assembly = Path.Combine(folder, (string)a.Element("Assembly")),
                Id = (string)a.Element("AddInId"),
                ClassName = (string)a.Element("FullClassName"),
                AvailabilityClassName = (string)a.Element("AvailabilityClassName"),
            }).ToList();
        }

        static Type LoadType(string assembly, string className)
            => System.Reflection.Assembly.LoadFrom(assembly).GetType(className);
    }
}
