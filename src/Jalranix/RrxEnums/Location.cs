namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Position relative to an axis: left, on it or right; -2 is invalid.
    /// </summary>
    public enum Location
    {
        kInvalid = -2,
        kLeft = 0,
        kOnAxis = 1,
        kRight = 2
    }
}
