//============================================================================//
// The profile operations of RrxGeProfile: boolean operations of the rings (solid rings
// counter-clockwise, void rings clockwise), the outer contour, the middle curve and a point inside.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Clipper2Lib;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    public partial class RrxGeProfile
    {
        #region boolean operations

        public const int kIntersect = 0, kUnion = 1, kSubtract = 2;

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
        /// Intersection, union or difference (a less b) of two simple polygons, by the Clipper2
        /// polygon library (outlines that share edges or corners included). The loops come back
        /// counter-clockwise for solid and clockwise for holes.
        /// </summary>
        internal static List<List<UV>> clip(List<UV> a, List<UV> b, int op)
        {
            ClipType type = op == kIntersect ? ClipType.Intersection : op == kUnion ? ClipType.Union : ClipType.Difference;
            PathsD paths = Clipper.BooleanOp(type, new PathsD { toPath(ccw(a)) }, new PathsD { toPath(ccw(b)) }, FillRule.NonZero, 8);
            List<List<UV>> loops = new List<List<UV>>();
            foreach (PathD path in paths)
            {
                List<UV> loop = new List<UV>();
                foreach (PointD point in path)
                    loop.Add(new UV(point.x, point.y));
                if (loop.Count >= 3)
                    loops.Add(loop);
            }
            return loops;
        }

        static PathD toPath(List<UV> pts)
        {
            PathD path = new PathD(pts.Count);
            foreach (UV p in pts)
                path.Add(new PointD(p.U, p.V));
            return path;
        }

        static List<UV> boundary(RrxGeRing ring)
        {
            return ring.Vertices;
        }

        RrxGeRing newRing(List<UV> pts, bool bVoid)
        {
            RrxGeRing r = new RrxGeRing();
            List<UV> o = ccw(pts);
            if (bVoid) o.Reverse();
            r.setFromVertices(o);
            r.IsVoid = bVoid;
            return r;
        }

        /// <summary>Combines the solid rings of both profiles as op says; the void rings of each are kept where they still lie in the result.</summary>
        RrxGeProfile combine(RrxGeProfile profile, int op)
        {
            RrxGeProfile res = new RrxGeProfile();
            if (profile == null)
                return res;
            List<List<UV>> solids = new List<List<UV>>();
            List<List<UV>> voids = new List<List<UV>>();
            List<List<UV>> others = new List<List<UV>>();
            foreach (RrxGeRing r in mRings)
                if (r != null && r.SegmentCount > 2) (r.IsVoid ? voids : solids).Add(ccw(boundary(r)));
            foreach (RrxGeRing r in profile.mRings)
                if (r != null && r.SegmentCount > 2)
                {
                    if (!r.IsVoid) others.Add(ccw(boundary(r)));
                    else if (op == kUnion) voids.Add(ccw(boundary(r)));
                    else if (op == kIntersect) voids.Add(ccw(boundary(r)));
                }
            if (op == kUnion)
            {
                solids.AddRange(others);
                bool merged = true;
                while (merged)
                {
                    merged = false;
                    for (int i = 0; i < solids.Count && !merged; i++)
                        for (int j = i + 1; j < solids.Count && !merged; j++)
                        {
                            List<List<UV>> u = pair(solids[i], solids[j], kUnion);
                            if (u == null) continue;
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
            foreach (List<UV> v in voids)
                foreach (List<UV> s in solids)
                    if (inside(centroid(v), s)) { res.mRings.Add(newRing(v, true)); break; }
            // The arcs of both profiles' rings go with the result's rings (untessellate puts them back).
            foreach (RrxGeRing r in res.mRings)
                foreach (List<RrxGeRing> rings in new[] { mRings, profile.mRings })
                    foreach (RrxGeRing from in rings)
                        if (from != null) r.addArcsFrom(from);
            return res;
        }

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
            List<List<UV>> loops = clip(a, b, op);
            if (op == kIntersect)
                return loops;
            // Outlines that share no area and (for a union) stay apart leave the first as it is.
            double dCommon = 0;
            foreach (List<UV> l in clip(a, b, kIntersect))
                dCommon += area(l);
            if (op == kUnion ? loops.Count > 1 && loops.TrueForAll(l => area(l) > 0) : dCommon <= 1e-9)
                return null;
            return loops;
        }

        public RrxGeProfile unionWith(RrxGeProfile profile)
        {
            return combine(profile, kUnion);
        }

        public RrxGeProfile intersectWith(RrxGeProfile profile)
        {
            return combine(profile, kIntersect);
        }

        public RrxGeProfile subtractProfile(RrxGeProfile profile)
        {
            return combine(profile, kSubtract);
        }

        /// <summary>The intersection into result; kFail when nothing is common.</summary>
        public ResultStatus intersectWithM2(RrxGeProfile profile, ref RrxGeProfile result)
        {
            if (profile == null)
                return ResultStatus.kInvalidInput;
            result = intersectWith(profile);
            return result.RingCount > 0 ? ResultStatus.kOk : ResultStatus.kFail;
        }

        #endregion

        /// <summary>The profile of loose curves: they are gathered into loops first (bConsiderBridges: not through bridge curves).</summary>
        public static RrxGeProfile createFromCurves(CurveArray curves, bool bConsiderBridges)
        {
            if (curves == null)
                return null;
            CurveArrArray loops = new CurveArrArray();
            CurveArray all = new CurveArray();
            foreach (Curve c in curves)
                all.Append(c);
            loops.Append(all);
            RrxGeometryUtils.getCurveLoops(loops, bConsiderBridges);
            return createFromCurves(loops);
        }

        /// <summary>The solid rings that lie in no other solid ring, copied.</summary>
        public RrxGeProfile getOuterContour()
        {
            RrxGeProfile res = new RrxGeProfile();
            foreach (RrxGeRing r in mRings)
            {
                if (r == null || r.IsVoid) continue;
                bool bInner = false;
                foreach (RrxGeRing o in mRings)
                    if (o != null && o != r && !o.IsVoid && r.isInsideOf(o)) { bInner = true; break; }
                if (!bInner)
                    res.mRings.Add(r.copy());
            }
            return res;
        }

        /// <summary>The middle curve of the largest solid ring.</summary>
        public Curve getMiddleCurve()
        {
            RrxGeRing best = null;
            foreach (RrxGeRing r in mRings)
                if (r != null && !r.IsVoid && (best == null || Math.Abs(r.Area) > Math.Abs(best.Area)))
                    best = r;
            return best == null ? null : best.getMiddleCurve();
        }

        /// <summary>Equal when both have as many rings and each ring of one covers the same area as one of the other.</summary>
        public bool isEqual(RrxGeProfile profile)
        {
            if (profile == null || profile.RingCount != RingCount)
                return false;
            foreach (RrxGeRing r in mRings)
            {
                bool bFound = false;
                foreach (RrxGeRing o in profile.mRings)
                {
                    if (r.IsVoid != o.IsVoid || !RrxUtilDb.isEqual(Math.Abs(r.Area), Math.Abs(o.Area))) continue;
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
            foreach (RrxGeRing r in mRings)
            {
                if (r == null || r.IsVoid || r.SegmentCount < 3) continue;
                List<UV> pts = r.Vertices;
                double v0 = double.MaxValue, v1 = double.MinValue;
                foreach (UV p in pts) { v0 = Math.Min(v0, p.V); v1 = Math.Max(v1, p.V); }
                for (int k = 1; k < 16; k++)
                {
                    double v = v0 + (v1 - v0) * k / 16;
                    List<double> xs = new List<double>();
                    foreach (RrxGeRing o in mRings)
                    {
                        if (o == null) continue;
                        List<UV> q = o.Vertices;
                        for (int i = 0; i < q.Count; i++)
                        {
                            UV a = q[i], b = q[(i + 1) % q.Count];
                            if ((a.V > v) != (b.V > v)) xs.Add(a.U + (v - a.V) * (b.U - a.U) / (b.V - a.V));
                        }
                    }
                    xs.Sort();
                    for (int i = 0; i + 1 < xs.Count; i++)
                    {
                        UV m = new UV((xs[i] + xs[i + 1]) / 2, v);
                        if (xs[i + 1] - xs[i] > 1e-9 && isPointInsideContour2(m))
                            return m;
                    }
                }
            }
            return null;
        }
    }
}
