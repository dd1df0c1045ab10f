namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Update state: updated, updating or not updated; -1 is invalid.
    /// </summary>
    public enum UpdateStatus
    {
        kInvalid = -1,
        kUpdated = 0,
        kUpdating = 1,
        kNotUpdated = 2
    }
}
