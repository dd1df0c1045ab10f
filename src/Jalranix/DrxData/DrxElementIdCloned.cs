/*
 * Pairs an initial element id with a new one and a list of ids the initial element references, so
 * old ids can be mapped to new ones. All three members start empty, are exposed read-only and are
 * filled through their own setters. Ordering looks only at the initial id.
 */
using Jalranix.DrxUtils;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxData
{
    public class DrxElementIdCloned : IComparable, IDisposable
    {
        private readonly DrxElementId mInitialId = new DrxElementId();
        private readonly DrxElementId mNewId = new DrxElementId();
        private readonly DrxElementIdArray mInitialIdReferences = new DrxElementIdArray();

        private void disposeManaged()
        {
        }

        #region IComparable Members

        public virtual int CompareTo(object obj)
        {
            DrxElementIdCloned casted = obj as DrxElementIdCloned;
            // Another pair compares by initial id. Anything else goes to the initial id's own
            // CompareTo, so a pair can be matched with a plain ElementId, Element or int.
            if (casted != null) return mInitialId.CompareTo(casted.mInitialId);
            return mInitialId.CompareTo(obj);
        }

        #endregion


        public DrxElementId InitialId { get { return this.mInitialId; } }
        public DrxElementId NewId { get { return this.mNewId; } }
        public DrxElementIdArray InitialIdReferences { get { return this.mInitialIdReferences; } }


        #region IDisposable Members

        /// <summary>
        /// The nested finally blocks dispose the reference list, then the new id, then the initial
        /// id, each running even if an earlier step throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManaged();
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
                            this.mInitialId.Dispose();
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
