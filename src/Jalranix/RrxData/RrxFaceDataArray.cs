/*
 * A typed collection built on RrxArray that accepts only RrxFaceData items and ties each copied
 * item to a parent RrxSurfaceData. copyFrom clears the array and refills it with clones of the
 * source's face data, stamping each with this array's ParentData, so ParentData should be set
 * before copying. The getSurfaceDataByElement overloads reduce an element or element id to an
 * integer id and return the first face data whose Elements contain it. listAllParameters and
 * setParameters walk the items in index order, writing them to a text stream or handing a schedule
 * context to each.
 */
using System;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class RrxFaceDataArray : RrxArray
    {
        #region Protected Data Members

        protected RrxSurfaceData mParentData;

        #region Construction, Destruction

        public RrxFaceDataArray()
            : base()
        {
            // If anything before completed = true throws, the finally block disposes the partly
            // built object before the exception leaves the constructor.
            bool completed = false;
            try
            {
                mParentData = null;
                completed = true;
            }
            finally
            {
                if (!completed)
                    Dispose(true);
            }
        }
        #endregion Construction, Destruction

        #endregion Protected Data Members

        #region Public operators

        public override ResultStatus add(IComparable key)
        {
            ResultStatus retStatus = ResultStatus.kOk;

            // A null key also fails this cast, so null and non-face objects are both rejected with
            // kInvalidData and never reach the base array.
            if ((key as RrxFaceData) == null)
            {
                RrxUtil.dbgMessage("Face Data Array add only face data objects!");
                retStatus = ResultStatus.kInvalidData;
                return retStatus;
            }

            retStatus = base.add(key);

            return retStatus;
        }

        public override void copyFrom(Object obj, int context)
        {
            // The base part is always copied, but the items are replaced only when the source is
            // also an RrxFaceDataArray.
            base.copyFrom(obj, context);

            RrxFaceDataArray srcFaceDataArr = obj as RrxFaceDataArray;

            if (srcFaceDataArr != null)
            {
                removeAll();
                // A null parent only produces a debug message; the copy still runs and the clones
                // end up with a null ParentData.
                if (mParentData == null)
                {
                    RrxUtil.dbgMessage("RrxFaceDataArray mParentData member is null!");
                }

                RrxFaceData faceData, inFaceData;
                for (int i = 0, count = srcFaceDataArr.size(); i < count; i++)
                {
                    inFaceData = srcFaceDataArr.getAt(i) as RrxFaceData;
                    if (inFaceData != null)
                    {
                        // Source items that are not RrxFaceData, or whose clone is not, are
                        // skipped without notice, so the copy can hold fewer items than the
                        // source.
                        faceData = inFaceData.clone() as RrxFaceData;
                        if (faceData != null)
                        {
                            faceData.copyFrom(inFaceData, context);

                            // Each clone is attached to this array's owner, not to the source
                            // array's owner.
                            faceData.ParentData = mParentData;

                            add(faceData);
                        }
                    }
                }
            }
        }

        public ResultStatus getSurfaceDataByElement(int elemIntegerId, ref RrxFaceData faceData)
        {
            // The scan returns the first match by index, so if items at 0 and 2 both list the
            // element, item 0 wins. On a miss, faceData is set to null and kNotFound is returned.
            ResultStatus retStatus = ResultStatus.kNotFound;//Default to ELEMENT_NOT_FOUND

            int id = 0;
            for (int i = 0; i < mKeys.Count; i++)
            {
                faceData = mKeys[i] as RrxFaceData;
                if (faceData != null && faceData.Elements.find(elemIntegerId, ref id))
                {
                    retStatus = ResultStatus.kOk;
                    break;
                }
            }

            if (retStatus != ResultStatus.kOk)
                faceData = null;

            return retStatus;
        }

        public ResultStatus getSurfaceDataByElement(RrxElementId elemId, ref RrxFaceData faceData)
        {
            // On these early returns faceData is left exactly as the caller passed it.
            if (elemId == null)
                return ResultStatus.kInvalidData;

            if (elemId.ElementId == null)
                return ResultStatus.kInvalidData;
            
            return this.getSurfaceDataByElement(elemId.ElementId.IntegerValue, ref faceData);
        }

        public  ResultStatus getSurfaceDataByElement(Autodesk.Revit.DB.Element elem, ref RrxFaceData faceData)
        {
            if (elem == null)
                return ResultStatus.kInvalidData;

            if (elem.Id == null)
                return ResultStatus.kInvalidData;

            return this.getSurfaceDataByElement(elem.Id.IntegerValue, ref faceData);
        }

        public void listAllParameters(RrxStreamWriterText stream)
        {
            RrxFaceData faceData = null;
            if (stream != null)
            {
                stream.writeBlockStart("RrxFaceDataArray");

                // The RoomSurfaceType header comes from the first item only and reads "unknown"
                // when the array is empty or item 0 is not face data.
                if (this.size() > 0)
                    faceData = this.getAt(0) as RrxFaceData;

                if (faceData != null)
                    stream.writeLine("RoomSurfaceType: ", RrxUiConvertRmq.roomSurfaceTypeToString(faceData.getRoomSurfaceType()));
                else
                    stream.writeLine("RoomSurfaceType: unknown");

                for (int i = 0, count = this.size(); i < count; i++)
                {
                    faceData = this.getAt(i) as RrxFaceData;
                    if (faceData != null)
                    {
                        stream.writeLine(string.Format("item[{0}]: {1}", i, faceData.Description));
                        faceData.listAllParameters(stream);
                    }
                }

                stream.writeBlockEnd("RrxFaceDataArray");
            }

        }

        public ResultStatus setParameters(RrxPersistencyContext context)
        {
            // Any other context type returns kOk without touching the items; a schedule context
            // that is not a surface context returns kInvalidData.
            if (context.Type == PersistencyType.kSchedule)
            {
                RrxSurfacePersistencyContext surfaceContext = context as RrxSurfacePersistencyContext;

                if (surfaceContext == null)
                    return ResultStatus.kInvalidData;

                RrxFaceData faceData;
                for (int i = 0, count = this.size(); i < count; i++)
                {
                    faceData = this.getAt(i) as RrxFaceData;
                    if (faceData != null)
                    {
                        // Each item sees its own array position. Non-face entries are skipped, so
                        // an item at index 3 still gets 3 even if index 2 was skipped.
                        surfaceContext.ExportToScheduleFaceIndex = i;
                        faceData.setParameters(context);
                    }
                }
            }
            return ResultStatus.kOk;
        }

        #endregion Public operators

        #region Public properties

        /// <summary>
        /// Changing this later does not reparent items that are already stored; only copyFrom reads
        /// it.
        /// </summary>
        public RrxSurfaceData ParentData
        {
            get { return mParentData; }
            set { mParentData = value; }
        }
        #endregion Public properties

        #region Protected operators

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches end in base.Dispose, and the try/finally makes sure the base call
            // still runs when disposing is true.
            if (disposing)
            {
                try
                {

                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion Protected operators
    }
}
