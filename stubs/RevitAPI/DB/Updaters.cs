// Revit API stand-in: dynamic model updaters (IUpdater, UpdaterRegistry, triggers, UpdaterData).
// On Transaction.Commit the registry runs every enabled updater whose trigger matches a change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    public partial class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid) { AddInId = addInId; Guid = guid; }
        public AddInId AddInId { get; }
        public Guid Guid { get; }
        public Guid GetGUID() => Guid;
        public override bool Equals(object o) => o is UpdaterId u && u.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    /// <summary>Kinds of change an updater is triggered by.</summary>
    public partial class ChangeType
    {
        internal enum Kind { Any, Addition, Deletion, Geometry }
        internal Kind mKind;
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeGeometry() => new ChangeType { mKind = ChangeType.Kind.Geometry };
    }

    public partial class UpdaterData
    {
        readonly Document mDoc;
        readonly ICollection<ElementId> mAdded, mModified, mDeleted;
        internal UpdaterData(Document doc, ICollection<ElementId> a, ICollection<ElementId> m, ICollection<ElementId> d) { mDoc = doc; mAdded = a; mModified = m; mDeleted = d; }
        public Document GetDocument() => mDoc;
        public ICollection<ElementId> GetAddedElementIds() => mAdded;
        public ICollection<ElementId> GetModifiedElementIds() => mModified;
        public ICollection<ElementId> GetDeletedElementIds() => mDeleted;
    }

    public static partial class UpdaterRegistry
    {
        sealed class Entry
        {
            public IUpdater Updater; public bool Enabled = true; public Document Doc;
            public readonly List<(ElementFilter filter, ChangeType type)> Triggers = new List<(ElementFilter, ChangeType)>();
        }
        static readonly List<Entry> sEntries = new List<Entry>();
        static Entry Find(UpdaterId id) => sEntries.FirstOrDefault(e => e.Updater.GetUpdaterId().Equals(id));
        public static void RegisterUpdater(IUpdater u) => RegisterUpdater(u, false);
        /// <summary>
        /// The optional flag is ignored in this stub; in Revit it decides whether documents that
        /// used the updater warn when it is missing.
        /// </summary>
        public static void RegisterUpdater(IUpdater u, bool isOptional)
        {
            if (Find(u.GetUpdaterId()) != null) throw new Exceptions.ArgumentException("The updater is already registered.");
            sEntries.Add(new Entry { Updater = u });
        }
        public static void RegisterUpdater(IUpdater u, Document doc) => RegisterUpdater(u, doc, false);
        public static void RegisterUpdater(IUpdater u, Document doc, bool isOptional)
        {
            if (Find(u.GetUpdaterId()) != null) throw new Exceptions.ArgumentException("The updater is already registered.");
            sEntries.Add(new Entry { Updater = u, Doc = doc });
        }
        public static void UnregisterUpdater(UpdaterId id) => sEntries.RemoveAll(e => e.Updater.GetUpdaterId().Equals(id));
        /// <summary>
        /// The document is ignored, so this removes the registration for every document, unlike
        /// Revit, which unregisters it only for the given document.
        /// </summary>
        public static void UnregisterUpdater(UpdaterId id, Document doc) => UnregisterUpdater(id);
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType type) => Find(id)?.Triggers.Add((filter, type));
        /// <summary>
        /// The document argument is ignored here, so the trigger applies wherever the updater runs,
        /// unlike Revit, which limits the trigger to that document.
        /// </summary>
        public static void AddTrigger(UpdaterId id, Document doc, ElementFilter filter, ChangeType type) => Find(id)?.Triggers.Add((filter, type));
        public static void AddTrigger(UpdaterId id, Document doc, ICollection<ElementId> ids, ChangeType type)
        { var set = new HashSet<ElementId>(ids); Find(id)?.Triggers.Add((new ExclusionFilterInverse(set), type)); }

        sealed class ExclusionFilterInverse : ElementFilter
        {
            readonly HashSet<ElementId> mIds;
            public ExclusionFilterInverse(HashSet<ElementId> ids) : base(false) { mIds = ids; }
            protected override bool Test(Element e) => mIds.Contains(e.Id);
        }

        /// <summary>Runs the updaters triggered by the open transaction's changes.</summary>
        internal static void Run(Document doc)
        {
            foreach (var e in sEntries.ToList())
            {
                if (!e.Enabled || (e.Doc != null && e.Doc != doc)) continue;
                var added = new List<ElementId>(); var modified = new List<ElementId>(); var deleted = new List<ElementId>();
                foreach (var (filter, type) in e.Triggers)
                {
                    bool any = type.mKind == ChangeType.Kind.Any;
                    if (any || type.mKind == ChangeType.Kind.Addition)
                        added.AddRange(doc.mAdded.Where(i => doc.GetElement(i) is Element x && filter.PassesFilter(x) && !added.Contains(i)));
                    // A geometry trigger takes the elements whose location, shape or type changed.
                    var changed = any ? doc.mModified : type.mKind == ChangeType.Kind.Geometry ? doc.mGeometryChanged : new HashSet<ElementId>();
                    modified.AddRange(changed.Where(i => doc.mModified.Contains(i) && doc.GetElement(i) is Element x && filter.PassesFilter(x) && !modified.Contains(i)));
                    if (any || type.mKind == ChangeType.Kind.Deletion)
                        deleted.AddRange(doc.mDeleted.Where(i => !deleted.Contains(i)));
                }
                if (added.Count + modified.Count + deleted.Count > 0) e.Updater.Execute(new UpdaterData(doc, added, modified, deleted));
            }
        }
    }
}
