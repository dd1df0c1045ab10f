/*
 * Forwards Revit application, document, dialog, file and view events to the objects registered
 * through registerEventHandler, through one shared instance that the static forwarder methods
 * reach. initApplicationEvents must run first: it subscribes the forwarders to the
 * UIControlledApplication and keeps that application so idling can be hooked and unhooked later.
 * Most forwarders call notifyEventHandlers with an EventType naming the event. Several first drop
 * family documents, and some wrap the call in an RrxContext for the affected document. Shared
 * state on the instance steers them: viewActivated records the active document that the export and
 * idling forwarders need, SuppressNotification mutes the saving forwarders, and SuppressDialogBox
 * lets dialogBoxShowing answer dialogs itself.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxApplication
{
    public partial class RrxApplicationEvents : IDisposable
    {
        /// <summary>
        /// Created by instance() on first use. Every static forwarder reads state and handlers
        /// through it, so handlers registered on a separately constructed instance never receive
        /// these events.
        /// </summary>
        private static RrxApplicationEvents mInstance = null;

        /// <summary>
        /// Read only by documentSaving and documentSavingAs. While it is true those two skip
        /// notification, but the Saved and SavedAs forwarders still notify.
        /// </summary>
        private bool mbSuppressNotification;
        /// <summary>
        /// While true, dialogBoxShowing overrides the result of every dialog except the task dialog
        /// whose id is RrxTaskDialog.
        /// </summary>
        private bool mbSuppressDialogBox;
        /// <summary>
        /// Set only by viewActivated. Until a view has been activated, fileExporting, fileExported
        /// and idling notify no handler.
        /// </summary>
        private Document mActiveDocument;
        /// <summary>
        /// Only grows: registerEventHandler appends, and an object added twice is called twice for
        /// each event.
        /// </summary>
        private readonly List<RrxIEvents> mEventHandlers = new List<RrxIEvents>();
        /// <summary>
        /// Kept so that the exact delegate subscribed to Idling can be removed later. It is null
        /// while idling is not hooked.
        /// </summary>
        private EventHandler<IdlingEventArgs> mEventHandlerIdle;
        /// <summary>
        /// Set by initApplicationEvents. Both idling registration methods depend on it.
        /// </summary>
        private UIControlledApplication mUiApp;

        public RrxApplicationEvents()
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
        /// disposing is true when called from Dispose(). Otherwise releaseResources is not called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                releaseResources();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Forwarded with no filtering. notifyEventHandlers still drops the call when the sender or
        /// args is null.
        /// </summary>
        public static void documentCreating(Object obj, DocumentCreatingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentCreating);
        }

        /// <summary>
        /// Null arguments, null documents and family documents reach no handler. Project documents
        /// are forwarded without an RrxContext.
        /// </summary>
        public static void documentCreated(Object obj, DocumentCreatedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {                    
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentCreated);
                }
            }
        }

        public static void documentOpening(Object obj, DocumentOpeningEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentOpening);
        }

        /// <summary>
        /// The handlers run inside an RrxContext for the opened document, which the using block
        /// disposes as soon as they return.
        /// </summary>
        public static void documentOpened(Object obj, DocumentOpenedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    using (RrxContext pRrxContext = new RrxContext(doc))
                    {
                        RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentOpened);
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
                    // Either suppression or a family document skips the notification, and in that
                    // case no RrxContext is created.
                    if(!RrxApplicationEvents.instance().mbSuppressNotification && !doc.IsFamilyDocument)
                    {
                        using (RrxContext pRrxContext = new RrxContext(doc))
                        {
                            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSaving);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike documentSaving, this is not muted by SuppressNotification, so a save made while
        /// suppressed still reports kDocumentSaved.
        /// </summary>
        public static void documentSaved(Object obj, DocumentSavedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSaved);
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
                    if (!RrxApplicationEvents.instance().mbSuppressNotification && !doc.IsFamilyDocument)
                    {
                        using (RrxContext pRrxContext = new RrxContext(doc))
                        {
                            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSavingAs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// As with documentSaved, suppression does not apply here; only null input and family
        /// documents are skipped.
        /// </summary>
        public static void documentSavedAs(Object obj, DocumentSavedAsEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if ((doc != null) && !doc.IsFamilyDocument)
                {
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSavedAs);
                }
            }
        }

        public static void documentSynchronizedWithCentral(Object obj, DocumentSynchronizedWithCentralEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizedWithCentral);
        }

        public static void documentSynchronizingWithCentral(Object obj, DocumentSynchronizingWithCentralEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizingWithCentral);
        }


        public static void documentPrinting(Object obj, DocumentPrintingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinting);
        }


        public static void documentPrinted(Object obj, DocumentPrintedEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinted);
        }


        public static void documentClosing(Object obj, DocumentClosingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentClosing);
        }

        public static void documentClosed(Object obj, DocumentClosedEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentClosed);
        }


        /// <summary>
        /// When RrxContext.currentContext() returns null, a context is opened for
        /// args.GetDocument() and closed after the handlers run. Otherwise the handlers run under
        /// the context that is already current. Family documents are not filtered here.
        /// </summary>
        public static void documentChanged(Object obj, DocumentChangedEventArgs args)
        {
            if (args != null)
            {
                if (RrxContext.currentContext() == null)
                {
                    using (RrxContext rrxContext = new RrxContext(args.GetDocument()))
                    {
                        RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentChanged);
                    }
                }
                else
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kDocumentChanged);

            }
        }

        /// <summary>
        /// Never calls notifyEventHandlers, so handlers do not see dialog events. With
        /// SuppressDialogBox false nothing is done and the dialog shows normally. With it true, a
        /// task dialog whose DialogId is RrxTaskDialog is left alone, and any other dialog, task
        /// dialog or not, gets OverrideResult(2) and is answered without user input.
        /// </summary>
        public static void dialogBoxShowing(Object obj, DialogBoxShowingEventArgs args)
        {
            if ((obj != null) && (args != null))
            {
                if (RrxApplicationEvents.instance().mbSuppressDialogBox)
                {
                    TaskDialogShowingEventArgs taskDialogFlag = args as TaskDialogShowingEventArgs;
                    if (taskDialogFlag != null)
                    {
                        if (taskDialogFlag.DialogId != "RrxTaskDialog")
                            args.OverrideResult(2);
                    }
                    else
                        args.OverrideResult(2);
                }
            }
        }

        public static void fileImporting(Object obj, FileImportingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileImporting);
        }


        public static void fileImported(Object obj, FileImportedEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileImported);
        }

        /// <summary>
        /// The context uses the document last recorded by viewActivated rather than anything taken
        /// from the export args. With no document recorded, the event is dropped.
        /// </summary>
        public static void fileExporting(Object obj, FileExportingEventArgs args)
        {
            if (RrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (RrxContext pRrxContext = new RrxContext(RrxApplicationEvents.instance().mActiveDocument))
                {
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileExporting);
                }
            }

        }

        public static void fileExported(Object obj, FileExportedEventArgs args)
        {
            if (RrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (RrxContext pRrxContext = new RrxContext(RrxApplicationEvents.instance().mActiveDocument))
                {
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kFileExported);
                }
            }

        }
        public static void applicationClosing(Object obj, ApplicationClosingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kApplicationClosing);
        }

        public static void viewActivating(Object obj, ViewActivatingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewActivating);
        }

        /// <summary>
        /// Records args.Document before notifying, so the handlers and later export and idling
        /// events see the newly active document.
        /// </summary>
        public static void viewActivated(Object obj, ViewActivatedEventArgs args)
        {
            if (args != null)
            {
                RrxApplicationEvents.instance().mActiveDocument = args.Document;
                RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewActivated);
            }
        }
        public static void viewPrinting(Object obj, ViewPrintingEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewPrinting);
        }

        public static void viewPrinted(Object obj, ViewPrintedEventArgs args)
        {
            RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kViewPrinted);
        }

        /// <summary>
        /// Runs on every idle while hooked by registerIdlingEventHandler, and opens and disposes an
        /// RrxContext on the active document each time.
        /// </summary>
        public static void idling(Object obj, IdlingEventArgs args)
        {
            if (RrxApplicationEvents.instance().mActiveDocument != null)
            {
                using (RrxContext pRrxContext = new RrxContext(RrxApplicationEvents.instance().mActiveDocument))
                {
                    RrxApplicationEvents.instance().notifyEventHandlers(obj, args, EventType.kIdling);
                }
            }
        }

        /// <summary>
        /// Returns kInvalidInput without subscribing anything when pApp is null. Each call adds the
        /// forwarders again, so calling it twice makes every subscribed forwarder run twice per
        /// event.
        /// </summary>
        public ResultStatus initApplicationEvents(UIControlledApplication pApp)
        {
            if (pApp == null)
            {
                return ResultStatus.kInvalidInput;
            }

            pApp.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(RrxApplicationEvents.documentCreated);
            pApp.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(RrxApplicationEvents.documentOpened);
            pApp.ControlledApplication.DocumentSaving += new EventHandler<DocumentSavingEventArgs>(RrxApplicationEvents.documentSaving);
            pApp.ControlledApplication.DocumentSavingAs += new EventHandler<DocumentSavingAsEventArgs>(RrxApplicationEvents.documentSavingAs);
            pApp.ControlledApplication.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(RrxApplicationEvents.documentSynchronizedWithCentral);
            pApp.ControlledApplication.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(RrxApplicationEvents.documentSynchronizingWithCentral);
            pApp.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(RrxApplicationEvents.documentClosing);
            pApp.ControlledApplication.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(RrxApplicationEvents.documentChanged);
            pApp.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(RrxApplicationEvents.dialogBoxShowing);
            pApp.ControlledApplication.FileExporting += new EventHandler<FileExportingEventArgs>(RrxApplicationEvents.fileExporting);
            pApp.ControlledApplication.FileExported += new EventHandler<FileExportedEventArgs>(RrxApplicationEvents.fileExported);

            pApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(RrxApplicationEvents.viewActivated);
            mUiApp = pApp;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Null is rejected with kInvalidInput. Otherwise the handler is appended and is called
        /// after all earlier ones.
        /// </summary>
        public ResultStatus registerEventHandler(RrxIEvents obj)
        {
            if (obj == null)
            {
                return ResultStatus.kInvalidInput;
            }
            mEventHandlers.Add(obj);
            return ResultStatus.kOk;
            
        }

        /// <summary>
        /// Hooks the idling forwarder to the application the events were initialised with, once
        /// (unhooked first, so a handler kept from an earlier application does not stand for it):
        /// the handlers get the next idle.
        /// </summary>
        public ResultStatus registerIdlingEventHandler()
        {
            if (mUiApp == null)
            {
                return ResultStatus.kNullReference;
            }
            if (mEventHandlerIdle == null)
            {
                mEventHandlerIdle = new EventHandler<IdlingEventArgs>(RrxApplicationEvents.idling);
            }
            mUiApp.Idling -= mEventHandlerIdle;
            mUiApp.Idling += mEventHandlerIdle;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Unhooks the idling forwarder once the handlers have nothing more to do at idle.
        /// </summary>
        public ResultStatus unregisterIdlingEventHandler()
        {
            if (mUiApp != null && mEventHandlerIdle != null)
            {
                mUiApp.Idling -= mEventHandlerIdle;
            }
            // Cleared even when mUiApp is null, so the next registerIdlingEventHandler builds a
            // new delegate.
            mEventHandlerIdle = null;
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
            // The count is read once, so a handler registered from inside onEvent is not called
            // until the next event.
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
        /// Creates the shared instance on the first call; later calls return the same object.
        /// </summary>
        public static RrxApplicationEvents instance()
        {
            if (mInstance == null)
            {
                mInstance = new RrxApplicationEvents();
                if (mInstance == null)
                {
                    return null;
                }
            }
            return mInstance;
        }
    }
}
