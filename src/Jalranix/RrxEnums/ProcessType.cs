namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Processing step selectors 0 to 8 for quantity adjustment, subarea sums, updates, validity
    /// checks, IDs and surface maps; -1 is invalid.
    /// </summary>
    public enum ProcessType
    {
        kInvalid = -1,
        kAdjustQuantityParameters = 0,
        kSumSubarea = 1,
        kUpdate = 2,
        kUpdateHeightReduction = 3,
        kIsValid = 4,
        kComputeMaxId = 5,
        kComputeSurfaceMap = 6,
        kSetSurfaceNextID = 7,
        kListNameAndID = 8
    }
}
