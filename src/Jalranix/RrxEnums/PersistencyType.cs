namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Where data is persisted: element parameters, XML, schedule or binary file.
    /// </summary>
    public enum PersistencyType
    {
        kInvalid = -1,
        kElementParameters = 0,
        kXML = 1,
        kSchedule = 2,
        kFileBinary = 3
    }
}
