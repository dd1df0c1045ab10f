/// <summary>
/// The Room Book's share of the module-wide statics (the C++/CLI globals the Room Book dialogs read).
/// </summary>
internal partial class Module1
{
    /// <summary>Set while the quantities dialog writes a grid cell itself, so its own text-change events are skipped.</summary>
    internal static bool bWritingQuantitiesCell = false;

    /// <summary>The subarea dialog handles its grid's events while this is set (nothing turns it off).</summary>
    internal static bool bHandleSubareaGridEvents = true;
}
