/*
 * Wraps a Revit curve with an integer tag so curves can be sorted and walked end to end. When
 * built from an element, the tag comes from the element's id; otherwise it is zero until set
 * through Info. CompareTo orders wrappers through BrxUtil.compare, and getOtherEndPoint steps from
 * one end of the curve to the other. The persistency methods report kNotImplementedYet.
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
  [Guid("B3F56F58-12C1-48B6-A290-F6A3C9789375")]
  public class BrxCurve : IComparable, BrxIPersistency, IDisposable
  {
      public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
      {
          return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
      }

      public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
      {
          return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
      }

    private int mnInfo;
    private Autodesk.Revit.DB.Curve mCurve;

    /// <summary>
    /// The id is kept even when the element's location is not a LocationCurve, which leaves Curve
    /// null.
    /// </summary>
    public BrxCurve
    (
      Autodesk.Revit.DB.Element elem
    )
    {
      mnInfo = 0;
      mCurve = null;

      if (elem != null)
      {
        Autodesk.Revit.DB.LocationCurve revitLocationCurve = elem.Location as Autodesk.Revit.DB.LocationCurve;

        mnInfo = elem.Id.IntegerValue;

        if (revitLocationCurve != null)
        {
          mCurve = revitLocationCurve.Curve;
        }
      }
    }

    public BrxCurve
    (
      Autodesk.Revit.DB.Curve curve
    )
    {
      mnInfo = 0;
      mCurve = curve;
    }

    public BrxCurve()
    {
      mnInfo = 0;
      mCurve = null;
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
    /// Produces text such as "BrxCurve: , id: 42"; only the tag is shown.
    /// </summary>
    public override string ToString()
    {
      string info = "BrxCurve: ";
      info += string.Format(", id: {0}", mnInfo);

      return info;
    }

    /// <summary>
    /// A wrapper without a curve sorts first and equals another empty wrapper. The
    /// argument may be a BrxCurve or a bare Revit curve.
    /// </summary>
    public virtual int  CompareTo(object obj)
    {
      Autodesk.Revit.DB.Curve revitCurve = null;

      BrxCurve curve = obj as BrxCurve;

      if (this.mCurve == null)
        return (curve != null && curve.mCurve == null) ? 0 : -1;

      if (curve != null)
        revitCurve = curve.mCurve;

      if (revitCurve == null)
        revitCurve = obj as Autodesk.Revit.DB.Curve;

      // A wrapper with a curve sorts after null, after objects that are not curves and after an
      // empty BrxCurve.
      if (revitCurve == null)
        return 1;
      else
        return (int)BrxUtil.compare(this.mCurve, revitCurve);
    }

    /// <summary>
    /// Returns the end opposite the given point: a match with the start gives the end, and any
    /// other point, even one that matches neither end, gives the start. A null point or a missing
    /// curve yields null.
    /// </summary>
    public Autodesk.Revit.DB.XYZ getOtherEndPoint(Autodesk.Revit.DB.XYZ point)
    {
      if (point == null)
        return null;

      if (this.mCurve == null)
        return null;

      if (BrxUtil.compare(point, this.mCurve.GetEndPoint(0 /* kStart */)) == CompareStatus.kEquals)
        return this.mCurve.GetEndPoint(1 /* kEnd */);
      else
        return this.mCurve.GetEndPoint(0 /* kStart */);
    }

    public int Info
    {
      get { return this.mnInfo; }
      set { this.mnInfo = value; }
    }

    public Autodesk.Revit.DB.Curve Curve
    {
      get { return mCurve; }
      set { mCurve = value; }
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
