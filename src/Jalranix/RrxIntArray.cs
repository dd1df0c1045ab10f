using System;
using System.Runtime.Versioning;
using System.Collections.Generic;

namespace Jalranix
{
    namespace RrxUtils {
        /// <summary>
        ///   a simple container object for an array of integers
        ///   that keeps the array sorted by value and restricted to unique entries
        /// </summary>

        public class RrxIntSortedArray : List<int>, IDisposable
        {
            public RrxIntSortedArray()
            {
            }

            #region member-functions

            void css()
            {
            }

            /// <summary>
            ///  Add the int into our list at the correct sorted position.
            /// </summary>
            public virtual int addSorted(int value)
            {

                int index = 0;

                // quickly handle an empty array
                //
                if (Count == 0)
                {
                    Add(value);
                    return 0;
                }

                // A duplicate value is not inserted and -1 is returned instead of an index.
                if (!find(value, ref index))
                    Insert(index, value);
                else
                    index = -1;

                return index;
            }

            /// <summary>
            ///  Remove the int from our array if it exists.
            ///
            ///  Returns the former index of the value passed 
            /// </summary>
            public virtual int remove(int value)
            {
                bool found = true;
                int index = 0;

                // On a miss the insert position is returned, not -1, so a caller cannot tell from
                // the result alone whether anything was removed.
                found = find(value, ref index);

                if (found)
                {
                    RemoveAt(index);
                }

                return index;
            }

            /// <summary>
            ///  Find the int in our array and return its index.
            ///
            ///  Assumes that the array is sorted and uses a binary search.
            /// 
            ///  When an element doesn't exist, the insertion position 
            ///  is returned in the index parameter.
            /// </summary>
            public bool find(int value, ref int index)
            {
                // Binary search over the sorted list. On a miss, index ends at the insert
                // position. Example: list {2,5,9}, value 6: mid 1 (5<6) then mid 2 (9>6), loop
                // ends with index 2, and 9 is not less than 6, so 2 is returned.
                int lo;
                int hi;
                int mid;

                int size = Count;

                lo = 0;
                hi = size- 1;

                // With an empty list the index parameter is left as the caller passed it, so
                // callers must not rely on it as an insert position here.
                if (size == 0)
                {
                    return false;
                }

                if (lo <= hi)
                {
                    do
                    {
                        // hi + lo cannot exceed Count - 1 twice over, so the sum stays within int
                        // range for any list size a List can hold.
                        mid = (hi + lo) / 2;

                        index = mid;

                        if (this[index] == value)
                            return true;
                        else if (this[index] > value)
                            hi = index - 1;
                        else
                            lo = index + 1;

                    } while (lo <= hi);
                }

                // at this point we know that the value isn't in our array
                // but we need to return the correct insert position...
                // if our find value is greater than the element we're
                // currently looking at, then increment index and that will be our insert position...
                //
                if (this[index] < value)
                {
                    index += 1;
                }

                return false;
            }

            #endregion

            #region implement-IDisposable-pattern

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    css();
                }
            }

            public void Dispose()
            {
                Dispose(true);

                // tell the Garbage Collector not to do anything...
                //
                GC.SuppressFinalize(this);
            }


            #endregion
        };

        /// <summary>
        ///   a simple container object for an array of integers
        ///   that keeps the array sorted by value and restricted to unique entries.
        /// </summary>

        public class RrxIntInfoSortedArray : RrxIntSortedArray
        {
            public RrxIntInfoSortedArray() : base()
            {
            }

            #region member-functions

            void cst()
            {
            }

            /// <summary>
            ///  Add the int into our list at the correct sorted position.
            /// </summary>
            public RrxEnums.ResultStatus insertSorted(
                int insert,
                object info)
            {
                // quickly handle an empty array
                //
                if (Count == 0)
                {
                    // The empty case bypasses find, whose index would otherwise stay at -1 and
                    // make Insert throw.
                    Add(insert);

                    mInfos.Add(info);
                }
                else
                {
                    int index = -1;

                    // A duplicate key keeps its existing info; the new info is dropped and okay is
                    // still returned.
                    if (!find(insert, ref index))
                    {
                        Insert(index, insert);

                        mInfos.Insert(index, info);
                    }
                }
                return RrxEnums.ResultStatus.kOk;
            }

            public RrxEnums.ResultStatus insertSorted_ElementArray(
                int insert,
                Autodesk.Revit.DB.Element info)
            {
                Autodesk.Revit.DB.ElementArray array = null;

                Object existing = null;

                int index = 0;

                if (info == null)
                {
                    return RrxEnums.ResultStatus.kInvalidInput;
                }

                // On a miss getAt leaves index at the insert position, which the new key and its
                // group use below. A key whose stored info is null is also treated as a miss, and
                // that inserts the key a second time.
                existing = getAt(insert, ref index);

                if (existing == null)
                {
                    array = new Autodesk.Revit.DB.ElementArray();

                    array.Append(info);

                    Insert(index, insert);

                    mInfos.Insert(index, array);
                }
                else
                {
                    // A key added through insertSorted with other info cannot take elements here;
                    // invalidArgument is returned and nothing changes.
                    array = existing as Autodesk.Revit.DB.ElementArray;

                    if (array == null)
                    {
                        return RrxEnums.ResultStatus.kInvalidInput;
                    }

                    RrxUtil.addUnique(array, info);
                }
                return RrxEnums.ResultStatus.kOk;
            }

            public RrxEnums.ResultStatus insertSorted_ObjectArray(
                int insert,
                IComparable obj)
            {
                RrxArray array = null;

                Object existing = null;

                int index = 0;

                if (obj == null)
                {
                    return RrxEnums.ResultStatus.kInvalidInput;
                }

                existing = getAt(insert, ref index);

                if (existing == null)
                {
                    // Each new key gets its own group holding the first object; later objects for
                    // the same key are added to that group.
                    array = new RrxArray(false, false, -1);

                    array.add(obj);

                    Insert(index, insert);

                    mInfos.Insert(index, array);
                }
                else
                {
                    array = existing as RrxArray;

                    if (array == null)
                    {
                        return RrxEnums.ResultStatus.kInvalidInput;
                    }

                    array.add(obj);
                }
                return RrxEnums.ResultStatus.kOk;
            }


            /// <summary>
            ///  Find the int in our array and return the info associated with it at index.
            /// </summary>
            public object getAt(int str, ref int index)
            {
                // Reset so that find on an empty list reports position 0 rather than the caller's
                // stale value.
                index = 0;

                if (!find(str, ref index))
                    return null;

                return mInfos[index];
            }

            /// <summary>
            ///  Get the int and info at index.
            /// </summary>
            public RrxEnums.ResultStatus getAt(int index, ref int str, ref object info)
            {
                if (index >= 0 && index < Count)
                {
                    str = this[index];

                    info = mInfos[index];
                    return RrxEnums.ResultStatus.kOk;
                }
                else
                    return RrxEnums.ResultStatus.kOutOfRange;
            }

            /// <summary>
            ///  Remove the int and info at index.
            /// </summary>
            public void removeAt(int index)
            {
                // Each list is bounds-checked on its own, so an index past the end is ignored
                // instead of throwing.
                if (index >= 0)
                {
                    if (index < Count)
                        RemoveAt(index);
                    if (index < mInfos.Count)
                        mInfos.RemoveAt(index);
                }
            }

            /// <summary>
            /// Adds the value with a null info at the same index; returns its index, or -1 when it
            /// is already present (its info kept).
            /// </summary>
            public override int addSorted(int value)
            {
                int index = base.addSorted(value);
                if (index >= 0)
                    mInfos.Insert(index, null);
                return index;
            }

            /// <summary>
            ///  Remove the int and its info if it exists.
            ///
            ///  Returns the former index of the value passed 
            /// </summary>
            public override int remove(int value)
            {
                int index = 0;

                if (find(value, ref index))
                {
                    removeAt(index);
                }

                return index;
            }

            /// <summary>
            /// clear our arrays.
            /// </summary>
            public virtual void reset()
            {
                this.Clear();
                mInfos.Clear();
            }
            #endregion

            #region implement-IDisposable-pattern

            /// <summary>
            /// Lets a corrupted-state exception raised during cleanup reach this frame; the finally
            /// still runs the base cleanup.
            /// </summary>
            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                        cst();
                    }
                    finally
                    {
                        // Base cleanup runs even if this class's cleanup throws.
                        base.Dispose(disposing);
                    }
                }
                else
                    base.Dispose(false);
            }


            #endregion

            /// <summary>
            /// Parallel to the int list: mInfos[i] belongs to this[i]. Every insert and remove must
            /// touch both at the same index or the pairs drift apart.
            /// </summary>
            private readonly List<Object> mInfos = new List<object>();
        };
    }
}
