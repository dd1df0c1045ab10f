namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum PersistencyType
    {
        /// <summary>
        /// Negative sentinel; valid persistency kinds start at 0.
        /// </summary>
        kInvalid = -1,

        kElementParameters = 0,
        kElementParametersImport,
        kXML,
        /// <summary>
        /// Data for kSchedule is read from Revit schedules rather than from stored parameters.
        /// </summary>
        kSchedule, // We must get data from the Revit Schedules directly !
    }
}
