using System;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Pairs an integer ID with a floating-point ID; both start at zero.
    /// </summary>
    public class RrxInt64DoubleId : IComparable
    {
        public long mnId;
        public double mdId;

        public RrxInt64DoubleId()
        {
            mnId = (long)0;
            mdId = (double)0.0;
        }

        public virtual int CompareTo(object obj)
        {
            return -1;
        }
    }
}
