/*
 * Extends the cached element data with a second solid, kept without subtractions, which the
 * instance creates and owns for its whole life. setSolidWithoutSubstractions passes the given
 * solid to op_Assign on that owned instance rather than replacing the reference. Dispose releases
 * the owned solid after the base cleanup.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  public class BrxCacheHostElementData : BrxCacheElementData
  {
    protected readonly BrxSolid mSolidWithoutSubtractions = new BrxSolid();

    public ResultStatus setSolidWithoutSubstractions(BrxSolid pSolid)
    {
      mSolidWithoutSubtractions.op_Assign(pSolid);

      return ResultStatus.kOk;
    }

    public BrxSolid SolidWithoutSubtractions
    {
      get {
        return mSolidWithoutSubtractions;
      }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          base.Dispose(disposing);
        }
        finally
        {
          // Placed in finally so the owned solid is released even if base disposal throws.
          mSolidWithoutSubtractions.Dispose();
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
