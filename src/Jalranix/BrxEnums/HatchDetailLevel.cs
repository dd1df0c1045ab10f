/*
 * Outer contour only is 0, densities 0 to 9 take 1 to 10, kVeryFine is 11 and
 * kWithAccumulatedPoints is 12, with kUndefined at -1.
 */
namespace Jalranix.BrxEnums
{
  public enum HatchDetailLevel
  {
    kUndefined = -1,
    kOnlyOuterContour,
    kHatchDensity0,
    kHatchDensity1,
    kHatchDensity2,
    kHatchDensity3,
    kHatchDensity4,
    kHatchDensity5,
    kHatchDensity6,
    kHatchDensity7,
    kHatchDensity8,
    kHatchDensity9,
    kVeryFine,
    kWithAccumulatedPoints
  }
}
