/*
 * Extends BrxMap with an element count that starts at zero; addSubTotalToTotal sums these counts
 * when both maps are BrxOutputTotals.
 */
using System;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
  public class BrxOutputTotals : BrxMap
  {
    public BrxOutputTotals() : base()
    {
      try
      {
        mElementCount = 0;
      }
      catch (Exception)
      {
        Dispose(true);
        throw;
      }
    }

    public int ElementCount
    {
      get 
      { 
        return mElementCount;
      }
      set
      {
        mElementCount = value;
      }
    }

    private int mElementCount;
  }
}
