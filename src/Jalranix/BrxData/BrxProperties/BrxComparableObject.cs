/*
 * Pairs a value with an optional validation array and hands text conversion and ordering to that
 * array, so instances can be shown and sorted through ToString and IComparable. Without an array,
 * ToString yields an empty string and CompareTo yields -10 instead of an ordering.
 */
using System;

namespace Jalranix.BrxData.BrxProperties
{
    public class BrxComparableObject : IComparable
    {
        /// <summary>
        /// Null unless supplied through the two-argument constructor, init or the ValidationArray
        /// setter; every operation in this class checks for it.
        /// </summary>
        protected BrxDataValidationArray mValidationArray;
        protected object mValue;

        public BrxComparableObject(BrxDataValidationArray validationArray, object value)
        {
            mValidationArray = validationArray;
            mValue = value;
        }

        public BrxComparableObject(object value)
        {
            mValidationArray = null;
            mValue = value;
        }

        public BrxComparableObject()
        {
            mValidationArray = null;
            mValue = null;
        }

        public override String ToString()
        {
            BrxDataValidationArray arr = mValidationArray;

            if (arr != null)
            {
                String text = arr.toString(mValue);
                GC.KeepAlive(this);
                return text;
            }

            GC.KeepAlive(this);
            return String.Empty;
        }

        #region IComparable Members

        /// <summary>
        /// When the argument is itself a BrxComparableObject, its inner Value is compared rather
        /// than the wrapper, so two wrappers compare by value. The array's result is cast to int
        /// inside a context marked as a compare event.
        /// </summary>
        public virtual int CompareTo(Object val)
        {
            BrxPropertiesContext context = null;
            if (val is BrxComparableObject)
            {
                val = ((BrxComparableObject)val).Value;
            }
            if (mValidationArray != null)
            {
                using (context = new BrxPropertiesContext())
                {
                    context.Type = Jalranix.BrxEnums.PropertiesContextType.kEventCompareTo;
                    int result = (int)mValidationArray.compare(mValue, val, context);
                    GC.KeepAlive(this);
                    return result;
                }
            }

            GC.KeepAlive(this);
            // -10 signals that no validation array is set; it is not a normal ordering result.
            return -10;
        }

        #endregion

        protected void init(BrxDataValidationArray validationArray, Object value)
        {
            mValidationArray = validationArray;
            mValue = value;
        }

        public BrxDataValidationArray ValidationArray
        {
            get { return mValidationArray; }
            set { mValidationArray = value; }
        }

        public Object Value
        {
            get { return mValue; }
            set { mValue = value; }
        }
    }
}
