namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Where a point lies against a contour: vertex, curve, inside, outside or none.
    /// </summary>
    public enum PointContourPosition
    {
        kOnVertex = 0,
        kOnCurve = 1,
        kInside = 2,
        kOutside = 3,
        kNone = 4
    }
}
