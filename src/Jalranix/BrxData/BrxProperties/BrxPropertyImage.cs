/*
 * A grid property holding an image value, marked as not sortable. createProperty finds or adds it
 * by name in a property array. connectToControl binds the control and then writes the current
 * value through the base setter, since this class's own setValueToControl override does nothing.
 * validate reports a modified event to the editor reached through the parent's parent, and
 * getPropertyValue returns the value only after it has been marked modified.
 */
using System;
using System.Windows.Forms;

using Jalranix.BrxEnums;

namespace Jalranix.BrxData.BrxProperties
{
  public class BrxPropertyImage : BrxPropertyBase
  {
    public BrxPropertyImage()
      : base()
    {
      this.mbSortable = false;
    }

    /// <summary>
    /// The value and context are not examined. The result is kNullReference when the parent, its
    /// parent or the editor is missing, otherwise kOk whatever the handler does.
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
      // Anything the handler writes into newData is discarded.
      object newData = null;
      mParent.Parent.DataPropertyEditor.onPropertyEvent(mControl, this,
               PropertyEvent.kPropertyModified, ref newData);
      return ResultStatus.kOk;
    }

    public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
    {
      ResultStatus rs = base.connectToControl(control, context);
      if (ResultStatus.kOk != rs)
        return rs;
      // With no Value the control stays bound but receives nothing, and the caller gets
      // kNullReference.
      if (Value == null)
        return ResultStatus.kNullReference;

      // The base setter is called directly, because the override below would drop the value.
      rs = base.setValueToControl(Value.ValueCurrent, context);
      GC.KeepAlive(this);
      return rs;
    }

    /// <summary>
    /// Kept empty so value pushes after connection do not reach the control; connectToControl
    /// bypasses it.
    /// </summary>
    public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
    {
      return ResultStatus.kOk;
    }


    public static BrxPropertyImage createProperty(string name, BrxPropertyArray properties, int index)
    {
      if (name == null)
        return null;

      if (properties == null)
        return null;

      // A name that already maps to an image property returns that property unchanged, and index
      // is then ignored.
      BrxPropertyImage p = properties.get(name) as BrxPropertyImage;
      if (p == null)
      {
        p = new BrxPropertyImage();
        if (p == null)
          return null;
        p.msName = name;
        p.mnIndex = index;
        p.msControlName = name;
        properties.add(p);
      }
      return p;
    }

    /// <summary>
    /// value is written only when the property is marked modified; a null current value then yields
    /// kInvalidData.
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

      BrxPropertyImage p = properties.get(name) as BrxPropertyImage;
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

    /// <summary>
    /// The empty try leaves only the finally, which passes the disposing flag on to the base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
      else
        base.Dispose(false);
    }
  }
}
