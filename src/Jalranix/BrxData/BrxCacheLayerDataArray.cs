namespace Jalranix.BrxData;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// List of per-layer cache records. Disposing the list does not dispose the records it holds.
/// </summary>
[DefaultMember("Item")]
public class BrxCacheLayerDataArray : List<BrxCacheLayerData>, IDisposable
{
	public BrxCacheLayerDataArray()
	{
	}

	private void cleanup()
	{
	}

	/// <summary>
	/// disposing is true when called from Dispose() and false from a finalizer path, where only cleanup
	/// is skipped.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			cleanup();
		}
	}

	public void Dispose()
	{
		// Runs the virtual overload so that derived arrays can extend disposal.
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
