/// <summary>
/// The Brx family's C++/CLI module globals that part 002 reads.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Set once the UI language has been read from the configuration file, which happens once
    /// per process.
    /// </summary>
    internal static bool db;
}
