/*
 * Keeps a list of longs in ascending order with no duplicates by sending inserts and removals
 * through a binary search. find reports either the value's position or the slot where it belongs,
 * and addSorted and remove act on that slot. Calling the inherited Add or Insert directly can
 * break the order find depends on.
 */
using System;
using System.Collections.Generic;


namespace Jalranix.RrxUtils
{
    public class RrxInt64SortedArray : List<long>, IDisposable
    {
        public RrxInt64SortedArray()
        {
        }

        public virtual int addSorted(long value)
        {
            int num;

            if (Count == 0)
            {
                Add(value);
                return 0;
            }
            int index = 0;
            if (!find(value, ref index))
            {
                Insert(index, value);
                num = index;
            }
            else
            {
                // -1 signals a duplicate; the list is left unchanged.
                num = -1;
            }
            return num;
        }

        public virtual int remove(long value)
        {
            int index = 0;
            if (find(value, ref index))
            {
                RemoveAt(index);
            }
            // Returns the removed position, or the insertion slot when value is absent.
            return index;
        }

        /// <summary>
        /// Binary search that, on a miss, leaves index at the insertion point.
        /// </summary>
        public bool find(long value, ref int index)
        {
            int i;
            int leftIndex;
            int indexMid;
            int currentCount = Count;
            leftIndex = 0;
            i = currentCount - 1;

            if (currentCount == 0)
            {
                return false;
            }
            while (leftIndex <= i)
            {
                indexMid = (i + leftIndex) / 2;
                index = indexMid;
                if (this[indexMid] == value)
                {
                    return true;
                }
                if (this[index] <= value)
                {
                    leftIndex = index + 1;
                }
                else
                {
                    i = index - 1;
                }
            }
            // The last probe may sit just below the value, so step past it; searching 8 in [2,4,7]
            // ends at 2 and becomes 3.
            if (this[index] < value)
            {
                index = index + 1;
            }
            return false;
        }

        private void releaseResources()
        {

        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                releaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
