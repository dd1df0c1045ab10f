namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Add, edit or delete operation; kNone, -1, means no operation.
    /// </summary>
    public enum Operations
    {
        kNone = -1,
        kAdd = 0,
        kEdit = 1,
        kDelete = 2
    }
}
