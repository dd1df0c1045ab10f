using Jalranix.BrxData;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxDataManagers
{
  /// <summary>Body types (keys of the body cache) asked for floors.</summary>
  public enum EBrxSolidType
  {
    kFloor = 1,
    kElementCenterlineCurveMethod = 11
  }

  public partial class BrxBodyManager
  {
    /// <summary>Body types (keys of the body cache) asked for ceilings.</summary>
    public enum ECommonBodyType
    {
      kBody_WithSubtractions = 1,
      kBody_BaseConfiguration = 11
    }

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
