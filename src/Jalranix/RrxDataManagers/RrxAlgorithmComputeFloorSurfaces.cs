/*
 * Computes the floor surfaces of each selected room as one step of the room quantity calculation.
 * For each floor element in a room's cache, runAlgorithmStandard calls three helpers. detectFaces
 * cuts the room volume at the floor and collects the faces where the two touch.
 * computeThresholdArea adds up the door thresholds over that floor, and computeFaceData measures
 * each face before the results go into the room's quantity data. A list of already counted doors
 * is shared across the floors of one room. The room cut body that detectFaces builds is handed
 * back to the caller, which disposes it.
 */
using Jalranix.RrxData;
using Jalranix.RrxDiagnosis;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Drawing;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public class RrxAlgorithmComputeFloorSurfaces : RrxAlgorithmStandard
	{
		public RrxAlgorithmComputeFloorSurfaces()
		{
			mnId = 2;
		}

		private void releaseResources()
		{
		}

		public override ResultStatus init()
		{
			RrxRoomQuantityCalculationStyle currentRoomQuantityCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
			ResultStatus result;
			if (currentRoomQuantityCalculationStyle == null)
			{
				result = ResultStatus.kFail;
			}
			else
			{
				// When floors are outside the calculation range, init succeeds without setting a
				// step count.
				bool bCalculate = currentRoomQuantityCalculationStyle.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFloor);
				if (!bCalculate)
				{
					result = ResultStatus.kOk;
				}
				else
				{
					// Two progress steps per selected room; for 5 rooms mStepNumber becomes 10.
					mStepNumber = currentRoomQuantityCalculationStyle.Selection.RoomSelection.Size * 2;
					result = ResultStatus.kOk;
				}
			}
			return result;
		}

		/// <summary>
		/// The floor surfaces of each selected room: per floor under it, one surface with a face
		/// per face of the floor the room stands on, measured, the thresholds of the room's doors
		/// on its first face.
		/// </summary>
		public override ResultStatus runAlgorithmStandard()
		{
			RrxRoomQuantityCalculationStyle style = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
			// Unlike init, a missing style here reports kNullReference rather than kFail.
			if (style == null)
				return ResultStatus.kNullReference;
			if (!style.CalculationRangeStyle.get_Calculate(RoomSurfaceType.kFloor))
				return ResultStatus.kOk;
			foreach (Element element in style.Selection.RoomSelection)
			{
				// The step is taken before any check, so skipped rooms still advance the progress.
				makeStep();
				Room room = element as Room;
				RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
				// An element that is not a Room leaves data null, and the room is skipped.
				RrxRoomQuantityData data = room != null ? style.getRoomQuantityData(room, true) : null;
				if (roomCacheData == null || data == null)
					continue;
				// Earlier floor surfaces are cleared, so a rerun replaces them instead of
				// appending to them.
				data.FloorSurfaces.removeAll();
				// Shared by all floors of this room. computeThresholdArea skips the doors listed
				// here and adds each door whose threshold it measured, so a door is counted once,
				// for the first floor that yields a profile for it.
				RrxElementIdArray computedDoors = new RrxElementIdArray();
				foreach (Element floor in roomCacheData.FloorElements)
				{
					RrxArray faces = new RrxArray(false, false, -1);
					Plane floorPlane = null;
					RrxBody roomCutByFloor = null;
					// A floor whose faces cannot be detected gets no surface. On success
					// detectFaces also returns roomCutByFloor, which this loop owns.
					if (floor == null || detectFaces(floor, room, faces, ref floorPlane, ref roomCutByFloor) != ResultStatus.kOk)
						continue;
					double dThresholdArea = 0.0;
					// The cached Body is non-null here because detectFaces checked it. The status
					// is ignored; an early failure leaves dThresholdArea at the zero the method
					// sets first.
					computeThresholdArea(floor, RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(floor).Body, room, false, roomCutByFloor, computedDoors, ref dThresholdArea);
					RrxFloorSurfaceData surfaceData = null;
					// One automatic surface per floor; the faces below are added to it.
					data.addFloorSurfaceData(floor, null, SurfaceType.kSurfaceAreaAutomatic, ref surfaceData);
					for (int i = 0; i < faces.size(); i++)
					{
						RrxFaceBodyTouchData face = faces.getAt(i) as RrxFaceBodyTouchData;
						double dArea = 0.0, dWidth = 0.0, dDepth = 0.0, dDiameter = 0.0;
						// Faces whose measurement is not kOk are left out, including zero-area
						// faces reported as kEmptyArray.
						if (face == null || computeFaceData(floor, room, face.BodyTouchDataArray, ref dArea, ref dWidth, ref dDepth, ref dDiameter) != ResultStatus.kOk)
							continue;
						RrxFloorFaceData faceData = null;
						data.addFloorFaceData(surfaceData, SurfaceType.kSurfaceAreaAutomatic, dArea, i == 0 ? dThresholdArea : 0.0, dWidth, dDepth, dDiameter, null, face, true, ref faceData);
						// Its main subarea takes the face's material (the floor's top layer's).
						faceData?.setMaterialsToSubAreas();
					}
					// Totals are refreshed only after all faces have been added.
					surfaceData.updateArea();
					surfaceData.adjustQuantityParameters();
					// Releases the cut body that detectFaces created for this floor.
					roomCutByFloor.Dispose();
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The result of the base end is ignored, and kOk is returned.
		/// </summary>
		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		protected ResultStatus detectFaces(Element floorElem, Room room, RrxArray faceBodyTouchDataArray, ref Plane floorPlane, ref RrxBody roomCutByFloor)
		{
			XYZ probe = null;
			XYZ origin = null;
			XYZ topNormal = null;
			RrxGeProfile rrxGeProfile = null;
			bool flag = false;
			if (floorElem == null)
			{
				return ResultStatus.kFail;
			}
			if (room == null)
			{
				return ResultStatus.kFail;
			}
			// All three cached floor bodies and the room's floor extrusion must exist, even though
			// each path uses only some of them.
			RrxCacheFloorCeilingData floorCeilingCacheData = RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(floorElem);
			if (floorCeilingCacheData == null)
			{
				return ResultStatus.kFail;
			}
			if (floorCeilingCacheData.Body == null)
			{
				return ResultStatus.kFail;
			}
			if (floorCeilingCacheData.BodyWithoutSubtractions == null)
			{
				return ResultStatus.kFail;
			}
			if (floorCeilingCacheData.LiftedBodyWithoutSubtractionsAsFloor == null)
			{
				return ResultStatus.kFail;
			}
			RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
			if (roomCacheData == null)
			{
				return ResultStatus.kFail;
			}
			if (roomCacheData.RoomExtrusionForFloor == null)
			{
				return ResultStatus.kFail;
			}
			// Reset so the caller sees null when no plane can be derived.
			floorPlane = null;
			Floor floor = floorElem as Floor;
			if (floor != null)
			{
				// The plane through the floor's top is built in steps. A point inside the
				// projected outline, taken at z = 0, is projected vertically onto the top face,
				// and the top normal there, negated, orients the plane. A null at any step leaves
				// floorPlane null.
				rrxGeProfile = RrxFullGeometryManager.instance().getProjectedProfile(floorElem, true);
				if (rrxGeProfile == null)
				{
					return ResultStatus.kFail;
				}
				UV insidePoint = rrxGeProfile.pointInsideProfile();
				if (insidePoint != null)
				{
					probe = new XYZ(insidePoint.U, insidePoint.V, 0.0);
				}
				if (probe != null)
				{
					origin = floor.GetVerticalProjectionPoint(probe, FloorFace.Top);
				}
				if (origin != null)
				{
					topNormal = floor.GetNormalAtVerticalProjectionPoint(origin, FloorFace.Top);
				}
				if (topNormal != null)
				{
					floorPlane = Plane.CreateByNormalAndOrigin(-topNormal, origin);
				}
			}
			// With a plane, a fresh copy of the room extrusion is sectioned, so the cached
			// extrusion is not altered. Otherwise, for a non-Floor element or when no plane was
			// found, the lifted floor body is subtracted from the extrusion.
			if (floorPlane != null)
			{
				roomCutByFloor = new RrxBody(roomCacheData.RoomExtrusionForFloor);
				roomCutByFloor.section(floorPlane);
			}
			else
			{
				roomCutByFloor = roomCacheData.RoomExtrusionForFloor.boolOper(floorCeilingCacheData.LiftedBodyWithoutSubtractionsAsFloor, RrxBoolOperType.kBoolOperSubtract);
			}
			if (roomCutByFloor == null)
			{
				return ResultStatus.kFail;
			}
			ResultStatus result;
			// A copy of the floor body without subtractions goes to computeElementBody along with
			// the room's walls. The touching profiles between the room cut and this copy then fill
			// faceBodyTouchDataArray.
			using (RrxBody rrxBody = new RrxBody(floorCeilingCacheData.BodyWithoutSubtractions))
			{
				RrxBody elementBody = rrxBody;
				RrxRoomQuantityCalculationManager.instance().computeElementBody(ref elementBody, floorElem.Id, null, roomCacheData.WallElements);
				result = roomCutByFloor.getTouchingProfilesConsideringSplitFaceRegions(rrxBody, BodyTouchComputeMode.kDefault, faceBodyTouchDataArray, ref flag);
				if (rrxGeProfile != null)
				{
					rrxGeProfile.Dispose();
				}
			}
			return result;
		}

		protected ResultStatus computeThresholdArea(Element floorElem, RrxBody floorBody, Room room, bool isOfTypeFloorInsideRoom, RrxBody roomCutByFloor, RrxElementIdArray computedDoors, ref double dThresholdArea)
		{
			RrxBody liftedFloorBody = null;
			ResultStatus result = ResultStatus.kOk;
			RrxGeProfile rrxGeProfile = null;
			RrxGeProfile rrxGeProfile2 = new RrxGeProfile();
			// Zeroed before the argument checks, so any failure return leaves 0.
			dThresholdArea = 0.0;
			if (floorElem == null)
			{
				return ResultStatus.kFail;
			}
			if (floorBody == null)
			{
				return ResultStatus.kFail;
			}
			if (room == null)
			{
				return ResultStatus.kFail;
			}
			if (rrxGeProfile2 == null)
			{
				return ResultStatus.kFail;
			}
			if (roomCutByFloor == null)
			{
				return ResultStatus.kFail;
			}
			Floor floor = floorElem as Floor;
			if (floor == null)
			{
				return ResultStatus.kFail;
			}
			if (RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(floorElem) == null)
			{
				return ResultStatus.kFail;
			}
			RrxRoomCacheData roomCacheData = RrxRoomQuantityCalculationManager.instance().getRoomCacheData(room, false);
			foreach (Element current in roomCacheData.WallElements)
			{
				if (current == null)
				{
					continue;
				}
				RrxCacheWallData wallCacheData = RrxRoomQuantityCalculationManager.instance().getWallCacheData(current);
				if (wallCacheData == null)
				{
					continue;
				}
				foreach (Element door in wallCacheData.Doors)
				{
					if (door == null)
					{
						continue;
					}
					FamilyInstance familyInstance = door as FamilyInstance;
					if (familyInstance == null)
					{
						continue;
					}
					int num = -1;
					// Doors already measured for an earlier floor of this room are skipped.
					if (computedDoors.find(familyInstance.Id, ref num))
					{
						continue;
					}
					// Only doors that the wall surface algorithm relates to this room are counted.
					if (!RrxAlgorithmComputeWallSurfaces.isFamilyInstanceRelatedToRoom(familyInstance, room, true))
					{
						continue;
					}
					bool flag = false;
					RrxCacheDoorData doorCacheData = RrxRoomQuantityCalculationManager.instance().getDoorCacheData(door);
					if (doorCacheData == null)
					{
						continue;
					}
					// When the opening body is not valid, it is computed from the wall data. Its
					// status becomes the return value unless a later touching-profile call
					// overwrites it.
					if (!doorCacheData.OpeningBody.isValid(0))
					{
						result = doorCacheData.computeOpeningBody(wallCacheData);
					}
					if (doorCacheData.OpeningBody == null)
					{
						continue;
					}
					// If the door's opening misses the floor body, it is tested again against a
					// copy of the floor lifted by a fixed offset. flag records this so the section
					// planes below are raised by the same offset.
					if (floorBody.bodyInterfere(doorCacheData.OpeningBody, 0.001, 0.0, false, false) == RrxBodyInterferenceType.kBodiesDoNotInterfere)
					{
						flag = true;
						// The lifted copy is built once per call, reused for later doors and
						// disposed at the end.
						if (liftedFloorBody == null)
						{
							Transform translation = Transform.CreateTranslation(new XYZ(0.0, 0.0, 0.656167979));
							liftedFloorBody = new RrxBody();
							liftedFloorBody.op_Assign(floorBody);
							liftedFloorBody.transform(translation);
						}
						if (liftedFloorBody.bodyInterfere(doorCacheData.OpeningBody, 0.001, 0.0, false, false) == RrxBodyInterferenceType.kBodiesDoNotInterfere)
						{
							// doorDistance starts at 1.0 and is measured only when the wall's
							// location curve is an Arc. A door in a straight wall that misses both
							// bodies is therefore always skipped. In an arc wall the door is kept
							// when the distance is at most 0.2: 0.05 passes, 0.3 is skipped.
							double doorDistance = 1.0;
							LocationCurve locationCurve = wallCacheData.Element.Location as LocationCurve;
							if (locationCurve != null && locationCurve.Curve is Arc)
							{
								liftedFloorBody.getMinimumDistance(doorCacheData.OpeningBody, ref doorDistance);
							}
							if (doorDistance > 0.2)
							{
								continue;
							}
						}
					}
					// The floor's projected profile is fetched once, for the first door that gets
					// this far.
					if (rrxGeProfile == null)
					{
						rrxGeProfile = RrxFullGeometryManager.instance().getProjectedProfile(floorElem, true);
						if (rrxGeProfile == null)
						{
							continue;
						}
					}
					// Same derivation as in detectFaces, but floorPlane keeps the top normal and
					// plane takes the negated one, both through the same origin.
					UV insidePoint = rrxGeProfile.pointInsideProfile();
					XYZ probe = null;
					XYZ origin = null;
					XYZ topNormal = null;
					Plane floorPlane = null;
					Plane plane = null;
					if (insidePoint != null)
					{
						probe = new XYZ(insidePoint.U, insidePoint.V, 0.0);
					}
					if (probe != null)
					{
						origin = floor.GetVerticalProjectionPoint(probe, FloorFace.Top);
					}
					if (origin != null)
					{
						topNormal = floor.GetNormalAtVerticalProjectionPoint(origin, FloorFace.Top);
					}
					if (topNormal != null)
					{
						if (flag)
						{
							origin = new XYZ(origin.X, origin.Y, origin.Z + 0.656167979);
						}
						floorPlane = Plane.CreateByNormalAndOrigin(topNormal, origin);
						plane = Plane.CreateByNormalAndOrigin(-topNormal, origin);
					}
					if (floorPlane == null)
					{
						continue;
					}
					if (plane == null)
					{
						continue;
					}
					// Each copy of the opening is cut by one of the two opposite planes, leaving
					// its part on one side of the floor top.
					RrxBody upperHalf = new RrxBody(doorCacheData.OpeningBody);
					RrxBody lowerHalf = new RrxBody(doorCacheData.OpeningBody);
					ResultStatus upperStatus = upperHalf.section(floorPlane);
					ResultStatus lowerStatus = lowerHalf.section(plane);
					bool bSectionsValid = true;
					// If the upper cut fails, the door still counts when the lower cut succeeded
					// and kept the full opening volume; the upper half then becomes an empty body.
					// A failed lower cut on its own rejects the door.
					if (upperStatus != ResultStatus.kOk)
					{
						if (lowerStatus != ResultStatus.kOk || RrxUtilDb.compare(lowerHalf.Volume, doorCacheData.OpeningBody.Volume) != CompareStatus.kEquals)
						{
							bSectionsValid = false;
						}
						else
						{
							upperHalf = new RrxBody();
						}
					}
					else if (lowerStatus != ResultStatus.kOk)
					{
						bSectionsValid = false;
					}
					if (bSectionsValid)
					{
						// Halves that do not touch are replaced by the whole opening and its
						// mirror image about floorPlane, and the touching profiles are taken
						// between those two.
						if (upperHalf.bodyInterfere(lowerHalf, 0.001, 0.0, false, false) == RrxBodyInterferenceType.kBodiesDoNotInterfere)
						{
							upperHalf.Dispose();
							lowerHalf.Dispose();
							upperHalf = new RrxBody(doorCacheData.OpeningBody);
							lowerHalf = new RrxBody(doorCacheData.OpeningBody);
							lowerHalf.mirror(floorPlane);
						}
						RrxArray rrxArray = new RrxArray(false, false, -1);
						// The area of every touching profile is added. The door is recorded only
						// when at least one profile was found, so a door without one can still be
						// measured for another floor.
						result = upperHalf.getTouchingProfiles(lowerHalf, rrxArray, BodyTouchComputeMode.kDefault, false);
						if (rrxArray.size() > 0)
						{
							computedDoors.add(familyInstance.Id);
							for (int i = rrxArray.size() - 1; i >= 0; i--)
							{
								RrxBodyTouchData rrxBodyTouchData = rrxArray.getAt(i) as RrxBodyTouchData;
								if (rrxBodyTouchData != null && rrxBodyTouchData.Profile != null)
								{
									dThresholdArea = rrxBodyTouchData.Profile.Area + dThresholdArea;
								}
							}
							rrxArray.deleteAll();
						}
					}
					upperHalf.Dispose();
					lowerHalf.Dispose();
				}
			}
			if (liftedFloorBody != null)
			{
				liftedFloorBody.Dispose();
			}
			if (rrxGeProfile != null)
			{
				rrxGeProfile.Dispose();
			}
			// The status is that of the last opening-body or touching-profile call, not a summary
			// over all doors.
			return result;
		}

		protected ResultStatus computeFaceData(Element floorElem, Room room, RrxArray bodyTouchDataArray, ref double dArea, ref double dWidth, ref double dDepth, ref double dDiameter)
		{
			using (RrxGeProfile rrxGeProfile = new RrxGeProfile())
			{
				if (floorElem == null)
				{
					return ResultStatus.kFail;
				}
				if (bodyTouchDataArray == null)
				{
					return ResultStatus.kFail;
				}
				// dArea is the plain sum of the profile areas, while the union of the profiles
				// gives width, depth and diameter; profiles of 2.0 and 3.0 give dArea 5.0.
				dArea = 0.0;
				for (int num = bodyTouchDataArray.size() - 1; num >= 0; num--)
				{
					RrxBodyTouchData rrxBodyTouchData = bodyTouchDataArray.getAt(num) as RrxBodyTouchData;
					if (rrxBodyTouchData != null && rrxBodyTouchData.Profile != null)
					{
						dArea = rrxBodyTouchData.Profile.Area + dArea;
						rrxGeProfile.unionWith2(rrxBodyTouchData.Profile);
					}
				}
				// A total of zero counts as empty (a face the floor touches along an edge only),
				// as the slab copy answers.
				if (RrxUtilDb.isEqual(dArea, 0.0))
				{
					return ResultStatus.kEmptyArray;
				}
				// The measuring direction defaults to the Y axis; for a FamilyInstance its hand
				// orientation is used instead.
				XYZ dirX = XYZ.BasisY;
				FamilyInstance familyInstance = floorElem as FamilyInstance;
				if (familyInstance != null)
				{
					dirX = familyInstance.HandOrientation;
				}
				// The measuring status is returned as is, so a failure here drops the face in
				// runAlgorithmStandard.
				return rrxGeProfile.getDepthWidthDiameter(dirX, ref dDepth, ref dWidth, ref dDiameter);
			}
		}

		/// <summary>
		/// With disposing false only the base is disposed. Otherwise the empty releaseResources
		/// runs first and the base follows in a finally block.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
