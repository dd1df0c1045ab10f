/*
 * Keeps per-document element data records in step with document events and uses idle time to
 * update them. onEvent dispatches by event type: document lifecycle and view events may register
 * the idling handler and rebuild each map's records through onDocumentOpened, and change events
 * pass added, modified and deleted ids to onElementsChanged. Idling calls update, which hands the
 * pass to the first available map that is not yet updated, or unregisters the idling handler when
 * none remains. Maps sit in mUpdaterElementDataArray at their EDataType index, and
 * registerUpdaterElementData must attach default data before isAvailable lets events reach them.
 * mbOn short-circuits every entry point.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxUpdaterManager : BrxIEvents, BrxIUpdater, IDisposable
  {
    /// <summary>
    /// Values double as slot indices in mUpdaterElementDataArray; kSize counts the real types and
    /// is not itself a type.
    /// </summary>
    public enum EDataType
    {
      kElementBodyData = 0,
      kSize = 1
    }

    public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
    {
      // When switched off, every event is acknowledged with kOk and no map is touched.
      if (!mbOn)
        return ResultStatus.kOk;
      // Idle events are skipped while the manager's own status is kUpdated; onEvent never changes
      // it, only setUpdateStatus does.
      if (eventType == EventType.kIdling && mUpdateStatus == UpdateStatus.kUpdated)
        return ResultStatus.kOk;
      Document document = null;
      var resultStatus = ResultStatus.kOk;
      switch      (eventType)
      {
        case EventType.kJALRANIXCommandExecutedFirstTime:
        case EventType.kDocumentClosing:
        case EventType.kDocumentClosed:
        case EventType.kViewActivated:
        case EventType.kDocumentSavedAs:
        {
          // The document comes from whichever event-args type matches; for save-as and the first
          // command, obj itself is taken as the document.
          var postDocEventArgs = args as PostDocEventArgs;
          var revitApipDocEventArgs = args as RevitAPIPostDocEventArgs;
          if (postDocEventArgs != null)
            document = postDocEventArgs.Document;
          else if (revitApipDocEventArgs != null)
            document = revitApipDocEventArgs.Document;
          else if (eventType == EventType.kDocumentSavedAs || eventType == EventType.kJALRANIXCommandExecutedFirstTime)
            document = obj as Document;
          // Closing and save-as always re-arm idle updates; view activation does so only when the
          // new view allows it. A null document on these paths returns before any
          // map is touched.
          if (eventType == EventType.kDocumentClosing || eventType == EventType.kDocumentClosed || eventType == EventType.kDocumentSavedAs || (eventType == EventType.kViewActivated && canRegisterIdlingEventHandler(document, args)))
          {
            if (document == null)
              return ResultStatus.kNullReference;
            resultStatus = BrxApplicationEvents.instance().registerIdlingEventHandler();
            BrxViewsManager.instance().reset();
          }
          // Every map receives the event, and resultStatus ends up holding the status of the last
          // map handled.
          int index = 0;
          for (var size = mUpdaterElementDataArray.size(); index < size; ++index)
          {
            var data = mUpdaterElementDataArray.getAt(index) as BrxDocumentMap;
            // The first command that created work in the document (the application raises it
            // with the document) is forwarded even to maps whose default element data is not
            // yet available; every other event needs isAvailable.
            if (data != null && (eventType == EventType.kJALRANIXCommandExecutedFirstTime || isAvailable(data)))
            {
              resultStatus = data.onEvent(obj, args, eventType);
              // After the map has handled the event, its per-document records are rebuilt from
              // scratch for these event types (the first command's map entry is new).
              if (eventType == EventType.kDocumentClosing || eventType == EventType.kDocumentClosed || eventType == EventType.kDocumentSavedAs || eventType == EventType.kJALRANIXCommandExecutedFirstTime)
                resultStatus = onDocumentOpened(document, data);
            }
          }
          break;
        }
        case EventType.kElementsChanged:
        case EventType.kDocumentChanged:
        {
          // Updater notifications carry UpdaterData in obj; otherwise args must be
          // DocumentChangedEventArgs.
          var updaterData = obj as UpdaterData;
          var documentChangedEventArgs = args as DocumentChangedEventArgs;
          using (var elementArray = new ElementArray())
          {
            if (updaterData != null)
            {
              document = updaterData.GetDocument();
              if (document == null)
                return ResultStatus.kNullReference;
              // Added ids are turned into elements once and shared by all maps, while modified and
              // deleted ids are passed on as ids.
              resultStatus = BrxUtil.convertElementIdsToElementArray(updaterData.GetAddedElementIds(), elementArray);
              int index = 0;
              for (var size = mUpdaterElementDataArray.size(); index < size; ++index)
              {
                var data = mUpdaterElementDataArray.getAt(index) as BrxDocumentMap;
                if (data != null && isAvailable(data))
                  resultStatus = onElementsChanged(document, data, elementArray, updaterData.GetModifiedElementIds(), updaterData.GetDeletedElementIds());
              }
            }
            else
            {
              if (documentChangedEventArgs == null)
                return ResultStatus.kNullReference;
              document = documentChangedEventArgs.GetDocument();
              if (document == null)
                return ResultStatus.kNullReference;
              resultStatus = BrxUtil.convertElementIdsToElementArray(documentChangedEventArgs.GetAddedElementIds(), elementArray);
              int index = 0;
              for (var size = mUpdaterElementDataArray.size(); index < size; ++index)
              {
                var data = mUpdaterElementDataArray.getAt(index) as BrxDocumentMap;
                if (data != null && isAvailable(data))
                  resultStatus = onElementsChanged(document, data, elementArray, documentChangedEventArgs.GetModifiedElementIds(), documentChangedEventArgs.GetDeletedElementIds());
              }
            }
            // On the updater path documentChangedEventArgs is null, so
            // canRegisterIdlingEventHandler matches neither branch, finds no view, schedule or
            // internal flag, and returns true.
            if (canRegisterIdlingEventHandler(document, documentChangedEventArgs))
              resultStatus = BrxApplicationEvents.instance().registerIdlingEventHandler();
          }
          break;
        }
        case EventType.kIdling:
          var updateContext = new BrxUpdateContextData();
          resultStatus = update(updateContext);
          break;
      }
      return resultStatus;
    }

    public virtual Guid getEventHandlerId()
    {
      return mId;
    }

    public virtual UpdateStatus getUpdateStatus()
    {
      return mUpdateStatus;
    }

    public virtual void setUpdateStatus(UpdateStatus status)
    {
      // Only a change to kNotUpdated travels upward, and it stops at the first ancestor already
      // kNotUpdated. For example, element data to array to map to manager is marked once, and
      // later marks stop early.
      mUpdateStatus = status;
      var mUpdateParent = this.mUpdateParent;
      if (mUpdateParent == null || status != UpdateStatus.kNotUpdated || mUpdateParent.getUpdateStatus() == UpdateStatus.kNotUpdated)
        return;
      this.mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
    }

    public virtual ResultStatus update(BrxUpdateContextData updateContext)
    {
      // An off manager reports kOk without doing any work, so the idling handler stays registered.
      if (!mbOn)
        return ResultStatus.kOk;
      int index = 0;
      // Only one map is processed per call: the loop returns at the first available map whose
      // status is not kUpdated, and the next idle event continues from there.
      for (int size = mUpdaterElementDataArray.size(); index < size; ++index)
      {
        var updater = mUpdaterElementDataArray.getAt(index) as BrxIUpdater;
        if (updater != null && updater.getUpdateStatus() != UpdateStatus.kUpdated)
        {
          var documentMap = updater as BrxDocumentMap;
          if (documentMap != null && isAvailable(documentMap))
            return updater.update(updateContext);
        }
      }
      // Reached when every map is updated or unavailable; the manager's own mUpdateStatus is not
      // changed here.
      return BrxApplicationEvents.instance().unregisterIdlingEventHandler();
    }

    public virtual BrxIUpdater getUpdateParent()
    {
      return mUpdateParent;
    }

    public virtual void setUpdateParent(BrxIUpdater updater)
    {
      mUpdateParent = updater;
    }

    /// <summary>
    /// The manager starts on, with nothing to update and one document map per data type (as the
    /// Rrx manager's reset lays them out).
    /// </summary>
    public BrxUpdaterManager()
    {
      // Fixed identifier returned by getEventHandlerId.
      mId = new Guid("0E2F4B3C-7D85-4F3A-9B61-2C5D8E4A7F10");
      // Starting as updated means idle events do nothing until something marks the manager not
      // updated.
      mUpdateStatus = UpdateStatus.kUpdated;
      mbOn = true;
      reset();
    }

    public static BrxUpdaterManager instance()
    {
      if (mInstance == null)
      {
        // Created lazily on the first call and then shared by all callers.
        mInstance = new BrxUpdaterManager();
        if (mInstance == null)
          return null;
      }
      return mInstance;
    }

    /// <summary>
    /// The data type is used directly as the slot index in mUpdaterElementDataArray. Only
    /// kElementBodyData is handled; any other type finds no map and returns BXK_NULL_INPUT.
    /// </summary>
    public ResultStatus registerUpdaterElementData(BrxUpdaterElementData updaterElementData, EDataType dataType)
    {
      BrxDocumentMap documentMap = null;
      // A new array is built on every registration and replaces the map's earlier default. The
      // passed data becomes that array's default, the prototype that onDocumentOpened and
      // onElementsChanged clone with createNew.
      BrxUpdaterElementDataArray updaterElementDataArray = new BrxUpdaterElementDataArray();
      if (updaterElementData == null)
        return ResultStatus.kNullReference;
      if (updaterElementDataArray == null)
        return ResultStatus.kNullReference;
      switch (dataType)
      {
        case EDataType.kElementBodyData:
          documentMap = mUpdaterElementDataArray.getAt((int) dataType) as BrxDocumentMap;
          break;
      }
      // Any data type other than kElementBodyData leaves documentMap null and returns
      // kNullReference.
      if (documentMap == null)
        return ResultStatus.kNullReference;
      documentMap.DefaultData = updaterElementDataArray;
      updaterElementDataArray.DefaultData = updaterElementData;
      documentMap.setUpdateParent(this);
      return ResultStatus.kOk;
    }

    public ResultStatus getElementData(Element elem, EDataType dataType, ref BrxUpdaterElementData elementData)
    {
      // When off, it returns kOk without assigning elementData, so the ref keeps whatever the
      // caller passed in.
      if (!mbOn)
        return ResultStatus.kOk;
      if (elem == null)
        return ResultStatus.kNullReference;
      switch (dataType)
      {
        case EDataType.kElementBodyData:
          // The record is looked up through the element's own document; a missing map or
          // per-document array gives kNullReference.
          var elementDataArray = (mUpdaterElementDataArray.getAt((int) dataType) as BrxDocumentMap)?.getDocumentValue(elem.Document) as BrxUpdaterElementDataArray;
          if (elementDataArray == null)
            return ResultStatus.kNullReference;
          elementData = elementDataArray.getElementData(elem);
          return ResultStatus.kOk;
        default:
          return ResultStatus.kInvalidInput;
      }
    }

    /// <summary>
    /// One map per EDataType value below kSize, at the data type's index; registerUpdaterElementData
    /// must be called again after it.
    /// </summary>
    public void reset()
    {
      // Clearing drops the registered default data along with the maps.
      mUpdaterElementDataArray.removeAll();
      // With kSize equal to 1, this adds a single map at index 0, the kElementBodyData slot.
      for (int dataType = 0; dataType < (int)EDataType.kSize; dataType++)
        mUpdaterElementDataArray.add(new BrxDocumentMap());
    }

    public int UpdateMaxTime
    {
      get
      {
        return mnUpdateMaxTime;
      }
      set
      {
        mnUpdateMaxTime = value;
      }
    }

    public bool On
    {
      get
      {
        return mbOn;
      }
      // Setting this false makes every entry point return kOk without work.
      set
      {
        mbOn = value;
      }
    }

    /// <summary>
    /// Brings the document's element data up to date with one change: data is created for the
    /// working elements among the added ones, the data of modified elements is marked for the next
    /// update, and the data of deleted elements is dropped.
    /// </summary>
    protected ResultStatus onElementsChanged(Document document, BrxDocumentMap map, ElementArray addedElements,
                                             ICollection<ElementId> modifiedElementIds, ICollection<ElementId> deletedElementIds)
    {
      if (!mbOn)
        return ResultStatus.kOk;
      if (document == null || map == null)
        return ResultStatus.kFail;
      // The per-document array must already carry the prototype copied in by onDocumentOpened;
      // otherwise the call fails with kFail.
      var elementDataArray = map.getDocumentValue(document) as BrxUpdaterElementDataArray;
      if (elementDataArray == null)
        return ResultStatus.kFail;
      var defaultData = elementDataArray.DefaultData as BrxUpdaterElementData;
      if (defaultData == null)
        return ResultStatus.kFail;
      var resultStatus = ResultStatus.kOk;
      if (addedElements != null && addedElements.Size > 0)
      {
        using (var workingElements = new ElementArray())
        {
          // The prototype filters the added elements, and only the elements it returns get
          // records.
          resultStatus = defaultData.getWorkingElements(addedElements, workingElements);
          foreach (Element elem in workingElements)
          {
            if (elem == null)
              continue;
            // A failed clone stops with kFail and keeps the records already added in this call.
            var newData = defaultData.createNew(NewDataType.kNewCompleteData) as BrxUpdaterElementData;
            if (newData == null)
              return ResultStatus.kFail;
            newData.ElementId = elem.Id;
            newData.setUpdateParent(elementDataArray);
            // New records are marked kNotUpdated, which travels up through their parents so the
            // next idle update picks them up.
            newData.setUpdateStatus(UpdateStatus.kNotUpdated);
            resultStatus = elementDataArray.setElementData(newData);
          }
        }
      }
      if (modifiedElementIds != null)
        foreach (ElementId elementId in modifiedElementIds)
        {
          // Modified ids are resolved through the document; elements without a record are skipped.
          BrxUpdaterElementData data = elementDataArray.getElementData(document.GetElement(elementId));
          if (data != null)
            data.setUpdateStatus(UpdateStatus.kNotUpdated);
        }
      if (deletedElementIds != null)
        foreach (ElementId elementId in deletedElementIds)
          if (elementId != null)
            elementDataArray.remove(elementId.IntegerValue);
      return resultStatus;
    }

    protected ResultStatus onDocumentOpened(Document document, BrxDocumentMap map)
    {
      if (!mbOn)
        return ResultStatus.kOk;
      using (var elementArray = new ElementArray())
      {
        if (document == null)
          return ResultStatus.kNullReference;
        if (map == null)
          return ResultStatus.kNullReference;
        // The prototype is read from the map's default array set by registerUpdaterElementData and
        // copied into the per-document array, where onElementsChanged expects to find it.
        var elementDataArray = map.DefaultData as BrxUpdaterElementDataArray;
        if (elementDataArray == null)
          return ResultStatus.kNullReference;
        var defaultData = elementDataArray.DefaultData as BrxUpdaterElementData;
        if (defaultData == null)
          return ResultStatus.kNullReference;
        elementDataArray = map.getDocumentValue(document) as BrxUpdaterElementDataArray;
        if (elementDataArray == null)
          return ResultStatus.kNullReference;
        elementDataArray.DefaultData = defaultData;
        elementDataArray.setUpdateParent(map);
        // Only the array is marked kNotUpdated here; the records created below get no status of
        // their own, unlike those made in onElementsChanged.
        elementDataArray.setUpdateStatus(UpdateStatus.kNotUpdated);
        var resultStatus = defaultData.getWorkingElements(document, elementArray);
        int index = 0;
        for (int size = elementArray.Size; index < size; ++index)
        {
          var element = elementArray[index];
          // A null element ends the rebuild with kNullReference and keeps the records created so
          // far.
          if (element == null)
            return ResultStatus.kNullReference;
          var elementData = defaultData.createNew(NewDataType.kNewCompleteData) as BrxUpdaterElementData;
          if (elementData == null)
            return ResultStatus.kNullReference;
          elementData.ElementId = element.Id;
          elementData.setUpdateParent(elementDataArray);
          resultStatus = elementDataArray.setElementData(elementData);
        }
        return resultStatus;
      }
    }

    /// <summary>
    /// Returns true only when registration has attached both layers of default data and the
    /// prototype reports itself available.
    /// </summary>
    protected bool isAvailable(BrxDocumentMap map)
    {
      if (map == null)
        return false;
      var defaultData = map.DefaultData as BrxUpdaterElementDataArray;
      if (defaultData == null)
        return false;
      var data = defaultData.DefaultData as BrxUpdaterElementData;
      return data != null && data.isAvailable();
    }

    /// <summary>
    /// Decides whether idle updates are worth running. It returns false for a perspective 3D view,
    /// a schedule or an internal view, and in that case it also unregisters the idling handler.
    /// </summary>
    protected bool canRegisterIdlingEventHandler(Document document, EventArgs args)
    {
      using (var elementArray = new ElementArray())
      {
        View3D view3D = null;
        var isSchedule = false;
        var isInternal = false;
        var documentChangedEventArgs = args as DocumentChangedEventArgs;
        var viewActivatedEventArgs = args as ViewActivatedEventArgs;

        if (documentChangedEventArgs != null)
        {
          if (document == null)
            return false;
          view3D = document.ActiveView as View3D;
          // With no active view, or an internal one, the view is inferred from the changes: it is
          // used only if exactly one modified element has exactly the type View3D. Two such views
          // leave view3D as the cast of the active view.
          if (document.ActiveView == null || document.ActiveView != null && document.ActiveView.ViewType == ViewType.Internal)
          {
            foreach (var modifiedElementId in documentChangedEventArgs.GetModifiedElementIds())
            {
              if (modifiedElementId == null)
                continue;
              var element = BrxElementId.getElement(modifiedElementId);
              if (element == null)
                continue;
              if (element.GetType() == typeof(Autodesk.Revit.DB.View3D))
                elementArray.Append(element);
            }
            if (elementArray.Size == 1)
              view3D = elementArray[0] as View3D;
          }
          // An internal active view still sets isInternal here, so an inferred View3D changes the
          // outcome only when there is no active view.
          if (document.ActiveView != null)
          {
            if (document.ActiveView.ViewType == ViewType.Schedule)
              isSchedule = true;
            else if (document.ActiveView.ViewType == ViewType.Internal)
              isInternal = true;
          }
        }
        else if (viewActivatedEventArgs != null)
        {
          // For view activation, only the newly active view is checked.
          view3D = viewActivatedEventArgs.CurrentActiveView as View3D;
          if (viewActivatedEventArgs.CurrentActiveView != null)
          {
            if (viewActivatedEventArgs.CurrentActiveView.ViewType == ViewType.Schedule)
              isSchedule = true;
            else
              isInternal = isInternal || viewActivatedEventArgs.CurrentActiveView.ViewType == ViewType.Internal;
          }
        }

        // The && binds first: a perspective 3D view, or a schedule, or an internal view blocks
        // registration.
        if (view3D != null && view3D.IsPerspective || isSchedule || isInternal)
        {
          Jalranix.BrxApplication.BrxApplicationEvents.instance().unregisterIdlingEventHandler();
          return false;
        }
        return true;
      }
    }

    public void pl()
    {
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      // The map array is disposed only on the explicit Dispose path.
      if (disposing)
      {
        mUpdaterElementDataArray.Dispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected Guid mId;
    protected UpdateStatus mUpdateStatus;
    /// <summary>
    /// Parent that setUpdateStatus notifies when this manager becomes kNotUpdated.
    /// </summary>
    protected BrxIUpdater mUpdateParent;
    /// <summary>
    /// Holds one BrxDocumentMap per EDataType at that type's index; reset rebuilds it.
    /// </summary>
    protected readonly BrxArray mUpdaterElementDataArray = new BrxArray();
    protected int mnIndexMap;
    protected int mnUpdateMaxTime;
    protected bool mbOn;
    protected static BrxUpdaterManager mInstance = null;
  }
}
