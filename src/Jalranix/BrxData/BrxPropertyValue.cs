/*
 * Wraps one property's value as initial, current and custom copies, plus a set of status bits, and
 * compares values for sorting and searching. CompareTo works on the current value only. It handles
 * strings, and int, double or bool pairs of the same type, and returns -10 for every other case. A
 * static marker string stands for a value that differs across several selected items. Dispose
 * releases the status bit set.
 */
using System;
using System.Runtime.CompilerServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    public class BrxPropertyValue : BrxIData, IDisposable
    {
        protected object mValueInitial;
        protected object mValueCurrent;
        protected object mValueCustom;
        /// <summary>
        /// Holds one bit for each PropertyStatus value below kSize; the Status indexer reads and
        /// writes it.
        /// </summary>
        protected readonly BrxBitFlag mStatus = new BrxBitFlag((uint)PropertyStatus.kSize);
        protected bool mbResetOverride;

        public BrxPropertyValue()
        {
        }

        /// <summary>
        /// Starts unmodified: initial and current value are both value.
        /// </summary>
        public BrxPropertyValue(object value)
        {
            mValueInitial = value;
            mValueCurrent = value;
        }

        //***************************************************************************
        // Core destructor work

        private void disposeCore()
        {
        }

        //***************************************************************************
        // IData members

        public virtual int CompareTo(object obj, int context)
        {
            return CompareTo(obj);
        }

        /// <summary>
        /// -10 means "not comparable". It is returned for a null argument, a null current value,
        /// unmatched types, or a null string. Callers that test for 0 therefore never treat such a
        /// pair as equal.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            object valueToBeCompare = obj;
            if (obj == null)
            {
                return -10;
            }

            if (mValueCurrent == null)
            {
                return -10;
            }

            // Only an object whose exact type is BrxPropertyValue is unwrapped to its current
            // value. A subclass instance is compared as a raw object and so falls through to -10.
            if (obj.GetType() == typeof(BrxPropertyValue))
            {
                valueToBeCompare = ((BrxPropertyValue) obj).mValueCurrent;
                if (valueToBeCompare == null)
                {
                    return -10;
                }
            }

            // Only the current value has to be a string here. If the other side is not a string,
            // the as-cast yields null and the result is -10.
            if (mValueCurrent.GetType() == typeof(string) )
            {
                string mStrDataCur = (string) mValueCurrent;
                string mStrCompare = valueToBeCompare as string;
                if (mStrDataCur == null)
                {
                    GC.KeepAlive(this);
                    return -10;
                }

                if (mStrCompare == null)
                {
                    GC.KeepAlive(this);
                    return -10;
                }

                CompareStatus retInt = BrxUtilDb.compare(mStrDataCur, mStrCompare);
                GC.KeepAlive(this);
                return (int) retInt;
            }

            // Types are not widened: an int 5 against a double 5.0 matches neither numeric branch
            // and returns -10.
            if (mValueCurrent.GetType() == typeof(int) && valueToBeCompare.GetType() == typeof(int))
            {
                int mIntDataCur = (int) mValueCurrent;
                int mIntCompare = (int) valueToBeCompare;
                CompareStatus retInt = BrxUtilDb.compare(mIntDataCur, mIntCompare);
                GC.KeepAlive(this);
                return (int) retInt;
            }

            if (mValueCurrent.GetType() == typeof(double) && valueToBeCompare.GetType() == typeof(double))
            {
                double mFloatDataCur = (double) mValueCurrent;
                double mFloatCompare = (double) valueToBeCompare;
                CompareStatus retInt = BrxUtilDb.compare(mFloatDataCur, mFloatCompare);
                GC.KeepAlive(this);
                return (int) retInt;
            }

            if (mValueCurrent.GetType() == typeof(bool) && valueToBeCompare.GetType() == typeof(bool))
            {
                bool mbDataCur = (bool) mValueCurrent;
                bool mbCompare = (bool) valueToBeCompare;
                int retInt = 0;
                // bool.CompareTo orders false before true and returns its own sign value, not a
                // CompareStatus.
                retInt = mbDataCur.CompareTo(mbCompare);
                GC.KeepAlive(this);
                return retInt;
            }

            GC.KeepAlive(this);
            return -10;
        }

        public virtual object getDataId(int context)
        {
            return mValueCurrent;
        }

        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
            BrxPropertyValue propValueObj = obj as BrxPropertyValue;
            if (propValueObj != null)
            {
                mValueInitial = propValueObj.mValueInitial;
                mValueCurrent = propValueObj.mValueCurrent;
                mValueCustom = propValueObj.mValueCustom;
                // Copies the status bits through op_Assign into this object's own bit set; the
                // readonly field keeps its instance. ResetOverride is not copied, and a
                // non-BrxPropertyValue argument leaves this object unchanged.
                mStatus.op_Assign(propValueObj.mStatus);
                GC.KeepAlive(this);
            }
        }

        //***************************************************************************
        // BrxPropertyValue

        public static bool isValueMultiple(object value)
        {
            if (value == null)
            {
                return false;
            }

            // Any non-string value becomes null through the as-cast and compares unequal, so only
            // the marker text itself returns true.
            return msValueMultiple == (value as string);
        }

        public static string getValueMultiple()
        {
            return msValueMultiple;
        }

        //***************************************************************************
        // Status

        [IndexerName("Status")]
        public bool this[PropertyStatus status]
        {
            // An index at or past kSize reads as false instead of throwing.
            get
            {
                int nIndex = (int) status;
                if (nIndex < (int) PropertyStatus.kSize)
                {
                    bool mod = mStatus.isModified((uint) status);
                    GC.KeepAlive(this);
                    return mod;
                }

                return false;
            }
            set
            {
                int nIndex = (int) status;
                if (nIndex < (int) PropertyStatus.kSize)
                {
                    mStatus.setModified((uint) status, value);
                    GC.KeepAlive(this);
                }
            }
        } // this [index]

        //***************************************************************************
        // Methods directly compatible with C#

        public object ValueInitial
        {
            get => mValueInitial;
            set => mValueInitial = value;
        }

        public object ValueCurrent
        {
            get => mValueCurrent;
            set => mValueCurrent = value;
        }

        public object ValueCustom
        {
            get => mValueCustom;
            set => mValueCustom = value;
        }

        public bool ResetOverride
        {
            get => mbResetOverride;
            set => mbResetOverride = value;
        }

        //***************************************************************************
        // Implementation of IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeCore();
                }               
                finally
                {
                    // The finally block disposes the status bit set even when disposeCore throws.
                    mStatus.Dispose();
                }
            }
        }

        //***************************************************************************
        // static data

        protected static string msValueMultiple = "VARIABLE";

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
