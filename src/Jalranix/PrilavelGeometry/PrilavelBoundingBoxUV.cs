/*
 * Accumulates a 2D bounding rectangle on top of Revit's BoundingBoxUV Min and Max, taking points,
 * curves and other boxes. Every add overload ends in addU and addV, which widen each axis
 * separately. Per-axis flags make the first value on an axis set both its Min and Max. An optional
 * Transform maps incoming UV points and arcs into the stored space, and middle maps the centre
 * back through its inverse. reset clears the flags and the transform, so a Transform has to be set
 * after reset, not before.
 */
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.PrilavelGeometry
{
    /// <summary>
    /// Габаритный прямоугольник в координатах UV
    /// </summary>
    public class PrilavelBoundingBoxUV : BoundingBoxUV
    {
        /// <summary>
        /// Set once the U axis has received a value; until then the stored Min.U and Max.U are not
        /// compared against, only overwritten.
        /// </summary>
        private bool mbInitU;
        private bool mbInitV;

        private Autodesk.Revit.DB.Transform mTransform;

        /// <summary>
        /// Ctor
        /// </summary>
        public PrilavelBoundingBoxUV()
        {
            // If reset throws, the flag stays false and the finally block releases the base object
            // before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                reset();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Уничтожить объект
        /// Если true - объект только что создан и его можно уничтожить локально
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, base.Dispose(true) sits in finally, so it runs even if cleanup
            // throws and despite the return in try; with false only base.Dispose(false) runs.
            if (disposing)
            {
                try
                {
                    cleanup();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        private void cleanup()
        {
        }


        [return: MarshalAs(UnmanagedType.U1)]
        /// <summary>
        /// Пересекаются или нет боксы
        /// </summary>
        public bool intersect(PrilavelBoundingBoxUV box)
        {
            // A null box never intersects. The tests reject the pair only when the boxes are
            // separated on U or V, so boxes that merely touch count as intersecting. Example: U
            // ranges [0,2] and [3,5]: 0 is not bigger than 5, but 2 is smaller than 3, so the
            // result is false.
            if (box == null)
            {
                return false;
            }
            if (DrxUtilDb.compare(Min.U, box.Max.U) == CompareStatus.kBigger)
            {
                return false;
            }
            if (DrxUtilDb.compare(Max.U, box.Min.U) == CompareStatus.kSmaller)
            {
                return false;
            }
            if (DrxUtilDb.compare(Min.V, box.Max.V) == CompareStatus.kBigger)
            {
                return false;
            }
            return DrxUtilDb.compare(Max.V, box.Min.V) != CompareStatus.kSmaller;
        }
        public void add(double u, double v)
        {
            addU(u);
            addV(v);
        }

        public ResultStatus add(UV point)
        {
            if (point == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // This UV overload applies the transform (the curve overload transforms an arc itself);
            // the XYZ, BoundingBoxXYZ and box overloads all pass through here, so they are
            // transformed too. The U and V overloads are not.
            if (mTransform != null)
            {
                // The point is lifted to z = 0 and mapped by the full 3D transform, and only X and
                // Y are kept, so any Z a tilted transform produces is dropped. Example: a
                // translation by (10, 0, 0) stores (1, 1) as (11, 1).
                XYZ xyzPoint = new XYZ(point.U, point.V, 0.0);
                if (xyzPoint != null)
                {
                    xyzPoint = mTransform.OfPoint(xyzPoint);
                    if (xyzPoint != null)
                    {
                        add(xyzPoint.X, xyzPoint.Y);
                        return ResultStatus.kOk;
                    }
                }
            }
            add(point.U, point.V);
            return ResultStatus.kOk;
        }
        public ResultStatus add(BoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only the X and Y of the two corners are used; the box's Z range plays no part.
            add(new UV(box.Min.X, box.Min.Y));
            return add(new UV(box.Max.X, box.Max.Y));
        }
        public ResultStatus add(XYZ point)
        {
            if (point == null)
            {
                return ResultStatus.kInvalidInput;
            }
            add(new UV(point.X, point.Y));
            return ResultStatus.kOk;
        }
        public ResultStatus add(Curve curve)
        {
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The exact runtime type is compared, so only Line and Arc are handled; any other
            // curve adds nothing and still returns kOk.
            if (curve.GetType() == typeof(Line))
            {
                add(curve.GetEndPoint(0));
                add(curve.GetEndPoint(1));
            }
            else
            {
                if (!(curve.GetType() == typeof(Arc)))
                {
                    return ResultStatus.kOk;
                }
                Arc arc = (Arc)curve;
                if (mTransform != null)
                {
                    // The whole arc is mapped before its extremes are sought, so they are the
                    // extremes of the mapped arc; a result that is not an Arc gives kInvalidInput
                    // below.
                    arc = arc.CreateTransformed(mTransform) as Arc;
                }
                if (arc == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // Projecting the circle's rightmost point onto the arc yields that point when the
                // arc passes through it, and otherwise the arc's closest point, so no tessellation
                // is needed.
                XYZ pointOnArc = arc.Center + XYZ.BasisX * arc.Radius;
                IntersectionResult intersectionResult = arc.Project(pointOnArc);
                if (intersectionResult != null)
                {
                    // Each extreme feeds only its own axis; its other coordinate may lie inside
                    // the range and would not widen the box. The arc is already transformed here.
                    addU(intersectionResult.XYZPoint.X);
                }
                XYZ leftPoint = arc.Center - XYZ.BasisX * arc.Radius;
                IntersectionResult intersectionResult2 = arc.Project(leftPoint);
                if (intersectionResult2 != null)
                {
                    addU(intersectionResult2.XYZPoint.X);
                }
                XYZ topPoint = arc.Center + XYZ.BasisY * arc.Radius;
                IntersectionResult intersectionResult3 = arc.Project(topPoint);
                if (intersectionResult3 != null)
                {
                    addV(intersectionResult3.XYZPoint.Y);
                }
                XYZ bottomPoint = arc.Center - XYZ.BasisY * arc.Radius;
                IntersectionResult intersectionResult4 = arc.Project(bottomPoint);
                if (intersectionResult4 != null)
                {
                    addV(intersectionResult4.XYZPoint.Y);
                }
            }
            return ResultStatus.kOk;
        }
        public ResultStatus add(PrilavelBoundingBoxUV box)
        {
            if (box == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // The other box's corners go through the UV overload and so through this box's
            // Transform, without the other box's own Transform being undone first.
            add(box.Min);
            return add(box.Max);
        }
        public void addU(double u)
        {
            // The first value sets both ends; a later value moves at most one end. Example: adding
            // 5, then 2, then 9 gives [5,5], [2,5], [2,9].
            if (!mbInitU)
            {
                Min = new UV(u, Min.V);
                Max = new UV(u, Max.V);
                mbInitU = true;
            }
            else if (DrxUtilDb.compare(u, Min.U) == CompareStatus.kSmaller)
            {
                Min = new UV(u, Min.V);
            }
            else if (DrxUtilDb.compare(u, Max.U) == CompareStatus.kBigger)
            {
                Max = new UV(u, Max.V);
            }
        }
        public void addV(double v)
        {
            if (!mbInitV)
            {
                Min = new UV(Min.U, v);
                Max = new UV(Max.U, v);
                mbInitV = true;
            }
            else if (DrxUtilDb.compare(v, Min.V) == CompareStatus.kSmaller)
            {
                Min = new UV(Min.U, v);
            }
            else if (DrxUtilDb.compare(v, Max.V) == CompareStatus.kBigger)
            {
                Max = new UV(Max.U, v);
            }
        }
        /// <summary>
        /// Min and Max are left as they are; the cleared flags make the next value on each axis
        /// overwrite them.
        /// </summary>
        public void reset()
        {
            mbInitU = false;
            mbInitV = false;
            mTransform = null;
        }

        public UV middle()
        {
            XYZ centerXYZ;
            // The centre is taken in stored space and mapped back with the inverse. Example: a
            // translation by (10, 0, 0) stores (1, 1) and (3, 1) as (11, 1) and (13, 1); the
            // centre (12, 1) is returned as (2, 1).
            UV center = (Min + Max) * 0.5;
            if (mTransform != null)
            {
                centerXYZ = new XYZ(center.U, center.V, 0.0);
                if (centerXYZ != null)
                {
                    centerXYZ = mTransform.Inverse.OfPoint(centerXYZ);
                    if (centerXYZ != null)
                    {
                        center = new UV(centerXYZ.X, centerXYZ.Y);
                    }
                }
            }
            return center;
        }
        /// <summary>
        /// Measured in stored space, without the inverse mapping middle applies.
        /// </summary>
        public double LengthU => Max.U - Min.U;

        public double LengthV => Max.V - Min.V;

        /// <summary>
        /// Setting this does not remap values already added; only later adds and middle use the new
        /// transform.
        /// </summary>
        public Autodesk.Revit.DB.Transform Transform
        {
            get
            {
                return mTransform;
            }
            set
            {
                mTransform = value;
            }
        }
    }
}
