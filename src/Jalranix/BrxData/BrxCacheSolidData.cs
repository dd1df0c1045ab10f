/*
 * Holds one cached solid for a Revit element, keyed by an element id and a type number, both -1
 * when built without arguments. The instance owns the stored solid and disposes it with itself.
 * Callers choose between a fresh copy (Solid), a const wrapper (getSolidConst) or the shared
 * object (SolidRef).
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxData
{

  public class BrxCacheSolidData : IComparable, IDisposable
  {
    protected int mnElementId;
    protected int mnType;
    /// <summary>
    /// Owned by this instance: Dispose releases it, so a solid passed to the Solid setter is
    /// disposed along with this object.
    /// </summary>
    protected BrxSolid mSolid;

    public BrxCacheSolidData(int elemId, int type)
    {
      this.mnElementId = elemId;
      this.mnType = type;
      this.mSolid = null;
    }

    public BrxCacheSolidData()
    {
      this.mnElementId = -1;
      this.mnType = -1;
      this.mSolid = null;
    }


    private void releaseSolid()
    {
      BrxSolid pSolid = this.mSolid;
      if (pSolid == null)
        return;
      pSolid.Dispose();
      this.mSolid = null;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.Bool)] bool disposing)
    {
      if (disposing)
      {
        this.releaseSolid();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Orders by element id, then by type. For example, (5, 2) sorts before (5, 3), and (4, 9)
    /// sorts before both. A null or non-BrxCacheSolidData argument returns 1, so this instance
    /// sorts after it.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      var pCacheSolidData = obj as BrxCacheSolidData;
      if (pCacheSolidData == null)
      {
        return 1;
      }
      int result = this.mnElementId.CompareTo(pCacheSolidData.mnElementId);
      if (result != 0)
        return result;
      return this.mnType.CompareTo(pCacheSolidData.mnType);
    }

    /// <summary>
    /// Returns a copy of a solid without scaling and transformation applied.
    /// </summary>
    public BrxSolidConst getSolidConst()
    {
      BrxSolid pSolid = this.mSolid;
      if (pSolid == null)
        return null;
      return new BrxSolidConst(pSolid);
    }

    /// <summary>
    /// Element id integer value
    /// </summary>
    public int ElementId
    {
      get
      {
        return this.mnElementId;
      }
      set
      {
        this.mnElementId = value;
      }
    }

    /// <summary>
    /// Solid type
    /// </summary>
    public int Type
    {
      get
      {
        return this.mnType;
      }
      set
      {
        this.mnType = value;
      }
    }

    /// <summary>
    /// Get solid
    /// </summary>
    public BrxSolid Solid
    {
      get
      {
        // Builds a new wrapper around a copy of the stored solid. The caller gets an object it can
        // change or dispose without touching the cached one. SolidRef returns the shared instance
        // instead.
        if (this.mSolid == null)
          return null;
        BrxSolid Solid = new BrxSolid();
        if (Solid == null)
          return null;
        Solid.setSolid(BrxSolid.copySolid(this.mSolid));
        return Solid;
      }
      set
      {
        this.mSolid = value;
      }
    }

    /// <summary>
    ///  Reference to solid
    /// </summary>
    public BrxSolid SolidRef
    {
      get
      {
        return this.mSolid;
      }
    }

    /// <summary>
    /// Get bounding box
    /// </summary>
    public BrxBoundingBoxXYZ BoundingBox
    {
      get
      {
        if (this.mSolid == null)
          return null;
        return this.mSolid.BoundingBox;
      }
    }

  }
}
