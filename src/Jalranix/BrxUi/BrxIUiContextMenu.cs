/*
 * Declares a handler that receives the value of a clicked context-menu item.
 */
using Jalranix.BrxEnums;

namespace Jalranix.BrxUi
{
   public interface BrxIUiContextMenu
   {
      void OnMenuItemClick(MenuItems value);
   }
}
