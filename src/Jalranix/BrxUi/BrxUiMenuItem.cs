using Jalranix.BrxEnums;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{ 
   public class BrxUiMenuItem : ToolStripMenuItem
   {
      protected MenuItems mMenuItemId;
      protected BrxIUiContextMenu mContextMenuCallBack;

      /// <summary>
      /// If construction fails, the base part is disposed so the partially built item does not stay
      /// alive.
      /// </summary>
      public BrxUiMenuItem(BrxIUiContextMenu callBackObject)
      {
         bool contructed = false;
         try
         {
            mContextMenuCallBack = callBackObject;
            // if we're here, then we're allocated without exception
            mMenuItemId = MenuItems.kInvalid;
            contructed = true;
         }
         finally
         {
            if (!contructed)
            {
               base.Dispose(true);
            }
         }
      }
      
      public BrxUiMenuItem()
      {
         bool contructed = false;
         try
         {
            mContextMenuCallBack = null;
            // if we're here, then we're allocated without exception
            mMenuItemId = MenuItems.kInvalid;
            contructed = true;
         }
         finally
         {
            if (!contructed)
            {
               base.Dispose(true);
            }
         }
      }
      
      /// <summary>
      /// Nothing is added if the menu, the callback or the name is null. The name is used as both
      /// the text and the Name, so later calls can look the item up by Find.
      /// </summary>
      public static void addMenuItem(ContextMenuStrip contextMenu,
                                        BrxIUiContextMenu callBackObject,
                                        string menuItemName,
                                        MenuItems menuItemId,
                                        [MarshalAs(UnmanagedType.U1)] bool enabled,
                                        Image image)
      {
         if (contextMenu != null
             && callBackObject != null
             && menuItemName != null)
         {
            BrxUiMenuItem menuItem = new BrxUiMenuItem(callBackObject);
            if (menuItem != null)
            {
               // Set the text shown in the menu
               menuItem.Text = menuItemName;
               menuItem.Name = menuItemName;
               // The menu item id will be sent to the callback object
               menuItem.MenuItemId = menuItemId;
               menuItem.Enabled = enabled;

               if (image != null)
               {
                  menuItem.Image = image;
               }

               contextMenu.Items.Add(menuItem);
            }
         }
      }
      public static void addMenuItem(ContextMenuStrip contextMenu,
                                        BrxIUiContextMenu callBackObject,
                                        string menuItemName,
                                        MenuItems menuItemId,
                                        Image image)
      {
         addMenuItem(contextMenu, callBackObject, menuItemName, menuItemId, true, image);
      }
      public static void addMenuItemSeparator(ContextMenuStrip contextMenu)
      {
         if (contextMenu != null)
         {
            // Add separator
            var separator = new ToolStripSeparator();
            contextMenu.Items.Add(separator);
         }
      }

      //
      // Adds a toplevel menu item with a submenu item separator, customizable by the callbacks.
      // Do not set the menuItemId, use this as a header with no MenuItemId
      //
      public static void addSubMenuItemSeparator(ContextMenuStrip contextMenu,
                                                       string menuItemName)
      {
         if (contextMenu != null
             && menuItemName != null)
         {
            BrxUiMenuItem parentMenu = null;
            // Find searches only the top-level items. A top-level item with this name that is not
            // a BrxUiMenuItem counts as missing, so a second item with the same name is added.
            var menuItems = contextMenu.Items.Find(menuItemName, false);
            if (menuItems.Length > 0)
            {
               parentMenu = menuItems[0] as BrxUiMenuItem;
            }

            // if the parent item does not exist, add it without menu id and no call back object
            if (parentMenu == null)
            {
               // A header created here has no callback and keeps the kInvalid id.
               parentMenu = new BrxUiMenuItem(null);
               parentMenu.Text = menuItemName;
               parentMenu.Name = menuItemName;
               contextMenu.Items.Add(parentMenu);
            }

            if (parentMenu != null)
            {
               // Add separator
               var separator = new ToolStripSeparator();
               parentMenu.DropDownItems.Add(separator);
            }
         }
      }

      //
      // Adds a toplevel menu item with submenu customizable by the callbacks
      //
      public static void addSubMenuItem(ContextMenuStrip contextMenu,
                                          BrxIUiContextMenu callBackObject,
                                          string menuItemName,
                                          string subMenuItemName,
                                          MenuItems menuItemId)
      {
         if (contextMenu != null
             && callBackObject != null
             && menuItemName != null)
         {
            BrxUiMenuItem parentMenu = null;
            // Sub-items that share a menu name are grouped under the first top-level item with
            // that name. Its MenuItemId stays kInvalid.
            var menuItems = contextMenu.Items.Find(menuItemName, false);
            if (menuItems.Length > 0)
            {
               parentMenu = menuItems[0] as BrxUiMenuItem;
            }
            
            // if the parent item does not exist, add it without menu id
            if (parentMenu == null)
            {
               parentMenu = new BrxUiMenuItem(callBackObject);
               parentMenu.Text = menuItemName;
               parentMenu.Name = menuItemName;
               contextMenu.Items.Add(parentMenu);
            }

            if (parentMenu != null)
            {
               var subItem = new BrxUiMenuItem(callBackObject);
               // The sub-item name is not checked for null; only the parent menu name is.
               if(subItem != null)
               {            
                  // Set the text shown in the menu
                  subItem.Text = subMenuItemName;
                  subItem.Name = subMenuItemName;
                  subItem.MenuItemId = menuItemId;

                  parentMenu.DropDownItems.Add(subItem);
               }
            }
         }
      }

      /// <summary>
      /// A click hands the item's id to the callback object; header items (no id) do nothing.
      /// </summary>
      protected override void OnClick(System.EventArgs e)
      {
         base.OnClick(e);
         if (mContextMenuCallBack != null && mMenuItemId != MenuItems.kInvalid)
         {
            mContextMenuCallBack.OnMenuItemClick(mMenuItemId);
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
