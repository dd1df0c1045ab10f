/*
 * Carries the state shared while surface data is read, written or exported: the current room
 * quantity, surface, face and subarea, a list of surfaces, and the settings of an export to a
 * schedule. Apart from the surface-id counter and Dispose, the members are plain stored values
 * that callers set and read back. NextSurfaceID hands out ids counting downwards, and turning on
 * the international 2011 mode restarts that count from a fixed start value. Disposing with
 * disposing true also disposes the surface list that the context creates and owns.
 */
namespace Jalranix.RrxData
{
    using Jalranix.RrxDataManagers;
    using Jalranix.RrxUtils;
    using Autodesk.Revit.DB;
    using Jalranix.RrxEnums;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class RrxSurfacePersistencyContext : RrxPersistencyContext
    {
        /// <summary>
        /// Selects the export-to-schedule action; kInvalid is the starting value until a caller
        /// sets one.
        /// </summary>
        public enum EExportToScheduleType
        {
            kInvalid = -1,
            kExportData = 0,
            kCountItems = 1,
            kUpdateExportData = 2
        }

        /// <summary>
        /// Created with the context and never replaced, as it is readonly; callers fill it through
        /// Surfaces, and Dispose releases it.
        /// </summary>
        private readonly RrxArray mSurfaces = new RrxArray();
        private RrxRoomQuantityData mRoomQuantityData = null;
        private RrxFaceData mFaceData = null;
        private RrxSurfaceData mSurfaceData = null;
        private RrxSurfaceSubareaData mSurfaceSubareaData = null;
        private bool mbIsRoombookInternational2011 = false;
        /// <summary>
        /// Counter read by NextSurfaceID; starts at -1, so without the 2011 mode the ids handed out
        /// are -1, -2, -3 and so on.
        /// </summary>
        private int mnNextSurfaceID = -1;
        /// <summary>
        /// Only stored and returned through MaxSurfaceID; nothing in this class reads it.
        /// </summary>
        private int mnMaxSurfaceID = -1;
        /// <summary>
        /// The export-to-schedule settings below start unset (null, -1, false or kInvalid) and are
        /// only stored here, so their meaning comes from the callers that set them.
        /// </summary>
        private Element mExportToScheduleElement = null;
        private int mnExportToScheduleItemNumber = -1;
        private EExportToScheduleType mExportToScheduleType = EExportToScheduleType.kInvalid;
        private RrxAlgorithm mExportToScheduleAlgorithm = null;
        private bool mbExportToScheduleIsFaceSubarea = false;
        private bool mbUpdateExportDataAllRoomQuantities = false;
        private int mnExportToScheduleFaceIndex = -1;

        /// <summary>
        /// A surface context of the same kind as context.
        /// </summary>
        public RrxSurfacePersistencyContext(RrxPersistencyContext context)
            : base(context == null ? PersistencyType.kInvalid : context.Type)
        {
        }

        private void cleanUp()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.cleanUp();
                }
                finally
                {
                    // Nested finally blocks: the surface list is disposed even if base.Dispose
                    // throws, and the base even if cleanUp throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((IDisposable) this.mSurfaces).Dispose();
                    }
                }
            }
            else
            {
                // On the finalizer path only the base is disposed; the surface list is left alone.
                base.Dispose(false);
            }
        }

        public RrxArray Surfaces
        {
            get
            {
                return this.mSurfaces;
            }
        }

        public RrxRoomQuantityData RoomQuantityData
        {
            get
            {
                return this.mRoomQuantityData;
            }
            set
            {
                this.mRoomQuantityData = value;
            }
        }

        public RrxFaceData FaceData
        {
            get
            {
                return this.mFaceData;
            }
            set
            {
                this.mFaceData = value;
            }
        }

        public RrxSurfaceData SurfaceData
        {
            get
            {
                return this.mSurfaceData;
            }
            set
            {
                this.mSurfaceData = value;
            }
        }

        public RrxSurfaceSubareaData SurfaceSubareaData
        {
            get
            {
                return this.mSurfaceSubareaData;
            }
            set
            {
                this.mSurfaceSubareaData = value;
            }
        }

        public bool IsRoombookInternational2011
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbIsRoombookInternational2011;
            }
            // Setting true resets the id counter to 0x3fffffff each time, which discards ids
            // already handed out; setting false keeps the counter as it is.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    this.mnNextSurfaceID = 0x3fffffff;
                }
                this.mbIsRoombookInternational2011 = value;
            }
        }

        /// <summary>
        /// Returns the current value and then decrements it, so every read changes state: after the
        /// 2011 mode is turned on the first read gives 0x3fffffff and the next 0x3ffffffe.
        /// </summary>
        public int NextSurfaceID
        {
            get
            {
                int num = this.mnNextSurfaceID;
                this.mnNextSurfaceID = num - 1;
                return num;
            }
        }

        public Element ExportToScheduleElement
        {
            get
            {
                return this.mExportToScheduleElement;
            }
            set
            {
                this.mExportToScheduleElement = value;
            }
        }

        public int ExportToScheduleItemNumber
        {
            get
            {
                return this.mnExportToScheduleItemNumber;
            }
            set
            {
                this.mnExportToScheduleItemNumber = value;
            }
        }

        public EExportToScheduleType ExportToScheduleType
        {
            get
            {
                return this.mExportToScheduleType;
            }
            set
            {
                this.mExportToScheduleType = value;
            }
        }

        public RrxAlgorithm ExportToScheduleAlgorithm
        {
            get
            {
                return this.mExportToScheduleAlgorithm;
            }
            set
            {
                this.mExportToScheduleAlgorithm = value;
            }
        }

        public bool ExportToScheduleIsFaceSubarea
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbExportToScheduleIsFaceSubarea;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbExportToScheduleIsFaceSubarea = value;
            }
        }

        public int ExportToScheduleFaceIndex
        {
            get
            {
                return this.mnExportToScheduleFaceIndex;
            }
            set
            {
                this.mnExportToScheduleFaceIndex = value;
            }
        }

        public bool UpdateExportDataAllRoomQuantities
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbUpdateExportDataAllRoomQuantities;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbUpdateExportDataAllRoomQuantities = value;
            }
        }

        public int MaxSurfaceID
        {
            get
            {
                return this.mnMaxSurfaceID;
            }
            set
            {
                this.mnMaxSurfaceID = value;
            }
        }
    }
}
