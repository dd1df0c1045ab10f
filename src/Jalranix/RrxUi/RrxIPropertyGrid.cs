/*
 * Contract for a WinForms property grid whose rows are RrxPropertyBase objects: it maps a property
 * to its DataGridViewCell, commits or rebuilds rows, pushes changed values and controls whether
 * change events are raised. Bool members are marshaled as one byte for unmanaged callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
    public interface RrxIPropertyGrid
    {
        DataGridViewCell getCell(RrxPropertyBase property_);

        [return: MarshalAs(UnmanagedType.U1)]
        bool isCurrentCellDirty();

        /// <summary>
        /// The context is a DataGridViewDataErrorContexts flags value, so several contexts can be
        /// passed at once.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool commitEdit(DataGridViewDataErrorContexts context);

        /// <summary>
        /// Has the EventHandler signature, so it can be attached directly to a button Click event.
        /// </summary>
        void eventTextButtonClicked(object sender, EventArgs e);

        ResultStatus recreateRow(RrxPropertyBase property_);

        void suspendEventNotifications();

        void restoreEventNotifications();

        [return: MarshalAs(UnmanagedType.U1)]
        bool getEventNotificationsStatus();

        /// <summary>
        /// Sets the notification flag directly, so a caller can store the result of
        /// getEventNotificationsStatus and put it back later.
        /// </summary>
        void setEventNotificationsStatus([MarshalAs(UnmanagedType.U1)] bool newState);

        void cellValueChanged(RrxPropertyBase property_, object value, [MarshalAs(UnmanagedType.U1)] bool initialValue);
    }
}
