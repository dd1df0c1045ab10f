namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Hatch detail from outer contour only (0) through ten density steps 1 to 10; kHatchDensityN
    /// has the value N + 1, and -1 is undefined.
    /// </summary>
    public enum HatchDetailLevel
    {
        kUndefined = -1,
        kOnlyOuterContour = 0,
        kHatchDensity0 = 1,
        kHatchDensity1 = 2,
        kHatchDensity2 = 3,
        kHatchDensity3 = 4,
        kHatchDensity4 = 5,
        kHatchDensity5 = 6,
        kHatchDensity6 = 7,
        kHatchDensity7 = 8,
        kHatchDensity8 = 9,
        kHatchDensity9 = 10
    }
}
