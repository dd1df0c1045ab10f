namespace Jalranix.RrxData
{
    /// <summary>
    /// Context values passed to RrxIData.CompareTo and copyFrom; -1 is the default context, in
    /// which custom data compare by their type.
    /// </summary>
    public enum RrxCompareToContext
    {
        kRoomOnBuildingTypeType = -1
    }
}
