using System;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData {
    /// <summary>
    /// Holds the rooms and room groups picked for a calculation and the subset actually selected;
    /// owns its three element arrays and disposes them.
    /// </summary>
    public class RrxRoomQuantitySelectionData : RrxIPersistency, IDisposable
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxRoomQuantitySelectionData()
        {
            mRooms = new ElementArray();
            mRoomGroups = new ElementArray();
            mRoomSelection = new ElementArray();
            mLinkedRooms = new Dictionary<RevitLinkInstance, List<Element>>();
        }

        readonly private ElementArray mRooms;
        readonly private ElementArray mRoomGroups;
        readonly private ElementArray mRoomSelection;

        readonly private Dictionary<RevitLinkInstance, List<Element>> mLinkedRooms;
        private bool mbAddAllNewRoomsToSelection;

        /// <summary>
        /// copy from another selection data object
        /// Description:
        /// copies the given data 
        /// </summary>
        /// <param name="data">source data</param>
        public void copyFrom(RrxRoomQuantitySelectionData data)
        {
            // A null source leaves this object unchanged.
            if (data != null)
            {
                // Goes through the setters, so Rooms and RoomGroups receive copied contents
                // instead of sharing the source arrays.
                Rooms = data.mRooms;
                RoomGroups = data.mRoomGroups;

                // Cleared first so the copy replaces the old selection rather than appending to
                // it.
                mRoomSelection.Clear();
                RrxUtil.copy(mRoomSelection, data.mRoomSelection);
                mbAddAllNewRoomsToSelection = data.mbAddAllNewRoomsToSelection;
            }
        }

        /// <summary>
        /// updateRoomSelection
        /// </summary>
        public ResultStatus updateRoomSelection()
        {
            // Rebuilds RoomSelection from Rooms and the rooms among the members of the picked
            // room groups; a room in both is taken once.
            using (RrxElementSortedArray allRooms = new RrxElementSortedArray())
            {
                using (RrxElementSortedArray roomGroupRooms = new RrxElementSortedArray())
                {
                    mRoomSelection.Clear();

                    foreach (Element roomGroup in mRoomGroups)
                    {
                        Group group = roomGroup as Group;
                        if (group != null)
                            foreach (ElementId memberId in group.GetMemberIds())
                                roomGroupRooms.addSorted(group.Document.GetElement(memberId) as Autodesk.Revit.DB.Architecture.Room);
                    }

                    // Copying through a sorted array hands the rooms to RoomSelection in sorted
                    // order.
                    RrxUtil.copy(allRooms, mRooms);
                    allRooms.addSorted(roomGroupRooms);
                    RrxUtil.copy(mRoomSelection, allRooms);
                }
            }
            
            // Always reports success.
            return ResultStatus.kOk;    
        }

        //================================================================
        #region Parameters
        //================================================================
        #region Get/Set Parameters
        //===============================================================

        #region Set/Get Rooms ElementArray

        /// <summary>
        /// Rooms get/set property
        /// Description:
        /// Rooms for calculation
        /// </summary>
        public ElementArray Rooms
        {
            get { return mRooms; }
            // Clears then copies, so the caller's array is never held and later changes to it do
            // not reach this object.
            set
            {
                mRooms.Clear();
                RrxUtil.copy(mRooms, value);
            }
        } // Rooms
        #endregion

        #region Set/Get RoomSelection ElementArray

        /// <summary>
        /// RoomSelection get property
        /// Description:
        /// Subset of rooms selected for calculation
        /// </summary>
        public ElementArray RoomSelection
        {
            // Returns the owned array itself; callers changing it change this object's selection.
            get { return mRoomSelection; }
        } // RoomSelection
        #endregion

        #region Set/Get RoomGroups ElementArray

        /// <summary>
        /// RoomGroups get/set property
        /// Description:
        /// RoomGroups for calculation
        /// </summary>
        public ElementArray RoomGroups
        {
            get { return mRoomGroups; }
            // Same clear-then-copy rule as Rooms.
            set
            {
                mRoomGroups.Clear();
                RrxUtil.copy(mRoomGroups, value);
            }
        } // RoomGroups
        #endregion

        #region Set/Get LinkedRooms
        /// <summary>
        /// LinkedRooms get-property
        /// Description
        /// Dictionary with linked rooms. Egde case: The same room may refer to several links
        /// which means that a linked room is included in the calculation several times.
        /// </summary>
        public Dictionary<RevitLinkInstance, List<Element>> LinkedRooms
        {
            // The dictionary itself is returned, so callers fill and clear it directly; it is not
            // copied by copyFrom or disposed here.
            get { return mLinkedRooms; }
        }
        #endregion

        #region Set/Get AddAllNewRoomsToSelection
        /// <summary>
        /// AddAllNewRoomsToSelection get/set property
        /// Description:
        /// Set true: add new rooms to the list of rooms to be calculated
        /// This occurs when no rooms have existed before
        /// </summary>
        public bool AddAllNewRoomsToSelection
        {
            get { return mbAddAllNewRoomsToSelection; }
            set { mbAddAllNewRoomsToSelection = value; }
        }
        #endregion
        #endregion

        //================================================================
        #endregion

        //================================================================
        #region Handling of disposable data
        //================================================================

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Nested finally blocks make sure each array is disposed even if disposing an
                    // earlier one throws.
                    try
                    {
                        mRoomSelection.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            mRoomGroups.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mRooms.Dispose();
                            }
                            finally
                            {
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        //================================================================
        #endregion

        #region additional methods used for support, debug

        /// <summary>
        /// Reads what setParameters writes: the flag for new rooms, the rooms, the room groups and
        /// the selection.
        /// </summary>
        public virtual ResultStatus getParameters(RrxPersistencyContext context)
        {
            if (context == null || context.BufferData == null)
                return ResultStatus.kInvalidInput;
            RrxParameterBufferData buffer = context.BufferData;
            bool bAddAll = mbAddAllNewRoomsToSelection;
            ResultStatus status = buffer.getParameter(ref bAddAll);
            if (status != ResultStatus.kOk)
                return status;
            mbAddAllNewRoomsToSelection = bAddAll;
            // An element deleted since is left out (kInvalidInput) and the next lists are read.
            ResultStatus result = ResultStatus.kOk;
            foreach (ElementArray elements in new ElementArray[] { mRooms, mRoomGroups, mRoomSelection })
            {
                ElementArray read = elements;
                status = buffer.getParameter(ref read);
                if (status == ResultStatus.kInvalidInput)
                    result = status;
                else if (status != ResultStatus.kOk)
                    return status;
            }
            return result;
        }

        /// <summary>
        /// Writes the flag for new rooms, the rooms, the room groups and the selection.
        /// </summary>
        public virtual ResultStatus setParameters(RrxPersistencyContext context)
        {
            if (context == null || context.BufferData == null)
                return ResultStatus.kInvalidInput;
            RrxParameterBufferData buffer = context.BufferData;
            ResultStatus status = buffer.addParameter(mbAddAllNewRoomsToSelection);
            foreach (ElementArray elements in new ElementArray[] { mRooms, mRoomGroups, mRoomSelection })
            {
                if (status != ResultStatus.kOk)
                    return status;
                status = buffer.addParameter(elements);
            }
            return status;
        }

        //================================================================
        #region method listAllParaeters
        //================================================================
        public void listAllParameters(RrxUtils.RrxStreamWriterText stream)
        {
            // One id array is reused for all three lists and cleared between them so each section
            // lists only its own elements.
            using (RrxElementIdArray ids = new RrxElementIdArray())
            {

                // A null stream writes nothing.
                if (stream != null)
                {
                    stream.writeBlockStart("RrxRoomQuantitySelectionData");
                    stream.writeLine("AddAllNewRoomsToSelection: ", mbAddAllNewRoomsToSelection);

                    ids.add(mRooms);
                    stream.writeLine("Rooms");
                    ids.listAllParameters(stream);
                    ids.clear();

                    ids.add(mRoomGroups);
                    stream.writeLine("RoomGroups");
                    ids.listAllParameters(stream);
                    ids.clear();

                    ids.add(mRoomSelection);
                    stream.writeLine("RoomSelection");
                    ids.listAllParameters(stream);

                    stream.writeBlockEnd("RrxRoomQuantitySelectionData");
                }
            }
        }
        //================================================================
        #endregion

        #endregion
    }

}
