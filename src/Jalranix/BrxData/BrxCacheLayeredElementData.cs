/*
 * Adds a base-configuration solid reference to host element data, read and replaced through its
 * property. Dispose forwards to the host class on both the disposing and non-disposing paths,
 * where the owned solid and id are released.
 */
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{
  public class BrxCacheLayeredElementData : BrxCacheHostElementData
  {
    protected BrxSolid mSolidBaseConfiguration;

    public BrxCacheLayeredElementData()
    {
    }

    public BrxSolid SolidBaseConfiguration
    {
      get {
        return mSolidBaseConfiguration;
      }
      set {
        mSolidBaseConfiguration = value;
      }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
