using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// 3D Geometry manager for geometry processing.
    /// Extracts curves and profiles from revit elements and caches element profiles per level.
    /// </summary>
    public partial class RrxFullGeometryManager : IDisposable
    {
        private static RrxFullGeometryManager mpInstance = null;

        private readonly Dictionary<object, object> mGeometryCache = new Dictionary<object, object>();
        private readonly Dictionary<object, object> mStairCache = new Dictionary<object, object>();
        private readonly List<string> mUpdatedLevels = new List<string>();
        private bool mbInitialized;
        private bool mbCacheIs3D;
        private bool mJoinWalls;

        private ResultStatus mLastOperationResultStatus;

        private readonly RrxMap mRoomElementsProfilesMap = new RrxMap();


        /// <summary>
        /// Gets the single instance of the manager.
        /// </summary>
        /// <returns>The manager instance.</returns>
        public static RrxFullGeometryManager instance()
        {
            if (mpInstance == null)
            {
                mpInstance = new RrxFullGeometryManager();
            }

            return mpInstance;
        }

        /// <summary>
        /// Initialize the manager.
        /// To reinitialize the manager, call Done() first.
        /// </summary>
        public void init()
        {
            mbInitialized = true;
            mGeometryCache.Clear();
            mUpdatedLevels.Clear();
            mStairCache.Clear();
            // Only init() clears the per-level profile map. Profiles survive done() and are
            // cleared by the next init().
            mRoomElementsProfilesMap.deleteAll();
        }

        /// <summary>
        /// Un-initialize the manager for next initialization.
        /// </summary>
        public void done()
        {
            mbInitialized = false;
            mGeometryCache.Clear();
            mUpdatedLevels.Clear();
            mStairCache.Clear();
        }

        /// <summary>
        /// Returns the projection of an element bounding box onto XY plane.
        /// </summary>
        /// <param name="elem">An element to get a profile from.
        /// The element must not be a SketchBase subclass and should be supported by the Revit API as valid.</param>
        /// <param name="getFrom3DView">Whether to take the geometry from a 3D view.</param>
        /// <param name="sectionBox">A section box to use, or null.</param>
        /// <returns>Returns the bounding box projection as a profile.
        /// Creates a profile for the projection if one does not exists.</returns>
        public RrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView, BoundingBoxXYZ sectionBox)
        {
            // The by-ref value filled by the full overload is discarded.
            double dummy = 0.0;
            return getProjectedProfile(elem, getFrom3DView, sectionBox, ref dummy);
        }



        /// <summary>
        /// Returns the projection of an element bounding box onto XY plane.
        /// </summary>
        /// <param name="elem">An element to get a profile from.
        /// The element must not be a SketchBase subclass and should be supported by the Revit API as valid.</param>
        /// <param name="getFrom3DView">Whether to take the geometry from a 3D view.</param>
        /// <returns>Returns the bounding box projection as a profile.
        /// Creates a profile for the projection if one does not exists.</returns>
        public RrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView)
        {
            double dummy = 0.0;
            return getProjectedProfile(elem, getFrom3DView, null, ref dummy);
        }


        /// <summary>
        /// Cut a curve to obtian a closed edge profile.
        /// </summary>
        /// <param name="curve">A curve to cut.</param>
        /// <param name="zHeight">A height to cut the curve around.</param>
        /// <param name="keepUpper">Whether to keep the upper curve pieces. Set to false to keep the lower curve pieces.</param>
        /// <param name="result">A resulting curve to output, after the cut is done.
        /// Either that or a null CurveArray is returned on error.</param>
        /// <returns>The position of the curve relative to the plane.</returns>
        /// <summary>
        /// Returns the projection of an element's geometry onto the XY plane; maxHeight gets the
        /// height its curves span. With a section box only the part below the box's top is taken.
        /// </summary>
        public RrxGeProfile getProjectedProfile(Element elem, bool getFrom3DView, BoundingBoxXYZ sectionBox, ref double maxHeight)
        {
            if (elem == null)
            {
                mLastOperationResultStatus = ResultStatus.kInvalidInput;
                return null;
            }
            Options options = new Options();
            if (getFrom3DView)
            {
                View view = null;
                RrxDataManagers.RrxViewsManager.instance().getTemporary3DView(ref view);
                options.View = view;
            }
            List<CurveArrArray> curvesArr = new List<CurveArrArray>();
            getCurvesFromGeometry(elem, options, ref curvesArr);
            if (sectionBox != null)
                curvesArr = sectionCurvesAtZ(curvesArr, sectionBox.Max.Z, false);
            RrxGeProfile profile = null;
            projectCurvesToProfile(curvesArr, ref profile, ref maxHeight);
            mLastOperationResultStatus = profile == null ? ResultStatus.kNotFound : ResultStatus.kOk;
            return profile;
        }

        public PlaneSectionType sectionCurveAtZ(Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            double param = 0;
            const double tolerence = 0.000001;

            XYZ ptStart;
            XYZ ptEnd;
            IntersectionResultArray intResultArr = null;

            var up = PlaneSectionType.kError;

            // Unbound curves have no endpoints to test and are never cut.
            if (!curve.IsBound)
                return PlaneSectionType.kError;

            // An existing array is appended to, not replaced. Callers that want only this curve's
            // pieces must pass null.
            if (result == null)
                result = new CurveArray();

            ptStart = curve.GetEndPoint(0);
            ptEnd = curve.GetEndPoint(1);

            // line
            if (curve.GetType() == typeof(Autodesk.Revit.DB.Line))
            {
                double dirLineZ = (ptEnd - ptStart).DotProduct(XYZ.BasisZ);
                // Guards the division by dirLineZ below. A level line keeps param at 0 and falls
                // through to the whole-curve test.
                if (Math.Abs(dirLineZ) >= tolerence) // otherwise the line is parallel to the plane
                {
                    XYZ axis = new XYZ(0, 0, zHeight);
                    param = XYZ.BasisZ.DotProduct(axis - ptStart) / dirLineZ;
                }
                // if line intersects plane somewhere in the middle (i.e. not an endpoint)
                if ((Math.Abs(dirLineZ) >= tolerence) && param < 1.0 && param > 0.0)
                {
                    XYZ crossPt = ptStart;
                    XYZ pt = curve.Evaluate(param, true);
                    // The piece starts at the endpoint on the requested side. A start point
                    // exactly at zHeight counts as below.
                    if ((ptStart.Z > zHeight && !keepUpper) || (ptStart.Z <= zHeight && keepUpper))
                        crossPt = ptEnd;
                    Autodesk.Revit.DB.Line Line3D = Autodesk.Revit.DB.Line.CreateBound(crossPt, pt);
                    result.Append(Line3D);
                    up = PlaneSectionType.kIntersect;
                }
                else if (((ptStart + ptEnd) / 2).Z > zHeight)// curve is entirely on one side
                {
                    up = PlaneSectionType.kAbove;
                    if (keepUpper)
                        result.Append(curve);
                }
                else
                {
                    up = PlaneSectionType.kBelow;
                    if (!keepUpper)
                        result.Append(curve);
                }

            } // arc
            else if (curve.GetType() == typeof(Autodesk.Revit.DB.Arc))
            {
                Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)curve;
                XYZ arcNormal = arc.Normal;
                XYZ arcCenter = arc.Center;
                // Only arcs in a tilted plane are cut. An arc with a vertical normal lies at one
                // height, so the else branch classifies it whole by its centre. This check also
                // keeps the normal's horizontal part from being zero before it is normalized.
                if (!arcNormal.IsAlmostEqualTo(XYZ.BasisZ) && !arcNormal.IsAlmostEqualTo(-XYZ.BasisZ))
                {
                    // get 2d vector almost parallel to this surface, so that we intersect the cut plane with it
                    XYZ projToXYplane = new XYZ(arcNormal.X, arcNormal.Y, 0.0);
                    projToXYplane = projToXYplane.Normalize();
                    // Horizontal offset applied to the chord endpoints after they are dropped to
                    // the cut height. It moves them sideways along the normal's horizontal
                    // direction, and the angle is measured between the normal and its own
                    // horizontal part. Example: a normal tilted 45 degrees up from horizontal,
                    // with the start point 2 above the cut plane, gives tan(45°) × 2 = 2, a shift
                    // of 2 units.
                    double factor = Math.Tan(arcNormal.AngleTo(projToXYplane)) * (ptStart.Z - zHeight);
                    // move the two endpoints of the arc to the level of the cut plane
                    XYZ lineBeginPt = new XYZ(ptStart.X, ptStart.Y, zHeight);
                    lineBeginPt = lineBeginPt + projToXYplane * factor;
                    XYZ lineEndPt = new XYZ(ptEnd.X, ptEnd.Y, zHeight);
                    lineEndPt = lineEndPt + projToXYplane * (Math.Tan(arcNormal.AngleTo(projToXYplane)) * (ptEnd.Z - zHeight));
                    // Unbound, so intersections with the arc are not limited to the span between
                    // the two shifted points.
                    Autodesk.Revit.DB.Line hackLine = Autodesk.Revit.DB.Line.CreateUnbound(lineBeginPt, lineEndPt);
                    intResultArr = null;
                    SetComparisonResult result3 = hackLine.Intersect(arc, out intResultArr);
                    // This result is handled as the arc lying wholly on one side. The side is
                    // taken from the centre height, not from the arc's own points.
                    if (result3 == SetComparisonResult.Disjoint)
                    {
                        if (arcCenter.Z > zHeight)
                        {
                            up = PlaneSectionType.kAbove;
                            if (keepUpper)
                                result.Append(curve);
                        }
                        else
                        {
                            up = PlaneSectionType.kBelow;
                            if (!keepUpper)
                                result.Append(curve);
                        }
                        return up;
                    }
                    else if (intResultArr != null)
                    {
                        // One crossing: the kept piece runs from whichever endpoint lies strictly
                        // on the requested side to the crossing. If neither endpoint does, nothing
                        // is appended and CURVE_NOT_PLANAR is returned, so the caller drops the
                        // arc.
                        if (intResultArr.Size == 1)
                        {
                            // arc intersects at one poin in the middle. We take the intersection point
                            // and cut from one of the arc's endpoint to the intersection point, and that's
                            // our top. or not, depending on keepUpper
                            XYZ cutPt = null;
                            if (keepUpper)
                            {
                                if (ptStart.Z > zHeight)
                                    cutPt = ptStart;
                                else if (ptEnd.Z > zHeight)
                                    cutPt = ptEnd;
                                else return up;
                            }
                            else
                            {
                                if (ptStart.Z < zHeight)
                                    cutPt = ptStart;
                                else if (ptEnd.Z < zHeight)
                                    cutPt = ptEnd;
                                else
                                    return up;
                            }
                            XYZ interPt = intResultArr.get_Item(0).XYZPoint;
                            // cut point on original arc that will allow me to make cut pieces
                            XYZ chopPt = (cutPt + interPt) / 2;
                            // Arc.Create needs a third point on the arc. Projecting the chord
                            // midpoint back onto the original arc gives one between the two ends,
                            // so the piece bends the same way as the source arc.
                            XYZ projOnFlat = arc.Project(chopPt).XYZPoint;
                            Autodesk.Revit.DB.Arc arc3D = Autodesk.Revit.DB.Arc.Create(cutPt, interPt, projOnFlat);
                            result.Append(arc3D);
                            return PlaneSectionType.kIntersect;
                        } // intResultSize == 1
                        else if (intResultArr.Size == 2) //chop the whole thing in two halves
                        {
                            // vanilla case
                            if ((keepUpper && ptStart.Z > zHeight && ptEnd.Z > zHeight) ||
                                (!keepUpper && ptStart.Z < zHeight && ptEnd.Z < zHeight))
                            {
                                XYZ randPt1 = (ptStart + intResultArr.get_Item(0).XYZPoint) / 2;
                                XYZ randPt2 = (ptStart + intResultArr.get_Item(1).XYZPoint) / 2;
                                XYZ cutPt1, cutPt2;
                                XYZ actualIntPt1, actualIntPt2;
                                // Decides which crossing pairs with ptStart: the crossing whose
                                // midpoint with ptStart lies closer to the arc is taken as the
                                // nearer one. This order is also forced when the second midpoint
                                // coincides with an endpoint.
                                if (arc.Distance(randPt1) < arc.Distance(randPt2) || randPt2.IsAlmostEqualTo(ptStart) || randPt2.IsAlmostEqualTo(ptEnd))
                                {
                                    cutPt1 = intResultArr.get_Item(0).XYZPoint;
                                    actualIntPt1 = arc.Project(randPt1).XYZPoint;
                                    cutPt2 = intResultArr.get_Item(1).XYZPoint;
                                    randPt2 = (ptEnd + cutPt2) / 2;
                                    actualIntPt2 = arc.Project(randPt2).XYZPoint;
                                }
                                else
                                {
                                    cutPt1 = intResultArr.get_Item(1).XYZPoint;
                                    actualIntPt1 = arc.Project(randPt2).XYZPoint;
                                    cutPt2 = intResultArr.get_Item(0).XYZPoint;
                                    randPt1 = (ptEnd + cutPt2) / 2;
                                    actualIntPt2 = arc.Project(randPt1).XYZPoint;
                                }
                                Autodesk.Revit.DB.Arc arc1 = Autodesk.Revit.DB.Arc.Create(ptStart, cutPt1, actualIntPt1);
                                Autodesk.Revit.DB.Arc arc2 = Autodesk.Revit.DB.Arc.Create(ptEnd, cutPt2, actualIntPt2);
                                result.Append(arc1);
                                result.Append(arc2);
                                return PlaneSectionType.kIntersect;
                            }
                            else // keep the piece between the two intersection points
                            {
                                // Here both ends are on the discarded side, so only the span
                                // between the two crossings is kept.
                                XYZ p1 = intResultArr.get_Item(0).XYZPoint;
                                XYZ p2 = intResultArr.get_Item(1).XYZPoint;
                                XYZ randPt1 = (p1 + p2) / 2;
                                XYZ actualIntPt1 = arc.Project(randPt1).XYZPoint;
                                Autodesk.Revit.DB.Arc arc1 = Autodesk.Revit.DB.Arc.Create(p1, p2, actualIntPt1);
                                result.Append(arc1);
                                return PlaneSectionType.kIntersect;
                            }


                        } // intResultSize == 2
                        // Any other number of crossings appends nothing and returns
                        // CURVE_NOT_PLANAR.
                        return up;
                    }
                }
                else // the arc lies in a horizontal plane
                {
                    if (arcCenter.Z > zHeight)
                    {
                        up = PlaneSectionType.kAbove;
                        if (keepUpper)
                            result.Append(curve);
                    }
                    else
                    {
                        up = PlaneSectionType.kBelow;
                        if (!keepUpper)
                            result.Append(curve);
                    }
                    return up;
                }
            }
            // Lines arrive here with their classification. Other curve types keep CURVE_NOT_PLANAR
            // with nothing appended, so callers skip them.
            return up;
        }


        /// <summary>
        /// Cut a CurveLoop collection to obtian a closed edge profile
        /// </summary>
        /// <param name="curvesArr">A set of curve loops to cut and a collection to store the intersections.</param>
        /// <param name="zHeight">A z height to cut the curves around.</param>
        /// <param name="keepUpper">A flag to indicate whether to keep the upper curve pieces.
        /// Set to false to keep the lower curve pieces.</param>
        /// <returns>A list of the curves after the cut is done.</returns>
        public List<CurveArrArray> sectionCurvesAtZ(List<CurveArrArray >curvesArr, double zHeight, bool keepUpper)
        {
            List<CurveArrArray> arrList = new List<CurveArrArray>();
            CurveArray newCurveArray = null;

            foreach (CurveArrArray curveLoopArr in curvesArr)
                {
                    // Null entries are skipped, so the output list can be shorter than the input
                    // and indices need not match.
                    if (curveLoopArr == null)
                        continue;

                    CurveArrArray outputArray = new CurveArrArray();
                    foreach (CurveArray ca in curveLoopArr)
                    {
                        CurveArray caNew = new CurveArray();

                        foreach (Curve c in ca)
                        {
                            // Reset for each curve because sectionCurveAtZ appends to a non-null
                            // array; reusing it would copy earlier pieces again.
                            newCurveArray = null;
                            // CURVE_NOT_PLANAR curves are dropped, so a loop can come back open or
                            // empty. The cut ends are not joined.
                            if (sectionCurveAtZ(c, zHeight, keepUpper, ref newCurveArray) != PlaneSectionType.kError)
                            {
                                foreach (Curve nc in newCurveArray)
                                    caNew.Append(nc);
                            }
                        
                        }
                        // Empty loops are still appended, so each output CurveArrArray has as many
                        // loops as its input.
                        outputArray.Append(caNew);
                    }
                    arrList.Add(outputArray);
                }

            return arrList;
        }

        #region General

        /// <summary>
        /// Checks if the manager has been initialized.
        /// </summary>
        /// <returns>Returns whether the manager is initialized.</returns>
        public bool isInitialized()
        {
            return mbInitialized;
        }

        /// <summary>
        /// Gets the curves of a geometry from a given element.
        /// </summary>
        /// <param name="elem">An element which containing geometry.</param>
        /// <param name="options">The geometry options.</param>
        /// <param name="curveArr">The curve array to output the geometry curves.</param>
        /// <param name="transf">A transformation to apply to the resulting geometry.</param>
        /// <param name="facesValidation">A validation to perform on faces.
        /// Pass null if no validation is required.</param>
        public void getCurvesFromGeometry(Element elem, Options options, ref List<CurveArrArray> curveArr,
            Transform transf, RrxIDataValidation facesValidation)
        {

            XYZ normal;
            if (curveArr == null)
            {
                curveArr = new List<CurveArrArray>();
            }

            FaceArray faceArr = new FaceArray();

            //curtain roofs and curtain systems: take the profiles from their curtain cells
            if (elem.GetType() == typeof(FootPrintRoof) ||
                elem.GetType() == typeof(CurtainSystem))
            {
                FootPrintRoof roof = elem as FootPrintRoof;
                CurtainSystem cs = elem as CurtainSystem;
                CurtainGridSet cgs = null;
                if (roof != null)
                {
                    cgs = roof.CurtainGrids;
                }
                else if (cs != null)
                {
                    cgs = cs.CurtainGrids;
                }

                // Without curtain grids the element falls through to its solid geometry instead of
                // returning.
                if (cgs != null)
                {
                    foreach (CurtainGrid cg in cgs)
                    {
                        if (cg == null)
                        {
                            continue;
                        }

                        IEnumerator<CurtainCell> enumerator = cg.GetCurtainCells().GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            CurtainCell cc = enumerator.Current;

                            // One CurveArrArray per cell; a cell with no curve loops adds nothing.
                            // These loops are returned without transf or facesValidation applied.
                            CurveArrArray cSum = new CurveArrArray();
                            if (cc != null && cc.CurveLoops != null)
                            {
                                foreach (CurveArray ca in cc.CurveLoops)
                                {
                                    if (ca == null)
                                    {
                                        continue;
                                    }
                                    CurveArray ca2 = new CurveArray();
                                    foreach (Curve c in ca)
                                    {
                                        if (c != null)
                                        {
                                            // Cloned so the output does not share curve objects
                                            // with the cell.
                                            ca2.Append(c.Clone());
                                        }
                                    }
                                    cSum.Append(ca2);
                                }
                                curveArr.Add(cSum);
                            }
                        }
                    }
                    return;
                }
            }

            GeometryElement geoElem = null;
            try
            {
                geoElem = elem.get_Geometry(options);
            }
            catch (Exception ex)
            {
                // A geometry failure is logged and treated as no geometry; curveArr is returned as
                // it came in.
                geoElem = null;
                RrxUtil.dbgMessage(String.Format("RrxFullGeometryManager::\t\t\tgetCurvesFromGeometry() failed! \n{0}",
                    ex.Message));

            }

            if (geoElem != null)
            {
                RrxUtil.getFaces(geoElem, FaceType.kTopAndBottom, 0, faceArr);

                FaceArray faceArrHoriz = new FaceArray();
                int faceArrSize = faceArr.Size;

                for (int j = 0; j < faceArrSize; j++)
                {
                    Face f = faceArr[j];
                    EdgeArrayArray earrarr = f.EdgeLoops;

                    //skip faces rejected by the validation
                    if (facesValidation != null)
                    {
                        object tmp = null;
                        // Faces that fail validation are skipped, and the validator's output
                        // object is ignored.
                        ResultStatus vrs = facesValidation.validate(f, ref tmp);
                        if (vrs != ResultStatus.kOk)
                            continue;
                    }

                    // Reset for each face. A face with no loops, or with a first loop of fewer
                    // than two edges, keeps a null normal and is dropped below.
                    normal = null;

                    if (earrarr.Size > 0)
                    {
                        
                        EdgeArray eArr = earrarr.get_Item(0);
                        if (eArr.Size > 1)
                        {
                            // compare the first edge of the first loop with the following edges
                            // until one of them gives a non-degenerate normal
                            Edge edg = eArr.get_Item(0);
                            XYZ edgPt2 = edg.Evaluate(0.0);
                            XYZ edgPt1 = edg.Evaluate(1.0);
                            XYZ edgDirection = edgPt2 - edgPt1;
                            int k = 1;
                            Element ed = null;
                            if (edg.Reference != null)
                            {
                                ed = Jalranix.RrxUtils.RrxContext.currentContext().document().GetElement(edg.Reference.ElementId);
                                if (ed != null)
                                    Debug.WriteLine(string.Format("    reference elem: {0}, {1}, {2}", ed.Category.Name, ed.Name, ed.Id.IntegerValue));
                            }
                            while (k < eArr.Size)
                            {
                                Edge edg1 = eArr.get_Item(k++);
                                XYZ pt1 = edg1.Evaluate(0.0);
                                XYZ pt2 = edg1.Evaluate(1.0);
                                // An edge is passed over when it and the first edge all sit at one
                                // height within 0.0001.
                                if (System.Math.Abs(edgPt1.Z - pt1.Z) < 0.0001 &&
                                     System.Math.Abs(edgPt1.Z - pt2.Z) < 0.0001 &&
                                     System.Math.Abs(edgPt2.Z - pt1.Z) < 0.0001 &&
                                     System.Math.Abs(edgPt2.Z - pt2.Z) < 0.0001)
                                {//both pts at same z, horizontal edge make no sense for normal computation
                                    continue;
                                }
                                XYZ newEdDirection = pt1 - pt2;
                                normal = edgDirection.CrossProduct(newEdDirection);
                                // Near-parallel edges give a near-zero cross product and cannot
                                // define the normal, so the search goes on.
                                if (null == normal || normal.GetLength() < 0.0001)
                                    continue;
                                else
                                {
                                    break; // succefully got normal
                                }
                            }
                            if (k == eArr.Size)// we didn't find normal so far
                            {
                                // set a default normal
                                normal = XYZ.BasisZ;
                            }
                        }//if has more than 1 edge
                    }//if has more than 0 curve loops

                    if (null != normal && normal.GetLength() > 0.0001)
                    {
                        // normalize it for further pruning
                        normal = normal.Normalize();
                        if (null != transf)
                        {
                            normal = transf.OfVector(normal);
                        }
                        // ignore the precision issue
                        if (Math.Abs(normal.Z) > 1e-5)
                        {
                            faceArrHoriz.Append(f);
                        }
                    }
                }//for faceArr.size
                // Called even when no face was kept; it then adds nothing.
                getCurvesFromFaces(faceArrHoriz, ref curveArr, transf);

            }//if GeometryObject is valid      
        }

        /// <summary>
        /// Gets the curves of a geometry from a given element.
        /// </summary>
        /// <param name="elem">An element which containing geometry.</param>
        /// <param name="options">The geometry options.</param>
        /// <param name="curveArr">The curve array to output the geometry curves.</param>
        public void getCurvesFromGeometry(Element elem, Options options, ref List<CurveArrArray> curveArr)
        {
            getCurvesFromGeometry(elem, options, ref curveArr, null, null);
        }

        /// <summary>
        /// Returns the cached profile of an element at a level.
        /// </summary>
        /// <param name="elem">The element.</param>
        /// <param name="level">The level.</param>
        /// <param name="profile"> The resulsting shape profile.</param>
        /// <returns>Operation result status</returns>
        public ResultStatus getElementProfile(Element elem, Level level, ref RrxGeProfile profile)
        {
            if (elem == null)
                return ResultStatus.kInvalidData;

            if (level == null)
                return ResultStatus.kInvalidData;

            // Profiles are keyed by the pair of element id and level id, so one element can hold a
            // different profile per level.
            RrxIntIntId idComp = new RrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);
            if (idComp == null)
                return ResultStatus.kInvalidData;

            var profIn = mRoomElementsProfilesMap.getValue(idComp) as RrxGeProfile;
            // profile is overwritten on a miss too, so the caller's previous value becomes null.
            profile = profIn;
            if (profIn != null)
            {
                return ResultStatus.kOk;
            }


            return ResultStatus.kNotFound;
        }

        public ResultStatus addElementProfile(Element elem, Level level, RrxGeProfile profile)
        {
            if (elem == null)
                return ResultStatus.kInvalidData;

            if (level == null)
                return ResultStatus.kInvalidData;

            RrxIntIntId idComp = new RrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);
            if (idComp == null)
                return ResultStatus.kInvalidData;
           

            // A null profile is not rejected here. What happens on a repeated key is up to the
            // map.
            return mRoomElementsProfilesMap.add(idComp, profile);
            
        }

        /// <summary>
        /// Gets or sets whether the manager tries to join adjacent walls.
        /// </summary>
        public bool JoinWalls
        {
            get { return mJoinWalls; }
            set {mJoinWalls = value; }
        }


        /// <summary>
        /// Gets the last operation result status.
        /// </summary>
        public ResultStatus LastOperationResultStatus
        {
            get { return mLastOperationResultStatus; }
            set { mLastOperationResultStatus = value; }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Converts the face array into curve loop arrays.
        /// </summary>
        /// <param name="faces">The face array.</param>
        /// <param name="curvesArr">A resulting collection of curve loops from all faces.</param>
        /// <param name="transf">A transformation to apply to the curve loops.</param>
        private void getCurvesFromFaces(FaceArray faces, ref List<CurveArrArray> curvesArr, Transform transf)
        {
            CurveArray loopArr = null;

            if (null != faces)
            {
                if (curvesArr == null)
                {
                    curvesArr = new List<CurveArrArray>();
                }

                foreach (Face f in faces)
                {
                    EdgeArrayArray earrarr = f.EdgeLoops;
                    CurveArrArray curveArray = new CurveArrArray();
                    foreach (EdgeArray eArr in earrarr)
                    {
                        loopArr = new CurveArray();
                        // Loops that fail conversion are left out, but the face still adds its
                        // CurveArrArray, which may be empty.
                        if (RrxUtil.convertEdgeArrayToCurveArray(eArr, f, ref loopArr) == ResultStatus.kOk)
                        {
                            if (transf != null)
                            {
                                CurveArray tmpArr = new CurveArray();
                                foreach(Curve c in loopArr)
                                {
                                    // CreateTransformed returns new curves, so the face's own
                                    // curves are untouched.
                                    tmpArr.Append(c.CreateTransformed(transf));
                                }
                                loopArr = tmpArr;
                            }
                            curveArray.Append(loopArr);
                        }
                    }
                    curvesArr.Add(curveArray);
                }
            }
        }


        /// <summary>
        /// Check the orientation of a point relative to a plane, above, below or intersect
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <param name="curve">The curve to chop to a plane.</param>
        /// <param name="zHeight">The height of the plane.</param>
        /// <param name="keepUpper"> Whether to keep the upper pieces of the plane or the lower ones </param>           
        /// <param name = "result">The curve array that receives the kept curve.</param>
        private PlaneSectionType checkPointPositionToPlane(
            XYZ point, Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            PlaneSectionType up;
            // A point exactly at zHeight counts as below, the same rule sectionCurveAtZ uses.
            if (point.Z > zHeight)
            {
                up = PlaneSectionType.kAbove;
                if (keepUpper)
                    result.Append(curve);
            }
            else
            {
                up = PlaneSectionType.kBelow;
                if (!keepUpper)
                    result.Append(curve);
            }
            return up;
        }

        /// <summary>
        /// Computes overall profile and height range for the CurveArrArray collection.
        /// </summary>
        /// <param name="curvesArr">A collection of curve arrays to compute the profile from.</param>
        /// <param name="profile">The outputted profile.</param>
        /// <param name = "maxHeight"> Difference between the highest and the lowest curve end point </param>
        private void projectCurvesToProfile(List<CurveArrArray> curvesArr, ref RrxGeProfile profile, ref double maxHeight)
        {
            //union the closed profiles of all curve loops and track the z range.
            RrxGeProfile prof;
            // Starting at the opposite extremes lets the first endpoint set both bounds. With no
            // curves at all they never move, and max - min overflows to negative infinity.
            double max = double.MinValue;
            double min = double.MaxValue;
            foreach (CurveArrArray curveLoopArr in curvesArr)
            {
                if (curveLoopArr != null)
                {
                    foreach (CurveArray curveLoop in curveLoopArr)
                    {
                        if (curveLoop == null)
                            continue;
                        foreach (Curve curve in curveLoop)
                        {
                            if (curve == null)
                                continue;
                            // Only endpoints are measured, so an arc bulging beyond its ends does
                            // not widen the range.
                            double y1 = curve.GetEndPoint(0).Z;
                            double y2 = curve.GetEndPoint(1).Z;

                            if (y1 < min)
                                min = y1;
                            if (y1 > max)
                                max = y1;
                            if (y2 < min)
                                min = y2;
                            if (y2 > max)
                                max = y2;

                        }
                    }
                    // Each list element becomes one candidate profile. Loops rejected below still
                    // count toward the height range.
                    prof = RrxGeProfile.createFromCurves(curveLoopArr);
                    if (prof != null)
                    {
                        for (int i = 0; i < prof.RingCount; i++)
                        {
                            // Every ring is marked non-void before validation, so no loop goes
                            // into the union as a void.
                            prof[i].IsVoid = false;
                        }
                        // Only closed, valid profiles with a numeric area are merged into the
                        // output.
                        if (prof.isClosed())
                        {
                            if (prof.isValid())
                            {
                                if (!double.IsNaN(prof.Area))
                                {
                                    using (RrxObjectInstance mpProfile = new RrxObjectInstance())
                                    {
                                        // create the profile on first use
                                        if (profile == null)
                                        {
                                            // If the caller passes a profile in, the union grows
                                            // it instead of starting fresh.
                                            profile = new RrxGeProfile();
                                        }
                                        // Must come before the reassignment on the next line, so
                                        // mpProfile gets the profile being replaced rather than
                                        // the union result.
                                        mpProfile.Instance = profile;
                                        profile = profile.unionWith(prof);
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
            // Example: endpoints at z 3.0 and 12.5 give maxHeight 9.5.
            maxHeight = max - min;
        }
        /// <summary>
        /// Either initializing or copying the list
        /// </summary>
        /// <param name="arrTo">The list to copy to; created if null.</param>
        /// <param name="arrFrom">The list to copy from.</param>
        /// <returns>Operation result status</returns>
        private static ResultStatus copy(ref List<CurveArrArray> arrTo, List<CurveArrArray> arrFrom)
        {
            CurveArrArray newCurveArr = null;
            #region code
            if (null == arrTo)
            {
                // arrTo is appended to, never cleared.
                arrTo = new List<CurveArrArray>();
                if (null == arrTo)
                    return ResultStatus.kInvalidData;
            }

            // A null source returns INVALID_VALUE after arrTo may already have been created.
            if (null == arrFrom)
                return ResultStatus.kInvalidData;

            foreach (CurveArrArray cArrArr in arrFrom)
            {
                if (cArrArr != null)
                {
                    newCurveArr = null;
                    // Null entries are skipped, and copies that come back null are left out.
                    RrxUtil.copy(ref newCurveArr, cArrArr);
                    if (newCurveArr != null)
                    {
                        arrTo.Add(newCurveArr);
                    }
                }
            }
            #endregion
            return ResultStatus.kOk;
        }
        #endregion

        public void Reserved()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the profile map is disposed; the caches are plain dictionaries.
            if (disposing)
            {
                ((IDisposable)mRoomElementsProfilesMap).Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
