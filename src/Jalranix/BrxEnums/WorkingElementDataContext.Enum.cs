namespace Jalranix.BrxEnums
{
    // Enum                        : kSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum WorkingElementDataContext
    {
        // WorkingElementClonedElements
        kClonedElements = 0,
        kImportData,
        kChangeStandard,
        kUpdateReferenceIds
    }
}
