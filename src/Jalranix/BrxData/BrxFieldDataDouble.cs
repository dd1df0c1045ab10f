/*
 * Holds one double field value that starts at 0.0 and is read and written through Value. If
 * setting the initial value throws, the finally block disposes the base part, because callBase was
 * never set to true.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	public class BrxFieldDataDouble : BrxFieldData
	{
		protected double mdValue;

		public BrxFieldDataDouble()
		{
			bool callBase = false;
			try
			{
				mdValue = 0.0;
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

		public double Value
		{
			get
			{
				return mdValue;
			}
			set
			{
				mdValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
