/*
 * Keeps Revit XYZ points in ascending order, each paired with an object, in two parallel lists
 * that share indexes. insertSorted places a point using the binary search in find, ordered by
 * DrxUtil.compare, and getAt reads entries back either by point or by index. With mbUniqueNames
 * true, as the constructor sets it, a point equal to a stored one is not added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EnumDefs =  Jalranix.DrxEnums;
using DrxUtil =   Jalranix.DrxUtils.DrxUtil;

using Document =    Autodesk.Revit.DB.Document;
using DBXYZ =       Autodesk.Revit.DB.XYZ;

namespace Jalranix
{
    namespace DrxUtils
    {
        public class DrxSortedPointList : IDisposable
        {
            private readonly List<DBXYZ> mKeys = new List<DBXYZ>();
            private readonly List<object> mInfos = new List<object>();
            private bool mbUniqueNames;

            public DrxSortedPointList()
            {
                mbUniqueNames = true;
            }

            public EnumDefs.ResultStatus insertSorted(DBXYZ insert, object info)
            {
                // An empty list takes the point at index 0; find would also leave the index at 0
                // here.
                if (mKeys.Count == 0)
                {
                    mKeys.Add(insert);
                    mInfos.Add(info);
                }
                else
                {
                    int index = 0;
                    // With unique keys, a repeated point is dropped but kOk is still returned, so
                    // callers cannot tell it was skipped. When duplicates are allowed, the new
                    // pair goes in at the matched index, ahead of the stored entry.
                    if (find(insert, ref index) == false)
                    {
                        mKeys.Insert(index, insert);
                        mInfos.Insert(index, info);
                    }
                    else
                        if (mbUniqueNames == false)
                        {
                            mKeys.Insert(index, insert);
                            mInfos.Insert(index, info);
                        }
                }
                return EnumDefs.ResultStatus.kOk;
            }

            public object getAt(DBXYZ str)
            {
                int index = 0;
                // Returns null both for a missing point and for a point that was stored with a
                // null object.
                if (find(str, ref index) == false)
                    return null;

                return mInfos[index];
            }

            public EnumDefs.ResultStatus getAt(int index, ref DBXYZ str, ref object info)
            {
                // An out-of-range index returns kOutOfRange and leaves str and info untouched.
                if (index >= 0 && index < mKeys.Count)
                {
                    str = mKeys[index];
                    info = mInfos[index];
                    return EnumDefs.ResultStatus.kOk;
                }
                else
                    return EnumDefs.ResultStatus.kOutOfRange;
            }

            //  find()
            //  Binary search.
            //  Returns : true if an equal match is found; index is then the position of
            //            the match, otherwise the position where value would be inserted.
            public bool find(DBXYZ value, ref int index)
            {
                int logicalEnd, firstElement, testElement;
                int numOfElements = mKeys.Count;
                EnumDefs.CompareStatus compareResult=EnumDefs.CompareStatus.kEquals;

                firstElement = 0;
                logicalEnd = numOfElements - 1;

                if (numOfElements == 0)
                    return false;

                while (firstElement <= logicalEnd)
                {
                    // The search treats kBigger as meaning the stored key orders after value.
                    // Example with keys a, b, c and a value between b and c: testing index 1 gives
                    // kSmaller, so first becomes 2. Testing index 2 gives kBigger, so end becomes
                    // 1, and the loop stops with index 2, the insertion point before c.
                    testElement = (logicalEnd + firstElement) / 2;
                    index = testElement;

                    // find the result of the comparison
                    compareResult = DrxUtil.compare(mKeys[testElement], value);
                    if (compareResult == EnumDefs.CompareStatus.kEquals)
                        return true;

                    if (compareResult == EnumDefs.CompareStatus.kBigger)
                        logicalEnd = index - 1;
                    else
                        firstElement = index + 1;
                }

                // Ending on a key smaller than value means the insertion point lies just past it.
                // A value beyond all three keys ends at index 2 with kSmaller, so the index
                // becomes 3 and the point is appended.
                if (compareResult == EnumDefs.CompareStatus.kSmaller)
                    index = index + 1;

                return false;
            }

            public int size()
            {
                return mKeys.Count;
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
