// Stand-in for the native AModeler solid kernel that the *Body classes reach through Module1:
// unmanaged structs (Body, Face, Edge, Vertex, Entity, Point3d, Vector3d, Plane) linked by pointers,
// as the decompiled code walks them. Bodies are plain polyhedra built from polygons (createFromPolygons);
// area, volume and validity are computed. Every entity starts with an Entity header, so that
// pointer casts between Entity* and Face*/Edge*/Body* hold as in the native kernel.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AModeler
{
    public unsafe struct Entity
    {
        public const int kBridgeFlag = 1;
        public Entity* mNext;
        public int mFlags;
        public Entity* getNext() => mNext;
        public void setFlags(int flags) => mFlags |= flags;
        public void clearFlags(int flags) => mFlags &= ~flags;
        public bool isFlagSet(int flags) => (mFlags & flags) != 0;
        internal static T* Alloc<T>() where T : unmanaged
        {
            var p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default(T);
            return p;
        }
    }

    public unsafe struct Point3d
    {
        public double x, y, z;
        public void set(double a, double b, double c) { x = a; y = b; z = c; }
        public double distanceTo(Point3d* p) => Math.Sqrt((x - p->x) * (x - p->x) + (y - p->y) * (y - p->y) + (z - p->z) * (z - p->z));
    }

    public unsafe struct Vector3d
    {
        public double x, y, z;
        public void set(double a, double b, double c) { x = a; y = b; z = c; }
        public double length() => Math.Sqrt(x * x + y * y + z * z);
        public double distanceTo(Vector3d* p) => Math.Sqrt((x - p->x) * (x - p->x) + (y - p->y) * (y - p->y) + (z - p->z) * (z - p->z));
    }

    /// <summary>Plane through mPoint with normal mNormal.</summary>
    public unsafe struct Plane
    {
        public Point3d mPoint;
        public Vector3d mNormal;
        public double distanceTo(Point3d* p) => mNormal.x * (p->x - mPoint.x) + mNormal.y * (p->y - mPoint.y) + mNormal.z * (p->z - mPoint.z);
    }

    public unsafe struct Vertex
    {
        public Entity mEntity;
        public Point3d mPoint;
        public Point3d* getPoint() { fixed (Point3d* p = &mPoint) return p; }
    }

    /// <summary>An edge of a face loop: mNext runs round the face's loop, mNextInLoop to the partner edge.</summary>
    public unsafe struct Edge
    {
        public Entity mEntity;
        public Vertex* mVertex;
        public Edge* mPartner;
        public Entity* getNext() => mEntity.mNext;
        public Entity* getNextInLoop() => (Entity*)mPartner;
        public Vertex* getVertex() => mVertex;
        /// <summary>An edge without a partner: the body is open there.</summary>
        public bool getMissing() => mPartner == null;
    }

    public unsafe struct Face
    {
        public Entity mEntity;
        public Edge* mEdges;
        public Plane mPlane;
        public Entity* getNext() => mEntity.mNext;
        public Edge* getEdges() => mEdges;
        public Plane* getPlane() { fixed (Plane* p = &mPlane) return p; }
        /// <summary>Area of the polygon (Newell's method over the loop).</summary>
        public double getArea()
        {
            double nx = 0, ny = 0, nz = 0;
            Edge* e = mEdges;
            if (e == null) return 0;
            do
            {
                Point3d* a = &e->mVertex->mPoint, b = &((Edge*)e->mEntity.mNext)->mVertex->mPoint;
                nx += (a->y - b->y) * (a->z + b->z); ny += (a->z - b->z) * (a->x + b->x); nz += (a->x - b->x) * (a->y + b->y);
                e = (Edge*)e->mEntity.mNext;
            } while (e != null && e != mEdges);
            return Math.Sqrt(nx * nx + ny * ny + nz * nz) / 2;
        }
    }

    public unsafe struct Body
    {
        public Entity mEntity;
        public Face* mFaces;
        public Body* getNext() => (Body*)mEntity.mNext;
        public Face* getFaces() => mFaces;
        public void initiateBodyFaces() { }
        /// <summary>The faces are kept as built (they are already merged polygons).</summary>
        public void doThreadSafeMergeCoplanarEntities(bool a, bool b, int c) { }
        /// <summary>Valid when it has faces and (at level 2 and over) every edge has its partner.</summary>
        public bool isValid(int level)
        {
            if (mFaces == null) return false;
            if (level < 2) return true;
            for (Face* f = mFaces; f != null; f = (Face*)f->mEntity.mNext)
            {
                Edge* e = f->mEdges;
                do { if (e->mPartner == null) return false; e = (Edge*)e->mEntity.mNext; } while (e != f->mEdges);
            }
            return true;
        }
        /// <summary>Volume by the divergence theorem over fan triangles of each face.</summary>
        public double volume()
        {
            double v = 0;
            for (Face* f = mFaces; f != null; f = (Face*)f->mEntity.mNext)
            {
                Edge* e0 = f->mEdges; if (e0 == null) continue;
                Point3d* p0 = &e0->mVertex->mPoint;
                for (Edge* e = (Edge*)e0->mEntity.mNext; e != e0 && (Edge*)e->mEntity.mNext != e0; e = (Edge*)e->mEntity.mNext)
                {
                    Point3d* p1 = &e->mVertex->mPoint, p2 = &((Edge*)e->mEntity.mNext)->mVertex->mPoint;
                    v += p0->x * (p1->y * p2->z - p1->z * p2->y) - p0->y * (p1->x * p2->z - p1->z * p2->x) + p0->z * (p1->x * p2->y - p1->y * p2->x);
                }
            }
            return Math.Abs(v) / 6;
        }
        public int faceCount() { int n = 0; for (Face* f = mFaces; f != null; f = (Face*)f->mEntity.mNext) n++; return n; }

        /// <summary>
        /// Builds a body from polygons, each a flat array x0,y0,z0,x1,... Each face's edges form a
        /// ring (mNext); an edge's partner is the edge of another face running the other way.
        /// </summary>
        public static Body* createFromPolygons(IList<double[]> polygons)
        {
            Body* body = Entity.Alloc<Body>();
            Face* last = null;
            var edges = new List<IntPtr>();
            foreach (var poly in polygons)
            {
                int n = poly.Length / 3;
                if (n < 3) continue;
                Face* f = Entity.Alloc<Face>();
                Edge* first = null, prev = null;
                for (int i = 0; i < n; i++)
                {
                    Vertex* v = Entity.Alloc<Vertex>();
                    v->mPoint.set(poly[3 * i], poly[3 * i + 1], poly[3 * i + 2]);
                    Edge* e = Entity.Alloc<Edge>();
                    e->mVertex = v;
                    if (prev == null) first = e; else prev->mEntity.mNext = (Entity*)e;
                    prev = e;
                    edges.Add((IntPtr)e);
                }
                prev->mEntity.mNext = (Entity*)first;
                f->mEdges = first;
                double nx = 0, ny = 0, nz = 0;
                for (int i = 0; i < n; i++)
                {
                    int j = (i + 1) % n;
                    nx += (poly[3 * i + 1] - poly[3 * j + 1]) * (poly[3 * i + 2] + poly[3 * j + 2]);
                    ny += (poly[3 * i + 2] - poly[3 * j + 2]) * (poly[3 * i] + poly[3 * j]);
                    nz += (poly[3 * i] - poly[3 * j]) * (poly[3 * i + 1] + poly[3 * j + 1]);
                }
                double len = Math.Sqrt(nx * nx + ny * ny + nz * nz);
                f->mPlane.mPoint.set(poly[0], poly[1], poly[2]);
                if (len > 0) f->mPlane.mNormal.set(nx / len, ny / len, nz / len);
                if (last == null) body->mFaces = f; else last->mEntity.mNext = (Entity*)f;
                last = f;
            }
            foreach (Edge* a in ToEdges(edges))
                foreach (Edge* b in ToEdges(edges))
                {
                    if (a == b || a->mPartner != null) continue;
                    Point3d* a0 = &a->mVertex->mPoint, a1 = &((Edge*)a->mEntity.mNext)->mVertex->mPoint;
                    Point3d* b0 = &b->mVertex->mPoint, b1 = &((Edge*)b->mEntity.mNext)->mVertex->mPoint;
                    if (a0->distanceTo(b1) < 1e-9 && a1->distanceTo(b0) < 1e-9) { a->mPartner = b; b->mPartner = a; }
                }
            return body;
        }
        static Edge*[] ToEdges(List<IntPtr> l) { var r = new Edge*[l.Count]; for (int i = 0; i < l.Count; i++) r[i] = (Edge*)l[i]; return r; }
    }
}
