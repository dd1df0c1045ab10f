/*
 * Holds 32-bit integers in ascending order without duplicates when they arrive through addSorted,
 * and offers set operations over them. Every lookup uses find, a binary search that returns a
 * match position or the insertion point. addSorted inserts at that point and remove deletes at a
 * match. intersect and difference repeat find from a start that only moves forward, so each makes
 * one merge-like pass. copyFrom and the inherited Add append unsorted, and null array arguments to
 * addSorted, intersect and difference give ResultStatus.kNullReference.
 */
namespace Jalranix.BrxUtils
{
    using Jalranix.BrxEnums;

    using System;

    [System.Reflection.DefaultMember("Item")]
    public class BrxIntSortedArray : BrxIntArray, IDisposable
    {
        public BrxIntSortedArray()
        {
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// Feeds each element to the single-value overload, so unordered input is fine, and
        /// duplicates or values already stored are skipped silently.
        /// </summary>
        public ResultStatus addSorted(BrxIntArray value)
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
        /// Gives the inserted index, or -1 with no change when value is already stored. Example:
        /// into [2, 4, 8], find leaves 2 for 5, so 5 lands at 2 and gives [2, 4, 5, 8].
        /// </summary>
        public virtual int addSorted(int value)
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
        /// Returns the index the entry was removed from. When value is absent, nothing is removed
        /// and the returned index is find's insertion point, or 0 for an empty array.
        /// </summary>
        public virtual int remove(int value)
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
        /// Binary search from nStartIndex to the last entry. On a miss, index is the last probed
        /// slot, moved up one if that entry is smaller than value, which gives the insertion point.
        /// Example: 5 in [2, 4, 8] probes 4, then 8, and leaves 2; 9 probes the same slots and
        /// leaves 3.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool find(int value, int nStartIndex, ref int index)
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
        /// Collects the input values that are stored here, in input order. Because the search start
        /// never moves back, input values must be ascending to be matched. An empty input returns
        /// kOk before result is cleared. Example: this [2, 4, 6, 8] with input [4, 5, 8] gives [4,
        /// 8].
        /// </summary>
        public ResultStatus intersect(BrxIntArray intArray, BrxIntArray result)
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
        /// Puts entries of this array that intArray lacks into result. result is cleared before the
        /// empty check.
        /// </summary>
        public ResultStatus difference(BrxIntArray intArray, BrxIntArray result)
        {
            BrxIntSortedArray array;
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
            // The exact type test lets only a plain BrxIntSortedArray be searched directly. Other
            // arrays, subclasses included, are copied into a fresh sorted array first.
            if (intArray.GetType() == typeof(BrxIntSortedArray))
            {
                array = intArray as BrxIntSortedArray;
                if (array == null)
                {
                    desiredStatus = ResultStatus.kNullReference;
                    return desiredStatus;
                }
            }
            else
            {
                array = new BrxIntSortedArray();
                if (array == null)
                {
                    desiredStatus = ResultStatus.kNullReference;
                    return desiredStatus;
                }
                array.addSorted(intArray);
            }
            otherCount = array.Count;
            // Example: this [2, 4, 6, 8] minus [4, 7] adds 2, skips 4 (start 1), adds 6, then adds
            // 8 with start 2, giving [2, 6, 8]. With an empty intArray, the first find fails,
            // this[0] is added, and the loop ends.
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
            // The entries left here are larger than everything in the other array, so they are
            // appended without searching.
            while (index < count)
            {
                result.Add(this[index]);
                index += 1;
            }
            return desiredStatus;
        }

        /// <summary>
        /// Copies arr's entries onto the end in arr's order, keeping what is already stored and
        /// applying no sorting or duplicate removal. A null arr adds nothing.
        /// </summary>
        public void copyFrom(BrxIntSortedArray arr)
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
