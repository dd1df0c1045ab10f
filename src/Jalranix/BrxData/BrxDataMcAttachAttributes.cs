namespace Jalranix.BrxData
{
    /// <summary>
    /// The attributes a kManufacturing process request lists for a record to attach (the ids
    /// BrxRampData.process puts in the context's ExtraData).
    /// </summary>
    public enum BrxDataMcAttachAttributes
    {
        kManufacturingType,
        kProductionException,
        kReason,
        kStatus
    }
}
