/*
 * Finds a point inside a Revit solid and finds the solid's faces that a curve lies on.
 * getPointInsideSolid tries the centroid first, then points nudged inward from each face, and
 * checks each one with isPointInsideSolid. getFacesOnTopOfCurve picks candidate faces by pairing
 * the curve type with the face type. It confirms each candidate by sampling the curve at ever
 * finer parameters, first by projecting the samples onto the face and then by crossing the face
 * with lines along the given normal. Confirmed faces are appended to the caller's FaceArray. Both
 * methods read the solid held in mSolid, and the five-argument overload only forwards to the
 * four-argument one.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxSolid
    {
        /// <summary>
        /// A point inside the solid: the centroid when it lies inside, else a point a little inside
        /// the middle of the first face that gives one. Null for an empty solid.
        /// </summary>
        public XYZ getPointInsideSolid()
        {
            // Without a solid there is nothing to test against, so null is returned before
            // Centroid is read.
            if (mSolid == null)
                return null;
            XYZ centroid = Centroid;
            // The centroid is kept only if the ray-parity test in isPointInsideSolid counts it as
            // inside; for a ring-shaped or L-shaped solid it can lie outside.
            if (centroid != null && isPointInsideSolid(centroid))
                return centroid;
            foreach (Face face in mSolid.Faces)
            {
                BoundingBoxUV box = face.GetBoundingBox();
                // This is the centre of the face's UV bounding box; on a face with a hole or a
                // notch this parameter can fall off the face, and the inside test below then
                // rejects it.
                UV mid = new UV((box.Min.U + box.Max.U) * 0.5, (box.Min.V + box.Max.V) * 0.5);
                XYZ normal = face.ComputeNormal(mid);
                XYZ point = face.Evaluate(mid);
                if (normal == null || point == null)
                    continue;
                // Steps 0.001 against the face normal at that point; the candidate is used only if
                // the inside test accepts it.
                XYZ inside = point - normal.Normalize() * 1.0e-3;
                if (isPointInsideSolid(inside))
                    return inside;
            }
            // When no face gives an inside point, the centroid is returned anyway, even though it
            // failed the test, and it may be null.
            return centroid;
        }

        /// <summary>
        /// The same as the four-argument search; the callers pass a second flag (always false)
        /// that this search does not use.
        /// </summary>
        public ResultStatus getFacesOnTopOfCurve(Curve curve, XYZ normal, bool bIfCurveIsInvalidGetMaxAreaFace, bool bUnused, FaceArray faceArray)
        {
            // bUnused is dropped here, so both overloads give the same result for the same other
            // arguments.
            return getFacesOnTopOfCurve(curve, normal, bIfCurveIsInvalidGetMaxAreaFace, faceArray);
        }

        /// <summary>
        /// Appends to faceArray, which the caller owns and which may already hold faces, the faces
        /// of the solid that the curve lies on: planar faces for a Line and cylindrical faces for
        /// an Arc. Any other curve type matches nothing and still returns kOk.
        /// </summary>
        public ResultStatus getFacesOnTopOfCurve(Curve curve, XYZ normal, bool bIfCurveIsInvalidGetMaxAreaFace, FaceArray faceArray)
        {
            ResultStatus rStatus = ResultStatus.kOk;
            FaceArray fArray = getFaceArray();
            IntersectionResultArray intArr = null;

            if (mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (fArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (faceArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A null curve is handled before normal is checked, because this branch does not use
            // normal.
            if (curve == null)
            {
                if (bIfCurveIsInvalidGetMaxAreaFace)
                {
                    Face maxAreafce = null;
                    double faceArea = 0;
                    foreach (Face f in fArray)
                    {
                        if (f == null)
                        {
                            continue;
                        }

                        // faceArea starts at 0, so a face is chosen only if isBigger judges its
                        // area larger than zero, and among faces of equal area the first one found
                        // is kept. If no face qualifies, faceArray stays as it was and kOk is
                        // returned.
                        if (BrxUtilDb.isBigger(f.Area, faceArea))
                        {
                            faceArea = f.Area;
                            maxAreafce = f;
                        }
                    }

                    if (maxAreafce != null)
                    {
                        faceArray.Append(maxAreafce);
                    }
                }
                else
                {
                    // Without the flag, a null curve gives kIgnoreElement and adds nothing.
                    rStatus = ResultStatus.kIgnoreElement;
                }

                return rStatus;
            }

            if (normal == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // These are exact type comparisons: the curve's runtime type must be Line or Arc
            // itself.
            bool bCurveTypeIsLine = (curve.GetType() == typeof(Line));
            bool bCurveTypeIsArc = (curve.GetType() == typeof(Arc));

            Line projectingLine = null;
            SetComparisonResult nInt = SetComparisonResult.Disjoint;
            foreach (Face face in fArray)
            {
                if (face == null)
                {
                    continue;
                }

                bool bConditionMeet = false;
                bool bFaceCondition = false;
                if (bCurveTypeIsLine && face.GetType() == typeof(PlanarFace))
                {
                    PlanarFace pFace = face as PlanarFace;
                    if (pFace == null)
                    {
                        continue;
                    }
                    // The line's direction, from its start point to its end point.
                    XYZ xyz = curve.GetEndPoint(1) - curve.GetEndPoint(0);
                    xyz = xyz.Normalize();
                    if (xyz == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    // A planar face qualifies only if its normal is perpendicular to both the
                    // given normal and the line, so the face's plane is parallel to both
                    // directions.
                    if (BrxUtil.isPerpendicular(pFace.FaceNormal, normal) && BrxUtil.isPerpendicular(pFace.FaceNormal, xyz))
                    {
                        bFaceCondition = true;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (bCurveTypeIsArc && face.GetType() == typeof(CylindricalFace))
                {
                    bFaceCondition = true;
                }
                else
                {
                    continue;
                }

                // Bisection sampling on the normalized parameter: nDiv takes the values 2, 4 and
                // so on up to 64, and each pass visits only the new odd multiples of 1/nDiv. Pass
                // one tests t = 0.5, pass two tests 0.25 and 0.75, and pass three tests 0.125,
                // 0.375, 0.625 and 0.875, giving up to 63 points in all and stopping at the first
                // hit.
                for (int j = 0, nDiv = 1; j < 6; j++)
                {
                    if (bConditionMeet)
                    {
                        break;
                    }

                    nDiv = nDiv << 1;
                    double d_t = 2 / (double)nDiv;
                    double t = d_t * 0.5;
                    for (int i = nDiv - 1; (i >= 0) && (bConditionMeet == false); i -= 2)
                    {
                        // When the point does not project onto the face, this gives null, which
                        // leaves the condition false.
                        IntersectionResult intResult = face.Project(curve.Evaluate(t, true));
                        // A point counts as on the face only when its projection distance equals
                        // zero as BrxUtilDb.isEqual judges it.
                        bConditionMeet = (intResult != null && BrxUtilDb.isEqual(intResult.Distance, 0d));
                        t += d_t;
                    }
                }

                // This second test runs only when no sample lies on the face: the same bisection
                // over five passes (up to 31 points) shoots a line along normal through each
                // sample.
                if (bConditionMeet == false)
                {
                    for (int j = 0, nDiv = 1; j < 5 && (bConditionMeet == false); j++)
                    {
                        nDiv = nDiv << 1;
                        double d_t = 2 / (double)nDiv;
                        double t = d_t * 0.5;
                        for (int i = nDiv - 1; (i >= 0) && (bConditionMeet == false); i -= 2)
                        {
                            XYZ xyz = curve.Evaluate(t, true);
                            if (xyz == null)
                            {
                                continue;
                            }
                            // The line reaches 1000 times normal to each side of the point, so its
                            // extent scales with the length of normal as passed.
                            rStatus = BrxGeometryUtils.createNewLine(xyz - normal * 1000, xyz + normal * 1000, ref projectingLine);
                            if (rStatus == ResultStatus.kOk && projectingLine != null)
                            {
                                nInt = face.Intersect(projectingLine, out intArr);
                                // Subset means the line lies in the face; setting j to 5 ends the
                                // outer loop as well, and the edge test below then decides the
                                // face.
                                if (nInt == SetComparisonResult.Subset)
                                {
                                    j = 5;
                                    break;
                                }

                                if (intArr != null)
                                {
                                    // Any crossing point of the line with the face accepts the
                                    // face.
                                    bConditionMeet |= (intArr.Size > 0);
                                }
                            }

                            t += d_t;
                        }
                    }

                    // A line lying within the face counts only if it crosses an edge in any of the
                    // face's edge loops.
                    if (nInt == SetComparisonResult.Subset && projectingLine != null)
                    {
                        CurveArray caArr = new CurveArray();
                        try
                        {
                            Edge edge = null;
                            EdgeArray eArray = null;
                            Curve tempCurver = null;
                            Curve revitCurve = projectingLine;
                            for (int i = 0, iend = face.EdgeLoops.Size; (i < iend) && (bConditionMeet == false); ++i)
                            {
                                eArray = face.EdgeLoops[i];
                                if (eArray == null)
                                {
                                    continue;
                                }
                                foreach (Edge e in eArray)
                                {
                                    edge = e;
                                    if (edge == null)
                                    {
                                        continue;
                                    }

                                    tempCurver = edge.AsCurve();
                                    if (tempCurver == null)
                                    {
                                        continue;
                                    }
                                    nInt = revitCurve.Intersect(tempCurver, out intArr);
                                    if (intArr != null && intArr.Size > 0)
                                    {
                                        bConditionMeet = true;
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            caArr.Dispose();
                        }
                    }
                    // A face that passes neither test is left out.
                    if (bConditionMeet == false)
                    {
                        continue;
                    }
                }

                // For an arc on a cylinder, the face is appended unless it is already in faceArray
                // by ==. Then every other cylindrical face whose axis, both radii and origin
                // BrxUtil.compare judges equal is appended under the same check, so faces of one
                // cylinder are returned together.
                if (bCurveTypeIsArc && face.GetType() == typeof(CylindricalFace))
                {
                    bool bSimilarFacesExists = false;
                    foreach (Face f in faceArray)
                    {
                        bSimilarFacesExists |= (face == f);
                    }
                    if (bSimilarFacesExists == false)
                    {
                        faceArray.Append(face);
                    }

                    CylindricalFace cylindricalFaceAcc = face as CylindricalFace;
                    if (cylindricalFaceAcc == null)
                    {
                        continue;
                    }
                    foreach (Face cylfinder in fArray)
                    {
                        if (cylfinder == null)
                        {
                            continue;
                        }

                        if (cylfinder != face && cylfinder.GetType() == typeof(CylindricalFace))
                        {
                            CylindricalFace cylfinderAcc = cylfinder as CylindricalFace;
                            if (cylfinderAcc == null)
                            {
                                continue;
                            }
                            if (BrxUtil.compare(cylindricalFaceAcc.Axis, cylfinderAcc.Axis) == CompareStatus.kEquals &&
                                BrxUtil.compare(cylindricalFaceAcc.get_Radius(0), cylfinderAcc.get_Radius(0)) == CompareStatus.kEquals &&
                                BrxUtil.compare(cylindricalFaceAcc.get_Radius(1), cylfinderAcc.get_Radius(1)) == CompareStatus.kEquals &&
                                BrxUtil.compare(cylindricalFaceAcc.Origin, cylfinderAcc.Origin) == CompareStatus.kEquals)
                            {
                                bSimilarFacesExists = false;
                                foreach (Face f in faceArray)
                                {
                                    bSimilarFacesExists |= (cylfinder == f);
                                }
                                if (bSimilarFacesExists == false)
                                {
                                    faceArray.Append(cylfinder);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Planar faces are appended with no check against faces already in faceArray.
                    faceArray.Append(face);
                }
            }

            // kOk is returned here whatever status the createNewLine calls left in rStatus.
            return ResultStatus.kOk;
        }
    }
}
