/*
 * Caches Revit element solids in a sorted array under keys of element id and solid type, and it is
 * reached through one shared instance. Each lookup builds a key, queries the array, and on a miss
 * passes that key and the element to addSolidToCache. The read styles differ in ownership:
 * getSolid returns a new wrapper around a copy that the caller owns, getSolidRef returns the
 * cached object itself, and getSolidConst wraps the cached solid. The bForceUpdate overloads
 * remove the entry and then delegate to the plain overload, and overloads without a type argument
 * use type 0.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
  public partial class BrxBodyManager : IDisposable
  {
    private ViewDetailLevel mDetailLevel;
    /// <summary>
    /// Holds BrxCacheSolidData entries keyed by element id and type.
    /// </summary>
    private readonly BrxArray mSolidCache;
    private int mnBodyType;
    private bool mbConsiderWallReplacementOfDemolishedFilling;
    /// <summary>
    /// Holds the one shared instance, which is created on the first call to instance().
    /// </summary>
    private static BrxBodyManager mpInstance = null;

    /// <summary>
    /// Lazily created singleton with no locking, so it is meant to be used from a single thread.
    /// </summary>
    public static BrxBodyManager instance()
    {
      if (BrxBodyManager.mpInstance == null)
        BrxBodyManager.mpInstance = new BrxBodyManager();
      return BrxBodyManager.mpInstance;
    }

    /// <summary>
    /// The id is resolved to an element only on a miss, so a hit needs no document lookup; a null
    /// id, or an id that no longer resolves, gives null.
    /// </summary>
    public BrxSolid getSolid(ElementId elemId, int type)
    {
      if (elemId == null)
        return null;
      // A temporary key is built for the lookup; on a miss it becomes the entry added to the
      // cache.
      var pData = new BrxCacheSolidData(elemId.IntegerValue, type);
      if (pData == null)
      {
        return  null;
      }
      // A hit whose entry has no solid falls through and is rebuilt like a miss, with pData handed
      // to addSolidToCache.
      if (mSolidCache.@get(pData) is BrxCacheSolidData brxCacheSolidData)
      {
        var pSolid = brxCacheSolidData.Solid;
        if (pSolid != null)
        {
          // The key is only disposed on a hit; on a miss it is handed to the cache.
          pData.Dispose();
          return pSolid;
        }
      }
      Autodesk.Revit.DB.Element element = BrxElementId.getElement(elemId);
      if (element == null)
        return null;
      var brxSolid = this.addSolidToCache(pData, element, type);
      return brxSolid == null ? null : brxSolid;
    }

    /// <summary>
    /// With bForceUpdate false this behaves exactly like getSolid(elem, type).
    /// </summary>
    public BrxSolid getSolid(Autodesk.Revit.DB.Element elem, int type, [MarshalAs(UnmanagedType.Bool)] bool bForceUpdate)
    {
      if (elem == null)
        return null;
      if (bForceUpdate)
      {
        var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
        if (pData == null)
          return null;
          // A forced update drops the cached entry so the next lookup rebuilds it.
          this.mSolidCache.remove( pData);
      }
      return this.getSolid(elem, type);
    }

    /// <summary>
    /// Same flow as the ElementId overload, but the element is already in hand; for example,
    /// element 1234 with type 2 is looked up under the key (1234, 2).
    /// </summary>
    public BrxSolid getSolid(Autodesk.Revit.DB.Element elem, int type)
    {
      if (elem == null)
        return null;
      var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
      if (pData == null)
      {
        return null;
      }
      if (this.mSolidCache.@get(pData) is BrxCacheSolidData cacheData)
      {
        BrxSolid solid = cacheData.Solid;
        if (solid != null)
        {
          pData.Dispose();
          return solid;
        }
      }
      var brxSolid = this.addSolidToCache(pData, elem, type);
      return brxSolid == null ? null : brxSolid;
    }

    /// <summary>
    /// The forced type-less variant removes the key (id, 0) and then runs getSolid(elem, 0).
    /// </summary>
    public BrxSolid getSolid(Autodesk.Revit.DB.Element elem,[MarshalAs(UnmanagedType.Bool)] bool bForceUpdate)
    {
      if (elem == null)
        return   null;
      if (bForceUpdate)
      {
        // Type 0 is the default solid type for overloads without a type argument.
        var pData = new BrxCacheSolidData(elem.Id.IntegerValue, 0);
        if (pData == null)
        {
          return null;
        }
        this.mSolidCache.remove( pData);
      }
      return this.getSolid(elem, 0);
    }

    public BrxSolid getSolid(Autodesk.Revit.DB.Element elem)
    {
      return this.getSolid(elem, 0);
    }

    /// <summary>
    /// The result stays owned by the cache, so a later reset disposes it and the caller must not
    /// keep using it after that.
    /// </summary>
    public BrxSolid getSolidRef(Autodesk.Revit.DB.Element elem, int type, [MarshalAs(UnmanagedType.Bool)] bool bForceUpdate)
    {
      if (elem == null)
        return null;
      if (bForceUpdate)
      {
        var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
        if (pData == null)
        {
          return null;
        }
        this.mSolidCache.remove( pData);
      }
      return this.getSolidRef(elem, type);
    }

    /// <summary>
    /// A hit returns the stored reference directly, so no copy is made and a null solid is returned
    /// as null.
    /// </summary>
    public BrxSolid getSolidRef(Autodesk.Revit.DB.Element elem, int type)
    {
      if (elem == null)
      {
        return null;
      }
      var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
      if (pData == null)
      {
        return null;
      }
      // Returns the cached instance even when its solid is null, with no rebuild.
      if (this.mSolidCache.@get( pData) is BrxCacheSolidData brxCacheSolidData)
        return brxCacheSolidData.SolidRef;
      var brxSolid = this.addSolidToCache(pData, elem, type);
      return brxSolid == null ? null : brxSolid;
    }

    public BrxSolid getSolidRef(Autodesk.Revit.DB.Element elem, [MarshalAs(UnmanagedType.Bool)] bool bForceUpdate)
    {
      if (elem == null)
        return null;
      if (bForceUpdate)
      {
        var pData = new BrxCacheSolidData(elem.Id.IntegerValue, 0);
        if (pData == null)
        {
          return null;
        }
        this.mSolidCache.remove( pData);
      }
      return this.getSolidRef(elem, 0);
    }

    public BrxSolid getSolidRef(Autodesk.Revit.DB.Element elem)
    {
      return this.getSolidRef(elem, 0);
    }

    /// <summary>
    /// This type-0 variant clears the (id, 0) entry when bForceUpdate is true and then wraps the
    /// cached solid without copying it.
    /// </summary>
    public BrxSolidConst getSolidConst(Autodesk.Revit.DB.Element elem, [MarshalAs(UnmanagedType.Bool)] bool bForceUpdate)
    {
      if (elem == null)
        return null;
      if (bForceUpdate)
      {
        var pData = new BrxCacheSolidData(elem.Id.IntegerValue, 0);
        if (pData == null)
        {
          return  null;
        }
        this.mSolidCache.remove(pData);
      }
      return this.getSolidConst(elem, 0);
    }

    /// <summary>
    /// Unlike getSolid, a hit always returns the entry's getSolidConst, which is null when the
    /// entry has no solid; such an entry is not rebuilt.
    /// </summary>
    public BrxSolidConst getSolidConst(ElementId elemId, int type)
    {
      if (elemId == null)
        return null;
      var pData = new BrxCacheSolidData(elemId.IntegerValue, type);
      if (pData == null)
      {
        return  null;
      }
      if (this.mSolidCache.@get(pData) is BrxCacheSolidData bdata)
        return bdata.getSolidConst();
      Autodesk.Revit.DB.Element element = BrxElementId.getElement(elemId);
      if (element == null)
        return null;
      // A null result from addSolidToCache counts as failure, and null is returned.
      if (this.addSolidToCache(pData, element, type) == null)
        return null;
      // Read from pData because, after a miss, the new entry is pData itself.
      return pData.getSolidConst();
    }

    /// <summary>
    /// Same as the ElementId overload, minus the step that resolves the element.
    /// </summary>
    public BrxSolidConst getSolidConst(Autodesk.Revit.DB.Element elem, int type)
    {
      if (elem == null)
        return null;
      var pData = new BrxCacheSolidData(elem.Id.IntegerValue, type);
      if (pData == null)
      {
        return null;
      }
      if (mSolidCache.@get(pData) is BrxCacheSolidData data)
      {
        return data.getSolidConst();
      }
      if (this.addSolidToCache(pData, elem, type) == null)
        return null;
      return pData.getSolidConst();
    }

    /// <summary>
    /// The walk runs from the last index down to 0; items that are not BrxCacheSolidData are not
    /// disposed, and removeAll then drops them along with the rest.
    /// </summary>
    public void reset()
    {
      // Each entry is disposed before the array is emptied, which frees the cached solids.
      for (int index = this.mSolidCache.size() - 1; index >= 0; --index)
      {
        if (this.mSolidCache.getAt(index) is BrxCacheSolidData brxCacheSolidData)
          brxCacheSolidData.Dispose();
      }
      this.mSolidCache.removeAll();
    }

    public ViewDetailLevel DetailLevel
    {
      get
      {
        return this.mDetailLevel;
      }
      set
      {
        this.mDetailLevel = value;
      }
    }

    public int BodyType
    {
      get
      {
        return this.mnBodyType;
      }
      set
      {
        this.mnBodyType = value;
      }
    }

    /// <summary>
    /// A plain stored flag, with Win32 BOOL marshalling on both the getter and the setter.
    /// </summary>
    public bool ConsiderWallReplacementOfDemolishedFilling
    {
      [return: MarshalAs(UnmanagedType.Bool)] get
      {
        return this.mbConsiderWallReplacementOfDemolishedFilling;
      }
      [param: MarshalAs(UnmanagedType.Bool)] set
      {
        this.mbConsiderWallReplacementOfDemolishedFilling = value;
      }
    }

    public void cleanup()
    {
    }

    /// <summary>
    /// With disposing false nothing happens; with true only the array itself is disposed, and
    /// unlike reset the entries are not walked one by one.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.Bool)] bool disposing)
    {
      if (disposing)
        this.mSolidCache.Dispose();
    }

    /// <summary>
    /// Standard dispose pattern: finalization is suppressed once the array has been disposed.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

  }
}
