namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Project format versions; kFirst aliases kRBI2011 at 0, and -1 is invalid.
    /// </summary>
    public enum ProjectVersion
    {
        kInvalid = -1,
        kFirst = 0,
        kRBI2011 = 0,
        kRBI2012 = 1
    }
}
