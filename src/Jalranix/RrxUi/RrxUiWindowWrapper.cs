/*
 * Wraps a raw window handle so it can be passed wherever Windows Forms expects an IWin32Window.
 */
using System;

namespace Jalranix.RrxUi
{
	public class RrxUiWindowWrapper : System.Windows.Forms.IWin32Window
	{
		private IntPtr _hwnd;
		public RrxUiWindowWrapper(IntPtr handle)
		{
			this._hwnd = handle;
		}

		public virtual IntPtr Handle
		{
			get
			{
				return this._hwnd;
			}
		}
	}
}
