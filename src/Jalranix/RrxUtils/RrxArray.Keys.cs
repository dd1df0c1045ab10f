using System;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// The members of RrxArray that its callers and subclasses use beside those in RrxArray.cs.
    /// </summary>
    public partial class RrxArray
    {
        /// <summary>
        /// Arrays compare by their data id.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            RrxArray array = obj as RrxArray;
            if (array == null)
            {
                return -1;
            }
            return mId.CompareTo(array.mId);
        }

        public virtual ResultStatus add(IComparable key)
        {
            int index = 0;
            return this.add(key, ref index);
        }

        public virtual ResultStatus remove(object key)
        {
            int index = 0;
            return this.remove(key, ref index);
        }

        /// <summary>
        /// On return, index is where the removed key stood.
        /// </summary>
        public ResultStatus remove(object key, ref int index)
        {
            if (key == null)
            {
                return ResultStatus.kNullReference;
            }
            if (!this.find(key, ref index))
            {
                return ResultStatus.kNotFound;
            }
            mKeys.RemoveAt(index);
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Compares the key stored at index with key: below zero when the stored key sorts first.
        /// RrxIData keys compare under this array's context; double keys within the tolerance and
        /// string keys without case when the array is set so.
        /// </summary>
        protected int compareTo(int index, object key)
        {
            IComparable item = mKeys[index];
            if (mbKeyIsDouble && item is double && key is double)
            {
                return (int)RrxUtilDb.compare((double)item, (double)key);
            }
            if (mbKeyIsStringNotCaseSensitive && item is string && key is string)
            {
                return (int)RrxUtilDb.compare((string)item, (string)key, false);
            }
            RrxIData data = item as RrxIData;
            if (data != null)
            {
                return data.CompareTo(key, mnContext);
            }
            return item.CompareTo(key);
        }
    }
}
