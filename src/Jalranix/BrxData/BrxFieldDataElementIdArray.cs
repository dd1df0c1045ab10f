/*
 * Owns a BrxElementIdArray that is created with the object and exposed read-only through Value. On
 * explicit disposal the base is released first, and the array is disposed in a finally block; the
 * finalizer path (disposing false) leaves the array alone.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	internal class BrxFieldDataElementIdArray : BrxFieldData
	{
		protected readonly BrxElementIdArray mValue = new BrxElementIdArray();

		public BrxElementIdArray Value
		{
			get
			{
				return mValue;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					((IDisposable)mValue).Dispose();
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
