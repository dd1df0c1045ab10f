namespace Jalranix.BrxData
{
    /// <summary>
    /// The quantity kinds a kGetQuantityType process request reports (its context's IntValue).
    /// </summary>
    public static class Quantities
    {
        public enum EQuantities
        {
            kInPlaceWalls,
            kInPlaceVoids
        }
    }
}
