/*
 * Holds one bool field value that starts as false. Value is marshalled as a one-byte U1 for
 * interop callers. If setting the initial value throws, the constructor's finally block calls
 * base.Dispose(true) before the exception leaves, because callBase is still false.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	public class BrxFieldDataBoolean : BrxFieldData
	{
		protected bool mbValue;

		public BrxFieldDataBoolean()
		{
			bool callBase = false;
			try
			{
				mbValue = false;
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

		public bool Value
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mbValue;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mbValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
