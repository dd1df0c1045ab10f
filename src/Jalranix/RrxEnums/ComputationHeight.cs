/*
 * Whether heights are computed by level or by floor; -1 is undefined.
 */
namespace Jalranix.RrxEnums
{
    public enum ComputationHeight
    {
        kUndefined = -1,
        kByLevel = 0,
        kByFloor = 1
    }
}
