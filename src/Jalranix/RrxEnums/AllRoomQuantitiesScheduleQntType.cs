/*
 * Quantity kinds for the all-room schedule; kFirst aliases kWall, and kSize, 6, counts the real
 * values.
 */
namespace Jalranix.RrxEnums
{
    public enum AllRoomQuantitiesScheduleQntType
    {
        kInvalid = -1,
        kFirst = 0,
        kWall = 0,
        kFloor = 1,
        kCeiling = 2,
        kRoomCircumference = 3,
        kFurnitureObjects = 4,
        kDoorThreshold = 5,
        kSize = 6
    }
}
