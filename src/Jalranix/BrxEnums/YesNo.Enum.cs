namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum YesNo
    {
        /// <summary>
        /// kNone is -1, apart from the boolean-like kNo = 0 and kYes = 1.
        /// </summary>
        kNone = -1,
        kNo = 0,
        kYes
    }
}
