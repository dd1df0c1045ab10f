/*
 * Keeps a list of IComparable keys, either sorted or in insertion order, and offers lookup,
 * insertion, range and maximum queries over it. Every search goes through find, which runs a
 * binary search on sorted arrays and a linear scan otherwise, and judges matches with the
 * compareTo(index, key) helper. add, get and getInterval then use the index that find leaves
 * behind. Sorting is fixed at construction, while uniqueness and context can change later, and
 * changing Context re-adds every key. Each instance gets a fresh Guid, which it returns as its
 * data id.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public partial class RrxArray : RrxIData, IDisposable
    {
        /// <summary>
        /// When true, add does not insert a key that find already matches and returns kFound
        /// instead.
        /// </summary>
        protected bool mbUniqueNames;

        /// <summary>
        /// add sets this when the first key put into an empty sorted array is a double. addArray
        /// sets it when the key at position 0 after appending is a double. Nothing here resets it.
        /// </summary>
        protected bool mbKeyIsDouble = false;

        protected bool mbKeyIsStringNotCaseSensitive = false;

        protected bool mbIsSorted = false;

        /// <summary>
        /// addArray copies this from its source, and setting it through Context re-adds every key.
        /// </summary>
        protected int mnContext = 0;

        protected RrxIData mDefaultData = null;

        /// <summary>
        /// The key list itself is readonly, so only its contents change and the list instance stays
        /// the same.
        /// </summary>
        protected readonly System.Collections.Generic.List<IComparable> mKeys = new System.Collections.Generic.List<IComparable>();

        /// <summary>
        /// Each constructor creates this once, and getDataId hands it out.
        /// </summary>
        protected Guid mId;

        /// <summary>
        /// Sorting can only be chosen here, because IsSorted has no setter.
        /// </summary>
        public RrxArray([MarshalAs(UnmanagedType.U1)] bool bSorted, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames, int context)
        {
            mbUniqueNames = bUniqueNames;
            mbKeyIsDouble = false;
            mbIsSorted = bSorted;
            mnContext = context;
            mDefaultData = null;
            mbKeyIsStringNotCaseSensitive = false;
            Guid id = Guid.NewGuid();
            mId = id;
            // GC.KeepAlive(this) keeps the instance reachable up to this point; most methods below
            // end with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Defaults to a sorted array of unique keys with context -1.
        /// </summary>
        public RrxArray()
        {
            mbUniqueNames = true;
            mbKeyIsDouble = false;
            mbIsSorted = true;
            mnContext = -1;
            mDefaultData = null;
            mbKeyIsStringNotCaseSensitive = false;
            Guid id = Guid.NewGuid();
            mId = id;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// context is ignored, and the call goes to the one-argument CompareTo.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            return this.CompareTo(obj);
        }

        public virtual object getDataId(int context)
        {
            return mId;
        }

        /// <summary>
        /// The new array takes none of this instance's keys or flags and gets the parameterless
        /// constructor's settings.
        /// </summary>
        public virtual object createNew()
        {
            return new RrxArray();
        }

        /// <summary>
        /// A null argument or anything that is not an RrxArray is ignored. Otherwise keys are
        /// appended through addArray and do not replace the current ones.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            RrxArray array = obj as RrxArray;
            if (array != null)
            {
                this.addArray(array);
            }
        }

        /// <summary>
        /// Returns kOk with index at the new key's position. With uniqueness on and an equal key
        /// present, it returns kFound with index at that key. A null key gives kNullReference and
        /// leaves index untouched.
        /// </summary>
        public virtual ResultStatus add(IComparable key, ref int index)
        {
            if (key == null)
            {
                return ResultStatus.kNullReference;
            }
            // Unsorted arrays always append at the end, so the find is needed only for the
            // uniqueness check.
            if (!mbIsSorted)
            {
                if (mbUniqueNames && this.find(key, ref index))
                {
                    return ResultStatus.kFound;
                }
                index = mKeys.Count;
                mKeys.Add(key);
            }
            else if (mKeys.Count == 0)
            {
                // An empty sorted array skips the search, and its first key decides mbKeyIsDouble.
                if (key.GetType() == typeof(double))
                {
                    mbKeyIsDouble = true;
                }
                index = 0;
                mKeys.Add(key);
            }
            else
            {
                // On a miss, find leaves index at the insertion point, so Insert keeps the order.
                // For example, keys 10,20,30 and key 25 give index 2. When duplicates are allowed,
                // a match inserts the new key just before the equal key found.
                if (this.find(key, ref index))
                {
                    if (mbUniqueNames)
                    {
                        return ResultStatus.kFound;
                    }
                }
                mKeys.Insert(index, key);
            }
            GC.KeepAlive(this);
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Appends the other array's non-null keys in their order, with no search, sort or
        /// uniqueness check. It also takes over the other array's context. A null argument changes
        /// nothing.
        /// </summary>
        public virtual void addArray(RrxArray arr)
        {
            if (arr != null)
            {
                int i = 0;
                int count = arr.size();
                mnContext = arr.mnContext;
                if (0 < count)
                {
                    do
                    {
                        IComparable item = arr.getAt(i);
                        if (item != null)
                        {
                            mKeys.Add(item);
                        }
                        i = i + 1;
                    }
                    while (i < count);
                    // Only the key now at position 0 is checked, and that may be a key that was
                    // here before the append.
                    if (count > 0 && mKeys[0].GetType() == typeof(double))
                    {
                        mbKeyIsDouble = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored key that compareTo finds equal to obj, which need not be obj itself.
        /// Returns null when nothing matches.
        /// </summary>
        public IComparable get(object obj)
        {
            int index = 0;
            if (!this.find(obj, ref index))
            {
                return null;
            }
            IComparable item = mKeys[index];
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// An out-of-range index, negative ones included, gives null instead of throwing.
        /// </summary>
        public virtual IComparable getAt(int index)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                IComparable item = mKeys[index];
                GC.KeepAlive(this);
                return item;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Replaces the key in place without re-sorting or checking uniqueness. The index is
        /// checked first, so a bad index gives kInvalidInput even for a null key; a null key at a
        /// valid index gives kNullReference.
        /// </summary>
        public ResultStatus setAt(int index, IComparable key)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                if (key == null)
                {
                    return ResultStatus.kNullReference;
                }
                mKeys[index] = key;
                GC.KeepAlive(this);
                return ResultStatus.kOk;
            }
            GC.KeepAlive(this);
            return ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Reports the first and last positions, both inclusive, of the run of keys equal to key
        /// around one match. With no match it returns kNotFound and leaves both refs untouched.
        /// </summary>
        public ResultStatus getInterval(IComparable key, ref int startIndex, ref int endIndex)
        {
            int foundIndex = -1;
            int count = mKeys.Count;
            if (!this.find(key, ref foundIndex))
            {
                return ResultStatus.kNotFound;
            }
            // Walks backward from the match until a key differs, then steps forward onto the last
            // equal one. Example: with keys 1,2,2,2,3 and key 2, find stops at 2. The walk tests
            // positions 2, 1 and 0, and since position 0 holds 1, startIndex ends at 1.
            if (foundIndex > 0)
            {
                startIndex = foundIndex + 1;
                int remaining = foundIndex;
                do
                {
                    startIndex = startIndex - 1;
                    if (compareTo(startIndex, key) != 0)
                    {
                        startIndex = startIndex + 1;
                        break;
                    }
                    remaining = remaining - 1;
                }
                while (remaining >= 0);
            }
            else
            {
                startIndex = foundIndex;
            }
            // Does the same walk forward. In the example it tests positions 2, 3 and 4, stops at
            // the 3 in position 4 and leaves endIndex at 3, giving the interval 1..3. A match at
            // the first or last position is its own bound on that side.
            if (foundIndex < count - 1)
            {
                endIndex = foundIndex - 1;
                int position = foundIndex;
                do
                {
                    endIndex = endIndex + 1;
                    if (compareTo(endIndex, key) != 0)
                    {
                        endIndex = endIndex - 1;
                        break;
                    }
                    position = position + 1;
                }
                while (position < count);
            }
            else
            {
                endIndex = foundIndex;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns true with index at the match, or false with index where the key would go. In
        /// sorted mode that is the binary-search insertion point; in unsorted mode it is count. An
        /// empty array returns false and leaves index unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key, ref int index)
        {
            int count = mKeys.Count;
            int high = count - 1;
            int low = 0;
            if (count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // A positive compareTo result means the key at middle ranks above key, so the search
            // moves to the lower half.
            if (mbIsSorted)
            {
                int result;
                do
                {
                    int middle = (high + low) / 2;
                    index = middle;
                    result = compareTo(middle, key);
                    if (result == 0)
                    {
                        return true;
                    }
                    if (result > 0)
                    {
                        high = index - 1;
                    }
                    else
                    {
                        low = index + 1;
                    }
                }
                while (low <= high);
                // After a miss, the answer is the last middle probed, unless its key was below
                // key, in which case it is the slot after it. Example: keys 10,20,30 and key 35
                // probe positions 1 and 2, both below, so index becomes 3.
                if (result < 0)
                {
                    index = index + 1;
                }
                return false;
            }
            // The unsorted search stops at the first equal key, so with duplicates only the
            // earliest one is found.
            index = 0;
            do
            {
                if (compareTo(index, key) == 0)
                {
                    return true;
                }
                index = index + 1;
            }
            while (index < count);
            return false;
        }

        /// <summary>
        /// Membership test only; the position is discarded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool find(object key)
        {
            int index = 0;
            return this.find(key, ref index);
        }

        /// <summary>
        /// A bad index gives kOutOfRange. A removal shifts every later key down by one.
        /// </summary>
        public virtual ResultStatus removeAt(int index)
        {
            if (index >= 0 && index < mKeys.Count)
            {
                mKeys.RemoveAt(index);
                GC.KeepAlive(this);
                return ResultStatus.kOk;
            }
            GC.KeepAlive(this);
            return ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Drops the keys without disposing them, unlike deleteAll.
        /// </summary>
        public virtual void removeAll()
        {
            mKeys.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes every key that implements IDisposable, from last to first, then clears the
        /// list. Other keys are simply dropped.
        /// </summary>
        public virtual void deleteAll()
        {
            int i = mKeys.Count - 1;
            if (i >= 0)
            {
                do
                {
                    object item = mKeys[i];
                    if (item != null)
                    {
                        IDisposable disposable = item as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    i = i - 1;
                }
                while (i >= 0);
            }
            mKeys.Clear();
            GC.KeepAlive(this);
        }

        public int size()
        {
            int count = mKeys.Count;
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// A sorted array returns its last key. Otherwise a scan keeps the first of any equal
        /// maxima, because only a strictly greater compareTo result moves maxIndex. An empty array
        /// gives null.
        /// </summary>
        public IComparable getMax()
        {
            int count = mKeys.Count;
            int index = 1;
            int maxIndex = 0;
            if (count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (mbIsSorted)
            {
                IComparable last = mKeys[count - 1];
                GC.KeepAlive(this);
                return last;
            }
            if (1 < count)
            {
                do
                {
                    if (compareTo(index, mKeys[maxIndex]) > 0)
                    {
                        maxIndex = index;
                    }
                    index = index + 1;
                }
                while (index < count);
            }
            IComparable max = mKeys[maxIndex];
            GC.KeepAlive(this);
            return max;
        }

        /// <summary>
        /// Resets maxIndex to 0, then passes each scanned key's member string for context to
        /// RrxUtilDb.getMaxIndex, together with matchStr and the same maxIndex. Each call therefore
        /// sees the value the previous call left.
        /// </summary>
        public ResultStatus getMaxIndex(string matchStr, int context, ref int maxIndex, int maxIndexCount)
        {
            int count = mKeys.Count;
            int i = 0;
            ResultStatus status = ResultStatus.kOk;
            if (matchStr == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }
            maxIndex = 0;
            // A positive maxIndexCount limits the scan to the first min(maxIndexCount, count)
            // keys: with 10 keys and a cap of 3, only keys 0 to 2 are seen. Zero or a negative
            // value scans all keys.
            if (maxIndexCount > 0)
            {
                int limit;
                if (maxIndexCount >= count)
                {
                    limit = count;
                }
                else
                {
                    limit = maxIndexCount;
                }
                count = limit;
            }
            if (0 < count)
            {
                do
                {
                    // Keys that are not RrxIMembers, or whose member string is null, are skipped.
                    RrxIMembers members = (object)mKeys[i] as RrxIMembers;
                    if (members != null)
                    {
                        string str = members.getMemberString(context);
                        if (str != null)
                        {
                            // status is overwritten on each call, so the method returns the last
                            // call's result, or kOk if no call was made.
                            status = RrxUtilDb.getMaxIndex(str, matchStr, ref maxIndex);
                        }
                    }
                    i = i + 1;
                }
                while (i < count);
            }
            GC.KeepAlive(this);
            return status;
        }

        /// <summary>
        /// Assignment appends through addArray, and the existing keys stay.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(RrxArray arr)
        {
            this.addArray(arr);
        }

        /// <summary>
        /// A change affects only later add calls; keys already stored are not rechecked.
        /// </summary>
        public bool UniqueItems
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbUniqueNames;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbUniqueNames = value;
            }
        }

        public int Context
        {
            get
            {
                return mnContext;
            }
            // Setting the same value does nothing. A new value is stored first. Every key is then
            // copied to an unsorted temporary array that allows duplicates, the list is cleared,
            // and the keys are added back one at a time. Any comparison that reads mnContext while
            // re-adding therefore sees the new value.
            set
            {
                int count = mKeys.Count;
                if (mnContext != value)
                {
                    mnContext = value;
                    if (count != 0)
                    {
                        RrxArray temp = new RrxArray(false, false, -1);
                        try
                        {
                            int i = 0;
                            if (0 < count)
                            {
                                do
                                {
                                    temp.add(mKeys[i]);
                                    i = i + 1;
                                }
                                while (i < count);
                            }
                            mKeys.Clear();
                            int j = 0;
                            if (0 < count)
                            {
                                do
                                {
                                    this.add(temp.mKeys[j]);
                                    j = j + 1;
                                }
                                while (j < count);
                            }
                        }
                        finally
                        {
                            temp.Dispose();
                        }
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        public RrxIData DefaultData
        {
            get
            {
                return mDefaultData;
            }
            set
            {
                mDefaultData = value;
            }
        }

        /// <summary>
        /// Stored and returned as is.
        /// </summary>
        public bool KeyIsStringNotCaseSensitive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbKeyIsStringNotCaseSensitive;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                mbKeyIsStringNotCaseSensitive = value;
            }
        }

        public bool IsSorted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mbIsSorted;
            }
        }
        #region IDisposable Support

        /// <summary>
        /// Empty hook for subclasses. Dispose calls it with true and leaves the keys alone;
        /// deleteAll is what disposes them.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion
    }
}
