/*
 * A numeric property that keeps doubles and shows them as text in a measurement unit, converting
 * both ways through RrxUtilDb.unitConverter with the unit in mType. Input from the control passes
 * first through the validation array in validateAndConvert, then through convertObjectToFloat,
 * which accepts a double or a string. The result is stored through base.validate only when it
 * differs from the current value. setValueToControl runs the reverse path, double to unit text,
 * both when connecting to a control and to restore the control after rejected input.
 */
namespace Jalranix.RrxData.RrxProperties
{
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using System;
    using System.Windows.Forms;

    public class RrxPropertyFloat : RrxPropertyBase
    {
        protected Units mType;

        public RrxPropertyFloat()
        {
            this.mType = Units.kInvalid;
        }

        /// <summary>
        /// Needs a value, a property value and a connected control. Example: if the current value
        /// is 2.5 and the control yields text that converts to 2.5, RrxUtilDb.isEqual reports equal
        /// and base.validate is skipped, so the property stays untouched. A different number is
        /// passed to base.validate as a double. If validating or converting the input fails, the
        /// control is reset to the current value's text and the failure is returned. A current
        /// value that itself cannot convert returns its status without that reset.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            ResultStatus status;
            RrxPropertyValue propertyValue;
            double num;
            object converted = null;
            double currentValue = 0.0;
            num = 0.0;
            propertyValue = base.Value;
            converted = null;
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            if (propertyValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (base.mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            status = this.validateAndConvert(value, ref converted);
            if (status == ResultStatus.kOk)
            {
                status = this.convertObjectToFloat(converted, ref num);
            }
            if (status == ResultStatus.kOk)
            {
                status = this.convertObjectToFloat(propertyValue.ValueCurrent, ref currentValue);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
                if (!RrxUtilDb.isEqual(currentValue, num))
                {
                    status = base.validate(num);
                    if (status != ResultStatus.kOk)
                    {
                        return status;
                    }
                }
                return ResultStatus.kOk;
            }
            this.setValueToControl(propertyValue.ValueCurrent);
            return status;
        }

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

        /// <summary>
        /// Accepts a double or a string, normalises it to a double, then formats it in the
        /// property's unit. A string is therefore re-rendered in the converter's format instead of
        /// being shown as typed. A null formatted text is reported as kNullReference.
        /// </summary>
        public override ResultStatus setValueToControl(object value)
        {
            ResultStatus status;
            string Text;
            double outputValue = 0.0;
            Text = null;
            if (base.mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            status = this.convertObjectToFloat(value, ref outputValue);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            this.convertFloatToText(outputValue, this.mType, ref Text);
            if (Text == null)
            {
                return ResultStatus.kNullReference;
            }
            return base.setValueToControl(Text);
        }

        /// <summary>
        /// Reuses an existing RrxPropertyFloat of the same name without changing its unit, index or
        /// multi-edit flag. Otherwise it creates one with name as both property and control name
        /// and adds it. Returns null if name or properties is null.
        /// </summary>
        public static RrxPropertyFloat createProperty(string name, RrxPropertyArray properties, int index, Units unit, bool multiEdit)
        {
            if (name == null)
            {
                return null;
            }
            if (properties == null)
            {
                return null;
            }
            RrxPropertyFloat property = properties.get(name) as RrxPropertyFloat;
            if (property == null)
            {
                property = new RrxPropertyFloat();
                if (property == null)
                {
                    return null;
                }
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
        /// With bShowErrors, the current value is revalidated with mbShowErrors switched on, and a
        /// failure is returned before the modified check. The flag is then set to false rather than
        /// back to its earlier value. Only a modified value is written to value, unboxed as a
        /// double, so a current value held as a string throws InvalidCastException. An unmodified
        /// one gives kNotModified and leaves value unchanged.
        /// </summary>
        public static ResultStatus getPropertyValue(ref double value, string name, RrxPropertyArray properties, bool bShowErrors)
        {
            RrxPropertyFloat property;
            ResultStatus status;
            object temp = null;
            status = ResultStatus.kOk;
            if (name == null)
            {
                return ResultStatus.kNullReference;
            }
            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }
            property = properties.get(name) as RrxPropertyFloat;
            if (property == null)
            {
                return ResultStatus.kNullReference;
            }
            temp = null;
            if (bShowErrors)
            {
                property.mbShowErrors = true;
                status = property.validateAndConvert(property.Value.ValueCurrent, ref temp);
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
            value = (double) property.Value.ValueCurrent;
            return status;
        }

        /// <summary>
        /// Same lookup without revalidating or showing errors.
        /// </summary>
        public static ResultStatus getPropertyValue(ref double value, string name, RrxPropertyArray properties)
        {
            return getPropertyValue(ref value, name, properties, false);
        }

        /// <summary>
        /// The validation array does the checking and conversion. converted is written only on kOk,
        /// so callers keep their prior value on failure.
        /// </summary>
        public override ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status;
            object result = null;
            status = this.mValidationArray.validate(value, ref result);
            if (status == ResultStatus.kOk)
            {
                converted = result;
            }
            return status;
        }

        /// <summary>
        /// Both inputs go through convertObjectToFloat, so doubles and unit strings can be mixed.
        /// Either one failing gives -10, the same sentinel RrxComparableObject uses when it cannot
        /// compare. Otherwise RrxUtilDb.compare's CompareStatus is returned as an int.
        /// </summary>
        public override int compareValues(object data1, object data2)
        {
            double secondValue;
            double inputValue;
            secondValue = 0.0;
            inputValue = 0.0;
            if (this.convertObjectToFloat(data1, ref inputValue) != ResultStatus.kOk)
            {
                return -10;
            }
            if (this.convertObjectToFloat(data2, ref secondValue) != ResultStatus.kOk)
            {
                return -10;
            }
            CompareStatus status = RrxUtilDb.compare(inputValue, secondValue);
            return (int) status;
        }

        /// <summary>
        /// Unit used for every text conversion. The constructor starts it at Units.kInvalid until
        /// createProperty or this setter assigns one.
        /// </summary>
        public Units Type
        {
            get
            {
                return this.mType;
            }
            set
            {
                this.mType = value;
            }
        }

        /// <summary>
        /// Parses text through the shared converter in the unit held by mType. A missing converter
        /// gives kNullReference.
        /// </summary>
        protected ResultStatus convertTextToFloat(string text, Units type, ref double value)
        {
            if (text == null)
            {
                return ResultStatus.kNullReference;
            }
            if (RrxUtilDb.unitConverter == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status;
            Units unit = this.mType;
            status = RrxUtilDb.unitConverter.fromString(unit, text, ref value);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            return ResultStatus.kOk;
        }

        protected ResultStatus convertFloatToText(double value, Units type, ref string text)
        {
            if (RrxUtilDb.unitConverter == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status;
            Units unit = this.mType;
            status = RrxUtilDb.unitConverter.toString(unit, value, ref text);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if (text == null)
            {
                return ResultStatus.kNullReference;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A double is taken as is and a string is parsed as unit text. Any other type, such as a
        /// boxed int, gives kNotThatKindOfElement.
        /// </summary>
        protected ResultStatus convertObjectToFloat(object @object, ref double value)
        {
            if (@object == null)
            {
                return ResultStatus.kNullReference;
            }
            if (@object.GetType() == typeof(double))
            {
                value = (double) @object;
            }
            else if (@object.GetType() == typeof(string))
            {
                string text = (string) @object;
                if (text == null)
                {
                    return ResultStatus.kNullReference;
                }
                this.convertTextToFloat(text, this.mType, ref value);
            }
            else
            {
                return ResultStatus.kNotThatKindOfElement;
            }
            return ResultStatus.kOk;
        }
    }
}
