using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Elements with one value each, kept sorted by element id; an element stands once.
    /// </summary>
    public class BrxGenericSortedArray : IDisposable
    {
        private readonly List<Element> mKeys = new List<Element>();
        private readonly List<object> mValues = new List<object>();

        private static int compare(Element a, Element b)
        {
            return a.Id.IntegerValue.CompareTo(b.Id.IntegerValue);
        }

        /// <summary>
        /// True when key stands in the array; index is where it stands or would be inserted.
        /// </summary>
        public bool find(Element key, ref int index)
        {
            int lo = 0, hi = mKeys.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                int c = compare(mKeys[mid], key);
                if (c == 0)
                {
                    index = mid;
                    return true;
                }
                if (c < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            index = lo;
            return false;
        }

        /// <summary>
        /// Inserts key with its value at its sorted place; a key already there gets the new value.
        /// </summary>
        public void insertSorted(Element key, object value)
        {
            if (key == null)
                return;
            int index = 0;
            if (find(key, ref index))
            {
                mValues[index] = value;
                return;
            }
            mKeys.Insert(index, key);
            mValues.Insert(index, value);
        }

        public Jalranix.BrxEnums.ResultStatus getAt(int index, ref Element key, ref object value)
        {
            if (index < 0 || index >= mKeys.Count)
                return Jalranix.BrxEnums.ResultStatus.kNotFound;
            key = mKeys[index];
            value = mValues[index];
            return Jalranix.BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The value held for key, or null when key does not stand in the array.
        /// </summary>
        public object getAt(Element key)
        {
            int index = 0;
            if (key == null || !find(key, ref index))
                return null;
            return mValues[index];
        }

        public int size()
        {
            return mKeys.Count;
        }

        public void reset()
        {
            mKeys.Clear();
            mValues.Clear();
        }

        public void Dispose()
        {
            reset();
        }
    }
}
