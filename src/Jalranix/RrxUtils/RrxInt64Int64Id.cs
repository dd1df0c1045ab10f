/*
 * Holds a pair of 64-bit ids that order lexicographically, first by Id1 and then by Id2, so the
 * pair can serve as a sortable key.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalranix.RrxUtils
{
    public class RrxInt64Int64Id : IComparable, IDisposable
    {
        private long miId1;

        private long miId2;

        public RrxInt64Int64Id(long id1, long id2)
        {
            miId1 = id1;
            miId2 = id2;
        }

        /// <summary>
        /// Both ids default to -1.
        /// </summary>
        public RrxInt64Int64Id()
        {
            miId1 = -1L;
            miId2 = -1L;
        }

        /// <summary>
        /// A null object ranks below this one, so the method returns 1. Any other object is cast to
        /// this type, so a different type throws InvalidCastException. Example: (1,5) against (1,7)
        /// ties on Id1 and returns -1 from Id2, while (2,0) against (1,9) returns 1 from Id1 alone.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            long id1 = miId1;
            long otherId1 = ((RrxInt64Int64Id)obj).miId1;
            if (id1 != otherId1)
            {
                int result1 = id1.CompareTo(otherId1);
                GC.KeepAlive(this);
                return result1;
            }
            long id2 = miId2;
            int result2 = id2.CompareTo(((RrxInt64Int64Id)obj).miId2);
            GC.KeepAlive(this);
            return result2;
        }

        public long Id1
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

        public long Id2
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
        #region IDisposable Support

        /// <summary>
        /// Empty hook; nothing is held that needs releasing.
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
