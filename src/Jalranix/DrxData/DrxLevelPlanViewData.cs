/*
 * Keeps a sorted map from Revit level elements to one chosen floor plan per level. Callers copy
 * it, compare it with another instance, read or set the plan for one level, and list its levels or
 * views. synchronizeToProject reconciles the map with the current document. It removes pairs that
 * no longer resolve, then adds a non-template plan for each level that has no pair. Dispose
 * releases the map.
 */
using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
	public class DrxLevelPlanViewData : IDisposable
	{
        /// <summary>
        /// Keys are level elements and values are stored as object. Each reader casts a value back
        /// to ViewPlan and skips or rejects values that are not plans.
        /// </summary>
        private readonly DrxSortedElementMap mLevels = new DrxSortedElementMap();

        /// <summary>
        /// Clears this map, then copies every pair with a non-null key from data. A value that is
        /// not a ViewPlan is stored as null. If data is null, the method returns null and leaves
        /// this map untouched.
        /// </summary>
        public DrxLevelPlanViewData op_Assign(DrxLevelPlanViewData data)
		{
			if (data == null)
			{
				return null;
			}
			mLevels.reset();
			for (int i = 0; i < data.mLevels.size(); i++)
			{
				Element objA = null;
				object B = null;
				data.mLevels.getAt(i, ref objA, ref B);
				if (objA != null)
				{
					mLevels.insertSorted(objA, B as ViewPlan);
				}
			}
			return this;
		}

		/// <summary>
		/// Walks this map's pairs that hold a plan and looks up the same level in data. A level is
		/// reported with data's plan only when both sides hold plans and the plan Ids differ.
		/// Example: this map holds L1-&gt;A and L2-&gt;B, and data holds L1-&gt;C and L2-&gt;B; the
		/// result holds only L1-&gt;C. Levels that appear only in data are not reported. Returns
		/// null when data is null or nothing differs.
		/// </summary>
		public DrxLevelPlanViewData getLevelViewPlanChanges(DrxLevelPlanViewData data)
		{
			DrxLevelPlanViewData drxLevelPlanViewData = new DrxLevelPlanViewData();
			if (data == null)
			{
				return null;
			}
			if (drxLevelPlanViewData == null)
			{
				return null;
			}
			Element ppKey = null;
			object ppValue = null;
			for (int i = 0; i < mLevels.size(); i++)
			{
				mLevels.getAt(i, ref ppKey, ref ppValue);
				if (ppKey != null && ppValue != null && ppValue is ViewPlan viewPlan)
				{
					object obj = data.mLevels.getAt(ppKey);
					if (obj != null)
					{
						if (obj is ViewPlan viewPlan2 && viewPlan.Id != viewPlan2.Id)
						{
							drxLevelPlanViewData.mLevels.insertSorted(ppKey, viewPlan2);
						}
					}
				}
			}
			if (drxLevelPlanViewData.mLevels.size() == 0)
			{
				return null;
			}
			return drxLevelPlanViewData;
		}

		/// <summary>
		/// Rejects a null level, or an element whose runtime type is not exactly Level, before the
		/// lookup; view stays unchanged in those cases. When the level is present but its value is
		/// not a plan, view is set to null and kInvalidInput is returned.
		/// </summary>
		public ResultStatus getActiveViewPlanForLevel(Element level, ref ViewPlan view)
		{
			int ppnPos = 0;
			if (level == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (level.GetType() != typeof(Autodesk.Revit.DB.Level))
            {
                return ResultStatus.kInvalidInput;
            }

            if (!mLevels.find(level, ref ppnPos))
            {
                return ResultStatus.kNotFound;
            }

            ViewPlan viewPlan = mLevels.getAt(level) as ViewPlan;
			view = viewPlan;
			return ((viewPlan != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput);
		}

		/// <summary>
		/// Sets the plan view the level points to (the area calculation options dialog calls this);
		/// a level without an entry gets one.
		/// </summary>
		public ResultStatus setActiveViewPlanForLevel(Element level, ViewPlan view)
		{
			if (level == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// A level that already has a pair has its plan replaced. Any result other than kOk
			// from setAt falls through to insert a new pair.
			if (mLevels.setAt(level, view) == ResultStatus.kOk)
			{
				return ResultStatus.kOk;
			}
			return mLevels.insertSorted(level, view);
		}

		/// <summary>
		/// Clears levels first, then appends only keys whose value is non-null. The return value is
		/// the status of the last getAt call, or kOk when the map is empty.
		/// </summary>
		public ResultStatus getLevels(ElementArray levels)
		{
			ResultStatus resultStatus = ResultStatus.kOk;
			Element pKey = null;
			object pValue = null;
			levels.Clear();
			for (int i = 0; i < mLevels.size(); i++)
			{
				resultStatus = mLevels.getAt(i, ref pKey, ref pValue);
				if (pKey != null && pValue != null)
				{
					levels.Append(pKey);
				}
			}
			return resultStatus;
		}

		/// <summary>
		/// Brings the level/plan pairs in line with the current document: pairs whose level or
		/// plan is gone are dropped, and each level without a pair gets its first floor plan
		/// (the area calculation's options call this).
		/// </summary>
		public ResultStatus synchronizeToProject()
		{
			Document document = Jalranix.DrxUtils.DrxContext.currentContext().document();
			if (document == null)
			{
				return ResultStatus.kFail;
			}
			// Walks from the end so that removeAtIndex does not shift entries that have not been
			// visited yet.
			for (int i = mLevels.size() - 1; i >= 0; i--)
			{
				Element level = null;
				object view = null;
				mLevels.getAt(i, ref level, ref view);
				if (level == null || document.GetElement(level.Id) == null || !(view is ViewPlan viewPlan) || document.GetElement(viewPlan.Id) == null)
				{
					mLevels.removeAtIndex(i);
				}
			}
			int position = 0;
			// Plans are visited in collector order. Once a level has been added, find succeeds for
			// that level, so only the first qualifying plan per level is kept. Templates and plans
			// without a generating level are skipped.
			foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(ViewPlan)))
			{
				if (element is ViewPlan viewPlan && !viewPlan.IsTemplate && viewPlan.GenLevel != null && !mLevels.find(viewPlan.GenLevel, ref position))
				{
					mLevels.insertSorted(viewPlan.GenLevel, viewPlan);
				}
			}
			return ResultStatus.kOk;
		}
		public ResultStatus reset()
		{
			mLevels.reset();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Builds a new ViewSet on each read from the values that are plans. Changing the set does
		/// not change the map.
		/// </summary>
		public ViewSet AllViews
		{
			get
			{
				object pValue = null;
                ViewSet viewSet = new ViewSet();
				if (viewSet == null)
				{
					return null;
				}
				for (int i = 0; i < mLevels.size(); i++)
				{
					Element ppKey = null;
					mLevels.getAt(i, ref ppKey, ref pValue);
					if (ppKey != null && pValue != null && pValue is ViewPlan viewPlan)
					{
						viewSet.Insert(viewPlan);
					}
				}
				return viewSet;
			}
		}

		/// <summary>
		/// Rebuilds the map from the given elements, keying each ViewPlan by its generating level.
		/// Other elements, and plans with no level, are ignored.
		/// </summary>
		private ResultStatus init(ElementArray viewPlans)
		{
			mLevels.reset();
			foreach (Element viewPlan in viewPlans)
			{
				if (viewPlan is ViewPlan viewPlan2 && viewPlan2.GenLevel != null)
				{
					mLevels.insertSorted(viewPlan2.GenLevel, viewPlan2);
				}
			}
			return ResultStatus.kOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The map is disposed only on the disposing path.
			if (disposing)
			{
				mLevels.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
