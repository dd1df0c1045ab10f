/*
 * Collects the faces of one or two bodies into records grouped by plane, and computes the planar
 * area where the bodies touch. Static builders (createFace, createFaceNonPlanar, addFace,
 * addFaceAndTesselated, addBodyTouchData) put face loops into an RrxArray. Before adding a record
 * they look up an existing one with the plane as built and then with the plane negated, so
 * opposite-facing faces on the same plane share a record. processFace computes a rotation that
 * lays the plane horizontal, builds a 2D profile from each body's loops, and keeps their
 * intersection in mProfile. getBodyTouchIntersection and getTouchingProfiles run that pipeline
 * over two record arrays. The remaining methods draw, hatch, measure or test that profile, and
 * undo the rotation through mTransform.Inverse.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxGeometry;
using System;
using System.Runtime;
using System.Collections.Generic;

namespace Jalranix.RrxUtils {
	public partial class RrxBodyTouchData : RrxIPersistency, RrxIData, IDisposable {
		/// <summary>
		/// Shared static instance that every caller reaches through the same field; nothing here
		/// resets it.
		/// </summary>
		public static RrxBodyTouchData mDefaultData = new RrxBodyTouchData();
		/// <summary>
		/// Plane of the face; setPlane assigns it together with mAPlane, and copyFrom disposes it
		/// before replacing it.
		/// </summary>
		Plane mPlane;
		/// <summary>
		/// Native plane pointer kept alongside mPlane; addFace passes it to
		/// convertCurveArrayToGeometryFace, and copyFrom nulls it whenever the source has no plane.
		/// </summary>
		unsafe AModeler.Plane* mAPlane;
		/// <summary>
		/// Average point of the face loops, set by addFace, createFace and createFaceNonPlanar and
		/// copied by copyFrom.
		/// </summary>
		XYZ mCentroid;
		/// <summary>
		/// Point from getProfileElevation over the first body's loops. processFace may lower it to
		/// the second body's point. It is the key returned by getDataId and the value CompareTo
		/// orders by.
		/// </summary>
		XYZ mPlanePoint;
		/// <summary>
		/// Horizontal direction lying in the plane. It is the rotation axis for mTransform and the
		/// length axis in getLength.
		/// </summary>
		XYZ mPlaneDirection;
		/// <summary>
		/// Loops from the first body in model coordinates; processFace and createFace rewrite them
		/// in place into the rotated, horizontal frame.
		/// </summary>
		readonly CurveArrArray mCurves = new CurveArrArray();
		/// <summary>
		/// Loops from the second body, handled like mCurves except when they come from
		/// mFaceGeometry1.
		/// </summary>
		readonly CurveArrArray mCurves1 = new CurveArrArray();
		/// <summary>
		/// RrxFace objects for second-body faces added by addFace; the instance
		/// getProjectedGeometry reads them when mbCurves1TakeFromCurveArray is set.
		/// </summary>
		readonly RrxArray mFaceGeometry1 = new RrxArray();
		/// <summary>
		/// 2D profile in the rotated frame; after processFace it holds the shared area of both
		/// bodies.
		/// </summary>
		RrxGeProfile mProfile;
		/// <summary>
		/// Rotation that maps the plane into a horizontal one; its Inverse maps profile points back
		/// to model space.
		/// </summary>
		Transform mTransform;
		/// <summary>
		/// Z of the plane once rotated, taken from the first curve's start point; 2D profile points
		/// are lifted to this height before the inverse rotation.
		/// </summary>
		double mdProjectedElevation;
		/// <summary>
		/// Set by addFace for second-body faces; processFace then builds the second profile from
		/// mFaceGeometry1 instead of from mCurves1.
		/// </summary>
		bool mbCurves1TakeFromCurveArray;
		bool mbPlaneIsFromElement;
		bool mbTriangulation;
		object mOtherData;
		ElementId mOwnerElementId;

		/// <summary>
		/// Context -1 defers to the plain comparison; any other context returns -1 without looking
		/// at obj. A null obj sorts before this instance.
		/// </summary>
		public virtual int CompareTo(object obj, int context) {
			if (obj == null) {
				return 1;
			}
			if (context == -1) {
				return CompareTo(obj);
			}
			return -1;
		}

		/// <summary>
		/// Orders by the plane point, the data id: X, then Y, then Z. Data without a plane point
		/// never compare equal.
		/// </summary>
		public virtual int CompareTo(object obj) {
			RrxBodyTouchData other = obj as RrxBodyTouchData;
			if (other == null) {
				return 1;
			}
			// Because either missing point yields -1, a.CompareTo(b) and b.CompareTo(a) can both
			// be -1 and no order is defined between such records.
			if (mPlanePoint == null || other.mPlanePoint == null) {
				return -1;
			}
			// Example: plane points (1,5,0) and (1,2,9) tie on X, then Y gives 5 against 2, so the
			// result is 1 and Z is never read.
			int result = mPlanePoint.X.CompareTo(other.mPlanePoint.X);
			if (result == 0) {
				result = mPlanePoint.Y.CompareTo(other.mPlanePoint.Y);
			}
			if (result == 0) {
				result = mPlanePoint.Z.CompareTo(other.mPlanePoint.Z);
			}
			return result;
		}

		public virtual ResultStatus getParameters(RrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual ResultStatus setParameters(RrxPersistencyContext context)
		{
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Returns the same plane point that CompareTo uses, so the id and the ordering agree; it
		/// is null until a plane point has been computed.
		/// </summary>
		public virtual object getDataId(int context) {
			return mPlanePoint;
		}

		/// <summary>
		/// Returns an empty record, for callers that need a fresh instance of the same type.
		/// </summary>
		public virtual object createNew() {
			return new RrxBodyTouchData();
		}

		/// <summary>
		/// Deep-copies plane, points, loops, profile and transform from another record.
		/// mbTriangulation, mOtherData and mFaceGeometry1 are left as they were. A non-matching obj
		/// leaves the record unchanged.
		/// </summary>
		public virtual unsafe void copyFrom(object obj, int context) {
			RrxBodyTouchData mBodyTouchData = obj as RrxBodyTouchData;
			if (mBodyTouchData != null) {
				// The existing plane is disposed first so that setPlane, or the null branch, never
				// leaves the old native plane behind.
				if (mPlane != null) {
					mPlane.Dispose();
					mPlane = null;
				}
				Plane bTD_Plane = mBodyTouchData.mPlane;
				if (bTD_Plane != null) {
					setPlane(mBodyTouchData.mPlane.Normal, bTD_Plane.Origin);
				} else {
					mPlane = null;
					mAPlane = null;
				}
				XYZ bTD_Centroid = mBodyTouchData.mCentroid;
				if (bTD_Centroid != null) {
					// New XYZ objects are built so this record does not share point instances with
					// the source.
					mCentroid = new XYZ(mBodyTouchData.mCentroid.X, mBodyTouchData.mCentroid.Y, bTD_Centroid.Z);
				} else {
					mCentroid = null;
				}
				XYZ bTD_PlanePoint = mBodyTouchData.mPlanePoint;
				if (bTD_PlanePoint != null) {
					mPlanePoint = new XYZ(mBodyTouchData.mPlanePoint.X, mBodyTouchData.mPlanePoint.Y, bTD_PlanePoint.Z);
				} else {
					mPlanePoint = null;
				}
				XYZ bTD_PlaneDirection = mBodyTouchData.mPlaneDirection;
				if (bTD_PlaneDirection != null) {
					mPlaneDirection = new XYZ(mBodyTouchData.mPlaneDirection.X, mBodyTouchData.mPlaneDirection.Y, bTD_PlaneDirection.Z);
				} else {
					mPlaneDirection = null;
				}
				// The readonly fields cannot be passed by ref outside a constructor, so local
				// copies of the references are handed to RrxUtil.copy, which fills the existing
				// arrays.
				CurveArrArray curves = mCurves;
				RrxUtil.copy(ref curves, mBodyTouchData.mCurves);
				CurveArrArray curves1 = mCurves1;
				RrxUtil.copy(ref curves1, mBodyTouchData.mCurves1);
				// A fresh profile receives the source rings, so later edits on either profile stay
				// separate.
				if (mBodyTouchData.mProfile != null) {
					RrxGeProfile aProfile = new RrxGeProfile();
					mProfile = aProfile;
					if (aProfile != null) {
						aProfile.addRingsFrom(mBodyTouchData.mProfile);
					}
				} else {
					mProfile = null;
				}
				Transform aTransform = mBodyTouchData.mTransform;
				if (aTransform != null) {
					mTransform = new Transform(aTransform);
				} else {
					mTransform = null;
				}
				// Scalar state and the owner id are assigned directly.
				mdProjectedElevation = mBodyTouchData.mdProjectedElevation;
				mbCurves1TakeFromCurveArray = mBodyTouchData.mbCurves1TakeFromCurveArray;
				mbPlaneIsFromElement = mBodyTouchData.mbPlaneIsFromElement;
				mOwnerElementId = mBodyTouchData.mOwnerElementId;
			}
		}

		/// <summary>
		/// Reports whether a line-based element runs across the face instead of along it. On
		/// success bInterfere is set; on any failure it keeps its incoming value.
		/// </summary>
		public ResultStatus interfereWithElement(Element elem, ref bool bInterfere) {
			// The 0.001 tolerance applies to the isEqual checks below and is restored when the
			// scope ends.
			using (new RrxTolerance(0.001)) {
				if (elem == null) {
					return ResultStatus.kInvalidInput;
				}
				if (mProfile == null) {
					return ResultStatus.kInvalidInput;
				}
				// Only planes whose normal has no vertical part, that is vertical faces, are
				// accepted.
				if (RrxUtilDb.isEqual(mPlane.Normal.Z, 0d) == false) {
					return ResultStatus.kInvalidData;
				}
				if (mTransform == null) {
					return ResultStatus.kInvalidInput;
				}
				LocationCurve locationCurve = elem.Location as LocationCurve;
				if (locationCurve == null) {
					return ResultStatus.kInvalidInput;
				}
				if (locationCurve.Curve == null) {
					return ResultStatus.kInvalidInput;
				}
				// Takes a point known to lie inside the profile as the probe, so the test uses the
				// touching area and not its boundary.
				UV uv = mProfile.pointInsideProfile();
				if (uv == null) {
					return ResultStatus.kInvalidInput;
				}
				if (mPlane == null) {
					return ResultStatus.kInvalidInput;
				}
				// The 2D point is placed at the rotated plane's height, and the inverse rotation
				// then puts it back in model space.
				XYZ pt = new XYZ(uv.U, uv.V, mdProjectedElevation);
				if (pt == null) {
					return ResultStatus.kInvalidInput;
				}
				pt = mTransform.Inverse.OfPoint(pt);
				if (pt == null) {
					return ResultStatus.kInvalidInput;
				}
				// The probe is projected onto the element's location curve to find the nearest
				// parameter.
				IntersectionResult intersectionResult = locationCurve.Curve.Project(pt);
				if (intersectionResult == null) {
					return ResultStatus.kInvalidInput;
				}
				// BasisX of the derivative transform is the curve tangent at that parameter.
				Transform transform = locationCurve.Curve.ComputeDerivatives(intersectionResult.Parameter, false);
				if (transform == null) {
					return ResultStatus.kInvalidInput;
				}
				double angle = transform.BasisX.AngleTo(mPlaneDirection);
				// Interference means the tangent is not parallel to the plane direction. Example:
				// plane direction (1,0,0) with tangent (0,1,0) gives π/2, so true. A tangent of
				// (-1,0,0) gives π, so false.
				bInterfere = (RrxUtilDb.isEqual(angle, 0d) == false && RrxUtilDb.isEqual(angle, Math.PI) == false);
				return ResultStatus.kOk;
			}
		}

		/// <summary>
		/// Treats the body as touching only when every profile segment start point, taken back to
		/// model space, lies within 0.15 of the body.
		/// </summary>
		public unsafe ResultStatus interfereWithBody(RrxBody body, ref bool bInterfere) {
			using (CurveArrArray curveArrArray = new CurveArrArray()) {
				// Lifts 2D profile points to the projected height before the inverse rotation; the
				// order is translate, then inverse rotate, as in get3DCurves.
				Transform transform = Transform.CreateTranslation(new XYZ(0d, 0d, mdProjectedElevation));
				if (body == null) {
					return ResultStatus.kInvalidInput;
				}
				if (transform == null) {
					return ResultStatus.kInvalidInput;
				}
				if (mProfile == null) {
					return ResultStatus.kInvalidInput;
				}
				if (mTransform == null) {
					return ResultStatus.kInvalidInput;
				}
				int ringCount = mProfile.RingCount;
				// Null segments or points are skipped and do not count against touching.
				for (int i = 0; i < ringCount; i++) {
					RrxGeRing rrxGeRing = mProfile[i];
					if (rrxGeRing != null) {
						int segmentCount = rrxGeRing.SegmentCount;
						for (int j = 0; j < segmentCount; j++) {
							Curve segment = rrxGeRing.get_Segment(j);
							if (segment == null) {
								continue;
							}
							XYZ endPoint = segment.GetEndPoint(0);
							if (endPoint == null) {
								continue;
							}
							endPoint = transform.OfPoint(endPoint);
							if (endPoint == null) {
								continue;
							}
							endPoint = mTransform.Inverse.OfPoint(endPoint);
							if (endPoint == null) {
								continue;
							}
							XYZ nearestPoint = body.closestPointOnBody(endPoint);
							// The first point more than 0.15 from the body ends the scan with
							// false. A null closest point is ignored.
							if (nearestPoint != null && RrxUtilDb.isBigger(endPoint.DistanceTo(nearestPoint), 0.15)) {
								bInterfere = false;
								return ResultStatus.kOk;
							}
						}
					}
				}
				// Also reached when the profile has no rings or no segments, so an empty profile
				// counts as touching.
				bInterfere = true;
				return ResultStatus.kOk;
			}
		}

		/// <summary>
		/// Creates model curves, and hatch when requested, for each solid ring and appends the new
		/// element ids to elemIdList.
		/// </summary>
		public void displayProfile(bool drawHatch, ref List<ElementId> elemIdList) {
			if (mProfile != null) {
				int num = mProfile.RingCount;
				for (int i = 0; i < num; i++) {
					RrxGeRing rrxGeRing = mProfile[i];
					// Void rings are holes and are not drawn.
					if (rrxGeRing != null && !rrxGeRing.IsVoid) {
						// The global length tolerance flag is saved, turned off while the ring
						// creates curves, and restored afterwards, so other ring work keeps its
						// setting.
						bool useGlobalLengthTolerance = RrxGeRing.getUseGlobalLengthTolerance();
						RrxGeRing.setUseGlobalLengthTolerance(false);
						// Without a transform the profile is treated as already in model
						// coordinates.
						Transform transform = Transform.Identity;
						if (mTransform != null) {
							transform = mTransform.Inverse;
						}
						rrxGeRing.createModelCurves(mPlanePoint, mPlane.Normal, transform, drawHatch, mProfile, elemIdList);
						RrxGeRing.setUseGlobalLengthTolerance(useGlobalLengthTolerance);
					}
				}
				// The document is regenerated once after all rings, not once per ring.
				RrxContext.currentContext().document().Regenerate();
			}
		}

		/// <summary>
		/// Same as the full overload with hatch drawing on.
		/// </summary>
		public void displayProfile(ref List<ElementId> elemIdList) {
			displayProfile(true, ref elemIdList);
		}

		/// <summary>
		/// Appends one CurveArray of hatch lines per solid ring to curveArrArray, mapped back to
		/// model space with the inverse rotation.
		/// </summary>
		public ResultStatus generateHashLines(bool bClearArray, HatchDetailLevel hatchDetails, CurveArrArray curveArrArray) {
			if (curveArrArray == null) {
				return ResultStatus.kInvalidInput;
			}
			// Clearing comes before the profile check, so a record without a profile still empties
			// the array when bClearArray is true.
			if (bClearArray) {
				curveArrArray.Clear();
			}
			if (mProfile == null) {
				return ResultStatus.kInvalidInput;
			}
			int num = mProfile.RingCount;
			for (int i = 0; i < num; i++) {
				RrxGeRing rrxGeRing = mProfile[i];
				if (rrxGeRing != null && !rrxGeRing.IsVoid) {
					// Same save, disable and restore of the ring tolerance flag as displayProfile.
					bool useGlobalLengthTolerance = RrxGeRing.getUseGlobalLengthTolerance();
					RrxGeRing.setUseGlobalLengthTolerance(false);
					Transform transform = Transform.Identity;
					if (mTransform != null) {
						transform = mTransform.Inverse;
					}
					CurveArray curveArray = new CurveArray();
					rrxGeRing.generateHashLines(mPlanePoint, mPlane.Normal, transform, hatchDetails, mProfile, curveArray);
					if (curveArray != null) {
						curveArrArray.Append(curveArray);
					}
					RrxGeRing.setUseGlobalLengthTolerance(useGlobalLengthTolerance);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Clears the output array before generating.
		/// </summary>
		public ResultStatus generateHashLines(HatchDetailLevel hatchDetails, CurveArrArray curveArray) {
			return this.generateHashLines(true, hatchDetails, curveArray);
		}

		/// <summary>
		/// Feeds every record's geometry to a selection highlight. In counting mode it only adds
		/// the record count to the face total.
		/// </summary>
		public static void generateHashLines(RrxArray bodyTouchDataArray, RrxSelectionData highlightContext) {
			if (bodyTouchDataArray != null && highlightContext != null) {
				// The counting pass adds bodyTouchDataArray.size(), so each record counts as one
				// face whatever its ring count.
				if (highlightContext.HighlightContext.CountFacesForHighlightEnabled == true) {
					RrxHighlightContext mHighlightContext = highlightContext.HighlightContext;
					mHighlightContext.TotalCountOfFacesForHighlight = mHighlightContext.TotalCountOfFacesForHighlight + bodyTouchDataArray.size();
				} else {
					int num = bodyTouchDataArray.size();
					for (int i = 0; i < num; i++) {
						RrxBodyTouchData bodyTouchData = bodyTouchDataArray.getAt(i) as RrxBodyTouchData;
						if (bodyTouchData != null) {

							CurveArrArray curveArrArray = new CurveArrArray();
							List<bool> list = new List<bool>();

							// Line mode sends closed boundary loops together with their void
							// flags, keyed by the record's plane.
							if (highlightContext.HighlightContext.HighlightMode == HighlightMode.kLines) {
								bodyTouchData.generateFillProfiles(curveArrArray, list);

								HighLightCurves highLightCurves = new HighLightCurves();
								highLightCurves.cArrArray = curveArrArray;
								highLightCurves.isVoidList = list;
								highLightCurves.isRoom = highlightContext.IsRoom;
								highlightContext.HighlightContext.addCurves(bodyTouchData.mPlane, highLightCurves);
							} else {
								// Any other mode sends hatch lines at the context's detail level,
								// one CurveArray per solid ring. The status of each addCurves call
								// is not checked.
								HatchDetailLevel highlightHatchDetails = highlightContext.HighlightContext.HatchDetailLevel;
								bodyTouchData.generateHashLines(true, highlightHatchDetails, curveArrArray);
								foreach (CurveArray currentCurveArray in curveArrArray) {
									ResultStatus mRetVal = highlightContext.addCurves(currentCurveArray);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one closed boundary CurveArray per ring, void rings included, and appends the
		/// matching IsVoid flag to voidList. The two lists stay index-aligned.
		/// </summary>
		public ResultStatus generateFillProfiles(CurveArrArray curveArrArray, List<bool> voidList) {
			if (curveArrArray == null) {
				return ResultStatus.kInvalidInput;
			}
			if (mProfile == null) {
				return ResultStatus.kInvalidInput;
			}
			int num = mProfile.RingCount;
			for (int i = 0; i < num; i++) {
				RrxGeRing rrxGeRing = mProfile[i];
				if (rrxGeRing != null) {
					bool useGlobalLengthTolerance = RrxGeRing.getUseGlobalLengthTolerance();
					RrxGeRing.setUseGlobalLengthTolerance(false);
					Transform transform = Transform.Identity;
					if (mTransform != null) {
						transform = mTransform.Inverse;
					}
					CurveArray curveArray = new CurveArray();
					// Unlike generateHashLines, it uses kHatchDensity0 and passes no profile to
					// the ring.
					rrxGeRing.generateHashLines(mPlanePoint, mPlane.Normal, transform, HatchDetailLevel.kHatchDensity0, null, curveArray);
					if (curveArray != null) {
						// End points within 0.00328084 of each other are snapped together, first
						// between consecutive curves and then between the last and first, so each
						// loop closes.
						RrxGeometryUtils.setConsecutiveLinesPointsEqual(curveArray, 0.00328084);
						RrxGeometryUtils.setFirstAndLastLinesPointsEqual(curveArray, 0.00328084);
						curveArrArray.Append(curveArray);
						voidList.Add(rrxGeRing.IsVoid);
					}
					RrxGeRing.setUseGlobalLengthTolerance(useGlobalLengthTolerance);
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Rebuilds the profile's loops in model space. An empty profile gives kNotFound.
		/// </summary>
		public ResultStatus get3DCurves(CurveArrArray curves) {
			if (curves == null) {
				return ResultStatus.kInvalidInput;
			}
			if (mProfile == null) {
				return ResultStatus.kInvalidInput;
			}
			mProfile.getCurves(curves);
			if (curves.Size == 0) {
				return ResultStatus.kNotFound;
			}
			// The 2D curves are first raised to the projected height, then inverse-rotated;
			// reversing the two steps would place them wrongly.
			Transform transform = Transform.CreateTranslation(new XYZ(0d, 0d, mdProjectedElevation));
			RrxGeometryUtils.transformCurves(curves, transform);
			return RrxGeometryUtils.transformCurves(curves, mTransform.Inverse);
		}

		/// <summary>
		/// Puts one loop of a face into the record for its plane, either a matching record already
		/// in arr or a new one. bFirstBody chooses which body's list receives it.
		/// </summary>
		public static unsafe ResultStatus addFace(CurveArray curveArray, RrxArray arr, bool bFirstBody, bool ignoreInsideFace) {
			if (arr == null) {
				return ResultStatus.kInvalidInput;
			}
			if (curveArray == null) {
				return ResultStatus.kInvalidInput;
			}
			// The candidate carries only plane and centroid, enough for arr.find to match it
			// against existing records.
			RrxBodyTouchData mRetData = new RrxBodyTouchData();
			if (mRetData == null) {
				return ResultStatus.kInvalidInput;
			}
			Plane plane = null;
			ResultStatus resultStatus = RrxGeometryUtils.getPlaneFromCurves(curveArray, ref plane);
			if (resultStatus != ResultStatus.kOk) {
				return resultStatus;
			}
			if (plane == null) {
				return ResultStatus.kInvalidInput;
			}
			mRetData.setPlane(plane.Normal, plane.Origin);
			RrxGeometryUtils.getCentroidFromCurves(curveArray, ref mRetData.mCentroid);
			int num = -1;
			RrxBodyTouchData mTouchData = null;
			// With ignoreInsideFace set, the lookup with the plane as built is skipped, and only
			// the negated plane can find a match.
			if (arr.find(mRetData, ref num) == true && ignoreInsideFace == false) {
				mTouchData = arr.getAt(num) as RrxBodyTouchData;
			}
			if (mTouchData == null) {
				// Negating the plane lets a face pointing the other way join the same record. If
				// nothing matches, the plane is negated again so the new record keeps its own
				// orientation.
				mRetData.negatePlane();
				if (arr.find(mRetData, ref num) == true) {
					mTouchData = arr.getAt(num) as RrxBodyTouchData;
				} else {
					mRetData.negatePlane();
				}
				if (mTouchData == null) {
					arr.add(mRetData);
				} else {
					// A matching record exists, so the candidate is disposed and the loop goes
					// into the existing record.
					mRetData.Dispose();
					mRetData = mTouchData;
				}
			} else {
				mRetData.Dispose();
				mRetData = mTouchData;
			}
			CurveArray faceCurves = null;
			// The loop is converted using the target record's native plane, which may be the
			// negated one.
			convertCurveArrayToGeometryFace(curveArray, mRetData.mAPlane, ref faceCurves);
			if (faceCurves == null) {
				return ResultStatus.kInvalidInput;
			}
			// First-body loops go straight into mCurves.
			if (bFirstBody == true) {
				mRetData.mCurves.Append(faceCurves);
			} else {
				// Second-body loops are kept both as an RrxFace in mFaceGeometry1 and in mCurves1.
				// If the face is not accepted, the wrapper is disposed and the curves are dropped.
				RrxFace rrxFace = new RrxFace(faceCurves);
				if (rrxFace != null) {
					if (mRetData.mFaceGeometry1.add(rrxFace) == ResultStatus.kOk) {
						mRetData.mCurves1.Append(faceCurves);
					} else {
						rrxFace.Dispose();
					}
				}
				// The flag is set even when the face was rejected, so processFace reads the second
				// profile from mFaceGeometry1.
				mRetData.mbCurves1TakeFromCurveArray = true;
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Groups a tessellated loop into its plane's record, like addFace, but adds the same loop
		/// to both mCurves and mCurves1.
		/// </summary>
		public static ResultStatus addFaceAndTesselated(Face face, CurveArray tessCurveArray, RrxArray arr) {
			if (arr == null) {
				return ResultStatus.kInvalidInput;
			}
			if (tessCurveArray == null) {
				return ResultStatus.kInvalidInput;
			}
			RrxBodyTouchData mRetData = new RrxBodyTouchData();
			if (mRetData == null) {
				return ResultStatus.kInvalidInput;
			}
			Plane plane = null;
			ResultStatus resultStatus = RrxGeometryUtils.getPlaneFromCurves(tessCurveArray, ref plane);
			if (resultStatus != ResultStatus.kOk) {
				return resultStatus;
			}
			if (plane == null) {
				return ResultStatus.kInvalidInput;
			}
			mRetData.setPlane(plane.Normal, plane.Origin);
			int num = -1;
			RrxBodyTouchData mTouchData = null;
			if (arr.find(mRetData, ref num) == true) {
				mTouchData = (arr.getAt(num) as RrxBodyTouchData);
			}
			if (mTouchData == null) {
				mRetData.negatePlane();
				if (arr.find(mRetData, ref num) == true) {
					mTouchData = (arr.getAt(num) as RrxBodyTouchData);
				} else {
					mRetData.negatePlane();
				}
				if (mTouchData == null) {
					arr.add(mRetData);
				} else {
					mRetData.Dispose();
					mRetData = mTouchData;
				}
			} else {
				mRetData.Dispose();
				mRetData = mTouchData;
			}
			// Each curve's start point must project onto face at the same point. The first that
			// does not returns resultStatus, which is kOk here, without appending anything. A
			// newly created record may already be in arr at that point.
			foreach (Curve curve in tessCurveArray) {
				if (!(curve == null)) {
					XYZ endPoint = curve.GetEndPoint(0);
					IntersectionResult intersectionResult = face.Project(endPoint);
					if (!(intersectionResult != null) || RrxUtil.compare(intersectionResult.XYZPoint, endPoint) != CompareStatus.kEquals) {
						return resultStatus;
					}
				}
			}
			mRetData.mCurves.Append(tessCurveArray);
			mRetData.mCurves1.Append(tessCurveArray);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Builds a single record from one planar face, optionally moved by an instance transform,
		/// and computes its rotation and profile at once. Non-planar faces return kOk with only an
		/// empty record.
		/// </summary>
		public static ResultStatus createFace(Face face, Transform instanceTransform, ref RrxBodyTouchData bodyTouchData) {
			// The tighter 0.0001 tolerance applies to all checks in this method.
			using (new RrxTolerance(0.0001)) {
				if (face == null) {
					return ResultStatus.kInvalidInput;
				}
				bodyTouchData = new RrxBodyTouchData();
				if (bodyTouchData == null) {
					return ResultStatus.kInvalidInput;
				}
				PlanarFace planarFace = face as PlanarFace;
				if (planarFace != null) {
					// Normal and origin are mapped through the instance transform, so the plane is
					// in model space. Without a transform the face's own normal is used through
					// setPlane(PlanarFace).
					if (instanceTransform != null) {
						bodyTouchData.setPlane(instanceTransform.OfVector(planarFace.FaceNormal), instanceTransform.OfPoint(planarFace.Origin));
						if (bodyTouchData.mPlane == null) {
							return ResultStatus.kInvalidInput;
						}
						bodyTouchData.mCentroid = instanceTransform.OfPoint(RrxGeometryUtils.centroid(face));
					} else {
						bodyTouchData.setPlane(planarFace);
						if (bodyTouchData.mPlane == null) {
							return ResultStatus.kInvalidInput;
						}
						bodyTouchData.mCentroid = RrxGeometryUtils.centroid(face);
					}
					CurveArrArray mCurves = bodyTouchData.mCurves;
					// Edge loops become curves first and are then moved by the instance transform,
					// keeping them on the same plane as mPlane.
					RrxUtil.convertEdgeArrayArrayToCurveArrayArray(face.EdgeLoops, face, ref mCurves);
					if (instanceTransform != null) {
						RrxGeometryUtils.transformCurves(bodyTouchData.mCurves, instanceTransform);
					}
					// Identity stays when the face is already horizontal or no direction can be
					// found.
					bodyTouchData.mTransform = Transform.Identity;
					// Angle between +Z and the normal, between 0 and π; rotating by it about the
					// plane direction lays the face flat.
					double angle = XYZ.BasisZ.AngleTo(bodyTouchData.mPlane.Normal);
					XYZ intersectionPoint = null;
					// A vertical plane takes its direction from the intersection with the XY
					// plane, a horizontal one uses X, and a sloped one takes its horizontal normal
					// crossed with Z. Example: normal (0.6,0,0.8) gives (1,0,0), then (0,-1,0),
					// which lies in the plane.
					if (RrxUtilDb.isEqual(bodyTouchData.mPlane.Normal.Z, 0)) {
						Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
						if (plane == null) {
							return ResultStatus.kInvalidInput;
						}
						bodyTouchData.mPlaneDirection = RrxBody.getPlanesIntersectionVector(bodyTouchData.mPlane, plane, ref intersectionPoint);
					} else {
						if (RrxUtilDb.isEqual(Math.Abs(bodyTouchData.mPlane.Normal.Z), 1)) {
							bodyTouchData.mPlaneDirection = XYZ.BasisX;
						} else {
							XYZ horizontalNormal = new XYZ(bodyTouchData.mPlane.Normal.X, bodyTouchData.mPlane.Normal.Y, 0d);
							bodyTouchData.mPlaneDirection = horizontalNormal;
							bodyTouchData.mPlaneDirection = horizontalNormal.Normalize();
							bodyTouchData.mPlaneDirection = bodyTouchData.mPlaneDirection.CrossProduct(XYZ.BasisZ);
						}
					}
					// No rotation is built for horizontal faces, angle 0 or π, or for a zero
					// direction vector.
					if (!RrxUtilDb.isEqual(angle, 0d) && !RrxUtilDb.isEqual(angle, Math.PI) && RrxUtil.compare(bodyTouchData.mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals) {
						bodyTouchData.mTransform = Transform.CreateRotationAtPoint(bodyTouchData.mPlaneDirection, angle, XYZ.Zero);
					}
					// The plane point is read from the model-space loops, before rotation.
					RrxGeometryUtils.getProfileElevation(bodyTouchData.mCurves, ref bodyTouchData.mPlanePoint);
					if (bodyTouchData.mPlanePoint == null) {
						return ResultStatus.kInvalidInput;
					}
					// Loops are ordered and overlaps removed around the rotation; the profile is
					// then built from the rotated curves.
					RrxGeometryUtils.getCurveLoops(bodyTouchData.mCurves, true);
					RrxGeometryUtils.transformCurves(bodyTouchData.mCurves, bodyTouchData.mTransform);
					RrxGeometryUtils.cutOverlapingSegmentsFromCurves(bodyTouchData.mCurves);
					bodyTouchData.mProfile = RrxGeProfile.createFromCurves(bodyTouchData.mCurves);
					if (bodyTouchData.mProfile == null) {
						return ResultStatus.kInvalidInput;
					}
					if (bodyTouchData.mCurves.Size > 0 && bodyTouchData.mCurves[0].Size > 0 && !(bodyTouchData.mCurves[0][0] == null)) {
						// Every rotated point has about the same Z, so the first curve's start
						// gives the projected height.
						bodyTouchData.mdProjectedElevation = bodyTouchData.mCurves[0][0].GetEndPoint(0).Z;
					}
					// Exterior rings are marked solid so later union, intersection and display
					// treat them as area.
					bodyTouchData.mProfile.makeAllExteriorRingsNonVoid();
				}
				return ResultStatus.kOk;
			}
		}


		/// <summary>
		/// Splits a non-planar face into mesh triangles, merges triangles that share a plane into
		/// records, and then builds rotation and profile for every record in the array.
		/// </summary>
		public static ResultStatus createFaceNonPlanar(Face face, Transform instanceTransform, RrxArray bodyTouchDataArray) {
			using (new RrxTolerance(0.0001)) {
				if (face == null) {
					return ResultStatus.kInvalidInput;
				}
				if (!(bodyTouchDataArray != null)) {
					return ResultStatus.kInvalidInput;
				}
				Mesh mesh = face.Triangulate();
				if (mesh == null) {
					return ResultStatus.kInvalidInput;
				}
				if (instanceTransform != null) {
					// The mesh is moved by the instance transform first, so all normals and
					// vertices are in model space.
					mesh = mesh.get_Transformed(instanceTransform);
					if (mesh == null) {
						return ResultStatus.kInvalidInput;
					}
				}
				for (int i = 0; i < mesh.NumTriangles; i++) {
					MeshTriangle meshTriangle = mesh.get_Triangle(i);
					XYZ vertex = meshTriangle.get_Vertex(1);
					XYZ vertex2 = meshTriangle.get_Vertex(0);
					XYZ vertex3 = meshTriangle.get_Vertex(2);
					// The normal comes from the vertices in order 1, 0, 2. Degenerate triangles
					// give a zero or null normal and are skipped.
					XYZ normalize = vertex2.Subtract(vertex).CrossProduct(vertex3.Subtract(vertex)).Normalize();
					if (!(normalize == null) && !normalize.IsZeroLength()) {
						RrxBodyTouchData rrxBodyTouchData = new RrxBodyTouchData();
						if (rrxBodyTouchData != null) {
							rrxBodyTouchData.setPlane(normalize, vertex);
							// The centroid is the mean of the three vertices.
							rrxBodyTouchData.mCentroid = (vertex2 + vertex + vertex3) / 3d;
							int num = -1;
							RrxBodyTouchData mTouchData = null;
							// Same lookup with the plane as built, then negated, as in addFace.
							if (bodyTouchDataArray.find(rrxBodyTouchData, ref num) == true) {
								mTouchData = (bodyTouchDataArray.getAt(num) as RrxBodyTouchData);
							}
							if (mTouchData == null) {
								rrxBodyTouchData.negatePlane();
								if (bodyTouchDataArray.find(rrxBodyTouchData, ref num) == true) {
									mTouchData = (bodyTouchDataArray.getAt(num) as RrxBodyTouchData);
								} else {
									rrxBodyTouchData.negatePlane();
								}
								if (mTouchData == null) {
									bodyTouchDataArray.add(rrxBodyTouchData);
								} else {
									rrxBodyTouchData.Dispose();
									rrxBodyTouchData = mTouchData;
								}
							} else {
								rrxBodyTouchData.Dispose();
								rrxBodyTouchData = mTouchData;
							}
							Line line = null;
							Line line2 = null;
							Line line3 = null;
							// The three edges form a closed triangle loop, added to both curve
							// lists so each record has faces from both sides.
							RrxGeometryUtils.createNewLine(vertex2, vertex, ref line);
							RrxGeometryUtils.createNewLine(vertex, vertex3, ref line2);
							RrxGeometryUtils.createNewLine(vertex3, vertex2, ref line3);
							CurveArray curveArray = new CurveArray();
							if (line != null && line2 != null && line3 != null && curveArray != null) {
								curveArray.Append(line);
								curveArray.Append(line2);
								curveArray.Append(line3);
								rrxBodyTouchData.mCurves.Append(curveArray);
								rrxBodyTouchData.mCurves1.Append(curveArray);
							}
						}
					}
				}
				XYZ intersectionPoint = null;
				// The second pass walks every record in the array, including ones present before
				// this call, and replaces their transform and profile as createFace does.
				int index = bodyTouchDataArray.size() - 1;
				while (index >= 0) {
					RrxBodyTouchData touchData = bodyTouchDataArray.getAt(index) as RrxBodyTouchData;
					touchData.mTransform = Transform.Identity;
					double angle = XYZ.BasisZ.AngleTo(touchData.mPlane.Normal);
					if (RrxUtilDb.isEqual(touchData.mPlane.Normal.Z, 0)) {
						Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
						if (plane == null) {
							return ResultStatus.kInvalidInput;
						}
						touchData.mPlaneDirection = RrxBody.getPlanesIntersectionVector(touchData.mPlane, plane, ref intersectionPoint);
					} else if (RrxUtilDb.isEqual(Math.Abs(touchData.mPlane.Normal.Z), 1)) {
						touchData.mPlaneDirection = XYZ.BasisX;
					} else {
						XYZ horizontalNormal = new XYZ(touchData.mPlane.Normal.X, touchData.mPlane.Normal.Y, 0d);
						touchData.mPlaneDirection = horizontalNormal;
						touchData.mPlaneDirection = horizontalNormal.Normalize();
						touchData.mPlaneDirection = touchData.mPlaneDirection.CrossProduct(XYZ.BasisZ);
					}
					if (!RrxUtilDb.isEqual(angle, 0d) && !RrxUtilDb.isEqual(angle, Math.PI) && RrxUtil.compare(touchData.mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals) {
						touchData.mTransform = Transform.CreateRotationAtPoint(touchData.mPlaneDirection, angle, XYZ.Zero);
					}
					RrxGeometryUtils.getProfileElevation(touchData.mCurves, ref touchData.mPlanePoint);
					if (touchData.mPlanePoint == null) {
						return ResultStatus.kInvalidInput;
					}
					// Loop ordering, overlap cutting and profile building repeat for each record;
					// all triangles of one plane form a single profile.
					RrxGeometryUtils.getCurveLoops(touchData.mCurves, true);
					RrxGeometryUtils.transformCurves(touchData.mCurves, touchData.mTransform);
					RrxGeometryUtils.cutOverlapingSegmentsFromCurves(touchData.mCurves);
					RrxGeProfile rrxGeProfile = RrxGeProfile.createFromCurves(touchData.mCurves);
					touchData.mProfile = rrxGeProfile;
					if (rrxGeProfile == null) {
						return ResultStatus.kInvalidInput;
					}
					rrxGeProfile.makeAllExteriorRingsNonVoid();
					index--;
				}
				return ResultStatus.kOk;
			}
		}

		/// <summary>
		/// Adds data to arr. If arr already finds a matching record, the existing profile is
		/// replaced by the union of both and data itself is not stored.
		/// </summary>
		public static ResultStatus addBodyTouchData(RrxBodyTouchData data, RrxArray arr) {
			if (data == null) {
				return ResultStatus.kInvalidInput;
			}
			if (arr == null) {
				return ResultStatus.kInvalidInput;
			}
			ResultStatus result = ResultStatus.kOk;
			int num = -1;
			if (arr.find(data, ref num) == true) {
				RrxBodyTouchData rrxBodyTouchData = arr.getAt(num) as RrxBodyTouchData;
				if (rrxBodyTouchData == null) {
					return ResultStatus.kInvalidInput;
				}
				// The union is built before the old profile is disposed, so a failed union leaves
				// the existing record intact.
				RrxGeProfile rrxGeProfile = rrxBodyTouchData.mProfile.unionWith(data.mProfile);
				if (rrxGeProfile == null) {
					return ResultStatus.kInvalidInput;
				}
				RrxGeProfile oldProfile = rrxBodyTouchData.mProfile;
				if (oldProfile != null) {
					oldProfile.Dispose();
					rrxBodyTouchData.mProfile = null;
				}
				rrxBodyTouchData.mProfile = rrxGeProfile;
			} else {
				result = arr.add(data);
			}
			return result;
		}

		/// <summary>
		/// Measures the record along its plane direction: a box on axes plane direction and
		/// direction × normal is filled with this record, and its X range is returned. No plane
		/// gives 0.
		/// </summary>
		public double getLength() {
			using (RrxCurveVectorBox rrxCurveVectorBox = new RrxCurveVectorBox()) {
				Plane plane = mPlane;
				if (plane == null) {
					return 0;
				}
				double distance;
				rrxCurveVectorBox.init(mPlanePoint, mPlaneDirection, mPlaneDirection.CrossProduct(plane.Normal));
				rrxCurveVectorBox.add(this);
				distance = rrxCurveVectorBox.RangeX.Distance;
				return distance;
			}
		}

		/// <summary>
		/// Sums getLength over all records; a null array or non-record entries add 0.
		/// </summary>
		public static double getLength(RrxArray bodyTouchDataArray) {
			if (bodyTouchDataArray == null) {
				return 0;
			}
			double num = 0;
			int i = bodyTouchDataArray.size() - 1;
			while (i >= 0) {
				RrxBodyTouchData rrxBodyTouchData = bodyTouchDataArray.getAt(i) as RrxBodyTouchData;
				if (rrxBodyTouchData != null) {
					num += rrxBodyTouchData.getLength();
				}
				i--;
			}
			return num;
		}

		/// <summary>
		/// Intersects the two record arrays by plane, runs processFace in default mode on each
		/// shared plane, and adds those that succeed to arrResult.
		/// </summary>
		public static ResultStatus getTouchingProfiles(RrxArray arr1, RrxArray arr2, RrxArray arrResult) {
			using (RrxArray rrxArray = new RrxArray()) {
				if (arr1 == null) {
					return ResultStatus.kInvalidInput;
				}
				if (arr2 == null) {
					return ResultStatus.kInvalidInput;
				}
				if (arrResult == null) {
					return ResultStatus.kInvalidInput;
				}
				getBodyTouchIntersection(arr1, arr2, rrxArray);
				// Record processing runs inside a default options scope.
				using (new RrxBodyTouchDataOptions()) {
					for (int i = rrxArray.size() - 1; i >= 0; i--) {
						RrxBodyTouchData rrxBodyTouchData = rrxArray.getAt(i) as RrxBodyTouchData;
						if (rrxBodyTouchData != null) {
							// Failed records are disposed and removed from the temporary array, so
							// only those with a shared profile reach arrResult.
							if (rrxBodyTouchData.processFace(BodyTouchComputeMode.kDefault) != ResultStatus.kOk) {
								rrxBodyTouchData.Dispose();
								rrxArray.removeAt(i);
							} else {
								// The profile is untessellated before being handed out.
								rrxBodyTouchData.mProfile.untessellate();
								arrResult.add(rrxBodyTouchData);
							}
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Prefers the normal from RrxGeometryUtils.getFaceNormal and falls back to FaceNormal when
		/// that gives null; the face origin becomes the plane origin.
		/// </summary>
		public ResultStatus setPlane(PlanarFace face) {
			if (face == null) {
				return ResultStatus.kInvalidInput;
			}
			XYZ faceNormal = null;
			RrxGeometryUtils.getFaceNormal(face, ref faceNormal);
			if (faceNormal == null) {
				faceNormal = face.FaceNormal;
			}
			return setPlane(faceNormal, face.Origin);
		}

		/// <summary>
		/// Sets bResult when the curve's horizontal direction crosses at least one vertical
		/// touching plane at an angle inside the range set below.
		/// </summary>
		public static ResultStatus isSurfaceAreaIntersectingCurve(Curve curve, RrxArray touchingProfiles, ref bool bResult) {
			using (RrxRange rrxRange = new RrxRange()) {
				if (curve == null) {
					return ResultStatus.kInvalidInput;
				}
				if (touchingProfiles == null) {
					return ResultStatus.kInvalidInput;
				}
				bResult = false;
				XYZ endPoint = curve.GetEndPoint(1);
				XYZ endPoint2 = curve.GetEndPoint(0);
				// The curve is reduced to its horizontal part; only the angle matters, so the
				// unnormalized result is fine.
				XYZ value = (endPoint - endPoint2).Normalize();
				XYZ horizontalDirection = new XYZ(value.X, value.Y, 0d);
				// The accepted range runs from 0.0872664626 to 3.0543261910 radians, so directions
				// nearly parallel to the plane are excluded.
				rrxRange.Include(0.08726646259971647);
				rrxRange.Include(3.0543261909900767);
				int i;
				for (i = 0; i < touchingProfiles.size(); i++) {
					RrxBodyTouchData rrxBodyTouchData = touchingProfiles.getAt(i) as RrxBodyTouchData;
					if (rrxBodyTouchData != null) {
						// Only vertical planes, whose normal has Z 0, are tested.
						if (RrxUtilDb.isEqual(rrxBodyTouchData.mPlane.Normal.Z, 0)) {
							Plane plane = rrxBodyTouchData.mPlane;
							// Z × normal is the plane's horizontal direction. Example: normal
							// (1,0,0) gives (0,1,0); a curve along X meets it at π/2, which is in
							// range, so bResult becomes true.
							XYZ planeHorizontal = XYZ.BasisZ.CrossProduct(plane.Normal);
							double angle = horizontalDirection.AngleTo(planeHorizontal);
							if (rrxRange.contains(angle)) {
								break;
							}
						}
					}
				}
				// Reaching the break leaves i below the count; finishing the loop without a break
				// leaves bResult false.
				if (i < touchingProfiles.size()) {
					bResult = true;
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Loads every first-body profile of arr1 and second-body profile of arr2 into arrResult,
		/// grouped by plane, and keeps only planes with loops from both. Returns the status of the
		/// last operation.
		/// </summary>
		public static ResultStatus getBodyTouchIntersection(RrxArray arr1, RrxArray arr2, RrxArray arrResult) {
			ResultStatus mRetVal = ResultStatus.kOk;
			using (CurveArrArray curveArrArray = new CurveArrArray()) {
				if (arr1 == null) {
					return ResultStatus.kInvalidInput;
				}
				if (arr2 == null) {
					return ResultStatus.kInvalidInput;
				}
				if (arrResult == null) {
					return ResultStatus.kInvalidInput;
				}
				bool bTriangulation = false;
				for (int i = arr1.size() - 1; i >= 0; i--) {
					RrxBodyTouchData rrxBodyTouchData = arr1.getAt(i) as RrxBodyTouchData;
					if (rrxBodyTouchData != null) {
						// One triangulated record in arr1 is enough to switch the distance
						// tolerance for the second pass.
						if (!(rrxBodyTouchData.mbTriangulation == false)) {
							bTriangulation = true;
						}
						curveArrArray.Clear();
						// Profiles go back to model space, then each loop enters arrResult as a
						// first-body face.
						mRetVal = rrxBodyTouchData.get3DCurves(curveArrArray);
						foreach (CurveArray current in curveArrArray) {
							if (!(current == null)) {
								mRetVal = addFace(current, arrResult, true, false);
							}
						}
					}
				}
				double num = RrxBodyTouchDistanceTolerance.getBodyTouchDistanceTolerance();
				if (bTriangulation) {
					// With triangulated input the distance tolerance is set to 0.05 for the rest
					// of the method; otherwise the current value is kept.
					num = 0.05;
				}
				using (new RrxBodyTouchDistanceTolerance(num)) {
					for (int j = arr2.size() - 1; j >= 0; j--) {
						RrxBodyTouchData secondData = arr2.getAt(j) as RrxBodyTouchData;
						if (secondData != null) {
							curveArrArray.Clear();
							mRetVal = secondData.get3DCurves(curveArrArray);
							foreach (CurveArray curves in curveArrArray) {
								if (!(curves == null)) {
									mRetVal = addFace(curves, arrResult, false, false);
								}
							}
						}
					}

					// Records that received loops from only one body are disposed and removed.
					for (int i = arrResult.size() - 1; i >= 0; i--) {
						RrxBodyTouchData bodyTouchData = arrResult.getAt(i) as RrxBodyTouchData;
						if (bodyTouchData != null) {
							if (bodyTouchData.BothBodyHaveFaces == false) {
								bodyTouchData.Dispose();
								arrResult.removeAt(i);
							}
						}
					}
				}
			}
			return mRetVal;
		}

		/// <summary>
		/// Rewrites arr so each record holds exactly one ring: multi-ring records are replaced by
		/// one copy per ring, and records without a profile are dropped.
		/// </summary>
		public static ResultStatus splitBodyTouchDataArray(RrxArray arr) {
			if (arr == null) {
				return ResultStatus.kInvalidInput;
			}
			// References are first moved to a temporary array in reverse, and arr is emptied.
			using (RrxArray rrxArray = new RrxArray(false, false, -1)) {
				int num = arr.size() - 1;
				if (num >= 0) {
					do {
						rrxArray.add(arr.getAt(num));
						num--;
					}
					while (num >= 0);
				}
				arr.removeAll();
				// Reading the temporary array from its end restores the earlier order of records
				// in arr.
				for (int index = rrxArray.size() - 1; index >= 0; index--) {
					RrxBodyTouchData rrxBodyTouchData = rrxArray.getAt(index) as RrxBodyTouchData;
					if (rrxBodyTouchData != null) {
						RrxGeProfile mProfile = rrxBodyTouchData.mProfile;
						if (mProfile != null) {
							int nRing = mProfile.RingCount;
							if (nRing == 1) {
								arr.add(rrxBodyTouchData);
							} else {
								// Copies of one record are added from its last ring to its first.
								// Each copy receives all the record's state, loses its rings, and
								// receives one ring.
								for (nRing--; nRing >= 0; nRing--) {
									RrxBodyTouchData ringData = new RrxBodyTouchData();
									RrxGeRing rrxGeRing = new RrxGeRing();
									if (ringData != null && rrxGeRing != null) {
										ringData.copyFrom(rrxBodyTouchData, -1);
										ringData.mProfile.removeAllRings();
										RrxGeRing sourceRing = rrxBodyTouchData.mProfile[nRing];
										rrxGeRing.addSegmentsFrom(ref sourceRing);
										ringData.mProfile.addRing(rrxGeRing);
										arr.add(ringData);
									}
								}
								// The split record is disposed once its copies hold new profiles.
								rrxBodyTouchData.Dispose();
							}
						}
					}
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// True only when the record has loops from both bodies; getBodyTouchIntersection keeps
		/// records on this basis.
		/// </summary>
		public bool BothBodyHaveFaces {
			get {
				return mCurves.Size > 0 && mCurves1.Size > 0;
			}
		}

		public Plane Plane {
			get {
				return mPlane;
			}
			set {
				mPlane = value;
			}
		}

		public XYZ PlanePoint {
			get {
				return mPlanePoint;
			}
			set {
				mPlanePoint = value;
			}
		}

		public XYZ PlaneDirection {
			get {
				return mPlaneDirection;
			}
			set {
				mPlaneDirection = value;
			}
		}

		public double ProjectedElevation {
			get {
				return mdProjectedElevation;
			}
			set {
				mdProjectedElevation = value;
			}
		}

		public CurveArrArray Curves {
			get {
				return mCurves;
			}
		}

		public CurveArrArray Curves1 {
			get {
				return mCurves1;
			}
		}

		public RrxGeProfile Profile {
			get {
				return mProfile;
			}
			set {
				mProfile = value;
			}
		}

		public Transform Transform {
			get {
				return mTransform;
			}
			set {
				mTransform = value;
			}
		}

		public bool PlaneIsFromElement {
			get {
				return mbPlaneIsFromElement;
			}
			set {
				mbPlaneIsFromElement = value;
			}
		}

		public object OtherData {
			get {
				return mOtherData;
			}
			set {
				mOtherData = value;
			}
		}

		public ElementId OwnerElementId {
			get {
				return mOwnerElementId;
			}
			set {
				mOwnerElementId = value;
			}
		}

		/// <summary>
		/// Core pipeline: filters the plane by computeMode bits, builds the rotation, turns both
		/// bodies' loops into 2D profiles and stores their overlap in mProfile. The work profiles
		/// go out through prof and prof1 for the caller to dispose.
		/// </summary>
		ResultStatus processFace(BodyTouchComputeMode computeMode, ref RrxGeProfile prof1, ref RrxGeProfile prof) {
			bool bInside = false;
			// Bit 6 (value 64) selects first-profile-only mode: holes are cleared, and the outer
			// contour is kept when there are several rings.
			bool bFirstProfileOnly = (((int)computeMode >> 6) & 1) != 0;
			// A 0.003 tolerance covers all checks in the pipeline; a nested 0.001 scope applies
			// later.
			using (new RrxTolerance(0.003)) {
				if (mPlane == null) {
					return ResultStatus.kInvalidInput;
				}
				mTransform = Transform.Identity;
				double angle = XYZ.BasisZ.AngleTo(mPlane.Normal);
				// Bit 0 rejects horizontal planes, where the normal points along or against Z.
				if (((int)computeMode & 1) != 0) {
					if (RrxUtilDb.isEqual(angle, 0) || RrxUtilDb.isEqual(angle, Math.PI)) {
						return ResultStatus.kFail;
					}
				}
				// Bit 1 rejects vertical planes, where the normal is at π/2 from Z.
				if (((int)computeMode & 2) != 0) {
					if (RrxUtilDb.isEqual(angle, 1.5707963267948966d) || RrxUtilDb.isEqual(angle, 4.71238898038469d)) {
						return ResultStatus.kFail;
					}
				}
				// Value 12 covers bits 2 and 3. Either rejects planes whose normal is horizontal
				// or points upward.
				if (((int)computeMode & 12) != 0) {
					if (RrxUtilDb.isSmaller(angle, 1.5707963267948966) || RrxUtilDb.isEqual(angle, 1.5707963267948966)) {
						return ResultStatus.kFail;
					}
				}
				// Bit 9 keeps only near-vertical planes, where the normal's Z is at most 0.01 in
				// size.
				if (((int)computeMode & 512) != 0) {
					if (RrxUtilDb.isBigger(Math.Abs(mPlane.Normal.Z), 0.01)) {
						return ResultStatus.kFail;
					}
				}
				XYZ intersectionPoint = null;
				// Same three-way choice of horizontal plane direction as in createFace.
				if (RrxUtilDb.isEqual(mPlane.Normal.Z, 0)) {
					Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
					if (plane == null) {
						return ResultStatus.kInvalidInput;
					}
					mPlaneDirection = RrxBody.getPlanesIntersectionVector(mPlane, plane, ref intersectionPoint);
				} else {
					if (RrxUtilDb.isEqual(Math.Abs(mPlane.Normal.Z), 1.0)) {
						mPlaneDirection = XYZ.BasisX;
					} else {
						XYZ horizontalNormal = new XYZ(mPlane.Normal.X, mPlane.Normal.Y, 0);
						mPlaneDirection = horizontalNormal;
						mPlaneDirection = horizontalNormal.Normalize();
						mPlaneDirection = mPlaneDirection.CrossProduct(XYZ.BasisZ);
					}
				}
				if (!RrxUtilDb.isEqual(angle, 0) && !RrxUtilDb.isEqual(angle, Math.PI) && RrxUtil.compare(mPlaneDirection, XYZ.Zero) != CompareStatus.kEquals) {
					XYZ inPlaneAxis = mPlaneDirection.CrossProduct(mPlane.Normal);
					Transform rotation = Transform.CreateRotationAtPoint(mPlaneDirection, angle, XYZ.Zero);
					mTransform = rotation;
					if (inPlaneAxis != null && rotation != null) {
						// A point 10 units along the in-plane axis perpendicular to the direction
						// must keep the origin's Z after rotation. If it does not, the rotation
						// went the wrong way and is rebuilt with -angle.
						XYZ rotatedOrigin = mTransform.OfPoint(mPlane.Origin);
						XYZ rotatedProbe = mTransform.OfPoint(mPlane.Origin + inPlaneAxis * 10d);
						if (rotatedOrigin != null && rotatedProbe != null && Math.Abs(rotatedOrigin.Z - rotatedProbe.Z) > 0.001) {
							mTransform = Transform.CreateRotationAtPoint(mPlaneDirection, -angle, XYZ.Zero);
						}
					}
				}
				// The plane point is taken before the curves are rotated, so it stays in model
				// space.
				RrxGeometryUtils.getProfileElevation(mCurves, ref mPlanePoint);
				if (mPlanePoint == null) {
					return ResultStatus.kInvalidInput;
				}
				// Triangulated loops are built into a profile by createProfile instead of the
				// loop-ordering path.
				if (mbTriangulation) {
					RrxGeometryUtils.transformCurves(mCurves, mTransform);
					RrxGeometryUtils.createProfile(mCurves, ref prof);
				} else {
					// First-profile-only mode skips loop ordering and overlap cutting.
					if (!bFirstProfileOnly) {
						RrxGeometryUtils.getCurveLoops(mCurves, true);
					}
					RrxGeometryUtils.transformCurves(mCurves, mTransform);
					if (!bFirstProfileOnly) {
						RrxGeometryUtils.cutOverlapingSegmentsFromCurves(mCurves);
					}
					prof = RrxGeProfile.createFromCurves(mCurves);
				}
				if (prof == null) {
					return ResultStatus.kInvalidInput;
				}
				if (bFirstProfileOnly) {
					int ringCount = prof.RingCount;
					for (int ringIndex = 0; ringIndex < ringCount; ringIndex++) {
						if (prof[ringIndex].IsVoid == true) {
							prof[ringIndex].IsVoid = false;
						}
					}
					if (prof.RingCount > 1) {
						RrxGeProfile outerContour = prof.getOuterContour();
						if (outerContour != null) {
							prof = outerContour;
						}
					}
				}
				// Bit 3 stops after the first profile: it becomes mProfile, and prof is set to
				// null so the caller does not dispose it.
				if (((int)computeMode & 8) != 0) {
					prof.makeAllExteriorRingsNonVoid();
					mProfile = prof;
					prof = null;
					return ResultStatus.kOk;
				}
				XYZ secondElevationPoint = null;
				RrxGeometryUtils.getProfileElevation(mCurves1, ref secondElevationPoint);
				if (secondElevationPoint == null) {
					return ResultStatus.kInvalidInput;
				}
				// Of the two bodies' points, the one with the lower Z becomes the plane point.
				if (RrxUtilDb.isSmaller(secondElevationPoint.Z, mPlanePoint.Z)) {
					mPlanePoint = secondElevationPoint;
				}
				// Second-body faces from addFace are projected with getProjectedGeometry, with the
				// first curve's start Z passed as the height argument.
				if (mbCurves1TakeFromCurveArray == true) {
					double pt;
					CurveArray curveArray = null;
					Curve curve = null;
					if (mCurves.Size > 0) {
						curveArray = mCurves[0];
					}
					if (curveArray != null && curveArray.Size > 0) {
						curve = curveArray[0];
					}
					if (curve != null) {
						pt = curve.GetEndPoint(0).Z;
						this.getProjectedGeometry(ref pt, ref prof1);
					}
				}
				// In first-profile-only mode the result is a copy of prof, and the second body is
				// ignored.
				if (bFirstProfileOnly) {
					mProfile = new RrxGeProfile();
					mProfile.addRingsFrom(prof);
				} else {
					// Otherwise the second profile comes from mCurves1 through the same rotation
					// and building steps as the first.
					if (mbCurves1TakeFromCurveArray == false) {
						if (mbTriangulation) {
							RrxGeometryUtils.transformCurves(mCurves1, mTransform);
							RrxGeometryUtils.createProfile(mCurves1, ref prof1);
						} else {
							RrxGeometryUtils.getCurveLoops(mCurves1, true);
							RrxGeometryUtils.transformCurves(mCurves1, mTransform);
							RrxGeometryUtils.cutOverlapingSegmentsFromCurves(mCurves1);
							prof1 = RrxGeProfile.createFromCurves(mCurves1);
						}
					}
					if (prof1 == null) {
						return ResultStatus.kInvalidInput;
					}
					// Both profiles get solid exterior rings and a self-intersection check before
					// they are intersected.
					prof.makeAllExteriorRingsNonVoid();
					prof.validateSelfIntersecting2();
					prof1.makeAllExteriorRingsNonVoid();
					prof1.validateSelfIntersecting2();
					RrxGeProfile rrxGeProfile = prof.intersectWith(prof1);
					mProfile = rrxGeProfile;
					// If the intersection is null, it is retried: triangulated input uses a
					// 0.01/0.01 options scope, other input uses intersectWithM2.
					if (rrxGeProfile == null) {
						if (mbTriangulation) {
							using (RrxBodyTouchDataOptions rrxBodyTouchDataOptions = new RrxBodyTouchDataOptions(0.01, 0.01)) {
								mProfile = prof.intersectWith(prof1);
							}
						} else {
							prof.intersectWithM2(prof1, ref mProfile);
						}
					}
				}
				// With still no overlap, one profile lying wholly inside the other's loops becomes
				// the result as a copy.
				if (mProfile == null) {
					if (RrxGeometryUtils.isCurveLoopInsideCurveLoop(mCurves, prof.pointInsideProfile(), mCurves1, prof1, ref bInside) == ResultStatus.kOk && bInside) {
						RrxGeProfile insideProfile = new RrxGeProfile();
						mProfile = insideProfile;
						if (insideProfile == null) {
							return ResultStatus.kInvalidInput;
						}
						insideProfile.addRingsFrom(prof);
					} else if (RrxGeometryUtils.isCurveLoopInsideCurveLoop(mCurves1, prof1.pointInsideProfile(), mCurves, prof, ref bInside) == ResultStatus.kOk && bInside) {
						RrxGeProfile insideProfile1 = new RrxGeProfile();
						mProfile = insideProfile1;
						if (insideProfile1 == null) {
							return ResultStatus.kInvalidInput;
						}
						insideProfile1.addRingsFrom(prof1);
					}
				}
				using (new RrxTolerance(0.001)) {
					// As a last case, two single-ring profiles with equal area and the same
					// centroid count as matching when their union keeps that area.
					if (mProfile == null && RrxUtilDb.isEqual(prof.Area, prof1.Area) && prof.RingCount == 1 && prof1.RingCount == 1 && RrxUtilDb.isEqual(prof[0].Centroid.DistanceTo(prof1[0].Centroid), 0d)) {
						mProfile = prof.unionWith(prof1);
						if (mProfile != null && !RrxUtilDb.isEqual(mProfile.Area, prof.Area)) {
							mProfile.Dispose();
							mProfile = null;
						}
					}
				}
				// No shared area gives kFail, so callers such as getTouchingProfiles drop the
				// record.
				if (mProfile == null) {
					return ResultStatus.kFail;
				}
				// The projected height is read from the rotated first-body loops.
				if (mCurves.Size > 0 && mCurves[0].Size > 0 && !(mCurves[0][0] == null)) {
					mdProjectedElevation = mCurves[0][0].GetEndPoint(0).Z;
				}
				mProfile.makeAllExteriorRingsNonVoid();
				// Bit 4 replaces the result with its outer contour and fails if none exists.
				if (((int)computeMode & 16) != 0) {
					RrxGeProfile outerContour2 = mProfile.getOuterContour();
					if (outerContour2 == null) {
						return ResultStatus.kFail;
					}
					if (mProfile != null) {
						mProfile.Dispose();
						this.mProfile = null;
					}
					this.mProfile = outerContour2;
				}
				return ResultStatus.kOk;
			}
		}

		/// <summary>
		/// Runs the pipeline and disposes both work profiles. The result stays in mProfile and is
		/// unaffected.
		/// </summary>
		public ResultStatus processFace(BodyTouchComputeMode computeMode) {
			RrxGeProfile prof1 = null;
			RrxGeProfile prof = null;
			ResultStatus result = processFace(computeMode, ref prof1, ref prof);
			if (prof != null) {
				prof.Dispose();
				prof = null;
			}
			if (prof1 != null) {
				prof1.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Builds one profile from all loops in curveArrArray, each passed through transform, by
		/// moving every loop's rings into the first valid profile and then uniting them.
		/// dProjectedElevation ends up from the last valid loop.
		/// </summary>
		public static ResultStatus getProjectedGeometry(CurveArrArray curveArrArray, Transform transform, ref double dProjectedElevation, ref RrxGeProfile profile) {
			using (CurveArrArray curveArrArray2 = new CurveArrArray()) {
				RrxGeProfile rrxGeProfile = null;
				if (transform == null) {
					return ResultStatus.kInvalidInput;
				}
				if (curveArrArray == null) {
					return ResultStatus.kInvalidInput;
				}
				profile = null;
				foreach (CurveArray current in curveArrArray) {
					if (!(current == null)) {
						// Loops that fail or have zero area are skipped; only a total failure
						// returns kInvalidInput.
						ResultStatus projectedGeometry = getProjectedGeometry(current, transform, ref dProjectedElevation, ref rrxGeProfile);
						if (projectedGeometry == ResultStatus.kOk && rrxGeProfile != null) {
							if (profile == null) {
								profile = rrxGeProfile;
							} else {
								projectedGeometry = profile.transferRingsFrom(ref rrxGeProfile);
								if (rrxGeProfile != null) {
									rrxGeProfile.Dispose();
									rrxGeProfile = null;
								}
							}
						}
					}
				}
				if (profile == null) {
					return ResultStatus.kInvalidInput;
				}
				profile.uniteAllRings(true);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Transforms one loop, records the start Z of its first curve as dProjectedElevation, and
		/// builds a profile with non-zero area from it.
		/// </summary>
		public static ResultStatus getProjectedGeometry(CurveArray curveArray, Transform transform, ref double dProjectedElevation, ref RrxGeProfile profile) {
			using (CurveArrArray curveArrArray = new CurveArrArray()) {
				if (curveArray == null) {
					return ResultStatus.kInvalidInput;
				}
				curveArrArray.Append(curveArray);
				if (transform != null) {
					RrxGeometryUtils.transformCurves(curveArrArray, transform);
				}
				// The size and null checks on curveArray run after the transform step, so an empty
				// loop is still handed to transformCurves.
				if (curveArray.Size <= 0) {
					return ResultStatus.kInvalidInput;
				}
				if (curveArray[0] == null) {
					return ResultStatus.kInvalidInput;
				}
				if (curveArray[0].GetEndPoint(0) == null) {
					return ResultStatus.kInvalidInput;
				}
				if (curveArrArray.Size > 0 && curveArrArray[0] != null && curveArrArray[0].Size > 0 && !(curveArrArray[0][0] == null)) {
					dProjectedElevation = curveArrArray[0][0].GetEndPoint(0).Z;
				}
				RrxGeometryUtils.getCurveLoops(curveArrArray, true);
				RrxGeometryUtils.cutOverlapingSegmentsFromCurves(curveArrArray);
				RrxGeProfile rrxGeProfile = RrxGeProfile.createFromCurves(curveArrArray);
				profile = rrxGeProfile;
				if (rrxGeProfile == null) {
					return ResultStatus.kInvalidInput;
				}
				// A degenerate, zero-area profile is still assigned to profile, but the status
				// reports failure and callers skip it.
				if (RrxUtilDb.isEqual(rrxGeProfile.Area, 0)) {
					return ResultStatus.kInvalidInput;
				}
				profile.makeAllExteriorRingsNonVoid();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Instance version built from mFaceGeometry1 with mTransform; it needs faces added by
		/// addFace for the second body.
		/// </summary>
		public ResultStatus getProjectedGeometry(ref double dProjectedElevation, ref RrxGeProfile profile) {
			using (CurveArrArray curveArrArray = new CurveArrArray()) {
				RrxGeProfile rrxGeProfile = null;
				if (mTransform == null) {
					return ResultStatus.kInvalidInput;
				}
				if (!mbCurves1TakeFromCurveArray) {
					return ResultStatus.kInvalidData;
				}
				int i = 0;
				int num = mFaceGeometry1.size();
				while (i < num) {
					RrxFace rrxFace = mFaceGeometry1.getAt(i) as RrxFace;
					if (rrxFace != null) {
						// Faces with more than 40 curves, as from dense tessellation, have their
						// first and last points snapped within 0.001 before projection.
						if (rrxFace.CurveArray.Size > 40) {
							RrxGeometryUtils.setFirstAndLastLinesPointsEqual(rrxFace.CurveArray, 0.001);
						}
						ResultStatus projectedGeometry = getProjectedGeometry(rrxFace.CurveArray, mTransform, ref dProjectedElevation, ref rrxGeProfile);
						if (projectedGeometry == ResultStatus.kOk && rrxGeProfile != null) {
							if (profile == null) {
								profile = rrxGeProfile;
							} else {
								profile.transferRingsFrom(ref rrxGeProfile);
								if (rrxGeProfile != null) {
									rrxGeProfile.Dispose();
									rrxGeProfile = null;
								}
							}
						}
					}
					i++;
				}
				if (profile == null) {
					return ResultStatus.kInvalidInput;
				}
				profile.uniteAllRings(true);
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Same collection as the CurveArrArray getProjectedGeometry, but interior rings are
		/// removed instead of uniting the rings, which leaves outer boundaries only.
		/// </summary>
		public static ResultStatus getProjectedGeometryOuter(CurveArrArray curveArrArray, Transform transform, ref double dProjectedElevation, ref RrxGeProfile profile) {
			using (CurveArrArray curveArrArray2 = new CurveArrArray()) {
				RrxGeProfile rrxGeProfile = null;
				if (transform == null) {
					return ResultStatus.kInvalidInput;
				}
				if (curveArrArray == null) {
					return ResultStatus.kInvalidInput;
				}
				profile = null;
				foreach (CurveArray current in curveArrArray) {
					if (!(current == null)) {
						ResultStatus projectedGeometry = getProjectedGeometry(current, transform, ref dProjectedElevation, ref rrxGeProfile);
						if (projectedGeometry == ResultStatus.kOk && rrxGeProfile != null) {
							if (profile == null) {
								profile = rrxGeProfile;
							} else {
								projectedGeometry = profile.transferRingsFrom(ref rrxGeProfile);
								if (rrxGeProfile != null) {
									rrxGeProfile.Dispose();
									rrxGeProfile = null;
								}
							}
						}
					}
				}
				if (profile == null) {
					return ResultStatus.kInvalidInput;
				}
				profile.removeInteriorRings();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Nested finally blocks ensure each later release still runs if an earlier one throws:
		/// plane, then face geometry, then second and first curve lists.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				try {
					releasePlane();
				} finally {
					try {
						mFaceGeometry1.Dispose();
					} finally {
						try {
							mCurves1.Dispose();
						} finally {
							mCurves.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// Releases native resources at once and removes the finalizer call for this instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
