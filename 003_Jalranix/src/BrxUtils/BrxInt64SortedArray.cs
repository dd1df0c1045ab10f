namespace Jalranix.BrxUtils
{
    using Jalranix.BrxEnums;

    using System;

    [System.Reflection.DefaultMember("Item")]
    public class BrxInt64SortedArray : BrxInt64Array, IDisposable
    {
        public BrxInt64SortedArray()
        {
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// The input may be unsorted. Values are inserted one by one and repeats are dropped. Only
        /// a null input gives kNullReference.
        /// </summary>
        public ResultStatus addSorted(BrxInt64Array value)
        {
            int num;
            int num2;
            ResultStatus desiredStatus = ResultStatus.kOk;
            num = 0;
            if (value == null)
            {
                desiredStatus = ResultStatus.kNullReference;
                return desiredStatus;
            }
            num2 = value.Count;
            if (0 < num2)
            {
                do
                {
                    this.addSorted(value[num]);
                    num += 1;
                }
                while (num < num2);
            }
            return desiredStatus;
        }

        /// <summary>
        /// Returns the insertion index, or -1 when the value already exists and the list is
        /// unchanged.
        /// </summary>
        public int addSorted(long value)
        {
            int result = 0;
            if (base.Count == 0)
            {
                this.Add(value);
                return 0;
            }

            if (!this.find(value, 0, ref result))
            {
                this.Insert(result, value);
                return result;
            }

            return -1;
        }

        /// <summary>
        /// Returns the removed index, or the insertion point when the value is absent. Both cases
        /// look alike to the caller.
        /// </summary>
        public virtual int remove(long value)
        {
            int index;
            bool num2;
            index = 0;
            num2 = true;
            if (this.find(value, 0, ref index) == num2)
            {
                this.RemoveAt(index);
            }
            return index;
        }

        /// <summary>
        /// Binary search over nStartIndex to Count-1. A hit leaves index on the match, and a miss
        /// leaves it at the insertion point. Example with 2, 5, 9: searching for 6 gives 2, and
        /// searching for 10 gives 3.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool find(long value, int nStartIndex, ref int index)
        {
            int count = base.Count;
            int num2 = nStartIndex;
            int num = count - 1;
            if (count == 0)
            {
                return false;
            }
            if (nStartIndex <= num)
            {
                do
                {
                    int num3;
                    num3 = (num + num2) / 2;
                    index = num3;
                    if (this[num3] == value)
                    {
                        return true;
                    }
                    if (this[index] > value)
                    {
                        num = index - 1;
                    }
                    else
                    {
                        num2 = index + 1;
                    }
                }
                while (num2 <= num);
            }
            // The final probe may be just below the target, so moving one step right gives the
            // insertion point.
            if (this[index] < value)
            {
                index += 1;
            }
            return false;
        }

        /// <summary>
        /// result receives the shared values in intArray order. Searches only move forward, so
        /// intArray must be ascending or some shared values are missed. An empty intArray returns
        /// before result is cleared.
        /// </summary>
        public ResultStatus intersect(BrxInt64Array intArray, BrxInt64Array result)
        {
            int index = 0;
            int num2;
            int num;
            int lastValidIndex;
            int num3 = 0;
            ResultStatus desiredStatus = ResultStatus.kOk;
            desiredStatus = ResultStatus.kOk;
            num2 = 0;
            if (intArray == null)
            {
                desiredStatus = ResultStatus.kNullReference;
                return desiredStatus;
            }
            if (result == null)
            {
                desiredStatus = ResultStatus.kNullReference;
                return desiredStatus;
            }
            num = intArray.Count;
            if (num == 0)
            {
                return desiredStatus;
            }
            result.Clear();
            // Stops when the search start reaches this list's end, since no values are left to
            // match.
            lastValidIndex = base.Count;
            do
            {
                if (this.find(intArray[num2], index, ref num3))
                {
                    result.Add(intArray[num2]);
                    // Any later match must lie to the right of this one.
                    index = num3 + 1;
                }
                else
                {
                    // The insertion point is the lowest place where a larger value can still
                    // occur.
                    index = num3;
                }
                num2 += 1;
            }
            while ((index < lastValidIndex) && (num2 < num));
            return desiredStatus;
        }

        /// <summary>
        /// result receives the values of this list that are absent from intArray, in ascending
        /// order. Example: 1, 3, 5, 7 minus 3, 4 gives 1, 5, 7.
        /// </summary>
        public ResultStatus difference(BrxInt64Array intArray, BrxInt64Array result)
        {
            BrxInt64SortedArray array;
            int index;
            int num2;
            int num;
            index = 0;
            int num3 = 0;
            int num4 = 0;
            if (intArray == null)
            {
                ResultStatus kNullReference = ResultStatus.kNullReference;
                return kNullReference;
            }
            if (result == null)
            {
                ResultStatus status2 = ResultStatus.kNullReference;
                return status2;
            }
            // Cleared before the empty check, so an empty list always gives an empty result.
            result.Clear();
            ResultStatus desiredStatus = ResultStatus.kOk;
            num2 = this.Count;
            if (num2 == 0)
            {
                return desiredStatus;
            }
            // Only an exact BrxInt64SortedArray is searched as given. Any other array, derived
            // types included, is copied into a sorted one first.
            if (intArray.GetType() == typeof(BrxInt64SortedArray))
            {
                array = intArray as BrxInt64SortedArray;
                if (array == null)
                {
                    desiredStatus = ResultStatus.kNullReference;
                    return desiredStatus;
                }
            }
            else
            {
                array = new BrxInt64SortedArray();
                if (array == null)
                {
                    desiredStatus = ResultStatus.kNullReference;
                    return desiredStatus;
                }
                array.addSorted(intArray);
            }
            num = array.Count;
            do
            {
                if (!array.find(this[index], num3, ref num4))
                {
                    result.Add(this[index]);
                    num3 = num4;
                }
                else
                {
                    num3 = num4 + 1;
                }
                index += 1;
            }
            while ((index < num2) && (num3 < num));
            // When the other list is used up, every remaining value here is missing from it.
            while (index < num2)
            {
                result.Add(this[index]);
                index += 1;
            }
            return desiredStatus;
        }

        /// <summary>
        /// Appends without clearing or merging. The order holds only if this list is empty or ends
        /// below the first value of arr. A null arr is ignored.
        /// </summary>
        public void copyFrom(BrxInt64SortedArray arr)
        {
            int num;
            int num2;
            num = 0;
            if (arr != null)
            {
                num2 = arr.Count;
                if (0 < num2)
                {
                    do
                    {
                        this.Add(arr[num]);
                        num += 1;
                    }
                    while (num < num2);
                }
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
