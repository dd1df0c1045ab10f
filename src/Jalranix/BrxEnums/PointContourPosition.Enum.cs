namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PointContourPosition
    {
        /// <summary>
        /// Values start at 0, and kNone closes the list as the no-result case.
        /// </summary>
        kOnVertex = 0,
        kOnCurve,
        kInside,
        kOutside,
        kNone
    }
}
