/*
 * Double-valued grid property. An entry from the control goes through the validation array and is
 * read as a number, with text parsed in the unit mType through the shared unit converter. Only a
 * number that differs from the current one is passed on to the base validate. The control is given
 * text formatted in the same unit. createProperty registers one instance per name in a
 * DrxPropertyArray, and getPropertyValue reads it back by that name.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Number property shown as text in its unit through DrxUtilDb.unitConverter. The value is
    /// kept as a double.
    /// </summary>
    public class DrxPropertyFloat : DrxPropertyBase
    {
        /// <summary>
        /// Selects the unit the converter uses both to parse and to format. It keeps kInvalid
        /// unless createProperty or Type sets it.
        /// </summary>
        protected Units mType = Units.kInvalid;

        /// <summary>
        /// The entry goes through the validators and is read as a number; a number equal to the
        /// current one within the tolerance is not stored. On failure the control gets the stored
        /// value back.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            double num = 0.0;
            double currentValue = 0.0;
            object converted = null;
            DrxPropertyValue propertyValue = Value;
            // A missing control also fails here, so the restore below always has a control to
            // write to.
            if (value == null || propertyValue == null || mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = validateAndConvert(value, ref converted);
            if (status == ResultStatus.kOk)
            {
                status = convertObjectToFloat(converted, ref num);
            }
            // A failure from either the validators or the number parsing writes the stored value
            // back into the control, which discards the typed text.
            if (status != ResultStatus.kOk)
            {
                setValueToControl(propertyValue.ValueCurrent);
                return status;
            }
            // The current value may be a double or a text. If it cannot be read, the status is
            // returned and nothing is passed to the base.
            status = convertObjectToFloat(propertyValue.ValueCurrent, ref currentValue);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // For example, a current value of 2.5 and an entry of "2.5" in the same unit compare
            // equal, so kOk is returned and base.validate is not called.
            if (!DrxUtilDb.isEqual(currentValue, num))
            {
                return base.validate(num);
            }
            return ResultStatus.kOk;
        }

        public override ResultStatus connectToControl(Control control)
        {
            // The base connection runs before Value is checked, so a null Value is reported only
            // after the control has been connected.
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

        /// <summary>
        /// The number is written as text in the property's unit.
        /// </summary>
        public override ResultStatus setValueToControl(object value)
        {
            double outputValue = 0.0;
            string text = null;
            if (mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = convertObjectToFloat(value, ref outputValue);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // Its status is not checked; only a null text stops the write. With no unitConverter,
            // text stays null and kNullReference is returned.
            convertFloatToText(outputValue, ref text);
            if (text == null)
            {
                return ResultStatus.kNullReference;
            }
            return base.setValueToControl(text);
        }

        /// <summary>
        /// The entry passes through the validators, which hand back the interpreted value.
        /// </summary>
        public override ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            object result = null;
            // The validators may replace the entry with an interpreted value. converted is written
            // only on kOk, so on failure the caller's variable keeps whatever it held.
            ResultStatus status = mValidationArray.validate(value, ref result);
            if (status == ResultStatus.kOk)
            {
                converted = result;
            }
            return status;
        }

        public static DrxPropertyFloat createProperty(string name, DrxPropertyArray properties, int index, Units unit, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            if (name == null || properties == null)
            {
                return null;
            }
            // An existing property of that name is returned as it is, and the unit, index and
            // multiEdit arguments are ignored. A property of that name but of another type yields
            // null here, so a new DrxPropertyFloat is created and added.
            DrxPropertyFloat property = properties.get(name) as DrxPropertyFloat;
            if (property == null)
            {
                property = new DrxPropertyFloat();
                property.msName = name;
                property.mnIndex = index;
                property.msControlName = name;
                property.mType = unit;
                property.mbMultiEdit = multiEdit;
                properties.add(property);
            }
            return property;
        }

        /// <summary>
        /// With bShowErrors the stored value is checked again, showing any error; then the number is
        /// handed out only when it was modified.
        /// </summary>
        public static ResultStatus getPropertyValue(ref double value, string name, DrxPropertyArray properties, [MarshalAs(UnmanagedType.U1)] bool bShowErrors)
        {
            if (name == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyFloat property = properties.get(name) as DrxPropertyFloat;
            if (property == null || property.Value == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = ResultStatus.kOk;
            if (bShowErrors)
            {
                object temp = null;
                // The flag is true only for this one re-check and is cleared right after it. The
                // converted result in temp is discarded.
                property.mbShowErrors = true;
                status = property.validateAndConvert(property.Value.ValueCurrent, ref temp);
                property.mbShowErrors = false;
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }
            // When the value is unmodified, the caller's value is left untouched and can keep its
            // default.
            if (!property.Value[PropertyStatus.kModified])
            {
                return ResultStatus.kNotModified;
            }
            // value is written only when the stored value is a double or text that parses in the
            // unit.
            return property.convertObjectToFloat(property.Value.ValueCurrent, ref value);
        }

        /// <summary>
        /// Same lookup, but without re-checking the stored value or showing errors.
        /// </summary>
        public static ResultStatus getPropertyValue(ref double value, string name, DrxPropertyArray properties)
        {
            return getPropertyValue(ref value, name, properties, false);
        }

        public Units Type { get { return mType; } set { mType = value; } }

        protected ResultStatus convertTextToFloat(string text, ref double value)
        {
            if (text == null || DrxUtilDb.unitConverter == null)
            {
                return ResultStatus.kNullReference;
            }
            // The text is read as a quantity in mType, the same unit setValueToControl formats
            // with.
            return DrxUtilDb.unitConverter.fromString(mType, text, ref value);
        }

        protected ResultStatus convertFloatToText(double value, ref string text)
        {
            if (DrxUtilDb.unitConverter == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status = DrxUtilDb.unitConverter.toString(mType, value, ref text);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            // Even a kOk from the converter is turned into kNullReference if it produced no text.
            return (text == null) ? ResultStatus.kNullReference : ResultStatus.kOk;
        }

        /// <summary>
        /// A double is taken as it is and a text is read in the property's unit; other types give
        /// kNotThatKindOfElement.
        /// </summary>
        protected ResultStatus convertObjectToFloat(object value, ref double result)
        {
            if (value is double d)
            {
                result = d;
                return ResultStatus.kOk;
            }
            if (value is string text)
            {
                return convertTextToFloat(text, ref result);
            }
            // Types other than double and string fail, so a boxed int 3 gives
            // kNotThatKindOfElement rather than 3.0.
            return (value == null) ? ResultStatus.kNullReference : ResultStatus.kNotThatKindOfElement;
        }
    }
}
