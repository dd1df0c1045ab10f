/*
 * Owns a BrxElementId that is created with the object and exposed read-only through Value. On
 * explicit disposal the base is released first, and the element id is disposed in a finally block,
 * so it is released even if the base throws.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	internal class BrxFieldDataElementId : BrxFieldData
	{
		protected readonly BrxElementId mValue = new BrxElementId();

		public BrxElementId Value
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
