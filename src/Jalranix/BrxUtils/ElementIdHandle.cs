namespace Jalranix.BrxUtils
{
	/// <summary>
	/// Wraps the index of an element in the Revit database.
	/// </summary>

	using global::System;
	using global::System.Runtime.InteropServices;
	using global::System.Diagnostics;
	using Autodesk.Revit.DB;

	internal partial class ElementIdHandle :IDisposable
	{
		public ElementId GetElementId()
		{
			// Checked only in debug builds.
			System.Diagnostics.Debug.Assert( pointer_ != null );
			// Keeps this handle reachable until the identifier has been read.
			System.GC.KeepAlive( this );
			return pointer_;
		}
	};
}
