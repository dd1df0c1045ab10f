namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PromptType
    {
        /// <summary>
        /// kNone is -1, so kPickOneElement is implicitly 0.
        /// </summary>
        kNone = -1,

        kPickOneElement,
        kSelectElements,
        kHighlight,
    };
}
