/*
 * A level array that looks up entries by level name and creates missing ones. Each new entry gets
 * an empty-named root at grid level -1 and one null category slot per known category, plus one
 * more.
 */
using System.Collections.Generic;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;

namespace Jalranix.BrxData
{
	public class BrxCalculationSummaryDataByLevelArray : BrxArray
	{
		public BrxCalculationSummaryDataByLevel getDataForLevel(string strLevel)
		{
			BrxCalculationSummaryDataByLevel brxCalculationSummaryDataByLevel;
			int iIndex = 0;
			if (find(strLevel, ref iIndex))
			{
				brxCalculationSummaryDataByLevel = getAt(iIndex) as BrxCalculationSummaryDataByLevel;
			}
			else
			{
				brxCalculationSummaryDataByLevel = new BrxCalculationSummaryDataByLevel();
				brxCalculationSummaryDataByLevel.strLevel = strLevel;
				brxCalculationSummaryDataByLevel.SummaryData = new BrxCalculationSummarySubData("", -1);
				brxCalculationSummaryDataByLevel.SummaryDataPt = new List<BrxCalculationSummarySubData>();
				add(brxCalculationSummaryDataByLevel);
				BrxIntArray intArray = null;
				BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref intArray);
				// Returns null when the category indexes cannot be read, but the new entry has
				// already been added with an empty list.
				if (intArray == null)
				{
					return null;
				}
				// One slot more for kNbr, as the project's list.
				int count = intArray.Count + 1;
				// Example: 12 category indexes give 13 null slots.
				if (0 < count)
				{
					do
					{
						brxCalculationSummaryDataByLevel.SummaryDataPt.Add(null);
						count = checked(count - 1);
					}
					while (count > 0);
				}
			}
			return brxCalculationSummaryDataByLevel;
		}

		public BrxCalculationSummarySubData getSummaryDataForLevel(string strLevel)
		{
			// Both wrappers go through getDataForLevel, so they also add a level that is not there
			// yet.
			return getDataForLevel(strLevel)?.SummaryData;
		}

		public List<BrxCalculationSummarySubData> getSummaryDataPtForLevel(string strLevel)
		{
			return getDataForLevel(strLevel)?.SummaryDataPt;
		}
	}
}
