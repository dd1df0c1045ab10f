/*
 * Keeps two parallel lists, Element keys and object values, where index i of one pairs with index
 * i of the other and keys stay ordered by BrxUtil.compare. find does the binary search that every
 * key-based member relies on, returning either the match or the insertion point. insertSorted,
 * getAt, setAt and removeAt all go through it, and every change to mKeys is mirrored in mInfos, so
 * the two lists keep the same length.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    public class BrxSortedArray : IDisposable
    {
        readonly System.Collections.Generic.List<Element> mKeys;
        readonly System.Collections.Generic.List<object> mInfos; // can contain NULLs

        /// <summary>
        /// Constructors and Destructor
        /// </summary>
        public BrxSortedArray()
        {
            mbUniqueNames = true;
            mKeys = new List<Element>();
            mInfos = new List<object>();
        }

        void ADESK_NO_CLONE()
        {
            // do not copy the members now !!!
        }

        //  add c++ style members
        public ResultStatus insertSorted(Element insert, object info) // return true if str addedd or already exists
        {
            if (mKeys.Count == 0)
            {
                mKeys.Add(insert);
                mInfos.Add(info);
            }
            else
            {
                // the array is not empty
                int k = 0;
                // While mbUniqueNames is true, as the constructor sets it, an existing key leaves
                // both lists unchanged, so the old value is kept and kOk is still returned.
                if (find(insert, ref k) == false || mbUniqueNames == false)
                {
                    // if not found or the array allowes string copies !!!
                    mKeys.Insert(k, insert);
                    mInfos.Insert(k, info);
                }
            }

            return ResultStatus.kOk;
        }

        public object getAt(Element str) // return the associated info or NULL
        {
            int k = 0;
            if (find(str, ref k) == false)
                return null;

            return mInfos[k];
        }

        public ResultStatus getAt(
          int index,
          ref Element str,
          ref object info)
        {
            // Out-of-range indexes leave str and info untouched.
            if (index >= 0 && index < mKeys.Count)
            {
                str = mKeys[index];
                info = mInfos[index];
                return ResultStatus.kOk;
            }

            return ResultStatus.kOutOfRange;
        }

        public ResultStatus setAt(Element str, object info)
        {
            int k = 0;
            if (find(str, ref k) == false)
                return ResultStatus.kNotFound;

            return setAtIndex(k, info);
        }

        public ResultStatus setAtIndex(int index, object info)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                mInfos[index] = info;
                return ResultStatus.kOk;
            }

            return ResultStatus.kOutOfRange;
        }

        public ResultStatus removeAt(Element str)
        {
            int k = 0;
            if (find(str, ref k) == false)
                return ResultStatus.kNotFound;

            return removeAtIndex(k);
        }

        public ResultStatus removeAtIndex(int index)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                mKeys.RemoveAt(index);
                mInfos.RemoveAt(index);
                return ResultStatus.kOk;
            }

            return ResultStatus.kOutOfRange;
        }

        public bool find(Element value, ref int index) // returns found index or the index where the object should be inserted
        {
            int hi = mKeys.Count - 1;
            int lo = 0;
            // Returns before writing index, so the caller's starting value stands; the callers in
            // this class pass 0.
            if (mKeys.Count == 0)
                return false; // and index is already zero

            CompareStatus cs = CompareStatus.kEquals;

            // we use STL's binary search style here for string comparison
            for (; lo <= hi;)
            {
                int mid = (hi + lo) / 2;
                index = mid;

                // The code treats kBigger as the key at mid sorting after value, and then searches
                // the lower half.
                cs = BrxUtil.compare(mKeys[mid], value);

                if (cs == CompareStatus.kEquals)
                    return true; // return the found index

                if (cs == CompareStatus.kBigger)
                    hi = index - 1; // it is not hi but hi-1
                else
                    lo = index + 1;
            }

            // Example with keys ranked A, C, E and value D: the search probes C (smaller, so lo
            // becomes 2), then E (bigger, so hi becomes 1). The loop ends with index 2 and cs at
            // kBigger, so 2 is kept and D lands between C and E. Had the last probe been smaller,
            // the insertion point would be one past it.
            if (cs == CompareStatus.kSmaller) ++index; // insert at a greater position

            return false; // return the index to insert at
        }

        public void reset()
        {
            mInfos.Clear();
            mKeys.Clear();
        }

        public int size() { return mKeys.Count; }

        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(BrxSortedArray arr)
        {
            if (arr != null)
            {
                Element key = null;
                object info = null;

                int i = 0;
                int iLen = arr.mKeys.Count;
                info = null;
                reset();

                // Pairs are copied in arr's order, so the result is already sorted without any
                // find calls.
                for (; i < iLen; ++i)
                {
                    arr.getAt(i, ref key, ref info);
                    mKeys.Add(key);
                    mInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// Releases nothing; both lists are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Set to true in the constructor; when it is false, the condition in insertSorted also
        /// inserts a duplicate key at the found position.
        /// </summary>
        bool mbUniqueNames;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
