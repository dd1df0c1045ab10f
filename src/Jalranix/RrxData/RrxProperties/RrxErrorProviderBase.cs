/*
 * Base error-reporting behaviour for validated properties: getValidatorData reads the unit and
 * bounds from a validator by its exact runtime type, and showError returns a status chosen only by
 * whether a property was given. Disposal follows the standard pattern and routes into
 * ReleaseResources, which does nothing here.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;

namespace Jalranix.RrxData.RrxProperties;

public class RrxErrorProviderBase : IDisposable
{
    public RrxErrorProviderBase()
    {
    }

    private void ReleaseResources()
    {
    }

    public virtual ResultStatus showError(RrxIDataValidation validator, RrxPropertyBase _property, ResultStatus res)
    {
        // The validator and incoming res are ignored; one fixed status is returned for a non-null
        // property and another for null.
        return (ResultStatus)(_property != null ? 9 : 3);
    }

    public virtual ResultStatus getValidatorData(RrxIDataValidation validator, ref Units unit, ref double minVal, ref double maxVal)
    {
        if (validator == null)
        {
            return ResultStatus.kNullReference;
        }

        var type = validator.GetType();
        // Exact type comparison, so a subclass of a range validator matches no branch and returns
        // kOk with the ref arguments untouched.
        if (type == typeof(RrxDataValidationIntRange))
        {
            if (validator is not RrxDataValidationIntRange rrxDataValidationIntRange)
            {
                return ResultStatus.kNullReference;
            }

            unit = rrxDataValidationIntRange.Unit;
            minVal = rrxDataValidationIntRange.RangeMin;
            maxVal = rrxDataValidationIntRange.RangeMax;
        }
        else if (type == typeof(RrxDataValidationFloatRange))
        {
            if (validator is not RrxDataValidationFloatRange rrxDataValidationFloatRange)
            {
                return ResultStatus.kNullReference;
            }

            unit = rrxDataValidationFloatRange.Unit;
            minVal = rrxDataValidationFloatRange.RangeMin;
            maxVal = rrxDataValidationFloatRange.RangeMax;
        }
        else if (type == typeof(RrxDataValidationCharFilter))
        {
            // Only the unit is set here; minVal and maxVal keep the caller's values.
            unit = Units.kString;
        }

        return ResultStatus.kOk;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // Managed cleanup runs only on explicit disposal, not when called with false.
            ReleaseResources();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
