// The Drx family's part of the decompiled C++/CLI helper class (its process-wide values).
internal partial class Module1
{
	/// <summary>
	/// Set once the UI language was read from the configuration file; it is read once per
	/// process.
	/// </summary>
	internal static bool it;
}
