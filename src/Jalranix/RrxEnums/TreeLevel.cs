namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Depth of a row in the two-level property grid: kNone for a row with no depth yet.
    /// </summary>
    public enum TreeLevel
    {
        kNone = -1,
        kFirst = 0
    }
}
