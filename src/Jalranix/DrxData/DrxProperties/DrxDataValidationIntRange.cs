/*
 * Validates an integer against a lower and an upper bound under a range type, accepting an int or
 * its text, and keeps the last accepted number in InterpretedValue besides handing it back. The
 * unit and unit-conversion settings are stored for readers such as the error provider, but
 * validate parses text without the unit converter.
 */
using Jalranix.DrxEnums;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData.DrxProperties;

public class DrxDataValidationIntRange : DrxDataValidation
{
    protected int mnRangeMin;
    protected int mnRangeMax;
    protected int mnInterpretedValue;
    protected bool mbUseUnitConversion;
    protected Units mUnit;
    protected ValidationRangeType mRangeType;

    /// <summary>
    /// Here rangeType comes before bMinimum, the reverse of the float-range constructor. Only the
    /// chosen bound is set; the other stays 0.
    /// </summary>
    public DrxDataValidationIntRange(int value, ValidationRangeType rangeType, [MarshalAs(UnmanagedType.U1)] bool bMinimum, [MarshalAs(UnmanagedType.U1)] bool bUseUnitConverter, Units unitType) 
    { 
    bool b = false ;
 try {
    if (bMinimum)
    mnRangeMin = value;
    else
    mnRangeMax = value;
    mRangeType = rangeType;
    mnInterpretedValue = 0;
    mbUseUnitConversion = bUseUnitConverter;
    mUnit = unitType;
        b = true;
    } finally{
        if (!b){
            base.Dispose(true);
        }
    }
}

    public DrxDataValidationIntRange(int min, int max, ValidationRangeType rangeType, [MarshalAs(UnmanagedType.U1)] bool bUseUnitConverter, Units unitType) 
    { 
    bool b = false ;
 try {
    mnRangeMin = min;
    mnRangeMax = max;
    mRangeType = rangeType;
    mnInterpretedValue = 0;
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

    public int RangeMin {
        get { return mnRangeMin; }
        set { mnRangeMin = value; }
    }

    public int RangeMax {
        get { return mnRangeMax; }
        set { mnRangeMax = value; }
    }

    public int InterpretedValue {
        get { return mnInterpretedValue; }
        set { mnInterpretedValue = value; }
    }

    public bool UseUnitConversion {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return mbUseUnitConversion; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { mbUseUnitConversion = value; }
    }

    public Units Unit {
        get { return mUnit; }
        set { mUnit = value; }
    }

    public ValidationRangeType RangeType {
        get { return mRangeType; }
        set { mRangeType = value; }
    }

    /// <summary>
    /// A whole number, or its text, inside the range, each end closed, open or infinite as the
    /// range type says: kOk with the number as interpreted value, kOutOfRange outside, kNotInteger
    /// for text that is no whole number.
    /// </summary>
    public override ResultStatus validate(object value, ref object interpretedValue)
    {
        int n;
        // Only a boxed int is taken as it is; a long, a double or any other type gives
        // kNotThatKindOfElement, and null gives kNullReference.
        if (value is int i)
            n = i;
        else if (value is string text)
        {
            // Text is trimmed and parsed with int.TryParse in the current culture, so "  42 "
            // gives 42, while "4.0" or a number past int.MaxValue gives kNotInteger.
            if (!int.TryParse(text.Trim(), out n))
                return ResultStatus.kNotInteger;
        }
        else
            return (value == null) ? ResultStatus.kNullReference : ResultStatus.kNotThatKindOfElement;

        // On kOutOfRange the stored interpreted value and the caller's ref keep their old
        // contents.
        bool inside = isInRange(n, mnRangeMin, mnRangeMax, mRangeType);
        if (!inside)
            return ResultStatus.kOutOfRange;
        mnInterpretedValue = n;
        interpretedValue = n;
        return ResultStatus.kOk;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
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
