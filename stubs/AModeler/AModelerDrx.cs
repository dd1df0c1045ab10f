// Stand-in for the native AModeler kernel's body building and body-to-body operations that the
// Drx family's DrxBody and the Rrx family's RrxBody call, over the structs in
// AModeler.cs. Plain: a body is a chain of lumps, each a list of planar faces with one edge loop
// (holes joined by bridge edges). Bodies of extruded planar profiles (every face horizontal or
// vertical) are united, subtracted, intersected, sectioned and merged as stacks of plan regions
// (SlabStack.cs, Clipper2); other bodies only as far as their extents allow.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Clipper2Lib;

namespace AModeler
{
    public static unsafe class Kernel
    {
        static T* alloc<T>() where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            return p;
        }

        /// <summary>A new face with one edge loop through the points; its area by Newell's formula.</summary>
        public static Face* newFace(IList<Point3d> loop)
        {
            Face* face = alloc<Face>();
            Edge* first = null, last = null;
            double nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                Point3d a = loop[i], b = loop[(i + 1) % loop.Count];
                nx += (a.y - b.y) * (a.z + b.z);
                ny += (a.z - b.z) * (a.x + b.x);
                nz += (a.x - b.x) * (a.y + b.y);
                Edge* e = alloc<Edge>();
                e->mVertex = alloc<Vertex>();
                e->mVertex->mPoint = a;
                if (first == null) first = e; else { last->mNext = e; last->mNextInLoop = e; last->mVertex->mNext = e->mVertex; }
                last = e;
            }
            if (last != null) last->mNextInLoop = first;
            face->mEdges = first;
            face->mdArea = 0.5 * Math.Sqrt(nx * nx + ny * ny + nz * nz);
            return face;
        }

        /// <summary>A new (one-lump) body of the given faces and volume.</summary>
        public static Body* newBody(IList<IntPtr> faces, double volume)
        {
            Body* body = alloc<Body>();
            Face* last = null;
            foreach (IntPtr f in faces)
            {
                Face* face = (Face*)f;
                if (last == null) body->mFaces = face; else last->mNext = face;
                last = face;
            }
            body->mdVolume = volume;
            return body;
        }

        /// <summary>The prism swept by the polygon along the vector.</summary>
        public static Body* extrusion(IList<Point3d> polygon, Vector3d vector)
        {
            if (polygon.Count < 3)
                return null;
            List<IntPtr> faces = new List<IntPtr>();
            List<Point3d> top = new List<Point3d>();
            foreach (Point3d p in polygon)
            {
                Point3d q = p; q.x += vector.x; q.y += vector.y; q.z += vector.z;
                top.Add(q);
            }
            Face* bottom = newFace(polygon);
            faces.Add((IntPtr)bottom);
            faces.Add((IntPtr)newFace(top));
            for (int i = 0; i < polygon.Count; i++)
            {
                int j = (i + 1) % polygon.Count;
                faces.Add((IntPtr)newFace(new[] { polygon[i], polygon[j], top[j], top[i] }));
            }
            // Volume: the polygon's vector area dotted with the sweep.
            double nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Point3d a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                nx += (a.y - b.y) * (a.z + b.z);
                ny += (a.z - b.z) * (a.x + b.x);
                nz += (a.x - b.x) * (a.y + b.y);
            }
            return newBody(faces, Math.Abs(0.5 * (nx * vector.x + ny * vector.y + nz * vector.z)));
        }

        public static void deleteFace(Face* face)
        {
            Edge* e = face->mEdges;
            while (e != null)
            {
                Edge* next = e->mNext;
                if (e->mVertex != null) Marshal.FreeHGlobal((IntPtr)e->mVertex);
                Marshal.FreeHGlobal((IntPtr)e);
                e = next;
            }
            Marshal.FreeHGlobal((IntPtr)face);
        }

        /// <summary>Frees a body chain.</summary>
        public static void deleteBody(Body* body)
        {
            while (body != null)
            {
                Body* next = body->mNext;
                Face* f = body->mFaces;
                while (f != null) { Face* nf = f->mNext; deleteFace(f); f = nf; }
                Marshal.FreeHGlobal((IntPtr)body);
                body = next;
            }
        }

        public static List<Point3d> facePoints(Face* face)
        {
            List<Point3d> points = new List<Point3d>();
            for (Edge* e = face->mEdges; e != null; e = e->mNext)
                points.Add(e->mVertex->mPoint);
            return points;
        }

        /// <summary>A copy of a body chain.</summary>
        public static Body* copyBody(Body* body)
        {
            Body* first = null, last = null;
            for (; body != null; body = body->mNext)
            {
                List<IntPtr> faces = new List<IntPtr>();
                for (Face* f = body->mFaces; f != null; f = f->mNext)
                {
                    Face* copy = newFace(facePoints(f));
                    copy->mdArea = f->mdArea;
                    faces.Add((IntPtr)copy);
                }
                Body* b = newBody(faces, body->mdVolume);
                b->mEntity = body->mEntity;
                if (first == null) first = b; else last->mNext = b;
                last = b;
            }
            return first;
        }

        /// <summary>All vertices of a body chain.</summary>
        public static List<Point3d> vertices(Body* body)
        {
            List<Point3d> points = new List<Point3d>();
            for (; body != null; body = body->mNext)
                for (Face* f = body->mFaces; f != null; f = f->mNext)
                    points.AddRange(facePoints(f));
            return points;
        }

        /// <summary>The extents of a body chain: min x, y, z, max x, y, z; null for no vertices.</summary>
        public static double[] extents(Body* body)
        {
            List<Point3d> points = vertices(body);
            if (points.Count == 0)
                return null;
            double[] r = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            foreach (Point3d p in points)
            {
                r[0] = Math.Min(r[0], p.x); r[1] = Math.Min(r[1], p.y); r[2] = Math.Min(r[2], p.z);
                r[3] = Math.Max(r[3], p.x); r[4] = Math.Max(r[4], p.y); r[5] = Math.Max(r[5], p.z);
            }
            return r;
        }

        /// <summary>The largest gap between the extents along an axis (negative when they overlap on every axis).</summary>
        public static double extentsGap(Body* a, Body* b)
        {
            double[] ea = extents(a), eb = extents(b);
            if (ea == null || eb == null)
                return double.MaxValue;
            double gap = double.MinValue;
            for (int i = 0; i < 3; i++)
                gap = Math.Max(gap, Math.Max(eb[i] - ea[i + 3], ea[i] - eb[i + 3]));
            return gap;
        }

        const double kTol = SlabStack.kTol;

        /// <summary>The body as a stack of slabs (SlabStack.of); null unless every face is horizontal or vertical.</summary>
        static SlabStack stack(Body* body)
        {
            List<(PathD, double, double)> faces = new List<(PathD, double, double)>();
            for (; body != null; body = body->mNext)
                for (Face* f = body->mFaces; f != null; f = f->mNext)
                {
                    PathD path = new PathD();
                    double zMin = double.MaxValue, zMax = double.MinValue;
                    foreach (Point3d p in facePoints(f)) { path.Add(new PointD(p.x, p.y)); zMin = Math.Min(zMin, p.z); zMax = Math.Max(zMax, p.z); }
                    faces.Add((path, zMin, zMax));
                }
            return SlabStack.of(faces);
        }

        /// <summary>
        /// The body of a stack: slabs with the same region are joined; at each height the faces
        /// where material ends (up) or starts (down), and each slab's side faces.
        /// </summary>
        static Body* build(SlabStack s)
        {
            s = s.joined();
            if (s == null)
                return null;
            List<double> levels = s.Levels;
            List<PathsD> regions = s.Regions;
            List<IntPtr> faces = new List<IntPtr>();
            double volume = 0.0;
            for (int k = 0; k < levels.Count; k++)
            {
                PathsD below = k > 0 ? regions[k - 1] : new PathsD(), above = k < regions.Count ? regions[k] : new PathsD();
                capFaces(faces, SlabStack.op(below, above, 1), levels[k], true);
                capFaces(faces, SlabStack.op(above, below, 1), levels[k], false);
                if (k == regions.Count)
                    continue;
                double z0 = levels[k], z1 = levels[k + 1];
                volume += Math.Abs(Clipper.Area(above)) * (z1 - z0);
                foreach (PathD path in above)
                    for (int i = 0; i < path.Count; i++)
                    {
                        PointD a = path[i], b = path[(i + 1) % path.Count];
                        faces.Add((IntPtr)newFace(new[] { point(a, z0), point(b, z0), point(b, z1), point(a, z1) }));
                    }
            }
            return newBody(faces, volume);
        }

        static Point3d point(PointD p, double z)
        {
            Point3d q = new Point3d();
            q.set(p.x, p.y, z);
            return q;
        }

        /// <summary>
        /// A face per outer boundary of the region at height z, its holes joined to it by bridge
        /// edges; counter-clockwise seen from above for an upward face.
        /// </summary>
        static void capFaces(List<IntPtr> faces, PathsD region, double z, bool up)
        {
            if (Math.Abs(Clipper.Area(region)) < kTol)
                return;
            foreach (PathsD part in SlabStack.parts(region))
            {
                List<Point3d> loop = new List<Point3d>();
                List<bool> bridges = new List<bool>();
                foreach (PointD p in part[0]) { loop.Add(point(p, z)); bridges.Add(false); }
                for (int j = 1; j < part.Count; j++)
                {
                    // The hole enters the loop after the outer boundary's last corner: a bridge to
                    // the hole's first corner, round the hole, and back.
                    PathD hole = part[j];
                    int at = loop.Count;
                    bridges[at - 1] = true;
                    foreach (PointD p in hole) { loop.Add(point(p, z)); bridges.Add(false); }
                    loop.Add(point(hole[0], z)); bridges.Add(true);
                    loop.Add(loop[at - 1]); bridges.Add(false);
                }
                if (!up) { loop.Reverse(); bridges.Reverse(); bridges.Add(bridges[0]); bridges.RemoveAt(0); }
                Face* face = newFace(loop);
                int n = 0;
                for (Edge* e = face->mEdges; e != null; e = e->mNext, n++)
                    if (bridges[n]) e->mEntity.setFlags(Entity.kBridgeFlag);
                faces.Add((IntPtr)face);
            }
        }

        /// <summary>
        /// The boolean operation of a with b (0 unite, 1 subtract, 2 intersect), in place of a.
        /// Bodies of extruded planar profiles are combined slab by slab as plan regions; for
        /// others a union chains b's lumps to a's, and intersecting bodies whose extents do not
        /// meet gives nothing, otherwise a is kept as it is.
        /// </summary>
        public static Body* boolOper(Body* a, Body* b, int type)
        {
            SlabStack sa = stack(a), sb = b == null ? null : stack(b);
            if (sa != null && sb != null)
            {
                Body* result = build(SlabStack.combine(sa, sb, type));
                deleteBody(a);
                return result;
            }
            if (type == 0)
                return unite(a, b);
            if (type == 2 && (b == null || extentsGap(a, b) >= 0.0))
            {
                deleteBody(a);
                return null;
            }
            return a;
        }

        /// <summary>
        /// Sections the body by the plane (through origin, with normal), keeping the part below
        /// it. A stack is cut exactly by a horizontal or vertical plane; otherwise the body
        /// goes when every corner lies above and stays whole when one lies below.
        /// </summary>
        public static Body* section(Body* body, Point3d origin, Vector3d normal)
        {
            SlabStack s = stack(body);
            if (s != null && (Math.Abs(normal.z) < kTol || Math.Abs(normal.x) + Math.Abs(normal.y) < kTol))
            {
                double[] e = extents(body);
                double size = 2.0 * (Math.Abs(e[0]) + Math.Abs(e[1]) + Math.Abs(e[3]) + Math.Abs(e[4]) + Math.Abs(origin.x) + Math.Abs(origin.y)) + 1.0;
                SlabStack keep = new SlabStack();
                if (Math.Abs(normal.z) >= kTol)
                {
                    // Below a horizontal plane (above when the normal points down).
                    keep.Levels.Add(normal.z > 0 ? e[2] : Math.Min(origin.z, e[5]));
                    keep.Levels.Add(normal.z > 0 ? Math.Max(origin.z, e[2]) : e[5]);
                    keep.Regions.Add(new PathsD { Clipper.MakePath(new[] { -size, -size, size, -size, size, size, -size, size }) });
                }
                else
                {
                    // Behind a vertical plane: the half plane against the normal, as a large square.
                    double nl = Math.Sqrt(normal.x * normal.x + normal.y * normal.y);
                    double nx = normal.x / nl, ny = normal.y / nl, tx = -ny * size, ty = nx * size;
                    PathD half = new PathD { new PointD(origin.x + tx, origin.y + ty), new PointD(origin.x - tx, origin.y - ty),
                        new PointD(origin.x - tx - nx * size, origin.y - ty - ny * size), new PointD(origin.x + tx - nx * size, origin.y + ty - ny * size) };
                    keep.Levels.Add(e[2]);
                    keep.Levels.Add(e[5]);
                    keep.Regions.Add(new PathsD { half });
                }
                Body* result = build(SlabStack.combine(s, keep, 2));
                deleteBody(body);
                return result;
            }
            foreach (Point3d p in vertices(body))
                if ((p.x - origin.x) * normal.x + (p.y - origin.y) * normal.y + (p.z - origin.z) * normal.z < 0.0)
                    return body;
            deleteBody(body);
            return null;
        }

        /// <summary>
        /// Interference: 2 where the bodies share volume (for stacks, their common part; else
        /// where their extents overlap), 1 touching (extents within tol), 0 apart.
        /// </summary>
        public static int interfere(Body* a, Body* b, double tol)
        {
            if (a == null || b == null)
                return 0;
            double gap = extentsGap(a, b);
            if (gap > tol)
                return 0;
            SlabStack sa = stack(a), sb = stack(b);
            if (sa != null && sb != null)
                return SlabStack.combine(sa, sb, 2).volume() > kTol ? 2 : 1;
            return gap >= -tol ? 1 : 2;
        }

        /// <summary>
        /// Merges a stack's coplanar faces and edges: the body is built anew from its slabs
        /// (faces split at heights or along lines join again); other bodies stay as they are.
        /// </summary>
        public static void merge(Body* body)
        {
            SlabStack s = stack(body);
            Body* merged = s == null ? null : build(s);
            if (merged == null)
                return;
            Body* rest = body->mNext;
            body->mNext = null;
            Face* old = body->mFaces;
            body->mFaces = merged->mFaces;
            body->mdVolume = merged->mdVolume;
            merged->mFaces = old;
            deleteBody(merged);
            deleteBody(rest);
        }

        /// <summary>Appends the lumps of b (copied) to the chain a.</summary>
        public static Body* unite(Body* a, Body* b)
        {
            Body* copy = copyBody(b);
            if (a == null) return copy;
            Body* last = a;
            while (last->mNext != null) last = last->mNext;
            last->mNext = copy;
            return a;
        }
    }
}
