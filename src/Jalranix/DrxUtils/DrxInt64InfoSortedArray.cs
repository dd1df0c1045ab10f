using System;
using System.Collections.Generic;
using Jalranix.DrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.DrxUtils
{
    /// <summary>
    /// This is the same as DrxInt64SortedArray, but this
    /// class stores an additional object (opaque to this class).
    /// This is used to store information along with the keys.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class DrxInt64InfoSortedArray : DrxInt64SortedArray
    {
        public DrxInt64InfoSortedArray()
            : base()
        {
        }

        /// <summary>
        /// insert the value and the information associated with it,
        ///  in the correct order based upon the key.
        ///  Only one copy of the key is ever stored.
        /// </summary>
        /// <param name="insert">value to insert.</param>
        /// <param name="info">additional information associated
        /// with the key.</param>
        /// <returns>eSucceeded</returns>
        public ResultStatus insertSorted(long insert, object info)
        {
            if (Count > 0)
            {
                int insertPos = -1;
                // find reports whether the key exists and, when it does not, sets insertPos to
                // where it belongs; a key already present leaves both lists untouched, so its
                // original info is kept.
                if (!find(insert, 0, ref insertPos))
                {
                    Insert(insertPos, insert);
                    // mInfos must be inserted at the same position as the key so that index i in
                    // the base list and in mInfos always refer to the same entry.
                    mInfos.Insert(insertPos, info);
                }
            }
            else
            {
                Add(insert);
                mInfos.Add(info);
            }

            return ResultStatus.kOk;
        }
        public ResultStatus insertSorted_ElementArray(long insert, Element info)
        {
            int insertPos = 0;
            if (info is null)
                return ResultStatus.kFail;

            // When the key is absent, getAt leaves insertPos at the sorted slot for it, which the
            // new ElementArray is inserted at below.
            var mSelementArray = getAt(insert, ref insertPos);
            if (mSelementArray is null)
            {
                Autodesk.Revit.DB.ElementArray tempElementArray = new();
                if (tempElementArray is null)
                    return ResultStatus.kFail;
                tempElementArray.Append(info);
                Insert(insertPos, insert);
                mInfos.Insert(insertPos, tempElementArray);
            }
            else
            {
                // An entry stored through insertSorted may hold info of another type; such a key
                // cannot be extended and the call fails.
                if (mSelementArray is not Autodesk.Revit.DB.ElementArray mSElementsArray)
                    return ResultStatus.kFail;
                // Repeated calls with the same key gather elements into one ElementArray, each
                // element once.
                DrxUtil.addUnique(mSElementsArray, info);
            }
            return ResultStatus.kOk;

        }

        /// <summary>
        /// returns the information associated with a particular key.
        /// </summary>
        /// <param name="key">integer key to look for.</param>
        /// <param name="index">Actual index in the array of that key; index is valid
        ///  only if the key was found.</param>
        /// <returns>mInfos[i] - The information associated with that key, or null.</returns>
        public object getAt(long key, ref int index)
        {
            // Starting at 0 means an empty array reports index 0, the only valid insert position.
            index = 0;
            if (!find(key, 0, ref index))
                return null;
            object obj = mInfos[index];
            GC.KeepAlive(this);
            return obj;
        }

        /// <summary>
        /// returns the key and the information at the
        /// requested index.
        /// </summary>
        /// <param name="index">Index to look at.</param>
        /// <param name="key">The key is returned in this variable.</param>
        /// <param name="info">The information associated with this key is
        /// returned in this variable.</param>
        /// <returns>Ret - eSucceeded if the operation was a success, eoutOfRange if index was illegal.</returns>
        public ResultStatus getAt(int index, ref long key, ref object info)
        {
            // Indexes outside 0..Count-1 return eoutOfRange and leave key and info unchanged.
            if (index >= 0 && index < Count)
            {
                key = this[index];
                info = mInfos[index];
                return ResultStatus.kOk;
            }
            return ResultStatus.kOutOfRange;
        }

        /// <summary>
        /// Adds the value with a null info at the same index; returns its index, or -1 when it
        /// is already present (its info kept).
        /// </summary>
        public override int addSorted(long value)
        {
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

        /// <summary>
        /// resets the state of this array.  Previously added items are forgotten.
        /// </summary>
        public virtual void reset()
        {
            // Both lists are cleared together so keys and infos stay the same length.
            Clear();
            mInfos.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block ensures the base class is disposed even if releasing the
                    // infos throws.
                    releaseInfos();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void releaseInfos()
        {
        }

        private readonly List<object> mInfos = new List<object>();
    }
}
