using System; 


namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum WDODoorDIN
    {
        /// <summary>
        /// kInvalid is -1, apart from the two door hand values.
        /// </summary>
        kInvalid = -1,

        kRight = 0,
        kLeft
    };
}
