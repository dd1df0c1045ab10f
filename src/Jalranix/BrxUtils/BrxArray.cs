/*
 * Holds a list of IComparable keys, either kept in sorted order or in insertion order, and can
 * reject a key that compares equal to one already held. add, find, get, remove and getInterval all
 * locate keys through find, which does a binary search when the array is sorted and a linear scan
 * otherwise. Every comparison goes through compareTo(index, key), so the flags for double keys and
 * case-insensitive string keys, and the context, decide the order. Setting Context re-adds every
 * key, so a sorted array is re-ordered under the new context. op_Assign and op_AdditionAssignment
 * fill the array from another BrxArray, and copyFrom builds on op_Assign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxUtils
{
        public partial class BrxArray : BrxIData, IDisposable
        {
            /// <summary>
            /// When true, add returns kFound instead of inserting a key that compares equal to one
            /// already held.
            /// </summary>
            protected bool mbUniqueNames = true;
            /// <summary>
            /// Not exposed as a property; add sets it when the first key of an empty sorted array
            /// is a double, and op_Assign and op_AdditionAssignment set it when the first held key
            /// is a double.
            /// </summary>
            protected bool mbKeyIsDouble = false;
            protected bool mbKeyIsStringNotCaseSensitive = false;
            protected bool mbIsSorted = true;
            /// <summary>
            /// A value of -1 means BrxIData entries are compared with their plain CompareTo rather
            /// than CompareTo(key, context).
            /// </summary>
            protected int mnContext = -1;
            protected BrxICreate mDefaultData = null;
            protected readonly List<IComparable> mKeys = new List<IComparable>();
            /// <summary>
            /// A random id per instance; CompareTo between arrays orders by it and getDataId
            /// returns it.
            /// </summary>
            protected Guid mId = Guid.NewGuid();

            /// <summary>
            /// Constructor
            /// </summary>
            public BrxArray(bool bSorted, bool bUniqueNames, int context)
            {
                mbUniqueNames = bUniqueNames;
                mbKeyIsDouble = false;
                mbIsSorted = bSorted;
                mnContext = context;
                mDefaultData = null;
                mbKeyIsStringNotCaseSensitive = false;
                mId = Guid.NewGuid();
                GC.KeepAlive(this);
            }
            /// <summary>
            /// Gives the same state as the field initializers: sorted, unique keys, context -1.
            /// </summary>
            public BrxArray()
            {
                mbUniqueNames = true;
                mbKeyIsDouble = false;
                mbIsSorted = true;
                mnContext = -1;
                mDefaultData = null;
                mbKeyIsStringNotCaseSensitive = false;
                mId = Guid.NewGuid();
                GC.KeepAlive(this);
            }

            /// <summary>
            /// virtual methods
            /// </summary>
            public virtual int CompareTo(object obj, int context)
            {
                // The context argument is ignored; arrays always compare by id.
                return CompareTo(obj);
            }
            public virtual object getDataId(int context)
            {
                return mId;
            }
            public virtual object createNew(NewDataType newDataType)
            {
                // newDataType is ignored; the result is always an empty sorted, unique array with
                // context -1.
                return new BrxArray();
            }
            public virtual void copyFrom(object obj, int context)
            {
                BrxArray arr = obj as BrxArray;
                if (arr != null)
                {
                    // Context -99 also copies the flags, id and keys. op_Assign then clears the
                    // keys and re-copies them along with the context, so for any other context
                    // this array keeps its own sorting and uniqueness flags.
                    if (-99 == context)
                        copyBuiltinTypeMembers(arr);
                    op_Assign(arr);
                }
            }

            /// <summary>
            /// virtual member functions
            /// </summary>
            public virtual ResultStatus add(IComparable key, ref int index)
            {
                if (key == null)
                    return ResultStatus.kNullReference;
                // An unsorted array appends, so index comes back as the old count. Under
                // uniqueness it first scans for an equal key and, if one is found, returns kFound
                // with index at that key.
                if (false == mbIsSorted)
                {
                    if (true == mbUniqueNames && true == find(key,ref index))
                        return ResultStatus.kFound;
                    index = mKeys.Count;
                    mKeys.Add(key);
                }
                else
                {
                    // The empty case is handled here because find returns false without setting
                    // index when there are no keys.
                    if (0 == mKeys.Count)
                    {
                        if (typeof(double) == key.GetType())
                            mbKeyIsDouble = true;
                        index = 0;
                        mKeys.Add(key);
                    }
                    else
                    {
                        // find leaves index at the match or at the insertion point. A duplicate
                        // allowed by non-unique mode is inserted in front of whichever equal entry
                        // the binary search hit.
                        if (true == find(key, ref index)  && true == mbUniqueNames)
                            return ResultStatus.kFound;
                        mKeys.Insert(index, key);
                    }
                }
                GC.KeepAlive(this);
                return ResultStatus.kOk;
            }

            /// <summary>
            /// Returns null for an index outside 0..size()-1 rather than throwing.
            /// </summary>
            public virtual IComparable getAt(int index)
            {
                if (0 <= index && index < mKeys.Count)
                {
                    IComparable result = mKeys[index];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
            public virtual ResultStatus removeAt(int index)
            {
                if (0 <= index && index < mKeys.Count)
                {
                    mKeys.RemoveAt(index);
                    GC.KeepAlive(this);
                    return ResultStatus.kOk;
                }
                GC.KeepAlive(this);
                return ResultStatus.kOutOfRange;
            }
            public virtual void removeAll()
            {
                mKeys.Clear();
                GC.KeepAlive(this);
            }
            /// <summary>
            /// Unlike removeAll, this disposes every key that is IDisposable, last to first, before
            /// clearing. A key copied in by op_Assign or += is the same object in both arrays, so
            /// it is disposed for both.
            /// </summary>
            public virtual void deleteAll()
            {
                for (int index = mKeys.Count-1; 0 <= index; index--)
                {
                    IDisposable disp;
                    Object obj = mKeys[index];
                    if (null != obj)
                    {
                        disp = obj as IDisposable;
                        if (null != disp)
                            disp.Dispose();
                    }
                }
                mKeys.Clear();
                GC.KeepAlive(this);
            }

            /// <summary>
            /// public member functions
            /// </summary>
            public virtual ResultStatus @add(IComparable key)
            {
                int index = 0;
                return add(key, ref index);
            }

            /// <summary>
            /// With bIgnoreSorting true, a sorted array is scanned linearly and the first equal key
            /// is returned; null means no match.
            /// </summary>
            public IComparable @get(object obj, bool bIgnoreSorting)
            {
                int index = 0;

                if (false == find(obj, bIgnoreSorting, ref index))
                    return null;

                IComparable result = mKeys[index];
                GC.KeepAlive(this);
                return result;
            }
            public IComparable @get(object obj)
            {
                int index = 0;
                if (false == find(obj, ref index))
                    return null;

                IComparable result = mKeys[index];
                GC.KeepAlive(this);
                return result;
            }
            /// <summary>
            /// Replaces the key in place without re-sorting, so in a sorted array the caller must
            /// keep the order. An index out of range gives kInvalidInput, while removeAt reports
            /// kOutOfRange.
            /// </summary>
            public ResultStatus setAt(int index, IComparable key)
            {
                if (0 <= index && index < mKeys.Count)
                {
                    if (key == null)
                        return ResultStatus.kNullReference;

                    mKeys[index] = key;
                    GC.KeepAlive(this);
                    return ResultStatus.kOk;
                }
                GC.KeepAlive(this);
                return ResultStatus.kInvalidInput;
            }
            /// <summary>
            /// Finds one equal key, then walks outward to bound the run of equal keys, which
            /// assumes equal keys are adjacent. Example: keys [1,2,2,2,3] and key 2: the search
            /// hits index 2, the backward walk stops at 1 and the forward walk at 3, giving start 1
            /// and end 3. When nothing matches, kNotFound is returned and both refs are left
            /// unchanged.
            /// </summary>
            public ResultStatus getInterval(object key, ref int startIndex, ref int endIndex)
            {
                int i;

                int numkeys = mKeys.Count;


                int index = -1;
                if (true != find(key, ref index))
                    return ResultStatus.kNotFound;

                // startIndex begins one past the match and is decremented before each test. On the
                // first unequal entry it steps back one; if every entry down to 0 is equal, it
                // ends at 0.
                if (0 < index)
                {
            
                    // set start index
                    startIndex = index + 1;
                    for (i = index; 0 <= i; i--)
                    {
                        startIndex--;
                        if (0 != compareTo(startIndex, key))
                        {
                            startIndex++;
                            break;
                        }
                    }
                }
                else
                {
                    startIndex = index;
                }
                // The same walk in reverse: endIndex begins one before the match and stops one
                // short of the first unequal entry, or at the last index.
                if (index < (numkeys - 1))
                {
            
                    // set end index
                    endIndex = index - 1;
                    for (i = index; i < numkeys; i++)
                    {
                        endIndex++;
                        if (0 != compareTo(endIndex, key))
                        {
                            endIndex--;
                            break;
                        }
                    }
                }
                else
                {
                    endIndex = index;
                }
                return ResultStatus.kOk;
            }
            /// <summary>
            /// When not found, index is left at size(), one past the last entry.
            /// </summary>
            public bool find(object key, bool bIgnoreSorting, ref int index)
            {
                if (true != bIgnoreSorting)
                    return find(key, ref index);
                int keysize = mKeys.Count;
                for (index = 0; index < keysize; index++)
                {
                    if (0 == compareTo(index, key))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// In a sorted array, index is left at the insertion point when the key is missing.
            /// Example: keys [10,20,30] and key 25 probe 20 (less, low=2), then 30 (greater,
            /// high=1); the last comparison was positive, so index stays 2. Key 35 ends with a
            /// negative comparison at index 2, which then becomes 3.
            /// </summary>
            public bool find(object key, ref int index)
            {
                int i = mKeys.Count;
                int j;
                int low = 0, high = i - 1;
                int k = 0;
                if (0 == i)
                {
                    GC.KeepAlive(this);
                    return false;
                }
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
                    // A negative last result means the probed entry sorts before the key, so the
                    // key belongs one place after it.
                    if (0 > k)
                        index++;
                }
                else
                {
                    // An unsorted array has no order to search, so it checks every entry from the
                    // start; a miss leaves index at size().
                    for (index = 0; index < i; index++)
                    {
                        if (0 == compareTo(index, key))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                return false;
            }
            public bool find(object key)
            {
                int index = 0;
                return find(key, ref index);
            }
            /// <summary>
            /// Removes the entry matching key; index gives where it stood.
            /// </summary>
            public ResultStatus remove(object key, ref int index)
            {
                if (false == find(key, ref index))
                    return ResultStatus.kNotFound;
                mKeys.RemoveAt(index);
                GC.KeepAlive(this);
                return ResultStatus.kOk;
            }
            public virtual ResultStatus remove(object key)
            {
                int index = 0;
                return remove(key, ref index);
            }
            /// <summary>
            /// Compares the entry at index with key: doubles and case-insensitive strings as the
            /// flags say, else the entry's CompareTo in this array's context.
            /// </summary>
            protected int compareTo(int index, object key)
            {
                IComparable entry = mKeys[index];
                if (true == mbKeyIsDouble && entry is double && key is double)
                    return (int)BrxUtilDb.compare((double)entry, (double)key);
                if (true == mbKeyIsStringNotCaseSensitive && entry is string && key is string)
                    return (int)BrxUtilDb.compare((string)entry, (string)key, false);
                BrxIData data = entry as BrxIData;
                // A context of -1 means no context was set, so BrxIData entries fall through to
                // their one-argument CompareTo.
                if (null != data && -1 != mnContext)
                    return data.CompareTo(key, mnContext);
                return entry.CompareTo(key);
            }
            /// <summary>
            /// Arrays order by their ids; anything else sorts first.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                BrxArray arr = obj as BrxArray;
                if (null == arr)
                    return 1;
                return mId.CompareTo(arr.mId);
            }
            public int size()
            {
                int result = mKeys.Count;
                GC.KeepAlive(this);
                return result;
            }
            /// <summary>
            /// An empty array gives null and a sorted array gives its last key; otherwise every key
            /// is scanned.
            /// </summary>
            public IComparable getMax()
            {
                int i, index;
                int keysize = mKeys.Count;

                i = 1;
                index = 0;

                if (0 == keysize)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else if (true == mbIsSorted)
                {
                    IComparable result = mKeys[keysize - 1];
                    GC.KeepAlive(this);
                    return result;
                }
                while (i < keysize)
                {
                    // A later key replaces the current maximum only when it compares strictly
                    // greater, so the first of equal maxima wins. Example: [3,7,7,2] returns the 7
                    // at index 1.
                    if (0 >= compareTo(i, mKeys[index]))
                        index = index;
                    else
                        index = i;
                    i++;
                }
                {
                    IComparable result = mKeys[index];
                    GC.KeepAlive(this);
                    return result;
                }
            }
            /// <summary>
            /// maxIndex is reset to 0 and then passed to BrxUtilDb.getMaxIndex for each entry's
            /// member string in turn. The returned status is the one from the last such call, or
            /// kOk if none was made.
            /// </summary>
            public ResultStatus getMaxIndex(string matchStr, int context, ref int maxIndex, int maxIndexCount)
            {
                int keysize = mKeys.Count;
                int i = 0;
                string paraValue;
                BrxIMembers myData;

                ResultStatus result = ResultStatus.kOk;
                if (null == matchStr)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kNullReference;
                }
                maxIndex = 0;
                if (maxIndexCount > 0)
                {
                    // A positive maxIndexCount limits the scan to that many leading entries; zero
                    // or a negative value scans all.
                    keysize = (maxIndexCount < keysize) ? maxIndexCount : keysize;
                }
                while (i < keysize)
                {
                    // Entries that are not BrxIMembers, or whose member string is null, are
                    // skipped.
                    myData = mKeys[i] as BrxIMembers;
                    if (null != myData)
                    {
                        paraValue = myData.getMemberString(context);
                        if (null != paraValue)
                        {
                            result = BrxUtilDb.getMaxIndex(paraValue, matchStr, ref maxIndex);
                        }
                    }
                    i++;
                }
                GC.KeepAlive(this);
                return result;
            }
            /// <summary>
            /// The id is copied as well, so the two arrays afterwards compare equal through
            /// CompareTo. DefaultData is not copied, and the key list holds the same key objects as
            /// rhs.
            /// </summary>
            protected void copyBuiltinTypeMembers(BrxArray  rhs)
            {
                if (null != rhs && this != rhs)
                {
                    mbIsSorted = rhs.mbIsSorted;
                    mbKeyIsDouble = rhs.mbKeyIsDouble;
                    mbKeyIsStringNotCaseSensitive = rhs.mbKeyIsStringNotCaseSensitive;
                    mbUniqueNames = rhs.mbUniqueNames;
                    mId = rhs.mId;

                    //copy key
                    mKeys.Clear();
                    mKeys.AddRange(rhs.mKeys);
                    mnContext = rhs.mnContext;
                }
            }

            /// <summary>
            /// properties
            /// </summary>
            public bool UniqueItems
            {
                get
                {
                    return mbUniqueNames;
                }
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
                set
                {
                    // Changing the context can change how keys compare, so a non-empty array is
                    // rebuilt. Setting the current value again does nothing.
                    int numKeys = mKeys.Count;

                    if (mnContext != value)
                    {

                        mnContext = value;
                        if (0 != numKeys)
                        {
                            // The temporary array is unsorted and non-unique, so it keeps every
                            // key in its current order. Each key then goes back through add under
                            // the new context, which re-sorts a sorted array and skips keys that
                            // now compare equal when uniqueness is on.
                            using (BrxArray tmpArr = new BrxArray(false, false, -1))
                            {
                                for (int i = 0; i < numKeys; i++)
                                {
                                    tmpArr.add(mKeys[i]);
                                }
                                mKeys.Clear();
                                for (int i = 0; i < numKeys; i++)
                                {
                                    add(tmpArr.mKeys[i]);
                                }
                            }
                            GC.KeepAlive(this);
                        }
                    }
                }
            }

            public BrxICreate DefaultData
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

            public bool KeyIsStringNotCaseSensitive
            {
                get
                {
                    return mbKeyIsStringNotCaseSensitive;
                }
                set
                {
                    mbKeyIsStringNotCaseSensitive = value;
                }
            }

            /// <summary>
            /// Setting this to true does not reorder the keys already held; find's binary search
            /// assumes they are already in order. The same holds for KeyIsStringNotCaseSensitive
            /// and for UniqueItems with existing duplicates.
            /// </summary>
            public bool IsSorted
            {
                get
                {
                    return mbIsSorted;
                }
                set
                {
                    mbIsSorted = value;
                }
            }

            /// <summary>
            /// The delimiter is followed by a space and null keys are skipped. Example: keys 1 and
            /// 2 with "," give "1, 2".
            /// </summary>
            public string toString(string delimitator)
            {
                int i;
                string strresult = "";
                for (i = 0; i < mKeys.Count; i++)
                {
                    object key = mKeys[i];
                    if (null == key)
                        continue;
                    if (i > 0)
                        strresult += delimitator +" ";
                    strresult += key.ToString();
                }
                GC.KeepAlive(this);
                return strresult;
            }

            ///<summary>
            /// overload operators
            ///</summary>
            public void op_Assign(BrxArray arr)
            {
                if ((null == arr) || (this == arr))
                    return;
                int i;
                int rhsNumKeys = arr.size();

                // Context is taken from arr but mbIsSorted and mbUniqueNames are not; keys are
                // copied in arr's order, except that in a sorted array a key that sorts before the
                // last one held goes to its sorted place; null entries are dropped.
                mnContext = arr.mnContext;

                mKeys.Clear();
                GC.KeepAlive(this);
                if (0 < rhsNumKeys)
                {
                    for (i = 0; i < rhsNumKeys; i++)
                    {
                        IComparable tmp = arr.getAt(i);
                        if (null != tmp)
                        {
                            int pos = mKeys.Count;
                            // Example: in a sorted array receiving 1, 3 and then 2, the 2 sorts
                            // before the last key 3, so find places it at index 1, giving [1,2,3].
                            if (true == mbIsSorted && 0 < pos && 0 < compareTo(pos - 1, tmp))
                                find(tmp, ref pos);
                            mKeys.Insert(pos, tmp);
                        }
                    }
                    if (rhsNumKeys > 0 && mKeys[0].GetType() == typeof(double))
                        mbKeyIsDouble = true;
                }
            }

            public void op_AdditionAssignment(BrxArray arr)
            {
                // Keys go through add, so this array's sorting and uniqueness apply and duplicates
                // under uniqueness are skipped; arr's context replaces this one and keys already
                // held are re-ordered under it.
                if (null != arr)
                {
                    int i;
                    int rhsNumKeys = arr.size();
                    Context = arr.mnContext;
                    if (0 < rhsNumKeys)
                    {
                        for (i = 0; i < rhsNumKeys; i++)
                        {
                            IComparable tmp = arr.getAt(i);
                            if (null != tmp)
                                @add(tmp);
                        }
                        if (rhsNumKeys > 0 && mKeys[0].GetType() == typeof(double))
                            mbKeyIsDouble = true;
                    }
                }
            }


            /// <summary>
            /// An empty hook for subclasses; Dispose does not clear or dispose the keys, which
            /// deleteAll does.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }

}
