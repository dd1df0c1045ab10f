// Members of BrxGeometryUtils that part 008 calls and the first commit does not hold, written from
// the callers.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxUtils
{
    public partial class BrxGeometryUtils
    {
        /// <summary>
        /// Orients connected loops in the plane of the largest one: that loop runs counterclockwise
        /// about the plane normal, every other loop clockwise.
        /// </summary>
        public static ResultStatus orientCurves(CurveArrArray loops)
        {
            if (loops == null)
                return ResultStatus.kInvalidInput;
            if (loops.Size == 0)
                return ResultStatus.kEmptyArray;
            Plane plane = null;
            int outer = -1;
            double maxArea = 0.0;
            for (int i = 0; i < loops.Size; i++)
            {
                Plane loopPlane = null;
                getPlaneFromCurves(loops[i], ref loopPlane);
                if (loopPlane == null)
                    continue;
                double area = Math.Abs(signedArea(loops[i], loopPlane));
                if (outer < 0 || area > maxArea)
                {
                    outer = i;
                    maxArea = area;
                    plane = loopPlane;
                }
            }
            if (plane == null)
                return ResultStatus.kNotFound;
            for (int i = 0; i < loops.Size; i++)
            {
                bool bCounterClockwise = signedArea(loops[i], plane) > 0.0;
                if (bCounterClockwise != (i == outer))
                    reverseLoop(loops[i]);
            }
            return ResultStatus.kOk;
        }

        /// <summary>The loop's area in the plane's X/Y frame, positive when it runs counterclockwise.</summary>
        private static double signedArea(CurveArray loop, Plane plane)
        {
            double area = 0.0;
            foreach (Curve curve in loop)
            {
                if (curve == null)
                    continue;
                IList<XYZ> points = curve.Tessellate();
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    XYZ a = points[i] - plane.Origin, b = points[i + 1] - plane.Origin;
                    area += a.DotProduct(plane.XVec) * b.DotProduct(plane.YVec) - b.DotProduct(plane.XVec) * a.DotProduct(plane.YVec);
                }
            }
            return area * 0.5;
        }

        private static void reverseLoop(CurveArray loop)
        {
            List<Curve> reversed = new List<Curve>();
            for (int i = loop.Size - 1; i >= 0; i--)
            {
                if (loop[i] != null)
                    reversed.Add(loop[i].CreateReversed());
            }
            loop.Clear();
            foreach (Curve curve in reversed)
                loop.Append(curve);
        }

        /// <summary>
        /// Joins the collinear lines of every loop (bJoinLines). With bUpdateCurve, a given curve
        /// that a joined line now covers is replaced by that line.
        /// </summary>
        public static ResultStatus joinCollinearCurves(CurveArrArray loops, bool bJoinLines, bool bUpdateCurve, ref Curve curve)
        {
            if (loops == null)
                return ResultStatus.kInvalidInput;
            if (bJoinLines)
            {
                foreach (CurveArray loop in loops)
                {
                    if (loop != null && loop.Size > 0)
                        joinCollinearCurves(loop);
                }
            }
            Line line = curve as Line;
            if (!bUpdateCurve || line == null)
                return ResultStatus.kOk;
            foreach (CurveArray loop in loops)
            {
                foreach (Curve c in loop)
                {
                    Line candidate = c as Line;
                    if (candidate == null)
                        continue;
                    if (BrxUtilDb.isEqual(candidate.Distance(line.GetEndPoint(0)), 0.0) && BrxUtilDb.isEqual(candidate.Distance(line.GetEndPoint(1)), 0.0))
                    {
                        curve = candidate;
                        return ResultStatus.kOk;
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The curve moved by offset; an arc is moved across its radius by the part of offset that
        /// lies along the radius at point, so it stays concentric.
        /// </summary>
        public static ResultStatus getCurveOffset(Curve curve, XYZ offset, XYZ point, ref Curve offsetCurve)
        {
            offsetCurve = null;
            if (curve == null || offset == null)
                return ResultStatus.kInvalidInput;
            Arc arc = curve as Arc;
            if (arc == null || point == null)
            {
                offsetCurve = curve.CreateTransformed(Transform.CreateTranslation(offset));
                return ResultStatus.kOk;
            }
            XYZ radial = (point - arc.Center).Normalize();
            double radius = arc.Radius + offset.DotProduct(radial);
            if (!BrxUtilDb.isBigger(radius, 0.0))
                return ResultStatus.kInvalidInput;
            offsetCurve = Arc.Create(arc.GetEndPoint(0) + (arc.GetEndPoint(0) - arc.Center).Normalize() * (radius - arc.Radius),
                arc.GetEndPoint(1) + (arc.GetEndPoint(1) - arc.Center).Normalize() * (radius - arc.Radius),
                arc.Evaluate(0.5, true) + (arc.Evaluate(0.5, true) - arc.Center).Normalize() * (radius - arc.Radius));
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The location curve moved across to a side of the solid: kLeft to its side left of the
        /// curve direction, kRight to the right side, kOnAxis stays on the curve, any other
        /// location to the middle of the solid. dTolerance moves it that much further in
        /// (bTolInside) or out.
        /// </summary>
        public static ResultStatus getLocationCurveOffset(Curve locationCurve, BrxSolid solid, Jalranix.BrxEnums.Location location, double dTolerance, bool bTolInside, ref Curve offsetCurve)
        {
            offsetCurve = null;
            if (locationCurve == null || solid == null || solid.getSolid() == null)
                return ResultStatus.kInvalidInput;
            XYZ mid = locationCurve.Evaluate(0.5, true);
            Transform derivatives = locationCurve.ComputeDerivatives(0.5, true);
            XYZ direction = derivatives.BasisX.Normalize();
            XYZ left = XYZ.BasisZ.CrossProduct(direction);
            if (left.IsZeroLength())
                return ResultStatus.kInvalidInput;
            left = left.Normalize();
            double dMin = double.MaxValue, dMax = double.MinValue;
            foreach (Edge edge in solid.getSolid().Edges)
            {
                foreach (XYZ p in edge.Tessellate())
                {
                    double d = (p - mid).DotProduct(left);
                    dMin = Math.Min(dMin, d);
                    dMax = Math.Max(dMax, d);
                }
            }
            if (dMin > dMax)
                return ResultStatus.kEmptyArray;
            double dOffset;
            double dInward;
            if (location == Jalranix.BrxEnums.Location.kLeft) { dOffset = dMax; dInward = -1.0; }
            else if (location == Jalranix.BrxEnums.Location.kRight) { dOffset = dMin; dInward = 1.0; }
            else if (location == Jalranix.BrxEnums.Location.kOnAxis) { dOffset = 0.0; dInward = 0.0; }
            else { dOffset = (dMin + dMax) * 0.5; dInward = 0.0; }
            dOffset += dInward * (bTolInside ? dTolerance : -dTolerance);
            return getCurveOffset(locationCurve, left * dOffset, mid, ref offsetCurve);
        }
    }
}
