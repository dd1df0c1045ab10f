namespace Jalranix.BrxData
{
    /// <summary>
    /// The element categories of the building data, one quantity data array each; kFirst (the
    /// walls) to kRailings, kLast is their count. BrxBuildingbookFilterCategoryEnumHandleData maps
    /// them to and from the filter categories.
    /// </summary>
    public enum EElementCategory
    {
        kInvalid = -1,
        kFirst = 0,
        kStackedWalls,
        kCurtainWalls,
        kWindows,
        kDoors,
        kOpenings,
        kCurtainSystems,
        kCurtainPanels,
        kCurtainMullions,
        kMultiElementParts,
        kFloors,
        kColumns,
        kStructuralColumns,
        kStructuralFramings,
        kTrusses,
        kBeamSystems,
        kCeilingsBasic,
        kCeilingsCompound,
        kRoofsBasic,
        kRoofsGlazing,
        kRoofsSoffit,
        kFoundationSlabs,
        kIsolatedFoundations,
        kStairs,
        kRamps,
        kRailings,
        kLast
    }
}
