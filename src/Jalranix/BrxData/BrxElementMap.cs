/*
 * Maps Element keys to Element values through one BrxSortedArray, which keeps keys ordered by
 * BrxUtil.compare so lookups are binary searches. Values are stored as object and cast back to
 * Element on every read, so a stored value that is not an Element reads as a failure or as null.
 * Disposing the map disposes the inner array.
 */
using System;
using System.Runtime.ExceptionServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
    public class BrxElementMap
        : IDisposable
    {
        public ResultStatus getElementAt(
          int index, // mapped by index
          ref Element elemKey,
          ref Element elemInfo)
        {
            // Stays null when index is out of range, because getAt then writes nothing and returns
            // kOutOfRange; that status is not passed on, and both cases end in kFail below. When
            // index is in range, elemKey is written even if the value then fails the Element cast.
            object o = null;
            mMap.getAt(index, ref elemKey, ref o);

            if (o == null)
                return ResultStatus.kFail;

            Element info = o as Element;
            elemInfo = info;

            return (info != null) ? ResultStatus.kOk : ResultStatus.kFail;
        }

        public Element getElementAt(Element elemKey)
        {
            Element info = null;

            if (elemKey == null)
                return null;

            // An absent key and a key stored with a null value both give null here, so use
            // containsElement when the two must be told apart.
            object o = mMap.getAt(elemKey);
            if (o != null)
            {
                info = o as Element;
                if (info == null)
                    return null;
            }

            return info;
        }

        public ResultStatus addElement(Element elemKey, Element elemInfo)
        {
            return mMap.insertSorted(elemKey, elemInfo);
        }

        public ResultStatus setElementAt(
          Element elemKey,
          Element elemInfo,
          bool bAddIfNotExist)
        {
            ResultStatus retVal;

            BrxSortedArray map = mMap;
            int index = 0;
            // When the key exists, the status from setAtIndex is returned at once; only a missing
            // key falls through to the optional insertion, and without bAddIfNotExist the result
            // stays kNotFound.
            if (false == map.find(elemKey, ref index))
                retVal = ResultStatus.kNotFound;
            else
            {
                retVal = map.setAtIndex(index, elemInfo);
                if (retVal != ResultStatus.kNotFound)
                    return retVal;
            }

            // not found only
            if (true == bAddIfNotExist)
                retVal = mMap.insertSorted(elemKey, elemInfo);

            return retVal;
        }

        public bool containsElement(Element elemKey)
        {
            int index = -1;

            return mMap.find(elemKey, ref index);
        }

        public void reset()
        {
            mMap.reset();
        }

        public int size() { return mMap.size(); }

        [System.Runtime.CompilerServices.SpecialName]
        public void op_Assign(BrxElementMap arr) // deep copy of elements !!!
        {
            mMap.op_Assign(arr.mMap);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ADESK_NO_CLONE();
                }
                finally
                {
                    mMap.Dispose();
                }
            }
        }

        /// <summary>
        /// BrxElementMap
        /// </summary>
        void ADESK_NO_CLONE()
        {
        }

        readonly BrxSortedArray mMap = new BrxSortedArray();

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
