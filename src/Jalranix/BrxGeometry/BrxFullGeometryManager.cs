/*
 * Keeps one shared manager that turns Revit element geometry into 2D profiles, extended solids and
 * clipped curve loops, and stores profiles per element and level. Callers get the object through
 * instance() and call init() before use. init() and done() clear the shared caches, but only
 * init() and Dispose touch the element–level profile map. Curves flow from element faces, or from
 * curtain cells for curtain roofs, through getCurvesFromFaces into nested CurveArrArray lists.
 * Those lists can then be clipped at a height by sectionCurvesAtZ or merged into one profile by
 * projectCurvesToProfile. getExtrudedSolid builds a solid from a profile's rings and the element's
 * body solids from BrxBodyManager.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Dynamic;
using System.Linq;

using IStream = System.Runtime.InteropServices.ComTypes.IStream;

using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Jalranix.BrxGeometry
{
    public partial class BrxFullGeometryManager
    : IDisposable
    {
        /// <summary>
        /// Creates the shared manager on the first call and returns that same object on every later
        /// call.
        /// </summary>
        public static BrxFullGeometryManager instance()
        {
            if (null == mpInstance)
                mpInstance = new BrxFullGeometryManager();

            return mpInstance;
        }

        /// <summary>
        /// Sets the initialized flag, clears the three caches and deletes every entry of the
        /// element–level profile map. Call it before storing profiles so that nothing from an
        /// earlier run is found.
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
        /// Clears the caches but leaves mRoomElementsProfilesMap intact, so profiles added with
        /// addElementProfile stay readable until the next init() or Dispose.
        /// </summary>
        public void done()
        {
            mbInitialized = false;

            mGeometryCache.Clear();
            mUpdatedLevels.Clear();
            mStairCache.Clear();
        }

        /// <summary>
        /// WARNING:
        /// keeps the original solid
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public BrxGeProfile getProjectedProfile(BrxSolid solid)
        {
            // Returns null when the solid or its face array is null. When no face yields a
            // profile, it returns an empty BrxGeProfile.
            CurveArrArray solidProfile = null;

            BrxGeProfile unionProfile = new BrxGeProfile();
            BrxGeProfile projectedFaceProfile = null;

            if (null == solid)
                return null;

            FaceArray faceArr = solid.getFaceArray();
            if (null == faceArr)
                return null;

            foreach (Face face in faceArr)
            {
                if (null == (object)face)
                    continue;

                // A fresh curve container is made for each face and disposed at the end of the
                // iteration. The face profile must therefore be built inside the using block.
                solidProfile = new CurveArrArray();

                using (solidProfile)
                {
                    // The ref argument needs a variable. Later steps read solidProfile, so they
                    // see the array passed in, not any replacement the callee might assign to
                    // edgeCurves. The status results of both conversions are overwritten or
                    // ignored.
                    CurveArrArray edgeCurves = solidProfile;
                    ResultStatus result = BrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, false, ref edgeCurves);
                    result = BrxGeometryUtils.convertCurveArrayToLinesAndArcs(solidProfile);

                    projectedFaceProfile = BrxGeProfile.createFromCurves(solidProfile);
                    if (null != projectedFaceProfile)
                    {
                        projectedFaceProfile.makeAllExteriorRingsNonVoid();
                        // unionWith
                        BrxGeProfile resultUnion = unionProfile.unionWith(projectedFaceProfile);
                        if (null != resultUnion)
                        {
                            // The running union is replaced only when its area grows. For example,
                            // a running area of 10 and a union of 14 means the union is adopted. A
                            // union that also measures 10 keeps the previous profile.
                            if (unionProfile.Area < resultUnion.Area)
                                unionProfile = resultUnion;
                        }
                    }
                }
            }

            return unionProfile;
        }

        /// <summary>
        /// Forwards to the overload that reports an area by reference, discards that area and
        /// passes false for its last flag.
        /// </summary>
        public BrxGeProfile getProjectedProfile(Element elem,
            bool getFrom3DView,
            BoundingBoxXYZ sectionBox)
        {
            double resArea = 0.0;
            return getProjectedProfile(elem, getFrom3DView, sectionBox, ref resArea, false);
        }

        /// <summary>
        /// Same as the overload above but with no section box.
        /// </summary>
        public BrxGeProfile getProjectedProfile(Element elem,
            bool getFrom3DView)
        {
            double resArea = 0.0;
            return getProjectedProfile(elem, getFrom3DView, null, ref resArea, false);
        }

        /// <summary>
        /// Returns null when the element or vector is null, when either body solid is missing, or
        /// when no profile can be derived. Only the length of extrusionVec and the sign of its Z
        /// are used; the extrusion itself always runs along +Z.
        /// </summary>
        public BrxSolid getExtrudedSolid(Element elem, XYZ extrusionVec, BrxGeProfile projectedProfile)
        {
            double bodyMidZ;
            double depth;
            double extrusionStart;

            BrxSolid resSolid = null;

            BrxSolid bodyFullSolid;
            BrxSolid bodyCore1Solid = null;
            BrxSolid tmpSolid;

            CurveArray curveArr;

            XYZ extrusionDir;

            BrxGeRing ring;
            int i;

            if (null == elem)
                return null;

            if (null == extrusionVec)
                return null;

            bodyFullSolid = BrxBodyManager.instance().getSolid(elem);
            bodyCore1Solid = BrxBodyManager.instance().getSolid(elem, 1);
            if (null == bodyFullSolid)
                return null;

            if (null == bodyCore1Solid)
                return null;

            if (null == projectedProfile)
            {
                // Without a caller-supplied profile, the outline is built from all faces of the
                // full body solid.
                projectedProfile = BrxFullGeometryManager.instance().getProjectedProfile(bodyFullSolid);
                if (null == projectedProfile)
                    return null;
            }

            // Rings are united or subtracted one after another in ring order, so this sort fixes
            // which ring is applied first.
            projectedProfile.sortRingsByArea();

            BrxBoundingBoxXYZ bodyBb = bodyFullSolid.BoundingBox;
            if (null == bodyBb)
                return null;

            // Worked example: a body spanning Z 0 to 10 gives a mid height of 5. A vector of
            // length 3 gives a start of 2 and a depth of 6, so each ring is extruded over Z 2 to 8
            // around the middle.
            bodyMidZ = (bodyBb.Min.Z + bodyBb.Max.Z) * 0.5;

            extrusionStart = bodyMidZ - extrusionVec.GetLength();
            depth = extrusionVec.GetLength() * 2.0;

            extrusionDir = XYZ.BasisZ * depth;
            if (null == extrusionDir)
                return null;

            resSolid = new BrxSolid();
            if (null == resSolid)
                return null;

            int profileSize = projectedProfile.ringCount();
            for (i = 0; i < profileSize; i++)
            {
                ring = projectedProfile.ring(i);
                if (null != ring)
                {
                    curveArr = new CurveArray();
                    if (null != curveArr)
                    {
                        ring.getCurves(curveArr);
                        tmpSolid = new BrxSolid();
                        if (null != tmpSolid)
                        {
                            tmpSolid.extrude(curveArr, extrusionDir, extrusionStart);
                            // Non-void rings add material and void rings cut holes, so the
                            // accumulated solid matches the profile's filled area.
                            if (!ring.IsVoid)
                                resSolid.boolOper2(tmpSolid, BrxBoolOperType.kBoolOperUnite);
                            else
                                resSolid.boolOper2(tmpSolid, BrxBoolOperType.kBoolOperSubtract);
                        }
                    }
                }
            }

            // Removing the core-1 body leaves the parts of the extrusion that lie outside that
            // body. Those parts can then be split into separate pieces.
            resSolid.boolOper2(bodyCore1Solid, BrxBoolOperType.kBoolOperSubtract);
            using (BrxArray solidsArr = new BrxArray())
            {
                resSolid.splitInDistinctBodyArray(solidsArr);

                // The result is emptied so that it can collect only the selected pieces. The
                // pieces stay in solidsArr until the block ends.
                resSolid.reset();

                int arrSize2 = solidsArr.size();
                for (i = 0; i < arrSize2; i++)
                {
                    tmpSolid = solidsArr.getAt(i) as BrxSolid;
                    if (null != tmpSolid)
                    {
                        BrxBoundingBoxXYZ tmpBb = tmpSolid.BoundingBox;
                        if (null != tmpBb)
                        {
                            // A piece is kept when its centre height lies on the side of bodyMidZ
                            // given by the vector's Z sign. With Z of 0 or below, only pieces
                            // centred at or under the middle are kept. For example, Z = +1 with
                            // mid 5 keeps a piece centred at 7 and drops one centred at 3.
                            if ((((tmpBb.Min.Z + tmpBb.Max.Z) * 0.5) > bodyMidZ) == (extrusionVec.Z > 0.0))
                                resSolid.boolOper2(tmpSolid, BrxBoolOperType.kBoolOperUnite);
                        }
                    }
                }

                if (!BrxSolid.isValid(resSolid))
                    return null;

                // The full body is added back last, so a returned solid always contains the
                // element's own body plus the selected extension.
                resSolid.boolOper2(bodyFullSolid, BrxBoolOperType.kBoolOperUnite);
            }

            return resSolid;
        }

        /// <summary>
        /// Clips a bound Line or Arc against the horizontal plane at zHeight. It appends the part
        /// on the kept side to result and reports whether the curve was above, below or crossing.
        /// Unbound curves return kError. Other curve types return kError and append nothing.
        /// </summary>
        public PlaneSectionType sectionCurveAtZ(Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            double prmt = 0.0;
            Autodesk.Revit.DB.IntersectionResultArray irArray = null;

            PlaneSectionType res = PlaneSectionType.kError;

            if (!curve.IsBound)
                return PlaneSectionType.kError;

            // A null result is created here, so callers can pass null and receive a new array.
            if (null == result)
                result = new CurveArray();

            XYZ endPt0 = curve.GetEndPoint(0);
            XYZ endPt1 = curve.GetEndPoint(1);
            if (curve.GetType() == typeof(Line))
            {
                // dotProd is the Z difference of the endpoints, so prmt = (zHeight − z0) / (z1 −
                // z0). For example, Z 0 to 10 cut at 4 gives prmt 0.4.
                double dotProd = (endPt1 - endPt0).DotProduct(XYZ.BasisZ);
                if (Math.Abs(dotProd) >= 0.000001)
                {
                    XYZ planePt = new XYZ(0.0, 0.0, zHeight);
                    prmt = XYZ.BasisZ.DotProduct(planePt - endPt0) / dotProd;
                }

                // A nearly flat line, or a crossing that does not lie strictly inside the line, is
                // kept or dropped whole based on its midpoint Z. A midpoint exactly at zHeight
                // counts as below.
                if (Math.Abs(dotProd) < 0.000001 || prmt >= 1.0 || prmt <= 0.0)
                {
                    if (((endPt0 + endPt1) / 2.0).Z > zHeight)
                    {
                        res = PlaneSectionType.kAbove;
                        if (keepUpper)
                            result.Append(curve);
                    }
                    else
                    {
                        res = PlaneSectionType.kBelow;
                        if (!keepUpper)
                            result.Append(curve);
                    }
                }
                else
                {
                    XYZ p0 = endPt0;
                    // With normalized evaluation, prmt 0.4 on a Z 0–10 line yields the point at Z
                    // 4.
                    XYZ prmPt = curve.Evaluate(prmt, true);
                    // Picks the endpoint on the kept side. The new line always runs from that
                    // endpoint to the crossing. With keepUpper and endPt0 below, this gives a
                    // segment from endPt1 down to the plane, opposite to the source direction.
                    if (endPt0.Z > zHeight)
                        p0 = keepUpper ? p0 : endPt1;
                    else
                        p0 = keepUpper ? endPt1 : p0;

                    Line ln = Line.CreateBound(p0, prmPt);
                    result.Append(ln);

                    res = PlaneSectionType.kIntersect;
                }
            }
            else if (curve.GetType() == typeof(Arc))
            {
                Arc ar = (Arc)curve;
                XYZ nArc = ar.Normal;
                XYZ cArc = ar.Center;
                // Arcs lying in a horizontal plane skip intersection and are classified by centre
                // height in the else branch below.
                if (!nArc.IsAlmostEqualTo(XYZ.BasisZ) && !nArc.IsAlmostEqualTo(-XYZ.BasisZ))
                {
                    XYZ nProjXY = new XYZ(nArc.X, nArc.Y, 0.0);
                    nProjXY = nProjXY.Normalize();

                    // Each endpoint is moved onto the plane at zHeight and shifted along the
                    // horizontal part of the normal by tan of the normal's tilt times the
                    // endpoint's height above zHeight. The unbound line through the two shifted
                    // points is then intersected with the arc.
                    double dist = Math.Tan(nArc.AngleTo(nProjXY)) * (endPt0.Z - zHeight);

                    XYZ pt0 = new XYZ(endPt0.X, endPt0.Y, zHeight);
                    pt0 += (nProjXY * dist);
                    XYZ pt1 = new XYZ(endPt1.X, endPt1.Y, zHeight);
                    pt1 += (nProjXY * (Math.Tan(nArc.AngleTo(nProjXY)) * (endPt1.Z - zHeight)));
                    Line ln = Line.CreateUnbound(pt0, pt1);

                    irArray = null;
                    SetComparisonResult scr = ln.Intersect(ar, out irArray);
                    // With no intersection, the whole arc goes to one side, chosen by its centre
                    // height.
                    if (scr == SetComparisonResult.Disjoint)
                    {
                        if (cArc.Z > zHeight)
                        {
                            res = PlaneSectionType.kAbove;
                            if (keepUpper)
                                result.Append(curve);
                        }
                        else
                        {
                            res = PlaneSectionType.kBelow;
                            if (!keepUpper)
                                result.Append(curve);
                        }

                        return res;
                    }

                    if (null == irArray)
                        return PlaneSectionType.kError;

                    if (
                        irArray.Size == 1
                      )
                    {
                        // With one crossing, the kept piece starts at the first endpoint lying
                        // strictly on the kept side. If neither endpoint qualifies, the result is
                        // kError and nothing is appended.
                        XYZ pPt =
                            keepUpper
                            ?
                                (
                                    endPt0.Z > zHeight
                                    ?
                                        endPt0
                                        :
                                        (
                                            endPt1.Z > zHeight
                                            ?
                                                endPt1
                                                :
                                                null
                                        )
                                )
                                :
                                (
                                    endPt0.Z < zHeight
                                    ?
                                        endPt0
                                        :
                                        (
                                            endPt1.Z < zHeight
                                            ?
                                                endPt1
                                                :
                                                null
                                        )
                                );
                        if (null != pPt)
                        {
                            XYZ p0 = irArray.get_Item(0).XYZPoint;
                            // The third point of the new arc is the point on the source arc
                            // nearest the chord midpoint, so the piece follows the original
                            // curvature.
                            XYZ tst = (pPt + p0) / 2.0;
                            XYZ endPProj = ar.Project(tst).XYZPoint;

                            Arc arcRes = Arc.Create(pPt, p0, endPProj);
                            result.Append(arcRes);

                            res = PlaneSectionType.kIntersect;
                        }
                        else
                            return PlaneSectionType.kError;
                    }
                    else if (irArray.Size == 2)
                    {
                        // Both ends lie on the kept side while the arc crosses the plane twice, so
                        // the middle part is dropped and two end pieces are returned.
                        if (
                            (
                                keepUpper
                                ?
                                endPt0.Z > zHeight && endPt1.Z > zHeight :
                                endPt0.Z < zHeight && endPt1.Z < zHeight
                            )
                          )
                        {
                            XYZ mPP0 = (endPt0 + irArray.get_Item(0).XYZPoint) / 2.0;
                            XYZ mPP1 = (endPt0 + irArray.get_Item(1).XYZPoint) / 2.0;

                            XYZ p0, p1;
                            IntersectionResult ir0, ir1;

                            // The chord midpoint lying closer to the arc marks the shorter chord
                            // and so the nearer crossing, which is paired with endPt0. endPt1 gets
                            // the other crossing. The second chord midpoint is then recomputed
                            // from endPt1.
                            if (
                                (ar.Distance(mPP0) >= ar.Distance(mPP1))
                                && (!mPP1.IsAlmostEqualTo(endPt0))
                                && (!mPP1.IsAlmostEqualTo(endPt1))
                              )
                            {
                                p0 = irArray.get_Item(1).XYZPoint;
                                ir0 = ar.Project(mPP1);

                                p1 = irArray.get_Item(0).XYZPoint;
                                mPP0 = (endPt1 + p1) / 2.0;
                                ir1 = ar.Project(mPP0);
                            }
                            else
                            {
                                p0 = irArray.get_Item(0).XYZPoint;
                                ir0 = ar.Project(mPP0);

                                p1 = irArray.get_Item(1).XYZPoint;
                                mPP1 = (endPt1 + p1) / 2.0;
                                ir1 = ar.Project(mPP1);
                            }

                            Arc arcRes0 = Arc.Create(endPt0, p0, ir0.XYZPoint);
                            Arc arcRes1 = Arc.Create(endPt1, p1, ir1.XYZPoint);
                            result.Append(arcRes0);
                            result.Append(arcRes1);

                            res = PlaneSectionType.kIntersect;
                        }
                        else
                        {
                            // Otherwise only the part between the two crossings is kept, passing
                            // through the arc point nearest their midpoint. Any other crossing
                            // count leaves kError with nothing appended.
                            XYZ p0 = irArray.get_Item(0).XYZPoint;
                            XYZ p1 = irArray.get_Item(1).XYZPoint;
                            XYZ mP = (p0 + p1) / 2.0;
                            IntersectionResult ir = ar.Project(mP);

                            XYZ endP = ir.XYZPoint;
                            Arc arcRes = Arc.Create(p0, p1, endP);
                            result.Append(arcRes);

                            res = PlaneSectionType.kIntersect;
                        }
                    }
                }
                else
                {
                    if (cArc.Z > zHeight)
                    {
                        res = PlaneSectionType.kAbove;
                        if (keepUpper)
                            result.Append(curve);
                    }
                    else
                    {
                        res = PlaneSectionType.kBelow;
                        if (!keepUpper)
                            result.Append(curve);
                    }

                    return res;
                }
            }

            return res;
        }

        /// <summary>
        /// Keeps the nesting of the input. Each non-null CurveArrArray yields one output entry, and
        /// each loop yields one loop, possibly empty. No segment is added along the plane, so a
        /// clipped loop comes back open.
        /// </summary>
        public List<CurveArrArray> sectionCurvesAtZ(List<CurveArrArray> curvesArr, double zHeight, bool keepUpper)
        {
            List<CurveArrArray> list = new List<CurveArrArray>();

            CurveArray curveArrRes = null;

            foreach (CurveArrArray caa in curvesArr)
            {
                if (null == caa)
                    continue;

                CurveArrArray caaRes = new CurveArrArray();
                foreach (CurveArray cA in caa)
                {
                    CurveArray loopArr = new CurveArray();
                    foreach (Curve crvTst in cA)
                    {
                        // Reset so that each call starts with a new array. Otherwise the pieces of
                        // earlier curves would be appended to loopArr again.
                        curveArrRes = null;
                        if (PlaneSectionType.kError != sectionCurveAtZ(crvTst, zHeight, keepUpper, ref curveArrRes))
                        {
                            foreach (Curve crv in curveArrRes)
                                loopArr.Append(crv);
                        }
                    }
                    caaRes.Append(loopArr);
                }
                list.Add(caaRes);
            }

            return list;
        }

        public bool isInitialized()
        {
            return mbInitialized;
        }

        /// <summary>
        /// For a roof whose curtain grids are found on a FootPrintRoof or ExtrusionRoof, it returns
        /// cloned curve loops, one CurveArrArray per curtain cell, and skips the face path. Other
        /// elements, and roofs without grids, use the face path below. Results are appended to
        /// curveArr, not replacing what is already there.
        /// </summary>
        public void getCurvesFromGeometry(
            Element elem,
            Options options,
            ref List<CurveArrArray> curveArr,
            Transform transf,
            BrxIDataValidation facesValidation)
        {
            FaceArray fcArr = new FaceArray();

            XYZ dirVec = null;
            object validationData = null;
            object extraOperationData = null;

            BrxPropertiesContext propertiesContext = null;

            if (null == curveArr)
                curveArr = new List<CurveArrArray>();

            int i;
            GeometryObject geomObject;

            if (elem.GetType() == typeof(RoofBase) || elem.GetType().IsSubclassOf(typeof(RoofBase)))
            {
                CurtainGridSet curtainGridSet = null;
                FootPrintRoof fprfFPR = elem as FootPrintRoof;
                if (null != fprfFPR)
                {
                    if (null != fprfFPR.CurtainGrids)
                        curtainGridSet = fprfFPR.CurtainGrids;
                }

                ExtrusionRoof exrExtR = elem as ExtrusionRoof;
                if (null != exrExtR)
                {
                    if (null != exrExtR.CurtainGrids)
                        curtainGridSet = exrExtR.CurtainGrids;
                }

                if (null != curtainGridSet)
                {
                    foreach (CurtainGrid cg in curtainGridSet)
                    {
                        if (null == cg)
                            continue;

                        using (IEnumerator<CurtainCell> cc = cg.GetCurtainCells().GetEnumerator())

                            while (cc.MoveNext())
                            {
                                CurtainCell cCell = cc.Current;

                                CurveArrArray caaTmp = new CurveArrArray();
                                if (null != cCell)
                                {
                                    if (null != cCell.CurveLoops)
                                    {
                                        foreach (CurveArray caCrvLoop in cCell.CurveLoops)
                                        {
                                            if (null == caCrvLoop)
                                                continue;

                                            CurveArray cArr = new CurveArray();
                                            foreach (Curve rCrv in caCrvLoop)
                                                if (null != rCrv)
                                                    cArr.Append(rCrv.Clone());

                                            caaTmp.Append(cArr);

                                        }
                                        curveArr.Add(caaTmp);
                                    }
                                }
                            }
                    }

                    return;
                }
            }

            geomObject = elem.get_Geometry(options);
            
            if (null != geomObject)
            {
                BrxUtil.getFaces(geomObject, FilterFaceType.kAllKind, 0.0, fcArr);

                // The context is typed as validating and passed to both per-face callbacks. It is
                // disposed after the faces are processed.
                using (BrxPropertiesContext logContext = new BrxPropertiesContext())
                {
                    propertiesContext = logContext;
                    propertiesContext.Type = PropertiesContextType.kEventValidating;

                    FaceArray safeFcs = new FaceArray();

                    int arrSize = fcArr.Size;
                    for (i = 0; i < arrSize; i++)
                    {
                        Face cFace = fcArr[i];
                        EdgeArrayArray eaCurveArr = cFace.EdgeLoops;

                        if (null != facesValidation)
                        {
                            validationData = null;
                            // A face is skipped when the validator returns anything but kOk.
                            if (ResultStatus.kOk != facesValidation.validate(cFace, null, propertiesContext, ref validationData))
                                continue;
                        }

                        if (null != mElementGeometryExtraOperation)
                        {
                            extraOperationData = null;
                            // The extra operation runs for each face that passed validation. Its
                            // status is ignored, so it cannot exclude a face.
                            ResultStatus ecop = mElementGeometryExtraOperation.validate(cFace, null, propertiesContext, ref extraOperationData);
                        }

                        int outerSize = eaCurveArr.Size;
                        dirVec = null;

                        if (outerSize > 0)
                        {
                            // Direction test on the first loop: the chord of the first edge is
                            // crossed with the chord of each later edge. Edges where all four
                            // endpoints share one height within 0.0001 are skipped. The walk stops
                            // at the first cross product of length 0.0001 or more.
                            EdgeArray edgeArr = eaCurveArr.get_Item(0);
                            if (edgeArr.Size > 1)
                            {
                                Edge edgeLn0 = edgeArr.get_Item(0);
                                XYZ c = edgeLn0.Evaluate(0.0);
                                XYZ d = edgeLn0.Evaluate(1.0);

                                XYZ pA = (c - d);

                                int j = 1;
                                do
                                {
                                    Edge edgeLn1 = edgeArr.get_Item(j++);
                                    XYZ c1 = edgeLn1.Evaluate(0.0);
                                    XYZ d1 = edgeLn1.Evaluate(1.0);

                                    if (!(
                                            Math.Abs(c.Z - c1.Z) < 0.0001 &&
                                            Math.Abs(c.Z - d1.Z) < 0.0001 &&
                                            Math.Abs(d.Z - c1.Z) < 0.0001 &&
                                            Math.Abs(d.Z - d1.Z) < 0.0001
                                       ))
                                    {
                                        XYZ pB = (c1 - d1);

                                        dirVec = (pA.CrossProduct(pB));
                                    }

                                    if (null != dirVec && dirVec.GetLength() >= 0.0001)
                                        break;
                                }
                                while (j < edgeArr.Size);

                                // Unless a usable cross product came from an edge before the last,
                                // dirVec becomes BasisZ and the face is kept. For example, a flat
                                // horizontal face has every edge skipped and so is kept. A
                                // vertical rectangle gives a horizontal cross product and is
                                // dropped.
                                if (j == edgeArr.Size)
                                    dirVec = XYZ.BasisZ;
                            }
                        }

                        // Faces with no loops, or with a single-edge first loop, leave dirVec null
                        // and are skipped.
                        if (null != dirVec && dirVec.GetLength() > 0.0001)
                        {
                            dirVec = dirVec.Normalize();

                            if (null != transf)
                                dirVec = transf.OfVector(dirVec);

                            // Only faces whose transformed, normalized direction has a Z part
                            // above 0.00001 pass on to curve extraction.
                            if (Math.Abs(dirVec.Z) > 0.00001)
                                safeFcs.Append(cFace);
                        }
                    }

                    getCurvesFromFaces(safeFcs, ref curveArr, transf);
                }
            }
        }

        /// <summary>
        /// Including unvalidated rules and proper local coordinates transformation
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="options"></param>
        /// <param name="curveArr"></param>
        public void getCurvesFromGeometry(Element elem, Options options, ref List<CurveArrArray> curveArr)
        {
            // A transform is applied only to exact FamilyInstance objects in the Walls category,
            // Panel or Mullion, and only when BrxSolid.getApplyTransform approves it. No face
            // validator is passed.
            Transform transf = null;

            if (
                (elem.GetType() == typeof(FamilyInstance) && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
                ||
                (elem.GetType() == typeof(Panel) || elem.GetType() == typeof(Mullion))
              )
            {
                GeometryElement geomE = elem.get_Geometry(options);
                if (BrxSolid.getApplyTransform(elem, geomE))
                    transf = BrxSolid.getTransform(elem, geomE);
            }

            getCurvesFromGeometry(elem, options, ref curveArr, transf, null);
        }

        /// <summary>
        /// Each face adds one CurveArrArray holding one CurveArray per loop that converts with kOk;
        /// failed loops are left out. A face whose loops all fail still adds an empty entry. With
        /// null faces, curvesArr is left as given, even if null.
        /// </summary>
        public void getCurvesFromFaces(
            FaceArray faces,
            ref List<CurveArrArray> curvesArr,
            Transform transf)
        {
            if (null != faces)
            {
                if (null == curvesArr)
                    curvesArr = new List<CurveArrArray>();

                foreach (Face face in faces)
                {
                    EdgeArrayArray eaArr = face.EdgeLoops;

                    CurveArrArray caaTmp = new CurveArrArray();
                    CurveArray curveArray = null;
                    foreach (EdgeArray ea in eaArr)
                    {
                        curveArray = new CurveArray();
                        if (BrxUtil.convertEdgeArrayToCurveArray(ea, face, ref curveArray) == ResultStatus.kOk)
                        {
                            if (null != transf)
                            {
                                // The transformed copies replace the converted curves, so every
                                // stored loop is in the transformed coordinates.
                                CurveArray transformedCurveArr = new CurveArray();
                                foreach (Curve c in curveArray)
                                    transformedCurveArr.Append(c.CreateTransformed(transf));

                                curveArray = transformedCurveArr;
                            }

                            caaTmp.Append(curveArray);
                        }
                    }

                    curvesArr.Add(caaTmp);
                }
            }
        }

        /// <summary>
        /// The key is the pair of integer ids of element and level. profile receives the lookup
        /// result even when it is null, so a caller's earlier value is overwritten on a miss. Null
        /// arguments return kFail and leave profile untouched.
        /// </summary>
        public ResultStatus getElementProfile(Element elem, Level level, ref BrxGeProfile profile)
        {
            if (null == elem)
                return ResultStatus.kFail;

            if (null == level)
                return ResultStatus.kFail;

            BrxIntIntId elemLevelK = new BrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);
            if (null == elemLevelK)
                return ResultStatus.kFail;

            BrxGeProfile brxGeP = (mRoomElementsProfilesMap.getValue(elemLevelK) as BrxGeProfile);

            profile = brxGeP;

            return (null != brxGeP) ? ResultStatus.kOk : ResultStatus.kFail;
        }

        /// <summary>
        /// Stores the profile under the element–level id pair. The status comes from BrxMap.add.
        /// The entries persist across done() and are cleared by init().
        /// </summary>
        public ResultStatus addElementProfile(Element elem, Level level, BrxGeProfile profile)
        {
            if (null == elem)
                return ResultStatus.kFail;

            if (null == level)
                return ResultStatus.kFail;

            BrxIntIntId elemLevelK = new BrxIntIntId(elem.Id.IntegerValue, level.Id.IntegerValue);
            if (null == elemLevelK)
                return ResultStatus.kFail;

            return mRoomElementsProfilesMap.add(elemLevelK, profile);
        }

        /// <summary>
        /// Heights come from curve endpoints only, across every loop, including loops whose profile
        /// is later rejected. Endpoints at Z 0, 3 and 12 give maxHeight 12. With no curves at all,
        /// the result is double.MinValue − double.MaxValue, which is negative infinity.
        /// </summary>
        public void projectCurvesToProfile(List<CurveArrArray> curvesArr, ref BrxGeProfile profile, ref double maxHeight)
        {
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            BrxGeProfile tmp;

            int j;
            int innerArrSize;
            double startZ;
            double endZ;

            foreach (CurveArrArray caa in curvesArr)
            {
                if (null != caa)
                {
                    foreach (CurveArray curveArray in caa)
                    {
                        if (null == curveArray)
                            continue;

                        foreach (Curve tmpCurve in curveArray)
                        {
                            if (null == (object)tmpCurve)
                                continue;

                            startZ = tmpCurve.GetEndPoint(0).Z;
                            endZ = tmpCurve.GetEndPoint(1).Z;

                            if (startZ < minZ)
                                minZ = startZ;

                            if (startZ > maxZ)
                                maxZ = startZ;

                            if (endZ < minZ)
                                minZ = endZ;

                            if (endZ > maxZ)
                                maxZ = endZ;
                        }
                    }

                    tmp = BrxGeProfile.createFromCurves(caa);
                    if (null != tmp)
                    {
                        innerArrSize = tmp.RingCount;
                        for (j = 0; j < innerArrSize; j++)
                        {
                            // Every ring is marked non-void, so inner loops add area instead of
                            // cutting holes. Segments shorter than 0.001 are dropped before the
                            // closure and validity checks.
                            tmp[j].IsVoid = false;
                            tmp[j].removeSegmentsBelowTol(0.0010);
                        }

                        // A CurveArrArray is merged only when its profile is closed, valid and has
                        // a numeric area. Otherwise it contributes heights but no outline.
                        if (tmp.isClosed())
                        {
                            if (tmp.isValid())
                            {
                                if (!double.IsNaN(tmp.Area))
                                {
                                    using (BrxObjectInstance inst = new BrxObjectInstance())
                                    {
                                        if (null == profile)
                                            profile = new BrxGeProfile();

                                        // The current profile is registered with the instance
                                        // scope before being replaced by the union. The scope ends
                                        // after each merge.
                                        inst.add(profile);

                                        profile = profile.unionWith(tmp);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            maxHeight = maxZ - minZ;
        }

        public bool JoinWalls
        {
            get
            {
                return mJoinWalls;
            }

            set
            {
                mJoinWalls = value;
            }
        }

        public ResultStatus LastOperationResultStatus
        {
            get
            {
                return mLastOperationResultStatus;
            }

            set
            {
                mLastOperationResultStatus = value;
            }
        }

        /// <summary>
        /// Per-face callback called by getCurvesFromGeometry after validation. Its result status is
        /// not used.
        /// </summary>
        public BrxIDataValidation ElementGeometryExtraOperation
        {
            get
            {
                return mElementGeometryExtraOperation;
            }

            set
            {
                mElementGeometryExtraOperation = value;
            }
        }

        #region Private_auxiliary
        /// <summary>
        /// Uses the same above/below rule as sectionCurveAtZ. A point exactly at zHeight counts as
        /// below, and the whole curve is appended when its side is kept.
        /// </summary>
        private PlaneSectionType checkPointPositionToPlane(XYZ point, Curve curve, double zHeight, bool keepUpper, ref CurveArray result)
        {
            PlaneSectionType res;

            if (point.Z > zHeight)
            {
                res = PlaneSectionType.kAbove;
                if (keepUpper)
                    result.Append(curve);
            }
            else
            {
                res = PlaneSectionType.kBelow;
                if (!keepUpper)
                    result.Append(curve);
            }

            return res;
        }

        /// <summary>
        /// Appends copies of the non-null entries of arrFrom to arrTo, keeping arrTo's existing
        /// contents. Entries that BrxUtil.copy leaves null are skipped. When arrFrom is null, the
        /// result is kFail, though a null arrTo has already been replaced with an empty list.
        /// </summary>
        private static ResultStatus copy(ref List<CurveArrArray> arrTo, List<CurveArrArray> arrFrom)
        {
            CurveArrArray tmp = null;
            CurveArrArray value;

            if (null == arrTo)
            {
                arrTo = new List<CurveArrArray>();
                if (null == arrTo)
                    return ResultStatus.kFail;
            }

            if (null == arrFrom)
                return ResultStatus.kFail;

            {
                List<CurveArrArray>.Enumerator _enum = arrFrom.GetEnumerator();
                if (_enum.MoveNext())
                {
                    do
                    {
                        value = _enum.Current;
                        if (null != (object)value)
                        {
                            tmp = null;
                            BrxUtil.copy(ref tmp, value);
                            if (null != tmp)
                                arrTo.Add(tmp);
                        }
                    }
                    while (_enum.MoveNext());
                }
            }

            return ResultStatus.kOk;
        }
        #endregion Private_auxiliary

        #region Private_fields
        /// <summary>
        /// Geometry and stair caches plus the updated-level list are emptied by both init() and
        /// done().
        /// </summary>
        private readonly Dictionary<object, object> mGeometryCache = new Dictionary<object, object>();
        private readonly Dictionary<object, object> mStairCache = new Dictionary<object, object>();
        private readonly List<string> mUpdatedLevels = new List<string>();
        private bool mbInitialized;
        private bool mbCacheIs3D;
        private bool mJoinWalls;
        private ResultStatus mLastOperationResultStatus;
        private BrxIDataValidation mElementGeometryExtraOperation;
        /// <summary>
        /// Holds profiles keyed by element and level ids. It is emptied by init() and disposed by
        /// Dispose(true).
        /// </summary>
        private readonly BrxMap mRoomElementsProfilesMap = new BrxMap();

        // BrxFullGeometryManager Instance Only Member
        private static BrxFullGeometryManager mpInstance = null;
        #endregion Private_fields
        #region Helpers_for_testing

        public void tj()
        {

        }
        #endregion Helpers_for_testing
        #region IDisposable
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                                            bool disposing)
        {
            // Only the profile map is released, and only when called with true.
            if (disposing)
            {
                ((IDisposable)mRoomElementsProfilesMap).Dispose();
            }
        }

        /// <summary>
        /// The static instance reference is not cleared, so instance() keeps returning this object
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion IDisposable
    }
}
