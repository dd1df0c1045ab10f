namespace Jalranix.BrxData
{
    /// <summary>
    /// The values a roof soffit layer subarea's kBottomFaceFinish field takes that the output reads:
    /// 3 when all the elements are omitted.
    /// </summary>
    public enum TempBottomFaceFinish
    {
        BbiBottomFaceFinish_NoElements = 3
    }
}
