namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum RoomState
    {
        /// <summary>
        /// Only kValid is 0; the other states give why a room is unusable.
        /// </summary>
        kInvalid = -1,

        kValid = 0,
        kRedundant,
        kNotEnclosed,
        kNotPlaced
    };
}
