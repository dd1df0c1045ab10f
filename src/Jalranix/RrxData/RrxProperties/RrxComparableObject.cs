/*
 * Pairs a value with an optional RrxDataValidationArray that formats and compares it, so the value
 * can be sorted through IComparable. Without a validation array the object prints as an empty
 * string and CompareTo returns -10.
 */
namespace Jalranix.RrxData.RrxProperties
{
    using Jalranix.RrxEnums;
    using Jalranix.RrxUtils;
    using System;

    public class RrxComparableObject : IComparable
    {
        protected RrxDataValidationArray mValidationArray;
        protected object mValue;

        public RrxComparableObject(RrxDataValidationArray validationArray, object value)
        {
            this.mValidationArray = validationArray;
            this.mValue = value;
        }

        public RrxComparableObject(object value)
        {
            this.mValidationArray = null;
            this.mValue = value;
        }

        public RrxComparableObject()
        {
            this.mValidationArray = null;
            this.mValue = null;
        }

        public override string ToString()
        {
            if (this.mValidationArray != null)
            {
                return this.mValidationArray.toString(this.mValue);
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares using this instance's validation array. Another RrxComparableObject is first
        /// unwrapped to its Value, so its own validation array is not consulted. The CompareStatus
        /// comes back as its int value, and -10 is returned whenever no validation array is set,
        /// whatever val is.
        /// </summary>
        public virtual int CompareTo(object val)
        {
            if (this.mValidationArray == null)
            {
                return -10;
            }
            if (val is RrxComparableObject)
            {
                val = ((RrxComparableObject) val).Value;
            }
            CompareStatus status = this.mValidationArray.compare(this.mValue, val);
            return (int) status;
        }

        /// <summary>
        /// Lets derived classes set both fields after construction.
        /// </summary>
        protected void init(RrxDataValidationArray validationArray, object value)
        {
            this.mValidationArray = validationArray;
            this.mValue = value;
        }

        public RrxDataValidationArray ValidationArray
        {
            get
            {
                return this.mValidationArray;
            }
            set
            {
                this.mValidationArray = value;
            }
        }

        public object Value
        {
            get
            {
                return this.mValue;
            }
            set
            {
                this.mValue = value;
            }
        }
    }
}
