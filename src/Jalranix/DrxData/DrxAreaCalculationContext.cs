/*
 * Stores the inputs an area calculation is given: a room, its sub-room type, a room group and that
 * group's data, the kind of area, the usage, and whether height under roof is updated. A context
 * is made for one area kind, or for kUnfinishedLivingReal by default. copyFrom carries every field
 * of another context over. The room group is kept only as an element id in a holder that this
 * context owns, and disposing the context releases that holder.
 */
using Jalranix.DrxEnums;

using Jalranix.PrilavelData;

namespace Jalranix.DrxData
{
    public class DrxAreaCalculationContext : System.IDisposable
    {
        protected PrilavelRoomData mRoom;
        protected SubRoomType mSubRoomType;
        protected DrxRoomGroupData mRoomGroupData;
        /// <summary>
        /// The holder belongs to this context and is filled in place by copyFrom and by the
        /// RoomGroup setter.
        /// </summary>
        protected readonly DrxElementId mRoomGroup = new DrxElementId();
        protected AreaCalculationType mAreaCalculationType;
        protected CalculationUsage mCalculationUsage;
        protected YesNo mUpdateHeightUnderRoof;

        /// <summary>
        /// A context for one kind of area, for the area calculation, with no room or group yet.
        /// </summary>
        public DrxAreaCalculationContext(AreaCalculationType areaCalculationType)
        {
            mRoomGroup = new DrxElementId();
            mSubRoomType = SubRoomType.kNone;
            mAreaCalculationType = areaCalculationType;
            mCalculationUsage = CalculationUsage.kForAreaCalculation;
            // Height under roof stays unchanged unless a caller sets this to something else.
            mUpdateHeightUnderRoof = YesNo.kNo;
        }

        /// <summary>
        /// The default kind is the combined one, which addArea in the room data sums into the
        /// living, unfinished and real totals together.
        /// </summary>
        public DrxAreaCalculationContext() : this(AreaCalculationType.kUnfinishedLivingReal)
        {
        }

        private void ReleaseResources()
        {
        }

        // Copies the supplied data into this object.
        public void copyFrom(DrxAreaCalculationContext data)
        {
            // A null source leaves every field as it was.
            if (data != null)
            {
                mRoom = data.mRoom;
                // The group id is set into this context's own holder, so each context still
                // disposes only its own holder.
                mRoomGroup.setElement(data.mRoomGroup);
                mRoomGroupData = data.mRoomGroupData;
                mAreaCalculationType = data.mAreaCalculationType;
                mCalculationUsage = data.mCalculationUsage;
                mSubRoomType = data.mSubRoomType;
                mUpdateHeightUnderRoof = data.mUpdateHeightUnderRoof;
            }
        }

        public PrilavelRoomData Room
        {
            get { return mRoom; }
            set { mRoom = value; }
        }

        public SubRoomType SubRoomType
        {
            get { return mSubRoomType; }
            set { mSubRoomType = value; }
        }

        public DrxRoomGroupData RoomGroupData
        {
            get { return mRoomGroupData; }
            set { mRoomGroupData = value; }
        }

        public Autodesk.Revit.DB.Element RoomGroup
        {
            get
            {
                // An unset group, whose id is InvalidElementId, reads as null without any lookup.
                if (mRoomGroup.ElementId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    return mRoomGroup.getElement();

                return null;
            }
            set { mRoomGroup.setElement(value); }

        }

        /// <summary>
        /// This returns the holder itself, not a copy, so a change made through it changes this
        /// context.
        /// </summary>
        public DrxElementId RoomGroupId
        {
            get { return mRoomGroup; }
        }

        public AreaCalculationType AreaCalculationType
        {
            get { return mAreaCalculationType; }
            set { mAreaCalculationType = value; }
        }

        public CalculationUsage CalculationUsage
        {
            get { return mCalculationUsage; }
            set { mCalculationUsage = value; }
        }

        public YesNo UpdateHeightUnderRoof
        {
            get { return mUpdateHeightUnderRoof; }
            set { mUpdateHeightUnderRoof = value; }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // ReleaseResources runs inside try so that the group holder is still disposed
                    // in finally if it throws.
                    ReleaseResources();
                }
                finally
                {
                    ((System.IDisposable)mRoomGroup).Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
