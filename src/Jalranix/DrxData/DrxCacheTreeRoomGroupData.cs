/*
 * Keeps one node of a cached room-group tree, linked upward to the groups it belongs to and
 * downward to its child groups and rooms. Linking happens through addToRoomGroup, which updates
 * both sides at once. The element queries collect the Revit elements of the children into a
 * caller's ElementArray, either one level deep or through the whole subtree. Area computation
 * walks the tree bottom-up, finishing every child group before the node itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    public class DrxCacheTreeRoomGroupData : IDisposable
    {
        public readonly DrxElementId mRoomGroup = new DrxElementId();
        public DrxRoomGroupData mRoomGroupData;
        public bool mProcessed;

        /// <summary>
        /// mTopGroups holds the groups this node was added to, mSubGroups the groups added to it,
        /// and mSubRooms its rooms.
        /// </summary>
        public readonly List<DrxCacheTreeRoomGroupData> mTopGroups;
        public readonly List<DrxCacheTreeRoomGroupData> mSubGroups;
        public readonly List<DrxCacheRoomData> mSubRooms;

        /// <summary>
        /// An empty entry; the manager sets its group and data.
        /// </summary>
        public DrxCacheTreeRoomGroupData()
        {
            mRoomGroup = new DrxElementId();
            mTopGroups = new List<DrxCacheTreeRoomGroupData>();
            mSubGroups = new List<DrxCacheTreeRoomGroupData>();
            mSubRooms = new List<DrxCacheRoomData>();
        }

        /// <summary>
        /// Only this node and its direct parents count, so if A is in B and B is in C,
        /// A.isInsideRoomGroup(C) returns false.
        /// </summary>
        public bool isInsideRoomGroup(DrxCacheTreeRoomGroupData findRoomGroup)
        {
            if (findRoomGroup == null)
                return false;

            if (this == findRoomGroup)
                return true;

            foreach (var roomGroup in mTopGroups)
            {
                if (roomGroup != null && roomGroup == findRoomGroup)
                    return true;
            }
    
            return false;
        }

        /// <summary>
        /// Both directions are linked and duplicates are skipped, so calling it again with the same
        /// group changes nothing and still returns kOk.
        /// </summary>
        public ResultStatus addToRoomGroup(DrxCacheTreeRoomGroupData roomGroup)
        {
            if (roomGroup == null)
                return ResultStatus.kFail;

            if (!roomGroup.mSubGroups.Contains(this))
                roomGroup.mSubGroups.Add(this);

            if (!mTopGroups.Contains(roomGroup))
                mTopGroups.Add(roomGroup);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only this node's child list is changed; the removed group's mTopGroups still lists this
        /// node.
        /// </summary>
        public void removeRoomGroup(DrxCacheTreeRoomGroupData roomGroup)
        {
            if (roomGroup == null)
                return;

            if (mSubGroups.Contains(roomGroup))
                mSubGroups.Remove(roomGroup);
        }

        public void removeRoom(DrxCacheRoomData room)
        {
            if (room == null)
                return;

            // A room not in this group is ignored; otherwise the room first drops its own link to
            // this group, then leaves mSubRooms.
            if (mSubRooms.Contains(room))
            {
                room.removeFromRoomGroup(this);
                mSubRooms.Remove(room);
            }
        }

        /// <summary>
        /// Appends direct child group elements before room elements, without descending further;
        /// groups whose id has no ElementId are skipped.
        /// </summary>
        public ResultStatus getElements(ElementArray elements)
        {
            if (elements == null)
                return ResultStatus.kFail;

            // sub-room groups
            foreach (var group in mSubGroups)
            {
                if (group == null || group.mRoomGroup.ElementId == null)
                    continue;

                elements.Append(group.mRoomGroup.getElement());
            }

            foreach (var room in mSubRooms)
            {
                if (room == null)
                    continue;

                elements.Append(room.mRoom.getElementRoom());
            }

            return ResultStatus.kOk;
        }

        public ResultStatus getAllSubRoomGroups(ElementArray elements)
        {
            var result = ResultStatus.kOk;

            if (elements == null)
                return ResultStatus.kFail;

            foreach (var group in mSubGroups)
            {
                if (group == null || group.mRoomGroup.ElementId == null)
                    continue;

                elements.Append(group.mRoomGroup.getElement());
                // Each child overwrites result, so the status returned comes from the last child
                // subtree visited, in pre-order.
                result = group.getAllSubRoomGroups(elements);
            }
            return result;
        }

        public ResultStatus computeArea()
        {
            // Each call, including every recursive one, creates and disposes its own context.
            using (DrxAreaCalculationContext context = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
            {
                context.CalculationUsage = CalculationUsage.kForAreaCalculation;

                // Child groups are computed first and their statuses are discarded; only this
                // group's status is returned.
                foreach (var group in mSubGroups)
                {
                    if (group == null || group.mRoomGroup.ElementId == null)
                        continue;

                    group.computeArea();
                }
                
                context.RoomGroup = mRoomGroup.getElement();
                var res = mRoomGroupData.computeArea(context);

                return res;
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the element id is disposed; the lists keep their references.
                mRoomGroup.Dispose();
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
