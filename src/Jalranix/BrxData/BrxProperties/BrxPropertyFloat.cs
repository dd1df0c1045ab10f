/*
 * Handles a double-valued property whose text form depends on a unit type. Values pass between
 * control, text and number through convertObjectToFloat, which takes a Double as is or parses a
 * String with the shared BrxUtilDb.unitConverter using mType, and convertFloatToText, which
 * formats back. validate converts the incoming value, compares it with the current one and runs
 * the base constraint check only when it changed or during multi-edit. Static helpers create or
 * find the property in a BrxPropertyArray and read its current value back, while filtering and
 * sorting compare doubles through BrxUtilDb.compare after the same conversions.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData.BrxProperties
{
    public class BrxPropertyFloat : BrxPropertyBase
    {
        /// <summary>
        /// Unit type passed to the unit converter on every text/number conversion; stays kInvalid
        /// unless set by createProperty or the Type setter.
        /// </summary>
        protected Units mType;

        public BrxPropertyFloat()
        {
            try
            {
                mType = Units.kInvalid;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns kOk without the base constraint check when the new value equals the current one.
        /// If the new value fails validation or conversion, the current value is pushed back to the
        /// control before the error is returned.
        /// </summary>
        public override ResultStatus validate(Object value, BrxPropertiesContext context)
        {
            ResultStatus ret = ResultStatus.kNullReference;
            String text1 = null, text2 = null;
            Double f1 = 0;
            Double f2 = 0;
            Object converted = null;

            converted = null;
            BrxPropertyValue instVal = Value;

            if (value == null)
                return ResultStatus.kNullReference;
            if (instVal == null)
                return ResultStatus.kNullReference;

            //valid range test and conversion
            ret = validateAndConvert(value, context, ref  converted);
            // Only a value that passed validateAndConvert is turned into a double, and it is the
            // converted object, not the raw input, that becomes f2.
            if (ret == ResultStatus.kOk)
                ret = convertObjectToFloat(converted, ref  f2);
            if (ret != ResultStatus.kOk)
            {
                //restore the current value on the control
                setValueToControl(instVal.ValueCurrent, context);
                GC.KeepAlive(this);
                return ret;
            }

            Boolean isModified = false;
            // The current value must also convert; if it does not, the error is returned without
            // restoring the control.
            ret = convertObjectToFloat(instVal.ValueCurrent, ref  f1);
            if (ret != ResultStatus.kOk)
            {
                GC.KeepAlive(this);
                return ret;
            }

            Boolean sameText = false;
            //check for differences by converting to text
            if (context.Type == PropertiesContextType.kPropertyModifiedValidate)
            {
                // In a modified-validate context both values are formatted with the unit
                // converter, so numbers that print alike count as unchanged: if the converter
                // shows two decimals, 1.001 and 1.004 both become 1.00.
                text1 = null;
                text2 = null;
                convertFloatToText(f1, ref  text1);
                convertFloatToText(f2, ref  text2);

                sameText = String.Compare(text1, text2) == 0;
            }

            // A change is recorded only when the texts differ, or were not compared, and
            // BrxUtilDb.isEqual also reports the doubles unequal.
            if (!sameText && !BrxUtilDb.isEqual(f1, f2))
            {
                isModified = true;
            }

            // Multi-edit contexts run the base constraints on f2 even when the value did not
            // change.
            if (isModified == true || context.Type == PropertiesContextType.kEventHandleMultiEdit)
            {
                //check constraints with validate of base class
                ret = base.validate(f2, context);
                if (ret != ResultStatus.kOk)
                
                    return ret;
            }

            return ResultStatus.kOk;
        }

        public override ResultStatus connectToControl(System.Windows.Forms.Control control, BrxPropertiesContext context)
        {


            // The base connection runs first, but a missing Value is reported before any base
            // failure.
            ResultStatus ret = base.connectToControl(control, context);
            BrxPropertyValue instVal = Value;
            if (instVal == null)
                return ResultStatus.kNullReference;
            if (ret != ResultStatus.kOk)
                return ret;

            // The control shows the current value as unit-formatted text, not as a raw double.
            ret = setValueToControl(instVal.ValueCurrent, context);
            GC.KeepAlive(this);

            return ret;
        }

        public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
        {
            ResultStatus status = ResultStatus.kOk;


            // With kIgnoreValidation set, the value skips unit formatting and goes straight to the
            // base class.
            if (Value != null && Value[PropertyStatus.kIgnoreValidation])
                return base.setValueToControl(value, context);

            Double val = 0;
            // Otherwise the value must convert to a double, and the control receives the
            // converter's text for it.
            status = convertObjectToFloat(value, ref  val);
            if (status != ResultStatus.kOk)
                return status;
            String converted = null;
            convertFloatToText(val, ref  converted);
            if (converted == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            return base.setValueToControl(converted, context);
        }

        /// <summary>
        /// Falls back to returning the input unchanged when validation is ignored, the value will
        /// not convert or formatting yields null, so display always has something to show.
        /// </summary>
        public override object getValueToBeDisplayed(object value, BrxPropertiesContext context)
        {
            String converted = null;

            if (Value != null && Value[PropertyStatus.kIgnoreValidation])
            {
                GC.KeepAlive(this);
                return value;
            }

            converted = null;
            Double f = 0;
            if (convertObjectToFloat(value, ref  f) != ResultStatus.kOk)
                return value;
            convertFloatToText(f, ref  converted);

            if (converted == null)
            {
                GC.KeepAlive(this);
                return value;
            }

            return converted;
        }

        /// <summary>
        /// Returns the existing property of that name if it is a BrxPropertyFloat; otherwise it
        /// builds one with the given index, unit and multi-edit flag, names its control after the
        /// property and adds it. If a property with that name exists but is of another type, the
        /// cast gives null and a second property with the same name is added.
        /// </summary>
        public static BrxPropertyFloat createProperty(String name, BrxPropertyArray properties, int index, Units unit, Boolean multiEdit)
        {
            if (name == null)
                return null;

            if (properties == null)
                return null;

            BrxPropertyFloat prop = properties.get(name) as BrxPropertyFloat;
            if (prop == null)
            {
                prop = new BrxPropertyFloat();
                if (prop == null)
                    return null;

                prop.msName = name;
                prop.mnIndex = index;
                prop.msControlName = name;
                prop.mType = unit;
                prop.mbMultiEdit = multiEdit;
                properties.add(prop);
            }

            return prop;
        }

        /// <summary>
        /// Returns kNotModified and leaves value untouched when the property has not been modified.
        /// Otherwise it casts ValueCurrent to Double, which throws if ValueCurrent is not a boxed
        /// Double.
        /// </summary>
        public static ResultStatus getPropertyValue(ref Double value, String name, BrxPropertyArray properties, Boolean bShowErrors)
        {
            ResultStatus ret = ResultStatus.kOk;

            if (name == null)
                return ResultStatus.kNullReference;
            if (properties == null)
                return ResultStatus.kNullReference;

            // We need to cast to the real type in order to use the real type interface
            BrxPropertyFloat prop = properties.get(name) as BrxPropertyFloat;
            if (prop == null)
                return ResultStatus.kNullReference;

            Object converted = null;

            using (BrxPropertiesContext context = new BrxPropertiesContext())
            {
                context.Type = PropertiesContextType.kEventGetPropertyValue;

                // Error-showing validation runs only when requested and the property is editable
                // and available; mbShowErrors is switched on just for this one call.
                if (bShowErrors &&
                    prop.Value[PropertyStatus.kIgnoreValidation] == false &&
                    prop.Value[PropertyStatus.kNotAvailable] == false &&
                    prop.Value[PropertyStatus.kUiReadOnly] == false)
                {
                    prop.mbShowErrors = true;
                    ret = prop.validateAndConvert(prop.Value.ValueCurrent, context, ref  converted);
                    prop.mbShowErrors = false;

                    if (ret != ResultStatus.kOk)
                        return ret;
                }

                if (prop.Value[PropertyStatus.kModified] == false)
                    return ResultStatus.kNotModified;

                value = (Double) prop.Value.ValueCurrent;
            }

            return ret;
        }

        /// <summary>
        /// Same lookup without validation or error display.
        /// </summary>
        public static ResultStatus getPropertyValue(ref Double value, String name, BrxPropertyArray properties)
        {
            return BrxPropertyFloat.getPropertyValue(ref  value, name, properties, false);
        }

        /// <summary>
        /// The output of validateAndConvert is discarded; the text comes from converting the
        /// original value, so a Double or a unit string is reformatted through the converter.
        /// </summary>
        public override ResultStatus convertValueToString(Object value, BrxPropertiesContext context, ref String converted)
        {
            if (value == null)
                return ResultStatus.kNullReference;

            ResultStatus ret = ResultStatus.kNullReference;
            Double f = 0;
            Object validatedValue = null;

            validateAndConvert(value, context, ref  validatedValue);
            ret = convertObjectToFloat(value, ref  f);
            if (ret != ResultStatus.kOk)
                return ret;

            convertFloatToText(f, ref  converted);

            if (converted == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Parses the string with the unit converter and boxes the resulting double into converted;
        /// validateAndConvert's output is not used.
        /// </summary>
        public override ResultStatus convertValueFromString(String value, BrxPropertiesContext context, ref Object converted)
        {
            if (value == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            ResultStatus ret = ResultStatus.kNullReference;
            Object validatedValue = null;
            Double f = 0;

            validatedValue = null;
            validateAndConvert(value, context, ref  validatedValue);
            ret = convertObjectToFloat(value, ref  f);
            if (ret != ResultStatus.kOk)
                return ret;

            converted = f;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Replaces the list contents with the six comparison operators a numeric property
        /// supports.
        /// </summary>
        public override ResultStatus getFilterOperators(ref BrxIntArray filterOps)
        {
            if (filterOps == null)
                return ResultStatus.kNullReference;

            filterOps.Clear();
            filterOps.Add((int) FilterOperator.kEquals);
            filterOps.Add((int) FilterOperator.kDiffers);
            filterOps.Add((int) FilterOperator.kLess);
            filterOps.Add((int) FilterOperator.kLessOrEqual);
            filterOps.Add((int) FilterOperator.kBigger);
            filterOps.Add((int) FilterOperator.kBiggerOrEqual);

            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        public override ResultStatus isValueFilteredOut(Object value, String filter, FilterOperator filterOperator)
        {

            if (value == null)
                return ResultStatus.kNullReference;
            if (filter == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            // Only an exact Double is filtered; any other type is kept.
            if (value.GetType() != typeof(Double))
            {
                GC.KeepAlive(this);
                return ResultStatus.kDoNotFilterOut;
            }

            Double filterVal = 0;
            String valText = null;
            BrxPropertiesContext prop = null;
            CompareStatus ret;
            Double val = (Double)value;
            valText = null;

            using (prop = new BrxPropertiesContext())
            {
                prop.Type = PropertiesContextType.kEventValidating;

                // The value is round-tripped through unit text and back, so it is compared at
                // displayed precision: if the converter shows two decimals, 2.004 becomes 2.00 and
                // matches a filter of 2.
                convertObjectToFloat(filter, ref  filterVal);
                convertValueToString(val, prop, ref  valText);
                convertObjectToFloat(valText, ref  val);
                ret = BrxUtilDb.compare(val, filterVal);
                // Each operator maps the CompareStatus of value against filter to keep or drop;
                // for example kLessOrEqual keeps the value when it is smaller than or equal to the
                // filter, and kLess drops it on equality.
                if (filterOperator == FilterOperator.kEquals)
                {
                    if (ret == CompareStatus.kEquals)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kDoNotFilterOut;
                    }

                    return ResultStatus.kFilterOut;
                }

                if (filterOperator == FilterOperator.kDiffers)
                {
                    if (ret == CompareStatus.kEquals)
                        return ResultStatus.kFilterOut;

                    return ResultStatus.kDoNotFilterOut;
                }

                if (filterOperator == FilterOperator.kLess)
                {
                    if (ret != CompareStatus.kSmaller)
                        return ResultStatus.kFilterOut;

                    return ResultStatus.kDoNotFilterOut;
                }

                if (filterOperator == FilterOperator.kLessOrEqual)
                {
                    if (ret == CompareStatus.kSmaller || ret == CompareStatus.kEquals)
                        return ResultStatus.kDoNotFilterOut;

                    return ResultStatus.kFilterOut;
                }

                if (filterOperator == FilterOperator.kBigger)
                {
                    if (ret != CompareStatus.kBigger)
                        return ResultStatus.kFilterOut;

                    return ResultStatus.kDoNotFilterOut;
                }

                if (filterOperator == FilterOperator.kBiggerOrEqual)
                {
                    if (ret == CompareStatus.kBigger || ret == CompareStatus.kEquals)
                        return ResultStatus.kDoNotFilterOut;

                    return ResultStatus.kFilterOut;
                }


            }

            // Reached only for an operator other than the six handled, which keeps the value.
            return ResultStatus.kDoNotFilterOut;
        }

        public override int compareValues(Object data1, Object data2, BrxPropertiesContext context)
        {
            int retInt = 0;
            Double f1 = 0;
            Double f2 = 0;

            // When the initial value is not set and both inputs are strings, they are compared as
            // text rather than parsed as numbers.
            if (Value != null && data1 != null && data2 != null && Value[PropertyStatus.kInitialValueNotSet]
                && data1.GetType() == typeof(String) && data2.GetType() == typeof(String))
            {
                String txt1 = data1 as String;
                String txt2 = data2 as String;

                retInt = (int)BrxUtilDb.compare(txt1, txt2);
                GC.KeepAlive(this);
                return retInt;
            }


            //convert to numbers for proper compare
            f2 = f1 = 0;

            // Otherwise both sides are parsed as doubles and compared numerically, with -10
            // returned if either fails to convert.
            if (convertObjectToFloat(data1, ref  f1) != ResultStatus.kOk)
                return -10;
            if (convertObjectToFloat(data2, ref  f2) != ResultStatus.kOk)
                return -10;
            retInt = (int)BrxUtilDb.compare(f1, f2);
            GC.KeepAlive(this);
            return retInt;
        }

        public Units Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Both conversion directions need the shared BrxUtilDb.unitConverter and report
        /// kNullReference when it is absent.
        /// </summary>
        protected ResultStatus convertTextToFloat(String text, ref Double value)
        {
            if (BrxUtilDb.unitConverter == null)
                return ResultStatus.kNullReference;
            Units type = mType;
            ResultStatus ret = BrxUtilDb.unitConverter.fromString(type, text, ref  value);
            GC.KeepAlive(this);
            return ret;
        }

        protected ResultStatus convertFloatToText(Double value, ref String text)
        {
            if (BrxUtilDb.unitConverter == null)
                return ResultStatus.kNullReference;
            Units type = mType;
            ResultStatus ret = BrxUtilDb.unitConverter.toString(type, value, ref  text);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Only an exact Double or String is accepted; other numeric types such as Int32 or Single
        /// return kNotThatKindOfElement, and null returns kNullReference.
        /// </summary>
        protected ResultStatus convertObjectToFloat(Object @object, ref Double value)
        {
            ResultStatus ret = ResultStatus.kOk;

            if (@object == null)
                return ResultStatus.kNullReference;

            if (@object.GetType() == typeof(Double))
                value = (Double)@object;
            else if (@object.GetType() == typeof(String))
            {
                if ((String)@object == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                ret = convertTextToFloat((String)@object, ref  value);
            }
            else
                return ResultStatus.kNotThatKindOfElement;

            return ret;
        }

        /// <summary>
        /// When disposing, this class's resources are released first, and the finally block
        /// disposes the base class even if that step throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }

        void releaseResources()
        {
        }
    }
}
