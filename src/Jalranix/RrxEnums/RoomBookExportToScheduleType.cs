namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Schedule export targets; 0 to 4 share names and numbers with RoomSurfaceType, 5 is all
    /// quantities, and kSize is 6.
    /// </summary>
    public enum RoomBookExportToScheduleType
    {
        kInvalid = -1,
        kWall = 0,
        kFloor = 1,
        kCeiling = 2,
        kRoomCircumference = 3,
        kFurnitureObjects = 4,
        kAllRoomQuantities = 5,
        kSize = 6
    }
}
