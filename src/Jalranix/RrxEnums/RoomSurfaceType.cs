namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Room surface kinds 0 to 4; kFirst aliases kWall and kSize, 5, counts them.
    /// </summary>
    public enum RoomSurfaceType
    {
        kInvalid = -1,
        kFirst = 0,
        kWall = 0,
        kFloor = 1,
        kCeiling = 2,
        kRoomCircumference = 3,
        kFurnitureObjects = 4,
        kSize = 5
    }
}
