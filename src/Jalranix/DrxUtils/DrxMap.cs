using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Sorted array of keys with one value per key. The value at index i belongs to key i: every
    /// add and remove changes both lists at the same position.
    /// </summary>
    public class DrxMap : DrxArray
    {
        private readonly List<object> mValues = new List<object>();

        public DrxMap([MarshalAs(UnmanagedType.U1)] bool bSorted, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames, int context)
            : base(bSorted, bUniqueNames, context)
        {
        }

        public DrxMap([MarshalAs(UnmanagedType.U1)] bool bUniqueNames)
            : this(true, bUniqueNames, -1)
        {
        }

        public DrxMap()
        {
        }

        /// <summary>
        /// The value is inserted where the base array placed the key. If the base add fails, for
        /// example on a duplicate key, no value is stored.
        /// </summary>
        public ResultStatus add(IComparable key, object value)
        {
            int nInsertAt = 0;
            ResultStatus status = base.add(key, ref nInsertAt);
            if (status == ResultStatus.kOk)
            {
                mValues.Insert(nInsertAt, value);
            }
            return status;
        }

        /// <summary>
        /// Adds the key with its value, or replaces the value when the key exists.
        /// </summary>
        public ResultStatus setValue(IComparable key, object value)
        {
            int nIndex = 0;
            ResultStatus status = base.add(key, ref nIndex);
            if (status == ResultStatus.kOk)
            {
                mValues.Insert(nIndex, value);
            }
            else if (status == ResultStatus.kFound)
            {
                mValues[nIndex] = value;
            }
            return status;
        }

        public ResultStatus getAt(int index, ref IComparable key, ref object value)
        {
            key = base.getAt(index);
            if (key == null)
            {
                return ResultStatus.kNullReference;
            }
            if (index >= 0 && index < mValues.Count)
            {
                value = mValues[index];
                return ResultStatus.kOk;
            }
            return ResultStatus.kNullReference;
        }

        /// <summary>
        /// Returns the value for key, or null if the key is not found.
        /// </summary>
        public object getValue(object key)
        {
            int nIndex = 0;
            if (find(key, ref nIndex) == false)
            {
                return null;
            }
            if (nIndex >= 0 && nIndex < mValues.Count)
            {
                return mValues[nIndex];
            }
            return null;
        }

        public override ResultStatus remove(object key)
        {
            int nPos = 0;
            ResultStatus status = remove(key, ref nPos);
            if (status == ResultStatus.kOk)
            {
                mValues.RemoveAt(nPos);
            }
            return status;
        }

        public override ResultStatus removeAt(int index)
        {
            ResultStatus status = base.removeAt(index);
            if (status == ResultStatus.kOk)
            {
                mValues.RemoveAt(index);
            }
            return status;
        }

        public override void removeAll()
        {
            base.removeAll();
            mValues.Clear();
        }

        public override void deleteAll()
        {
            base.deleteAll();
            mValues.Clear();
        }

        public List<object> Values
        {
            get { return mValues; }
        }
    }
}
