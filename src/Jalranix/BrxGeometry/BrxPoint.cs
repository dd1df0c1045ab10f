/*
 * Wraps a Revit point with an info value, a width and its distance from the origin, which the
 * Point setter recomputes on every assignment. Plain CompareTo orders by coordinates alone, while
 * CompareTo with context 3 orders by distance first.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Autodesk.Revit.DB;
//---------------------------------------
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
//---------------------------------------

namespace Jalranix.BrxGeometry
{
  public class BrxPoint : BrxIData, IDisposable
  {
    private Autodesk.Revit.DB.XYZ mPoint;
    private int mInfo;
    /// <summary>
    /// Kept in step with mPoint by the Point setter; a null point gives 0.
    /// </summary>
    private double mdDistance;
    private double mdWidth;

    public BrxPoint
    (
      Autodesk.Revit.DB.XYZ pt
    )
    {
      mdWidth = 0.0;
      Point = pt;
    }

    public BrxPoint()
    {
      mInfo = 0;
      mdWidth = 0.0;
      Point = Autodesk.Revit.DB.XYZ.Zero;
    }

    private void  initializeMembers()
    {
      try
      {
      }
      finally
      {
      }
    }

    /// <summary>
    /// With context 3, distance decides first and coordinates break ties; for example, (3,4,0) and
    /// (0,5,0) both have distance 5, so coordinates decide. The comparisons run while a
    /// BrxTolerance of 0.003 is open in the using block. Other contexts fall back to
    /// CompareTo(obj).
    /// </summary>
    public virtual int  CompareTo(object obj, int context)
    {
      if (context == 3)
      {
        BrxPoint data = obj as BrxPoint;
        using (BrxTolerance kTolerance = new BrxTolerance(0.003))
        {
          if (data == null)
            return 1;

          CompareStatus cmp = BrxUtilDb.compare(this.mdDistance, data.mdDistance);
          if (cmp != CompareStatus.kEquals)
            return (int)cmp;
          cmp = BrxUtil.compare(this.mPoint, data.mPoint);
          return (int)cmp;
        }
      }
      else
        return CompareTo(obj);
    }

    /// <summary>
    /// Accepts a BrxPoint or a bare XYZ; against anything else, null included, this point sorts
    /// after it.
    /// </summary>
    public virtual int  CompareTo(object obj)
    {
      BrxPoint data = obj as BrxPoint;
      if (data != null)
        return (int)BrxUtil.compare(this.mPoint, data.mPoint);

      Autodesk.Revit.DB.XYZ p = obj as Autodesk.Revit.DB.XYZ;
      if (p == null)
        return 1;
      else
        return (int)BrxUtil.compare(this.mPoint, p);
    }

    /// <summary>
    /// The point itself serves as the id for every context.
    /// </summary>
    public virtual object  getDataId(int context)
    {
      return this.mPoint;
    }

    public virtual object  createNew(NewDataType newDataType)
    {
      return null;
    }

    public virtual void  copyFrom(object obj, int context)
    {
    }

    public int  getInfo()
    {
      return this.mInfo;
    }

    public void  setInfo(int i)
    {
      this.mInfo = i;
    }


    public Autodesk.Revit.DB.XYZ Point
    {
      get { return mPoint; }
      set
      {
        mPoint = value;
        if (value != null)
          mdDistance = value.GetLength();
        else
          mdDistance = 0.0;
      }
    }

    public double Distance
    {
      get { return mdDistance; }
    }

    public double Width
    {
      get { return mdWidth; }
      set { mdWidth = value; }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        initializeMembers();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
