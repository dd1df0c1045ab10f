// Stand-in for the native AModeler kernel's body building and body-to-body operations that the
// Drx family's DrxBody calls (part 005), over the structs in AModeler.cs. Plain: a body is a chain
// of lumps, each a list of planar faces with one edge loop; the kernel's solid booleans are not
// reproduced: a union chains the lumps, and subtraction, intersection and sectioning keep a body
// only as far as its extents allow (an intersection of bodies whose extents do not meet is empty).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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

        /// <summary>
        /// The boolean operation of a with b (0 unite, 1 subtract, 2 intersect), in place of a.
        /// Unite appends b's lumps (copied) to a's chain; intersecting bodies whose extents do not
        /// meet gives nothing; otherwise a is kept as it is (no solid boolean in the stand-in).
        /// </summary>
        public static Body* boolOper(Body* a, Body* b, int type)
        {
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
        /// Sections the body by the plane (through origin, with normal), keeping the part below it:
        /// nothing when every corner lies above, the body as it is otherwise.
        /// </summary>
        public static Body* section(Body* body, Point3d origin, Vector3d normal)
        {
            foreach (Point3d p in vertices(body))
                if ((p.x - origin.x) * normal.x + (p.y - origin.y) * normal.y + (p.z - origin.z) * normal.z < 0.0)
                    return body;
            deleteBody(body);
            return null;
        }

        /// <summary>Interference by extents: 0 apart (gap over tol), 1 touching (within tol), 2 overlapping.</summary>
        public static int interfere(Body* a, Body* b, double tol)
        {
            if (a == null || b == null)
                return 0;
            double gap = extentsGap(a, b);
            return gap > tol ? 0 : gap >= -tol ? 1 : 2;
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
