using System;
using System.Collections.Generic;

namespace Jalranix.BrxUtils
{
	/// <summary>
	/// Orders null before every non-null string, and treats two nulls as equal.
	/// </summary>
	public class BrxStringComparer : IComparer<string>
    {
        public virtual int Compare(string x, string y)
        {
            if( x == null)
            {
                int retValIfYIsNull = 0;
                if( y != null)
                    retValIfYIsNull = ~retValIfYIsNull;

                return retValIfYIsNull;
            }

            if( y == null)
                return 1;

            // This uses culture-sensitive comparison under the current culture, not ordinal order.
            int retVal = x.CompareTo(y);

            // This member simply accesses an argument or member variable and must not directly
            // or indirectly release this object or free the memory backing it.
            // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
            GC.KeepAlive( this );
            return retVal;
        }
    }
}
