namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Position relative to a plane: above, below or intersecting; -1 is an error.
    /// </summary>
    public enum PlaneSectionType
    {
        kError = -1,
        kAbove = 0,
        kBelow = 1,
        kIntersect = 2
    }
}
