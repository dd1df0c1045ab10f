/*
 * Pairs the id an element had before a copy with the id it got after it, plus the initial ids of
 * the elements it refers to. All three ids are created with the object and exposed through
 * getter-only properties, so callers fill them in place with setElement or add rather than
 * replacing them.
 */
namespace Jalranix.BrxData
{
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class BrxElementIdCloned : IComparable, IDisposable
    {
        private readonly BrxElementId mInitialId = new BrxElementId();
        private readonly BrxElementId mNewId = new BrxElementId();
        private readonly BrxElementIdArray mInitialIdReferences = new BrxElementIdArray();

        /// <summary>
        /// Orders by initial id only. Another pair is compared by its initial id, and any other
        /// object goes to the initial id's own CompareTo, so a lookup can pass a bare id. The new
        /// id and the references never affect the order.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxElementIdCloned cloned = obj as BrxElementIdCloned;
            if (cloned != null)
            {
                return this.mInitialId.CompareTo(cloned.mInitialId);
            }
            return this.mInitialId.CompareTo(obj);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Each member is disposed inside its own finally, so a throw from one Dispose
                // still lets the rest be released, in the order references, new id, initial id.
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    try
                    {
                        this.mInitialIdReferences.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            this.mNewId.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                this.mInitialId.Dispose();
                            }
                            finally
                            {
                            }
                        }
                    }
                }
            }
        }

        private void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public BrxElementId InitialId
        {
            get
            {
                return this.mInitialId;
            }
        }

        public BrxElementId NewId
        {
            get
            {
                return this.mNewId;
            }
        }

        public BrxElementIdArray InitialIdReferences
        {
            get
            {
                return this.mInitialIdReferences;
            }
        }
    }
}
