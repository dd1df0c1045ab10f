using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxSolid
    {
        /// <summary>A new solid: this one combined with solid by boolOper; this one stays as it is.</summary>
        public BrxSolid boolOper(BrxSolid solid, BrxBoolOperType boolOper)
        {
            if (solid == null)
                return null;
            BrxSolid result = new BrxSolid();
            result.setSolid(copySolid(mSolid, BoundingBox));
            result.boolOper2(solid, boolOper);
            return result;
        }

        /// <summary>A copy of the solid; the box is the caller's cache of its extent.</summary>
        public static Solid copySolid(Solid pSolid, BrxBoundingBoxXYZ pBBox)
        {
            if (pSolid == null)
                return null;
            return SolidUtils.Clone(pSolid);
        }

        /// <summary>
        /// The distance between the two solids: 0 where they share volume, otherwise the
        /// smallest distance between points of their edges; closestPoints gets the two points.
        /// </summary>
        public ResultStatus getMinimumDistance(BrxSolid body, ref double dMinDistance, List<XYZ> closestPoints)
        {
            if (body == null || body.mSolid == null || mSolid == null)
                return ResultStatus.kInvalidInput;
            List<XYZ> pts1 = edgePoints(mSolid), pts2 = edgePoints(body.mSolid);
            dMinDistance = double.MaxValue;
            XYZ best1 = null, best2 = null;
            foreach (XYZ p in pts1)
                foreach (XYZ q in pts2)
                {
                    double d = p.DistanceTo(q);
                    if (d < dMinDistance) { dMinDistance = d; best1 = p; best2 = q; }
                }
            Solid common = BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, body.mSolid, BooleanOperationsType.Intersect);
            if (common != null && common.Volume > 1e-9)
                dMinDistance = 0;
            if (closestPoints != null && best1 != null)
            {
                closestPoints.Clear();
                closestPoints.Add(best1);
                closestPoints.Add(best2);
            }
            return best1 == null ? ResultStatus.kNotFound : ResultStatus.kOk;
        }

        static List<XYZ> edgePoints(Solid solid)
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (Edge e in solid.Edges)
                pts.AddRange(e.Tessellate());
            return pts;
        }

        /// <summary>
        /// Cuts the solid by the plane through the curve's start with normal: solid gets the part
        /// on the normal's side (the other side with bNormalSide false), other the rest.
        /// </summary>
        public ResultStatus slice(Curve curve, XYZ normal, bool bNormalSide, ref BrxSolid solid, ref BrxSolid other)
        {
            if (curve == null || normal == null || mSolid == null)
                return ResultStatus.kInvalidInput;
            BoundingBoxXYZ box = mSolid.GetBoundingBox();
            double size = 2 * (box.Max - box.Min).GetLength() + 1;
            XYZ n = normal.Normalize();
            if (!bNormalSide)
                n = -n;
            XYZ origin = curve.GetEndPoint(0);
            XYZ u = n.CrossProduct(Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).Normalize();
            XYZ v = n.CrossProduct(u);
            XYZ c = origin + u * ((box.Min + box.Max) / 2 - origin).DotProduct(u) + v * ((box.Min + box.Max) / 2 - origin).DotProduct(v);
            CurveLoop square = CurveLoop.Create(new List<Curve> {
                Line.CreateBound(c - u * size - v * size, c + u * size - v * size),
                Line.CreateBound(c + u * size - v * size, c + u * size + v * size),
                Line.CreateBound(c + u * size + v * size, c - u * size + v * size),
                Line.CreateBound(c - u * size + v * size, c - u * size - v * size) });
            Solid half = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { square }, n, size);
            solid = new BrxSolid();
            solid.setSolid(BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, half, BooleanOperationsType.Intersect));
            other = new BrxSolid();
            other.setSolid(BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, half, BooleanOperationsType.Difference));
            return ResultStatus.kOk;
        }

        /// <summary>The face's outline extruded along extrusionVector, zOffset above it.</summary>
        public ResultStatus extrude(Face face, XYZ extrusionVector, double zOffset)
        {
            if (face == null)
                return ResultStatus.kInvalidInput;
            CurveArrArray arr = new CurveArrArray();
            foreach (EdgeArray loop in face.EdgeLoops)
            {
                CurveArray ca = new CurveArray();
                foreach (Edge e in loop)
                    ca.Append(e.AsCurve());
                arr.Append(ca);
            }
            return extrude(arr, extrusionVector, zOffset, true, false);
        }

        /// <summary>A closed polygon through the points (bClose: back to the first) extruded along extrusionVector.</summary>
        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector, bool bClose)
        {
            if (xyzArray == null || xyzArray.Count < 3)
                return ResultStatus.kInvalidInput;
            CurveArray ca = new CurveArray();
            int n = bClose ? xyzArray.Count : xyzArray.Count - 1;
            for (int i = 0; i < n; i++)
                ca.Append(Line.CreateBound(xyzArray[i], xyzArray[(i + 1) % xyzArray.Count]));
            return extrude(ca, extrusionVector, 0, true, false);
        }

        public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset, bool bSortCurves, bool bUnite)
        {
            CurveArrArray curves = new CurveArrArray();
            curves.Append(arr);
            return extrude(curves, extrusionVector, zOffset, bSortCurves, bUnite);
        }

        /// <summary>
        /// The loops, moved up by zOffset, extruded along extrusionVector: with bSortCurves each
        /// loop is put in order first; with bUnite the result is united with the solid held,
        /// otherwise it replaces it.
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset, bool bSortCurves, bool bUnite)
        {
            if (arr == null || extrusionVector == null || extrusionVector.GetLength() < 1e-9)
                return ResultStatus.kInvalidInput;
            Transform up = Transform.CreateTranslation(new XYZ(0, 0, zOffset));
            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (CurveArray loop in arr)
            {
                if (loop == null || loop.Size == 0)
                    continue;
                CurveArray ca = new CurveArray();
                foreach (Curve c in loop)
                    ca.Append(c.CreateTransformed(up));
                if (bSortCurves && ca.Size > 1)
                {
                    double tol = 0;
                    BrxGeometryUtils.sortCurves(ref ca, ref tol);
                }
                List<Curve> curves = new List<Curve>();
                foreach (Curve c in ca)
                    curves.Add(c);
                loops.Add(CurveLoop.Create(curves));
            }
            if (loops.Count == 0)
                return ResultStatus.kInvalidData;
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(loops, extrusionVector.Normalize(), extrusionVector.GetLength());
            if (bUnite && mSolid != null)
            {
                BrxSolid temp = new BrxSolid();
                temp.setSolid(solid);
                return boolOper2(temp, BrxBoolOperType.kBoolOperUnite);
            }
            setSolid(solid);
            return mSolid != null ? ResultStatus.kOk : ResultStatus.kFail;
        }
    
        /// <summary>Takes the first solid of the element's geometry (with volume) as this solid.</summary>
        public ResultStatus getSolid(Element elem)
        {
            if (elem == null)
                return ResultStatus.kInvalidInput;
            List<Solid> solids = BrxUtil.getSolids(elem);
            if (solids == null)
                return ResultStatus.kNotFound;
            foreach (Solid solid in solids)
            {
                if (solid == null || solid.Volume <= 0)
                    continue;
                setSolid(solid);
                return ResultStatus.kOk;
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>A ray from the point along X crosses the solid's faces an odd number of times.</summary>
        public bool isPointInsideSolid(XYZ point)
        {
            if (mSolid == null || point == null)
                return false;
            Line ray = Line.CreateBound(point, point + XYZ.BasisX * 1.0e4);
            int crossings = 0;
            foreach (Face face in mSolid.Faces)
            {
                IntersectionResultArray results;
                if (face.Intersect(ray, out results) == SetComparisonResult.Overlap && results != null)
                    crossings += results.Size;
            }
            return crossings % 2 == 1;
        }

        /// <summary>
        /// The faces of this solid that touch faces of solid: their overlap areas and outlines, and
        /// the faces lying wholly on the other solid (extraFaces). With bReverse the faces of solid
        /// are tested against this one; extraFaces may be null (the layer cache passes none).
        /// A curved face has no outline in one plane: where it partly lies on a face of the other
        /// solid, the triangles of its mesh that do so (finer the higher hatchDetails) go into
        /// extraCurves, their area into extraAreas, one entry a pair of faces.
        /// </summary>
        public ResultStatus getTouchingAreaOfFaces(BrxSolid solid, HatchDetailLevel hatchDetails, bool bReverse,
            List<double> areas, List<CurveArrArray> profiles, List<double> extraAreas, List<CurveArrArray> extraCurves, FaceArray extraFaces)
        {
            if (solid == null || solid.getSolid() == null || mSolid == null)
                return ResultStatus.kInvalidInput;
            BrxSolid first = bReverse ? solid : this;
            FaceArray faces2 = (bReverse ? this : solid).getSolid().Faces, onOther = extraFaces ?? new FaceArray();
            ResultStatus status = BrxGeometryUtils.keepFirstFacesThatAreOnSecondFacesTouching(first, faces2, areas, profiles, onOther);
            if (status != ResultStatus.kOk || extraAreas == null || extraCurves == null)
                return status;
            double detail = Math.Max(0, (int)hatchDetails) / (double)HatchDetailLevel.kWithAccumulatedPoints;
            foreach (Face face1 in first.getFaceArray())
            {
                if (face1 == null || face1 is PlanarFace || onOther.Cast<Face>().Contains(face1))
                    continue;
                Mesh mesh = face1.Triangulate(detail);
                foreach (Face face2 in faces2)
                {
                    if (face2 == null || face2.GetType() != face1.GetType())
                        continue;
                    double area = 0;
                    CurveArrArray triangles = new CurveArrArray();
                    for (int i = 0; i < mesh.NumTriangles; i++)
                    {
                        XYZ[] p = { mesh.get_Triangle(i).get_Vertex(0), mesh.get_Triangle(i).get_Vertex(1), mesh.get_Triangle(i).get_Vertex(2) };
                        if (p.Any(v => { IntersectionResult r = face2.Project(v); return r == null || r.Distance > 1e-4; }))
                            continue;
                        CurveArray triangle = new CurveArray();
                        for (int k = 0; k < 3; k++)
                            triangle.Append(Line.CreateBound(p[k], p[(k + 1) % 3]));
                        triangles.Append(triangle);
                        area += (p[1] - p[0]).CrossProduct(p[2] - p[0]).GetLength() / 2;
                    }
                    if (triangles.Size == 0)
                        continue;
                    extraAreas.Add(area);
                    extraCurves.Add(triangles);
                }
            }
            return status;
        }

        /// <summary>Draws the solid's triangulation in the current view.</summary>
        public ResultStatus drawSolid(Colors color)
        {
            if (mSolid == null)
                return ResultStatus.kInvalidInput;
            BrxGeometryUtils.DrawSolidTesselated(mSolid, 0.5, color);
            return ResultStatus.kOk;
        }
    
        /// <summary>
        /// The section of the solid at height z as a profile: where the horizontal plane cuts its
        /// faces (a plane through a bottom or top face cuts just inside), else null.
        /// </summary>
        public ResultStatus elevationSectionProfile(double z, ref BrxGeProfile profile)
        {
            profile = null;
            BrxBoundingBoxXYZ box = BoundingBox;
            if (mSolid == null || box == null || box.Min == null || z < box.Min.Z || z > box.Max.Z)
                return ResultStatus.kNotFound;
            z = Math.Min(Math.Max(z + 1e-9, box.Min.Z + 1e-6), box.Max.Z - 1e-6);
            List<XYZ[]> pieces = new List<XYZ[]>();
            foreach (Face face in mSolid.Faces)
            {
                // The plane crosses the face's loops at points that pair up, in order along the
                // line it cuts the face in, as the pieces inside the face.
                List<XYZ> hits = new List<XYZ>();
                foreach (EdgeArray loop in face.EdgeLoops)
                    foreach (Edge edge in loop)
                    {
                        IList<XYZ> pts = edge.Tessellate();
                        for (int i = 0; i + 1 < pts.Count; i++)
                            if ((pts[i].Z - z) * (pts[i + 1].Z - z) < 0)
                                hits.Add(pts[i] + (pts[i + 1] - pts[i]) * ((z - pts[i].Z) / (pts[i + 1].Z - pts[i].Z)));
                    }
                if (hits.Count < 2)
                    continue;
                XYZ dir = hits[1] - hits[0];
                hits.Sort((a, b) => a.DotProduct(dir).CompareTo(b.DotProduct(dir)));
                for (int i = 0; i + 1 < hits.Count; i += 2)
                    if (!hits[i].IsAlmostEqualTo(hits[i + 1]))
                        pieces.Add(new XYZ[] { hits[i], hits[i + 1] });
            }
            // The pieces chain into closed loops.
            CurveArrArray loops = new CurveArrArray();
            while (pieces.Count > 0)
            {
                CurveArray curves = new CurveArray();
                XYZ start = pieces[0][0], end = pieces[0][1];
                curves.Append(Line.CreateBound(start, end));
                pieces.RemoveAt(0);
                int next;
                while ((next = pieces.FindIndex(p => p[0].IsAlmostEqualTo(end) || p[1].IsAlmostEqualTo(end))) >= 0)
                {
                    XYZ other = pieces[next][0].IsAlmostEqualTo(end) ? pieces[next][1] : pieces[next][0];
                    pieces.RemoveAt(next);
                    curves.Append(Line.CreateBound(end, other));
                    end = other;
                    if (end.IsAlmostEqualTo(start))
                        break;
                }
                if (curves.Size > 2)
                    loops.Append(curves);
            }
            if (loops.Size == 0)
                return ResultStatus.kNotFound;
            profile = BrxGeProfile.createFromCurves(loops);
            return ResultStatus.kOk;
        }

        /// <summary>The solid's separate volumes into solids, each as a BrxSolid.</summary>
        public ResultStatus splitInDistinctBodyArray(BrxArray solids)
        {
            if (solids == null || mSolid == null)
                return ResultStatus.kInvalidInput;
            foreach (Solid piece in SolidUtils.SplitVolumes(mSolid))
            {
                BrxSolid brxSolid = new BrxSolid();
                brxSolid.setSolid(piece);
                solids.add(brxSolid);
            }
            return ResultStatus.kOk;
        }
    }
}
