/*
 * Contract for a grid that shows DrxPropertyBase objects in DataGridView cells. It maps a property
 * to its cell and can rebuild its row. It reports and commits pending edits and forwards value
 * changes. Callers can also switch edit event notifications off and on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUi
{
    public interface DrxIPropertyGrid
    {
        DataGridViewCell getCell(DrxPropertyBase property_);

        /// <summary>
        /// The bool results and arguments of this interface are marshalled as one-byte values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool isCurrentCellDirty();

        [return: MarshalAs(UnmanagedType.U1)]
        bool commitEdit(DataGridViewDataErrorContexts context);

        void eventTextButtonClicked(object sender, EventArgs e);

        ResultStatus recreateRow(DrxPropertyBase property_);

        /// <summary>
        /// Call in pairs with restoreEventNotifications so changes made in code raise no edit
        /// events.
        /// </summary>
        void suspendEventNotifications();

        void restoreEventNotifications();

        [return: MarshalAs(UnmanagedType.U1)]
        bool getEventNotificationsStatus();

        void setEventNotificationsStatus([MarshalAs(UnmanagedType.U1)] bool newState);

        void cellValueChanged(DrxPropertyBase property_, object value, [MarshalAs(UnmanagedType.U1)] bool initialValue);
    }
}
