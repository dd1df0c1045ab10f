namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PlaneSectionType
    {
        /// <summary>
        /// Negative error value, kept apart from the three valid classifications of a plane test.
        /// </summary>
        kError = -1,

        kAbove = 0,
        kBelow,
        kIntersect,
    }    
}
