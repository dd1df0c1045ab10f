/*
 * Names each step of a room quantity calculation. The members take the implicit values 0 to 21 in
 * the order they are declared, so inserting or reordering a member changes the value of every
 * member after it.
 */
namespace Jalranix.RrxData
{
    /// <summary>
    /// The steps of a room quantity calculation, as the progress texts name them
    /// (RrxUiConvertRmq.roomQuantityOperationString).
    /// </summary>
    public enum ERoomQuantityOperations
    {
        eGetRoomsBoundarySegmentReferences,
        eDetectNotRoomBoundingElements,
        eCollectWallsFromRooms,
        eDetectSuperposedWalls,
        eGenerateFullRoomContour,
        eCollectFloorsFromRooms,
        eCollectSlabsFromRooms,
        eCollectElementsInSlabs,
        eDetectShaftOpeningsInFloors,
        eDetectBeamBracesFromRooms,
        eGetFloorsGeometryWithoutSubtractions,
        eGetCeilingGeometryWithoutSubtractions,
        eGetWallsGeometryWithoutSubtractions_WithRevealsAndSweeps,
        eGetWallsGeometryWithoutSubtractions,
        eGetWallsGeometryWithoutSubtractions_TAndXTWalls,
        eAlgorithmComputeWallSurfaces,
        eAlgorithmComputeFloorSurfaces,
        eAlgorithmComputeCeilingSurfaces,
        eAlgorithmComputeRoomCircumference,
        eAlgorithmFurnishingObjectsCollect,
        eAlgorithmFurnishingObjectsLocate,
        /// <summary>
        /// The last member, with value 21.
        /// </summary>
        eAlgorithmExportToSchedule
    }
}
