/*
 * Holds strings together with a parallel mInfos list that stores one info object for the string at
 * the same index. insertSorted keeps the strings ordered by a caller-given comparer, while getAt
 * and removeAt by string search with the shared BrxStringComparer, so both only agree when
 * insertion used an equivalent comparer. The two lists stay aligned only through insertSorted,
 * removeAt(string) and clear; inherited List methods change the strings alone.
 */
using Jalranix.BrxEnums;
using System;
using System.Collections.Generic;


namespace Jalranix.BrxUtils
{
    [System.Reflection.DefaultMember("Item")]
    public class BrxStringArray : List<string>, IDisposable
    {
        /// <summary>
        /// When true, inserting a string that the comparer finds already present is ignored and
        /// reported as kOk.
        /// </summary>
        private bool mbUniqueNames;
        private readonly List<object> mInfos = new List<object>();

        public BrxStringArray([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool bUniqueNames)
        {
            mbUniqueNames = bUniqueNames;
        }
        public BrxStringArray()
        {
            mbUniqueNames = true;
        }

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
        /// Created on the first getStringComparer call and shared by all instances.
        /// </summary>
        private static BrxStringComparer mStringComparer = null;

        /* Should be used to retrieve a StringComparer that can be used to compare strings
         * inside a BrxStringArray
         * @return the comparer */
        public static BrxStringComparer getStringComparer()
        {
            if (mStringComparer == null)
                mStringComparer = new BrxStringComparer();

            return mStringComparer;
        }

        public ResultStatus insertSorted(string insert, object info, IComparer<string> comparer)
        {
            if ( insert == null)
                return ResultStatus.kNullReference;

            if ( comparer == null)
                return ResultStatus.kNullReference;

            if ( Count == 0 )
            {
                Add(insert);
                mInfos.Add(info);
            }
            else
            {
                // BinarySearch gives the match index or the bitwise complement of the insertion
                // point. With duplicates allowed, -1 - pos equals ~pos, so a match at 2 becomes -3
                // and the new entry goes in front of that match.
                int pos = BinarySearch(insert, comparer);
                if (pos >= 0 )
                {
                    if (mbUniqueNames == true)
                        return ResultStatus.kOk;
                    pos = -1 - pos;
                }

                int newPos;
                System.IComparable comparable = info as System.IComparable;
                if (comparable != null)
                {
                    // When info is IComparable, each step moves the insertion point one place
                    // right past an equal string whose info compares lower, e.g. -3 to -4 moves it
                    // from 2 to 3; equality here uses String.Compare, not the given comparer.
                    while (((~pos) < Count) &&
                       (comparable.CompareTo(mInfos[~pos]) > 0) &&
                       (String.Compare(insert, this[~pos]) == 0))
                    {
                        --pos;
                    }
                }
                newPos = (~pos);
                Insert(newPos, insert);
                mInfos.Insert(newPos, info);
            }

            return ResultStatus.kOk;
        }

        public object getAt(string str)
        {
            if ( str == null    )
                return null;

            // Returns the info of whichever equal entry BinarySearch hits; null means a null
            // argument, no match or a stored null info.
            int pos = BinarySearch(str, getStringComparer());
            if (pos < 0 )
                return null;

            object ret = mInfos[pos];
            GC.KeepAlive(this);
            return ret;
        }

        public ResultStatus getAt(int index, ref string str, ref object info)
        {
            if (index >= 0 && index < Count)
            {
                str = this[(index)];
                // When mInfos is shorter, info keeps the caller's value; an out-of-range index
                // leaves both refs untouched.
                if (index < mInfos.Count)
                    info = mInfos[(index)];
                return ResultStatus.kOk;
            }
            else
                return ResultStatus.kInvalidInput;
        }

        public ResultStatus removeAt(string str)
        {
            if (str == null)
                return ResultStatus.kNullReference;

            int pos = BinarySearch(str, getStringComparer());
            if (pos < 0)
                return ResultStatus.kNotFound;

            // Removes from both lists at the same index to keep them aligned.
            RemoveAt(pos);
            mInfos.RemoveAt(pos);

            return ResultStatus.kOk;
        }
        public override string ToString()
        {
            int i = 0;
            string ret = "";
            int count = Count;
            // Joins with ", " and no trailing separator, e.g. ["a", "b"] gives "a, b"; an empty
            // array gives an empty string.
            while (i < count-1)
            {
                string format = "{0}, ";
                ret = ret + string.Format(format, this[i]);
                i++;
            }

            if (i < count)
            {
                string format = "{0}";
                ret = ret + string.Format(format, this[(i)]);
            }

            return ret;
        }

        public void clear()
        {
            Clear();
            mInfos.Clear();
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
