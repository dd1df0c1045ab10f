namespace Jalranix.BrxEnums
{
    // Enum                        : kXxxxSomeName
    // Else must be, start with    : k  SomeName
    // Else mustn't, start with    : k  SomeName
    public enum ProcessType
    {
        /// <summary>
        /// Negative sentinel; real process kinds start at 0.
        /// </summary>
        kInvalid = -1,

        kRuledComputationHeightValue = 0,
        kIgnoreSubRoomAreaMin,
        kIgnoreSubRoomHeightMin,
        kIgnoreStairRiserNumber,
        kIgnoreStairRiserNumber1,
        kIncludeNichesGreater,

        /// <summary>
        /// Members are grouped as rule settings, ignore filters, data queries and UI capability
        /// queries.
        /// </summary>
        kUpdateAreaAndVolume,

        kIgnoreByArea,
        kIgnoreByVolume,

        kGetDataByElementId,
        kGetUiFormatFieldData,
        kGetElementIdsFromSubDataArray,

        /// <summary>
        /// The kUi members ask about UI capability for a property rather than trigger a
        /// computation.
        /// </summary>
        kUiReadOnly,
        kUiNotAvailable,
        kUiCanBeOverriden,
        kUiCanBeHighlighted,
        kUiGetSupportedHighlightMethods,
    }
}
