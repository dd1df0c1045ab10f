/*
 * Holds a pair of int ids that compare by the first id and then by the second, which makes
 * instances usable as sortable keys such as BrxArray entries. Example: (2,4) against (3,0) is
 * negative, because the first ids already differ.
 */
using System;

namespace Jalranix.BrxUtils
{
    public class BrxIntIntId : IComparable, IDisposable
    {
        private int mnId1;
        private int mnId2;

        public BrxIntIntId(int id1, int id2)
        {
            mnId1 = id1; 
            mnId2 = id2;   
        }
        public BrxIntIntId()      
        {
            // Both ids default to -1.
            mnId1 = -1; 
            mnId2 = -1;   
        }

        public virtual int CompareTo(object obj)
        {
            // A null argument always compares lower. A non-null argument of any other type makes
            // the cast throw InvalidCastException.
            if (obj == null)
                return 1;
            int result;
            int stid = mnId1;
            int destid = ((BrxIntIntId)obj).mnId1;
            if (stid != destid)
            {
                result = stid.CompareTo(destid);
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                result = mnId2.CompareTo(((BrxIntIntId)obj).mnId2);
                GC.KeepAlive(this);
                return result;
            }
        }
        public int Id1
        {
            get
            {
                return mnId1;
            }
            set
            {
                mnId1 = value;
            }
        }
        public int Id2
        {
            get
            {
                return mnId2;
            }
            set
            {
                mnId2 = value;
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
