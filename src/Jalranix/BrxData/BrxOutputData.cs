/*
 * Holds output data grouped by level. A BrxOutputLevelData is keyed by its level name and owns a
 * sorted array of item data, and BrxOutputLevelDataArray collects these levels. BrxOutputExtraData
 * gathers an item's count, IDs, host IDs and three string arrays and renders them as delimited
 * text; reset clears them before reuse. BrxSharedStringsData keeps a string list in which each
 * element ID gets one index, cached in a map so repeat calls return the first index; Dispose
 * releases that map.
 */
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;

namespace Jalranix.BrxData
{
	/// <summary>
	/// One output level, identified and ordered only by its level name; its item array is created
	/// in init, so Items is never null unless a caller assigns null.
	/// </summary>
	public class BrxOutputLevelData : BrxIData
	{
		protected string msLevelName;
		protected BrxOutputItemDataArray mItems;

		public BrxOutputLevelData(string levelName)
		{
			init(levelName);
		}

#region BrxIData implementation
		/// <summary>
		/// Accepts either a bare string or another level and compares names with culture-sensitive
		/// string.Compare, so find can search by name alone; context is ignored and any other
		/// object type returns -1.
		/// </summary>
		public virtual int CompareTo(object obj, int context)
		{
			string buf = obj as string;
			if (buf != null)
			{
				return string.Compare(msLevelName, buf);
			}
			BrxOutputLevelData data = obj as BrxOutputLevelData;
			if (data != null)
			{
				return string.Compare(msLevelName, data.msLevelName);
			}
			return -1;
		}

		public virtual int CompareTo(object obj)
		{
			return CompareTo(obj, 0);
		}

		public virtual object getDataId(int context)
		{
			return 1;
		}

		/// <summary>
		/// Ignores newDataType and always yields a level with an empty name and an empty sorted
		/// item array.
		/// </summary>
		public virtual object createNew(NewDataType newDataType)
		{
			return new BrxOutputLevelData("");
		}

		/// <summary>
		/// Empties the existing item array and refills it from the source rather than sharing the
		/// source's array; objects that are not levels leave this instance unchanged.
		/// </summary>
		public virtual void copyFrom(object obj, int context)
		{
			BrxOutputLevelData data = obj as BrxOutputLevelData;
			if (data != null)
			{
				msLevelName = data.msLevelName;
				mItems.removeAll();
				mItems.copyFrom(data.mItems, context);
			}
		}
#endregion

		public string LevelName
		{
			get { return msLevelName; }
			set { msLevelName = value; }
		}

		public BrxOutputItemDataArray Items
		{
			get { return mItems; }
			set { mItems = value; }
		}

		/// <summary>
		/// Sets Context to 5 and IsSorted to true on the new array before any item is added.
		/// </summary>
		protected void init(string levelName)
		{
			msLevelName = levelName;
			BrxOutputItemDataArray dataArr = new BrxOutputItemDataArray();
			mItems = dataArr;
			mItems.Context = 5;
			mItems.IsSorted = true;
		}
	}

	public class BrxOutputLevelDataArray : BrxArray
	{
		public BrxOutputLevelDataArray()
		{
		}

		private void onDispose0()
		{
		}
		/// <summary>
		/// base.Dispose runs on both paths; in the disposing path the finally makes it run even if
		/// onDispose0 throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					onDispose0();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
				base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Per-item aggregate filled by the output manager: a running count, element and host IDs, and
	/// sorted name and comment strings that are turned into display text.
	/// </summary>
	public class BrxOutputExtraData
	{
		#region Public
		public enum EStringSource
		{
			kStrings = 0,
			kExtraStrings = 1,
			kExtraStrings2 = 2
		}

		public BrxOutputExtraData()
		{
			mnCount = 0;
			mIDs = new BrxIntArray();
			mHostIDs = new BrxIntArray();
			mStrings = new BrxStringArray(false);
			mExtraStrings = new BrxStringArray(false);
			mExtraStrings2 = new BrxStringArray(false);
		}

		public string getStringsAsString(bool bAddID, EStringSource strigSource)
		{
			return getStringsAsString(null, bAddID, strigSource);
		}

		/// <summary>
		/// Joins the non-blank entries of the chosen array with the delimiter plus a space; null,
		/// empty and single-space texts are skipped. For example, ["A", "B"] gives "A, B", and with
		/// bAddID "A(7), B(9)". When every kept text equals the first, only that text is returned,
		/// without an ID, so ["A", "A"] gives "A". An array with nothing kept returns "".
		/// </summary>
		public string getStringsAsString(string delimitator, bool bAddID, EStringSource strigSource)
		{
			string strings = "";
			string text = null;
			int index = 0;
			BrxStringArray strArr;
			bool bEqual = true;
			string firstText = "";
			object oId = null;

			// A null or empty delimiter falls back to a comma.
			if (string.IsNullOrEmpty(delimitator)) delimitator = ",";

			// kStrings and any unlisted value both select mStrings.
			if (strigSource == EStringSource.kExtraStrings)
				strArr = mExtraStrings;
			else if (strigSource == EStringSource.kExtraStrings2)
				strArr = mExtraStrings2;
			else
				strArr = mStrings;

			if (strArr == null) return null;

			index = 0;
			int count = strArr.Count;
			if (0 < count)
			{
				do
				{
					// Entries whose getAt does not return kOk are skipped but still advance the
					// index.
					if (strArr.getAt(index, ref text, ref oId) == ResultStatus.kOk)
					{
						if (!string.IsNullOrEmpty(text) && text != " ")
						{
							if (!string.IsNullOrEmpty(strings)) strings += delimitator + " ";

							// firstText is only set when entry 0 is kept; if entry 0 is blank,
							// firstText stays "" and any later text makes bEqual false.
							if (index == 0) firstText = text;

							bEqual = (string.Compare(text, firstText) == 0) ? bEqual : false;

							// A null ID formats as an empty string, giving "Rail()".
							if (bAddID)
								strings += string.Format("{0}({1})", text, oId);
							else
								strings += text;
						}
					}
					index++;
				} while (index < count);
			}

			// All texts are equal: show the text only once
			if (bEqual)
				strings = firstText;

			return strings;
		}

		public string getStringsAsString()
		{
			return getStringsAsString(",", true, EStringSource.kStrings);
		}

		public string getExtraStringsAsString()
		{
			return getStringsAsString(",", true, EStringSource.kExtraStrings);
		}

		public string getExtraStrings2AsString()
		{
			return getStringsAsString(",", true, EStringSource.kExtraStrings2);
		}

		/// <summary>
		/// With bSorted the stored mIDs array is sorted in place, so its order stays changed after
		/// the call. For example, [3, 1] with "," gives "1, 3"; an empty array gives "".
		/// </summary>
		public string getIDsAsString(string delimitator, bool bSorted)
		{
			string strings = "";
			int index = 0;
			int id;

			if (bSorted) mIDs.Sort();

			index = 0;
			int count = mIDs.Count;
			if (0 < count)
			{
				do
				{
					id = mIDs[index];

					if (index > 0) strings += delimitator + " ";

					strings += id.ToString();

					index++;
				} while (index < count);
			}

			return strings;
		}

		public string getIDsAsString()
		{
			return getIDsAsString(",", true);
		}

		/// <summary>
		/// Same as getIDsAsString but over mHostIDs, which is also sorted in place when bSorted is
		/// set.
		/// </summary>
		public string getHostIDsAsString(string delimitator, bool bSorted)
		{
			string strings = "";
			int index = 0;
			int id;

			if (bSorted) mHostIDs.Sort();

			index = 0;
			int count = mHostIDs.Count;
			if (0 < count)
			{
				do
				{
					id = mHostIDs[index];

					if (index > 0) strings += delimitator + " ";

					strings += id.ToString();

					index++;
				} while (index < count);
			}

			return strings;
		}

		public string getHostIDsAsString()
		{
			return getHostIDsAsString(",", true);
		}

		/// <summary>
		/// Zeroes the count and empties all five arrays while keeping the same array objects.
		/// </summary>
		public void reset()
		{
			mnCount = 0;
			mIDs.Clear();
			mHostIDs.Clear();
			mStrings.clear();
			mExtraStrings.clear();
			mExtraStrings2.clear();
		}

		/// <summary>
		/// Kept separately from the array sizes; the output manager adds each railing's element
		/// count to it.
		/// </summary>
		public int Count
		{
			get { return mnCount; }
			set { mnCount = value; }
		}

		public BrxIntArray IDs
		{
			get { return mIDs; }
			set { mIDs = value; }
		}

		public BrxIntArray HostIDs
		{
			get { return mHostIDs; }
			set { mHostIDs = value; }
		}

		public BrxStringArray Strings
		{
			get { return mStrings; }
			set { mStrings = value; }
		}

		public BrxStringArray ExtraStrings
		{
			get { return mExtraStrings; }
			set { mExtraStrings = value; }
		}

		public BrxStringArray ExtraStrings2
		{
			get { return mExtraStrings2; }
			set { mExtraStrings2 = value; }
		}
		#endregion

		#region Protected
		protected int mnCount;
		protected BrxIntArray mIDs;
		protected BrxIntArray mHostIDs;
		protected BrxStringArray mStrings;
		protected BrxStringArray mExtraStrings;
		protected BrxStringArray mExtraStrings2;
		#endregion
	}

	/// <summary>
	/// Assigns each element one index into a shared string list so that repeated names can be
	/// stored as Int16 indices.
	/// </summary>
	public class BrxSharedStringsData : BrxIPersistency, IDisposable
	{
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

		#region Private
		private void onDispose0()
		{
		}
		/// <summary>
		/// The cache map is disposed in the finally, so it is released even if onDispose0 throws;
		/// nothing is done when disposing is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					onDispose0();
				}
				finally
				{
					mCacheElementIdIndex.Dispose();
				}
			}
		}
		#endregion

		#region Public
		/// <summary>
		/// Indices outside 0 to Count-1 report kNotFound and leave strVal unchanged.
		/// </summary>
		public ResultStatus getString(Int16 index, ref string strVal)
		{
			if (index >= 0 && index < mStringsList.Count)
			{
				strVal = mStringsList[index];
				return ResultStatus.kOk;
			}
			else
			{
				return ResultStatus.kNotFound;
			}
		}

		/// <summary>
		/// The index of the string of the element elemId (its name), added once per element; an
		/// element already cached keeps the index it got first.
		/// </summary>
		public Int16 addString(Autodesk.Revit.DB.ElementId elemId, string strVal)
		{
			object cached = mCacheElementIdIndex.getAt(elemId);
			if (cached is Int16)
				return (Int16)cached;
			mStringsList.Add(strVal);
			// The new string's index is the last list position; for example, the third string
			// added gets 2.
			Int16 index = (Int16)(mStringsList.Count - 1);
			mCacheElementIdIndex.add(elemId, index);
			return index;
		}
		#endregion

		#region Member Data
		protected readonly BrxElementIdToObjectMap mCacheElementIdIndex = new BrxElementIdToObjectMap();
		protected readonly List<string> mStringsList = new List<string>();
		#endregion

		#region BrxIPersistency Implementation
		/// <summary>
		/// Copies only the string list; the element-ID cache of this instance is left as it was.
		/// </summary>
		public void copyFrom(object obj)
		{
			BrxSharedStringsData data = obj as BrxSharedStringsData;
			if (data != null)
			{
				mStringsList.Clear();
				foreach (string strVal in data.mStringsList)
				{
					mStringsList.Add(strVal);
				}
			}
		}

		/// <summary>
		/// Clearing both the cache and the list makes indices start again from 0.
		/// </summary>
		public void reset()
		{
			mCacheElementIdIndex.clear();
			mStringsList.Clear();
		}
		#endregion

		#region IDisposable Implementation
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
