/*
 * Holds a reference to a BrxIntArray that starts as null, so readers of Value must expect null
 * until a caller assigns an array. Dispose only forwards to the base and never disposes the
 * referenced array.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	internal class BrxFieldDataIntegerArray : BrxFieldData
	{
		protected BrxIntArray mValue;

		public BrxFieldDataIntegerArray()
		{
			bool callBase = false;
			try
			{
				mValue = null;
				callBase = true;
			}
			finally
			{
				if (!callBase)
				{
					base.Dispose(true);
				}
			}
		}

		public BrxIntArray Value
		{
			get
			{
				return mValue;
			}
			set
			{
				mValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
