namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum SurfaceType
    {
        /// <summary>
        /// kInvalid and kNone are separate from the room and component kinds that follow.
        /// </summary>
        kInvalid = -1,
        kNone = 0,

        // Room
        kSubAreaAutomaticMain, // Main Room without Overrides
        kSubAreaAutomatic, // Other Room Types without Overrides
        kSurfaceAreaByObject, // SurfaceArea with Overrides
        kSubAreaByObject, // Subarea with Overrides

        // Other
        kSubAreaNumerical, // uses kSubAreaNumerical to find kRangeNumerical
        // Booking 2017
        kSubAreaAutomaticAreaCalculation, // Main Room without Overrides
        /// <summary>
        /// Members are grouped by booking generation; values are set by order, so appending only at
        /// the end keeps stored numbers.
        /// </summary>
        kComponentAreaAutomaticShared,
        kComponentAreaAutomaticHidden, // ExteriorHidden

        // Booking 2020
        kSurfaceAreaAutomatic,
        kSubAreaAutomaticShared,
        kComponentAreaAutomaticHiddenMain,
        kSubAreaByObjectMain,
        kComponentAreaByObjectHiddenMain,
        kComponentAreaAutomatic,
        kSurfaceAreaAutomaticRoomSeparation,
        kComponentAreaByObject,
    }
}
