/*
 * Keeps ints in a List<int> that its own insert methods hold in ascending order without
 * duplicates. find is a binary search that returns the match position or, on a miss, the insert
 * position. addSorted and remove build on find. intersect walks a second ascending list, starting
 * each search past the last position reached.
 */
namespace Jalranix.DrxUtils
{
	using System;
	using Jalranix.DrxEnums;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Diagnostics.CodeAnalysis;
	using System.Collections.Generic;
	using System.Text;

	[DefaultMember("Item")]
	#region Class
	public class DrxIntSortedArray : List<int>, IDisposable
	{
		public DrxIntSortedArray()
		{
		}

		#region Finalizing & Disposing
		private void DisposeInternal()
		{
           
		}
		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
                DisposeInternal();
        }
        public void Dispose()
		{ 
            Dispose(true);			
			GC.SuppressFinalize(this);
        }
        #endregion
       
        /// <summary>
		/// Get a sorted string from the array.
		/// </summary>
		/// <returns>The sorted list of Ids as a string</returns>
		public override string ToString()
		{
			// Joins the values in stored order with a comma and space, e.g. 3, 5, 9; an empty
			// array gives an empty string.
			StringBuilder s = new StringBuilder(string.Empty);
			int nSize = Count;

			for (int i = 0; i < nSize; i++)
			{
                s.Append(this[i]);
				if (i < (nSize-1))
				   s.Append(", ");
			}
			
			return s.ToString();
		}
		#region Insert
		/// <summary>
		/// Returns the index where value was inserted, or -1 when it was already present and
		/// nothing changed.
		/// </summary>
		public virtual int addSorted(int value)
		{
			if (Count == 0)
			{
				Add(value);
				return 0;
			}

			int nIndex = 0;
			
			if (!find(value, 0, ref nIndex))
			{
				Insert(nIndex, value);
			}
			else
				nIndex = -1; // already an Id in the list
		
			return nIndex;
		}
		#endregion

		#region Remove
		/// <summary>
		/// Returns the removed value's former index, or its insert position when absent and nothing
		/// was removed; an empty array returns 0.
		/// </summary>
		public virtual int remove(int value)
		{
			bool found = true;
			int nIndex = 0;
			if (find(value, 0, ref nIndex) == found)
				RemoveAt(nIndex);
		
			return nIndex;
		}
		#endregion

		#region Find
		/// <summary>
		/// Searches positions nStartIndex..Count-1. On a miss the last probed index moves one right
		/// when its value is below value, leaving the insert position: in [2, 5, 9] a search for 6
		/// probes 5, then 9, and gives index 2.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool find(int value, int nStartIndex, ref int index)
		{
			int nSize = Count;

			int nStart = nStartIndex;
			int nEnd = nSize-1;
			if (nSize == 0)
				return false;

			while (nStart <= nEnd)
			{
				index = (nEnd + nStart) / 2;
				int currentId = this[index];
				if (currentId == value)
					return true;
		
				if (this[index] > value)
			    	nEnd = index-1;
				else
				    nStart = index+1;
			}	
			
			if (this[index] < value)
				index = index + 1;
			
			return false;
		}
		#endregion

		#region Intersect
		/// <summary>
		/// Collects into result the values of intArray that are also in this array; both must be
		/// ascending. Each search starts where the last one ended, and the loop stops once that
		/// start reaches the end of this array. For [1, 4, 7, 9] and [4, 5, 9], 4 is found at 1, 5
		/// misses with insert position 2, and 9 is found at 3, giving [4, 9].
		/// </summary>
		public ResultStatus intersect(List<int> intArray, List<int> result)
		{
  			int i = 0;
			int nIndex = 0;
			int nStartIndex = 0;
			if (intArray == null)
				return ResultStatus.kNullReference;
			if (result == null)
				return ResultStatus.kNullReference;
				
			int arraySize = intArray.Count;
			if (arraySize == 0)
			    return ResultStatus.kOk;
			    				
            result.Clear();
			int pointcloudSize = Count;		
			do
			{
				if (find(intArray[i], nStartIndex, ref nIndex))
  					{
   						result.Add(intArray[i]);
  						nStartIndex = nIndex + 1;
  					}
  					else
  					{
  						nStartIndex = nIndex;
  					}
  					i = i + 1;
				}
				while (nStartIndex < pointcloudSize && i < arraySize);
				
				return ResultStatus.kOk;
		}
		#endregion
	}
	#endregion
}
