//============================================================================//
// Members of RrxSolid that work on the host's solids.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    public partial class RrxSolid
    {
        public double Volume
        {
            get { return mSolid == null ? 0 : mSolid.Volume; }
        }

        public XYZ Centroid
        {
            get { return mSolid == null ? null : mSolid.ComputeCentroid(); }
        }

        /// <summary>A new solid: this one combined with solid by boolOper; this one stays as it is.</summary>
        public RrxSolid boolOper(RrxSolid solid, RrxBoolOperType boolOper)
        {
            if (solid == null)
                return null;
            RrxSolid result = new RrxSolid();
            result.setSolid(copySolid(mSolid, BoundingBox));
            result.boolOper2(solid, boolOper);
            return result;
        }

        /// <summary>A copy of the solid; the box is the caller's cache of its extent.</summary>
        public static Solid copySolid(Solid pSolid, RrxBoundingBoxXYZ pBBox)
        {
            if (pSolid == null)
                return null;
            return SolidUtils.Clone(pSolid);
        }

        /// <summary>
        /// The distance between the two solids: 0 where they share volume, otherwise the
        /// smallest distance between points of their edges; closestPoints gets the two points.
        /// </summary>
        public ResultStatus getMinimumDistance(RrxSolid body, ref double dMinDistance, List<XYZ> closestPoints)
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
        public ResultStatus slice(Curve curve, XYZ normal, bool bNormalSide, ref RrxSolid solid, ref RrxSolid other)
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
            solid = new RrxSolid();
            solid.setSolid(BooleanOperationsUtils.ExecuteBooleanOperation(mSolid, half, BooleanOperationsType.Intersect));
            other = new RrxSolid();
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
                    RrxGeometryUtils.sortCurves(ref ca, ref tol);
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
                RrxSolid temp = new RrxSolid();
                temp.setSolid(solid);
                return boolOper2(temp, RrxBoolOperType.kBoolOperUnite);
            }
            setSolid(solid);
            return mSolid != null ? ResultStatus.kOk : ResultStatus.kFail;
        }
    }
}
