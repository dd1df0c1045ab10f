using Autodesk.Revit.DB;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>DrxUtil's copy of curve loops (its caller: DrxCurveVectorBox).</summary>
    public partial class DrxUtil
    {
        /// <summary>Appends a copy of each loop of arrFrom to arrTo (made when null).</summary>
        public static ResultStatus copy(ref CurveArrArray arrTo, CurveArrArray arrFrom)
        {
            if (arrTo == null)
                arrTo = new CurveArrArray();
            if (arrFrom == null)
                return ResultStatus.kNullReference;
            foreach (CurveArray loop in arrFrom)
            {
                if (loop == null)
                    continue;
                CurveArray copied = null;
                copy(ref copied, loop);
                arrTo.Append(copied);
            }
            return ResultStatus.kOk;
        }
    }
}

namespace Jalranix.DrxUtils
{
    /// <summary>DrxUtil's face lookup.</summary>
    public partial class DrxUtil
    {
        static void getSolids(GeometryObject pGeoObj, System.Collections.Generic.List<Solid> solids)
        {
            if (pGeoObj is Solid solid)
            {
                if (solid.Faces.Size > 0 && solid.Volume > 1e-6)
                    solids.Add(solid);
            }
            else if (pGeoObj is GeometryElement element)
            {
                foreach (GeometryObject obj in element)
                    getSolids(obj, solids);
            }
            else if (pGeoObj is GeometryInstance instance)
            {
                getSolids(instance.GetInstanceGeometry(), solids);
            }
        }

        /// <summary>
        /// The faces of the solids in the geometry: kTop faces whose normal points up by more than
        /// value (its Z component), kBottom those pointing down by more than value, kTopAndBottom
        /// both, kAll every planar face, kAllKind every face.
        /// </summary>
        public static ResultStatus getFaces(GeometryObject pGeoObj, FaceType faceType, double value, FaceArray faces)
        {
            if (pGeoObj == null || faces == null)
                return ResultStatus.kInvalidInput;
            System.Collections.Generic.List<Solid> solids = new System.Collections.Generic.List<Solid>();
            getSolids(pGeoObj, solids);
            foreach (Solid solid in solids)
                foreach (Face face in solid.Faces)
                {
                    if (faceType == FaceType.kAllKind)
                    {
                        faces.Append(face);
                        continue;
                    }
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace == null)
                        continue;
                    double z = planarFace.FaceNormal.Z;
                    bool bTop = z > value, bBottom = z < -value;
                    if (faceType == FaceType.kAll || (faceType == FaceType.kTop && bTop) ||
                        (faceType == FaceType.kBottom && bBottom) || (faceType == FaceType.kTopAndBottom && (bTop || bBottom)))
                        faces.Append(face);
                }
            return ResultStatus.kOk;
        }
    }
}
