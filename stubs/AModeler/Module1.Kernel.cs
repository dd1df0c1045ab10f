// Stand-in for the native AModeler kernel's entry points that the Rrx family calls through
// Module1: plain, over the structs in AModeler.cs and the Kernel's merge.
// Chains end with null, and the measures of nothing are 0.
internal unsafe partial class Module1
{
    /// <summary>Native function-pointer type the merge takes for its progress callback.</summary>
    internal struct voidF { }

    /// <summary>The kernel's bridge flag on an edge.</summary>
    internal static int aaq = AModeler.Entity.kBridgeFlag;


    /// <summary>Sets flags on an entity.</summary>
    internal static void coc(AModeler.Entity* entity, int flags) { entity->setFlags(flags); }
    /// <summary>Sets a vector.</summary>
    internal static AModeler.Vector3d* cod(AModeler.Vector3d* v, double x, double y, double z) { v->set(x, y, z); return v; }
    /// <summary>Sets a point.</summary>
    internal static AModeler.Point3d* cok(AModeler.Point3d* p, double x, double y, double z) { p->set(x, y, z); return p; }

    /// <summary>The next body of a chain.</summary>
    internal static AModeler.Body* cov(AModeler.Body* body) { return body->getNext(); }
    /// <summary>A body's first face.</summary>
    internal static AModeler.Face* cox(AModeler.Body* body) { return body->getFaces(); }
    /// <summary>Prepares a body's faces.</summary>
    internal static void cqc(AModeler.Body* body) { body->initiateBodyFaces(); }

    /// <summary>A face's first edge.</summary>
    internal static AModeler.Edge* cpk(AModeler.Face* face) { return face->getEdges(); }
    /// <summary>The next face of a chain.</summary>
    internal static AModeler.Face* cpl(AModeler.Entity* face) { return ((AModeler.Face*)face)->getNext(); }
    internal static AModeler.Face* cpl(AModeler.Face* face) { return face->getNext(); }
    /// <summary>A face's area.</summary>
    internal static double cqq(AModeler.Face* face) { return face->getArea(); }

    /// <summary>The next edge of a face.</summary>
    internal static AModeler.Edge* cpf(AModeler.Edge* edge) { return edge->getNext(); }
    /// <summary>The next edge of the loop.</summary>
    internal static AModeler.Edge* cph(AModeler.Edge* edge) { return edge->getNextInLoop(); }
    /// <summary>An edge's start vertex.</summary>
    internal static AModeler.Vertex* cpe(AModeler.Edge* edge) { return edge->getVertex(); }
    /// <summary>Whether an edge is missing.</summary>
    internal static bool cps(AModeler.Edge* edge) { return edge->getMissing(); }
    /// <summary>A vertex's point.</summary>
    internal static AModeler.Point3d* cpo(AModeler.Vertex* vertex) { return vertex->getPoint(); }
    /// <summary>The distance between two vectors' ends.</summary>
    internal static double cqu(AModeler.Vector3d* a, AModeler.Vector3d* b) { return a->distanceTo(b); }

    /// <summary>A body's edge count.</summary>
    internal static int cpw(AModeler.Entity* body)
    {
        int n = 0;
        for (AModeler.Face* f = ((AModeler.Body*)body)->getFaces(); f != null; f = f->getNext())
            for (AModeler.Edge* e = f->getEdges(); e != null; e = e->getNext()) n++;
        return n;
    }
    /// <summary>A body's face count.</summary>
    internal static int crh(AModeler.Entity* body)
    {
        int n = 0;
        for (AModeler.Face* f = ((AModeler.Body*)body)->getFaces(); f != null; f = f->getNext()) n++;
        return n;
    }
    /// <summary>A body's vertex count (one per edge).</summary>
    internal static int crg(AModeler.Entity* body) { return cpw(body); }

    /// <summary>Merges coplanar faces and edges of a body.</summary>
    internal static void cqb(AModeler.Entity* body, bool bMergeEdges, bool bMergeVertices, voidF* callback)
    {
        ((AModeler.Body*)body)->doThreadSafeMergeCoplanarEntities(bMergeEdges, bMergeVertices, 0);
    }
    /// <summary>Checks a body at the given level.</summary>
    internal static bool cqp(AModeler.Entity* body, int validityCheckingLevel) { return ((AModeler.Body*)body)->isValid(validityCheckingLevel); }
    /// <summary>A body's volume.</summary>
    internal static double cqt(AModeler.Entity* body) { return ((AModeler.Body*)body)->volume(); }

    /// <summary>Repairs an invalid body: built anew from its faces, equal edges and faces join (AModeler.Kernel.merge).</summary>
    internal static void localRepairInvalidBody(AModeler.Body* body, bool bEqualEdges, bool bOverlappingEdges, bool bEqualFaces, bool bNonPlanarVertices)
    {
        if (body != null)
            AModeler.Kernel.merge(body);
    }
}
