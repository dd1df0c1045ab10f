using System;
using System.Runtime.ExceptionServices;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
  /// <summary>
  /// Element to element associations (a room's old room tag types), kept in a sorted element map.
  /// </summary>
  public class DrxElementMap : IDisposable
  {
    readonly DrxSortedElementMap mMap = new DrxSortedElementMap();

    public void op_Assign(DrxElementMap arr)
    {
      // arr must not be null; its entries replace this map's contents.
      mMap.op_Assign(arr.mMap);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        mMap.Dispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
