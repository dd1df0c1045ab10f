/*
 * Sorted list of DrxParametersData keys, each paired with an object, kept in two parallel lists
 * that stay in the same order. insertSorted uses the binary search in find to locate the slot for
 * a new key. The getAt overloads read a pair either by key or by position.
 */
using System;
using System.CodeDom;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using System.Collections.Generic;
using Jalranix.DrxData;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
	public class DrxAreaSortMultiMap : IDisposable
	{
        /// <summary>
        /// Set to true in the constructor, so an insert whose key compares equal to a stored key is
        /// dropped and the first entry's info stays.
        /// </summary>
        private bool mbUniqueNames;
        private readonly List<DrxParametersData> mKeys = new List<DrxParametersData>();
        private readonly List<object> mInfos = new List<object>();
        public DrxAreaSortMultiMap()
		{
            mbUniqueNames = true;
        }
        private void destroy()
		{
        }
        public ResultStatus insertSorted(DrxParametersData insert, object info)
		{
			if (mKeys.Count == 0)
			{
				mKeys.Add(insert);
				mInfos.Add(info);
			}
			else
			{
                int index = 0;
				// When the key is absent, find leaves index at the insertion point; insertSorted
				// reports kOk whether or not the pair was added.
				if (find(insert, ref index) == false || mbUniqueNames == false)
				{
					mKeys.Insert(index, insert);
					mInfos.Insert(index, info);
				}
			}
			return ResultStatus.kOk;
		}

		public object getAt(DrxParametersData str)
		{
            int index = 0;
			if (find(str, ref index))
				return(mInfos[index]);
			return null;
		}

		public ResultStatus getAt(int index, ref DrxParametersData str, ref object info)
		{
			if (index >= 0 && index < mKeys.Count)
			{
				str  = mKeys[index];
				info = mInfos[index];
				return(ResultStatus.kOk);
			}
			return(ResultStatus.kFail);
		}

		public bool find(DrxParametersData value, ref int index)
		{
            int last, first;
            CompareStatus returnStatus = CompareStatus.kEquals;
            
            first = 0;
            last = size() - 1;
            
            if (size() == 0)
                return(false);

            while (first <= last)
            {
                // For example, with keys A and C and the value D, the search checks A and then C,
                // both sorting before D, so index ends at 1 and the step below moves it to 2, the
                // end of the list.
                int middle = (last + first) / 2;
                    
                index = middle;

                returnStatus = DrxUtil.compare(mKeys[middle], value);

                if (returnStatus == CompareStatus.kEquals)
                    return(true);
                else if (returnStatus == CompareStatus.kBigger)
                    last = index - 1;
                else
                    first = index + 1;
            }

            // When the last key checked sorted before the value, the slot is just after that key;
            // when it sorted after, index already points at the slot.
            if (returnStatus < CompareStatus.kEquals)
				++index;

			return false;
		}
        #region methods

        public int size()
		{
			return mKeys.Count;
		}
		#endregion
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
