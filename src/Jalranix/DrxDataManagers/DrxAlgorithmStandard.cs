/*
 * A standard algorithm that owns its own array of custom algorithms, next to the inherited
 * algorithm list. init sums the step counts of all the custom algorithms. run executes the
 * standard part first, then the custom array, and process forwards data to each custom algorithm.
 * getSubAlgorithmById searches the inherited list for a standard algorithm with a given id.
 */
#pragma warning disable 1591

using Jalranix.DrxEnums;
using Jalranix.DrxData;

namespace Jalranix.DrxDataManagers {
  public class DrxAlgorithmStandard : DrxAlgorithmArray {
    /// <summary>
    /// Entries that are not DrxAlgorithmCustom are skipped by init and process.
    /// </summary>
    protected readonly DrxAlgorithmArray mAlgorithmCustomArray = new DrxAlgorithmArray();
    protected int mnId;
    public override ResultStatus init() {
      base.init();

      int a = 0;
      int a_count = mAlgorithmCustomArray.Size;
      if (a < a_count) {
        do {
          DrxAlgorithmCustom pAlgorithm = mAlgorithmCustomArray.op_Subscript(a) as DrxAlgorithmCustom;
          if (null != pAlgorithm) {
            pAlgorithm.init ();
            // Adds each custom algorithm's steps to the inherited mStepNumber. For example, two
            // custom algorithms with 3 and 4 steps add 7 to whatever base.init left.
            mStepNumber += pAlgorithm.getStepNumber ();
          }               
        } while (++a < a_count);
      }
      return ResultStatus.kOk;
    }
    public override ResultStatus run() {
      base.run();
      // Override hook for the standard work. It runs before the custom algorithms.
      runAlgorithmStandard();
      
      mAlgorithmCustomArray.run();
      
      return ResultStatus.kOk;
    }
    public override ResultStatus end() {
      base.end();
      return ResultStatus.kOk;
    }
    public virtual ResultStatus runAlgorithmStandard() {
      return ResultStatus.kOk;
    }
    public virtual ResultStatus process (ProcessType processType, System.Object data) {
      // Null data is rejected here before any custom algorithm sees it. Failures from the
      // individual custom algorithms are ignored, and the method returns kOk.
      if (data == null) {
        return ResultStatus.kInvalidInput;
      }
      int a = 0;
      int a_count = mAlgorithmCustomArray.Size;
      if (a < a_count) {
        do {
          DrxAlgorithmCustom pAlgorithm = mAlgorithmCustomArray.op_Subscript(a) as DrxAlgorithmCustom;
          if (null != pAlgorithm) {
            pAlgorithm.process (processType, data);
          }
        } while (++a < a_count);
      }
      return ResultStatus.kOk;
    }
    public ResultStatus getSubAlgorithmById (int id, ref DrxAlgorithmStandard algorithmStandard) {
      ResultStatus ret = ResultStatus.kOk; 
      // search
      int a = 0;
      // Searches the inherited mAlgorithms list, not mAlgorithmCustomArray.
      int a_count = mAlgorithms.Count;
      if (a < a_count) {
        do {
          DrxAlgorithmStandard curAlgorithmStandard = mAlgorithms[a] as DrxAlgorithmStandard;
          // The output is written on every iteration, so after a break it holds the match. For
          // example, with ids [3, 7] and id 7, the loop breaks at a = 1 and returns the second
          // entry.
          algorithmStandard = curAlgorithmStandard;
          if (null != curAlgorithmStandard && curAlgorithmStandard.mnId == id) {
            break;
          }
        } while (++a < a_count);
      }
      // Covers both a list with no match and an empty list (a_count 0). In either case the output
      // is null and the result is kFail.
      if (a >= a_count) {
        algorithmStandard = null;
        ret = ResultStatus.kFail;
      }
      return ret;
    }
    public DrxAlgorithmArray AlgorithmCustomArray {
      get {
        return mAlgorithmCustomArray;
      }
    }
    public int Id {
      get {
        return mnId;
      }
      set {
        mnId = value;
      }
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool bDestructor) {
      if (bDestructor) {
        try { }
        finally {
          // Releasing managed resources
          try {
            // The base is disposed first, and the nested finally ensures the custom array is
            // disposed even if the base dispose throws.
            base.Dispose(bDestructor);
          }
          finally {
            mAlgorithmCustomArray.Dispose();
          }
        }
      }
      else {
        // Releasing unmanaged resources
        base.Dispose(bDestructor);
      }
    }
  }
}
#pragma warning restore 1591
// eof
