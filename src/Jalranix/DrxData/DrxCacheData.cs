/*
 * Caches per-room computation data for Revit rooms: room entries with their state, profiles,
 * boundary and niche ids and group links; stair entries; per-level maps from room elements to
 * sub-room data; horizontal sections of room bodies; and element solids. A room entry and a
 * DrxCacheTreeRoomGroupData are linked both ways by addToRoomGroup, which also records the group
 * id in the room's PrilavelRoomData. DrxBodyRoomData and DrxCacheElementData implement CompareTo
 * so a container can find an entry from a small key: an elevation/index DrxDoubleIntId for body
 * sections, an element id for element solids. Each disposable class releases its owned members in
 * nested try/finally blocks, so every listed Dispose call runs even if an earlier one throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.PrilavelData;

using Jalranix.PrilavelGeometry;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Pairs a stair element with its projected profile and the sub-rooms that belong to it.
    /// </summary>
    public class DrxCacheRoomStairData : IDisposable
    {
        public readonly DrxElementId mStair = new DrxElementId();

        public DrxGeProfile mStairProjectedProfile;

        public readonly DrxSubRoomDataArray mStairSubRooms;

        public void cleanup()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.mStairSubRooms.Dispose();
                }
                finally
                {
                    this.mStair.Dispose();
                }
            }
        }

        /// <summary>
        /// Calls the virtual overload with true and suppresses finalization, so derived classes
        /// extend cleanup by overriding Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Jalranix.DrxData
{
    [DefaultMember("Item")]
    public class DrxCacheRoomStairDataArray : List<DrxCacheRoomStairData>
    {
        public DrxCacheRoomStairDataArray()
        {
        }
    }
}
namespace Jalranix.DrxData
{
    /// <summary>
    /// Cache entry for one room: the room element, its data record, computed profiles and offsets,
    /// the groups it belongs to and a room state that is computed lazily.
    /// </summary>
    public class DrxCacheRoomData : IDisposable
    {
        public readonly DrxElementId mRoom = new DrxElementId();

        public PrilavelRoomData mRoomData;

        public double mdBaseOffset;

        public double mdStructuralFoundationOffset;

        public double mdMaxComputationHeight;

        public DrxSubRoomData mMainSubroom;

        public DrxGeProfile mSubroomUnderRoofProfile;

        public readonly List<DrxCacheTreeRoomGroupData> mTopGroups;

        public readonly DrxElementIdArray mRoofs = new DrxElementIdArray();

        private RoomState mRoomState;

        private bool mbComputed;

        private bool mbFirstTimeComputed;

        private bool mbNotEclosedAtLevelElevation;

        private readonly DrxArray mNicheIdArray = new DrxArray();

        private readonly DrxElementIdArray mBoundaryElementIdArray = new DrxElementIdArray();

        private readonly DrxGeProfile mRoomProfile = new DrxGeProfile();

        /// <summary>
        /// Matches by reference identity, not by value. Null entries are skipped, and a null
        /// argument gives false.
        /// </summary>
        private double mdBaseElevation;

        /// <summary>
        /// The cache entry of a room with its room data, not computed yet.
        /// </summary>
        public DrxCacheRoomData(Room room, PrilavelRoomData roomData)
        {
            mRoom = new DrxElementId();
            // The room is held through setElement, so getRoomState can read the element back later
            // through getElementRoom.
            mRoom.setElement(room);
            mRoomData = roomData;
            mTopGroups = new List<DrxCacheTreeRoomGroupData>();
            mRoofs = new DrxElementIdArray();
            mNicheIdArray = new DrxArray();
            mBoundaryElementIdArray = new DrxElementIdArray();
            mRoomProfile = new DrxGeProfile();
            // Starting at kInvalid makes the first getRoomState(true) ask the room manager for the
            // real state.
            mRoomState = RoomState.kInvalid;
        }

        /// <summary>
        /// Searches only this entry's own mTopGroups, by reference; an equal but distinct group
        /// object does not count.
        /// </summary>
        public bool isInsideRoomGroup(DrxCacheTreeRoomGroupData findRoomGroup)
        {
            if (findRoomGroup == null)
            {
                return false;
            }
            using (List<DrxCacheTreeRoomGroupData>.Enumerator enumerator = this.mTopGroups.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DrxCacheTreeRoomGroupData current = enumerator.Current;
                    // The casts to object force a reference comparison even if the group type
                    // defines its own == operator.
                    if (current == null || (object)current != (object)findRoomGroup)
                    {
                        continue;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the link on three sides: the group's mSubRooms, this entry's mTopGroups and the
        /// group id in mRoomData.RoomGroupIds. Each add is guarded, so calling it twice with the
        /// same group leaves no duplicates. mRoomData and roomGroup.mRoomGroupData must be set
        /// before the call.
        /// </summary>
        public ResultStatus addToRoomGroup(DrxCacheTreeRoomGroupData roomGroup)
        {
            if (roomGroup == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (!roomGroup.mSubRooms.Contains(this))
            {
                roomGroup.mSubRooms.Add(this);
            }
            if (!this.mTopGroups.Contains(roomGroup))
            {
                this.mTopGroups.Add(roomGroup);
            }
            int num = -1;
            // find reports the position through num, which is not used; only whether the id is
            // already present matters.
            if (!this.mRoomData.RoomGroupIds.find(roomGroup.mRoomGroupData.ElementId, ref num))
            {
                this.mRoomData.RoomGroupIds.add(roomGroup.mRoomGroupData.ElementId);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only the mTopGroups link is removed; this entry stays in roomGroup.mSubRooms and the
        /// group id stays in mRoomData.RoomGroupIds.
        /// </summary>
        public ResultStatus removeFromRoomGroup(DrxCacheTreeRoomGroupData roomGroup)
        {
            if (roomGroup == null)
            {
                return ResultStatus.kInvalidInput;
            }
            this.mTopGroups.Remove(roomGroup);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// With bComputeState true and the state still kInvalid, the state is fetched from
        /// DrxRoomManager and cached. If the room element cannot be resolved, kInvalid is returned
        /// without caching, so a later call tries again. If the manager itself answers kInvalid,
        /// the next call asks again.
        /// </summary>
        public RoomState getRoomState(bool bComputeState)
        {
            if (bComputeState && this.mRoomState == RoomState.kInvalid)
            {
                Room elementRoom = this.mRoom.getElementRoom();
                if (elementRoom == null)
                {
                    return this.mRoomState;
                }
                this.mRoomState = DrxRoomManager.instance().getRoomState(elementRoom);
            }
            return this.mRoomState;
        }

        /// <summary>
        /// Overrides the cached state; setting kInvalid makes the next getRoomState(true) query the
        /// manager again.
        /// </summary>
        public void setRoomState(RoomState roomState)
        {
            this.mRoomState = roomState;
        }

        /// <summary>
        /// The setter keeps the smallest value and treats zero as unset. Example: from 0, setting
        /// 12 stores 12; setting 15 keeps 12; setting 9 stores 9. Setting 0 while 12 is stored
        /// replaces it with 0, which then counts as unset again. The public field
        /// mdMaxComputationHeight bypasses this rule when written directly.
        /// </summary>
        public double MaxComputationHeight
        {
            get
            {
                return this.mdMaxComputationHeight;
            }
            set
            {
                // Both tests go through DrxUtilDb.compare rather than ==, which decides what
                // counts as equal to zero.
                if (Jalranix.DrxUtils.DrxUtilDb.compare(this.mdMaxComputationHeight, 0.0) == CompareStatus.kEquals)
                {
                    this.mdMaxComputationHeight = value;
                }
                else if (Jalranix.DrxUtils.DrxUtilDb.compare(this.mdMaxComputationHeight, value) == CompareStatus.kBigger)
                {
                    this.mdMaxComputationHeight = value;
                }
            }
        }

        /// <summary>
        /// These flags are set and read by callers; nothing in this class reads them itself.
        /// </summary>
        public bool Computed
        {
            get
            {
                return this.mbComputed;
            }
            set
            {
                this.mbComputed = value;
            }
        }

        public bool FirstTimeComputed
        {
            get
            {
                return this.mbFirstTimeComputed;
            }
            set
            {
                this.mbFirstTimeComputed = value;
            }
        }

        public bool NotEclosedAtLevelElevation
        {
            get
            {
                return this.mbNotEclosedAtLevelElevation;
            }
            set
            {
                this.mbNotEclosedAtLevelElevation = value;
            }
        }

        /// <summary>
        /// These getter-only properties return instances owned by this entry. Callers fill them in
        /// place, and Dispose(bool) releases them with the entry.
        /// </summary>
        public DrxArray NicheIdArray
        {
            get
            {
                return this.mNicheIdArray;
            }
        }

        public DrxElementIdArray BoundaryElementIdArray
        {
            get
            {
                return this.mBoundaryElementIdArray;
            }
        }

        public DrxGeProfile RoomProfile
        {
            get
            {
                return this.mRoomProfile;
            }
        }

        public double BaseElevation
        {
            get
            {
                return this.mdBaseElevation;
            }
            set
            {
                this.mdBaseElevation = value;
            }
        }

        public void cleanup()
        {
        }

        /// <summary>
        /// Releases the room profile, boundary ids, niche ids, roofs and room id, in that order,
        /// each step in a finally. Fields not listed here, such as mRoomData, mMainSubroom and
        /// mSubroomUnderRoofProfile, are not disposed by this entry.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.mRoomProfile.Dispose();
                }
                finally
                {
                    try
                    {
                        this.mBoundaryElementIdArray.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            this.mNicheIdArray.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                this.mRoofs.Dispose();
                            }
                            finally
                            {
                                this.mRoom.Dispose();
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Jalranix.DrxData
{
    /// <summary>
    /// Room data and sub-room data for one room on a level, created on demand by
    /// DrxCacheLevelData.getRoomData.
    /// </summary>
    public class DrxCacheLevelRoomData : IDisposable
    {
        public PrilavelRoomData mRoomData;

        public readonly DrxSubRoomDataArray mSubRoomDataArray;

        public void cleanup()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mSubRoomDataArray.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Jalranix.DrxData
{
    /// <summary>
    /// Maps room elements of one level to their DrxCacheLevelRoomData in a sorted element map.
    /// </summary>
    public class DrxCacheLevelData : IDisposable
    {
        public readonly DrxSortedElementMap mRoomDataArray = new DrxSortedElementMap();

        public void reset()
        {
            this.mRoomDataArray.reset();
        }

        /// <summary>
        /// Returns null for a null element, for an element whose runtime type is not exactly Room,
        /// for a stored value of another type, or when no entry exists and bCreateIfNotExist is
        /// false.
        /// </summary>
        public DrxCacheLevelRoomData getRoomData(Autodesk.Revit.DB.Element room, bool bCreateIfNotExist)
        {
            DrxCacheLevelRoomData drxCacheLevelRoomData = null;
            if (room == null)
            {
                return null;
            }
            // This is an exact type match, unlike an is test, so only elements whose runtime type
            // is Room itself pass.
            if (room.GetType() != typeof(Autodesk.Revit.DB.Architecture.Room))
            {
                return null;
            }
            object obj = this.mRoomDataArray.getAt(room);
            DrxCacheLevelRoomData existing;
            if (obj == null)
            {
                if (bCreateIfNotExist)
                {
                    drxCacheLevelRoomData = new DrxCacheLevelRoomData();
                    if (drxCacheLevelRoomData == null)
                    {
                        return null;
                    }
                    // The new entry is stored under the room element itself, so later lookups must
                    // pass an element that DrxUtil.compare rates equal to it.
                    this.mRoomDataArray.insertSorted(room, drxCacheLevelRoomData);
                }
            }
            else
            {
                // A value of another type stored under the key gives null; it is not replaced by a
                // new entry.
                existing = (obj as DrxCacheLevelRoomData);
                if (existing == null)
                {
                    return null;
                }
                drxCacheLevelRoomData = existing;
            }
            return drxCacheLevelRoomData;
        }

        public void cleanup()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mRoomDataArray.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Jalranix.DrxData
{
    /// <summary>
    /// A horizontal section of a room body at one elevation: a copy of the solid, the section
    /// profile and its bounding box, keyed by elevation and index.
    /// </summary>
    public class DrxBodyRoomData : IComparable, IDisposable
    {
        protected double mdElevation;

        protected int mnIndex;

        protected readonly PrilavelSolid mSolid = new PrilavelSolid();

        protected DrxGeProfile mProfile;

        protected readonly DrxBoundingBoxXYZ mBox = new DrxBoundingBoxXYZ();

        private void cleanup()
        {
        }

        /// <summary>
        /// Orders by elevation, then by index, so two sections at the same elevation are told apart
        /// by index. A null argument ranks this entry after it. The CompareStatus results are cast
        /// to int, and a zero from the elevation step falls through to the index step.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            DrxBodyRoomData drxBodyRoomData = obj as DrxBodyRoomData;
            if (drxBodyRoomData != null)
            {
                int elevationComparison = (int)DrxUtilDb.compare(this.mdElevation, drxBodyRoomData.mdElevation);
                if (elevationComparison != 0)
                {
                    return elevationComparison;
                }
                return (int)DrxUtilDb.compare(this.mnIndex, drxBodyRoomData.mnIndex);
            }
            if (obj == null)
            {
                return 1;
            }
            // A DrxDoubleIntId key compares as if it were an entry, with Id1 as elevation and Id2
            // as index, so a lookup does not need a full entry. Only the exact DrxDoubleIntId type
            // takes this branch.
            if (obj.GetType() == typeof(DrxDoubleIntId))
            {
                DrxDoubleIntId drxDoubleIntId = obj as DrxDoubleIntId;
                if (drxDoubleIntId == null)
                {
                    return 1;
                }
                int elevationComparison = (int)DrxUtilDb.compare(this.mdElevation, drxDoubleIntId.Id1);
                if (elevationComparison != 0)
                {
                    return elevationComparison;
                }
                return (int)DrxUtilDb.compare(this.mnIndex, drxDoubleIntId.Id2);
            }
            // Any other type ranks this entry after it.
            return 1;
        }

        /// <summary>
        /// Lookup only: when no entry matches, bodyRoomData comes back null while the status is
        /// still kOk, so callers must test for null. The key is disposed on every exit, including
        /// the early return.
        /// </summary>
        public static ResultStatus getBodyRoomData(DrxArray arr, double dRoomElevation, int nIndex, ref DrxBodyRoomData bodyRoomData)
        {
            using (DrxDoubleIntId drxDoubleIntId = new DrxDoubleIntId(dRoomElevation, nIndex))
            {
                if (arr == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                bodyRoomData = (arr.get(drxDoubleIntId) as DrxBodyRoomData);
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Lookup-or-create. The entry is keyed by dRoomElevation, while the section is taken at
        /// dComputeElevation, so the two can differ. Example: dRoomElevation 0.0 and
        /// dComputeElevation 3.0 give an entry found under (0.0, nIndex) that holds the section at
        /// height 3.0. An existing entry is returned as it is, without slicing again.
        /// </summary>
        public static ResultStatus getBodyRoomData(DrxArray arr, PrilavelSolid originalBody, double dRoomElevation, double dComputeElevation, int nIndex, bool bCheckWindowBottomTrim, ref DrxBodyRoomData bodyRoomData)
        {
            DrxGeProfile drxGeProfile = null;
            XYZ planeOrigin = null;
            using (DrxDoubleIntId drxDoubleIntId = new DrxDoubleIntId(dRoomElevation, nIndex))
            {
                if (arr == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                bodyRoomData = (arr.get(drxDoubleIntId) as DrxBodyRoomData);
                if (bodyRoomData != null)
                {
                    return ResultStatus.kOk;
                }
                if (originalBody == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                DrxBodyRoomData drxBodyRoomData;
                bodyRoomData = (drxBodyRoomData = new DrxBodyRoomData());
                if (drxBodyRoomData == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                drxBodyRoomData.mdElevation = dRoomElevation;
                bodyRoomData.mnIndex = nIndex;
                // The body is copied into this entry's own solid, so the slices below act on that
                // copy.
                bodyRoomData.mSolid.op_Assign(originalBody);
                planeOrigin = new XYZ(0.0, 0.0, dComputeElevation);
                if (planeOrigin == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // The cutting plane passes through (0, 0, dComputeElevation) with a downward
                // normal, so the slice is a horizontal section at that height. The resulting
                // profile and box are written straight into the new entry.
                Plane plane = Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, planeOrigin);
                bodyRoomData.mSolid.slice(plane, ref bodyRoomData.mProfile, bodyRoomData.mBox);
                // A slice taken exactly at the lowest Z of the body's bounding box is compared
                // with a second slice 0.1 m higher, converted to model length units. The higher
                // one replaces it only when its area is strictly larger. If the first slice gave
                // no profile, the second is dropped even when it has one.
                if (bCheckWindowBottomTrim)
                {
                    // The bottom test uses the original body's bounding box, not the copy's.
                    DrxBoundingBoxXYZ boundingBox = originalBody.BoundingBox;
                    if (boundingBox != null && DrxUtilDb.isEqual(dComputeElevation, boundingBox.RangeZ.Min))
                    {
                        // Example: with the body's lowest Z at 10.0 feet, the second plane sits at
                        // 10.0 plus 0.1 m in feet, about 10.328.
                        planeOrigin = new XYZ(0.0, 0.0, DrxContext.currentContext().units().convertMeterToFeetLength(0.1) + dComputeElevation);
                        if (planeOrigin != null)
                        {
                            plane = Plane.CreateByNormalAndOrigin(-XYZ.BasisZ, planeOrigin);
                            drxGeProfile = null;
                            using (DrxBoundingBoxXYZ drxBoundingBoxXYZ = new DrxBoundingBoxXYZ())
                            {
                                bodyRoomData.mSolid.slice(plane, ref drxGeProfile, drxBoundingBoxXYZ);
                                if (drxGeProfile != null)
                                {
                                    // isBigger asks for a strictly larger area, so an equal area
                                    // keeps the first slice.
                                    if (bodyRoomData.mProfile != null && DrxUtilDb.isBigger(drxGeProfile.Area, bodyRoomData.mProfile.Area))
                                    {
                                        if (bodyRoomData.mProfile != null)
                                        {
                                            bodyRoomData.mProfile.Dispose();
                                            bodyRoomData.mProfile = null;
                                        }
                                        bodyRoomData.mProfile = drxGeProfile;
                                        // The box must match the profile that is kept, so it is
                                        // reset and filled with the box of the higher slice.
                                        bodyRoomData.mBox.reset();
                                        bodyRoomData.mBox.add(drxBoundingBoxXYZ);
                                    }
                                    else
                                    {
                                        // A second slice that is not kept is disposed here,
                                        // because nothing else holds it.
                                        drxGeProfile.Dispose();
                                        drxGeProfile = null;
                                    }
                                }
                            }
                        }
                    }
                }
                // The entry is added only after slicing, so a failed lookup never leaves a
                // half-built entry in the array.
                arr.add(bodyRoomData);
                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Probes a point a short step to each side of every segment of the niche's outer ring,
        /// along the insert's facing direction; the niche counts as attached when any probe lies
        /// inside the room profile. bIsAttached is cleared before the input checks, so every error
        /// status comes back with false, and kOk with false means no probe hit.
        /// </summary>
        public static ResultStatus isNicheAttachedToRoom(Autodesk.Revit.DB.Element niche, DrxGeProfile profileNiche, DrxGeProfile profileRoom, bool bIsWallElementCurved, ref bool bIsAttached)
        {
            // The step is 0.003 for straight walls and 0.009 for curved ones, in model length
            // units. Straight segments are probed at their midpoint (normalized parameter 0.5) and
            // curved ones at their start (0.0).
            double step = (!bIsWallElementCurved) ? 0.003 : 0.009000000000000001;
            double dParameter = (!bIsWallElementCurved) ? 0.5 : 0.0;
            bIsAttached = false;
            if (niche == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (profileNiche == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (profileNiche.RingCount <= 0)
            {
                return ResultStatus.kOutOfRange;
            }
            // The facing direction comes from the room manager's insert cache, looked up by the
            // niche's element id; a niche without a cache entry is rejected.
            DrxCacheInsertData insertCacheData = DrxRoomManager.instance().getInsertCacheData(niche.Id);
            if (insertCacheData == null)
            {
                return ResultStatus.kInvalidInput;
            }
            XYZ facingOrientation = insertCacheData.FacingOrientation;
            if (facingOrientation == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Normalizing makes the step length equal to step whatever the stored vector's length.
            facingOrientation = facingOrientation.Normalize();
            if (profileRoom == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only ring 0 is tested, and any inner rings are ignored.
            DrxGeRing drxGeRing = profileNiche[0];
            if (drxGeRing == null)
            {
                return ResultStatus.kInvalidInput;
            }
            for (int i = 0; i < drxGeRing.SegmentCount; i++)
            {
                Curve curve = drxGeRing.get_Segment(i);
                if (curve == null)
                {
                    continue;
                }
                // With normalized set to true, the transform's Origin is the point on the curve at
                // that parameter and BasisX is the tangent there.
                Transform transform = curve.ComputeDerivatives(dParameter, true);
                // Segments parallel to the facing direction are skipped, since stepping along them
                // stays on the segment itself rather than crossing into either side.
                if (transform == null || DrxGeometryUtils.isVectorsParallel(transform.BasisX, facingOrientation) || transform.Origin == null)
                {
                    continue;
                }
                // Example: origin (5, 2, 0), facing (0, 1, 0) and step 0.003 give a probe at (5,
                // 2.003, 0), then at (5, 1.997, 0) if the first misses. Each probe is converted to
                // UV before the contour test.
                XYZ testPoint = transform.Origin + facingOrientation * step;
                if (testPoint == null)
                {
                    continue;
                }
                if (profileRoom.isPointInsideContour(DrxUtil.XYZtoUV(testPoint)))
                {
                    bIsAttached = true;
                    break;
                }
                // The opposite side is tried only when the first probe misses, and the first hit
                // ends the loop.
                testPoint = transform.Origin - facingOrientation * step;
                if (testPoint != null && profileRoom.isPointInsideContour(DrxUtil.XYZtoUV(testPoint)))
                {
                    bIsAttached = true;
                    break;
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Elevation and Index form the key that CompareTo uses, so changing them on an entry
        /// already in an array changes which lookups find it.
        /// </summary>
        public double Elevation
        {
            get
            {
                return this.mdElevation;
            }
            set
            {
                this.mdElevation = value;
            }
        }

        public int Index
        {
            get
            {
                return this.mnIndex;
            }
            set
            {
                this.mnIndex = value;
            }
        }

        public PrilavelSolid Solid
        {
            get
            {
                return this.mSolid;
            }
        }

        /// <summary>
        /// The setter swaps the reference only; the previous profile is not disposed here.
        /// </summary>
        public DrxGeProfile Profile
        {
            get
            {
                return this.mProfile;
            }
            set
            {
                this.mProfile = value;
            }
        }

        public DrxBoundingBoxXYZ Box
        {
            get
            {
                return this.mBox;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.cleanup();
                }
                finally
                {
                    try
                    {
                        this.mBox.Dispose();
                    }
                    finally
                    {
                        this.mSolid.Dispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace Jalranix.DrxData
{
    /// <summary>
    /// An element's solid keyed by its element id; CompareTo delegates to DrxElementId, so entries
    /// sort by id and can be found from an id-compatible key.
    /// </summary>
    public class DrxCacheElementData : IComparable, IDisposable
    {
        protected readonly DrxElementId mElementId = new DrxElementId();

        protected readonly PrilavelSolid mSolid = new PrilavelSolid();

        private void cleanup()
        {
        }

        public virtual int CompareTo(object obj)
        {
            DrxCacheElementData drxCacheElementData = obj as DrxCacheElementData;
            int result;
            if (drxCacheElementData != null)
            {
                result = this.mElementId.CompareTo(drxCacheElementData.mElementId);
            }
            else
            {
                // A non-entry argument goes straight to DrxElementId.CompareTo, so whatever that
                // method accepts, null included, decides the result.
                result = this.mElementId.CompareTo(obj);
            }
            return result;
        }

        public DrxElementId ElementId
        {
            get
            {
                return this.mElementId;
            }
        }

        public PrilavelSolid Solid
        {
            get
            {
                return this.mSolid;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.cleanup();
                }
                finally
                {
                    try
                    {
                        this.mSolid.Dispose();
                    }
                    finally
                    {
                        this.mElementId.Dispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
