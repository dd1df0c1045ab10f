namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum StorageType
    {
        /// <summary>
        /// kNone is -1; the first six values are 0 to 5 and come before the persistency-only types.
        /// </summary>
        kNone = -1,
        
        kBool = 0,
        kInt32,
        kDouble,
        kElementId,
        kString,
        kByteArray,

        // Persistency specific, extend this storage types to Parameters
        kBlockStart,
        kBlockEnd,
        kGuid,

        kInt8,
        kFloat,
        kInt16,
        kInt64
    }
}
