namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Area ranges A to C, no range at 0, and the total at 4.
    /// </summary>
    public enum RoomAreaRange
    {
        kNoRange = 0,
        kRangeA = 1,
        kRangeB = 2,
        kRangeC = 3,
        kTotal = 4
    }
}
