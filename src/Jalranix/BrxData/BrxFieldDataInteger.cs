/*
 * Holds one int field value that starts at zero and is read and written through Value. If setting
 * the initial value throws, the finally block disposes the base part, because callBase was never
 * set to true.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	internal class BrxFieldDataInteger : BrxFieldData
	{
		protected int mnValue;

		public BrxFieldDataInteger()
		{
			bool callBase = false;
			try
			{
				mnValue = 0;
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

		public int Value
		{
			get
			{
				return mnValue;
			}
			set
			{
				mnValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
