/*
 * Extends a persistency context with state for surfaces and for the export to schedule. It hands
 * out temporary surface ids in descending order. It also holds the export's pass type, item count,
 * algorithm, area calculation type, tag type, step, current element, and the ids of the tags used
 * so far. It is built from an existing context, whose settings it takes over; exportToSchedule in
 * the room data reads it and updates the count and the used ids. Disposing releases the base first
 * and the id array last.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData
{
    public class DrxSurfacePersistencyContext : DrxPersistencyContext
    {
        /// <summary>
        /// kInvalid is the starting value and is neither the counting pass nor the data pass, so
        /// exportToSchedule does nothing while it is set.
        /// </summary>
        public enum EExportToScheduleType
        {
            kInvalid = -1,
            kExportData,
            kCountItems,
            kUpdateExportData
        }

        /// <summary>
        /// The next temporary surface id to hand out; it starts at -1 and counts down.
        /// </summary>
        private int mnNextSurfaceID;

        private int mnMaxSurfaceID;

        private EExportToScheduleType mExportToScheduleType;

        private int mnExportToScheduleItemNumber;

        private DrxAlgorithm mExportToScheduleAlgorithm;

        private DrxAreaCalculationType mAreaCalculationType;

        private readonly DrxElementIdArray mElementIdArray = new DrxElementIdArray();

        private AreaBookScheduleTagType mTagType;

        private AreaBookScheduleExportStep mExportToScheduleStep;

        private Autodesk.Revit.DB.Element mExportScheduleElement;

        /// <summary>
        /// Takes over the settings of the context it is made from; surface ids count down from -1
        /// and no export mode is set.
        /// </summary>
        public DrxSurfacePersistencyContext(DrxPersistencyContext context)
            : base(context.Type)
        {
            // The source context's settings are taken over first; the lines after this then set
            // this class's own starting values.
            op_Assign(context);
            mnNextSurfaceID = -1;
            mExportToScheduleType = EExportToScheduleType.kInvalid;
            mElementIdArray = new DrxElementIdArray();
        }

        private void ReleaseResources()
        {
        }

        public int MaxSurfaceID
        {
            get
            {
                return mnMaxSurfaceID;
            }
            set
            {
                mnMaxSurfaceID = value;
            }
        }

        public int NextSurfaceID
        {
            // Each read uses up an id: the first read gives -1, the next -2, and so on, so reading
            // only to check also uses one.
            get
            {
                int surfaceId = mnNextSurfaceID;
                mnNextSurfaceID--;
                return surfaceId;
            }
        }

        public EExportToScheduleType ExportToScheduleType
        {
            get
            {
                return mExportToScheduleType;
            }
            set
            {
                mExportToScheduleType = value;
            }
        }

        public DrxAlgorithm ExportToScheduleAlgorithm
        {
            get
            {
                return mExportToScheduleAlgorithm;
            }
            set
            {
                mExportToScheduleAlgorithm = value;
            }
        }

        /// <summary>
        /// The counting pass raises this by one for each item; nothing here resets it.
        /// </summary>
        public int ExportToScheduleItemNumber
        {
            get
            {
                return mnExportToScheduleItemNumber;
            }
            set
            {
                mnExportToScheduleItemNumber = value;
            }
        }

        public AreaBookScheduleExportStep ExportToScheduleStep
        {
            get
            {
                return mExportToScheduleStep;
            }
            set
            {
                mExportToScheduleStep = value;
            }
        }

        public DrxAreaCalculationType AreaCalculationType
        {
            get
            {
                return mAreaCalculationType;
            }
            set
            {
                mAreaCalculationType = value;
            }
        }

        public AreaBookScheduleTagType TagType
        {
            get
            {
                return mTagType;
            }
            set
            {
                mTagType = value;
            }
        }

        /// <summary>
        /// The array itself is shared with callers. exportToSchedule adds the id of each tag it
        /// writes, so later lookups in the same export pass over those tags.
        /// </summary>
        public DrxElementIdArray ElementIdArray
        {
            get
            {
                return mElementIdArray;
            }
        }

        public Autodesk.Revit.DB.Element ExportScheduleElement
        {
            get
            {
                return mExportScheduleElement;
            }
            set
            {
                mExportScheduleElement = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // The base is disposed in finally after ReleaseResources, and the id array is
                    // disposed last, even if an earlier step throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        ((System.IDisposable)mElementIdArray).Dispose();
                    }
                }
            }
            else
            {
                // Finalizer path: the id array is left alone and only the base gets false.
                base.Dispose(false);
            }
        }
    }
}
