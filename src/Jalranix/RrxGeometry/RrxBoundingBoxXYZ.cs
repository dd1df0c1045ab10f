/*
 * Keeps an axis-aligned box in Revit model coordinates as three per-axis RrxRange intervals that
 * only grow as points are included. Every add overload reduces its input (locations, faces,
 * curves, curve arrays, solids, bodies, other boxes) to points and passes them to add(double,
 * double, double) or the single-axis adders, which call RrxRange.Include. Lines contribute their
 * endpoints and arcs their axis extremes; other curve types contribute nothing. Min and Max build
 * fresh corner points from the ranges and cache them in mMin and mMax, which middle and
 * MinMaxDistance then read, so those getters must run before the cached fields are used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// Owns three RrxRange objects that are released through Dispose; the box keeps no point list,
    /// only the running bounds on each axis.
    /// </summary>
    public class RrxBoundingBoxXYZ : IDisposable
    {
        /// <summary>
        /// Tests overlap one axis at a time with RrxRange.intersect against the other box's Min and
        /// Max, stopping at the first axis that fails; a null box never intersects. Reading box.Min
        /// and box.Max also refreshes that box's cached corners.
        /// </summary>
        public bool intersect(RrxBoundingBoxXYZ box)
        {
            if (box == null)
            {
                return false;
            }
            if (!mRangeX.intersect(box.Min.X, box.Max.X))
            {
                return false;
            }
            if (!mRangeY.intersect(box.Min.Y, box.Max.Y))
            {
                return false;
            }
            return mRangeZ.intersect(box.Min.Z, box.Max.Z);
        }

        #region "Public"
        /// <summary>
        /// Copies the other box's three ranges into this box's own range objects and takes over its
        /// cached corners; a null argument leaves this box unchanged.
        /// </summary>
        public void op_Assign(RrxBoundingBoxXYZ box)
        {
            if (box != null)
            {
                mRangeX.op_Assign(box.mRangeX);
                mRangeY.op_Assign(box.mRangeY);
                mRangeZ.op_Assign(box.mRangeZ);
                mMin = box.mMin;
                mMax = box.mMax;
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so only LocationPoint and LocationCurve widen the
        /// box; subclasses of these, any other Location kind and a null location are ignored
        /// without a status.
        /// </summary>
        public void add(Autodesk.Revit.DB.Location location)
        {
            if (location != null)
            {
                if (location.GetType() == typeof(LocationPoint))
                {
                    add(((LocationPoint)location).Point);
                }
                else if (location.GetType() == typeof(LocationCurve))
                {
                    add(((LocationCurve)location).Curve);
                }
            }
        }

        /// <summary>
        /// Widens all three ranges at once; every point-based overload ends here.
        /// </summary>
        public void add(double x, double y, double z)
        {
            mRangeX.Include(x);
            mRangeY.Include(y);
            mRangeZ.Include(z);
        }

        /// <summary>
        /// A null point returns kNullReference and leaves the box as it was.
        /// </summary>
        public virtual ResultStatus add(XYZ point)
        {
            if (point == null)
            {
                return ResultStatus.kNullReference;
            }
            add(point.X, point.Y, point.Z);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Widens by each edge of every loop, taken as a curve that follows this face, so the
        /// result depends on what add(Curve) takes from each edge type. Null loops, edges and
        /// curves are skipped, and the status is kOk whenever the face itself is not null.
        /// </summary>
        public ResultStatus add(Face face)
        {
            if (face == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                if (edgeArray != null)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        if (edge != null)
                        {
                            Curve curve = edge.AsCurveFollowingFace(face);
                            if (curve != null)
                            {
                                add(curve);
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        public ResultStatus add(RrxBodyTouchData bodyTouchData)
        {
            // The temporary curve array is created before the null check, so the using block also
            // disposes it on the early kNullReference return.
            using (var curves = new CurveArrArray())
            {
                if (bodyTouchData == null)
                {
                    return ResultStatus.kNullReference;
                }
                bodyTouchData.get3DCurves(curves);
                add(curves);
                // The array is measured first and then cleared through RrxUtil.clearObject, which
                // takes an object by reference, before the using block disposes it.
                object curvesObject = curves;
                RrxUtil.clearObject(ref curvesObject);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus add(RrxBody body)
        {
            // Vertices are visited from last to first; inclusion order does not change a minimum
            // or maximum, so the bounds are the same either way.
            var list = new List<XYZ>();
            if (body == null)
            {
                return ResultStatus.kNullReference;
            }
            body.getVertices(list);
            int item;
            for (item = list.Count - 1; item >= 0; item -= 1)
            {
                add(list[item]);
            }
            return ResultStatus.kOk;
        }

        /// <summary>Widens the box by the solid's edge points.</summary>
        public ResultStatus add(Solid solid)
        {
            if (solid == null)
                return ResultStatus.kNullReference;
            // Tessellate gives sample points along each edge, so the box covers those samples and
            // computes no exact extremes for curved edges.
            foreach (Edge edge in solid.Edges)
                foreach (XYZ p in edge.Tessellate())
                    add(p);
            return ResultStatus.kOk;
        }

        public ResultStatus add(RrxSolid solid)
        {
            if (solid == null)
                return ResultStatus.kNullReference;
            // Unwraps to the Revit Solid and returns that overload's status.
            return add(solid.getSolid());
        }

        /// <summary>
        /// Including the other box's two corners is enough because both boxes are axis-aligned.
        /// </summary>
        public ResultStatus add(RrxBoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kNullReference;
            }
            add(box.Min);
            add(box.Max);
            return ResultStatus.kOk;
        }

        public ResultStatus add(BoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kNullReference;
            }
            // Min and Max are used as given; the Transform of the Revit BoundingBoxXYZ is not
            // applied.
            add(box.Min);
            add(box.Max);
            return ResultStatus.kOk;
        }

        public ResultStatus add(CurveArrArray curves)
        {
            // The returned status is that of the last non-null inner array, so a kNullReference
            // from an earlier array is replaced by a later kOk; null inner arrays are skipped.
            var num = ResultStatus.kOk;
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (CurveArray curveArray in curves)
            {
                if (curveArray != null)
                {
                    num = add(curveArray);
                }
            }
            return num;
        }

        public virtual ResultStatus add(CurveArray curves)
        {
            // The same rule holds per curve: only the last non-null curve's status is returned.
            var num = ResultStatus.kOk;
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Curve curve in curves)
            {
                if (curve != null)
                {
                    num = add(curve);
                }
            }
            return num;
        }

        public virtual ResultStatus add(Curve curve)
        {
            if (curve == null)
            {
                return ResultStatus.kNullReference;
            }
            // Type checks are exact, so only Line and Arc add points; any other curve type leaves
            // the box unchanged and still returns kOk.
            if (curve.GetType() == typeof(Line))
            {
                add(curve.GetEndPoint(0));
                add(curve.GetEndPoint(1));
            }
            else if (curve.GetType() == typeof(Arc))
            {
                var arc = (Arc)curve;
                var radius = arc.Radius;
                if (arc == null)
                {
                    return ResultStatus.kNullReference;
                }
                // A bound arc covers only part of its circle, so candidate points are pulled back
                // onto the arc with Project before they are added.
                if (arc.IsBound)
                {
                    // Derivatives at the normalized start parameter; for a planar arc the returned
                    // BasisX and BasisY lie in the arc's plane and give four candidate points
                    // around the center.
                    var transform = arc.ComputeDerivatives(0.0, true);
                    if (transform == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    var plusX = arc.Center + (transform.BasisX * radius);
                    // Project returns the nearest point on the bound arc, so a candidate outside
                    // the arc's sweep lands on the arc rather than on the full circle.
                    var projectedPlusX = arc.Project(plusX);
                    if (projectedPlusX != null)
                    {
                        add(projectedPlusX.XYZPoint);
                    }
                    var minusX = arc.Center - (transform.BasisX * radius);
                    var projectedMinusX = arc.Project(minusX);
                    if (projectedMinusX != null)
                    {
                        add(projectedMinusX.XYZPoint);
                    }
                    var plusY = arc.Center + (transform.BasisY * radius);
                    var projectedPlusY = arc.Project(plusY);
                    if (projectedPlusY != null)
                    {
                        add(projectedPlusY.XYZPoint);
                    }
                    var minusY = arc.Center - (transform.BasisY * radius);
                    var projectedMinusY = arc.Project(minusY);
                    if (projectedMinusY != null)
                    {
                        add(projectedMinusY.XYZPoint);
                    }
                    // The four points above only sample the arc; the true extreme on each world
                    // axis is added separately.
                    addArcAxisExtremes(arc, radius);
                }
                else
                {
                    // An unbound arc is a full circle, so points are taken on the circle without
                    // projection. Example: center (0,0,0), radius 2, XDirection (1,0,0),
                    // YDirection (0,1,0) adds (±2,0,0) and (0,±2,0).
                    if (arc.XDirection == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (arc.YDirection == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    add(arc.Center + (arc.XDirection * radius));
                    add(arc.Center - (arc.XDirection * radius));
                    add(arc.Center + (arc.YDirection * radius));
                    add(arc.Center - (arc.YDirection * radius));
                    addArcAxisExtremes(arc, radius);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Widens a single axis and leaves the other two ranges untouched.
        /// </summary>
        public void addX(double x)
        {
            mRangeX.Include(x);
        }

        public void addY(double y)
        {
            mRangeY.Include(y);
        }

        public void addZ(double z)
        {
            mRangeZ.Include(z);
        }

        /// <summary>
        /// Scaling is delegated to RrxRange.scale on each axis with the same factor.
        /// </summary>
        public void scale(double dValue)
        {
            mRangeX.scale(dValue);
            mRangeY.scale(dValue);
            mRangeZ.scale(dValue);
        }

        /// <summary>
        /// Empties all three ranges and zeroes the cached corners, so mMin and mMax stay at the
        /// origin until Min or Max is read again.
        /// </summary>
        public void reset()
        {
            mRangeX.reset();
            mRangeY.reset();
            mRangeZ.reset();
            mMin = XYZ.Zero;
            mMax = XYZ.Zero;
        }

        /// <summary>
        /// Reading Min and Max refreshes mMin and mMax, which the average below uses; both getters
        /// always build a new point, so the null branches never return. Example: Min (0,0,0) and
        /// Max (2,4,6) give (1,2,3).
        /// </summary>
        public XYZ middle()
        {
            if (Min == null)
            {
                return null;
            }
            if (Max == null)
            {
                return null;
            }
            return (mMin + mMax) * 0.5;
        }

        /// <summary>
        /// The gap on each axis is zero when the coordinate lies within the range, otherwise its
        /// distance to the nearer bound, with comparisons made through RrxUtilDb; a null point
        /// gives -1. Example: box [0,2] on every axis and point (5,1,-4) give gaps 3, 0 and 4, so
        /// the result is 5.
        /// </summary>
        public double distanceTo(XYZ point)
        {
            double dx = 0.0;
            var dy = 0.0;
            var dz = 0.0;
            if (point == null)
            {
                return -1.0;
            }
            if (RrxUtilDb.isSmaller(point.X, mRangeX.Min))
            {
                dx = mRangeX.Min - point.X;
            }
            else if (RrxUtilDb.isBigger(point.X, mRangeX.Max))
            {
                dx = point.X - mRangeX.Max;
            }
            if (RrxUtilDb.isSmaller(point.Y, mRangeY.Min))
            {
                dy = mRangeY.Min - point.Y;
            }
            else if (RrxUtilDb.isBigger(point.Y, mRangeY.Max))
            {
                dy = point.Y - mRangeY.Max;
            }
            if (RrxUtilDb.isSmaller(point.Z, mRangeZ.Min))
            {
                dz = mRangeZ.Min - point.Z;
            }
            else if (RrxUtilDb.isBigger(point.Z, mRangeZ.Max))
            {
                dz = point.Z - mRangeZ.Max;
            }
            return Math.Sqrt((dy * dy) + (dx * dx) + (dz * dz));
        }

        /// <summary>
        /// The getter builds the corner from the three range minimums on every read and caches it
        /// in mMin. The setter marks each range Init before writing its minimum, leaves the
        /// maximums as they were and ignores null.
        /// </summary>
        public XYZ Min
        {
            get
            {
                XYZ xyz;
                var point = new XYZ(mRangeX.Min, mRangeY.Min, mRangeZ.Min);
                mMin = point;
                if (point != null)
                {
                    xyz = point;
                }
                else
                {
                    xyz = null;
                }
                return xyz;
            }
            set
            {
                if (value != null)
                {
                    mRangeX.Init = true;
                    mRangeX.Min = value.X;
                    mRangeY.Init = true;
                    mRangeY.Min = value.Y;
                    mRangeZ.Init = true;
                    mRangeZ.Min = value.Z;
                }
            }
        }

        /// <summary>
        /// Mirrors Min for the range maximums, cached in mMax.
        /// </summary>
        public XYZ Max
        {
            get
            {
                XYZ xyz;
                var point = new XYZ(mRangeX.Max, mRangeY.Max, mRangeZ.Max);
                mMax = point;
                if (point != null)
                {
                    xyz = point;
                }
                else
                {
                    xyz = null;
                }
                return xyz;
            }
            set
            {
                if (value != null)
                {
                    mRangeX.Init = true;
                    mRangeX.Max = value.X;
                    mRangeY.Init = true;
                    mRangeY.Max = value.Y;
                    mRangeZ.Init = true;
                    mRangeZ.Max = value.Z;
                }
            }
        }

        /// <summary>
        /// The ranges are returned by reference, so changes made through them alter this box.
        /// </summary>
        public RrxRange RangeX => mRangeX;

        public RrxRange RangeY => mRangeY;

        public RrxRange RangeZ => mRangeZ;

        /// <summary>
        /// Height runs along Z, Width along X and Depth along Y, each the Distance of that axis's
        /// range.
        /// </summary>
        public double Height => mRangeZ.Distance;

        public double Width => mRangeX.Distance;

        public double Depth => mRangeY.Distance;

        /// <summary>
        /// Length of the diagonal from Min to Max, read after the getters refresh the cached
        /// corners. Example: Min (0,0,0) and Max (3,4,0) give 5.
        /// </summary>
        public double MinMaxDistance
        {
            get
            {
                if (Min == null)
                {
                    return 0.0;
                }
                if (Max == null)
                {
                    return 0.0;
                }
                return mMax.DistanceTo(mMin);
            }
        }
        #endregion "Public"

        #region "Private"
        /// <summary>
        /// Runs csl and then disposes the Z, Y and X ranges in nested finally blocks, so each range
        /// is released even if an earlier step throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    csl();
                }
                finally
                {
                    try
                    {
                        mRangeZ.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mRangeY.Dispose();
                        }
                        finally
                        {
                            mRangeX.Dispose();
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion "Private"

        #region "Member Variables"
        private void csl()
        {
        }
        /// <summary>
        /// For each world axis, projects the axis onto the arc's plane by its XDirection and
        /// YDirection, which assumes those are perpendicular unit vectors; the two circle points
        /// along that direction hold the lowest and highest coordinate on that axis. An axis
        /// perpendicular to the plane gives a zero vector and is skipped. Example: radius 2 in the
        /// XY plane gives (±2,0,0) for X and (0,±2,0) for Y, and Z is skipped.
        /// </summary>
        private void addArcAxisExtremes(Arc arc, double radius)
        {
            XYZ[] axes = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };
            foreach (var axis in axes)
            {
                var dir = (arc.XDirection * arc.XDirection.DotProduct(axis)) + (arc.YDirection * arc.YDirection.DotProduct(axis));
                if (dir.IsZeroLength())
                {
                    continue;
                }
                dir = dir.Normalize();
                foreach (var point in new[] { arc.Center + (dir * radius), arc.Center - (dir * radius) })
                {
                    // A full circle takes the point as it is; a bound arc pulls it onto the arc
                    // with Project, which can give an endpoint when the extreme lies outside the
                    // sweep.
                    if (!arc.IsBound)
                    {
                        add(point);
                        continue;
                    }
                    var result = arc.Project(point);
                    if (result != null)
                    {
                        add(result.XYZPoint);
                    }
                }
            }
        }
        /// <summary>
        /// Bounds for each axis, owned by this box and disposed with it.
        /// </summary>
        private readonly RrxRange mRangeX = new RrxRange();
        private readonly RrxRange mRangeY = new RrxRange();
        private readonly RrxRange mRangeZ = new RrxRange();
        /// <summary>
        /// Cached corners written by the Min and Max getters, op_Assign and reset, and read by
        /// middle and MinMaxDistance; they are stale until a getter runs after the ranges change.
        /// </summary>
        private XYZ mMin;
        private XYZ mMax;
        #endregion "Member Variables"
    }
}
