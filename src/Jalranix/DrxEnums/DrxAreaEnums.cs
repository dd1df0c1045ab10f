namespace Jalranix.DrxEnums
{
    /// <summary>
    /// What an area calculation type puts out: room, sub-room, room group or floor area lists, or
    /// one of the floor area forms (2. BV, NFA, GFA, NRA).
    /// </summary>
    public enum EOutputType
    {
        kInvalid = -1,
        kRoom = 0,
        kSubroom,
        kRoomGroup,
        kFloorArea,
        k2BV,
        kNFA,
        kGFA,
        kNRA
    }

    /// <summary>
    /// The steps of an area calculation that the progress bar names; each has its text in
    /// DrxUiConvertAreas.progressOperationString.
    /// </summary>
    public enum EProgressOperations
    {
        kInitializeRoomComputation,
        kComputeMainSubRooms,
        kComputeHeightLinesUnderRoof,
        kComputeSubRoomsUnderStair,
        kComputeSubRoomsUnderStair2,
        kComputeRoomArea,
        kComputeRoomGroupArea,
        kComputeFloorArea,
        kComputeWallSection,
        kNichesReading
    }
}
