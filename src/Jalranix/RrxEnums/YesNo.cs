namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Tri-state yes or no, with kNone at -1 for unset.
    /// </summary>
    public enum YesNo
    {
        kNone = -1,
        kNo = 0,
        kYes = 1
    }
}
