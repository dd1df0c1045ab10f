using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Text property.
    /// </summary>
    public class DrxPropertyString : DrxPropertyBase
    {
        /// <summary>
        /// Validates a new text against the validators. On failure the last valid value goes back
        /// into the control; a text equal to the current one is accepted without marking the
        /// property modified.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            string newValue = value as string;
            DrxPropertyValue prvPropValue = Value;
            object input = null;
            if (prvPropValue == null || newValue == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = mValidationArray.validate(newValue, ref input);
            if (status != ResultStatus.kOk)
            {
                setValueToControl(prvPropValue.ValueCurrent);
                return status;
            }
            string prvValue = prvPropValue.ValueCurrent as string;
            if (prvValue == null)
            {
                return ResultStatus.kParameterNotInitialized;
            }
            if (string.CompareOrdinal(prvValue, newValue) != 0)
            {
                status = base.validate(newValue);
            }
            return status;
        }

        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus status = base.connectToControl(control);
            DrxPropertyValue value = Value;
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            return setValueToControl(value.ValueCurrent);
        }

        /// <summary>
        /// Only texts are written to the control.
        /// </summary>
        public override ResultStatus setValueToControl(object value)
        {
            string text = value as string;
            if (text == null || mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            return base.setValueToControl(text);
        }

        /// <summary>
        /// An existing property of that name is returned as it is.
        /// </summary>
        public static DrxPropertyString createProperty(string name, DrxPropertyArray properties, int index, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            if (name == null || properties == null)
            {
                return null;
            }
            DrxPropertyString prop = properties.get(name) as DrxPropertyString;
            if (prop == null)
            {
                prop = new DrxPropertyString();
                prop.msName = name;
                prop.mnIndex = index;
                prop.msControlName = name;
                prop.mbMultiEdit = multiEdit;
                properties.add(prop);
            }
            return prop;
        }

        /// <summary>
        /// Hands out the current text only when it was modified; otherwise kNotModified.
        /// </summary>
        public static ResultStatus getPropertyValue(ref string value, string name, DrxPropertyArray properties)
        {
            if (name == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyString prop = properties.get(name) as DrxPropertyString;
            if (prop == null)
            {
                return ResultStatus.kNullReference;
            }
            if (prop.Value != null && prop.Value[PropertyStatus.kModified])
            {
                value = prop.Value.ValueCurrent as string;
                return (value == null) ? ResultStatus.kNullReference : ResultStatus.kOk;
            }
            return ResultStatus.kNotModified;
        }
    }

    /// <summary>
    /// Text property edited through a button beside the text.
    /// </summary>
    public class DrxPropertyStringButton : DrxPropertyString
    {
        protected string msButtonText = "...";
        protected int mnButtonWidth = 23;

        /// <summary>
        /// The first real change of a value that started as "multiple values" sends the current
        /// value back to the control.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            DrxPropertyValue p = Value;
            if (p == null)
            {
                return ResultStatus.kNullReference;
            }
            bool wasModified = p[PropertyStatus.kModified];
            ResultStatus status = base.validate(value);
            if (!wasModified && DrxPropertyValue.isValueMultiple(p.ValueInitial))
            {
                status = setValueToControl(p.ValueCurrent);
            }
            return status;
        }

        /// <summary>
        /// buttonText applies only when a new property is created.
        /// </summary>
        public static DrxPropertyStringButton createProperty(string name, DrxPropertyArray properties, int index, string buttonText, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            if (name == null || properties == null || buttonText == null)
            {
                return null;
            }
            DrxPropertyStringButton prop = properties.get(name) as DrxPropertyStringButton;
            if (prop == null)
            {
                prop = new DrxPropertyStringButton();
                prop.msName = name;
                prop.mnIndex = index;
                prop.msControlName = name;
                prop.msButtonText = buttonText;
                prop.mbMultiEdit = multiEdit;
                properties.add(prop);
            }
            return prop;
        }

        public string ButtonText { get { return msButtonText; } set { msButtonText = value; } }
        public int ButtonWidth { get { return mnButtonWidth; } set { mnButtonWidth = value; } }
    }
}
