namespace Jalranix.BrxEnums
{
    // Enum                        : kIfcSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum RoomReductionType
    {
        /// <summary>
        /// kInvalid is -1, apart from kNone, which means no reduction.
        /// </summary>
        kInvalid = -1,

        kNone = 0,
        kProportional,
        kFixedGlobal,
        kFixedBySubareas,
    }
}
