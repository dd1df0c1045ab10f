//============================================================================//
// Members of RrxSolid that the room book's box data calls and the first commit does not hold,
// written from those callers.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    public partial class RrxSolid
    {
        /// <summary>The planar faces of the solid that lie in the plane, added to faces.</summary>
        public void getSolidFacesInPlane(RrxPlane plane, List<PlanarFace> faces)
        {
            if (mSolid == null || plane == null || faces == null)
                return;
            foreach (Face face in mSolid.Faces)
            {
                PlanarFace planarFace = face as PlanarFace;
                if (planarFace != null && planarFace.FaceNormal.CrossProduct(plane.Normal).IsZeroLength()
                    && RrxUtilDb.isEqual(plane.distanceTo(planarFace.Origin), 0.0))
                    faces.Add(planarFace);
            }
        }

        /// <summary>True when the point lies inside the solid.</summary>
        public bool isPointInsideSolid(XYZ point)
        {
            if (mSolid == null || point == null)
                return false;
            using (SolidCurveIntersectionOptions options = new SolidCurveIntersectionOptions())
            {
                SolidCurveIntersection inside = mSolid.IntersectWithCurve(Line.CreateBound(point, point + new XYZ(1e4, 0, 0)), options);
                return inside.SegmentCount > 0 && inside.GetCurveSegment(0).GetEndPoint(0).IsAlmostEqualTo(point);
            }
        }

        /// <summary>The solid's disjoint pieces, each as a solid of its own, added to solids.</summary>
        public ResultStatus splitInDistinctBodyArray(RrxArray solids)
        {
            if (mSolid == null || solids == null)
                return ResultStatus.kNullReference;
            foreach (Solid piece in SolidUtils.SplitVolumes(mSolid))
            {
                RrxSolid solid = new RrxSolid();
                solid.setSolid(piece);
                solids.add(solid);
            }
            return ResultStatus.kOk;
        }
    }
}
