/*
 * A custom algorithm that hangs off a standard algorithm. It holds a link to that standard
 * algorithm, optional custom options data and an integer type, which defaults to -1. init, run and
 * end only delegate to the base algorithm array and always return kOk. Subclasses are expected to
 * override process, whose default returns kNotImplementedYet, and getOptionsData, whose default
 * returns null.
 */
#pragma warning disable 1591

using Jalranix.DrxEnums;
using Jalranix.DrxData;

namespace Jalranix.DrxDataManagers {
  public class DrxAlgorithmCustom : DrxAlgorithmArray {
    public DrxAlgorithmCustom()
    {
            bool bDestroy = false;
            try
            {
                // Default state: no linked standard algorithm, no options data, and type -1.
                mAlgorithmStandard = null;
                mOptionsData = null;
                mnType = -1;
                bDestroy = true;
            }
            finally
            {
                if (!bDestroy)
                    base.Dispose(true);
            }
    }
    protected DrxAlgorithmStandard mAlgorithmStandard;
    protected DrxCustomData mOptionsData;
    protected int mnType;
    public override ResultStatus init() {
      base.init();
      return ResultStatus.kOk;
    }
    public override ResultStatus run() {
      base.run();
      return ResultStatus.kOk;
    }
    public override ResultStatus end() {
      base.end();
      return ResultStatus.kOk;
    }
    /// <summary>
    /// DrxAlgorithmStandard.process calls this for each custom algorithm and ignores the result, so
    /// this default is never reported.
    /// </summary>
    public virtual ResultStatus process (ProcessType processType, System.Object data) {
      return ResultStatus.kNotImplementedYet;
    }
    /// <summary>
    /// Returns null here instead of mOptionsData. Subclasses decide what to expose.
    /// </summary>
    public virtual DrxCustomData getOptionsData () {
      return null;
    }

    public DrxAlgorithmStandard AlgorithmStandard {
      get {
        return mAlgorithmStandard;
      }
      set {
        mAlgorithmStandard = value;
      }
    }
    public int Type {
      get {
        return mnType;
      }
      set {
        mnType = value;
      }
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool bDestructor) {
      if (bDestructor) {
        try { }
        finally {
          // Releasing managed resources
          // nothing to do!
        }
      }
      else {
        // Releasing unmanaged resources
        // nothing to do!
      }
      // No resources of its own are released. Cleanup is left to the base array in both the
      // managed and the unmanaged path.
      base.Dispose(bDestructor);
    }
  }
}
#pragma warning restore 1591
// eof
