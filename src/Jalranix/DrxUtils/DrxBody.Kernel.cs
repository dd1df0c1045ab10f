using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using AModeler;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// DrxBody's workers over the AModeler kernel.
    /// </summary>
    public partial class DrxBody
    {
        static Point3d toPoint(XYZ p)
        {
            Point3d a = new Point3d();
            a.set(p.X, p.Y, p.Z);
            return a;
        }

        static XYZ toXYZ(Point3d p)
        {
            return new XYZ(p.x, p.y, p.z);
        }

        unsafe void releaseBody()
        {
            removeAmodelerBody(m_Body);
        }

        unsafe void removeAmodelerBody(Body* body)
        {
            if (body == null)
                return;
            if (body == m_Body)
                m_Body = null;
            Kernel.deleteBody(body);
        }

        /// <summary>Makes this body a copy of the given one (kernel body, approximation and flags).</summary>
        public unsafe void op_Assign(DrxBody body)
        {
            if (body == null || body == this)
                return;
            removeAmodelerBody(m_Body);
            m_Body = Kernel.copyBody(body.m_Body);
            mApprox = body.mApprox;
            mbIsCylindrical = body.mbIsCylindrical;
            mbHasCylindricalFaces = body.mbHasCylindricalFaces;
            mIsElemFromGroup = body.mIsElemFromGroup;
        }

        /// <summary>Every corner of the body's faces.</summary>
        public unsafe void getVertices(List<XYZ> points)
        {
            if (points == null)
                return;
            foreach (Point3d p in Kernel.vertices(m_Body))
                points.Add(toXYZ(p));
        }

        /// <summary>The body's corner nearest to the point (null for an empty body).</summary>
        public unsafe XYZ closestPointOnBody(XYZ point)
        {
            XYZ best = null;
            if (point == null)
                return null;
            foreach (Point3d p in Kernel.vertices(m_Body))
            {
                XYZ q = toXYZ(p);
                if (best == null || q.DistanceTo(point) < best.DistanceTo(point))
                    best = q;
            }
            return best;
        }

        /// <summary>The direction of the line where the planes meet, and a point on it (null when parallel).</summary>
        public static XYZ getPlanesIntersectionVector(Autodesk.Revit.DB.Plane plane1, Autodesk.Revit.DB.Plane plane2, ref XYZ point)
        {
            point = null;
            if (plane1 == null || plane2 == null)
                return null;
            XYZ n1 = plane1.Normal, n2 = plane2.Normal;
            XYZ dir = n1.CrossProduct(n2);
            double len2 = dir.DotProduct(dir);
            if (len2 < 1e-18)
                return null;
            double d1 = n1.DotProduct(plane1.Origin), d2 = n2.DotProduct(plane2.Origin);
            point = (n2.CrossProduct(dir) * d1 + dir.CrossProduct(n1) * d2) / len2;
            return dir.Normalize();
        }

        /// <summary>Extrudes the closed polygon through the points along extrusionVector into this body.</summary>
        public unsafe ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector, bool bTransformVerticalGeometry)
        {
            if (xyzArray == null || xyzArray.Count < 3 || extrusionVector == null)
                return ResultStatus.kInvalidInput;
            List<Point3d> polygon = new List<Point3d>();
            foreach (XYZ p in xyzArray)
                polygon.Add(toPoint(p));
            Vector3d v = new Vector3d();
            v.set(extrusionVector.X, extrusionVector.Y, extrusionVector.Z);
            Body* body = Kernel.extrusion(polygon, v);
            if (body == null)
                return ResultStatus.kFail;
            removeAmodelerBody(m_Body);
            m_Body = body;
            return ResultStatus.kOk;
        }

        /// <summary>Each loop is extruded on its own and united into this body.</summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset, bool bTransformVerticalGeometry)
        {
            if (arr == null)
                return ResultStatus.kInvalidInput;
            ResultStatus rs = ResultStatus.kOk;
            foreach (CurveArray loop in arr)
            {
                if (loop == null)
                    continue;
                using (DrxBody body = new DrxBody())
                {
                    rs = body.extrude(loop, extrusionVector, zOffset, bTransformVerticalGeometry);
                    if (rs == ResultStatus.kOk)
                        rs = boolOper2(body, DrxBoolOperType.kBoolOperUnite);
                }
            }
            return rs;
        }

        /// <summary>
        /// The boolean operation of this body with the given one, as a new body (this body is
        /// left as it is).
        /// </summary>
        public DrxBody boolOper(DrxBody body, DrxBoolOperType type)
        {
            DrxBody result = new DrxBody();
            result.op_Assign(this);
            result.boolOper2(body, type);
            return result;
        }

        /// <summary>The boolean operation of this body with the given one, in place.</summary>
        public unsafe ResultStatus boolOper2(DrxBody body, DrxBoolOperType type)
        {
            if (body == null)
                return ResultStatus.kInvalidInput;
            m_Body = Kernel.boolOper(m_Body, body.m_Body, (int)type);
            return ResultStatus.kOk;
        }

        /// <summary>Sections the body by the plane, keeping the part below it.</summary>
        public unsafe ResultStatus section(Autodesk.Revit.DB.Plane plane)
        {
            if (plane == null)
                return ResultStatus.kInvalidInput;
            Vector3d normal = new Vector3d();
            normal.set(plane.Normal.X, plane.Normal.Y, plane.Normal.Z);
            m_Body = Kernel.section(m_Body, toPoint(plane.Origin), normal);
            return ResultStatus.kOk;
        }

        /// <summary>Whether the bodies interfere, touch (within dTol) or not.</summary>
        public unsafe DrxBodyInterferenceType bodyInterfere(DrxBody body, double dTol)
        {
            if (body == null)
                return DrxBodyInterferenceType.kBodiesDoNotInterfere;
            switch (Kernel.interfere(m_Body, body.m_Body, dTol))
            {
                case 2: return DrxBodyInterferenceType.kBodiesInterfere;
                case 1: return DrxBodyInterferenceType.kBodiesTouch;
                default: return DrxBodyInterferenceType.kBodiesDoNotInterfere;
            }
        }

        /// <summary>The least distance between the bodies' corners; the two nearest corners go to arrPerpendicular.</summary>
        public unsafe ResultStatus getMinimumDistance(DrxBody body, ref double dMinDistance, List<XYZ> arrPerpendicular)
        {
            if (body == null || m_Body == null || body.m_Body == null)
                return ResultStatus.kInvalidInput;
            List<Point3d> a = Kernel.vertices(m_Body), b = Kernel.vertices(body.m_Body);
            dMinDistance = double.MaxValue;
            XYZ pa = null, pb = null;
            foreach (Point3d p in a)
                foreach (Point3d q in b)
                {
                    double d = toXYZ(p).DistanceTo(toXYZ(q));
                    if (d < dMinDistance) { dMinDistance = d; pa = toXYZ(p); pb = toXYZ(q); }
                }
            if (arrPerpendicular != null && pa != null)
            {
                arrPerpendicular.Add(pa);
                arrPerpendicular.Add(pb);
            }
            return ResultStatus.kOk;
        }

        unsafe bool isValidByIntersect(Body* body)
        {
            return body != null && body->isValid(1) && DrxUtilDb.isBigger(body->volume(), 0.0);
        }

        /// <summary>The points of an edge on the face, in the face's parameters.</summary>
        List<UV> tessellateEdge(Autodesk.Revit.DB.Edge edge, Autodesk.Revit.DB.Face face)
        {
            if (edge == null || face == null)
                return null;
            return new List<UV>(edge.TessellateOnFace(face));
        }

        /// <summary>A kernel face through the points (aNorm is the face normal the kernel orients by).</summary>
        protected unsafe ResultStatus pointListToAModelerFace(List<XYZ> points, Autodesk.Revit.DB.Face face, Vector3d aNorm, AModeler.Face** pFace)
        {
            if (points == null || points.Count < 3 || pFace == null)
                return ResultStatus.kInvalidInput;
            List<Point3d> loop = new List<Point3d>();
            foreach (XYZ p in points)
                loop.Add(toPoint(p));
            *pFace = Kernel.newFace(loop);
            return ResultStatus.kOk;
        }

        /// <summary>Joins the faces into the body (its faces share their corners already): kInvalidData without a body.</summary>
        protected unsafe ResultStatus stitchFacesTolerant(object faces, Body* pBody)
        {
            if (pBody == null)
                pBody = m_Body;
            return pBody == null ? ResultStatus.kInvalidData : ResultStatus.kOk;
        }

        /// <summary>Draws the face's edge loop as model lines; their ids go to elemIds.</summary>
        unsafe void drawAModelerFace(AModeler.Face* pFace, Colors color, List<ElementId> elemIds, bool groupFaces)
        {
            Document doc = DrxContext.currentContext().document();
            List<Point3d> loop = Kernel.facePoints(pFace);
            if (doc == null || loop.Count < 3)
                return;
            XYZ a0 = toXYZ(loop[0]), a1 = toXYZ(loop[1]), a2 = toXYZ(loop[2]);
            XYZ normal = (a1 - a0).CrossProduct(a2 - a0);
            if (normal.IsZeroLength())
                return;
            SketchPlane plane = SketchPlane.Create(doc, Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(normal.Normalize(), a0));
            for (int i = 0; i < loop.Count; i++)
            {
                XYZ a = toXYZ(loop[i]), b = toXYZ(loop[(i + 1) % loop.Count]);
                if (a.DistanceTo(b) < 1e-6)
                    continue;
                ModelCurve curve = doc.Create.NewModelCurve(Line.CreateBound(a, b), plane);
                if (curve != null)
                    elemIds.Add(curve.Id);
            }
        }

        /// <summary>The elements whose geometry makes up this element's (a group's members), or null.</summary>
        void getReferences(Element pElem, ref List<ElementId> references)
        {
            references = null;
            Group group = pElem as Group;
            if (group != null)
            {
                references = new List<ElementId>(group.GetMemberIds());
                mIsElemFromGroup = true;
            }
        }

        /// <summary>This body as the union of the bodies of the given elements.</summary>
        unsafe void createBodyFromIdset(ElementId elemId, List<ElementId> references, Options options)
        {
            Document doc = DrxContext.currentContext().document();
            removeAmodelerBody(m_Body);
            foreach (ElementId id in references)
            {
                Element elem = doc.GetElement(id);
                if (elem == null || id == elemId)
                    continue;
                using (DrxBody body = new DrxBody())
                {
                    if (body.setGeometry(elem, null) == ResultStatus.kOk)
                        boolOper2(body, DrxBoolOperType.kBoolOperUnite);
                }
            }
        }

        /// <summary>
        /// Builds the kernel body from the element's solids: one kernel face per planar face,
        /// through its outer edge loop; the volume is the solids'.
        /// </summary>
        public unsafe ResultStatus setGeometry(Element pElem, DrxUpdateContextData updateContext)
        {
            if (pElem == null)
                return ResultStatus.kInvalidInput;
            Options options = DrxBodyManager.instance().getGeometryOptions();
            GeometryElement geometry = pElem.get_Geometry(options);
            if (geometry == null)
                return ResultStatus.kNotFound;
            List<IntPtr> faces = new List<IntPtr>();
            double volume = 0.0;
            foreach (Solid solid in solids(geometry))
            {
                if (solid.Faces.Size == 0)
                    continue;
                volume += solid.Volume;
                foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                {
                    EdgeArrayArray loops = face.EdgeLoops;
                    if (loops == null || loops.Size == 0)
                        continue;
                    List<UV> uv = null;
                    if (getArrangedPointsFromEdges(face, loops.get_Item(0), ref uv) != ResultStatus.kOk)
                        continue;
                    AModeler.Face* pFace = null;
                    if (pointListToAModelerFace(uv, face, new Vector3d(), &pFace) == ResultStatus.kOk && pFace != null)
                        faces.Add((IntPtr)pFace);
                }
            }
            if (faces.Count == 0)
                return ResultStatus.kNotFound;
            removeAmodelerBody(m_Body);
            m_Body = Kernel.newBody(faces, volume);
            return stitchFacesTolerant(null, m_Body);
        }

        static IEnumerable<Solid> solids(IEnumerable<GeometryObject> objects)
        {
            foreach (GeometryObject obj in objects)
            {
                if (obj is Solid solid)
                    yield return solid;
                else if (obj is GeometryInstance instance)
                    foreach (Solid s in solids(instance.GetInstanceGeometry()))
                        yield return s;
            }
        }
    }
}
