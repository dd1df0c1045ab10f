using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// The profile's boolean operations and lookups: plain 2D polygon arithmetic over the rings'
    /// straight segments.
    /// </summary>
    public partial class DrxGeProfile
    {
        const double kBoolTol = 1e-6;

        /// <summary>A point inside the profile: near startPoint's ring when given, else the first solid ring's.</summary>
        public UV pointInsideProfile(UV startPoint)
        {
            foreach (DrxGeRing ring in mRings)
            {
                if (ring.IsVoid)
                    continue;
                if (startPoint != null && isPointInsideContour2(startPoint))
                    return startPoint;
                UV c = ring.Centroid;
                if (isPointInsideContour2(c))
                    return c;
                // A concave ring: try the middles between the centroid and each corner.
                foreach (UV p in ring.getPoints())
                {
                    UV m = new UV((p.U + c.U) * 0.5, (p.V + c.V) * 0.5);
                    if (isPointInsideContour2(m) && ring.distanceFromPointToRing(m) > kBoolTol)
                        return m;
                }
            }
            return null;
        }

        public DrxGeProfile unionWith(DrxGeProfile profile)
        {
            if (profile == null)
                return null;
            return booleanOperation(mRings, profile.mRings, DrxBoolOperType.kBoolOperUnite);
        }

        public DrxGeProfile subtractProfile(DrxGeProfile profile)
        {
            if (profile == null)
                return null;
            return booleanOperation(mRings, profile.mRings, DrxBoolOperType.kBoolOperSubtract);
        }

        public DrxGeProfile intersectWith(DrxGeProfile profile)
        {
            if (profile == null)
                return null;
            return booleanOperation(mRings, profile.mRings, DrxBoolOperType.kBoolOperIntersect);
        }

        /// <summary>The longest segment of the profile's rings.</summary>
        public Curve getMiddleCurve()
        {
            Curve best = null;
            foreach (DrxGeRing ring in mRings)
            {
                Curve c = ring.getMiddleCurve();
                if (c != null && (best == null || c.Length > best.Length))
                    best = c;
            }
            return best;
        }

        /// <summary>A new profile of copies of the solid rings that lie in no other solid ring.</summary>
        public DrxGeProfile getOuterContour()
        {
            DrxGeProfile result = new DrxGeProfile();
            for (int i = 0; i < mRings.Count; i++)
            {
                if (mRings[i].IsVoid)
                    continue;
                bool inner = false;
                for (int j = 0; j < mRings.Count && !inner; j++)
                    inner = j != i && !mRings[j].IsVoid && mRings[i].isInsideOf(mRings[j]) &&
                            Math.Abs(mRings[j].Area) > Math.Abs(mRings[i].Area);
                if (!inner)
                    result.addRingCopy(mRings[i]);
            }
            return result;
        }

        /// <summary>Equal when both cover the same area: same area and nothing left over either way.</summary>
        public bool isEqual(DrxGeProfile profile)
        {
            if (profile == null)
                return false;
            if (Math.Abs(Area - profile.Area) > 0.0001)
                return false;
            DrxGeProfile a = subtractProfile(profile), b = profile.subtractProfile(this);
            bool equal = Math.Abs(a.Area) < 0.0001 && Math.Abs(b.Area) < 0.0001;
            a.Dispose();
            b.Dispose();
            return equal;
        }

        static bool insideRings(List<DrxGeRing> rings, UV p)
        {
            int solid = 0, holes = 0;
            foreach (DrxGeRing r in rings)
                if (r.isPointInsideRing(p))
                {
                    if (r.IsVoid) holes++; else solid++;
                }
            return solid > holes;
        }

        /// <summary>
        /// The rings' edges, solids counterclockwise and holes clockwise, so the covered area is
        /// always on an edge's left.
        /// </summary>
        static List<UV[]> orientedEdges(List<DrxGeRing> rings)
        {
            List<UV[]> edges = new List<UV[]>();
            foreach (DrxGeRing r in rings)
            {
                List<UV> p = r.getPoints();
                double a = 0.0;
                for (int i = 0; i < p.Count; i++)
                    a += p[i].U * p[(i + 1) % p.Count].V - p[(i + 1) % p.Count].U * p[i].V;
                if ((a < 0) != r.IsVoid)
                    p.Reverse();
                for (int i = 0; i < p.Count; i++)
                    edges.Add(new UV[] { p[i], p[(i + 1) % p.Count] });
            }
            return edges;
        }

        /// <summary>Cuts each edge where an edge of the other set crosses or touches it.</summary>
        static List<UV[]> splitEdges(List<UV[]> edges, List<UV[]> cutters)
        {
            List<UV[]> result = new List<UV[]>();
            foreach (UV[] e in edges)
            {
                UV d = e[1] - e[0];
                double len2 = d.U * d.U + d.V * d.V;
                if (len2 <= 0.0)
                    continue;
                List<double> ts = new List<double> { 0.0, 1.0 };
                foreach (UV[] c in cutters)
                {
                    UV f = c[1] - c[0];
                    double den = d.U * f.V - d.V * f.U;
                    if (Math.Abs(den) > 1e-12)
                    {
                        double t = ((c[0].U - e[0].U) * f.V - (c[0].V - e[0].V) * f.U) / den;
                        double u = ((c[0].U - e[0].U) * d.V - (c[0].V - e[0].V) * d.U) / den;
                        if (t > 0 && t < 1 && u >= -1e-9 && u <= 1 + 1e-9)
                            ts.Add(t);
                    }
                    // The cutter's ends that lie on this edge (overlaps and T-joins).
                    foreach (UV q in c)
                    {
                        double t = ((q.U - e[0].U) * d.U + (q.V - e[0].V) * d.V) / len2;
                        if (t <= 0 || t >= 1)
                            continue;
                        UV on = new UV(e[0].U + t * d.U, e[0].V + t * d.V);
                        if (on.DistanceTo(q) <= kBoolTol)
                            ts.Add(t);
                    }
                }
                ts.Sort();
                for (int i = 0; i + 1 < ts.Count; i++)
                {
                    if (ts[i + 1] - ts[i] <= 1e-9)
                        continue;
                    result.Add(new UV[] {
                        new UV(e[0].U + ts[i] * d.U, e[0].V + ts[i] * d.V),
                        new UV(e[0].U + ts[i + 1] * d.U, e[0].V + ts[i + 1] * d.V) });
                }
            }
            return result;
        }

        static bool inResult(List<DrxGeRing> a, List<DrxGeRing> b, List<DrxGeRing> both, DrxBoolOperType type, UV p)
        {
            switch (type)
            {
                case DrxBoolOperType.kBoolOperIntersect:
                    return insideRings(a, p) && insideRings(b, p);
                case DrxBoolOperType.kBoolOperSubtract:
                    return insideRings(a, p) && !insideRings(b, p);
                default:
                    return insideRings(both, p);
            }
        }

        /// <summary>
        /// Union, subtraction (a less b) or intersection of two sets of rings, where a point lies
        /// in a set when more of its solid rings than of its void rings hold it (as
        /// isPointInsideContour2 counts); the union counts the rings of both sets together, so
        /// void rings stay holes. The edges are cut where any other edge crosses them (rings of one
        /// set may overlap each other too);
        /// a piece with the result on one side only is kept, running with the result on its left,
        /// and the pieces are joined into rings: counterclockwise ones solid, clockwise ones holes.
        /// </summary>
        internal static DrxGeProfile booleanOperation(List<DrxGeRing> a, List<DrxGeRing> b, DrxBoolOperType type)
        {
            List<DrxGeRing> both = new List<DrxGeRing>(a);
            both.AddRange(b);
            List<UV[]> ea = orientedEdges(a), eb = orientedEdges(b);
            List<UV[]> all = new List<UV[]>(ea);
            all.AddRange(eb);
            List<UV[]> pieces = splitEdges(ea, all);
            pieces.AddRange(splitEdges(eb, all));
            List<UV[]> kept = new List<UV[]>();
            foreach (UV[] e in pieces)
            {
                UV d = e[1] - e[0];
                double len = d.GetLength();
                if (len <= kBoolTol)
                    continue;
                UV mid = new UV((e[0].U + e[1].U) * 0.5, (e[0].V + e[1].V) * 0.5);
                UV left = new UV(-d.V / len, d.U / len) * Math.Min(len * 0.25, 1e-4);
                bool inLeft = inResult(a, b, both, type, mid + left);
                bool inRight = inResult(a, b, both, type, mid - left);
                if (inLeft == inRight)
                    continue;
                UV[] piece = inLeft ? e : new UV[] { e[1], e[0] };
                bool seen = false;
                foreach (UV[] k in kept)
                    if (k[0].DistanceTo(piece[0]) <= kBoolTol * 10 && k[1].DistanceTo(piece[1]) <= kBoolTol * 10)
                    {
                        seen = true;
                        break;
                    }
                if (!seen)
                    kept.Add(piece);
            }
            return chainEdges(kept);
        }

        static DrxGeProfile chainEdges(List<UV[]> edges)
        {
            DrxGeProfile result = new DrxGeProfile();
            bool[] used = new bool[edges.Count];
            for (int s = 0; s < edges.Count; s++)
            {
                if (used[s])
                    continue;
                used[s] = true;
                List<UV> loop = new List<UV> { edges[s][0] };
                UV end = edges[s][1];
                bool closed = false;
                while (!closed)
                {
                    if (end.DistanceTo(loop[0]) <= kBoolTol * 10)
                    {
                        closed = true;
                        break;
                    }
                    int next = -1;
                    for (int i = 0; i < edges.Count && next < 0; i++)
                        if (!used[i] && edges[i][0].DistanceTo(end) <= kBoolTol * 10)
                            next = i;
                    if (next < 0)
                        break;
                    used[next] = true;
                    loop.Add(edges[next][0]);
                    end = edges[next][1];
                }
                if (!closed || loop.Count < 3)
                    continue;
                double area = 0.0;
                for (int i = 0; i < loop.Count; i++)
                    area += loop[i].U * loop[(i + 1) % loop.Count].V - loop[(i + 1) % loop.Count].U * loop[i].V;
                DrxGeRing ring = DrxGeRing.fromPoints(loop, area < 0);
                ring.joinCollinearSegments(false);
                if (result.addRing(ring) != ResultStatus.kOk)
                    ring.Dispose();
            }
            return result;
        }
    }
}
