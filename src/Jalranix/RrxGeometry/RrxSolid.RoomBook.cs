//============================================================================//
// Members of RrxSolid that the room book's box data calls.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    public partial class RrxSolid
    {
        /// <summary>The planar faces of the solid that lie in the plane, in faces.</summary>
        public void getSolidFacesInPlane(RrxPlane plane, List<PlanarFace> faces)
        {
            if (faces != null)
                faces.Clear();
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

        /// <summary>
        /// True when the point lies in the solid, on its boundary too: on a piece of a line through
        /// the point (along no face's plane of a box) that lies inside the solid.
        /// </summary>
        public bool isPointInsideSolid(XYZ point)
        {
            if (mSolid == null || point == null)
                return false;
            XYZ direction = new XYZ(1.0e4, 0.3e4, 0.2e4);
            using (SolidCurveIntersectionOptions options = new SolidCurveIntersectionOptions())
            {
                SolidCurveIntersection inside = mSolid.IntersectWithCurve(Line.CreateBound(point - direction, point + direction), options);
                for (int i = 0; i < inside.SegmentCount; i++)
                    if (inside.GetCurveSegment(i).Distance(point) < 1e-9)
                        return true;
                return false;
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
