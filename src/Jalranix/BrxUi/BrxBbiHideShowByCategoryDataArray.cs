/*
 * Array of hide/show-by-category rows whose default data is the shared
 * BrxBbiHideShowByCategoryData instance. If setting it throws, the base object is disposed before
 * the exception leaves the constructor, and Dispose runs the empty cleanup before the base
 * disposal.
 */
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUi
{
	public class BrxBbiHideShowByCategoryDataArray : BrxArray
	{
		public BrxBbiHideShowByCategoryDataArray()
		{
			bool flag = false;
			try
			{
				base.mDefaultData = BrxBbiHideShowByCategoryData.mDefaultData;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void Destructor()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.Destructor();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
