namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum Projects
    {
        /// <summary>
        /// Explicit values fix each project's number.
        /// </summary>
        kNone = 0,
        kAreaCalculation = 1,
        kRoomBook = 2,
        kBuildingParts = 3,
        kBuildingBook = 4,
        /// <summary>
        /// kSize equals the count of members from kNone through kBuildingBook.
        /// </summary>
        kSize = 5,
    }
}
