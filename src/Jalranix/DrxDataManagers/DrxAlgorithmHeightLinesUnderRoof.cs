using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using View = Autodesk.Revit.DB.View;

namespace Jalranix.DrxDataManagers
{
	public class DrxAlgorithmHeightLinesUnderRoof : DrxAlgorithmStandard
	{
		/// <summary>
		/// Must be set before init, which returns kNullReference without it.
		/// </summary>
		protected DrxRoomManager mRoomManager;

		protected readonly DrxAreaCalculationContext mContext;
		protected readonly DrxElementIdArray mRooms = new DrxElementIdArray();
		protected readonly DrxElementIdArray mRoofs = new DrxElementIdArray();
		protected readonly DrxElementIdArray mFloors = new DrxElementIdArray();

		/// <summary>
		/// Buffer of computation heights that init zeroes and mRoomManager.setComputationHeights
		/// fills, with mHeightNumber as its count.
		/// </summary>
		unsafe protected double* mdComputationHeight;
		protected int mHeightNumber;
		protected readonly DrxDoubleArray mHeigthArray;

		protected readonly DrxMap mRoofsAtHeight = new DrxMap();

		protected readonly DrxMap mOpeningProjectedFaces = new DrxMap();
		/// <summary>
		/// Bounding boxes cached per wall, keyed by the wall's integer id.
		/// </summary>
		protected readonly DrxMap mWallBoundingBox = new DrxMap();

		protected readonly DrxElementId mView3D = new DrxElementId();

		#region Dispose
		private void releaseResources() {
		}

		// Dispose() calls Dispose(true)
		[HandleProcessCorruptedStateExceptions]

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Teardown runs releaseResources, the base class, then the fields from last declared
			// to first, each inside finally so one throwing call does not skip the rest; with
			// disposing false only the base class is called.
			if (disposing)
				try
				{
					this.releaseResources();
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
							mView3D.Dispose();
						}
						finally
						{
							try
							{
								mWallBoundingBox.Dispose();
							}
							finally
							{
								try
								{
									mOpeningProjectedFaces.Dispose();
								}
								finally
								{
									try
									{
										mRoofsAtHeight.Dispose();
									}
									finally
									{
										try
										{
											mHeigthArray.Dispose();
										}
										finally
										{
											try
											{
												mFloors.Dispose();
											}
											finally
											{
												try
												{
													mRoofs.Dispose();
												}
												finally
												{
													try
													{
														mRooms.Dispose();
													}
													finally
													{
														mContext.Dispose();
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			else
				base.Dispose(false);
		}
		#endregion


		/// <summary>
		/// Collects roofs, sorts floor-category elements into floors and roof-like slabs, and sets
		/// mStepNumber: one step per room when there are no roofs or when more than one height
		/// exists, otherwise one step.
		/// </summary>
		public unsafe override ResultStatus init()
		{
			using (DrxElementIdArray placedInView = new DrxElementIdArray()) {
				if (mRoomManager == null)
					return ResultStatus.kNullReference;

				//get roofs
				DrxCacheManager.instance();
				// Roof-category elements come first; floor slabs judged roof-like are appended in
				// the loop below.
				DrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Roofs, true, false, mRoofs);

				// Only kFail stops here; a kNullReference result is caught by the null check on
				// the view that follows.
				ResultStatus rsSqmStatus = getView3D();
				if (rsSqmStatus == ResultStatus.kFail)
					return rsSqmStatus;

				View3D view3D = mView3D.getElementView3D();
				if (view3D == null)
					return ResultStatus.kNullReference;

				DrxCacheManager.instance();
				DrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Floors, true, false, placedInView);

				foreach (Element e in placedInView) {
					if (e == null)
						continue;

					Autodesk.Revit.DB.BoundingBoxXYZ bbox = e.get_BoundingBox(view3D);
					if (bbox == null)
						continue;

					Parameter thickness = e.get_Parameter(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM);
					if (thickness == null)
						continue;

					// A flat slab's bounding box is as tall as its thickness, so it counts as a
					// floor; a slab 1 ft thick whose top rises 3 ft has a box 4 ft tall and is
					// treated as a roof.
					if (Jalranix.DrxUtils.DrxUtilDb.isEqual(thickness.AsDouble(), Math.Abs(bbox.Max.Z - bbox.Min.Z)))
						mFloors.Append(e);
					else
						mRoofs.Append(e);
				}

				// With no roofs, each room's height-under-roof representation is cleared by
				// passing null, and one step is scheduled per room.
				if (mRoofs.Size == 0) {
					//remove height representation for rooms

					if (mRooms != null)
						foreach (Element el in mRooms) {
							Autodesk.Revit.DB.Architecture.Room room = el as Autodesk.Revit.DB.Architecture.Room;
							if (room == null)
								continue;

							DrxHeightUnderRoofRepManager.instance().UpdateHeightUnderRoofRepresentation(room, null);

						}

					mStepNumber = mRooms.Size;

					return ResultStatus.kOk;
				}

				//update room's heights under roof
				*mdComputationHeight = 0.0f;
				mHeightNumber = 1;

				DrxAreaCalculationType context = DrxAreaCalculationManager.instance().LastEditedAreaCalculationType;
				if (context == null)
					return ResultStatus.kNullReference;

				if (context.DetectSubareasUnderRoofs || context.GenerateHeightLinesForRoofs) {
					mRoomManager.setComputationHeights(mdComputationHeight, ref mHeightNumber);
				}

				// A count still at 1 means no heights were added, so a single step suffices.
				if (mHeightNumber == 1) {
					mStepNumber = 1;
					return ResultStatus.kOk;
				}

				mStepNumber = mRooms.Size;
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// The result of base.end is ignored; kOk is always returned.
		/// </summary>
		public override ResultStatus end()
		{
			base.end();

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Null arguments leave the context and rooms unchanged; otherwise the room list is
		/// replaced, not extended.
		/// </summary>
		public void set(DrxAreaCalculationContext context, DrxElementIdArray rooms)
		{
			if (context != null && rooms != null) {
				mContext.copyFrom(context);

				mRooms.Clear();

				mRooms.add(rooms);
			}
		}

		/// <summary>
		/// Casts a line through point along face1's normal at pointOnFace1, takes the first hit on
		/// face1 and on face2, and requires face2's normal there to equal face1's normal or its
		/// reverse. Only then are face1OnTop and distance written and true returned; every other
		/// path returns false and leaves both refs unchanged.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public static bool areFacesParalel(XYZ point, UV pointOnFace1, Autodesk.Revit.DB.Face face1, Autodesk.Revit.DB.Face face2, ref bool face1OnTop, ref double distance)
		{
			if (point == null || pointOnFace1 == null)
				return false;

			if (face1 == null || face2 == null)
				return false;

			IntersectionResultArray iResults = null;

			Transform transform = face1.ComputeDerivatives(pointOnFace1);
			if (transform == null)
				return false;

			XYZ normalToFace = transform.BasisZ.Normalize();
			XYZ p1;
			XYZ p2;

			Line lineNormalToFace1 = Line.CreateUnbound(point, transform.BasisZ.Normalize());

			if (lineNormalToFace1 == null)
				return false;

			SetComparisonResult src = face1.Intersect(lineNormalToFace1, out iResults);

			// Overlap or Subset means the line meets the face; any other result falls through to
			// false.
			switch (src) {

				case SetComparisonResult.Overlap:
				case SetComparisonResult.Subset:

					if (iResults == null)
						return false;

					p1 = iResults[0].XYZPoint;

					src = face2.Intersect(lineNormalToFace1, out iResults);
					switch (src) {

						case SetComparisonResult.Overlap:
						case SetComparisonResult.Subset:

							if (iResults == null)
								return false;

							p2 = iResults[0].XYZPoint;

							transform = face2.ComputeDerivatives(iResults[0].UVPoint);
							if (transform == null)
								return false;

							XYZ normal = transform.BasisZ.Normalize();

							// Testing both the normal and its negation accepts faces facing the
							// same way or opposite ways.
							if (DrxUtil.compare(normalToFace, normal) != CompareStatus.kEquals && DrxUtil.compare(normalToFace, -normal) != CompareStatus.kEquals) {
								return false;
							}

							// face1OnTop compares the heights of the two hit points; distance is
							// the straight-line gap between them.
							face1OnTop = DrxUtilDb.isBigger(p1.Z, p2.Z);
							distance = p1.DistanceTo(p2);

							return true;

					}
					break;
			}


			return false;
		}

		/// <summary>
		/// Clips the roof's projected profile by each opening whose host is another element; every
		/// non-empty overlap replaces the profile, so openings narrow it one after another. An
		/// opening without an element or host aborts with kNullReference.
		/// </summary>
		protected ResultStatus computeRoofProfilesByHeight(DrxFaceProfileArray lastRoofGeometry)
		{
			ResultStatus rc = ResultStatus.kOk;

			Object value = null;
			IComparable key = null;


			if (lastRoofGeometry == null)
				return ResultStatus.kNullReference;

			if (lastRoofGeometry.mProjectedProfile == null)
				return ResultStatus.kNullReference;

			int nSize = this.mOpeningProjectedFaces.size();
			for (int a = 0; a < nSize; a++) {

				rc = this.mOpeningProjectedFaces.getAt(a, ref key, ref value);

				DrxFaceProfile profile = value as DrxFaceProfile;
				if (profile != null) {
					Autodesk.Revit.DB.Opening opening = profile.mElement.getElementOpening();
					if (opening == null)
						return ResultStatus.kNullReference;

					if (opening.Host == null)
						return ResultStatus.kNullReference;

					// Openings cut into this roof itself leave its projection untouched.
					if (opening.Host.Id == lastRoofGeometry.Element.Id)
						continue;

					DrxGeProfile empty = profile.mProfile;
					if (empty == null)
						continue;

					DrxGeProfile intersection = lastRoofGeometry.mProjectedProfile.intersectWith(empty);

					// An overlap with no rings or zero area keeps the previous profile instead of
					// emptying it; for example, a roof of area 100 and an opening overlapping it
					// by 20 leave only that 20-unit overlap.
					if (intersection == null || intersection.RingCount == 0 || DrxUtilDb.isEqual(intersection.Area, 0.0f))
						continue;

					lastRoofGeometry.mProjectedProfile = intersection;
				}
			}

			return rc;
		}

		/// <summary>
		/// Returns null for non-walls; otherwise the wall's box in the temporary 3D view, computed
		/// once and then read from mWallBoundingBox.
		/// </summary>
		protected DrxBoundingBoxXYZ getWallBoundingBox(Element element)
		{
			Wall wall = element as Wall;
			if (wall == null)
				return null;

			DrxBoundingBoxXYZ boundin3D;

			object value = this.mWallBoundingBox.getValue(wall.Id.IntegerValue);
			if (value == null) {
				// The status is not checked; a missing view is caught by the null check below.
				this.getView3D();

				View3D view3D = mView3D.getElementView3D();
				if (view3D == null)
					return null;

				boundin3D = new DrxBoundingBoxXYZ();
				if (boundin3D == null)
					return null;

				boundin3D.add(wall.get_BoundingBox(view3D));

				this.mWallBoundingBox.add(wall.Id.IntegerValue, boundin3D);
			}
			else {
				boundin3D = value as DrxBoundingBoxXYZ;
			}

			if (boundin3D == null)
				return null;

			return boundin3D;
		}

		/// <summary>
		/// Once a view id is stored, kOk is returned without requesting another temporary view.
		/// </summary>
		protected ResultStatus getView3D()
		{
			View temporary3DView = null;
			if (mView3D.ElementId != null)
				return ResultStatus.kOk;

			if (DrxViewsManager.instance().getTemporary3DView(ref temporary3DView) == ResultStatus.kFail)
				return ResultStatus.kFail;

			this.mView3D.setElement(temporary3DView);

			if (mView3D.ElementId == null)
				return ResultStatus.kNullReference;
			else
				return ResultStatus.kOk;
		}
	}
}
