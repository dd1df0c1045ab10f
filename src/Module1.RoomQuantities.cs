/// <summary>
/// The room quantities module's share of the module-wide statics.
/// </summary>
internal partial class Module1
{
    /// <summary>Set once the room quantities start-up has run.</summary>
    internal static bool s_booFirstTimeLoad;
}
