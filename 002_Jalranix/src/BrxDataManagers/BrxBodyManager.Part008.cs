// Members of BrxBodyManager that part 008 calls and the first commit does not hold, written from
// the callers.
using Jalranix.BrxData;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxBodyManager
  {
    /// <summary>
    /// Stores a copy of solid as the element's body of the given type: later lookups of that type return
    /// (a copy of) it instead of building one. A null solid drops the stored body.
    /// </summary>
    public void setSolid(Autodesk.Revit.DB.Element elem, int type, BrxSolid solid)
    {
      if (elem == null)
        return;
      var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
      this.mSolidCache.remove(pData);
      if (solid == null)
        return;
      pData.Solid = new BrxSolid(BrxSolid.copySolid(solid));
      this.mSolidCache.add(pData);
    }
  }
}
