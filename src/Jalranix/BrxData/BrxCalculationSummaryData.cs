/*
 * Keeps calculation summaries at two scopes: one tree rooted at the project, and one tree per
 * building level held in a level array. Each tree is paired with a flat list that maps a filter
 * category's integer value to that tree's node of the category. clear sizes the project list and
 * creates an empty root and level array. copyFrom copies both kinds of tree from another instance
 * and then refills the lists by walking the copied trees with updateSummaryDataReferences. The
 * getSummaryDataForCategory overloads read through those lists, so they return whatever has been
 * placed there, for example by the last copyFrom.
 */
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
	public class BrxCalculationSummaryData
	{
		protected BrxCalculationSummarySubData mRootByProject;

		protected BrxCalculationSummaryDataByLevelArray mRootByLevel;

		/// <summary>
		/// Indexed by a filter category's integer value; a slot stays null until
		/// updateSummaryDataReferences finds a node of that category.
		/// </summary>
		protected List<BrxCalculationSummarySubData> mSummaryDataByProjectPt;

		/// <summary>
		/// Only carried over from the source in copyFrom; nothing in this class sets it to true.
		/// </summary>
		protected bool mbCalculated;

		public BrxCalculationSummarySubData RootByProject
		{
			get
			{
				return mRootByProject;
			}
			set
			{
				mRootByProject = value;
			}
		}

		public BrxCalculationSummaryDataByLevelArray RootByLevel
		{
			get
			{
				return mRootByLevel;
			}
			set
			{
				mRootByLevel = value;
			}
		}

		public List<BrxCalculationSummarySubData> SummaryDataByProjectPt
		{
			get
			{
				return mSummaryDataByProjectPt;
			}
			set
			{
				mSummaryDataByProjectPt = value;
			}
		}

		public bool Calculated
		{
			get
			{
				return mbCalculated;
			}
			set
			{
				mbCalculated = value;
			}
		}

		public BrxCalculationSummaryData()
		{
			mRootByProject = null;
			mRootByLevel = null;
			mSummaryDataByProjectPt = null;
			mbCalculated = false;
			// The fields were just nulled, so clear always creates a new list here, and it creates
			// a new level array only when the category indexes can be read.
			clear();
		}

		/// <summary>
		/// Resizes the category list to one null slot per known category and one for kNbr. If the category indexes
		/// cannot be read, the root and the per-level data are left untouched.
		/// </summary>
		public void clear()
		{
			List<BrxCalculationSummarySubData> list = mSummaryDataByProjectPt;
			if (list == null)
			{
				mSummaryDataByProjectPt = new List<BrxCalculationSummarySubData>();
			}
			else
			{
				list.Clear();
			}
			BrxIntArray intArray = null;
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref intArray);
			if (intArray != null)
			{
				// One slot more for kNbr, the openings of no kind (niches) the summary groups by family.
				int count = intArray.Count + 1;
				// Example: with 12 category indexes the list receives 13 nulls.
				if (0 < count)
				{
					for (int num = count; num > 0; num = checked(num - 1))
					{
						mSummaryDataByProjectPt.Add(null);
					}
				}
				// Replaces any previous root; the null slots filled above are not linked to it
				// here.
				mRootByProject = new BrxCalculationSummarySubData("PrOjEcT", 0);
				for (BrxCalculationSummarySubData.EColumns eColumns = BrxCalculationSummarySubData.EColumns.kVolume; eColumns < BrxCalculationSummarySubData.EColumns.kSize; eColumns = (BrxCalculationSummarySubData.EColumns)checked((int)(eColumns + 1)))
				{
					// Each column from kVolume up to, but not including, kSize is set to false
					// through the root's indexer.
					mRootByProject[eColumns] = false;
				}
				BrxCalculationSummaryDataByLevelArray brxCalculationSummaryDataByLevelArray = mRootByLevel;
				if (brxCalculationSummaryDataByLevelArray == null)
				{
					mRootByLevel = new BrxCalculationSummaryDataByLevelArray();
				}
				else
				{
					brxCalculationSummaryDataByLevelArray.removeAll();
				}
			}
		}

		public ResultStatus copyFrom(BrxCalculationSummaryData source)
		{
			if (source == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// Relies on clear having created mRootByProject and mRootByLevel; the source root is
			// copied into the existing object rather than replacing it.
			mRootByProject.copyFrom(source.mRootByProject, -1);
			BrxIntArray intArray = null;
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref intArray);
			if (intArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			int position = 0;
			int count = intArray.Count;
			if (0 < count)
			{
				do
				{
					int index = intArray[position];
					// Resets the slot of each known category before the walk below refills the
					// slots from the copied tree.
					mSummaryDataByProjectPt[index] = null;
					position = checked(position + 1);
				}
				while (position < count);
			}
			updateSummaryDataReferences(mRootByProject, mSummaryDataByProjectPt);
			// Existing level entries are dropped. Each source level is deep-copied into a fresh
			// entry whose list gets one null slot per category plus one, and that list is then
			// refilled from the entry's own tree.
			mRootByLevel.removeAll();
			position = 0;
			count = source.mRootByLevel.size();
			if (0 < count)
			{
				do
				{
					// Entries that are not BrxCalculationSummaryDataByLevel are skipped.
					if (source.mRootByLevel.getAt(position) is BrxCalculationSummaryDataByLevel brxCalculationSummaryDataByLevel)
					{
						BrxCalculationSummaryDataByLevel levelCopy = new BrxCalculationSummaryDataByLevel();
						levelCopy.SummaryDataPt = new List<BrxCalculationSummarySubData>();
						levelCopy.copyFrom(brxCalculationSummaryDataByLevel, -1);
						mRootByLevel.add(levelCopy);
						int slotCount = intArray.Count + 1;
						if (0 < slotCount)
						{
							for (int slotsLeft = slotCount; slotsLeft > 0; slotsLeft = checked(slotsLeft - 1))
							{
								levelCopy.SummaryDataPt.Add(null);
							}
						}
						updateSummaryDataReferences(levelCopy.SummaryData, levelCopy.SummaryDataPt);
					}
					position = checked(position + 1);
				}
				while (position < count);
			}
			mbCalculated = source.mbCalculated;
			return ResultStatus.kOk;
		}

		public BrxCalculationSummarySubData getSummaryDataForCategory(EFilterCategory filterCategory, string strLevel)
		{
			// Asking for a level that does not exist yet adds an empty entry for it to
			// mRootByLevel, because getDataForLevel creates missing levels.
			BrxCalculationSummarySubData summaryDataForLevel = mRootByLevel.getSummaryDataForLevel(strLevel);
			if (summaryDataForLevel == null)
			{
				return null;
			}
			if (filterCategory == EFilterCategory.kProject)
			{
				return summaryDataForLevel;
			}
			List<BrxCalculationSummarySubData> summaryDataPtForLevel = mRootByLevel.getSummaryDataPtForLevel(strLevel);
			if (summaryDataPtForLevel == null)
			{
				return null;
			}
			// A negative or out-of-range category value yields null instead of throwing.
			if ((int)filterCategory >= 0)
			{
				if ((int)filterCategory < summaryDataPtForLevel.Count)
				{
					return summaryDataPtForLevel[(int)filterCategory];
				}
			}
			return null;
		}

		public BrxCalculationSummarySubData getSummaryDataForCategory(EFilterCategory filterCategory)
		{
			if (filterCategory == EFilterCategory.kProject)
			{
				return mRootByProject;
			}
			if ((int)filterCategory >= 0)
			{
				if ((int)filterCategory < SummaryDataByProjectPt.Count)
				{
					return mSummaryDataByProjectPt[(int)filterCategory];
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the tree depth-first and writes each node into summaryDataPt at its category
		/// index, so a later node of the same category replaces an earlier one. Nodes at grid level
		/// 3 or deeper end their branch, and so do kNbr nodes above grid level 1: neither they nor
		/// their components are stored. Nodes with a negative category are not stored, but their
		/// components are still visited. Example: a root at level 0 has a child of category 2 at
		/// level 1, which has a grandchild of category 2 at level 2; slot 2 ends up holding the
		/// grandchild.
		/// </summary>
		protected void updateSummaryDataReferences(BrxCalculationSummarySubData summarySubData, List<BrxCalculationSummarySubData> summaryDataPt)
		{
			if (summarySubData == null || summarySubData.GridLevel >= 3 || summaryDataPt == null)
			{
				return;
			}
			if ((int)summarySubData.FilterCategory >= 0)
			{
				if (summarySubData.FilterCategory == EFilterCategory.kNbr && summarySubData.GridLevel > 1)
				{
					return;
				}
				summaryDataPt[(int)summarySubData.FilterCategory] = summarySubData;
			}
			if (summarySubData.Components == null)
			{
				return;
			}
			int componentIndex = 0;
			int componentCount = summarySubData.Components.size();
			if (0 >= componentCount)
			{
				return;
			}
			do
			{
				if (summarySubData.Components.getAt(componentIndex) is BrxCalculationSummarySubData component)
				{
					updateSummaryDataReferences(component, summaryDataPt);
				}
				componentIndex = checked(componentIndex + 1);
			}
			while (componentIndex < componentCount);
		}
	}
}
