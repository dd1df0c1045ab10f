using System;
using System.Windows.Forms;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
	/// <summary>
	/// Grid operations that property objects use to reach their cell, their row and the edit state.
	/// </summary>
	public interface DrxIPropertyGrid
	{
		DataGridViewCell getCell(DrxPropertyBase property_);

		bool isCurrentCellDirty();

		bool commitEdit(DataGridViewDataErrorContexts context);

		void eventTextButtonClicked(object sender, EventArgs e);

		ResultStatus recreateRow(DrxPropertyBase property_);

		/// <summary>
		/// Call in pairs with restoreEventNotifications so programmatic changes do not raise edit
		/// events.
		/// </summary>
		void suspendEventNotifications();

		void restoreEventNotifications();

		bool getEventNotificationsStatus();

		void setEventNotificationsStatus(bool newState);

		/// <summary>
		/// initialValue marks a value set while filling the grid rather than a user edit.
		/// </summary>
		void cellValueChanged(DrxPropertyBase property_, object value, bool initialValue);
	}
}
