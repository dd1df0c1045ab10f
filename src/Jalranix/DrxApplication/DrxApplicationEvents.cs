/*
 * Receives Revit application and UI events in static handlers and passes each one, tagged with an
 * EventType, to every DrxIEvents object registered on the single shared instance.
 * initApplicationEvents attaches the handlers it lists to the UIControlledApplication, and
 * registerEventHandler fills the listener list that notifyEventHandlers walks. Several handlers
 * skip family documents or wrap the dispatch in a DrxContext for the document concerned.
 * viewActivated records the active document, and fileExporting, fileExported and idling use it to
 * build their context, so they reach no listener until a view has been activated.
 * SuppressNotification stops the saving notifications, and SuppressDialogBox makes
 * dialogBoxShowing override dialog results.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxApplication
{
    public partial class DrxApplicationEvents : IDisposable
    {
        /// <summary>
        /// Created on the first call to instance(); every static handler reaches its state through
        /// that one object.
        /// </summary>
        private static DrxApplicationEvents mInstance = null;

        /// <summary>
        /// While true, documentSaving and documentSavingAs reach no listener; set through
        /// SuppressNotification.
        /// </summary>
        private bool mbSuppressNotification;
        /// <summary>
        /// While true, dialogBoxShowing overrides the result of each showing dialog except the
        /// add-in's own task dialog; set through SuppressDialogBox.
        /// </summary>
        private bool mbSuppressDialogBox;
        /// <summary>
        /// Document of the last activated view, written by viewActivated; fileExporting,
        /// fileExported and idling dispatch only while it is non-null, because their args give them
        /// no document of their own.
        /// </summary>
        private Document mActiveDocument;
        /// <summary>
        /// Listeners in registration order; registerEventHandler does not check for duplicates, so
        /// an object added twice is called twice per event.
        /// </summary>
        private readonly List<DrxIEvents> mEventHandlers = new List<DrxIEvents>();
        private EventHandler<IdlingEventArgs> mEventHandlerIdle;
        /// <summary>
        /// The application given to initApplicationEvents, kept after its events are subscribed.
        /// </summary>
        private UIControlledApplication mUiApp;

        public DrxApplicationEvents()
        {
              mbSuppressNotification = false;
              mbSuppressDialogBox = false;
              mActiveDocument = null;
              mEventHandlerIdle = null;
              mUiApp = null;

        }

        private void releaseResources()
        {
            
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are released only when called from
        /// Dispose(), not from a finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                releaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            // No finalizer work is left once Dispose has run.
            GC.SuppressFinalize(this);
        }

        public static void documentCreating(Object obj, DocumentCreatingEventArgs args)
        {
            // Forwarded as is; a null sender or args is turned away inside notifyEventHandlers.
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentCreating);
        }

        public static void documentCreated(Object obj, DocumentCreatedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                // A null document or a family document produces no notification.
                if ((doc != null) && !doc.IsFamilyDocument)
                {                    
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentCreated);
                }
            }
        }

        public static void documentOpening(Object obj, DocumentOpeningEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentOpening);
        }

        /// <summary>
        /// Handlers run inside an DrxContext for the opened document, and the context is disposed
        /// once they return.
        /// </summary>
        public static void documentOpened(Object obj, DocumentOpenedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    using (DrxContext pRrxContext = new DrxContext(doc))
                    {
                        DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentOpened);
                    }
                }
            }
        }

        public static void documentSaving(Object obj, DocumentSavingEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;

                if (doc != null)
                {
                    // The null checks come first, so args.Document is never read from null args;
                    // then suppression and family documents both stop the dispatch.
                    if(!DrxApplicationEvents.instance().mbSuppressNotification && !doc.IsFamilyDocument)
                    {
                        using (DrxContext pRrxContext = new DrxContext(doc))
                        {
                            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSaving);
                        }
                    }
                }
            }
        }

        public static void documentSaved(Object obj, DocumentSavedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSaved);
                }
            }
        }

        public static void documentSavingAs(Object obj, DocumentSavingAsEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;

                if (doc != null)
                {
                    // Same rule as documentSaving: no dispatch while SuppressNotification is set
                    // or for family documents.
                    if (!DrxApplicationEvents.instance().mbSuppressNotification && !doc.IsFamilyDocument)
                    {
                        using (DrxContext pRrxContext = new DrxContext(doc))
                        {
                            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSavingAs);
                        }
                    }
                }
            }
        }

        public static void documentSavedAs(Object obj, DocumentSavedAsEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                // Saved and SavedAs are not affected by SuppressNotification, only by the
                // family-document check.
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSavedAs);
                }
            }
        }

        public static void documentSynchronizedWithCentral(Object obj, DocumentSynchronizedWithCentralEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizedWithCentral);
        }

        public static void documentSynchronizingWithCentral(Object obj, DocumentSynchronizingWithCentralEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizingWithCentral);
        }


        public static void documentPrinting(Object obj, DocumentPrintingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinting);
        }


        public static void documentPrinted(Object obj, DocumentPrintedEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinted);
        }


        public static void documentClosing(Object obj, DocumentClosingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentClosing);
        }

        public static void documentClosed(Object obj, DocumentClosedEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentClosed);
        }


        public static void documentChanged(Object obj, DocumentChangedEventArgs args)
        {
            if (args != null)
            {
                // A change made while a DrxContext is already current, such as one raised from
                // inside another handler's context, reuses that context instead of opening a
                // second one for the changed document.
                if (DrxContext.currentContext() == null)
                {
                    using (DrxContext rrxContext = new DrxContext(args.GetDocument()))
                    {
                        DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentChanged);
                    }
                }
                else
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentChanged);

            }
        }

        public static void dialogBoxShowing(Object obj, DialogBoxShowingEventArgs args)
        {
            // Both the sender and the args must be non-null before the suppression flag is even
            // read.
            if ((obj != null) && (args != null))
            {
                if (DrxApplicationEvents.instance().mbSuppressDialogBox)
                {
                    TaskDialogShowingEventArgs taskDialogFlag = args as TaskDialogShowingEventArgs;
                    // Task dialogs are told apart from other dialogs so the add-in's own one can
                    // stay open.
                    if (taskDialogFlag != null)
                    {
                        // Only the task dialog whose DialogId is "DrxTaskDialog" keeps its normal
                        // behaviour; any other task dialog gets its result overridden.
                        if (taskDialogFlag.DialogId != "DrxTaskDialog")
                            args.OverrideResult(2);
                    }
                    else
                        args.OverrideResult(2);
                }
            }
        }

        public static void fileImporting(Object obj, FileImportingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileImporting);
        }


        public static void fileImported(Object obj, FileImportedEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileImported);
        }

        public static void fileExporting(Object obj, FileExportingEventArgs args)
        {
            // Export args carry no document, so the context is built from the document recorded by
            // viewActivated; before any view activation nothing is dispatched.
            if (DrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (DrxContext pRrxContext = new DrxContext(DrxApplicationEvents.instance().mActiveDocument))
                {
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileExporting);
                }
            }

        }

        public static void fileExported(Object obj, FileExportedEventArgs args)
        {
            if (DrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (DrxContext pRrxContext = new DrxContext(DrxApplicationEvents.instance().mActiveDocument))
                {
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileExported);
                }
            }

        }
        public static void applicationClosing(Object obj, ApplicationClosingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kApplicationClosing);
        }

        public static void viewActivating(Object obj, ViewActivatingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewActivating);
        }

        public static void viewActivated(Object obj, ViewActivatedEventArgs args)
        {
            if (args != null)
            {
                // Stored before notifying, and stored even when args.Document is null, which then
                // stops fileExporting, fileExported and idling from dispatching until another view
                // is activated.
                DrxApplicationEvents.instance().mActiveDocument = args.Document;
                DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewActivated);
            }
        }
        public static void viewPrinting(Object obj, ViewPrintingEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewPrinting);
        }

        public static void viewPrinted(Object obj, ViewPrintedEventArgs args)
        {
            DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewPrinted);
        }

        public static void idling(Object obj, IdlingEventArgs args)
        {
            // Same guard as the export handlers: no active document, no dispatch.
            if (DrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (DrxContext pRrxContext = new DrxContext(DrxApplicationEvents.instance().mActiveDocument))
                {
                    DrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kIdling);
                }
            }
        }

        /// <summary>
        /// Call once per application: each call subscribes the handlers again, and a handler
        /// subscribed twice runs twice, so every listener would see each event twice.
        /// </summary>
        public ResultStatus initApplicationEvents(UIControlledApplication pApp)
        {
            if (pApp == null)
            {
                // Nothing is subscribed when the application is null.
                return ResultStatus.kInvalidInput;
            }

            pApp.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(DrxApplicationEvents.documentCreated);
            pApp.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(DrxApplicationEvents.documentOpened);
            pApp.ControlledApplication.DocumentSaving += new EventHandler<DocumentSavingEventArgs>(DrxApplicationEvents.documentSaving);
            pApp.ControlledApplication.DocumentSavingAs += new EventHandler<DocumentSavingAsEventArgs>(DrxApplicationEvents.documentSavingAs);
            pApp.ControlledApplication.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(DrxApplicationEvents.documentSynchronizedWithCentral);
            pApp.ControlledApplication.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(DrxApplicationEvents.documentSynchronizingWithCentral);
            pApp.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(DrxApplicationEvents.documentClosing);
            pApp.ControlledApplication.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(DrxApplicationEvents.documentChanged);
            // DialogBoxShowing and ViewActivated are events of the UI application itself, the rest
            // belong to its ControlledApplication.
            pApp.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(DrxApplicationEvents.dialogBoxShowing);
            pApp.ControlledApplication.FileExporting += new EventHandler<FileExportingEventArgs>(DrxApplicationEvents.fileExporting);
            pApp.ControlledApplication.FileExported += new EventHandler<FileExportedEventArgs>(DrxApplicationEvents.fileExported);

            pApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(DrxApplicationEvents.viewActivated);
            mUiApp = pApp;

            return ResultStatus.kOk;
        }

        public ResultStatus registerEventHandler(DrxIEvents obj)
        {
            if (obj == null)
            {
                // A null listener is refused and the list stays unchanged.
                return ResultStatus.kInvalidInput;
            }
            mEventHandlers.Add(obj);
            return ResultStatus.kOk;
            
        }

        public ResultStatus registerIdlingEventHandler()
        {
            return ResultStatus.kOk;
        }

        public ResultStatus unregisterIdlingEventHandler()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Passes the event to every registered handler in registration order. Each handler runs
        /// in its own try block, so one that throws does not stop the rest; the handlers' results
        /// are not collected. A null sender or null args reach no handler.
        /// </summary>
        public ResultStatus notifyEventHandlers(Object obj, EventArgs args, EventType eventType)
        {
            if (obj == null) return ResultStatus.kInvalidInput;
            if (args == null) return ResultStatus.kInvalidInput;
            // The count is read once, so a listener registered by another listener during dispatch
            // is first called on the next event.
            int count = mEventHandlers.Count;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    mEventHandlers[i].onEvent(obj, args, eventType);
                }
                catch (Exception)
                {
                }
            }
            return ResultStatus.kOk;
        }

        public bool SuppressNotification
        {
            set { mbSuppressNotification = value; }
            get { return mbSuppressNotification; }
        }

        public bool SuppressDialogBox
        {
            set{ mbSuppressDialogBox = value;}
            get{ return mbSuppressDialogBox;}
        }


        /// <summary>
        /// Lazily creates the shared object; there is no locking, so the first call is expected on
        /// the thread that raises the events.
        /// </summary>
        public static DrxApplicationEvents instance()
        {
            if (mInstance == null)
            {
                mInstance = new DrxApplicationEvents();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }
    }
}
