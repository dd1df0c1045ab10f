namespace Jalranix.BrxData
{
    /// <summary>
    /// Data ids from kFirstViewportFormsId up belong to records that are no measured model element
    /// (the algorithms add 3000000 to NextDataID for them); summaries count only ids below it.
    /// </summary>
    public enum ReservedId
    {
        kFirstViewportFormsId = 3000000
    }
}
