/*
 * Holds a pair of 64-bit ids that compare by the first id and then by the second, which makes
 * instances usable as sortable keys such as BrxArray entries. Example: (1,5) against (1,9) gives a
 * negative result.
 */
using System;

namespace Jalranix.BrxUtils
{
    public class BrxInt64Int64Id : IComparable, IDisposable
    {
        private Int64 miId1;
        private Int64 miId2; 

        public BrxInt64Int64Id(Int64 id1, Int64 id2)
        {
            miId1 = id1;
            miId2 = id2;
        }
        public BrxInt64Int64Id()
        {
            // Both ids default to -1.
            miId1 = -1;
            miId2 = -1;
        }

        public virtual int CompareTo(object obj)
        {
            // A null argument always compares lower. A non-null argument of any other type makes
            // the cast throw InvalidCastException.
            if (obj == null)
                return 1;
            int result;
            Int64 stid = miId1;
            Int64 destid = ((BrxInt64Int64Id)obj).miId1;
            if (stid != destid)
            {
                result = stid.CompareTo(destid);
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                result = miId2.CompareTo(((BrxInt64Int64Id)obj).miId2);
                GC.KeepAlive(this);
                return result;
            }
        }
        public Int64 Id1
        {
            get
            {
                return miId1;
            }
            set
            {
                miId1 = value;
            }
        }
        public Int64 Id2
        {
            get
            {
                return miId2;
            }
            set
            {
                miId2 = value;
            }
        }

        /// <summary>
        /// An empty hook for subclasses; no resources are held.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
