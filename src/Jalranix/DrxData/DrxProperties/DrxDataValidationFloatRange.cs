/*
 * Validates a floating-point value against a lower and an upper bound, with the ends treated as
 * the range type says, and can read text through the shared unit converter for a given unit. The
 * last accepted number is kept in InterpretedValue as well as handed back. The error provider
 * reads the bounds, unit and range type back to describe the limits.
 */
using System.Runtime.InteropServices;

namespace Jalranix.DrxData.DrxProperties;

public class DrxDataValidationFloatRange : DrxDataValidation
{
    protected double mdRangeMin;
    protected double mdRangeMax;
    protected double mdInterpretedValue;
    protected bool mbUseUnitConversion;
    protected Jalranix.DrxEnums.Units mUnit;
    protected Jalranix.DrxEnums.ValidationRangeType mRangeType;

    /// <summary>
    /// Sets only the bound chosen by bMinimum; the other stays 0.0, and the range type passed with
    /// it governs how the ends are used. Here bMinimum comes before rangeType, the reverse of the
    /// int-range constructor.
    /// </summary>
    public DrxDataValidationFloatRange(double value, [MarshalAs(UnmanagedType.U1)] bool bMinimum, Jalranix.DrxEnums.ValidationRangeType rangeType, [MarshalAs(UnmanagedType.U1)] bool bUseUnitConverter, Jalranix.DrxEnums.Units unitType) 
    { 
    bool b = false ;
 try {
    if (bMinimum)
    mdRangeMin = value;
    else
    mdRangeMax = value;
    mRangeType = rangeType;
    mdInterpretedValue = 0.0;
    mbUseUnitConversion = bUseUnitConverter;
    mUnit = unitType;
        b = true;
    } finally{
        if (!b){
            base.Dispose(true);
        }
    }
}

    public DrxDataValidationFloatRange(double min, double max, Jalranix.DrxEnums.ValidationRangeType rangeType, [MarshalAs(UnmanagedType.U1)] bool bUseUnitConverter, Jalranix.DrxEnums.Units unitType) 
    { 
    bool b = false ;
 try {
    mdRangeMin = min;
    mdRangeMax = max;
    mRangeType = rangeType;
    mdInterpretedValue = 0.0;
    mbUseUnitConversion = bUseUnitConverter;
    mUnit = unitType;
        b = true;
    } finally{
        if (!b){
            base.Dispose(true);
        }
    }
}

    private void cleanup()
    {

    }

    public double RangeMin {
        get { return mdRangeMin; }
        set { mdRangeMin = value; }
    }

    public double RangeMax {
        get { return mdRangeMax; }
        set { mdRangeMax = value; }
    }

    public double InterpretedValue {
        get { return mdInterpretedValue; }
        set { mdInterpretedValue = value; }
    }

    public Jalranix.DrxEnums.ValidationRangeType RangeType {
        get { return mRangeType; }
        set { mRangeType = value; }
    }

    public Jalranix.DrxEnums.Units Unit {
        get { return mUnit; }
        set { mUnit = value; }
    }

    public bool UseUnitConversion {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return mbUseUnitConversion; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { mbUseUnitConversion = value; }
    }

    /// <summary>
    /// A number, or a text read as a number (in the unit, when the unit converter is used), is
    /// taken when it lies in the range and handed back as the interpreted value; one outside the
    /// range gives kOutOfRange, whose message names the range.
    /// </summary>
    public override Jalranix.DrxEnums.ResultStatus validate(object value, ref object interpretedValue)
    {
        double number = 0.0;
        // Only a string or a boxed double is accepted. A boxed int or float is not a double here
        // and gives kNotNumeric, and null gives kNullReference.
        if (value is string text)
        {
            // With the converter on, any non-kOk status it returns is passed back unchanged.
            // Without it, text is parsed with the current culture and NumberStyles.Float, so
            // "1.5e3" reads as 1500 where the decimal separator is a dot.
            Jalranix.DrxEnums.ResultStatus status = mbUseUnitConversion ? Jalranix.DrxUtils.DrxUtilDb.unitConverter.fromString(mUnit, text, ref number)
                : (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out number) ? Jalranix.DrxEnums.ResultStatus.kOk : Jalranix.DrxEnums.ResultStatus.kNotNumeric);
            if (status != Jalranix.DrxEnums.ResultStatus.kOk)
                return status;
        }
        else if (value is double d)
            number = d;
        else
            return value == null ? Jalranix.DrxEnums.ResultStatus.kNullReference : Jalranix.DrxEnums.ResultStatus.kNotNumeric;
        // isInRange decides with the range type. A rejected number leaves both the stored
        // interpreted value and the caller's ref unchanged.
        if (!isInRange(number, mdRangeMin, mdRangeMax, mRangeType))
            return Jalranix.DrxEnums.ResultStatus.kOutOfRange;
        mdInterpretedValue = number;
        interpretedValue = number;
        return Jalranix.DrxEnums.ResultStatus.kOk;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // cleanup runs inside try, so the base is disposed even if cleanup throws.
            try {cleanup(); }
            finally {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        };
    }

}
