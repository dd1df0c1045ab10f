using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
  /// <summary>
  /// The part of BrxBodyManager that builds the cached solids: the geometry options at the
  /// manager's detail level and the union of an element's solids.
  /// </summary>
  public partial class BrxBodyManager
  {
    public BrxBodyManager()
    {
      this.mSolidCache = new BrxArray();
      this.mDetailLevel = ViewDetailLevel.Fine;
      this.mnBodyType = 0;
      this.mbConsiderWallReplacementOfDemolishedFilling = false;
    }

    public Options getGeometryOptions()
    {
      Options options = new Options();
      options.DetailLevel = this.mDetailLevel;
      options.ComputeReferences = true;
      return options;
    }

    /// <summary>
    /// Builds the element's solid (the union of its solids), stores it in pData and adds pData
    /// to the cache; null, with nothing cached, for an element without solids.
    /// </summary>
    protected BrxSolid addSolidToCache(BrxCacheSolidData pData, Element elem, int type)
    {
      if (pData == null || elem == null)
        return null;
      List<Solid> solids = type == (int)ECommonBodyType.kBody_WithSubtractions ? getSolidsWithoutInsertCuts(elem) : BrxUtil.getSolids(elem);
      if (solids == null || solids.Count == 0)
        return null;
      Solid union = null;
      foreach (Solid solid in solids)
      {
        if (solid == null || solid.Volume <= 0.0)
          continue;
        union = (union == null) ? SolidUtils.Clone(solid) : BooleanOperationsUtils.ExecuteBooleanOperation(union, solid, BooleanOperationsType.Union);
      }
      if (union == null)
        return null;
      BrxSolid brxSolid = new BrxSolid();
      brxSolid.setSolid(union);
      pData.Solid = brxSolid;
      this.mSolidCache.add(pData);
      return brxSolid;
    }

    /// <summary>
    /// The solids of the element as it stands without the cuts its inserts (doors, windows,
    /// openings) make in it, the body its callers keep as the solid without subtractions: read
    /// with the inserts deleted in a sub-transaction that is rolled back. The inserts are kept as
    /// the element's references (the elements its opening bodies are matched to). An element
    /// without inserts, or read outside a transaction, gives its solids as they stand.
    /// </summary>
    private static List<Solid> getSolidsWithoutInsertCuts(Element elem)
    {
      IList<ElementId> inserts = (elem as HostObject)?.FindInserts(true, false, true, true);
      if (inserts == null || inserts.Count == 0)
        return BrxUtil.getSolids(elem);
      BrxCacheManager.instance().setElementReferences(elem, new List<ElementId>(inserts));
      using (BrxApplication.BrxSubTransaction subTransaction = new BrxApplication.BrxSubTransaction())
      {
        if (subTransaction.start() != Jalranix.BrxEnums.ResultStatus.kOk)
          return BrxUtil.getSolids(elem);
        try
        {
          BrxUtil.deleteElements(new List<ElementId>(inserts));
          BrxUtil.documentRegenerate(elem.Document);
          return BrxUtil.getSolids(elem);
        }
        finally
        {
          subTransaction.rollBack();
        }
      }
    }
  }
}
