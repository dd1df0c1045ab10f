using System;
using System.Linq;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;
using Jalranix.RrxDataManagers;
using Autodesk.Revit.DB.Events;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxData
{
    // Summary:
    //     A Rapidraw map specialization. Stores one managed object (e.g RrxDictionaryManager)
    //     per document. Automatically handles RTContext's Application open and close document
    //     events to remove the appropriate dictionary from the association list.
    //
    public class RrxDocumentMap : Jalranix.RrxUtils.RrxMap, Jalranix.RrxDataManagers.RrxIEvents, RrxIUpdater
    {
        // Summary:
        //     Client event handler when the associated Autodesk Revit document is closed or
        //     saved. Automatically removes the association of document and dictionary form
        //     this DocumentMap class.
        //
        // Parameters:
        //   obj:
        //     The caller of the event (not used).
        //
        //   args:
        //     The Revit event arguments.
        //
        //   eventType:
        //     The event type.
        //
        // Returns:
        //     ResultStatus.kOk in case of sucess, ResultStatus.kFail or one of the other
        //     Jalranix.RrxEnums.ResultStatus failed enumerations in case of an error. Be aware that this
        //     function should return Failed in case of an error, alternatively more specific failed
        //     values
        //
        public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
        {
            // On close, the active pointers are cleared before removing the entry, so
            // getActiveData never returns data belonging to a closed document.
            if (eventType == EventType.kDocumentClosing)
            {
                Autodesk.Revit.DB.Events.DocumentClosingEventArgs dcevent = args as Autodesk.Revit.DB.Events.DocumentClosingEventArgs;
                int shiftIndex = -1;
                if (dcevent == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;

                Document document = dcevent.Document;
                if (document == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;


                if (mActiveDocumentId.Document != null)
                {
                    if (mActiveDocumentId.CompareTo(document) == 0)
                    {
                        mActiveDocumentId.Document = null;
                        mActiveData = null;
                    }
                }

                if (this.find(document, ref shiftIndex))
                {
                    ResultStatus status = this.removeAt(shiftIndex);

                    if (status != ResultStatus.kOk)
                        return status;
                }

            }

            Autodesk.Revit.DB.Events.PostDocEventArgs sdevent = args as Autodesk.Revit.DB.Events.PostDocEventArgs;
            Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs rdevent = args as Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs;

            // New, open and first-work events all try to add a fresh data object. For a document
            // that is already mapped, the result depends on how add treats a duplicate key.
            if (eventType == EventType.kDocumentCreated || eventType == EventType.kDocumentOpened || eventType == EventType.kDACHCommandExecutedFirstTime)
            {
                Document doc = null;
                if (sdevent != null)
                    doc = sdevent.Document;
                else if (rdevent != null)
                    doc = rdevent.Document;
                else if (eventType == EventType.kDACHCommandExecutedFirstTime)
                {
                    // The module's first command that created work in the document raises it
                    // without arguments, with the document as obj.
                    doc = obj as Document;
                }


                if (doc == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;

                RrxIData defaultData = mDefaultData;
                if (defaultData != null)
                {
                    object data = defaultData.createNew();
                    RrxDocumentId documentId = new RrxDocumentId(doc);
                    if (data == null)
                        return Jalranix.RrxEnums.ResultStatus.kFail;
                    if (documentId == null)
                        return Jalranix.RrxEnums.ResultStatus.kFail;
                    return this.add(documentId, data);
                }
            }
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }


        public virtual System.Guid getEventHandlerId()
        {
            return mId;
        }

        public virtual UpdateStatus getUpdateStatus()
        {
            return mUpdateStatus;
        }


        public virtual void setUpdateStatus(UpdateStatus status)
        {
            mUpdateStatus = status;

            RrxIUpdater updateParent = mUpdateParent;
            // just set the status of the document map in case someone has changed
            // one of the dictionaries within the map.
            if (updateParent != null)
            {
                // Only ChangesPending is propagated upward; clearing a status never clears the
                // parent's status.
                if (status == UpdateStatus.kNotUpdated)
                {
                    if (updateParent.getUpdateStatus() != UpdateStatus.kNotUpdated)
                        mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
                }
            }
        }

        public virtual ResultStatus update(RrxUpdateContextData updateContext)
        {
            // The active document's data is updated first. Only one pending member is updated per
            // call, and the map is marked NoChanges only when none is pending.
            RrxIUpdater memberUpdater = mActiveData as RrxIUpdater;
            if (memberUpdater != null && memberUpdater.getUpdateStatus() != UpdateStatus.kUpdated)
            {
                return memberUpdater.update(updateContext);
            }
            // check the rest of the map.
            for (int i = 0; i < size(); i++)
            {
                memberUpdater = Values[i] as RrxIUpdater;
                if (memberUpdater != null && memberUpdater.getUpdateStatus() != UpdateStatus.kUpdated)
                {
                    return memberUpdater.update(updateContext);
                }
            }
            // no updates
            mUpdateStatus = UpdateStatus.kUpdated;
            return ResultStatus.kOk;
        }


        public virtual RrxIUpdater getUpdateParent()
        {
            return mUpdateParent;
        }


        public virtual void setUpdateParent(RrxIUpdater updater)
        {
            mUpdateParent = updater;
        }


        //
        // Summary:
        //     Removes the map element at the specified index.
        //
        // Parameters:
        //   index:
        //     Zero based index.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public override ResultStatus removeAt(int index)
        {
            // Array values have their elements deleted before the entry is removed from the map.
            RrxArray dictionaries = Values[index] as RrxArray;
            if (dictionaries != null)
            {
                dictionaries.deleteAll();
            }
            return base.removeAt(index);
        }

        //
        // Summary:
        //     Resets the map.
        public void reset()
        {
            removeAll();
            mUpdateStatus = UpdateStatus.kNotUpdated;
        }

        //
        // Summary:
        //     Gets the association of a document with an object.
        //
        // Parameters:
        //   document:
        //     The document as defined by Revit.
        //
        // Returns:
        //     On success the object, 0 (null pointer) on failure
        public object getDocumentValue(Document document)
        {

            if (document == null)
                return null;

            return getValue(document);
        }

        //
        // Summary:
        //     Sets the value of the document.
        //
        // Parameters:
        //   document:
        //     The document as defined by Revit.
        //
        //   obj:
        //     The object, e.g. a Jalranix.RrxData.RrxDictionaryManager.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus setDocumentValue(Document document, object obj)
        {
            if (document == null)
                return Jalranix.RrxEnums.ResultStatus.kFail;

            if (obj == null)
                return Jalranix.RrxEnums.ResultStatus.kFail;

            int index = 0;
            // An existing association is never replaced; AlreadyExists is returned instead.
            if (find(document, ref index))
                return Jalranix.RrxEnums.ResultStatus.kAlreadyInList;

            RrxDocumentId documentId = new RrxDocumentId(document);
            if (documentId == null)
                return Jalranix.RrxEnums.ResultStatus.kFail;

            return add(documentId, obj);
        }

        //
        // Summary:
        //     Removes the association between an object and a document.
        //
        // Parameters:
        //   document:
        //     The document.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus removeDocument(Document document)
        {
            if (document == null)
                return Jalranix.RrxEnums.ResultStatus.kFail;

            if (mActiveDocumentId.CompareTo(document) == 0)
            {
                mActiveDocumentId.Document = null;
                mActiveData = null;
            }
            return remove(document);
        }


        //  Returns an active document.
        //  上一文档被设置为当前文档使用了方法setActiveDocument(document);
        public Document getActiveDocument()
        {
            return mActiveDocumentId.Document;
        }

        //  ResultStatus setActiveDocument(Document document)  
        //
        // Summary:
        //     Sets an active document.
        //
        // Parameters:
        //   document:
        //     The document.
        //
        // Returns:
        //     ResultStatus.kOk in case of success, ResultStatus.kFail or one of the
        //     other failed ResultStatus enumeration value in case of an error
        public Jalranix.RrxEnums.ResultStatus setActiveDocument(Document document)
        {
            if (document == null)
                return Jalranix.RrxEnums.ResultStatus.kFail;

            // Activation silently does nothing for an unmapped document, yet Succeeded is still
            // returned.
            if (mActiveDocumentId.CompareTo(document) != 0)
            {
                object obj = getValue(document);
                if (obj != null)
                {
                    mActiveDocumentId.Document = document;
                    mActiveData = obj;
                }
            }
            return Jalranix.RrxEnums.ResultStatus.kOk;
        }


        //
        // Summary:
        //     Gets the data of the document which has been flagged 'active'
        //
        // Returns:
        //     The active data. Null otherwise
        public object getActiveData()
        {
            return mActiveData;
        }

        protected readonly RrxDocumentId mActiveDocumentId = new RrxDocumentId();
        protected object mActiveData;
        protected int mnUpdaterIndex;


        //-----------------private members
        // unique id of this instance. 当前实例的唯一ID

        protected System.Guid mId;
        protected UpdateStatus mUpdateStatus;   //更新状态
        protected RrxIUpdater mUpdateParent;


        public void ReleaseDocumentMapResources()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
              
                try
                {
                    ReleaseDocumentMapResources();
                }
                finally
                {
                    try
                    {
                        // Base class dispose
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        // The active document id is disposed last, after the base map is released.
                        mActiveDocumentId.Dispose();
                    }
                }
            }
            else
            {
                // Call the base destructor
                base.Dispose(disposing);
            }

        }
    }
}
