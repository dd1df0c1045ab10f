/// <summary>
/// The framework's share of the module-wide statics.
/// </summary>
internal partial class Module1
{
    /// <summary>The id of the analysis display schema registered for painting; -1 until one is registered.</summary>
    internal static int mnPaintSchemaId = -1;

    /// <summary>The shortest curve length a line is built with (1/32 inch in feet, the host's short-curve tolerance).</summary>
    internal static double shortCurveTolerance = 1.0 / 384.0;

    /// <summary>The C runtime's clock(): the processor time of the process, in milliseconds (CLOCKS_PER_SEC 1000).</summary>
    internal static int clock()
    {
        return (int)System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime.TotalMilliseconds;
    }
}
