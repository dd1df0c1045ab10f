/*
 * Base for objects that report a property's validation error. showError is the hook for
 * subclasses, and getValidatorData pulls the unit, bounds and range type out of a validator so
 * that a message can describe the allowed values. A validator can be kept in Validator, but the
 * helper reads the one passed to it as a parameter.
 */
using Jalranix.DrxEnums;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData.DrxProperties;

public class DrxErrorProviderBase : IDisposable
{
    protected DrxIDataValidation mValidator;

    public DrxErrorProviderBase()
    {
    }

    private void cleanup()
    {

    }

    /// <summary>
    /// The base gives kNotImplementedYet for any property and kNullReference when none is given.
    /// </summary>
    public virtual ResultStatus showError(DrxPropertyBase _property, ResultStatus res)
    {
        return (_property != null) ? ResultStatus.kNotImplementedYet : ResultStatus.kNullReference;
    }

    public DrxIDataValidation Validator {
        get { return mValidator; }
        set { mValidator = value; }
    }

    protected virtual ResultStatus getValidatorData(DrxIDataValidation validator, ref Units unit, ref double minVal, ref double maxVal, ref ValidationRangeType rangeType)
    {
        if (validator == null)
        {
            return ResultStatus.kNullReference;
        }
        // Types are matched exactly, so a subclass of a range validator falls through to kOk, with
        // rangeType reset to kDontCare and the other outputs untouched.
        Type type = validator.GetType();
        rangeType = ValidationRangeType.kDontCare;
        if (type == typeof(DrxDataValidationIntRange))
        {
            if (!(validator is DrxDataValidationIntRange drxDataValidationIntRange))
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            unit = drxDataValidationIntRange.Unit;
            // Int bounds are widened to double so both range kinds fill the same outputs; for
            // example, 0..100 gives 0.0 and 100.0.
            minVal = (double)drxDataValidationIntRange.RangeMin;
            maxVal = (double)drxDataValidationIntRange.RangeMax;
            rangeType = drxDataValidationIntRange.RangeType;
        }
        else if (type == typeof(DrxDataValidationFloatRange))
        {
            if (!(validator is DrxDataValidationFloatRange drxDataValidationFloatRange))
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            unit = drxDataValidationFloatRange.Unit;
            minVal = drxDataValidationFloatRange.RangeMin;
            maxVal = drxDataValidationFloatRange.RangeMax;
            rangeType = drxDataValidationFloatRange.RangeType;
        }
        else if (type == typeof(DrxDataValidationCharFilter))
        {
            // A character filter only sets the unit to kString; minVal and maxVal keep the
            // caller's values, and rangeType stays kDontCare.
            unit = Units.kString;
        }
        GC.KeepAlive(this);
        return ResultStatus.kOk;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

}
