/*
 * Keeps Revit elements in an ElementArray ordered by ascending Id.IntegerValue. Items arriving
 * through Append, Insert, the constructor or addSorted each pass through addSorted, which
 * binary-searches with find, skips an Id already present and inserts through the base class, so
 * the order holds however items arrive. addElementInMap keeps one such array per key in a BrxMap,
 * and compare orders two arrays by length first, then element by element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    public class BrxElementSortedArray
        : ElementArray, 
          IComparable
    {
        public BrxElementSortedArray(ElementArray arr) // add all elements from the array
        {
            bool bCtorSucceeded = false;

            try
            {
                addSorted(arr);
                bCtorSucceeded = true; // if reaches this poin then the ctor succeeded
            }
            finally
            {
                // If adding throws, the base array is disposed before the exception leaves the
                // constructor. A null arr does not throw; it only leaves the array empty, because
                // the kFail from addSorted is not checked.
                if (!bCtorSucceeded)
                    base.Dispose(true);
            }
        }

        // Destructor
        void ADESK_NO_CLONE()
        {
            // NO MEMBERS TO REMOVE YET !!!
        }

        public BrxElementSortedArray()
        {
        }

        public override void Append(Element item)
        {
            addSorted(item);
        }

        public override void Insert(Element item, int index)
        {
            addSorted(item); // ignore the index sent here !!!
        }

        #region IComparable
        virtual public int CompareTo(object obj)
        {
            BrxElementSortedArray arr = obj as BrxElementSortedArray;

            // Any obj that is not a BrxElementSortedArray, null included, reaches compare as null,
            // and this array then orders as bigger.
            return (int)compare(arr);
        }
        #endregion

        public ResultStatus addSorted(ElementArray arr) // return false if it failes
        {
            if (arr == null)
                return ResultStatus.kFail;

            IEnumerator iter = arr.GetEnumerator();
            try
            {
                while (iter.MoveNext())
                {
                    Element x = (Element)iter.Current;
                    addSorted(x);
                }
            }
            finally
            {
                IDisposable disp = iter as IDisposable;
                if (disp != null)
                    disp.Dispose();
            }

            return ResultStatus.kOk;
        }

        public int addSorted(Element value) // return index where the object was added/found; or -1 if failed (NULL)
        {
            if (value == null)
                return -1;

            if (0 == Size)
            {
                base.Append(value);
                return 0; // index
            }

            // the array is not empty
            int index = 0;
            // An Id already present is not inserted again; the index of the existing element is
            // returned instead. base.Insert is used because this class's Insert would send the
            // item back into addSorted.
            if (true != find(value, ref index))
                base.Insert(value, index);

            return index; // index; index must by valid all the time
        }

        public bool find(
          int elementId,
          ref int index) // return true if found; index is where it was found or where it should be inserted
        {
            if (Size == 0)
                return false;

            int lo = 0;
            int hi = Size - 1;

            for (; lo <= hi;)
            {
                int mid = (hi + lo) / 2;
                index = mid;

                Element element = this[mid];
                if (element == null)
                    return false; // not found

                int midId = this[index].Id.IntegerValue;
                if (midId == elementId)
                    return true; // found

                if (midId > elementId)
                    hi = index - 1; // it is not hi but hi-1
                else
                    lo = index + 1;
            }

            // After the loop, index is the last midpoint probed, and it moves one to the right
            // when that element's Id is smaller. Example with Ids 10, 20, 30 and elementId 35: the
            // search probes 20, then 30, and ends at index 2; since 30 < 35 it returns 3, the
            // append position. For 25 it stops at 30 and keeps index 2.
            if (this[index].Id.IntegerValue < elementId)
                ++index;

            return false; // not found
        }

        public bool find(
          Element value,
          ref int index) // return true if found; index is where it was found or where it should be inserted
        {
            if (value == null)
                return false;

            return find(value.Id.IntegerValue, ref index);
        }

        static public ResultStatus addElementInMap(
          Element elem,
          IComparable key,
          BrxMap map)
        {
            if (elem == null)
                return ResultStatus.kFail;

            if (key == null)
                return ResultStatus.kFail;

            if (map == null)
                return ResultStatus.kFail;

            BrxElementSortedArray arr;
            object objOld = map.getValue(key);
            // Map.Insert only adds when it does not exist !!!

            if (objOld == null)
            {
                arr = new BrxElementSortedArray();
                if (arr == null)
                    return ResultStatus.kFail;

                map.add(key, arr);
            }
            else
            {
                // A value already stored under this key that is not a BrxElementSortedArray makes
                // the call fail without changing the map.
                arr = objOld as BrxElementSortedArray;
                if (arr == null)
                    return ResultStatus.kFail;
            }

            // Append goes through addSorted, so the group stays sorted and an element whose Id is
            // already in it is not added twice.
            arr.Append(elem);

            return ResultStatus.kOk;
        }

        public CompareStatus compare(BrxElementSortedArray arr)
        {
            if (arr == null)
                return CompareStatus.kBigger;

            if (Size != arr.Size)
            {
                // The sign from int.CompareTo is cast straight to CompareStatus, which relies on
                // the enum's values lining up with -1, 0 and 1.
                return (CompareStatus)Size.CompareTo(arr.Size);
            }

            for (int i = 0; i < Size; ++i)
            {
                CompareStatus cs = BrxUtil.compare(this[i], arr[i]);
                if (cs != CompareStatus.kEquals)
                    return cs;
            }

            return CompareStatus.kEquals;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ADESK_NO_CLONE();
                }
                finally
                {
                    // Base disposal runs in finally, so it still happens if the step above throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
