using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// DrxBodyTouchData's face collection.
    /// </summary>
    public partial class DrxBodyTouchData
    {
        static bool samePlane(Plane a, Plane b)
        {
            return a.Normal.IsAlmostEqualTo(b.Normal, 1e-6) &&
                   System.Math.Abs(a.Normal.DotProduct(b.Origin - a.Origin)) < 1e-6;
        }

        static DrxBodyTouchData findPlane(DrxArray arr, Plane plane)
        {
            for (int i = 0; i < arr.size(); i++)
            {
                DrxBodyTouchData data = arr.getAt(i) as DrxBodyTouchData;
                if (data != null && data.mPlane != null && samePlane(data.mPlane, plane))
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Merges one face loop into arr, keyed by its plane: an entry whose plane matches, as is
        /// or with the normal flipped, receives the loop; otherwise a new entry is added with the
        /// loop's own plane. With ignoreInsideFace set, only a flipped match counts. Loops of the
        /// first body go to Curves, the others to Curves1 (and become faces).
        /// </summary>
        public static ResultStatus addFace(CurveArray curveArray, DrxArray arr, bool bFirstBody, bool ignoreInsideFace)
        {
            if (arr == null || curveArray == null)
                return ResultStatus.kInvalidInput;
            Plane plane = null;
            ResultStatus rs = DrxGeometryUtils.getPlaneFromCurves(curveArray, ref plane);
            if (rs != ResultStatus.kOk)
                return rs;
            if (plane == null)
                return ResultStatus.kInvalidInput;

            DrxBodyTouchData data = ignoreInsideFace ? null : findPlane(arr, plane);
            if (data == null)
                data = findPlane(arr, Plane.CreateByNormalAndOrigin(plane.Normal.Negate(), plane.Origin));
            if (data == null)
            {
                data = new DrxBodyTouchData();
                data.mPlane = plane;
                XYZ sum = XYZ.Zero;
                foreach (Curve c in curveArray)
                    sum = sum + c.GetEndPoint(0);
                data.mCentroid = sum / System.Math.Max(1, curveArray.Size);
                arr.add(data);
            }

            CurveArray loop = null;
            DrxUtil.copy(ref loop, curveArray);
            if (bFirstBody)
            {
                data.mCurves.Append(loop);
            }
            else
            {
                DrxFace face = new DrxFace(loop);
                if (data.mFaceGeometry1.add(face) == ResultStatus.kOk)
                    data.mCurves1.Append(loop);
                else
                    face.Dispose();
                data.mbCurves1TakeFromCurveArray = true;
            }
            return ResultStatus.kOk;
        }

        /// <summary>Adds a kernel face: its edge loop as lines.</summary>
        public static unsafe ResultStatus addFace(AModeler.Face* face, DrxArray arr, bool bFirstBody, bool ignoreInsideFace)
        {
            if (face == null)
                return ResultStatus.kInvalidInput;
            List<AModeler.Point3d> points = AModeler.Kernel.facePoints(face);
            CurveArray curves = new CurveArray();
            for (int i = 0; i < points.Count; i++)
            {
                AModeler.Point3d a = points[i], b = points[(i + 1) % points.Count];
                XYZ pa = new XYZ(a.x, a.y, a.z), pb = new XYZ(b.x, b.y, b.z);
                if (pa.DistanceTo(pb) > 1e-9)
                    curves.Append(Line.CreateBound(pa, pb));
            }
            return addFace(curves, arr, bFirstBody, ignoreInsideFace);
        }
    }
}
