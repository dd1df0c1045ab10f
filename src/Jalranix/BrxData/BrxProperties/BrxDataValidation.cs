/*
 * Provides a base validator that reports failed validation through an optional error provider, and
 * a composite that chains several validators together. BrxDataValidation's own validate, compare
 * and toString return fixed results (kNotImplementable, kInvalid, empty string), so subclasses
 * override them, while validateAndProvideError runs validate and passes any result other than kOk
 * to the error provider's showError. BrxDataValidationArray runs each item's
 * validateAndProvideError in list order and stops at the first failure. Its compare and toString
 * return the first item result that is not kInvalid or empty. Only items that are
 * BrxDataValidation instances are consulted, and any other list entries are skipped.
 */
using System;
using System.Runtime.InteropServices;

using Jalranix.BrxEnums;

namespace Jalranix.BrxData.BrxProperties
{
    public class BrxDataValidation: BrxIDataValidation, IDisposable
    {
        /// <summary>
        /// Provider notified when validation fails. While null, failures are only returned and not
        /// reported. It is set through ErrorProvider.
        /// </summary>
        protected BrxErrorProviderBase mErrorProvider;

        public BrxDataValidation()
        {
            mErrorProvider = null;
        }

        private void _BrxDataValidation()
        {
        }

        /// <summary>
        /// The base version leaves interpretedValue untouched. Overrides check the value and write
        /// its interpreted form.
        /// </summary>
        public virtual ResultStatus validate(
          object             value,
          BrxPropertyBase    property,
          BrxPropertiesContext          context,
          ref object         interpretedValue)
        {
            return ResultStatus.kNotImplementable;
        }

        public virtual CompareStatus compare(
          object            value1,
          object            value2,
          BrxPropertiesContext         context)
        {
            return CompareStatus.kInvalid;
        }

        public virtual string toString(
          object  value)
        {
            return string.Empty;
        }

        /// <summary>
        /// This overload takes an explicit showError flag instead of reading property.ShowErrors,
        /// and it passes null rather than the property to showError.
        /// </summary>
        public ResultStatus validateAndProvideError(
          object            value,
          [MarshalAs(UnmanagedType.U1)] bool              showError,
          BrxPropertyBase    property,
          BrxPropertiesContext         context,
          ref object        interpretedValue)
        {
            ResultStatus retValue = validate(value,
              property,
              context,
              ref interpretedValue);
            // Reading the field once means the null check and the call use the same reference.
            BrxErrorProviderBase tempErrorProvider = this.mErrorProvider;
            if (tempErrorProvider != null)
            {
                if (showError && (retValue != ResultStatus.kOk))
                {
                    tempErrorProvider.showError(null, retValue, context);
                }
            }

            // Keeps this instance reachable until validate and showError have returned.
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Reports an error only when a provider is set, the property is non-null with ShowErrors
        /// on, and the result is not kOk.
        /// </summary>
        public ResultStatus validateAndProvideError(
          object           value,
          BrxPropertyBase   property,
          BrxPropertiesContext        context,
          ref object       interpretedValue)
        {
            ResultStatus retValue = validate(value,
              property,
              context,
              ref interpretedValue);

            // process error messages
            if (this.mErrorProvider != null)
            {
                if ((property != null) && 
                    (property.ShowErrors) && 
                    (retValue != ResultStatus.kOk))
                {
                    this.mErrorProvider.showError(property, retValue, context);
                }
            }
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Setting null clears the provider. A non-null provider with no Validator is bound back to
        /// this instance, but a provider already bound to another validator keeps that validator.
        /// </summary>
        public BrxErrorProviderBase ErrorProvider
        {
            set
            {
                this.mErrorProvider = value;

                // set this instance as a validator
                if (value != null && value.Validator == null)
                {
                    this.mErrorProvider.Validator = this;
                }
            }
            get
            {
                return this.mErrorProvider;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool  disposing)
        {
        }

        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public class BrxDataValidationArray : BrxIDataValidation, IDisposable
    {
        /// <summary>
        /// The reference is readonly, but its contents change through add, removeAll or the live
        /// Items list.
        /// </summary>
        protected readonly System.Collections.Generic.List<BrxIDataValidation> mItems = new System.Collections.Generic.List<BrxIDataValidation>();

        public BrxDataValidationArray()
        {
        }

        private void _BrxDataValidationArray()
        {
        }

        /// <summary>
        /// A null value fails with kNullReference before any item runs, even when the list is
        /// empty. All items validate the original value, and the shared newInterpretedValue carries
        /// each item's output into the next call. For example, if the first item returns kOk with 5
        /// and the second fails, interpretedValue ends as 5 and the second item's status is
        /// returned.
        /// </summary>
        public virtual ResultStatus validate(
          object             value,
          BrxPropertyBase    property,
          BrxPropertiesContext          context,
          ref object         interpretedValue)
        {
            ResultStatus retValue = ResultStatus.kOk;
            object newInterpretedValue = null;

            if (value == null)
            {
                return ResultStatus.kNullReference;
            }

            // With no items, the value passes through unchanged as its own interpretation. If the
            // list has items but none is a BrxDataValidation, kOk is returned and interpretedValue
            // is left as it was.
            if (mItems.Count > 0)
            {
                foreach (BrxIDataValidation item in mItems)
                {
                    var itemDataValidation = item as BrxDataValidation;
                    if (itemDataValidation != null)
                    {
                        retValue = itemDataValidation.validateAndProvideError(
                          value,
                          property,
                          context,
                          ref newInterpretedValue);

                        if (retValue != ResultStatus.kOk)
                        {
                            break;
                        }
                        else
                        {
                            interpretedValue = newInterpretedValue;
                        }
                    }
                }
            }
            else
            {
                interpretedValue = value;
                retValue = ResultStatus.kOk;
            }
            return retValue;
        }

        /// <summary>
        /// Returns kInvalid if either value is null or the list is empty. Otherwise the first item
        /// result other than kInvalid wins, and if every item gives kInvalid, the result is
        /// kInvalid.
        /// </summary>
        public virtual CompareStatus compare(
          object            value1,
          object            value2,
          BrxPropertiesContext         context)
        {
            CompareStatus retValue = CompareStatus.kInvalid;

            if (value1 == null)
                return CompareStatus.kInvalid;

            if (value2 == null)
                return CompareStatus.kInvalid;

            if (mItems.Count <= 0)
            {
                return CompareStatus.kInvalid;
            }

            foreach (BrxIDataValidation item in mItems)
            {
                var itemDataValidation = item as BrxDataValidation;
                if (itemDataValidation != null)
                {
                    retValue = itemDataValidation.compare(value1,
                      value2,
                      context);

                    if (retValue != CompareStatus.kInvalid)
                    {
                        break;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// An empty list gives an empty string. If no item yields a non-empty string, the last
        /// consulted item's result is returned, or null when no item is a BrxDataValidation.
        /// </summary>
        public virtual string toString(
          object  value)
        {
            string retValue = null;

            if (mItems.Count <= 0)
            {
                return string.Empty;
            }

            foreach (BrxIDataValidation item in mItems)
            {
                var itemDataValidation = item as BrxDataValidation;
                if (itemDataValidation != null)
                {
                    retValue = itemDataValidation.toString(value);
                    if (!string.IsNullOrEmpty(retValue))
                    {
                        break;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Rejects null with kNullReference. Duplicates are allowed, and each new validator is
        /// appended and so runs after the existing ones.
        /// </summary>
        public ResultStatus @add(
          BrxDataValidation validator)
        {
            if (validator == null)
            {
                return ResultStatus.kNullReference;
            }
            mItems.Add(validator);
            return ResultStatus.kOk;
        }

        public void removeAll()
        {
            mItems.Clear();
        }

        /// <summary>
        /// Returns the live list, so callers' changes affect later validate, compare and toString
        /// calls.
        /// </summary>
        public System.Collections.Generic.List<BrxIDataValidation> Items
        {
            get
            {
                return mItems;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool  disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
