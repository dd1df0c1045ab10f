using Jalranix.DrxEnums;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// A class that holds data relating to at most two faces that a material body is touching, including their geometry and locations relative to each other.
    /// </summary>
    public partial class DrxBodyTouchData : IComparable, IDisposable
    {
        private Plane mPlane;
        private unsafe AModeler.Plane * mAPlane;
        private XYZ mCentroid;
        private XYZ mPlanePoint;
        private XYZ mPlaneDirection;
        private readonly CurveArrArray mCurves = new CurveArrArray();
        private readonly CurveArrArray mCurves1 = new CurveArrArray();
        private readonly DrxArray mFaceGeometry1 = new DrxArray();
        private DrxGeometry.DrxGeProfile mProfile;
        private Transform mTransform;
        private double mdProjectedElevation;
        private bool mbCurves1TakeFromCurveArray;

        /// <summary>
        /// Orders by the plane point: X, then Y, then Z. Data without a plane point never compare
        /// equal.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            DrxBodyTouchData other = obj as DrxBodyTouchData;
            if (other == null)
            {
                return 1;
            }
            if (mPlanePoint == null || other.mPlanePoint == null)
            {
                return -1;
            }
            int result = mPlanePoint.X.CompareTo(other.mPlanePoint.X);
            if (result == 0)
            {
                result = mPlanePoint.Y.CompareTo(other.mPlanePoint.Y);
            }
            if (result == 0)
            {
                result = mPlanePoint.Z.CompareTo(other.mPlanePoint.Z);
            }
            return result;
        }

        /// <summary>
        /// Destructor for a DrxBodyTouchData object.
        /// </summary>
        private unsafe void releaseResources()
        {
            // The native plane is freed before any managed member is released, and the field is
            // set to null so a second call does nothing.
            if (mAPlane != null)
            {
                Module1.delete(mAPlane, 32UL);
                mAPlane = null;
            }

            if (mPlane != null)
            {
                mPlane.Dispose();
                mPlane = null;
            }

            if (mPlanePoint != null)
            {
                // XYZ is only disposed when the runtime type implements IDisposable; the reference
                // is cleared either way.
                if (mPlanePoint is IDisposable obj)
                {
                    obj.Dispose();
                }

                mPlanePoint = null;
            }

            if (mProfile != null)
            {
                mProfile.Dispose();
                mProfile = null;
            }

            if (mTransform != null)
            {
                mTransform.Dispose();
                mTransform = null;
            }

            if (mPlaneDirection != null)
            {
                if (mPlaneDirection is IDisposable obj)
                {
                    obj.Dispose();
                }

                mPlaneDirection = null;
            }
            // mCurves and mCurves1 are readonly, so they are cleared through a local object
            // reference; the Dispose overload disposes them afterwards.
            object curves = mCurves;
            DrxUtil.clearObject(ref curves);
            curves = mCurves1;
            DrxUtil.clearObject(ref curves);
        }
        
        /// <summary>
        /// Tests if the location curve of an element crosses the plane of a profile ( wall with profile ).
        /// </summary>
        /// <param name="elem"> The element. </param>
        /// <param name="bInterfere"> True if the element location curve is not parallel to the direction of the face plane. </param>
        /// <returns> The status of the operation. </returns>
        public ResultStatus interfereWithElement( Element elem, ref bool bInterfere )
        {
            using (DrxTolerance tol = new DrxTolerance( 0.001 ))
            {
                // check input
                if ( elem == null )
                    return ResultStatus.kInvalidInput;
                if ( mProfile == null )
                    return ResultStatus.kInvalidInput;
                // Only vertical faces (normal with zero Z) are handled, because the test compares
                // against the horizontal plane direction.
                if ( !DrxUtilDb.isEqual( mPlane.Normal.Z, 0.0 ) )
                    return ResultStatus.kNotImplementedYet;
                if ( mTransform == null )
                    return ResultStatus.kInvalidInput;

                // get element
                LocationCurve wallLocationCurve = elem.Location as LocationCurve;
                if ( wallLocationCurve == null )
                    return ResultStatus.kInvalidInput;
                if ( wallLocationCurve.Curve == null )
                    return ResultStatus.kInvalidInput;

                // find a point that is in the profile
                UV point = mProfile.pointInsideProfile();
                if ( point == null )
                    return ResultStatus.kInvalidInput;

                // the point is now projected on the plane of the face
                if ( mPlane == null )
                    return ResultStatus.kInvalidInput;
                // The point found in the flat profile is lifted to the elevation the profile was
                // projected at, then mapped back by the inverse transform into model space.
                XYZ xyz = new XYZ( point.U, point.V, mdProjectedElevation );
                if ( xyz == null )
                    return ResultStatus.kInvalidInput;

                // mTransform rotates face geometry into the XY plane, so its inverse undoes that
                // rotation.
                xyz = mTransform.Inverse.OfPoint( xyz );
                if ( xyz == null )
                    return ResultStatus.kInvalidInput;

                // project that point on the wall location line
                IntersectionResult intersectionResult = wallLocationCurve.Curve.Project( xyz );
                if ( intersectionResult == null )
                    return ResultStatus.kInvalidInput;


                // compute the derivative at that point along the wall location line
                Transform transform = wallLocationCurve.Curve.ComputeDerivatives( intersectionResult.Parameter, false );
                if ( transform == null )
                    return ResultStatus.kInvalidInput;

                // test if the curve is not parallel to the direction of the face plane
                double dAngle = transform.BasisX.AngleTo( mPlaneDirection );

                // bInterfere is only written on success; every early return leaves the caller's
                // value unchanged.
                bInterfere = !DrxUtilDb.isEqual( dAngle, 0.0 ) && !DrxUtilDb.isEqual( dAngle, Math.PI );

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Tests if this DrxBodyTouchData lies on a body, by checking that the start point of every profile segment is close to the body.
        /// </summary>
        /// <param name="body"> The body to test for interference with. </param>
        /// <param name="bInterfere"> True if this data is interfering with the body. </param>
        /// <returns> The status of the operation. </returns>
        public ResultStatus interfereWithBody( DrxBody body, ref bool bInterfere )
        {
            using (CurveArrArray curveArrArray1 = new CurveArrArray())
            {
                if (body == null)
                    return ResultStatus.kInvalidInput;
                // The profile is stored flat at Z = 0, so each point is first raised to
                // mdProjectedElevation and only then rotated back with the inverse of mTransform.
                Transform transform = Transform.CreateTranslation(new XYZ(0.0, 0.0, mdProjectedElevation));
                if (transform == null)
                    return ResultStatus.kInvalidInput;
                DrxGeometry.DrxGeProfile profile = mProfile;
                if (profile == null)
                    return ResultStatus.kInvalidInput;
                if (mTransform == null)
                    return ResultStatus.kInvalidInput;
                for (int index = 0; index < profile.RingCount; ++index)
                {
                    DrxGeometry.DrxGeRing drxGeRing = profile[index];
                    if (drxGeRing  != null)
                    {
                        for (int i = 0; i < drxGeRing.SegmentCount; ++i)
                        {
                            Curve curve = drxGeRing.get_Segment(i);
                            if (curve != null)
                            {
                                XYZ endPoint = curve.GetEndPoint(0);
                                if (endPoint != null)
                                {
                                    endPoint = transform.OfPoint(endPoint);
                                    if (endPoint != null)
                                    {
                                        endPoint = mTransform.Inverse.OfPoint(endPoint);
                                        if (endPoint != null)
                                        {
                                            XYZ xyz = body.closestPointOnBody(endPoint);
                                            // A single segment start more than 0.15 from the body
                                            // is enough to report no interference; a null closest
                                            // point is not treated as a miss.
                                            if (xyz != null && DrxUtilDb.isBigger(endPoint.DistanceTo(xyz), 0.15))
                                            {
                                                bInterfere = false;
                                                return ResultStatus.kOk;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when every checked start point lies within 0.15 of the body,
                // including the case where the profile has no rings or segments.
                bInterfere = true;
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Displays a profile in the model by using different methods depending on the status of drawHatch.
        /// </summary>
        /// <param name="drawHatch"> True to draw the profile with hatch, false without hatch. </param>
        /// <param name="elemIdList"> An optional list of element IDs. </param>
        public void displayProfile([MarshalAs(UnmanagedType.U1)] bool drawHatch, List<ElementId> elemIdList)
        {
            DrxGeometry.DrxGeProfile profile1 = mProfile;
            if ( profile1 != null)
            {
                for (int i = 0; i < profile1.RingCount; ++i)
                {
                    DrxGeometry.DrxGeRing drxGeRing = profile1[i];
                    // Void rings are holes and are not drawn.
                    if (drxGeRing  != null && !drxGeRing .IsVoid)
                    {
                        // The global length tolerance is switched off while model curves are
                        // created and then restored to its prior value, so short segments are not
                        // dropped; an exception in createModelCurves would leave it switched off.
                        bool lengthTolerance = DrxGeometry.DrxGeRing.getUseGlobalLengthTolerance();
                        DrxGeometry.DrxGeRing.setUseGlobalLengthTolerance(false);
                        Transform transform = Transform.Identity;
                        if (mTransform != null)
                        {
                            transform = mTransform.Inverse;
                        }
                        drxGeRing .createModelCurves(mPlanePoint, mPlane.Normal, transform, drawHatch, null, elemIdList);
                        DrxGeometry.DrxGeRing.setUseGlobalLengthTolerance(lengthTolerance);
                    }
                }
                // The document is regenerated once after all rings are drawn, rather than once per
                // ring.
                DrxContext.currentContext().document().Regenerate();
            }
        }

        /// <summary>
        /// Displays the profile that this data comprises in the model.
        /// </summary>
        /// <param name="elemIdList"> An optional list of element IDs. </param>
        public void displayProfile( List<ElementId> elemIdList )
        {
            displayProfile(true, elemIdList);
        }

        /// <summary>
        /// Populates a CurveArrArray with the 3D curves that make up this data.
        /// </summary>
        /// <param name="curves"> The CurveArrArray to populate. </param>
        /// <returns> The status of the operation. </returns>
        public ResultStatus get3DCurves( CurveArrArray curves )
        {
            // check input parms
            if ( curves == null )
                return ResultStatus.kInvalidInput;

            // The curves are appended to whatever the caller passed in, so any existing content is
            // transformed as well; mProfile and mTransform must be set before this call.
            mProfile.getCurves( curves );
            if (curves.Size == 0)
                return ResultStatus.kNotSet;
            // Same order as in interfereWithBody: raise to the projected elevation first, then
            // undo the rotation into the XY plane.
            Transform transform = Transform.CreateTranslation(new XYZ(0.0, 0.0, mdProjectedElevation));
            DrxGeometryUtils.transformCurves(curves, transform);
            return DrxGeometryUtils.transformCurves( curves, mTransform.Inverse );
        }

        /// <summary>
        /// Adds a DrxBodyTouchData object to an array if an object with an equivalent profile does not exist already, keeping
        /// the array a sorted unique collection.
        /// </summary>
        /// <param name="data"> The DrxBodyTouchData object to add. </param>
        /// <param name="arr"> The array to add the object to. </param>
        /// <returns> The status of the operation. </returns>
        public static ResultStatus addBodyTouchData( DrxBodyTouchData data, DrxArray arr )
        {
            ResultStatus status = ResultStatus.kOk;
            int index = -1;
            
            // check input parms
            if ( data == null )
                return ResultStatus.kInvalidInput;
            if ( arr == null )
                return ResultStatus.kInvalidInput;

            // check for a data that is already in this collection
            if ( arr.find( data, ref index ) )
            {
                // this body touch data is already in the array
                // add this profile to it
                DrxBodyTouchData dstData = arr.getAt(index) as DrxBodyTouchData;
                if (dstData == null)
                    return ResultStatus.kInvalidInput;
                // The union is built before the old profile is disposed; if the union fails the
                // existing profile is left intact and data is not added.
                var profile = dstData.mProfile.unionWith(data.mProfile);
                if (profile == null)
                    return ResultStatus.kInvalidInput;
                DrxGeometry.DrxGeProfile old = dstData.mProfile;
                if (old != null)
                {
                    old.Dispose();
                    dstData.mProfile = null;
                }
                // When data matched an existing entry, data itself is not stored in arr, and the
                // caller still owns it.
                dstData.mProfile = profile;
            }
            else
            {
                // we don't have the info
                status = arr.add(data);
            }
            return status;
        }

        /// <summary>
        /// Calculates the length of this data by bounding the data in a bounding box to find the longest side.
        /// </summary>
        /// <returns> The length. </returns>
        public double getLength()
        {
            double dLength = 0.0;
            using (DrxGeometry.DrxCurveVectorBox crvBox = new DrxGeometry.DrxCurveVectorBox())
            {
                if ( mPlane == null )
                    return 0.0;

                // The box X axis is the plane direction and Y lies in the face, so RangeX is the
                // extent along the horizontal direction of the face.
                crvBox.init( mPlanePoint, mPlaneDirection, mPlaneDirection.CrossProduct(mPlane.Normal) );
                crvBox.add( this );
                // For example, a face whose outline spans from 2.0 to 7.5 along mPlaneDirection
                // gives a length of 5.5.
                dLength = crvBox.RangeX.Distance;
            }
            return dLength;
        }

        /// <summary>
        /// Calculates the length of an array of DrxBodyTouchData by bounding the data in a bounding box to find the longest side.
        /// </summary>
        /// <param name="bodyTouchDataArray"> The DrxBodyTouchData array to find the length from. </param>
        /// <returns> The length. </returns>
        public static double getLength( DrxArray bodyTouchDataArray )
        {
            double dLength = 0.0;

            using (DrxGeometry.DrxCurveVectorBox crvBox = new DrxGeometry.DrxCurveVectorBox())
            {
                if ( bodyTouchDataArray == null )
                    return 0.0;

                // The lengths of all entries are summed, so overlapping entries count twice.
                for ( int index = bodyTouchDataArray.size() - 1; index >= 0; --index ) 
                {
                    DrxBodyTouchData data = bodyTouchDataArray.getAt(index) as DrxBodyTouchData;
                    if (data != null)
                    dLength += data.getLength();
                }
            }
            return dLength;
        }

        /// <summary>
        /// Collects the faces of a collection of curve arrays into DrxBodyTouchData, projects each of them onto its plane
        /// and appends the 3D curves of the resulting profiles to the collection.
        /// </summary>
        /// <param name="curveArrArray"> The collection of CurveArrays to search through for touching profiles. </param>
        /// <returns> The status of the operation. </returns>
        public static ResultStatus getTouchingProfiles( CurveArrArray curveArrArray )
        {
            DrxArray arr = null;
            CurveArrArray profileCurves = null;
            ResultStatus status = ResultStatus.kOk;

            // check input parameters
            // return if curveArrArray is invalid - the output is the same as the input
            if ( curveArrArray == null)
                return ResultStatus.kInvalidInput;

            using (arr = new DrxArray())
            {
                // Each CurveArray becomes a face; addFace merges faces that compare equal into one
                // entry of arr. Only the status of the last addFace call is kept.
                arr.removeAll();

                // go through the curve array and add it all to a DrxArray
                foreach (CurveArray curveArray in curveArrArray)
                {
                    if (curveArray == null)
                        continue;
                    
                    status = addFace(curveArray, arr, false, false);
                }

                using (DrxBodyTouchDataOptions options = new DrxBodyTouchDataOptions())
                {
                    double dProjectedElevation = 0.0;

                    // temporary storage for curves
                    using (profileCurves = new CurveArrArray())
                    {
                        // The input collection is emptied here and refilled below with the
                        // projected 3D curves, so on return it holds the output rather than the
                        // input.
                        object input = curveArrArray;
                        DrxUtil.clearObject(ref input);

                        // process info for all matching faces, and combine bounddaries of the ones with multiple faces
                        // iterate backwards to avoid index issues
                        for ( int i = arr.size()-1; i >= 0; --i )
                        {
                            DrxBodyTouchData pData = arr.getAt(i) as DrxBodyTouchData;
                            if (pData != null)
                            {
                                XYZ planePlanePoint = null;

                                DrxTolerance normalTolerance = new DrxTolerance(0.0001);
                                using (normalTolerance)
                                {
                                    if ( pData.mPlane == null )
                                        continue;

                                    // The transform is reset to identity so that a face which
                                    // needs no rotation never keeps a rotation from an earlier
                                    // pass.
                                    pData.mTransform = Transform.Identity;

                                    // we need a transform matrix
                                    double dAngle = (double)XYZ.BasisZ.AngleTo( pData.mPlane.Normal );

                                    // A vertical face uses its line of intersection with the XY
                                    // plane as direction; a horizontal face uses X. Inclined faces
                                    // leave mPlaneDirection as it was.
                                    if ( DrxUtilDb.isEqual( pData.mPlane.Normal.Z, 0.0 ) )
                                    {
                                        // find the line of intersection of the plane of the face and the XY plane
                                        Plane plane = Plane.CreateByNormalAndOrigin( XYZ.BasisZ, XYZ.Zero );
                                        pData.mPlaneDirection = DrxBody.getPlanesIntersectionVector( pData.mPlane, plane, ref planePlanePoint );
                                    }
                                    else if ( DrxUtilDb.isEqual( Math.Abs( (double)pData.mPlane.Normal.Z ), 1.0 ) )
                                    {
                                        // top or bottom plane is perpendicular on x
                                        pData.mPlaneDirection = XYZ.BasisX;
                                    }

                                    // Faces that already lie parallel to XY (angle 0 or PI) are
                                    // not rotated; a zero direction vector cannot serve as a
                                    // rotation axis.
                                    if ( !DrxUtilDb.isEqual( dAngle, 0.0 ) && !DrxUtilDb.isEqual( dAngle, Math.PI ) )
                                    {
                                        if ( DrxUtil.compare(pData.mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals)
                                        {
                                            // rotate about the plane direction, so that the profile is aligned with the X-Y plane
                                            pData.mTransform = Transform.CreateRotationAtPoint(pData.mPlaneDirection, dAngle, XYZ.Zero);
                                        }
                                    }

                                    // determine projected elevation. as all curves of all profiles are coplanar, one of the end points is representative.
                                    if (pData.mCurves1.Size > 0 
                                        && pData.mCurves1[0].Size > 0
                                        && pData.mCurves1[0][0] != null)
                                    {
                                        pData.mdProjectedElevation = pData.mTransform.OfPoint(pData.mCurves1[0][0].GetEndPoint(0)).Z;
                                    }

                                    // This overload returns NotImplemented unless
                                    // mbCurves1TakeFromCurveArray is set, and its status is not
                                    // checked here.
                                    pData.getProjectedGeometry(ref dProjectedElevation, ref pData.mProfile);

                                    var mProfile = pData.mProfile;
                                    if (mProfile != null)
                                    {
                                        mProfile.makeAllExteriorRingsNonVoid();
                                    
                                        // if the profile is self-intersecting and that is not by duplicating volume,
                                        // create a profile which encapsulates the original self-intersecting profile.
                                        // the original profile is however sufficient for B-R calculations.
                                        if (pData.mProfile.isSelfIntersecting())
                                        {
                                            pData.mProfile.validateSelfIntersecting2();
                                        }
                                    }

                                    // set the values for the curve array
                                    if (pData.mProfile == null)
                                        continue;
                                    status = pData.get3DCurves(profileCurves);
                                    foreach (CurveArray curveArray in profileCurves)
                                    {
                                        if (curveArray == null)
                                            continue;
                                        curveArrArray.Append(curveArray);
                                    }
                                    profileCurves.Clear();
                                }
                            }
                        }


                        //remove references
                        object obj = arr;
                        DrxUtil.clearObject( ref obj );
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// A boolean which represents if there are two faces associated with this DrxBodyTouchData.
        /// </summary>
        public bool BothBodyHaveFaces
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => mCurves.Size > 0 && mCurves1.Size > 0;
        }

        /// <summary>
        /// The Plane of the faces of the body.
        /// </summary>
        public Plane Plane
        {
            get { return mPlane; }
            set { mPlane = value; }
        }
        
        /// <summary>
        /// A point on the plane of the faces of the body.
        /// </summary>
        public XYZ PlanePoint
        {
            get { return mPlanePoint; }
            set { mPlanePoint = value; }
        }

        /// <summary>
        /// A direction vector of the plane of the faces of the body.
        /// </summary>
        public XYZ PlaneDirection
        {
            get { return mPlaneDirection; }
            set { mPlaneDirection = value; }
        }

        /// <summary>
        /// The projected elevation of the plane of the faces of the body.
        /// </summary>
        public double ProjectedElevation
        {
            get { return mdProjectedElevation; }
            set { mdProjectedElevation = value; }
        }

        /// <summary>
        /// A CurveArrArray of 3D curves along the faces of the body ( read-only ).
        /// </summary>
        public CurveArrArray Curves { get { return mCurves; } }
        /// <summary>
        /// A CurveArrArray of 3D curves along the faces of the body ( read-only).
        /// </summary>
        public CurveArrArray Curves1 { get { return mCurves1; } }
        
        /// <summary>
        /// The calculated profile.
        /// </summary>
        public DrxGeometry.DrxGeProfile Profile
        {
            get { return mProfile; }
            set { mProfile = value; }
        }
        /// <summary>
        /// The transform associated with the plane of the faces of the body ( read-only ).
        /// </summary>
        public Transform Transform { get { return mTransform; } }

        /// <summary>
        /// Calculates the profile of this DrxBodyTouchData.
        /// </summary>
        /// <param name="computeMode"> An enum that states the way in which the profile will be calculated. </param>
        /// <param name="prof1"> The profile of the opposite faces. </param>
        /// <param name="prof"> The profile of the faces. </param>
        /// <returns> The status of the operation. </returns>
        private ResultStatus processFace(BodyTouchComputeMode computeMode, ref DrxGeometry.DrxGeProfile prof1, ref DrxGeometry.DrxGeProfile prof) 
        {
            // check input parms
            using (DrxTolerance normalTolerance = new DrxTolerance(0.0001))
            {
                if ( mPlane == null )
                    return ResultStatus.kInvalidInput;

                mTransform = Transform.Identity;
                // The angle between the face normal and Z falls in 0..PI: 0 faces up, PI faces
                // down, PI/2 is vertical. 3*PI/2 is therefore never matched.
                double angle = XYZ.BasisZ.AngleTo( mPlane.Normal );

                // skip horizontal faces if requested
                if ((computeMode & BodyTouchComputeMode.kIgnoreHorizontal) != 0 &&
                    (DrxUtilDb.isEqual( angle, 0.0)   ||	DrxUtilDb.isEqual( angle, Math.PI)))
                {
                    return ResultStatus.kNotImplementable;
                }

                // skip vertical faces if requested
                if ((computeMode & BodyTouchComputeMode.kIgnoreVertical) != 0 && 
                    (DrxUtilDb.isEqual( angle, Math.PI/2.0) 
                    || DrxUtilDb.isEqual( angle, 3.0*Math.PI/2.0) ))
                    return ResultStatus.kNotImplementable;

                // skip faces that do not face downwards if requested
                if ((computeMode & (BodyTouchComputeMode.kGetDownFaces | BodyTouchComputeMode.kIgnoreUpFaces)) != 0 && 
                    (DrxUtilDb.isSmaller( angle, Math.PI/2.0) || DrxUtilDb.isEqual( angle, Math.PI/2.0)))
                    return ResultStatus.kNotImplementable;

                if ( DrxUtilDb.isEqual( mPlane.Normal.Z, 0.0 ) )
                {
                    // find the line of intersection of the plane of the face and the XY plane
                    Plane XYPlane = Plane.CreateByNormalAndOrigin( XYZ.BasisZ, XYZ.Zero );
                    if ( XYPlane == null )
                        return ResultStatus.kInvalidInput;
                    XYZ planePoint = null;
                    mPlaneDirection = DrxBody.getPlanesIntersectionVector( mPlane, XYPlane, ref planePoint );
                }
                else if ( DrxUtilDb.isEqual( Math.Abs( (double) mPlane.Normal.Z ), 1.0 ) )
                {
                    // top or bottom plane is perpendicular on x
                    mPlaneDirection = XYZ.BasisX;
                }
                else
                {
                    // all inclined faces fit in here
                    XYZ normal = new XYZ( mPlane.Normal.X, mPlane.Normal.Y, 0.0 ) ;
                    mPlaneDirection = normal;
                    mPlaneDirection = normal.Normalize();
                    mPlaneDirection = mPlaneDirection.CrossProduct( XYZ.BasisZ );
                }

                if ( !DrxUtilDb.isEqual( angle, 0.0 ) && !DrxUtilDb.isEqual( angle, Math.PI ) )
                {
                    if (DrxUtil.compare(mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals)
                    {
                        // rotate about the plane direction, so that the profile is aligned with the X-Y plane
                        mTransform = Transform.CreateRotationAtPoint(mPlaneDirection, angle, XYZ.Zero);
                    }
                }
                // mPlanePoint is set from the first face before rotation; it is replaced below by
                // the lower of the two faces.
                DrxGeometryUtils.getProfileElevation( mCurves, ref mPlanePoint);
                if ( mPlanePoint == null )
                    return ResultStatus.kInvalidInput;
                
                // The order of the steps matters: loops are built from model-space curves, then
                // rotated flat, then overlapping segments are cut, and only then is the profile
                // made.
                DrxGeometryUtils.getCurveLoops( mCurves, true );

                DrxGeometryUtils.transformCurves( mCurves, mTransform );

                DrxGeometryUtils.cutOverlapingSegmentsFromCurves( mCurves );

                DrxGeometry.DrxGeProfile profile = DrxGeometry.DrxGeProfile.createFromCurves( mCurves );
                prof = profile;
                if ( profile == null )
                    return ResultStatus.kInvalidInput;

                // In kIgnoreUpFaces mode the opposite faces are ignored, and ownership of the
                // profile passes to mProfile, so prof is cleared to stop the caller from disposing
                // it.
                if ((computeMode & BodyTouchComputeMode.kIgnoreUpFaces) != 0)
                {
                    // the outer rings profiles must not be void
                    // so make sure we have no void exterior rings
                    profile.makeAllExteriorRingsNonVoid();

                    mProfile = prof;
                    prof = null;
                    return ResultStatus.kOk;
                }

                XYZ wallPoint = null;
                DrxGeometryUtils.getProfileElevation( mCurves1, ref wallPoint);
                if ( wallPoint == null )
                    return ResultStatus.kInvalidInput;

                // record common 
                if (DrxUtilDb.isSmaller( wallPoint.Z, mPlanePoint.Z) ) 
                {
                    // pick the bottom 
                    mPlanePoint = wallPoint;
                }

                // process the opposite set
                if (mbCurves1TakeFromCurveArray)
                {
                    //get the profile from the curvearray directly
                    var z = mCurves[0][0].GetEndPoint(0).Z;
                    getProjectedGeometry(ref z, ref prof1);
                }
                else
                {
                    DrxGeometryUtils.getCurveLoops( mCurves1, true );

                    DrxGeometryUtils.transformCurves( mCurves1, mTransform );

                    DrxGeometryUtils.cutOverlapingSegmentsFromCurves( mCurves1 );

                    prof1 = DrxGeometry.DrxGeProfile.createFromCurves( mCurves1 );
                }


                if ( prof1 == null )
                    return ResultStatus.kInvalidInput;

                prof.makeAllExteriorRingsNonVoid();

                // if the profile is self-intersecting and that is not by duplicating volume,
                // create a profile which encapsulates the original self-intersecting profile.
                // the original profile is however sufficient for B-R calculations.
                if (prof.isSelfIntersecting())
                {
                    prof.validateSelfIntersecting2();
                }

                prof1.makeAllExteriorRingsNonVoid();

                if (prof1.isSelfIntersecting())
                {
                    prof1.validateSelfIntersecting2();
                }

                // do the intersect of A&B and set intersect to mProfile
                mProfile = prof.intersectWith( prof1);
                using (DrxTolerance areaTolerance = new DrxTolerance(0.001))
                {
                    if (mProfile == null)
                    {
                        // When the intersection fails, two single-ring profiles with equal area
                        // (within 0.001) and equal centroids are treated as the same outline, and
                        // their union is tried instead.
                        if (DrxUtilDb.isEqual(prof.Area, prof1.Area) && prof.RingCount == 1 && prof1.RingCount == 1)
                        {
                            // area's are equal, make sure the centroids are equal
                            if (DrxUtilDb.isEqual(prof[0].Centroid.DistanceTo(prof1[0].Centroid), 0.0))
                            {
                                // try union
                                DrxGeometry.DrxGeProfile unitedProfile = prof.unionWith(prof1);
                                mProfile = unitedProfile;
                                // A union whose area differs from the face means the outlines were
                                // not really identical, so it is discarded and the method returns
                                // NotApplicable.
                                if (unitedProfile != null && !DrxUtilDb.isEqual(mProfile.Area, prof.Area))
                                {
                                    // the union differs from the face, discard it
                                    if (mProfile != null)
                                    {
                                        mProfile.Dispose();
                                        mProfile = null;
                                    }
                                }
                            }
                        }
                    }
                }

                // otherwise return failure
                if (mProfile == null)
                    return ResultStatus.kNotImplementable;

                if (mCurves.Size > 0 
                    && mCurves[0].Size > 0 
                    && mCurves[0][0] != null)
                {
                    // The elevation is read from mCurves after they were rotated flat, so this is
                    // the Z of the flattened profile.
                    mdProjectedElevation = mCurves[0][0].GetEndPoint(0).Z;
                }

                mProfile.makeAllExteriorRingsNonVoid();

                if ((computeMode & BodyTouchComputeMode.kGetOuterContour) != 0)
                {
                    //we are only interested in the outer contour; throw away the voids - they should be present in both planes anyway
                    DrxGeometry.DrxGeProfile outerIntersectContour = mProfile.getOuterContour();
                    if (outerIntersectContour == null)
                        return ResultStatus.kNotImplementable;

                    if (mProfile != null)
                    {
                        mProfile.Dispose();
                        mProfile = null;
                    }

                    mProfile = outerIntersectContour;
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Calculates the profile of this DrxBodyTouchData.
        /// </summary>
        /// <param name="computeMode"> An enum that states the way in which the profile will be calculated. </param>
        /// <returns> The status of the operation. </returns>
        public ResultStatus processFace(BodyTouchComputeMode computeMode)
        {
            DrxGeometry.DrxGeProfile originalGeom = null;
            DrxGeometry.DrxGeProfile profile1 = null;
            // The public overload owns the intermediate profiles: whatever is not stored in
            // mProfile is disposed here, whether the call succeeded or not.
            var ret = processFace(computeMode, ref originalGeom, ref profile1);
            if (profile1 != null)
            {
                profile1.Dispose();
                profile1 = null;
            }
            if (originalGeom != null)
            {
                originalGeom.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Projects the geometry of a CurveArrArray along a transform to a plane at a certain elevation.
        /// </summary>
        /// <param name="curveArrArray"> The geometry to project. </param>
        /// <param name="transform"> The transform to projectGeometry along. </param>
        /// <param name="dProjectedElevation"> The elevation at which to project to. </param>
        /// <param name="profile"> The output profile. </param>
        /// <returns> The status of the operation. </returns>
        public static ResultStatus getProjectedGeometry( CurveArrArray curveArrArray, Transform transform, ref double dProjectedElevation, ref DrxGeometry.DrxGeProfile profile )
        {
            using (CurveArrArray curveArrArray1 = new CurveArrArray())
            {
                DrxGeometry.DrxGeProfile profile1 = null;
                if (transform == null)
                    return ResultStatus.kInvalidInput;
                if (curveArrArray == null)
                    return ResultStatus.kInvalidInput;
                // The output is reset to null, so an earlier profile held by the caller is not
                // disposed here and has to be released by the caller.
                profile = null;
                foreach (CurveArray curveArray in curveArrArray)
                {
                    if (curveArray == null)
                        continue;

                    ResultStatus status = getProjectedGeometry(curveArray, transform, ref dProjectedElevation, ref profile1);
                    if (status == ResultStatus.kOk && profile1 != null)
                    {
                        // have we started the profile?
                        if (profile == null)
                        {
                            profile = profile1;
                        }
                        else
                        {
                            // The rings of each later profile are moved into the first one; the
                            // emptied profile that remains is disposed.
                            status = profile.transferRingsFrom(ref profile1);
                            if (profile1 != null)
                            {
                                profile1.Dispose();
                                profile1 = null;
                            }
                        }
                    }
                }
                if (profile == null)
                    return ResultStatus.kInvalidInput;
                // Rings gathered from separate curve arrays may overlap, so they are united into
                // one outline.
                profile.uniteAllRings(true);
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Projects the geometry of a CurveArray along a transform to a plane at a certain elevation.
        /// </summary>
        /// <param name="curveArray"> The geometry to project. </param>
        /// <param name="transform"> The transform to project the CurveArray along. </param>
        /// <param name="dProjectedElevation"> The elevation at which to project to. </param>
        /// <param name="profile"> The output profile. </param>
        /// <returns> The status of the operation. </returns>
        public static ResultStatus getProjectedGeometry( CurveArray curveArray, Transform transform, ref double dProjectedElevation, ref DrxGeometry.DrxGeProfile profile )
        {
            using (CurveArrArray curveArrArray = new CurveArrArray())
            {
                if (curveArray == null)
                    return ResultStatus.kInvalidInput;
                curveArrArray.Append( curveArray );
                
                // process the curve array
                if (transform != null)
                {
                    // translate the curves so Z = 0, we can then ignore the Z translation on Cut Box B for extra speed!
                    DrxGeometryUtils.transformCurves( curveArrArray, transform);
                }
                if (curveArray.Size > 0
                        && curveArray[0] != null
                        && curveArray[0].GetEndPoint(0) != null)
                {
                    // determine elevation, as all curves are coplanar, an arbitrary endpoint of the first curve is satisfactory.
                    if (curveArrArray.Size > 0
                        && curveArrArray[0] != null
                        && curveArrArray[0].Size > 0
                        && curveArrArray[0][0] != null)
                    {
                        dProjectedElevation = curveArrArray[0][0].GetEndPoint(0).Z;
                    }

                    DrxGeometryUtils.getCurveLoops( curveArrArray, true );

                    DrxGeometryUtils.cutOverlapingSegmentsFromCurves( curveArrArray );

                    // make a profile from the curvearray
                    profile = DrxGeometry.DrxGeProfile.createFromCurves( curveArrArray );
                    if (profile == null)
                        return ResultStatus.kInvalidInput;
                    // A profile with zero area (within the current tolerance) is returned to the
                    // caller together with a Failed status and is not disposed here.
                    if (!DrxUtilDb.isEqual(profile.Area, 0.0))
                    {
                        profile.makeAllExteriorRingsNonVoid();
                    }
                    else
                    {
                        // a profile with no area does not include any dimensional information
                        return ResultStatus.kFail;
                    }
                }
                else
                {
                    return ResultStatus.kFail;
                }
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Projects an entire geometry stored within this DrxBodyTouchData along a transform to a plane at a certain elevation.
        /// </summary>
        /// <param name="dProjectedElevation"> The elevation at which to project to. </param>
        /// <param name="profile"> The output profile. </param>
        /// <returns> The status of the operation. </returns>
        public ResultStatus getProjectedGeometry( ref double dProjectedElevation, ref DrxGeometry.DrxGeProfile profile )
        {
            using (CurveArrArray curveArrArray = new CurveArrArray())
            {
                DrxGeometry.DrxGeProfile profile1 = null;
                if (mTransform == null)
                    return ResultStatus.kInvalidInput;

                if (!mbCurves1TakeFromCurveArray)
                {
                    return ResultStatus.kNotImplementedYet;
                }
                
                // Each face of the opposite geometry is projected with this object's transform; a
                // face that fails is skipped without a message.
                for (int i = 0; i < mFaceGeometry1.size(); ++i)
                {
                    var face = mFaceGeometry1.getAt(i) as DrxGeometry.DrxFace;
                    if (face != null && getProjectedGeometry(face.CurveArray, mTransform, ref dProjectedElevation, ref profile1) == ResultStatus.kOk && profile1 != null)
                    {
                        // have we started the profile?
                        if (profile == null)
                        {
                            profile = profile1;
                        }
                        else
                        {
                            profile.transferRingsFrom(ref profile1);
                            if (profile1 != null)
                            {
                                profile1.Dispose();
                                profile1 = null;
                            }
                        }
                    }
                }
                if (profile == null)
                    return ResultStatus.kInvalidInput;
                profile.uniteAllRings(true);
                return ResultStatus.kOk;
            }
        }

        #region IDisposable Support
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool safeToAccessManagedEntities)
        {
            // Every member is released only on an explicit Dispose call; the nested finally blocks
            // make sure each later member is still disposed when an earlier release throws.
            if (safeToAccessManagedEntities)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    try
                    {
                        mFaceGeometry1.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mCurves1.Dispose();
                        }
                        finally
                        {
                            mCurves.Dispose();
                        }
                    }
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because everything has been released already; no
            // finalizer is declared in this class.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
