/*
 * Grows a 2D bounding box as points, curves and other boxes are included, writing through to the
 * Min and Max of Revit's BoundingBoxUV. U and V are started separately: the first addU or addV
 * sets both bounds of that axis, and later values move a bound only when BrxUtilDb.compare finds
 * them smaller or bigger, so values within its tolerance are ignored. An optional Transform is
 * applied to UV points, lifted to XYZ with Z = 0, before they are included, and arcs are
 * transformed before their extremes are taken. reset clears the start flags and the transform but
 * leaves Min and Max, which the next values overwrite.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Autodesk.Revit.UI;

namespace Jalranix.BrxGeometry
{
   public class BrxBoundingBoxUV : BoundingBoxUV
   {
      public BrxBoundingBoxUV()
      {
         // Set only after reset returns; if reset throws, the finally block disposes the
         // half-built box before the exception leaves the constructor.
         bool abExcepted = false;
         try
         {
            reset();
            abExcepted = true;
         }
         finally
         {
            if (!abExcepted) this.Dispose();
         }
      }

      /// <summary>
      /// Edges are compared with BrxUtilDb.compare, so boxes that only touch, within its tolerance,
      /// count as intersecting. A null box never intersects.
      /// </summary>
      public bool intersect(BrxBoundingBoxUV box)
      {
         if (box == null) return false;

         // Each test finds a gap along one axis. For example, Min.U = 5 against another box with
         // Max.U = 3 compares as kBigger and gives false.
         if (BrxUtilDb.compare(Min.U, box.Max.U) == CompareStatus.kBigger) return false;
         if (BrxUtilDb.compare(Max.U, box.Min.U) == CompareStatus.kSmaller) return false;
         if (BrxUtilDb.compare(Min.V, box.Max.V) == CompareStatus.kBigger) return false;
         if (BrxUtilDb.compare(Max.V, box.Min.V) == CompareStatus.kSmaller) return false;
         return true;
      }

      public void Include(double u, double v)
      {
         addU(u);
         addV(v);
      }

      public ResultStatus Include(UV point)
      {
         if (point == null) return ResultStatus.kInvalidInput;
         // With a transform, the point goes in as (U, V, 0), and only the X and Y of its
         // transformed position are kept.
         if (mTransform != null)
         {
            XYZ origPoint = new XYZ(point.U, point.V, 0);
            if (origPoint != null)
            {
               XYZ rotPoint = mTransform.OfPoint(origPoint);
               if (rotPoint != null)
               {
                  Include(rotPoint.X, rotPoint.Y);
                  return ResultStatus.kOk;
               }
            }
         }
         Include(point.U, point.V);
         return ResultStatus.kOk;
      }

      public ResultStatus Include(BoundingBoxXYZ box)
      {
         if (box == null) return ResultStatus.kInvalidInput;
         // Only the XY of the two corners are used, and Z is dropped; both corners go through
         // Include(UV), so the transform applies.
         Include(new UV(box.Min.X, box.Min.Y));
         return Include(new UV(box.Max.X, box.Max.Y));
      }

      public ResultStatus Include(XYZ point)
      {
         if (point == null) return ResultStatus.kInvalidInput;
         Include(new UV(point.X, point.Y));
         return ResultStatus.kOk;
      }

      public ResultStatus Include(Curve curve)
      {
         if (curve == null) return ResultStatus.kInvalidInput;
         // Checks the exact type, so curves other than Line and Arc add nothing but still return
         // kOk.
         if (curve.GetType() == typeof(Line))
         {
            // End points pass through Include(XYZ) and Include(UV), which apply the transform
            // once.
            Include(curve.GetEndPoint(0));
            Include(curve.GetEndPoint(1));
         }
         else if (curve.GetType() == typeof(Arc))
         {
            Arc arc = (Arc)curve;
            if (arc == null) return ResultStatus.kInvalidInput;
            // The arc is transformed here, and its results then go straight to addU and addV,
            // which bypass the transform, so it is applied only once.
            if (mTransform != null) arc = (Arc)arc.CreateTransformed(mTransform);

            // Projects the circle's extreme points in ±X and ±Y onto the arc. For a bound arc an
            // extreme outside its sweep projects to the nearest arc point. Only X is taken from
            // the ±X results and only Y from the ±Y results.
            XYZ point = new XYZ(arc.Center.X + arc.Radius, arc.Center.Y, arc.Center.Z);
            IntersectionResult x1 = arc.Project(point);
            if (x1 != null) addU(x1.XYZPoint.X);

            point = new XYZ(arc.Center.X - arc.Radius, arc.Center.Y, arc.Center.Z);
            IntersectionResult x2 = arc.Project(point);
            if (x2 != null) addU(x2.XYZPoint.X);

            point = new XYZ(arc.Center.X, arc.Center.Y + arc.Radius, arc.Center.Z);
            IntersectionResult y1 = arc.Project(point);
            if (y1 != null) addV(y1.XYZPoint.Y);

            point = new XYZ(arc.Center.X, arc.Center.Y - arc.Radius, arc.Center.Z);
            IntersectionResult y2 = arc.Project(point);
            if (y2 != null) addV(y2.XYZPoint.Y);
         }

         return ResultStatus.kOk;
      }

      public ResultStatus Include(BrxBoundingBoxUV box)
      {
         if (box == null) return ResultStatus.kInvalidInput;
         Include(box.Min);
         return Include(box.Max);
      }

      public void addU(double u)
      {
         // The first U sets both bounds, so a box with one U value has LengthU 0.
         if (mbInitU == false)
         {
            base.Min = new UV(u, Min.V);
            base.Max = new UV(u, Max.V);
            mbInitU = true;
         }
         else
         {
            if (BrxUtilDb.compare(u, Min.U) == CompareStatus.kSmaller)
            {
               base.Min = new UV(u, Min.V);
            }
            if (BrxUtilDb.compare(u, Max.U) == CompareStatus.kBigger)
            {
               base.Max = new UV(u, Max.V);
            }
         }
      }

      public void addV(double v)
      {
         if (mbInitV == false)
         {
            base.Min = new UV(Min.U, v);
            base.Max = new UV(Max.U, v);
            mbInitV = true;
         }
         else
         {
            if (BrxUtilDb.compare(v, Min.V) == CompareStatus.kSmaller)
            {
               base.Min = new UV(Min.U, v);
            }
            if (BrxUtilDb.compare(v, Max.V) == CompareStatus.kBigger)
            {
               base.Max = new UV(Max.U, v);
            }
         }
      }

      /// <summary>
      /// Min and Max keep their old values, so LengthU, LengthV and middle report them until new
      /// values arrive.
      /// </summary>
      public void reset()
      {
         mbInitU = false;
         mbInitV = false;
         mTransform = null;
      }

      public UV middle()
      {
         return (Min + Max) * 0.5;
      }

      public double LengthU
      {
         get { return Max.U - Min.U; }
      }

      public double LengthV
      {
         get { return Max.V - Min.V; }
      }

      public Transform Transform
      {
         get { return mTransform; }
         set { mTransform = value; }
      }

      /// <summary>
      /// False until the first value on that axis; from then on values widen the bounds instead of
      /// replacing them.
      /// </summary>
      private bool mbInitU = false;
      private bool mbInitV = false;
      private Transform mTransform = null;
   }
}
