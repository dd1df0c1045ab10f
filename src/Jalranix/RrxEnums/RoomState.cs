namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Room validity: valid, redundant, not enclosed or not placed; -1 is invalid.
    /// </summary>
    public enum RoomState
    {
        kInvalid = -1,
        kValid = 0,
        kRedundant = 1,
        kNotEnclosed = 2,
        kNotPlaced = 3
    }
}
