using Jalranix;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using System;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// The data behind one tree node. The tree level says which of the room, element and face
    /// references are meant to be set. Deeper levels carry all the references of the levels above
    /// them.
    /// </summary>
    public class RrxUiRoomQuantitiesTreeData : System.IComparable
    {
        public enum RoomQuantitiesTreeLevel 
        {
            /// <summary>
            /// kFirst and kLevel share the value 0. Code that switches on the value or converts it
            /// to text cannot tell them apart.
            /// </summary>
            kInvalid = -1,  // invalid level
            kFirst = 0,  // first level
            kLevel = 0,  // top is level
            kRoom = 1,  // room in level
            kSurfaceType = 2,   // surface type in room
            kElement = 3,   // element 
            kFace = 4,      // face of element
            /// <summary>
            /// kSize counts the real levels 0 to 4 and is not a level itself.
            /// </summary>
            kSize = 5,      // size of tree 
        };

        protected RoomSurfaceType mSurfaceType;
        protected RrxRoomQuantityData mRoomQuantityData;
        protected RrxSurfaceData mSurfaceData;
        protected RrxFaceData mFaceData;
        protected RoomQuantitiesTreeLevel mTreeLevel;

        //************************************************************************
        // Function    :   RrxUiRoomQuantitiesTreeData (Constructor)
        // Description :   Constructor for the class
        // Arguments   :   RoomQuantitiesTreeLevel level = the level of the tree item
        //                 RrxRoomQuantityData rqData = the room to which the leaf node belongs
        //                 RrxSurfaceData surfData = the element to which the leaf node belongs
        //                 RrxFaceData faceData = the face at the given level
        //                 RoomSurfaceType surfaceType = the type of surface that the leaf node represents
        //************************************************************************
        public RrxUiRoomQuantitiesTreeData(RoomQuantitiesTreeLevel level, RrxRoomQuantityData rqData, RrxSurfaceData surfData, RrxFaceData faceData, RoomSurfaceType surfaceType)
        {
            mSurfaceType = surfaceType;
            mRoomQuantityData = rqData;
            mSurfaceData = surfData;
            mFaceData = faceData;
            mTreeLevel = level;
        }

        //************************************************************************
        // Function    :   RrxUiRoomQuantitiesTreeData (Constructor)
        // Description :   Constructor for the class
        // Arguments   :   RoomQuantitiesTreeLevel level = the level of the tree item
        //                 RrxRoomQuantityData rqData = the room to which the leaf node belongs
        //                 RrxSurfaceData surfData = the element to which the leaf node belongs
        //                 RoomSurfaceType surfaceType = the type of surface that the leaf node represents
        //************************************************************************
        public RrxUiRoomQuantitiesTreeData(RoomQuantitiesTreeLevel level, RrxRoomQuantityData rqData, RrxSurfaceData surfData, RoomSurfaceType surfaceType) 
        {
            mSurfaceType = surfaceType;
            mRoomQuantityData = rqData;
            mSurfaceData = surfData;
            mFaceData = null;
            mTreeLevel = level;
        }

        //************************************************************************
        // Function    :   RrxUiRoomQuantitiesTreeData (Constructor)
        // Description :   Constructor for the class
        // Arguments   :   RoomQuantitiesTreeLevel level = the level of the tree item
        //                 RrxRoomQuantityData rqData = the room to which the leaf node belongs
        //                 RoomSurfaceType surfaceType = the type of surface that the leaf node represents
        //************************************************************************
        public RrxUiRoomQuantitiesTreeData(RoomQuantitiesTreeLevel level, RrxRoomQuantityData rqData, RoomSurfaceType surfaceType) 
        {
            mSurfaceType = surfaceType;
            mRoomQuantityData = rqData;
            mSurfaceData = null;
            mFaceData = null;
            mTreeLevel = level;
        }

        //************************************************************************
        // Function    :   RrxUiRoomQuantitiesTreeData (Constructor)
        // Description :   Constructor for the class
        //************************************************************************
        public RrxUiRoomQuantitiesTreeData() 
        {
            mSurfaceType = RoomSurfaceType.kInvalid;
            mRoomQuantityData = null;
            mSurfaceData = null;
            mFaceData = null;
            mTreeLevel = RoomQuantitiesTreeLevel.kInvalid;
        }

        //************************************************************************
        // Function    :   op_Assign
        // Description :   Override the = operator
        //************************************************************************
        public void op_Assign(RrxUiRoomQuantitiesTreeData tag)
        {
            if (tag != null)
            {
                mSurfaceType = tag.mSurfaceType;
                mSurfaceData = tag.mSurfaceData;
                mFaceData = tag.mFaceData;
                mRoomQuantityData = tag.mRoomQuantityData;
                mTreeLevel = tag.mTreeLevel;
            }
        }

        //************************************************************************
        // Function    :   CompareTo
        // Description :   Compare two objects for < , >, == 
        // Arguments   :   object obj = the object to compare to
        // Returns     :   int = 0 if equal; < 0 if < obj; > 0 if > obj
        //************************************************************************
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument always sorts after this node.
                return -1;
            }
            // The result stays -1 when the argument is neither a tree node nor a record that
            // matches this node's level.
            int result = -1;
            RrxUiRoomQuantitiesTreeData tag = obj as RrxUiRoomQuantitiesTreeData;
            if (tag == null)
            {
                // A node can also be compared with a bare element or face record. Only
                // element-level nodes match element records and only face-level nodes match face
                // records. Any other pairing returns -1.
                RrxSurfaceData surfaceData = obj as RrxSurfaceData;
                RrxFaceData faceData = obj as RrxFaceData;
                RoomQuantitiesTreeLevel treeLevel = mTreeLevel;
                if ( treeLevel == RoomQuantitiesTreeLevel.kElement )
                {
                    if (surfaceData != null)
                    {
                        // The record is compared against this node's data rather than the reverse,
                        // so the sign is the record's view of the comparison, not this node's.
                        result = surfaceData.CompareTo(mSurfaceData);
                    }
                }
                else if (treeLevel == RoomQuantitiesTreeLevel.kFace )
                {
                    if ( faceData != null )
                    {
                        result = faceData.CompareTo(mFaceData);
                    }
                }
            }
            else
            {
                // Tree nodes order first by level, so all levels sort as kLevel, kRoom,
                // kSurfaceType, kElement, kFace. For example, a room node (1) against an element
                // node (3) gives 1 - 3 = -2 and always sorts first.
                result = (int)mTreeLevel - (int)tag.mTreeLevel;
                if ( result == 0 )
                {
                    // Within one level, nodes order by surface kind before any data is looked at.
                    result = (int)mSurfaceType - (int)tag.mSurfaceType;
                    if ( result == 0 )
                    {
                        // A null room, element or face on this side skips that step and leaves the
                        // result from the earlier step, usually 0. Two nodes that differ only in a
                        // field that is null here therefore compare as equal.
                        if (mRoomQuantityData != null)
                        {
                            result = mRoomQuantityData.CompareTo(tag.mRoomQuantityData);
                        }

                        if (result == 0)
                        {
                            if (mSurfaceData != null)
                            {
                                result = mSurfaceData.CompareTo(tag.mSurfaceData);
                            }

                            if ( result == 0 )
                            {
                                if (mFaceData != null)
                                {
                                    result = mFaceData.CompareTo(tag.mFaceData);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        public RoomSurfaceType SurfaceType
        {
            get
            {
                return mSurfaceType;
            }
            set
            {
                mSurfaceType = value;
            }
        }

        public RrxRoomQuantityData RoomQuantityData
        {
            get 
            { 
                return mRoomQuantityData; 
            }
            set 
            { 
                mRoomQuantityData = value; 
            }
        }

        public RrxSurfaceData SurfaceData
        {
            get 
            { 
                return mSurfaceData; 
            }
            set 
            { 
                mSurfaceData = value; 
            }
        }

        public RrxFaceData FaceData
        {
            get 
            { 
                return mFaceData; 
            }
            set 
            { 
                mFaceData = value; 
            }
        }

        public RoomQuantitiesTreeLevel TreeLevel
        {
            get
            {
                return mTreeLevel;
            }
            set 
            { 
                mTreeLevel = value; 
            }
        }

        /// <summary>
        /// Sets all fields at once, the same way the full constructor does, so a derived class can
        /// reset a node it already holds.
        /// </summary>
        protected void init(RoomQuantitiesTreeLevel level, RrxRoomQuantityData rqData, RrxSurfaceData surfData, RrxFaceData faceData, RoomSurfaceType surfaceType)
        {
            mSurfaceType = surfaceType;
            mRoomQuantityData = rqData;
            mSurfaceData = surfData;
            mFaceData = faceData;
            mTreeLevel = level;
        }
    }
}
