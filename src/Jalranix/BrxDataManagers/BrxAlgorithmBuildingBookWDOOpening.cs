/*
 * Computes measures for building openings and the faces used to highlight them, as an algorithm
 * registered with the cache under kBbiWDOOpening. The openings are generic model openings and
 * openings hosted in walls, columns, framing, floors, ceilings, roofs and panels.
 * runAlgorithmStandard hands the context's opening ids to the window/door calculation manager,
 * together with a factory for opening data. The public Compute methods and AddHighlightFaces each
 * take an opening's cached element, its host and its solid body. Dimensions come from boxes
 * aligned to a curve derived from the host and to the vertical axis, with fallbacks when there is
 * no body or no usable centroid. A file-level comparer orders face/intersection pairs by their
 * distance from a reference point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using Parameter = Autodesk.Revit.DB.Parameter;
using Jalranix.BrxDataManagers;

/// <summary>
/// Sorts face/intersection pairs so that the intersection nearest the reference point comes first.
/// </summary>
internal class FaceWithIntersectDistanceComparator : IComparer<Tuple<Autodesk.Revit.DB.Face, IntersectionResult>>
{
	private XYZ mReferencePoint;

	public FaceWithIntersectDistanceComparator(XYZ referencePoint)
	{
		mReferencePoint = referencePoint;
	}

	/// <summary>
	/// Compares squared distances, which keeps the same order as true distances without a square
	/// root. Equal distances return 0, so tied faces keep no defined order under an unstable sort.
	/// </summary>
	public virtual int Compare(Tuple<Autodesk.Revit.DB.Face, IntersectionResult> f0, Tuple<Autodesk.Revit.DB.Face, IntersectionResult> f1)
	{
		double num = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f0.Item2.XYZPoint);
		double pointsSquaredDistance = BrxGeometryUtils.GetPointsSquaredDistance(mReferencePoint, f1.Item2.XYZPoint);
		if (num < pointsSquaredDistance)
		{
			return -1;
		}
		if (num > pointsSquaredDistance)
		{
			return 1;
		}
		return 0;
	}
}
namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmBuildingBookWDOOpening : BrxAlgorithmStandard
	{
		/// <summary>
		/// Owned by this instance and released last in Dispose(true).
		/// </summary>
		private readonly BrxMap mSubareaNames = new BrxMap();

		private void ReleaseResources()
		{
		}

		/// <summary>
		/// newDataType is ignored; each call yields a fresh, uninitialised algorithm.
		/// </summary>
		public override object createNew(NewDataType newDataType)
		{
			return new BrxAlgorithmBuildingBookWDOOpening();
		}

		/// <summary>
		/// Serves two requests. A priority query only sets the algorithm priority and returns. Any
		/// other call, including a null context, registers a new instance with the cache.
		/// </summary>
		public override void registerData(BrxRegisterContextData registerContextData)
		{
			if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
			{
				registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
				return;
			}
			BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
			if (cacheAlgorithmData != null)
			{
				cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiWDOOpening, new BrxAlgorithmBuildingBookWDOOpening());
			}
		}

		/// <summary>
		/// One step is declared here, and runAlgorithmStandard calls makeStep once.
		/// </summary>
		public override ResultStatus init()
		{
			mStepNumber = 1;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns kOk whatever base.end does.
		/// </summary>
		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The calculation's openings (the generic model openings, niches, its selection takes),
		/// each with its measures, as the window and door steps compute theirs.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			Jalranix.BrxDiagnosis.BrxLogManager.instance().WriteLine("BrxAlgorithmBuildingBookWDOOpening::runAlgorithmStandard");
			BrxBuildingBookCalculationContextData contextData = BrxBuildingBookManager.instance().CalculationContextData;
			// Without a calculation context nothing is computed and no step is made.
			if (contextData == null)
				return ResultStatus.kNotFound;
			// makeStep runs whatever status the window/door computation returns, and that status
			// is passed back unchanged.
			ResultStatus status = BrxWDOCalculationManager.instance().computeWindowsDoors(contextData.OpeningIds, EElementCategory.kOpenings, BrxWDOOpeningData.createInstance, null);
			base.makeStep();
			return status;
		}

		/// <summary>
		/// Fills height, width and depth through sequential branches, not exclusive ones, so a
		/// later matching branch overwrites an earlier result. A generic model opening in a wall,
		/// for example, first gets oriented-box values and then wall-box values. Values stay as
		/// passed in when no branch applies.
		/// </summary>
		public ResultStatus ComputeOpeningDimensions(
		  BrxCacheWDOWindowDoorOpeningData cacheData,
		  BrxSolid pBody,
		  XYZ Centroid,
		  ref double dHeight,
		  ref double dWidth,
		  ref double dDepth)
		{
			if (cacheData == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.Element openingElement = cacheData.Element;
			if (openingElement == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.Element hostElement = cacheData.Host.getElement();
			if (hostElement == null)
				return ResultStatus.kInvalidInput;
			// Without a valid solid, the call is delegated to the no-body variant, which only
			// reports a status.
			if (!BrxSolid.isValid(pBody))
				return ComputeOpeningDimensionsNoBody(cacheData, Centroid, ref dHeight, ref dWidth, ref dDepth);
			Curve curve = null;
			// This branch does not return, so the wall, column and floor branches below may still
			// replace these values.
			if (BrxUtil.isGenericModelOpening(openingElement))
			{
				BrxCurveVectorBox obb = pBody.OrientedBoundingBox;
				if (obb == null)
					return ResultStatus.kInvalidInput;
				dWidth = obb.Width;
				dHeight = obb.Height;
				dDepth = obb.Depth;
			}
			// Panel hosts use the body's oriented box and always return kOk. If the box is
			// missing, the inputs are left untouched.
			if (hostElement.GetType() == typeof(Panel))
			{
				BrxCurveVectorBox obb = pBody.OrientedBoundingBox;
				if (obb != null)
				{
					dWidth = obb.Width;
					dHeight = obb.Height;
					dDepth = obb.Depth;
				}
				return ResultStatus.kOk;
			}
			if (BrxUtil.isWallOpening(openingElement) || BrxUtil.isWall(hostElement))
			{
				if (hostElement.Location == null)
					return ResultStatus.kInvalidInput;
				LocationCurve location = hostElement.Location as LocationCurve;
				if (location == null)
					return ResultStatus.kInvalidInput;
				Autodesk.Revit.DB.Curve wallCurve = location.Curve;
				if (wallCurve == null)
					return ResultStatus.kInvalidInput;
				// Derives a curve on the wall axis, fitted to the body. The box built on that
				// curve and on Z measures width along the wall and height vertically.
				BrxGeometryUtils.getLocationCurveOffset(wallCurve, pBody, Jalranix.BrxEnums.Location.kOnAxis, 0.0, false, ref curve);
				if (curve == null)
					return ResultStatus.kInvalidInput;
				XYZ basisZ = XYZ.BasisZ;
				using (BrxCurveVectorBox curveVectorBox = new BrxCurveVectorBox())
				{
					curveVectorBox.init(curve, basisZ);
					curveVectorBox.add(pBody);
					dWidth = curveVectorBox.Width;
					dHeight = curveVectorBox.Height;
					dDepth = curveVectorBox.Depth;
					Autodesk.Revit.DB.Opening opening = openingElement as Autodesk.Revit.DB.Opening;
					// For openings with a rectangular boundary in the one category checked here,
					// width on an arc wall becomes arc length rather than the box extent.
					if (opening != null && opening.BoundaryRect != null && opening.BoundaryRect.Count > 0 && (int)openingElement.Category.BuiltInCategory == -2000999)
					{
						IList<XYZ> boundaryRect = opening.BoundaryRect;
						XYZ firstCorner = new XYZ(boundaryRect[0].X, boundaryRect[0].Y, 0.0);
						XYZ chord = new XYZ(boundaryRect[1].X, boundaryRect[1].Y, 0.0) - firstCorner;
						Autodesk.Revit.DB.Arc arc = wallCurve as Autodesk.Revit.DB.Arc;
						if (arc != null)
						{
							double radius = arc.Radius;
							// Central angle from the chord is 2·asin(c/2r). With r = 10 and a
							// chord of 10, that gives 2·π/6 ≈ 1.047 rad and a width of about
							// 10.47.
							double arcAngle = Math.Asin(chord.GetLength() / (radius * 2.0)) * 2.0;
							double arcLength = arcAngle * radius;
							dWidth = arcLength;
							// Above 180 degrees, the width becomes the circumference minus the
							// computed arc length.
							if (arcAngle * 180.0 / Math.PI > 180.0)
								dWidth = radius * (2.0 * Math.PI) - arcLength;
						}
					}
				}
			}
			// Column and framing openings measure along a host curve. Point-located hosts get a
			// synthetic horizontal line, and curve-located hosts use their location curve.
			if (BrxUtil.isColumnOpening(openingElement) || BrxUtil.isColumnOrStructuralColumn(hostElement) || (BrxUtil.isStructuralFramingOpening(openingElement) || BrxUtil.isStructuralFraming(hostElement)))
			{
				if (hostElement.Location == null)
					return ResultStatus.kInvalidInput;
				XYZ basisZ = XYZ.BasisZ;
				if (hostElement.Location is LocationPoint pointLocation)
				{
					XYZ point = pointLocation.Point;
					if (point == null)
						return ResultStatus.kInvalidInput;
					Autodesk.Revit.DB.CurveArray openingCurves = null;
					XYZ openingNormal = null;
					ResultStatus openingBoundaryCurves = BrxUtil.getOpeningBoundaryCurves(openingElement, hostElement, null, ref openingCurves, ref openingNormal);
					if (openingBoundaryCurves != 0)
						return openingBoundaryCurves;
					// Width runs horizontally across the opening normal. A normal of (1,0,0)
					// crossed with Z gives (0,-1,0).
					XYZ widthDirection = openingNormal.CrossProduct(basisZ).Normalize();
					Autodesk.Revit.DB.Line line = null;
					// Builds a 20-unit line centred on the host point, which serves only as the
					// direction for the box.
					BrxGeometryUtils.createNewLine(point - widthDirection * 10.0, point + widthDirection * 10.0, ref line);
					if (line == null)
						return ResultStatus.kInvalidInput;
					curve = line;
				}
				else
				{
					LocationCurve curveLocation = hostElement.Location as LocationCurve;
					if (curveLocation == null)
						return ResultStatus.kInvalidInput;
					if (curveLocation.Curve == null)
						return ResultStatus.kInvalidInput;
					curve = curveLocation.Curve;
				}
				if (curve == null)
					return ResultStatus.kInvalidInput;
				using (BrxCurveVectorBox curveVectorBox = new BrxCurveVectorBox())
				{
					curveVectorBox.init(curve, basisZ);
					curveVectorBox.add(pBody);
					dWidth = curveVectorBox.Width;
					dHeight = curveVectorBox.Height;
					dDepth = curveVectorBox.Depth;
				}
			}
			// For any host or opening other than floor, foundation, ceiling or roof, the result
			// from the earlier branches is final.
			if (!BrxUtil.isFloorOpening(openingElement) && !BrxUtil.isFloor(hostElement) && (!BrxUtil.isStructuralFoundation(hostElement) && !BrxUtil.isCeilingOpening(openingElement)) && (!BrxUtil.isCeiling(hostElement) && !BrxUtil.isRoofOpening(openingElement) && !BrxUtil.isRoof(hostElement)))
				return ResultStatus.kOk;
			// kIncomplete signals that no floor opening box could be built; values from earlier
			// branches remain in the out parameters.
			BrxCurveVectorBox floorOpeningBox = Module1.getFloorOpeningBox(openingElement as Autodesk.Revit.DB.Opening, pBody);
			if (floorOpeningBox == null)
				return ResultStatus.kIncomplete;
			dWidth = floorOpeningBox.Width;
			dHeight = floorOpeningBox.Height;
			dDepth = floorOpeningBox.Depth;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Never writes height, width or depth. It confirms that the opening's boundary curves can
		/// be read and then maps the host/opening kind to a status. Roof, floor, foundation, wall,
		/// column, framing and ceiling cases give kOk, and anything else gives kNotFound.
		/// </summary>
		public ResultStatus ComputeOpeningDimensionsNoBody(
		  BrxCacheWDOWindowDoorOpeningData cacheData,
		  XYZ Centroid,
		  ref double dHeight,
		  ref double dWidth,
		  ref double dDepth)
		{
			if (cacheData == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.Element element = cacheData.Element;
			if (element == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.Element host = cacheData.Host.getElement();
			if (host == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.CurveArray openingCurves = null;
			XYZ openingNormal = null;
			ResultStatus openingBoundaryCurves = BrxUtil.getOpeningBoundaryCurves(element, host, null, ref openingCurves, ref openingNormal);
			if (openingBoundaryCurves != 0)
				return openingBoundaryCurves;
			// Roof is tested first, so a roof-hosted opening returns kOk before any other check.
			if (BrxUtil.isRoofOpening(element) || BrxUtil.isRoof(host))
				return ResultStatus.kOk;
			if (!BrxUtil.isFloorOpening(element) && !BrxUtil.isFloor(host) && !BrxUtil.isStructuralFoundation(host))
			{
				if (!BrxUtil.isWallOpening(element) && !BrxUtil.isWall(host))
				{
					if (!BrxUtil.isColumnOpening(element) && !BrxUtil.isColumnOrStructuralColumn(host) && (!BrxUtil.isStructuralFramingOpening(element) && !BrxUtil.isStructuralFraming(host)))
					{
						if (!BrxUtil.isCeilingOpening(element) && !BrxUtil.isCeiling(host))
							return ResultStatus.kNotFound;
						return ResultStatus.kOk;
					}
					return ResultStatus.kOk;
				}
				return ResultStatus.kOk;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A null body gives a volume of 0; the status is kOk in both cases.
		/// </summary>
		public ResultStatus ComputeOpeningVolume(BrxSolid body, ref double dVolume)
		{
			dVolume = 0.0;
			if (body != null)
				dVolume = body.Volume;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Prefers the body's centroid. If it is null, or within 1e-6 of the origin, the centroid
		/// is derived from an Opening's boundary, and kNotFound is returned when that is
		/// impossible.
		/// </summary>
		public ResultStatus ComputeOpeningCentroid(
		  Autodesk.Revit.DB.Element elem,
		  BrxSolid body,
		  ref XYZ Centroid)
		{
			XYZ centroid = body.Centroid;
			Centroid = centroid;
			// A centroid at the origin is treated as missing rather than as a real position.
			if (centroid != null && Centroid.DistanceTo(XYZ.Zero) > 1E-06)
				return ResultStatus.kOk;
			Autodesk.Revit.DB.Opening opening = elem as Autodesk.Revit.DB.Opening;
			if (opening == null)
				return ResultStatus.kNotFound;
			// A rectangular boundary uses the midpoint of its two corners, so (0,0,0) and (4,2,0)
			// give (2,1,0).
			if (opening.IsRectBoundary)
			{
				IList<XYZ> boundaryRect = opening.BoundaryRect;
				if (boundaryRect.Count > 1)
				{
					Centroid = (boundaryRect[1] + boundaryRect[0]) / 2.0;
					return ResultStatus.kOk;
				}
			}
			// Averages the start points of the bounded boundary curves. An unbounded arc, which is
			// a full circle, returns its centre at once. If no bounded curves exist, kNotFound is
			// returned.
			int num = 0;
			XYZ xyz = new XYZ(0.0, 0.0, 0.0);
			int index = 0;
			double size = opening.BoundaryCurves.Size;
			if (0.0 < size)
			{
				do
				{
					if (opening.BoundaryCurves[index].IsBound)
					{
						xyz += opening.BoundaryCurves[index].GetEndPoint(0);
						++num;
					}
					else if (opening.BoundaryCurves[index] is Autodesk.Revit.DB.Arc arc)
					{
						xyz = arc.Center;
						Centroid = xyz;
						return ResultStatus.kOk;
					}
					++index;
				}
				while (index < size);
				if (num != 0)
				{
					xyz /= num;
					Centroid = xyz;
					return ResultStatus.kOk;
				}
			}
			return ResultStatus.kNotFound;
		}

		/// <summary>
		/// Adds highlight geometry to the opening data in one of two ways. Without touching faces,
		/// it adds middle-section faces from parallel lists of angles and normals. With touching
		/// faces, it converts each kept face into a BrxFaceData, shifted by half of field 12 along
		/// the opening normal.
		/// </summary>
		public ResultStatus AddHighlightFaces(
		  BrxCacheWDOWindowDoorOpeningData cacheData,
		  BrxWDOOpeningData openingElemData,
		  Autodesk.Revit.DB.FaceArray pTouchingFaces,
		  BrxSolid pOpeningBody)
		{
			Autodesk.Revit.DB.CurveArrArray curveArrArray = null;
			Autodesk.Revit.DB.Plane plane = null;
			if (openingElemData == null)
				return ResultStatus.kInvalidInput;
			if (!BrxSolid.isValid(pOpeningBody))
				return ResultStatus.kNotFound;
			if (pTouchingFaces == null)
			{
				List<double> middleSectionAngles = new List<double>();
				List<XYZ> middleSectionNormals = new List<XYZ>();
				// The two lists stay index-aligned: each angle is paired with the normal added
				// alongside it.
				if (openingElemData.OpeningCategory == EFilterCategory.kFloor_Openings)
				{
					middleSectionAngles.Add(0.0);
					middleSectionNormals.Add(XYZ.BasisZ);
				}
				else
				{
					Autodesk.Revit.DB.Element hostElement = cacheData.Host.getElement();
					if (hostElement != null)
					{
						bool flag = BrxUtil.isFloor(hostElement) || BrxUtil.isStructuralFoundation(hostElement) || (BrxUtil.isCeiling(hostElement) || BrxUtil.isRoof(hostElement));
						if (flag)
						{
							middleSectionAngles.Add(0.0);
							middleSectionNormals.Add(XYZ.BasisZ);
						}
						// The angle is taken from this host parameter's raw double value, paired
						// with the Z normal.
						Parameter parameter = hostElement.get_Parameter((BuiltInParameter)(-1006016));
						if (parameter != null)
						{
							middleSectionAngles.Add(parameter.AsDouble());
							middleSectionNormals.Add(XYZ.BasisZ);
						}
						if (cacheData.Element is Autodesk.Revit.DB.Opening openingElement)
						{
							CurveArray boundaryCurves = openingElement.BoundaryCurves;
							if (boundaryCurves != null)
							{
								// Only the first arc in the boundary contributes, through the
								// angle between its normal and Z.
								foreach (Autodesk.Revit.DB.Curve curve in boundaryCurves)
								{
									if (curve is Autodesk.Revit.DB.Arc)
									{
										middleSectionAngles.Add((curve as Autodesk.Revit.DB.Arc).Normal.AngleTo(XYZ.BasisZ));
										middleSectionNormals.Add(XYZ.BasisZ);
										break;
									}
								}
								// The fitted plane normal is used only when nothing else was added
								// and the boundary has more than three curves. An entry from the
								// host parameter therefore suppresses it.
								if (!flag && middleSectionAngles.Count == 0 && boundaryCurves.Size > 3)
								{
									XYZ normal = null;
									BrxGeometryUtils.getPlaneNormalFromCurves(boundaryCurves, ref normal);
									if (normal != null)
									{
										middleSectionAngles.Add(0.0);
										middleSectionNormals.Add(normal);
									}
								}
							}
						}
					}
				}
				// Both lists may be empty here; they are passed on as they stand.
				openingElemData.addMiddleSectionFace(pOpeningBody, middleSectionAngles, middleSectionNormals);
				return ResultStatus.kOk;
			}
			Autodesk.Revit.DB.Element element = cacheData.Element;
			if (element == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.Element host = cacheData.Host.getElement();
			if (host == null)
				return ResultStatus.kInvalidInput;
			Autodesk.Revit.DB.CurveArray openingCurves = null;
			XYZ openingNormal = null;
			// The status is ignored. If no normal results, there is no translation and no face is
			// filtered.
			BrxUtil.getOpeningBoundaryCurves(element, host, null, ref openingCurves, ref openingNormal);
			double num = 0.0;
			openingElemData.getFieldValue(12, ref num);
			Transform translation = null;
			if (num > 1E-07 && openingNormal != null)
			{
				// Flips the normal so its dot product with the body centroid, taken as a vector
				// from the origin, is not negative.
				if (openingNormal.DotProduct(pOpeningBody.Centroid) < 0.0)
					openingNormal = openingNormal.Negate();
				// Shifts the face curves by half of field 12 along the normal, and only when that
				// field exceeds 1e-7.
				translation = Transform.CreateTranslation(openingNormal * (num * 0.5));
			}
			foreach (Autodesk.Revit.DB.Face touchingFace in pTouchingFaces)
			{
				if (touchingFace != null)
				{
					XYZ source = touchingFace.ComputeNormal(new UV(0.5, 0.5));
					// A face whose normal at its parameter midpoint points along the opening
					// normal is skipped. Faces with no normal are kept, and all faces are kept
					// when openingNormal is null.
					if (source == null || openingNormal == null || source.DotProduct(openingNormal) <= 0.0)
					{
						// A new curve array is used for each face and disposed once its face data
						// has been added.
						using (curveArrArray = new Autodesk.Revit.DB.CurveArrArray())
						{
							Autodesk.Revit.DB.CurveArrArray faceArr = curveArrArray;
							BrxUtil.convertEdgeArrayArrayToCurveArrayArray(touchingFace.EdgeLoops, touchingFace, true, ref faceArr);
							if (translation != null)
								BrxGeometryUtils.transformCurves(curveArrArray, translation);
							// Translation comes before simplification, so lines, arcs, loops,
							// orientation and collinear joins are all computed on the shifted
							// curves. The status of the join is not used.
							BrxGeometryUtils.convertCurveArrayToLinesAndArcs(curveArrArray);
							BrxGeometryUtils.getCurveLoops(curveArrArray, true);
							BrxGeometryUtils.orientCurves(curveArrArray);
							Autodesk.Revit.DB.Curve joinedCurve = null;
							ResultStatus resultStatus = BrxGeometryUtils.joinCollinearCurves(curveArrArray, true, true, ref joinedCurve);
							BrxFaceData brxFaceData = new BrxFaceData();
							foreach (Autodesk.Revit.DB.CurveArray curves in curveArrArray)
							{
								if (curves != null)
								{
									brxFaceData.addLoop(curves);
									// Curve and normal are filled from the first loop that yields
									// a plane. A Revit exception leaves them unset for that loop
									// and lets later loops try.
									if (brxFaceData.Curve == null || brxFaceData.Normal == null)
									{
										try
										{
											plane = null;
											BrxGeometryUtils.getPlaneFromCurves(curves, ref plane);
											if (plane != null)
											{
												// Stores a unit-length line along the plane's X axis
												// and uses the plane's Y axis, not its normal, as
												// the face normal.
												brxFaceData.Curve = Autodesk.Revit.DB.Line.CreateBound(plane.Origin, plane.Origin + plane.XVec);
												brxFaceData.Normal = plane.YVec;
											}
										}
										catch (Autodesk.Revit.Exceptions.ApplicationException)
										{
										}
									}
								}
							}
							// The face array is created on first use, so earlier faces on the
							// opening data are kept.
							if (openingElemData.Faces == null)
								openingElemData.Faces = new BrxFaceDataArray();
							openingElemData.Faces.Add(brxFaceData);
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Nested finally blocks make base.Dispose(true) and then the map's disposal run even if an
		/// earlier step throws. Without disposing, only the base is called.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						mSubareaNames.Dispose();
					}
				}
			}
			else
				base.Dispose(false);
		}
	}
}
