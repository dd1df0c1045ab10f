/*
 * Orders strings with nulls first and two nulls equal; non-null pairs use string.CompareTo.
 */
using System.Collections.Generic;

namespace Jalranix.RrxUtils
{
  // Just wraps a string comparer
  public class RrxStringComparer : IComparer<string>
  {
    public virtual int Compare(string x, string y)
    {
        if (x == null)
        {
            int nResult = 0;
            if (y != null)
            {
                // ~0 is -1, placing a null x before a non-null y.
                nResult = ~nResult;
            }
            return nResult;
        }
        if (y == null)
        {
            return 1;
        }
        return x.CompareTo(y);
    }
  }

}
