/*
 * Keeps XYZ keys in ascending order, each paired with an object payload at the same index of a
 * parallel list. insertSorted and getAt(XYZ) both rely on FindSlot, a binary search that either
 * finds the key or reports where it would go. The order given by BrxUtil.compare must therefore
 * stay the same across calls.
 */
#region namespaces
using System;
using System.Collections.Generic;
using System.Resources;
using Microsoft.Win32;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxEnums;
using System.Runtime.InteropServices;
#endregion

namespace Jalranix.BrxUtils
{
    public class SortedKeyList : IDisposable
    {
        /// <summary>
        /// Set to true by the constructor; while true, a key already present is not inserted again.
        /// </summary>
        bool mbUniqueNames;
        List<XYZ> mKeys;
        List<object> mInfos;

        public SortedKeyList()
        {
            mbUniqueNames = true;
            mKeys = new List<XYZ>();
	        mInfos = new List<object>();	  
        }

        public ResultStatus insertSorted(XYZ insert, object info)
        {
            if (mKeys.Count == 0)
            {
		        mKeys.Add(insert);
		        mInfos.Add(info);
            }
            else
            {
                int index = 0;
                // A key that is already present is dropped without error: insertSorted still
                // returns kOk and the first payload stays.
                if (!FindSlot(insert, ref index) || (!mbUniqueNames))
		        {
			        mKeys.Insert(index, insert);
			        mInfos.Insert(index, info);
		        }
	        }

	        return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns null both when the key is absent and when its stored payload is null.
        /// </summary>
        public object getAt(XYZ str)
        {
	        int index = 0;
	        if (!FindSlot(str, ref index))
	        {
		        return null;
	        }

	        return mInfos[index];
        }

        public ResultStatus getAt(int index, ref XYZ str, ref object info)
        {
            if(index >= 0 && index < mKeys.Count)
	        {
                str = mKeys[index];
                info = mInfos[index];
		        return ResultStatus.kOk;
	        }
	        return ResultStatus.kOutOfRange;
        }

        [return:MarshalAs(UnmanagedType.U1)]		
        public Boolean FindSlot(XYZ value, ref int index)
        {
            int high;
            int mid;
            int low;
            CompareStatus tz;

            int count = mKeys.Count;
            low = 0;
            high = count - 1;
            if (count == 0)
            {
                return false;
            }

            if (low <= high)
            {
                do
                {
                    // On a hit, index is the match. On a miss, index ends as the insertion point:
                    // the last mid, moved one to the right if that key was smaller. Example: keys
                    // [A, C] and value B. Mid 0: A is smaller, so low becomes 1. Mid 1: C is
                    // bigger, so high becomes 0. The loop ends with tz bigger, so index is 1 and B
                    // goes between A and C.
                    mid = (high + low) / 2;
                    index = mid;
                    tz = BrxUtil.compare(mKeys[mid], value);
                    if (tz == CompareStatus.kEquals)
                    {
                        return true;
                    }
                    if (tz == CompareStatus.kBigger)
                    {
                        high = index - 1;
                    }
                    else 
                    {
                        low = index + 1;
                    }
                }
                while (low <= high);
                if (tz == CompareStatus.kSmaller)
                {
                    index = index + 1;
                }
            }
            return false;
        }

        public int Size()
        {
            return mKeys.Count;
        }

        #region IDisposable Members

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
