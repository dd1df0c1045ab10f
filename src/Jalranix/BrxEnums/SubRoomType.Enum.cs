namespace Jalranix.BrxEnums
{
    // Enum                        : kIfcSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum SubRoomType
    {
        /// <summary>
        /// kNone is -1, so default(SubRoomType) is kMainArea.
        /// </summary>
        kNone = -1,

        kMainArea = 0,
        kSubArea,
        kManualArea,
        kHeightUnderRoofArea,
        kHeightUnderStairArea, 
        kNicheArea
    }
}
