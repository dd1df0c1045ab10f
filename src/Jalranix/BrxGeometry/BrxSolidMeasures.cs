using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxGeometry
{
  /// <summary>
  /// The part of BrxSolid that constructs it and measures the Revit solid it wraps: volume,
  /// surface area, centroid and the axis-aligned bounding box (computed when first asked for
  /// after the solid changes).
  /// </summary>
  public partial class BrxSolid
  {
    public BrxSolid()
    {
      mBoundingBox = new BrxBoundingBoxXYZ();
      mSolidCurves = new List<CurveArrArray>();
      mUpdateStatus = UpdateStatus.kNotUpdated;
    }

    public BrxSolid(Solid solid) : this()
    {
      setSolid(solid);
    }

    public double Volume
    {
      get { return (mSolid != null) ? mSolid.Volume : 0.0; }
    }

    public double SurfaceArea
    {
      get { return (mSolid != null) ? mSolid.SurfaceArea : 0.0; }
    }

    public XYZ Centroid
    {
      get { return (mSolid != null) ? mSolid.ComputeCentroid() : null; }
    }

    public BrxBoundingBoxXYZ BoundingBox
    {
      get
      {
        if (!mBoundingBox.RangeX.Init && mSolid != null)
        {
          BoundingBoxXYZ box = mSolid.GetBoundingBox();
          if (box != null)
          {
            Transform transform = box.Transform ?? Transform.Identity;
            mBoundingBox.add(transform.OfPoint(box.Min));
            mBoundingBox.add(transform.OfPoint(box.Max));
          }
        }
        return mBoundingBox;
      }
    }
  }
}
