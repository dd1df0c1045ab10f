/*
 * Wall exterior or interior side, floor top or bottom, or any; -1 is undefined.
 */
namespace Jalranix.RrxEnums
{
    public enum FacePosition
    {
        kUndefined = -1,
        kAny = 0,
        kWallExteriorSide = 1,
        kWallInteriorSide = 2,
        kFloorTop = 3,
        kFloorBottom = 4
    }
}
