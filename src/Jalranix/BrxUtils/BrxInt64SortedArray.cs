/*
 * Holds 64-bit integers that addSorted keeps ascending and free of duplicates, and offers set
 * operations over them. find is a binary search that reports either a match or the index where the
 * value would go. addSorted inserts at that index and remove deletes at a match. intersect and
 * difference call find with a start index that only moves forward, so each makes one merge-like
 * pass. copyFrom and the inherited Add append without sorting, and null array arguments to
 * addSorted, intersect and difference return ResultStatus.kNullReference.
 */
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
        /// Each element goes through the single-value overload, so the input can be in any order,
        /// and values already present are dropped without being reported.
        /// </summary>
        public ResultStatus addSorted(BrxInt64Array value)
        {
            int i;
            int count;
            ResultStatus desiredStatus = ResultStatus.kOk;
            i = 0;
            if (value == null)
            {
                desiredStatus = ResultStatus.kNullReference;
                return desiredStatus;
            }
            count = value.Count;
            if (0 < count)
            {
                do
                {
                    this.addSorted(value[i]);
                    i += 1;
                }
                while (i < count);
            }
            return desiredStatus;
        }

        /// <summary>
        /// Returns the index the value was inserted at, or -1 when the value is already present and
        /// nothing changes. Example: in [10, 20, 30], find leaves 2 for 25, so 25 goes in at 2.
        /// </summary>
        public virtual int addSorted(long value)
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
        /// Returns the removed entry's former index. If the value is absent, nothing is removed and
        /// the insertion point from find comes back instead, which is 0 for an empty array.
        /// </summary>
        public virtual int remove(long value)
        {
            int index;
            index = 0;
            if (this.find(value, 0, ref index))
            {
                this.RemoveAt(index);
            }
            return index;
        }

        /// <summary>
        /// Searches the entries from nStartIndex to the end. A match returns true with index on it.
        /// A miss leaves index at the last probe, plus one if that entry is below value, which is
        /// the insertion point. Example: 25 in [10, 20, 30] probes 20, then 30, and leaves 2; 35
        /// leaves 3.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool find(long value, int nStartIndex, ref int index)
        {
            int count = base.Count;
            int low = nStartIndex;
            int high = count - 1;
            if (count == 0)
            {
                return false;
            }
            if (nStartIndex <= high)
            {
                do
                {
                    int middle;
                    middle = (high + low) / 2;
                    index = middle;
                    if (this[middle] == value)
                    {
                        return true;
                    }
                    if (this[index] > value)
                    {
                        high = index - 1;
                    }
                    else
                    {
                        low = index + 1;
                    }
                }
                while (low <= high);
            }
            if (this[index] < value)
            {
                index += 1;
            }
            return false;
        }

        /// <summary>
        /// Adds input values found here to result, in input order. The search start only advances,
        /// so matches are found only when the input is ascending. An empty input returns before the
        /// clear and leaves result untouched. Example: this [1, 3, 5, 7] with input [3, 4, 7] gives
        /// [3, 7].
        /// </summary>
        public ResultStatus intersect(BrxInt64Array intArray, BrxInt64Array result)
        {
            int index = 0;
            int inputIndex;
            int inputCount;
            int lastValidIndex;
            int foundIndex = 0;
            ResultStatus desiredStatus = ResultStatus.kOk;
            desiredStatus = ResultStatus.kOk;
            inputIndex = 0;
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
            inputCount = intArray.Count;
            if (inputCount == 0)
            {
                return desiredStatus;
            }
            result.Clear();
            lastValidIndex = base.Count;
            do
            {
                if (this.find(intArray[inputIndex], index, ref foundIndex))
                {
                    result.Add(intArray[inputIndex]);
                    index = foundIndex + 1;
                }
                else
                {
                    index = foundIndex;
                }
                inputIndex += 1;
            }
            while ((index < lastValidIndex) && (inputIndex < inputCount));
            return desiredStatus;
        }

        /// <summary>
        /// Puts entries of this array that are absent from intArray into result. result is cleared
        /// before the empty check, so an empty array still leaves it empty.
        /// </summary>
        public ResultStatus difference(BrxInt64Array intArray, BrxInt64Array result)
        {
            BrxInt64SortedArray array;
            int index;
            int count;
            int otherCount;
            index = 0;
            int searchStart = 0;
            int foundIndex = 0;
            if (intArray == null)
            {
                return ResultStatus.kNullReference;
            }
            if (result == null)
            {
                return ResultStatus.kNullReference;
            }
            result.Clear();
            ResultStatus desiredStatus = ResultStatus.kOk;
            count = this.Count;
            if (count == 0)
            {
                return desiredStatus;
            }
            // Only an exact BrxInt64SortedArray is searched as it is. Anything else, subclasses
            // included, is first copied into a new sorted, duplicate-free array so that find can
            // binary search it.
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
            otherCount = array.Count;
            // Example: this [1, 3, 5, 7] against [3, 6] adds 1, skips 3 and moves the start to 1,
            // adds 5 at insertion point 1, then adds 7 with start 2, giving [1, 5, 7].
            do
            {
                if (!array.find(this[index], searchStart, ref foundIndex))
                {
                    result.Add(this[index]);
                    searchStart = foundIndex;
                }
                else
                {
                    searchStart = foundIndex + 1;
                }
                index += 1;
            }
            while ((index < count) && (searchStart < otherCount));
            // Once the search start passes the other array's end, no remaining entry can be in it,
            // so the rest are copied without searching.
            while (index < count)
            {
                result.Add(this[index]);
                index += 1;
            }
            return desiredStatus;
        }

        /// <summary>
        /// Appends arr's entries in their order after the existing ones, without clearing, sorting
        /// or removing duplicates. A null arr does nothing.
        /// </summary>
        public void copyFrom(BrxInt64SortedArray arr)
        {
            int i;
            int count;
            i = 0;
            if (arr != null)
            {
                count = arr.Count;
                if (0 < count)
                {
                    do
                    {
                        this.Add(arr[i]);
                        i += 1;
                    }
                    while (i < count);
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
