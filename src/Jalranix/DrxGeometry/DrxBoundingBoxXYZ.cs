/*
 * Accumulates an axis-aligned bounding box in three per-axis DrxRange objects for X, Y and Z,
 * which widen as points are included. The add overloads break their inputs down to points that end
 * in add(double, double, double): Revit locations, geometry objects, curve arrays, bodies,
 * profiles and other boxes. Lines contribute their endpoints and arcs their extremes. Reading Min
 * or Max also refreshes the cached mMin and mMax, which middle and MinMaxDistance compute from, so
 * those members read both properties first. The intersect overloads compare the ranges axis by
 * axis, and one of them fills a new box with the overlap.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.PrilavelGeometry;
using System.Collections.Generic;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// Represents a bounding box that surrounds a 3-D object, such as a wall or room. 
    /// </summary>
    /// <since where="Revit API released in 2014 returns the BoundingBoxXYZ object in Revit project coordinates(Revit 2015)"/>
    /// <since where="Revit API released in 2016 returns the intersection box with DrxBoundingBoxXYZ object"/>
    public class DrxBoundingBoxXYZ : IDisposable
    {
        /// <since where="Revit API released in 2016"/>
        readonly DrxRange mRangeX = new DrxRange();

        /// <since where="Revit API released in 2016"/>
        readonly DrxRange mRangeY = new DrxRange();

        /// <since where="Revit API released in 2016"/>
        readonly DrxRange mRangeZ = new DrxRange();

        /// <since where="Revit API released in 2016"/>
        XYZ mMin;

        /// <since where="Revit API released in 2016"/>
        XYZ mMax;

        /// <summary>
        /// Has an empty body; Dispose calls it first, before disposing the three ranges.
        /// </summary>
        void destroy()
        {
        }

        /// <summary>
        /// Gets the per-axis overlap with box through DrxRange.intersect. Only when all three axes
        /// overlap does it assign intersectionBox a new box spanning those overlaps; on any false
        /// return intersectionBox keeps what it held. Example: X ranges [0,4] and [2,6] overlap in
        /// [2,4], which becomes the new X range if Y and Z also overlap.
        /// </summary>
        public bool intersect(DrxBoundingBoxXYZ box, ref DrxBoundingBoxXYZ intersectionBox)
        {
            DrxRange rangeX = null;
            DrxRange rangeY = null;
            DrxRange rangeZ = null;
            if (box == null)
            {
                return false;
            }
            if (!mRangeX.intersect(box.mRangeX, ref rangeX))
            {
                return false;
            }
            if (!mRangeY.intersect(box.mRangeY, ref rangeY))
            {
                return false;
            }
            if (!mRangeZ.intersect(box.mRangeZ, ref rangeZ))
            {
                return false;
            }
            // Guards against a range call that reports success without producing a range.
            if (rangeX == null || rangeY == null || rangeZ == null)
            {
                return false;
            }
            DrxBoundingBoxXYZ iBox = new DrxBoundingBoxXYZ();
            // The new box is handed out before it is filled; the Include calls below write through
            // intersectionBox into that same object.
            intersectionBox = iBox;
            if (iBox == null)
            {
                return false;
            }
            // Each new range is set from the two ends of its axis overlap.
            intersectionBox.mRangeX.Include(rangeX.Min);
            intersectionBox.mRangeX.Include(rangeX.Max);
            intersectionBox.mRangeY.Include(rangeY.Min);
            intersectionBox.mRangeY.Include(rangeY.Max);
            intersectionBox.mRangeZ.Include(rangeZ.Min);
            intersectionBox.mRangeZ.Include(rangeZ.Max);
            return true;
        }


        /// <summary>
        /// Tests overlap without building a result, returning false at the first axis whose range
        /// does not meet box's coordinates. Reading box.Min and box.Max also refreshes box's cached
        /// corners.
        /// </summary>
        public bool intersect(DrxBoundingBoxXYZ box)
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
            if (!mRangeZ.intersect(box.Min.Z, box.Max.Z))
            {
                return false;
            }
            return true;
        }


        public void add(Autodesk.Revit.DB.Location location)
        {
            if (location != null)
            {
                // GetType is compared for equality, so only exact LocationPoint and LocationCurve
                // instances are handled. Any other Location, or null, leaves the box unchanged.
                if (location.GetType() == typeof(LocationPoint))
                {
                    add(((LocationPoint)location).Point);
                }
                else if (location.GetType() == typeof(LocationCurve))
                {
                    // A curve location goes through the Curve overload, so only lines and arcs
                    // change the box.
                    add(((LocationCurve)location).Curve);
                }
            }
        }

        public void add(double x, double y, double z)
        {
            // Each coordinate widens only its own axis range.
            mRangeX.Include(x);
            mRangeY.Include(y);
            mRangeZ.Include(z);
        }

        /// <summary>
        /// Null returns kInvalidInput without changing the box. Because this is virtual, an
        /// override also receives the points added by the box, curve and body overloads that call
        /// add(XYZ).
        /// </summary>
        public virtual ResultStatus add(XYZ point)
        {
            if (point == null)
            {
                return ResultStatus.kInvalidInput;
            }
            add(point.X, point.Y, point.Z);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Dispatches on the exact runtime type: geometry elements recurse into each item,
        /// instances into their symbol geometry, solids add their edges and faces their edge loops
        /// after DrxUtil converts them to curves. Any exception becomes kFail, and the status is
        /// overwritten per item. Objects of other types fall through and leave the box and kOk
        /// unchanged, including curves reached through this overload.
        /// </summary>
        public ResultStatus add(GeometryObject pGeoObj)
        {
            ResultStatus stat = ResultStatus.kOk;
            CurveArray pCurves = null;
            CurveArrArray pCurvesArr = null;
            if (pGeoObj == null)
            {
                return ResultStatus.kInvalidInput;
            }
            try
            {
                if (pGeoObj.GetType() == typeof(GeometryElement))
                {
                    GeometryElement pGeoElem = (GeometryElement)pGeoObj;
                    foreach (GeometryObject pGeoItem in pGeoElem)
                    {
                        // The item's static type is GeometryObject, so this re-enters this same
                        // overload, not the Curve overload.
                        stat = add(pGeoItem);
                    }
                }
                else if (pGeoObj.GetType() == typeof(GeometryInstance))
                {
                    GeometryInstance pGeoInstance = (GeometryInstance)pGeoObj;
                    // SymbolGeometry is in the symbol's own coordinate system and the instance
                    // transform is not applied here, so the box covers the untransformed symbol
                    // geometry.
                    stat = add(pGeoInstance.SymbolGeometry);
                }
                else if (pGeoObj.GetType() == typeof(Solid))
                {
                    Solid pSolid = (Solid)pGeoObj;
                    using (pCurves = new CurveArray())
                    {
                        CurveArray convertedCurves = pCurves;
                        // Whenever at least one curve is produced, the curve additions below
                        // overwrite this conversion status.
                        stat = DrxUtil.convertEdgeArrayToCurveArray(pSolid.Edges, null, ref convertedCurves);
                        for (int i = 0; i < pCurves.Size; i++)
                        {
                            stat = add(pCurves[i]);
                        }
                    }
                }
                else if (pGeoObj.GetType() == typeof(PlanarFace) || pGeoObj.GetType().IsSubclassOf(typeof(Face)))
                {
                    // Every Face subclass reaches this branch; the curves of each edge loop are
                    // added, so the box covers the face's boundary edges.
                    Face pFace = (Face)pGeoObj;
                    using (pCurvesArr = new CurveArrArray())
                    {
                        CurveArrArray convertedLoops = pCurvesArr;
                        stat = DrxUtil.convertEdgeArrayArrayToCurveArrayArray(pFace.EdgeLoops, null, ref convertedLoops);
                        for (int j = 0; j < pCurvesArr.Size; j++)
                        {
                            for (int i = 0; i < pCurvesArr[j].Size; i++)
                            {
                                stat = add(pCurvesArr[j][i]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                stat = ResultStatus.kFail;
            }
            return stat;
        }

        public ResultStatus add(DrxBodyTouchData bodyTouchData)
        {
            // The array is created before the null check, and the using block disposes it on
            // either return.
            using (CurveArrArray edgesCurves = new CurveArrArray())
            {
                if (bodyTouchData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                bodyTouchData.get3DCurves(edgesCurves);
                // Returns kOk whatever the curve additions report; the temporary array is then
                // cleared through DrxUtil.clearObject.
                add(edgesCurves);
                object edgesObject = edgesCurves;
                DrxUtil.clearObject(ref edgesObject);
            }            
            return ResultStatus.kOk;
        }

        public ResultStatus add(DrxGeProfile profile)
        {
            if (profile == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Walks rings and their segments from last to first. Null rings and rings flagged
            // IsVoid are skipped, so only the remaining rings' segments contribute.
            for (int i = profile.ringCount() - 1; i >= 0; --i)
            {
                DrxGeRing ring = profile[i];
                if (ring == null || ring.IsVoid)
                {
                    continue;
                }
                for (int j = ring.SegmentCount - 1; j >= 0; --j)
                {
                    add(ring.get_Segment(j));
                }
            }
            return ResultStatus.kOk;
        }
        public ResultStatus add(PrilavelSolid solid)
        {
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Passes the wrapped solid to the matching add overload and returns kOk whatever that
            // call reports.
            add(solid.getSolid());
            return ResultStatus.kOk;
        }
        public ResultStatus add(DrxBody body)
        {
            List<XYZ> points = new List<XYZ>();
            if ( body == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only the body's vertices are used, each added as a point, last first.
            body.getVertices(points);
            for (int i = points.Count - 1; i >= 0; --i)
            {
                add(points[i]);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus add(DrxBoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Merges another box by adding its two corners; reading them refreshes that box's
            // cached corners.
            add(box.Min);
            add(box.Max);
            return ResultStatus.kOk;
        }

        public ResultStatus add(BoundingBoxXYZ box)
        {
            if (box == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Min and Max of a Revit BoundingBoxXYZ are in the coordinate system of its Transform,
            // which is not applied here, so the corners are added as stored.
            add(box.Min);
            add(box.Max);
            return ResultStatus.kOk;
        }

        public ResultStatus add(CurveArrArray curves)
        {
            ResultStatus stat = ResultStatus.kOk;

            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Null inner arrays are skipped, and only the status of the last non-null array is
            // returned; earlier statuses are not kept.
            foreach (CurveArray curveArray in curves)
            {
                if (curveArray == null)
                {
                    continue;
                }
                stat = add(curveArray);
            }
            return stat;
        }

        public virtual ResultStatus add(CurveArray curves)
        {
            ResultStatus ret = ResultStatus.kOk;

            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Each non-null curve goes through the virtual Curve overload; only the last curve's
            // status is returned.
            foreach (Curve curve in curves)
            {
                if (curve == null)
                {
                    continue;
                }
                ret = add(curve);
            }
            return ret;
        }

        public virtual ResultStatus add(Autodesk.Revit.DB.Curve curve)
        {
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only exact Line and Arc types are bounded: a line adds its two endpoints, and an arc
            // adds points on its circle. Other curve types, such as splines or ellipses, return
            // kOk without changing the box.
            if (curve.GetType() == typeof(Line))
            {
                add(curve.GetEndPoint(0));
                add(curve.GetEndPoint(1));
            }
            else if (curve.GetType() == typeof(Arc))
            {
                Arc arc = (Arc)curve;
                double tmp = arc.Radius;
                if (arc == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // A bound arc covers only part of its circle, so candidate points on the full
                // circle are projected back onto the arc before being added.
                if (arc.IsBound)
                {
                    // Evaluated at normalized parameter 0, the arc's start; BasisX and BasisY of
                    // the returned transform are the first and second derivatives there.
                    Transform trf = arc.ComputeDerivatives(0.0, true);
                    if (trf == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    XYZ maxX = arc.Center + (trf.BasisX * arc.Radius);
                    // Project returns the closest point on the bound arc, so a candidate beyond
                    // its span becomes the nearest arc point; a null result adds nothing.
                    IntersectionResult projMaxX = arc.Project(maxX);
                    if (projMaxX != null)
                    {
                        add(projMaxX.XYZPoint);
                    }
                    XYZ minX = arc.Center - (trf.BasisX * arc.Radius);
                    IntersectionResult projMinX = arc.Project(minX);
                    if (projMinX != null)
                    {
                        add(projMinX.XYZPoint);
                    }
                    XYZ maxY = arc.Center + (trf.BasisY * arc.Radius);
                    IntersectionResult projMaxY = arc.Project(maxY);
                    if (projMaxY != null)
                    {
                        add(projMaxY.XYZPoint);
                    }
                    XYZ minY = arc.Center - (trf.BasisY * arc.Radius);
                    IntersectionResult projMinY = arc.Project(minY);
                    if (projMinY != null)
                    {
                        add(projMinY.XYZPoint);
                    }
                    // Adds the extremes along the world axes, which the local candidates above
                    // need not reach.
                    addArcAxisExtremes(arc);
                }
                else
                {
                    if (arc.XDirection == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    if (arc.YDirection == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    // An unbound arc is a full circle, so these four points lie on it and are
                    // added directly.
                    add(arc.Center + (arc.XDirection * arc.Radius));
                    add(arc.Center - (arc.XDirection * arc.Radius));
                    add(arc.Center + (arc.YDirection * arc.Radius));
                    add(arc.Center - (arc.YDirection * arc.Radius));
                    addArcAxisExtremes(arc);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// For each world axis, the circle's farthest points along it are the center plus or minus
        /// the radius times that axis projected into the plane of XDirection and YDirection.
        /// Example: XDirection (1,0,0), YDirection (0,0.6,0.8), axis Z: dot products 0 and 0.8 give
        /// (0,0.48,0.64), normalized (0,0.6,0.8), so the Z extremes are center.Z ± 0.8 × radius.
        /// </summary>
        private void addArcAxisExtremes(Arc arc)
        {
            XYZ[] axes = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };
            foreach (XYZ axis in axes)
            {
                XYZ dir = (arc.XDirection * arc.XDirection.DotProduct(axis)) + (arc.YDirection * arc.YDirection.DotProduct(axis));
                // An axis perpendicular to the circle's plane projects to zero, since the circle
                // has no spread along it; the Z axis for a circle in the XY plane is one example.
                if (dir.IsZeroLength())
                {
                    continue;
                }
                dir = dir.Normalize();
                foreach (XYZ point in new[] { arc.Center + (dir * arc.Radius), arc.Center - (dir * arc.Radius) })
                {
                    // A full circle contains both extremes; for a bound arc they are projected so
                    // that only points on the arc are added.
                    if (!arc.IsBound)
                    {
                        add(point);
                        continue;
                    }
                    IntersectionResult result = arc.Project(point);
                    if (result != null)
                    {
                        add(result.XYZPoint);
                    }
                }
            }
        }

        // analysis

        public void addX(double x)
        {
            // Single-axis form of add(x, y, z); the other two ranges are untouched.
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

        public void reset()
        {
            // Clears all three ranges and sets the cached corners to the origin until the next Min
            // or Max read.
            mRangeX.reset();
            mRangeY.reset();
            mRangeZ.reset();
            mMin = XYZ.Zero;
            mMax = XYZ.Zero;
        }
        /// <summary>
        /// Median the box
        /// </summary>
        /// <returns> xyz position </returns>
        public XYZ middle()
        {
            // Reading Min and Max refreshes mMin and mMax for the average below. Without these
            // reads it would use corners from an earlier read, or the origin set by reset.
            // Example: X [2,6], Y [0,4], Z [1,3] gives (4,2,2).
            XYZ pXYZ = Min;
            if (pXYZ == null)
            {
                return null;
            }
            pXYZ = Max;
            if (pXYZ == null)
            {
                return null;
            }
            return (mMin + mMax) * 0.5;
        }

        // property

        /// <summary>
        /// Gets and sets the min point.
        /// </summary>
        public XYZ Min
        {
            get
            {
                // Built from each range's minimum on every read and cached in mMin for middle and
                // MinMaxDistance.
                XYZ res = new XYZ(mRangeX.Min, mRangeY.Min, mRangeZ.Min);
                mMin = res;
                return res;
            }
            set
            {
                // Null is ignored. Otherwise each range is flagged with Init before its minimum is
                // written, and mMin stays stale until the next read.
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
        /// Gets and sets the max point.
        /// </summary>
        public XYZ Max
        {
            get
            {
                // Built from each range's maximum on every read and cached in mMax.
                XYZ res = new XYZ(mRangeX.Max, mRangeY.Max, mRangeZ.Max);
                mMax = res;
                return res;
            }
            set
            {
                // Null is ignored. Otherwise each range is flagged with Init before its maximum is
                // written, and mMax stays stale until the next read.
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
        /// Gets the X range.
        /// </summary>
        public DrxRange RangeX
        {
            // Returns the live range, so changes made through it change this box; RangeY and
            // RangeZ behave the same.
            get { return mRangeX; }
        }

        /// <summary>
        /// Gets the Y range
        /// </summary>
        public DrxRange RangeY
        {
            get { return mRangeY; }
        }

        /// <summary>
        /// Gets the Z range
        /// </summary>
        public DrxRange RangeZ
        {
            get { return mRangeZ; }
        }

        /// <summary>
        /// Gets the height difference between minimum and maximum start point
        /// </summary>
        public double Height
        {
            get
            {
                // Height is the extent along Z and Width along X; no property here reports Y.
                return mRangeZ.Distance;
            }
        }

        /// <summary>
        /// Gets the width difference between minimum and maximum start point
        /// </summary>
        public double Width
        {
            get
            {
                return mRangeX.Distance;
            }
        }

        /// <summary>
        /// Gets the max distance difference between minimum and maximum start point
        /// i.e max depth
        /// </summary>
        public double MinMaxDistance
        {
            get
            {
                // Reads Min and Max to refresh the cached corners, then returns the length of the
                // box diagonal. Example: min (0,0,0), max (3,4,0) gives 5.
                XYZ pXYZ = Min;
                if ( pXYZ == null)
                {
                    return 0.0;
                }
                pXYZ = Max;
                if (pXYZ == null)
                {
                    return 0.0;
                }
                return mMax.DistanceTo(mMin);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the BoundingBoxXYZ and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Specify true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal releases anything. The nested finally blocks dispose the Z, Y
            // and X ranges even if destroy or an earlier range's Dispose throws.
            if (disposing)
            {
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

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed after disposing; this class declares no finalizer itself.
            GC.SuppressFinalize(this);
        }
    }
}
