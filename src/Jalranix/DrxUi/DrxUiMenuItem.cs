using System.Runtime.InteropServices;

using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
	/// <summary>
	/// Context menu item that carries a MenuItems id and the callback object that created it.
	/// </summary>
	public class DrxUiMenuItem : System.Windows.Forms.ToolStripMenuItem
	{
		protected MenuItems mMenuItemId;
		protected DrxIUiContextMenu mContextMenuCallBack;

		public DrxUiMenuItem(DrxIUiContextMenu callBackObject)
		{
			mContextMenuCallBack = callBackObject;
			// An item stays kInvalid until MenuItemId is set.
			mMenuItemId = MenuItems.kInvalid;
		}

		/// <summary>
		/// Nothing is added, and no error is raised, when the menu, the callback object or the name
		/// is null. The name becomes both Text and Name, so items with the same label share a Name.
		/// </summary>
		public static void addMenuItem(System.Windows.Forms.ContextMenuStrip contextMenu,
			DrxIUiContextMenu callBackObject, string menuItemName, MenuItems menuItemId, [MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			if ((contextMenu != null) && (callBackObject != null) && (menuItemName != null))
			{
				DrxUiMenuItem newMenu = new DrxUiMenuItem(callBackObject);
				newMenu.Text = menuItemName;
				newMenu.Name = menuItemName;
				newMenu.MenuItemId = menuItemId;
				newMenu.Enabled = enabled;
				contextMenu.Items.Add(newMenu);
			}
		}

		/// <summary>
		/// Adds the item enabled.
		/// </summary>
		public static void addMenuItem(System.Windows.Forms.ContextMenuStrip contextMenu,
			DrxIUiContextMenu callBackObject, string menuItemName, MenuItems menuItemId)
		{
			addMenuItem(contextMenu, callBackObject, menuItemName, menuItemId, true);
		}

		public MenuItems MenuItemId
		{
			get { return mMenuItemId; }
			set { mMenuItemId = value; }
		}
	}
}
