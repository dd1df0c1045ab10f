//============================================================================//
// Members of RrxBody that the room book's algorithms call. They work on the body's solid (solid
// mode), as RrxBody.Kernel.cs does.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
    public partial class RrxBody
    {
        /// <summary>The centre of mass of the body's solid (null without one).</summary>
        public XYZ Centroid
        {
            get { return m_Solid == null ? null : m_Solid.ComputeCentroid(); }
        }

        /// <summary>Moves (or otherwise transforms) the body.</summary>
        public ResultStatus transform(Transform trans)
        {
            if (m_Solid == null || trans == null)
                return ResultStatus.kNullReference;
            setSolid(SolidUtils.CreateTransformed(m_Solid, trans));
            return ResultStatus.kOk;
        }

        /// <summary>Mirrors the body at the plane.</summary>
        public ResultStatus mirror(Plane plane)
        {
            if (plane == null)
                return ResultStatus.kNullReference;
            return transform(Transform.CreateReflection(plane));
        }

        /// <summary>Scales the body by dFactor about its centroid (1.1 makes it 10% larger).</summary>
        public ResultStatus scale(double dFactor)
        {
            XYZ c = Centroid;
            if (c == null)
                return ResultStatus.kNullReference;
            Transform trans = Transform.Identity;
            trans.BasisX = XYZ.BasisX * dFactor;
            trans.BasisY = XYZ.BasisY * dFactor;
            trans.BasisZ = XYZ.BasisZ * dFactor;
            trans.Origin = c - c * dFactor;
            return transform(trans);
        }

        /// <summary>
        /// Stretches the body along direction by dFactor, keeping its side opposite to direction
        /// in place: stretch(XYZ.BasisZ, 1.1) makes a body 10% higher at its top.
        /// </summary>
        public ResultStatus stretch(XYZ direction, double dFactor)
        {
            if (m_Solid == null || direction == null || direction.IsZeroLength())
                return ResultStatus.kNullReference;
            XYZ d = direction.Normalize();
            List<XYZ> points = new List<XYZ>();
            getVertices(points);
            if (points.Count == 0)
                return ResultStatus.kFail;
            double dMin = double.MaxValue;
            foreach (XYZ p in points)
                dMin = Math.Min(dMin, p.DotProduct(d));
            // x' = x + k (d.x - dMin) d, with k = dFactor - 1
            double k = dFactor - 1.0;
            Transform trans = Transform.Identity;
            trans.BasisX = XYZ.BasisX + d * (k * d.X);
            trans.BasisY = XYZ.BasisY + d * (k * d.Y);
            trans.BasisZ = XYZ.BasisZ + d * (k * d.Z);
            trans.Origin = d * (-k * dMin);
            return transform(trans);
        }

        /// <summary>
        /// Cuts the body at the plane and keeps the part behind it (opposite to the plane's normal).
        /// </summary>
        public ResultStatus section(Plane plane)
        {
            if (m_Solid == null || plane == null)
                return ResultStatus.kNullReference;
            List<XYZ> points = new List<XYZ>();
            getVertices(points);
            double size = 10.0;
            foreach (XYZ p in points)
                size = Math.Max(size, 2.0 * (p - plane.Origin).GetLength());
            XYZ u = plane.XVec * size, v = plane.YVec * size, o = plane.Origin;
            CurveLoop loop = CurveLoop.Create(new List<Curve> {
                Line.CreateBound(o - u - v, o + u - v), Line.CreateBound(o + u - v, o + u + v),
                Line.CreateBound(o + u + v, o - u + v), Line.CreateBound(o - u + v, o - u - v) });
            Solid halfSpace = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, plane.Normal, size);
            setSolid(BooleanOperationsUtils.ExecuteBooleanOperation(m_Solid, halfSpace, BooleanOperationsType.Difference));
            return ResultStatus.kOk;
        }

        /// <summary>True when the point lies inside the body.</summary>
        public bool contains(XYZ point)
        {
            if (m_Solid == null || point == null)
                return false;
            using (SolidCurveIntersectionOptions options = new SolidCurveIntersectionOptions())
            {
                SolidCurveIntersection inside = m_Solid.IntersectWithCurve(Line.CreateBound(point, point + new XYZ(1e4, 0, 0)), options);
                return inside.SegmentCount > 0 && inside.GetCurveSegment(0).GetEndPoint(0).IsAlmostEqualTo(point);
            }
        }

        /// <summary>True when a piece of the segment lies inside the body.</summary>
        public bool segmentIntersectsBody(Curve segment)
        {
            if (m_Solid == null || segment == null)
                return false;
            using (SolidCurveIntersectionOptions options = new SolidCurveIntersectionOptions())
                return m_Solid.IntersectWithCurve(segment, options).SegmentCount > 0;
        }

        /// <summary>The body's disjoint pieces, each as a body of its own, added to bodies.</summary>
        public ResultStatus splitInDistinctBodyArray(RrxArray bodies)
        {
            if (m_Solid == null || bodies == null)
                return ResultStatus.kNullReference;
            foreach (Solid piece in SolidUtils.SplitVolumes(m_Solid))
            {
                RrxBody body = new RrxBody();
                body.setGeometryFromSolid(piece, false);
                bodies.add(body);
            }
            return ResultStatus.kOk;
        }

        /// <summary>Scales the body about its centroid so that it grows by dOffset on each side.</summary>
        public ResultStatus getBodyScaled(double dOffset, ElementId elementId)
        {
            if (m_Solid == null)
                return ResultStatus.kNullReference;
            RrxBoundingBoxXYZ box = BoundingBox;
            double extent = Math.Max(box.Width, Math.Max(box.Depth, box.Height));
            if (extent <= 0)
                return ResultStatus.kFail;
            return scale(1.0 + 2.0 * dOffset / extent);
        }

        /// <summary>A host solid holds no faces without area: nothing to remove.</summary>
        public ResultStatus deleteEmptyFaces()
        {
            return m_Solid == null ? ResultStatus.kNullReference : ResultStatus.kOk;
        }

        /// <summary>The boolean operation giving a new body (the host solid needs no fixing).</summary>
        public RrxBody boolOperWithFix(RrxBody body, RrxBoolOperType boolOperType)
        {
            return boolOper(body, boolOperType);
        }

        /// <summary>The edge loops of the body's faces.</summary>
        public ResultStatus getCurves(CurveArrArray curves, bool bOnlyOuterLoops, object filter)
        {
            if (m_Solid == null || curves == null)
                return ResultStatus.kNullReference;
            foreach (Face face in m_Solid.Faces)
            {
                foreach (EdgeArray loop in face.EdgeLoops)
                {
                    CurveArray array = new CurveArray();
                    foreach (Edge edge in loop)
                        array.Append(edge.AsCurve());
                    curves.Append(array);
                    if (bOnlyOuterLoops)
                        break;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The touching profiles with the body, per face of the body that touches: one
        /// RrxFaceBodyTouchData with the face and its profiles (as the wall step gives its faces);
        /// the host's faces are not split into regions, so bSplitFaceRegions stays false.
        /// </summary>
        public ResultStatus getTouchingProfilesConsideringSplitFaceRegions(RrxBody body, BodyTouchComputeMode computeMode, RrxArray faceBodyTouchDataArray, ref bool bSplitFaceRegions)
        {
            bSplitFaceRegions = false;
            ResultStatus status = ResultStatus.kOk;
            foreach (Face face in body.getSolidFaces())
            {
                RrxArray bodyTouchDataArray = new RrxArray(false, false, -1);
                status = getTouchingProfiles(face, bodyTouchDataArray, computeMode, false);
                if (bodyTouchDataArray.size() > 0)
                    faceBodyTouchDataArray.add(new RrxFaceBodyTouchData { Face = face, BodyTouchDataArray = bodyTouchDataArray });
            }
            return status;
        }
    }
}
