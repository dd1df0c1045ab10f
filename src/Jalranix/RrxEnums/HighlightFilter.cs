namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Highlight the room together with the selection, or the selection alone.
    /// </summary>
    public enum HighlightFilter
    {
        kUndefined = -1,
        kRoomAndSelected = 0,
        kSelectedOnly = 1
    }
}
