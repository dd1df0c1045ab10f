/*
 * An image property that is not sortable and does not edit its value itself. validate ignores the
 * incoming value and only raises a kPropertyModified event on the editor reached through its
 * parent array, and setValueToControl does nothing. The image reaches the control once, when
 * connectToControl calls the base setValueToControl directly.
 */
namespace Jalranix.RrxData.RrxProperties
{
    using Jalranix.RrxEnums;
    using System.Windows.Forms;

    public class RrxPropertyImage : RrxPropertyBase
    {
        public RrxPropertyImage()
        {
            this.mbSortable = false;
        }

        /// <summary>
        /// mParent, its Parent and that Parent's DataPropertyEditor must all exist, or
        /// kNullReference is returned. Otherwise the event is raised with the control and this
        /// property, and kOk is returned whatever the handler did.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            object temp = null;
            RrxPropertyArray parent = base.mParent;
            if (parent == null)
            {
                return ResultStatus.kNullReference;
            }
            if (parent.Parent == null)
            {
                return ResultStatus.kNullReference;
            }
            if (base.mParent.Parent.DataPropertyEditor == null)
            {
                return ResultStatus.kNullReference;
            }
            temp = null;
            Control control = base.mControl;
            base.mParent.Parent.DataPropertyEditor.onPropertyEvent(control, this, PropertyEvent.kPropertyModified, ref temp);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Calls the base setValueToControl because this class's override does nothing. Unlike the
        /// other property types, the connection status is checked before the value.
        /// </summary>
        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus status = base.connectToControl(control);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if (this.Value == null)
            {
                return ResultStatus.kNullReference;
            }
            status = base.setValueToControl(this.Value.ValueCurrent);
            return status;
        }

        /// <summary>
        /// Does nothing and reports success, so only connectToControl puts the image into the
        /// control.
        /// </summary>
        public override ResultStatus setValueToControl(object value)
        {
            return ResultStatus.kOk;
        }

        public static RrxPropertyImage createProperty(string name, RrxPropertyArray properties, int index)
        {
            if (name == null)
            {
                return null;
            }
            if (properties == null)
            {
                return null;
            }
            RrxPropertyImage property = properties.get(name) as RrxPropertyImage;
            if (property == null)
            {
                property = new RrxPropertyImage();
                if (property == null)
                {
                    return null;
                }
                property.msName = name;
                property.mnIndex = index;
                property.msControlName = name;
                properties.add(property);
            }
            return property;
        }

        /// <summary>
        /// A modified value is copied to value even when it is null; in that case kNullReference is
        /// returned with value set to null. An unmodified one gives kNotModified and leaves value
        /// unchanged.
        /// </summary>
        public static ResultStatus getPropertyValue(ref object value, string name, RrxPropertyArray properties)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxPropertyImage image = properties.get(name) as RrxPropertyImage;
            if (image == null)
            {
                return ResultStatus.kNullReference;
            }
            if ((image.Value != null) && image.Value[PropertyStatus.kModified])
            {
                object current = image.Value.ValueCurrent;
                value = current;
                if (current != null)
                {
                    return ResultStatus.kOk;
                }
                return ResultStatus.kNullReference;
            }
            return ResultStatus.kNotModified;
        }
    }
}
