namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Interval shape for range validation: a closed side includes its bound, an opened side
    /// excludes it, an infinite side has none; kDontCare (0) sets no range.
    /// </summary>
    public enum ValidationRangeType
    {
        kDontCare = 0,
        kLeftClosedRightClosed = 1,
        kLeftClosedRightOpened = 2,
        kLeftOpenedRightClosed = 3,
        kLeftOpenedRightOpened = 4,
        kLeftInfiniteRightClosed = 5,
        kLeftInfiniteRightOpened = 6,
        kLeftOpenedRightInfinite = 7,
        kLeftClosedRightInfinite = 8
    }
}
