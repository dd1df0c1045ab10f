// Stand-in for the native AModeler solid kernel that the Drx and Rrx families' bodies point into.
// Only the entities and members the callers use, plain: the
// booleans, sections and merges are in AModelerDrx.cs (Kernel).
namespace AModeler
{
    /// <summary>
    /// Solid-body entities as plain structs linked by raw pointers: bodies chain through mNext,
    /// each holding a face list whose edges each carry a vertex. Areas and volumes are stored
    /// fields; initiateBodyFaces refills areas through Kernel.newFace, and merging goes to
    /// Kernel.merge.
    /// </summary>
    public unsafe struct Entity
    {
        public const int kBridgeFlag = 0x1;
        public int mFlags;
        public void setFlags(int flags) { mFlags |= flags; }
    }

    public unsafe struct Point3d
    {
        public double x, y, z;
        public void set(double x_, double y_, double z_) { x = x_; y = y_; z = z_; }
    }

    public unsafe struct Vector3d
    {
        public double x, y, z;
        public void set(double x_, double y_, double z_) { x = x_; y = y_; z = z_; }
        public double distanceTo(Vector3d* other)
        {
            double dx = x - other->x, dy = y - other->y, dz = z - other->z;
            return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    public unsafe struct Plane
    {
        public Point3d mPoint;
        public Vector3d mNormal;
    }

    public unsafe struct Vertex
    {
        public Point3d mPoint;
        public Vertex* mNext;
        public Point3d* getPoint() { fixed (Point3d* p = &mPoint) return p; }
    }

    public unsafe struct Edge
    {
        public Entity mEntity;
        public Vertex* mVertex;
        public Edge* mNext;
        public Edge* mNextInLoop;
        public bool mbMissing;
        public Vertex* getVertex() { return mVertex; }
        public Edge* getNext() { return mNext; }
        public Edge* getNextInLoop() { return mNextInLoop; }
        public bool getMissing() { return mbMissing; }
    }

    public unsafe struct Face
    {
        public Entity mEntity;
        public Edge* mEdges;
        public Face* mNext;
        public double mdArea;
        public Edge* getEdges() { return mEdges; }
        public Face* getNext() { return mNext; }
        public double getArea() { return mdArea; }
    }

    public unsafe struct Body
    {
        public Entity mEntity;
        public Face* mFaces;
        public Body* mNext;
        public double mdVolume;
        public Face* getFaces() { return mFaces; }
        public Body* getNext() { return mNext; }
        public double volume() { return mdVolume; }
        public bool isValid(int validityCheckingLevel) { return mFaces != null; }
        /// <summary>Sets each face's area from its loop.</summary>
        public void initiateBodyFaces()
        {
            for (Face* f = mFaces; f != null; f = f->mNext)
            {
                Face* g = Kernel.newFace(Kernel.facePoints(f));
                f->mdArea = g->mdArea;
                Kernel.deleteFace(g);
            }
        }
        public void doThreadSafeMergeCoplanarEntities(bool bMergeEdges, bool bMergeVertices, int flags)
        {
            fixed (Body* b = &this) Kernel.merge(b);
        }
    }
}
