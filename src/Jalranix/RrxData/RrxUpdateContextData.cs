/*
 * Stamps the tick count at construction so updaters can test it against the manager's time limit,
 * and carries the current element id.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData {
  public class RrxUpdateContextData {
    protected int mClock;
    protected ElementId mElementId;

    public RrxUpdateContextData() {
      mClock = clock();
      mElementId = null;
    }

    public bool isUpdateMaxTimeOver() {
      // Elapsed ms: started 1000, now 1600, limit 500 gives 600 > 500, true.
      return clock() - mClock > RrxUpdaterManager.instance().UpdateMaxTime;
    }

    private static int clock() {
      return Environment.TickCount;
    }

    public ElementId ElementId {
      //getter
      get {
        return mElementId;
      }
      //setter
      set {
        mElementId = value;
      }
    }
  }
}
