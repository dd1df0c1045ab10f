/*
 * Describes one entry of the custom property grid: its ID, category and name; its current, minimum
 * and maximum values; its display type, range type and Units format; and an optional list of
 * drop-down choices stored as text. Both constructors go through initialize, which also resets the
 * list and resolves the RrxUiCustomPropertyList marker type. The converters read these fields to
 * validate input and fill drop-downs.
 */
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using System.Reflection;

namespace Jalranix.RrxUi
{
	public class RrxUiCustomProperty
	{
		/// <summary>
		/// Shared counter for the constructor without an ID. It starts at 0, and explicit IDs
		/// passed to the other constructor don't advance it, so the two kinds of ID can coincide.
		/// </summary>
		private static int mdNextID;
		private int mdID;
		private string msName;
		private string msCategory;
		/// <summary>
		/// Holds raw input that the validating converters rejected.
		/// </summary>
		private object mTempValue;
		private object mObjValue;
		private object mObjMinValue;
		private object mObjMaxValue;
		private Type mType;
		private ValidationRangeType mRangeType;
		private Units mFormat;
		private bool mbReadOnly;
		private bool mbVisible;
		private RrxUiCustomPropertyFlags mFlags;
		private List<object> mList;

		public RrxUiCustomProperty(int dID, string sCategory, string sName, object value, object valueMin, object valueMax, Type type,
			ValidationRangeType rangeType, Units format, bool bReadOnly, bool bVisible, RrxUiCustomPropertyFlags dFlags)
		{
			initialize(dID, sCategory, sName, value, valueMin, valueMax, type, rangeType, format, bReadOnly, bVisible, dFlags);
		}

		public RrxUiCustomProperty(string sCategory, string sName, object value, object valueMin, object valueMax, Type type,
			ValidationRangeType rangeType, Units format, bool bReadOnly, bool bVisible, RrxUiCustomPropertyFlags dFlags)
		{
			int lID = mdNextID++;
			initialize(lID, sCategory, sName, value, valueMin, valueMax, type, rangeType, format, bReadOnly, bVisible, dFlags);
		}

		public void initialize(int dID, string sCategory, string sName, object value, object valueMin, object valueMax, Type type,
			ValidationRangeType rangeType, Units format, bool bReadOnly, bool bVisible, RrxUiCustomPropertyFlags dFlags)
		{
			mdID = dID;
			msName = sName;
			msCategory = sCategory;
			mObjValue = value;
			mObjMinValue = valueMin;
			mObjMaxValue = valueMax;
			mType = type;
			mRangeType = rangeType;
			mFormat = format;
			mbReadOnly = bReadOnly;
			mbVisible = bVisible;
			mFlags = dFlags;
			// Calling initialize again discards any list built so far.
			mList = null;
			// type must not be null. The match is by type name, not identity. The type is then
			// replaced by the one of that full name in a loaded assembly whose simple name, the
			// text before the first comma of FullName, is RrxBase; if several assemblies match,
			// the last one wins.
			if (mType.Name == typeof(RrxUiCustomPropertyList).Name)
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly assembly in assemblies)
				{
					if (assembly.FullName.Split(',')[0] == "RrxBase")
					{
						Type newType = assembly.GetType(typeof(RrxUiCustomPropertyList).FullName);
						if (newType != null)
						{
							mType = newType;//the real type is defined in the above assembly .. if not defined assume the types are identical in both assemblies
						}
					}
				}
			}
		}

		/// <summary>
		/// Items are stored as their text in this property's Units, so duplicates are found by
		/// string equality: adding the same value twice keeps one entry and still returns true. A
		/// null item returns false and adds nothing, and the list is created on first use.
		/// </summary>
		public bool AddItemToList(object item)
		{
			if (item == null)
			{
				return false;
			}
			string lsNewItemAsString = RrxUiManager.instance().convertObjectToStringNoScaling(item, mFormat);
			if (null == mList)
			{
				mList = new List<object>();
			}
			if (mList.IndexOf(lsNewItemAsString) < 0)
			{
				mList.Add(lsNewItemAsString);
			}
			return true;
		}

		/// <summary>
		/// Stops at the first null item and returns false, keeping any items added before it;
		/// otherwise it returns true, including for an empty items list.
		/// </summary>
		public bool AddItemsToList(List<object> items)
		{
			bool lbRetVal = true;
			foreach (object item in items)
			{
				if (item == null)
				{
					return false;
				}
				lbRetVal = AddItemToList(item);
			}
			return lbRetVal;
		}

		public int ID
		{
			get { return mdID; }
		}
		public Type Type
		{
			get { return mType; }
		}
		public bool ReadOnly
		{
			get { return mbReadOnly; }
			set { mbReadOnly = value; }
		}
		public RrxUiCustomPropertyFlags Flags
		{
			get { return mFlags; }
		}
		public string Name
		{
			get { return msName; }
		}
		public string Category
		{
			get { return msCategory; }
		}
		public bool Visible
		{
			get { return mbVisible; }
			set { mbVisible = value; }
		}
		public object Value
		{
			get { return mObjValue; }
			set { mObjValue = value; }
		}
		public object ValueMin
		{
			get { return mObjMinValue; }
			set { mObjMinValue = value; }
		}
		public object ValueMax
		{
			get { return mObjMaxValue; }
			set { mObjMaxValue = value; }
		}
		public object TempValue
		{
			get { return mTempValue; }
			set { mTempValue = value; }
		}
		public ValidationRangeType RangeType
		{
			get { return mRangeType; }
			set { mRangeType = value; }
		}
		public Units Format
		{
			get { return mFormat; }
			set { mFormat = value; }
		}
		public List<object> List
		{
			get { return mList; }
			set { mList = value; }
		}
	}
}
