/*
 * Tests a triangle against a stored plane, a set of curves and a reference triangle, and collects
 * the edges of triangles judged to overlap. trianglesOverlap projects the three input points onto
 * mPlane, builds the projected triangle's three edges and intersects them with each curve in
 * mCurves. An overlap needs either intersection points near the plane, or a vertex near the plane
 * plus one triangle holding a vertex of the other. Overlapping edge sets are appended to
 * mCurveArray, which CurveArray exposes, so repeated calls accumulate results. drawTriangle is a
 * static helper that draws three lines in the current view and groups them under a numbered name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Analysis;
using Jalranix.RrxEnums;
using RrxGeom = Jalranix.RrxGeometry;

namespace Jalranix.RrxUtils
{
    public class RrxTriangleData : IDisposable
    {
        private readonly RrxGeom.RrxPlane mPlane = new RrxGeom.RrxPlane();

        /// <summary>
        /// Vertices of the reference triangle, which trianglesOverlap tests against the projected
        /// input triangle in both directions.
        /// </summary>
        private Autodesk.Revit.DB.XYZ mPoint1;
        private Autodesk.Revit.DB.XYZ mPoint2;
        private Autodesk.Revit.DB.XYZ mPoint3;

        /// <summary>
        /// Curves intersected with each edge of the projected triangle; null entries are skipped.
        /// </summary>
        private Autodesk.Revit.DB.CurveArray mCurves;
        /// <summary>
        /// Holds one CurveArray per overlapping triangle, and stays null until the first overlap is
        /// recorded.
        /// </summary>
        private Autodesk.Revit.DB.CurveArrArray mCurveArray;

        private void ReleaseManaged()
        {
        }

        /// <summary>
        /// Returns kInvalidInput if a point or its projection is null, kFail if an edge line cannot
        /// be built, and kOk otherwise, whether or not an overlap was found; only an overlap
        /// changes state, by appending to mCurveArray.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus trianglesOverlap(XYZ pt1, XYZ pt2, XYZ pt3)
        {
            // dists first collects distances from mPlane of edge intersection points, then the
            // projection offsets; its Min drives both tolerance tests below.
            using (var dists = new RrxRange())
            {
                if (pt1 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
                if (pt2 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
                if (pt3 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

                var p1 = mPlane.project(pt1);
                if (p1 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
                var p2 = mPlane.project(pt2);
                if (p2 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
                var p3 = mPlane.project(pt3);
                if (p3 == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

                var triCurves = new Autodesk.Revit.DB.CurveArray();
                Autodesk.Revit.DB.CurveArray overlapCurves = null;
                Autodesk.Revit.DB.Line line = null;
                Jalranix.RrxEnums.ResultStatus ret;
                Autodesk.Revit.DB.IntersectionResultArray intersectionResults = null;

                var count = 0;

                if (triCurves == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

                line = null;
                // The same line variable is reused for every edge through the ref argument, so
                // each new Line is appended before the next call replaces the reference.
                ret = RrxGeometryUtils.createNewLine(p1, p2, ref line);
                if (ret != Jalranix.RrxEnums.ResultStatus.kOk)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                if (line == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                triCurves.Append(line);

                ret = RrxGeometryUtils.createNewLine(p2, p3, ref line);
                if (ret != Jalranix.RrxEnums.ResultStatus.kOk)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                if (line == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                triCurves.Append(line);

                ret = RrxGeometryUtils.createNewLine(p3, p1, ref line);
                if (ret != Jalranix.RrxEnums.ResultStatus.kOk)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                if (line == null)
                    return Jalranix.RrxEnums.ResultStatus.kFail;
                triCurves.Append(line);

                foreach (Autodesk.Revit.DB.Curve curveB in this.mCurves)
                {
                    if (curveB == null)
                        continue;

                    foreach (Autodesk.Revit.DB.Curve curveT in triCurves)
                    {
                        if (curveT == null)
                            continue;

                        intersectionResults = null;
                        // A non-Disjoint result with a non-null result array adds one to count
                        // however many points it holds, and each point's distance from mPlane goes
                        // into dists.
                        if (curveB.Intersect(curveT, out intersectionResults) != Autodesk.Revit.DB.SetComparisonResult.Disjoint)
                        {
                            if (intersectionResults == null)
                                continue;

                            foreach (Autodesk.Revit.DB.IntersectionResult result in intersectionResults)
                            {
                                if (result == null)
                                    continue;
                                dists.Include(mPlane.distanceTo(result.XYZPoint));
                            }

                            count += 1;
                        }
                    }
                }

                bool add = false;
                // An overlap here needs at least one edge hit with Min below 0.05; for example,
                // hits at distances 0.02 and 0.3 give Min 0.02, so add becomes true.
                if ((count > 0) && (dists.Min < 0.05))
                    add = true;

                if (!add)
                {
                    // The offsets between each input point and its projection join any
                    // intersection distances already in dists, so Min covers both; with no hits
                    // and offsets 0.01, 0.2 and 0.3, Min is 0.01 and the containment tests run.
                    dists.Include(p1.DistanceTo(pt1));
                    dists.Include(p2.DistanceTo(pt2));
                    dists.Include(p3.DistanceTo(pt3));

                    if (dists.Min < 0.05)
                    {
                        // Containment is tested both ways, first a reference vertex inside the
                        // projected triangle, then a projected vertex inside the reference
                        // triangle; the first true test ends the chain.
                        if (RrxGeometryUtils.isPointInTriangle(mPoint1, p1, p2, p3))
                            add = true;
                        else if (RrxGeometryUtils.isPointInTriangle(mPoint2, p1, p2, p3))
                            add = true;
                        else if (RrxGeometryUtils.isPointInTriangle(mPoint3, p1, p2, p3))
                            add = true;
                        else if (RrxGeometryUtils.isPointInTriangle(p1, mPoint1, mPoint2, mPoint3))
                            add = true;
                        else if (RrxGeometryUtils.isPointInTriangle(p2, mPoint1, mPoint2, mPoint3))
                            add = true;
                        else if (RrxGeometryUtils.isPointInTriangle(p3, mPoint1, mPoint2, mPoint3))
                            add = true;
                    }
                }

                if (add)
                    overlapCurves = triCurves;

                if (overlapCurves == null)
                    return Jalranix.RrxEnums.ResultStatus.kOk;

                // Created only when an overlap is about to be recorded, so CurveArray returns null
                // until then.
                if (mCurveArray == null)
                    mCurveArray = new Autodesk.Revit.DB.CurveArrArray();

                if (mCurveArray == null)
                    return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

                // The whole projected edge set is stored, not the intersection points.
                mCurveArray.Append(overlapCurves);
                return Jalranix.RrxEnums.ResultStatus.kOk;
            }
        }

        /// <summary>
        /// i only names the group type, giving "tri 3" for i = 3.
        /// </summary>
        public static void drawTriangle(int i,
            XYZ vertex0,
            XYZ vertex1,
            XYZ vertex2,
            Jalranix.RrxEnums.Colors color)
        {
            Autodesk.Revit.DB.Element line = null;
            try
            {
                line = null;

                List<ElementId> lineList = new List<ElementId>();
                string name = string.Format("tri {0}", i);

                // The normal is the cross product of the two edges leaving vertex0, and vertex0 is
                // the origin, so the plane contains all three vertices.
                Autodesk.Revit.DB.Plane pln = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(
                (vertex1 - vertex0).CrossProduct(vertex2 - vertex0), vertex0);

                Autodesk.Revit.DB.SketchPlane sketch = Autodesk.Revit.DB.SketchPlane.Create(
                RrxContext.currentContext().document(), pln);

                // Each edge's id is collected only if addLineToProject sets line; the collected
                // ids are then grouped so the triangle can be selected as one unit.
                RrxUtil.addLineToProject(vertex0, vertex1, color, RrxContext.currentContext().view(), false, ref line);
                if (line != null)
                    lineList.Add(line.Id);
                RrxUtil.addLineToProject(vertex1, vertex2, color, RrxContext.currentContext().view(), false, ref line);
                if (line != null)
                    lineList.Add(line.Id);
                RrxUtil.addLineToProject(vertex2, vertex0, color, RrxContext.currentContext().view(), false, ref line);
                if (line != null)
                    lineList.Add(line.Id);

                Autodesk.Revit.DB.Group tri = RrxContext.currentContext().document().Create.NewGroup(lineList);
                if ((tri != null) && (tri.GroupType != null))
                    tri.GroupType.Name = name;
            }
            catch (Exception ex)
            {
                // Any exception ends the method without rethrowing; the message is kept only in
                // this local.
                string exMsg = ex.Message;
            }
        }

        public CurveArrArray CurveArray
        {
            get { return mCurveArray; }
        }

        public CurveArray Curves
        {
            get { return mCurves; }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Runs in a try so that mPlane is still disposed in the finally block if
                    // ReleaseManaged throws.
                    ReleaseManaged();
                }
                finally
                {
                    mPlane.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);              // Dispose of managed objects
            GC.SuppressFinalize(this);  // This object will already be cleaned up
        }
    }
}
