// Revit API stand-in: Autodesk.Revit.UI (external commands and applications, UIApplication,
// UIControlledApplication, UIDocument, selection) and the recorded ribbon (tabs, panels, buttons).
// The host reads UIControlledApplication.Tabs / .Panels to find the buttons the add-ins created.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }
    public interface IExternalApplication { Result OnStartup(UIControlledApplication application); Result OnShutdown(UIControlledApplication application); }
    public interface IExternalCommandAvailability { bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories); }

    public partial class ExternalCommandData
    {
        public ExternalCommandData(UIApplication app) { Application = app; }
        public UIApplication Application { get; }
        public View View => Application.ActiveUIDocument?.Document.ActiveView;
    }

    /// <summary>The ribbon as recorded: tabs and their panels (shared by UIApplication and UIControlledApplication).</summary>
    public partial class RibbonStore
    {
        public List<string> Tabs { get; } = new List<string>();
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
        internal const string AddInsTab = "Add-Ins";
        internal void CreateRibbonTab(string tab)
        {
            if (Tabs.Contains(tab)) throw new Exceptions.ArgumentException("A tab named \"" + tab + "\" already exists.");
            Tabs.Add(tab);
        }
        internal RibbonPanel CreateRibbonPanel(string tab, string name)
        {
            if (tab != AddInsTab && !Tabs.Contains(tab)) throw new Exceptions.ArgumentException("No tab named \"" + tab + "\".");
            if (Panels.Any(p => p.Tab == tab && p.Name == name)) throw new Exceptions.ArgumentException("The panel \"" + name + "\" already exists.");
            var panel = new RibbonPanel(tab, name); Panels.Add(panel); return panel;
        }
        internal List<RibbonPanel> GetRibbonPanels(string tab)
        {
            if (tab != AddInsTab && !Tabs.Contains(tab)) throw new Exceptions.ArgumentException("No tab named \"" + tab + "\".");
            return Panels.Where(p => p.Tab == tab).ToList();
        }
    }

    public partial class UIControlledApplication
    {
        public UIControlledApplication(ApplicationServices.Application app) { ControlledApplication = new ApplicationServices.ControlledApplication(app); Ribbon = new RibbonStore(); }
        internal UIControlledApplication(ApplicationServices.Application app, RibbonStore ribbon) { ControlledApplication = new ApplicationServices.ControlledApplication(app); Ribbon = ribbon; }
        public ApplicationServices.ControlledApplication ControlledApplication { get; }
        /// <summary>Recorded ribbon: read by the host.</summary>
        public RibbonStore Ribbon { get; }
        public List<string> Tabs => Ribbon.Tabs;
        public List<RibbonPanel> Panels => Ribbon.Panels;
        public AddInId ActiveAddInId { get; set; }
        public void CreateRibbonTab(string tabName) => Ribbon.CreateRibbonTab(tabName);
        public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreateRibbonPanel(RibbonStore.AddInsTab, panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreateRibbonPanel(tabName, panelName);
        public List<RibbonPanel> GetRibbonPanels() => Ribbon.GetRibbonPanels(RibbonStore.AddInsTab);
        public List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.GetRibbonPanels(tabName);
        internal UIApplication mUIApp;
        public event EventHandler<Events.IdlingEventArgs> Idling { add => UIApp.Idling += value; remove => UIApp.Idling -= value; }
        public event EventHandler<Events.ViewActivatingEventArgs> ViewActivating { add => UIApp.ViewActivating += value; remove => UIApp.ViewActivating -= value; }
        public event EventHandler<Events.ViewActivatedEventArgs> ViewActivated { add => UIApp.ViewActivated += value; remove => UIApp.ViewActivated -= value; }
        public event EventHandler<Events.DialogBoxShowingEventArgs> DialogBoxShowing { add => UIApp.DialogBoxShowing += value; remove => UIApp.DialogBoxShowing -= value; }
        public event EventHandler<Events.ApplicationClosingEventArgs> ApplicationClosing { add => UIApp.ApplicationClosing += value; remove => UIApp.ApplicationClosing -= value; }
        /// <summary>The session's UI application (made on first use), which raises the UI events.</summary>
        public UIApplication UIApp => mUIApp ?? (mUIApp = new UIApplication(ControlledApplication.mApp, this));
    }

    public partial class UIApplication
    {
        readonly UIControlledApplication mControlled;
        public UIApplication(ApplicationServices.Application app) : this(app, null) { }
        /// <summary>The session's UI application: TaskDialog raises its DialogBoxShowing event.</summary>
        internal static UIApplication sCurrent;
        internal void RaiseDialogBoxShowing(Events.DialogBoxShowingEventArgs a) => DialogBoxShowing?.Invoke(this, a);
        internal UIApplication(ApplicationServices.Application app, UIControlledApplication controlled)
        {
            sCurrent = this;
            Application = app;
            mControlled = controlled ?? new UIControlledApplication(app) { };
            mControlled.mUIApp = this;
        }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }
        public AddInId ActiveAddInId { get; set; }
        public RibbonStore Ribbon => mControlled.Ribbon;
        /// <summary>
        /// Always true in this stub; Revit's reports false once the object is no longer valid.
        /// </summary>
        public bool IsValidObject => true;
        public event EventHandler<Events.IdlingEventArgs> Idling;
        public event EventHandler<Events.ViewActivatingEventArgs> ViewActivating;
        public event EventHandler<Events.ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<Events.DialogBoxShowingEventArgs> DialogBoxShowing;
        public event EventHandler<Events.ApplicationClosingEventArgs> ApplicationClosing;
        public void CreateRibbonTab(string tabName) => Ribbon.CreateRibbonTab(tabName);
        public RibbonPanel CreateRibbonPanel(string panelName) => Ribbon.CreateRibbonPanel(RibbonStore.AddInsTab, panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreateRibbonPanel(tabName, panelName);
        public List<RibbonPanel> GetRibbonPanels() => Ribbon.GetRibbonPanels(RibbonStore.AddInsTab);
        public List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.GetRibbonPanels(tabName);

        /// <summary>Opens a model file and makes it the active document, its first plan the active view.</summary>
        public UIDocument OpenAndActivateDocument(string path)
        {
            var doc = Application.OpenDocumentFile(path);
            ActiveUIDocument = new UIDocument(doc) { mApp = this };
            var view = doc.ActiveView ?? new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().FirstOrDefault();
            if (view != null) ActivateView(view);
            return ActiveUIDocument;
        }
        /// <summary>Makes a view active; raises ViewActivating/ViewActivated.</summary>
        public void ActivateView(View view)
        {
            var doc = view.Document;
            if (ActiveUIDocument == null || ActiveUIDocument.Document != doc) ActiveUIDocument = new UIDocument(doc) { mApp = this };
            var prev = doc.ActiveView;
            ViewActivating?.Invoke(this, new Events.ViewActivatingEventArgs { CurrentActiveView = prev, NewActiveView = view });
            doc.ActiveView = view;
            ViewActivated?.Invoke(this, new Events.ViewActivatedEventArgs { CurrentActiveView = view, PreviousActiveView = prev });
        }
        /// <summary>The host calls this when it is idle.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new Events.IdlingEventArgs());
        /// <summary>The host calls this before it shuts down.</summary>
        public void RaiseApplicationClosing() => ApplicationClosing?.Invoke(this, new Events.ApplicationClosingEventArgs());
    }

    public partial class RevitCommandId
    {
        public string Name { get; private set; }
    }
    /// <summary>
    /// Only one member here; Revit's enumeration lists the many built-in commands that can be
    /// posted.
    /// </summary>
    public enum PostableCommand { Default }

    public partial class UIDocument
    {
        public UIDocument(Document doc) { Document = doc; Selection = new Selection.Selection(doc); }
        internal UIApplication mApp;
        public UIApplication Application => mApp;
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        /// <summary>
        /// The setter only changes the document's active view and raises no ViewActivating or
        /// ViewActivated event here; in Revit it asks the UI to switch to that view, which raises
        /// those events.
        /// </summary>
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }
        /// <summary>
        /// Does nothing here; Revit's redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        /// <summary>
        /// Each ShowElements overload does nothing here, where Revit zooms and scrolls a view to
        /// show the given elements.
        /// </summary>
        public void ShowElements(ElementId id) { }
        public void ShowElements(ICollection<ElementId> ids) { }
        public void ShowElements(Element e) { }
    }
    public partial class UIView
    {
        internal UIView(ElementId id) { ViewId = id; }
        public ElementId ViewId { get; }
    }

    // ---- ribbon items ----
    public enum RibbonItemType { PushButton, PulldownButton, SplitButton, ToggleButton, RadioButtonGroup, ComboBoxMember, ComboBox, TextBox }
    public enum ContextualHelpType { None, Url, ContextId, ChmFile, HelpFile }
    public partial class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType type, string path) { HelpType = type; HelpPath = path; }
        public ContextualHelpType HelpType { get; set; }
        public string HelpPath { get; set; }
        /// <summary>Opens the help: a web address or help file with the system's handler.</summary>
        public void Launch()
        {
            // A ContextId help type opens nothing here; Revit opens its own help at that context.
            if (HelpType == ContextualHelpType.ContextId || string.IsNullOrEmpty(HelpPath)) return;
            try { System.Diagnostics.Process.Start(HelpPath); } catch (Exception) { }
        }
    }

    public partial class RibbonPanel
    {
        internal RibbonPanel(string tab, string name) { Tab = tab; Name = name; Title = name; }
        public string Tab { get; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        /// <summary>The items created on the panel, in order: read by the host.</summary>
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
        public IList<RibbonItem> GetItems() => Items.ToList();
        public RibbonItem AddItem(RibbonItemData data) { var i = data.Create(); Items.Add(i); return i; }
    }

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; Text = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public System.Drawing.Image ToolTipImage { get; set; }
        internal abstract RibbonItem Create();
    }
    public partial class ButtonData : RibbonItemData
    {
        protected ButtonData(string name) : base(name) { }
        public System.Drawing.Image Image { get; set; }
        public System.Drawing.Image LargeImage { get; set; }
        internal override RibbonItem Create() => null;
    }
    public partial class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name) { Text = text; AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
        internal override RibbonItem Create()
            => new PushButton(Name, RibbonItemType.PushButton) { ItemText = Text, AssemblyName = AssemblyName, ClassName = ClassName, AvailabilityClassName = AvailabilityClassName, ToolTip = ToolTip, LongDescription = LongDescription, Image = Image, LargeImage = LargeImage };
    }
    public partial class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name) { Text = text; }
        internal override RibbonItem Create() => new PulldownButton(Name, RibbonItemType.PulldownButton) { ItemText = Text, ToolTip = ToolTip, Image = Image, LargeImage = LargeImage };
    }
    public partial class SplitButtonData : ButtonData
    {
        public SplitButtonData(string name, string text) : base(name) { Text = text; }
        internal override RibbonItem Create() => new SplitButton(Name) { ItemText = Text, ToolTip = ToolTip, Image = Image, LargeImage = LargeImage };
    }

    public partial class RibbonItem
    {
        internal RibbonItem(string name, RibbonItemType type) { Name = name; ItemType = type; }
        public string Name { get; }
        public RibbonItemType ItemType { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public System.Drawing.Image ToolTipImage { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public ContextualHelp ContextualHelp { get; private set; }
    }
    public partial class RibbonButton : RibbonItem
    {
        internal RibbonButton(string name, RibbonItemType type) : base(name, type) { }
        public System.Drawing.Image Image { get; set; }
        public System.Drawing.Image LargeImage { get; set; }
    }
    public partial class PushButton : RibbonButton
    {
        internal PushButton(string name, RibbonItemType type) : base(name, type) { }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }
    public partial class PulldownButton : RibbonButton
    {
        internal PulldownButton(string name, RibbonItemType type) : base(name, type) { }
        /// <summary>The buttons in the pull-down, in order: read by the host.</summary>
        public List<PushButton> Buttons { get; } = new List<PushButton>();
        public PushButton AddPushButton(PushButtonData data) { var b = (PushButton)data.Create(); Buttons.Add(b); return b; }
        public IList<PushButton> GetItems() => Buttons.ToList();
    }
    public partial class SplitButton : PulldownButton
    {
        internal SplitButton(string name) : base(name, RibbonItemType.SplitButton) { }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }
    public interface ISelectionFilter { bool AllowElement(Element elem); bool AllowReference(Reference reference, XYZ position); }

    /// <summary>
    /// The current selection: set by the host (SetElementIds) before a command runs. No interactive
    /// picking here: PickObject answers the selected elements that pass its filter one after the
    /// other, PickObjects the rest of them; PickPoint answers the host's Points in order. When none
    /// is left the user "cancels".
    /// </summary>
    public partial class Selection
    {
        readonly Document mDoc;
        readonly List<ElementId> mIds = new List<ElementId>();
        int mPicked;
        internal Selection(Document doc) { mDoc = doc; }
        /// <summary>The points PickPoint answers, in order (set by the host or a test).</summary>
        public List<XYZ> Points { get; } = new List<XYZ>();
        public ICollection<ElementId> GetElementIds() => mIds.ToList();
        public void SetElementIds(ICollection<ElementId> ids) { mIds.Clear(); mIds.AddRange(ids); mPicked = 0; }
        public ElementSet Elements { get { var s = new ElementSet(); foreach (var id in mIds) { var e = mDoc.GetElement(id); if (e != null) s.Insert(e); } return s; } }
        public Reference PickObject(ObjectType type) => PickObject(type, null, "");
        public Reference PickObject(ObjectType type, string prompt) => PickObject(type, null, prompt);
        public Reference PickObject(ObjectType type, ISelectionFilter filter) => PickObject(type, filter, "");
        /// <summary>
        /// The object type and the prompt are ignored: the answer is always a Reference to a whole
        /// element, whereas Revit lets the user pick the edge, face, point or linked element the
        /// type asks for.
        /// </summary>
        public Reference PickObject(ObjectType type, ISelectionFilter filter, string prompt)
        {
            for (; mPicked < mIds.Count; mPicked++)
            {
                var e = mDoc.GetElement(mIds[mPicked]);
                if (e != null && (filter == null || filter.AllowElement(e))) { mPicked++; return new Reference(e); }
            }
            throw new Exceptions.OperationCanceledException("No element picked.");
        }
        public IList<Reference> PickObjects(ObjectType type) => PickObjects(type, null, "");
        public IList<Reference> PickObjects(ObjectType type, string prompt) => PickObjects(type, null, prompt);
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter) => PickObjects(type, filter, "");
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter, string prompt)
        {
            var picked = mIds.Skip(mPicked).Select(mDoc.GetElement).Where(e => e != null && (filter == null || filter.AllowElement(e))).Select(e => new Reference(e)).ToList();
            mPicked = mIds.Count;
            return picked;
        }
        public XYZ PickPoint() => PickPoint("");
        /// <summary>
        /// The prompt is never shown here; Revit displays it while the user picks the point.
        /// </summary>
        public XYZ PickPoint(string prompt)
        {
            if (Points.Count == 0) throw new Exceptions.OperationCanceledException("No point picked.");
            var p = Points[0]; Points.RemoveAt(0);
            return p;
        }
    }
}
