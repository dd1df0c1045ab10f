using System;
using System.Collections.Generic;
using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// The validators of one property, run in the order they were added.
    /// </summary>
    public class DrxDataValidationArray : DrxIDataValidation, IDisposable
    {
        protected readonly List<DrxDataValidation> mItems = new List<DrxDataValidation>();

        /// <summary>
        /// A null value is refused; with no validators the value passes unchanged. Each validator
        /// reports its own failure, and the first failure ends the run; interpretedValue keeps
        /// the result of the last validator that passed.
        /// </summary>
        public virtual ResultStatus validate(object value, ref object interpretedValue)
        {
            ResultStatus result = ResultStatus.kOk;
            object ivalue = null;
            if (value == null)
                return ResultStatus.kNullReference;
            if (mItems.Count < 1)
            {
                interpretedValue = value;
                return ResultStatus.kOk;
            }
            foreach (DrxDataValidation validator in mItems)
            {
                result = validator.validateAndProvideError(value, ref ivalue);
                if (result != ResultStatus.kOk)
                    break;
                interpretedValue = ivalue;
            }
            return result;
        }

        /// <summary>
        /// The first validator that can compare the two values decides.
        /// </summary>
        public virtual CompareStatus compare(object value1, object value2)
        {
            CompareStatus result = CompareStatus.kInvalid;
            if (value1 == null || value2 == null)
                return CompareStatus.kInvalid;
            foreach (DrxDataValidation validator in mItems)
            {
                result = validator.compare(value1, value2);
                if (result != CompareStatus.kInvalid)
                    break;
            }
            return result;
        }

        /// <summary>
        /// The first non-empty text a validator gives.
        /// </summary>
        public virtual string toString(object value)
        {
            string str = string.Empty;
            foreach (DrxDataValidation validator in mItems)
            {
                str = validator.toString(value);
                if (!string.IsNullOrEmpty(str))
                    break;
            }
            return str;
        }

        /// <summary>
        /// Adding a validator binds it to the property.
        /// </summary>
        public ResultStatus add(DrxDataValidation validator, DrxPropertyBase _property)
        {
            if (validator == null || _property == null)
                return ResultStatus.kNullReference;
            mItems.Add(validator);
            validator.Property = _property;
            return ResultStatus.kOk;
        }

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
    }
}
