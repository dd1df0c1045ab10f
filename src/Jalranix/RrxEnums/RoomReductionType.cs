namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Room area reduction: none, proportional, fixed global or fixed by subareas.
    /// </summary>
    public enum RoomReductionType
    {
        kInvalid = -1,
        kNone = 0,
        kProportional = 1,
        kFixedGlobal = 2,
        kFixedBySubareas = 3
    }
}
