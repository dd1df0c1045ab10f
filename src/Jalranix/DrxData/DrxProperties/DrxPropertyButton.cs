/*
 * Models a grid property shown as a button with a caption. createProperty fetches or adds it by
 * name in a property array, and connectToControl puts the caption on the control once. validate
 * does not check the value; it forwards a modified event to the data property editor reached
 * through the parent chain.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties;

public class DrxPropertyButton : DrxPropertyBase
{
    /// <summary>
    /// Caption shown when the stored value is not a string; it is set at creation and through Text.
    /// </summary>
    protected string msText;

    /// <summary>
    /// Button rows are unsortable and centre their cell content. If a step throws before the flag
    /// is set, the finally block disposes the base part of the half-built object.
    /// </summary>
    public DrxPropertyButton()
    {
        var finalized = false;
        try
        {
            msText = string.Empty;
            mbSortable = false;
            mGridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
            finalized = true;
        }
        finally
        {
            if (!finalized)
            {
                base.Dispose(true);
            }
        }
    }

    private void es()
    {
    }

    /// <summary>
    /// The value argument is ignored. Validation succeeds when the parent, its parent and that
    /// one's DataPropertyEditor all exist, and then raises kPropertyModified with this property and
    /// its bound control. Any missing link returns kNullReference and raises no event.
    /// </summary>
    public override ResultStatus validate(object value)
    {
        object eventArgs = null;
        var prop = mParent;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        if (prop.Parent == null)
        {
            GC.KeepAlive(this);
            return ResultStatus.kNullReference;
        }
        if (mParent.Parent.DataPropertyEditor == null)
        {
            GC.KeepAlive(this);
            return ResultStatus.kNullReference;
        }

        eventArgs = null;
        var ctrl = mControl;
        mParent.Parent.DataPropertyEditor.onPropertyEvent(ctrl, this, PropertyEvent.kPropertyModified, ref eventArgs);
        return ResultStatus.kOk;
    }

    public override ResultStatus connectToControl(Control control)
    {
        var status = base.connectToControl(control);
        if (status != ResultStatus.kOk)
        {
            return status;
        }
        // Calls the base setter directly because this class's own override is a no-op. A string
        // ValueCurrent is shown; any other or missing value shows msText instead, so a stored 5
        // shows the caption.
        var value = Value;
        if (value != null && value.ValueCurrent != null && value.ValueCurrent.GetType() == typeof(string))
        {
            status = base.setValueToControl(value.ValueCurrent);
        }
        else
        {
            status = base.setValueToControl(msText);
        }
        return status;
    }

    /// <summary>
    /// A no-op returning kOk, so later value pushes leave the caption set on connection as it is.
    /// </summary>
    public override ResultStatus setValueToControl(object value)
    {
        return ResultStatus.kOk;
    }

    public static DrxPropertyButton createProperty(string name, DrxPropertyArray properties, int index, string text)
    {
        if (name == null)
        {
            return null;
        }
        if (properties == null)
        {
            return null;
        }
        if (text == null)
        {
            return null;
        }

        // An existing button of this name is reused with its caption unchanged. A same-named
        // property of another type fails the cast, and a new button is added.
        var prop = properties.get(name) as DrxPropertyButton;
        if (prop == null)
        {
            prop = new DrxPropertyButton();
            if (prop == null)
            {
                return null;
            }
            prop.msName = name;
            prop.mnIndex = index;
            prop.msControlName = name;
            prop.msText = text;
            properties.add(prop);
        }
        return prop;
    }

    public static ResultStatus getPropertyValue(ref object value, string name, DrxPropertyArray properties)
    {
        if (name == null)
        {
            return ResultStatus.kNullReference;
        }
        if (properties == null)
        {
            return ResultStatus.kNullReference;
        }
        var prop = properties.get(name) as DrxPropertyButton;
        if (prop == null)
        {
            return ResultStatus.kNullReference;
        }
        // Returns kNotModified unless the modified flag is set. A modified but null value gives
        // kNullReference, and value is then null.
        if (prop.Value != null && prop.Value[PropertyStatus.kModified])
        {
            value = prop.Value.ValueCurrent;
            if (value != null)
            {
                return ResultStatus.kOk;
            }
            return ResultStatus.kNullReference;
        }
        return ResultStatus.kNotModified;
    }

    public string Text
    {
        get
        {
            return msText;
        }
        set
        {
            msText = value;
        }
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
