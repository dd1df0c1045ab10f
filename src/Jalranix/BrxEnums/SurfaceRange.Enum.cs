namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum SurfaceRange
    {
        /// <summary>
        /// Each range adds up the ranges before it; unlike RoomAreaRange there is no total.
        /// </summary>
        kInvalid = -1,
        kNone = 0,
        kRangeA, // A
        kRangeB, // A + B
        kRangeC, // A + B + C
    }
}
