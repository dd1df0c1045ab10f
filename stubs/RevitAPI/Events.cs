// Revit API stand-in: Autodesk.Revit.DB.Events and Autodesk.Revit.UI.Events event arguments.
// The stand-in application raises them when a document is opened, changed, saved or closed.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Cancelled = -1, Succeeded = 0, Failed = 1 }
    public enum UndoOperation { TransactionCommitted, TransactionUndone, TransactionRedone, TransactionRolledBack, TransactionGroupRolledBack }

    public partial class RevitAPIEventArgs : EventArgs
    {
        bool mCancelled;
        public bool Cancellable { get; internal set; }
        public bool IsCancelled() => mCancelled;
        public void Cancel() { if (Cancellable) mCancelled = true; }
    }
    public partial class RevitAPIPreEventArgs : RevitAPIEventArgs { public RevitAPIPreEventArgs() { Cancellable = true; } }
    public partial class RevitAPIPostEventArgs : RevitAPIEventArgs { public RevitAPIEventStatus Status { get; internal set; } }
    public partial class RevitAPIPreDocEventArgs : RevitAPIPreEventArgs { public Document Document { get; internal set; } }
    public partial class RevitAPIPostDocEventArgs : RevitAPIPostEventArgs { public Document Document { get; internal set; } }
    public partial class PostDocEventArgs : RevitAPIPostDocEventArgs { }

    public partial class DocumentCreatingEventArgs : RevitAPIPreEventArgs { }
    public partial class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentOpeningEventArgs : RevitAPIPreEventArgs { public string PathName { get; internal set; } }
    public partial class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { }
    public partial class DocumentSavedEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs { public string PathName { get; internal set; } }
    public partial class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreDocEventArgs { }
    public partial class DocumentSynchronizedWithCentralEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentPrintingEventArgs : RevitAPIPreDocEventArgs { }
    public partial class DocumentPrintedEventArgs : RevitAPIPostDocEventArgs { }
    public partial class DocumentClosingEventArgs : RevitAPIPreDocEventArgs { public int DocumentId => Document?.GetHashCode() ?? 0; }
    public partial class DocumentClosedEventArgs : RevitAPIPostEventArgs { public int DocumentId { get; internal set; } }
    public partial class FileImportingEventArgs : RevitAPIPreDocEventArgs { public string Path { get; internal set; } }
    public partial class FileImportedEventArgs : RevitAPIPostDocEventArgs { public string Path { get; internal set; } }
    public partial class FileExportingEventArgs : RevitAPIPreDocEventArgs { public string Path { get; internal set; } }
    public partial class FileExportedEventArgs : RevitAPIPostDocEventArgs { public string Path { get; internal set; } }
    public partial class ViewPrintingEventArgs : RevitAPIPreDocEventArgs { public View View { get; internal set; } }
    public partial class ViewPrintedEventArgs : RevitAPIPostDocEventArgs { public View View { get; internal set; } }
    public partial class FailuresProcessingEventArgs : RevitAPIPreDocEventArgs
    {
        public FailuresAccessor GetFailuresAccessor() => new FailuresAccessor();
        /// <summary>
        /// This stub ignores the result, so failure processing never rolls back or continues
        /// because of it; in Revit the value decides how the transaction proceeds.
        /// </summary>
        public void SetProcessingResult(FailureProcessingResult r) { }
    }

    public partial class DocumentChangedEventArgs : RevitAPIPostDocEventArgs
    {
        readonly ICollection<ElementId> mAdded, mModified, mDeleted;
        internal DocumentChangedEventArgs(Document doc, string name, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        { Document = doc; mAdded = added; mModified = modified; mDeleted = deleted; mNames = new List<string> { name }; }
        readonly IList<string> mNames;
        public Document GetDocument() => Document;
        public ICollection<ElementId> GetAddedElementIds() => mAdded;
        public ICollection<ElementId> GetModifiedElementIds() => mModified;
        public ICollection<ElementId> GetDeletedElementIds() => mDeleted;
        public ICollection<ElementId> GetAddedElementIds(ElementFilter f) => Filter(mAdded, f);
        public ICollection<ElementId> GetModifiedElementIds(ElementFilter f) => Filter(mModified, f);
        ICollection<ElementId> Filter(ICollection<ElementId> ids, ElementFilter f)
        { var r = new List<ElementId>(); foreach (var i in ids) { var e = Document.GetElement(i); if (e != null && f.PassesFilter(e)) r.Add(i); } return r; }
        /// <summary>
        /// Always TransactionCommitted here; in Revit, undo, redo and rollback report their own
        /// operation.
        /// </summary>
        public UndoOperation Operation => UndoOperation.TransactionCommitted;
    }
}

namespace Autodesk.Revit.UI.Events
{
    using Autodesk.Revit.DB.Events;
    public partial class IdlingEventArgs : RevitAPIEventArgs
    {
    }
    public partial class ViewActivatingEventArgs : RevitAPIPreEventArgs
    {
        public DB.View CurrentActiveView { get; internal set; }
        public DB.View NewActiveView { get; internal set; }
        public DB.Document Document => NewActiveView?.Document;
    }
    public partial class ViewActivatedEventArgs : RevitAPIPostEventArgs
    {
        public DB.View CurrentActiveView { get; internal set; }
        public DB.View PreviousActiveView { get; internal set; }
        public DB.Document Document => CurrentActiveView?.Document;
    }
    public partial class DialogBoxShowingEventArgs : RevitAPIPreEventArgs
    {
        public string DialogId { get; internal set; } = "";
        internal int? mResult;
        /// <summary>Dismisses the dialog with this result instead of showing it.</summary>
        public bool OverrideResult(int result) { mResult = result; return true; }
    }
    public partial class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs { public string Message { get; internal set; } = ""; }
    public partial class ApplicationClosingEventArgs : RevitAPIPreEventArgs { }
}
