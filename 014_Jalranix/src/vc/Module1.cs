/// <summary>
/// Part 014's share of the module-wide statics.
/// </summary>
internal partial class Module1
{
    /// <summary>The id of the analysis display schema registered for painting; -1 until one is registered.</summary>
    internal static int mnPaintSchemaId = -1;
}
