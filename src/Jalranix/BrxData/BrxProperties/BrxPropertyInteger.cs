/*
 * Implements an integer-valued property for the Brx property grid. It checks edited values,
 * mirrors the current value into a bound control as text, converts between text and int, filters
 * and sorts values, and finds or creates the property inside a BrxPropertyArray. Most paths go
 * through the base class's validateAndConvert, whose converted result is then cast or converted to
 * int. validate compares the converted input with the stored current value, read by
 * getValueCurent, and hands only changed values to base validation. The static getPropertyValue
 * overloads are the read path for callers outside the grid, and they report a value only when
 * kModified is set.
 */
using System;
using System.Windows.Forms;

namespace Jalranix
{
    namespace BrxData
    {
        using BrxEnums;
        using BrxUtils;
        using BrxDataManagers;
        namespace BrxProperties
        {
            public partial class BrxPropertyInteger : BrxPropertyBase
            {
                public BrxPropertyInteger()
                {
                }

                /// <summary>
                /// Returns kNullReference when the property has no value or the input is null.
                /// Otherwise the result is the status of conversion, then of reading the current
                /// value, then of base validation, checked in that order.
                /// </summary>
                public override ResultStatus validate(object value, BrxPropertiesContext context)
                {
                    ResultStatus res = ResultStatus.kOk;
                    BrxPropertyValue propertyValue = base.Value;
                    object convertedValue = null;

                    if (propertyValue == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (value == null)
                    {
                        return ResultStatus.kNullReference;
                    }

                    // validateAndConvert fills convertedValue only when it returns kOk, so the
                    // integer conversion below runs only after a successful check.
                    res = validateAndConvert(value, context, ref convertedValue);
                    // On a failed conversion the control text is put back to the stored current
                    // value, so the rejected input does not stay on screen.
                    if (res != ResultStatus.kOk)
                    {
                        mControl.Text = Convert.ToString(propertyValue.ValueCurrent);
                        GC.KeepAlive(this);
                        return res;
                    }

                    int newValue = Convert.ToInt32(convertedValue);
                    // Starts one above newValue so that, when the current value is multiple, the
                    // inequality below always holds and base validation always runs.
                    int valueCurent = newValue + 1;
                    if (!BrxPropertyValue.isValueMultiple(propertyValue.ValueCurrent))
                    {
                        // When Value or its current value is null, getValueCurent returns -1 and
                        // leaves res as kOk. For example, a null current value with newValue 7
                        // gives -1 != 7, so base validation runs; with newValue -1 it is skipped.
                        valueCurent = getValueCurent(ref res);
                    }
                    // res is kNotThatKindOfElement when the current value is neither an int nor a
                    // string, and that status is returned without validating.
                    if (res != ResultStatus.kOk)
                    {
                        return res;
                    }

                    // Only a changed value goes through base.validate; re-entering the current
                    // value is accepted as it is.
                    if (valueCurent != newValue)
                    {
                        ResultStatus resultStatus = base.validate(newValue, context);
                        if (resultStatus != ResultStatus.kOk)
                        {
                            return resultStatus;
                        }
                    }

                    return ResultStatus.kOk;
                }

                /// <summary>
                /// The base connection runs first, then the current value is pushed into the
                /// control as text. A null Value is reported before a failing base status.
                /// </summary>
                public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
                {
                    ResultStatus res = ResultStatus.kOk;
                    res = base.connectToControl(control, context);
                    BrxPropertyValue value = Value;
                    if (value == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (res != ResultStatus.kOk)
                    {
                        return res;
                    }
                    ResultStatus resultStatus = setValueToControl(Convert.ToString(value.ValueCurrent), context);
                    GC.KeepAlive(this);
                    return resultStatus;
                }
                /// <summary>
                /// With kIgnoreValidation set, the value goes to the base unchanged rather than
                /// converted to text; otherwise its string form is passed on.
                /// </summary>
                public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
                {
                    if (Value != null && Value[PropertyStatus.kIgnoreValidation])
                    {
                        return base.setValueToControl(value, context);
                    }
                    string text = Convert.ToString(value);
                    if (text == null)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }
                    return base.setValueToControl(text, context);
                }
                /// <summary>
                /// Reads the stored current value as an int: a boxed int is unboxed and a string is
                /// parsed. Any other type returns -1 with res set to kNotThatKindOfElement. When
                /// Value or its current value is null it returns -1 and does not touch res, so the
                /// caller's status stays as it was.
                /// </summary>
                public int getValueCurent(ref ResultStatus res)
                {
                    BrxPropertyValue value = Value;
                    int result = -1;
                    if (value == null)
                    {
                        return -1;
                    }
                    if (value.ValueCurrent == null)
                    {
                        GC.KeepAlive(this);
                        return -1;
                    }
                    res = ResultStatus.kNotThatKindOfElement;
                    if (value.ValueCurrent.GetType() == typeof(int))
                    {
                        result = (int)value.ValueCurrent;
                        res = ResultStatus.kOk;
                    }
                    else if (value.ValueCurrent.GetType() == typeof(string))
                    {
                        string text = (string)value.ValueCurrent;
                        if (text == null)
                        {
                            GC.KeepAlive(this);
                            return -1;
                        }
                        // Convert.ToInt32 throws FormatException for text such as "abc" and
                        // OverflowException beyond int range, instead of setting res.
                        result = Convert.ToInt32(text);
                        res = ResultStatus.kOk;
                    }
                    GC.KeepAlive(this);
                    return result;
                }
                /// <summary>
                /// Returns the existing BrxPropertyInteger with this name if the array holds one;
                /// otherwise a new property is named, indexed and added. A property of another type
                /// under the same name is not reused, so a new one is added beside it.
                /// </summary>
                public static BrxPropertyInteger createProperty(string name, BrxPropertyArray properties, int index, bool multiEdit)
                {
                    if (name == null)
                    {
                        return null;
                    }
                    if (properties == null)
                    {
                        return null;
                    }
                    BrxPropertyInteger brxPropertyInteger = (properties.get(name) as BrxPropertyInteger);
                    if (brxPropertyInteger == null)
                    {
                        brxPropertyInteger = new BrxPropertyInteger();
                        if (brxPropertyInteger == null)
                        {
                            return null;
                        }
                        brxPropertyInteger.msName = name;
                        brxPropertyInteger.mnIndex = index;
                        brxPropertyInteger.msControlName = name;
                        brxPropertyInteger.mbMultiEdit = multiEdit;
                        properties.add(brxPropertyInteger);
                    }
                    return brxPropertyInteger;
                }
                /// <summary>
                /// As the float property: kNotModified leaves value untouched; errors are shown
                /// only for properties that are validated, available and editable.
                /// </summary>
                public static ResultStatus getPropertyValue(ref int value, string name, BrxPropertyArray properties, bool bShowErrors)
                {
                    ResultStatus ret = ResultStatus.kOk;
                    if (name == null || properties == null)
                        return ResultStatus.kNullReference;
                    BrxPropertyInteger prop = properties.get(name) as BrxPropertyInteger;
                    if (prop == null || prop.Value == null)
                        return ResultStatus.kNullReference;
                    object converted = null;
                    // The context marks this call as a get-value event for validateAndConvert, and
                    // the using block disposes it on every return path, including the early
                    // returns inside it.
                    using (BrxPropertiesContext context = new BrxPropertiesContext())
                    {
                        context.Type = PropertiesContextType.kEventGetPropertyValue;
                        if (bShowErrors &&
                            prop.Value[PropertyStatus.kIgnoreValidation] == false &&
                            prop.Value[PropertyStatus.kNotAvailable] == false &&
                            prop.Value[PropertyStatus.kUiReadOnly] == false)
                        {
                            // mbShowErrors is raised only around this one validation, so errors
                            // appear here but not during other conversions.
                            prop.mbShowErrors = true;
                            ret = prop.validateAndConvert(prop.Value.ValueCurrent, context, ref converted);
                            prop.mbShowErrors = false;
                            if (ret != ResultStatus.kOk)
                                return ret;
                        }
                        // Validation runs before the modified check, so an unmodified but invalid
                        // value still reports its error; an unmodified valid value gives
                        // kNotModified.
                        if (prop.Value[PropertyStatus.kModified] == false)
                            return ResultStatus.kNotModified;
                        // value is written only on this path, after both checks passed;
                        // Convert.ToInt32 accepts a boxed int or numeric text.
                        value = Convert.ToInt32(prop.Value.ValueCurrent);
                    }
                    return ret;
                }
                /// <summary>
                /// Same as the four-argument form with bShowErrors false, so no validation runs
                /// before the value is read.
                /// </summary>
                public static ResultStatus getPropertyValue(ref int value, string name, BrxPropertyArray properties)
                {
                    return getPropertyValue(ref value, name, properties, false);
                }
                /// <summary>
                /// Replaces the contents of filterOps with the fixed set of operator codes offered
                /// for integers; a null list gives kNullReference and is left untouched.
                /// </summary>
                public override ResultStatus getFilterOperators(ref BrxIntArray filterOps)
                {
                    if (filterOps == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    filterOps.Clear();
                    filterOps.Add(0);
                    filterOps.Add(1);
                    filterOps.Add(4);
                    filterOps.Add(5);
                    filterOps.Add(6);
                    filterOps.Add(7);
                    GC.KeepAlive(this);
                    return ResultStatus.kOk;
                }
                /// <summary>
                /// Any non-null value is turned into text with Convert.ToString, without checking
                /// that it is an int.
                /// </summary>
                public override ResultStatus convertValueToString(object value, BrxPropertiesContext context, ref string converted)
                {
                    if (value == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    converted = Convert.ToString(value);
                    GC.KeepAlive(this);
                    return ResultStatus.kOk;
                }
                /// <summary>
                /// Unlike most methods here, bad text does not yield a status: Convert.ToInt32
                /// throws for non-numeric or out-of-range text.
                /// </summary>
                public override ResultStatus convertValueFromString(string value, BrxPropertiesContext context, ref object converted)
                {
                    if (value == null)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }
                    converted = Convert.ToInt32(value);
                    GC.KeepAlive(this);
                    return ResultStatus.kOk;
                }
                /// <summary>
                /// Returns kFilterOut when the value fails the comparison with the filter number,
                /// and kDoNotFilterOut when it passes. Only a boxed int is tested; values of any
                /// other type, and any operator not listed below, are kept.
                /// </summary>
                public override ResultStatus isValueFilteredOut(object value, string filter, FilterOperator filterOperator)
                {
                    if (value == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (filter == null)
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }
                    if (value.GetType() != typeof(int))
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kDoNotFilterOut;
                    }
                    int val = (int)value;
                    // The filter text is parsed with Convert.ToInt32, so a non-numeric filter
                    // throws rather than returning a status.
                    CompareStatus compareStatus = BrxUtilDb.compare(val, Convert.ToInt32(filter));
                    if (filterOperator == FilterOperator.kEquals)
                    {
                        if (compareStatus != CompareStatus.kEquals)
                        {
                            return ResultStatus.kFilterOut;
                        }
                        GC.KeepAlive(this);
                        return ResultStatus.kDoNotFilterOut;
                    }
                    if (filterOperator == FilterOperator.kDiffers)
                    {
                        return ((compareStatus == CompareStatus.kEquals) ? ResultStatus.kFilterOut : ResultStatus.kDoNotFilterOut);
                    }
                    // For kLess only kSmaller keeps the value, and kLessOrEqual also keeps
                    // kEquals; the two Bigger operators mirror this with kBigger.
                    if (filterOperator == FilterOperator.kLess)
                    {
                        return ((compareStatus != CompareStatus.kSmaller) ? ResultStatus.kFilterOut : ResultStatus.kDoNotFilterOut);
                    }
                    if (filterOperator == FilterOperator.kLessOrEqual)
                    {
                        if (compareStatus != CompareStatus.kSmaller && compareStatus != CompareStatus.kEquals)
                        {
                            return ResultStatus.kFilterOut;
                        }
                        return ResultStatus.kDoNotFilterOut;
                    }
                    if (filterOperator == FilterOperator.kBigger)
                    {
                        return ((compareStatus != CompareStatus.kBigger) ? ResultStatus.kFilterOut : ResultStatus.kDoNotFilterOut);
                    }
                    if (filterOperator == FilterOperator.kBiggerOrEqual)
                    {
                        if (compareStatus == CompareStatus.kBigger || compareStatus == CompareStatus.kEquals)
                        {
                            return ResultStatus.kDoNotFilterOut;
                        }
                        return ResultStatus.kFilterOut;
                    }
                    return ResultStatus.kDoNotFilterOut;
                }
                /// <summary>
                /// Orders two values for sorting. When the initial value is not set and both are
                /// strings, they are compared as text. Otherwise each is converted with
                /// validateAndConvert. A null or unconvertible value gives -10; otherwise the
                /// CompareStatus of the two ints is returned as an int.
                /// </summary>
                public override int compareValues(object data1, object data2, BrxPropertiesContext context)
                {
                    ResultStatus firstStatus = ResultStatus.kOk;
                    ResultStatus secondStatus = ResultStatus.kOk;
                    ResultStatus firstValidation = ResultStatus.kOk;
                    ResultStatus secondValidation = ResultStatus.kOk;
                    int valueCompare = 0;
                    int valueToCompare = 0;

                    object firstConverted = null;
                    object secondConverted = null;
                    BrxPropertyValue value = Value;
                    if (value != null && data1 != null && data2 != null && value[PropertyStatus.kInitialValueNotSet] && data1.GetType() == typeof(string) && data2.GetType() == typeof(string))
                    {
                        string firstText = data1 as string;
                        string secondText = data2 as string;
                        CompareStatus compareStatus = BrxUtilDb.compare(firstText, secondText);
                        GC.KeepAlive(this);
                        return (int)compareStatus;
                    }

                    // Errors are switched off while each value is converted, so sorting never
                    // shows validation messages; the saved flag is restored after each conversion.
                    bool mbShowErrorsForInit = mbShowErrors;
                    mbShowErrors = false;

                    if (data1 == null)
                    {
                        firstStatus = ResultStatus.kNullReference;
                    }
                    else
                    {
                        firstConverted = null;
                        firstValidation = validateAndConvert(data1, context, ref firstConverted);
                        if (firstValidation != ResultStatus.kOk)
                        {
                            firstStatus = firstValidation;
                        }
                        else
                        {
                            // The unboxing cast needs validateAndConvert to have stored a boxed
                            // int; any other type throws InvalidCastException.
                            valueCompare = (int)firstConverted;
                            firstStatus = ResultStatus.kOk;
                        }
                    }

                    mbShowErrors = mbShowErrorsForInit;

                    if (firstStatus != ResultStatus.kOk)
                    {
                        return -10;
                    }

                    mbShowErrors = false;

                    if (data2 == null)
                    {
                        secondStatus = ResultStatus.kNullReference;
                    }
                    else
                    {
                        secondConverted = null;
                        secondValidation = validateAndConvert(data2, context, ref secondConverted);
                        if (secondValidation != ResultStatus.kOk)
                        {
                            secondStatus = secondValidation;
                        }
                        else
                        {
                            valueToCompare = (int)secondConverted;
                            secondStatus = ResultStatus.kOk;
                        }
                    }

                    mbShowErrors = mbShowErrorsForInit;

                    if (secondStatus != ResultStatus.kOk)
                    {
                        return -10;
                    }

                    CompareStatus valueCompareStatus = BrxUtilDb.compare(valueCompare, valueToCompare);
                    GC.KeepAlive(this);
                    return (int)valueCompareStatus;
                }
                /// <summary>
                /// Converts through validateAndConvert and unboxes the result. value is left
                /// unchanged on any failure, and the same boxed-int requirement as in compareValues
                /// applies to the cast.
                /// </summary>
                protected ResultStatus convertObjectToInt(object @object, BrxPropertiesContext context, ref int value)
                {
                    if (@object == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    ResultStatus resultStatus = ResultStatus.kOk;
                    object valueForOk = null;
                    resultStatus = validateAndConvert(@object, context, ref valueForOk);
                    if (resultStatus != ResultStatus.kOk)
                    {
                        return resultStatus;
                    }
                    value = (int)valueForOk;
                    return ResultStatus.kOk;
                }
            }
        }
    }
}
