// The Drx family's part of the helper class: its process-wide values and the native
// geometry kernel's tolerance settings, kept here as plain values.
internal partial class Module1
{
	/// <summary>
	/// Set once the UI language was read from the configuration file; it is read once per
	/// process.
	/// </summary>
	internal static bool uiLanguageRead;

	static double mdTolLen = 1e-08;
	static double mdTolAng = 1e-08;
	static double mdAbsoluteTolerance = 1e-08;
	static double mdNormalTolerance = 1e-08;

	internal static void setTolerance(double tolLen, double tolAng)
	{
		mdTolLen = tolLen;
		mdTolAng = tolAng;
	}

	internal static double getTolLen()
	{
		return mdTolLen;
	}

	internal static double getTolAng()
	{
		return mdTolAng;
	}

	internal static void set_absoluteTolerance(double value)
	{
		mdAbsoluteTolerance = value;
	}

	internal static void set_normalTolerance(double value)
	{
		mdNormalTolerance = value;
	}

	/// <summary>
	/// Releases a kernel object; the kernel keeps its objects for the session, so nothing is freed.
	/// </summary>
	internal static unsafe void delete(void* pointer, ulong size)
	{
	}
}
