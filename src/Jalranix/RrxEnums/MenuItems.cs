namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Menu commands for adding, deleting, expanding, collapsing, removing overrides and
    /// highlighting; -1 is invalid.
    /// </summary>
    public enum MenuItems
    {
        kInvalid = -1,
        kAdd = 0,
        kAddSelection = 1,
        kAddFaceSelection = 2,
        kDelete = 3,
        kCollapseAll = 4,
        kExpandAll = 5,
        kDeleteOverrides = 6,
        kHighlight = 7
    }
}
