using System;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// Ascending and without duplicates while filled through add. Order is String.Compare,
    /// culture-sensitive and case-sensitive.
    /// </summary>
    [System.Reflection.DefaultMember("Item")] // this
    public class BrxStringSortedArray : System.Collections.Generic.List<string>, IDisposable
    {
        public BrxStringSortedArray() { }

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

        /// <remarks>
        /// Adds an element to sorted array.
        /// <para/>
        /// If item was added, the return value is the index of the added item.<para/>
        /// If an item matching <paramref name="value"/> already exists, nothing is added and the return value is -1.
        /// </remarks>
        /// <param name="value">The element that is to be added to sorted array</param>
        public int add(string value)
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
                bool bFound = find(value, ref index);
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
        /// Returns the found index or, if missing, the insertion point, never -1. An empty array
        /// returns 0.
        /// </summary>
        public int remove(string value)
        {
            int index = 0, ret;
            bool bFound = find(value, ref index);
            if (bFound == true)
                RemoveAt(index);
            ret = index;

            return ret;
        }

        /// <summary>
        /// Binary search over the whole list. It returns true with the match index, or false with
        /// the insertion point: for ["b", "d"], "c" gives 1.
        /// </summary>
        public bool find(string value, ref int index)
        {
            int lower, upper, middle, stringResult;
            int total = Count;

            lower = 0;
            upper = total - 1;

            // If it is an empty list, we cannot insert anywhere!
            if (total == 0)
                return false;

            while (lower <= upper)
            {
                // Get the middle point.
                middle = (upper + lower) / 2;

                index = middle;
                stringResult = String.Compare(this[middle], value, false);
                if (stringResult == 0)
                    return true;
                else if (stringResult > 0)
                {
                    upper = index - 1;
                }
                else
                    lower = index + 1;
            }


            // This must use the same ordering as the search loop, or the insertion point is off by
            // one.
            if (String.Compare(this[index], value) < 0)
                index = index + 1;

            return false;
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
