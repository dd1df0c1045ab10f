/*
 * Stores the geometry of one face of a solid: boundary loops of curves, a base curve, a normal, a
 * face kind, optional grid lines and a byte of info. A companion list type holds one such record
 * for each non-null face of a BrxSolid and passes copy and hash-line work on to each element. Face
 * records can be sampled into points, have their loop curves snapped onto the surface described by
 * the base curve and normal, or be turned into a profile rotated so the face direction lines up
 * with the Z axis. Private helpers build a line or arc from a planar or cylindrical face at the
 * height of a given point. projectPointOnPlane is the shared step that moves each point onto that
 * surface. The persistency methods on both types return kNotImplementedYet.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxGeometry
{
    [Guid("85E21399-D77B-42A9-91D8-FF7873682373")]
    public partial class BrxFaceData : BrxIPersistency, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Starts with no base curve, no normal, no grid lines, kind kNone and the precision pass
        /// switched off. The loop list itself is created by its field initializer, so it is empty
        /// but never null.
        /// </summary>
        public BrxFaceData()
        {
            mCurve = null;
            mNormal = null;
            mbUpdateGeometryPrecision = false;
            mFaceType = FaceType.kNone;
            mGridLines = null;
            mInfo = 0;
        }

        protected virtual void Dispose(bool bDisposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Appends copies of the source's loops to this record's existing loops, because mLoops is
        /// not cleared first. Every other field is replaced. The base curve and each grid line are
        /// cloned, and the normal is rebuilt from its components, so later edits to the source's
        /// curves or normal do not reach this record. A null source leaves this record unchanged.
        /// </summary>
        public void copyFrom(BrxFaceData pfaceData)
        {
            if (pfaceData != null)
            {
                BrxLoop loop;
                foreach (var brxLoop in pfaceData.mLoops)
                {
                    loop = brxLoop;
                    mLoops.Add(new BrxLoop(loop.CurveArray));
                }

                mCurve = null;
                Curve baseCurve = pfaceData.mCurve;
                if (baseCurve != null)
                {
                    mCurve = baseCurve.Clone();
                }

                mNormal = null;
                XYZ normal = pfaceData.mNormal;
                if (normal != null)
                {
                    mNormal = new XYZ(pfaceData.mNormal.X, pfaceData.mNormal.Y, normal.Z);
                }

                mFaceType = pfaceData.mFaceType;
                mInfo = pfaceData.mInfo;
                mbUpdateGeometryPrecision = pfaceData.mbUpdateGeometryPrecision;
                mGridLines = null;
                if (pfaceData.mGridLines != null)
                {
                    mGridLines = new CurveArray();
                    foreach (Curve curve in pfaceData.mGridLines)
                    {
                        mGridLines.Append(curve.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the array in a new BrxLoop and appends it. A null array is ignored, so mLoops
        /// never gains an entry built from null.
        /// </summary>
        public void addLoop(CurveArray curveArray)
        {
            if (curveArray != null)
            {
                BrxLoop loop = new BrxLoop(curveArray);
                if (loop != null)
                {
                    mLoops.Add(loop);
                }
            }
        }

        /// <summary>
        /// Uses the overload with true as its first argument. BrxFaceDataArray calls the same
        /// overload with false for each element instead.
        /// </summary>
        public ResultStatus generateHashLines(object obj, CurveArray curveArray)
        {
            return generateHashLines(true, obj, curveArray);
        }

        /// <summary>
        /// Adds two points for each non-null curve in every loop, its start and its end, and adds a
        /// third point for curves whose exact runtime type is Arc. Evaluate(0.5, true) uses the
        /// normalized parameter, so that third point is halfway along the arc. For example, a loop
        /// of three lines and one arc adds 3×2 + 2 + 1 = 9 points. Shared corners are added once
        /// for each curve that touches them, so duplicates are expected. A null output array
        /// returns kInvalidInput before anything is added.
        /// </summary>
        public ResultStatus collectPoints(BrxArray pointArray)
        {
            int i = 0;
            if (pointArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Curve curve;
            BrxPoint point;
            BrxPoint endPoint0;
            BrxPoint endPoint1;
            int jSize;
            int mLoopsSize = mLoops.Count;

            for (i = 0; i < mLoopsSize; i++)
            {
                BrxLoop loop = mLoops[i];
                if (loop != null)
                {
                    int j = 0;
                    jSize = loop.CurveArray.Size;

                    for (j = 0; j < jSize; j++)
                    {
                        curve = loop.CurveArray[j];
                        if (curve != null)
                        {
                            endPoint0 = new BrxPoint();
                            if (endPoint0 != null)
                            {
                                endPoint0.Point = curve.GetEndPoint(0);
                                pointArray.add(endPoint0);

                                endPoint1 = new BrxPoint();
                                if (endPoint1 != null)
                                {
                                    endPoint1.Point = curve.GetEndPoint(1);
                                    pointArray.add(endPoint1);
                                    if (curve.GetType().Equals(typeof(Arc)))
                                    {
                                        point = new BrxPoint();
                                        if (point != null)
                                        {
                                            point.Point = curve.Evaluate(0.5, true);
                                            pointArray.add(point);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Picks the largest face and then the second largest face of the solid, and passes both to
        /// the three-argument overload. The angle lists are paired by index, so they must be
        /// non-null and the same length. Otherwise the call goes to the single-argument overload
        /// and no face is picked here.
        /// </summary>
        public ResultStatus setGeometryMiddle(BrxSolid solid, List<double> ignoreAnglesList, List<XYZ> ignoreAnglesVectorsList)
        {
            if (ignoreAnglesList != null && ignoreAnglesVectorsList != null && (ignoreAnglesList.Count == ignoreAnglesVectorsList.Count))
            {
                double area1 = 0.0;
                double area2 = 0.0;
                double currentArea;
                Face maxAreaFace1 = null;
                Face maxAreaFace2 = null;
                if (solid == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                FaceArray faceArray = solid.getFaceArray();
                if (faceArray == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                foreach (Face face in faceArray)
                {
                    if (face == null)
                    {
                        continue;
                    }

                    // The operators group as (planar AND its normal matches) OR (cylindrical AND
                    // its axis matches). A planar face is tested against -π/2 on its normal, and a
                    // cylindrical face against 0 on its axis. Faces for which containsAngle
                    // reports true play no part in the selection.
                    if (face.GetType().Equals(typeof(PlanarFace)) && (((PlanarFace)(face)).FaceNormal.containsAngle(-Math.PI / 2, ignoreAnglesList, ignoreAnglesVectorsList)) || (face.GetType().Equals(typeof(CylindricalFace)) && (((CylindricalFace)(face)).Axis.containsAngle(0.0, ignoreAnglesList, ignoreAnglesVectorsList))))
                    {
                        continue;
                    }

                    currentArea = face.Area;

                    // The strict less-than keeps the first face found when areas tie. Because
                    // area1 starts at 0, a face of zero area is never picked.
                    if (area1 < currentArea)
                    {
                        area1 = currentArea;
                        maxAreaFace1 = face;
                    }
                }
                if (maxAreaFace1 == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                foreach (Face face in faceArray)
                {
                    if (face == null)
                    {
                        continue;
                    }
                    // The first pick is excluded by reference, so a face tied with it in area can
                    // still be the second pick. For example, eligible areas of 5, 8 and 8 give the
                    // first 8 in this pass and the other 8 in the second pass.
                    if (face == maxAreaFace1)
                    {
                        continue;
                    }

                    if (face.GetType().Equals(typeof(PlanarFace)) && (((PlanarFace)(face)).FaceNormal.containsAngle(-Math.PI / 2, ignoreAnglesList, ignoreAnglesVectorsList)) || (face.GetType().Equals(typeof(CylindricalFace)) && (((CylindricalFace)(face)).Axis.containsAngle(0.0, ignoreAnglesList, ignoreAnglesVectorsList))))
                    {
                        continue;
                    }

                    currentArea = face.Area;

                    if (area2 < currentArea)
                    {
                        area2 = currentArea;
                        maxAreaFace2 = face;
                    }
                }
                // A solid with fewer than two eligible faces fails here, so the overload never
                // receives a null face.
                if (maxAreaFace2 == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                return setGeometryMiddle(solid, maxAreaFace1, maxAreaFace2);
            }

            return setGeometryMiddle(solid);
        }

        /// <summary>
        /// Returns the live list, not a copy. Callers that add to it or change its curve arrays
        /// change this record.
        /// </summary>
        public List<BrxLoop> Loops
        {
            get { return mLoops; }
        }

        public Curve Curve
        {
            get { return mCurve; }
            set { mCurve = value; }
        }

        public XYZ Normal
        {
            get { return mNormal; }
            set { mNormal = value; }
        }

        public FaceType FaceType
        {
            get { return mFaceType; }
            set { mFaceType = value; }
        }

        public CurveArray GridLines
        {
            get { return mGridLines; }
            set { mGridLines = value; }
        }

        public byte Info
        {
            get { return mInfo; }
            set { mInfo = value; }
        }

        /// <summary>
        /// A one-shot pass that moves every line and arc in the loops onto the surface defined by
        /// mCurve and a direction. It only runs when the base curve and normal are both set and
        /// mbUpdateGeometryPrecision is true. The flag is cleared before any work is done, so a
        /// second call does nothing until something sets the flag again.
        /// </summary>
        private void updateGeometryPrecision()
        {
            Curve curve;
            int i;
            int iMax;
            int j;
            int jMax;
            BrxLoop loop;
            Arc arc = null;
            Line line = null;
            XYZ baseDirection;
            XYZ projectedP0;
            XYZ projectedP1;
            XYZ projectedMedPoint;

            if (mCurve == null)
            {
                return;
            }

            baseDirection = mNormal;
            if (baseDirection == null || !mbUpdateGeometryPrecision)
            {
                return;
            }

            mbUpdateGeometryPrecision = false;

            // On a cylindrical face the base curve must be an Arc, and its YDirection replaces
            // mNormal as the projection direction. If the base curve is not an Arc, the method
            // returns without changing any curve. The flag has already been cleared at that point,
            // so the pass will not run later either.
            if (mFaceType == FaceType.kCylindrical)
            {
                arc = mCurve as Arc;
                if (arc == null)
                    return;

                baseDirection = arc.YDirection;
            }

            jMax = mLoops.Count;
            for (j = 0; j < jMax; j++)
            {
                loop = mLoops[j];
                if (loop == null)
                    continue;

                iMax = loop.CurveArray.Size;
                for (i = 0; i < iMax; i++)
                {
                    curve = loop.CurveArray[i];
                    if (curve == null)
                        continue;

                    // projectedP1 holds the projection of end 0 and projectedP0 holds the
                    // projection of end 1. A curve is left as it was if either projection fails.
                    projectedP1 = projectPointOnPlane(curve.GetEndPoint(0), mCurve, baseDirection);
                    if (projectedP1 == null)
                        continue;

                    projectedP0 = projectPointOnPlane(curve.GetEndPoint(1), mCurve, baseDirection);
                    if (projectedP0 == null)
                        continue;

                    if (curve.GetType().Equals(typeof(Line)))
                    {
                        BrxGeometryUtils.createNewLine(projectedP1, projectedP0, ref line);
                        if (line != null)
                        {
                            // The new curve replaces the old one in the loop's own array, so the
                            // change is visible through Loops and in the profiles built
                            // afterwards. Curves that are neither a Line nor an Arc are left
                            // unchanged.
                            loop.CurveArray[i] = line;
                        }
                    }
                    else if (curve.GetType().Equals(typeof(Arc)))
                    {
                        // An arc is rebuilt from its two projected ends and its projected
                        // midpoint, so it keeps its bulge after being moved onto the surface.
                        projectedMedPoint = projectPointOnPlane(curve.Evaluate(0.5, true), mCurve, baseDirection);
                        if (projectedMedPoint != null
                            && BrxGeometryUtils.createNewArc(projectedP1, projectedP0, projectedMedPoint, ref arc) == ResultStatus.kOk
                            && arc != null)
                        {
                            loop.CurveArray[i] = arc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two steps. First the point is projected onto the base curve, giving a foot
        /// point. Then the point is projected onto an unbound line that runs through the foot point
        /// along planeNormal. For example, a base line from (0,0,0) to (10,0,0), normal (0,0,1) and
        /// point (3,4,5) give the foot (3,0,0) and the result (3,0,5). The point keeps its height
        /// along the normal but loses any offset to the side of the base curve. Any null input or
        /// failed projection returns null.
        /// </summary>
        private XYZ projectPointOnPlane(XYZ point, Curve planeBaseCurve, XYZ planeNormal)
        {
            if (point == null)
            {
                return null;
            }

            if (planeBaseCurve == null)
            {
                return null;
            }

            if (planeNormal == null)
            {
                return null;
            }

            Curve planeOrigin = planeBaseCurve;
            if (planeBaseCurve.GetType().Equals(typeof(Line)))
            {
                // A Line base curve is swapped for an unbound line through its two ends, so the
                // foot point is not held to the segment's ends. An arc base curve is projected
                // onto as it is.
                planeOrigin = Line.CreateUnbound(planeBaseCurve.GetEndPoint(0), planeBaseCurve.GetEndPoint(1) - planeBaseCurve.GetEndPoint(0));
            }
            IntersectionResult result = planeOrigin.Project(point);
            if (result == null)
            {
                return null;
            }

            XYZ intResultPoint = result.XYZPoint;
            if (intResultPoint == null)
            {
                return null;
            }

            Line crossLine = Line.CreateUnbound(intResultPoint, planeNormal);
            if (crossLine == null)
            {
                return null;
            }

            result = crossLine.Project(point);
            if (result == null)
            {
                return null;
            }

            XYZ projectedPoint = result.XYZPoint;
            if (projectedPoint == null)
            {
                return null;
            }

            return projectedPoint;
        }

        /// <summary>
        /// Builds an arc across a cylindrical face at the height of the given point along the axis.
        /// The face's two radius vectors must have equal lengths, so the cross-section has to be a
        /// circle. A full circle of that radius is first built around the face origin, running from
        /// 0 to 2π.
        /// </summary>
        private Arc getCylindricalFaceBaseCurve(CylindricalFace face, XYZ point)
        {
            IntersectionResult result;
            Arc baseCurve = null;
            if (face == null)
            {
                return null;
            }

            if (point == null)
            {
                return null;
            }

            XYZ radiusXYZ = face.get_Radius(0);
            XYZ radiusZXY = face.get_Radius(1);
            if (radiusXYZ == null)
            {
                return null;
            }

            if (radiusZXY == null)
            {
                return null;
            }

            double length = radiusXYZ.GetLength();
            if (!BrxUtilDb.isEqual(length, radiusZXY.GetLength()))
            {
                return null;
            }

            XYZ upVector = radiusXYZ.Normalize();
            radiusZXY = radiusZXY.Normalize();

            baseCurve = null;
            BrxGeometryUtils.createNewArc(face.Origin, length, 0.0, 6.2831853071795862, upVector, radiusZXY, ref baseCurve);
            if (baseCurve == null)
            {
                return null;
            }

            BoundingBoxUV box = face.GetBoundingBox();
            if (box == null)
            {
                return null;
            }

            XYZ centerPoint;
            XYZ upPoint;
            // The face is evaluated at the UV box's min corner, max corner and centre. Projecting
            // those points onto the circle removes any offset along the axis, so they keep only
            // their position around the circle.
            XYZ bottomPoint = face.Evaluate(box.Min);
            if (bottomPoint == null)
            {
                return null;
            }

            result = baseCurve.Project(bottomPoint);
            if (result == null)
            {
                return null;
            }
            bottomPoint = result.XYZPoint;

            upPoint = face.Evaluate(box.Max);
            if (upPoint == null)
            {
                return null;
            }

            result = baseCurve.Project(upPoint);
            if (result == null)
            {
                return null;
            }
            upPoint = result.XYZPoint;

            centerPoint = face.Evaluate((box.Min + box.Max) / 2.0);
            if (centerPoint == null)
            {
                return null;
            }

            result = baseCurve.Project(centerPoint);
            if (result == null)
            {
                return null;
            }
            centerPoint = result.XYZPoint;

            Line angleCurve = Line.CreateUnbound(face.Origin, face.Axis);
            if (angleCurve == null)
            {
                return null;
            }

            // Projecting the point onto the axis through the face origin gives shiftVector, which
            // is the point's offset along the axis. Adding it to the three circle points lifts
            // them to the point's height, and the arc through them is the result. The method
            // returns null if any step fails.
            result = angleCurve.Project(point);
            if (result == null)
            {
                return null;
            }
            XYZ shiftVector = result.XYZPoint - face.Origin;
            if (shiftVector == null)
            {
                return null;
            }

            if (BrxGeometryUtils.createNewArc(bottomPoint + shiftVector, upPoint + shiftVector, centerPoint + shiftVector, ref baseCurve) != ResultStatus.kOk)
            {
                baseCurve = null;
            }

            if (baseCurve == null)
            {
                return null;
            }

            return baseCurve;
        }

        /// <summary>
        /// Builds a line segment across a planar face. The segment covers the face's extent along
        /// its XVector and lies at the point's offset along the face normal. For example, with
        /// origin (0,0,0), X = (1,0,0), Y = (0,1,0), UV corners evaluating to (2,1,0) and (7,3,0),
        /// and point (4,4,6), the corners project to (2,0,0) and (7,0,0). The shift along the
        /// normal is (0,0,6), so the result runs from (2,0,6) to (7,0,6).
        /// </summary>
        private Line getPlanarFaceBaseCurve(PlanarFace face, XYZ point)
        {
            IntersectionResult result;
            Line baseCurve = null;
            if (face == null)
            {
                return null;
            }

            if (point == null)
            {
                return null;
            }

            XYZ faceXVector = face.XVector;
            XYZ faceYVector = face.YVector;
            if (faceXVector == null)
            {
                return null;
            }

            if (faceYVector == null)
            {
                return null;
            }

            baseCurve = Line.CreateUnbound(face.Origin, faceXVector);
            if (baseCurve == null)
            {
                return null;
            }

            BoundingBoxUV box = face.GetBoundingBox();
            if (box == null)
            {
                return null;
            }

            XYZ firstPoint;
            XYZ secondPoint;
            firstPoint = face.Evaluate(box.Min);
            if (firstPoint == null)
            {
                return null;
            }

            result = baseCurve.Project(firstPoint);
            if (result == null)
            {
                return null;
            }

            firstPoint = result.XYZPoint;

            secondPoint = face.Evaluate(box.Max);
            if (secondPoint == null)
            {
                return null;
            }

            result = baseCurve.Project(secondPoint);
            if (result == null)
            {
                return null;
            }
            secondPoint = result.XYZPoint;

            // The normal line uses XVector×YVector, so the shift is measured along the face normal
            // and not along any in-plane direction.
            Line angleCurve = Line.CreateUnbound(face.Origin, faceXVector.CrossProduct(faceYVector));
            if (angleCurve == null)
            {
                return null;
            }

            result = angleCurve.Project(point);
            if (result == null)
            {
                return null;
            }

            XYZ shiftVector = result.XYZPoint - face.Origin;
            if (shiftVector == null)
            {
                return null;
            }

            baseCurve = null;
            BrxGeometryUtils.createNewLine(firstPoint + shiftVector, secondPoint + shiftVector, ref baseCurve);
            if (baseCurve == null)
            {
                return null;
            }

            return baseCurve;
        }

        /// <summary>
        /// Builds a profile from all the loops and a transform. The transform rotates the face
        /// direction, which is mNormal crossed with the base curve's end-to-end vector, onto the Z
        /// axis. When that direction is already parallel to Z, no rotation is made and the
        /// transform ends up as the identity. Both out parameters are reset first. The result only
        /// reflects the outcome of transformCurves.
        /// </summary>
        private ResultStatus getFaceCurvesProfile(ref BrxGeProfile faceProfile, ref Transform profileTransform)
        {
            int i;
            CurveArrArray curveArrPtr2;
            BrxGeProfile pr;
            CurveArrArray curveArrPtr3;
            XYZ eulerAnglesXYZ;
            BrxLoop cur;
            ResultStatus result = ResultStatus.kOk;

            faceProfile = null;
            profileTransform = null;

            try
            {
                eulerAnglesXYZ = (mNormal.CrossProduct(mCurve.GetEndPoint(1) - mCurve.GetEndPoint(0))).Normalize();
                if (!BrxGeometryUtils.isVectorsParallel(eulerAnglesXYZ, XYZ.BasisZ))
                {
                    // The rotation is about the axis perpendicular to both the direction and Z,
                    // through the origin, by the angle between them. This turns the direction onto
                    // Z.
                    profileTransform = Transform.CreateRotationAtPoint(eulerAnglesXYZ.CrossProduct(XYZ.BasisZ), eulerAnglesXYZ.AngleTo(XYZ.BasisZ), XYZ.Zero);
                }

                curveArrPtr3 = new CurveArrArray();
                curveArrPtr2 = new CurveArrArray();
                for (i = 0; i < mLoops.Count; i++)
                {
                    cur = mLoops[i];
                    if (cur == null)
                        continue;

                    curveArrPtr3.Append(cur.CurveArray);
                }
                if (profileTransform != null)
                {
                    // Before rotating, the curves are cloned into a separate array, so the stored
                    // loops are never moved. Without a rotation, the profile is built straight
                    // from the stored loop arrays.
                    BrxGeometryUtils.cloneCurves(curveArrPtr3, curveArrPtr2);

                    result = BrxGeometryUtils.transformCurves(curveArrPtr2, profileTransform);
                }
                else
                {
                    curveArrPtr2 = curveArrPtr3;
                }
                pr = BrxGeProfile.createFromCurves(curveArrPtr2);
                faceProfile = pr;
                if (pr != null)
                {
                    pr.makeAllExteriorRingsNonVoid();
                }
            }
            catch(Exception)
            {
            }

            // If an exception was thrown above, or no profile was produced, the caller still gets
            // an empty profile. A missing transform becomes the identity, so both out values are
            // always non-null on return.
            if (faceProfile == null)
            {
                faceProfile = new BrxGeProfile();
            }
            if (profileTransform == null)
            {
                profileTransform = Transform.Identity;
            }
            return result;
        }

        /// <summary>
        /// The reference curve for projection: a Line for planar faces and an Arc for cylindrical
        /// ones. It also sets the direction used when orienting the profile.
        /// </summary>
        private Curve mCurve;
        private XYZ mNormal;
        private FaceType mFaceType;
        /// <summary>
        /// Set to request a single run of updateGeometryPrecision. That method clears the flag
        /// before it does its work.
        /// </summary>
        private bool mbUpdateGeometryPrecision;
        private CurveArray mGridLines;
        private byte mInfo;
        /// <summary>
        /// Readonly and never replaced. Loops are only appended by addLoop and copyFrom, while the
        /// curves inside them can be replaced by the precision pass.
        /// </summary>
        private readonly List<BrxLoop> mLoops = new List<BrxLoop>();
    }

    /// <summary>
    /// A list of face records that can itself be disposed and persisted. DefaultMember("Item")
    /// exposes the list indexer as the default member.
    /// </summary>
    [Guid("A37AAA9B-7FB5-4FF0-9F97-718D3D1B6BE0"), DefaultMember("Item")]
    public class BrxFaceDataArray : List<BrxFaceData>, BrxIPersistency, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public BrxFaceDataArray()
        {
        }

        /// <summary>
        /// Only an explicit Dispose reaches releaseResources. The elements are not disposed here.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                releaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Appends a copy of each source record to the end of this list without clearing what is
        /// already there. Each copy gets its own cloned curves through BrxFaceData.copyFrom.
        /// </summary>
        public void copyFrom(BrxFaceDataArray pfaceDataArr)
        {
            BrxFaceData facedata;

            foreach (BrxFaceData facedata1 in pfaceDataArr)
            {
                facedata = new BrxFaceData();
                facedata.copyFrom(facedata1);
                Add(facedata);
            }
        }

        /// <summary>
        /// Every non-null element appends its lines to the same curveArray using the overload
        /// called with false. The output array is not cleared first, so lines from earlier calls
        /// are kept. A null output array returns kInvalidInput.
        /// </summary>
        public ResultStatus generateHashLines(object obj, CurveArray curveArray)
        {
            short thisSize;
            short i = 0;
            if (curveArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxFaceData thisValue;
            thisSize = (short)(Count);

            for (i = 0; i < thisSize; i++)
            {
                thisValue = this[i];
                if (thisValue != null)
                {
                    thisValue.generateHashLines(false, obj, curveArray);
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends one record for each non-null face of the solid, built by the single-face
        /// setGeometry overload. The status of that overload is not checked, so a face that fails
        /// still adds a record. The list is not cleared first.
        /// </summary>
        public ResultStatus setGeometry(BrxSolid solid)
        {
            if (solid == null)
            {
                return ResultStatus.kInvalidInput;
            }

            BrxFaceData facedata;
            Face face;

            FaceArray faceArr = solid.getFaceArray();
            if (faceArr == null)
            {
                return ResultStatus.kInvalidInput;
            }

            foreach (var face1 in faceArr)
            {
                face = (Face)face1;

                if (face == null)
                    continue;

                facedata = new BrxFaceData();
                if (facedata == null)
                    continue;

                facedata.setGeometry(face);
                Add(facedata);
            }

            return ResultStatus.kOk;
        }

        private void releaseResources()
        {
        }
    }
}
