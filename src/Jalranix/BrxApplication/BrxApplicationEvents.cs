using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxApplication
{
    /// <summary>
    /// Implementation of application event-handling.
    /// </summary>
    public class BrxApplicationEvents : IDisposable
    {
        public BrxApplicationEvents()
        {
            mbSuppressNotification = false;
            mbSuppressDialogBox = false;
            mActiveDocument = null;
            mEventHandlerIdle = null;
            mUiApp = null;
        }

        /// <summary>
        /// set to true to cause events to be ignored
        /// </summary>
        public bool SuppressNotification
        {
            get { return mbSuppressNotification; }
            set { mbSuppressNotification = value; }
        }
        public bool SuppressDialogBox
        {
            get { return mbSuppressDialogBox; }
            set { mbSuppressDialogBox = value; }
        }
        /// <summary>
        /// All the dialog box identifiers recorded while dialog boxes are not suppressed
        /// This can then be used to handle these dialogs properly
        /// </summary>
        public List<String> DialogBoxesShowed
        {
            get { return mDialogBoxesShowed; }
        }
        public Document ActiveDocument
        {
            get { return mActiveDocument; }
        }

        // singleton pattern
        public static BrxApplicationEvents instance()
        {
            // Lazy creation without locking; this relies on Revit calling add-in events on a
            // single thread.
            if (mInstance == null)
            {
                mInstance = new BrxApplicationEvents();
                if (mInstance == null)
                    return null;
            }
            return mInstance;
        }

        /// <summary>
        /// The standard dispose pattern; disposing does not detach the event handlers added in
        /// initApplicationEvents.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Revit API event handlers
        /// <summary>
        /// Revit API failure processing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Failure messages and associated info.</param>
        public static void doFailureProcessing(object sender, FailuresProcessingEventArgs args)
        {
            // When warnings are not disabled, failures are left for Revit's normal handling and
            // nothing is deleted or resolved here.
            if (BrxExternalCommand.isWarningsDisabled() == false)
            {// no deleting of elements which are failing. set this code as is
                args.SetProcessingResult(FailureProcessingResult.Continue);
                return;
            }

            // The accessor and its message list belong to this one processing pass and should not
            // be cached across events.
            FailuresAccessor fa = args.GetFailuresAccessor(); //may need to call this function repeatedly
            IList<FailureMessageAccessor> failures = fa.GetFailureMessages();
            bool resolvedError = false;

            foreach (FailureMessageAccessor f in failures)
            {// See what we receive is a warning.
                FailureSeverity fsev = f.GetSeverity();
                if (fsev == FailureSeverity.Warning)
                {   // drop the warning
                    // Only warnings can be deleted; errors reaching DeleteWarning would not be
                    // accepted, which is why severity is checked first.
                    fa.DeleteWarning(f);
                }
                else if (fsev == FailureSeverity.Error)
                {
                    // Errors are resolved with their default resolution rather than deleted; a
                    // failure that has no resolution can make this call throw.
                    fa.ResolveFailure(f);
                    args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                    resolvedError = true;
                }
            }

            // Continue is reported only when no error was resolved, so a ProceedWithCommit set
            // inside the loop is kept.
            if (!resolvedError)
                args.SetProcessingResult(FailureProcessingResult.Continue);
        }

        /// <summary>
        /// Revit API document creating event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document creating event info.</param>
        public static void documentCreating(object obj, DocumentCreatingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentCreating);
        }

        /// <summary>
        /// Revit API document created event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document created event info.</param>
        public static void documentCreated(object obj, DocumentCreatedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    // Family documents are skipped, so listeners only hear about project documents
                    // for created, opened, saving, saved and save-as events.
                    if (!doc.IsFamilyDocument)
                    {
                        instance().notifyEventHandlers(obj, args, EventType.kDocumentCreated);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document about to open event handler.  Should be
        /// registered with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document about to open event info.</param>
        public static void documentOpening(object obj, DocumentOpeningEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentOpening);
        }

        /// <summary>
        /// Revit API document opened event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document opened event info.</param>
        public static void documentOpened(object obj, DocumentOpenedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    if (!doc.IsFamilyDocument)
                    {
                        using (BrxContext tmpCurDocScope = new BrxContext(doc))
                        {
                            instance().notifyEventHandlers(obj, args, EventType.kDocumentOpened);
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document saving event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document saving event info.</param>
        public static void documentSaving(object obj, DocumentSavingEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    // Suppression is checked here and again inside notifyEventHandlers, so while
                    // it is set no BrxContext is created for the save.
                    bool suppress = instance().mbSuppressNotification;
                    if (!suppress)
                    {
                        if (!doc.IsFamilyDocument)
                        {
                            using (BrxContext tmpCurDocScope = new BrxContext(doc))
                            {
                                instance().notifyEventHandlers(obj, args, EventType.kDocumentSaving);
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document saved event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document saved event info.</param>
        public static void documentSaved(object obj, DocumentSavedEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    if (!doc.IsFamilyDocument)
                    {
                        instance().notifyEventHandlers(obj, args, EventType.kDocumentSaved);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document saving as event handler.  Should be
        /// registered with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document saving as event info.</param>
        public static void documentSavingAs(object obj, DocumentSavingAsEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    bool suppress = instance().mbSuppressNotification;
                    if (!suppress)
                    {
                        if (!doc.IsFamilyDocument)
                        {
                            using (BrxContext tmpCurDocScope = new BrxContext(doc))
                            {
                                instance().notifyEventHandlers(obj, args, EventType.kDocumentSavingAs);
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document saved as event handler.  Should be
        /// registered with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document saved as event info.</param>
        public static void documentSavedAs(object obj, DocumentSavedAsEventArgs args)
        {
            if (args != null)
            {
                Document doc = args.Document;
                if (doc != null)
                {
                    if (!doc.IsFamilyDocument)
                    {
                        instance().notifyEventHandlers(obj, args, EventType.kDocumentSavedAs);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Revit API document after synchronizing with central
        /// event handler.  Should be
        /// registered with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document after synchronizing with central
        /// event info.</param>
        public static void documentSynchronizedWithCentral(object obj, DocumentSynchronizedWithCentralEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizedWithCentral);
        }

        /// <summary>
        /// Revit API document synchronizing with central event handler.
        /// Should be registered with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document synchronizing with central
        /// event info.</param>
        public static void documentSynchronizingWithCentral(object obj, DocumentSynchronizingWithCentralEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentSynchronizingWithCentral);
        }

        /// <summary>
        /// Revit API document printing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document printing event info.</param>
        public static void documentPrinting(object obj, DocumentPrintingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinting);
        }

        /// <summary>
        /// Revit API document printed event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document printed event info.</param>
        public static void documentPrinted(object obj, DocumentPrintedEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentPrinted);
        }

        /// <summary>
        /// Revit API document closing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document closing event info.</param>
        public static void documentClosing(Object obj, DocumentClosingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentClosing);
        }

        /// <summary>
        /// Revit API document closed event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document closed event info.</param>
        public static void documentClosed(Object obj, DocumentClosedEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kDocumentClosed);
        }

        /// <summary>
        /// Revit API document changed event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Document changed event info.</param>
        public static void documentChanged(Object obj, DocumentChangedEventArgs args)
        {
            if (args != null)
            {
                // DocumentChanged has no Document property, so the document comes from
                // GetDocument(); the context is disposed when the handlers return.
                using (BrxContext tmpCurDocScope = new BrxContext(args.GetDocument()))
                {
                    instance().notifyEventHandlers(obj, args, EventType.kDocumentChanged);
                }
            }
        }

        /// <summary>
        /// Revit API dialog box showing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Dialog box showing event info.</param>
        public static void dialogBoxShowing(Object obj, DialogBoxShowingEventArgs args)
        {
            if (obj != null && args != null)
            {
                // While suppressed, every dialog is cancelled and its id is not recorded, so
                // DialogBoxesShowed only lists dialogs shown while dialogs were allowed.
                if (instance().SuppressDialogBox)
                {
                    args.OverrideResult((int)System.Windows.Forms.DialogResult.Cancel);
                }
                else
                {
                    // record every dialog id that is shown
                    instance().mDialogBoxesShowed.Add(args.DialogId);
                }
            }
        }

        /// <summary>
        /// Revit API importer loading event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Importer loading event info.</param>
        public static void fileImporting(Object obj, FileImportingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kFileImporting);
        }

        /// <summary>
        /// Revit API importer loaded event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Importer loaded event info.</param>
        public static void fileImported(Object obj, FileImportedEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kFileImported);
        }

        /// <summary>
        /// Revit API exporter loading event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Exporter loading event info.</param>
        public static void fileExporting(Object obj, FileExportingEventArgs args)
        {
            // Export event args are not read for a document here; the document of the last
            // activated view is used for the context instead.
            using (BrxContext tmpCurDocScope = new BrxContext(instance().mActiveDocument))
            {
                instance().notifyEventHandlers(obj, args, EventType.kFileExporting);
            }
        }

        /// <summary>
        /// Revit API exporter loaded event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Exporter loaded event info.</param>
        public static void fileExported(Object obj, FileExportedEventArgs args)
        {
            using (BrxContext tmpCurDocScope = new BrxContext(instance().mActiveDocument))
            {
                instance().notifyEventHandlers(obj, args, EventType.kFileExported);
            }
        }

        /// <summary>
        /// Revit API application closing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">Application closing event info.</param>
        public static void applicationClosing(object obj, ApplicationClosingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kApplicationClosing);
        }

        /// <summary>
        /// Revit API view activating event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">View activating event info.</param>
        public static void viewActivating(Object obj, ViewActivatingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kViewActivating);
        }

        /// <summary>
        /// Revit API view activated event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">View activated event info.</param>
        public static void viewActivated(Object obj, ViewActivatedEventArgs args)
        {
            if (args != null)
            {
                // The active document is taken from the last activated view; file export and
                // idling events use it as their document scope, so until a view is activated
                // idling sends nothing and export handlers get a null document scope.
                instance().mActiveDocument = args.Document;
                instance().notifyEventHandlers(obj, args, EventType.kViewActivated);
            }
        }

        /// <summary>
        /// Revit API view printing event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">View printing event info.</param>
        public static void viewPrinting(Object obj, ViewPrintingEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kViewPrinting);
        }

        /// <summary>
        /// Revit API view printed event handler.  Should be registered
        /// with the API.
        /// </summary>
        /// <param name="sender">Object passed from the API.</param>
        /// <param name="args">View printed event info.</param>
        public static void viewPrinted(Object obj, ViewPrintedEventArgs args)
        {
            instance().notifyEventHandlers(obj, args, EventType.kViewPrinted);
        }
        public static void idling(object obj, IdlingEventArgs args)
        {
            if (instance().mActiveDocument != null)
            {
                using (BrxContext tmpCurDocScope = new BrxContext(instance().mActiveDocument))
                {
                    instance().notifyEventHandlers(obj, args, EventType.kIdling);
                }
            }
        }
        #endregion Revit API event handlers

        #region Public methods
        /// <summary>
        /// Initialize the BrxApplicationEvents.
        /// </summary>
        public ResultStatus initApplicationEvents(UIControlledApplication pApp)
        {
            if (pApp == null)
                return ResultStatus.kInvalidInput;

            // Only these events are hooked up; the other static handlers in this class, such as
            // documentOpening, printing, import and view activating, are public but never
            // registered here (idling is hooked by registerIdlingEventHandler).
            pApp.ControlledApplication.FailuresProcessing += new EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs>(doFailureProcessing);
            pApp.ControlledApplication.DocumentCreated += new EventHandler<Autodesk.Revit.DB.Events.DocumentCreatedEventArgs>(documentCreated);
            pApp.ControlledApplication.DocumentOpened += new EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs>(documentOpened);
            pApp.ControlledApplication.DocumentSaving += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavingEventArgs>(documentSaving);
            pApp.ControlledApplication.DocumentSavingAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavingAsEventArgs>(documentSavingAs);
            pApp.ControlledApplication.DocumentSynchronizedWithCentral += new EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs>(documentSynchronizedWithCentral);
            pApp.ControlledApplication.DocumentSynchronizingWithCentral += new EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs>(documentSynchronizingWithCentral);
            pApp.ControlledApplication.DocumentClosing += new EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs>(documentClosing);
            pApp.ControlledApplication.DocumentChanged += new EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs>(documentChanged);
            pApp.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(dialogBoxShowing);
            pApp.ControlledApplication.FileExporting += new EventHandler<Autodesk.Revit.DB.Events.FileExportingEventArgs>(fileExporting);
            pApp.ControlledApplication.FileExported += new EventHandler<Autodesk.Revit.DB.Events.FileExportedEventArgs>(fileExported);
            pApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(viewActivated);

            // The application is stored only after every handler is attached; calling this twice
            // attaches each handler twice, so each event then notifies listeners twice.
            mUiApp = pApp;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// This function registers an event handler object with the
        /// event handler service.
        /// </summary>
        /// <param name="obj">interface ptr to pass to the event handler.</param>
        public ResultStatus registerEventHandler(BrxIEvents obj)
        {
            if (obj == null) return ResultStatus.kInvalidInput;
            // Nothing stops the same listener being added twice, and it would then get every event
            // twice; there is no way to remove one.
            mEventHandlers.Add(obj);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Hooks idling to the host once (again after unregisterIdlingEventHandler), so the
        /// handlers get kIdling while they have work pending.
        /// </summary>
        public ResultStatus registerIdlingEventHandler()
        {
            if (mUiApp == null)
                return ResultStatus.kNullReference;
            if (mEventHandlerIdle == null)
                mEventHandlerIdle = new EventHandler<IdlingEventArgs>(idling);
            mUiApp.Idling -= mEventHandlerIdle;
            mUiApp.Idling += mEventHandlerIdle;
            return ResultStatus.kOk;
        }
        public ResultStatus unregisterIdlingEventHandler()
        {
            if (mUiApp != null && mEventHandlerIdle != null)
                mUiApp.Idling -= mEventHandlerIdle;
            return ResultStatus.kOk;
        }
        /// <summary>
        /// This function is used to notify the registered event handlers
        /// of event.  Returns immediately if SuppressNotification is true.
        /// </summary>
        /// <param name="obj">Required object data pointer as an input parameter for
        /// thread safety.  Note that the BrxApplication passes to the
        /// event handlers the object passed in.
        /// </param>
        /// <param name="args">Revit API event info.</param>
        /// <param name="eventType">Event type.</param>
        public ResultStatus notifyEventHandlers(Object obj, EventArgs args, EventType eventType)
        {
            // If the SuppressNotification flag is set, just return.
            if (mbSuppressNotification) return ResultStatus.kOk;

            // With a null sender or null args no listener is called, even when suppression is off.
            if (obj == null) return ResultStatus.kInvalidInput;
            if (args == null) return ResultStatus.kInvalidInput;
            // The count is read once before the loop, so a listener added during notification is
            // not called for this event, and one removed during it can cause an index exception.
            int count = mEventHandlers.Count;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    // Each listener runs in its own try block, so one that throws does not stop
                    // the rest; its exception and its returned status are both dropped.
                    ResultStatus res = mEventHandlers[i].onEvent(obj, args, eventType);
                }
                catch (Exception)
                {
                }
            }

            return ResultStatus.kOk;
        }
        #endregion Public methods

        private void destroy()
        {
            return;
        }

        #region Private fields
        private static BrxApplicationEvents mInstance = null;
        private readonly List<BrxIEvents> mEventHandlers = new List<BrxIEvents>();
        private readonly List<String> mDialogBoxesShowed = new List<String>();
        private bool mbSuppressNotification;
        private bool mbSuppressDialogBox;
        private Document mActiveDocument;
        private EventHandler<IdlingEventArgs> mEventHandlerIdle;
        private UIControlledApplication mUiApp;
        #endregion Private fields
    }
}
