/*
 * Declares the callback a context menu uses to report which menu item was clicked.
 */
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi;

public interface RrxIUiContextMenu
{
    void OnMenuItemClick(MenuItems value);
}
