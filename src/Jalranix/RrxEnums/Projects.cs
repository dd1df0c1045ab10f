namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Project kinds 1 to 3 counted up to kSize 4; here kNone is 0, not -1.
    /// </summary>
    public enum Projects
    {
        kNone = 0,
        kAreaCalculation = 1,
        kRoomBook = 2,
        kBuildingParts = 3,
        kSize = 4
    }
}
