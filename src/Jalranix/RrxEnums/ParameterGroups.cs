namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Parameter group identifiers 0 to 6 covering area, stair, room and schedule data; -1 is
    /// invalid.
    /// </summary>
    public enum ParameterGroups
    {
        kInvalid = -1,
        kAreaCalculation = 0,
        kStair = 1,
        kRoomQuantities = 2,
        kRoomBookInternational = 3,
        kRoombookSchedule = 4,
        kBuildingPartsSchedule = 5,
        kBuildingBookSchedule = 6
    }
}
