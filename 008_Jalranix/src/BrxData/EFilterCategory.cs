namespace Jalranix.BrxData
{
    /// <summary>
    /// The building book's filter categories. Values 0 to 36 are the 37 categories held one bit
    /// each in the category flags and named by index in BrxBuildingbookFilterCategoryEnumHandleData
    /// (models group first, then the sub-categories, kIsolated_Foundations last); kNbr is their
    /// count and marks an element of no category; the three groups select index lists only.
    /// </summary>
    public enum EFilterCategory
    {
        kInvalid = -1,
        kWalls = 0,
        kWindows,
        kDoors,
        kOpenings,
        kFloors,
        kCeilings_Result,
        kRoofs_Result,
        kRoofs_Soffit,
        kColumns,
        kStructuralColumns,
        kStructuralFramings,
        kStructural_Result,
        kTrusses,
        kBeamSystems,
        kCurtain_Systems,
        kPanels,
        kMullions,
        kStairs,
        kRamps,
        kRailings,
        kMultiElments,
        kBasic_Walls,
        kCurtain_Walls,
        kStacked_Walls,
        kFloor_Openings,
        kShaft_Openings,
        kWall_Openings,
        kCornice_Openings,
        kStringerCut_Openings,
        kRoofOpening_Openings,
        kSlab_Edge_Openings,
        kCeilings_Basic,
        kCeilings_Compound,
        kRoofs_Basic,
        kRoofs_Glazing,
        kFoundation_Slabs,
        kIsolated_Foundations,
        kNbr,
        categAll_Result,
        categModel_Result,
        categOpening_Result
    }
}
