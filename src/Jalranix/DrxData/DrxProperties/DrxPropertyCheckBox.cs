/*
 * Models a grid property edited as a check box holding a bool. Any value headed for validation or
 * for the control must be a bool, or the result is kInvalidInput. connectToControl shows the
 * current value after the base connects, and getPropertyValue reads the bool back and reports
 * whether it was modified.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties;

public class DrxPropertyCheckBox : DrxPropertyBase
{
    public DrxPropertyCheckBox()
        : base()
    {
    }

    private void et()
    {
    }

    /// <summary>
    /// Rejects null with kNullReference and any non-bool with kInvalidInput, and treats
    /// ValueCurrent as a bool. Base validation runs only when the new value differs from the stored
    /// one: passing true while true is stored returns kOk without calling the base.
    /// </summary>
    public override ResultStatus validate(object value)
    {
        var status = ResultStatus.kOk;
        if (Value == null)
        {
            return ResultStatus.kNullReference;
        }
        if (value == null)
        {
            return ResultStatus.kNullReference;
        }
        if (value.GetType() != typeof(bool))
        {
            GC.KeepAlive(this);
            return ResultStatus.kInvalidInput;
        }

        var current = (bool)value;
        var prev = (bool)Value.ValueCurrent;
        if (prev != current)
        {
            status = base.validate(value);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
        }
        return status;
    }

    public override ResultStatus connectToControl(Control control)
    {
        // The base connects first. A missing Value is reported as kNullReference before the base
        // status is checked, and the current value is then pushed through the bool-checking
        // setter.
        var status = base.connectToControl(control);
        var value = Value;
        if (value == null)
        {
            return ResultStatus.kNullReference;
        }
        if (status != ResultStatus.kOk)
        {
            return status;
        }
        status = setValueToControl(value.ValueCurrent);
        GC.KeepAlive(this);
        return status;
    }

    /// <summary>
    /// The grid shows the value in a check box cell: the property list view takes a checkbox's
    /// value only from one.
    /// </summary>
    public override DataGridViewCell createDataGridViewCell()
    {
        return new DataGridViewCheckBoxCell();
    }

    /// <summary>
    /// Only bool values reach the base setter; null and other types stop here.
    /// </summary>
    public override ResultStatus setValueToControl(object value)
    {
        if (value == null)
        {
            return ResultStatus.kNullReference;
        }
        if (value.GetType() != typeof(bool))
        {
            GC.KeepAlive(this);
            return ResultStatus.kInvalidInput;
        }
        return base.setValueToControl(value);
    }

    /// <summary>
    /// Reuses an existing check box of the same name untouched, multiEdit included. Otherwise it
    /// adds a new one with name, control name, index and the multiEdit flag. A null name or array
    /// yields null.
    /// </summary>
    public static DrxPropertyCheckBox createProperty(string name, DrxPropertyArray properties, int index, [MarshalAs(UnmanagedType.U1)]
    bool multiEdit)
    {
        if (name == null)
        {
            return null;
        }
        if (properties == null)
        {
            return null;
        }

        var prop = properties.get(name) as DrxPropertyCheckBox;
        if (prop == null)
        {
            prop = new DrxPropertyCheckBox();
            if (prop == null)
            {
                return null;
            }
            prop.msName = name;
            prop.mnIndex = index;
            prop.msControlName = name;
            prop.mbMultiEdit = multiEdit;
            properties.add(prop);
        }
        return prop;
    }

    public static ResultStatus getPropertyValue(ref bool value, string name, DrxPropertyArray properties)
    {
        if (name == null)
        {
            return ResultStatus.kNullReference;
        }
        if (properties == null)
        {
            return ResultStatus.kNullReference;
        }
        var prop = properties.get(name) as DrxPropertyCheckBox;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        // value is written before the modified check, so a kNotModified result still hands back
        // the current bool.
        value = (bool)prop.Value.ValueCurrent;
        if (prop.Value != null && prop.Value[PropertyStatus.kModified])
        {
            return ResultStatus.kOk;
        }

        return ResultStatus.kNotModified;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)]
    bool disposing)
    {
        if (disposing)
        {
            base.Dispose(true);
        }
        else
        {
            base.Dispose(false);
        }
    }
}
