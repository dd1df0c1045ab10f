namespace Jalranix.RrxData
{
    /// <summary>
    /// Sorting contexts of the room quantity data. kId is the default context (-1) under which an
    /// array compares its data items.
    /// </summary>
    public enum RrxSortingContext
    {
        kId = -1,
        kRoomNumber = 1
    }
}
