/*
 * Holds one value per Revit document, keyed by DrxDocumentId, and keeps those values in step with
 * document events. onEvent adds a fresh value, made from the map's default data, when a document
 * is opened, created or first used by a command, and removes the entry when the document closes.
 * One entry can be marked active, with its document and value cached in mActiveDocumentId and
 * mActiveData. Both removal paths, the close event and removeDocument, clear that cache when it
 * matches. As an updater, the map drives its values through update one at a time and passes a
 * kNotUpdated status up to its parent.
 */
using System;

using Array = Jalranix.DrxUtils.DrxArray;
using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;

using DrxUIApp = Autodesk.Revit.UI.UIApplication;
using DrxCmdData = Autodesk.Revit.UI.ExternalCommandData;
using ElemArray = Autodesk.Revit.DB.ElementArray;
using ElementId = Autodesk.Revit.DB.ElementId;
using DBEvents = Autodesk.Revit.DB.Events;
using DBCurveElem = Autodesk.Revit.DB.CurveElement;
using DBEntityFilter = Autodesk.Revit.DB.ElementIntersectsElementFilter;
using DBCategory = Autodesk.Revit.DB.BuiltInCategory;
using Document = Autodesk.Revit.DB.Document;

using DrxDocumentId = Jalranix.DrxData.DrxDocumentId;

namespace Jalranix
{
    namespace DrxData
    {
        public class DrxDocumentMap :   Jalranix.DrxUtils.DrxMap,
                                        DrxDataManagers.DrxIEvents,
                                        DrxIUpdater
        {
            protected Guid mId;
            protected EnumDefs.UpdateStatus mUpdateStatus;
            protected DrxIUpdater mUpdateParent;

            /// <summary>
            /// The reference is readonly but the contents are mutable: setActiveDocument,
            /// removeDocument and onEvent change its Document instead of replacing it, and its
            /// Document is null when nothing is active.
            /// </summary>
            protected readonly DrxDocumentId mActiveDocumentId = new DrxDocumentId();
            /// <summary>
            /// The value stored for the active document, cached so getActiveData and update need no
            /// lookup; it is set and cleared together with mActiveDocumentId.
            /// </summary>
            protected object mActiveData;

            protected int mnUpdaterIndex;

            public virtual EnumDefs.ResultStatus onEvent(object obj, System.EventArgs args, EnumDefs.EventType eventType)
            {
                EnumDefs.ResultStatus nResult = EnumDefs.ResultStatus.kOk;

                if (eventType == EnumDefs.EventType.kDocumentClosing)
                {
                    DBEvents.DocumentClosingEventArgs eventArgs = args as DBEvents.DocumentClosingEventArgs;
                    int nIndex = -1;
                    if (eventArgs == null)
                        return EnumDefs.ResultStatus.kInvalidInput;

                    Document document = eventArgs.Document;
                    if (document == null)
                        return EnumDefs.ResultStatus.kInvalidInput;
                    // The outer check skips the comparison when nothing is active. The active
                    // cache is cleared before the entry is removed, so it never points at a
                    // removed value.
                    if (mActiveDocumentId.Document != null)
                        if (mActiveDocumentId.CompareTo(document) == 0)
                        {
                            mActiveDocumentId.Document = null;
                            mActiveData = null;
                        }
                    // Closing a document that the map never recorded is not an error and returns
                    // kOk.
                    if (find(document, ref nIndex))
                    {
                        nResult = removeAt(nIndex);
                        if (nResult != EnumDefs.ResultStatus.kOk)
                            return nResult;
                    }
                }
                else
                    if ( 	
                            (eventType == EnumDefs.EventType.kDocumentOpened) ||
                            (eventType == EnumDefs.EventType.kDocumentCreated) ||
                            (eventType == EnumDefs.EventType.kJALRANIXCommandExecutedFirstTime)
                        )
                    {
                        // Opened and created events carry the document in PostDocEventArgs; for
                        // the first command execution the document arrives as the sender object
                        // instead.
                        DBEvents.PostDocEventArgs eventArgs = args as DBEvents.PostDocEventArgs;
                        Document document = null;
                        if (eventArgs != null)
                            document = eventArgs.Document;
                        else
                            if (eventType == EnumDefs.EventType.kJALRANIXCommandExecutedFirstTime)
                                document = obj as Document;
                        if (document == null)
                            return EnumDefs.ResultStatus.kInvalidInput;

                        // With no default data set, these events add nothing and still return kOk;
                        // otherwise the result of add becomes the method's result.
                        if (mDefaultData != null)
                        {
                            object value = mDefaultData.createNew();
                            DrxDocumentId key = new DrxDocumentId(document);
                            if (value == null)
                                return EnumDefs.ResultStatus.kInvalidInput;
                            if (key == null)
                                return EnumDefs.ResultStatus.kInvalidInput;

                            nResult = add(key, value);
                        }
                    }
                return nResult;
            }

            public virtual Guid getEventHandlerId()
            {
                return mId;
            }

            public virtual EnumDefs.UpdateStatus getUpdateStatus()
            {
                return mUpdateStatus;
            }

            public virtual void setUpdateStatus(EnumDefs.UpdateStatus status)
            {
                mUpdateStatus = status;

                // Only a change to kNotUpdated travels upward. It stops at a parent already marked
                // kNotUpdated, so a chain of updaters is walked once rather than on every call.
                DrxIUpdater updater = mUpdateParent;
                if (updater != null)
                    if (status == EnumDefs.UpdateStatus.kNotUpdated)
                        if (updater.getUpdateStatus() != EnumDefs.UpdateStatus.kNotUpdated)
                            mUpdateParent.setUpdateStatus(EnumDefs.UpdateStatus.kNotUpdated);
            }

            public virtual EnumDefs.ResultStatus update(DrxUpdateContextData updateContext)
            {
                // The active document's value gets priority. Each call updates at most one pending
                // value and returns that call's result, so a caller repeats update until the map's
                // own status becomes kUpdated. Example: with three values, no pending active value
                // and only the second value pending, the first call updates the second. The next
                // call, if that value now reports kUpdated, finds none pending and marks the map
                // kUpdated.
                DrxIUpdater updater = mActiveData as DrxIUpdater;
                if (updater != null)
                    if (updater.getUpdateStatus() != EnumDefs.UpdateStatus.kUpdated)
                        return updater.update(updateContext);

                int nIndex = 0;

                int nSize = size();
                while (nIndex < nSize)
                {
                    updater = Values[nIndex] as DrxIUpdater;
                    if (updater != null)
                        if (updater.getUpdateStatus() != EnumDefs.UpdateStatus.kUpdated)
                            return updater.update(updateContext);
                    ++nIndex;
                }
                mUpdateStatus = EnumDefs.UpdateStatus.kUpdated;
                return EnumDefs.ResultStatus.kOk;
            }

            public virtual DrxIUpdater getUpdateParent()
            {
                return mUpdateParent;
            }

            public virtual void setUpdateParent(DrxIUpdater updater)
            {
                mUpdateParent = updater;
            }

            public override EnumDefs.ResultStatus removeAt(int index)
            {
                // A value held as a DrxArray is emptied with deleteAll before its entry leaves the
                // map; the close event removes entries through this override.
                Array array = Values[index] as Array;
                if (array != null)
                    array.deleteAll();

                return base.removeAt(index);
            }

            public void reset()
            {
                removeAll();
                // After clearing, the map reports kNotUpdated, so its parent chain treats it as
                // needing an update again.
                mUpdateStatus = EnumDefs.UpdateStatus.kNotUpdated;
            }

            public object getDocumentValue(Document document)
            {
                // A null document returns null without a lookup, the same result as a document
                // that has no entry.
                if (document == null)
                    return null;
                return base.getValue(document);
            }

            public EnumDefs.ResultStatus setDocumentValue(Document document, object obj)
            {
                int nIndex = 0;
                if (document == null)
                    return EnumDefs.ResultStatus.kInvalidInput;
                if (obj == null)
                    return EnumDefs.ResultStatus.kInvalidInput;
                // An existing entry is never overwritten: the call returns kAlreadyInList and the
                // stored value stays.
                if (find(document, ref nIndex) == true)
                    return EnumDefs.ResultStatus.kAlreadyInList;

                DrxDocumentId documentId = new DrxDocumentId(document);
                if (documentId == null)
                    return EnumDefs.ResultStatus.kInvalidInput;
                return add(documentId, obj);
            }

            public EnumDefs.ResultStatus removeDocument(Document document)
            {
                if (document == null)
                    return EnumDefs.ResultStatus.kInvalidInput;
                // CompareTo copes with an empty active key, so no null check is needed here: an
                // empty key compared with a complete document returns -1, and nothing is cleared.
                if (mActiveDocumentId.CompareTo(document) == 0)
                {
                    mActiveDocumentId.Document = null;
                    mActiveData = null;
                }
                return remove(document);
            }

            public Document getActiveDocument()
            {
                return mActiveDocumentId.Document;
            }

            public EnumDefs.ResultStatus setActiveDocument(Document document)
            {
                if (document == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                // The switch happens only when the map holds a value for the document. Otherwise
                // the previous active document stays and kOk is still returned, so callers check
                // getActiveDocument to learn whether the switch took effect.
                if (mActiveDocumentId.CompareTo(document) != 0)
                {
                    object value0 = getValue(document);
                    if (value0 != null)
                    {
                        mActiveDocumentId.Document = document;
                        mActiveData = value0;
                    }
                }
                else
                    return EnumDefs.ResultStatus.kOk;

                return EnumDefs.ResultStatus.kOk;
            }

            public object getActiveData()
            {
                return mActiveData;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                    try
                    {
                    }
                    finally
                    {
                        try
                        {
                            // The nested finally blocks make sure the active key is disposed even
                            // if the base disposal throws.
                            base.Dispose(true);
                        }
                        finally
                        {
                            mActiveDocumentId.Dispose();
                        }
                    }
                }
                else
                    base.Dispose(false);
            }
        }
    }
}
