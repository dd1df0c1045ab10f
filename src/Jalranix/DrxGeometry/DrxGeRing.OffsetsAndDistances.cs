using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// The ring operations the area calculation calls: offsets of the subareas, a point inside,
    /// the contour detection's distance and overlap tests.
    /// </summary>
    public unsafe partial class DrxGeRing
    {
        /// <summary>
        /// The ring offset by the same distance on every edge (out of the ring for a positive
        /// distance), as a list of one ring.
        /// </summary>
        public ResultStatus offset_Uniform(double dOffset, ref List<DrxGeRing> rings)
        {
            DrxGeRing ring = null;
            ResultStatus status = offset(dOffset, ref ring);
            rings = new List<DrxGeRing>();
            if (ring != null)
                rings.Add(ring);
            return status;
        }

        /// <summary>
        /// The ring with each edge offset by its own distance (edge i by offsets[i], out of the ring
        /// for a positive one, none where the list ends), as a list of one ring; corners are where
        /// the offset edges meet.
        /// </summary>
        public ResultStatus offset_NonUniform(List<double> offsets, ref List<DrxGeRing> rings)
        {
            rings = new List<DrxGeRing>();
            List<UV> p = getPoints();
            int n = p.Count;
            if (n < 3 || offsets == null)
                return ResultStatus.kInvalidData;
            double sign = signedArea(p) > 0 ? -1.0 : 1.0;
            List<UV> result = new List<UV>();
            for (int i = 0; i < n; i++)
            {
                int prev = (i + n - 1) % n;
                double dPrev = prev < offsets.Count ? offsets[prev] : 0.0;
                double dNext = i < offsets.Count ? offsets[i] : 0.0;
                UV a0 = p[prev], a1 = p[i], b1 = p[(i + 1) % n];
                UV da = (a1 - a0).Normalize(), db = (b1 - a1).Normalize();
                UV pa = a1 + new UV(-da.V, da.U) * (sign * dPrev), pb = a1 + new UV(-db.V, db.U) * (sign * dNext);
                double cross = da.U * db.V - da.V * db.U;
                if (Math.Abs(cross) < 1e-9)
                {
                    result.Add(pb);
                    continue;
                }
                double t = ((pb.U - pa.U) * db.V - (pb.V - pa.V) * db.U) / cross;
                result.Add(pa + da * t);
            }
            DrxGeRing ring = fromPoints(result, IsVoid);
            rings.Add(ring);
            return Math.Abs(ring.Area) < 0.0001 ? ResultStatus.kFail : ResultStatus.kOk;
        }

        /// <summary>
        /// A point inside the ring: its corners' centre when that lies inside, else the middle of
        /// the first edge moved a little into the ring.
        /// </summary>
        public UV pointInsideRing()
        {
            List<UV> p = getPoints();
            if (p.Count == 0)
                return null;
            double u = 0.0, v = 0.0;
            foreach (UV point in p)
            {
                u += point.U;
                v += point.V;
            }
            UV centre = new UV(u / p.Count, v / p.Count);
            if (isPointInsideRing(centre) && distanceFromPointToRing(centre) > 1e-6)
                return centre;
            double sign = signedArea(p) > 0 ? 1.0 : -1.0;
            for (int i = 0; i < p.Count; i++)
            {
                UV a = p[i], b = p[(i + 1) % p.Count];
                UV d = b - a;
                if (d.GetLength() <= 1e-9)
                    continue;
                UV inside = (a + b) * 0.5 + new UV(-d.V, d.U).Normalize() * (sign * Math.Min(1e-3, d.GetLength() * 0.01));
                if (isPointInsideRing(inside))
                    return inside;
            }
            return centre;
        }

        /// <summary>The smallest distance between the two rings' outlines (0 where they cross).</summary>
        public double distanceTo(DrxGeRing ring)
        {
            if (ring == null)
                return double.MaxValue;
            double d = double.MaxValue;
            List<UV> p = getPoints(), q = ring.getPoints();
            for (int i = 0; i < p.Count; i++)
            {
                UV a = p[i], b = p[(i + 1) % p.Count];
                for (int j = 0; j < q.Count; j++)
                {
                    UV c = q[j], e = q[(j + 1) % q.Count];
                    UV x;
                    if (segmentsCross(a, b, c, e, out x))
                        return 0.0;
                    d = Math.Min(d, Math.Min(
                        Math.Min(distanceToSegment(a, new double[] { c.U, c.V, e.U, e.V }), distanceToSegment(b, new double[] { c.U, c.V, e.U, e.V })),
                        Math.Min(distanceToSegment(c, new double[] { a.U, a.V, b.U, b.V }), distanceToSegment(e, new double[] { a.U, a.V, b.U, b.V }))));
                }
            }
            return d;
        }

        /// <summary>True when the curve (in plan) runs along one of this ring's edges and shares a stretch with it.</summary>
        public bool isCurveCollinearAndOverlapping(Curve curve)
        {
            if (curve == null)
                return false;
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            using (DrxGeRing ring = fromPoints(new List<UV> { new UV(a.X, a.Y), new UV(b.X, b.Y) }, false))
            {
                return isCurveCollinearAndOverlapping(ring, 0);
            }
        }

        /// <summary>
        /// Adds to indices the segments of offsetRing that lie parallel to segment index of ring,
        /// at the distance |distance| from it (on either side) and beside it.
        /// </summary>
        public static void getIndexOfCorrespondingOffsetCurveFrom(long index, DrxGeRing ring, DrxGeRing offsetRing, List<long> indices, double distance)
        {
            if (ring == null || offsetRing == null || indices == null)
                return;
            Curve segment = ring.get_Segment((int)index);
            for (int j = 0; j < offsetRing.SegmentCount; j++)
            {
                if (isOffsetSegment(segment, offsetRing.get_Segment(j), distance))
                    indices.Add(j);
            }
        }

        /// <summary>
        /// The first segment of toRing that segment index of fromRing lies parallel to, at the
        /// distance |distance| and beside it; -1 where there is none.
        /// </summary>
        public static long getIndexOfCorrespondingOffsetCurve(int index, DrxGeRing fromRing, DrxGeRing toRing, double distance)
        {
            if (fromRing == null || toRing == null)
                return -1;
            Curve segment = fromRing.get_Segment(index);
            for (int j = 0; j < toRing.SegmentCount; j++)
            {
                if (isOffsetSegment(toRing.get_Segment(j), segment, distance))
                    return j;
            }
            return -1;
        }

        private static bool isOffsetSegment(Curve source, Curve offset, double distance)
        {
            const double tol = 1e-5;
            if (source == null || offset == null)
                return false;
            XYZ a = source.GetEndPoint(0), b = source.GetEndPoint(1);
            XYZ c = offset.GetEndPoint(0), d = offset.GetEndPoint(1);
            double dx = b.X - a.X, dy = b.Y - a.Y, len = Math.Sqrt(dx * dx + dy * dy);
            if (len < tol)
                return false;
            dx /= len;
            dy /= len;
            // parallel: the offset segment has no extent across the source's direction
            if (Math.Abs(dx * (d.Y - c.Y) - dy * (d.X - c.X)) > tol)
                return false;
            double mx = (c.X + d.X) / 2.0 - a.X, my = (c.Y + d.Y) / 2.0 - a.Y;
            if (Math.Abs(Math.Abs(dx * my - dy * mx) - Math.Abs(distance)) > tol)
                return false;
            // beside it: the corners of an offset move along the edge by at most the distance
            double along = dx * mx + dy * my, reach = Math.Abs(distance) + tol;
            return along >= -reach && along <= len + reach;
        }
    }
}
