namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Whether highlighting isolates nothing or the related elements; -1 is undefined.
    /// </summary>
    public enum HighlightIsolateMethod
    {
        kUndefined = -1,
        kNone = 0,
        kRelatedElements = 1
    }
}
