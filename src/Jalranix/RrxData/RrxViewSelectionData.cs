/*
 * Holds a view selection, kept as an owned element-id array, together with a flag limiting it to
 * the current view, and writes both as a named block to a text stream. The persistency members
 * return fixed values and leave the stored data untouched. Disposing releases the owned array.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;

namespace Jalranix.RrxData
{
    public class RrxViewSelectionData : RrxIPersistency, IDisposable
    {
        private void dispose()
        {
        }

        /// <summary>
        /// Created once and never reassigned; the ViewSelection setter refills this instance
        /// instead of replacing it.
        /// </summary>
        private readonly RrxElementIdArray mViewSelection = new RrxElementIdArray();
        private bool mbCurrentViewOnly;

        public virtual int CompareTo(object obj, int context)
        {
            return CompareTo(obj);
        }

        public virtual int CompareTo(object obj)
        {
            // Returns -10 whatever obj is, so the result is never 0 and no two instances compare
            // as equal.
            return -10;
        }

        public virtual RrxEnums.ResultStatus getParameters(RrxPersistencyContext context)
        {
            return RrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual RrxEnums.ResultStatus setParameters(RrxPersistencyContext context)
        {
            return RrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual object getDataId(int context)
        {
            return null;
        }

        public virtual object createNew()
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
        }

        public void listAllParameters(RrxUtils.RrxStreamWriterText stream)
        {
            // A null stream writes nothing; otherwise the flag and the array's own listing are
            // wrapped between matching start and end markers.
            if (stream != null)
            {
                stream.writeBlockStart("RrxViewSelectionData");
                stream.writeLine("CurrentViewOnly", mbCurrentViewOnly);
                mViewSelection.listAllParameters(stream);
                stream.writeBlockEnd("RrxViewSelectionData");
            }
        }

        public RrxElementIdArray ViewSelection
        {
            get
            {
                return mViewSelection;
            }
            set
            {
                // Clearing first means the array ends up holding only what add takes from value,
                // and references obtained earlier from the getter keep pointing at the same
                // instance.
                mViewSelection.clear();
                mViewSelection.add(value);
            }
        }
        public bool CurrentViewOnly
        {
            get
            {
                return mbCurrentViewOnly;
            }
            set {
                mbCurrentViewOnly = value;
             }
        }

        protected virtual void Dispose(bool disposing) //[In] bool 
        {
            if (disposing)
            {
                // The finally block disposes the array even if the local cleanup throws; when
                // disposing is false nothing is released.
                try
                {
                    dispose();
                }
                finally
                {
                    mViewSelection.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
