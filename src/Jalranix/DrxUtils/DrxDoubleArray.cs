/*
 * Keeps double keys sorted in ascending order alongside a parallel list of payloads that shares
 * their indices. find runs a binary search with DrxUtilDb.compare and, on a miss, reports the
 * insertion point, which insertSorted uses to keep the order. insertSorted_ElementArray builds on
 * getAt and insertSorted to group elements under one key in an ElementArray.
 */
using Jalranix.DrxDataManagers;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
	public class DrxDoubleArray : IDisposable
	{
		/// <summary>
		/// mKeys and mInfos must stay the same length and index-aligned; every insert adds to both
		/// at the same position.
		/// </summary>
		private readonly List<double> mKeys = new List<double>();
		private readonly List<object> mInfos = new List<object>();
		private bool mbUniqueNames;

		#region Dispose
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region init
		public DrxDoubleArray([MarshalAs(UnmanagedType.U1)] bool bUniqueNames)
		{
			mbUniqueNames = bUniqueNames;
		}

		public DrxDoubleArray()
		{
			mbUniqueNames = true;
		}
		#endregion

		#region resolve
		/// <summary>
		/// With unique keys, a key that already exists keeps its old payload, the new info is
		/// dropped, and kOk is still returned.
		/// </summary>
		public ResultStatus insertSorted(double insert, object info)
		{
			if (mKeys.Count == 0) {
				mKeys.Add(insert);
				mInfos.Add(info);
				return ResultStatus.kOk;
			}

			int index = 0;

			if (this.find(insert, ref index) && mbUniqueNames) {
				//mKeys is unique and insert already exists
			}
			else {
				mKeys.Insert(index, insert);
				mInfos.Insert(index, info);
			}

			return ResultStatus.kOk;
		}

		public object getAt(double key)
		{
			int index = 0;
			if (this.find(key, ref index) == false)
				return null;

			return mInfos[index];
		}

		public ResultStatus getAt(int index, ref double key, ref object info)
		{
			if (index >= 0 && index < mKeys.Count) {
				key = mKeys[index];
				info = mInfos[index];
				return ResultStatus.kOk;
			}
			else {
				return ResultStatus.kOutOfRange;
			}
		}

		/// <summary>
		/// On a miss, index becomes the insertion point: with keys 1, 2, 3, the value 2.5 ends at 2
		/// and the value 3.5 at 3. An empty array leaves index unchanged.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool find(double value, ref int index)
		{
			int num = this.mKeys.Count;

			int up = 0;
			int down = num - 1;

			if (num == 0)
				return false;

			CompareStatus nComparison = CompareStatus.kEquals;

			while (up <= down) {
				int middle = (down + up) / 2;

				index = middle;

				nComparison = DrxUtilDb.compare(this.mKeys[middle], value);

				if (nComparison == CompareStatus.kEquals)
					return (true);

				if (nComparison == CompareStatus.kBigger)
					down = index - 1;
				else
					up = index + 1;

			}

			// The last probe sorted below the value, so the insertion point is the slot after it.
			if (nComparison == CompareStatus.kSmaller)
				index += 1;

			return false;
		}

		public int size()
		{
			return mKeys.Count;
		}
		#endregion

		/// <summary>
		/// The first element for a key creates a new ElementArray; later ones go into it through
		/// DrxUtil.addUnique. A stored payload that is not an ElementArray gives kNullReference.
		/// </summary>
		public ResultStatus insertSorted_ElementArray(double insert, Autodesk.Revit.DB.Element info)
		{
			if (info == null)
				return ResultStatus.kNullReference;

			Autodesk.Revit.DB.ElementArray array;

			object value = this.getAt(insert);

			if (value == null) {
				array = new Autodesk.Revit.DB.ElementArray();
				if (array == null)
					return ResultStatus.kNullReference;

				array.Append(info);

				insertSorted(insert, array);
			}
			else {
				array = value as Autodesk.Revit.DB.ElementArray;
				if (array == null)
					return ResultStatus.kNullReference;

				DrxUtil.addUnique(array, info);
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		///   Remove all entries from the instance of DrxDoubleArray.
		/// </summary>
		public void reset()
		{
			mInfos.Clear();
			mKeys.Clear();
		}
	}
}
