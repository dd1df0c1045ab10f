/*
 * Contracts between editable data objects and the property dialog that edits them. A data item
 * builds its property rows, pushes values into the dialog, reads them back and reacts to single
 * edits, each reporting a ResultStatus. An editor supplies the current item, sub-dialogs, control
 * events and child arrays, and a validator turns a raw entry into an interpreted value.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData.RrxProperties
{
    public interface RrxIDataProperties : RrxIData, RrxIHighlight
    {
        /// <summary>
        /// These new members hide the same-signature members of RrxIData and RrxIHighlight, so one
        /// public method in an implementing class satisfies both declarations.
        /// </summary>
        new int CompareTo(object obj, int context);

        int CompareTo(object obj);

        new object getDataId(int context);

        new object createNew();

        new void copyFrom(object obj, int context);

        ResultStatus createProperties(RrxPropertyArrayArray properties);

        /// <summary>
        /// The bool is marshaled as a single byte, so callers across an unmanaged boundary see a
        /// one-byte value.
        /// </summary>
        ResultStatus setDataToDialog(RrxPropertyArrayArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd);

        ResultStatus getDataFromDialog(RrxPropertyArrayArray properties);

        ResultStatus onPropertyModified(RrxPropertyBase propertyModified);

        new ResultStatus highlight(object obj);
    }

    public interface RrxIHighlight
    {
        ResultStatus highlight(object obj);
    }

    public interface RrxIDataPropertiesEditor
    {
        ResultStatus getCurrentData(ref RrxIDataProperties data);

        ResultStatus startSubdialog(object value);

        ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result);

        ResultStatus getSubDataArray(RrxIDataProperties data, ref RrxArray dataArr);
    }

    public interface RrxIDataValidation
    {
        ResultStatus validate(object value, ref object interpretedValue);
    }
}
