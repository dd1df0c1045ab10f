/*
 * Holds the working state for one room: boxes waiting to be processed, boxes already processed,
 * the room's box and a level number starting at 0.
 */
using System.Collections.Generic;
using Jalranix.RrxGeometry;

namespace Jalranix.RrxData
{
    public class RrxRoomSpaceContextData
    {
        #region Members

        /// <summary>
        /// The two lists are never replaced, so callers change their contents through
        /// BoxesToProcess and BoxesProcessed.
        /// </summary>
        readonly List<RrxBoxData> mBoxesToProcess = new List<RrxBoxData>();
        readonly List<RrxBoxData> mBoxesProcessed = new List<RrxBoxData>();
        /// <summary>
        /// Null until a caller assigns RoomBoxData.
        /// </summary>
        RrxRoomBoxData mRoomBoxData;
        int mnLevel;

        #endregion

        #region Initialisation/Destruction
        public RrxRoomSpaceContextData()
        {
            mRoomBoxData = null;
            mnLevel = 0;
        }
        #endregion

        #region Properties

        public List<RrxBoxData> BoxesToProcess
        {
            get
            {
                return mBoxesToProcess;
            }
        }
        public List<RrxBoxData> BoxesProcessed
        {
            get
            {
                return mBoxesProcessed;
            }
        }
        public RrxRoomBoxData RoomBoxData
        {
            get
            {
                return mRoomBoxData;
            }
            set
            {
                mRoomBoxData = value;
            }
        }
        public int Level
        {
            get
            {
                return mnLevel;
            }
            set
            {
                mnLevel = value;
            }
        }
        #endregion
    }
}
