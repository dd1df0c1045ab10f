namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Room book algorithms 0 to 5: element detection and computing wall, floor, slab,
    /// circumference and furnishing quantities; -1 is invalid.
    /// </summary>
    public enum RoomBookAlgorithm
    {
        kInvalid = -1,
        kAlgorithmDetectRoomElements = 0,
        kAlgorithmComputeWallSurfaces = 1,
        kAlgorithmComputeFloorSurfaces = 2,
        kAlgorithmComputeSlabSurfaces = 3,
        kAlgorithmComputeRoomCircumference = 4,
        kAlgorithmComputeFurnishingObjects = 5
    }
}
