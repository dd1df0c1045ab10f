/*
 * Keeps doubles in ascending order without duplicates on top of BrxDoubleArray, using a binary
 * search that reports either the match or the insertion point. addSorted inserts at that point and
 * remove deletes a match. intersect and difference walk another array while moving the search
 * start forward. The order holds only for values added through addSorted; inherited Add and
 * Insert, and copyFrom, place values without checking it.
 */
using Jalranix.BrxEnums;
using System;

namespace Jalranix.BrxUtils
{
    [System.Reflection.DefaultMember("Item")] // this
    public class BrxDoubleSortedArray : BrxDoubleArray, IDisposable
    {
        public BrxDoubleSortedArray() { }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
            else
            {
                System.Diagnostics.Debug.Print("[ERROR] Some unmanaged resources were not but should have been Disposed()!");
            }
        }

        #region: Public Members

        /// <summary>
        /// Adds each element in turn; duplicates, within the input or against existing values, are
        /// skipped, and an empty input changes nothing.
        /// </summary>
        public ResultStatus addSorted(BrxDoubleArray value)
        {
            if (value == null)
                return ResultStatus.kNullReference;

            int i = 0, count = value.Count;
            while (i < count)
            {
                addSorted(value[i]);
                i++;
            }

            return ResultStatus.kOk;
        }

        /// <remarks>
        /// Adds an element to sorted array.
        /// <para/>
        /// If item was added, the return value is the index of the added item.<para/>
        /// If an item matching <paramref name="value"/> already exists, nothing is added and the return value is -1.
        /// </remarks>
        /// <param name="value">The element that is to be added to sorted array</param>
        public int addSorted(double value)
        {
            int ret;

            if (Count == 0)
            {
                Add(value);
                ret = 0;
            }
            else
            {
                int index = 0;
                bool bFound = find(value, 0, ref index);
                if (!bFound)
                {
                    Insert(index, value);   // insert at index giving a sorted order
                    ret = index;
                }
                else
                {
                    ret = -1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the index where value was found or would be inserted, so a miss also gives a
        /// non-negative number (0 on an empty array) and the return value alone does not tell
        /// whether anything was removed.
        /// </summary>
        public int remove(double value)
        {
            int index = 0, ret;
            bool bFound = find(value, 0, ref index);
            if (bFound == true)
                RemoveAt(index);
            ret = index;

            return ret;
        }

        /// <summary>
        /// Binary search from nStartIndex using exact == comparison, so values differing only by
        /// rounding count as distinct. On a hit, index is the match; on a miss, it is the insertion
        /// point. Example with [1, 3, 5] and 4: middle 1 (3 &lt; 4) moves lower to 2, middle 2 (5
        /// &gt; 4) moves upper to 1, and index stays 2.
        /// </summary>
        public bool find(double value, int nStartIndex, ref int index)
        {
            int lower, upper, middle;
            int total = Count;

            lower = nStartIndex;
            upper = total - 1;

            // If it is an empty list, we cannot insert anywhere!
            if (total == 0)
                return false;

            while (lower <= upper)
            {
                // Get the middle point.
                middle = (upper + lower) / 2;

                index = middle;
                if (this[middle] == value)
                    return true;
                else if (this[index] > value)
                    upper = index - 1;
                else
                    lower = index + 1;
            }

            // The last probed element may still be smaller, e.g. searching 6 in [1, 3, 5] ends on
            // index 2, which becomes 3, the end of the array.
            if (this[index] < value)
                index = index + 1;
            return false;
        }

        public ResultStatus intersect(BrxDoubleArray intArray, BrxDoubleArray result)
        {
            if (intArray == null)
                return ResultStatus.kNullReference;

            if (result == null)
                return ResultStatus.kNullReference;

            int i = 0, a = 0, index = 0, totalA, totalInt;

            // Do quick checks first
            totalInt = intArray.Count;
            // An empty intArray returns before result is cleared, so result keeps its previous
            // contents.
            if (totalInt == 0)
                return ResultStatus.kOk;

            result.Clear();

            totalA = Count;
            // Each search starts at a, just past the last match or at the last insertion point, so
            // intArray must be ascending for this forward walk to find all common values. Example:
            // [1, 3, 5] with [3, 5] matches 3 at 1, then 5 at 2, giving [3, 5].
            while (a < (totalA) && i < (totalInt))
            {
                if (find(intArray[i], a, ref index))
                {
                    result.Add(intArray[i]);
                    a = index + 1;
                }
                else
                {
                    a = index;
                }
                i++;
            }

            return ResultStatus.kOk;
        }

        // A-B
        public ResultStatus difference(BrxDoubleArray intArray, BrxDoubleArray result)
        {
            BrxDoubleSortedArray pInt;
            int a, i, totalA, totalInt, index = 0;

            if (intArray == null)
                return ResultStatus.kNullReference;

            if (result == null)
                return ResultStatus.kNullReference;

            result.Clear();

            totalA = Count;
            if (totalA == 0)
            {
                return ResultStatus.kOk;
            }

            // Only an exact BrxDoubleSortedArray is used as it stands; any other type, subclasses
            // included, is first copied into a new sorted array.
            if ((typeof(BrxDoubleSortedArray)) == intArray.GetType())
            {
                pInt = intArray as BrxDoubleSortedArray;
                if (pInt == null)
                    return ResultStatus.kNullReference;
            }
            else
            {
                pInt = new BrxDoubleSortedArray();
                if (pInt == null)
                    return ResultStatus.kNullReference;
                pInt.addSorted(intArray);
            }

            a = 0;
            i = 0;
            totalInt = pInt.Count;
            while (a < (totalA))
            {
                // i is the search start in pInt; once it passes the end, every remaining element
                // is kept. Example: [1, 2, 4] minus [2, 3] keeps 1 (miss at 0), skips 2 (hit, i
                // becomes 1) and keeps 4 (miss, i becomes 2), giving [1, 4].
                if (i >= totalInt || pInt.find(this[a], i, ref index) == false)
                {
                    result.Add(this[a]);
                    if (i < totalInt)
                        i = index;
                }
                else
                {
                    i = index + 1;
                }
                a++;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends arr's elements in their order via Add, without clearing first and without
        /// addSorted's ordering or duplicate checks.
        /// </summary>
        public void copyFrom(BrxDoubleSortedArray arr)
        {
            int i = 0;
            if (arr != null)
            {
                int count = arr.Count;
                while (i < count)
                {
                    Add(arr[i]);
                    i++;
                }
            }
        }

        #endregion

        #region: IDisposable Member
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
