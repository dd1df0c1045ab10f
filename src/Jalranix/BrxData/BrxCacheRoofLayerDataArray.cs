/*
 * A list of roof layer cache entries with a Dispose pattern; Dispose runs only the empty cleanup,
 * so the list keeps its entries and none of them is disposed by it.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData;

[DefaultMember("Item")]
public class BrxCacheRoofLayerDataArray : List<BrxCacheRoofLayerData>, IDisposable
{
	public BrxCacheRoofLayerDataArray()
	{
	}

	private void cleanup()
	{
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			cleanup();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
