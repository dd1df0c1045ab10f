/*
 * Gives a pair of 32-bit ids the same two-level ordering: Id1 is compared first, and Id2 decides
 * only when the Id1 values are equal.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxUtils
{
    public class RrxIntIntId : IComparable, IDisposable
    {
        private int mnId1;

        private int mnId2;

        public RrxIntIntId(int id1, int id2)
        {
            mnId1 = id1;
            mnId2 = id2;
        }

        /// <summary>
        /// Both ids start at -1.
        /// </summary>
        public RrxIntIntId()
        {
            mnId1 = -1;
            mnId2 = -1;
        }

        /// <summary>
        /// Returns 1 for null and casts anything else, so an object of another type throws
        /// InvalidCastException. int.CompareTo cannot overflow, so (int.MinValue,0) against (1,0)
        /// still gives a negative result.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int id1 = mnId1;
            int otherId1 = ((RrxIntIntId)obj).mnId1;
            if (id1 != otherId1)
            {
                int result1 = id1.CompareTo(otherId1);
                GC.KeepAlive(this);
                return result1;
            }
            int id2 = mnId2;
            int result2 = id2.CompareTo(((RrxIntIntId)obj).mnId2);
            GC.KeepAlive(this);
            return result2;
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
        #region IDisposable Support

        /// <summary>
        /// Nothing to release; Dispose only suppresses finalization.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
