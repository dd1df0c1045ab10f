//============================================================================//
// The contour operations of BrxGeRing, over the ring's native contour (straight 2D segments in
// the ring's plane frame).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public unsafe partial class BrxGeRing
    {
        /// <summary>The element id each segment comes from (-1 when none), kept beside the segments.</summary>
        List<int> mSegmentIds = new List<int>();

        /// <summary>The arcs added as their tessellation, for untessellate to put back.</summary>
        List<Arc> mArcs = new List<Arc>();

        #region segments

        /// <summary>The element id of the segment at index.</summary>
        public int this[int index]
        {
            // Any index outside the id list, negative or too large, yields -1, the same value
            // stored for segments that have no element, so callers cannot tell the two cases
            // apart.
            get { return (index >= 0 && index < mSegmentIds.Count) ? mSegmentIds[index] : -1; }
        }

        /// <summary>
        /// Reads the native contour back into managed arrays, one per segment, laid out as x0, y0,
        /// x1, y1 and, when the segment is bulged, a fifth entry holding the bulge. Almost every
        /// measure and transform below starts from this list, so it reflects the contour at the
        /// moment of the call.
        /// </summary>
        List<double[]> segments()
        {
            List<double[]> list = new List<double[]>();
            int n = NativeGeometry.getCurveCountOfContour(mSegments);
            for (int i = 0; i < n; i++)
                list.Add(NativeGeometry.getSegment(mSegments, i));
            return list;
        }

        /// <summary>
        /// Only each segment's start point is taken; the closing edge is implied, because
        /// setVertices wraps the last vertex back to the first.
        /// </summary>
        List<UV> vertices()
        {
            List<UV> list = new List<UV>();
            foreach (double[] s in segments())
                list.Add(new UV(s[0], s[1]));
            return list;
        }

        /// <summary>
        /// Rebuilds the native contour from scratch; ids are matched by index, and any missing
        /// entry becomes -1.
        /// </summary>
        void setSegments(List<double[]> segs, List<int> ids)
        {
            // The void flag is read before releaseSegments and put back on the new contour, so a
            // rebuild keeps a void ring void.
            bool bVoid = mSegments != null && IsVoid;
            releaseSegments();
            mSegments = NativeGeometry.newContour();
            for (int i = 0; i < segs.Count; i++)
            {
                NativeGeometry.addSegment(mSegments, -1, segs[i][0], segs[i][1], segs[i][2], segs[i][3]);
                // Only arrays with a fifth entry carry a bulge, so four-entry arrays from
                // setVertices always come back as straight segments.
                if (segs[i].Length > 4)
                    NativeGeometry.setSegmentBulge(mSegments, i, segs[i][4]);
                mSegmentIds.Add(ids != null && i < ids.Count ? ids[i] : -1);
            }
            if (bVoid)
                IsVoid = true;
        }

        /// <summary>
        /// Vertices (v0, v1, ..., vn-1) become the closed chain v0-v1, ..., vn-1-v0. Any bulges are
        /// dropped, so every transform that goes through here leaves only straight segments.
        /// </summary>
        void setVertices(List<UV> pts)
        {
            List<double[]> segs = new List<double[]>();
            for (int i = 0; i < pts.Count; i++)
            {
                UV a = pts[i], b = pts[(i + 1) % pts.Count];
                segs.Add(new double[] { a.U, a.V, b.U, b.V });
            }
            // The ids are copied first, because setSegments calls releaseSegments, which clears
            // mSegmentIds; passing the live list would hand over an emptied list.
            setSegments(segs, new List<int>(mSegmentIds));
        }

        /// <summary>
        /// n points give n-1 segments. Z is ignored, so 3D points are flattened into the ring's
        /// plane frame.
        /// </summary>
        void addPoints(int index, IList<XYZ> pts, int elementId)
        {
            if (mSegments == null)
                mSegments = NativeGeometry.newContour();
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                // With a non-negative index, the segments go in at index, index+1, ..., keeping
                // the point order; a negative index appends each one.
                int at = index < 0 ? -1 : index + i;
                NativeGeometry.addSegment(mSegments, at, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y);
                // The id list is kept parallel to the segments: an insert inside the list shifts
                // the later ids, and an index past the end appends.
                if (at < 0 || at > mSegmentIds.Count) mSegmentIds.Add(elementId);
                else mSegmentIds.Insert(at, elementId);
            }
        }

        /// <summary>
        /// Adds a curve at index (negative: at the end); curves other than lines go in as their
        /// tessellation. elementId is the id of the element the segment comes from, or null.
        /// </summary>
        public ResultStatus addSegmentAt(int index, Curve segment, object elementId)
        {
            // A failed input leaves the ring unchanged.
            if (segment == null)
                return ResultStatus.kInvalidInput;
            // The arc itself is remembered so that untessellate can later merge its chords back
            // into one bulged segment.
            if (segment is Arc)
                mArcs.Add((Arc)segment);
            // A line contributes its two end points, giving one segment. Any other curve
            // contributes its tessellation points, giving one chord per pair of neighbouring
            // points.
            IList<XYZ> pts = (segment is Line) ? new List<XYZ> { segment.GetEndPoint(0), segment.GetEndPoint(1) } : segment.Tessellate();
            addPoints(index, pts, elementId == null ? -1 : Convert.ToInt32(elementId));
            return ResultStatus.kOk;
        }

        public ResultStatus addSegmentAt(int index, List<XYZ> segment)
        {
            // Two points at least are needed to make one segment.
            if (segment == null || segment.Count < 2)
                return ResultStatus.kInvalidInput;
            addPoints(index, segment, -1);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A null array gives an empty ring that is not closed. Otherwise curve i is tagged with
        /// elementIds[i] where that entry exists.
        /// </summary>
        public static BrxGeRing createFromCurves(CurveArray curves, List<int> elementIds)
        {
            BrxGeRing ring = new BrxGeRing();
            if (curves == null)
                return ring;
            int i = 0;
            foreach (Curve curve in curves)
            {
                // -2 is simply a negative index, so each curve is appended in the array's order.
                ring.addSegmentAt(-2, curve, (elementIds != null && i < elementIds.Count) ? elementIds[i] : null);
                i++;
            }
            // Closing runs after all curves are added, so that any segments the native call adds
            // are tagged last.
            ring.closeRing();
            return ring;
        }

        /// <summary>Appends the segments of ring to this ring; ring keeps its own.</summary>
        public ResultStatus addSegmentsFrom(ref BrxGeRing ring)
        {
            // The source ring is only read, so its contour and ids are unchanged.
            if (ring == null)
                return ResultStatus.kInvalidInput;
            if (mSegments == null)
                mSegments = NativeGeometry.newContour();
            List<double[]> segs = ring.segments();
            for (int i = 0; i < segs.Count; i++)
            {
                // Only the four coordinates are passed, so a bulged segment in ring arrives here
                // as its straight chord, while its id is carried over through the indexer.
                NativeGeometry.addSegment(mSegments, -1, segs[i][0], segs[i][1], segs[i][2], segs[i][3]);
                mSegmentIds.Add(ring[i]);
            }
            return ResultStatus.kOk;
        }

        /// <summary>Appends the curves; entry n of elementIds is the element of curve n.</summary>
        public ResultStatus addSegmentsFrom(IList<Curve> curves, List<int> elementIds)
        {
            // Curves are added in order, and the first failure is returned at once; curves added
            // before it stay in the ring.
            if (curves == null)
                return ResultStatus.kInvalidInput;
            for (int i = 0; i < curves.Count; i++)
            {
                ResultStatus rs = addSegmentAt(-2, curves[i], (elementIds != null && i < elementIds.Count) ? elementIds[i] : null);
                if (rs != ResultStatus.kOk)
                    return rs;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Copies the array into a list so that both overloads share one loop and one id mapping.
        /// </summary>
        public ResultStatus addSegmentsFrom(CurveArray curves, List<int> elementIds)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            List<Curve> list = new List<Curve>();
            foreach (Curve c in curves)
                list.Add(c);
            return addSegmentsFrom(list, elementIds);
        }

        public void closeRing()
        {
            // The count is taken before closing, so the loop below pads an id of -1 for each
            // segment the close adds, keeping one id per segment.
            int n = NativeGeometry.getCurveCountOfContour(mSegments);
            NativeGeometry.setContourClosed(mSegments);
            for (int i = n; i < NativeGeometry.getCurveCountOfContour(mSegments); i++)
                mSegmentIds.Add(-1);
        }

        /// <summary>
        /// Both the tessellated and the untessellated native contours are freed and nulled. mArcs
        /// is left as it is.
        /// </summary>
        public void releaseSegments()
        {
            NativeGeometry.deleteContour(mSegments);
            NativeGeometry.deleteContour(mSegmentsUntessellated);
            mSegments = null;
            mSegmentsUntessellated = null;
            mSegmentIds.Clear();
        }

        /// <summary>
        /// Returns null for an index the native side rejects and for a segment shorter than 1e-9,
        /// so callers must allow for gaps.
        /// </summary>
        public Curve get_Segment(int index)
        {
            double[] s = NativeGeometry.getSegment(mSegments, index);
            if (s == null)
                return null;
            XYZ a = new XYZ(s[0], s[1], 0), b = new XYZ(s[2], s[3], 0);
            if (a.IsAlmostEqualTo(b, 1e-9))
                return null;
            if (s.Length < 5 || s[4] == 0)
                return Line.CreateBound(a, b);
            // The arc's middle lies the sagitta (bulge times half the chord) right of the chord.
            XYZ right = new XYZ(s[3] - s[1], s[0] - s[2], 0) * (s[4] / 2);
            return Arc.Create(a, b, (a + b) / 2 + right);
        }

        /// <summary>
        /// Null segments are skipped, so the array may hold fewer curves than SegmentCount. kOk is
        /// still returned when nothing is appended.
        /// </summary>
        public ResultStatus getCurves(CurveArray curves)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            for (int i = 0; i < SegmentCount; i++)
            {
                Curve c = get_Segment(i);
                if (c != null)
                    curves.Append(c);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same walk as the CurveArray overload, appending to a managed list.
        /// </summary>
        public ResultStatus getCurves(List<Curve> curves)
        {
            if (curves == null)
                return ResultStatus.kInvalidInput;
            for (int i = 0; i < SegmentCount; i++)
            {
                Curve c = get_Segment(i);
                if (c != null)
                    curves.Add(c);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Puts back the arcs added as their tessellation: each run of segments along one of them
        /// becomes one arc segment (its bulge, the tangent of a quarter of its sweep, kept in the
        /// contour).
        /// </summary>
        public void untessellate()
        {
            // Without remembered arcs there is nothing to merge back, so the contour is left
            // untouched.
            if (mArcs.Count == 0)
                return;
            List<double[]> segs = segments(), result = new List<double[]>();
            List<int> ids = new List<int>();
            for (int i = 0; i < segs.Count; i++)
            {
                double[] s = segs[i];
                // Segments that already carry a bulge are never merged. Each straight segment is
                // tested against the remembered arcs in the order they were added.
                Arc arc = s.Length > 4 ? null : mArcs.Find(a => onArc(a, s));
                // The id is taken before the loop below advances i, so a merged run keeps the id
                // of its first chord.
                ids.Add(this[i]);
                if (arc == null)
                {
                    result.Add(s);
                    continue;
                }
                double sweep = sweepOf(arc, s);
                // Following straight chords on the same arc are absorbed while each one continues
                // it, and their signed sweeps add up.
                while (i + 1 < segs.Count && segs[i + 1].Length == 4 && onArc(arc, segs[i + 1]))
                    sweep += sweepOf(arc, segs[++i]);
                // Example: a quarter arc tessellated into four chords of π/8 each gives a sweep of
                // π/2, so the single segment gets bulge tan(π/8) ≈ 0.414 and runs from the first
                // chord's start to the last chord's end.
                result.Add(new double[] { s[0], s[1], segs[i][2], segs[i][3], Math.Tan(sweep / 4) });
            }
            // The contour is rebuilt only when at least one run was merged, which is exactly when
            // the result is shorter.
            if (result.Count < segs.Count)
                setSegments(result, ids);
        }

        /// <summary>A chord of the arc's tessellation: its ends and the point of the circle between them on the arc, a short sweep.</summary>
        static bool onArc(Arc arc, double[] s)
        {
            // The chord's ends are lifted to the arc's centre height, so the distance checks
            // compare within the arc's plane.
            XYZ c = arc.Center, a = new XYZ(s[0], s[1], c.Z), b = new XYZ(s[2], s[3], c.Z);
            double sweep = sweepOf(arc, s);
            // Chords turning more than π/4, or whose ends are more than 1e-6 off the arc, are
            // rejected before the costlier midpoint test.
            if (Math.Abs(sweep) > Math.PI / 4 || arc.Distance(a) > 1e-6 || arc.Distance(b) > 1e-6)
                return false;
            // u points from the centre to the chord's start, and v is u turned a quarter turn
            // counter-clockwise, so c + (u cos θ + v sin θ) r is the circle point at angle θ from
            // the start.
            XYZ u = (a - c).Normalize(), v = XYZ.BasisZ.CrossProduct(u);
            // The circle point halfway through the sweep must lie on the arc; this rejects chords
            // whose ends are on the circle but which span a gap in the arc.
            return arc.Distance(c + (u * Math.Cos(sweep / 2) + v * Math.Sin(sweep / 2)) * arc.Radius) < 1e-6;
        }

        /// <summary>The angle the segment turns through about the arc's centre, counter-clockwise positive.</summary>
        static double sweepOf(Arc arc, double[] s)
        {
            // The chord's ends are taken relative to the centre. The 2D cross product gives the
            // sine term and the dot product the cosine term.
            double ax = s[0] - arc.Center.X, ay = s[1] - arc.Center.Y, bx = s[2] - arc.Center.X, by = s[3] - arc.Center.Y;
            // atan2 keeps the sign, so the result lies in (-π, π]: positive for a
            // counter-clockwise turn, negative for a clockwise one.
            return Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
        }

        #endregion

        #region measures

        /// <summary>Signed area: positive for a counter-clockwise ring.</summary>
        public double Area
        {
            get
            {
                // The shoelace sum is accumulated doubled, then halved at the end.
                double a = 0;
                foreach (double[] s in segments())
                {
                    a += s[0] * s[3] - s[2] * s[1];
                    if (s.Length > 4 && s[4] != 0)
                    {
                        // An arc segment adds the circular segment between its chord and arc.
                        double sweep = 4 * Math.Atan(Math.Abs(s[4])), chord = Math.Sqrt((s[2] - s[0]) * (s[2] - s[0]) + (s[3] - s[1]) * (s[3] - s[1]));
                        // Radius from chord and sweep: chord = 2 r sin(sweep/2).
                        double r = chord / (2 * Math.Sin(sweep / 2));
                        // The circular segment's area, r²(θ - sin θ)/2, is added doubled to match
                        // the sum and signed by the bulge. Example: bulge 1 on a chord of 2 gives
                        // θ = π and r = 1, adding π, which is π/2 after halving: a half disc.
                        a += Math.Sign(s[4]) * r * r * (sweep - Math.Sin(sweep));
                    }
                }
                return a / 2;
            }
        }

        public UV Centroid
        {
            get
            {
                // Uses the polygon centroid formula over the chords only; bulges do not shift the
                // result.
                double a = 0, cx = 0, cy = 0;
                List<double[]> segs = segments();
                foreach (double[] s in segs)
                {
                    double f = s[0] * s[3] - s[2] * s[1];
                    a += f; cx += (s[0] + s[2]) * f; cy += (s[1] + s[3]) * f;
                }
                // A near-zero area would make the formula divide by almost nothing, so the result
                // falls back to the mean of the segment start points, or to (0,0) when there are
                // no segments.
                if (Math.Abs(a) < 1e-12)
                {
                    if (segs.Count == 0) return new UV(0, 0);
                    foreach (double[] s in segs) { cx += s[0]; cy += s[1]; }
                    return new UV(cx / segs.Count, cy / segs.Count);
                }
                return new UV(cx / (3 * a), cy / (3 * a));
            }
        }

        public ResultStatus getBox(BrxBoundingBoxUV box)
        {
            if (box == null)
                return ResultStatus.kInvalidInput;
            // Points are taken through the inverse of the box's own transform, so the box grows in
            // its own frame.
            Transform t = box.Transform;
            foreach (UV p in vertices())
            {
                XYZ q = new XYZ(p.U, p.V, 0);
                if (t != null) q = t.Inverse.OfPoint(q);
                box.Include(q.X, q.Y);
            }
            // With no segments the box is left unchanged and kInvalidData is returned.
            return SegmentCount > 0 ? ResultStatus.kOk : ResultStatus.kInvalidData;
        }

        /// <summary>True when the ring's vertices (at least 8) all lie on one circle; radius is its radius.</summary>
        public bool isCircle(ref double radius)
        {
            // Fewer than 8 vertices is treated as a polygon, not a circle.
            List<UV> pts = vertices();
            if (pts.Count < 8)
                return false;
            // The centre is the centroid, and the radius is the distance to the first vertex.
            UV c = Centroid;
            double r = c.DistanceTo(pts[0]);
            foreach (UV p in pts)
                if (Math.Abs(c.DistanceTo(p) - r) > Math.Max(dRevitCurvesTol, r * 1e-3))
                    return false;
            // radius is written only when the test passes, so on false the caller's value is
            // unchanged.
            radius = r;
            return true;
        }

        /// <summary>The direction of the ring's longest segment.</summary>
        public XYZ getOrientation()
        {
            // Starting below zero lets the first segment win. Ties keep the earlier segment, and
            // an empty ring gives BasisX.
            double best = -1;
            XYZ dir = XYZ.BasisX;
            foreach (double[] s in segments())
            {
                double dx = s[2] - s[0], dy = s[3] - s[1], l = Math.Sqrt(dx * dx + dy * dy);
                if (l > best) { best = l; dir = new XYZ(dx / l, dy / l, 0); }
            }
            return dir;
        }

        /// <summary>
        /// The line through the middle of an elongated ring along its longest side: from the
        /// ring's first to its last extent along that side, halfway across.
        /// </summary>
        public Curve getMiddleCurve()
        {
            // The orientation comes from the longest segment, and all vertices are projected onto
            // it and onto its normal.
            List<UV> pts = vertices();
            if (pts.Count < 2)
                return null;
            XYZ d = getOrientation();
            UV dir = new UV(d.X, d.Y), nor = new UV(-d.Y, d.X);
            double a0 = double.MaxValue, a1 = double.MinValue, b0 = double.MaxValue, b1 = double.MinValue;
            foreach (UV p in pts)
            {
                double a = p.DotProduct(dir), b = p.DotProduct(nor);
                a0 = Math.Min(a0, a); a1 = Math.Max(a1, a); b0 = Math.Min(b0, b); b1 = Math.Max(b1, b);
            }
            // A ring with no extent along that direction gives no curve.
            if (a1 - a0 < 1e-9)
                return null;
            // Example: the rectangle (0,0)-(10,2) gives dir (1,0), a from 0 to 10 and b from 0 to
            // 2, so the curve runs from (0,1) to (10,1).
            double bm = (b0 + b1) / 2;
            UV s = dir * a0 + nor * bm, e = dir * a1 + nor * bm;
            return Line.CreateBound(new XYZ(s.U, s.V, 0), new XYZ(e.U, e.V, 0));
        }

        /// <summary>
        /// The point is projected onto the segment and clamped to its ends; a segment shorter than
        /// 1e-9 is measured from its start.
        /// </summary>
        static double pointSegDist(UV p, double[] s)
        {
            double dx = s[2] - s[0], dy = s[3] - s[1], l2 = dx * dx + dy * dy;
            double t = l2 < 1e-18 ? 0 : Math.Max(0, Math.Min(1, ((p.U - s[0]) * dx + (p.V - s[1]) * dy) / l2));
            double x = s[0] + t * dx - p.U, y = s[1] + t * dy - p.V;
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// double.MaxValue for a ring without segments. Bulged segments are measured as their
        /// chords.
        /// </summary>
        public double distanceFromPointToRing(UV point)
        {
            double d = double.MaxValue;
            foreach (double[] s in segments())
                d = Math.Min(d, pointSegDist(point, s));
            return d;
        }

        /// <summary>The smallest distance between the two rings' outlines (0 where they cross).</summary>
        public double distanceTo(BrxGeRing ring)
        {
            // A null ring is treated as infinitely far away.
            if (ring == null)
                return double.MaxValue;
            double d = double.MaxValue;
            foreach (double[] s in ring.segments())
                foreach (double[] t in segments())
                    d = Math.Min(d, cross(s, t) ? 0 : Math.Min(Math.Min(pointSegDist(new UV(s[0], s[1]), t), pointSegDist(new UV(s[2], s[3]), t)),
                        Math.Min(pointSegDist(new UV(t[0], t[1]), s), pointSegDist(new UV(t[2], t[3]), s))));
            return d;
        }

        /// <summary>
        /// Only proper crossings count: each segment's ends must lie strictly on opposite sides of
        /// the other. Touching and collinear cases return false.
        /// </summary>
        static bool cross(double[] p, double[] q)
        {
            double d1 = orient(q, p[0], p[1]), d2 = orient(q, p[2], p[3]), d3 = orient(p, q[0], q[1]), d4 = orient(p, q[2], q[3]);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }

        /// <summary>
        /// The 2D cross product of the segment's direction with the vector from its start to (x,y):
        /// positive when the point lies left of the segment, zero when it is on its line.
        /// </summary>
        static double orient(double[] s, double x, double y)
        {
            return (s[2] - s[0]) * (y - s[1]) - (s[3] - s[1]) * (x - s[0]);
        }

        #endregion

        #region containment

        /// <summary>Even-odd test; a point on the outline counts as inside.</summary>
        public bool isPointInsideRing(UV pnt)
        {
            if (pnt == null)
                return false;
            // Points within tolerance of the outline are accepted before ray casting, where
            // rounding would make them flip either way.
            if (distanceFromPointToRing(pnt) <= dRevitCurvesTol)
                return true;
            bool inside = false;
            foreach (double[] s in segments())
            {
                // The half-open test counts a vertex on the ray's height for only one of its two
                // edges and skips horizontal edges, so the division below never divides by zero.
                if ((s[1] > pnt.V) != (s[3] > pnt.V))
                {
                    double x = s[0] + (pnt.V - s[1]) * (s[2] - s[0]) / (s[3] - s[1]);
                    // Crossings to the right of the point toggle the state; an odd count means
                    // inside.
                    if (pnt.U < x) inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Reports only proper crossings between the two outlines, by pairing every segment of one
        /// with every segment of the other.
        /// </summary>
        bool crosses(BrxGeRing ring)
        {
            foreach (double[] s in ring.segments())
                foreach (double[] t in segments())
                    if (cross(s, t)) return true;
            return false;
        }

        /// <summary>True when every vertex of this ring lies in ring and no outlines cross.</summary>
        public bool isInsideOf(BrxGeRing ring)
        {
            // An empty ring is never inside. Outlines that touch or run along each other do not
            // count as crossing here, so a ring sharing a side still passes this check.
            if (ring == null || SegmentCount == 0 || crosses(ring))
                return false;
            foreach (UV p in vertices())
                if (!ring.isPointInsideRing(p))
                    return false;
            return true;
        }

        /// <summary>
        /// Same test as isInsideOf.
        /// </summary>
        public bool isContainedIn(BrxGeRing ring)
        {
            return isInsideOf(ring);
        }

        /// <summary>True when curve runs along one of this ring's segments and shares a stretch with it.</summary>
        public bool isCurveCollinearAndOverlapping(Curve curve)
        {
            if (curve == null)
                return false;
            // Only the curve's end points are used, so an arc is tested as its chord.
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            return overlaps(new double[] { a.X, a.Y, b.X, b.Y });
        }

        public bool isCurveCollinearAndOverlapping(BrxGeRing ring, int segmentIndex)
        {
            // A null ring or an index the native side rejects gives false.
            double[] s = ring == null ? null : NativeGeometry.getSegment(ring.mSegments, segmentIndex);
            return s != null && overlaps(s);
        }

        bool overlaps(double[] q)
        {
            // The tolerance never drops below 1e-6.
            double tol = Math.Max(dRevitCurvesTol, 1e-6);
            foreach (double[] s in segments())
            {
                double dx = s[2] - s[0], dy = s[3] - s[1], l = Math.Sqrt(dx * dx + dy * dy);
                if (l < 1e-12) continue;
                // Both ends of q must lie within tol of the segment's line, measured as
                // perpendicular distance, since the cross product is divided by the segment's
                // length.
                if (Math.Abs(orient(s, q[0], q[1])) / l > tol || Math.Abs(orient(s, q[2], q[3])) / l > tol) continue;
                // q's ends are projected onto the segment, as lengths from its start.
                double t0 = ((q[0] - s[0]) * dx + (q[1] - s[1]) * dy) / l, t1 = ((q[2] - s[0]) * dx + (q[3] - s[1]) * dy) / l;
                // The overlap of [min t, max t] with [0, l] must be longer than tol. Example: s
                // (0,0)-(10,0) and q (8,0)-(15,0) give min(15,10) - max(8,0) = 2.
                if (Math.Min(Math.Max(t0, t1), l) - Math.Max(Math.Min(t0, t1), 0) > tol) return true;
            }
            return false;
        }

        #endregion

        #region transforms

        public void translateBy(UV vector)
        {
            // Like every transform here, it rebuilds through setVertices, so bulges become chords
            // while ids stay with their indices.
            List<UV> pts = vertices();
            for (int i = 0; i < pts.Count; i++) pts[i] = pts[i] + vector;
            setVertices(pts);
        }

        /// <summary>Turns the ring counter-clockwise by angle about center.</summary>
        public void rotateBy(UV center, double angle)
        {
            // A standard counter-clockwise rotation applied to each vertex's offset from center.
            double c = Math.Cos(angle), s = Math.Sin(angle);
            List<UV> pts = vertices();
            for (int i = 0; i < pts.Count; i++)
            {
                double x = pts[i].U - center.U, y = pts[i].V - center.V;
                pts[i] = new UV(center.U + c * x - s * y, center.V + s * x + c * y);
            }
            setVertices(pts);
        }

        public void transformBy(Transform transf)
        {
            // Each vertex goes through the transform at Z 0, and the resulting Z is dropped, so
            // the ring stays in its plane frame.
            List<UV> pts = vertices();
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ q = transf.OfPoint(new XYZ(pts[i].U, pts[i].V, 0));
                pts[i] = new UV(q.X, q.Y);
            }
            setVertices(pts);
        }

        /// <summary>Moves the vertices at the ring's ends along curve's direction, by dist at each end.</summary>
        public void stretchAlongCurve(Curve curve, double dist)
        {
            if (curve == null)
                return;
            // Only the direction of the curve's chord matters; its Z part is dropped in the next
            // step.
            XYZ d3 = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
            UV d = new UV(d3.X, d3.Y);
            List<UV> pts = vertices();
            if (pts.Count == 0) return;
            // lo and hi are the ring's extent along that direction.
            double lo = double.MaxValue, hi = double.MinValue;
            foreach (UV p in pts) { lo = Math.Min(lo, p.DotProduct(d)); hi = Math.Max(hi, p.DotProduct(d)); }
            double tol = Math.Max(dRevitCurvesTol, 1e-6);
            for (int i = 0; i < pts.Count; i++)
            {
                double a = pts[i].DotProduct(d);
                // Vertices within tol of the low end move back by dist, and those at the high end
                // move forward. Example: a ring spanning 0..10 with dist 1 spans -1..11
                // afterwards.
                if (Math.Abs(a - lo) <= tol) pts[i] = pts[i] - d * dist;
                else if (Math.Abs(a - hi) <= tol) pts[i] = pts[i] + d * dist;
            }
            setVertices(pts);
        }

        /// <summary>Moves the ring's end vertices along its middle curve onto the ends of curve.</summary>
        public void stretchToCurve(Curve curve)
        {
            // The stretch runs along the middle curve's direction, so a ring with no length gives
            // no change.
            Curve middle = getMiddleCurve();
            if (curve == null || middle == null)
                return;
            XYZ d3 = (middle.GetEndPoint(1) - middle.GetEndPoint(0)).Normalize();
            UV d = new UV(d3.X, d3.Y);
            XYZ c0 = curve.GetEndPoint(0), c1 = curve.GetEndPoint(1);
            // The curve's ends are projected onto that direction, giving the target extent t0..t1.
            double t0 = Math.Min(c0.X * d.U + c0.Y * d.V, c1.X * d.U + c1.Y * d.V);
            double t1 = Math.Max(c0.X * d.U + c0.Y * d.V, c1.X * d.U + c1.Y * d.V);
            List<UV> pts = vertices();
            double lo = double.MaxValue, hi = double.MinValue;
            foreach (UV p in pts) { lo = Math.Min(lo, p.DotProduct(d)); hi = Math.Max(hi, p.DotProduct(d)); }
            double tol = Math.Max(dRevitCurvesTol, 1e-6);
            for (int i = 0; i < pts.Count; i++)
            {
                double a = pts[i].DotProduct(d);
                // End vertices are shifted so that the ring's extent becomes t0..t1. Example: a
                // ring at 0..10 and a curve at 2..14 move the low vertices by +2 and the high
                // vertices by +4.
                if (Math.Abs(a - lo) <= tol) pts[i] = pts[i] + d * (t0 - lo);
                else if (Math.Abs(a - hi) <= tol) pts[i] = pts[i] + d * (t1 - hi);
            }
            setVertices(pts);
        }

        /// <summary>Gives this ring the orientation (sense of turn) of ring.</summary>
        public void alignTo(BrxGeRing ring)
        {
            // A zero area counts as clockwise, and nothing changes when both senses already agree.
            if (ring == null || (Area > 0) == (ring.Area > 0))
                return;
            List<UV> pts = vertices();
            // Reversing the vertex order flips the sign of the area. The ids keep their indices,
            // so they no longer follow their sides.
            pts.Reverse();
            setVertices(pts);
        }

        /// <summary>
        /// A copy moved outwards by dOffset (inwards when negative): each side moves along its
        /// normal and the corners are the crossings of neighbouring sides.
        /// </summary>
        public ResultStatus offset(double dOffset, ref BrxGeRing ring)
        {
            List<UV> pts = vertices();
            int n = pts.Count;
            if (n < 3)
                return ResultStatus.kInvalidData;
            // For a counter-clockwise ring, (d.V, -d.U) points to the right of each side, which is
            // outwards; sense flips this for clockwise rings, so a positive dOffset always grows
            // the ring.
            double sense = Area > 0 ? 1 : -1;
            List<UV> res = new List<UV>();
            for (int i = 0; i < n; i++)
            {
                UV p0 = pts[(i + n - 1) % n], p1 = pts[i], p2 = pts[(i + 1) % n];
                UV d0 = (p1 - p0).Normalize(), d1 = (p2 - p1).Normalize();
                UV n0 = new UV(d0.V, -d0.U) * (sense * dOffset), n1 = new UV(d1.V, -d1.U) * (sense * dOffset);
                // a lies on the shifted incoming side and b on the shifted outgoing side.
                UV a = p0 + n0, b = p1 + n1;
                double den = d0.U * d1.V - d0.V * d1.U;
                // Neighbouring sides that are parallel have no crossing, so the shifted vertex
                // itself is used.
                if (Math.Abs(den) < 1e-12) { res.Add(p1 + n1); continue; }
                // t solves a + d0 t = b + d1 s. Example: the unit square offset by 1, at corner
                // (1,0): a = (0,-1), b = (2,0), den = 1 and t = 2, giving (2,-1).
                double t = ((b.U - a.U) * d1.V - (b.V - a.V) * d1.U) / den;
                res.Add(a + d0 * t);
            }
            ring = new BrxGeRing(dRevitCurvesTol);
            // The ids are loaded before setVertices so that each offset side keeps its source
            // side's id by index.
            ring.mSegmentIds.AddRange(mSegmentIds);
            ring.setVertices(res);
            ring.IsVoid = IsVoid;
            // ring is assigned even when the offset collapses; kFail then reports an area below
            // 1e-9.
            return Math.Abs(ring.Area) < 1e-9 ? ResultStatus.kFail : ResultStatus.kOk;
        }

        /// <summary>Cuts the ring by line: the pieces on its left and on its right (a convex cut).</summary>
        public void split(Line line, ref List<BrxGeRing> rings_left, ref List<BrxGeRing> rings_right)
        {
            // The lists are created when null, so callers may pass null, and pieces are appended
            // to any existing entries.
            if (rings_left == null) rings_left = new List<BrxGeRing>();
            if (rings_right == null) rings_right = new List<BrxGeRing>();
            if (line == null)
                return;
            XYZ o = line.GetEndPoint(0), e = line.GetEndPoint(1);
            double[] l = new double[] { o.X, o.Y, e.X, e.Y };
            // side 1 keeps the part left of the direction from the line's start to its end; -1
            // keeps the part to the right.
            foreach (int side in new int[] { 1, -1 })
            {
                List<UV> piece = clipHalf(vertices(), l, side);
                // A side holding fewer than 3 vertices, such as one the ring does not reach, adds
                // no ring.
                if (piece.Count < 3) continue;
                BrxGeRing r = new BrxGeRing(dRevitCurvesTol);
                r.setVertices(piece);
                (side > 0 ? rings_left : rings_right).Add(r);
            }
        }

        /// <summary>
        /// Walks each edge a→b. a is kept when it lies on the kept side, and the crossing point is
        /// added where an edge changes side. Points on the line count as kept for both sides.
        /// </summary>
        static List<UV> clipHalf(List<UV> pts, double[] l, int side)
        {
            List<UV> res = new List<UV>();
            for (int i = 0; i < pts.Count; i++)
            {
                UV a = pts[i], b = pts[(i + 1) % pts.Count];
                double da = side * orient(l, a.U, a.V), db = side * orient(l, b.U, b.V);
                if (da >= 0) res.Add(a);
                if ((da >= 0) != (db >= 0))
                    res.Add(a + (b - a) * (da / (da - db)));
            }
            return res;
        }

        /// <summary>
        /// The simple rings a self-crossing ring falls into: at each crossing the outline is cut
        /// and the loop closed there is taken out.
        /// </summary>
        public void extractValidRingsFromSelfIntersecting(ref List<BrxGeRing> rings)
        {
            // Loops are appended to rings, which is created when null.
            if (rings == null) rings = new List<BrxGeRing>();
            List<UV> pts = vertices();
            bool found = true;
            // Each pass cuts at the first crossing found and starts again on what is left, until a
            // pass finds none.
            while (found && pts.Count >= 3)
            {
                found = false;
                int n = pts.Count;
                for (int i = 0; i < n && !found; i++)
                    for (int j = i + 2; j < n && !found; j++)
                    {
                        // Pairs start two edges apart so that neighbours are skipped; the first
                        // and last edges are neighbours through the closing vertex.
                        if (i == 0 && j == n - 1) continue;
                        double[] p = { pts[i].U, pts[i].V, pts[(i + 1) % n].U, pts[(i + 1) % n].V };
                        double[] q = { pts[j].U, pts[j].V, pts[(j + 1) % n].U, pts[(j + 1) % n].V };
                        if (!cross(p, q)) continue;
                        // The crossing point x comes from p's ends, via their signed distances
                        // from q's line.
                        double dp = orient(q, p[0], p[1]), dq = orient(q, p[2], p[3]);
                        UV x = pts[i] + (pts[(i + 1) % n] - pts[i]) * (dp / (dp - dq));
                        List<UV> loop = new List<UV> { x };
                        // The loop is x followed by vertices i+1..j, so it is closed at x. The
                        // rest keeps vertices 0..i, then x, then j+1 onwards.
                        loop.AddRange(pts.GetRange(i + 1, j - i));
                        // Example: the bow-tie (0,0),(2,2),(2,0),(0,2) has edges 0 and 2 crossing
                        // at (1,1), which gives the loop (1,1),(2,2),(2,0) and the rest
                        // (0,0),(1,1),(0,2).
                        List<UV> rest = new List<UV>(pts.GetRange(0, i + 1)) { x };
                        rest.AddRange(pts.GetRange(j + 1, n - j - 1));
                        addRingOf(loop, rings);
                        pts = rest;
                        found = true;
                    }
            }
            // What is left after the last cut is kept as the final ring.
            addRingOf(pts, rings);
        }

        void addRingOf(List<UV> pts, List<BrxGeRing> rings)
        {
            // Fewer than 3 points, or an area of 1e-9 or less, gives no ring; the unused ring is
            // disposed.
            if (pts.Count < 3) return;
            BrxGeRing r = new BrxGeRing(dRevitCurvesTol);
            r.setVertices(pts);
            if (Math.Abs(r.Area) > 1e-9) rings.Add(r); else r.Dispose();
        }

        #endregion

        #region unions

        /// <summary>
        /// The union of two rings: the outer one where one holds the other; both where they are
        /// apart; where the outlines cross, the outline of the two taken together (and any hole
        /// they close in, as a void ring).
        /// </summary>
        public List<BrxGeRing> unionWith(BrxGeRing ring)
        {
            List<BrxGeRing> res = new List<BrxGeRing>();
            // The containment checks come before the crossing test, and each case returns new
            // copies, never the inputs themselves.
            if (ring == null) { res.Add(copy()); return res; }
            if (ring.isInsideOf(this)) { res.Add(copy()); return res; }
            if (isInsideOf(ring)) { res.Add(ring.copy()); return res; }
            // Outlines that do not properly cross are treated as apart. Rings that only touch
            // along a side are returned as two separate rings.
            if (!crosses(ring)) { res.Add(copy()); res.Add(ring.copy()); return res; }
            foreach (List<UV> loop in BrxGeProfile.clip(vertices(), ring.vertices(), BrxGeProfile.kUnion))
            {
                BrxGeRing r = new BrxGeRing(dRevitCurvesTol);
                r.setVertices(loop);
                // A loop with negative area is clockwise and is taken to be a hole of the union.
                if (r.Area < 0) r.IsVoid = true;
                res.Add(r);
            }
            return res;
        }

        internal BrxGeRing copy()
        {
            // Unlike setVertices, setSegments keeps the fifth array entry, so a copy keeps its
            // bulges as well as its ids and void flag.
            BrxGeRing r = new BrxGeRing(dRevitCurvesTol);
            // The new ring clears its own id list before reading from this one, so passing
            // mSegmentIds directly is fine here.
            r.setSegments(segments(), mSegmentIds);
            r.IsVoid = IsVoid;
            return r;
        }

        /// <summary>
        /// Internal access to the vertex and rebuild helpers for code outside this class.
        /// </summary>
        internal List<UV> Vertices { get { return vertices(); } }

        internal void setFromVertices(List<UV> pts) { setVertices(pts); }

        #endregion

        #region drawing

        /// <summary>The ring's outline as model lines in the plane through insertPoint with normal; matTrans takes the ring's frame into the model.</summary>
        public void createModelCurves(XYZ insertPoint, XYZ normal, Transform matTrans, bool drawHatch, BrxGeProfile profile, List<ElementId> elemIdList)
        {
            // The sketch plane is created in the current context's document every time this is
            // called.
            Document doc = BrxContext.currentContext().document();
            SketchPlane plane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, insertPoint));
            CurveArray curves = new CurveArray();
            // With drawHatch set, the outline comes from generateHashLines together with its
            // hatch; otherwise only the outline is drawn.
            if (drawHatch)
                generateHashLines(insertPoint, normal, matTrans, HatchDetailLevel.kHatchDensity0, profile, curves);
            else
                foreach (Curve c in modelCurves(matTrans)) curves.Append(c);
            foreach (Curve c in curves)
            {
                ModelCurve mc = doc.Create.NewModelCurve(c, plane);
                // Ids of the created model curves are appended when a list is given.
                if (mc != null && elemIdList != null) elemIdList.Add(mc.Id);
            }
        }

        /// <summary>
        /// Goes through get_Segment, so degenerate segments are left out and bulged segments become
        /// arcs, each then taken through matTrans when one is given.
        /// </summary>
        List<Curve> modelCurves(Transform matTrans)
        {
            List<Curve> list = new List<Curve>();
            for (int i = 0; i < SegmentCount; i++)
            {
                Curve c = get_Segment(i);
                if (c != null) list.Add(matTrans == null ? c : c.CreateTransformed(matTrans));
            }
            return list;
        }

        /// <summary>The ring's outline as detail lines in view.</summary>
        public void displayRing(Colors ringColor, Colors voidColor, double height, View view, List<ElementId> elemIdList)
        {
            Document doc = BrxContext.currentContext().document();
            // The outline is lifted by height along Z before it is drawn in the view.
            Transform t = Transform.CreateTranslation(new XYZ(0, 0, height));
            foreach (Curve c in modelCurves(t))
            {
                DetailCurve dc = doc.Create.NewDetailCurve(view, c);
                if (dc != null && elemIdList != null) elemIdList.Add(dc.Id);
            }
        }

        /// <summary>
        /// The ring's outline and, above kOnlyOuterContour, hatch lines across it (closer the higher
        /// the density), left out of the profile's void rings; all taken into the model by matTrans.
        /// </summary>
        public void generateHashLines(XYZ planePoint, XYZ normal, Transform matTrans, HatchDetailLevel hatchDetails, BrxGeProfile profile, CurveArray curves)
        {
            // The outline is always emitted, even when no hatch follows.
            foreach (Curve c in modelCurves(matTrans)) curves.Append(c);
            if (hatchDetails <= HatchDetailLevel.kOnlyOuterContour)
                return;
            BrxBoundingBoxUV box = new BrxBoundingBoxUV();
            getBox(box);
            double step = 1.0 / (int)hatchDetails;
            List<double[]> segs = segments();
            if (profile != null)
                for (int r = 0; r < profile.RingCount; r++)
                    if (profile[r] != null && profile[r].IsVoid) segs.AddRange(profile[r].segments());
            // The first line sits half a step above the box's bottom, so no line runs along the
            // bottom edge.
            for (double v = box.Min.V + step / 2; v < box.Max.V; v += step)
            {
                List<double> xs = new List<double>();
                foreach (double[] s in segs)
                    if ((s[1] > v) != (s[3] > v))
                        xs.Add(s[0] + (v - s[1]) * (s[2] - s[0]) / (s[3] - s[1]));
                xs.Sort();
                // After sorting, the crossings are paired first-second, third-fourth and so on,
                // and each pair bounds one inside span. Spans shorter than 1e-9 are dropped.
                for (int i = 0; i + 1 < xs.Count; i += 2)
                {
                    if (xs[i + 1] - xs[i] < 1e-9) continue;
                    Curve c = Line.CreateBound(new XYZ(xs[i], v, 0), new XYZ(xs[i + 1], v, 0));
                    curves.Append(matTrans == null ? c : c.CreateTransformed(matTrans));
                }
            }
        }

        #endregion
    
        #region Brx callers

        /// <summary>True when every segment starts where the one before it ends.</summary>
        public bool isContinuous()
        {
            // Each segment's end is compared with the next segment's start. The closing gap from
            // the last segment to the first is not checked, and rings with fewer than two segments
            // pass.
            List<double[]> segs = segments();
            for (int i = 1; i < segs.Count; i++)
            {
                double dx = segs[i][0] - segs[i - 1][2], dy = segs[i][1] - segs[i - 1][3];
                // The tolerance is the Revit curve tolerance, but never below 1e-9.
                if (Math.Sqrt(dx * dx + dy * dy) > Math.Max(dRevitCurvesTol, 1e-9))
                    return false;
            }
            return true;
        }

        /// <summary>The ring reflected in line (its plane's 2D frame); ring receives the copy.</summary>
        public void mirror(Line line, ref BrxGeRing ring)
        {
            if (line == null)
                return;
            // Only the line's start point and direction are used, both projected into the plane.
            XYZ o = line.GetEndPoint(0), d = line.Direction;
            UV dir = new UV(d.X, d.Y).Normalize();
            List<UV> pts = new List<UV>();
            foreach (UV p in vertices())
            {
                UV v = new UV(p.U - o.X, p.V - o.Y);
                UV along = dir * v.DotProduct(dir);
                // Reflection: twice the part along the line minus the offset. Example: a line
                // along X through the origin takes (1,2) to 2(1,0) - (1,2) = (1,-2). Reflection
                // reverses the ring's sense of turn.
                UV m = along * 2 - v;
                pts.Add(new UV(o.X + m.U, o.Y + m.V));
            }
            ring = new BrxGeRing(dRevitCurvesTol);
            ring.setVertices(pts);
        }

        /// <summary>Drops segments shorter than dTol; the neighbours are joined at the dropped segment's start.</summary>
        public void removeSegmentsBelowTol(double dTol)
        {
            // Vertex i is dropped when its outgoing segment is shorter than dTol. This removes the
            // short segment's start, so the segment before it then runs to the short segment's
            // end.
            List<UV> p = vertices();
            List<UV> kept = new List<UV>();
            for (int i = 0; i < p.Count; i++)
            {
                UV next = p[(i + 1) % p.Count];
                // i - kept.Count counts the vertices dropped so far, so a vertex is kept whenever
                // dropping it could leave fewer than 3 vertices.
                if (p[i].DistanceTo(next) >= dTol || p.Count - (i - kept.Count) <= 3)
                    kept.Add(p[i]);
            }
            // The ring is rebuilt only when something was dropped. Ids then stay with their
            // indices, not with their sides.
            if (kept.Count != p.Count)
                setVertices(kept);
        }

        #endregion
    }
}
