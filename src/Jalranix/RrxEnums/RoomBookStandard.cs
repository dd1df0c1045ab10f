namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Room book standard kInternational or kDeu; -1 is invalid.
    /// </summary>
    public enum RoomBookStandard
    {
        kInvalid = -1,
        kInternational = 0,
        kDeu = 1
    }
}
