namespace Jalranix.BrxData
{
    /// <summary>
    /// State of a quantity id tag in the manager's cache; kDelete marks a tag whose elements are to
    /// be deleted.
    /// </summary>
    public enum BrxIdTagState
    {
        kUndefined = -1,
        kOld = 0,
        kExisting = 1,
        kNew = 2,
        kDelete = 3,
    }
}
