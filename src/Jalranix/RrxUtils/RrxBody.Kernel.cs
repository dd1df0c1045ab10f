//============================================================================//
// Members of RrxBody: in solid mode they work on the host's solid; in modeler mode on the
// AModeler kernel body.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
    public partial class RrxBody
    {
        public RrxBody()
        {
        }

        /// <summary>A body holding a copy of body's solid.</summary>
        public RrxBody(RrxBody body)
        {
            copyFrom(body);
        }

        /// <summary>Takes body's geometry as it is (the solid is shared, not copied).</summary>
        public unsafe void op_Assign(RrxBody body)
        {
            if (body == null || body == this)
                return;
            if (body.mbUseSolid)
            {
                op_Assign(body.m_Solid);
            }
            else
            {
                removeAmodelerBody();
                mbUseSolid = false;
                m_Body = body.m_Body;
                setSolid(null);
            }
        }

        /// <summary>Takes a copy of body's solid.</summary>
        public virtual void copyFrom(RrxBody body)
        {
            if (body == null || body == this)
                return;
            op_Assign(body);
            if (mbUseSolid && m_Solid != null)
                setSolid(RrxSolid.copySolid(m_Solid));
        }

        public unsafe double Volume
        {
            get
            {
                if (mbUseSolid)
                    return m_Solid == null ? 0 : m_Solid.Volume;
                return m_Body == null ? 0 : global::Module1.getBodyVolume((AModeler.Entity*)m_Body);
            }
        }

        public unsafe double SurfaceArea
        {
            get
            {
                if (mbUseSolid)
                    return m_Solid == null ? 0 : m_Solid.SurfaceArea;
                double area = 0;
                if (m_Body != null)
                    for (AModeler.Face* pFace = global::Module1.getBodyFaces(m_Body); pFace != null; pFace = global::Module1.getNextFace(pFace))
                        area += global::Module1.getFaceArea(pFace);
                return area;
            }
        }

        /// <summary>The box of the body's vertices, kept until the geometry changes.</summary>
        public RrxBoundingBoxXYZ BoundingBox
        {
            get
            {
                if (!mBoundingBox.RangeX.Init)
                {
                    mBoundingBox.reset();
                    List<XYZ> list = new List<XYZ>();
                    getVertices(list);
                    foreach (XYZ p in list)
                        mBoundingBox.add(p);
                }
                return mBoundingBox;
            }
        }

        /// <summary>The points of the body's edges.</summary>
        public unsafe void getVertices(List<XYZ> list)
        {
            if (list == null)
                return;
            if (mbUseSolid)
            {
                if (m_Solid != null)
                    foreach (Edge edge in m_Solid.Edges)
                        list.AddRange(edge.Tessellate());
                return;
            }
            if (m_Body != null)
                for (AModeler.Face* pFace = global::Module1.getBodyFaces(m_Body); pFace != null; pFace = global::Module1.getNextFace(pFace))
                    list.AddRange(facePoints(pFace));
        }

        /// <summary>The corners of a modeler face, in the order of its edges.</summary>
        internal static unsafe List<XYZ> facePoints(AModeler.Face* pFace)
        {
            List<XYZ> pts = new List<XYZ>();
            for (AModeler.Edge* pEdge = global::Module1.getFaceEdges(pFace); pEdge != null; pEdge = global::Module1.getNextEdge(pEdge))
            {
                AModeler.Vertex* pVertex = global::Module1.getEdgeVertex(pEdge);
                if (pVertex == null)
                    continue;
                AModeler.Point3d* p = global::Module1.getVertexPoint(pVertex);
                pts.Add(new XYZ(p->x, p->y, p->z));
            }
            return pts;
        }

        /// <summary>A copy of the body moved up by dElevation.</summary>
        public RrxBody getLiftedBody(double dElevation)
        {
            RrxBody body = new RrxBody();
            if (m_Solid != null)
                body.op_Assign(SolidUtils.CreateTransformed(m_Solid, Transform.CreateTranslation(new XYZ(0, 0, dElevation))));
            return body;
        }

        /// <summary>The point of the body's faces nearest to point.</summary>
        public XYZ closestPointOnBody(XYZ point)
        {
            XYZ best = null;
            double dMin = double.MaxValue;
            FaceArray faces = getSolidFaces();
            if (faces == null || point == null)
                return null;
            foreach (Face face in faces)
            {
                IntersectionResult r = face.Project(point);
                if (r != null && r.Distance < dMin)
                {
                    dMin = r.Distance;
                    best = r.XYZPoint;
                }
            }
            return best;
        }

        /// <summary>The direction of the line the two planes meet in; point gets a point of it.</summary>
        public static XYZ getPlanesIntersectionVector(Plane plane1, Plane plane2, ref XYZ point)
        {
            XYZ dir = null;
            RrxGeometryUtils.getPlanesIntersectionVector(plane1, plane2, ref dir, ref point);
            return dir;
        }

        /// <summary>
        /// The element's own geometry: the updater's up-to-date body when there is one, otherwise
        /// the union of the element's solids.
        /// </summary>
        public ResultStatus setGeometry(Element pElem, RrxUpdateContextData updateContext)
        {
            if (pElem == null)
                return ResultStatus.kInvalidData;
            mElementId.setElement(pElem.Id);
            if (getBodyFromUpdaterManager(pElem) == ResultStatus.kOk)
                return ResultStatus.kOk;

            GeometryElement ge = pElem.get_Geometry(RrxBodyManager.instance().getGeometryOptions());
            if (ge == null)
                return ResultStatus.kInvalidInput;
            List<Solid> solids = new List<Solid>();
            RrxGeometryUtils.getSolidsOrdered(ge, false, 1e-6, null, solids);
            Solid united = null;
            foreach (Solid solid in solids)
            {
                if (solid == null)
                    continue;
                united = united == null ? RrxSolid.copySolid(solid)
                    : BooleanOperationsUtils.ExecuteBooleanOperation(united, solid, BooleanOperationsType.Union);
            }
            mbUseSolid = true;
            setSolid(united);
            return united == null ? ResultStatus.kNotFound : ResultStatus.kOk;
        }

        /// <summary>Lets go of the modeler body.</summary>
        public unsafe void removeAmodelerBody()
        {
            m_Body = null;
        }

        /// <summary>
        /// A modeler body from the faces: one kernel face per face, through its edge loops (the
        /// inner ones joined to the outer by bridges, as the kernel holds holes); the volume is
        /// the solid's.
        /// </summary>
        protected unsafe ResultStatus setGeometryFromFaceArray(FaceArray faces)
        {
            if (faces == null)
                return ResultStatus.kInvalidData;
            List<IntPtr> kernelFaces = new List<IntPtr>();
            foreach (Face face in faces)
            {
                List<XYZ> points = new List<XYZ>();
                foreach (EdgeArray loop in face.EdgeLoops)
                {
                    List<UV> uv = null;
                    if (getArrangedPointsFromEdges(face, loop, ref uv) != ResultStatus.kOk || uv.Count < 3)
                        continue;
                    XYZ join = points.Count > 0 ? points[points.Count - 1] : null;
                    foreach (UV p in uv)
                        points.Add(face.Evaluate(p));
                    if (join != null)
                    {
                        points.Add(face.Evaluate(uv[0]));
                        points.Add(join);
                    }
                }
                AModeler.Face* pFace = null;
                if (pointListToAModelerFace(points, face, new AModeler.Vector3d(), &pFace) == ResultStatus.kOk && pFace != null)
                    kernelFaces.Add((IntPtr)pFace);
            }
            if (kernelFaces.Count == 0)
                return ResultStatus.kFail;
            m_Body = AModeler.Kernel.newBody(kernelFaces, m_Solid == null ? 0 : m_Solid.Volume);
            return stitchFacesTolerant(null, m_Body);
        }

        /// <summary>A modeler body counts as valid when the kernel finds it so and it has volume.</summary>
        protected unsafe bool isValidByIntersect(AModeler.Body* pBody)
        {
            if (pBody == null)
                return false;
            return global::Module1.isBodyValid((AModeler.Entity*)pBody, 1) && RrxUtilDb.isBigger(global::Module1.getBodyVolume((AModeler.Entity*)pBody), 0);
        }

        /// <summary>Combines body into this one: solids in solid mode, kernel bodies in modeler mode.</summary>
        public unsafe ResultStatus boolOper2(RrxBody body, RrxBoolOperType boolOperType)
        {
            if (body == null)
                return ResultStatus.kInvalidData;
            if (!mbUseSolid && !body.mbUseSolid)
            {
                if (m_Body == null || body.m_Body == null)
                    return ResultStatus.kInvalidInput;
                // Bodies share kernel bodies (op_Assign), so the operation works on a copy.
                m_Body = AModeler.Kernel.boolOper(AModeler.Kernel.copyBody(m_Body), body.m_Body, (int)boolOperType);
                setIsModified();
                return ResultStatus.kOk;
            }
            // A union into a body that holds nothing yet (a new one is in modeler mode without a
            // kernel body) takes a copy of the other solid.
            if ((mbUseSolid || m_Body == null) && m_Solid == null && boolOperType == RrxBoolOperType.kBoolOperUnite && body.m_Solid != null)
            {
                mbUseSolid = true;
                setSolid(RrxSolid.copySolid(body.m_Solid));
                return ResultStatus.kOk;
            }
            return boolOperSolid2(body, boolOperType);
        }

        /// <summary>A new body: this one combined with body; both stay as they are.</summary>
        public RrxBody boolOper(RrxBody body, RrxBoolOperType boolOperType)
        {
            if (body == null)
                return null;
            RrxBody result = new RrxBody(this);
            if (result.boolOper2(body, boolOperType) != ResultStatus.kOk)
            {
                result.Dispose();
                return null;
            }
            return result;
        }

        public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset, bool bSortCurves, bool bUnite)
        {
            CurveArrArray curves = new CurveArrArray();
            curves.Append(arr);
            return extrude(curves, extrusionVector, zOffset, bSortCurves, bUnite);
        }

        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector, bool bClose)
        {
            using (RrxSolid solid = new RrxSolid())
            {
                ResultStatus rs = solid.extrude(xyzArray, extrusionVector, bClose);
                if (rs == ResultStatus.kOk)
                    op_Assign(solid.getSolid());
                return rs;
            }
        }

        /// <summary>The loops, moved up by zOffset, extruded along extrusionVector (see RrxSolid.extrude).</summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset, bool bSortCurves, bool bUnite)
        {
            RrxSolid solid = new RrxSolid();
            ResultStatus rs = solid.extrude(arr, extrusionVector, zOffset, bSortCurves, false);
            if (rs != ResultStatus.kOk)
                return rs;
            if (bUnite && m_Solid != null)
            {
                RrxBody other = new RrxBody();
                other.op_Assign(solid.getSolid());
                return boolOper2(other, RrxBoolOperType.kBoolOperUnite);
            }
            op_Assign(solid.getSolid());
            return ResultStatus.kOk;
        }

        /// <summary>
        /// How the two bodies' solids meet: they interfere where they share more than dVolumeTol
        /// of volume, touch where they are no farther apart than dTol. Neither body is changed
        /// (the common part is a new solid), whatever bModifyBody says.
        /// </summary>
        public RrxBodyInterferenceType bodyInterfere(RrxBody body, double dTol, double dVolumeTol, bool bModifyBody, bool bIgnoreTouch)
        {
            if (body == null || m_Solid == null || body.m_Solid == null)
                return RrxBodyInterferenceType.kBodiesDoNotInterfere;
            if (!BoundingBox.intersect(body.BoundingBox))
                return RrxBodyInterferenceType.kBodiesDoNotInterfere;
            Solid common = null;
            try
            {
                common = BooleanOperationsUtils.ExecuteBooleanOperation(m_Solid, body.m_Solid, BooleanOperationsType.Intersect);
            }
            catch (Exception) { }
            if (common != null && common.Volume > dVolumeTol)
                return RrxBodyInterferenceType.kBodiesInterfere;
            if (bIgnoreTouch)
                return RrxBodyInterferenceType.kBodiesDoNotInterfere;
            double dDist = 0;
            if (getMinimumDistance(body, false, ref dDist, null) == ResultStatus.kOk && dDist <= dTol)
                return RrxBodyInterferenceType.kBodiesTouch;
            return RrxBodyInterferenceType.kBodiesDoNotInterfere;
        }

        /// <summary>The distance between the bodies' solids and (when pnts is given) the two nearest points.</summary>
        public ResultStatus getMinimumDistance(RrxBody body, bool bModifyBody, ref double dMinDistance, List<XYZ> pnts)
        {
            if (body == null || m_Solid == null || body.m_Solid == null)
                return ResultStatus.kInvalidInput;
            RrxSolid a = new RrxSolid(), b = new RrxSolid();
            a.setSolidNoCheck(m_Solid);
            b.setSolidNoCheck(body.m_Solid);
            return a.getMinimumDistance(b, ref dMinDistance, pnts);
        }

        /// <summary>The edges of a modeler face as model lines; their ids go into elementIDs.</summary>
        protected unsafe void drawAModelerFace(AModeler.Face* pFace, Colors color, List<ElementId> elementIDs, bool groupFaces)
        {
            CurveArray curves = new CurveArray();
            List<XYZ> pts = facePoints(pFace);
            if (pts.Count < 3)
                return;
            for (int i = 0; i < pts.Count; i++)
                if (pts[i].DistanceTo(pts[(i + 1) % pts.Count]) > 1e-9)
                    curves.Append(Line.CreateBound(pts[i], pts[(i + 1) % pts.Count]));
            XYZ normal = (pts[1] - pts[0]).CrossProduct(pts[2] - pts[0]);
            if (normal.GetLength() < 1e-12)
                return;
            RrxUtil.addCurvesToProject(curves, Plane.CreateByNormalAndOrigin(normal.Normalize(), pts[0]), color, elementIDs, null);
        }

        /// <summary>The edge's points in the face's UV frame (through Edge.TessellateOnFace: a projection would miss the face's boundary).</summary>
        protected List<UV> tessellateEdge(Edge edge, Face face)
        {
            return new List<UV>(edge.TessellateOnFace(face));
        }

        /// <summary>Joins the faces into the body (its faces share their corners already); marks the bridges.</summary>
        protected unsafe ResultStatus stitchFacesTolerant(RrxArray faces, AModeler.Body* pBody)
        {
            return pBody == null ? ResultStatus.kInvalidData : setBodyBridges(pBody);
        }

        /// <summary>A modeler face through the 3D points (aNorm is the normal the kernel orients by).</summary>
        protected unsafe ResultStatus pointListToAModelerFace(List<XYZ> points, Face face, AModeler.Vector3d aNorm, AModeler.Face** pFace)
        {
            *pFace = null;
            if (points == null || points.Count < 3)
                return ResultStatus.kInvalidData;
            List<AModeler.Point3d> loop = new List<AModeler.Point3d>();
            AModeler.Point3d point = new AModeler.Point3d();
            foreach (XYZ p in points)
                loop.Add(*global::Module1.setPoint(&point, p.X, p.Y, p.Z));
            *pFace = AModeler.Kernel.newFace(loop);
            return ResultStatus.kOk;
        }
    }
}
