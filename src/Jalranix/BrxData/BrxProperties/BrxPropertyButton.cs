/*
 * A grid property shown as a button: it is not sortable, its cell is centred, and its caption is
 * the current value when that value is a string, otherwise the text given at creation.
 * createProperty finds or adds the property by name in a property array. connectToControl binds
 * the control and writes the caption through the base setter, because this class's own
 * setValueToControl does nothing. validate passes a modified event to the editor reached through
 * the parent's parent, and getPropertyValue reads the value back only once it is marked modified.
 */
using System;
using System.Windows.Forms;

using Jalranix.BrxEnums;

namespace Jalranix.BrxData.BrxProperties
{
  public class BrxPropertyButton : BrxPropertyBase
  {
    /// <summary>
    /// Fallback caption, set by createProperty or Text and shown whenever the current value is not
    /// a string.
    /// </summary>
    protected string msText;

    public BrxPropertyButton()
      : base()
    {
      this.msText = String.Empty;
      this.mbSortable = false;
      this.mGridCellAlignment = DataGridViewContentAlignment.MiddleCenter;
    }

    /// <summary>
    /// The value and context are ignored; the call only reports a change. It returns kNullReference
    /// when the parent, its parent or the editor is missing, and kOk otherwise, whatever the
    /// handler does.
    /// </summary>
    public override Jalranix.BrxEnums.ResultStatus validate(object value, BrxPropertiesContext context)
    {
      Jalranix.BrxEnums.ResultStatus rs = ResultStatus.kNullReference;
      if (null == mParent)
        return rs;
      if (null == mParent.Parent)
      {
        GC.KeepAlive(this);
        return rs;
      }
      if (null == mParent.Parent.DataPropertyEditor)
      {
        GC.KeepAlive(this);
        return rs;
      }
      object newData = null;
      // newData starts null and is passed by ref, but anything the handler puts in it is not used
      // here.
      mParent.Parent.DataPropertyEditor.onPropertyEvent(mControl, this,
               PropertyEvent.kPropertyModified, ref newData);
      return ResultStatus.kOk;
    }

    public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
    {
      ResultStatus rs = base.connectToControl(control, context);
      if (ResultStatus.kOk != rs)
        return rs;

      BrxPropertyValue data = Value;

      // The check is for the exact type string, so any other value, or no value, falls through to
      // the fallback caption.
      if (((data != null) && (data.ValueCurrent != null))
        && (data.ValueCurrent.GetType() == typeof(string)))
      {
        return base.setValueToControl(data.ValueCurrent, context);
      }

      // For example, with msText "Edit" and a current value of 5, the button shows "Edit".
      return base.setValueToControl(msText, context);
    }

    /// <summary>
    /// A no-op, so later value pushes leave the caption alone; only the base call in
    /// connectToControl writes to the control.
    /// </summary>
    public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
    {
      return ResultStatus.kOk;
    }

    public static BrxPropertyButton createProperty(string name, BrxPropertyArray properties, int index, string text)
    {
      if (name == null)
        return null;

      if (properties == null)
        return null;

      if (text == null)
        return null;

      // An existing button with this name is returned as is, so the index and text arguments apply
      // only when a new property is made.
      BrxPropertyButton p = properties.get(name) as BrxPropertyButton;
      if (p == null)
      {
        p = new BrxPropertyButton();
        if (p == null)
          return null;
        p.msName = name;
        p.mnIndex = index;
        p.msControlName = name;
        p.msText = text;
        properties.add(p);
      }
      return p;
    }

    /// <summary>
    /// value is written only on kOk or kInvalidData; an unmodified property yields kNotModified
    /// and leaves value untouched.
    /// </summary>
    public static Jalranix.BrxEnums.ResultStatus getPropertyValue(
              ref object value,
              string name,
              BrxPropertyArray properties)
    {
      if (name == null)
        return Jalranix.BrxEnums.ResultStatus.kNullReference;

      if (properties == null)
        return Jalranix.BrxEnums.ResultStatus.kNullReference;

      BrxPropertyButton p = properties.get(name) as BrxPropertyButton;
      if (p == null)
        return Jalranix.BrxEnums.ResultStatus.kNullReference;

      if ((p.Value != null) && (p.Value[BrxEnums.PropertyStatus.kModified]))
      {
        object data = p.Value.ValueCurrent;
        value = data;
        return (data == null) ? BrxEnums.ResultStatus.kInvalidData : BrxEnums.ResultStatus.kOk;
      }

      return BrxEnums.ResultStatus.kNotModified;
    }

    public string Text
    {
      get { return msText; }
      set { msText = value; }
    }

    /// <summary>
    /// The empty try block leaves only the finally, which passes the disposing flag on to the base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
  }
}
