using Autodesk.Revit.DB;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    /// <summary>
    /// The all-room-quantities totals of one material (or object type): one RrxARQTotalsData per
    /// total type, with the surface, face and material they were taken from.
    /// </summary>
    public class RrxARQFinalTotalsData
    {
        private readonly RrxARQTotalsData mWallSurfaces = new RrxARQTotalsData();
        private readonly RrxARQTotalsData mFloorSurf = new RrxARQTotalsData();
        private readonly RrxARQTotalsData mDoorThreshold = new RrxARQTotalsData();
        private readonly RrxARQTotalsData mSlabSurfaces = new RrxARQTotalsData();
        private readonly RrxARQTotalsData mRoomCircumf = new RrxARQTotalsData();
        private readonly RrxARQTotalsData mFurnishing = new RrxARQTotalsData();

        /// <summary>
        /// The final totals stored under str in map; a new one is added when there is none. A null
        /// name or map gives null.
        /// </summary>
        public static RrxARQFinalTotalsData getFinalTotalFromMap(string str, RrxMap map)
        {
            if (str == null || map == null)
                return null;
            RrxARQFinalTotalsData totals = map.getValue(str) as RrxARQFinalTotalsData;
            if (totals == null)
            {
                totals = new RrxARQFinalTotalsData();
                map.add(str, totals);
            }
            return totals;
        }

        /// <summary>Adds area and inner reveals to the total of the given type.</summary>
        public void add(RrxARQTotalType type, double area, double innerRev)
        {
            getTotal(type)?.add(area, innerRev);
        }

        public RrxARQTotalsData getTotal(RrxARQTotalType type)
        {
            switch (type)
            {
                case RrxARQTotalType.kWallSurfaces: return mWallSurfaces;
                case RrxARQTotalType.kFloorSurfaces: return mFloorSurf;
                case RrxARQTotalType.kDoorThreshold: return mDoorThreshold;
                case RrxARQTotalType.kSlabSurfaces: return mSlabSurfaces;
                case RrxARQTotalType.kRoomCircumf: return mRoomCircumf;
                case RrxARQTotalType.kFurnishing: return mFurnishing;
            }
            return null;
        }

        public RrxARQTotalsData WallSurfaces => mWallSurfaces;
        public RrxARQTotalsData FloorSurf => mFloorSurf;
        public RrxARQTotalsData DoorThreshold => mDoorThreshold;
        public RrxARQTotalsData SlabSurfaces => mSlabSurfaces;
        public RrxARQTotalsData RoomCircumf => mRoomCircumf;
        public RrxARQTotalsData Furnishing => mFurnishing;

        /// <summary>The surface data the totals were last taken from.</summary>
        public object SurfaceData { get; set; }

        /// <summary>The face data the totals were last taken from.</summary>
        public object FaceData { get; set; }

        public ElementId MaterialId { get; set; }
    }
}
