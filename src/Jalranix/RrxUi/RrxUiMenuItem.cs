/*
 * Builds context-menu items that carry a MenuItems id and a callback object, and adds them to a
 * ContextMenuStrip. addMenuItem appends a flat item. addSubMenuItem looks up a top-level item by
 * Name, creates one if none matches, and adds a new child item with the id under it, so repeated
 * calls with the same parent name group their children under one parent.
 */
using System.Runtime.InteropServices;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
public class RrxUiMenuItem : System.Windows.Forms.ToolStripMenuItem
{
	protected MenuItems mMenuItemId;
	protected RrxIUiContextMenu mContextMenuCallBack;

	public RrxUiMenuItem(RrxIUiContextMenu callBackObject)
	{
		bool isOk = false;
		try
		{
			mContextMenuCallBack = callBackObject;
			// Every item starts as kInvalid, and parents created by addSubMenuItem keep it because
			// only the child gets an id.
			mMenuItemId = MenuItems.kInvalid;
			isOk = true;
		}
		finally
		{
			if (isOk == false)
				Dispose(true);
		}
	}

	public static void addMenuItem(System.Windows.Forms.ContextMenuStrip contextMenu,
		RrxIUiContextMenu callBackObject, string menuItemName, MenuItems menuItemId, [MarshalAs(UnmanagedType.U1)] bool enabled,
		System.Drawing.Image image)
	{
		// If the menu, callback or name is null, the call does nothing and raises no error; a null
		// image leaves the item without one.
		if ((contextMenu != null) && (callBackObject != null) && (menuItemName != null))
		{
			RrxUiMenuItem newMenu = new RrxUiMenuItem(callBackObject);
			if (newMenu != null)
			{
				newMenu.Text = menuItemName;
				// Name is set to the display text, and addSubMenuItem searches by that text.
				newMenu.Name = menuItemName;
				newMenu.MenuItemId = menuItemId;
				newMenu.Enabled = enabled;
				if (image != null)
					newMenu.Image = image;
				contextMenu.Items.Add(newMenu);
			}
		}
	}


	public static void addMenuItem(System.Windows.Forms.ContextMenuStrip contextMenu,
		RrxIUiContextMenu callBackObject, string menuItemName, MenuItems menuItemId, System.Drawing.Image image)
	{
		addMenuItem(contextMenu, callBackObject, menuItemName, menuItemId, true, image);
	}


	public static void addSubMenuItem(System.Windows.Forms.ContextMenuStrip contextMenu,
		RrxIUiContextMenu callBackObject, string menuItemName, string subMenuItemName, MenuItems menuItemId,
		System.Drawing.Image image, System.Drawing.Image subImage)
	{
		RrxUiMenuItem thisMenu = null;
		if ((contextMenu != null) && (callBackObject != null) && (menuItemName != null))
		{
			// Only top-level items are searched (searchAllChildren false). A match that is not an
			// RrxUiMenuItem gives null, so a new parent with the same name is created.
			System.Windows.Forms.ToolStripItem[] tArrayStripItem = contextMenu.Items.Find(menuItemName,false);

			if (tArrayStripItem.Length>0)
			{
				thisMenu = tArrayStripItem[0] as RrxUiMenuItem;
			}

			if (thisMenu==null)
			{
				thisMenu = new RrxUiMenuItem(callBackObject);
			}
			if (thisMenu != null)
			{
				thisMenu.Text = menuItemName;
				thisMenu.Name = menuItemName;
				if (image != null)
					thisMenu.Image = image;
				contextMenu.Items.Add(thisMenu);
				RrxUiMenuItem newSubMenu = new RrxUiMenuItem(callBackObject);
				if (newSubMenu != null)
				{
					newSubMenu.Text = subMenuItemName;
					newSubMenu.Name = subMenuItemName;
					newSubMenu.MenuItemId = menuItemId;
					if (subImage != null)
						newSubMenu.Image = subImage;
					thisMenu.DropDownItems.Add(newSubMenu);
				}
			}
		}
	}


	public MenuItems MenuItemId
	{
		get
		{
			return mMenuItemId;
		}
		set
		{
			mMenuItemId = value;
		}
	}
}
}
