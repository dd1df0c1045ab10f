/*
 * A check-box property that also holds a button caption (default "...") and a width.
 * createProperty reuses a same-named entry in the RrxPropertyArray or adds a new one. validate and
 * connectToControl keep the control showing the current value, and getPropertyValue hands back the
 * bool only once the value is marked modified.
 */
namespace Jalranix.RrxData.RrxProperties
{
    using Jalranix.RrxEnums;
    using System;
    using System.Windows.Forms;

    public class RrxPropertyCheckBoxButton : RrxPropertyCheckBox
    {
        protected string msButtonText;
        protected int mnButtonWidth;

        public RrxPropertyCheckBoxButton()
        {
            this.msButtonText = "...";
            this.mnButtonWidth = 0x17;
        }

        /// <summary>
        /// The modified flag is read before base.validate runs. If the value was not yet modified
        /// and its initial value is a multiple-value marker, the current value is pushed back into
        /// the control. In that case the status from that push replaces the one from base.validate.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            ResultStatus status;
            RrxPropertyValue propertyValue;
            bool modified;
            base.CompareTo(value, 1);
            propertyValue = base.Value;
            if (propertyValue == null)
            {
                return ResultStatus.kNullReference;
            }
            modified = propertyValue[PropertyStatus.kModified];
            status = base.validate(value);
            if (!modified && RrxPropertyValue.isValueMultiple(propertyValue.ValueInitial))
            {
                status = this.setValueToControl(propertyValue.ValueCurrent);
            }
            return status;
        }

        /// <summary>
        /// The check box cell with its button, from the UI factory.
        /// </summary>
        public override DataGridViewCell createDataGridViewCell()
        {
            return Jalranix.RrxDataManagers.RrxDbFactory.instanceDb().createRrxUiCheckBoxButtonCell();
        }

        /// <summary>
        /// The base connection runs first. A missing value is reported ahead of a failed connection
        /// status, and on success the control is loaded with the current value.
        /// </summary>
        public override ResultStatus connectToControl(Control control)
        {
            RrxPropertyValue propertyValue;
            ResultStatus status = base.connectToControl(control);
            propertyValue = base.Value;
            if (propertyValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            return this.setValueToControl(propertyValue.ValueCurrent);
        }

        public override ResultStatus setValueToControl(object value)
        {
            return base.setValueToControl(value);
        }

        /// <summary>
        /// Reports success without touching the cell or the event arguments.
        /// </summary>
        public override ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns the existing entry for name when it is already an RrxPropertyCheckBoxButton,
        /// leaving its index, button text and multi-edit flag as they were. Otherwise a new
        /// instance takes name as both its property and control name and is added to properties.
        /// Any null argument gives null.
        /// </summary>
        public static RrxPropertyCheckBoxButton createProperty(string name, RrxPropertyArray properties, int index, string buttonText, bool multiEdit)
        {
            if (name == null)
            {
                return null;
            }
            if (properties == null)
            {
                return null;
            }
            if (buttonText == null)
            {
                return null;
            }
            RrxPropertyCheckBoxButton button = properties.get(name) as RrxPropertyCheckBoxButton;
            if (button == null)
            {
                button = new RrxPropertyCheckBoxButton();
                if (button == null)
                {
                    return null;
                }
                button.msName = name;
                button.mnIndex = index;
                button.msControlName = name;
                button.msButtonText = buttonText;
                button.mbMultiEdit = multiEdit;
                properties.add(button);
            }
            return button;
        }

        /// <summary>
        /// Writes through the pointer only when the value is marked modified. It unboxes
        /// ValueCurrent as a bool, which throws InvalidCastException if another type is stored.
        /// Otherwise *value is left unchanged and kNotModified is returned.
        /// </summary>
        public static unsafe ResultStatus getPropertyValue(bool* value, string name, RrxPropertyArray properties)
        {
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            RrxPropertyCheckBoxButton button = properties.get(name) as RrxPropertyCheckBoxButton;
            if (button == null)
            {
                return ResultStatus.kNullReference;
            }
            if ((button.Value != null) && button.Value[PropertyStatus.kModified])
            {
                *value = (bool) button.Value.ValueCurrent;
                return ResultStatus.kOk;
            }
            return ResultStatus.kNotModified;
        }

        public string ButtonText
        {
            get
            {
                return this.msButtonText;
            }
            set
            {
                this.msButtonText = value;
            }
        }

        public int ButtonWidth
        {
            get
            {
                return this.mnButtonWidth;
            }
            set
            {
                this.mnButtonWidth = value;
            }
        }
    }
}
