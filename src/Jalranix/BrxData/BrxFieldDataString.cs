/*
 * Holds one string field value that starts as the empty string, not null. The setter performs no
 * check, so null can still be stored. If initialisation throws, the constructor disposes the base
 * part.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	internal class BrxFieldDataString : BrxFieldData
	{
		protected string msValue;

		public BrxFieldDataString()
		{
			bool callBase = false;
			try
			{
				msValue = "";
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

		public string Value
		{
			get
			{
				return msValue;
			}
			set
			{
				msValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
