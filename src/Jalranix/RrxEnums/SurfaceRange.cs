namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Surface range none or A to C; -1 is invalid.
    /// </summary>
    public enum SurfaceRange
    {
        kInvalid = -1,
        kNone = 0,
        kRangeA = 1,
        kRangeB = 2,
        kRangeC = 3
    }
}
