/*
 * Declares the contracts for data edited in a property dialog. The data side builds its
 * properties, moves values into and out of the dialog and reacts to each edit. The editor side
 * supplies the current data, subdialogs, control events and backup values. A validator turns a raw
 * value into an interpreted one.
 */
namespace Jalranix.BrxData.BrxProperties
{
    using System.Windows.Forms;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;

    public interface BrxIDataProperties : BrxIData
    {
        /// <summary>
        /// The new members hide same-signature ones from BrxIData and IComparable: one implicit
        /// public method satisfies both, but explicit implementations must be written once per
        /// interface.
        /// </summary>
        new int CompareTo(object obj, int context);
        new int CompareTo(object obj);
        new object getDataId(int context);
        new object createNew(NewDataType newDataType);
        new void copyFrom(object obj, int context);
        ResultStatus createProperties(BrxPropertiesContext context);
        ResultStatus setDataToDialog(BrxPropertiesContext context);
        ResultStatus getDataFromDialog(BrxPropertiesContext context);
        ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context);
        ResultStatus highlight(object obj);
    }

    public interface BrxIDataPropertiesEditor
    {
        ResultStatus getCurrentData(ref BrxIDataProperties data);
        ResultStatus startSubdialog(object value);
        ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result);
        ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr);
        BrxIntInfoSortedArray getPropertyValueBackupArray();
    }

    public interface BrxIDataValidation
    {
        ResultStatus validate(object value, BrxPropertyBase property, BrxPropertiesContext context, ref object interpretedValue);
    }
}
