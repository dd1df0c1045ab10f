using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// Array of comparable keys, sorted or in insertion order, with unique or repeated keys. When
    /// mbIsSorted is set, find's binary search relies on the list staying in compareTo order, so
    /// every insertion must go through add.
    /// </summary>
    public class DrxArray : DrxIData, IDisposable
    {
        protected bool mbUniqueNames = true;
        protected bool mbKeyIsDouble = false;
        protected bool mbKeyIsStringNotCaseSensitive = false;
        protected bool mbIsSorted = true;
        protected int mnContext = -1;
        protected DrxIData mDefaultData = null;
        protected readonly List<IComparable> mKeys = new List<IComparable>();
        protected Guid mId = Guid.NewGuid();

        public DrxArray([MarshalAs(UnmanagedType.U1)] bool bSorted, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames, int context)
        {
            mbUniqueNames = bUniqueNames;
            mbIsSorted = bSorted;
            mnContext = context;
        }

        /// <summary>
        /// Defaults: sorted, unique keys, context -1.
        /// </summary>
        public DrxArray()
        {
        }

        /// <summary>
        /// The context argument is ignored; ordering is whatever the single-argument CompareTo
        /// gives.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            return CompareTo(obj);
        }

        /// <summary>
        /// Arrays are told apart by their data id.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            DrxArray arr = obj as DrxArray;
            if (arr == null)
            {
                return -1;
            }
            return mId.CompareTo(arr.mId);
        }

        public virtual object getDataId(int context)
        {
            return mId;
        }

        /// <summary>
        /// The result always has the parameterless defaults.
        /// </summary>
        public virtual object createNew()
        {
            return new DrxArray();
        }

        /// <summary>
        /// Context -99 also copies the flags and the id, so the copy reports the same getDataId
        /// value as the source. The keys and context come from op_Assign.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            DrxArray arr = obj as DrxArray;
            if (arr != null)
            {
                if (-99 == context)
                    copyBuiltinTypeMembers(arr);
                op_Assign(arr);
            }
        }

        /// <summary>
        /// Compares the key at index with key: below zero when the stored key sorts first. Double
        /// keys compare within the distance tolerance, string keys without case when
        /// KeyIsStringNotCaseSensitive is set, DrxIData keys under the array's context.
        /// </summary>
        protected virtual int compareTo(int index, object key)
        {
            IComparable item = mKeys[index];
            if (item == null)
            {
                return (key == null) ? 0 : -1;
            }
            if (mbKeyIsDouble && item is double d1 && key is double d2)
            {
                return (int)DrxUtilDb.compare(d1, d2);
            }
            if (mbKeyIsStringNotCaseSensitive && item is string s1 && key is string s2)
            {
                return (int)DrxUtilDb.compare(s1, s2, false);
            }
            DrxIData data = item as DrxIData;
            if (data != null && -1 != mnContext)
            {
                return data.CompareTo(key, mnContext);
            }
            return item.CompareTo(key);
        }

        /// <summary>
        /// On return, index is where the key sits: its new position, or, with kFound, the position
        /// of the existing equal key. A null key is rejected before anything changes.
        /// </summary>
        public virtual ResultStatus add(IComparable key, ref int index)
        {
            if (key == null)
                return ResultStatus.kNullReference;
            if (false == mbIsSorted)
            {
                // Unsorted with uniqueness costs a linear scan per add.
                if (true == mbUniqueNames && true == find(key, ref index))
                    return ResultStatus.kFound;
                index = mKeys.Count;
                mKeys.Add(key);
            }
            else if (0 == mKeys.Count)
            {
                // Only this first key decides mbKeyIsDouble.
                if (typeof(double) == key.GetType())
                    mbKeyIsDouble = true;
                index = 0;
                mKeys.Add(key);
            }
            else
            {
                // find leaves index at a match or at the insertion point, so Insert keeps the
                // order; a permitted duplicate goes in front of the equal entry that was found.
                if (true == find(key, ref index) && true == mbUniqueNames)
                    return ResultStatus.kFound;
                mKeys.Insert(index, key);
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus add(IComparable key)
        {
            int index = 0;
            return add(key, ref index);
        }

        /// <summary>
        /// An out-of-range index returns null rather than throwing.
        /// </summary>
        public virtual IComparable getAt(int index)
        {
            if (0 <= index && index < mKeys.Count)
            {
                return mKeys[index];
            }
            return null;
        }

        public virtual ResultStatus removeAt(int index)
        {
            if (0 <= index && index < mKeys.Count)
            {
                mKeys.RemoveAt(index);
                return ResultStatus.kOk;
            }
            return ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Removes the entry equal to key; index receives its position.
        /// </summary>
        public ResultStatus remove(object key, ref int index)
        {
            if (key == null)
                return ResultStatus.kNullReference;
            if (false == find(key, ref index))
                return ResultStatus.kNotFound;
            mKeys.RemoveAt(index);
            return ResultStatus.kOk;
        }

        public virtual ResultStatus remove(object key)
        {
            int index = 0;
            return remove(key, ref index);
        }

        /// <summary>
        /// Drops the keys without disposing them. deleteAll disposes them.
        /// </summary>
        public virtual void removeAll()
        {
            mKeys.Clear();
        }

        /// <summary>
        /// Disposes every key that implements IDisposable, last to first, before clearing.
        /// </summary>
        public virtual void deleteAll()
        {
            for (int index = mKeys.Count - 1; 0 <= index; index--)
            {
                IDisposable disp = mKeys[index] as IDisposable;
                if (null != disp)
                    disp.Dispose();
            }
            mKeys.Clear();
        }

        /// <summary>
        /// Returns the stored key, not obj, or null when nothing matches; with bIgnoreSorting a
        /// linear scan is used even on a sorted array.
        /// </summary>
        public IComparable get(object obj, [MarshalAs(UnmanagedType.U1)] bool bIgnoreSorting)
        {
            int index = 0;
            if (false == find(obj, bIgnoreSorting, ref index))
                return null;
            return mKeys[index];
        }

        public IComparable get(object obj)
        {
            int index = 0;
            if (false == find(obj, ref index))
                return null;
            return mKeys[index];
        }

        /// <summary>
        /// The key replaces the entry without re-sorting, so in a sorted array the caller must keep
        /// the order. The range is checked before the key.
        /// </summary>
        public ResultStatus setAt(int index, IComparable key)
        {
            if (0 <= index && index < mKeys.Count)
            {
                if (key == null)
                    return ResultStatus.kNullReference;
                mKeys[index] = key;
                return ResultStatus.kOk;
            }
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Gives the inclusive index range of entries comparing equal to key, grown outward from the
        /// entry find hit. On kNotFound both refs are left unchanged.
        /// </summary>
        public ResultStatus getInterval(object key, ref int startIndex, ref int endIndex)
        {
            int numkeys = mKeys.Count;
            int index = -1;
            if (true != find(key, ref index))
                return ResultStatus.kNotFound;

            startIndex = index;
            while (0 < startIndex && 0 == compareTo(startIndex - 1, key))
                startIndex--;
            endIndex = index;
            while (endIndex < numkeys - 1 && 0 == compareTo(endIndex + 1, key))
                endIndex++;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// On a miss index ends equal to the count.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key, [MarshalAs(UnmanagedType.U1)] bool bIgnoreSorting, ref int index)
        {
            if (true != bIgnoreSorting)
                return find(key, ref index);
            int keysize = mKeys.Count;
            for (index = 0; index < keysize; index++)
            {
                if (0 == compareTo(index, key))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Binary search on a sorted array: on a miss index becomes the insertion point, e.g.
        /// entries 10, 20, 30 and a key of 25 end at 2, a key of 35 at 3. An unsorted array matches
        /// the first equal entry in list order. An empty array leaves index untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key, ref int index)
        {
            int count = mKeys.Count;
            int low = 0, high = count - 1;
            int k = 0;
            if (0 == count)
                return false;
            if (true == mbIsSorted)
            {
                while (low <= high)
                {
                    index = (high + low) / 2;
                    k = compareTo(index, key);
                    if (0 == k)
                        return true;
                    if (0 < k)
                        high = index - 1;
                    else
                        low = index + 1;
                }
                if (0 > k)
                    index++;
            }
            else
            {
                for (index = 0; index < count; index++)
                {
                    if (0 == compareTo(index, key))
                        return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key)
        {
            int index = 0;
            return find(key, ref index);
        }

        public int size()
        {
            return mKeys.Count;
        }

        /// <summary>
        /// Key objects are shared with rhs, not cloned, and mId is copied too.
        /// </summary>
        protected void copyBuiltinTypeMembers(DrxArray rhs)
        {
            if (null != rhs && (object)this != (object)rhs)
            {
                mbIsSorted = rhs.mbIsSorted;
                mbKeyIsDouble = rhs.mbKeyIsDouble;
                mbKeyIsStringNotCaseSensitive = rhs.mbKeyIsStringNotCaseSensitive;
                mbUniqueNames = rhs.mbUniqueNames;
                mId = rhs.mId;
                mKeys.Clear();
                mKeys.AddRange(rhs.mKeys);
                mnContext = rhs.mnContext;
            }
        }

        public bool UniqueItems
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbUniqueNames; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbUniqueNames = value; }
        }

        /// <summary>
        /// Changing the context re-sorts the keys: each is re-added under the new context, and with
        /// unique keys, entries that now compare equal are dropped.
        /// </summary>
        public int Context
        {
            get { return mnContext; }
            set
            {
                int numKeys = mKeys.Count;
                if (mnContext != value)
                {
                    mnContext = value;
                    if (0 != numKeys)
                    {
                        List<IComparable> keys = new List<IComparable>(mKeys);
                        mKeys.Clear();
                        foreach (IComparable key in keys)
                        {
                            add(key);
                        }
                    }
                }
            }
        }

        public DrxIData DefaultData
        {
            get { return mDefaultData; }
            set { mDefaultData = value; }
        }

        public bool KeyIsStringNotCaseSensitive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbKeyIsStringNotCaseSensitive; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbKeyIsStringNotCaseSensitive = value; }
        }

        public bool IsSorted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIsSorted; }
        }

        /// <summary>
        /// Separators are the delimiter plus a space, e.g. keys a and b with "," give "a, b".
        /// </summary>
        public string toString(string delimitator)
        {
            string strresult = "";
            for (int i = 0; i < mKeys.Count; i++)
            {
                object key = mKeys[i];
                if (null == key)
                    continue;
                if (i > 0)
                    strresult += delimitator + " ";
                strresult += key.ToString();
            }
            return strresult;
        }

        /// <summary>
        /// Context is taken from arr but sorting and uniqueness are not; keys are copied in arr's
        /// order without re-sorting, and null entries are dropped.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(DrxArray arr)
        {
            if ((null == arr) || ((object)this == (object)arr))
                return;
            int rhsNumKeys = arr.size();
            mnContext = arr.mnContext;
            mKeys.Clear();
            for (int i = 0; i < rhsNumKeys; i++)
            {
                IComparable tmp = arr.getAt(i);
                if (null != tmp)
                    mKeys.Add(tmp);
            }
            if (mKeys.Count > 0 && mKeys[0].GetType() == typeof(double))
                mbKeyIsDouble = true;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
