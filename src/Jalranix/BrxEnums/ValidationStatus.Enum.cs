namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum ValidationStatus
    {
        /// <summary>
        /// kNoError is -1 and kError is 0, so a default ValidationStatus is an error rather than
        /// success.
        /// </summary>
        kNoError = -1,
        kError = 0,
        kInvalidEntry,
        kErrorNotNumber,
        kErrorNotInteger,
        kErrorOutOfRange,
        kErrorNotPercent
    };
}
