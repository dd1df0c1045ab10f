// Stand-in for the native AModeler kernel's entry points that the Rrx family calls through
// Module1: plain, over the structs in AModeler.cs and the Kernel's merge.
// Chains end with null, and the measures of nothing are 0.
internal unsafe partial class Module1
{
    /// <summary>Native function-pointer type the merge takes for its progress callback.</summary>
    internal struct voidF { }

    /// <summary>The kernel's bridge flag on an edge.</summary>
    internal static int bridgeFlag = AModeler.Entity.kBridgeFlag;


    /// <summary>Sets flags on an entity.</summary>
    internal static void setEntityFlags(AModeler.Entity* entity, int flags) { entity->setFlags(flags); }
    /// <summary>Sets a vector.</summary>
    internal static AModeler.Vector3d* setVector(AModeler.Vector3d* v, double x, double y, double z) { v->set(x, y, z); return v; }
    /// <summary>Sets a point.</summary>
    internal static AModeler.Point3d* setPoint(AModeler.Point3d* p, double x, double y, double z) { p->set(x, y, z); return p; }

    /// <summary>The next body of a chain.</summary>
    internal static AModeler.Body* getNextBody(AModeler.Body* body) { return body->getNext(); }
    /// <summary>A body's first face.</summary>
    internal static AModeler.Face* getBodyFaces(AModeler.Body* body) { return body->getFaces(); }
    /// <summary>Prepares a body's faces.</summary>
    internal static void initiateBodyFaces(AModeler.Body* body) { body->initiateBodyFaces(); }

    /// <summary>A face's first edge.</summary>
    internal static AModeler.Edge* getFaceEdges(AModeler.Face* face) { return face->getEdges(); }
    /// <summary>The next face of a chain.</summary>
    internal static AModeler.Face* getNextFace(AModeler.Entity* face) { return ((AModeler.Face*)face)->getNext(); }
    internal static AModeler.Face* getNextFace(AModeler.Face* face) { return face->getNext(); }
    /// <summary>A face's area.</summary>
    internal static double getFaceArea(AModeler.Face* face) { return face->getArea(); }

    /// <summary>The next edge of a face.</summary>
    internal static AModeler.Edge* getNextEdge(AModeler.Edge* edge) { return edge->getNext(); }
    /// <summary>The next edge of the loop.</summary>
    internal static AModeler.Edge* getNextEdgeInLoop(AModeler.Edge* edge) { return edge->getNextInLoop(); }
    /// <summary>An edge's start vertex.</summary>
    internal static AModeler.Vertex* getEdgeVertex(AModeler.Edge* edge) { return edge->getVertex(); }
    /// <summary>Whether an edge is missing.</summary>
    internal static bool getEdgeMissing(AModeler.Edge* edge) { return edge->getMissing(); }
    /// <summary>A vertex's point.</summary>
    internal static AModeler.Point3d* getVertexPoint(AModeler.Vertex* vertex) { return vertex->getPoint(); }
    /// <summary>The distance between two vectors' ends.</summary>
    internal static double getVectorsDistance(AModeler.Vector3d* a, AModeler.Vector3d* b) { return a->distanceTo(b); }

    /// <summary>A body's edge count.</summary>
    internal static int getBodyEdgeCount(AModeler.Entity* body)
    {
        int n = 0;
        for (AModeler.Face* f = ((AModeler.Body*)body)->getFaces(); f != null; f = f->getNext())
            for (AModeler.Edge* e = f->getEdges(); e != null; e = e->getNext()) n++;
        return n;
    }
    /// <summary>A body's face count.</summary>
    internal static int getBodyFaceCount(AModeler.Entity* body)
    {
        int n = 0;
        for (AModeler.Face* f = ((AModeler.Body*)body)->getFaces(); f != null; f = f->getNext()) n++;
        return n;
    }
    /// <summary>A body's vertex count (one per edge).</summary>
    internal static int getBodyVertexCount(AModeler.Entity* body) { return getBodyEdgeCount(body); }

    /// <summary>Merges coplanar faces and edges of a body.</summary>
    internal static void mergeCoplanarEntities(AModeler.Entity* body, bool bMergeEdges, bool bMergeVertices, voidF* callback)
    {
        ((AModeler.Body*)body)->doThreadSafeMergeCoplanarEntities(bMergeEdges, bMergeVertices, 0);
    }
    /// <summary>Checks a body at the given level.</summary>
    internal static bool isBodyValid(AModeler.Entity* body, int validityCheckingLevel) { return ((AModeler.Body*)body)->isValid(validityCheckingLevel); }
    /// <summary>A body's volume.</summary>
    internal static double getBodyVolume(AModeler.Entity* body) { return ((AModeler.Body*)body)->volume(); }

    /// <summary>Repairs an invalid body: built anew from its faces, equal edges and faces join (AModeler.Kernel.merge).</summary>
    internal static void localRepairInvalidBody(AModeler.Body* body, bool bEqualEdges, bool bOverlappingEdges, bool bEqualFaces, bool bNonPlanarVertices)
    {
        if (body != null)
            AModeler.Kernel.merge(body);
    }
}
