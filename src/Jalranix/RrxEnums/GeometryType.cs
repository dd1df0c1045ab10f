/*
 * Curve kind of a geometry piece: a straight line or an arc.
 */
namespace Jalranix.RrxEnums
{
    public enum GeometryType
    {
        kLine = 0,
        kArc = 1
    }
}
