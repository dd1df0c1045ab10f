/*
 * Measures geometry in a local frame built from a curve and an up vector. Each point becomes a
 * distance along the curve, a signed sideways offset and a signed height, and these three values
 * go to the base class's three-value add. The frame comes from one of the init overloads (an
 * explicit curve, a point-and-direction line, or a Revit element's location), and it must be set
 * before points are added, because add(XYZ) rejects points while the curve or vector is null. When
 * CollectGeometry is on, add(Curve) joins each curve's recorded profile points into line segments
 * in mCurveArray, and add(CurveArray) turns those segments into one face and one entry of
 * CurveArrArray. simplifyGeometry later hands the collected profiles back to the base class, and
 * Dispose releases the curve, the vector and the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxGeometry
{
    public class RrxCurveVectorBox : RrxBoundingBoxXYZ
    {
        /// <summary>
        /// The path the box is measured along, set by init or the Curve property. It is disposed
        /// together with the box, so a curve passed to init becomes owned by the box.
        /// </summary>
        private Curve mCurve;
        /// <summary>
        /// The up direction of the frame: heights are signed by it, and for straight curves it also
        /// sets the sideways direction. It is not normalized here, so its length scales the profile
        /// points built in add(XYZ).
        /// </summary>
        private XYZ mVector;
        /// <summary>
        /// When true, the add overloads also build profile outlines alongside the extents.
        /// </summary>
        private bool mbCollectGeometry;
        // Retrieves the CurveArray of each face
        private readonly CurveArrArray mCurveArrArray = new CurveArrArray();
        /// <summary>
        /// One RrxFace per profile that add(CurveArray) accepted. A CurveArray is appended to
        /// mCurveArrArray only after its face was accepted here.
        /// </summary>
        private readonly RrxArray mFaceGeometry = new RrxArray();
        /// <summary>
        /// Segments of the profile currently being built. It is created lazily in add(Curve) and
        /// set to null by add(CurveArray) before and after each array, so each array yields at most
        /// one profile.
        /// </summary>
        private CurveArray mCurveArray; 
        /// <summary>
        /// Profile points recorded by add(XYZ) for the curve being processed; add(Curve) connects
        /// them in order.
        /// </summary>
        private readonly List<XYZ> mPoints = new List<XYZ>();

        /// <summary>
        /// Frees what the box holds: it disposes the curve and, if it is disposable, the vector,
        /// then empties the profile collections. Dispose calls it before the base class is
        /// disposed.
        /// </summary>
        private void releaseResources()
        {
            if (mCurve != null)
            {
                ((IDisposable)mCurve).Dispose();
                mCurve = null;
            }
            if (mVector != null)
            {
                IDisposable disposable = mVector as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                mVector = null;
            }
            object obj = mCurveArrArray;
            RrxUtil.clearObject(ref obj);
            mFaceGeometry.deleteAll();
            obj = mCurveArray;
            RrxUtil.clearObject(ref obj);
        }

        /// <summary>
        /// Copies only this class's fields and makes no base-class call. The curve is cloned, but
        /// the vector is the same object as in the source box. In-progress segments, points and
        /// faces are dropped, while the profile list is replaced with a copy of the source's.
        /// </summary>
        public void copyFrom(RrxCurveVectorBox box)
        {
            mCurve = box.mCurve != null ? box.mCurve.Clone() : null;
            mVector = box.mVector;
            mbCollectGeometry = box.mbCollectGeometry;
            object obj = mCurveArrArray;
            RrxUtil.clearObject(ref obj);
            CurveArrArray curveArrArray = mCurveArrArray;
            RrxUtil.copy(ref curveArrArray, box.mCurveArrArray);
            mFaceGeometry.removeAll();
            mCurveArray = null;
            obj = mPoints;
            RrxUtil.clearObject(ref obj);
        }

        /// <summary>
        /// Extents come from base.add. When collecting, the segments that add(Curve) appends to
        /// mCurveArray while base.add runs are wrapped into one RrxFace. The same CurveArray goes
        /// into mCurveArrArray only if the face list accepts the face; a rejected face is disposed.
        /// Returns kOk even when no profile was formed.
        /// </summary>
        public override ResultStatus add(CurveArray curves)
        {
            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mbCollectGeometry)
            {
                // Starts from an empty profile so that segments from an earlier array do not carry
                // into this one.
                mCurveArray = null;
            }
            base.add(curves);
            if (mbCollectGeometry)
            {
                CurveArray curveArray = mCurveArray;
                if (curveArray != null)
                {
                    RrxFace face = new RrxFace(curveArray);
                    if (face != null)
                    {
                        if (mFaceGeometry.add(face) == ResultStatus.kOk)
                        {
                            mCurveArrArray.Append(mCurveArray);
                        }
                        else
                        {
                            ((IDisposable)face).Dispose();
                        }
                    }
                    // Cleared so the next call starts a new profile; when the face was accepted,
                    // the array object is still referenced from mCurveArrArray.
                    mCurveArray = null;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// When collecting, this turns the curve into a polyline: mPoints is emptied, the base
        /// class processes the curve, and consecutive points are joined by lines into mCurveArray.
        /// A null entry returns kInvalidInput after base.add has already run. A pair for which no
        /// line can be made is skipped, and the chain continues from the later point. For example,
        /// points P0, P1, P2 give segments P0–P1 and P1–P2.
        /// </summary>
        public override ResultStatus add(Curve curve)
        {
            int index;
            XYZ previousPoint = null;
            XYZ currentPoint;
            Line line = null;

            if (curve == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (mbCollectGeometry)
            {
                object points = mPoints;
                RrxUtil.clearObject(ref points);
            }
            base.add(curve);

            if (mbCollectGeometry)
            {
                // A non-line curve is sampled at its start, its normalized middle (0.5) and its
                // end through add(XYZ), which records a profile point for each, so an arc yields
                // two segments. A Line keeps only the points recorded while base.add ran.
                if (!(curve is Line))
                {
                    // collect the start point, the mid point and the end point
                    object pointList = mPoints;
                    RrxUtil.clearObject(ref pointList);
                    add(curve.GetEndPoint(0));
                    add(curve.Evaluate(0.5, true));
                    add(curve.GetEndPoint(1));
                }
                for (index = 0; index < mPoints.Count; index++)
                {
                    if (mPoints[index] == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }
                    currentPoint = mPoints[index];
                    if (previousPoint != null)
                    {
                        if (RrxGeometryUtils.createNewLine(previousPoint, currentPoint, ref line) == ResultStatus.kOk && line != null)
                        {
                            if (mCurveArray == null)
                            {
                                // Created only when a first segment exists, so an array whose
                                // curves produce no segment leaves this null, and add(CurveArray)
                                // forms no face for it.
                                mCurveArray = RrxContext.currentContext().application().Create.NewCurveArray();
                            }
                            CurveArray curveArray = mCurveArray;
                            if (curveArray != null)
                            {
                                curveArray.Append(line);
                            }
                        }
                    }
                    previousPoint = currentPoint;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Converts a world point to frame coordinates and passes them to the three-value add.
        /// Example: curve (0,0,0)–(10,0,0), vector (0,0,1), point (4,2,3). The projection onto the
        /// curve is (4,0,0) at parameter 0.4, so the length is 4. The side direction is Z×X =
        /// (0,1,0). The axis through (4,0,0) along Z meets the point's projection at (4,0,3), which
        /// gives side +2 and height +3.
        /// </summary>
        public override ResultStatus add(XYZ point)
        {
            XYZ direction;
            Line axisLine;
            double parameter;
            XYZ sideDirection;
            XYZ curvePoint;
            XYZ axisPoint;
            double lengthOffset;
            double sideOffset;
            double heightOffset;
            Transform derivatives = null;


            if (point == null)
            {
                return ResultStatus.kInvalidInput;
            }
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
            curvePoint = result.XYZPoint;
            if (curvePoint == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Clamped to 0..1 so that lengthOffset stays between 0 and the curve length.
            parameter = mCurve.ComputeNormalizedParameter(result.Parameter);
            if (parameter < 0.0)
            {
                parameter = 0.0;
            }
            else if (parameter > 1.0)
            {
                parameter = 1.0;
            }
            lengthOffset = mCurve.Length * parameter;

            // A curved path takes its side direction from BasisY of the derivative transform at
            // the projected parameter. A straight line uses vector × line direction, which is
            // perpendicular to both.
            if (!(mCurve is Line))
            {
                derivatives = mCurve.ComputeDerivatives(parameter, true);
                if (derivatives == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                sideDirection = derivatives.BasisY.Normalize();
            }
            else
            {
                direction = (mCurve.GetEndPoint(1) - mCurve.GetEndPoint(0)).Normalize();
                if (direction == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                sideDirection = mVector.CrossProduct(direction).Normalize();
            }
            if (sideDirection == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Distances are measured from an unbound line through the curve point along mVector.
            // The gap from that line to the point is the side offset, and the distance along it
            // from the curve point is the height.
            axisLine = Line.CreateUnbound(curvePoint, mVector);
            if (axisLine == null)
            {
                return ResultStatus.kInvalidInput;
            }
            result = axisLine.Project(point);
            if (result == null)
            {
                return ResultStatus.kInvalidInput;
            }
            axisPoint = result.XYZPoint;
            if (axisPoint == null)
            {
                return ResultStatus.kInvalidInput;
            }
            sideOffset = axisPoint.DistanceTo(point);
            direction = (point - axisPoint).Normalize();
            if (direction == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // DistanceTo is never negative, so the sign comes from comparing against
            // sideDirection; a point on the opposite side gets a negative offset.
            if (direction.DotProduct(sideDirection) < 0.0)
            {
                sideOffset = sideOffset * -1.0;
            }
            heightOffset = axisPoint.DistanceTo(curvePoint);
            direction = (axisPoint - curvePoint).Normalize();
            if (direction == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // A point lying against mVector from the curve gets a negative height.
            if (direction.DotProduct(mVector) < 0.0)
            {
                heightOffset = heightOffset * -1.0;
            }

            @add(lengthOffset, sideOffset, heightOffset);

            if (mbCollectGeometry)
            {
                // Keeps the height but drops the side offset, so the point lies on the surface
                // swept by the curve along mVector; in the example above it is (4,0,3).
                XYZ profilePoint = curvePoint + mVector * heightOffset;
                if (profilePoint != null)
                {
                    mPoints.Add(profilePoint);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Frames a straight path with a line reaching 1e10 units either way of linePoint, so
        /// projections of points at ordinary model distances land inside it rather than at an end.
        /// </summary>
        public ResultStatus init(XYZ linePoint, XYZ lineDirection, XYZ vector)
        {
            Line line = null;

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
            RrxGeometryUtils.createNewLine(linePoint + lineDirection * 10000000000.0,
                                           linePoint - lineDirection * 10000000000.0, ref line);

            mCurve = line;
            mVector = vector;
            reset();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Uses the given curve and vector as they are; the curve is kept by reference and disposed
        /// with the box.
        /// </summary>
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

        /// <summary>
        /// Takes the frame from the element's location. An element in the wall category, or in
        /// either of the two other listed category ids, that has a location curve uses that curve
        /// with world Z. Any other FamilyInstance is framed by its location point, its location
        /// curve, or, for a Panel, its transform. kOk is returned for every FamilyInstance even if
        /// no branch applied. Other elements give kFail.
        /// </summary>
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

            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls
                || element.Category.Id.IntegerValue == -2003500
                || element.Category.Id.IntegerValue == -2000321)
            {
                LocationCurve curve = element.Location as LocationCurve;
                if (curve != null)
                {
                    mCurve = curve.Curve;
                    mVector = XYZ.BasisZ; // force Z to be used always
                    reset();
                    return ResultStatus.kOk;
                }
            }


            // Also reached by elements of the listed categories that have no location curve.
            FamilyInstance instance = element as FamilyInstance;
            if (instance != null)
            {
                LocationPoint locationPoint = instance.Location as LocationPoint;
                LocationCurve locationCurve = element.Location as LocationCurve;
                if (locationPoint != null)
                {
                    // The point becomes a line along HandOrientation, and the height direction is
                    // Hand × Facing, which is perpendicular to both orientations.
                    init(locationPoint.Point, instance.HandOrientation, instance.HandOrientation.CrossProduct(instance.FacingOrientation));
                }
                else if (locationCurve != null)
                {
                    mCurve = locationCurve.Curve;
                    mVector = instance.HandOrientation.CrossProduct(instance.FacingOrientation);
                }
                else
                {
                    Panel panel = element as Panel;
                    if (panel != null)
                    {
                        if (panel.Transform != null)
                        {
                            init(panel.Transform.Origin, panel.Transform.BasisX, panel.Transform.BasisZ);
                        }
                    }
                }
                // Runs for all three branches; the point and panel branches have already called
                // reset inside init.
                reset();
                return ResultStatus.kOk;
            }
            return ResultStatus.kFail;
        }

        #region Properties

        public Curve Curve
        {
            get
            {
                return mCurve;
            }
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
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbCollectGeometry;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbCollectGeometry = value;
            }
        }

        public CurveArrArray CurveArrArray
        {
            get
            {
                return mCurveArrArray;
            }
        }

        #endregion

        /// <summary>
        /// Moves every non-null profile into a temporary array, leaving mCurveArrArray empty. It
        /// then passes them to RrxBodyTouchData.getTouchingProfiles, drops the faces and feeds the
        /// profiles to base.add. The temporary array is disposed when the using block ends, after
        /// base.add has run.
        /// </summary>
        public ResultStatus simplifyGeometry()
        {
            using (CurveArrArray profiles = new CurveArrArray())
            {
                foreach (CurveArray prof in mCurveArrArray)
                {
                    if (prof == null)
                        continue;
                    profiles.Append(prof);
                }
                mCurveArrArray.Clear();

                RrxBodyTouchData.getTouchingProfiles(profiles);
                object faceGeometry = mFaceGeometry;
                RrxUtil.clearObject(ref faceGeometry);
                base.add(profiles);
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Draws the box as model lines around BodyCentroid for debugging. Y runs along the chord
        /// from the curve's start to its end, Z along mVector, and X = Z × Y. Half of Width, Depth
        /// and Height is laid off along Y, X and Z respectively.
        /// </summary>
        public void dbgDrawBox(XYZ BodyCentroid, Colors color)
        {
            Element _de = null;
            Curve _curve = mCurve, curve = _curve;
            double _hw = Width * 0.5, _hh = Height * 0.5, _hd = Depth * 0.5;
            XYZ v_3, v_2, v_1, v_0, v_7, v_6, v_5, v_4;
            XYZ v_Y = (_curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
            XYZ v_Z = mVector.Normalize();
            XYZ v_X = v_Z.CrossProduct(v_Y).Normalize();

            // unit vectors
            RrxUtil.addLineToProject(BodyCentroid, BodyCentroid + v_Y, Colors.kGreen, null, false, ref _de);
            RrxUtil.addLineToProject(BodyCentroid, BodyCentroid + v_X, Colors.kBlue, null, false, ref _de);
            RrxUtil.addLineToProject(BodyCentroid, BodyCentroid + v_Z, Colors.kRed, null, false, ref _de);

            // box borders
            v_0 = BodyCentroid + v_Y * _hw + v_X * _hd + v_Z * _hh;
            v_1 = BodyCentroid + v_Y * _hw + v_X * _hd - v_Z * _hh;
            v_2 = BodyCentroid + v_Y * _hw - v_X * _hd + v_Z * _hh;
            v_3 = BodyCentroid + v_Y * _hw - v_X * _hd - v_Z * _hh;
            v_4 = BodyCentroid - v_Y * _hw + v_X * _hd + v_Z * _hh;
            v_5 = BodyCentroid - v_Y * _hw + v_X * _hd - v_Z * _hh;
            v_6 = BodyCentroid - v_Y * _hw - v_X * _hd + v_Z * _hh;
            v_7 = BodyCentroid - v_Y * _hw - v_X * _hd - v_Z * _hh;

            // Outline of the +Y end: 0-1-3-2.
            RrxUtil.addLineToProject(v_0, v_1, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_1, v_3, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_3, v_2, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_2, v_0, color, null, false, ref _de);

            // Four edges joining each +Y corner to the matching -Y corner.
            RrxUtil.addLineToProject(v_0, v_4, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_2, v_6, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_3, v_7, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_1, v_5, color, null, false, ref _de);

            // Outline of the -Y end: 4-5-7-6.
            RrxUtil.addLineToProject(v_4, v_5, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_5, v_7, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_7, v_6, color, null, false, ref _de);
            RrxUtil.addLineToProject(v_6, v_4, color, null, false, ref _de);
        }

        /// <summary>
        /// Tears down in nested finally blocks so each step runs even if an earlier one throws:
        /// first this class's resources, then the base class, then the face list and the profile
        /// list. On the finalizer path only the base class is disposed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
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
                            ((IDisposable)mCurveArrArray).Dispose();
                        }
                    }
                }
            }
            else base.Dispose(false);
        }

    }
}
