namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Highlight drawn as lines or as a fill; -1 is undefined.
    /// </summary>
    public enum HighlightMode
    {
        kUndefined = -1,
        kLines = 0,
        kFill = 1
    }
}
