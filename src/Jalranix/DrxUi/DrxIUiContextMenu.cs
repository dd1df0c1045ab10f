/*
 * Receives the MenuItems value of a context menu entry the user clicked.
 */
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
	public interface DrxIUiContextMenu
	{
		void OnMenuItemClick(MenuItems value);
	}
}
