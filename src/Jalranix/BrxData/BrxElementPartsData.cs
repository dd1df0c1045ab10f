/*
 * Pairs one element id with a list of part records and orders these pairs by element id. Dispose
 * only reaches an empty close hook, so it neither clears nor disposes the parts.
 */
using Jalranix.BrxData;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jalranix.BrxData
{
    public class BrxElementPartsData : IComparable, IDisposable
    {
        public BrxElementPartsData()
        {
            mElementId = null;
        }
        /// <summary>
        /// An entry with a null id sorts first: it returns -1 before obj is checked, even when obj
        /// is null or another null-id entry. Otherwise a null obj or an object of a different type
        /// sorts before this one, so the method returns 1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (this.mElementId == null)
            {
                return -1;
            }
            if (obj == null)
            {
                return 1;
            }
            BrxElementPartsData brxElementPartsData = obj as BrxElementPartsData;
            if (brxElementPartsData == null)
            {
                return 1;
            }
            return this.mElementId.ElementId.Compare(brxElementPartsData.mElementId.ElementId);
        }
#region Public properties
        public BrxElementId ElementId
        {
            get
            {
                return this.mElementId;
            }
            set
            {
                mElementId = value;
            }
        }
        /// <summary>
        /// There is no setter, so callers fill this list in place. The same list instance lasts for
        /// the whole life of the object.
        /// </summary>
        public List<BrxPartData> Parts
        {
            get
            {
                return this.mParts;
            }
        }
#endregion
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Parts_Close();
            }
        }
        private void Parts_Close()
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected BrxElementId mElementId;
        protected readonly List<BrxPartData> mParts = new List<BrxPartData>();
    }
}
