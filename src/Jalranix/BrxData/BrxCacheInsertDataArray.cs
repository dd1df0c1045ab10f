/*
 * A list of insert cache entries with a Dispose pattern; Dispose runs only the empty cleanup, so
 * it neither clears the list nor disposes its entries.
 */
using Jalranix.BrxDataManagers;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData;

[DefaultMember("Item")]
public class BrxCacheInsertDataArray : List<BrxCacheInsertData>, IDisposable
{
	public BrxCacheInsertDataArray()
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
