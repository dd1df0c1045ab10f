using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// The part of the UI manager base that the dialogs use: the shared instance (a derived
	/// manager replaces it through setInstanceBase), the current dialog and the system-menu item.
	/// Partial, so the members the derived BrxUiManager overrides can stand in their own file.
	/// </summary>
	public partial class BrxUiManagerBase
	{
		protected Form mpDialog;

		private const int MF_STRING = 0x00000000;
		private const int MF_SEPARATOR = 0x00000800;

		[DllImport("user32.dll")]
		private static extern int GetSystemMenu(int hWnd, int bRevert);

		[DllImport("user32.dll")]
		private static extern int GetMenuItemCount(int hMenu);

		[DllImport("user32.dll")]
		private static extern int GetMenuItemID(int hMenu, int nPos);

		[DllImport("user32.dll", EntryPoint = "AppendMenuW", CharSet = CharSet.Unicode)]
		private static extern int AppendMenu(int hMenu, int uFlags, int uIDNewItem, string lpNewItem);

		public static BrxUiManagerBase instanceBase()
		{
			if (mpManager == null)
			{
				mpManager = new BrxUiManagerBase();
			}
			return mpManager;
		}

		public static void setInstanceBase(BrxUiManagerBase mgr)
		{
			if (mgr != null)
				mpManager = mgr;
		}

		public void setCurrentDialog(Form dialog)
		{
			mpDialog = dialog;
		}

		/// <summary>
		/// Adds an item to the window's system menu, once: an item with the same id already there
		/// gives kAlreadyInList.
		/// </summary>
		public static ResultStatus appendSystemMenuItem(int windowHandle, int menuItemID, string menuText, bool addSpacer)
		{
			int hMenu = GetSystemMenu(windowHandle, 0);
			for (int i = GetMenuItemCount(hMenu) - 1; i >= 0; i--)
			{
				if (GetMenuItemID(hMenu, i) == menuItemID)
				{
					return ResultStatus.kAlreadyInList;
				}
			}

			if (addSpacer)
				AppendMenu(hMenu, MF_SEPARATOR, 0, null);
			AppendMenu(hMenu, MF_STRING, menuItemID, menuText);
			return ResultStatus.kOk;
		}

		protected static BrxUiManagerBase mpManager = null;
	}
}
