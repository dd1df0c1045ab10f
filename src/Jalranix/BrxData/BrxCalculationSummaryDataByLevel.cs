/*
 * Holds one building level's summary: the level name, the root of its summary tree, and a list
 * that maps category values to nodes of that tree. Ordering and lookup compare level names with
 * string.Compare. copyFrom deep-copies only the name and the tree and leaves the list for the
 * caller to rebuild.
 */
using System.Collections.Generic;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
	public class BrxCalculationSummaryDataByLevel : BrxIData
	{
		protected string mstrLevel;

		protected BrxCalculationSummarySubData mSummaryData;

		protected List<BrxCalculationSummarySubData> mSummaryDataPt;

		public string strLevel
		{
			get
			{
				return mstrLevel;
			}
			set
			{
				mstrLevel = value;
			}
		}

		public BrxCalculationSummarySubData SummaryData
		{
			get
			{
				return mSummaryData;
			}
			set
			{
				mSummaryData = value;
			}
		}

		public List<BrxCalculationSummarySubData> SummaryDataPt
		{
			get
			{
				return mSummaryDataPt;
			}
			set
			{
				mSummaryDataPt = value;
			}
		}

		public BrxCalculationSummaryDataByLevel()
		{
			mstrLevel = "";
			mSummaryData = null;
		}

		public virtual int CompareTo(object obj, int context)
		{
			if (!(obj is BrxCalculationSummaryDataByLevel brxCalculationSummaryDataByLevel))
			{
				return -1;
			}
			return string.Compare(mstrLevel, brxCalculationSummaryDataByLevel.mstrLevel);
		}

		/// <summary>
		/// Besides another level entry, a plain string is compared as a level name; any other
		/// object sorts as -1.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if (!(obj is BrxCalculationSummaryDataByLevel brxCalculationSummaryDataByLevel))
			{
				string text = obj as string;
				if (text != null)
				{
					return string.Compare(mstrLevel, text);
				}
				return -1;
			}
			return string.Compare(mstrLevel, brxCalculationSummaryDataByLevel.mstrLevel);
		}

		public virtual object getDataId(int context)
		{
			return mstrLevel;
		}

		public virtual object createNew(NewDataType newDataType)
		{
			return null;
		}

		/// <summary>
		/// When the source has another type or no tree, this entry's tree is set to null and its
		/// name is left unchanged. An existing tree is overwritten in place; if there is none, a
		/// new one is created with the source root's name and grid level.
		/// </summary>
		public virtual void copyFrom(object obj, int context)
		{
			if (obj is BrxCalculationSummaryDataByLevel brxCalculationSummaryDataByLevel && brxCalculationSummaryDataByLevel.mSummaryData != null)
			{
				mstrLevel = brxCalculationSummaryDataByLevel.mstrLevel;
				if (mSummaryData == null)
				{
					mSummaryData = new BrxCalculationSummarySubData(brxCalculationSummaryDataByLevel.mSummaryData.Name, brxCalculationSummaryDataByLevel.mSummaryData.GridLevel);
				}
				mSummaryData.copyFrom(brxCalculationSummaryDataByLevel.mSummaryData, context);
			}
			else
			{
				mSummaryData = null;
			}
		}
	}
}
