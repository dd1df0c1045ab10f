using System;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxApplication;

namespace Jalranix.RrxData
{
    /// <summary>
    /// A single dynamic updater, shared by all trigger categories, that hands model changes on to
    /// the registered event handlers.
    /// </summary>
    public class RrxUpdater : IUpdater, IDisposable
    {
        public RrxUpdater()
        {
        }

        /// <summary>
        /// Notifies the registered event handlers about a change
        /// in a project document.
        /// </summary>
        public virtual void Execute(UpdaterData data)
        {
            // Notifications are skipped when there is no document, when SuppressNotification is
            // set (which happens from shutdown on), and for family documents.
            RrxApplicationEvents Evt = RrxApplicationEvents.instance();
            if (data != null && Evt != null)
            {
                if (data.GetDocument() != null)
                {
                    if (Evt.SuppressNotification == false)
                    {
                        if (data.GetDocument().IsFamilyDocument == false)
                        {
                            // A context for the changed document is active while the handlers run,
                            // so they work on that document.
                            using (RrxContext d = new RrxContext(data.GetDocument()))
                            {
                                Evt.notifyEventHandlers(data, new EventArgs(), EventType.kElementsChanged);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provide the additional updater information.
        /// </summary>
        public virtual String GetAdditionalInformation()
        {
            return String.Empty;
        }
        /// <summary>
        /// Get the coupled change priority for the updater.
        /// </summary>
        public virtual ChangePriority GetChangePriority()
        {
            // Annotations priority decides where this updater runs relative to other updaters
            // during regeneration.
            return ChangePriority.Annotations;
        }
        /// <summary>
        /// Get the unique ID that identifies this updater in the software.
        /// </summary>
        public virtual UpdaterId GetUpdaterId()
        {
            UpdaterId uid = null;
            // This GUID must stay fixed: the triggers in OnStartup and the unregister call in
            // OnShutdown both match the updater by this id.
            Guid gid = new Guid("1668C408-8A49-4159-9842-832DAFB2ABC8");
            // Throws if getApplication() returns null, that is, if it is called before OnStartup.
            uid = new UpdaterId(RrxCommonApp.getApplication().AddInId, gid);
            if (uid == null) return uid;
            return uid;
        }
        /// <summary>
        /// Obtain the human readable name of this updater.
        /// </summary>
        public virtual String GetUpdaterName()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// The marshalling attribute has no effect on a managed call; disposing only calls cleanUp,
        /// which does nothing.
        /// </summary>
        protected virtual void Dispose(
            [In, MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.cleanUp();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        private void cleanUp()
        {
        }
    }
}
