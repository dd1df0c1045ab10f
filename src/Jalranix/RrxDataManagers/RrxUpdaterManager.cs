/*
 * Keeps per-element update data for Revit documents and drives its refresh from Revit events.
 * Element-change and document-change events add, mark or drop entries in each available document
 * map's per-document array, then ask RrxApplicationEvents to register an idle handler when
 * canRegisterIdlingEventHandler allows. An idle event, unless this manager is already kUpdated,
 * calls update, which refreshes the first child not yet updated and unregisters the handler once
 * none is left. Closing, closed, save-as and first-command events pass through to each map and
 * then rebuild its per-document data from the prototype given to registerUpdaterElementData. A
 * single shared instance comes from instance(), and isAvailable stays false for a map until a
 * prototype has been registered.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Exceptions;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxData;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Jalranix.RrxApplication;
using Autodesk;


namespace Jalranix.RrxDataManagers
{
    public partial class RrxUpdaterManager : RrxIEvents, RrxIUpdater, IDisposable
    {
        /// <summary>
        /// The values double as indexes into mUpdaterElementDataArray: kElementBodyData is slot 0,
        /// and kSize, which is 1, equals the number of maps reset creates.
        /// </summary>
        public enum EDataType { kElementBodyData = 0, kSize };
        /// <summary>
        /// Filled lazily by instance(); the constructor does not set it, so a manager built
        /// directly with new is not the shared one.
        /// </summary>
        protected static RrxUpdaterManager mInstance = null;

        protected Guid mId;
        /// <summary>
        /// onEvent reads this to skip idle ticks when it is kUpdated; setUpdateStatus changes it
        /// and may pass kNotUpdated on to mUpdateParent.
        /// </summary>
        protected UpdateStatus mUpdateStatus;
        /// <summary>
        /// Null unless setUpdateParent is called, in which case kNotUpdated marks stop at this
        /// manager.
        /// </summary>
        protected RrxIUpdater mUpdateParent;
        /// <summary>
        /// Holds one RrxDocumentMap per EDataType in enum order, as built by reset. Because the
        /// field is readonly, reset empties and refills it rather than replacing it.
        /// </summary>
        protected readonly RrxArray mUpdaterElementDataArray = new RrxArray();
        protected int mnIndexMap;
        protected int mnUpdateMaxTime;
        /// <summary>
        /// Backing field for On. While it is false, onEvent, update, getElementData,
        /// onElementsChanged and onDocumentOpened return kOk at once.
        /// </summary>
        protected bool mbOn;

        /// <summary>
        /// Dispatches one Revit event. Change events edit element data and may schedule idle work,
        /// idling runs one update step, and document or view events fall through to the map loop at
        /// the end. The returned status is whatever the last step that assigned it produced, so an
        /// earlier failure can be hidden by a later kOk.
        /// </summary>
        public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {                        
            if (!mbOn)
                return ResultStatus.kOk;

            // When everything is kUpdated, an idle tick has nothing to do. A later
            // setUpdateStatus(kNotUpdated) on this manager lets the next tick through.
            if ((eventType == EventType.kIdling) && 
                (mUpdateStatus == UpdateStatus.kUpdated))
                return ResultStatus.kOk;

            var elements = new ElementArray();

            // The using block disposes the array on every return inside it, including the early
            // kFail ones.
            using (elements)
            {
                var resultStatus = ResultStatus.kOk;
                Document document = null;

                switch (eventType)
                {
                    case (EventType.kElementsChanged):
                    case (EventType.kDocumentChanged):
                        // An updater trigger passes UpdaterData as obj, while the DocumentChanged
                        // event passes its args. When both are present, the UpdaterData branch
                        // wins.
                        var updaterData = obj as UpdaterData;
                        var documentChangedEventArgs = args as DocumentChangedEventArgs;

                        if (updaterData != null)
                        {
                            if ((document = updaterData.GetDocument()) == null)
                                return ResultStatus.kFail;

                            // modofy added data
                            resultStatus = RrxUtil.convertElementIdsToElementArray(updaterData.GetAddedElementIds(), elements);

                            // The added elements are converted once and handed to every available
                            // map. Each document's prototype then filters them inside
                            // onElementsChanged.
                            for (int n = 0, nSize = mUpdaterElementDataArray.size(); n < nSize; ++n)
                            {
                                var map = mUpdaterElementDataArray.getAt(n) as RrxDocumentMap;

                                if ((map == null) || (!isAvailable(map))) continue;
                                resultStatus = onElementsChanged(document, map, elements, updaterData.GetModifiedElementIds(), updaterData.GetDeletedElementIds());
                            }
                        }
                        else
                        {
                            if (documentChangedEventArgs == null)
                                return ResultStatus.kFail;

                            if ((document = documentChangedEventArgs.GetDocument()) == null)
                                return ResultStatus.kFail;

                            // The status from the id conversion survives only when no map is
                            // available to overwrite it in the loop and no idle handler is
                            // registered.
                            resultStatus = RrxUtil.convertElementIdsToElementArray(documentChangedEventArgs.GetAddedElementIds(), elements);

                            for (int n = 0, nSize = mUpdaterElementDataArray.size(); n < nSize; ++n)
                            {
                                var map = mUpdaterElementDataArray.getAt(n) as RrxDocumentMap;
                                if ((map == null) || (!isAvailable(map))) continue;

                                resultStatus = onElementsChanged(document, map, elements, documentChangedEventArgs.GetModifiedElementIds(), documentChangedEventArgs.GetDeletedElementIds());
                            }
                        }

                        // Idle work is scheduled unless the active view is a perspective 3D view
                        // or a schedule. An updater's trigger (args is not a
                        // DocumentChangedEventArgs) always schedules it.
                        if (canRegisterIdlingEventHandler(document, documentChangedEventArgs))
                        {
                            resultStatus = RrxApplicationEvents.instance().registerIdlingEventHandler();                            
                        }
                        return resultStatus;
                    // Each idle tick runs update with a fresh context. update refreshes at most
                    // one child per call, so a backlog is spread over several ticks.
                    case (EventType.kIdling):
                        var ctxData = new RrxUpdateContextData();
                        resultStatus = update(ctxData);                        
                        return resultStatus;
                    case (EventType.kDACHCommandExecutedFirstTime):
                    case (EventType.kDocumentClosing):
                    case (EventType.kDocumentClosed):
                    case (EventType.kViewActivated):
                    case (EventType.kDocumentSavedAs):
                        {
                            // The document comes from whichever post-document args type was
                            // passed. Save-as and the first command's work may instead pass the
                            // document itself as obj.
                            var eventArgs = args as PostDocEventArgs;
                            var revitEventArgs = args as RevitAPIPostDocEventArgs;

                            // PostDocEventArgs is tried before RevitAPIPostDocEventArgs. If
                            // neither matches and the event is not save-as or first-command,
                            // document stays null.
                            if (eventArgs != null)
                                document = eventArgs.Document;
                            else if (revitEventArgs != null)
                                document = revitEventArgs.Document;
                            else if (eventType == EventType.kDocumentSavedAs || eventType == EventType.kDACHCommandExecutedFirstTime)
                                document = obj as Document;

                            // Close, delete and save-as always reschedule idle work, but a view
                            // change does so only where canRegisterIdlingEventHandler allows. The
                            // view check runs only for kViewChanged because || stops early.
                            if (eventType == EventType.kDocumentClosing ||
                                eventType == EventType.kDocumentClosed ||
                                eventType == EventType.kDocumentSavedAs ||
                                (eventType == EventType.kViewActivated && canRegisterIdlingEventHandler(document, args)))
                            {
                                // The first command's work never enters this block; it goes on to
                                // the map loop.
                                if (document == null)
                                    return ResultStatus.kFail;
                                // The RrxViewsManager reset runs only after the document check
                                // passes. The registration status set here can still be replaced
                                // in the map loop.
                                resultStatus = RrxApplicationEvents.instance().registerIdlingEventHandler();

                                // need to reset document updater by doc.
                                RrxViewsManager.instance().reset();
                            }
                            // Unlike the returns above, break carries these five events on to the
                            // per-map loop.
                            break;
                        }
                    // Any other event type returns kOk without touching a map.
                    default:
                        return resultStatus;
                }

                for (int n = 0, nSize = mUpdaterElementDataArray.size(); n < nSize; ++n)
                {
                    var map = mUpdaterElementDataArray.getAt(n) as RrxDocumentMap;

                    // Entries that are not an RrxDocumentMap are skipped without a status change.
                    if (map != null)
                    {
                        // Maps get the first command's work even when isAvailable is false for
                        // them.
                        if (eventType == EventType.kDACHCommandExecutedFirstTime || isAvailable(map))
                        {
                            // kViewActivated stops after this call; only the four document-level
                            // events go on to rebuild data.
                            resultStatus = map.onEvent(obj, args, eventType);

                            if (eventType == EventType.kDocumentClosing ||
                                eventType == EventType.kDocumentClosed ||
                                eventType == EventType.kDocumentSavedAs ||
                                eventType == EventType.kDACHCommandExecutedFirstTime)
                            {
                                // After a document event, the map's data for that document is
                                // rebuilt from the registered prototype (the first command's work
                                // lays it out in the entry the map just made).
                                resultStatus = onDocumentOpened(document, map);
                            }
                        }
                    }
                }
                return resultStatus;
            }

        }

        public virtual Guid getEventHandlerId()
        {
            return mId;
        }

        public virtual UpdateStatus getUpdateStatus()
        {
            return mUpdateStatus;
        }

        /// <summary>
        /// Only kNotUpdated travels upward, and only when the parent is not already kNotUpdated;
        /// kUpdated never reaches the parent. Example: with a kUpdated parent,
        /// setUpdateStatus(kNotUpdated) here calls parent.setUpdateStatus(kNotUpdated), and a
        /// second call finds the parent already kNotUpdated and stops.
        /// </summary>
        public virtual void setUpdateStatus(UpdateStatus status)
        {
            mUpdateStatus = status;

            // self is sub for parent updaters
            var parent = mUpdateParent;
            if (parent != null)
            { 
                if (status == UpdateStatus.kNotUpdated)
                {
                    if (parent.getUpdateStatus() != UpdateStatus.kNotUpdated) mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
                }
            }
        }

        /// <summary>
        /// Walks the children in order and hands the context to the first RrxIUpdater that is not
        /// kUpdated, returning its result at once, so each call refreshes one child. Once no child
        /// is left to update, the idle handler is unregistered, which ends the idle cycle until a
        /// change registers it again.
        /// </summary>
        public virtual ResultStatus update(RrxUpdateContextData updateContext)
        {
            if (!mbOn)
                return ResultStatus.kOk;

            for (int n = 0, nSize = mUpdaterElementDataArray.size(); n < nSize; ++n)
            {
                var updater = mUpdaterElementDataArray.getAt(n) as RrxIUpdater;
                if (updater != null)
                {
                    if (updater.getUpdateStatus() != UpdateStatus.kUpdated)
                    {   
                        var map = updater as RrxDocumentMap; 
                        // A map whose prototype is unavailable is passed over without a status
                        // change. If every pending map is unavailable, the loop ends and the
                        // handler is unregistered.
                        if ((map != null) && (!isAvailable(map))) continue;

                        return updater.update(updateContext);
                    }
                }
            }

            return RrxApplicationEvents.instance().unregisterIdlingEventHandler();                
        }

        public virtual RrxIUpdater getUpdateParent()
        {
            return mUpdateParent;
        }

        public virtual void setUpdateParent(RrxIUpdater updater)
        {
            mUpdateParent = updater;
        }
        
        /// <summary>
        /// The manager starts on, with one document map per data type for
        /// registerUpdaterElementData to fill (as the Brx manager starts).
        /// </summary>
        public RrxUpdaterManager()
        {
            mbOn = true;
            reset();
        }

        /// <summary>
        /// Creates the shared manager on the first call and returns the same object afterwards.
        /// </summary>
        public static RrxUpdaterManager instance()
        {
            return (mInstance == null) ? mInstance = new RrxUpdaterManager() : mInstance;            
        }

        /// <summary>
        /// Wraps the prototype in a new RrxUpdaterElementDataArray and installs it as the default
        /// of the map for dataType. onDocumentOpened later copies that prototype into each
        /// document's array. Calling again replaces the earlier prototype, and any type without a
        /// map returns kFail.
        /// </summary>
        public ResultStatus registerUpdaterElementData(RrxUpdaterElementData updaterElementData, EDataType dataType)
        {
            RrxDocumentMap map = null;
            var elementDataArray = new RrxUpdaterElementDataArray();

            if (updaterElementData == null)
                return ResultStatus.kFail;
            else if (elementDataArray == null)
                return ResultStatus.kFail;

            switch (dataType)
            {
                case (EDataType.kElementBodyData):
                    map = mUpdaterElementDataArray.getAt((int)dataType) as RrxDocumentMap;
                    break;
                default:
                    break;
            }

            if (map == null)
                return ResultStatus.kFail;

            map.DefaultData = elementDataArray;
            elementDataArray.DefaultData = updaterElementData;

            map.setUpdateParent(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Looks up the data kept for elem in the array its document holds under the
        /// kElementBodyData map. When On is false it returns kOk and leaves elementData unchanged,
        /// so kOk alone does not prove that elementData was set.
        /// </summary>
        public ResultStatus getElementData(Element elem, EDataType dataType, ref RrxUpdaterElementData elementData)
        {
            if (!mbOn)
                return ResultStatus.kOk;

            if (elem == null)
                return ResultStatus.kFail;

            switch (dataType)
            {
                case (EDataType.kElementBodyData):
                    var map = mUpdaterElementDataArray.getAt((int)dataType) as RrxDocumentMap;

                    if (map == null)
                        return ResultStatus.kFail;

                    var elementDataArray = map.getDocumentValue(elem.Document) as RrxUpdaterElementDataArray;
                    if (elementDataArray == null)
                        return ResultStatus.kFail;

                    elementData = elementDataArray.getElementData(elem);
                    break;
                default:
                    // Types other than kElementBodyData report kNotImplementedYet rather than
                    // kFail.
                    return ResultStatus.kNotImplementedYet;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Drops every map along with any registered prototype and rebuilds one empty map per data
        /// type. registerUpdaterElementData must be called again before any map becomes available.
        /// </summary>
        public void reset()
        {
            mUpdaterElementDataArray.removeAll();
            // The count starts at 1, so the do-while adds exactly one map: add, then
            // --dataTypeSize gives 0 and the loop ends. This matches EDataType.kSize, which the
            // index lookups rely on.
            int dataTypeSize = 1;
            do
            {
                var map = new RrxDocumentMap();
                if (map == null)
                    break;

                mUpdaterElementDataArray.add(map);
            } while (--dataTypeSize > 0);
        }
        
        public int UpdateMaxTime
        {
            get { return mnUpdateMaxTime; }
            set { mnUpdateMaxTime = value; }
        }

        public bool On
        {
            get { return mbOn; }
            set { mbOn = value; }
        }

        /// <summary>
        /// Brings the document's element data up to date with one change: data is created for the
        /// working elements among the added ones, the data of modified elements is marked for the
        /// next update, and the data of deleted elements is dropped.
        /// </summary>
        protected ResultStatus onElementsChanged(Document document, RrxDocumentMap map, ElementArray addedElements,
                                                 ICollection<ElementId> modifiedElementIds, ICollection<ElementId> deletedElementIds)
        {
            if (!mbOn)
                return ResultStatus.kOk;
            if (document == null || map == null)
                return ResultStatus.kFail;

            // Uses the array the map holds for this document and that array's own prototype, which
            // onDocumentOpened installs. If either is missing, the change is not recorded and
            // kFail is returned.
            var updaterElementDataArray = map.getDocumentValue(document) as RrxUpdaterElementDataArray;
            if (updaterElementDataArray == null)
                return ResultStatus.kFail;
            var updaterElementData = updaterElementDataArray.DefaultData as RrxUpdaterElementData;
            if (updaterElementData == null)
                return ResultStatus.kFail;

            var resultStatus = ResultStatus.kOk;
            // Additions come first, then modifications, then deletions, so an id that is both
            // added and deleted in one change ends up removed.
            if (addedElements != null && addedElements.Size > 0)
            {
                using (var workingElements = new ElementArray())
                {
                    // Only elements the prototype accepts get data. When any element passes, the
                    // filter's status is replaced by the last setElementData result.
                    resultStatus = updaterElementData.getWorkingElements(addedElements, workingElements);
                    foreach (Element elem in workingElements)
                    {
                        if (elem == null)
                            continue;
                        // Each new entry is cloned from the prototype. A null clone aborts with
                        // kFail, and entries already stored in this loop are kept.
                        RrxUpdaterElementData newData = updaterElementData.createNew() as RrxUpdaterElementData;
                        if (newData == null)
                            return ResultStatus.kFail;
                        newData.ElementId = elem.Id;
                        // The parent is set before the status, so the kNotUpdated mark has a
                        // parent to travel to, as setUpdateStatus does in this class.
                        newData.setUpdateParent(updaterElementDataArray);
                        newData.setUpdateStatus(UpdateStatus.kNotUpdated);
                        resultStatus = updaterElementDataArray.setElementData(newData);
                    }
                }
            }

            if (modifiedElementIds != null)
            {
                foreach (ElementId elementId in modifiedElementIds)
                {
                    // Modified elements with no stored data, such as ones the prototype filtered
                    // out, are ignored.
                    RrxUpdaterElementData data = updaterElementDataArray.getElementData(document.GetElement(elementId));
                    if (data != null)
                        data.setUpdateStatus(UpdateStatus.kNotUpdated);
                }
            }

            if (deletedElementIds != null)
            {
                foreach (ElementId elementId in deletedElementIds)
                {
                    // Entries are removed by the id's integer value, so removal needs no live
                    // Element.
                    if (elementId != null)
                        updaterElementDataArray.remove(elementId.IntegerValue);
                }
            }

            return resultStatus;
        }

        /// <summary>
        /// Copies the registered prototype into the document's own array, parents that array to the
        /// map, marks it kNotUpdated and adds an entry for every working element of the document.
        /// </summary>
        protected ResultStatus onDocumentOpened(Document document, RrxDocumentMap map)
        {
            if (!mbOn)
                return ResultStatus.kOk;

            var elements = new ElementArray();

            using (elements)
            {
                if (document == null)
                    return ResultStatus.kFail;
                else if (map == null)
                    return ResultStatus.kFail;

                // map.DefaultData holds the array made by registerUpdaterElementData. The same
                // variable is then reused for the document's own array.
                var updaterElementDataArray = map.DefaultData as RrxUpdaterElementDataArray;
                if (updaterElementDataArray == null)
                    return ResultStatus.kFail;

                var updaterElementData = updaterElementDataArray.DefaultData as RrxUpdaterElementData;
                if (updaterElementData == null)
                    return ResultStatus.kFail;

                updaterElementDataArray = map.getDocumentValue(document) as RrxUpdaterElementDataArray;
                if (updaterElementDataArray == null)
                    return ResultStatus.kFail;

                updaterElementDataArray.DefaultData = updaterElementData;
                updaterElementDataArray.setUpdateParent(map);
                updaterElementDataArray.setUpdateStatus(UpdateStatus.kNotUpdated);

                // register all element data
                var resultStatus = updaterElementData.getWorkingElements(document, elements);

                // Unlike onElementsChanged, a null element ends the whole pass with kFail, and new
                // entries get no explicit status; only the array as a whole was marked kNotUpdated
                // above.
                for (int n = 0, nSize = elements.Size; n < nSize; ++n)
                {
                    Element elem = elements[n];
                    if (elem == null)
                        return ResultStatus.kFail;

                    RrxUpdaterElementData newData = updaterElementData.createNew() as RrxUpdaterElementData;
                    if (newData == null)
                        return ResultStatus.kFail;

                    newData.ElementId = elem.Id;
                    newData.setUpdateParent(updaterElementDataArray);
                    resultStatus = updaterElementDataArray.setElementData(newData);
                }

                return resultStatus;
            }
        }

        /// <summary>
        /// Returns true only when the map has a registered array, that array has an
        /// RrxUpdaterElementData prototype, and the prototype itself reports available.
        /// </summary>
        protected bool isAvailable(RrxDocumentMap map)
        {
            if (map == null)
                return false;

            var elementDataArray = map.DefaultData as RrxUpdaterElementDataArray;
            if (elementDataArray == null)
                return false;

            var elementData = elementDataArray.DefaultData as RrxUpdaterElementData;
            if (elementData == null)
                return false;

            return elementData.isAvailable();
        }

        /// <summary>
        /// Decides whether a change or view event should schedule idle work. It judges by the
        /// document's active view or, when there is none, by the view a view event activated.
        /// </summary>
        protected bool canRegisterIdlingEventHandler(Document document, EventArgs args)
        {
            var elements = new ElementArray();

            using (elements)
            {
                var docChangedEvent = args as DocumentChangedEventArgs;
                var viewChangedEvent = args as Autodesk.Revit.UI.Events.ViewActivatedEventArgs;
                bool bIsNotUpdate = false;
                View3D isActiveView = null;

                // An updater's trigger comes without either: there is no view to look at.
                if ((viewChangedEvent == null) && (docChangedEvent == null))
                    return true;

                if (document == null)
                    return false;

                // view change immediately
                isActiveView = document.ActiveView as View3D;

                // When a change arrives with no usable active view (none, or an Internal one), a
                // lone modified View3D is taken as the view being worked on. Zero or several
                // candidates leave isActiveView as read from ActiveView.
                if (docChangedEvent != null &&
                    (document.ActiveView == null || 
                    (document.ActiveView != null && document.ActiveView.ViewType == ViewType.Internal)))
                {
                    // in this time, if document has activeView
                    // first we need to check the several items to find the active view and then we will update elements for this view
                    var modifiedElemIds = docChangedEvent.GetModifiedElementIds();
                    foreach (var elemId in modifiedElemIds)
                    {
                        if (elemId == null)
                            continue;

                        var elem = RrxElementId.getElement(elemId);
                        if (elem == null)
                            continue;

                        // The type comparison is exact, so subclasses of View3D are not collected.
                        if (elem.GetType() == typeof(View3D))
                        {
                            elements.Append(elem);
                        }
                    }

                    // The scan result counts only when ActiveView is Internal: with a null
                    // ActiveView and no view event, the method returns false below regardless.
                    if (elements.Size == 1)
                    {
                        isActiveView = elements[0] as View3D;
                    }
                }

                // A non-null ActiveView takes precedence, and the view event's CurrentActiveView
                // is then not consulted.
                if (document.ActiveView != null)
                {
                    if (document.ActiveView.ViewType == ViewType.Schedule)
                        bIsNotUpdate = true;
                }
                else if (viewChangedEvent != null)
                {
                    isActiveView = viewChangedEvent.CurrentActiveView as View3D;

                    if (viewChangedEvent.CurrentActiveView != null &&
                        viewChangedEvent.CurrentActiveView.ViewType == ViewType.Schedule)
                        bIsNotUpdate = true;
                }
                else
                    return false;

                // A perspective 3D view or a schedule gets no idle work; the perspective view also
                // unregisters the idle handler. With no active view and no view event, the method
                // has already returned false without unregistering.
                if (bIsNotUpdate || (isActiveView != null && isActiveView.IsPerspective))
                {
                    if (bIsNotUpdate == false)
                    {
                        RrxApplicationEvents.instance().unregisterIdlingEventHandler();
                    }
                    return false;
                }

                return true;
            }
        }

        public void NoOp()
        {

        }

        /// <summary>
        /// Only the managed map array is released; a call with disposing false does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mUpdaterElementDataArray.Dispose();
            }
        }


        /// <summary>
        /// Disposes the map array and tells the garbage collector to skip finalization for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    
    }
}
