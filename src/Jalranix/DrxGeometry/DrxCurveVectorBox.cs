/*
 * Fits a box to geometry in a frame built from a curve and a vector: x is the distance along the
 * curve, y the signed offset across it, and z the signed offset along the vector. A caller first
 * sets the frame through an init overload or the Curve and Vector properties, then feeds points,
 * curves or curve arrays to the add overloads. Each point is converted by add(XYZ) and passed to
 * the inherited add(x, y, z). With CollectGeometry on, converted points are also chained into
 * lines, and each finished outline is kept as a DrxFace and in CurveArrArray, which
 * simplifyGeometry later regroups and adds back. The two middle-point methods map the box centre
 * back into model space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxGeometry
{
    public class DrxCurveVectorBox : DrxBoundingBoxXYZ
    {
        //
        // Data members
        //
        private Curve mCurve;
        /// <summary>
        /// Direction of the z axis; for a straight curve it is also crossed with the line direction
        /// to get the y axis.
        /// </summary>
        private XYZ mVector;
        /// <summary>
        /// When set, the add overloads record outline geometry as well as extents.
        /// </summary>
        private bool mbCollectGeometry;
        /// <summary>
        /// Outlines whose faces were accepted into mFaceGeometry; copied by copyFrom and emptied by
        /// simplifyGeometry.
        /// </summary>
        private readonly CurveArrArray mCurveArrArray = new CurveArrArray();
        private readonly DrxArray mFaceGeometry = new DrxArray();
        /// <summary>
        /// Outline being built by add(Curve); add(CurveArray) clears it beforehand and wraps it in
        /// a DrxFace afterwards.
        /// </summary>
        private CurveArray mCurveArray;

        //
        // Temporary storage only
		//
        private readonly List<XYZ> mPoints = new List<XYZ>();

        //
        // Disposer helper method.
        //
        private void disposer()
        {
            // Releases the curve and vector and empties the outline collections; Dispose(true)
            // runs this before the base box is disposed.
            if (mCurve != null)
            {
                IDisposable disposeCurve = mCurve;
                if (disposeCurve != null)
                {
                    disposeCurve.Dispose();
                }
                mCurve = null;
            }

            XYZ v = mVector;
            if (v != null)
            {
                IDisposable disposeXYZ = v as IDisposable;
                if (disposeXYZ != null)
                {
                    disposeXYZ.Dispose();
                }
                mVector = null;
            }

            // clearObject takes its argument by ref, so the readonly field is passed through a
            // local and the field itself keeps pointing at the same collection.
            object curveArrArray = mCurveArrArray;
            DrxUtil.clearObject(ref curveArrArray);
            mFaceGeometry.deleteAll();
            object curveArray = mCurveArray;
            DrxUtil.clearObject(ref curveArray);
        }

        /// <summary>
        /// Copies the frame and the kept outlines from another box, but empties this box's face
        /// geometry, in-progress outline and collected points instead of copying the source's.
        /// </summary>
        public void copyFrom(DrxCurveVectorBox box)
        {
            // The curve is cloned so each box owns its own; the vector is shared with the source
            // box by reference.
            mCurve = box.mCurve != null ? box.mCurve.Clone() : null;
            mVector = box.mVector;
            mbCollectGeometry = box.mbCollectGeometry;
            object curveArrArray = mCurveArrArray;
            DrxUtil.clearObject(ref curveArrArray);
            CurveArrArray target = mCurveArrArray;
            // Passed through a local for the same ref reason as in disposer.
            DrxUtil.copy(ref target, box.mCurveArrArray);
            mFaceGeometry.removeAll();
            mCurveArray = null;
            object points = mPoints;
            DrxUtil.clearObject(ref points);
        }

        public override ResultStatus add(CurveArray curves)
        {
            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Starting from null means any outline present after base.add was built during this
            // call and not left over from an earlier one.
            if (mbCollectGeometry)
            {
                mCurveArray = null;
            }

            base.add(curves);

            // Only add(Curve) fills mCurveArray, so a non-null value here holds the lines chained
            // from points converted during this call.
            if (mbCollectGeometry && mCurveArray != null)
            {
                DrxFace f = new DrxFace(mCurveArray);
                if (f != null)
                {
                    // The outline is kept in mCurveArrArray only when mFaceGeometry accepts the
                    // face; a rejected face is disposed because nothing else refers to it.
                    if (mFaceGeometry.add(f) == ResultStatus.kOk)
                    {
                        mCurveArrArray.Append(mCurveArray);
                    }
                    else
                    {
                        f.Dispose();
                    }
                }
                // Cleared either way so that the next call starts a new outline.
                mCurveArray = null;
            }
            
            return ResultStatus.kOk;
        }

        public override ResultStatus add(Curve curve)
        {
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Points are gathered afresh for each curve, so each curve's converted points form
            // their own polyline.
            if (mbCollectGeometry)
            {
                object points = mPoints;
                DrxUtil.clearObject(ref points);
            }
            
            // mPoints is filled only by add(XYZ), so the loop below sees just the points that
            // reached that override while base.add ran.
            base.add(curve);

            if (mbCollectGeometry)
            {
                int i = 0;
                int count = mPoints.Count;
                XYZ prev = null;

                // Consecutive points are joined, so n points give up to n - 1 lines (3 points give
                // 2). All of them go into the same mCurveArray, which is created on the first
                // successful line and is kept across later curves until add(CurveArray) takes it.
                for (; i < count; i++)
                {
                    if (mPoints[i] == null)
                    {
                        // A null point ends the walk with a failure, and any lines already
                        // appended stay in mCurveArray.
                        return ResultStatus.kInvalidInput;
                    }

                    XYZ cur = mPoints[i];
                    if (prev != null)
                    {
                        Line l = null;
                        if (DrxGeometryUtils.createNewLine(prev, cur, ref l) == ResultStatus.kOk && l != null)
                        {
                            if (mCurveArray == null)
                            {
                                mCurveArray = DrxContext.currentContext().application().Create.NewCurveArray();
                            }
                            if (mCurveArray != null)
                            {
                                mCurveArray.Append(l);
                            }
                        }
                    }
                    prev = cur;
                }
            }
            
            return ResultStatus.kOk;
        }

        public override ResultStatus add(XYZ point)
        {
            if (point == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A frame must be set first, through init or the Curve and Vector setters.
            if (mCurve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (mVector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            IntersectionResult result = mCurve.Project(point);
            if (result == null)
            {
                return ResultStatus.kInvalidInput;
            }

            XYZ resultPoint = result.XYZPoint;
            if (resultPoint == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // The projection parameter is normalized and clamped to [0, 1], so a point beyond
            // either end is measured from the nearer end; xPos is that fraction of the curve
            // length.
            double dParamLen = mCurve.ComputeNormalizedParameter(result.Parameter);

            if (dParamLen < 0)
            {
                dParamLen = 0;
            }
            else if (dParamLen > 1)
            {
                dParamLen = 1;
            }

            double xPos = mCurve.Length * dParamLen;

            XYZ normToCurve;
            // On a curved path the y axis is the direction of the second derivative at the foot
            // point; a line has none, so its direction crossed with mVector is used instead.
            if (mCurve.GetType() != typeof(Line))
            {
                Transform tForm = mCurve.ComputeDerivatives(dParamLen, true);
                if (tForm == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                normToCurve = tForm.BasisY.Normalize();
            }
            else
            {
                XYZ dir = (mCurve.GetEndPoint(1) - mCurve.GetEndPoint(0)).Normalize();
                if (dir == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                normToCurve = dir.CrossProduct(mVector).Normalize();
            }

            if (normToCurve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // An unbound line through the foot point along mVector splits the offset: the
            // projection of the point onto it gives the z part, and the rest, from there to the
            // point, gives the y part.
            Line l0 = Line.CreateUnbound(resultPoint, mVector);
            if (l0 == null)
            {
                return ResultStatus.kInvalidInput;
            }

            result = l0.Project(point);
            if (result == null)
            {
                return ResultStatus.kInvalidInput;
            }

            XYZ planarPoint = result.XYZPoint;
            if (planarPoint == null)
            {
                return ResultStatus.kInvalidInput;
            }

            double yPos = planarPoint.DistanceTo(point);
            XYZ dir1 = (planarPoint - point).Normalize();
            if (dir1 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Sign rule: y is positive when the step from the point back to planarPoint runs along
            // normToCurve, and z is positive when the step from the foot point to planarPoint runs
            // along mVector; only an exact match by DrxUtil.compare keeps the positive sign.
            if (DrxUtil.compare(dir1, normToCurve) != CompareStatus.kEquals)
            {
                yPos = yPos * -1d;
            }

            double zPos = planarPoint.DistanceTo(resultPoint);
            dir1 = (planarPoint - resultPoint).Normalize();
            if (dir1 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (DrxUtil.compare(dir1, mVector) != CompareStatus.kEquals)
            {
                zPos = zPos * -1d;
            }

            // Example: for a line from (0,0,0) to (10,0,0), mVector (0,0,1) and point (4,2,3), the
            // foot point is (4,0,0) at fraction 0.4, so x = 4. Then normToCurve = (1,0,0) x
            // (0,0,1) = (0,-1,0) and planarPoint is (4,0,3). The step (0,-2,0) runs along
            // normToCurve, so y = 2, and the step (0,0,3) runs along mVector, so z = 3.
            add(xPos, yPos, zPos);

            if (mbCollectGeometry)
            {
                // The collected point keeps the x and z positions but drops the y offset, so the
                // outline lies on the surface swept by the curve along mVector; in the example it
                // is (4,0,3).
                XYZ p = resultPoint + (mVector * zPos);
                if (p != null)
                {
                    mPoints.Add(p);
                }
            }
            
            return ResultStatus.kOk;
        }

        public ResultStatus init(XYZ linePoint, XYZ lineDirection, XYZ vector)
        {
            if (linePoint == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (lineDirection == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (vector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A bounded line reaching 1e10 times lineDirection on each side of linePoint is used
            // as the path, so x is measured from its far start: a point projecting onto linePoint
            // gets x equal to half the line's length, which is 1e10 for a unit direction.
            Line l = null;
            DrxGeometryUtils.createNewLine(linePoint + (lineDirection * 10000000000d),
                linePoint - (lineDirection * 10000000000d), ref l);
            mCurve = l;
            mVector = vector;
            reset();

            return ResultStatus.kOk;
        }

        public ResultStatus init(Curve curve, XYZ vector)
        {
            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (vector == null)
            {
                return ResultStatus.kInvalidInput;
            }

            mCurve = curve;
            mVector = vector;
            reset();

            return ResultStatus.kOk;
        }

        public ResultStatus init(Element element)
        {
            if (element == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (element.Category == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Elements in these three categories that have a LocationCurve use that curve with a
            // vertical vector; one without a LocationCurve still goes through the family-instance
            // check below.
            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                    element.Category.Id.IntegerValue == -2003500 ||
                    element.Category.Id.IntegerValue == -2000321)
            {
                LocationCurve lc = element.Location as LocationCurve;
                if (lc != null)
                {
                    mCurve = lc.Curve;
                    mVector = XYZ.BasisZ;
                    reset();
                    return ResultStatus.kOk;
                }
            }

            // For a family instance the vector is HandOrientation crossed with FacingOrientation;
            // a point-based one gets a long line through its location along HandOrientation, and a
            // curve-based one gets its location curve.
            FamilyInstance pFI = element as FamilyInstance;
            if (pFI != null)
            {
                LocationPoint lp = pFI.Location as LocationPoint;
                LocationCurve lc = element.Location as LocationCurve;
                if (lp != null)
                {
                    init(lp.Point, pFI.HandOrientation, pFI.HandOrientation.CrossProduct(pFI.FacingOrientation));
                }
                else if (lc != null)
                {
                    mCurve = lc.Curve;
                    mVector = pFI.HandOrientation.CrossProduct(pFI.FacingOrientation);
                }
                // kOk is returned for every family instance, even one with neither location type,
                // in which case the previous curve and vector are kept.
                reset();
                return ResultStatus.kOk;
            }
            
            return ResultStatus.kNotImplementedYet;
        }

        public XYZ getRangeXMiddlePoint()
        {
            double middleX = RangeX.Middle;

            if (mCurve == null)
            {
                return null;
            }

            // RangeX holds lengths along the curve, so dividing by the curve length turns its
            // middle back into a normalized parameter; for example, x from 2 to 6 on a curve of
            // length 10 gives 0.4.
            middleX = middleX / mCurve.Length;
            Transform tForm = mCurve.ComputeDerivatives(middleX, true);
            if (tForm == null)
            {
                return null;
            }

            return tForm.Origin;
        }

        public XYZ getRangeXYMiddlePoint()
        {
            double middleX = RangeX.Middle;

            if (mCurve == null)
            {
                return null;
            }

            middleX = middleX / mCurve.Length;
            Transform tForm = mCurve.ComputeDerivatives(middleX, true);
            if (tForm == null)
            {
                return null;
            }

            XYZ midPoint = tForm.Origin;
            if (midPoint == null)
            {
                return null;
            }

            XYZ normToCurve;
            if (mCurve.GetType() != typeof(Line))
            {
                normToCurve = tForm.BasisY.Normalize();
            }
            else
            {
                XYZ dir = (mCurve.GetEndPoint(1) - mCurve.GetEndPoint(0)).Normalize();
                if (dir == null)
                {
                    return null;
                }
                normToCurve = dir.CrossProduct(mVector).Normalize();
            }

            if (normToCurve == null)
            {
                return null;
            }

            // Subtracting follows the sign rule in add(XYZ), where a point sits at planarPoint
            // minus normToCurve times y; the z middle is not applied. In the add(XYZ) example with
            // a RangeY middle of 2 this gives (4,0,0) - (0,-1,0) * 2 = (4,2,0).
            midPoint = midPoint - (normToCurve * (RangeY.Middle));
            if (midPoint == null)
            {
                return null;
            }

            return midPoint;
        }      

        //
        // Static and property members
        //

        public Curve Curve
        {
            get
            {
                return mCurve;
            }
            // Setting the curve or the vector does not call reset, unlike the init overloads.
            set
            {
                mCurve = value;
            }
        }

        public XYZ Vector
        {
            get
            {
                return mVector;
            }
            set
            {
                mVector = value;
            }
        }

        public bool CollectGeometry
        {
            get
            {
                return mbCollectGeometry;
            }
            set
            {
                mbCollectGeometry = value;
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy.
        /// </summary>
        public CurveArrArray CurveArrArray
        {
            get
            {
                return mCurveArrArray;
            }
        }

        public ResultStatus simplifyGeometry()
        {
            CurveArrArray newArrArr = new CurveArrArray();
            bool bSuccess = false;

            try
            {
                CurveArrArray toSearchArr = newArrArr;
                // Non-null outlines are gathered into a new array before mCurveArrArray is
                // cleared, so CurveArrArray is left empty after this call.
                foreach (CurveArray toFind in mCurveArrArray)
                {
                    if (toFind == null)
                    {
                        continue;
                    }
                    toSearchArr.Append(toFind);
                }

                mCurveArrArray.Clear();

                DrxBodyTouchData.getTouchingProfiles(newArrArr);

                object faceGeometry = mFaceGeometry;
                DrxUtil.clearObject(ref faceGeometry);
                // With the face geometry emptied, the whole gathered set goes to the inherited add
                // in one call.
                base.add(newArrArr);

                bSuccess = true;
            }
            finally
            {
                // If an exception is thrown, the temporary array is disposed here and the
                // exception propagates; on success it is disposed after the try block.
                if (!bSuccess)
                {
                    newArrArr.Dispose();
                    newArrArr = null;
                }
            }
            newArrArr.Dispose();
            newArrArr = null;
            return ResultStatus.kOk;
        }
    
        #region " Protected Member Methods "

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Each step sits in the finally of the one before, so a throw in disposer or in the
            // base still lets the face geometry and outline collections be disposed; with
            // disposing false only the base runs.
            if (disposing)
            {
                try
                {
                    disposer();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)mFaceGeometry).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)mCurveArrArray).Dispose();
                            }
                            finally
                            {}
                        }
                    }
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
