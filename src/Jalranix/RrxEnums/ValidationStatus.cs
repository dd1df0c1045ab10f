namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Validation outcome; success is kNoError at -1, so 0 is kError and not success.
    /// </summary>
    public enum ValidationStatus
    {
        kNoError = -1,
        kError = 0,
        kInvalidEntry = 1,
        kErrorNotNumber = 2,
        kErrorNotInteger = 3,
        kErrorOutOfRange = 4,
        kErrorNotPercent = 5
    }
}
