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
  /// <summary>
  /// A plane given by normal and origin, with md holding its signed distance from the world origin
  /// along the normal, used for ordering and equality.
  /// </summary>
  public class BrxPlane : System.IComparable, System.IDisposable
  {
    private Autodesk.Revit.DB.XYZ mNormal = null;
    private Autodesk.Revit.DB.XYZ mOrigin = null;
    private double md = 0.0;

    public BrxPlane
    (
      Autodesk.Revit.DB.XYZ normal,
      Autodesk.Revit.DB.XYZ origin
    )
    {
      set(normal, origin);
    }

    public BrxPlane()
    {
      mNormal = null;
      mOrigin = null;
      md      = 0.0;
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

    public override string ToString()
    {
      string info = "BrxPlane: ";
      info += string.Format(", d: {0}", md);

      return info;
    }

    /// <summary>
    /// Orders by distance from the origin first, then by normal. A plane without a normal sorts
    /// first.
    /// </summary>
    public virtual int  CompareTo(object obj)
    {
      if (mNormal == null)
        return -1;

      if (obj == null)
        return 1;

      BrxPlane plane = obj as BrxPlane;
      if (plane == null)
        return 1;

      int cmp = (int)BrxUtilDb.compare(md, plane.md);
      if (cmp != 0)
        return cmp;
      else
        return (int)BrxUtil.compare(mNormal, plane.mNormal);
    }
    
    /// <summary>
    /// Planes with the same normal and distance count as equal, and so do planes with opposite
    /// normals and opposite distances, since flipped normals describe the same plane.
    /// </summary>
    public bool  IsEqualTo(BrxPlane plane)
    {
      if (mNormal == null)
        return false;

      if (plane == null)
        return false;

      if ((BrxUtilDb.compare(md, plane.md)  == CompareStatus.kEquals &&
           BrxUtil.compare(mNormal, plane.mNormal)      == CompareStatus.kEquals) ||
          (BrxUtilDb.compare(md, -plane.md) == CompareStatus.kEquals &&
           BrxUtil.compare(mNormal, -1 * plane.mNormal) == CompareStatus.kEquals))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// md is the origin's projection onto the line through the world origin along the normal,
    /// measured along the normal, e.g. normal (0,0,1) and origin (5,2,3) give 3, origin (5,2,-3)
    /// gives -3.
    /// </summary>
    public void @set(Autodesk.Revit.DB.XYZ normal, Autodesk.Revit.DB.XYZ origin)
    {
      mNormal = normal;
      mOrigin = origin;
      md      = 0.0;

      if (origin != null && normal != null)
      {      
        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateUnbound(new Autodesk.Revit.DB.XYZ(0.0, 0.0, 0.0), normal);
        if (line != null)
        {
          Autodesk.Revit.DB.IntersectionResult result = line.Project(mOrigin);
          if (result != null)
            md = result.XYZPoint.DotProduct(normal.Normalize());
        }
      }
    }

    /// <summary>
    /// Builds an unbound line through the point along the normal and returns the point on it
    /// nearest the plane origin; null when the point or normal is null.
    /// </summary>
    public Autodesk.Revit.DB.XYZ project(Autodesk.Revit.DB.XYZ point)
    {
      if (point == null)
        return null;

      Autodesk.Revit.DB.Line line = null;

      Autodesk.Revit.DB.XYZ normal = mNormal;
      if (normal == null)
        return null;

      line = Autodesk.Revit.DB.Line.CreateUnbound(point, normal);
      if (line != null)
      {
        Autodesk.Revit.DB.IntersectionResult result = line.Project(mOrigin);
        if (result != null)
          return result.XYZPoint;
      }

      return null;
    }

    public Autodesk.Revit.DB.XYZ Normal
    {
      get { return this.mNormal; }
    }

    public Autodesk.Revit.DB.XYZ Origin
    {
      get { return this.mOrigin; }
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
