namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Sub-room kinds: main, sub, manual, under-roof and under-stair areas; -1 is none.
    /// </summary>
    public enum SubRoomType
    {
        kNone = -1,
        kMainArea = 0,
        kSubArea = 1,
        kManualArea = 2,
        kHeightUnderRoofArea = 3,
        kHeightUnderStairArea = 4
    }
}
