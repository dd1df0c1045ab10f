namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Surface and area origin kinds numbered 0 to 16, with kInvalid at -1. The numbers do not
    /// group related kinds: automatic, by-object and numerical variants of subareas, surface areas
    /// and component areas are interleaved, so a range check cannot pick one family and members
    /// must be tested one by one.
    /// </summary>
    public enum SurfaceType
    {
        kInvalid = -1,
        kNone = 0,
        kSubAreaAutomaticMain = 1,
        kSubAreaAutomatic = 2,
        kSurfaceAreaByObject = 3,
        kSubAreaByObject = 4,
        kSubAreaNumerical = 5,
        kSubAreaAutomaticAreaCalculation = 6,
        kDoNotUse_ComponentAreaAutomaticShared = 7,
        kDoNotUse_ComponentAreaAutomaticHidden = 8,
        kSurfaceAreaAutomatic = 9,
        kDoNotUse_SubAreaAutomaticShared = 10,
        kDoNotUse_ComponentAreaAutomaticHiddenMain = 11,
        kSubAreaByObjectMain = 12,
        kDoNotUse_ComponentAreaByObjectHiddenMain = 13,
        kComponentAreaAutomatic = 14,
        kSurfaceAreaAutomaticRoomSeparation = 15,
        kComponentAreaByObject = 16
    }
}
