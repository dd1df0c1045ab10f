namespace Jalranix.RrxData
{
    //Enum holding the room fields
    public enum RoomSurfaceModifiedFields : int
    {
        kInvalid    = -1,
        kFirst      = 0,
        // Description=0 Sign=1 Ignore=2 Size=3
        kDescription= 0,
        kSign       = 1,
        kIgnore     = 2,
        kSize       = 3,
    }

    //Enum holding the results in totals array of ARQ formula calculation
    public enum RrxARQTotalType : int
    {
        kInvalid =-1,
        kWallSurfaces = 0,
        kFloorSurfaces,
        kDoorThreshold,
        kSlabSurfaces,
        kRoomCircumf,
        kFurnishing
    }
}
