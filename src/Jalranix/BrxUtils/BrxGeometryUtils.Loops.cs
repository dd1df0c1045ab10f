// Members of BrxGeometryUtils for face loops and offset curves.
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
        /// Orients the loops of a face: the curves of each loop run head to tail, and every loop
        /// but the largest (the outer one) turns the other way round than the outer loop.
        /// </summary>
        public static ResultStatus orientCurves(CurveArrArray curves)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;

            List<XYZ> areaVectors = new List<XYZ>();
            int outerIdx = -1;
            double outerArea = 0.0;
            for (int i = 0; i < curves.Size; ++i)
            {
                CurveArray loop = curves.get_Item(i);
                chainCurves(loop);
                XYZ area = getLoopAreaVector(loop);
                areaVectors.Add(area);
                if (area != null && area.GetLength() > outerArea)
                {
                    outerArea = area.GetLength();
                    outerIdx = i;
                }
            }
            if (outerIdx < 0)
                return ResultStatus.kOk;

            for (int i = 0; i < curves.Size; ++i)
            {
                if (i == outerIdx || areaVectors[i] == null)
                    continue;
                if (areaVectors[i].DotProduct(areaVectors[outerIdx]) > 0.0)
                    reverseLoop(curves.get_Item(i));
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Joins the collinear lines of every loop. With bOrderCurves each loop is put back in
        /// head-to-tail order after the join; with bUpdateCurve a curve that was joined into a
        /// longer line is replaced by that line.
        /// </summary>
        public static ResultStatus joinCollinearCurves(CurveArrArray curves, bool bOrderCurves, bool bUpdateCurve, ref Curve curve)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;

            ResultStatus result = ResultStatus.kOk;
            for (int i = 0; i < curves.Size; ++i)
            {
                CurveArray loop = curves.get_Item(i);
                if (loop == null || loop.Size == 0)
                    continue;
                result = joinCollinearCurves(loop);
                if (bOrderCurves)
                    orderCurves(loop);
                if (bUpdateCurve && curve != null)
                {
                    foreach (Curve joined in loop)
                    {
                        if (joined is Line && joined != curve &&
                            BrxUtilDb.isEqual(joined.Distance(curve.GetEndPoint(0)), 0.0) &&
                            BrxUtilDb.isEqual(joined.Distance(curve.GetEndPoint(1)), 0.0) &&
                            joined.Length > curve.Length)
                        {
                            curve = joined;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The curve moved by offset: a line is translated; an arc keeps its centre and gets the
        /// radius of point + offset. The result goes to offsetCurve.
        /// </summary>
        public static ResultStatus getCurveOffset(Curve curve, XYZ offset, XYZ point, ref Curve offsetCurve)
        {
            if (curve == null || offset == null)
                return ResultStatus.kInvalidInput;

            Arc arc = curve as Arc;
            if (arc != null && point != null)
            {
                double radius = (point + offset - arc.Center).GetLength();
                if (BrxUtilDb.isEqual(radius, 0.0))
                    return ResultStatus.kInvalidData;
                XYZ start = arc.Center + (arc.GetEndPoint(0) - arc.Center).Normalize() * radius;
                XYZ end = arc.Center + (arc.GetEndPoint(1) - arc.Center).Normalize() * radius;
                XYZ mid = arc.Center + (arc.Evaluate(0.5, true) - arc.Center).Normalize() * radius;
                offsetCurve = Arc.Create(start, end, mid);
                return ResultStatus.kOk;
            }

            offsetCurve = curve.CreateTransformed(Transform.CreateTranslation(offset));
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The location curve moved in plan onto the side of the solid given by location: kLeft
        /// (or kRight) takes the solid's farthest point to the left (right) of the curve's
        /// direction, kOnAxis and kMiddle the middle between both sides. dTolerance moves the
        /// result back towards the curve (bInside) or away from it.
        /// </summary>
        public static ResultStatus getLocationCurveOffset(Curve locationCurve, BrxSolid solid, Jalranix.BrxEnums.Location location, double dTolerance, bool bInside, ref Curve offsetCurve)
        {
            offsetCurve = null;
            if (locationCurve == null || !BrxSolid.isValid(solid))
                return ResultStatus.kInvalidInput;

            XYZ midPoint = locationCurve.Evaluate(0.5, true);
            XYZ tangent = locationCurve.ComputeDerivatives(0.5, true).BasisX;
            XYZ side = new XYZ(-tangent.Y, tangent.X, 0.0);
            if (side.IsZeroLength())
                return ResultStatus.kInvalidData;
            side = side.Normalize();

            double maxLeft = double.MinValue;
            double maxRight = double.MinValue;
            foreach (CurveArrArray faceCurves in solid.getSolidCurves())
            {
                foreach (CurveArray loop in faceCurves)
                {
                    foreach (Curve c in loop)
                    {
                        foreach (XYZ p in c.Tessellate())
                        {
                            IntersectionResult projection = locationCurve.Project(p);
                            XYZ foot = projection != null ? projection.XYZPoint : midPoint;
                            XYZ footTangent = projection != null ? locationCurve.ComputeDerivatives(projection.Parameter, false).BasisX : tangent;
                            XYZ footSide = new XYZ(-footTangent.Y, footTangent.X, 0.0);
                            footSide = footSide.IsZeroLength() ? side : footSide.Normalize();
                            double d = (p - foot).DotProduct(footSide);
                            maxLeft = Math.Max(maxLeft, d);
                            maxRight = Math.Max(maxRight, -d);
                        }
                    }
                }
            }
            if (maxLeft == double.MinValue)
                return ResultStatus.kNotFound;

            double distance;
            if (location == Jalranix.BrxEnums.Location.kLeft)
                distance = maxLeft - (bInside ? dTolerance : -dTolerance);
            else if (location == Jalranix.BrxEnums.Location.kRight)
                distance = -(maxRight - (bInside ? dTolerance : -dTolerance));
            else
                distance = (maxLeft - maxRight) * 0.5;

            return getCurveOffset(locationCurve, side * distance, midPoint, ref offsetCurve);
        }

        // The curves of a loop made head to tail: a curve whose end (not start) meets the end of
        // the curve before it is reversed.
        private static void chainCurves(CurveArray loop)
        {
            if (loop == null || loop.Size < 2)
                return;
            Curve first = loop.get_Item(0);
            Curve second = loop.get_Item(1);
            if (first != null && second != null &&
                !touches(first.GetEndPoint(1), second) && touches(first.GetEndPoint(0), second))
            {
                loop.set_Item(0, first.CreateReversed());
            }
            for (int i = 1; i < loop.Size; ++i)
            {
                Curve previous = loop.get_Item(i - 1);
                Curve current = loop.get_Item(i);
                if (previous == null || current == null)
                    continue;
                XYZ end = previous.GetEndPoint(1);
                if (BrxUtil.compare(end, current.GetEndPoint(0)) != CompareStatus.kEquals &&
                    BrxUtil.compare(end, current.GetEndPoint(1)) == CompareStatus.kEquals)
                {
                    loop.set_Item(i, current.CreateReversed());
                }
            }
        }

        private static bool touches(XYZ point, Curve curve)
        {
            return BrxUtil.compare(point, curve.GetEndPoint(0)) == CompareStatus.kEquals ||
                   BrxUtil.compare(point, curve.GetEndPoint(1)) == CompareStatus.kEquals;
        }

        // Twice the signed area of the loop as a vector (Newell), from its tessellated points.
        private static XYZ getLoopAreaVector(CurveArray loop)
        {
            if (loop == null || loop.Size == 0)
                return null;
            List<XYZ> points = new List<XYZ>();
            foreach (Curve c in loop)
            {
                if (c == null)
                    continue;
                IList<XYZ> tess = c.Tessellate();
                for (int i = 0; i + 1 < tess.Count; ++i)
                    points.Add(tess[i]);
            }
            XYZ area = XYZ.Zero;
            for (int i = 0; i < points.Count; ++i)
                area = area + points[i].CrossProduct(points[(i + 1) % points.Count]);
            return area;
        }

        private static void reverseLoop(CurveArray loop)
        {
            List<Curve> reversed = new List<Curve>();
            foreach (Curve c in loop)
                reversed.Insert(0, c != null ? c.CreateReversed() : null);
            loop.Clear();
            foreach (Curve c in reversed)
                loop.Append(c);
        }
    }
}
