/*
 * Builds an axis-aligned 3D box from points, Revit locations, faces, solids, curves and other
 * boxes. Every point path ends in add(x, y, z), which widens three BrxRange objects, one per axis,
 * and those ranges alone hold the box. Lines add their end points, arcs add points projected from
 * their extremes, faces walk their edge loops as curves, and solids add tessellated edge points.
 * The Min and Max getters rebuild the corners from the ranges and cache them in mMin and mMax;
 * middle and MinMaxDistance read those caches, so they call the getters first. Dispose disposes
 * the three ranges.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxBoundingBoxXYZ : IDisposable
    {
        /// <summary>
        /// Tests one axis at a time through BrxRange.intersect, and the first axis that fails gives
        /// false.
        /// </summary>
        public bool intersect(BrxBoundingBoxXYZ box)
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
        /// Copies each range by resetting it and adding the other's. The cached corners are copied
        /// as last computed, and Min and Max rebuild them from the ranges on their next read.
        /// </summary>
        public void op_Assign(BrxBoundingBoxXYZ box)
        {
            if (box != null)
            {
                mRangeX.reset(); mRangeX.add(box.mRangeX);
                mRangeY.reset(); mRangeY.add(box.mRangeY);
                mRangeZ.reset(); mRangeZ.add(box.mRangeZ);
                mMin = box.mMin;
                mMax = box.mMax;
            }
        }

        /// <summary>
        /// Checks the exact type, so other location kinds are ignored without a status.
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

        public void add(double x, double y, double z)
        {
            mRangeX.add(x);
            mRangeY.add(y);
            mRangeZ.add(z);
        }

        /// <summary>
        /// Virtual, so an override changes every overload routed through it: curves, faces, solids
        /// and box corners. add(x, y, z), addX, addY and addZ bypass it.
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

        /// <summary>Widens the box by the solid's edge points.</summary>
        public ResultStatus add(Solid solid)
        {
            if (solid == null)
                return ResultStatus.kNullReference;
            // Adds the points Revit returns from tessellating each edge; those points lie on the
            // edges.
            foreach (Edge edge in solid.Edges)
                foreach (XYZ p in edge.Tessellate())
                    add(p);
            return ResultStatus.kOk;
        }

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
                            // Curves go through add(Curve), so lines add end points, arcs add
                            // extremes, and other curve kinds add nothing.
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

        public ResultStatus add(BrxBoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kNullReference;
            }
            // Reads the other box through its Min and Max getters, which also refresh that box's
            // cached corners.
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
            add(box.Min);
            add(box.Max);
            return ResultStatus.kOk;
        }

        public ResultStatus add(CurveArrArray curves)
        {
            var status = ResultStatus.kOk;
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            // Null arrays are skipped, and status ends as the result of the last non-null array,
            // so earlier results are overwritten.
            foreach (CurveArray curveArray in curves)
            {
                if (curveArray != null)
                {
                    status = add(curveArray);
                }
            }
            return status;
        }

        public virtual ResultStatus add(CurveArray curves)
        {
            var status = ResultStatus.kOk;
            if (curves == null)
            {
                return ResultStatus.kNullReference;
            }
            foreach (Curve curve in curves)
            {
                if (curve != null)
                {
                    status = add(curve);
                }
            }
            return status;
        }

        public virtual ResultStatus add(Curve curve)
        {
            if (curve == null)
            {
                return ResultStatus.kNullReference;
            }
            // Checks the exact type, so curves other than Line and Arc add nothing and return kOk.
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
                if (arc.IsBound)
                {
                    // Uses the first and second derivative vectors at the arc's start as BasisX
                    // and BasisY, scales them by the radius from the centre, and adds their
                    // projections onto the arc.
                    var transform = arc.ComputeDerivatives(0.0, true);
                    if (transform == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    var plusX = arc.Center + (transform.BasisX * radius);
                    var plusXProjection = arc.Project(plusX);
                    if (plusXProjection != null)
                    {
                        add(plusXProjection.XYZPoint);
                    }
                    var minusX = arc.Center - (transform.BasisX * radius);
                    var minusXProjection = arc.Project(minusX);
                    if (minusXProjection != null)
                    {
                        add(minusXProjection.XYZPoint);
                    }
                    var plusY = arc.Center + (transform.BasisY * radius);
                    var plusYProjection = arc.Project(plusY);
                    if (plusYProjection != null)
                    {
                        add(plusYProjection.XYZPoint);
                    }
                    var minusY = arc.Center - (transform.BasisY * radius);
                    var minusYProjection = arc.Project(minusY);
                    if (minusYProjection != null)
                    {
                        add(minusYProjection.XYZPoint);
                    }
                    // Also adds the arc's extremes along the world X, Y and Z axes.
                    addArcAxisExtremes(arc, radius);
                }
                else
                {
                    // An unbound arc is a full circle, so the four points at ±XDirection and
                    // ±YDirection times the radius lie on it and are added directly.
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

        private void addArcAxisExtremes(Arc arc, double radius)
        {
            XYZ[] axes = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };
            foreach (var axis in axes)
            {
                // Projects the world axis into the arc's plane. Centre ± radius × dir is the
                // circle's extreme along that axis. For an arc in the XY plane with XDirection =
                // BasisX, the X axis gives dir (1, 0, 0), and the Z axis gives a zero vector and
                // is skipped.
                var dir = (arc.XDirection * arc.XDirection.DotProduct(axis)) + (arc.YDirection * arc.YDirection.DotProduct(axis));
                if (dir.IsZeroLength())
                {
                    continue;
                }
                dir = dir.Normalize();
                foreach (var point in new[] { arc.Center + (dir * radius), arc.Center - (dir * radius) })
                {
                    // A full circle contains both extremes. A bound arc projects them instead, so
                    // an extreme outside its sweep becomes the nearest point on the arc.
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

        public void addX(double x)
        {
            mRangeX.add(x);
        }

        public void addY(double y)
        {
            mRangeY.add(y);
        }

        public void addZ(double z)
        {
            mRangeZ.add(z);
        }

        public void scale(double dValue)
        {
            mRangeX.scale(dValue);
            mRangeY.scale(dValue);
            mRangeZ.scale(dValue);
        }

        /// <summary>
        /// The ranges are reset and the cached corners set to zero; the Min and Max getters then
        /// report whatever the reset ranges hold.
        /// </summary>
        public void reset()
        {
            mRangeX.reset();
            mRangeY.reset();
            mRangeZ.reset();
            mMin = XYZ.Zero;
            mMax = XYZ.Zero;
        }

        public XYZ middle()
        {
            // Calling the getters refreshes mMin and mMax, which the return line reads, so these
            // calls must come first.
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
        /// Gives the distance to the nearest point of the box, and -1 for a null point. Each axis
        /// gap is 0 when the coordinate lies within the range, tolerance included. For example, a
        /// box spanning 0 to 10 on every axis and the point (13, 14, 5) give dx 3, dy 4 and dz 0,
        /// so the result is 5.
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
            if (BrxUtilDb.isSmaller(point.X, mRangeX.Min))
            {
                dx = mRangeX.Min - point.X;
            }
            else if (BrxUtilDb.isBigger(point.X, mRangeX.Max))
            {
                dx = point.X - mRangeX.Max;
            }
            if (BrxUtilDb.isSmaller(point.Y, mRangeY.Min))
            {
                dy = mRangeY.Min - point.Y;
            }
            else if (BrxUtilDb.isBigger(point.Y, mRangeY.Max))
            {
                dy = point.Y - mRangeY.Max;
            }
            if (BrxUtilDb.isSmaller(point.Z, mRangeZ.Min))
            {
                dz = mRangeZ.Min - point.Z;
            }
            else if (BrxUtilDb.isBigger(point.Z, mRangeZ.Max))
            {
                dz = point.Z - mRangeZ.Max;
            }
            return Math.Sqrt((dy * dy) + (dx * dx) + (dz * dz));
        }

        public XYZ Min
        {
            get
            {
                XYZ result;
                // Rebuilt from the ranges on every read and cached in mMin, which middle and
                // MinMaxDistance rely on.
                var min = new XYZ(mRangeX.Min, mRangeY.Min, mRangeZ.Min);
                mMin = min;
                if (min != null)
                {
                    result = min;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (value != null)
                {
                    // Marks each range as set before writing its lower bound.
                    mRangeX.Init = true;
                    mRangeX.Min = value.X;
                    mRangeY.Init = true;
                    mRangeY.Min = value.Y;
                    mRangeZ.Init = true;
                    mRangeZ.Min = value.Z;
                }
            }
        }

        public XYZ Max
        {
            get
            {
                XYZ result;
                var max = new XYZ(mRangeX.Max, mRangeY.Max, mRangeZ.Max);
                mMax = max;
                if (max != null)
                {
                    result = max;
                }
                else
                {
                    result = null;
                }
                return result;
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

        public BrxRange RangeX => mRangeX;

        public BrxRange RangeY => mRangeY;

        public BrxRange RangeZ => mRangeZ;

        /// <summary>
        /// Height is the Z extent, Width the X extent and Depth the Y extent, each from
        /// BrxRange.Distance.
        /// </summary>
        public double Height => mRangeZ.Distance;

        public double Width => mRangeX.Distance;

        public double Depth => mRangeY.Distance;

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
                // Reads the caches refreshed by the Min and Max calls just above.
                return mMax.DistanceTo(mMin);
            }
        }
        #endregion "Public"

        #region "Private"
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The nested finally blocks dispose Z, then Y, then X, and each range is still
                // disposed if destroy or an earlier Dispose throws.
                try
                {
                    destroy();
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
        private void destroy()
        {
        }
        /// <summary>
        /// These three ranges hold the box; mMin and mMax are only caches. Being internal, the
        /// ranges can be read directly by other code in the assembly, as op_Assign does.
        /// </summary>
        internal readonly BrxRange mRangeX = new BrxRange();
        internal readonly BrxRange mRangeY = new BrxRange();
        internal readonly BrxRange mRangeZ = new BrxRange();
        private XYZ mMin;
        private XYZ mMax;
        #endregion "Member Variables"
    }
}
