/*
 * Wraps one Revit Solid and caches data derived from it: the face array, an axis-aligned box built
 * from edge tessellation, an oriented box, and the curve loops of each face. Callers load geometry
 * through setSolid, op_Assign or an extrude overload, and reset and boolOper2 clear the caches
 * whenever the geometry changes. setSolid rejects solids with neither volume nor surface area. It
 * can also turn a zero-volume membrane into a thin solid by extruding its planar faces on helper
 * instances and uniting them, guarded by a static flag. Other members query intersections with
 * curves and other solids, find faces beneath a curve, measure touching coplanar areas, and pick
 * element transforms.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    public partial class RrxSolid : IDisposable, IComparable
    {
        /// <summary>
        /// The current geometry. reset and op_Assign dispose it before it is replaced, so a Solid
        /// passed to setSolid or setSolidNoCheck is owned by this instance from then on.
        /// </summary>
        private Solid mSolid = null;
        /// <summary>
        /// Holds the zero-volume input solid when setSolid thickens a membrane. reset does not
        /// touch it; csm disposes it.
        /// </summary>
        private Solid mMembraneSolid = null;
        /// <summary>
        /// Cache for getFaceArray. reset and boolOper2 dispose it and set it to null, so it is
        /// refetched from the new geometry.
        /// </summary>
        private FaceArray mFaceArray = null;
        /// <summary>
        /// One box instance for the object's whole life. It is reset in place rather than
        /// reallocated, so a reference a caller holds to BoundingBox changes when the solid
        /// changes.
        /// </summary>
        private readonly RrxBoundingBoxXYZ mBoundingBox = new RrxBoundingBoxXYZ();
        /// <summary>
        /// Filled on first access to OrientedBoundingBox. It stays null while
        /// ComputeOrientedBoundingBox2 finds no candidate, so that search runs again on each
        /// access.
        /// </summary>
        private RrxCurveVectorBox mOrientedBoundingBox = null;
        /// <summary>
        /// One CurveArrArray per face, in face-array order, built by getSolidCurves. An empty list
        /// means it has not been built yet.
        /// </summary>
        private readonly List<CurveArrArray> mSolidCurves = new List<CurveArrArray>();
        /// <summary>
        /// Set by setSolid when it takes the membrane path. reset does not clear it, so it stays
        /// true after later geometry changes.
        /// </summary>
        private bool mIsMembrane = false;
        /// <summary>
        /// Static, so one value is shared by every instance. setSolid clears it while it builds a
        /// membrane and sets it again afterwards, so helper instances created inside that step
        /// store their solids directly.
        /// </summary>
        private static bool mSetMembraneSolid = true;
        /// <summary>
        /// An opaque tag for the caller. reset clears it, and boolOper2 saves and restores it
        /// around its internal copy.
        /// </summary>
        private Object mInfo = null;

        public RrxBoundingBoxXYZ BoundingBox
        {
            get
            {
                // The box is computed lazily. RangeX.Init marks it as filled, and reset and
                // boolOper2 clear it. It covers the points of each edge's tessellation.
                if (!mBoundingBox.RangeX.Init)
                {
                    // Called even though the box is not initialised yet, so points left over from
                    // a partial fill are discarded before the edges are added.
                    mBoundingBox.reset();
                    Solid solid = mSolid;
                    if (solid != null)
                    {
                        EdgeArray edgeArray = solid.Edges;
                        if (edgeArray != null)
                        {
                            foreach (Edge edge in edgeArray)
                            {
                                // Null edges are skipped. A solid with no usable edges leaves the
                                // box uninitialised, so the scan runs again on the next access.
                                if (edge == null)
                                {
                                    continue;
                                }

                                // Every point of the edge's tessellation is added, so a curved
                                // edge's bulge between its ends lies in the box too.
                                foreach (XYZ point in edge.Tessellate())
                                {
                                    mBoundingBox.add(point);
                                }
                            }
                        }
                    }
                }
                // Always the same readonly instance. Only its contents change.
                return mBoundingBox;
            }
        }

        public RrxCurveVectorBox OrientedBoundingBox
        {
            get
            {
                // Only a non-null result is cached. reset and boolOper2 dispose the box and set
                // the field back to null.
                if (mOrientedBoundingBox == null)
                {
                    mOrientedBoundingBox = ComputeOrientedBoundingBox2();
                }
                return mOrientedBoundingBox;
            }
        }

        public bool IsMembrane
        {
            get { return mIsMembrane; }
        }

        public Object Info
        {
            get { return mInfo; }
            set { mInfo = value; }
        }

        /// <summary>
        /// Works as an equality test, not an ordering. It returns 0 only when both wrapped solids
        /// exist and Solid.Equals holds; every other case returns 1, so for two different solids
        /// a.CompareTo(b) and b.CompareTo(a) both return 1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (mSolid == null)
            {
                return 1;
            }

            if (obj == null)
            {
                return 1;
            }
            RrxSolid solid = obj as RrxSolid;
            if (solid == null)
            {
                return 1;
            }

            if (solid.mSolid == null)
            {
                return 1;
            }
            return (mSolid.Equals(solid.mSolid)) ? 0 : 1;
        }

        /// <summary>
        /// Replaces this instance's geometry with a copy of another instance's solid, leaving the
        /// source untouched.
        /// </summary>
        public ResultStatus op_Assign(RrxSolid solid)
        {
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (solid.mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // If both wrap an equal Solid, no copy is made, and the current solid and caches stay
            // as they are.
            if (CompareTo(solid) == 0)
            {
                return ResultStatus.kOk;
            }

            // The old solid is disposed before the copy is made. setSolid then calls reset, which
            // finds mSolid already null.
            if (mSolid != null)
            {
                mSolid.Dispose();
                mSolid = null;
            }

            // The source's BoundingBox getter runs here, so the source fills its own box cache if
            // it was empty.
            Solid temp = copySolid(solid.mSolid, solid.BoundingBox);
            setSolid(temp);
            // kInvalidInput also covers the case where the copy reached setSolid but was rejected
            // there, for example because it had neither volume nor area. In that case mSolid stays
            // null.
            return (mSolid != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        public Solid getSolid()
        {
            return mSolid;
        }

        /// <summary>
        /// With false, setSolid stores zero-volume solids as they are instead of thickening them.
        /// The setting applies to every instance.
        /// </summary>
        public static void setSetMembraneSolid(bool val)
        {
            mSetMembraneSolid = val;
        }

        /// <summary>
        /// Has three outcomes. A solid with volume above 1e-07 replaces the current one. A solid
        /// with no volume and no area is ignored. A zero-volume surface is stored as is while the
        /// static flag is off; otherwise it is rebuilt as a thin solid.
        /// </summary>
        public void setSolid(Solid solid)
        {
            if (solid == null)
            {
                return;
            }

            // After reset, this instance owns the solid. Caches, including mInfo, are cleared.
            if (solid.Volume > 1e-07)//real solid
            {
                if (solid != null)
                {
                    reset();
                    mSolid = solid;
                }

                return;
            }

            // the solid may be a real membrane
            if (solid.SurfaceArea < 1e-07)
            {
                // Nothing is stored, and the previous solid, caches and mInfo remain.
                return;
            }

            // This branch also runs when setSolid is called by a nested step inside the membrane
            // rebuild below, because the flag is cleared there.
            if (!mSetMembraneSolid)
            {
                if (solid != null)
                {
                    reset();
                    mSolid = solid;
                }
                return;
            }

            // The flag is cleared before the helper extrusions and unions. Any setSolid call they
            // make on helper instances therefore stores the result directly instead of starting
            // another membrane rebuild.
            mSetMembraneSolid = false;
            // Set before the rebuild is attempted, so it stays true even if the rebuild yields no
            // usable volume.
            mIsMembrane = true;

            // The original surface is kept separately. The thick solid built below goes into
            // mSolid.
            mMembraneSolid = solid;

            // the height of the created membrane like shape, need for 3D filtering to member intersect elements
            const double membraneHeight = 0.00328084;
            RrxSolid solidOut = null;
            // Only planar faces contribute. Each one is pushed a fixed distance along its own
            // normal, and curved faces of the membrane are skipped.
            foreach (Face face in solid.Faces)
            {
                if (face == null)
                {
                    continue;
                }

                PlanarFace planeFace = face as PlanarFace;
                if (planeFace == null)
                {
                    continue;
                }
                RrxSolid cMembraneSolid = new RrxSolid();
                // A fresh helper instance for each face. The first successful one becomes the
                // accumulator for the union.
                cMembraneSolid.extrude(face, planeFace.FaceNormal * membraneHeight, 0d);

                if (solidOut == null)
                {
                    solidOut = cMembraneSolid;
                }
                else
                {
                    // The status is ignored. A face whose union fails leaves the accumulator as it
                    // was.
                    ResultStatus rStatus = solidOut.boolOper2(cMembraneSolid, RrxBoolOperType.kBoolOperUnite);
                }
            }

            if (solidOut != null)
            {
                // The union must exceed 1e-06 in volume. Otherwise mSolid keeps whatever it held
                // before, and only mMembraneSolid and mIsMembrane record the input.
                if (RrxUtilDb.isBigger(solidOut.Volume, 1e-06))  //real solid
                {
                    // The helper's Solid reference is adopted directly. reset then disposes this
                    // instance's previous solid.
                    Solid finalSolid = solidOut.mSolid;
                    if (finalSolid != null)
                    {
                        reset();
                        mSolid = finalSolid;
                    }
                }
            }

            // Restored only at the end of this path. The early returns above never change the
            // flag.
            mSetMembraneSolid = true;
        }

        /// <summary>
        /// Skips the volume, area and membrane rules of setSolid. Any non-null solid replaces the
        /// current one after reset.
        /// </summary>
        public void setSolidNoCheck(Solid solid)
        {
            if (solid == null)
            {
                return;
            }

            reset();
            mSolid = solid;
        }

        /// <summary>
        /// Returns null while there is no solid. Otherwise it returns the cached FaceArray, which
        /// stays valid until reset or boolOper2 clear it.
        /// </summary>
        public FaceArray getFaceArray()
        {
            if (mFaceArray == null)
            {
                Solid solid = mSolid;
                if (solid != null)
                {
                    mFaceArray = solid.Faces;
                }
            }
            return mFaceArray;
        }
        /// <summary>
        /// Turns each face's edge loops into curve arrays and caches the result. Indices in the
        /// list match indices in getFaceArray.
        /// </summary>
        public List<CurveArrArray> getSolidCurves()
        {
            // An empty list is read as "not built", so a solid with no faces rebuilds this list on
            // every call.
            if (mSolidCurves.Count == 0 && mSolid != null)
            {
                FaceArray fArray = getFaceArray();
                CurveArrArray pArr = null;
                if (fArray == null)
                {
                    // Returns null only when the face array cannot be fetched. With no solid at
                    // all, the empty cached list is returned.
                    return null;
                }

                int nCount = fArray.Size;
                for (int i = 0; i < nCount; i++)
                {
                    Face f = fArray[i];
                    pArr = new CurveArrArray();
                    if (f != null)
                    {
                        RrxUtil.convertEdgeArrayArrayToCurveArrayArray(f.EdgeLoops, f, ref pArr);
                    }
                    // A null face still adds an empty CurveArrArray, which keeps the list aligned
                    // with the face array.
                    mSolidCurves.Add(pArr);
                }
            }
            return mSolidCurves;
        }

        /// <summary>
        /// Disposes the solid, the face array and the oriented box, and empties the axis box, the
        /// curve cache and mInfo. It leaves mMembraneSolid and mIsMembrane untouched.
        /// </summary>
        public ResultStatus reset()
        {
            if (mSolid != null)
            {
                mSolid.Dispose();
                mSolid = null;
            }

            if (mFaceArray != null)
            {
                mFaceArray.Dispose();
                mFaceArray = null;
            }

            mBoundingBox.reset();

            if (mOrientedBoundingBox != null)
            {
                mOrientedBoundingBox.Dispose();
                mOrientedBoundingBox = null;
            }

            mSolidCurves.Clear();
            mInfo = null;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Forwards with the flag set to true and drops the second output solid.
        /// </summary>
        public ResultStatus slice(Curve curve, XYZ normal, ref RrxSolid solid)
        {
            RrxSolid temp = null;
            return slice(curve, normal, true, ref solid, ref temp);
        }

        /// <summary>
        /// Appends to the caller's faceArray the faces of this solid that lie under the curve along
        /// the given normal. Lines are matched with planar faces and arcs with cylindrical faces. A
        /// null curve instead picks the largest face, or yields kIgnoreElement.
        /// </summary>
        public ResultStatus getFacesOnTopOfCurve(Curve curve, XYZ normal, bool bIfCurveIsInvalidGetMaxAreaFace, FaceArray faceArray)
        {
            ResultStatus rStatus = ResultStatus.kOk;
            FaceArray fArray = getFaceArray();
            IntersectionResultArray intArr = null;

            if (mSolid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (fArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (faceArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // With no curve, only the size of the faces matters. isBigger is strict, so the first
            // of several faces with equal area is the one kept.
            if (curve == null)
            {
                if (bIfCurveIsInvalidGetMaxAreaFace)
                {
                    Face maxAreafce = null;
                    double faceArea = 0;
                    foreach (Face f in fArray)
                    {
                        if (f == null)
                        {
                            continue;
                        }

                        if (RrxUtilDb.isBigger(f.Area, faceArea))
                        {
                            faceArea = f.Area;
                            maxAreafce = f;
                        }
                    }

                    if (maxAreafce != null)
                    {
                        faceArray.Append(maxAreafce);
                    }
                }
                else
                {
                    rStatus = ResultStatus.kIgnoreElement;
                }

                return rStatus;
            }

            if (normal == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Exact type tests. A curve that is neither a Line nor an Arc matches no face, so the
            // method appends nothing and returns kOk.
            bool bCurveTypeIsLine = (curve.GetType() == typeof(Line));
            bool bCurveTypeIsArc = (curve.GetType() == typeof(Arc));

            Line projectingLine = null;
            SetComparisonResult nInt = SetComparisonResult.Disjoint;
            foreach (Face face in fArray)
            {
                if (face == null)
                {
                    continue;
                }

                bool bConditionMeet = false;
                bool bFaceCondition = false;
                // A planar face qualifies only when its normal is perpendicular to both the given
                // normal and the line direction. Its plane then contains both directions, as a
                // face directly under a line would.
                if (bCurveTypeIsLine && face.GetType() == typeof(PlanarFace))
                {
                    PlanarFace pFace = face as PlanarFace;
                    if (pFace == null)
                    {
                        continue;
                    }
                    XYZ xyz = curve.GetEndPoint(1) - curve.GetEndPoint(0);
                    xyz = xyz.Normalize();
                    if (xyz == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    if (RrxUtil.isPerpendicular(pFace.FaceNormal, normal) && RrxUtil.isPerpendicular(pFace.FaceNormal, xyz))
                    {
                        bFaceCondition = true;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (bCurveTypeIsArc && face.GetType() == typeof(CylindricalFace))
                {
                    bFaceCondition = true;
                }
                else
                {
                    continue;
                }

                // Samples the curve at normalized parameters, halving the step each round. Round
                // one tests t=0.5, round two 0.25 and 0.75, round three 0.125, 0.375, 0.625 and
                // 0.875. Six rounds test 63 points in all, and the loop stops at the first point
                // that lies on the face.
                for (int j = 0, nDiv = 1; j < 6; j++)
                {
                    if (bConditionMeet)
                    {
                        break;
                    }

                    nDiv = nDiv << 1;
                    double d_t = 2 / (double)nDiv;
                    double t = d_t * 0.5;
                    for (int i = nDiv - 1; (i >= 0) && (bConditionMeet == false); i -= 2)
                    {
                        IntersectionResult intResult = face.Project(curve.Evaluate(t, true));
                        // A point counts as on the face when its projection onto the face is at
                        // zero distance within RrxUtilDb tolerance.
                        bConditionMeet = (intResult != null && RrxUtilDb.isEqual(intResult.Distance, 0d));
                        t += d_t;
                    }
                }

                // Second test: through each of up to 31 sample points, a line reaching 1000 units
                // each way along the normal is cast against the face.
                if (bConditionMeet == false)
                {
                    for (int j = 0, nDiv = 1; j < 5 && (bConditionMeet == false); j++)
                    {
                        nDiv = nDiv << 1;
                        double d_t = 2 / (double)nDiv;
                        double t = d_t * 0.5;
                        for (int i = nDiv - 1; (i >= 0) && (bConditionMeet == false); i -= 2)
                        {
                            XYZ xyz = curve.Evaluate(t, true);
                            if (xyz == null)
                            {
                                continue;
                            }
                            // The probe line spans 2000 units. Faces farther than 1000 units from
                            // the curve along the normal are therefore not reached.
                            rStatus = RrxGeometryUtils.createNewLine(xyz - normal * 1000, xyz + normal * 1000, ref projectingLine);
                            if (rStatus == ResultStatus.kOk && projectingLine != null)
                            {
                                nInt = face.Intersect(projectingLine, out intArr);
                                // Subset means the probe lies inside the face surface. Setting j
                                // to 5 ends both loops so that the edge test below can run.
                                if (nInt == SetComparisonResult.Subset)
                                {
                                    j = 5;
                                    break;
                                }

                                if (intArr != null)
                                {
                                    // Any intersection point between the probe and the face is
                                    // enough to accept the face.
                                    bConditionMeet |= (intArr.Size > 0);
                                }
                            }

                            t += d_t;
                        }
                    }

                    // When the probe lies inside the face, the face is accepted only if the probe
                    // crosses one of the face's edges.
                    if (nInt == SetComparisonResult.Subset && projectingLine != null)
                    {
                        CurveArray caArr = new CurveArray();
                        try
                        {
                            Edge edge = null;
                            EdgeArray eArray = null;
                            Curve tempCurver = null;
                            Curve revitCurve = projectingLine;
                            for (int i = 0, iend = face.EdgeLoops.Size; (i < iend) && (bConditionMeet == false); ++i)
                            {
                                eArray = face.EdgeLoops[i];
                                if (eArray == null)
                                {
                                    continue;
                                }
                                foreach (Edge e in eArray)
                                {
                                    edge = e;
                                    if (edge == null)
                                    {
                                        continue;
                                    }

                                    tempCurver = edge.AsCurve();
                                    if (tempCurver == null)
                                    {
                                        continue;
                                    }
                                    nInt = revitCurve.Intersect(tempCurver, out intArr);
                                    if (intArr != null && intArr.Size > 0)
                                    {
                                        bConditionMeet = true;
                                        break;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            caArr.Dispose();
                        }
                    }
                    // Faces that fail the on-face test, the probe test and the edge test are left
                    // out.
                    if (bConditionMeet == false)
                    {
                        continue;
                    }
                }

                // Adds the cylindrical face itself, then every other cylindrical face with the
                // same axis, both radius vectors and origin. A cylinder split into two half faces
                // therefore contributes both halves.
                if (bCurveTypeIsArc && face.GetType() == typeof(CylindricalFace))
                {
                    bool bSimilarFacesExists = false;
                    foreach (Face f in faceArray)
                    {
                        // Duplicates are detected by reference equality against what is already in
                        // the caller's array.
                        bSimilarFacesExists |= (face == f);
                    }
                    if (bSimilarFacesExists == false)
                    {
                        faceArray.Append(face);
                    }

                    CylindricalFace cylindricalFaceAcc = face as CylindricalFace;
                    if (cylindricalFaceAcc == null)
                    {
                        continue;
                    }
                    foreach (Face cylfinder in fArray)
                    {
                        if (cylfinder == null)
                        {
                            continue;
                        }

                        if (cylfinder != face && cylfinder.GetType() == typeof(CylindricalFace))
                        {
                            CylindricalFace cylfinderAcc = cylfinder as CylindricalFace;
                            if (cylfinderAcc == null)
                            {
                                continue;
                            }
                            if (RrxUtil.compare(cylindricalFaceAcc.Axis, cylfinderAcc.Axis) == CompareStatus.kEquals &&
                                RrxUtil.compare(cylindricalFaceAcc.get_Radius(0), cylfinderAcc.get_Radius(0)) == CompareStatus.kEquals &&
                                RrxUtil.compare(cylindricalFaceAcc.get_Radius(1), cylfinderAcc.get_Radius(1)) == CompareStatus.kEquals &&
                                RrxUtil.compare(cylindricalFaceAcc.Origin, cylfinderAcc.Origin) == CompareStatus.kEquals)
                            {
                                bSimilarFacesExists = false;
                                foreach (Face f in faceArray)
                                {
                                    bSimilarFacesExists |= (cylfinder == f);
                                }
                                if (bSimilarFacesExists == false)
                                {
                                    faceArray.Append(cylfinder);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Planar faces are appended without a duplicate check.
                    faceArray.Append(face);
                }
            }

            // Returns kOk after the loop even if createNewLine failed for some sample points.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A null wrapper gives null. Otherwise the copy uses the wrapped solid together with its
        /// lazily filled bounding box.
        /// </summary>
        public static Solid copySolid(RrxSolid solid)
        {
            if (solid == null)
            {
                return null;
            }

            return copySolid(solid.mSolid, solid.BoundingBox);
        }

        /// <summary>
        /// Copies a bare Solid with no bounding box supplied.
        /// </summary>
        public static Solid copySolid(Solid pSolid)
        {
            RrxBoundingBoxXYZ pBBox = null;
            return copySolid(pSolid, pBBox);
        }

        /// <summary>
        /// The same as the three-argument overload, but the closest points are collected into a
        /// local list and thrown away.
        /// </summary>
        public ResultStatus getMinimumDistance(RrxSolid body, ref double dMinDistance)
        {
            List<XYZ> closestPoints = new List<XYZ>();
            return getMinimumDistance(body, ref dMinDistance, closestPoints);
        }

        /// <summary>
        /// Classifies the relation between two bodies. A valid intersection solid means they
        /// interfere. A produced but invalid intersection is followed by a distance test for
        /// touching. When the intersection throws or returns null, the bodies are treated as not
        /// interfering.
        /// </summary>
        public RrxBodyInterferenceType bodyInterfere(RrxSolid body)
        {
            Solid masSolid = null;
            try
            {
                Solid temp = mSolid;
                if (temp != null)
                {
                    masSolid = BooleanOperationsUtils.ExecuteBooleanOperation(temp,
                                        body.mSolid, BooleanOperationsType.Intersect);
                }
            }
            catch (Exception)
            { }

            if (masSolid != null)
            {
                Solid intersectingSolid = masSolid;
                // An intersection that isValidSolid accepts means the bodies overlap in volume.
                if (intersectingSolid != null && RrxGeometryUtils.isValidSolid(intersectingSolid) == true)
                {
                    return RrxBodyInterferenceType.kBodiesInterfere;
                }
            }

            double miniDistance = 0;
            // The distance check runs only when the intersection produced a solid that
            // isValidSolid rejected.
            if (masSolid != null)
            {
                Solid compolSolid = masSolid;
                if (compolSolid != null)
                {
                    List<XYZ> closestPoints = new List<XYZ>();
                    getMinimumDistance(body, ref miniDistance, closestPoints);

                    // A distance below 1e-06 counts as touching. Larger gaps fall through to "do
                    // not interfere".
                    if (miniDistance < 1e-06)
                    {
                        return RrxBodyInterferenceType.kBodiesTouch;
                    }
                }
            }

            return RrxBodyInterferenceType.kBodiesDoNotInterfere;
        }

        /// <summary>
        /// Returns true as soon as one face is not disjoint from the curve. A null curve or a
        /// missing face array gives false.
        /// </summary>
        public bool intersectsCurve(Curve curve)
        {
            FaceArray fArray = getFaceArray();

            if (curve == null)
            {
                return false;
            }

            if (fArray == null)
            {
                return false;
            }

            foreach (Face f in fArray)
            {
                if (f == null)
                {
                    continue;
                }
                if (f.Intersect(curve) != SetComparisonResult.Disjoint)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every point where the curve meets a face and keeps a pair that is far apart,
        /// updating greedily. The result can depend on the order of faces and points.
        /// </summary>
        public ResultStatus intersectWithCurve(Curve curve, ref XYZ point1, ref XYZ point2)
        {
            double maxlength = 0.0;
            FaceArray fArray = getFaceArray();
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (fArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The outputs are cleared only after the input checks. On kInvalidInput the caller's
            // values are left as they were.
            point1 = null;
            point2 = null;
            IntersectionResultArray results = null;
            foreach (Face f in fArray)
            {
                if (f == null)
                {
                    continue;
                }
                results = null;
                f.Intersect(curve, out results);
                if (results == null)
                {
                    continue;
                }
                foreach (IntersectionResult result in results)
                {
                    if (result == null)
                    {
                        continue;
                    }
                    if (result.XYZPoint == null)
                    {
                        continue;
                    }
                    // The first point fills point1 and the second fills point2, and the distance
                    // between them becomes the current maximum.
                    if (point1 == null)
                    {
                        point1 = result.XYZPoint;
                    }
                    else if (point2 == null)
                    {
                        XYZ tempPoint = result.XYZPoint;
                        point2 = tempPoint;
                        maxlength = point1.DistanceTo(tempPoint);
                    }
                    else
                    {
                        double length1 = point1.DistanceTo(result.XYZPoint);
                        double length2 = point2.DistanceTo(result.XYZPoint);
                        if (RrxUtilDb.isBigger(length2 + length1, maxlength))
                        {
                            if (RrxUtilDb.isBigger(length1, length2))
                            {
                                maxlength = length1;
                                point2 = result.XYZPoint;
                            }
                            else
                            {
                                maxlength = length2;
                                point1 = result.XYZPoint;
                            }
                        }
                    }
                }
            }

            // kOk is returned even when fewer than two points were found, so callers have to check
            // point1 and point2 for null.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Applies a boolean operation with another instance's solid to this instance's solid,
        /// changing it in place. The other instance is never modified.
        /// </summary>
        public ResultStatus boolOper2(RrxSolid solid, RrxBoolOperType boolOper)
        {
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            try
            {
                Solid temp = mSolid;
                if (temp != null && solid.mSolid != null)
                {
                    // The underlying element-defined model geometry cannot be modified
                    // setSolid() will reset mSolid
                    if (temp.IsElementGeometry)
                    {
                        // setSolid resets the object, which clears mInfo, so the tag is saved
                        // first and put back afterwards.
                        Object info = mInfo;
                        // The copy is made from the element geometry before setSolid's reset
                        // disposes the old solid. The in-place operation below then works on a
                        // copy this instance owns.
                        setSolid((this == null) ? null : copySolid(mSolid, this.BoundingBox));
                        mInfo = info;
                    }

                    // The cast relies on the values of RrxBoolOperType lining up with those of
                    // BooleanOperationsType.
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(mSolid, solid.mSolid, (BooleanOperationsType)boolOper);
                }
            }
            catch (Exception)
            { }

            // Uniting into an empty instance adopts a copy of the other solid, so the result does
            // not share the other instance's Solid object.
            if (mSolid == null && boolOper == RrxBoolOperType.kBoolOperUnite && solid.mSolid != null)
            {
                setSolid((solid == null) ? null : copySolid(solid.mSolid, solid.BoundingBox));
            }
            else
            {
                // Because the solid may have changed in place, all geometry caches are cleared.
                // mInfo is kept.
                if (mFaceArray != null)
                {
                    mFaceArray.Dispose();
                    mFaceArray = null;
                }
                mBoundingBox.reset();
                if (mOrientedBoundingBox != null)
                {
                    mOrientedBoundingBox.Dispose();
                    mOrientedBoundingBox = null;
                }
                mSolidCurves.Clear();
            }

            // For non-null input this always returns kOk, even if the operation threw and was
            // ignored.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Collects the ring's curves and delegates to the five-argument overload with true and
        /// false. An error from the ring is returned unchanged.
        /// </summary>
        public ResultStatus extrude(RrxGeRing ring, XYZ extrusionVector, double elevation)
        {
            CurveArray ca = new CurveArray();

            if (ring == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (ca == null)
            {
                return ResultStatus.kInvalidInput;
            }

            ResultStatus rStatus = ring.getCurves(ca);
            if (rStatus != ResultStatus.kOk)
            {
                return rStatus;
            }

            return extrude(ca, extrusionVector, elevation, true, false);
        }

        /// <summary>
        /// Like the ring overload, but the profile fills a CurveArrArray so that several loops are
        /// extruded together.
        /// </summary>
        public ResultStatus extrude(RrxGeProfile profile, XYZ extrusionVector, double elevation)
        {
            CurveArrArray ca = new CurveArrArray();

            if (profile == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (ca == null)
            {
                return ResultStatus.kInvalidInput;
            }

            ResultStatus rStatus = profile.getCurves(ca);
            if (rStatus != ResultStatus.kOk)
            {
                return rStatus;
            }

            return extrude(ca, extrusionVector, elevation, true, false);
        }

        /// <summary>
        /// This overload and the next two only fill in the extra arguments with their defaults and
        /// forward the call.
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }

        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector)
        {
            return extrude(xyzArray, extrusionVector, true);
        }

        public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true, false);
        }

        /// <summary>
        /// Extrudes each boundary loop separately into a helper and unites it into this solid. Null
        /// loops are skipped.
        /// </summary>
        public ResultStatus extrude(IList<IList<BoundarySegment>> bsaa, XYZ extrusionVector, double zOffset)
        {
            ResultStatus rStatus = ResultStatus.kOk;
            foreach (IList<BoundarySegment> bsa in bsaa)
            {
                if (bsa == null)
                {
                    continue;
                }

                RrxSolid tempSolid = new RrxSolid();
                rStatus = tempSolid.extrude(bsa, extrusionVector, zOffset);
                if (tempSolid == null)
                {
                    continue;
                }

                // A loop whose extrusion fails is not united, but its status is overwritten by the
                // next loop. The returned status therefore reflects the last non-null loop only.
                // Example: loop A fails and loop B succeeds, so the result is kOk.
                if (rStatus == ResultStatus.kOk)
                {
                    rStatus = boolOper2(tempSolid, RrxBoolOperType.kBoolOperUnite);
                }

                // The helper is disposed right after the union. When this instance was empty,
                // boolOper2 took a copy of the helper's solid rather than its reference.
                using (RrxSolid autoRelease = tempSolid)
                {
                }
                tempSolid = null;
            }

            return rStatus;
        }
        /// <summary>
        /// Gathers the curve of each boundary segment, skipping null curves, and extrudes them as a
        /// single loop. The temporary CurveArray is disposed once the extrusion returns.
        /// </summary>
        public ResultStatus extrude(IList<BoundarySegment> bsa, XYZ extrusionVector, double zOffset)
        {
            CurveArray ca = null;
            IEnumerator<BoundarySegment> ie;
            Curve c;
            ResultStatus rStatus;

            using (CurveArray autoRelease = new CurveArray())
            {
                ca = autoRelease;
                ie = bsa.GetEnumerator();
                try
                {
                    while (ie.MoveNext())
                    {
                        c = ie.Current.GetCurve();
                        if (c != null)
                        {
                            ca.Append(c);
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed even if GetCurve throws partway through the
                    // segments.
                    if (ie != null)
                        ie.Dispose();
                }

                rStatus = extrude(ca, extrusionVector, zOffset, true, false);
            }

            return rStatus;
        }

        /// <summary>
        /// Builds one CurveLoop per profile ring, optionally raised by elevation. If the extrusion
        /// vector is not vertical, the loops are tilted so that the vertical becomes the extrusion
        /// direction and moved so the pivot lands on originalPosition. The loops are then extruded.
        /// </summary>
        public ResultStatus extrudeUnite(RrxGeProfile profile, XYZ extrusionVector, XYZ originalPosition, double elevation)
        {
            Curve tempCurve = null;
            List<Curve> oldCurveArray = null;
            Curve newCurve = null;

            ResultStatus statusSucess = ResultStatus.kOk;
            ResultStatus statusFail = ResultStatus.kInvalidInput;

            if (profile == null)
            {
                return statusFail;
            }

            Transform elevate = null;
            // Elevations within 1e-7 of zero skip the translation, and the curves keep their
            // original objects.
            if (Math.Abs(elevation) > 1e-7)
            {
                elevate = Transform.CreateTranslation(XYZ.BasisZ * elevation);
            }

            try
            {
                List<CurveLoop> loopArr = new List<CurveLoop>();
                for (int i = 0, iend = profile.RingCount; i < iend; ++i)
                {
                    oldCurveArray = new List<Curve>();
                    profile[i].getCurves(oldCurveArray);

                    XYZ center = null;
                    XYZ bLoop = null;
                    XYZ mLoop = null;
                    XYZ p = null;
                    // Picks a pivot p. If the first curve is an arc, p is its center. Otherwise p
                    // is the midpoint between the start points of the first and third bound
                    // curves. For a rectangle whose starts are (0,0), (4,0) and (4,2), p is (2,1),
                    // the rectangle's center.
                    for (int j = 0, jend = oldCurveArray.Count; j < jend; ++j)
                    {
                        tempCurve = oldCurveArray[j];
                        if (elevate != null)
                        {
                            tempCurve = tempCurve.CreateTransformed(elevate);
                            oldCurveArray[j] = tempCurve;
                        }

                        if (p == null)
                        {
                            Arc acr = tempCurve as Arc;
                            if (acr != null)
                            {
                                p = acr.Center;
                            }
                            if (tempCurve.IsBound)
                            {
                                if (center == null)
                                {
                                    center = tempCurve.GetEndPoint(0);
                                }
                                else if (bLoop == null)
                                {
                                    bLoop = tempCurve.GetEndPoint(0);
                                }
                                else if (mLoop == null)
                                {
                                    mLoop = tempCurve.GetEndPoint(0);
                                    p = (center + mLoop) / 2;
                                }
                            }
                        }
                    }

                    // apply transform to all the curves within profile
                    if (RrxGeometryUtils.isVectorsParallel(XYZ.BasisZ, extrusionVector) == false)//BasisZ = extrusionVector ,not rotate
                    {
                        Transform trfRotate = null;
                        // The rotation axis is the extrusion vector crossed with Z, and the angle
                        // is the negated angle between them, about p. Together these map Z onto
                        // the extrusion direction.
                        trfRotate = Transform.CreateRotationAtPoint(extrusionVector.CrossProduct(XYZ.BasisZ),
                                        -(extrusionVector.AngleTo(XYZ.BasisZ)), p);

                        //CreateRotationAtPoint is counter-clockwisen
                        if (trfRotate == null)
                        {
                            // If no rotation is produced, the whole ring is skipped and left out
                            // of the solid.
                            continue;
                        }

                        // The translation is applied after the rotation, so p ends up at
                        // originalPosition. A vertical extrusion skips both steps, leaving the
                        // curves where they were.
                        trfRotate = Transform.CreateTranslation(originalPosition - p) * trfRotate;
                        using (CurveArray autoRelease = new CurveArray())
                        {
                            CurveArray transformedCurves = autoRelease;
                            for (int k = 0, nCount = oldCurveArray.Count; k < nCount; k++)
                            {
                                newCurve = oldCurveArray[k];
                                if (newCurve == null)
                                {
                                    continue;
                                }
                                // Transformed curves replace the originals in the list. A curve
                                // whose transform returns null stays untransformed.
                                newCurve = newCurve.CreateTransformed(trfRotate);
                                if (newCurve == null)
                                {
                                    continue;
                                }
                                oldCurveArray[k] = newCurve;
                            }
                        }
                    }

                    // Exceptions from building the loop or the extrusion are caught below and
                    // turned into kOutOfRange.
                    CurveLoop newLoop = CurveLoop.Create(oldCurveArray);
                    if (newLoop == null)
                    {
                        continue;
                    }
                    loopArr.Add(newLoop);
                }

                // The vector gives both direction and depth. For example, (0,0,3) extrudes 3 units
                // upward. setSolid then applies its volume and membrane rules to the result.
                setSolid(GeometryCreationUtilities.CreateExtrusionGeometry(loopArr, extrusionVector, extrusionVector.GetLength()));
            }
            catch (Exception)
            {
                // On an exception, no solid is set and the previous geometry stays.
                return ResultStatus.kOutOfRange;
            }

            return statusSucess;
        }

        /// <summary>
        /// For each planar face of this solid and each coplanar planar face of the other, both
        /// faces are flattened into one 2D frame and their profiles intersected. The overlap is
        /// mapped back to model space and appended, and its area is added to dTouchingArea.
        /// </summary>
        public ResultStatus getTouchingAreaOfPlanarFaces(RrxSolid solid, ref double dTouchingArea, IList<CurveArrArray> touchingProfiles)
        {
            CurveArrArray thisCurves = null;
            CurveArrArray otherCurves = null;
            // Zeroed before validation, so callers get 0 even when kInvalidInput is returned.
            dTouchingArea = 0d;
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (touchingProfiles == null)
            {
                return ResultStatus.kInvalidInput;
            }

            FaceArray thisFaces = getFaceArray();
            if (thisFaces == null)
            {
                return ResultStatus.kInvalidInput;
            }

            FaceArray otherFaces = solid.getFaceArray();
            if (otherFaces == null)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (Face thisFace in thisFaces)
            {
                if (thisFace == null)
                {
                    continue;
                }

                if (thisFace.GetType() != typeof(PlanarFace))
                {
                    continue;
                }

                PlanarFace thisPlanarFace = thisFace as PlanarFace;
                Plane thisPlane = Plane.CreateByNormalAndOrigin(thisPlanarFace.FaceNormal, thisPlanarFace.Origin);
                // Projecting the origin onto the plane gives a point that does not depend on which
                // way the normal points. Two faces that face each other across a contact therefore
                // still match below.
                XYZ thisPlanePoint = RrxGeometryUtils.projectPointOnPlane(XYZ.Zero, thisPlane);
                Transform toPlane = null;
                thisCurves = new CurveArrArray();
                otherCurves = new CurveArrArray();
                RrxGeProfile thisProfile = new RrxGeProfile();
                RrxGeProfile otherProfile = new RrxGeProfile();

                foreach (Face otherFace in otherFaces)
                {
                    if (otherFace == null)
                    {
                        continue;
                    }

                    if (otherFace.GetType() != typeof(PlanarFace))
                    {
                        continue;
                    }

                    PlanarFace otherPlanarFace = otherFace as PlanarFace;
                    Plane otherPlane = Plane.CreateByNormalAndOrigin(otherPlanarFace.FaceNormal, otherPlanarFace.Origin);
                    XYZ otherPlanePoint = RrxGeometryUtils.projectPointOnPlane(XYZ.Zero, otherPlane);
                    if (RrxUtil.compare(thisPlanePoint, otherPlanePoint) != CompareStatus.kEquals)
                    {
                        continue;
                    }

                    // The flattening transform is built once for each face of this solid, on the
                    // first matching face of the other solid, and reused for the rest.
                    if (toPlane == null)
                    {
                        if (thisPlane.Normal.IsAlmostEqualTo(XYZ.BasisZ))
                        {
                            toPlane = Transform.Identity;
                        }
                        else if (thisPlane.Normal.IsAlmostEqualTo(-XYZ.BasisZ))
                        {
                            // For a normal of -Z, the cross product with Z is zero, so the
                            // rotation uses the X axis with the angle between the vectors, half a
                            // turn.
                            toPlane = Transform.CreateRotationAtPoint(XYZ.BasisX, thisPlane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
                        }
                        else
                        {
                            // Rotates this face's normal onto +Z about the origin, so the face
                            // becomes horizontal.
                            toPlane = Transform.CreateRotationAtPoint(thisPlane.Normal.CrossProduct(XYZ.BasisZ), thisPlane.Normal.AngleTo(XYZ.BasisZ), XYZ.Zero);
                        }

                        thisCurves = new CurveArrArray();
                        RrxUtil.convertEdgeArrayArrayToCurveArrayArray(thisFace.EdgeLoops, thisFace, ref thisCurves);
                        RrxGeometryUtils.projectOnPlane(thisCurves, toPlane, thisProfile);
                        if (thisCurves.Size > 0 && thisCurves[0].Size != 0)
                        {
                            // The translation is composed onto toPlane after thisProfile has been
                            // built. It therefore affects the projection of the other faces and
                            // the inverse mapping below, not thisProfile.
                            toPlane = Transform.CreateTranslation(-thisCurves[0][0].GetEndPoint(0).Z * XYZ.BasisZ) * toPlane;
                        }
                    }

                    otherCurves = new CurveArrArray();
                    RrxUtil.convertEdgeArrayArrayToCurveArrayArray(otherFace.EdgeLoops, otherFace, ref otherCurves);
                    RrxGeometryUtils.projectOnPlane(otherCurves, toPlane, otherProfile);
                    // A null result means no overlap, and nothing is added for that pair.
                    RrxGeProfile touchingProfile = thisProfile.intersectWith(otherProfile);
                    if (touchingProfile != null)
                    {
                        otherCurves.Clear();
                        touchingProfile.getCurves(otherCurves);
                        // The inverse of toPlane maps the overlap curves back to model coordinates
                        // before they are stored.
                        RrxGeometryUtils.transformCurves(otherCurves, toPlane.Inverse);
                        touchingProfiles.Add(otherCurves);
                        dTouchingArea = touchingProfile.Area + dTouchingArea;
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Tries several box orientations taken from the largest faces and returns the box of
        /// smallest volume. It returns null when the solid has no volume above 1e-06 or no
        /// candidate can be built.
        /// </summary>
        public RrxCurveVectorBox ComputeOrientedBoundingBox2()
        {
            if (!RrxUtilDb.isBigger(Volume, 1e-06))
            {
                return null;
            }

            FaceArray faces = getFaceArray();
            FaceArray largestFaces = new FaceArray();
            double maxArea = double.MinValue;
            for (int i = 0, nCount = faces.Size; i < nCount; i++)
            {
                Face face = faces[i];
                if (face == null)
                {
                    continue;
                }

                // Faces within 1e-07 of the maximum area count as tied. For a 2 by 3 by 4 box,
                // both 3 by 4 faces have area 12 and both are kept.
                if (face.Area - maxArea > 1e-07)
                {
                    largestFaces.Clear();
                    largestFaces.Append(face);
                    maxArea = face.Area;
                }
                else if (Math.Abs(maxArea - face.Area) < 1e-07)
                {
                    largestFaces.Append(face);
                }
            }

            double minVolume = double.MaxValue;
            XYZ bestVector = null;
            Curve bestCurve = null;
            for (int i = 0, nCount = largestFaces.Size; i < nCount; i++)
            {
                Face face = largestFaces[i];
                if (face == null)
                {
                    continue;
                }

                XYZ vector = null;
                Curve curve = null;
                PlanarFace planarFace = face as PlanarFace;
                if (planarFace != null)
                {
                    XYZ faceNormal = planarFace.FaceNormal;
                    foreach (EdgeArray edgeLoop in face.EdgeLoops)
                    {
                        foreach (Edge edge in edgeLoop)
                        {
                            Curve edgeCurve = null;
                            RrxUtil.convertEdgeToCurve(edge, face, ref edgeCurve);
                            // A bound edge gives its chord as the curve. The vector is the chord
                            // crossed with the face normal, a direction in the face perpendicular
                            // to that edge.
                            if (edgeCurve.IsBound)
                            {
                                Line edgeLine = null;
                                RrxGeometryUtils.createNewLine(edgeCurve.GetEndPoint(0), edgeCurve.GetEndPoint(1), ref edgeLine);
                                if (edgeLine == null)
                                {
                                    continue;
                                }
                                curve = edgeLine;
                                vector = (edgeCurve.GetEndPoint(1) - edgeCurve.GetEndPoint(0)).CrossProduct(faceNormal).Normalize();
                            }
                            else
                            {
                                // An unbound arc, such as a full circle, gives a diameter drawn
                                // along the tangent at parameter 0.5. The second derivative there
                                // becomes the vector.
                                Arc edgeArc = edgeCurve as Arc;
                                if (edgeArc != null)
                                {
                                    Transform derivatives = edgeCurve.ComputeDerivatives(0.5, true);
                                    if (derivatives == null)
                                    {
                                        continue;
                                    }
                                    XYZ diameterStart = edgeArc.Center + derivatives.BasisX.Normalize() * edgeArc.Radius;
                                    XYZ diameterEnd = edgeArc.Center - derivatives.BasisX.Normalize() * edgeArc.Radius;
                                    Line diameterLine = null;
                                    RrxGeometryUtils.createNewLine(diameterStart, diameterEnd, ref diameterLine);
                                    if (diameterLine == null)
                                    {
                                        continue;
                                    }
                                    curve = diameterLine;
                                    vector = derivatives.BasisY;
                                }
                            }

                            if (vector == null)
                            {
                                continue;
                            }

                            if (curve == null)
                            {
                                continue;
                            }

                            using (RrxCurveVectorBox box = new RrxCurveVectorBox())
                            {
                                box.init(curve, vector);
                                box.add(mSolid);
                                // A strict comparison, so among boxes of equal volume the first
                                // one found is kept.
                                double boxVolume = box.Depth * (box.Height * box.Width);
                                if (boxVolume < minVolume)
                                {
                                    minVolume = boxVolume;
                                    // A clone is stored because the candidate box and its curve
                                    // are released at the end of this block.
                                    bestCurve = curve.Clone();
                                    bestVector = vector;
                                }
                            }
                        }
                    }
                    // Planar faces are handled completely by the loop above, so the shared
                    // candidate test below is skipped for them.
                    continue;
                }

                CylindricalFace cylindricalFace = face as CylindricalFace;
                if (cylindricalFace != null)
                {
                    // For a cylinder, the axis is the vector and the cross-section is the curve: a
                    // circle when both radius lengths agree within 1e-07, otherwise an ellipse.
                    vector = cylindricalFace.Axis.Normalize();
                    XYZ radius0 = cylindricalFace.get_Radius(0);
                    double radiusLength0 = radius0.GetLength();
                    radius0 = radius0.Normalize();
                    XYZ radius1 = cylindricalFace.get_Radius(1);
                    double radiusLength1 = radius1.GetLength();
                    radius1 = radius1.Normalize();
                    if (Math.Abs(radiusLength0 - radiusLength1) < 1e-07)
                    {
                        Arc circle = null;
                        RrxGeometryUtils.createNewArc(cylindricalFace.Origin, radiusLength0, 0d, 2 * Math.PI, ref circle);
                        if (circle == null)
                        {
                            continue;
                        }
                        curve = circle;
                    }
                    else
                    {
                        Curve ellipse = null;
                        try
                        {
                            // If the ellipse cannot be created, the curve stays null and this face
                            // yields no candidate.
                            ellipse = Ellipse.CreateCurve(cylindricalFace.Origin, radiusLength0, radiusLength1, radius0, radius1, 0d, 2 * Math.PI);
                        }
                        catch (Exception)
                        {
                            ellipse = null;
                        }
                        curve = ellipse;
                    }
                }

                ConicalFace conicalFace = face as ConicalFace;
                // For a cone, a circle is derived from the origin, axis, half angle and first
                // radius vector. Its plane normal is the negated, normalized vector, which is also
                // used as the box direction.
                if (conicalFace != null)
                {
                    XYZ origin = conicalFace.Origin;
                    XYZ axis = conicalFace.Axis.Normalize();
                    double halfAngle = conicalFace.HalfAngle;
                    XYZ radius = conicalFace.get_Radius(0);
                    double radiusLength = radius.GetLength();
                    XYZ rimPoint = origin + radius;
                    XYZ axisPoint = origin + axis * (Math.Tan(halfAngle) * (1d / radiusLength));
                    double axisPointLength = axisPoint.GetLength();
                    vector = rimPoint - axisPoint;
                    double scaledLength = Math.Tan(halfAngle) * radiusLength;
                    vector = vector * (scaledLength / (Math.Sqrt(axisPointLength * axisPointLength + radiusLength * radiusLength) * Math.Cos(halfAngle)));
                    double circleRadius = (vector + axisPoint).GetLength();
                    vector = vector.Negate().Normalize();
                    Plane circlePlane = Plane.CreateByNormalAndOrigin(vector, origin);
                    Arc circle = null;
                    try
                    {
                        circle = Arc.Create(circlePlane, circleRadius, 0d, 2 * Math.PI);
                    }
                    catch (Exception)
                    {
                        circle = null;
                    }
                    if (circle == null)
                    {
                        continue;
                    }
                    curve = circle;
                }

                // Shared candidate test for cylindrical and conical faces, using the same
                // minimum-volume rule as the planar edges.
                if (vector != null && curve != null)
                {
                    using (RrxCurveVectorBox box = new RrxCurveVectorBox())
                    {
                        box.init(curve, vector);
                        box.add(mSolid);
                        double boxVolume = box.Depth * (box.Height * box.Width);
                        if (boxVolume < minVolume)
                        {
                            minVolume = boxVolume;
                            bestCurve = curve.Clone();
                            bestVector = vector;
                        }
                    }
                }
            }

            if (bestVector == null)
            {
                return null;
            }

            if (bestCurve == null)
            {
                return null;
            }

            // A new box is built from the best curve and vector. The OrientedBoundingBox getter
            // caches it, and reset or csm dispose it.
            RrxCurveVectorBox orientedBox = new RrxCurveVectorBox();
            orientedBox.init(bestCurve, bestVector);
            orientedBox.add(mSolid);
            return orientedBox;
        }

        /// <summary>
        /// Decides whether an element's geometry should be transformed. Panels and mullions always
        /// are. Family instances and structural columns are, unless the category is columns,
        /// structural framing or a framing system. For those three, it depends on whether the
        /// geometry holds an instance with non-empty symbol geometry.
        /// </summary>
        public static bool getApplyTransform(Element pElem, GeometryObject geometry)
        {
            Boolean bApplyTransform = false;
            if (pElem == null)
            {
                return false;
            }

            if (pElem.GetType() == typeof(Panel) ||
                pElem.GetType() == typeof(Mullion))
            {
                return true;
            }

            if (pElem.GetType() == typeof(FamilyInstance) ||
                pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                bApplyTransform = true;
            }

            if ((pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) ||
                (pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming) ||
                (pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingSystem))
            {
                GeometryElement instanceGeometryElement = geometry as GeometryElement;
                // For these categories the earlier answer is discarded, and only the
                // symbol-geometry check below decides.
                bApplyTransform = false;
                if (instanceGeometryElement == null)
                {
                    return false;
                }

                foreach (GeometryObject sgo in instanceGeometryElement)
                {
                    GeometryInstance instance = sgo as GeometryInstance;
                    if (instance != null)
                    {
                        if (instance.SymbolGeometry != null)
                        {
                            GeometryElement gel = instance.SymbolGeometry;
                            if (gel != null)
                            {
                                // One enumerable item in the symbol geometry is enough to apply
                                // the transform.
                                if (gel.GetEnumerator().MoveNext())
                                {
                                    bApplyTransform = true;
                                }
                            }
                        }
                    }
                }
            }

            return bApplyTransform;
        }

        /// <summary>
        /// Picks a transform for an element. A panel gives its own transform. A family instance
        /// with a location, including a mullion, gives the transform of the last valid geometry
        /// instance in its geometry. Any other element gives null.
        /// </summary>
        public static Transform getTransform(Element pElem, GeometryElement geometry)
        {
            XYZ location = null;
            Transform trf = null;
            if (pElem == null)
            {
                return null;
            }

            if (pElem.GetType() == typeof(Panel))
            {
                return ((Panel)pElem).Transform;
            }

            if (pElem.GetType() == typeof(Mullion))
            {
                if (geometry == null)
                {
                    return null;
                }

                foreach (GeometryObject sgo in geometry)
                {
                    GeometryInstance instance = sgo as GeometryInstance;
                    if (instance != null && RrxGeometryUtils.isGeometryInstanceValid(instance))
                    {
                        // When several valid instances are present, the last one wins.
                        trf = instance.Transform;
                    }
                }
            }

            // The location serves only as a presence test for the family-instance branch below,
            // and the point itself is not used.
            if (pElem.Location != null)
            {
                if (pElem.Location.GetType() == typeof(LocationCurve))
                {
                    Curve c = ((LocationCurve)pElem.Location).Curve;
                    if (c != null)
                    {
                        // A location curve is sampled at its normalized midpoint.
                        location = c.Evaluate(0.5, true);
                    }
                }
                else if (pElem.Location.GetType() == typeof(LocationPoint))
                {
                    LocationPoint locPoint = (LocationPoint)pElem.Location;
                    if (locPoint != null)
                    {
                        location = locPoint.Point;
                    }
                }
            }

            // Mullion derives from FamilyInstance, so a mullion with a location is scanned again
            // here with the same result.
            if ((location != null) && (pElem is FamilyInstance))
            {
                if (geometry == null)
                {
                    return null;
                }

                foreach (GeometryObject sgo in geometry)
                {
                    GeometryInstance instance = sgo as GeometryInstance;
                    if (instance != null && RrxGeometryUtils.isGeometryInstanceValid(instance))
                    {
                        trf = instance.Transform;
                    }
                }
            }

            // Null when nothing matched, for example for an element that is not a family instance.
            return trf;
        }

        /// <summary>
        /// Valid means the wrapper exists and its volume exceeds 1e-06 by RrxUtilDb's comparison.
        /// </summary>
        public static bool isValid(RrxSolid solid)
        {
            if (solid == null)
            {
                return false;
            }
            return RrxUtilDb.isBigger(solid.Volume, 1e-06);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean disposing)
        {
            // With disposing false, nothing is released.
            if (!disposing)
            {
                return;
            }

            try
            {
                // csm runs inside try, so the bounding box is disposed even if csm throws.
                csm();
            }
            finally
            {
                mBoundingBox.Dispose();
            }
        }

        /// <summary>
        /// Releases the kept membrane surface and the oriented box, and sets both fields to null.
        /// </summary>
        private void csm()
        {
            Solid solid;
            if (mMembraneSolid != null)
            {
                solid = mMembraneSolid;
                if (solid != null)
                {
                    solid.Dispose();
                }
                mMembraneSolid = null;
            }
            RrxCurveVectorBox boundingBox = mOrientedBoundingBox;
            if (boundingBox != null)
            {
                boundingBox.Dispose();
                mOrientedBoundingBox = null;
            }
            return;
        }

        /// <summary>
        /// Runs the managed cleanup path and tells the garbage collector not to call a finalizer
        /// for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
