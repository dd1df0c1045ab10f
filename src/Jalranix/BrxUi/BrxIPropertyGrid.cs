/*
 * Defines what property objects need from a property grid: the cell behind a property, edit
 * commit, row rebuild, row selection and control over event notifications.
 */
using System.Windows.Forms;

using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxUi
{
    public interface BrxIPropertyGrid
    {
        DataGridViewCell getCell(BrxPropertyBase property_);
        bool isCurrentCellDirty();
        bool commitEdit(DataGridViewDataErrorContexts context);
        void eventTextButtonClicked(object  sender, System.EventArgs  e);

        ResultStatus recreateRow(BrxPropertyBase property_);

        /// <summary>
        /// Paired with restoreEventNotifications; getEventNotificationsStatus and
        /// setEventNotificationsStatus read and write a notification flag directly.
        /// </summary>
        void suspendEventNotifications();
        void restoreEventNotifications();

        bool getEventNotificationsStatus();
        void setEventNotificationsStatus(bool newState); 
        void cellValueChanged(BrxPropertyBase property_, object value, bool initialValue);

        /// <summary>
        /// The ref parameter lets an implementation replace the caller's array, not only fill it.
        /// </summary>
        ResultStatus getSelectedRows(ref BrxIntSortedArray selRows);

        GridType getGridType();
        BrxPropertyArrayArray getPropertyArrayArray();
        string getRowDisplayName(int rowIndex);
    }
}
