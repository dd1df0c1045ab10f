namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum RoomAreaRange
    {
        /// <summary>
        /// kNoRange is 0, so a default value means no range.
        /// </summary>
        kNoRange = 0,
        /// <summary>
        /// Each range adds up the ranges before it; kTotal also adds D.
        /// </summary>
        kRangeA, // A
        kRangeB, // A + B
        kRangeC, // A + B + C
        kTotal // A + B + C + D ~ Gesamte NF
    }
}
