/*
 * Chooses height and width or rough height and width; -1 is undefined.
 */
namespace Jalranix.RrxEnums
{
    public enum ConsideredHeightWidth
    {
        kUndefined = -1,
        kHeightWidth = 0,
        kRoughHeightWidth = 1
    }
}
