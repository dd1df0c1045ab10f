namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Stored value kinds from bool to Guid, plus block start and end markers at 6 and 7; -1 is
    /// none.
    /// </summary>
    public enum StorageType
    {
        kNone = -1,
        kBool = 0,
        kInt32 = 1,
        kDouble = 2,
        kElementId = 3,
        kString = 4,
        kByteArray = 5,
        kBlockStart = 6,
        kBlockEnd = 7,
        kGuid = 8
    }
}
