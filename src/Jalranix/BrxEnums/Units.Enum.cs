namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum Units
    {
        /// <summary>
        /// kInvalid is -10, apart from the unit values starting at 0.
        /// </summary>
        kInvalid = -10,

        kGeneric = 0,
        kInteger,
        kDouble,
        kPercent,
        kPercentInt,
        kPercentReduction,
        kFixedReduction,

        /// <summary>
        /// Measured quantities follow the plain number kinds.
        /// </summary>
        kLength,
        kArea,
        kVolume,
        kString,
        kSlope,
        kAngle,
    }
}
