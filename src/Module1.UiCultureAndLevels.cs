/// <summary>
/// The Brx family's C++/CLI module globals.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Set once the UI language has been read from the configuration file, which happens once
    /// per process.
    /// </summary>
    internal static bool uiCultureReadFromConfigFile;
}

internal partial class Module1
{
    /// <summary>
    /// The level at the height of a location: a point's height, or the lower end of a curve.
    /// </summary>
    internal static Autodesk.Revit.DB.Level GetElementLevelByLocation(Autodesk.Revit.DB.Location location)
    {
        Autodesk.Revit.DB.LocationPoint locationPoint = location as Autodesk.Revit.DB.LocationPoint;
        if (locationPoint != null)
            return Jalranix.BrxUtils.BrxUtil.getLevelAtHeight(locationPoint.Point.Z);
        Autodesk.Revit.DB.LocationCurve locationCurve = location as Autodesk.Revit.DB.LocationCurve;
        if (locationCurve != null && locationCurve.Curve != null)
            return Jalranix.BrxUtils.BrxUtil.getLevelAtHeight(System.Math.Min(locationCurve.Curve.GetEndPoint(0).Z, locationCurve.Curve.GetEndPoint(1).Z));
        return null;
    }
}
