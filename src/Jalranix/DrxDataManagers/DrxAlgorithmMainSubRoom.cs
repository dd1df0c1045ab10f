/*
 * Holds the room ids an algorithm run steps through and a map of rooms by level. init sets the
 * step count from the room list, and Dispose releases both collections after the base class.
 */
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using System;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;


namespace Jalranix.DrxDataManagers
{
    public class DrxAlgorithmMainSubRoom : DrxAlgorithmStandard
    {
        protected DrxRoomManager mRoomManager = null;
        protected readonly DrxElementIdArray mRooms = null;
        protected readonly DrxElementIdToElementIdArrayMap mRoomsByLevel = null;
        
        /// <summary>
        /// Fails while no room manager has been assigned. Otherwise there is one step per room, so
        /// three rooms give mStepNumber 3.
        /// </summary>
        public override ResultStatus init()
        {
            if(null == mRoomManager)
            {
                return ResultStatus.kFail;
            }
            mStepNumber = mRooms.Size;
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A null argument keeps the current rooms. Otherwise the list is emptied first, so rooms
        /// are replaced rather than appended.
        /// </summary>
        public void set(DrxElementIdArray rooms)
        {
            if(null != rooms)
            {
                mRooms.Clear();
                mRooms.add(rooms);
            }
        }

        public DrxElementIdToElementIdArrayMap RoomsByLevel
        {
            get
            {
                return mRoomsByLevel;
            }
        }

#region IDisposable

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block disposes both collections even when the base disposal throws.
                // On the finalizer path only the base runs.
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    mRoomsByLevel.Dispose();
                    mRooms.Dispose();
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

#endregion
    }//DrxAlgorithmMainSubRoom
}//namespace Jalranix.DrxDataManagers
