/*
 * Holds a long id and a double value, both starting at zero, and returns -1 from CompareTo.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxInt64DoubleId : IComparable
    {
        public long mnId;
        public double mdId;

        public RrxInt64DoubleId()
        {
            mnId = 0;
            mdId = 0.0;
        }

        public virtual int CompareTo(object obj)
        {
            return -1;
        }
    }
}
