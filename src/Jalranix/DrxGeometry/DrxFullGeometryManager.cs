/*
 * Turns Revit element geometry into plan profiles and clips curves at a horizontal cut height,
 * through one shared instance returned by instance(). getCurvesFromGeometry keeps the faces whose
 * estimated normal has a Z component, or the curtain cell loops of footprint roofs, and turns
 * their edge loops into one CurveArrArray per face or cell. sectionCurvesAtZ can trim those loops
 * to the part above or below a Z value. projectCurvesToProfile then unions the closed loops into a
 * DrxGeProfile and reports their vertical extent. Computed profiles can be stored and looked up
 * per element and level. init marks the manager ready and empties its caches and profile map, done
 * marks it not ready, and Dispose releases the profile map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;

using EDrx = Jalranix.DrxEnums;
// ReSharper disable CheckNamespace

namespace Jalranix.DrxGeometry
{
    public partial class DrxFullGeometryManager: IDisposable
    {
        /// <summary>
        /// The geometry and stair caches and the list of updated levels are emptied by both init
        /// and done.
        /// </summary>
        private readonly Dictionary<object, object> mGeometryCache = new Dictionary<object, object>();
        private readonly Dictionary<object, object> mStairCache = new Dictionary<object, object>();
        private readonly List<String> mUpdatedLevels = new List<String>();
        bool mbInitialized;
        bool mbCacheIs3D;
        /// <summary>
        /// Created lazily by instance() and then shared by every caller.
        /// </summary>
        static DrxFullGeometryManager mpInstance = null;
        private bool mJoinWalls = false;

        private EDrx.ResultStatus mLastOperationResultStatus;
        /// <summary>
        /// When set, it is called with each face that passes the optional face validation in
        /// getCurvesFromGeometry. Its status is ignored, so it cannot filter faces.
        /// </summary>
        private DrxIDataValidation mElementGeometryExtraOperation;

        /// <summary>
        /// Holds the geometry profiles of known elements, one profile per element and level.
        /// The key is a pair of the element's integer id and its level's integer id, and the value is a DrxGeProfile
        /// </summary>
        private readonly DrxMap mRoomElementsProfilesMap = new DrxMap();

        /// <summary>
        /// Creates the manager on the first call and returns that same object on every later call.
        /// init is not run here, so isInitialized stays false until a caller calls init.
        /// </summary>
        public static DrxFullGeometryManager instance()
        {
            if (mpInstance == null)
            {
                mpInstance = new DrxFullGeometryManager();
            }

            return mpInstance;
        }

        /// <summary>
        /// Unlike done, this also empties the per-element profile map, so profiles added before a
        /// new init are lost.
        /// </summary>
        public void init()
        {
            mbInitialized = true;
            mGeometryCache.Clear();
            mUpdatedLevels.Clear();
            mStairCache.Clear();
            mRoomElementsProfilesMap.deleteAll();
        }

        /// <summary>
        /// Leaves mRoomElementsProfilesMap untouched, so stored element profiles stay available
        /// through getElementProfile until the next init or Dispose.
        /// </summary>
        public void done()
        {
            mbInitialized = false;
            mGeometryCache.Clear();
            mUpdatedLevels.Clear();
            mStairCache.Clear();
        }

        public DrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView, BoundingBoxXYZ sectionBox )
        {
            // The height computed by the full overload is discarded.
            double height = 0;
            return getProjectedProfile(elem, getFrom3DView, sectionBox, ref height);
        }

        /// <summary>
        /// Returns the projected profile of the element without a section box.
        /// Need to know the max height? Use the overload that takes a height reference.
        /// </summary>
        public DrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView)
        {
            double height = 0;
            return getProjectedProfile(elem, getFrom3DView, null, ref height);
        }
        /// <summary>
        /// Clips one bound Line or Arc at the plane z = zHeight and appends the kept part to
        /// result, which is created when null; existing contents are kept. The kept part is the one
        /// above when keepUpper is set, otherwise the one below. It returns kIntersect when the
        /// curve was cut, and kAbove or kBelow when the whole curve lies on one side, in which case
        /// the curve is appended only if that side is kept. It returns kError for unbound curves,
        /// for any other curve type, and for arc cases it cannot split.
        /// </summary>
        public EDrx.PlaneSectionType sectionCurveAtZ(Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            if (!curve.IsBound)
                return EDrx.PlaneSectionType.kError;

            if (result == null )
            {
                result = new CurveArray();
            }

            double parameter = 0;
            XYZ pt1 = curve.GetEndPoint(0);
            XYZ pt2 = curve.GetEndPoint(1);

            EDrx.PlaneSectionType retType = EDrx.PlaneSectionType.kError;

            // This is an exact type check, so only Line instances take this branch.
            if (curve.GetType() == typeof(Line))
            {
                // dot is the Z rise from the start point to the end point. Lines with almost no
                // rise are treated as horizontal and are never cut.
                double dot = (pt2 - pt1).DotProduct(XYZ.BasisZ);
                if (Math.Abs(dot) >= 0.000001)
                {
                    XYZ pt = new XYZ(0, 0, zHeight);
                    // Normalized position of the cut along the line, (zHeight - pt1.Z) / rise. For
                    // pt1.Z = 0, pt2.Z = 10 and zHeight = 4 this gives 0.4.
                    parameter = XYZ.BasisZ.DotProduct(pt - pt1) / dot;
                }

                // Only a cut strictly inside the line counts. A line touching the plane at an end
                // point (parameter 0 or 1) is classified by its midpoint below.
                if (!(Math.Abs(dot) < 0.000001) && !(parameter >= 1) && !(parameter <= 0))
                {
                    XYZ point = pt1;
                    retType = EDrx.PlaneSectionType.kIntersect;

                    XYZ pointAtParameter = curve.Evaluate(parameter, true);
                    
                    // Picks the end point on the kept side. With keepUpper the XOR keeps pt1 when
                    // pt1 is above zHeight and pt2 otherwise. In the 0-to-10 example with
                    // keepUpper, pt1 is below 4, so the new line runs from pt2 down to the cut
                    // point at Z 4.
                    if (keepUpper ^ (pt1.Z > zHeight)) 
                        point = pt2;
                    Line newLine = Line.CreateBound(point, pointAtParameter);
                    result.Append(newLine);
                    return retType;
                }
                // Uncut lines are classified by their midpoint; a midpoint exactly at zHeight
                // counts as below.
                XYZ mid = (pt1 + pt2) / 2;
                if (mid.Z > zHeight)
                {
                    retType = EDrx.PlaneSectionType.kAbove;
                    if (keepUpper)
                    {
                        result.Append(curve);
                    }
                }
                else
                {
                    retType = EDrx.PlaneSectionType.kBelow;
                    if (!keepUpper)
                    {
                        result.Append(curve);
                    }
                }
                return retType;
            }

            if (curve.GetType() == typeof(Arc))
            {
                Arc arc = (Arc)curve;
                XYZ normal = arc.Normal;
                XYZ center = arc.Center;

                // Arcs lying in a horizontal plane are never cut. They are classified by their
                // center height in the else branch.
                if (!normal.IsAlmostEqualTo(XYZ.BasisZ) && !normal.IsAlmostEqualTo(-XYZ.BasisZ))
                {
                    // Setting up some training vector to help shift arc in space to find intersection with bottom line
                    XYZ fake = new XYZ(normal.X, normal.Y, 0);
                    fake = fake.Normalize();

                    // Computing how much the curve will shift.
                    double angle = Math.Tan(normal.AngleTo(fake)) * (pt1.Z - zHeight);

                    // getting the line that goes at the same height as the upper line and through an endpoint of previous line
                    XYZ newPt1 = new XYZ(pt1.X, pt1.Y, zHeight);
                    // Both endpoints are dropped to zHeight and each is moved by its own height's
                    // offset, so both lie on the arc plane's line at the cut height.
                    newPt1 = newPt1 + (fake * angle);
                    XYZ newPt2 = new XYZ(pt2.X, pt2.Y, zHeight);
                    newPt2 = newPt2 + (fake * (Math.Tan(normal.AngleTo(fake)) * (pt2.Z - zHeight)));
                    // The line is unbound, so the intersection test is not limited to the segment
                    // between the two shifted points.
                    Line line = Line.CreateUnbound(newPt1, newPt2);
                    IntersectionResultArray results = null;

                    SetComparisonResult comparison = line.Intersect(arc, out results);
                    // With no crossing, the whole arc is taken to lie on one side, and its
                    // center's height decides which side.
                    if (comparison == SetComparisonResult.RightEmpty || comparison == SetComparisonResult.Disjoint)
                    {
                        if (center.Z > zHeight)
                        {
                            retType = EDrx.PlaneSectionType.kAbove;
                            if (keepUpper)
                            {
                                result.Append(curve);
                            }
                        }
                        else
                        {
                            retType = EDrx.PlaneSectionType.kBelow;
                            if (!keepUpper)
                            {
                                result.Append(curve);
                            }
                        }
                        return retType;
                    }

                    // A result that is not disjoint but has no intersection points cannot be
                    // split.
                    if (results == null)
                        return EDrx.PlaneSectionType.kError;

                    // With one crossing, the kept piece runs from the end point on the kept side
                    // to the crossing. pt1 is tried first. If neither end point lies strictly on
                    // the kept side, kError is returned.
                    if (results.Size == 1)
                    {
                        XYZ pt = null;
                        if (keepUpper)
                        {
                            if (pt1.Z > zHeight)
                            {
                                pt = pt1;
                            }
                            else if (pt2.Z > zHeight)
                            {
                                pt = pt2;
                            }
                            else
                                return EDrx.PlaneSectionType.kError;
                        }
                        else
                        {
                            if (pt1.Z < zHeight)
                            {
                                pt = pt1;
                            }
                            else if (pt2.Z < zHeight)
                            {
                                pt = pt2;
                            }
                            else
                                return EDrx.PlaneSectionType.kError;
                        }

                        //splitting arc in 2 to create return
                        XYZ pt3 = results.get_Item(0).XYZPoint;
                        // The third point for Arc.Create is the chord midpoint between the kept
                        // end and the crossing, projected onto the original arc, so the new arc
                        // follows the same circle.
                        XYZ pt4 = ((pt + pt3) / 2);
                        XYZ point3 = arc.Project(pt4).XYZPoint;
                        Arc newArc = Arc.Create(pt, pt3, point3);
                        result.Append(newArc);

                        return EDrx.PlaneSectionType.kIntersect;
                    }
                    else
                        if (results.Size == 2)
                    {
                        XYZ pt5 = null;
                        XYZ pt6 = null;
                        IntersectionResult projected1 = null;
                        IntersectionResult projected2 = null;

                        // With two crossings and both end points on the kept side, the middle of
                        // the arc is removed and two arcs are returned, one at each end.
                        bool bothEndsKept = keepUpper
                            ? (pt1.Z > zHeight && pt2.Z > zHeight)
                            : (pt1.Z < zHeight && pt2.Z < zHeight);

                        if (bothEndsKept)
                        {
                            XYZ xyzpoint = (pt1 + results.get_Item(0).XYZPoint) / 2;
                            XYZ pt3_aux = (pt1 + results.get_Item(1).XYZPoint) / 2;
                            // Pairs pt1 with the crossing whose chord midpoint lies closer to the
                            // arc, and pt2 is joined to the other crossing. The first crossing is
                            // also chosen for pt1 when the second midpoint coincides with an end
                            // point.
                            if (arc.Distance(xyzpoint) < arc.Distance(pt3_aux) ||
                                pt3_aux.IsAlmostEqualTo(pt1) ||
                                pt3_aux.IsAlmostEqualTo(pt2))
                            {
                                pt5 = results.get_Item(0).XYZPoint;
                                projected1 = arc.Project(xyzpoint);
                                pt6 = results.get_Item(1).XYZPoint;
                                pt3_aux = (pt2 + pt6) / 2;
                                projected2 = arc.Project(pt3_aux);
                            }
                            else
                            {
                                pt5 = results.get_Item(1).XYZPoint;
                                projected1 = arc.Project(pt3_aux);
                                pt6 = results.get_Item(0).XYZPoint;
                                xyzpoint = (pt2 + pt6) / 2;
                                projected2 = arc.Project(xyzpoint);
                            }

                            Arc newArc1 = Arc.Create(pt1, pt5, projected1.XYZPoint);
                            Arc newArc2 = Arc.Create(pt2, pt6, projected2.XYZPoint);
                            result.Append(newArc1);
                            result.Append(newArc2);
                            return EDrx.PlaneSectionType.kIntersect;
                        }
                        // Otherwise the kept part is the piece between the two crossings. It is
                        // built through the projection of their chord midpoint onto the arc.
                        XYZ pt6_1 = results.get_Item(0).XYZPoint;
                        XYZ pt7_1 = results.get_Item(1).XYZPoint;
                        XYZ xyz = (pt6_1 + pt7_1) / 2;
                        XYZ point5 = arc.Project(xyz).XYZPoint;
                        Arc arc1 = Arc.Create(pt6_1, pt7_1, point5);
                        result.Append(arc1);
                        return EDrx.PlaneSectionType.kIntersect;
                    }
                }
                else
                {
                    // For a horizontal arc the center has the same Z as every point of the arc, so
                    // it decides the side.
                    if (center.Z > zHeight)
                    {
                        retType = EDrx.PlaneSectionType.kAbove;
                        if (keepUpper)
                        {
                            result.Append(curve);
                        }
                    }
                    else
                    {
                        retType = EDrx.PlaneSectionType.kBelow;
                        if (!keepUpper)
                        {
                            result.Append(curve);
                        }
                    }
                    return retType;
                }
            }

            // Reached for curve types other than Line and Arc, and for tilted arcs whose crossing
            // count is neither 1 nor 2.
            return EDrx.PlaneSectionType.kError;
        }

        /// <summary>
        /// Runs sectionCurveAtZ over every curve while keeping the nesting of loops: each input
        /// CurveArrArray gives one output CurveArrArray with one CurveArray per input loop. Null
        /// entries of curvesArr are dropped, so the output list can be shorter. Curves that return
        /// kError are left out of their loop.
        /// </summary>
        public List<CurveArrArray> sectionCurvesAtZ( List<CurveArrArray> curvesArr, double zHeight, bool keepUpper)
        {
            CurveArray result = null;
            List<CurveArrArray> newCurvesArr = new List<CurveArrArray>();
            foreach (CurveArrArray arr in curvesArr)
            {
                if ( arr != null)
                {
                  CurveArrArray newArr = new CurveArrArray();
                  foreach (CurveArray ca in arr)
                  {
                      CurveArray newCa = new CurveArray();
                      foreach (Curve curve in ca)
                      {
                          // Reset before each call so that sectionCurveAtZ allocates a fresh
                          // array; otherwise curves from earlier calls would be appended again.
                          result = null;
                          EDrx.PlaneSectionType retType = sectionCurveAtZ(curve, zHeight, keepUpper, ref result);
                          if (retType != EDrx.PlaneSectionType.kError)
                          {
                              foreach (Curve resCurve in result)
                              {
                                  newCa.Append(resCurve);
                              }
                          }
                      }           
                      newArr.Append(newCa);
                  }
                  newCurvesArr.Add(newArr);
                }
            }


            return newCurvesArr;
        }

        public bool isInitialized()
        {
            return mbInitialized;
        }


        /// <summary>
        /// Collects boundary loops of an element into curveArr, appending to any existing entries.
        /// Footprint roofs with curtain grids give the cloned loops of each curtain cell and skip
        /// face geometry. For other elements, each face that passes facesValidation is kept if its
        /// estimated normal, after transf, has a Z component, and getCurvesFromFaces turns its edge
        /// loops into curves transformed by transf.
        /// </summary>
        public void getCurvesFromGeometry(Element elem, Options options, ref List<CurveArrArray> curveArr, Transform transf,
            DrxIDataValidation facesValidation)
        {
           
            if (curveArr == null)
            {
                curveArr = new List<CurveArrArray>();
            }

            // This is an exact type match. The early return below happens whenever CurtainGrids is
            // not null, even if it yields no cells.
            if (elem.GetType() == typeof(FootPrintRoof))
            {
                FootPrintRoof fpr = elem as FootPrintRoof;
                if (fpr != null)
                {                
                    if (fpr.CurtainGrids != null)
                    {
                        foreach(CurtainGrid curtainGrid in  fpr.CurtainGrids)
                        {
                            if (curtainGrid != null)
                            {
                                foreach (CurtainCell curtainCell in curtainGrid.GetCurtainCells())
                                {
                                    var curvesPanelGrid = new CurveArrArray();
                                    if (curtainCell != null && curtainCell.CurveLoops != null)
                                    {
                                        foreach (CurveArray curveArray in curtainCell.CurveLoops)
                                        {
                                            if (curveArray != null)
                                            {
                                                var cps = new CurveArray();
                                                foreach (Curve curve in curveArray)
                                                {
                                                    // Null curves are skipped; the rest are added as
                                                    // clones.
                                                    if (curve != null)
                                                        cps.Append(curve.Clone());
                                                }
                                                curvesPanelGrid.Append(cps);
                                            }
                                        }
                                        // A cell with null CurveLoops adds nothing; every other
                                        // cell adds one entry, which may be empty.
                                        curveArr.Add(curvesPanelGrid);
                                    }
                                }
                            }
                        }
                        return;
                    }
                }
            }
            GeometryElement geometryElement = elem.get_Geometry(options);
            if (geometryElement != null)
            {
                FaceArray pFaces = new FaceArray();
                DrxUtil.getFaces(geometryElement, EDrx.FaceType.kAll, 0, pFaces);

                FaceArray newFaces = new FaceArray();

                int numFaces = pFaces.Size;

                for (int numF = 0; numF < numFaces; numF++)
                {
                    Face face = pFaces[numF];
                    
                    EdgeArrayArray edgeArrArr = face.EdgeLoops;

                    object objectWhy = null;

                    if (facesValidation != null)
                    {
                        objectWhy = null;
                        // Faces that the validator does not accept with kOk are skipped before any
                        // other work.
                        if (facesValidation.validate(face, ref objectWhy) != EDrx.ResultStatus.kOk)
                            continue;
                    }

                    if (mElementGeometryExtraOperation != null)
                    {
                        objectWhy = null;
                        // Its status and objectWhy are ignored; it runs for every face that got
                        // this far.
                        mElementGeometryExtraOperation.validate(face, ref objectWhy);
                    }

                    XYZ norm = null;
                    // The normal is estimated from the first edge loop only. Its first edge is
                    // paired with each following edge until two edges give a cross product of
                    // usable length. Faces without edge loops, or whose first loop has a single
                    // edge, keep norm null and are dropped.
                    if (edgeArrArr.Size > 0)
                    {
                        EdgeArray edgeArray = edgeArrArr.get_Item(0);
                        if (edgeArray.Size > 1)
                        {
                            int loopP = 1;
                            Edge firstEdge = edgeArray.get_Item(0);
                            XYZ pt0 = firstEdge.Evaluate(0);
                            XYZ pt1 = firstEdge.Evaluate(1);
                            // Traversing edge to check for horizontal lines
                            do
                            {
                                Edge edge = edgeArray.get_Item(loopP++);

                                XYZ pt0n = edge.Evaluate(0);
                                XYZ pt1n = edge.Evaluate(1);

                                // not parallel, take normal of edges
                                if (!(Math.Abs(pt0.Z - pt0n.Z) < 0.0001 &&
                                    Math.Abs(pt0.Z - pt1n.Z) < 0.0001 &&
                                    Math.Abs(pt1.Z - pt0n.Z) < 0.0001 &&
                                    Math.Abs(pt1.Z - pt1n.Z) < 0.0001))
                                {
                                    // Example: a wall face with first edge (0,0,0)-(10,0,0) and
                                    // next edge (10,0,0)-(10,0,3) gives v1 = (-10,0,0), v2 =
                                    // (0,0,-3) and a cross product of (0,-30,0). Its zero Z later
                                    // drops the face.
                                    XYZ v1 = pt0 - pt1;
                                    XYZ v2 = pt0n - pt1n;
                                    norm = v1.CrossProduct(v2);
                                }
                                if (norm != null && norm.GetLength() >= 0.0001)
                                    break;
                            } while (loopP < edgeArray.Size);
                            // Last edge reached - take a horizontal plane
                            if (loopP == edgeArray.Size)
                                norm = XYZ.BasisZ;

                        }
                    }

                    // Only faces whose normal keeps a Z component above 0.00001 after transf are
                    // passed on, so vertical faces such as wall sides are left out.
                    if (norm != null && norm.GetLength() > 0.0001)
                    {
                        norm = norm.Normalize();

                        if (transf != null)
                        {
                            norm = transf.OfVector(norm);
                        }

                        if (Math.Abs(norm.Z) > 0.00001)
                        {
                            newFaces.Append(face);
                        }
                    }
                }

                // This is called even when no face passed, in which case curveArr is left
                // unchanged.
                getCurvesFromFaces(newFaces, ref curveArr, transf);
            }
        }

        /// <summary>
        /// Shortcut with no transform and no face validation.
        /// </summary>
        public void getCurvesFromGeometry(Element elem, Options options, ref List<CurveArrArray> curveArr)
        {
            getCurvesFromGeometry(elem, options, ref curveArr, null, null);
        }

        /// <summary>
        /// Looks up the profile stored by addElementProfile for the pair of element id and level
        /// id. On a miss, profile is set to null and kNotFound is returned. On null input, profile
        /// is left as it was and kInvalidInput is returned.
        /// </summary>
        public EDrx.ResultStatus getElementProfile(Element elem, Level level, ref DrxGeProfile profile)
        {
            if (elem == null)
                return EDrx.ResultStatus.kInvalidInput;

            if (level == null)
                return EDrx.ResultStatus.kInvalidInput;

            DrxGeProfile prof = null;
            var pair = new DrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);

            prof = mRoomElementsProfilesMap.getValue(pair) as DrxGeProfile;
            if (prof == null)
            {
                profile = null;
                return EDrx.ResultStatus.kNotFound;
            }

            profile = prof;
            return EDrx.ResultStatus.kOk;
        }

        /// <summary>
        /// Stores profile under the pair of element id and level id. The returned status comes from
        /// DrxMap.add.
        /// </summary>
        public EDrx.ResultStatus addElementProfile(Element elem, Level level, DrxGeProfile profile)
        {
            if (elem == null)
                return EDrx.ResultStatus.kInvalidInput;

            if (level == null)
                return EDrx.ResultStatus.kInvalidInput;
            var pair = new DrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);

            return mRoomElementsProfilesMap.add(pair, profile);
        }

        public bool JoinWalls
        {
            get { return mJoinWalls; }
            set { mJoinWalls = value; }
        }

        public EDrx.ResultStatus LastOperationResultStatus
        {
            get { return mLastOperationResultStatus; }
            set { mLastOperationResultStatus = value; }
        }

        public DrxIDataValidation ElementGeometryExtraOperation
        {
            get { return mElementGeometryExtraOperation; }
            set { mElementGeometryExtraOperation = value; }
        }
#region Privates
        /// <summary>
        /// Turns each face's edge loops into curves, appending one CurveArrArray per face to
        /// curvesArr, which is created if null. Loops that DrxUtil.convertEdgeArrayToCurveArray
        /// does not convert with kOk are dropped, so a face can add an empty entry. With transf,
        /// each curve is replaced by its transformed copy.
        /// </summary>
        public void getCurvesFromFaces(FaceArray faces, ref List<CurveArrArray> curvesArr, Transform transf)
        {
            if (faces != null)
            {
                if ( curvesArr == null)
                    curvesArr = new List<CurveArrArray>();
                foreach (Face pFace in faces)
                {
                    EdgeArrayArray edgeArrArr = pFace.EdgeLoops;

                    CurveArrArray curvesArrTmp = new CurveArrArray();

                    CurveArray curvesArrayTmp = null;
                    foreach (EdgeArray edgeArray in edgeArrArr)
                    {
                        curvesArrayTmp = new CurveArray();

                        if (DrxUtil.convertEdgeArrayToCurveArray(edgeArray, pFace, ref curvesArrayTmp) == EDrx.ResultStatus.kOk)
                        {
                            if (transf != null)
                            {
                                CurveArray newCurvesArrayTmp = new CurveArray();
                                foreach (Curve curve in curvesArrayTmp)
                                {
                                    newCurvesArrayTmp.Append(curve.CreateTransformed(transf));
                                }
                                curvesArrayTmp = newCurvesArrayTmp;
                            }

                            curvesArrTmp.Append(curvesArrayTmp);
                        }
                    }

                    curvesArr.Add(curvesArrTmp);
                }
            }

        }

        /// <summary>
        /// Unions the closed loops of every CurveArrArray into profile, and sets maxHeight to the
        /// vertical extent of all non-null curves.
        /// </summary>
        public void projectCurvesToProfile(List<CurveArrArray> curvesArr, ref DrxGeProfile profile, ref double maxHeight)
        {
            int i;
            // maxHt tracks the lowest end point Z, because it starts at Double.MaxValue and only
            // decreases. minHt tracks the highest.
            double maxHt = double.MaxValue;
            double minHt = double.MinValue;
            double tmpHt = 0;
            DrxObjectInstance prof = null;
            maxHt = Double.MaxValue;
            minHt = Double.MinValue;

            foreach (CurveArrArray curvesArray in curvesArr)
            {
                if (curvesArray != null)
                {

                    foreach (CurveArray curArray in curvesArray)
                    {
                        if (curArray == null)
                        {
                            continue;
                        }
                        foreach (Curve curve in curArray)
                        {
                            // Sanity check
                            if (curve == null)
                            {
                                continue;
                            }

                            // Calculating min and max heights
                            tmpHt = curve.GetEndPoint(0).Z;
                            double tmpHt1 = curve.GetEndPoint(1).Z;
                            if (tmpHt < maxHt)
                                maxHt = tmpHt;
                            if (tmpHt > minHt)
                                minHt = tmpHt;
                            if (tmpHt1 < maxHt)
                                maxHt = tmpHt1;
                            if (tmpHt1 > minHt)
                                minHt = tmpHt1;
                        }   //foreach curve into curvesArray
                    }   //foreach curvesArray
                    // Each CurveArrArray becomes one profile. Its heights were already counted
                    // above, even if this profile is rejected below.
                    DrxGeProfile union = DrxGeProfile.createFromCurves(curvesArray);
                    if (union != null)
                    {
                        // All rings are made solid and segments shorter than 0.001 are removed
                        // before the closed and valid checks.
                        for (i = 0; i < union.RingCount; i++)
                        {
                            union[i].IsVoid = false;
                            union[i].removeSegmentsBelowTol(0.001);
                        }

                        if (union.isClosed())
                        {
                            if (union.isValid())
                            {
                                if (!Double.IsNaN(union.Area))
                                {
                                    using (prof = new DrxObjectInstance())
                                    {
                                        // When the caller passed no profile, an empty one is
                                        // created first so the union has a target.
                                        prof.Instance = (profile == null)
                                            ? (profile = new DrxGeProfile())
                                            : profile;
                                        profile = profile.unionWith(union);
                                    }
                                } // if not NAN
                            } // if valide
                        } // if closed
                    }   // if not null
                }   // If curvesArray not null
            }   //foreach of curvesArray into curvesArr

            // Highest Z minus lowest Z, so curves spanning Z 0 to 3 give 3. With no curves, both
            // keep their start values and the difference overflows to negative infinity.
            maxHeight = minHt - maxHt;
        }


        /// <summary>
        /// Applies the same above/below classification as the uncut branches of sectionCurveAtZ,
        /// using one given point. A point exactly at zHeight counts as below.
        /// </summary>
        private EDrx.PlaneSectionType checkPointPositionToPlane(XYZ point, Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            EDrx.PlaneSectionType ret;

            if (point.Z > zHeight)
            {
                ret = EDrx.PlaneSectionType.kAbove;
                if (keepUpper)
                {
                    result.Append(curve);
                }
            }
            else
            {
                ret = EDrx.PlaneSectionType.kBelow;
                if (!keepUpper)
                {
                    result.Append(curve);
                }
            }

            return ret;
        }


        /// <summary>
        /// Appends copies made by DrxUtil.copy of every non-null entry of arrFrom to arrTo. arrTo
        /// is created when null, even when arrFrom is null and kInvalidInput is returned.
        /// </summary>
        private static EDrx.ResultStatus copy(ref List<CurveArrArray> arrTo, List<CurveArrArray> arrFrom)
        {
            CurveArrArray objTo = null;

            if (arrTo == null)
            {
                arrTo = new List<CurveArrArray>();
            }

            if (arrFrom == null)
                return EDrx.ResultStatus.kInvalidInput;

            foreach (CurveArrArray curve in arrFrom)
            {
                if(curve != null)
                {
                    objTo = null;
                    DrxUtil.copy(ref objTo, curve);
                    if (objTo != null)
                        arrTo.Add(objTo);
                }
            }

            return EDrx.ResultStatus.kOk;
        }
        #endregion

        public void ail()
        {
        }

        /// <summary>
        /// When called through Dispose, this releases the per-element profile map. The finally
        /// block makes the release run even if the try block throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                   
                }
                finally
                {
                    mRoomElementsProfilesMap?.Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
