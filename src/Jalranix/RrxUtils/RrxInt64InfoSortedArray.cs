/*
 * Keeps sorted long keys in the base list and a parallel list of info objects, so a key and its
 * info share one index. Every insert and removal changes both lists at the same index, and that
 * index comes from find. This keeps the two lists aligned. An info can be any object, or an
 * ElementArray or RrxArray that gathers several entries under one key. reset empties both lists
 * together.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.RrxUtils
{
    [DefaultMember("Item")]
    public class RrxInt64InfoSortedArray : RrxInt64SortedArray
    {
        /// <summary>
        /// Info for each key, stored at the same index as that key in the base list. An entry is
        /// null when its key came in through addSorted.
        /// </summary>
        private readonly List<object> mInfos = new List<object>();

        public RrxInt64InfoSortedArray()
        {
        }

        private void cleanUp()
        {
        }

        public ResultStatus insertSorted(long insert, object info)
        {
            // With no keys there is nothing to search, so the pair is simply appended.
            if (Count == 0)
            {
                Add(insert);
                mInfos.Add(info);
            }
            else
            {
                int index = -1;
                // If the key is already present, nothing changes and its old info is kept. The
                // call still returns kOk.
                if (!find(insert, ref index))
                {
                    // On a miss, the index set by find is used for both lists, so the new key and
                    // its info land at the same position.
                    Insert(index, insert);
                    mInfos.Insert(index, info);
                }
            }
            return ResultStatus.kOk;
        }

        public ResultStatus insertSorted_ElementArray(long insert, Element info)
        {
            int index = 0;
            if (info == null)
            {
                return ResultStatus.kError;
            }
            // getAt both looks up the key and sets index. On a miss, that index is where the new
            // key and its new array are inserted.
            object anything = getAt(insert, ref index);
            if (anything == null)
            {
                ElementArray array = new ElementArray();
                if (array == null)
                {
                    return ResultStatus.kError;
                }
                array.Append(info);
                Insert(index, insert);
                mInfos.Insert(index, array);
            }
            else
            {
                // If the key already holds an info that is not an ElementArray, the call fails and
                // leaves that info in place.
                ElementArray array = anything as ElementArray;
                if (array == null)
                {
                    return ResultStatus.kError;
                }
                RrxUtil.addUnique(array, info);
            }
            return ResultStatus.kOk;
        }

        public ResultStatus insertSorted_ObjectArray(long insert, IComparable obj)
        {
            int index = 0;
            if (obj == null)
            {
                return ResultStatus.kError;
            }
            object anything = getAt(insert, ref index);
            if (anything == null)
            {
                RrxArray array = new RrxArray(false, false, -1);
                if (array == null)
                {
                    return ResultStatus.kError;
                }
                array.add(obj);
                Insert(index, insert);
                mInfos.Insert(index, array);
            }
            else
            {
                // Later objects for the same key join the existing array; the key itself is stored
                // only once.
                RrxArray array = anything as RrxArray;
                if (array == null)
                {
                    return ResultStatus.kError;
                }
                array.add(obj);
            }
            return ResultStatus.kOk;
        }

        public object getAt(long str, ref int index)
        {
            // index is set before the search so it always has a value. A key whose stored info is
            // null also returns null, just like a missing key.
            index = 0;
            if (!find(str, ref index))
            {
                return null;
            }
            object rc = mInfos[index];
            // Keeps this instance reachable until the info has been read.
            GC.KeepAlive(this);
            return rc;
        }

        public ResultStatus getAt(int index, ref long str, ref object info)
        {
            // Only indexes from 0 to Count-1 are read. Outside that range, str and info keep their
            // prior values.
            if (index >= 0 && index < Count)
            {
                str = this[index];
                info = mInfos[index];
                return ResultStatus.kOk;
            }
            return ResultStatus.kNotImplementable;
        }

        public void removeAt(int index)
        {
            // Each list is checked against its own count, so a negative index does nothing.
            if (index >= 0)
            {
                if (index < Count)
                {
                    RemoveAt(index);
                }
                if (index < mInfos.Count)
                {
                    mInfos.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Adds the value with a null info at the same index; returns its index, or -1 when it
        /// is already present (its info kept).
        /// </summary>
        public override int addSorted(long value)
        {
            int index = base.addSorted(value);
            // Example: with keys {3, 7}, adding 5 returns index 1, so a null info goes between the
            // infos of 3 and 7.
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
            if (find(value, ref index))
            {
                // removeAt drops the key and its info together, which keeps the two lists aligned.
                removeAt(index);
            }
            return index;
        }

        public virtual void reset()
        {
            Clear();
            mInfos.Clear();
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // cleanUp runs only on explicit disposal, and the finally still passes disposal to the
            // base if cleanUp throws.
            if (disposing)
            {
                try
                {
                    cleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path skips cleanUp and passes false to the base.
                base.Dispose(false);
            }
        }
    }
}
