namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum UpdateStatus
    {
        /// <summary>
        /// Negative sentinel; kUpdated is 0.
        /// </summary>
        kInvalid = -1,

        kUpdated = 0,
        kUpdating,
        kNotUpdated,
    }
}
