/*
 * Measures points in a local frame built from a curve and a vector, so the inherited box ranges
 * describe an object lying along a path. add(XYZ) projects a point onto the curve to get its first
 * coordinate, splits the remaining offset into a signed side distance and a signed distance along
 * the vector, and passes the three values to the base add. The init overloads set the curve and
 * vector from a line, a curve or a model element, then call reset. Geometry collection, axis
 * caching and debug drawing all work from the same curve and vector, and Dispose tears everything
 * down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxGeometry
{
    public class BrxCurveVectorBox : BrxBoundingBoxXYZ
    {
        /// <summary>
        /// Path for the frame's first coordinate; the init overloads replace it and destroy
        /// disposes it.
        /// </summary>
        private Autodesk.Revit.DB.Curve mCurve;

        /// <summary>
        /// Direction of the third coordinate; init(XYZ, XYZ, XYZ) stores the caller's object, while
        /// init(Curve, XYZ) stores a copy.
        /// </summary>
        private XYZ mVector;

        /// <summary>
        /// When true, add(CurveArray) turns the working curve array into face loops and add(XYZ)
        /// records a point for each measured point in mPoints.
        /// </summary>
        private bool mbCollectGeometry;
        private readonly CurveArrArray mCurveArrArray = new CurveArrArray();

        private readonly BrxArray mFaceGeometry = new BrxArray();

        private CurveArray mCurveArray;

        private readonly List<XYZ> mPoints = new List<XYZ>();

        private readonly List<XYZ> mAxes = new List<XYZ>();

        private bool mbAxesInited;

        /// <summary>
        /// Disposes and nulls the curve and vector when they are held, passes both curve-array
        /// fields to BrxUtil.clearObject and empties the face geometry. Dispose runs it first.
        /// </summary>
        private void destroy()
        {
			IDisposable disposable;

			object rpValue;
			if (mCurve != null)
			{
				Curve curve = this.mCurve;
				if (curve != null)
				{
					curve.Dispose();
				}
				this.mCurve = null;
			}
			XYZ rpValue2 = this.mVector;
			if (rpValue2 != null)
			{
				disposable = rpValue2 as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				this.mVector = null;
			}
			rpValue = this.mCurveArrArray;
			BrxUtil.clearObject(ref rpValue);
			this.mFaceGeometry.deleteAll();
			object value = this.mCurveArray;
			BrxUtil.clearObject(ref value);
		}

		/// <summary>
		/// Clones the source box's curve and shares its vector reference; the cached geometry and
		/// points are cleared and not copied.
		/// </summary>
		public void copyFrom(BrxCurveVectorBox box)
		{
			this.mCurve = box.mCurve != null ? box.mCurve.Clone() : null;
			this.mVector = box.mVector;
			this.mbCollectGeometry = box.mbCollectGeometry;
			object value;
			// The target's curve arrays are cleared and then filled from the source's through
			// BrxUtil.copy, while the face loops and the working array start empty.
			value = this.mCurveArrArray;
			BrxUtil.clearObject(ref value);
			CurveArrArray curveArrArray = this.mCurveArrArray;
			BrxUtil.copy(ref curveArrArray, box.mCurveArrArray);
			this.mFaceGeometry.removeAll();
			this.mCurveArray = null;
			value = this.mPoints;
			BrxUtil.clearObject(ref value);
		}

		/// <summary>
		/// Returns kOk for any non-null input, and base.add handles the curves. When collecting, a
		/// non-empty mCurveArray becomes a BrxLoop, and the array is appended to mCurveArrArray
		/// only if the face geometry accepts the loop; a rejected loop is disposed. mCurveArray is
		/// nulled before and after, so one call's array never carries into the next.
		/// </summary>
		public override ResultStatus add(CurveArray curves)
		{
			if (curves == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (this.mbCollectGeometry)
			{
				this.mCurveArray = null;
			}
			base.add(curves);
			if (this.mbCollectGeometry)
			{
				CurveArray curveArray = this.mCurveArray;
				if (curveArray != null && curveArray.Size > 0)
				{
					BrxLoop brxLoop = new BrxLoop(this.mCurveArray);
					if (brxLoop != null)
					{
						if (this.mFaceGeometry.add(brxLoop) == ResultStatus.kOk)
						{
							this.mCurveArrArray.Append(this.mCurveArray);
						}
						else
						{
							brxLoop.Dispose();
						}
					}
				}
				this.mCurveArray = null;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Needs a prior init; without a curve or vector it returns kInvalidInput. Example with a
		/// line from (0,0,0) to (10,0,0) and vector Z: point (3,2,5) projects to linePoint (3,0,0)
		/// at normalized parameter 0.3, and lineDirection is Z×X = Y. The projection p onto the
		/// vertical line through linePoint is (3,0,5), so x = 2 on the +Y side and y = 5 along +Z.
		/// The base then receives the line's raw parameter, 2 and 5.
		/// </summary>
		public override ResultStatus add(Autodesk.Revit.DB.XYZ point)
		{
			if (point == null)
				return ResultStatus.kInvalidInput;

			if (mCurve == null)
				return ResultStatus.kInvalidInput;

			if (mVector == null)
				return ResultStatus.kInvalidInput;

			IntersectionResult intersectResult = null;

			intersectResult = mCurve.Project(point);

			if (intersectResult == null)
				return ResultStatus.kInvalidInput;

			XYZ linePoint = intersectResult.XYZPoint;

			if (linePoint == null)
				return ResultStatus.kInvalidInput;

			double curveParam = mCurve.ComputeNormalizedParameter(intersectResult.Parameter);

			if (curveParam < 0.0)
				curveParam = 0.0;
			else if (curveParam > 1.0)
				curveParam = 1.0;

			XYZ lineDirection = null;
			Autodesk.Revit.DB.Line lineInOppDir = null;

			XYZ vectorDir = null;

			double curveX = 0.0;
			{
				// For non-line curves the first coordinate is the curve length scaled by the
				// normalized parameter; for lines it is the raw parameter.
				if (mCurve.GetType() != typeof(Autodesk.Revit.DB.Line))
				{
					curveX = mCurve.Length * curveParam;
				}
				else
				{
					curveX = mCurve.ComputeRawParameter(curveParam);
				}

				if (mCurve.GetType() != typeof(Autodesk.Revit.DB.Line))
				{
					// With normalized evaluation, BasisY of the derivative transform is the second
					// derivative, so the side direction points where the curve bends; for an arc
					// that is toward its center.
					Transform deriv = mCurve.ComputeDerivatives(curveParam, true);
					if (deriv == null)
					{
						return ResultStatus.kInvalidInput;
					}
					lineDirection = deriv.BasisY.Normalize();
				}
				else
				{
					vectorDir = (mCurve.GetEndPoint(1) - mCurve.GetEndPoint(0)).Normalize();
					if (vectorDir == null)
						return ResultStatus.kInvalidInput;

					// For lines the side direction is vector × line direction, which is
					// perpendicular to both.
					lineDirection = mVector.CrossProduct(vectorDir).Normalize();
				}
			}

			if (lineDirection == null)
				return ResultStatus.kInvalidInput;

			// Projecting onto the unbound line through linePoint along mVector separates the side
			// offset x from the offset y along mVector.
			lineInOppDir = Autodesk.Revit.DB.Line.CreateUnbound(linePoint, mVector);
			if (lineInOppDir == null)
				return ResultStatus.kInvalidInput;

			intersectResult = lineInOppDir.Project(point);


			if (intersectResult == null)
				return ResultStatus.kInvalidInput;

			XYZ p = intersectResult.XYZPoint;

			double x, y;

			if (p == null)
				return ResultStatus.kInvalidInput;

			x = p.DistanceTo(point);
			vectorDir = (point - p).Normalize();
			if (vectorDir == null)
				return ResultStatus.kInvalidInput;
			// Signs come from comparing each offset's direction with lineDirection and with
			// mVector, so points on opposite sides get opposite signs.
			if (vectorDir.DotProduct(lineDirection) < 0.0)
				x = -x;

			y = p.DistanceTo(linePoint);
			vectorDir = (p - linePoint).Normalize();

			if (vectorDir == null)
				return ResultStatus.kInvalidInput;
			if (vectorDir.DotProduct(mVector) < 0.0)
				y = -y;

			add(curveX, x, y);

			if (mbCollectGeometry)
			{
				// This equals p only when mVector has unit length; otherwise y is scaled by that
				// length.
				XYZ pp = linePoint + mVector*y;

				if (pp != null)
					mPoints.Add(pp);
			}

			return ResultStatus.kOk;
		}

        public ResultStatus init(XYZ linePoint, XYZ lineDirection, XYZ vector)
        {
            Autodesk.Revit.DB.Line line = null;

            if (linePoint == null)
                return ResultStatus.kInvalidInput;

            if (lineDirection == null)
                return ResultStatus.kInvalidInput;

            if (vector == null)
                return ResultStatus.kInvalidInput;
            {
				BrxGeometryUtils.createNewLine(linePoint - lineDirection * 1e10, linePoint + lineDirection * 1e10, ref line);
            }
            mCurve = line;
            mVector = vector;
            reset();
            return ResultStatus.kOk;
        }

        public ResultStatus init(Autodesk.Revit.DB.Curve curve, XYZ vector)
        {
            if (curve == null)
                return ResultStatus.kInvalidInput;

            if (vector == null)
                return ResultStatus.kInvalidInput;

            // Clone and the new XYZ copy the inputs, so later changes to the caller's objects do
            // not reach the box.
            mCurve = curve.Clone();
            mVector = new XYZ(vector.X, vector.Y, vector.Z);
            reset();
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Sets mCurve to null first, so the later null checks show whether this call produced a
        /// curve. Walls and the two other listed categories that have a location curve use that
        /// curve with world Z as the vector. Family instances use hand × facing as the vector and
        /// return kOk without checking the nested init results; any other element returns
        /// kNotImplementedYet.
        /// </summary>
        public ResultStatus init(Element element)
        {
            FamilyInstance elementInstance = element as FamilyInstance;
            XYZ vector = null;
            Autodesk.Revit.DB.BoundingBoxXYZ bb = null;
            LocationPoint location = null;
            double distanceAlongLine;
            Autodesk.Revit.DB.Line line = null;
            XYZ direction = null;

            LocationCurve locationCurve = null;
            Autodesk.Revit.DB.Line aline = null;

            Autodesk.Revit.DB.View view = null;

            aline = null;

            if (element == null)
				return ResultStatus.kInvalidInput;

            if (element.Category == null)
				return ResultStatus.kInvalidInput;

            mCurve = null;

			if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls
				|| element.Category.Id.IntegerValue == -2003500
				|| element.Category.Id.IntegerValue == -2000321)
			{
				LocationCurve locCurve = element.Location as LocationCurve;
			
				if (locCurve != null)
				{
					init(locCurve.Curve, XYZ.BasisZ);
					return ResultStatus.kOk;
				}
			}

			if (elementInstance != null)
            {
                location = elementInstance.Location as LocationPoint;
                locationCurve = element.Location as LocationCurve;
                if (locationCurve != null)
                {
                    vector = elementInstance.HandOrientation.CrossProduct(elementInstance.FacingOrientation);
                    line = locationCurve.Curve as Autodesk.Revit.DB.Line;
                    // When the location line runs parallel to the vector, the frame is built from
                    // the line's start point along the hand orientation; otherwise the location
                    // curve itself becomes the path.
                    if (line != null
                        && BrxGeometryUtils.isVectorsParallel(vector, line.Direction))
                    {
						init(line.GetEndPoint(0), elementInstance.HandOrientation, vector);
                    }
                    else
                    {
                        init(locationCurve.Curve, vector);
                    }
                }

                if (mCurve == null && location != null)
                {
                    view = null;
                    bb = null;
                    direction = null;
                    aline = null;
                    BrxViewsManager.instance().getTemporary3DView(ref view);
                    if (view != null)
						bb = element.get_BoundingBox(view);
					if (bb != null && elementInstance.HandOrientation != null)
                        direction = elementInstance.HandOrientation.Normalize();
                    if (direction != null)
                    {
                        distanceAlongLine = bb.Min.DistanceTo(bb.Max);
                        // Example: a bounding-box diagonal of 3 gives a line from 30 behind to 30
                        // ahead of the point along the hand direction. A diagonal of 0.0012 or
                        // less skips the line and falls back to the point-based init.
                        if (distanceAlongLine > 0.0012)
                            BrxGeometryUtils.createNewLine(location.Point - direction * 10.0 * distanceAlongLine, location.Point + direction * 10.0 * distanceAlongLine, ref aline);
                        if (aline != null)
                            init(aline, direction.CrossProduct(elementInstance.FacingOrientation));
                    }
                    if (mCurve == null)
                        init(location.Point, elementInstance.HandOrientation, elementInstance.HandOrientation.CrossProduct(elementInstance.FacingOrientation));
                }



                return ResultStatus.kOk;
            }

            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Divides the middle of the X range by the curve length to get a normalized parameter and
        /// returns the curve point there. For example, an X range of 2 to 8 on a curve of length 10
        /// gives 5 / 10 = 0.5, the midpoint. Returns null when there is no curve.
        /// </summary>
        public XYZ getRangeXMiddlePoint()
        {
            double range;
            range = mRangeX.Middle;
            
            if (mCurve == null)
                return null;
            range /= mCurve.Length;
            Transform trans = mCurve.ComputeDerivatives(range, true);
            
            if (trans == null)
                return null;

            return trans.Origin;
        }

        public Autodesk.Revit.DB.Curve Curve
		{
			get
			{
				return this.mCurve;
			}
			set
			{
				this.mCurve = value;
			}
		}

		public XYZ Vector
		{
			get
			{
				return this.mVector;
			}
			set
			{
				this.mVector = value;
			}
		}

		public bool CollectGeometry
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.mbCollectGeometry;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.mbCollectGeometry = value;
			}
		}

		public CurveArrArray CurveArrArray
		{
			get
			{
				return this.mCurveArrArray;
			}
		}

		/// <summary>
		/// Builds the axes once, on first access: 0 is the unit chord from the curve's start point
		/// to its end point, 1 is vector × chord, and 2 is the unit vector. They stay cached, so
		/// later Curve or Vector changes or a new init leave them as they were. Valid indices are 0
		/// to 2, and both curve and vector must be set.
		/// </summary>
		public XYZ this[int i]
		{
			get
			{
				if (!this.mbAxesInited)
				{
					Autodesk.Revit.DB.Curve curve = this.mCurve;
					XYZ curveDirection = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();

					XYZ vector = this.mVector.Normalize();

					this.mAxes.Add(curveDirection);
					this.mAxes.Add(vector.CrossProduct(curveDirection).Normalize());
					this.mAxes.Add(vector);
					this.mbAxesInited = true;
				}
				return this.mAxes[i];
			}
		}

		/// <summary>
		/// Debug aid that draws the three axes from BodyCentroid as unit-length red, green and blue
		/// lines, then the box edges in color, sized by the inherited ranges.
		/// </summary>
		public void dbgDrawBox(XYZ BodyCentroid, BrxUtils.Colors color)
		{
			XYZ axisX = this[0];
			XYZ axisY = this[1];
			XYZ axisZ = this[2];
			Element element = null;
			BrxUtil.addLineToProject(BodyCentroid, BodyCentroid + axisX, Colors.kRed, null, false, ref element);
			BrxUtil.addLineToProject(BodyCentroid, BodyCentroid + axisY, Colors.kGreen, null, false, ref element);
			BrxUtil.addLineToProject(BodyCentroid, BodyCentroid + axisZ, Colors.kBlue, null, false, ref element);
			// Half-extents along each axis give the eight corners around BodyCentroid; the twelve
			// lines below are the box edges. Each corner is named by the signs of its X, Y and Z
			// offsets, P for plus and N for minus.
			double halfX = this.mRangeX.Distance * 0.5;
			double halfZ = this.mRangeZ.Distance * 0.5;
			double halfY = this.mRangeY.Distance * 0.5;
			XYZ cornerPPP = BodyCentroid + axisX * halfX + axisY * halfY + axisZ * halfZ;
			XYZ cornerPPN = BodyCentroid + axisX * halfX + axisY * halfY - axisZ * halfZ;
			XYZ cornerPNP = BodyCentroid + axisX * halfX - axisY * halfY + axisZ * halfZ;
			XYZ cornerPNN = BodyCentroid + axisX * halfX - axisY * halfY - axisZ * halfZ;
			XYZ cornerNPP = BodyCentroid - axisX * halfX + axisY * halfY + axisZ * halfZ;
			XYZ cornerNPN = BodyCentroid - axisX * halfX + axisY * halfY - axisZ * halfZ;
			XYZ cornerNNP = BodyCentroid - axisX * halfX - axisY * halfY + axisZ * halfZ;
			XYZ cornerNNN = BodyCentroid - axisX * halfX - axisY * halfY - axisZ * halfZ;
			// The first four edges outline the +X face, the next four join it to the -X face, and
			// the last four outline the -X face.
			BrxUtil.addLineToProject(cornerPPP, cornerPPN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPPN, cornerPNN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPNN, cornerPNP, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPNP, cornerPPP, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPPP, cornerNPP, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPNP, cornerNNP, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPNN, cornerNNN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerPPN, cornerNPN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerNPP, cornerNPN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerNPN, cornerNNN, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerNNN, cornerNNP, color, null, false, ref element);
			BrxUtil.addLineToProject(cornerNNP, cornerNPP, color, null, false, ref element);
		}

		/// <summary>
		/// Runs destroy, then the base dispose, then releases the face geometry and the curve
		/// arrays, each in a finally so later steps still run if an earlier one throws. When not
		/// disposing, only the base is called.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.destroy();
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
							this.mFaceGeometry.Dispose();
						}
						finally
						{
							this.mCurveArrArray.Dispose();
						}
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
