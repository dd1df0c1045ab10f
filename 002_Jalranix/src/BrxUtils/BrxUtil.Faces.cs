// BrxUtil.getFaces, which its callers use and the first commit does not hold, after the Drx copy
// (DrxUtil.getFaces).
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    public partial class BrxUtil
    {
        /// <summary>
        /// The faces of the solids in the geometry: kTop faces whose normal points up by more than
        /// value (its Z component), kBottom those pointing down by more than value, kTopAndBottom
        /// both, kAll every planar face, kAllKind every face.
        /// </summary>
        public static ResultStatus getFaces(GeometryObject pGeoObj, FilterFaceType faceType, double value, FaceArray faces)
        {
            if (pGeoObj == null || faces == null)
                return ResultStatus.kInvalidInput;
            List<Solid> solids = new List<Solid>();
            getSolids(pGeoObj, solids);
            foreach (Solid solid in solids)
                foreach (Face face in solid.Faces)
                {
                    if (faceType == FilterFaceType.kAllKind)
                    {
                        faces.Append(face);
                        continue;
                    }
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace == null)
                        continue;
                    double z = planarFace.FaceNormal.Z;
                    bool bTop = z > value, bBottom = z < -value;
                    if (faceType == FilterFaceType.kAll || (faceType == FilterFaceType.kTop && bTop) ||
                        (faceType == FilterFaceType.kBottom && bBottom) || (faceType == FilterFaceType.kTopAndBottom && (bTop || bBottom)))
                        faces.Append(face);
                }
            return ResultStatus.kOk;
        }
    }
}
