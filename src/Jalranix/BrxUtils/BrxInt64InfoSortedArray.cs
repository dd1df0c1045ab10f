/*
 * Keeps a sorted array of 64-bit ids with a parallel list of info objects, where the info for the
 * id at position i is stored at mInfos[i]. Every insert and remove changes both lists at the same
 * index to keep them aligned. The _IntInfoSortedArray and _StringArray methods use it as a
 * two-level map: an outer id leads to a nested BrxInt64InfoSortedArray or BrxStringArray. That
 * nested array is created on first insert, and for the int version it is dropped once emptied.
 * find supplies both the lookup result and, on a miss, the insert position.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    [DefaultMember("Item")]
    public class BrxInt64InfoSortedArray : BrxInt64SortedArray
    {
        /// <summary>
        /// Must always have the same length and order as the base array of ids.
        /// </summary>
        private readonly List<Object> mInfos = new List<Object>();

        //***************************************************************************
        // public constructor(s)

        public BrxInt64InfoSortedArray()
        {
        }

        //***************************************************************************
        // Destructor core work

        private void disposeCore()
        {
        }


        //***************************************************************************
        // Public methods

        public ResultStatus insertSorted(long insert, Object info)
        {
            if (Count == 0)
            {
                Add(insert);
                mInfos.Add(info);
            }
            else
            {
                int nTargetIndex = -1;
                // On a miss, find leaves nTargetIndex at the insert position. For example, with
                // ids [10, 30], inserting 20 gives index 1, so the ids become [10, 20, 30] and the
                // info goes to mInfos[1]. An id that is already present is ignored, its old info
                // is kept, and the result is still kOk.
                if (!find(insert, 0, ref nTargetIndex))
                {
                    base.Insert(nTargetIndex, insert);
                    mInfos.Insert(nTargetIndex, info);
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus insertSorted_IntInfoSortedArray(long nIdArray1, long nIdArray2, Object info)
        {
            int nIndex = 0;
            // On a miss, nIndex comes back as the insert position for nIdArray1, and the new
            // nested array is placed there.
            object arrObj = getAt(nIdArray1, ref nIndex);
            BrxInt64InfoSortedArray arr;
            if (arrObj == null)
            {
                arr = new BrxInt64InfoSortedArray();
                if (arr == null)
                {
                    return ResultStatus.kNullReference;
                }

                base.Insert(nIndex, nIdArray1);
                mInfos.Insert(nIndex, arr);
            }
            else
            {
                arr = arrObj as BrxInt64InfoSortedArray;
                if (arr == null)
                {
                    return ResultStatus.kNullReference;
                }
            }

            // The inner array applies the same rule: an existing nIdArray2 keeps its old info.
            return arr.insertSorted(nIdArray2, info);
        }

        public ResultStatus insertSorted_StringArray(long nId, String str, Object info)
        {
            int nIndex = 0;
            object arrObj = getAt(nId, ref nIndex);
            BrxStringArray strArr;

            if (arrObj == null)
            {
                strArr = new BrxStringArray();
                if (strArr == null)
                {
                    return ResultStatus.kNullReference;
                }

                base.Insert(nIndex, nId);
                mInfos.Insert(nIndex, strArr);
            }
            else
            {
                strArr = arrObj as BrxStringArray;
                if (strArr == null)
                {
                    return ResultStatus.kNullReference;
                }
            }

            return strArr.insertSorted(str, info, BrxStringArray.getStringComparer());
        }

        public ResultStatus remove_IntInfoSortedArray(long nIdArray1, long nIdArray2)
        {
            ResultStatus res = ResultStatus.kOk;
            int index = 0;
            Object arrObj;

            arrObj = getAt(nIdArray1, ref index);
            if (arrObj != null)
            {
                BrxInt64InfoSortedArray arr = arrObj as BrxInt64InfoSortedArray;
                if (arr == null)
                {
                    return ResultStatus.kNullReference;
                }

                res = arr.removeAt(nIdArray2);
                // Once the inner array is empty, the outer id is removed too, and kEmptyArray
                // tells the caller so, replacing the inner removal result.
                if (arr.Count <= 0)
                {
                    removeAt(nIdArray1);
                    res = ResultStatus.kEmptyArray;
                }
            }

            return res;
        }

        public object getAt(long str, ref int index)
        {
            Object info;
            index = 0;

            if (!find(str, 0, ref index))
            {
                return null;
            }

            info = mInfos[index];
            GC.KeepAlive(this);
            return info;
        }

        public ResultStatus getAt(int index, ref long str, ref object info)
        {
            if (index >= 0 && index < Count)
            {
                str = this[index];
                info = mInfos[index];
                return ResultStatus.kOk;
            }

            return ResultStatus.kInvalidInput;
        }

        public ResultStatus removeAt(long item)
        {
            int index = 0;
            if (!find(item, 0, ref index))
            {
                return ResultStatus.kInvalidInput;
            }

            base.RemoveAt(index);
            mInfos.RemoveAt(index);
            return ResultStatus.kOk;
        }

        public object getAt_IntInfoSortedArray(long nIdArray1, long nIdArray2)
        {
            BrxInt64InfoSortedArray arr;
            object info;
            int index = 0;
            if (!find(nIdArray1, 0, ref index))
            {
                return null;
            }

            arr = mInfos[index] as BrxInt64InfoSortedArray;
            if (arr == null)
            {
                return null;
            }

            // index is reused here; it now holds the position inside the nested array, not the
            // outer one.
            if (!arr.find(nIdArray2, 0, ref index))
            {
                return null;
            }

            info = arr.mInfos[index];

            GC.KeepAlive(this);
            return info;
        }

        public object getAt_StringArray(long nId, String str) // special for stringArray
        {
            BrxStringArray strArr;
            object info;
            int index = 0;
            if (!find(nId, 0, ref index))
            {
                return null;
            }

            strArr = mInfos[index] as BrxStringArray;
            if (strArr == null)
            {
                return null;
            }

            info = strArr.getAt(str);

            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// Adds the value with a null info at the same index; returns its index, or -1 when it
        /// is already present (its info kept).
        /// </summary>
        public override int addSorted(long value)
        {
            // A negative result means the value was not added, so no placeholder is inserted and
            // the two lists stay aligned.
            int index = base.addSorted(value);
            if (index >= 0)
                mInfos.Insert(index, null);
            return index;
        }

        /// <summary>
        /// Removes the value and its info at the same index; returns the former index of the
        /// value (its insert position on a miss).
        /// </summary>
        public override int remove(long value)
        {
            int index = 0;
            if (find(value, 0, ref index))
            {
                RemoveAt(index);
                mInfos.RemoveAt(index);
            }
            return index;
        }

        public virtual void reset()
        {
            Clear();
            mInfos.Clear();
        }

        public void copyFrom(BrxInt64InfoSortedArray arr)
        {
            if (arr == null)
            {
                return;
            }

            reset();
            int totalCount = arr.Count;
            for (int index = 0; index < totalCount; index++)
            {
                // Add appends in the source's order without searching, which relies on the source
                // already being sorted.
                Add(arr[index]);

                if (index >= arr.mInfos.Count)
                {
                    continue;
                }

                // Nested id arrays are copied recursively so the two objects do not share them;
                // every other info, including a BrxStringArray, is shared by reference.
                BrxInt64InfoSortedArray a = arr.mInfos[index] as BrxInt64InfoSortedArray;
                if (a != null)
                {
                    var ar = new BrxInt64InfoSortedArray();
                    if (ar != null)
                    {
                        ar.copyFrom(a);
                        mInfos.Add(ar);
                    }
                }
                else
                {
                    mInfos.Add(arr.mInfos[index]);
                }
            }
        }

        //***************************************************************************
        // Implementation of IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeCore();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
                // No pointer to native code or anything else to destroy
            }
        }
    }
}
