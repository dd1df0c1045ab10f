/*
 * Holds one registered element handler, the optional handler that sets its family-type data, and
 * two arrays for the data gathered for elements and for element types.
 * DrxElementHandlerManagerData.add creates these objects and fills in both handlers. Disposing
 * releases the two arrays; the handlers are not disposed.
 */
using System;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
  public class DrxElementHandlerData : IComparable, IDisposable
  {
    DrxIElementHandler mElementHandler = null;
    DrxIElementHandler mElementTypeSetDataHandler = null;
    readonly DrxArray mElementDataArray = new DrxArray(false, false, -1);
    readonly DrxArray mElementTypeDataArray = new DrxArray(false, false, -1);

    // Disposable class implementation - Start
    #region IDisposable Members
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {

        }
        finally
        {
          // The nested finally still disposes the element data array if disposing the type data
          // array throws.
          try
          {
            mElementTypeDataArray.Dispose();
          }
          finally
          {
            mElementDataArray.Dispose();
          }
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    #endregion
    // Disposable class implementation - End

    public virtual int CompareTo(object obj)
    {
      // Always returns 1, so no handler entry ever compares equal to anything, not even to itself.
      return 1;
    }

    public DrxIElementHandler ElementHandler
    {
      get
      {
        return mElementHandler;
      }
      set
      {
        mElementHandler = value;
      }
    }

    public DrxIElementHandler ElementTypeSetDataHandler
    {
      get
      {
        return mElementTypeSetDataHandler;
      }
      set
      {
        mElementTypeSetDataHandler = value;
      }
    }

    public DrxArray ElementDataArray
    {
      get
      {
        return mElementDataArray;
      }
    }

    public DrxArray ElementTypeDataArray
    {
      get
      {
        return mElementTypeDataArray;
      }
    }
  }
}
