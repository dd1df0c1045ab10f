namespace Jalranix.BrxEnums
{
    // Enum                        : kUpSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum Round
    {
        /// <summary>
        /// Starts at 0 with no sentinel, so default(Round) is kUp.
        /// </summary>
        kUp,
        kDown,
        kNot
    }
}
