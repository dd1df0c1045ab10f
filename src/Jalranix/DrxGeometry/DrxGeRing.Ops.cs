/*
 * Keeps a ring as a native contour of plan segments, each read back as an array of start X, start
 * Y, end X, end Y and, for an arc, a bulge, and turns it to and from Revit curves. Curves come in
 * through addSegmentAt: a line becomes one segment and any other curve becomes the chords of its
 * tessellation, while arcs are recorded in mArcs so untessellate can later fold runs of chords
 * back into bulged arc segments. Most operations read the corners with getPoints, work on a list
 * of UV points and write the result back with setPoints, which rebuilds a closed contour of
 * straight segments and keeps the void flag. Area counts bulges, but Centroid, the containment
 * tests, offset, split and loop extraction treat every segment as its chord. Output goes to the
 * current context's document as detail or model lines.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.PrilavelGeometry;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// The ring's segment building and plain 2D operations. Segments are straight: a curved
    /// segment is added as its tessellation, and an arc is put back by untessellate.
    /// </summary>
    public unsafe partial class DrxGeRing
    {
        /// <summary>
        /// Shared tolerance in model units for snapping corners, for collinearity and overlap, for
        /// picking a ring's extreme corners and for the circle test.
        /// </summary>
        const double kAlignTol = 0.001;

        /// <summary>The arcs added as their tessellation, for untessellate to put back.</summary>
        List<Arc> mArcs = new List<Arc>();

        /// <summary>
        /// Creates the contour on first use, so the add methods work on a ring that has none yet;
        /// the read methods use mSegments directly instead.
        /// </summary>
        contour2d* contour()
        {
            if (mSegments == null)
                mSegments = NativeGeometry.newContour();
            return mSegments;
        }

        void releaseSegments()
        {
            // Frees both the working contour and the kept untessellated one; nulling the fields
            // lets contour() start a fresh contour and keeps the old pointers from being passed on
            // again.
            NativeGeometry.deleteContour(mSegments);
            mSegments = null;
            NativeGeometry.deleteContour(mSegmentsUntessellated);
            mSegmentsUntessellated = null;
        }

        /// <summary>The start point of each segment, in order.</summary>
        internal List<UV> getPoints()
        {
            // Only segment starts are read, so end points and bulges are not in the list; for a
            // contour built by setPoints these starts are exactly the corners.
            List<UV> points = new List<UV>();
            for (int i = 0; i < SegmentCount; i++)
            {
                double[] s = NativeGeometry.getSegment(mSegments, i);
                points.Add(new UV(s[0], s[1]));
            }
            return points;
        }

        /// <summary>Replaces the segments by the closed polygon through the given points.</summary>
        internal void setPoints(IList<UV> points)
        {
            // The void flag is read before the old contour is deleted and is set on the new one,
            // so rebuilding keeps it.
            bool bVoid = IsVoid;
            NativeGeometry.deleteContour(mSegments);
            mSegments = NativeGeometry.newContour();
            // Point i gives the segment to point i+1 and the last wraps to the first, so n points
            // make n straight segments and any bulge of the old contour is lost; three points give
            // 0→1, 1→2, 2→0.
            for (int i = 0; i < points.Count; i++)
            {
                UV a = points[i], b = points[(i + 1) % points.Count];
                NativeGeometry.addSegment(mSegments, -1, a.U, a.V, b.U, b.V);
            }
            // An empty list leaves an empty contour that is not marked closed.
            if (points.Count > 0)
                NativeGeometry.setContourClosed(mSegments);
            NativeGeometry.setContourVoid(mSegments, bVoid ? 1 : 0);
        }

        internal static DrxGeRing fromPoints(IList<UV> points, bool bVoid)
        {
            DrxGeRing ring = new DrxGeRing();
            ring.setPoints(points);
            // setPoints copied the new ring's own flag, so the requested flag must be set after
            // the points.
            ring.IsVoid = bVoid;
            return ring;
        }

        public Curve get_Segment(int index)
        {
            // A null array gives a null curve, which getCurves and modelCurves skip; segments lie
            // at Z 0.
            double[] s = NativeGeometry.getSegment(mSegments, index);
            if (s == null)
                return null;
            XYZ a = new XYZ(s[0], s[1], 0.0), b = new XYZ(s[2], s[3], 0.0);
            // No bulge entry or a zero bulge gives a line. Example: from (0,0) to (2,0) with bulge
            // 1, the third point is (1,0) + (0,-2)*0.5 = (1,-1), a half circle of radius 1.
            if (s.Length < 5 || s[4] == 0)
                return Line.CreateBound(a, b);
            // The arc's middle lies the sagitta (bulge times half the chord) right of the chord.
            return Arc.Create(a, b, (a + b) / 2 + new XYZ(s[3] - s[1], s[0] - s[2], 0) * (s[4] / 2));
        }

        /// <summary>
        /// Index -2 (or any negative index) appends. A curve that is not a line is added as the
        /// chords of its tessellation. The element ids are not kept by this ring.
        /// </summary>
        public ResultStatus addSegmentAt(int index, Curve segment, List<int> elementIds)
        {
            if (segment == null)
                return ResultStatus.kInvalidInput;
            // Arcs are recorded so untessellate can recognise their chords later.
            if (segment is Arc)
                mArcs.Add((Arc)segment);
            // Only X and Y of these points are stored; Z is dropped.
            IList<XYZ> pts = segment is Line
                ? new List<XYZ> { segment.GetEndPoint(0), segment.GetEndPoint(1) }
                : segment.Tessellate();
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                // Chords no longer than dRevitCurvesTol are skipped, so a tiny tessellation step
                // adds no segment.
                if (pts[i].DistanceTo(pts[i + 1]) <= dRevitCurvesTol)
                    continue;
                // A non-negative index is increased after each chord so the chords of one curve
                // land in order at consecutive positions; a negative index appends.
                NativeGeometry.addSegment(contour(), index < 0 ? -1 : index++,
                    pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus addSegmentAt(int index, List<XYZ> segment)
        {
            // Only the first two points are used, as one straight segment in plan.
            if (segment == null || segment.Count < 2)
                return ResultStatus.kInvalidInput;
            NativeGeometry.addSegment(contour(), index < 0 ? -1 : index,
                segment[0].X, segment[0].Y, segment[1].X, segment[1].Y);
            return ResultStatus.kOk;
        }

        public static DrxGeRing createFromCurves(CurveArray curves, List<int> elementIds)
        {
            if (curves == null)
                return null;
            DrxGeRing ring = new DrxGeRing();
            // Curves are appended in the array's order, with no reordering or reversal, and the
            // contour is then closed.
            ring.addSegmentsFrom(curves, elementIds);
            ring.closeRing();
            return ring;
        }

        public ResultStatus addSegmentsFrom(CurveArray curves, List<int> elementIds)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            foreach (Curve curve in curves)
            {
                // -2 appends; the first failing curve stops the loop, and segments already added
                // stay in the ring.
                ResultStatus rs = addSegmentAt(-2, curve, elementIds);
                if (rs != ResultStatus.kOk)
                    return rs;
            }
            return ResultStatus.kOk;
        }

        /// <summary>Copies the segments of the given ring after this ring's own.</summary>
        public ResultStatus addSegmentsFrom(ref DrxGeRing ring)
        {
            if (ring == null)
                return ResultStatus.kInvalidInput;
            for (int i = 0; i < ring.SegmentCount; i++)
            {
                // Only start and end are copied, so a bulged segment of the source arrives as its
                // chord.
                double[] s = NativeGeometry.getSegment(ring.mSegments, i);
                NativeGeometry.addSegment(contour(), -1, s[0], s[1], s[2], s[3]);
            }
            return ResultStatus.kOk;
        }

        public void closeRing()
        {
            // The public name for setClosed.
            setClosed();
        }

        public ResultStatus getCurves(CurveArray curves)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            // Curves are appended to the given array, which is not cleared first.
            for (int i = 0; i < SegmentCount; i++)
            {
                Curve c = get_Segment(i);
                if (c != null)
                    curves.Append(c);
            }
            return ResultStatus.kOk;
        }

        static double signedArea(IList<UV> p)
        {
            // Shoelace sum: the unit square counterclockwise (0,0),(1,0),(1,1),(0,1) gives terms
            // 0, 1, 1, 0, so 2 * 0.5 = 1; clockwise order gives -1 and an empty list 0.
            double a = 0.0;
            for (int i = 0; i < p.Count; i++)
            {
                UV q = p[i], r = p[(i + 1) % p.Count];
                a += q.U * r.V - r.U * q.V;
            }
            return a * 0.5;
        }

        /// <summary>Area by the shoelace formula; a void ring (by default one running clockwise) counts negative.</summary>
        public double Area
        {
            get
            {
                // The corner polygon comes first; each bulged segment then adds or removes the
                // area between its chord and arc, and plain segments add nothing more.
                double a = signedArea(getPoints());
                for (int i = 0; i < SegmentCount; i++)
                {
                    // An arc segment adds the circular segment between its chord and arc.
                    double[] s = NativeGeometry.getSegment(mSegments, i);
                    if (s.Length < 5 || s[4] == 0)
                        continue;
                    // Example: bulge 1 gives sweep 4·atan(1) = π, a half circle; with chord 2, r =
                    // 2/(2·sin(π/2)) = 1 and the term is π/2. A positive bulge puts the arc right
                    // of the chord, outside a counterclockwise ring, so it adds.
                    double sweep = 4 * Math.Atan(Math.Abs(s[4])), chord = Math.Sqrt((s[2] - s[0]) * (s[2] - s[0]) + (s[3] - s[1]) * (s[3] - s[1]));
                    double r = chord / (2 * Math.Sin(sweep / 2));
                    a += Math.Sign(s[4]) * r * r * (sweep - Math.Sin(sweep)) / 2;
                }
                // Taking the magnitude first means the winding never sets the sign; only IsVoid
                // does.
                a = Math.Abs(a);
                return IsVoid ? -a : a;
            }
        }

        public UV Centroid
        {
            get
            {
                List<UV> p = getPoints();
                double a = signedArea(p);
                // An empty ring gives UV.Zero.
                if (p.Count == 0)
                    return UV.Zero;
                // A ring with no area, such as collinear corners, falls back to the average of its
                // corners, so the division below never uses a near-zero area.
                if (Math.Abs(a) < 1e-12)
                {
                    double su = 0, sv = 0;
                    foreach (UV q in p) { su += q.U; sv += q.V; }
                    return new UV(su / p.Count, sv / p.Count);
                }
                // Polygon centroid over the corners, bulges ignored; f and a share their sign, so
                // both windings give the same point, e.g. (0.5, 0.5) for the unit square.
                double cu = 0, cv = 0;
                for (int i = 0; i < p.Count; i++)
                {
                    UV q = p[i], r = p[(i + 1) % p.Count];
                    double f = q.U * r.V - r.U * q.V;
                    cu += (q.U + r.U) * f;
                    cv += (q.V + r.V) * f;
                }
                return new UV(cu / (6.0 * a), cv / (6.0 * a));
            }
        }

        /// <summary>Even-odd test; a point on the boundary counts as inside.</summary>
        public bool isPointInsideRing(UV pnt)
        {
            if (pnt == null || SegmentCount == 0)
                return false;
            // Within 1e-6 of any segment counts as inside before the parity test runs.
            if (distanceFromPointToRing(pnt) <= 1e-6)
                return true;
            bool inside = false;
            for (int i = 0; i < SegmentCount; i++)
            {
                double[] s = NativeGeometry.getSegment(mSegments, i);
                // Counts edges crossed by a ray from the point towards +U, each crossing flipping
                // the result; the first check makes the edge straddle the point's V, which also
                // keeps s[3] − s[1] nonzero in the division. Segments are taken as chords.
                if ((s[1] > pnt.V) != (s[3] > pnt.V) &&
                    pnt.U < (s[2] - s[0]) * (pnt.V - s[1]) / (s[3] - s[1]) + s[0])
                    inside = !inside;
            }
            return inside;
        }

        static double distanceToSegment(UV p, double[] s)
        {
            // Projects p onto the segment (start X, start Y, end X, end Y), clamping to [0, 1] so
            // the nearest point stays on it; a zero-length segment measures to its start. Example:
            // p (2,1), segment (0,0)-(1,0): t = 2 clamps to 1, distance √2.
            double dx = s[2] - s[0], dy = s[3] - s[1];
            double len2 = dx * dx + dy * dy;
            double t = len2 <= 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, ((p.U - s[0]) * dx + (p.V - s[1]) * dy) / len2));
            double ex = s[0] + t * dx - p.U, ey = s[1] + t * dy - p.V;
            return Math.Sqrt(ex * ex + ey * ey);
        }

        public double distanceFromPointToRing(UV point)
        {
            // A null point or a ring without segments leaves Double.MaxValue.
            double d = Double.MaxValue;
            if (point == null)
                return d;
            for (int i = 0; i < SegmentCount; i++)
                d = Math.Min(d, distanceToSegment(point, NativeGeometry.getSegment(mSegments, i)));
            return d;
        }

        public ResultStatus getBox(PrilavelBoundingBoxUV box)
        {
            if (box == null)
                return ResultStatus.kInvalidInput;
            if (SegmentCount == 0)
                return ResultStatus.kInvalidData;
            // Only corners are added, so a bulge does not widen the box, and the box keeps what it
            // already held.
            foreach (UV p in getPoints())
                box.add(p);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A ring of at least eight segments whose corners all lie at one distance from its
        /// centroid is a (tessellated) circle; radius receives that distance.
        /// </summary>
        public bool isCircle(ref double radius)
        {
            List<UV> p = getPoints();
            if (p.Count < 8)
                return false;
            UV c = Centroid;
            // The first corner sets the radius; every corner must match it within the larger of
            // kAlignTol and 0.1% of it, e.g. 0.01 for radius 10. radius is untouched when the
            // result is false.
            double r = c.DistanceTo(p[0]);
            foreach (UV q in p)
                if (Math.Abs(c.DistanceTo(q) - r) > Math.Max(kAlignTol, r * 0.001))
                    return false;
            radius = r;
            return true;
        }

        /// <summary>The longest segment.</summary>
        public Curve getMiddleCurve()
        {
            // Lengths are chord lengths; on ties the first wins because only a longer segment
            // replaces it, and a ring with no segment longer than zero gives null.
            int best = -1;
            double len = 0.0;
            for (int i = 0; i < SegmentCount; i++)
            {
                double[] s = NativeGeometry.getSegment(mSegments, i);
                double l = Math.Sqrt((s[2] - s[0]) * (s[2] - s[0]) + (s[3] - s[1]) * (s[3] - s[1]));
                if (l > len) { len = l; best = i; }
            }
            return best < 0 ? null : get_Segment(best);
        }

        public XYZ getOrientation()
        {
            // Without segments the orientation is +Y; otherwise the unit direction of the longest
            // segment from start to end.
            Curve c = getMiddleCurve();
            if (c == null)
                return XYZ.BasisY;
            return (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
        }

        /// <summary>
        /// Projects each corner onto the plan unit vector dir from start; corners within kAlignTol
        /// of the smallest projection move along dir to newMin, those at the largest to newMax, the
        /// rest stay. A corner near both, in a ring thinner than kAlignTol along dir, goes to
        /// newMin.
        /// </summary>
        void moveExtremes(XYZ start, XYZ dir, double newMin, double newMax)
        {
            List<UV> p = getPoints();
            if (p.Count == 0)
                return;
            double tMin = Double.MaxValue, tMax = Double.MinValue;
            foreach (UV q in p)
            {
                double t = (q.U - start.X) * dir.X + (q.V - start.Y) * dir.Y;
                tMin = Math.Min(tMin, t); tMax = Math.Max(tMax, t);
            }
            for (int i = 0; i < p.Count; i++)
            {
                double t = (p[i].U - start.X) * dir.X + (p[i].V - start.Y) * dir.Y;
                double shift = Math.Abs(t - tMin) <= kAlignTol ? newMin - tMin
                             : Math.Abs(t - tMax) <= kAlignTol ? newMax - tMax : 0.0;
                p[i] = new UV(p[i].U + dir.X * shift, p[i].V + dir.Y * shift);
            }
            setPoints(p);
        }

        static XYZ planDirection(Curve curve)
        {
            // Z is dropped before normalizing so projections measure plan distance.
            XYZ d = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            return new XYZ(d.X, d.Y, 0.0).Normalize();
        }

        /// <summary>Moves the corners at the ring's ends along the curve onto the curve's end points.</summary>
        public void stretchToCurve(Curve curve)
        {
            if (curve == null)
                return;
            XYZ start = curve.GetEndPoint(0), dir = planDirection(curve);
            XYZ end = curve.GetEndPoint(1);
            // Example: curve (0,0)→(10,0) and a rectangle spanning x 2 to 7 give tMin 2 and tMax
            // 7; its corners at x 2 move to 0 and those at 7 to 10.
            double len = (end.X - start.X) * dir.X + (end.Y - start.Y) * dir.Y;
            moveExtremes(start, dir, 0.0, len);
        }

        /// <summary>Moves the corners at the far end of the ring along the curve's direction by dist.</summary>
        public void stretchAlongCurve(Curve curve, double dist)
        {
            if (curve == null)
                return;
            XYZ start = curve.GetEndPoint(0), dir = planDirection(curve);
            double tMin = Double.MaxValue, tMax = Double.MinValue;
            foreach (UV q in getPoints())
            {
                double t = (q.U - start.X) * dir.X + (q.V - start.Y) * dir.Y;
                tMin = Math.Min(tMin, t); tMax = Math.Max(tMax, t);
            }
            // False only for a ring without corners. The near end stays at tMin and the far end
            // moves by dist, so corners spanning 2 to 7 with dist 3 end at 2 and 10; a negative
            // dist shortens.
            if (tMin <= tMax)
                moveExtremes(start, dir, tMin, tMax + dist);
        }

        public void translateBy(UV vector)
        {
            if (vector == null)
                return;
            List<UV> p = getPoints();
            for (int i = 0; i < p.Count; i++)
                p[i] = new UV(p[i].U + vector.U, p[i].V + vector.V);
            // Rebuilding through setPoints keeps the void flag but turns any bulged segment into
            // its chord; rotateBy, transformBy, moveExtremes and alignTo do the same.
            setPoints(p);
        }

        public void rotateBy(UV center, double angle)
        {
            if (center == null)
                return;
            // Angle in radians, positive counterclockwise about center: (1,0) about the origin by
            // π/2 goes to (0,1).
            double c = Math.Cos(angle), s = Math.Sin(angle);
            List<UV> p = getPoints();
            for (int i = 0; i < p.Count; i++)
            {
                double u = p[i].U - center.U, v = p[i].V - center.V;
                p[i] = new UV(center.U + u * c - v * s, center.V + u * s + v * c);
            }
            setPoints(p);
        }

        public void transformBy(Transform transf)
        {
            if (transf == null)
                return;
            List<UV> p = getPoints();
            for (int i = 0; i < p.Count; i++)
            {
                // Corners are transformed at Z 0 and the resulting Z is dropped, so the ring stays
                // a plan shape.
                XYZ q = transf.OfPoint(new XYZ(p[i].U, p[i].V, 0.0));
                p[i] = new UV(q.X, q.Y);
            }
            setPoints(p);
        }

        /// <summary>
        /// Cuts the ring by the line's infinite extension; the part to the left of the line's
        /// direction goes to rings_left, the rest to rings_right (each at most one ring).
        /// </summary>
        public void split(Line line, ref List<DrxGeRing> rings_left, ref List<DrxGeRing> rings_right)
        {
            rings_left = new List<DrxGeRing>();
            rings_right = new List<DrxGeRing>();
            if (line == null)
                return;
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            List<UV> p = getPoints();
            // Clips against one half-plane per pass: side 1 keeps points with a non-negative cross
            // product, left of the line's direction, and side -1 flips the sign to keep the right.
            for (int side = 1; side >= -1; side -= 2)
            {
                List<UV> clipped = new List<UV>();
                for (int i = 0; i < p.Count; i++)
                {
                    UV q = p[i], r = p[(i + 1) % p.Count];
                    // Example: line (1,0)→(1,1) and corner (0,0) give 0·0 − 1·(0 − 1) = 1, so the
                    // corner is on the left.
                    double dq = side * ((b.X - a.X) * (q.V - a.Y) - (b.Y - a.Y) * (q.U - a.X));
                    double dr = side * ((b.X - a.X) * (r.V - a.Y) - (b.Y - a.Y) * (r.U - a.X));
                    // A corner on the line (0) is kept by both sides; a crossing point is inserted
                    // only where an edge's ends are strictly on opposite sides, at t = dq/(dq −
                    // dr).
                    if (dq >= 0)
                        clipped.Add(q);
                    if ((dq > 0 && dr < 0) || (dq < 0 && dr > 0))
                    {
                        double t = dq / (dq - dr);
                        clipped.Add(new UV(q.U + t * (r.U - q.U), q.V + t * (r.V - q.V)));
                    }
                }
                // Pieces with under three points or area up to 1e-9 are dropped; where a
                // non-convex ring falls into several pieces on one side, they come back as one
                // ring joined along the line.
                if (clipped.Count >= 3 && Math.Abs(signedArea(clipped)) > 1e-9)
                    (side > 0 ? rings_left : rings_right).Add(fromPoints(clipped, IsVoid));
            }
        }

        /// <summary>True when every corner of this ring lies inside (or on) the given ring.</summary>
        public bool isInsideOf(DrxGeRing ring)
        {
            if (ring == null || SegmentCount == 0)
                return false;
            // Only corners are tested, so a ring whose corners all lie inside a non-convex ring
            // may still have edges outside it.
            foreach (UV q in getPoints())
                if (!ring.isPointInsideRing(q))
                    return false;
            return true;
        }

        public bool isContainedIn(DrxGeRing ring)
        {
            // The same test as isInsideOf.
            return isInsideOf(ring);
        }

        /// <summary>True when segment segmentIndex of the given ring lies on a line of this ring and overlaps it.</summary>
        public bool isCurveCollinearAndOverlapping(DrxGeRing ring, int segmentIndex)
        {
            double[] s = ring == null ? null : NativeGeometry.getSegment(ring.mSegments, segmentIndex);
            if (s == null)
                return false;
            for (int i = 0; i < SegmentCount; i++)
            {
                double[] t = NativeGeometry.getSegment(mSegments, i);
                double dx = t[2] - t[0], dy = t[3] - t[1];
                double len = Math.Sqrt(dx * dx + dy * dy);
                if (len <= 0.0)
                    continue;
                // c0 and c1 are the signed distances of the given segment's ends from the line
                // through edge i; both must be within kAlignTol.
                double c0 = ((s[0] - t[0]) * dy - (s[1] - t[1]) * dx) / len;
                double c1 = ((s[2] - t[0]) * dy - (s[3] - t[1]) * dx) / len;
                if (Math.Abs(c0) > kAlignTol || Math.Abs(c1) > kAlignTol)
                    continue;
                // p0 and p1 place those ends along edge i; the overlap of [min, max] with [0, len]
                // must exceed kAlignTol. Edge (0,0)-(10,0) and segment (8,0)-(15,0) overlap by
                // min(15,10) − max(8,0) = 2, so true; touching at an end overlaps by 0.
                double p0 = ((s[0] - t[0]) * dx + (s[1] - t[1]) * dy) / len;
                double p1 = ((s[2] - t[0]) * dx + (s[3] - t[1]) * dy) / len;
                if (Math.Min(Math.Max(p0, p1), len) - Math.Max(Math.Min(p0, p1), 0.0) > kAlignTol)
                    return true;
            }
            return false;
        }

        /// <summary>Snaps this ring's corners that lie near a corner of the given ring onto it.</summary>
        public void alignTo(DrxGeRing ring)
        {
            if (ring == null)
                return;
            List<UV> p = getPoints();
            List<UV> other = ring.getPoints();
            bool changed = false;
            for (int i = 0; i < p.Count; i++)
                foreach (UV q in other)
                    if (p[i].DistanceTo(q) <= kAlignTol && p[i].DistanceTo(q) > 0.0)
                    {
                        p[i] = q;
                        changed = true;
                        break;
                    }
            if (changed)
                setPoints(p);
        }

        /// <summary>
        /// A new ring whose edges lie dOffset outside this ring's (inside for a negative
        /// offset); each corner is where the moved edges meet.
        /// </summary>
        public ResultStatus offset(double dOffset, ref DrxGeRing ring)
        {
            List<UV> p = getPoints();
            int n = p.Count;
            if (n < 3)
                return ResultStatus.kInvalidData;
            // Inside is to the left of a counterclockwise ring, so a positive offset moves the
            // edges to their right.
            double sign = signedArea(p) > 0 ? -1.0 : 1.0;
            List<UV> result = new List<UV>();
            for (int i = 0; i < n; i++)
            {
                // Each new corner is where edges i−1 and i meet after both have moved; pa and pb
                // are the old corner moved along each edge's normal.
                UV a0 = p[(i + n - 1) % n], a1 = p[i], b1 = p[(i + 1) % n];
                UV da = (a1 - a0).Normalize(), db = (b1 - a1).Normalize();
                UV na = new UV(-da.V, da.U) * (sign * dOffset), nb = new UV(-db.V, db.U) * (sign * dOffset);
                UV pa = a1 + na, pb = a1 + nb;
                // cross is the sine of the turn between the edges; near zero (edges in line) the
                // moved corner pa is taken as it is.
                double cross = da.U * db.V - da.V * db.U;
                if (Math.Abs(cross) < 1e-9)
                {
                    result.Add(pa);
                    continue;
                }
                // t solves pa + da·t on the line through pb along db. Unit square
                // counterclockwise, offset 1, corner (0,0): da (0,−1), db (1,0), pa (−1,0), pb
                // (0,−1), cross 1, t 1, new corner (−1,−1).
                double t = ((pb.U - pa.U) * db.V - (pb.V - pa.V) * db.U) / cross;
                result.Add(pa + da * t);
            }
            ring = fromPoints(result, IsVoid);
            // ring is set even on kFail; an area under 0.0001 counts as a collapsed offset.
            if (Math.Abs(ring.Area) < 0.0001)
                return ResultStatus.kFail;
            return ResultStatus.kOk;
        }

        static bool segmentsCross(UV a, UV b, UV c, UV d, out UV x)
        {
            x = null;
            // den is the cross product of the two directions; near zero, parallel or collinear
            // segments count as not crossing.
            double den = (b.U - a.U) * (d.V - c.V) - (b.V - a.V) * (d.U - c.U);
            if (Math.Abs(den) < 1e-12)
                return false;
            double t = ((c.U - a.U) * (d.V - c.V) - (c.V - a.V) * (d.U - c.U)) / den;
            double u = ((c.U - a.U) * (b.V - a.V) - (c.V - a.V) * (b.U - a.U)) / den;
            // t and u are positions along each segment and both must lie strictly inside, so
            // touching at an end or a shared corner is not a crossing; x receives the crossing
            // point.
            if (t <= 1e-9 || t >= 1 - 1e-9 || u <= 1e-9 || u >= 1 - 1e-9)
                return false;
            x = new UV(a.U + t * (b.U - a.U), a.V + t * (b.V - a.V));
            return true;
        }

        static void extractLoops(List<UV> p, List<List<UV>> loops, int depth)
        {
            int n = p.Count;
            // Beyond depth 64 a polygon is kept as it is without further splitting.
            if (depth < 64)
                for (int i = 0; i < n; i++)
                    for (int j = i + 2; j < n; j++)
                    {
                        // Starting j at i+2 skips neighbouring edges; edge 0 and edge n−1 share a
                        // corner too.
                        if (i == 0 && j == n - 1)
                            continue;
                        UV x;
                        if (!segmentsCross(p[i], p[(i + 1) % n], p[j], p[(j + 1) % n], out x))
                            continue;
                        // Bow-tie example: corners (0,0),(2,2),(2,0),(0,2) cross on edges 0 and 2
                        // at (1,1), giving (1,1),(2,2),(2,0) and (0,0),(1,1),(0,2), each of area
                        // 1.
                        List<UV> first = new List<UV> { x };
                        for (int k = i + 1; k <= j; k++) first.Add(p[k]);
                        List<UV> second = new List<UV>();
                        for (int k = 0; k <= i; k++) second.Add(p[k]);
                        second.Add(x);
                        for (int k = j + 1; k < n; k++) second.Add(p[k]);
                        extractLoops(first, loops, depth + 1);
                        extractLoops(second, loops, depth + 1);
                        // Only the first crossing is split here; the recursion splits the rest.
                        return;
                    }
            // Loops with under three corners or area up to 0.0001 are dropped.
            if (n >= 3 && Math.Abs(signedArea(p)) > 0.0001)
                loops.Add(p);
        }

        /// <summary>Splits a self-intersecting ring at its crossings into simple rings.</summary>
        public void extractValidRingsFromSelfIntersecting(ref List<DrxGeRing> rings)
        {
            // Appends to the given list, creating it when null; every loop keeps this ring's void
            // flag.
            if (rings == null)
                rings = new List<DrxGeRing>();
            List<List<UV>> loops = new List<List<UV>>();
            extractLoops(getPoints(), loops, 0);
            foreach (List<UV> loop in loops)
                rings.Add(fromPoints(loop, IsVoid));
        }

        /// <summary>
        /// Puts back the original (untessellated) segments where the ring keeps them, else the arcs
        /// added as their tessellation: each run of segments along one of them becomes one arc
        /// segment (its bulge, the tangent of a quarter of its sweep, kept in the contour).
        /// </summary>
        public void untessellate()
        {
            // A kept untessellated contour replaces the working one wholesale and is then no
            // longer kept.
            if (mSegmentsUntessellated != null)
            {
                NativeGeometry.deleteContour(mSegments);
                mSegments = mSegmentsUntessellated;
                mSegmentsUntessellated = null;
                return;
            }
            if (mArcs.Count == 0)
                return;
            List<double[]> segs = new List<double[]>(), result = new List<double[]>();
            for (int i = 0; i < SegmentCount; i++)
                segs.Add(NativeGeometry.getSegment(mSegments, i));
            for (int i = 0; i < segs.Count; i++)
            {
                double[] s = segs[i];
                // Segments that already carry a bulge are left alone; others are matched to the
                // first recorded arc they lie on.
                Arc arc = s.Length > 4 ? null : mArcs.Find(a => onArc(a, s));
                if (arc == null)
                {
                    result.Add(s);
                    continue;
                }
                double sweep = sweepOf(arc, s);
                // Following chords on the same arc join the run and their sweeps add up; a run
                // never wraps from the last segment to the first.
                while (i + 1 < segs.Count && segs[i + 1].Length == 4 && onArc(arc, segs[i + 1]))
                    sweep += sweepOf(arc, segs[++i]);
                // Example: three chords of π/6 make a sweep of π/2 and a bulge tan(π/8) ≈ 0.414.
                result.Add(new double[] { s[0], s[1], segs[i][2], segs[i][3], Math.Tan(sweep / 4) });
            }
            // An unchanged count means no run of two or more chords was found; then nothing is
            // rewritten, not even a single chord matched to an arc.
            if (result.Count == segs.Count)
                return;
            bool bVoid = IsVoid;
            NativeGeometry.deleteContour(mSegments);
            mSegments = NativeGeometry.newContour();
            for (int i = 0; i < result.Count; i++)
            {
                NativeGeometry.addSegment(mSegments, -1, result[i][0], result[i][1], result[i][2], result[i][3]);
                // Segments are appended in order, so index i is the one just added and gets its
                // bulge.
                if (result[i].Length > 4)
                    NativeGeometry.setSegmentBulge(mSegments, i, result[i][4]);
            }
            NativeGeometry.setContourClosed(mSegments);
            IsVoid = bVoid;
        }

        /// <summary>A chord of the arc's tessellation: its ends and the point of the circle between them on the arc, a short sweep.</summary>
        static bool onArc(Arc arc, double[] s)
        {
            XYZ c = arc.Center, a = new XYZ(s[0], s[1], c.Z), b = new XYZ(s[2], s[3], c.Z);
            double sweep = sweepOf(arc, s);
            // Chords turning more than π/4, or with an end over 1e-6 off the arc, are rejected.
            if (Math.Abs(sweep) > Math.PI / 4 || arc.Distance(a) > 1e-6 || arc.Distance(b) > 1e-6)
                return false;
            // Turning u towards v by half the sweep gives the circle point between the chord's
            // ends; requiring it on the arc rejects chords on the part of the circle outside the
            // arc's span.
            XYZ u = (a - c).Normalize(), v = XYZ.BasisZ.CrossProduct(u);
            return arc.Distance(c + (u * Math.Cos(sweep / 2) + v * Math.Sin(sweep / 2)) * arc.Radius) < 1e-6;
        }

        /// <summary>The angle the segment turns through about the arc's centre, counter-clockwise positive.</summary>
        static double sweepOf(Arc arc, double[] s)
        {
            double ax = s[0] - arc.Center.X, ay = s[1] - arc.Center.Y, bx = s[2] - arc.Center.X, by = s[3] - arc.Center.Y;
            // Atan2 of the cross and dot of the two radius vectors gives the signed angle in (−π,
            // π]; ends (1,0) and (0,1) about the origin give π/2.
            return Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
        }

        /// <summary>Drops segments shorter than dTol; the neighbours are joined at the dropped segment's start.</summary>
        public void removeSegmentsBelowTol(double dTol)
        {
            List<UV> p = getPoints();
            List<UV> kept = new List<UV>();
            for (int i = 0; i < p.Count; i++)
            {
                UV next = p[(i + 1) % p.Count];
                // i − kept.Count is how many were dropped so far; a corner is kept when its
                // outgoing segment is at least dTol, or once only three corners would remain.
                // Dropping corner i joins the previous segment to p[i+1]. Example:
                // (0,0),(10,0),(10,10),(0,10),(0,0.0005) with dTol 0.001 drops the last corner,
                // leaving the square.
                if (p[i].DistanceTo(next) >= dTol || p.Count - (i - kept.Count) <= 3)
                    kept.Add(p[i]);
            }
            // Rebuilt only when a corner was dropped.
            if (kept.Count != p.Count)
                setPoints(kept);
        }

        /// <summary>The union of the two rings as rings (one when they overlap, both when apart).</summary>
        public List<DrxGeRing> unionWith(DrxGeRing ring)
        {
            List<DrxGeRing> result = new List<DrxGeRing>();
            if (ring == null)
                return result;
            // The union is computed by DrxGeProfile.booleanOperation in unite mode, and every ring
            // of the returned profile goes into the result.
            DrxGeProfile united = DrxGeProfile.booleanOperation(
                new List<DrxGeRing> { this }, new List<DrxGeRing> { ring }, DrxBoolOperType.kBoolOperUnite);
            for (int i = 0; i < united.RingCount; i++)
                result.Add(united[i]);
            return result;
        }

        /// <summary>
        /// A null matTrans leaves the segments as they are.
        /// </summary>
        List<Curve> modelCurves(Transform matTrans)
        {
            List<Curve> list = new List<Curve>();
            for (int i = 0; i < SegmentCount; i++)
            {
                Curve c = get_Segment(i);
                if (c != null)
                    list.Add(matTrans == null ? c : c.CreateTransformed(matTrans));
            }
            return list;
        }

        /// <summary>The ring's outline as detail lines in the view, raised by height.</summary>
        public void displayRing(Colors ringColor, Colors voidColor, double height, View view, List<ElementId> elemIdList)
        {
            // Creating elements needs an open transaction on the document; curves are raised by
            // height on Z, and each new id is appended to elemIdList when it is given.
            Document doc = DrxContext.currentContext().document();
            foreach (Curve c in modelCurves(Transform.CreateTranslation(new XYZ(0, 0, height))))
            {
                DetailCurve dc = doc.Create.NewDetailCurve(view, c);
                if (dc != null && elemIdList != null)
                    elemIdList.Add(dc.Id);
            }
        }

        /// <summary>
        /// The ring's outline as model lines in the plane through insertPoint with normal; matTrans
        /// takes the ring's frame into the model. The hatch at the density these callers use is the
        /// outline itself, so drawHatch and profile add nothing.
        /// </summary>
        public void createModelCurves(XYZ insertPoint, XYZ normal, Transform matTrans, bool drawHatch, DrxGeProfile profile, List<ElementId> elemIdList)
        {
            Document doc = DrxContext.currentContext().document();
            // A new sketch plane is created on each call; NewModelCurve needs every curve in that
            // plane, so matTrans must bring the ring into the plane through insertPoint with
            // normal.
            SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, insertPoint));
            foreach (Curve c in modelCurves(matTrans))
            {
                ModelCurve mc = doc.Create.NewModelCurve(c, plane);
                if (mc != null && elemIdList != null)
                    elemIdList.Add(mc.Id);
            }
        }
    }
}
