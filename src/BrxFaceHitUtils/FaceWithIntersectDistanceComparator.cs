/*
 * Orders face and intersection pairs by how close each intersection point lies to a reference
 * point fixed at construction, so an ascending sort puts the nearest hit first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.BrxGeometry;

namespace BrxFaceHitUtils {
    internal class FaceWithIntersectDistanceComparator : IComparer<System.Tuple<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.IntersectionResult>> {
        
        private XYZ mReferencePoint;

        public FaceWithIntersectDistanceComparator(XYZ referencePoint) {
            mReferencePoint = referencePoint;
        }

        /// <summary>
        /// Compares squared distances, which give the same order as true distances without a square
        /// root; for example, hits 3 and 4 units away give 9 and 16, so f0 sorts first (-1). Equal
        /// distances return 0, and List.Sort may then leave the pair in either order.
        /// </summary>
        public int Compare(System.Tuple<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.IntersectionResult> f0, System.Tuple<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.IntersectionResult> f1) {
            
            double squaredDistanceToReferencePointF0 = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f0.Item2.XYZPoint);
            double squaredDistanceToReferencePointF1 = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f1.Item2.XYZPoint);

            if (squaredDistanceToReferencePointF0 < squaredDistanceToReferencePointF1) {
                return -1;
            }
            if (squaredDistanceToReferencePointF0 > squaredDistanceToReferencePointF1) {
                return 1;
            }

            return 0;
        }
    }
}
