// Stand-in for the Revit host program (Revit.exe): it does Revit's part and no more. It reads an
// .addin manifest, loads the add-in assembly, starts each application (OnStartup), opens a model
// file, runs the commands named on its command line one after the other as Revit does when their
// ribbon buttons are pressed (the availability class first), prints after each the result, the
// message and what the command changed in the model (elements added, modified with the parameter
// values written, deleted; elements hidden or shown in a view; the selection it leaves) or wrote to
// disk, and raises Idling. At the end it closes the document and shuts the applications down
// (OnShutdown). Beside commands it makes a user's edits: a move of elements, in a transaction of its
// own (the updaters and DocumentChanged run as it is committed), and an export of the model.
//
//   Revit.exe <manifest.addin> <model.xml> [command[:id,id,...][@x,y,z]... ...]
//
// command: the command class, full or short name. ":id,id,..." are the element ids it works on:
// they become the selection, and PickObject/PickObjects answer them in order. Each "@x,y,z" is a
// point (feet) that PickPoint answers, in order. Without ids the selection stays as the previous
// command left it.
// "Move[:id,id,...]@x,y,z": the user moves the selected elements by the vector (feet).
// "Export": the user exports the model to <model>.txt beside it, FileExporting and FileExported
// raised around it as Revit does; the file lists each element with its parameter values as they
// stand during the export.
//
// Exit code: 0 when every command succeeded or was cancelled (or none was named), 1 when one failed,
// was not available, or could not be found.
using System;
using System.Collections.Generic;
using System.Globalization;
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
                Console.Error.WriteLine("usage: Revit.exe <manifest.addin> <model.xml> [command[:id,id,...][@x,y,z]...]...");
                return 2;
            }
            string manifest = Path.GetFullPath(args[0]);
            List<AddIn> addIns = ReadManifest(manifest);

            var app = new Application();
            var uicapp = new UIControlledApplication(app);
            var started = new List<Tuple<AddIn, IExternalApplication>>();
            foreach (AddIn addIn in addIns.Where(a => a.Type == "Application"))
            {
                Type type = LoadType(addIn.Assembly, addIn.ClassName);
                if (type == null) { Console.WriteLine($"application {addIn.ClassName}: not in the add-in assembly"); continue; }
                var instance = (IExternalApplication)Activator.CreateInstance(type);
                uicapp.ActiveAddInId = new AddInId(new Guid(addIn.Id));
                Result startup = Result.Failed;
                try { startup = instance.OnStartup(uicapp); }
                catch (Exception ex) { Console.WriteLine($"application {addIn.ClassName}: OnStartup threw {ex}"); }
                Console.WriteLine($"application {addIn.ClassName}: OnStartup {startup}");
                if (startup == Result.Succeeded) started.Add(Tuple.Create(addIn, instance));
            }
            foreach (RibbonPanel panel in uicapp.Panels)
            {
                Console.WriteLine($"ribbon panel \"{panel.Title}\" ({panel.Tab}/{panel.Name})");
                foreach (PushButton button in Buttons(panel))
                    Console.WriteLine($"  button \"{button.ItemText}\": {button.ClassName}" +
                                      (button.AvailabilityClassName != null ? $" (available when {button.AvailabilityClassName})" : ""));
            }

            UIApplication uiapp = uicapp.UIApp;
            var added = new List<ElementId>();
            var modified = new List<ElementId>();
            var deleted = new List<ElementId>();
            app.DocumentChanged += (s, e) =>
            {
                added.AddRange(e.GetAddedElementIds().Except(added));
                modified.AddRange(e.GetModifiedElementIds().Except(modified).Except(added));
                deleted.AddRange(e.GetDeletedElementIds().Except(deleted));
            };
            string model = Path.GetFullPath(args[1]);
            UIDocument uidoc = uiapp.OpenAndActivateDocument(model);
            Console.WriteLine($"model {model}: {new FilteredElementCollector(uidoc.Document).WhereElementIsNotElementType().ToElements().Count} elements");

            int exit = 0;
            foreach (string arg in args.Skip(2))
            {
                string[] parts = arg.Split('@');
                string[] named = parts[0].Split(new[] { ':' }, 2);
                if (named.Length > 1)
                    uidoc.Selection.SetElementIds(named[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => new ElementId(int.Parse(i))).ToList());
                uidoc.Selection.Points.Clear();
                uidoc.Selection.Points.AddRange(parts.Skip(1).Select(Point));
                added.Clear(); modified.Clear(); deleted.Clear();
                var values = uidoc.Document.Elements().ToDictionary(e => e.Id.IntegerValue, Values);
                var hidden = Hidden(uidoc.Document);
                if (named[0] == "Move") { if (!Move(uidoc, uidoc.Selection.Points)) exit = 1; }
                else if (named[0] == "Export") { if (!Export(uiapp, uidoc.Document, values, modified)) exit = 1; }
                else if (RunCommand(named[0], addIns, uicapp, uiapp) != 0) exit = 1;
                uiapp.RaiseIdling();
                Report(uidoc, added, modified, deleted, values, hidden);
            }

            uiapp.RaiseApplicationClosing();
            foreach (Document doc in app.Documents.Cast<Document>().ToList())
                Console.WriteLine($"document {doc.Title}: closed {app.CloseDocument(doc)}");
            foreach (var a in started.AsEnumerable().Reverse())
                Console.WriteLine($"application {a.Item1.ClassName}: OnShutdown {a.Item2.OnShutdown(uicapp)}");
            return exit;
        }

        static int RunCommand(string name, List<AddIn> addIns, UIControlledApplication uicapp, UIApplication uiapp)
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
            foreach (string dir in new[] { Environment.CurrentDirectory, folder }.Distinct())
                foreach (string file in Directory.GetFiles(dir).Where(f => File.GetLastWriteTime(f) >= before))
                    Console.WriteLine("  wrote " + file);
            return result == Result.Failed ? 1 : 0;
        }

        /// <summary>A user's move of the selected elements by the vector, in a transaction of its own:
        /// its commit runs the updaters whose triggers match and raises DocumentChanged.</summary>
        static bool Move(UIDocument uidoc, List<XYZ> vector)
        {
            Document doc = uidoc.Document;
            var ids = uidoc.Selection.GetElementIds();
            if (vector.Count != 1 || ids.Count == 0) { Console.WriteLine("move: needs the elements and one vector, Move:ID,...@X,Y,Z"); return false; }
            using (var transaction = new Transaction(doc, "Move"))
            {
                transaction.Start();
                foreach (ElementId id in ids)
                    if (doc.GetElement(id)?.Location?.Move(vector[0]) != true) { Console.WriteLine($"move: {Describe(doc, id)} can't be moved"); return false; }
                transaction.Commit();
            }
            Console.WriteLine($"move by {vector[0]}: Committed");
            return true;
        }

        /// <summary>A user's export of the model to a file beside it; what the export's handlers changed
        /// for it is printed, and what they left changed goes into modified.</summary>
        static bool Export(UIApplication uiapp, Document doc, Dictionary<int, Dictionary<string, string>> before, List<ElementId> modified)
        {
            string path = Path.ChangeExtension(doc.PathName, ".txt");
            bool done = false;
            try
            {
                done = uiapp.Application.ExportFile(doc, path, () =>
                {
                    foreach (Element e in doc.Elements().Where(e => Written(e, before).Any()))
                        Console.WriteLine($"  while exporting: {Describe(doc, e.Id)}" + string.Concat(Written(e, before).Select(v => $"\n    {v.Key} = {v.Value}")));
                    File.WriteAllLines(path, doc.Elements().Select(e => Describe(doc, e.Id) + string.Concat(Values(e).Select(v => $"\t{v.Key} = {v.Value}"))));
                });
            }
            catch (Exception ex) { Console.WriteLine($"export {path}: Failed, message: {ex.Message}"); return false; }
            finally { modified.AddRange(doc.Elements().Where(e => Written(e, before).Any()).Select(e => e.Id).Except(modified)); }
            Console.WriteLine($"export {path}: " + (done ? "Succeeded" : "Cancelled"));
            return done;
        }

        /// <summary>The parameter values of an element that differ from those it had before.</summary>
        static IEnumerable<KeyValuePair<string, string>> Written(Element e, Dictionary<int, Dictionary<string, string>> before)
        {
            before.TryGetValue(e.Id.IntegerValue, out var old);
            return Values(e).Where(v => old == null ? v.Value != "" : !old.TryGetValue(v.Key, out var o) || o != v.Value);
        }

        /// <summary>What the command changed: elements added (with their parameter values), modified
        /// (with the values written), deleted; elements hidden or shown per view; the selection.</summary>
        static void Report(UIDocument uidoc, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted,
                           Dictionary<int, Dictionary<string, string>> before, Dictionary<View, HashSet<ElementId>> hidden)
        {
            Document doc = uidoc.Document;
            foreach (ElementId id in added.Concat(modified))
            {
                Element e = doc.GetElement(id);
                if (e == null) continue;
                Console.WriteLine($"  {(before.ContainsKey(id.IntegerValue) ? "modified" : "added")} {Describe(doc, id)}" + string.Concat(Written(e, before).Select(v => $"\n    {v.Key} = {v.Value}")));
            }
            foreach (ElementId id in deleted) Console.WriteLine("  deleted element " + id.IntegerValue);
            foreach (var view in Hidden(doc))
            {
                hidden.TryGetValue(view.Key, out var was);
                was = was ?? new HashSet<ElementId>();
                string Ids(IEnumerable<ElementId> ids) => string.Join(", ", ids.OrderBy(i => i.IntegerValue));
                if (view.Value.Except(was).Any()) Console.WriteLine($"  view {Describe(doc, view.Key.Id)}: hid {Ids(view.Value.Except(was))}");
                if (was.Except(view.Value).Any()) Console.WriteLine($"  view {Describe(doc, view.Key.Id)}: shows again {Ids(was.Except(view.Value))}");
            }
            Console.WriteLine("  selection: " + string.Join(", ", uidoc.Selection.GetElementIds().Select(i => Describe(doc, i))));
        }

        static IEnumerable<Element> Elements(this Document doc) => new FilteredElementCollector(doc).ToElements();

        /// <summary>The element's parameter values by name, as text.</summary>
        static Dictionary<string, string> Values(Element e)
        {
            var values = new Dictionary<string, string>();
            foreach (Parameter p in e.Parameters)
            {
                if (!p.HasValue) { values[p.Definition.Name] = ""; continue; }
                switch (p.StorageType)
                {
                    case StorageType.Double: values[p.Definition.Name] = p.AsDouble().ToString("0.####", CultureInfo.InvariantCulture); break;
                    case StorageType.Integer: values[p.Definition.Name] = p.AsInteger().ToString(CultureInfo.InvariantCulture); break;
                    case StorageType.ElementId: values[p.Definition.Name] = "id " + p.AsElementId().IntegerValue; break;
                    default: values[p.Definition.Name] = p.AsString() == null ? "" : "\"" + p.AsString() + "\""; break;
                }
            }
            return values;
        }

        /// <summary>The elements hidden in each view.</summary>
        static Dictionary<View, HashSet<ElementId>> Hidden(Document doc)
        {
            var elements = doc.Elements().ToList();
            return elements.OfType<View>().ToDictionary(v => v, v => new HashSet<ElementId>(elements.Where(e => e.IsHidden(v)).Select(e => e.Id)));
        }

        static XYZ Point(string text)
        {
            double[] c = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(c[0], c[1], c.Length > 2 ? c[2] : 0);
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
