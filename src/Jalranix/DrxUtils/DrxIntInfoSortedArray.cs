/*
 * Extends the sorted int array with a parallel list of info objects, one per key at the same
 * index, so a key and its info are found together by binary search. insertSorted, addSorted,
 * remove and reset change both lists in step. Inherited List<int> members such as Add, Insert,
 * RemoveAt and Clear change only the keys and leave the two lists out of line.
 * insertSorted_ElementArray uses the info slot as an ElementArray that collects the elements filed
 * under one key.
 */
namespace Jalranix.DrxUtils
{
	using Jalranix.DrxEnums;
	using Autodesk.Revit.DB;
	using System.Reflection;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;

    [DefaultMember("Item")]
	#region Class
	public class DrxIntInfoSortedArray: DrxIntSortedArray
	{
		private readonly List<object> mInfos = new List<object>();
		
		public DrxIntInfoSortedArray()
		{
		}
		
		#region Finalizing & Disposing
		private void DisposeInternal()
		{
		
		}
		
		/// <summary>
		/// Disposes the base in the finally block even when DisposeInternal throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                try
                {
                    DisposeInternal();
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
        #endregion

        #region Insert
		/// <summary>
		/// Inserts key and info at the key's sorted position; a key already present keeps its old
		/// info and the new one is dropped.
		/// </summary>
		public ResultStatus insertSorted(int insert, object info)
		{
			if (Count == 0)
			{
				Add(insert);
				mInfos.Add(info);
			}
			else
			{
				int nIndex = -1;
				if (!find(insert, 0, ref nIndex))
				{
					Insert(nIndex, insert);	
					mInfos.Insert(nIndex, info);
				}
			}
			return ResultStatus.kOk;
		}
		
		public ResultStatus insertSorted_ElementArray(int insert, Element info)
		{
			object item;
			Autodesk.Revit.DB.ElementArray t = null; 
			int index = 0;
			if (info == null)
				   return ResultStatus.kNullReference;
		    
	        // getAt sets index to the key's position, or to its insert position when the key is
	        // absent, which is where a new key and ElementArray go.
	        item = getAt(insert, ref index);
			if (item == null)
			{
				t = new Autodesk.Revit.DB.ElementArray();
				if (t == null)
				    return ResultStatus.kNullReference;
				t.Append(info);
				Insert(index, insert);	
				mInfos.Insert(index, t);
			}
			else
			{
				t = item as Autodesk.Revit.DB.ElementArray;
				if (t == null)
				    return ResultStatus.kNullReference;
				DrxUtil.addUnique(t, info);
			}
			return ResultStatus.kOk;			
		}
		#endregion
		
		#region Get
		/// <summary>
		/// Returns the info for key, or null when key is absent; index receives its position or
		/// insert position. Setting index to 0 first matters for an empty array, where find returns
		/// without setting it.
		/// </summary>
		public object getAt(int key, ref int index)
		{
			index = 0;

			if (!find(key, 0, ref index))
				return null;
			
			return mInfos[index];
		}
		
		/// <summary>
		/// Looks up by position rather than key; out of range gives kOutOfRange and leaves key and
		/// info untouched.
		/// </summary>
		public ResultStatus getAt(int index, ref int key, ref object info)
		{
		   	if (index >= 0 && index < Count) 
			{
				key = this[index];
				info = mInfos[index];
				return ResultStatus.kOk;
			}
		 	return ResultStatus.kOutOfRange;
		}
		#endregion
		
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
		/// Removes the value and its info at the same index; returns the former index of the
		/// value (its insert position on a miss).
		/// </summary>
		public override int remove(int value)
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
		/// Clears keys and infos together; the inherited Clear alone would leave the infos behind.
		/// </summary>
		public virtual void reset()
        {
            Clear();
            mInfos.Clear();
        }
    }

    #endregion
}
