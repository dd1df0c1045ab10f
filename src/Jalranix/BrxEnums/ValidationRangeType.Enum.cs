namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum ValidationRangeType
    {
        /// <summary>
        /// kDontCare is 0, so a default range does no bound check.
        /// </summary>
        kDontCare = 0,
        /// <summary>
        /// Closed includes the bound and opened excludes it; infinite leaves that side unbounded.
        /// </summary>
        kLeftClosedRightClosed,
        kLeftClosedRightOpened,
        kLeftOpenedRightClosed,
        kLeftOpenedRightOpened,
        kLeftInfiniteRightClosed,
        kLeftInfiniteRightOpened,
        kLeftOpenedRightInfinite,
        kLeftClosedRightInfinite
    };
    
}
