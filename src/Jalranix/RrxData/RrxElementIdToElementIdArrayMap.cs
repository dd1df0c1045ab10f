/*
 * Maps each element id key to an array of element ids, held as two parallel lists: the key at
 * position i of mElementIdArray owns the value array at position i of mElementIdArrayArray. Every
 * add overload ends in add(ElementId, ElementId). That method asks mElementIdArray.find for the
 * key's position and either reuses the value array there or inserts the key and a new empty array
 * at the position find returned. Lookups work the same way, by position or through find, and turn
 * the stored key back into an element with RrxElementId.getElement. remove and clear change both
 * lists together so the positions stay aligned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Jalranix.RrxEnums;

using RRx = Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class RrxElementIdToElementIdArrayMap : IDisposable
    {
        /// <summary>
        /// Keys, one per distinct key given to add; the position of a key here is the index of its
        /// values in mElementIdArrayArray.
        /// </summary>
        readonly RrxElementIdArray mElementIdArray = new RrxElementIdArray();
        /// <summary>
        /// Value arrays, parallel to mElementIdArray; each is created empty when its key is first
        /// added, and within this class it is only filled at the last step of add(ElementId,
        /// ElementId).
        /// </summary>
        readonly List<RrxElementIdArray> mElementIdArrayArray = new List<RrxElementIdArray>();

        /**
            Destructor.
        */
        private void Destroy()
        {
        }
        /**
            Operations.
        */
        public ResultStatus add(RRx.ElementId elemIdKey, ICollection<RRx.ElementId> elemIdValues)
        {
            // Adds each non-null id of the collection under the same key. The status returned is
            // that of the last single add, so an earlier failure is overwritten, and an empty or
            // all-null collection returns the zero status value.
            ResultStatus rCode = 0;

            if (null == elemIdKey) return ResultStatus.kInvalidData;
            if (null == elemIdValues) return ResultStatus.kInvalidData;

            IEnumerator<RRx.ElementId> idEtor = elemIdValues.GetEnumerator();

            // The enumerator is disposed in finally so it is released even if an add throws
            // partway.
            try
            {
                while (idEtor.MoveNext())
                {
                    RRx.ElementId elemIdValue = idEtor.Current;
                    if (null == elemIdValue) continue;

                    rCode = this.add(elemIdKey, elemIdValue);
                }
            }
            finally
            {
                if (null != idEtor) idEtor.Dispose();
            }
            return rCode;
        }
        /// <summary>
        /// Works the same way as the collection overload, walking the array by position up to a
        /// Size read once before the loop; null entries are skipped and only the last add's status
        /// is returned.
        /// </summary>
        public ResultStatus add(RRx.ElementId elemIdKey, RrxElementIdArray elemIdValues)
        {
            ResultStatus rCode = 0;

            if (null == elemIdKey) return ResultStatus.kInvalidData;
            if (null == elemIdValues) return ResultStatus.kInvalidData;

            for (int nInner = 0, nInnerCnt = elemIdValues.Size; nInner < nInnerCnt; ++nInner)
            {
                RRx.ElementId elemIdValue = elemIdValues.getElementIdAt(nInner);
                if (null == elemIdValue) continue;

                rCode = this.add(elemIdKey, elemIdValue);
            }
            return rCode;
        }
        /// <summary>
        /// Uses the element's Id as the key; a null elemValues is rejected by the id overload.
        /// </summary>
        public ResultStatus add(RRx.Element elemKey, RrxElementIdArray elemValues)
        {
            if (null == elemKey) return ResultStatus.kInvalidData;

            return this.add(elemKey.Id, elemValues);
        }
        /// <summary>
        /// Each element of the array is added by its own Id under elemKey's Id, through
        /// add(Element, Element).
        /// </summary>
        public ResultStatus add(RRx.Element elemKey, RRx.ElementArray elemValues)
        {
            ResultStatus rCode = 0;

            if (null == elemKey) return ResultStatus.kInvalidData;
            if (null == elemValues) return ResultStatus.kInvalidData;

            IEnumerator valEtor = elemValues.GetEnumerator();

            try
            {
                while (valEtor.MoveNext())
                {
                    RRx.Element elemValue = (RRx.Element)valEtor.Current;
                    if (null == elemValue) continue;

                    rCode = this.add(elemKey, elemValue);
                }
            }
            finally
            {
                // The non-generic enumerator is disposed only when it turns out to implement
                // IDisposable.
                IDisposable disposableEtor = valEtor as IDisposable;
                if (null != disposableEtor) disposableEtor.Dispose();
            }
            return rCode;
        }
        /// <summary>
        /// Core insert. If find reports the key, the position it gives indexes the existing value
        /// array. If not, the key goes into mElementIdArray at that position and a new empty array
        /// goes into the same position of the parallel list. For example, with keys [A, C] and find
        /// giving 1 for B, the lists become [A, B, C] and [a, new, c].
        /// </summary>
        public ResultStatus add(RRx.ElementId elemIdKey, RRx.ElementId elemIdValue)
        {
            if (null == elemIdKey) return ResultStatus.kInvalidData;
            if (null == elemIdValue) return ResultStatus.kInvalidData;

            int nInsertionPoint = 0;
            RrxElementIdArray elemIdValues;
            if (mElementIdArray.find(elemIdKey, ref nInsertionPoint))
            {
                // A found key with no matching value array means the lists are out of step; the
                // call stops before changing anything.
                if (nInsertionPoint >= mElementIdArrayArray.Count)
                    return ResultStatus.kOutOfRange;

                elemIdValues = mElementIdArrayArray[nInsertionPoint];
            }
            else
            {
                mElementIdArray.addAt(elemIdKey, nInsertionPoint);

                elemIdValues = new RrxElementIdArray();
                if (null == elemIdValues)
                    return ResultStatus.kInvalidData;

                if (mElementIdArrayArray.Count == 0)
                    mElementIdArrayArray.Add(elemIdValues);
                else
                    mElementIdArrayArray.Insert(nInsertionPoint, elemIdValues);
            }
            // The caller gets the status of adding to the key's value array; by this point a new
            // key stays in the map even if this add fails.
            return elemIdValues.add(elemIdValue);
        }
        public ResultStatus add(RRx.Element elemKey, RRx.Element elemValue)
        {
            if (null == elemKey) return ResultStatus.kInvalidData;
            if (null == elemValue) return ResultStatus.kInvalidData;

            return this.add(elemKey.Id, elemValue.Id);
        }
        /// <summary>
        /// Reads the entry at a position. index must fall inside both lists, otherwise kOutOfRange
        /// is returned and elemKey is left unchanged. elemKey is set before the value array is
        /// checked, so it is filled even when kInvalidData comes back. The values go into arr
        /// through convertToElementIdList.
        /// </summary>
        public ResultStatus getAt(
            int index,
            ref RRx.Element elemKey,
            ICollection<RRx.ElementId> arr)
        {
            if (null == arr) return ResultStatus.kInvalidData;

            if (index >= 0 && index < mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                int nIdKey = mElementIdArray.op_Subscript(index);
                // A negative stored key gives a null element without calling getElement.
                elemKey = nIdKey >= 0
                    ? RrxElementId.getElement(nIdKey)
                    : null;

                if (null == mElementIdArrayArray[index])
                    return ResultStatus.kInvalidData;

                return mElementIdArrayArray[index].convertToElementIdList(arr);
            }
            return ResultStatus.kOutOfRange;
        }
        /// <summary>
        /// Same position lookup as the previous overload, but the values are copied with arr.add
        /// into the caller's RrxElementIdArray.
        /// </summary>
        public ResultStatus getAt(
            int index,
            ref RRx.Element elemKey,
            RrxElementIdArray arr)
        {
            if (null == arr) return ResultStatus.kInvalidData;

            if (index >= 0 && index < mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                int nIdKey = mElementIdArray.op_Subscript(index);
                elemKey = nIdKey >= 0
                    ? RrxElementId.getElement(nIdKey)
                    : null;

                if (null == mElementIdArrayArray[index])
                    return ResultStatus.kInvalidData;

                return arr.add(mElementIdArrayArray[index]);
            }
            return ResultStatus.kOutOfRange;
        }
        /// <summary>
        /// Same position lookup, with the values converted to elements through
        /// convertToElementArray.
        /// </summary>
        public ResultStatus getAt(
            int index,
            ref RRx.Element elemKey,
            RRx.ElementArray arr)
        {
            if (null == arr) return ResultStatus.kInvalidData;

            if (index >= 0 && index < mElementIdArray.Count && index < mElementIdArrayArray.Count)
            {
                int nIdKey = mElementIdArray.op_Subscript(index);
                elemKey = nIdKey >= 0
                    ? RrxElementId.getElement(nIdKey)
                    : null;

                if (null == mElementIdArrayArray[index])
                    return ResultStatus.kInvalidData;

                return mElementIdArrayArray[index].convertToElementArray(arr);
            }
            return ResultStatus.kOutOfRange;
        }
        /// <summary>
        /// Looks up by key. It returns kNotFound when find has no match and kOutOfRange when the
        /// position is past the value list. A null key, a null arr or a null stored array each give
        /// kInvalidData. Otherwise the values are added to arr.
        /// </summary>
        public ResultStatus getAt(
            RRx.ElementId elemKey,
            RrxElementIdArray arr)
        {
            int nInsertionPoint = 0;

            if (null == elemKey) return ResultStatus.kInvalidData;
            if (null == arr) return ResultStatus.kInvalidData;
            if (false == mElementIdArray.find(elemKey, ref nInsertionPoint))
                return ResultStatus.kNotFound;

            if (nInsertionPoint >= mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            if (null == mElementIdArrayArray[nInsertionPoint])
                return ResultStatus.kInvalidData;

            return arr.add(mElementIdArrayArray[nInsertionPoint]);
        }
        /// <summary>
        /// Same as the id version, but find is given the element itself.
        /// </summary>
        public ResultStatus getAt(
            RRx.Element elemKey,
            RrxElementIdArray arr)
        {
            int nInsertionPoint = 0;

            if (null == elemKey) return ResultStatus.kInvalidData;
            if (null == arr) return ResultStatus.kInvalidData;
            if (false == mElementIdArray.find(elemKey, ref nInsertionPoint))
                return ResultStatus.kNotFound;

            if (nInsertionPoint >= mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            if (null == mElementIdArrayArray[nInsertionPoint])
                return ResultStatus.kInvalidData;

            return arr.add(mElementIdArrayArray[nInsertionPoint]);
        }
        /// <summary>
        /// Key lookup by element that fills an ElementArray through convertToElementArray.
        /// </summary>
        public ResultStatus getAt(
            RRx.Element elemKey,
            RRx.ElementArray arr)
        {
            int nInsertionPoint = 0;

            if (null == elemKey) return ResultStatus.kInvalidData;
            if (null == arr) return ResultStatus.kInvalidData;
            if (false == mElementIdArray.find(elemKey, ref nInsertionPoint))
                return ResultStatus.kNotFound;

            if (nInsertionPoint >= mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            if (null == mElementIdArrayArray[nInsertionPoint])
                return ResultStatus.kInvalidData;

            return mElementIdArrayArray[nInsertionPoint].convertToElementArray(arr);
        }
        /*
            This is a convenience method that returns the number of values associated with
            the given key. If the key is not found, this method returns -1. The reason for
            using -1 instead of 0 in this case is the possibility that one has associated
            a key with a list of length 0.
        */
        public int getCountAt(
            RRx.Element elemKey)
        {
            // A null key, a position past the value list and a null stored array also give -1, so
            // -1 does not only mean an unknown key.
            if (null == elemKey) return -1;

            int nInsertionPoint = 0;
            if (false == mElementIdArray.find(elemKey, ref nInsertionPoint))
                return -1;

            if (nInsertionPoint >= mElementIdArrayArray.Count)
                return -1;

            if (null == mElementIdArrayArray[nInsertionPoint])
                return -1;

            return mElementIdArrayArray[nInsertionPoint].Count;
        }
        /// <summary>
        /// Returns the element for the key at a position, not an id. It returns null when index is
        /// outside the key list or the stored key is negative. Unlike getAt, it checks only the key
        /// list.
        /// </summary>
        public RRx.Element getElementIdAt(int index)
        {
            if (index >= 0 && index < mElementIdArray.Count)
            {
                int nIdKey = mElementIdArray.op_Subscript(index);
                return nIdKey >= 0
                    ? RrxElementId.getElement(nIdKey)
                    : null;
            }
            return null;
        }
        /// <summary>
        /// Removes the key and its value array at the same position so the lists stay parallel; a
        /// position past the value list returns kOutOfRange without removing the key.
        /// </summary>
        public ResultStatus remove(RRx.Element elemKey)
        {
            int nInsertionPoint = 0;

            if (null == elemKey) return ResultStatus.kInvalidData;

            if (false == mElementIdArray.find(elemKey, ref nInsertionPoint))
                return ResultStatus.kNotFound;

            if (nInsertionPoint >= mElementIdArrayArray.Count)
                return ResultStatus.kOutOfRange;

            mElementIdArray.removeAt(nInsertionPoint);
            mElementIdArrayArray.RemoveAt(nInsertionPoint);
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Empties both lists together, so Count and every position check start again from zero.
        /// </summary>
        public void clear()
        {
            mElementIdArray.clear();
            mElementIdArrayArray.Clear();
        }
        /**
            Access methods.
        */
        public int Count { get { return mElementIdArray.Count; } }

        /// <summary>
        /// The key array is disposed in finally so it is released even if Destroy throws; with
        /// disposing false nothing is done.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Destroy();
                }
                finally
                {
                    ((IDisposable)mElementIdArray).Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the disposing path and then tells the garbage collector to skip finalization for
        /// this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    } /* end of RrxElementIdToElementIdArrayMap */
}
