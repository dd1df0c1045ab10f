/*
 * An integer property edited as text. Input goes through the validation array to an int, is
 * compared with the current value, and reaches base.validate only when it differs. The current
 * value may be stored as an int or as a numeric string, which getValueCurent reads back, and the
 * control is always fed text made by Convert.ToString. compareValues and convertObjectToInt reuse
 * the same validation path.
 */
namespace Jalranix.RrxData.RrxProperties
{
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using System;
    using System.Windows.Forms;

    public class RrxPropertyInteger : RrxPropertyBase
    {
        public RrxPropertyInteger()
        {
        }

        /// <summary>
        /// Rejected input resets the control text to the current value. valueCurent starts at num +
        /// 1 so that, when the current value is a multiple-value marker, it differs from num and
        /// base.validate runs: entering 5 gives valueCurent 6, 6 != 5, and 5 is stored. At
        /// int.MaxValue the + 1 wraps in an unchecked context and still differs. Otherwise
        /// getValueCurent supplies the real current value, and if it cannot read it, its status is
        /// returned. When ValueCurrent is null, getValueCurent returns -1 and leaves status at kOk,
        /// so entering -1 is then treated as unchanged.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            ResultStatus status;
            int num;
            RrxPropertyValue propertyValue;
            int valueCurent;
            object converted = null;
            status = ResultStatus.kOk;
            propertyValue = base.Value;
            converted = null;
            if (propertyValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            status = this.validateAndConvert(value, ref converted);
            if (status != ResultStatus.kOk)
            {
                this.mControl.Text = Convert.ToString(propertyValue.ValueCurrent);
                return status;
            }
            num = Convert.ToInt32(converted);
            valueCurent = num + 1;
            if (!RrxPropertyValue.isValueMultiple(propertyValue.ValueCurrent))
            {
                valueCurent = this.getValueCurent(ref status);
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            if (valueCurent != num)
            {
                status = base.validate(num);
                if (status != ResultStatus.kOk)
                {
                    return status;
                }
            }
            return ResultStatus.kOk;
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
            return this.setValueToControl(Convert.ToString(propertyValue.ValueCurrent));
        }

        /// <summary>
        /// Accepts any object and shows its Convert.ToString text. The control must already be
        /// connected.
        /// </summary>
        public override ResultStatus setValueToControl(object value)
        {
            string Text = Convert.ToString(value);
            if (Text == null)
            {
                return ResultStatus.kNullReference;
            }
            if (base.mControl == null)
            {
                return ResultStatus.kNullReference;
            }
            return base.setValueToControl(Text);
        }

        /// <summary>
        /// Returns -1 without touching res when there is no property value or current value.
        /// Otherwise res starts as kNotThatKindOfElement and becomes kOk for a boxed int, or for a
        /// string parsed by Convert.ToInt32. That parse throws FormatException or OverflowException
        /// for non-numeric or out-of-range text. Any other type returns -1 with that error.
        /// </summary>
        public int getValueCurent(ref ResultStatus res)
        {
            int num;
            RrxPropertyValue propertyValue = base.Value;
            num = -1;
            if (propertyValue == null)
            {
                return -1;
            }
            if (propertyValue.ValueCurrent == null)
            {
                return -1;
            }
            res = ResultStatus.kNotThatKindOfElement;
            if (propertyValue.ValueCurrent.GetType() == typeof(int))
            {
                num = (int) propertyValue.ValueCurrent;
                res = ResultStatus.kOk;
            }
            else if (propertyValue.ValueCurrent.GetType() == typeof(string))
            {
                string str = (string) propertyValue.ValueCurrent;
                if (str == null)
                {
                    return -1;
                }
                num = Convert.ToInt32(str);
                res = ResultStatus.kOk;
            }
            return num;
        }

        /// <summary>
        /// Reuses an existing RrxPropertyInteger with this name unchanged, or creates one named for
        /// both property and control and adds it. A null name or properties gives null.
        /// </summary>
        public static RrxPropertyInteger createProperty(string name, RrxPropertyArray properties, int index, bool multiEdit)
        {
            if (name == null)
            {
                return null;
            }
            if (properties == null)
            {
                return null;
            }
            RrxPropertyInteger property = properties.get(name) as RrxPropertyInteger;
            if (property == null)
            {
                property = new RrxPropertyInteger();
                if (property == null)
                {
                    return null;
                }
                property.msName = name;
                property.mnIndex = index;
                property.msControlName = name;
                property.mbMultiEdit = multiEdit;
                properties.add(property);
            }
            return property;
        }

        /// <summary>
        /// converted is set only when the validation array reports kOk.
        /// </summary>
        public override ResultStatus validateAndConvert(object value, ref object converted)
        {
            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status;
            object result = null;
            status = base.mValidationArray.validate(value, ref result);
            if (status == ResultStatus.kOk)
            {
                converted = result;
            }
            return status;
        }

        /// <summary>
        /// mbShowErrors is saved, forced to false while each argument is validated, and restored
        /// after each. A null or invalid argument on either side gives -10. The validated result is
        /// unboxed as an int, which assumes the validation array produced one, and
        /// RrxUtilDb.compare's status is returned as an int.
        /// </summary>
        public override int compareValues(object data1, object data2)
        {
            ResultStatus status;
            bool showErrors;
            int secondValue;
            int firstValue;
            object converted = null;
            secondValue = 0;
            firstValue = 0;
            showErrors = base.mbShowErrors;
            base.mbShowErrors = false;
            if (data1 == null)
            {
                status = ResultStatus.kNullReference;
            }
            else
            {
                converted = null;
                status = this.validateAndConvert(data1, ref converted);
                if (status == ResultStatus.kOk)
                {
                    firstValue = (int) converted;
                }
            }
            base.mbShowErrors = showErrors;
            if (status != ResultStatus.kOk)
            {
                return -10;
            }
            base.mbShowErrors = false;
            if (data2 == null)
            {
                status = ResultStatus.kNullReference;
            }
            else
            {
                converted = null;
                status = this.validateAndConvert(data2, ref converted);
                if (status == ResultStatus.kOk)
                {
                    secondValue = (int) converted;
                }
            }
            base.mbShowErrors = showErrors;
            if (status != ResultStatus.kOk)
            {
                return -10;
            }
            CompareStatus compareStatus = RrxUtilDb.compare(firstValue, secondValue);
            return (int) compareStatus;
        }

        /// <summary>
        /// Runs the same validation as validateAndConvert, then unboxes the result as an int. value
        /// is untouched on failure.
        /// </summary>
        protected ResultStatus convertObjectToInt(object @object, ref int value)
        {
            if (@object == null)
            {
                return ResultStatus.kNullReference;
            }
            ResultStatus status;
            object result = null;
            status = this.validateAndConvert(@object, ref result);
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            value = (int) result;
            return ResultStatus.kOk;
        }
    }
}
