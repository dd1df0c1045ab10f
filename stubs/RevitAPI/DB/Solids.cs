// Revit API stand-in: Autodesk.Revit.DB solids, faces and edges as plain polyhedra
// (planar polygon faces, straight edges), and GeometryElement/GeometryInstance. Solids of
// extruded planar profiles convert to and from slab stacks (stubs/AModeler/SlabStack.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AModeler;
using Clipper2Lib;

namespace Autodesk.Revit.DB
{
    public partial class Edge : GeometryObject
    {
        internal Curve mCurve;
        internal Face mFace0, mFace1;
        internal Edge(Curve c, Face f) { mCurve = c; mFace0 = f; }
        public Curve AsCurve() => mCurve;
        public Curve AsCurveFollowingFace(Face f) => mCurve;
        public double ApproximateLength => mCurve.Length;
        public XYZ Evaluate(double p) => mCurve.Evaluate(p, true);
        public IList<XYZ> Tessellate() => mCurve.Tessellate();
        public Reference Reference => null;
    }

    /// <summary>
    /// A face: one or more closed polygons in a plane (the first is the outer one), with the
    /// curves of its loops where they are known (an extruded arc's). A curved face (a cylinder's
    /// side) stands on its planar facets, which its solid holds, and measures through them.
    /// </summary>
    public abstract partial class Face : GeometryObject
    {
        internal List<List<XYZ>> mLoops = new List<List<XYZ>>();
        internal List<List<Curve>> mCurves;
        internal List<Face> mFacets;
        internal Face mWhole;
        internal XYZ mNormal = XYZ.BasisZ, mOrigin = XYZ.Zero, mXVec = XYZ.BasisX, mYVec = XYZ.BasisY;
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
        public Reference Reference { get; internal set; }
        internal void SetLoops(List<List<XYZ>> loops)
        {
            mLoops = loops;
            var pts = loops[0];
            XYZ n = XYZ.Zero;
            // About the first corner, so that a face across an axis gets its normal exactly along it.
            for (int i = 0; i < pts.Count; i++) n = n + (pts[i] - pts[0]).CrossProduct(pts[(i + 1) % pts.Count] - pts[0]);
            mNormal = n.IsZeroLength() ? XYZ.BasisZ : n.Normalize();
            mOrigin = pts[0];
            mXVec = (pts.Count > 1 ? pts[1] - pts[0] : XYZ.BasisX).Normalize();
            mYVec = mNormal.CrossProduct(mXVec);
        }
        UV ToUV(XYZ p) { XYZ d = p - mOrigin; return new UV(d.DotProduct(mXVec), d.DotProduct(mYVec)); }
        static double LoopArea(IList<UV> l) { double a = 0; for (int i = 0; i < l.Count; i++) a += l[i].CrossProduct(l[(i + 1) % l.Count]); return a / 2; }
        public double Area
        {
            get
            {
                if (mFacets != null) return mFacets.Sum(f => f.Area);
                double outer = Math.Abs(LoopArea(mLoops[0].Select(ToUV).ToList()));
                return outer - mLoops.Skip(1).Sum(l => Math.Abs(LoopArea(l.Select(ToUV).ToList())));
            }
        }
        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var r = new EdgeArrayArray();
                if (mCurves != null)
                {
                    foreach (var l in mCurves) { var ea = new EdgeArray(); foreach (var c in l) ea.Append(new Edge(c, this)); r.Append(ea); }
                    return r;
                }
                foreach (var l in mLoops)
                {
                    var ea = new EdgeArray();
                    for (int i = 0; i < l.Count; i++) if (!l[i].IsAlmostEqualTo(l[(i + 1) % l.Count])) ea.Append(new Edge(Line.CreateBound(l[i], l[(i + 1) % l.Count]), this));
                    r.Append(ea);
                }
                return r;
            }
        }
        public XYZ Evaluate(UV p) => mOrigin + mXVec * p.U + mYVec * p.V;
        public XYZ ComputeNormal(UV p) => mNormal;
        public BoundingBoxUV GetBoundingBox()
        {
            var uv = mLoops[0].Select(ToUV).ToList();
            return new BoundingBoxUV(uv.Min(p => p.U), uv.Min(p => p.V), uv.Max(p => p.U), uv.Max(p => p.V));
        }
        public IntersectionResult Project(XYZ p)
        {
            UV uv = ToUV(p);
            if (!IsInside(uv)) return null;
            return new IntersectionResult { UVPoint = uv, XYZPoint = Evaluate(uv), Distance = Math.Abs((p - mOrigin).DotProduct(mNormal)) };
        }
        /// <summary>Point in the outer loop and in none of the holes (even-odd over all loops), or on an edge.</summary>
        public bool IsInside(UV p)
        {
            bool inside = false;
            foreach (var l in mLoops)
            {
                var uv = l.Select(ToUV).ToList();
                for (int i = 0, j = uv.Count - 1; i < uv.Count; j = i++)
                {
                    UV e = uv[i] - uv[j], d = p - uv[j];
                    double t = e.DotProduct(e) > 0 ? Math.Max(0, Math.Min(1, d.DotProduct(e) / e.DotProduct(e))) : 0;
                    if ((d - e * t).GetLength() < 1e-9) return true;
                }
                for (int i = 0, j = uv.Count - 1; i < uv.Count; j = i++)
                    if ((uv[i].V > p.V) != (uv[j].V > p.V) && p.U < (uv[j].U - uv[i].U) * (p.V - uv[i].V) / (uv[j].V - uv[i].V) + uv[i].U) inside = !inside;
            }
            return inside;
        }
        public bool IsInside(UV p, out IntersectionResult r) { r = IsInside(p) ? new IntersectionResult { UVPoint = p, XYZPoint = Evaluate(p) } : null; return r != null; }
        public SetComparisonResult Intersect(Curve c) => Intersect(c, out _);
        public SetComparisonResult Intersect(Curve c, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var pts = c.Tessellate();
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                double d0 = (pts[i] - mOrigin).DotProduct(mNormal), d1 = (pts[i + 1] - mOrigin).DotProduct(mNormal);
                if (d0 * d1 > 0 || d0 == d1) continue;
                XYZ p = pts[i] + (pts[i + 1] - pts[i]) * (d0 / (d0 - d1));
                UV uv = ToUV(p);
                if (IsInside(uv)) results.Append(new IntersectionResult { XYZPoint = p, UVPoint = uv });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
        public Mesh Triangulate() => Triangulate(0);
        public Mesh Triangulate(double detail)
        {
            var m = new Mesh();
            if (mFacets != null)
            {
                foreach (var f in mFacets) { var t = f.Triangulate(detail); m.mTriangles.AddRange(t.mTriangles); m.mVertices.AddRange(t.mVertices); }
                return m;
            }
            var l = mLoops[0];
            for (int i = 1; i + 1 < l.Count; i++) { m.mTriangles.Add(new MeshTriangle(l[0], l[i], l[i + 1])); }
            m.mVertices.AddRange(l);
            return m;
        }
    }

    public partial class PlanarFace : Face
    {
        internal PlanarFace(List<List<XYZ>> loops) { SetLoops(loops); }
        public XYZ FaceNormal => mNormal;
        public XYZ Normal => mNormal;
        public XYZ Origin => mOrigin;
        public XYZ XVector => mXVec;
        public XYZ YVector => mYVec;
    }
    /// <summary>An extruded arc's side: its loop the arc, the line up its end, the arc back on top and the line down.</summary>
    public partial class CylindricalFace : Face
    {
        internal CylindricalFace(List<Curve> loop, List<Face> facets)
        {
            var arc = (Arc)loop[0];
            var pts = arc.Tessellate();
            XYZ off = loop[1].GetEndPoint(1) - loop[1].GetEndPoint(0);
            SetLoops(new List<List<XYZ>> { pts.Concat(pts.Reverse().Select(p => p + off)).ToList() });
            mCurves = new List<List<Curve>> { loop };
            mFacets = facets;
            facets.ForEach(f => f.mWhole = this);
            Axis = off.Normalize();
            mOrigin = arc.Center;
            mRadius = new[] { arc.XDirection * arc.Radius, arc.YDirection * arc.Radius };
        }
        public XYZ Axis { get; internal set; } = XYZ.BasisZ;
        public XYZ Origin => mOrigin;
    }

    public partial class Mesh : GeometryObject
    {
        internal readonly List<XYZ> mVertices = new List<XYZ>();
        internal readonly List<MeshTriangle> mTriangles = new List<MeshTriangle>();
        public int NumTriangles => mTriangles.Count;
        public MeshTriangle get_Triangle(int i) => mTriangles[i];
    }
    public partial class MeshTriangle
    {
        readonly XYZ[] mV;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { mV = new[] { a, b, c }; }
        public XYZ get_Vertex(int i) => mV[i];
    }

    /// <summary>A closed polyhedron.</summary>
    public partial class Solid : GeometryObject
    {
        internal readonly List<Face> mFaces = new List<Face>();
        /// <summary>The faces, a curved face once in place of its facets.</summary>
        public FaceArray Faces { get { var a = new FaceArray(); foreach (var f in mFaces) if (f.mWhole == null) a.Append(f); else if (f.mWhole.mFacets[0] == f) a.Append(f.mWhole); return a; } }
        public EdgeArray Edges { get { var a = new EdgeArray(); foreach (Face f in Faces) foreach (var l in f.EdgeLoops) foreach (var e in l) a.Append(e); return a; } }
        public double SurfaceArea => mFaces.Sum(f => f.Area);
        /// <summary>Divergence theorem over the triangulated faces.</summary>
        public double Volume
        {
            get
            {
                double v = 0;
                foreach (var f in mFaces)
                    for (int k = 0; k < f.mLoops.Count; k++)
                    {
                        // A hole counts against its face's outer loop, whichever way it turns.
                        var l = f.mLoops[k];
                        double c = 0; XYZ n = XYZ.Zero;
                        for (int i = 1; i + 1 < l.Count; i++) { c += l[0].DotProduct(l[i].CrossProduct(l[i + 1])) / 6; n = n + (l[i] - l[0]).CrossProduct(l[i + 1] - l[0]); }
                        v += k == 0 || n.DotProduct(f.mNormal) < 0 ? c : -c;
                    }
                return Math.Abs(v);
            }
        }
        public BoundingBoxXYZ GetBoundingBox()
        {
            var pts = mFaces.SelectMany(f => f.mLoops.SelectMany(l => l)).ToList();
            if (pts.Count == 0) return new BoundingBoxXYZ();
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }
        internal static Solid Extrude(IList<CurveLoop> loops, XYZ dir, double dist)
        {
            var s = new Solid();
            var rings = loops.Select(l => l.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList()).ToList();
            XYZ off = dir.Normalize() * dist;
            var up = Transform.CreateTranslation(off);
            var bottom = rings.Select(r => r.AsEnumerable().Reverse().ToList()).ToList();
            var top = rings.Select(r => r.Select(p => p + off).ToList()).ToList();
            s.mFaces.Add(new PlanarFace(bottom) { mCurves = loops.Select(l => l.Select(c => c.CreateReversed()).Reverse().ToList()).ToList() });
            s.mFaces.Add(new PlanarFace(top) { mCurves = loops.Select(l => l.Select(c => c.CreateTransformed(up)).ToList()).ToList() });
            for (int k = 0; k < rings.Count; k++)
            {
                var r = rings[k];
                int i = 0;
                foreach (var c in loops[k])
                    AddSides(s, r, ref i, c.Tessellate().Count - 1, c, off);
            }
            return s;
        }
        public Solid CreateTransformed(Transform t)
        {
            var s = new Solid();
            List<List<Curve>> Moved(List<List<Curve>> curves) => curves?.Select(l => l.Select(c => c.CreateTransformed(t)).ToList()).ToList();
            foreach (var f in mFaces) s.mFaces.Add(new PlanarFace(f.mLoops.Select(l => l.Select(t.OfPoint).ToList()).ToList()) { mCurves = Moved(f.mCurves), MaterialElementId = f.MaterialElementId });
            foreach (var f in mFaces.Where(f => f.mWhole?.mFacets[0] == f))
                new CylindricalFace(Moved(f.mWhole.mCurves)[0], f.mWhole.mFacets.Select(x => s.mFaces[mFaces.IndexOf(x)]).ToList()) { MaterialElementId = f.mWhole.MaterialElementId };
            // A move keeps the boxes a solid is made of.
            if (mBoxes != null && t.BasisX.IsAlmostEqualTo(XYZ.BasisX) && t.BasisY.IsAlmostEqualTo(XYZ.BasisY) && t.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                s.mBoxes = mBoxes.Select(b => new[] { b[0] + t.Origin, b[1] + t.Origin }).ToList();
            return s;
        }

        /// <summary>The disjoint axis-aligned boxes (min, max) a solid cut from boxes is made of.</summary>
        internal List<XYZ[]> mBoxes;
        /// <summary>
        /// The axis-aligned boxes the solid is made of: those it was cut into, or the solid itself
        /// when it is one box (six faces across the axes filling its bounding box); else null.
        /// </summary>
        internal List<XYZ[]> Boxes()
        {
            if (mBoxes != null || mFaces.Count != 6) return mBoxes;
            var b = GetBoundingBox();
            XYZ d = b.Max - b.Min;
            bool axes = mFaces.All(f => Math.Abs(Math.Abs(f.mNormal.X) + Math.Abs(f.mNormal.Y) + Math.Abs(f.mNormal.Z) - 1) < 1e-9);
            return axes && Math.Abs(Volume - d.X * d.Y * d.Z) < 1e-9 * Math.Max(1, d.X * d.Y * d.Z) ? new List<XYZ[]> { new[] { b.Min, b.Max } } : null;
        }
        /// <summary>The solid of disjoint boxes: the parts of their faces that no other box covers.</summary>
        internal static Solid FromBoxes(List<XYZ[]> boxes)
        {
            var s = new Solid { mBoxes = boxes };
            for (int i = 0; i < boxes.Count; i++)
                for (int axis = 0; axis < 3; axis++)
                    foreach (int side in new[] { 0, 1 })
                    {
                        // The face as a flat box; what boxes on its other side cover is cut away.
                        XYZ[] face = { boxes[i][0], boxes[i][1] };
                        face[1 - side] = With(face[1 - side], axis, Get(boxes[i][side], axis));
                        var rest = new List<XYZ[]> { face };
                        for (int j = 0; j < boxes.Count; j++)
                            if (j != i && Math.Abs(Get(boxes[j][1 - side], axis) - Get(face[0], axis)) < 1e-9)
                                rest = rest.SelectMany(r => Subtract(r, new[] { With(boxes[j][0], axis, Get(face[0], axis)), With(boxes[j][1], axis, Get(face[0], axis)) }, axis)).ToList();
                        foreach (var r in rest) s.mFaces.Add(new PlanarFace(new List<List<XYZ>> { Rectangle(r, axis, side == 1) }));
                    }
            return s;
        }
        /// <summary>The solid as a stack of slabs (stubs/AModeler/SlabStack.cs); null unless every face is horizontal or vertical.</summary>
        internal SlabStack Stack()
            => SlabStack.of(mFaces.SelectMany(f => f.mLoops).Where(l => l.Count > 0).Select(l => (new PathD(l.Select(p => new PointD(p.X, p.Y))), l.Min(p => p.Z), l.Max(p => p.Z))));
        /// <summary>The arcs in the loops of the solid's horizontal faces.</summary>
        internal List<Arc> Arcs() => mFaces.Where(f => f.mCurves != null).SelectMany(f => f.mCurves.SelectMany(l => l.OfType<Arc>())).Where(a => a.Normal.CrossProduct(XYZ.BasisZ).IsZeroLength()).ToList();
        /// <summary>
        /// The solid of a stack: at each height the faces (with their holes) where material ends
        /// (up) or starts (down), and each slab's side faces; no faces for an empty stack. Where a
        /// ring's corners follow one of the arcs (the tessellated arcs of the solids the stack was
        /// made of), its loop has that arc again and the side along it is one curved face.
        /// </summary>
        internal static Solid FromStack(SlabStack stack) => FromStack(stack, null);
        internal static Solid FromStack(SlabStack stack, List<Arc> arcs)
        {
            var s = new Solid();
            stack = stack.joined();
            for (int k = 0; stack != null && k < stack.Levels.Count; k++)
            {
                double z = stack.Levels[k];
                PathsD below = k > 0 ? stack.Regions[k - 1] : new PathsD(), above = k < stack.Regions.Count ? stack.Regions[k] : new PathsD();
                foreach (bool up in new[] { true, false })
                    foreach (var part in SlabStack.parts(SlabStack.op(up ? below : above, up ? above : below, 1)))
                    {
                        var rings = part.Select((l, i) => Ring(l, z, (i == 0) == up)).ToList();
                        var runs = rings.Select(r => ArcRuns(r, arcs)).ToList();
                        s.mFaces.Add(new PlanarFace(rings) { mCurves = runs.Any(l => l.Any(c => c is Arc)) ? runs : null });
                    }
                if (k == stack.Regions.Count) continue;
                XYZ height = new XYZ(0, 0, stack.Levels[k + 1] - z);
                foreach (var part in SlabStack.parts(above))
                    for (int i = 0; i < part.Count; i++)
                    {
                        var r = Ring(part[i], z, i == 0);
                        int j = 0;
                        var edges = new List<int>();
                        var curves = ArcRuns(r, arcs, edges);
                        for (int m = 0; m < curves.Count; m++)
                            AddSides(s, r, ref j, edges[m], curves[m], height);
                    }
            }
            return s;
        }
        /// <summary>
        /// The side faces up by off along curve c, over the given number of edges of ring r from i
        /// on (i moves past them): a planar face per edge, and along an arc one curved face on them.
        /// </summary>
        static void AddSides(Solid s, List<XYZ> r, ref int i, int edges, Curve c, XYZ off)
        {
            var facets = new List<Face>();
            for (int n = edges; n > 0; n--, i++)
            {
                XYZ a = r[i], b = r[(i + 1) % r.Count];
                facets.Add(new PlanarFace(new List<List<XYZ>> { new List<XYZ> { a, b, b + off, a + off } }));
            }
            s.mFaces.AddRange(facets);
            if (c is Arc && facets.Count > 1)
                new CylindricalFace(new List<Curve> { c, Line.CreateBound(c.GetEndPoint(1), c.GetEndPoint(1) + off), c.CreateTransformed(Transform.CreateTranslation(off)).CreateReversed(), Line.CreateBound(c.GetEndPoint(0) + off, c.GetEndPoint(0)) }, facets);
        }
        /// <summary>
        /// The ring's edges as curves (the ring turned first to start where a run starts): a run
        /// of edges that are neighbouring chords of one of the arcs' tessellation is the arc
        /// between the run's ends (the arc's own end points where they are the run's); the other
        /// edges lines. edges, where given, takes the number of the ring's edges each curve runs over.
        /// </summary>
        static List<Curve> ArcRuns(List<XYZ> r, List<Arc> arcs, List<int> edges = null)
        {
            int n = r.Count;
            Arc[] on = new Arc[n];
            for (int j = 0; arcs != null && j < n; j++)
                foreach (var arc in arcs)
                {
                    var pts = arc.Tessellate();
                    XYZ lift = new XYZ(0, 0, r[j].Z - arc.Center.Z);
                    int ia = pts.ToList().FindIndex(p => (p + lift).IsAlmostEqualTo(r[j], 1e-5)), ib = pts.ToList().FindIndex(p => (p + lift).IsAlmostEqualTo(r[(j + 1) % n], 1e-5));
                    if (ia >= 0 && ib >= 0 && Math.Abs(ia - ib) == 1) { on[j] = arc; break; }
                }
            int first = Enumerable.Range(0, n).FirstOrDefault(j => on[j] == null || on[j] != on[(j + n - 1) % n]);
            var turned = r.Skip(first).Concat(r.Take(first)).ToList();
            r.Clear(); r.AddRange(turned);
            on = on.Skip(first).Concat(on.Take(first)).ToArray();
            var curves = new List<Curve>();
            for (int j = 0; j < n; j++)
            {
                int e = j;
                while (on[j] != null && e + 1 < n && on[e + 1] == on[j]) e++;
                edges?.Add(e - j + 1);
                if (on[j] == null) { curves.Add(Line.CreateBound(r[j], r[(j + 1) % n])); continue; }
                Arc arc = on[j];
                XYZ lift = new XYZ(0, 0, r[j].Z - arc.Center.Z);
                XYZ Snap(XYZ p) => new[] { arc.GetEndPoint(0) + lift, arc.GetEndPoint(1) + lift }.FirstOrDefault(q => q.IsAlmostEqualTo(p, 1e-5)) ?? p;
                XYZ a = Snap(r[j]), b = Snap(r[(e + 1) % n]);
                if (e == j)
                    curves.Add(Line.CreateBound(a, b));
                else if (a.IsAlmostEqualTo(arc.GetEndPoint(0) + lift) && b.IsAlmostEqualTo(arc.GetEndPoint(1) + lift))
                    curves.Add(arc.CreateTransformed(Transform.CreateTranslation(lift)));
                else if (a.IsAlmostEqualTo(arc.GetEndPoint(1) + lift) && b.IsAlmostEqualTo(arc.GetEndPoint(0) + lift))
                    curves.Add(arc.CreateTransformed(Transform.CreateTranslation(lift)).CreateReversed());
                else
                    curves.Add(Arc.Create(a, b, r[(j + e + 1) / 2]));
                j = e;
            }
            return curves;
        }
        /// <summary>The plan loop at height z, counter-clockwise seen from above when positive.</summary>
        static List<XYZ> Ring(PathD loop, double z, bool positive)
        {
            var r = loop.Select(p => new XYZ(p.x, p.y, z)).ToList();
            if (Clipper.IsPositive(loop) != positive) r.Reverse();
            return r;
        }
        /// <summary>The two boxes share a face (or part of one).</summary>
        internal static bool Touch(XYZ[] p, XYZ[] q)
        {
            var overlaps = Enumerable.Range(0, 3).Select(k => Math.Min(Get(p[1], k), Get(q[1], k)) - Math.Max(Get(p[0], k), Get(q[0], k))).ToList();
            return overlaps.All(o => o > -1e-9) && overlaps.Count(o => o > 1e-9) >= 2;
        }
        static double Get(XYZ p, int axis) => axis == 0 ? p.X : axis == 1 ? p.Y : p.Z;
        static XYZ With(XYZ p, int axis, double v) => new XYZ(axis == 0 ? v : p.X, axis == 1 ? v : p.Y, axis == 2 ? v : p.Z);
        /// <summary>The corners of a flat box across the axis, counter-clockwise seen from its outer side.</summary>
        static List<XYZ> Rectangle(XYZ[] r, int axis, bool positive)
        {
            int u = (axis + 1) % 3, v = (axis + 2) % 3;
            XYZ P(int a, int b) { var p = r[0]; p = With(p, u, Get(r[a], u)); return With(p, v, Get(r[b], v)); }
            var pts = new List<XYZ> { P(0, 0), P(1, 0), P(1, 1), P(0, 1) };
            if (!positive) pts.Reverse();
            return pts;
        }
        /// <summary>Box a less box b (boxes as min, max), as disjoint boxes; flat boxes keep their flat axis.</summary>
        internal static IEnumerable<XYZ[]> Subtract(XYZ[] a, XYZ[] b, int flatAxis = -1)
        {
            for (int k = 0; k < 3; k++)
                if (k != flatAxis && (Get(b[0], k) >= Get(a[1], k) - 1e-9 || Get(b[1], k) <= Get(a[0], k) + 1e-9)) { yield return a; yield break; }
            XYZ min = a[0], max = a[1];
            for (int k = 0; k < 3; k++)
            {
                if (k == flatAxis) continue;
                if (Get(b[0], k) > Get(min, k) + 1e-9) { yield return new[] { min, With(max, k, Get(b[0], k)) }; min = With(min, k, Get(b[0], k)); }
                if (Get(b[1], k) < Get(max, k) - 1e-9) { yield return new[] { With(min, k, Get(b[1], k)), max }; max = With(max, k, Get(b[1], k)); }
            }
        }
    }

    public static partial class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profile, XYZ direction, double distance) => Solid.Extrude(profile, direction, distance);
    }

    public static partial class SolidUtils
    {
        public static Solid CreateTransformed(Solid s, Transform t) => s.CreateTransformed(t);
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> mObjects = new List<GeometryObject>();
        internal GeometryElement(params GeometryObject[] objs) { mObjects.AddRange(objs.Where(o => o != null)); mObjects.ForEach(o => o.IsElementGeometry = true); }
        public GeometryElement GetTransformed(Transform t)
            => new GeometryElement(mObjects.Select(o => o is Solid s ? s.CreateTransformed(t) : o is Curve c ? (GeometryObject)c.CreateTransformed(t) : o).ToArray());
        public IEnumerator<GeometryObject> GetEnumerator() => mObjects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mObjects.GetEnumerator();
        internal IEnumerable<XYZ> Points()
        {
            foreach (var o in mObjects)
            {
                if (o is Solid s) foreach (var f in s.mFaces) foreach (var l in f.mLoops) foreach (var p in l) yield return p;
                if (o is Curve c) foreach (var p in c.Tessellate()) yield return p;
                if (o is GeometryInstance gi) foreach (var p in gi.GetInstanceGeometry().Points()) yield return p;
            }
        }
    }

    public partial class GeometryInstance : GeometryObject
    {
        internal GeometryElement mSymbolGeometry;
        internal GeometryInstance(GeometryElement symbolGeometry, Transform t) { mSymbolGeometry = symbolGeometry; Transform = t; }
        public Transform Transform { get; }
        public GeometryElement SymbolGeometry => mSymbolGeometry;
        public GeometryElement GetSymbolGeometry() => mSymbolGeometry;
        public GeometryElement GetInstanceGeometry() => mSymbolGeometry.GetTransformed(Transform);
        public GeometryElement GetInstanceGeometry(Transform t) => mSymbolGeometry.GetTransformed(t.Multiply(Transform));
    }
}
