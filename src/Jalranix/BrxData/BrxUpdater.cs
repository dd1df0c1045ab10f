using System;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Jalranix.BrxApplication;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Revit updater that forwards document changes to the handlers registered with
    /// BrxApplicationEvents as a TriggerUpdate event.
    /// </summary>
    public class BrxUpdater : IUpdater, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BrxUpdater()
        {
            // The add-in id is the one of the application that creates the updater (at its
            // start), so the id stays the same whatever context asks for it later.
            BrxContext context = BrxContext.currentContext();
            mAddInId = context.uiControlledApplication() != null
                ? context.uiControlledApplication().ActiveAddInId : context.uiApplication().ActiveAddInId;
        }

        private readonly AddInId mAddInId;
        #endregion

        #region Destructors
        /// <summary>
        /// Concrete implementation the IDispose pattern.
        /// </summary>
        private void destroy()
        {
        }
        #endregion


        #region Methods

        /// <summary>
        /// Invoked whenever the system needs to update the document. Notifies
        /// the registered event handlers unless notification is suppressed or
        /// the document is a family document.
        /// </summary>
        public virtual void Execute(UpdaterData data)
        {
            // The singleton is fetched before the guards so a missing instance ends the call
            // quietly instead of throwing.
            BrxApplicationEvents appEvents = BrxApplicationEvents.instance();
            if (data == null)
            {
                return;
            }
            if (appEvents == null)
            {
                return;
            }
            if (data.GetDocument() == null)
            {
                return;
            }
            // While notification is suppressed, changes are dropped rather than queued, so
            // handlers never see them later.
            if (appEvents.SuppressNotification)
            {
                return;
            }
           
            // Family documents are skipped; only project documents reach the handlers.
            if(data.GetDocument().IsFamilyDocument) {return;}

            // Handlers run inside a BrxContext for this document, which is disposed as soon as
            // they return, even if one throws.
            using (var context = new BrxContext(data.GetDocument()))
            {
                appEvents.notifyEventHandlers(data, new EventArgs(), 
                    EventType.kElementsChanged);
            }
        }

        /// <summary>
        /// Return brief description of what our updater owns.
        /// </summary>
        public virtual string GetAdditionalInformation() { return String.Empty; }

        /// <summary>
        /// Priority of our updater among the other updaters.
        /// </summary>
        public virtual ChangePriority GetChangePriority() 
        { 
            // Partitioning sets where this updater falls among the other updaters Revit runs for
            // the same change.
            return ChangePriority.Partitioning; 
        }

        /// <summary>
        /// Return the id of this updater, made of the application's add-in id
        /// and a fixed GUID.
        /// </summary>
        public virtual UpdaterId GetUpdaterId()
        {
            // The GUID must stay fixed: with the add-in id it forms the id this updater is known
            // by, so changing it yields a different updater. It is the building book's own, apart
            // from the framework updater's.
            return new UpdaterId(mAddInId, new Guid("5B7E2A61-3C94-4D0F-A8E2-91F6C3B5D470"));
        }

        /// <summary>
        /// Unique name of our updater.
        /// </summary>
        public virtual string GetUpdaterName() { return GetType().Name; }
        #endregion

        #region IDisposable Interface
        /// <summary>
        /// Concrete finalization code for IDispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        {
            if (disposing == true)
            {
                destroy();
            }
            return; 
        }

        /// <summary>
        /// IDispose interface.
        /// </summary>
        public void Dispose() 
        {
            // Dispose(true) runs destroy; SuppressFinalize then skips finalization for this
            // object.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
