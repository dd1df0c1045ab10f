namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Highlight by area or by element; kSize, 2, counts the valid methods.
    /// </summary>
    public enum HighlightMethod
    {
        kUndefined = -1,
        kArea = 0,
        kElement = 1,
        kSize = 2
    }
}
