/*
 * Orders face-and-intersection pairs by the squared distance from a fixed reference point to each
 * intersection point, so an ascending sort puts the nearest hit first.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;

namespace BuildingBook;

class FaceWithIntersectDistanceComparator : IComparer<Tuple<Face, IntersectionResult>>
{
    public FaceWithIntersectDistanceComparator(XYZ referencePoint) => mReferencePoint = referencePoint;

    public virtual int Compare(Tuple<Face, IntersectionResult> f0, Tuple<Face, IntersectionResult> f1)
    {
        // Squared distances keep the same order as true distances, so no square root is needed.
        // For example, 4 < 9 matches 2 < 3.
        double dist0 = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f0.Item2.XYZPoint);
        double dist1 = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f1.Item2.XYZPoint);

        if (dist0 < dist1) { return -1; }
        if (dist0 > dist1) { return 1; }
        return 0;
    }

    private XYZ mReferencePoint;
}
