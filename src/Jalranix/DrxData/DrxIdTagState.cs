/*
 * Declares the tag state values, with kUndefined at -1 below the three defined states.
 */
namespace Jalranix.DrxData
{
    public enum DrxIdTagState
    {
        kUndefined = -1,
        kOld = 0,
        kExisting = 1,
        kNew = 2,
    }
}
