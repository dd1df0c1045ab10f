/*
 * Bit flags for body touch computation; each member is a distinct power of two, so options combine
 * with bitwise OR, and kDefault (0) sets none.
 */
namespace Jalranix.RrxEnums
{
    public enum BodyTouchComputeMode
    {
        kDefault = 0,
        kIgnoreHorizontal = 1,
        kIgnoreVertical = 2,
        kIgnoreUpFaces = 4,
        kGetDownFaces = 8,
        kGetOuterContour = 16,
        kIgnoreInsideFaces = 32,
        kIgnoreUpFacesNPlan = 64,
        kIgnorePlanarFaces = 128,
        kIgnoreNPlanarFaces = 256,
        kGetVerticalFaces = 512,
        kGetFaceMaterial = 1024
    }
}
