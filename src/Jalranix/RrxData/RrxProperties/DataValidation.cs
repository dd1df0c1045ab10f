/*
 * Validates, compares and formats property values through validators that can be chained. A single
 * validator runs its overridable validate and reports any non-kOk result, provided it is attached
 * to an error provider and to a property that shows errors. The base versions return
 * kNotImplementable, kInvalid and an empty string. The array holds validators in the order added
 * and runs each one's reporting validation in turn, stopping at the first failure; for compare and
 * toString it takes the first informative answer. The array's add method also sets each
 * validator's property, which error reporting needs.
 */
using System;
using Jalranix.RrxEnums;
using System.Collections.Generic;
using System.Linq;

namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// Base class for property value validation.  Stores the property and the error provider to which it 
    /// is attached.
    /// </summary>
    public class RrxDataValidation : RrxIDataValidation, IDisposable
    {
        protected RrxPropertyBase mProperty;

        protected RrxErrorProviderBase mErrorProvider;

        public RrxDataValidation() 
        { 
            mProperty = null;
            mErrorProvider = null;
        }

        public virtual ResultStatus validate(Object value, ref Object interpretedValue)
        {
            return RrxEnums.ResultStatus.kNotImplementable;
        }

        public virtual CompareStatus compare(Object value1, Object value2)
        {
            return CompareStatus.kInvalid;
        }

        public virtual string toString(Object value)
        {
            return string.Empty;
        }

        /// <summary>
        /// Errors are shown only when there is an error provider and a property whose ShowErrors is
        /// set. The status is returned unchanged either way, so callers still see failures that
        /// were not shown.
        /// </summary>
        public ResultStatus validateAndProvideError(Object value, ref object interpretedValue)
        {
            ResultStatus result = validate(value, ref interpretedValue);
            if (mErrorProvider != null)
            {
                if (mProperty != null && mProperty.ShowErrors && result != ResultStatus.kOk)
                    mErrorProvider.showError(this, mProperty, result);
            }

            return result;
        }

        public RrxPropertyBase Property
        {
            get { return mProperty; }
            set { mProperty = value; }
        }

        public RrxErrorProviderBase ErrorProvider
        {
            get { return mErrorProvider; }
            set { mErrorProvider = value; }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    };

    public class RrxDataValidationArray : RrxIDataValidation, IDisposable
    {
        protected readonly List<RrxIDataValidation> mItems = new List<RrxIDataValidation>();

        public RrxDataValidationArray() { }

        public virtual ResultStatus validate(Object value, ref Object interpretedValue)
        {
            ResultStatus result = ResultStatus.kOk;
            RrxDataValidation validator;
            Object ivalue = null;
            if (value == null) 
                return ResultStatus.kNullReference;

            if (mItems.Count < 1)
            {
                interpretedValue = value;
                return ResultStatus.kOk;
            }

            // Each validator gets the original value, not the previous validator's interpretation,
            // and interpretedValue is only overwritten after a pass. Example: if the first of two
            // validators passes and the second fails, the caller gets the second's status and the
            // first's interpreted value.
            foreach (RrxIDataValidation ival in mItems)
            {
                validator = (RrxDataValidation)ival;
                if (validator != null)
                {
                    result = validator.validateAndProvideError(value, ref ivalue);
                    if (result != ResultStatus.kOk)
                        break;
                    interpretedValue = ivalue;
                }
            }

            return result;
        }

        public virtual CompareStatus compare(Object value1, Object value2)
        {
            CompareStatus result = CompareStatus.kInvalid;
            if (value1 == null) return CompareStatus.kInvalid;
            if (value2 == null) return CompareStatus.kInvalid;

            if (mItems.Count < 1) return CompareStatus.kInvalid;

            // The first validator whose answer is not kInvalid decides the result. If every
            // validator gives kInvalid, kInvalid is returned.
            foreach (RrxIDataValidation ival in mItems)
            {
                RrxDataValidation validator = (RrxDataValidation)ival;
                if (validator != null)
                {
                    result = validator.compare(value1, value2);
                    if (result != CompareStatus.kInvalid)
                        break;
                }
            }

            return result;
        }

        public virtual string toString(Object value)
        {
            string str = null;
            if (mItems.Count < 1)
                return string.Empty;

            // The first non-empty string wins. If none is non-empty, whatever the last validator
            // returned is passed back.
            foreach (RrxIDataValidation ival in mItems)
            {
                RrxDataValidation validator = (RrxDataValidation)ival;
                if (validator != null)
                {
                    str = validator.toString(value);
                    if (!string.IsNullOrEmpty(str))
                        break;
                }
            }

            return str;
        }

        public ResultStatus add(RrxDataValidation validator, RrxPropertyBase _property)
        {
            if (validator == null)
                return ResultStatus.kNullReference;

            if (_property == null)
                return ResultStatus.kNullReference;

            // Validators run in insertion order. The property is assigned here but the error
            // provider is not, so the provider must be set on the validator separately before its
            // errors can be shown.
            mItems.Add(validator);
            validator.Property = _property;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// After clearing, validate passes any non-null value through unchanged as its own
        /// interpretation.
        /// </summary>
        public void removeAll()
        {
            mItems.Clear();
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    };
};
