// The members of BrxFaceData for a face's loops, type, normal and base curve, the middle
// geometry between a solid's two largest faces, and its hatch lines.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public partial class BrxFaceData
    {
        /// <summary>Takes the face's loops; its base curve passes through point (the face's own origin when null).</summary>
        ResultStatus setGeometry(Face face, XYZ point)
        {
            if (face == null)
                return ResultStatus.kInvalidInput;
            mLoops.Clear();
            foreach (EdgeArray edges in face.EdgeLoops)
            {
                CurveArray ca = new CurveArray();
                foreach (Edge edge in edges)
                    ca.Append(edge.AsCurveFollowingFace(face));
                addLoop(ca);
            }
            if (face is PlanarFace pf)
            {
                mFaceType = FaceType.kPlanar;
                mNormal = pf.FaceNormal;
                mCurve = getPlanarFaceBaseCurve(pf, point ?? pf.Origin);
            }
            else if (face is CylindricalFace cf)
            {
                mFaceType = FaceType.kCylindrical;
                mNormal = cf.Axis;
                mCurve = getCylindricalFaceBaseCurve(cf, point ?? cf.Origin);
            }
            else
            {
                mFaceType = FaceType.kNone;
                return ResultStatus.kNotImplementable;
            }
            mbUpdateGeometryPrecision = true;
            updateGeometryPrecision();
            return ResultStatus.kOk;
        }

        public ResultStatus setGeometry(Face face)
        {
            return setGeometry(face, null);
        }

        /// <summary>The geometry of face1 with its base curve halfway between face1 and face2.</summary>
        public ResultStatus setGeometryMiddle(BrxSolid solid, Face face1, Face face2)
        {
            if (face1 == null || face2 == null)
                return ResultStatus.kInvalidInput;
            BoundingBoxUV b1 = face1.GetBoundingBox(), b2 = face2.GetBoundingBox();
            XYZ p1 = face1.Evaluate((b1.Min + b1.Max) / 2), p2 = face2.Evaluate((b2.Min + b2.Max) / 2);
            return setGeometry(face1, (p1 + p2) / 2);
        }

        /// <summary>The middle geometry between the solid's two largest faces.</summary>
        public ResultStatus setGeometryMiddle(BrxSolid solid)
        {
            if (solid == null || solid.getFaceArray() == null)
                return ResultStatus.kInvalidInput;
            Face f1 = null, f2 = null;
            foreach (Face face in solid.getFaceArray())
            {
                if (face == null)
                    continue;
                if (f1 == null || face.Area > f1.Area) { f2 = f1; f1 = face; }
                else if (f2 == null || face.Area > f2.Area) f2 = face;
            }
            return setGeometryMiddle(solid, f1, f2);
        }

        /// <summary>
        /// The face's outline and hatch lines (at the highlight context's hatch detail level) into
        /// curveArray; with bAroundVoids the hatching leaves the face's holes out.
        /// </summary>
        public ResultStatus generateHashLines(bool bAroundVoids, object obj, CurveArray curveArray)
        {
            if (curveArray == null)
                return ResultStatus.kInvalidInput;
            BrxHighlightContext context = obj as BrxHighlightContext;
            HatchDetailLevel level = context != null ? context.HatchDetailLevel : HatchDetailLevel.kOnlyOuterContour;
            BrxGeProfile profile = null;
            Transform trans = null;
            ResultStatus rs = getFaceCurvesProfile(ref profile, ref trans);
            Transform back = trans.Inverse;
            for (int i = 0; i < profile.RingCount; i++)
            {
                BrxGeRing ring = profile[i];
                if (ring == null || ring.IsVoid)
                    continue;
                ring.generateHashLines(XYZ.Zero, XYZ.BasisZ, back, level, bAroundVoids ? profile : null, curveArray);
            }
            return rs;
        }
    }

    public static class BrxFaceDataVectors
    {
        /// <summary>
        /// True when the vector's angle to entry n of vectors, shifted by offset, is entry n of
        /// angles (the two lists go in pairs).
        /// </summary>
        public static bool containsAngle(this XYZ vector, double offset, List<double> angles, List<XYZ> vectors)
        {
            if (vector == null || angles == null || vectors == null)
                return false;
            for (int i = 0; i < angles.Count && i < vectors.Count; i++)
                if (vectors[i] != null && Math.Abs(vector.AngleTo(vectors[i]) + offset - angles[i]) < 1e-6)
                    return true;
            return false;
        }
    }
}
