// Revit API stand-in: Autodesk.Revit.DB Document, Settings, transactions and parameter bindings.
// The document keeps its elements by id; changes made in a transaction are journaled so that
// RollBack undoes them; Commit runs the registered updaters and raises DocumentChanged, during
// which no transaction may start (as in Revit).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<int, Element> mElements = new SortedDictionary<int, Element>();
        internal int mNextId = 100000;
        internal readonly List<Action> mUndo = new List<Action>();
        internal Transaction mTransaction;
        internal bool mNotifying;
        internal readonly HashSet<ElementId> mAdded = new HashSet<ElementId>(), mModified = new HashSet<ElementId>(), mDeleted = new HashSet<ElementId>();
        /// <summary>Of the modified elements: those whose location, shape or type changed.</summary>
        internal readonly HashSet<ElementId> mGeometryChanged = new HashSet<ElementId>();

        internal Document(ApplicationServices.Application app, string path)
        {
            Application = app; PathName = path ?? "";
            Title = path == null ? "Project1" : System.IO.Path.GetFileNameWithoutExtension(path);
            Create = new Creation.Document(this);
            ProjectInformation = Add(new ProjectInfo { mName = "Project Information" }, BuiltInCategory.OST_ProjectInformation);
            Add(new ViewFamilyType { mName = "3D View", ViewFamily = ViewFamily.ThreeDimensional }, BuiltInCategory.INVALID);
        }
        public ApplicationServices.Application Application { get; }
        public Creation.Document Create { get; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; }
        public bool IsFamilyDocument { get; internal set; }
        public bool IsReadOnly => false;
        public bool IsModified { get; internal set; }
        public bool IsModifiable => mTransaction != null;
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public ProjectInfo ProjectInformation { get; }
        public View ActiveView { get; internal set; }
        public FamilyManager FamilyManager { get; internal set; }
        public void Dispose() { }

        public Element GetElement(ElementId id) => id != null && mElements.TryGetValue(id.IntegerValue, out var e) ? e : null;
        public Element GetElement(string uniqueId) => mElements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference r) => r == null ? null : GetElement(r.ElementId);

        /// <summary>Puts a new element into the document, with its id and category.</summary>
        internal T Add<T>(T e, BuiltInCategory bic) where T : Element
        {
            e.mDoc = this;
            e.Id = new ElementId(mNextId++);
            if (bic != BuiltInCategory.INVALID) e.Category = Settings.Categories.get_Item(bic);
            mElements[e.Id.IntegerValue] = e;
            // With no open transaction the element is still added, just not journaled, unlike
            // Revit, which throws ModificationOutsideTransactionException for changes outside a
            // transaction.
            if (mTransaction != null) { mAdded.Add(e.Id); mUndo.Add(() => { mElements.Remove(e.Id.IntegerValue); mAdded.Remove(e.Id); }); }
            return e;
        }
        /// <summary>Journals a change of an element's location, shape or type (a geometry change).</summary>
        internal void GeometryChanged(Element e, Action undo) { Changed(e, undo); if (mTransaction != null) mGeometryChanged.Add(e.Id); }
        /// <summary>Journals a change of an element made inside a transaction.</summary>
        internal void Changed(Element e, Action undo)
        {
            if (mTransaction == null) return;
            mUndo.Add(undo);
            if (e != null && e.Id != ElementId.InvalidElementId && !mAdded.Contains(e.Id)) mModified.Add(e.Id);
        }
        public ICollection<ElementId> Delete(ElementId id)
        {
            var e = GetElement(id);
            var deleted = new List<ElementId>();
            if (e == null) return deleted;
            // hosted and dependent elements go with their host, a family's types and a type's
            // instances with them
            foreach (var d in mElements.Values.Where(x => x is FamilyInstance fi && (fi.Host == e || fi.Symbol == e) || x is FamilySymbol fs && fs.mFamilyId == id).ToList())
                deleted.AddRange(Delete(d.Id));
            mElements.Remove(id.IntegerValue);
            if (mTransaction != null) { mDeleted.Add(id); mUndo.Add(() => { mElements[id.IntegerValue] = e; mDeleted.Remove(id); }); }
            deleted.Add(id);
            return deleted;
        }
        public ICollection<ElementId> Delete(ICollection<ElementId> ids) => ids.ToList().SelectMany(Delete).ToList();
        /// <summary>
        /// Does nothing in this stub; Revit updates the model's derived geometry and parameters
        /// here.
        /// </summary>
        public void Regenerate() { }
        public Units GetUnits() => mUnits;
        Units mUnits = new Units(UnitSystem.Metric);
        public bool Close() => Close(false);
        /// <summary>
        /// The save flag is ignored and nothing is written, unlike Revit, which saves a modified
        /// document when it is true.
        /// </summary>
        public bool Close(bool save) { Application.mDocuments.Remove(this); return true; }
        /// <summary>
        /// Only clears IsModified in this stub; Revit writes the file, and throws for a document
        /// that has never been saved to a path.
        /// </summary>
        public void Save() { IsModified = false; }
        public override string ToString() => Title;
    }

    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public partial class Transaction : IDisposable
    {
        readonly Document mDoc;
        string mName;
        TransactionStatus mStatus = TransactionStatus.Uninitialized;
        FailureHandlingOptions mOptions = new FailureHandlingOptions();
        public Transaction(Document doc) : this(doc, "") { }
        public Transaction(Document doc, string name) { mDoc = doc; mName = name; }
        public bool IsValidObject => true;
        public string GetName() => mName;
        public bool HasStarted() => mStatus == TransactionStatus.Started;
        public FailureHandlingOptions GetFailureHandlingOptions() => mOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions o) => mOptions = o;
        public TransactionStatus Start(string name) { mName = name; return Start(); }
        public TransactionStatus Start()
        {
            if (mDoc.mTransaction != null) throw new Exceptions.InvalidOperationException("A transaction is already open in the document.");
            // DocumentChanged is a read-only event: no transaction may start while it is raised.
            if (mDoc.mNotifying) throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted: the document is in a read-only state while DocumentChanged is raised.");
            mDoc.mTransaction = this; mDoc.mUndo.Clear(); mDoc.mAdded.Clear(); mDoc.mModified.Clear(); mDoc.mDeleted.Clear(); mDoc.mGeometryChanged.Clear();
            return mStatus = TransactionStatus.Started;
        }
        public TransactionStatus Commit()
        {
            if (mStatus != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            // The failures preprocessor set in the handling options is never called here, unlike
            // Revit, which calls it during failure processing at commit.
            UpdaterRegistry.Run(mDoc);
            var args = new Events.DocumentChangedEventArgs(mDoc, mName, mDoc.mAdded.ToList(), mDoc.mModified.ToList(), mDoc.mDeleted.ToList());
            mDoc.mTransaction = null; mDoc.mUndo.Clear();
            if (args.GetAddedElementIds().Count + args.GetModifiedElementIds().Count + args.GetDeletedElementIds().Count > 0) mDoc.IsModified = true;
            mDoc.mNotifying = true;
            try { mDoc.Application.RaiseDocumentChanged(args); }
            finally { mDoc.mNotifying = false; }
            return mStatus = TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            if (mStatus != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            for (int i = mDoc.mUndo.Count - 1; i >= 0; i--) mDoc.mUndo[i]();
            mDoc.mUndo.Clear(); mDoc.mTransaction = null;
            return mStatus = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (mStatus == TransactionStatus.Started) RollBack(); }
    }

    /// <summary>A part of an open transaction that can be undone alone.</summary>
    public partial class SubTransaction : IDisposable
    {
        readonly Document mDoc;
        int mMark = -1;
        TransactionStatus mStatus = TransactionStatus.Uninitialized;
        public SubTransaction(Document doc) { mDoc = doc; }
        public bool HasStarted() => mStatus == TransactionStatus.Started;
        public TransactionStatus Start()
        {
            if (mDoc.mTransaction == null) throw new Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            mMark = mDoc.mUndo.Count; return mStatus = TransactionStatus.Started;
        }
        /// <summary>
        /// No status check here, unlike Revit, which throws when the sub-transaction has not been
        /// started.
        /// </summary>
        public TransactionStatus Commit() => mStatus = TransactionStatus.Committed;
        public TransactionStatus RollBack()
        {
            for (int i = mDoc.mUndo.Count - 1; i >= mMark; i--) { mDoc.mUndo[i](); mDoc.mUndo.RemoveAt(i); }
            return mStatus = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (mStatus == TransactionStatus.Started) RollBack(); }
    }

    /// <summary>Groups transactions; rolling back the group is not journaled across them.</summary>
    public partial class TransactionGroup : IDisposable
    {
        TransactionStatus mStatus = TransactionStatus.Uninitialized;
        public TransactionGroup(Document doc) { }
        public TransactionGroup(Document doc, string name) { }
        public TransactionStatus Start() => mStatus = TransactionStatus.Started;
        public TransactionStatus Commit() => mStatus = TransactionStatus.Committed;
        /// <summary>
        /// Undoes nothing in this stub; Revit's TransactionGroup.RollBack undoes every transaction
        /// committed in the group.
        /// </summary>
        public TransactionStatus RollBack() => mStatus = TransactionStatus.RolledBack;
        public bool HasStarted() => mStatus == TransactionStatus.Started;
        public void Dispose() { }
    }

    public partial class FailureHandlingOptions
    {
        internal IFailuresPreprocessor mPreprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { mPreprocessor = p; return this; }
        /// <summary>
        /// The flag is ignored here; in Revit it decides whether failures are silently cleared
        /// after a rollback.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool b) => this;
    }
    public interface IFailuresPreprocessor { FailureProcessingResult PreprocessFailures(FailuresAccessor accessor); }
    public partial class FailuresAccessor
    {
        /// <summary>
        /// Always empty, and the next two calls do nothing, unlike Revit, which lists the failures
        /// posted in the transaction and lets them be deleted or resolved.
        /// </summary>
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
        public void DeleteWarning(FailureMessageAccessor m) { }
        public void ResolveFailure(FailureMessageAccessor m) { }
    }
    public partial class FailureMessageAccessor
    {
        /// <summary>
        /// Fixed at Warning here; Revit reports each failure's own severity.
        /// </summary>
        public FailureSeverity GetSeverity() => FailureSeverity.Warning;
    }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public abstract partial class Binding { }
    public abstract partial class ElementBinding : Binding { public CategorySet Categories { get; set; } = new CategorySet(); }
    public partial class InstanceBinding : ElementBinding { public InstanceBinding() { } public InstanceBinding(CategorySet c) { Categories = c; } }
    public partial class TypeBinding : ElementBinding { public TypeBinding() { } public TypeBinding(CategorySet c) { Categories = c; } }

    /// <summary>The document's parameter bindings: definition to the categories it is bound to.</summary>
    public partial class BindingMap : IEnumerable<Binding>
    {
        internal readonly Dictionary<Definition, ElementBinding> mMap = new Dictionary<Definition, ElementBinding>();
        Definition Find(Definition d) => mMap.Keys.FirstOrDefault(k => k == d || k.Name == d.Name && (!(k is ExternalDefinition a) || !(d is ExternalDefinition b) || a.GUID == b.GUID));
        public int Size => mMap.Count;
        public bool IsEmpty => mMap.Count == 0;
        public bool Contains(Definition d) => Find(d) != null;
        public bool Insert(Definition d, Binding b) => Insert(d, b, BuiltInParameterGroup.PG_DATA);
        public bool Insert(Definition d, Binding b, BuiltInParameterGroup g)
        {
            if (Contains(d)) return false;
            if (d.ParameterGroup == BuiltInParameterGroup.INVALID) d.ParameterGroup = g;
            mMap[d] = (ElementBinding)b; return true;
        }
        public bool ReInsert(Definition d, Binding b) => ReInsert(d, b, d.ParameterGroup);
        public bool ReInsert(Definition d, Binding b, BuiltInParameterGroup g) { var k = Find(d) ?? d; mMap.Remove(k); mMap[k] = (ElementBinding)b; return true; }
        public bool Remove(Definition d) { var k = Find(d); return k != null && mMap.Remove(k); }
        public Binding get_Item(Definition d) { var k = Find(d); return k == null ? null : mMap[k]; }
        [System.Runtime.CompilerServices.IndexerName("Items")] public Binding this[Definition d] => get_Item(d);
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(mMap.ToList());
        public IEnumerator<Binding> GetEnumerator() => mMap.Values.Cast<Binding>().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public partial class DefinitionBindingMap : BindingMap { }
    public partial class DefinitionBindingMapIterator : IDisposable
    {
        readonly List<KeyValuePair<Definition, ElementBinding>> mItems;
        int mPos = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, ElementBinding>> items) { mItems = items; }
        public bool MoveNext() => ++mPos < mItems.Count;
        public void Reset() => mPos = -1;
        public Definition Key => mItems[mPos].Key;
        public object Current => mItems[mPos].Value;
        public void Dispose() { }
    }
}
