/*
 * Pulls range-validation settings out of a validator for error reporting, and carries an
 * IDisposable pattern with nothing to free. getValidatorData reads the unit, minimum, maximum and
 * range type from the integer and floating-point range validators, and sets only the unit for the
 * character-filter validator. The base showError shows nothing: its result depends only on whether
 * a property was passed, so subclasses override it. Validator is a settable slot.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData.BrxProperties
{
    public class BrxErrorProviderBase : IDisposable
    {
        protected BrxIDataValidation mValidator;

        //***************************************************************************
        // Public constructor(s)

        public BrxErrorProviderBase()
        {
        }

        //***************************************************************************
        // Destructor core work

        private void disposeCore()
        {
        }

        //***************************************************************************
        // BrxErrorProviderBase

        public virtual ResultStatus showError(BrxPropertyBase _property, ResultStatus res, BrxPropertiesContext context)
        {
            // Returns kError when a property is given and kNullReference when it is null.
            if (_property != null)
            {
                return ResultStatus.kError;
            }
            else
            {
                return ResultStatus.kNullReference;
            }
        }

        public BrxIDataValidation Validator
        {
            get => mValidator;
            set => mValidator = value;
        }

        /// <summary>
        /// Fills the ref arguments only as far as the validator type allows; any argument it does
        /// not set keeps the value the caller passed in. It returns kNullReference only for a null
        /// validator.
        /// </summary>
        protected virtual ResultStatus getValidatorData(BrxIDataValidation validator, ref Units unit, ref double minVal,
            ref double maxVal, ref ValidationRangeType rangeType)
        {
            if (validator == null)
            {
                return ResultStatus.kNullReference;
            }

            Type validatorType;
            BrxDataValidationIntRange intValidator;
            BrxDataValidationFloatRange floatValidator;

            validatorType = validator.GetType();
            // rangeType is reset before any branch, so even an unrecognised validator type reports
            // kDontCare for it.
            rangeType = ValidationRangeType.kDontCare;

            // The match is on the exact runtime type, so a class derived from one of these
            // validators falls through every branch and only gets rangeType kDontCare.
            if (validatorType == typeof(BrxDataValidationIntRange))
            {
                intValidator = validator as BrxDataValidationIntRange;
                if (intValidator == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                unit = intValidator.Unit;
                minVal = intValidator.RangeMin;
                maxVal = intValidator.RangeMax;
                rangeType = intValidator.RangeType;
            }
            else if (validatorType == typeof(BrxDataValidationFloatRange))
            {
                floatValidator = validator as BrxDataValidationFloatRange;
                if (floatValidator == null)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }

                unit = floatValidator.Unit;
                minVal = floatValidator.RangeMin;
                maxVal = floatValidator.RangeMax;
                rangeType = floatValidator.RangeType;
            }
            else if (validatorType == typeof(BrxDataValidationCharFilter))
            {
                // A character filter has no numeric range, so minVal and maxVal stay as the caller
                // gave them.
                unit = Units.kString;
            }
            // for other type validators, they don't support IDataValidationRange interfaces.

            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        //***************************************************************************
        // Implementation of IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // disposeCore runs only on an explicit Dispose; a finalizer-driven call with false
            // does nothing.
            if (disposing)
            {
                disposeCore();
            }
        }

        //***************************************************************************
        // IDisposable members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
