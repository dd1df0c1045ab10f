/*
 * Wraps a native AModeler solid, held through the pointer m_Body, and builds it from Revit
 * elements, curve loops, boundary segments or point lists. It combines solids with boolean
 * operators, finds the profiles where two solids touch, triangulates Revit faces in UV space and
 * draws solids into the Revit document. Through DrxIUpdater it joins an update chain: marking an
 * instance kNotUpdated also marks its parent, and update looks up the element in the current
 * context and rebuilds the geometry from it. The touching-profile methods fill the static
 * mTouchingProfiles array, and isSurfaceAreaIntersectingCurve reads that array, so a
 * getTouchingProfiles call has to come first. In triangulation, triangulatedFaces lays a UV grid
 * over the face and passes each cell to triAddRectangle, which clips the cell against the ordered
 * boundary loops and splits it with triCutPolyToTriangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Jalranix.DrxEnums;
using AModeler;
using Jalranix.DrxDataManagers;
using Jalranix.DrxGeometry;
using Jalranix.DrxData;

using System.Runtime.CompilerServices;
using Autodesk.Revit.Exceptions;

namespace Jalranix.DrxUtils
{
    public partial class DrxBody : IComparable, DrxIUpdater, IDisposable
    {
        /// <summary>
        /// State reported by getUpdateStatus; setUpdateStatus pushes a kNotUpdated value up to
        /// mUpdateParent.
        /// </summary>
        protected UpdateStatus mUpdateStatus;
        /// <summary>
        /// Next updater up the chain, set through setUpdateParent; it may be null, and then nothing
        /// is propagated.
        /// </summary>
        protected DrxIUpdater mUpdateParent;

        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static Thread mThread;
        /// <summary>
        /// Static native body read by doMergeCoplanarEntities, which takes no arguments, so the
        /// caller must assign this pointer before that call.
        /// </summary>
        public unsafe static Body* mThreadBody;
        /// <summary>
        /// Native solid for this instance. It can head a chain linked through getNext, which
        /// getBodyTouchIntersection walks. CompareTo orders instances by this address.
        /// </summary>
        unsafe private Body* m_Body; //Pointer body
        private int mApprox;
        private bool mKeepInputBodiesWhenFail;
        private bool mIsElemFromGroup;
        private bool mbIsCylindrical;
        private bool mbHasCylindricalFaces;
        /// <summary>
        /// Disposed together with mFaces in Dispose(bool).
        /// </summary>
        private readonly DrxBoundingBoxXYZ mBoundingBox = new DrxBoundingBoxXYZ();
        /// <summary>
        /// Shared by every instance. getTouchingProfiles creates it on first use and refills it,
        /// and isSurfaceAreaIntersectingCurve reads whatever the last fill left in it.
        /// </summary>
        static private DrxArray mTouchingProfiles;
        /// <summary>
        /// Revit faces scanned by checkIsCylindrical to set mbIsCylindrical and
        /// mbHasCylindricalFaces.
        /// </summary>
        private readonly FaceArray mFaces = new FaceArray();
        private int mnFaceIndex;
        private bool mbUpdateGeometry;
        private bool mbUpdateTransform;
        private bool mbUpdateProcessFaces;
        private bool mbUpdateStichFaces;
        private bool mbApplyTransform;
        private Transform mTransform;
        private double mdOrigTol;
        private double mdOrigNorm;

        /// <summary>
        /// Clears the three static members before the type is first used.
        /// </summary>
        static unsafe DrxBody()
        {
            mThread = null;
            mThreadBody = null;
            mTouchingProfiles = null;
        }

        // CompareTo
        //
        public virtual unsafe int CompareTo(object obj)
        {
            // Orders bodies by the address of their native solid, so two wrappers around the same
            // native body compare equal. A null argument or one that is not a DrxBody sorts before
            // this instance, because 1 is returned.
            if (obj == null)
            {
                return 1;
            }
            DrxBody body = obj as DrxBody;
            if (body == null)
            {
                return 1;
            }

            return ((int)m_Body).CompareTo((int)body.m_Body);
        }

        // getUpdateStatus
        //
        public virtual UpdateStatus getUpdateStatus()
        {
            return mUpdateStatus;
        }

        // setUpdateStatus
        //
        public virtual void setUpdateStatus(UpdateStatus status)
        {
            // A status is stored as given, but only kNotUpdated travels upward. It is forwarded
            // only when the parent is not already kNotUpdated, so the recursion stops at the first
            // ancestor that is already stale.
            mUpdateStatus = status;
            if (mUpdateParent != null && status == UpdateStatus.kNotUpdated &&
                mUpdateParent.getUpdateStatus() != UpdateStatus.kNotUpdated)
            {
                mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
            }
        }

        // update
        //
        public virtual ResultStatus update(DrxUpdateContextData updateContext)
        {
            // A missing ElementId is rejected. Otherwise the element is looked up in the current
            // context's document and handed, together with the update context, to setGeometry.
            if (updateContext.ElementId == null)
            {
                return ResultStatus.kInvalidInput;
            }
            Element pElem = DrxContext.currentContext().document().GetElement(updateContext.ElementId);

            return setGeometry(pElem, updateContext);
        }

        // getUpdateParent
        //
        public virtual DrxIUpdater getUpdateParent()
        {
            return mUpdateParent;
        }

        // setUpdateParent
        //
        public virtual void setUpdateParent(DrxIUpdater updater)
        {
            mUpdateParent = updater;
        }

        // operator+
        //
        public static DrxBody operator+ (DrxBody body, DrxBody other)
        {
            // When both operands are the same instance, that instance is returned and no boolean
            // operation runs. Otherwise boolOper builds the result of the union.
            if (body == other)
            {
                return body;
            }
            return body.boolOper(other, DrxBoolOperType.kBoolOperUnite);
        }

        // operator-
        //
        public static DrxBody operator- (DrxBody body, DrxBody other)
        {
            // Same shortcut for identical operands as operator+; distinct operands go through
            // boolOper as a subtraction.
            if (body == other)
            {
                return body;
            }
            return body.boolOper(other, DrxBoolOperType.kBoolOperSubtract);
        }

        // operator-
        //
        public static DrxBody operator- (DrxBody body, Autodesk.Revit.DB.Plane plane)
        {
            // Sectioning changes body in place and returns the same instance.
            body.section(plane);
            return body;
        }

        // operator*
        //
        public static DrxBody operator* (DrxBody body, DrxBody other)
        {
            // Same shortcut for identical operands; distinct operands are intersected through
            // boolOper.
            if (body == other)
            {
                return body;
            }
            return body.boolOper(other, DrxBoolOperType.kBoolOperIntersect);
        }

        /// <summary>
        /// Converts the ring into one CurveArray and extrudes it through the CurveArray overload,
        /// which uses true for bTransformVerticalGeometry. A null ring returns kInvalidInput, and a
        /// failing getCurves returns its own status.
        /// </summary>
        public ResultStatus extrude(DrxGeRing ring, XYZ extrusionVector, double elevation)
        {
            CurveArray arrCurves = new CurveArray();
            if (ring == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (arrCurves == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus rs = ring.getCurves(arrCurves);
            if (rs != ResultStatus.kOk)
            {
                return rs;
            }

            return extrude(arrCurves, extrusionVector, elevation);
        }

        /// <summary>
        /// Like the ring overload, but the profile's loops go into a CurveArrArray, so every loop
        /// is extruded through the CurveArrArray overload with elevation used as the Z offset.
        /// </summary>
        public ResultStatus extrude(DrxGeProfile profile, XYZ extrusionVector, double elevation)
        {
            CurveArrArray arrCurves = new CurveArrArray();
            if (profile == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (arrCurves == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ResultStatus rs = profile.getCurves(arrCurves);
            if (rs != ResultStatus.kOk)
            {
                return rs;
            }

            return extrude(arrCurves, extrusionVector, elevation);
        }

        /// <summary>
        /// Defaults bTransformVerticalGeometry to true.
        /// </summary>
        public ResultStatus extrude(CurveArrArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true);
        }

        /// <summary>
        /// Defaults bTransformVerticalGeometry to true for a ready-made point list.
        /// </summary>
        public ResultStatus extrude(List<XYZ> xyzArray, XYZ extrusionVector)
        {
            return extrude(xyzArray, extrusionVector, true);
        }

        /// <summary>
        /// Turns one curve loop into a single point list: each curve is tessellated, every point is
        /// raised by zOffset in Z, and the whole list goes to the List&lt;XYZ&gt; overload. The
        /// extrusion therefore works on a polygon made from the tessellation and never on the
        /// curves themselves.
        /// </summary>
        public ResultStatus extrude(
          CurveArray arr,
          XYZ extrusionVector,
          double zOffset,
          bool bTransformVerticalGeometry)
        {
            XYZ aXYZ = null;
            IList<XYZ> arrPoints = null;

            List<XYZ> points = new List<XYZ>();
            bool bReverseOrientation = false;

            if (arr == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Direction test. When the start of curve 0 equals the end of curve 1, the curves are
            // chained backwards (curve 1 ends where curve 0 begins), and every tessellation is
            // reversed. With a single curve there is nothing to compare, and the points keep their
            // order.
            if (arr.Size > 1)
            {
                Curve cu1 = arr.get_Item(0);
                Curve cu2 = arr.get_Item(1);

                CompareStatus cs = DrxUtil.compare(cu1.GetEndPoint(0), cu2.GetEndPoint(1));
                if (cs == CompareStatus.kEquals)
                {
                    bReverseOrientation = true;
                }
            }

            CurveArrayIterator itrCurveArray = arr.ForwardIterator();
            while (itrCurveArray.MoveNext())
            {
                Curve curve = (Curve)itrCurveArray.Current;
                if (curve == null)
                {
                    continue;
                }
                arrPoints = curve.Tessellate();
                if (arrPoints != null && arrPoints.Count != 0)
                { 
                    if (bReverseOrientation)
                    {
                        // Reverses the list in place. The index nStartIndex stays fixed, and in
                        // each pass the last element is moved to position nStartIndex - nI. Trace
                        // for [a,b,c]: nI=2 moves c to 0 giving [c,a,b]; nI=1 moves b to 1 giving
                        // [c,b,a]; nI=0 moves a to 2, leaving [c,b,a].
                        int nStartIndex = arrPoints.Count - 1;

                        for (int nI = arrPoints.Count - 1; nI >= 0; --nI)
                        {
                            XYZ localXYZ = arrPoints.ElementAt(nStartIndex);
                            if (localXYZ == null)
                            {
                                continue;
                            }
                            arrPoints.RemoveAt(nStartIndex);
                            arrPoints.Insert(nStartIndex - nI, localXYZ);
                        }      
                    }

                    IEnumerator<XYZ> itrXYZ = arrPoints.GetEnumerator();
                    while (itrXYZ.MoveNext())
                    {
                        XYZ xyz = itrXYZ.Current;
                        if (xyz == null)
                        {
                            continue;
                        }
                        
                        // Only Z is shifted, so the base polygon is moved straight up or down by
                        // zOffset before it is extruded.
                        aXYZ = new XYZ(xyz.X, xyz.Y, xyz.Z + zOffset);

                        // Neighbouring curves share endpoints, so the end of one tessellation
                        // meets the start of the next. DrxUtil.appendUnique receives each shifted
                        // point with a tolerance of 1e-6.
                        DrxUtil.appendUnique(aXYZ, points, 0.000001);
                    }
                    itrXYZ.Dispose();

                    object arrPointsObject = arrPoints;
                    DrxUtil.clearObject(ref arrPointsObject);
                    if (arrPoints is IDisposable)
                    {
                        (arrPoints as IDisposable).Dispose();
                    }
                    arrPoints = null;
                }
            }

            // The status of the point-list extrusion is returned after the temporary point list
            // has been cleared.
            ResultStatus rs = extrude(points, extrusionVector, bTransformVerticalGeometry);
            object pointsObject = points;
            DrxUtil.clearObject(ref pointsObject);
            return rs;

        }

        public ResultStatus extrude(CurveArray arr, XYZ extrusionVector, double zOffset)
        {
            return extrude(arr, extrusionVector, zOffset, true);
        }

        /// <summary>
        /// Each boundary loop is extruded into its own temporary body, which is united into this
        /// body through boolOper2 and then disposed. A loop that fails to extrude skips the union,
        /// but later loops still run, so the returned status is the one from the last non-null
        /// loop. An empty outer list returns kOk and changes nothing.
        /// </summary>
        public ResultStatus extrude(IList<IList<BoundarySegment>> bsaa, XYZ extrusionVector, double zOffset)
        {
            DrxBody body;
            ResultStatus rs = ResultStatus.kOk; 
            foreach(IList<BoundarySegment> bsa in bsaa)
            {
                if(bsa == null)
                {
                    continue;
                }

                body = new DrxBody();
                rs = body.extrude(bsa, extrusionVector, zOffset);
                if(body != null)
                { 
                    if(rs == ResultStatus.kOk)
                    {
                        rs = boolOper2(body, DrxBoolOperType.kBoolOperUnite);
                    }
                    body.Dispose();
                }
            }

            return rs;
        }

        /// <summary>
        /// Collects the curves of the segments, skipping null segments and null curves, and
        /// extrudes them through the CurveArray overload. The finally block disposes the temporary
        /// CurveArray whether or not the extrusion throws.
        /// </summary>
        public ResultStatus extrude(IList<BoundarySegment> bsa, XYZ extrusionVector, double zOffset)
        {
            CurveArray arr = null;

            try
            {
                arr = new CurveArray();
                Curve localCurve;
                foreach (BoundarySegment bs in bsa)
                {
                    if (bs == null)
                    {
                        continue;
                    }
                    localCurve = bs.GetCurve();
                    if (localCurve == null)
                    {
                        continue;
                    }

                    arr.Append(localCurve);
                }

                ResultStatus rs = extrude(arr, extrusionVector, zOffset);

                return rs;
            }
            finally
            {
                arr.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds this body from an element. Walls that
        /// DrxUtil.isWallReplacementOfDemolishedFilling selects return kOk and leave the body as it
        /// is. In every other case the current native body is removed first. Without references,
        /// the updater manager's cached body is tried, and on failure the element is rebuilt
        /// through setGeometry(pElem, null). With references, they are cached and the body is made
        /// from the id set. kOk is returned for any non-null element.
        /// </summary>
        public virtual unsafe ResultStatus setGeometry(Element pElem)
        {
            List<ElementId> references = null;

            if (pElem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (pElem.GetType() == typeof(Wall) && DrxUtil.isWallReplacementOfDemolishedFilling(pElem))
            {
                return ResultStatus.kOk;
            }

            removeAmodelerBody(m_Body);
            getReferences(pElem, ref references);

            if (references == null)
            {
                if (getBodyFromUpdaterManager(pElem) != ResultStatus.kOk)
                {
                    setGeometry(pElem, null);
                }
            }
            else
            {
                Autodesk.Revit.DB.Options op = DrxBodyManager.instance().getGeometryOptions();
                DrxCacheManager.instance().setElementReferences(pElem, references);
                createBodyFromIdset(pElem.Id, references, op);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Draws the native body's faces in the given colour; groupFaces is passed on to each face.
        /// </summary>
        public unsafe Element drawBody(Colors color, bool groupFaces)
        {
            return this.drawAModelerBody(m_Body, color, groupFaces);
        }

        // drawBody
        //
        public unsafe Element drawBody(Colors color)
        {
            // Same as the overload above with groupFaces set to false.
            return this.drawAModelerBody(m_Body, color, false);
        }

        /// <summary>
        /// Builds an n-by-2 table with one row per native face: column 0 holds the face index and
        /// column 1 its area formatted in area units by the unit converter. Two passes are needed
        /// because the faces form a linked list: the first pass counts them to size the array, and
        /// the second fills it. m_Body is dereferenced directly, so it must not be null.
        /// </summary>
        public unsafe void getFaceInfo(ref string[,] faceInfo)
        {
            int idx;
            string[,] sa;
            string sFace = null;
            int nFaceCount;
            AModeler.Face* pEnumFace;
            #region Get the number of faces
            pEnumFace = m_Body->getFaces();
            nFaceCount = 0;
            while (pEnumFace != null)
            {
                nFaceCount += 1;
                pEnumFace = (AModeler.Face*)pEnumFace->getNext();
            }
            #endregion
            sa = new string[nFaceCount, 2];
            pEnumFace = m_Body->getFaces();
            idx = 0;
            while (pEnumFace != null)
            {
                sFace = null;
                DrxUtilDb.unitConverter.toString(Jalranix.DrxEnums.Units.kArea, pEnumFace->getArea(), ref sFace);
                sa[idx, 0] = idx.ToString();
                sa[idx, 1] = sFace;
                pEnumFace = (AModeler.Face*)pEnumFace->getNext();
                ++idx;
            }
            faceInfo = sa;
        }

        /// <summary>
        /// Tests this body against every DrxBody in the array with a tolerance of 1e-6. The first
        /// kBodiesInterfere result returns at once. Otherwise kBodiesTouch is returned if any body
        /// touched, else kBodiesDoNotInterfere. Entries that are not DrxBody are skipped. A null
        /// native body or a null array counts as no interference.
        /// </summary>
        public unsafe DrxBodyInterferenceType bodyInterfere(DrxArray bodyArray)
        {
            if (m_Body != null && bodyArray != null)
            {
                int index;
                DrxBody tempBody;
                DrxBodyInterferenceType bit;
                DrxBodyInterferenceType bitReturn;
                bitReturn = DrxBodyInterferenceType.kBodiesDoNotInterfere;
                int nCount = bodyArray.size();
                for (index = 0; index < nCount; ++index)
                {
                    tempBody = bodyArray.getAt(index) as DrxBody;
                    if (tempBody != null)
                    {
                        bit = this.bodyInterfere(tempBody, 0.000001);
                        switch (bit)
                        {
                            case DrxBodyInterferenceType.kBodiesInterfere:
                                return DrxBodyInterferenceType.kBodiesInterfere;
                            case DrxBodyInterferenceType.kBodiesTouch:
                                bitReturn = DrxBodyInterferenceType.kBodiesTouch;
                                break;
                        }
                    }
                }
                return bitReturn;
            }
            return DrxBodyInterferenceType.kBodiesDoNotInterfere;
        }

        public DrxBodyInterferenceType bodyInterfere(DrxBody body)
        {
            // Uses the same 1e-6 tolerance as the array overload.
            return this.bodyInterfere(body, 0.000001);
        }

        // getMinimumDistance
        //
        public ResultStatus getMinimumDistance(DrxBody body, ref double dMinDistance)
        {
            // The perpendicular points filled by the full overload go into a local list and are
            // thrown away; only the distance reaches the caller.
            List<XYZ> arrPerpendicular = new List<XYZ>();
            return getMinimumDistance(body, ref dMinDistance, arrPerpendicular);
        }

        // isValid
        //
        public unsafe bool isValid(int validityCheckingLevel)
        {
            // Level 0 skips the native validity check, so the only test left is a volume greater
            // than zero under DrxUtilDb.isBigger. A null native body is always invalid.
            Body* pBody = m_Body;
            if (pBody == null)
            {
                return false;
            }
            if (validityCheckingLevel != 0 && !pBody->isValid(validityCheckingLevel))
            {
              return false;
            }
            return DrxUtilDb.isBigger(m_Body->volume(), 0.0);
        }

        /// <summary>
        /// Fills profiles with touch-data entries for faces. It walks every body in the native
        /// chain starting at m_Body; for each, it initialises the faces, merges coplanar entities,
        /// flags bridge edges and adds every face marked true. Faces of the other object are then
        /// added marked false. The return value is the status of the last addFace call.
        /// </summary>
        public unsafe ResultStatus getBodyTouchIntersection(object obj, BodyTouchComputeMode computeMode, DrxArray profiles)
        {
            Body* a = null;
            int nIndex;
            // The profile-file flag is true when computeMode contains every bit of kDefault.
            bool bWriteProfileInFile = (computeMode & (BodyTouchComputeMode.kDefault)) == BodyTouchComputeMode.kDefault ? true : false;
            ResultStatus rs = ResultStatus.kOk;

            if (profiles == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Any earlier content is discarded, so the array describes only this call.
            profiles.removeAll();
            for (a = m_Body; a != null; a = a->getNext())
            {
                a->initiateBodyFaces();
                if (a != null)
                {
                    a->doThreadSafeMergeCoplanarEntities(false,false, 0);
                    setBodyBridges(a);
                }
                AModeler.Face* localFace;
                for(localFace = a->getFaces(); localFace != null; localFace = (AModeler.Face*)localFace->getNext())
                {
                    rs = DrxBodyTouchData.addFace(localFace, profiles, true, bWriteProfileInFile);
                }
            }

            // With a null obj, only this body's faces are added and the filtering below is
            // skipped. The type tests compare exact runtime types, so subclasses of DrxBody or
            // CurveArrArray are ignored.
            if (obj != null)
            {
                if (obj.GetType() == typeof(DrxBody))
                {
                    DrxBody body2 = obj as DrxBody;
                    if (body2 == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    for (a = body2.m_Body; a != null; a = a->getNext())
                    {
                        a->initiateBodyFaces();
                        if (a != null)
                        {
                            a->doThreadSafeMergeCoplanarEntities(false, false, 0);
                            setBodyBridges(a);
                        }
                        for (AModeler.Face* localFace = a->getFaces(); localFace != null; localFace = (AModeler.Face*)localFace->getNext())
                        {
                            rs = DrxBodyTouchData.addFace(localFace, profiles, false, bWriteProfileInFile);
                        }
                    }
                    
                }
                else if (obj.GetType() == typeof(CurveArrArray))
                {
                    CurveArrArray array = obj as CurveArrArray;
                    if (array == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    foreach (CurveArray curveArray in array)
                    {
                        if (curveArray == null)
                        {
                            continue;
                        }
                        // Each curve loop of the array is added as a face of the other side.
                        rs = DrxBodyTouchData.addFace(curveArray, profiles, false, bWriteProfileInFile);
                    }
                
                } 
                // Entries without faces on both sides are disposed and removed. The loop walks
                // backwards so that removeAt does not shift entries that have not been visited
                // yet.
                for (nIndex = profiles.size() - 1; nIndex >= 0; nIndex += -1)
                {
                    DrxBodyTouchData data = profiles.getAt(nIndex) as DrxBodyTouchData;
                    if (data != null && !data.BothBodyHaveFaces)
                    {
                        data.Dispose();
                        profiles.removeAt(nIndex);
                    }
                }
            }
            return rs;
        }

        public ResultStatus getTouchingProfiles(DrxBody body, DrxArray bodyTouchDataArray)
        {
            // Defaults the mode to kIgnoreHorizontal.
            return getTouchingProfiles(body, bodyTouchDataArray, BodyTouchComputeMode.kIgnoreHorizontal);
        }

        public ResultStatus getTouchingProfiles(object obj, DrxArray bodyTouchDataArray, BodyTouchComputeMode computeMode)
        {
            ResultStatus rs;
            DrxBodyTouchData data;
            int index;

            DrxTolerance originalTolerance = null;
            DrxBodyTouchDataOptions changedOptions = null;

            // In kDefault mode obj may be null, because getBodyTouchIntersection then collects
            // this body's faces alone; every other mode also needs obj.
            if ((computeMode & BodyTouchComputeMode.kDefault) != BodyTouchComputeMode.kDefault)
            {
                if (obj == null || bodyTouchDataArray == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }
            else
            {
                if (bodyTouchDataArray == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }

            // The static array is created once and reused. Because it is shared, calls on
            // different instances overwrite each other's results.
            if (mTouchingProfiles == null)
            {
                mTouchingProfiles = new DrxArray();
            }
            if (mTouchingProfiles == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The 1e-5 DrxTolerance lives for the whole using block, so it covers both collecting
            // the faces and processing them.
            using (DrxTolerance tempTolerance = new DrxTolerance(0.00001))
            {
                originalTolerance = tempTolerance;

                rs = getBodyTouchIntersection(obj, computeMode, mTouchingProfiles);
                
                using (changedOptions = new DrxBodyTouchDataOptions())
                {
                    // Each entry is processed with the chosen mode. Failures are disposed and
                    // removed from the shared array; successes are untessellated and added to
                    // bodyTouchDataArray while staying in the shared array, so both arrays hold
                    // the same objects. The method returns kOk whatever the individual results
                    // were.
                    for (index = mTouchingProfiles.size() - 1; index >= 0; --index)
                    {
                        data = mTouchingProfiles.getAt(index) as DrxBodyTouchData;
                        if (data != null)
                        {
                            rs = data.processFace(computeMode);
                            if (rs != ResultStatus.kOk)
                            {
                                data.Dispose();
                                mTouchingProfiles.removeAt(index);
                            }
                            else
                            {
                                data.Profile.untessellate();
                                bodyTouchDataArray.add(data);
                                double darea = data.Profile.Area;
                            }
                        }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        // getTouchingProfiles
        //
        public ResultStatus getTouchingProfiles(DrxArray bodyArray,
          DrxArray bodyTouchDataArray,
          bool ignoreHorizontalProfiles,
          bool ignoreVerticalProfiles)
        {
            // Every body in the array is processed against this body with the same mode. Entries
            // that are not DrxBody are skipped, and an empty array returns kOk.
            ResultStatus rs = ResultStatus.kOk;
            if (bodyArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (bodyTouchDataArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BodyTouchComputeMode computeMode = BodyTouchComputeMode.kDefault;

            // Ignoring horizontal profiles selects kIgnoreHorizontal, and ignoring vertical profiles
            // adds kIgnoreVertical. Results from every body accumulate in bodyTouchDataArray, but the
            // status is that of the last body.
            computeMode = !ignoreHorizontalProfiles ? BodyTouchComputeMode.kDefault : BodyTouchComputeMode.kIgnoreHorizontal;
            if (ignoreVerticalProfiles)
            {
                computeMode |= (BodyTouchComputeMode.kIgnoreVertical);
            }

            int nCount = bodyArray.size();
            DrxBody body;
            for (int index = 0; index < nCount; index += 1)
            {
                body = bodyArray.getAt(index) as DrxBody;
                if (body != null)
                {
                    rs = getTouchingProfiles (body, bodyTouchDataArray, computeMode);
                }
            }
            return rs;
        }

        public ResultStatus isSurfaceAreaIntersectingCurve(DrxBody body, Autodesk.Revit.DB.Plane plane, Curve curve, List<DrxGeProfile> profiles, ref bool bResult)
        {
            // Reads the static mTouchingProfiles left by the most recent getTouchingProfiles call;
            // that array must already exist. The body and profiles arguments are only checked for
            // null.
            using (DrxRange horizontalCurveRange = new DrxRange())
            {
                if (body == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (plane == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (curve == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (profiles == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                bResult = false;

                // The curve's direction is flattened onto the XY plane; the vector is not
                // normalised again after Z is dropped.
                XYZ dirVector = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                dirVector = new XYZ(dirVector.X, dirVector.Y, 0.0);

                // The range built from 5° and 175° stands for directions that are not nearly
                // parallel to a vertical face.
                horizontalCurveRange.Include(5.0 * Math.PI / 180.0);
                horizontalCurveRange.Include(175.0 * Math.PI / 180.0);

                DrxBodyTouchData data;
                for (int index = 0; index < mTouchingProfiles.size(); index++)
                {
                    data = mTouchingProfiles.getAt(index) as DrxBodyTouchData;
                    Autodesk.Revit.DB.Plane compPlane;
                    if (data != null)
                    {
                        compPlane = data.Plane;
                        // Only vertical profile planes, those whose normal has Z equal to 0, are
                        // tested. Z crossed with the normal gives the horizontal direction that
                        // runs along the face.
                        if (compPlane != null && DrxUtilDb.isEqual(data.Plane.Normal.Z, 0))
                        {
                            XYZ vz = XYZ.BasisZ.CrossProduct(compPlane.Normal);
                            // Example: a curve along X against a plane with normal X gives Z×X = Y
                            // and an angle of 90°, which is in the range, so the result is true.
                            // Against a plane with normal Y, Z×Y = -X and the angle is 180°, which
                            // is outside, so that profile does not count.
                            double dAngle = dirVector.AngleTo(vz);

                            if (horizontalCurveRange.contains(dAngle))
                            {
                                bResult = true;
                                return ResultStatus.kOk;
                            }
                        }
                    }
                }
                return ResultStatus.kOk;
            }
        }

        public unsafe bool isValidByIntersect()
        {
            return isValidByIntersect(m_Body);
        }

        public unsafe void removeAmodelerBody()
        {
            removeAmodelerBody(m_Body);
        }

        /// <summary>
        /// Runs the same coplanar merge and bridge flagging on a caller-supplied body; a null
        /// pointer returns kFail.
        /// </summary>
        public unsafe ResultStatus doThreadSafeMergeCoplanarEntities(Body* body)
        {
            if (body == null)
            {
                return ResultStatus.kFail;
            }

            body->doThreadSafeMergeCoplanarEntities(false, false, 0);
            setBodyBridges(body);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Works only on the static mThreadBody and does nothing while it is null. Sleep(0) then
        /// gives up the rest of the thread's time slice.
        /// </summary>
        static public unsafe void doMergeCoplanarEntities()
        {
            if (mThreadBody != null)
            {
                mThreadBody->doThreadSafeMergeCoplanarEntities(false, false, 0);
                setBodyBridges((Body*)mThreadBody);
            }
            System.Threading.Thread.Sleep(0);
        }

        public int Approx
        {
            get
            {
                return this.mApprox;
            }
            set
            {
                this.mApprox = value;
            }
        }

        public bool KeepInputBodiesWhenFail
        {
            get
            {
                return this.mKeepInputBodiesWhenFail;
            }
            set
            {
                this.mKeepInputBodiesWhenFail = value;
            }
        }

        public bool UpdateGeometry
        {
            get
            {
                return this.mbUpdateGeometry;
            }
            set
            {
                this.mbUpdateGeometry = value;
            }
        }

        /// <summary>
        /// Set only by checkIsCylindrical; it keeps its old value until that method runs.
        /// </summary>
        public bool IsCylindrical
        {
            get
            {
                return this.mbIsCylindrical;
            }
        }

        public bool HasCylindricalFaces
        {
            get
            {
                return this.mbHasCylindricalFaces;
            }
        }

        /// <summary>
        /// Writes the coordinates into memory the caller owns and returns the same pointer so the
        /// call can be chained.
        /// </summary>
        public static unsafe Point3d* XYZToAModelerPoint(Point3d* b, XYZ pnt)
        {
            b->set(pnt.X, pnt.Y, pnt.Z);
            return b;
        }

        public static unsafe Vector3d* XYZToAModelerVector(Vector3d* b, XYZ pnt)
        {
            b->set(pnt.X, pnt.Y, pnt.Z);
            return b;
        }

        /// <summary>
        /// Maps the UV points onto the face in model space. A point is dropped when it lies within
        /// 1e-6 of the last point kept, so only repeats that follow one another are removed. The
        /// resulting XYZ list goes to the XYZ overload.
        /// </summary>
        protected unsafe ResultStatus pointListToAModelerFace(List<UV> points, Autodesk.Revit.DB.Face face, Vector3d aNorm, AModeler.Face** pFace)
        {
            List<XYZ> aPoints = new List<XYZ>();
            XYZ pnt;

            foreach (UV point in points)
            {
                pnt = face.Evaluate(point);
                if (aPoints.Count <= 0 || !(aPoints[aPoints.Count - 1].DistanceTo(pnt) < 0.000001))
                {
                    aPoints.Add(pnt);
                }
            }
            return pointListToAModelerFace(aPoints, face, aNorm, pFace);
        }

        /// <summary>
        /// Chains the edges of one loop into a single ordered UV polyline. Edge 0 comes first,
        /// without its last point, because the next edge supplies that point. Each later step
        /// searches edges 1..n-1 for one whose start or end lies within 1e-6 of the current
        /// endpoint in model space. If no edge matches, the method returns kFail.
        /// </summary>
        protected ResultStatus getArrangedPointsFromEdges(Autodesk.Revit.DB.Face face, EdgeArray loop, ref List<UV> points)
        {
            int i;
            XYZ aPnt1, aPnt2;
            Autodesk.Revit.DB.Edge edge;
            bool bReverseDir;


            List<UV> aPoints;
            if (points != null)
            {
                points.Clear();
            }
            else
            {
                points = new List<UV>();
            }

            // nCounter counts the edges placed so far. The do-loop runs until all nSize have been
            // placed, so a one-edge loop uses only edge 0.
            int nCounter = 1;
            int nSize = loop.Size;
            edge = loop.get_Item(0);
            aPoints = tessellateEdge(edge, face);
            if (aPoints == null)
            {
                return ResultStatus.kInvalidInput;
            }

            for(int i2 = 0, count = aPoints.Count;i2<count-1; i2++)
            {
                points.Add(aPoints[i2]);
            }

            if(aPoints is IDisposable)
            {
                (aPoints as IDisposable).Dispose();
            }

            aPnt1 = edge.Evaluate(1);
            int nRecScan = 0;

            if (1 != nSize)
            {
                do
                {
                    bReverseDir = false;
                    for (i = 1; i < nSize; ++i)
                    {
                        // The edge found in the previous step is skipped, so it cannot match its
                        // own far end.
                        if (i != nRecScan)
                        {
                            aPnt2 = loop.get_Item(i).Evaluate(0);
                            XYZ temp = loop.get_Item(i).Evaluate(1);
                            bool bTemp = temp.DistanceTo(aPnt1) < 0.000001;
                            if (aPnt2.DistanceTo(aPnt1) < 0.000001 || bTemp)
                            {
                                // Matching on the end means the edge runs against the loop. Its
                                // points are then appended in reverse order, and the new endpoint
                                // becomes the edge's start.
                                if (bTemp)
                                {
                                    bReverseDir = true;
                                }
                                nRecScan = i;
                                break;
                            }
                        }
                    }

                    if (i == nSize)
                    {
                        object pointsObject = points;
                        DrxUtil.clearObject(ref pointsObject);
                        return ResultStatus.kFail;
                    }

                    edge = loop.get_Item(nRecScan);

                    aPoints = tessellateEdge(edge, face);
                    if (aPoints == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    using (DrxObjectInstance ptsContainer = new DrxObjectInstance(aPoints))
                    {
                        int nCount;
                        if (bReverseDir)
                        {
                            for (nCount = aPoints.Count - 1; nCount >= 0; --nCount)
                            {
                                points.Add(aPoints[nCount]);
                            }
                            aPnt1 = edge.Evaluate(0);
                        }
                        else
                        {
                            for (nCount = 0; nCount < aPoints.Count - 1; nCount += 1)
                            {
                                points.Add(aPoints[nCount]);
                            }
                            aPnt1 = edge.Evaluate(1);
                        }
                        nCounter += 1;
                    }
                } while (nCounter != nSize);
            }
            return ResultStatus.kOk;
        }

        protected unsafe ResultStatus stitchFacesTolerant(Body* pBody)
        {
            return stitchFacesTolerant(null, pBody);
        }

        protected unsafe ResultStatus stitchFacesTolerant()
        {
            return stitchFacesTolerant(null, m_Body);
        }

        /// <summary>
        /// Triangulates a Revit face into triangles given as lists of XYZ. It takes the UV bounding
        /// box of the edge start points, chooses grid steps from approx, builds ordered boundary
        /// loops unless the face fills its box, and sends each grid cell to triAddRectangle. A null
        /// face or a face without loops gives an empty list.
        /// </summary>
        protected List<List<XYZ>> triangulatedFaces(Autodesk.Revit.DB.Face face, int approx)
        {
            List<UV> arrLocalPoints;
            double uMin, vMin, uMax, vMax, uStep, vStep, uRange, vRange;
            List<UV> faceCutPoints;
            double cornerU, cornerV;
            List<List<UV>> facesPoints = null;
            UV point;

            List<List<XYZ>> retVal = new List<List<XYZ>>();

            if (face == null)
            {
                return retVal;
            }
            EdgeArrayArray edgesArr = face.EdgeLoops;

            if (edgesArr.Size == 0)
            {
                return retVal;
            }

            uMin = Double.MaxValue;
            vMin = Double.MaxValue;
            uMax = Double.MinValue;
            vMax = Double.MinValue;
            // Only the start point of each edge is used; in a closed loop every edge's end is the
            // next edge's start.
            foreach (EdgeArray eaArr in edgesArr)
            {
                foreach (Autodesk.Revit.DB.Edge edge in eaArr)
                {
                    point = edge.EvaluateOnFace(0, face);
                    if (point.U < uMin)
                        uMin = point.U;
                    if (point.U > uMax)
                        uMax = point.U;
                    if (point.V < vMin)
                        vMin = point.V;
                    if (point.V > vMax)
                        vMax = point.V;
                }
            }

            uRange = uMax - uMin;
            vRange = vMax - vMin;
            // For faces that are neither cylindrical nor conical, approx is scaled by the share of
            // the period the range covers in each cyclic direction. Example: approx 8, u cyclic
            // with period 2π and a u range of π gives approx = ceil(8·π/2π) = 4 and uStep = π/4.
            // The v scaling starts from the approx already scaled for u, and both steps use the
            // final value.
            if (face.GetType()!= typeof(CylindricalFace) && face.GetType() != typeof(ConicalFace))
            {
                if (face.get_IsCyclic(0))
                {
                    approx = (int)System.Math.Ceiling(approx * uRange / face.get_Period(0));
                }
                if (face.get_IsCyclic(1))
                {
                    approx = (int)System.Math.Ceiling(approx * vRange / face.get_Period(1));
                }
                uStep = uRange / (double)approx;
                vStep = vRange / (double)approx;
            }
            else //cylindrical face
            {
                // For cylindrical and conical faces, a non-cyclic direction gets one step covering
                // its whole range. A cyclic direction gets ceil(range·10·approx/period) steps.
                // Example: approx 1 over half a turn (range π, period 2π) gives ceil(5) = 5 steps
                // of π/5.
                if (!face.get_IsCyclic(0))
                {
                    uStep = uRange;
                }
                else
                {
                    uStep = uRange / (double)(System.Math.Ceiling(uRange * 10.0 * approx / face.get_Period(0)));
                }
                if (!face.get_IsCyclic(1))
                {
                    vStep = vRange;
                }
                else
                {
                    vStep = vRange / (double)(System.Math.Ceiling(vRange * 10.0 * approx / face.get_Period(1)));
                }
            }

            facesPoints = null;

            EdgeArray eaArr0;
            bool bUnnecessaryBoxShapes = false;
            bool bRectangularFace = false;

            eaArr0 = edgesArr.get_Item(0);

            arrLocalPoints = new List<UV>();
            arrLocalPoints.Add(new UV(uMin, vMin));
            arrLocalPoints.Add(new UV(uMax, vMin));
            arrLocalPoints.Add(new UV(uMax, vMax));
            arrLocalPoints.Add(new UV(uMin, vMax));

            // A face bounded by one three-edge loop is marked when its UV area matches the area of
            // three distinct corners of its bounding box within 1e-6, meaning the triangle is half
            // the box.
            if (edgesArr.Size == 1 && eaArr0.Size == 3)
            {
                List<UV> arrDup = new List<UV>();
                for (int index = 0; index < 3; index++)
                {
                    if (!(face.Evaluate(arrLocalPoints[index]).DistanceTo(face.Evaluate(arrLocalPoints[index + 1])) < 0.000001))
                    {
                        arrDup.Add(arrLocalPoints[index]);
                    }
                }
                arrDup.Add(arrLocalPoints[3]);
                if ((arrDup.Count == 3) && pointsArea(
                  eaArr0.get_Item(0).EvaluateOnFace(0, face),
                  eaArr0.get_Item(1).EvaluateOnFace(0, face),
                  eaArr0.get_Item(2).EvaluateOnFace(0, face)) -
                  pointsArea(arrDup[0], arrDup[1], arrDup[2]) < 0.000001)
                {
                    bUnnecessaryBoxShapes = true;
                }
            }
            // A single four-edge loop whose area, summed from triangles 0-1-2 and 2-3-0, equals
            // the bounding-box area within 1e-6 fills its box. Example: starts at
            // (0,0),(2,0),(2,1),(0,1) give 1+1 = 2, which equals the 2×1 box.
            if (edgesArr.Size <= 1 && eaArr0.Size == 4)
            {
                double largeArea = pointsArea(
                  eaArr0.get_Item(0).EvaluateOnFace(0, face),
                  eaArr0.get_Item(1).EvaluateOnFace(0, face),
                  eaArr0.get_Item(2).EvaluateOnFace(0, face)) +
                  pointsArea(
                  eaArr0.get_Item(2).EvaluateOnFace(0, face),
                  eaArr0.get_Item(3).EvaluateOnFace(0, face),
                  eaArr0.get_Item(0).EvaluateOnFace(0, face));
                double smallArea = largeArea - pointsArea(arrLocalPoints[0], arrLocalPoints[1], arrLocalPoints[2]);
                smallArea -= pointsArea(arrLocalPoints[2], arrLocalPoints[3], arrLocalPoints[0]);
                if (System.Math.Abs(smallArea) < 0.000001)
                {
                    bRectangularFace = true;
                }
            }
            // In both special cases facesPoints stays null, and triAddRectangle then skips
            // clipping. Otherwise every loop is ordered, and if ordering fails the method returns
            // before any triangle is added.
            if (!bUnnecessaryBoxShapes && !bRectangularFace)
            {
                facesPoints = new List<List<UV>>();
                foreach (EdgeArray localEdgesArray in edgesArr)
                {
                    List<UV> fPoints = new List<UV>();
                    if (ResultStatus.kOk != getArrangedPointsFromEdges(face, localEdgesArray, ref fPoints))
                    {
                        return retVal;
                    }
                    facesPoints.Add(fPoints);
                }
            }

            faceCutPoints = new List<UV>();
            cornerU = uMin;
            // The 0.001 slack keeps floating-point drift from dropping the last column or row.
            // Example: u from 0 to 1 with uStep 0.25 gives cells starting at 0, 0.25, 0.5 and
            // 0.75; at 1.0 the test value is 0.25, and the walk stops.
            if (cornerU - uMax + uStep < 0.001)
            {
                double vEnd = vMin - vMax + vStep;
                while (cornerU - uMax + uStep < 0.001)
                {
                    cornerV = vMin;
                    // When vStep is larger than the v range plus the slack, no row is made for
                    // this column.
                    if (vEnd < 0.001)
                    {
                        double uEnd = cornerU + uStep;
                        while (cornerV - vMax + vStep < 0.001)
                        {
                            // Each cell is given as four UV corners in counter-clockwise order
                            // starting at the lower-left corner.
                            faceCutPoints.Clear();
                            faceCutPoints.Add(new UV(cornerU, cornerV));
                            faceCutPoints.Add(new UV(uEnd, cornerV));
                            double vEnd2 = cornerV + vStep;
                            faceCutPoints.Add(new UV(uEnd, vEnd2));
                            faceCutPoints.Add(new UV(cornerU, vEnd2));
                            triAddRectangle(faceCutPoints, facesPoints, face, retVal);
                            cornerV = vEnd2;
                        }
                    }
                    cornerU += uStep;
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Adds the triangles for one triangle or quad cell to faces. When boundary loops are
        /// given, the cell is first cut along the boundary part that runs through it: the points
        /// where the boundary crosses the cell edges, plus the boundary vertices between them, form
        /// a chain. The two pieces are triangulated and fed back recursively. Without a crossing,
        /// the cell becomes triangles 0-1-2 and 0-2-3, each kept only if a sample point inside it
        /// lies on the face.
        /// </summary>
        protected void triAddRectangle(List<UV> points, List<List<UV>> facePoints, Autodesk.Revit.DB.Face face, List<List<XYZ>> faces)
        {
            if (points.Count != 3 && points.Count != 4)
            {
                return;//not supposed to happen - shapes should only be triangles and rectangles...
            }
            List<uint> aUintRestBeginEnd;
            int pointIndex, cp;
            UV ptOld = null;
            bool bCorrect, bInside;
            List<XYZ> tri;
            UV ptCorr1, ptCorr2;
            UV pnt, cornerPoint, corrPnt1, corrPnt2, p1, p2, p;

            if (facePoints != null)
            {
                List<UV> facePointsCorrect = null;
                // Holds the indices of the cell edges where the boundary run starts and ends. Once
                // it has two entries, every loop stops scanning.
                aUintRestBeginEnd = new List<uint>();
                for (cp = 0; cp < points.Count; cp++)
                {
                    pnt = points[cp];
                    p = points[0];
                    if (cp < points.Count - 1)
                    {
                        p = points[cp + 1];
                    }
                    bCorrect = false;
                    bInside = false;
                    foreach (List<UV> el in facePoints)
                    {
                        int loopCount = el.Count;
                        pointIndex = 0;
                        // While bCorrect is set (inside a crossing run) the loop keeps walking
                        // boundary vertices past the end of the list. pointIndex is wrapped, and is
                        // walked backwards when the run started inside the cell.
                        while (bCorrect || (pointIndex < loopCount))
                        {
                            int begin = cp;
                            bool correct = false;
                            p1 = el[pointIndex];
                            p2 = el[0];
                            if (pointIndex < loopCount - 1)
                            {
                                p2 = el[pointIndex + 1];
                            }
                            do
                            {
                                if (bCorrect)
                                {
                                    pnt = points[cp];
                                    p = points[0];
                                    if (cp < points.Count - 1)
                                    {
                                        p = points[cp + 1];
                                    }
                                }
                                ptOld = null;
                                // The result is non-zero when the crossing lies at or within 1e-10
                                // of either segment's end, as when the boundary touches a cell
                                // corner or one of its vertices sits on a cell edge.
                                short intersectType = intersect2DLines(p1, p2, pnt, p, ref ptOld);

                                if (ptOld != null)
                                {
                                    // While a run is open, a crossing that coincides with the
                                    // run's first point within 1e-10 is the opening crossing met
                                    // again, so it is ignored.
                                    if (bCorrect && facePointsCorrect.Count > 0 && facePointsCorrect[0].DistanceTo(ptOld) < 0.0000000001)
                                    {
                                        ptOld = null;
                                    }
                                    else
                                    {
                                        if (intersectType != 0)
                                        {
                                            UV intersectPoint = (p1 + p2) / 2.0;
                                            // For a touching crossing whose boundary segment has
                                            // its midpoint outside the cell, the segment is
                                            // accepted only if it properly crosses some cell edge.
                                            // If it crosses none, it merely grazes the cell and
                                            // the crossing is dropped.
                                            if (!isPointInside(intersectPoint, points, false))
                                            {
                                                UV corrPoint = null;
                                                int cpLast = 0;
                                                while (true)//sometimes points of face are not positioned well - here we try to remedy the problem
                                                {
                                                    corrPnt2 = points[cpLast];
                                                    corrPnt1 = points[0];
                                                    if (cpLast < points.Count - 1)
                                                    {
                                                        corrPnt1 = points[cpLast + 1];
                                                    }
                                                    short mode = intersect2DLines(p1, p2, corrPnt2, corrPnt1, true, ref corrPoint);
                                                    if (corrPoint != null)
                                                    {
                                                        break;
                                                    }
                                                    cpLast++;
                                                    if (cpLast >= points.Count)
                                                    {
                                                        ptOld = null; //we are actually not close to an area intersection
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (ptOld != null)
                                        {
                                            correct = true;
                                            if (bCorrect)
                                            {
                                                // When the run closes, the boundary vertex on the
                                                // side being walked is added first, provided it lies
                                                // inside the cell or on its edge.
                                                if (bInside)
                                                {
                                                    ptCorr2 = p2;
                                                }
                                                else
                                                {
                                                    ptCorr2 = p1;
                                                }
                                                if (isPointInside(ptCorr2, points, true))
                                                {
                                                    ptCorr1 = p1;
                                                    if (bInside)
                                                    {
                                                        ptCorr1 = p2;
                                                    }
                                                    facePointsCorrect.Add(ptCorr1);
                                                }
                                            }
                                            else
                                            {
                                                facePointsCorrect = new List<UV>();
                                            }
                                            facePointsCorrect.Add(ptOld);
                                            aUintRestBeginEnd.Add((uint)cp);
                                            // Each accepted crossing toggles the run: the first
                                            // opens it and records the entry edge, the second
                                            // closes it and records the exit edge.
                                            bCorrect = !bCorrect;
                                            if (!bCorrect)
                                            {
                                                break;
                                            }
                                            // A start vertex strictly inside the cell means the
                                            // run is inside along the reverse direction, so later
                                            // steps walk the boundary backwards.
                                            if (isPointInside(p1, points, false))
                                            {
                                                bInside = true;
                                            }
                                        }
                                    }
                                }
                                if (!bCorrect)
                                {
                                    break;
                                }
                                cp++;
                                if (cp == points.Count)
                                {
                                    cp = 0;
                                }
                            } while (bCorrect && cp != begin);

                            if (aUintRestBeginEnd.Count == 2)
                            {
                                break;
                            }
                            // The run is open and this segment did not cross the cell, so it lies
                            // inside the cell; its vertex on the walking side joins the chain.
                            if (bCorrect && !correct)
                            {
                                if (!bInside)
                                {
                                    facePointsCorrect.Add(p1);
                                }
                                else
                                {
                                    facePointsCorrect.Add(p2);
                                }
                            }
                            pointIndex++;
                            if (bCorrect)
                            {
                                if (bInside)
                                {
                                    pointIndex -= 2;
                                    if (pointIndex < 0)
                                    {
                                        pointIndex = loopCount - 1;
                                    }
                                }
                                if (pointIndex == loopCount)
                                {
                                    pointIndex = 0;
                                }
                            }
                        }
                        if (aUintRestBeginEnd.Count == 2)
                        {
                            break;
                        }
                    }
                    if (aUintRestBeginEnd.Count == 2)
                    {
                        break;
                    }
                }
                // First piece: the cell corners up to the entry edge, then the chain, then the
                // corners after the exit edge. When entry and exit are on the same edge, the chain
                // is reversed if its first point is farther from that corner than its last, so the
                // piece does not cross itself.
                if (aUintRestBeginEnd.Count > 0)//split triangle
                {
                    List<List<UV>> splitTriangles = new List<List<UV>>();

                    List<UV> fPoints = new List<UV>();
                    UV csPoint;

                    for (pointIndex = 0; pointIndex < points.Count; pointIndex++)
                    {
                        csPoint = points[pointIndex];
                        fPoints.Add(csPoint);
                        if (pointIndex == aUintRestBeginEnd[0])
                        {
                            if (aUintRestBeginEnd[0] == aUintRestBeginEnd[1] && (points[pointIndex].DistanceTo(facePointsCorrect[0])) > (points[pointIndex].DistanceTo(facePointsCorrect[facePointsCorrect.Count - 1])))
                            {
                                for (int i1 = facePointsCorrect.Count - 1; i1 >= 0; i1--)
                                {
                                    fPoints.Add(facePointsCorrect[i1]);
                                }
                            }
                            else
                            {
                                foreach (UV fPoint in facePointsCorrect)
                                {
                                    fPoints.Add(fPoint);
                                }
                            }
                            pointIndex = (Int32)aUintRestBeginEnd[1];
                        }
                    }
                    removeDuplicatePoints(ref fPoints, face);
                    splitTriangles.Add(fPoints);

                    fPoints = new List<UV>();

                    // Second piece: the corners after the entry edge through the exit edge, closed
                    // by the chain in reverse, or ordered by distance when both crossings share an
                    // edge.
                    for (int i1 = (Int32)(aUintRestBeginEnd[0] + 1); i1 <= aUintRestBeginEnd[1]; i1++)
                    {
                        fPoints.Add(points[i1]);
                    }
                    if (aUintRestBeginEnd[0] == aUintRestBeginEnd[1])
                    {
                        if (((points[(Int32)aUintRestBeginEnd[0]].DistanceTo(facePointsCorrect[0])) < (points[(Int32)aUintRestBeginEnd[0]].DistanceTo(facePointsCorrect[facePointsCorrect.Count - 1]))))
                        {
                            foreach (UV fPoint in facePointsCorrect)
                            {
                                fPoints.Add(fPoint);
                            }
                        }
                        else
                        {
                            for (int i1 = facePointsCorrect.Count - 1; i1 >= 0; i1--)
                            {
                                fPoints.Add(facePointsCorrect[i1]);
                            }
                        }
                    }
                    else
                    {
                        for (int i1 = facePointsCorrect.Count - 1; i1 >= 0; i1--)
                        {
                            fPoints.Add(facePointsCorrect[i1]);
                        }
                    }

                    removeDuplicatePoints(ref fPoints, face);
                    splitTriangles.Add(fPoints);


                    int i;
                    for (i = 0; i < 2; i++)
                    {
                        foreach (List<UV> triPoints in triCutPolyToTriangles(splitTriangles[i]))
                        {
                            if (triPoints.Count >= 3)
                            {
                                p1 = (triPoints[1] + triPoints[2]) / 2.0;
                                pnt = (triPoints[0] + p1) / 2.0;
                                // The sample point lies halfway between vertex 0 and the midpoint
                                // of the opposite edge, inside the triangle. Example: for
                                // (0,0),(2,0),(0,2), p1 is (1,1) and the sample is (0.5,0.5). Only
                                // pieces whose sample lies inside the face are processed again.
                                if (face.IsInside(pnt) == true)
                                {
                                    triAddRectangle(triPoints, facePoints, face, faces);
                                }
                            }
                        }
                    }
                    return;
                }
            }
            tri = new List<XYZ>();

            p1 = (points[1] + points[2]) / 2.0;
            // The sample point is computed before duplicates are removed, so it uses the cell's
            // original corners.
            cornerPoint = (points[0] + p1) / 2.0;

            removeDuplicatePoints(ref points, face);
            if (points.Count >= 3)
            {
                if (face.IsInside(cornerPoint) == true)
                {
                    tri.Add(face.Evaluate(points[0]));
                    tri.Add(face.Evaluate(points[1]));
                    tri.Add(face.Evaluate(points[2]));
                    faces.Add(tri);
                }
                if (points.Count == 4)
                {
                    p1 = (points[2] + points[3]) / 2.0;
                    cornerPoint = (points[0] + p1) / 2.0;
                    if (face.IsInside(cornerPoint) == true)
                    {
                        tri = new List<XYZ>();
                        tri.Add(face.Evaluate(points[0]));
                        tri.Add(face.Evaluate(points[2]));
                        tri.Add(face.Evaluate(points[3]));
                        faces.Add(tri);
                    }
                }
            }
        }
        
        /// <summary>
        /// Ear clipping on a UV polygon. For vertex i, the triangle poly[i], poly[i+1], poly[i+2]
        /// (indices wrapping) is an ear when its area exceeds 1e-10, the midpoint of the diagonal
        /// from i to i+2 lies inside the polygon, and that diagonal properly crosses none of edges
        /// 0..Count-2. The first ear found is returned together with the clipped remainder. Three
        /// points come back unchanged, fewer than three give an empty list, and no ear also gives
        /// an empty list.
        /// </summary>
        protected List<List<UV>> triCutPolyToTriangles(List<UV> poly)
        {
            int i;
            List<List<UV>> rv = new List<List<UV>>();
            UV outPnt, prevPnt, nextPnt = null;
            bool isCut = false;

            if (poly.Count == 3)
            {
                rv.Add(poly);
                return rv;
            }

            if (poly.Count < 3)
            {
                return rv;
            }

            for (i = 0; i < poly.Count; i++)
            {
                outPnt = poly[i];
                if (i < poly.Count - 1)
                {
                    nextPnt = poly[i + 2 - 1];
                    if (i == poly.Count - 2)
                    {
                        prevPnt = poly[0];
                    }
                    else
                    {
                        prevPnt = poly[i + 2];
                    }
                }
                else
                {
                    nextPnt = poly[0];
                    prevPnt = poly[1];
                }
                if (pointsArea(outPnt, nextPnt, prevPnt) > 0.0000000001 && isPointInside((outPnt + prevPnt) / 2.0, poly, false))
                {
                    UV intersOut = null;
                    for (int edgeIndex = 0; edgeIndex < poly.Count - 1; ++edgeIndex)
                    {
                        intersect2DLines(poly[edgeIndex], poly[edgeIndex + 1], outPnt, prevPnt, true, ref intersOut);
                        if (intersOut != null)
                        {
                            break;
                        }
                    }
                    if (intersOut == null)
                    {
                        isCut = true;
                        break;
                    }
                }
            }
            if (isCut)
            {
                List<UV> tesselatedTriangle = new List<UV>();
                int cornerIndex = i;
                int index = i + 1;
                if (index == poly.Count)
                {
                    index = 0;
                }

                for (int step = 3; step > 0; step--)
                {
                    tesselatedTriangle.Add(poly[cornerIndex]);
                    cornerIndex += 1;
                    if (cornerIndex == poly.Count)
                    {
                        cornerIndex = 0;
                    }
                }
                // The ear's middle vertex, at index i+1 wrapped, is removed, and the remainder is
                // clipped again while it has more than three points. Example: the square
                // (0,0),(1,0),(1,1),(0,1) yields the ear (0,0),(1,0),(1,1) and leaves
                // (0,0),(1,1),(0,1).
                rv.Add(tesselatedTriangle);

                List<UV> poly4 = new List<UV>();

                for (i = 0; i < poly.Count; i++)
                {
                    if (i != index)
                    {
                        poly4.Add(poly[i]);
                    }
                }
                if (poly4.Count > 3)
                {
                    rv.AddRange(triCutPolyToTriangles(poly4));
                }
                else
                {
                    rv.Add(poly4);
                }
            }

            return rv;
        }

        /// <summary>
        /// Intersects segments p1-p2 and p3-p4 by their parameters, t1 along the first and t2 along
        /// the second. With |bottom| below 1e-8 the segments count as parallel and no point is set.
        /// Example: (0,0)-(2,0) against (1,-1)-(1,1) gives bottom = 4 and t1 = t2 = 0.5, so inters
        /// = (1,0) and the result is 0.
        /// </summary>
        protected short intersect2DLines(UV p1, UV p2, UV p3, UV p4, bool fullIntersection, ref UV inters)
        {
            short retVal = 0;
            inters = null;
            double newU, newV, t1, t2, udif, vdif, bottom;
            double x21 = p2.U - p1.U;
            double x43 = p4.U - p3.U;
            double x13 = p1.U - p3.U;
            double y43 = p4.V - p3.V;
            double y21 = p2.V - p1.V;
            double y13 = p1.V - p3.V;
            bottom = y43 * x21 - x43 * y21;
            if (System.Math.Abs(bottom) < 0.00000001)
            {
                return 0; //parallel lines
            }
            t1 = (x43 * y13 - y43 * x13) / bottom;
            t2 = (x21 * y13 - y21 * x13) / bottom;
            double t1Min, t2Min, t1Max, t2Max;
            t1Min = t2Min = -0.0000000001;
            t1Max = t2Max = 1.0000000001;
            // fullIntersection accepts only strictly interior crossings and always returns 0.
            // Otherwise endpoints within 1e-10 are accepted, and such an endpoint crossing returns
            // 1.
            if (fullIntersection)
            {
                t1Min = t2Min = 0.0000000001;
                t1Max = t2Max = 0.9999999999;
            }
            if ((t1 > t1Min) && (t1 < t1Max) && (t2 > t2Min) && (t2 < t2Max))
            {
                if (fullIntersection == false)
                {
                    if (t1 < 0.0000000001 || t1 > 0.9999999999 || t2 < 0.0000000001 || t2 > 0.9999999999)
                    {
                        retVal = 1;
                    }
                }
                udif = (p2.U - p1.U) * t1;
                newU = p1.U + udif;
                vdif = (p2.V - p1.V) * t1;
                newV = p1.V + vdif;
                inters = new UV(newU, newV);
            }
            return retVal;
        }

        protected short intersect2DLines(UV p1, UV p2, UV p3, UV p4, ref UV inters)
        {
            return intersect2DLines(p1, p2, p3, p4, false, ref inters);
        }
        
        /// <summary>
        /// Winding test: adds the signed angle that each edge subtends at the point. A total of ±2π
        /// within 1e-10 means inside, and 0 means outside. Example: for the unit square and
        /// (0.5,0.5), each edge subtends π/2, for a total of 2π. A point on an edge or at a vertex
        /// returns isLineInside.
        /// </summary>
        protected bool isPointInside(UV point, List<UV> poly, bool isLineInside)
        {
            UV prevPoi, thisPoi;
            double totalAngle, distToTest;

            totalAngle = 0.0;

            for (int index = 0, count = poly.Count; index < count; index++)
            {
                thisPoi = poly[index];
                prevPoi = poly[0];
                if (index < count - 1)
                {
                    prevPoi = poly[index + 1];
                }
                // The point lies on the edge when the triangle it forms with the edge has almost
                // no area and the distances to both ends add up to the edge length.
                if (pointsArea(thisPoi, prevPoi, point) < 0.0000000001 && (distToTest = prevPoi.DistanceTo(point) + thisPoi.DistanceTo(point)) - thisPoi.DistanceTo(prevPoi) < 0.0000000001)
                {
                    return isLineInside; //Point on polygon edge - we assume inside (returning isLineInside).
                }

                if(point.DistanceTo(thisPoi) < 0.0000000001 || point.DistanceTo(prevPoi) < 0.0000000001)
                {
                    return isLineInside; //Point identical with one of the polygon points - we assume it's inside
                }

                totalAngle += angle2D(thisPoi - point, prevPoi - point);
            }
            return (System.Math.Abs(System.Math.Abs(totalAngle) - 2 * Math.PI) < 0.0000000001);
        }

        protected bool isPointInside(UV point, List<UV> poly)
        {
            return isPointInside(point, poly, true);
        }

        /// <summary>
        /// Each native face is drawn into new document elements. Groups among them are expanded to
        /// their members so that every member gets the colour in the current context's view, and
        /// then all created ids are gathered into a new group. The method returns null.
        /// </summary>
        protected unsafe Element drawAModelerBody(Body* pBody, Colors color, bool groupFaces)
        {
            List<ElementId> elemIds = new List<ElementId>();

            for (AModeler.Face* pFace = pBody->getFaces(); pFace != null; pFace = (AModeler.Face*)pFace->getNext())
            {
                drawAModelerFace(pFace, color, elemIds, groupFaces);
            }
            
            List<ElementId> ids = new List<ElementId>();

            foreach (ElementId id in elemIds)
            {
                if (id == null)
                {
                    continue;
                }
                Element elem = DrxContext.currentContext().document().GetElement(id);
                if (elem == null)
                {
                    continue;
                }
                if (elem.GetType() == typeof(Group))
                {
                    Group group = elem as Group;
                    ids.AddRange(group.GetMemberIds());
                }
                else
                {
                    ids.Add(elem.Id);
                }
            }

            if(ids.Count > 0)
            {
                DrxUtil.setElementsColor(ids, color, DrxContext.currentContext().view());
                if(elemIds.Count > 0)
                {
                    DrxContext.currentContext().document().Create.NewGroup(elemIds);
                }
            }

            return null;
        }

        /// <summary>
        /// The angle from p1 to p2 around the origin, wrapped into [-π, π]. Example: 170° to -170°
        /// gives -340° and wraps to +20°.
        /// </summary>
        private double angle2D(UV p1, UV p2)
        {
            double retVal;

            double dtheta, theta1, theta2;

            theta1 = System.Math.Atan2(p1.V, p1.U);
            theta2 = System.Math.Atan2(p2.V, p2.U);

            dtheta = theta2 - theta1;

            if(dtheta > Math.PI)
            {
                do
                {
                    dtheta -= 2 * Math.PI;
                } while (dtheta > Math.PI);
            }

            if(dtheta < -Math.PI)
            {
                do
                {
                    dtheta += 2 * Math.PI;
                } while (dtheta < -Math.PI);
            }
            retVal = dtheta;
            
            return retVal;
        }
        
        /// <summary>
        /// Unsigned triangle area, half the absolute 2D cross product. Example: (0,0),(2,0),(0,2)
        /// gives |0 - (-4)|·0.5 = 2. Any null point gives 0.
        /// </summary>
        private double pointsArea(UV p1, UV p2, UV p3)
        {
            if(p1 == null || p2 == null || p3 == null)
            {
                return 0.0;
            }
            
            double retVal;
            double b1 = (p1.U - p3.U) * (p2.V - p3.V);
            double b2 = (p2.U - p3.U) * (p1.V - p3.V);

            retVal = System.Math.Abs(b1 - b2) * 0.5;

            return retVal;
        }

        /// <summary>
        /// A point is dropped when its position on the face equals the next point's, with the last
        /// point compared to the first. The comparison is done in model space, so distinct UV
        /// values that land on the same 3D spot also collapse.
        /// </summary>
        private void removeDuplicatePoints(ref List<UV> points, Autodesk.Revit.DB.Face face)
        {
            List<UV> newPoints = new List<UV>();

            int nextInd, nCount, index;

            for (index = 0, nCount = points.Count; index < nCount; index++)
            {
                if (index == points.Count -1)//last index
                {
                    nextInd = 0;
                }
                else
                {
                    nextInd = index + 1;
                }

                if (DrxUtil.compare(face.Evaluate(points[index]), face.Evaluate(points[nextInd])) != CompareStatus.kEquals)
                {
                    newPoints.Add(points[index]);
                }
            }

            points = newPoints;
        }
        
        /// <summary>
        /// The flat list holds triangles as consecutive triples. Each round splits every triangle
        /// into four, using edge midpoints projected back onto the face, and the recursion runs
        /// iteration rounds, so the count grows by 4^iteration. Points left over beyond the last
        /// full triple are dropped.
        /// </summary>
        private List<XYZ> denseTriangleOnFace(Autodesk.Revit.DB.Face face, int iteration, List<XYZ> triangles)
        {
            if (iteration == 0)
            {
                return triangles;
            }

            List<XYZ> newTriangles = new List<XYZ>();
            int i;
            XYZ mid1, mid2, mid3;
            for (i = 2; i < triangles.Count; i += 3)
            {

                mid1 = (triangles[i - 2] + triangles[i - 1]) / 2.0;
                mid2 = (triangles[i - 2] + triangles[i]) / 2.0;
                mid3 = (triangles[i - 1] + triangles[i]) / 2.0;

                IntersectionResult res;
                if ((res = face.Project(mid1)) != null)
                {
                    if (res.XYZPoint != null)
                    {
                        mid1 = res.XYZPoint;
                    }
                }

                if ((res = face.Project(mid2)) != null)
                {
                    if (res.XYZPoint != null)
                    {
                        mid2 = res.XYZPoint;
                    }
                }

                if ((res = face.Project(mid3)) != null)
                {
                    if (res.XYZPoint != null)
                    {
                        mid3 = res.XYZPoint;
                    }
                }

                newTriangles.Add(triangles[i - 2]);
                newTriangles.Add(mid1);
                newTriangles.Add(mid2);

                newTriangles.Add(mid1);
                newTriangles.Add(triangles[i - 1]);
                newTriangles.Add(mid3);

                newTriangles.Add(mid1);
                newTriangles.Add(mid3);
                newTriangles.Add(mid2);

                newTriangles.Add(mid2);
                newTriangles.Add(mid3);
                newTriangles.Add(triangles[i]);

            }

            return denseTriangleOnFace(face, iteration - 1, newTriangles);
        }

        /// <summary>
        /// Flags an edge as a bridge when another edge in the same loop starts at the same
        /// location, with a distance equal to 0 under DrxUtilDb.compare. Edges marked missing are
        /// skipped. Faces and loop edges form circular lists, so each walk stops at null or on
        /// returning to its first element.
        /// </summary>
        unsafe private static ResultStatus setBodyBridges(Body* body)
        {
            if (body == null)
            {
                return ResultStatus.kInvalidInput;
            }
            AModeler.Edge* pEdge;
            AModeler.Face* pFace = body->getFaces();

            if (pFace == null)
            {
                return ResultStatus.kOk;
            }
            do
            {
                pEdge = pFace->getEdges();
                if (pEdge != null)
                {
                    do
                    {
                        if (pEdge->getMissing())
                        {
                            pEdge = (AModeler.Edge*)pEdge->getNext();
                        }
                        else
                        {
                            AModeler.Edge* newEdge = (AModeler.Edge*)pEdge->getNextInLoop();
                            while (newEdge != null)
                            {
                                if (newEdge == pEdge)
                                {
                                    break;
                                }
                                if (newEdge->getVertex() != null && pEdge->getVertex() != null &&
                                    DrxUtilDb.compare(((Vector3d*)newEdge->getVertex()->getPoint())->distanceTo((Vector3d*)pEdge->getVertex()->getPoint()), 0.0) == CompareStatus.kEquals)
                                {
                                    ((Entity*)pEdge)->setFlags(Entity.kBridgeFlag);
                                    break;
                                }
                                newEdge = (AModeler.Edge*)newEdge->getNextInLoop();
                            }
                            pEdge = (AModeler.Edge*)pEdge->getNext();
                        }
                    } while (pEdge != null && pEdge != pFace->getEdges());
                }
                pFace = (AModeler.Face*)pFace->getNext();
            } while (pFace != null && pFace != body->getFaces());
            return ResultStatus.kOk;
        }

        unsafe private ResultStatus setBodyBridges()
        {
            return setBodyBridges(m_Body);
        }

        /// <summary>
        /// The updater manager is asked only when the manager's body type is kBodyTypeNormal or the
        /// element belongs to one of the listed categories, two of them given as raw ids. In every
        /// other case pData stays null and kNotFound is returned. A cached entry is copied into
        /// this body through op_Assign only when its status is kUpdated and it holds a body.
        /// </summary>
        private ResultStatus getBodyFromUpdaterManager(Element pElem)
        {
            ResultStatus rs;
            DrxUpdaterElementBodyData pBodyData;
            DrxUpdaterElementData pData = null;

            if (pElem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if(DrxBodyManager.instance().BodyType == (int)BodyType.kBodyTypeNormal ||
                (pElem.Category != null && 
                (
                pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows
                || pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors 
                || pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms
                || pElem.Category.Id.IntegerValue == -2000181 
                || pElem.Category.Id.IntegerValue == -2000321
                || pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallPanels
                || pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallMullions
                ))
                )
            {
                if ((rs = DrxUpdaterManager.instance().getElementData(pElem, DrxUpdaterManager.EDataType.kElementBodyData, ref pData)) != ResultStatus.kOk)
                {
                    return ResultStatus.kNotFound;
                }
            }

            if (pData != null && pData.getUpdateStatus() == UpdateStatus.kUpdated)
            {
                pBodyData = pData as DrxUpdaterElementBodyData;
                if (pBodyData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                if (pBodyData.Body == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                op_Assign(pBodyData.Body);
                return ResultStatus.kOk;
            }
            return ResultStatus.kNotFound;
        }

        /// <summary>
        /// mbIsCylindrical stays true only while the planar faces lie in at most two distinct
        /// planes, by origin and normal, and every cylindrical face shares the first one's axis and
        /// radius vectors. A set with no faces, or only planar faces in up to two planes, also
        /// counts as cylindrical.
        /// </summary>
        void checkIsCylindrical()
        {
            PlanarFace localPlanarFace;
            CylindricalFace localCylindricalFace;
            Autodesk.Revit.DB.Plane firstPlane = null, secondPlane = null;
            
            XYZ axis = null;
            XYZ radius0 = null, radius1 = null;
            mbIsCylindrical = true;
            mbHasCylindricalFaces = false;
            foreach (Autodesk.Revit.DB.Face localFace in mFaces)
            {
                if (localFace == null)
                {
                    continue;
                }
                if (localFace.GetType() == typeof(PlanarFace) && mbIsCylindrical )
                {
                    localPlanarFace = localFace as PlanarFace;
                    if (localPlanarFace == null)
                    {
                        continue;
                    }
                    if (firstPlane == null)
                    {
                        firstPlane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(localPlanarFace.FaceNormal, localPlanarFace.Origin);
                    }
                    else if (DrxUtil.compare(firstPlane.Origin, localPlanarFace.Origin) != CompareStatus.kEquals ||
                        DrxUtil.compare(firstPlane.Normal, localPlanarFace.FaceNormal) != CompareStatus.kEquals)
                    {
                        if (secondPlane == null)
                        {
                            secondPlane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(localPlanarFace.FaceNormal, localPlanarFace.Origin);
                        }
                        else if (DrxUtil.compare(secondPlane.Origin, localPlanarFace.Origin) != CompareStatus.kEquals ||
                            DrxUtil.compare(secondPlane.Normal, localPlanarFace.FaceNormal) != CompareStatus.kEquals)
                        {
                            mbIsCylindrical = false;
                        }
                    }
                }
                else if (localFace.GetType() == typeof(CylindricalFace))
                {
                    mbHasCylindricalFaces = true;
                    if (mbIsCylindrical != true)
                    {
                        // Once the shape is ruled out, the first cylindrical face ends the scan,
                        // because mbHasCylindricalFaces is already true.
                        break;
                    }
                    localCylindricalFace = localFace as CylindricalFace;
                    if (localCylindricalFace == null)
                    {
                        continue;
                    }
                    if (axis != null)
                    {
                        if (DrxUtil.compare(axis, localCylindricalFace.Axis) != CompareStatus.kEquals ||
                            DrxUtil.compare(radius0, localCylindricalFace.get_Radius(0)) != CompareStatus.kEquals ||
                            DrxUtil.compare(radius1, localCylindricalFace.get_Radius(1)) != CompareStatus.kEquals)
                        {
                            mbIsCylindrical = false;
                        }
                    }
                    else
                    {
                        axis = localCylindricalFace.Axis;
                        radius0 = localCylindricalFace.get_Radius(0);
                        radius1 = localCylindricalFace.get_Radius(1);
                    }
                }
            }

            if (firstPlane != null)
            {
                firstPlane.Dispose();
            }
            if (secondPlane != null)
            {
                secondPlane.Dispose();
            }
        }
        
        /// <summary>
        /// Panels and mullions always need the transform, and other family instances or structural
        /// columns need it by default. For the columns, structural framing and raw-id categories,
        /// the default is replaced: the result is true only if some GeometryInstance has symbol
        /// geometry that yields at least one object. A null element gives false.
        /// </summary>
        public static bool getApplyTransform(Element pElem, GeometryObject geometry)
        {
            GeometryElement geoElem;
            IEnumerator<GeometryObject> itrObject;

            bool retVal = false;

            if (pElem == null)
            {
                return false;
            }
            if (pElem.GetType() == typeof(Panel) || pElem.GetType() == typeof(Mullion))
            {
                return true;
            }
            if (pElem.GetType() == typeof(FamilyInstance) || (pElem.Category != null && pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns))
            {
                retVal = true;
            }

            if (pElem.Category != null && (pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns
                || pElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming
                || pElem.Category.Id.IntegerValue == -2001327
                ))
            {
                geoElem = geometry as GeometryElement;
                retVal = false;

                if (geoElem == null)
                {
                    return false;
                }

                itrObject = geoElem.GetEnumerator();
                if (itrObject == null)
                {
                    return false;
                }

                while (itrObject.MoveNext())
                {
                    GeometryInstance localInstance = itrObject.Current as GeometryInstance;
                    GeometryElement symGeo;
                    IEnumerator<GeometryObject> itrSymObj;

                    if (localInstance != null && localInstance.SymbolGeometry != null)
                    {
                        symGeo = localInstance.SymbolGeometry;
                        if (symGeo != null)
                        {
                            itrSymObj = symGeo.GetEnumerator();
                            if (itrSymObj != null && itrSymObj.MoveNext())
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A panel returns its own transform. A mullion takes the transform of the last valid
        /// GeometryInstance in the geometry. For a family instance that has a location point or
        /// curve (the curve evaluated at its normalised midpoint), the last valid GeometryInstance
        /// transform is taken, and null geometry then returns null. The location point only decides
        /// whether this scan runs.
        /// </summary>
        static public Transform getTransform(Element pElem, GeometryElement geometry)
        {
            Transform pTransform;
            pTransform = null;
            XYZ aPoint = null;
            GeometryInstance instance;
            GeometryInstance instance2;
            IEnumerator<GeometryObject> itrGeometryObj;
            IEnumerator<GeometryObject> itrtrGeometryObj;

            if (pElem == null)
            {
                return null;
            }
            if (pElem.GetType() == typeof(Panel))
            {
                return (pElem as Panel).Transform;
            }
            if (pElem.GetType() == typeof(Mullion))
            {
                if (geometry == null)
                {
                    return null;
                }
                itrGeometryObj = geometry.GetEnumerator();
                if (itrGeometryObj == null)
                {
                    return null;
                }

                if (itrGeometryObj.MoveNext())
                {
                    while (true)
                    {
                        instance = itrGeometryObj.Current as GeometryInstance;
                        if (instance != null && DrxGeometryUtils.isGeometryInstanceValid(instance))
                        {
                            pTransform = instance.Transform;
                        }
                        if (!itrGeometryObj.MoveNext())
                        {
                            break;
                        }
                    }
                }
            }

            if(pElem.Location != null)
            {
                if (pElem.Location.GetType() == typeof(LocationCurve))
                {
                    Curve curve = (pElem.Location as LocationCurve).Curve;
                    if (curve != null)
                    {
                        aPoint = curve.Evaluate(0.5, true);
                    }
                }
                else if (pElem.Location.GetType() == typeof(LocationPoint))
                {
                    LocationPoint locPoints = pElem.Location as LocationPoint;
                    if (locPoints != null)
                    {
                        aPoint = locPoints.Point;
                    }
                }
            }

            if (aPoint != null && pElem as FamilyInstance != null)
            {
                if (geometry == null)
                {
                    return null;
                }

                itrtrGeometryObj = geometry.GetEnumerator();
                if (itrtrGeometryObj == null)
                {
                    return null;
                }

                if (itrtrGeometryObj.MoveNext())
                {
                    while (true)
                    {
                        instance2 = itrtrGeometryObj.Current as GeometryInstance;
                        if (instance2 != null && DrxGeometryUtils.isGeometryInstanceValid(instance2))
                        {
                            pTransform = instance2.Transform;
                        }
                        if (!itrtrGeometryObj.MoveNext())
                        {
                            break;
                        }
                    }
                }
            }

            return pTransform;
        }

        /// <summary>
        /// Runs releaseBody, then disposes the faces and the bounding box. The nested finally
        /// blocks make the later disposals run even when an earlier one throws. The attribute lets
        /// handlers in this method see corrupted-state exceptions raised in native code.
        /// Dispose(false) does nothing.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseBody();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)mFaces).Dispose();
                    }
                    finally
                    {
                        ((IDisposable)mBoundingBox).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Finalization is suppressed because the managed path has already released the native
        /// body.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
