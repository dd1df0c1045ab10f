using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Whole-number property. The value is kept as an int and shown as its text.
    /// </summary>
    public class DrxPropertyInteger : DrxPropertyBase
    {
        /// <summary>
        /// The entry goes through the validators and is read as a whole number; on failure the
        /// control gets the stored value back. A number equal to the current one is not stored,
        /// unless the current value stands for several differing ones.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            object converted = null;
            DrxPropertyValue propertyValue = Value;
            if (propertyValue == null || value == null)
            {
                return ResultStatus.kNullReference;
            }
            int num = 0;
            ResultStatus status = validateAndConvert(value, ref converted);
            if (status == ResultStatus.kOk)
            {
                status = convertToInt(converted, ref num);
            }
            if (status != ResultStatus.kOk)
            {
                setValueToControl(propertyValue.ValueCurrent);
                return status;
            }
            int valueCurrent = num + 1;
            if (!DrxPropertyValue.isValueMultiple(propertyValue.ValueCurrent))
            {
                status = convertToInt(propertyValue.ValueCurrent, ref valueCurrent);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }
            if (valueCurrent != num)
            {
                return base.validate(num);
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus status = base.connectToControl(control);
            DrxPropertyValue propertyValue = Value;
            if (propertyValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            return setValueToControl(propertyValue.ValueCurrent);
        }

        public override ResultStatus setValueToControl(object value)
        {
            if (mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            return base.setValueToControl(Convert.ToString(value));
        }

        public override ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            object result = null;
            ResultStatus status = mValidationArray.validate(value, ref result);
            if (status == ResultStatus.kOk)
            {
                converted = result;
            }
            return status;
        }

        public static DrxPropertyInteger createProperty(string name, DrxPropertyArray properties, int index, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            if (name == null || properties == null)
            {
                return null;
            }
            DrxPropertyInteger property = properties.get(name) as DrxPropertyInteger;
            if (property == null)
            {
                property = new DrxPropertyInteger();
                property.msName = name;
                property.mnIndex = index;
                property.msControlName = name;
                property.mbMultiEdit = multiEdit;
                properties.add(property);
            }
            return property;
        }

        /// <summary>
        /// With bShowErrors the stored value is checked again, showing any error; then the number is
        /// handed out only when it was modified.
        /// </summary>
        public static ResultStatus getPropertyValue(ref int value, string name, DrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] bool bShowErrors)
        {
            if (name == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyInteger property = properties.get(name) as DrxPropertyInteger;
            if (property == null || property.Value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (bShowErrors)
            {
                object temp = null;
                property.mbShowErrors = true;
                ResultStatus status = property.validateAndConvert(property.Value.ValueCurrent, ref temp);
                property.mbShowErrors = false;
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }
            if (!property.Value[PropertyStatus.kModified])
            {
                return ResultStatus.kNotModified;
            }
            return convertToInt(property.Value.ValueCurrent, ref value);
        }

        public static ResultStatus getPropertyValue(ref int value, string name, DrxPropertyArray properties)
        {
            return getPropertyValue(ref value, name, properties, false);
        }

        /// <summary>
        /// An int is taken as it is and a text is read as a whole number; anything else gives
        /// kNotThatKindOfElement, text that is no whole number kNotInteger.
        /// </summary>
        protected static ResultStatus convertToInt(object value, ref int result)
        {
            if (value is int n)
            {
                result = n;
                return ResultStatus.kOk;
            }
            if (value is string text)
            {
                return int.TryParse(text.Trim(), out result) ? ResultStatus.kOk : ResultStatus.kNotInteger;
            }
            return (value == null) ? ResultStatus.kNullReference : ResultStatus.kNotThatKindOfElement;
        }
    }
}
