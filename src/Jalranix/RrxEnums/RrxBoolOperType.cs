namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Boolean solid operations: unite, subtract and intersect.
    /// </summary>
    public enum RrxBoolOperType
    {
        kBoolOperUnite = 0,
        kBoolOperSubtract = 1,
        kBoolOperIntersect = 2
    }
}
