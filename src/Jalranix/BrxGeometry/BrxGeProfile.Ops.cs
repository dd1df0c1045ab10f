//============================================================================//
// The profile operations of BrxGeProfile: boolean operations of the rings (solid rings
// counter-clockwise, void rings clockwise), the outer contour, the middle curve and a point
// inside.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxGeProfile
    {
        #region boolean operations

        /// <summary>
        /// Operation codes shared by clip, pair and combine: 0 intersects, 1 unites and 2 subtracts
        /// the second outline from the first.
        /// </summary>
        public const int kIntersect = 0, kUnion = 1, kSubtract = 2;

        /// <summary>
        /// One point in a walk list. It is either a polygon vertex or a crossing (isect). A
        /// crossing's neighbor is its twin at the same point on the other polygon's list. entry
        /// picks the walk direction from it, and visited stops the same loop being traced twice.
        /// </summary>
        class Node
        {
            public UV p;
            public bool isect, entry, visited;
            public Node neighbor;
        }

        /// <summary>
        /// Shoelace sum, equal to twice the signed area. A negative sum means clockwise, so a
        /// reversed copy is returned. For the square (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1
        /// and 0, giving 2, so the order is kept. The input list itself is never reordered.
        /// </summary>
        static List<UV> ccw(List<UV> pts)
        {
            double a = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                UV p = pts[i], q = pts[(i + 1) % pts.Count];
                a += p.U * q.V - q.U * p.V;
            }
            List<UV> r = new List<UV>(pts);
            if (a < 0) r.Reverse();
            return r;
        }

        /// <summary>
        /// Even-odd ray cast toward +U: each edge whose ends straddle p.V and that crosses to the
        /// right of p flips the result. The straddle test guarantees the two V values differ, so
        /// the division never divides by zero. An empty polygon gives false, and points lying
        /// exactly on an edge may land on either side.
        /// </summary>
        static bool inside(UV p, List<UV> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].V > p.V) != (poly[j].V > p.V) &&
                    p.U < poly[j].U + (p.V - poly[j].V) * (poly[i].U - poly[j].U) / (poly[i].V - poly[j].V))
                    inside = !inside;
            return inside;
        }

        /// <summary>
        /// Intersection, union or difference (a less b) of two simple polygons whose outlines
        /// cross, by walking their outlines and switching at each crossing. The loops come back
        /// counter-clockwise for solid and clockwise for holes.
        /// </summary>
        internal static List<List<UV>> clip(List<UV> a, List<UV> b, int op)
        {
            // Both outlines are put counter-clockwise first, so the entry flags set by mark mean
            // the same thing on both lists.
            a = ccw(a); b = ccw(b);
            // For each edge, the crossings found on it and their edge parameters are kept side by
            // side, sorted by parameter, so build can splice them in along the edge in order.
            List<Node>[] onA = new List<Node>[a.Count], onB = new List<Node>[b.Count];
            List<double>[] tA = new List<double>[a.Count], tB = new List<double>[b.Count];
            for (int i = 0; i < a.Count; i++) { onA[i] = new List<Node>(); tA[i] = new List<double>(); }
            for (int j = 0; j < b.Count; j++) { onB[j] = new List<Node>(); tB[j] = new List<double>(); }
            int count = 0;
            for (int i = 0; i < a.Count; i++)
            {
                UV p0 = a[i], p1 = a[(i + 1) % a.Count];
                for (int j = 0; j < b.Count; j++)
                {
                    UV q0 = b[j], q1 = b[(j + 1) % b.Count];
                    // Solves p0 + t·r = q0 + u·s with den = r×s. For p0=(0,0), r=(2,0), q0=(1,-1),
                    // s=(0,2): den=4, t=0.5, u=0.5, so the crossing is (1,0). Parallel or
                    // collinear edges (|den| < 1e-12) are skipped, so overlapping edges produce no
                    // crossing.
                    UV r = p1 - p0, s = q1 - q0;
                    double den = r.U * s.V - r.V * s.U;
                    if (Math.Abs(den) < 1e-12) continue;
                    double t = ((q0.U - p0.U) * s.V - (q0.V - p0.V) * s.U) / den;
                    double u = ((q0.U - p0.U) * r.V - (q0.V - p0.V) * r.U) / den;
                    // Crossings at or within 1e-9 of either edge's ends are dropped. Outlines that
                    // only touch at vertices therefore count as not crossing.
                    if (t <= 1e-9 || t >= 1 - 1e-9 || u <= 1e-9 || u >= 1 - 1e-9) continue;
                    UV x = p0 + r * t;
                    Node na = new Node { p = x, isect = true }, nb = new Node { p = x, isect = true };
                    // Linking the twins is what lets the walk jump from one outline to the other.
                    na.neighbor = nb; nb.neighbor = na;
                    insertSorted(onA[i], tA[i], na, t);
                    insertSorted(onB[j], tB[j], nb, u);
                    count++;
                }
            }
            List<List<UV>> loops = new List<List<UV>>();
            // With no crossings clip returns nothing. pair then decides by containment instead.
            if (count == 0)
                return loops;
            List<Node> la = build(a, onA), lb = build(b, onB);
            // Intersection keeps both lists unflipped, union flips both, and subtraction flips
            // only a. Walking forward from entry crossings then traces the requested result.
            mark(la, b, op != kIntersect);
            mark(lb, a, op == kUnion);
            // Each unvisited crossing on a starts one output loop.
            foreach (Node start in la)
            {
                if (!start.isect || start.visited) continue;
                List<UV> loop = new List<UV>();
                List<Node> list = la;
                Node cur = start;
                // guard is shared by the inner and outer loops. It caps the steps of one traced
                // loop at 100000.
                int guard = 0;
                do
                {
                    cur.visited = true; cur.neighbor.visited = true;
                    int idx = list.IndexOf(cur);
                    // From an entry crossing the walk goes forward along the current list,
                    // otherwise backward.
                    int dir = cur.entry ? 1 : -1;
                    loop.Add(cur.p);
                    do
                    {
                        // Adding list.Count keeps the index non-negative when stepping backward
                        // from index 0.
                        idx = (idx + dir + list.Count) % list.Count;
                        cur = list[idx];
                        if (!cur.isect) loop.Add(cur.p);
                    } while (!cur.isect && ++guard < 100000);
                    // At the next crossing the walk jumps to its twin and carries on along the
                    // other polygon's list. It stops on reaching an already visited crossing.
                    cur = cur.neighbor;
                    list = list == la ? lb : la;
                } while (!cur.visited && ++guard < 100000);
                // Fewer than three points enclose no area, so such a walk is dropped.
                if (loop.Count >= 3)
                    loops.Add(loop);
            }
            // The walk may run either way round: a loop that lies in another is a hole and turns
            // clockwise, every other loop counter-clockwise.
            List<List<UV>> oriented = new List<List<UV>>();
            for (int i = 0; i < loops.Count; i++)
            {
                bool bHole = false;
                // A loop is a hole only when both its vertex average and every one of its vertices
                // lie inside another loop.
                for (int j = 0; j < loops.Count && !bHole; j++)
                    if (j != i && inside(centroid(loops[i]), loops[j]) && allInside(loops[i], loops[j]))
                        bHole = true;
                // ccw returns a copy, so reversing it leaves loops[i] untouched for the later
                // containment tests.
                List<UV> o = ccw(loops[i]);
                if (bHole)
                    o.Reverse();
                oriented.Add(o);
            }
            return oriented;
        }

        static void insertSorted(List<Node> nodes, List<double> ts, Node n, double t)
        {
            // Inserts before the first entry with parameter ≥ t, keeping ts ascending alongside
            // nodes.
            int k = 0;
            while (k < ts.Count && ts[k] < t) k++;
            nodes.Insert(k, n);
            ts.Insert(k, t);
        }

        /// <summary>
        /// Each vertex is followed by the crossings on its outgoing edge, giving the polygon's
        /// closed walk order with the crossings spliced in.
        /// </summary>
        static List<Node> build(List<UV> pts, List<Node>[] on)
        {
            List<Node> list = new List<Node>();
            for (int i = 0; i < pts.Count; i++)
            {
                list.Add(new Node { p = pts[i] });
                list.AddRange(on[i]);
            }
            return list;
        }

        static void mark(List<Node> list, List<UV> other, bool flip)
        {
            // The first entry is always a vertex. Whether it lies inside the other polygon seeds
            // the state, and each crossing then toggles it, so crossings alternate between entry
            // and exit.
            bool bInside = inside(list[0].p, other);
            foreach (Node n in list)
            {
                if (!n.isect) continue;
                n.entry = !bInside;
                bInside = !bInside;
                if (flip) n.entry = !n.entry;
            }
        }

        static List<UV> boundary(BrxGeRing ring)
        {
            return ring.Vertices;
        }

        /// <summary>
        /// Solid rings are stored counter-clockwise and void rings clockwise, whatever order pts
        /// came in.
        /// </summary>
        BrxGeRing newRing(List<UV> pts, bool bVoid)
        {
            BrxGeRing r = new BrxGeRing();
            List<UV> o = ccw(pts);
            if (bVoid) o.Reverse();
            r.setFromVertices(o);
            r.IsVoid = bVoid;
            return r;
        }

        /// <summary>Combines the solid rings of both profiles as op says; the void rings of each are kept where they still lie in the result.</summary>
        BrxGeProfile combine(BrxGeProfile profile, int op)
        {
            BrxGeProfile res = new BrxGeProfile();
            // A null profile gives an empty profile, not a copy of this one.
            if (profile == null)
                return res;
            List<List<UV>> solids = new List<List<UV>>();
            List<List<UV>> voids = new List<List<UV>>();
            List<List<UV>> others = new List<List<UV>>();
            foreach (BrxGeRing r in mRings)
                if (r != null && r.SegmentCount > 2) (r.IsVoid ? voids : solids).Add(ccw(boundary(r)));
            foreach (BrxGeRing r in profile.mRings)
                if (r != null && r.SegmentCount > 2)
                {
                    // Voids of the other profile are candidates for union and intersection only. A
                    // subtraction drops them.
                    if (!r.IsVoid) others.Add(ccw(boundary(r)));
                    else if (op == kUnion) voids.Add(ccw(boundary(r)));
                    else if (op == kIntersect) voids.Add(ccw(boundary(r)));
                }
            if (op == kUnion)
            {
                solids.AddRange(others);
                bool merged = true;
                // Merges one pair at a time and restarts the scan after each merge, because the
                // list has changed. The loop ends when no two solids merge any more.
                while (merged)
                {
                    merged = false;
                    for (int i = 0; i < solids.Count && !merged; i++)
                        for (int j = i + 1; j < solids.Count && !merged; j++)
                        {
                            List<List<UV>> u = pair(solids[i], solids[j], kUnion);
                            if (u == null) continue;
                            // j is removed before i because j > i, so index i stays valid.
                            solids.RemoveAt(j); solids.RemoveAt(i);
                            foreach (List<UV> l in u)
                                if (area(l) > 0) solids.Add(l); else voids.Add(ccw(l));
                            merged = true;
                        }
                }
            }
            else
            {
                List<List<UV>> result = new List<List<UV>>();
                if (op == kIntersect)
                {
                    // Every solid of this profile is intersected with every solid of the other.
                    // Disjoint pairs give an empty list and add nothing.
                    foreach (List<UV> s in solids)
                        foreach (List<UV> o in others)
                        {
                            List<List<UV>> x = pair(s, o, kIntersect);
                            if (x != null) foreach (List<UV> l in x) if (area(l) > 0) result.Add(l); else voids.Add(ccw(l));
                        }
                }
                else
                {
                    result.AddRange(solids);
                    // Each solid of the other profile is cut from all current pieces in turn. A
                    // null from pair means the piece is untouched, so it is kept.
                    foreach (List<UV> o in others)
                    {
                        List<List<UV>> next = new List<List<UV>>();
                        foreach (List<UV> s in result)
                        {
                            List<List<UV>> x = pair(s, o, kSubtract);
                            if (x == null) { next.Add(s); continue; }
                            foreach (List<UV> l in x) if (area(l) > 0) next.Add(l); else voids.Add(ccw(l));
                        }
                        result = next;
                    }
                }
                solids = result;
            }
            foreach (List<UV> s in solids)
                res.mRings.Add(newRing(s, false));
            // Each void is added once, and only if its vertex average lies in some result solid.
            // Voids outside every solid are discarded.
            foreach (List<UV> v in voids)
                foreach (List<UV> s in solids)
                    if (inside(centroid(v), s)) { res.mRings.Add(newRing(v, true)); break; }
            return res;
        }

        /// <summary>
        /// Half the shoelace sum: positive for counter-clockwise, negative for clockwise.
        /// </summary>
        static double area(List<UV> pts)
        {
            double a = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                UV p = pts[i], q = pts[(i + 1) % pts.Count];
                a += p.U * q.V - q.U * p.V;
            }
            return a / 2;
        }

        /// <summary>
        /// Plain average of the vertices, not the area centroid.
        /// </summary>
        static UV centroid(List<UV> pts)
        {
            double u = 0, v = 0;
            foreach (UV p in pts) { u += p.U; v += p.V; }
            return new UV(u / pts.Count, v / pts.Count);
        }

        static bool allInside(List<UV> a, List<UV> b)
        {
            foreach (UV p in a)
                if (!inside(p, b)) return false;
            return true;
        }

        /// <summary>
        /// op of two solid outlines; null when the result is the first outline unchanged (for a
        /// union: nothing to merge). A hole left inside comes back clockwise.
        /// </summary>
        static List<List<UV>> pair(List<UV> a, List<UV> b, int op)
        {
            // When the outlines cross, the traced loops are the answer. Otherwise only containment
            // is left to decide.
            List<List<UV>> loops = clip(a, b, op);
            if (loops.Count > 0)
                return loops;
            bool aInB = allInside(a, b), bInA = allInside(b, a);
            List<List<UV>> res = new List<List<UV>>();
            switch (op)
            {
                // Union without crossings gives the containing outline. Disjoint outlines return
                // null, which combine reads as nothing to merge.
                case kUnion:
                    if (aInB) res.Add(b);
                    else if (bInA) res.Add(a);
                    else return null;
                    return res;
                // Intersection without crossings gives the contained outline, or an empty list
                // when the two are disjoint.
                case kIntersect:
                    if (aInB) res.Add(a);
                    else if (bInA) res.Add(b);
                    return res;
                default:
                    // Subtraction: a inside b leaves nothing, b inside a leaves a with b reversed
                    // as a clockwise hole, and disjoint outlines return null, meaning a is kept
                    // unchanged.
                    if (aInB) return res;
                    if (bInA) { res.Add(a); List<UV> h = new List<UV>(b); h.Reverse(); res.Add(h); return res; }
                    return null;
            }
        }

        public BrxGeProfile unionWith(BrxGeProfile profile)
        {
            return combine(profile, kUnion);
        }

        public BrxGeProfile intersectWith(BrxGeProfile profile)
        {
            return combine(profile, kIntersect);
        }

        public BrxGeProfile subtractProfile(BrxGeProfile profile)
        {
            return combine(profile, kSubtract);
        }

        /// <summary>The intersection into result; kFail when nothing is common.</summary>
        public ResultStatus intersectWithM2(BrxGeProfile profile, ref BrxGeProfile result)
        {
            if (profile == null)
                return ResultStatus.kInvalidInput;
            // result is replaced even on failure. It then holds an empty profile.
            result = intersectWith(profile);
            return result.RingCount > 0 ? ResultStatus.kOk : ResultStatus.kFail;
        }

        #endregion

        /// <summary>The profile of loose curves: they are gathered into loops first (bConsiderBridges: not through bridge curves).</summary>
        public static BrxGeProfile createFromCurves(CurveArray curves, bool bConsiderBridges)
        {
            if (curves == null)
                return null;
            // All curves go into one array inside a single-entry CurveArrArray.
            // BrxGeometryUtils.getCurveLoops works on it with bConsiderBridges, and that array is
            // then handed to the loop-array overload.
            CurveArrArray loops = new CurveArrArray();
            CurveArray all = new CurveArray();
            foreach (Curve c in curves)
                all.Append(c);
            loops.Append(all);
            BrxGeometryUtils.getCurveLoops(loops, bConsiderBridges);
            return createFromCurves(loops);
        }

        /// <summary>The solid rings that lie in no other solid ring, copied.</summary>
        public BrxGeProfile getOuterContour()
        {
            BrxGeProfile res = new BrxGeProfile();
            foreach (BrxGeRing r in mRings)
            {
                if (r == null || r.IsVoid) continue;
                bool bInner = false;
                foreach (BrxGeRing o in mRings)
                    if (o != null && o != r && !o.IsVoid && r.isInsideOf(o)) { bInner = true; break; }
                if (!bInner)
                    res.mRings.Add(r.copy());
            }
            return res;
        }

        /// <summary>The middle curve of the largest solid ring.</summary>
        public Curve getMiddleCurve()
        {
            BrxGeRing best = null;
            foreach (BrxGeRing r in mRings)
                if (r != null && !r.IsVoid && (best == null || Math.Abs(r.Area) > Math.Abs(best.Area)))
                    best = r;
            return best == null ? null : best.getMiddleCurve();
        }

        /// <summary>Equal when both have as many rings and each ring of one covers the same area as one of the other.</summary>
        public bool isEqual(BrxGeProfile profile)
        {
            if (profile == null || profile.RingCount != RingCount)
                return false;
            foreach (BrxGeRing r in mRings)
            {
                bool bFound = false;
                foreach (BrxGeRing o in profile.mRings)
                {
                    // A candidate must match in void flag and absolute area, and every vertex of r
                    // must lie within 1e-6 of it.
                    if (r.IsVoid != o.IsVoid || !BrxUtilDb.isEqual(Math.Abs(r.Area), Math.Abs(o.Area))) continue;
                    bool bSame = true;
                    foreach (UV p in r.Vertices)
                        if (o.distanceFromPointToRing(p) > 1e-6) { bSame = false; break; }
                    if (bSame) { bFound = true; break; }
                }
                if (!bFound)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A point inside the profile (in a solid ring and in none of its holes): pnt itself when
        /// it is one, otherwise the middle of the first inside stretch across the largest ring.
        /// </summary>
        public UV pointInsideProfile(UV pnt)
        {
            if (pnt != null && isPointInsideContour2(pnt))
                return pnt;
            // Solid rings are tried in list order, not by size. Each gets 15 horizontal scanlines
            // at k/16 of its V range: for V 0 to 16 they run at 1, 2, … 15.
            foreach (BrxGeRing r in mRings)
            {
                if (r == null || r.IsVoid || r.SegmentCount < 3) continue;
                List<UV> pts = r.Vertices;
                double v0 = double.MaxValue, v1 = double.MinValue;
                foreach (UV p in pts) { v0 = Math.Min(v0, p.V); v1 = Math.Max(v1, p.V); }
                for (int k = 1; k < 16; k++)
                {
                    double v = v0 + (v1 - v0) * k / 16;
                    List<double> xs = new List<double>();
                    // Crossings are gathered from every ring, voids included, so consecutive
                    // sorted crossings bound stretches that are alternately inside and outside.
                    foreach (BrxGeRing o in mRings)
                    {
                        if (o == null) continue;
                        List<UV> q = o.Vertices;
                        for (int i = 0; i < q.Count; i++)
                        {
                            UV a = q[i], b = q[(i + 1) % q.Count];
                            // Same half-open straddle test as inside, so a vertex on the scanline
                            // is counted once and the division is never by zero.
                            if ((a.V > v) != (b.V > v)) xs.Add(a.U + (v - a.V) * (b.U - a.U) / (b.V - a.V));
                        }
                    }
                    xs.Sort();
                    for (int i = 0; i + 1 < xs.Count; i++)
                    {
                        UV m = new UV((xs[i] + xs[i + 1]) / 2, v);
                        // Zero-width gaps are skipped, and each midpoint is checked against the
                        // whole profile. Null is returned when no scanline yields a point.
                        if (xs[i + 1] - xs[i] > 1e-9 && isPointInsideContour2(m))
                            return m;
                    }
                }
            }
            return null;
        }
    
        /// <summary>Replaces each self-intersecting ring by the valid rings it holds.</summary>
        public ResultStatus validateSelfIntersecting()
        {
            List<BrxGeRing> newRings = new List<BrxGeRing>();
            List<BrxGeRing> oTempRings = new List<BrxGeRing>();
            // Walking backward lets RemoveAt(i) run without shifting rings still to be visited.
            // Replacement rings are appended only after the loop, so they are not checked again.
            for (int i = mRings.Count - 1; i >= 0; --i)
            {
                BrxGeRing oRing = mRings[i];
                if (oRing == null || !oRing.isSelfIntersecting())
                    continue;
                oRing.extractValidRingsFromSelfIntersecting(ref oTempRings);
                // A self-intersecting ring that yields no valid rings is kept as it is.
                if (oTempRings.Count == 0)
                    continue;
                foreach (BrxGeRing ring1 in oTempRings)
                    if (ring1 != null)
                        newRings.Add(ring1);
                // The buffer is reused for the next ring, so it is emptied here. The replaced ring
                // is then removed and disposed.
                oTempRings.Clear();
                mRings.RemoveAt(i);
                oRing.Dispose();
            }
            foreach (BrxGeRing ring in newRings)
                mRings.Add(ring);
            // kOk is returned whether or not any ring was replaced.
            return ResultStatus.kOk;
        }
    }
}
