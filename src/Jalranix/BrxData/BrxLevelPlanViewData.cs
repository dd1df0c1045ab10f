/*
 * Keeps a sorted map from each level element to the plan view stored for it, held in a
 * BrxGenericSortedArray keyed on the level. The map is filled in one of two ways: init reads a
 * list of elements and keeps only ViewPlan items that have a generating level, and op_Assign
 * copies another instance's entries. Callers can then look up one level's view, list the levels or
 * plans held, or compare two maps to find levels whose view changed. Dispose releases the sorted
 * array.
 */
#region Namespaces
using System;
using System.Runtime.ExceptionServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;

using Jalranix.BrxDataManagers;
#endregion

namespace Jalranix.BrxData
{
	/// <summary>
	/// <para>BrxLevelPlanViewData class.</para>
	/// </summary>
	public class BrxLevelPlanViewData : IDisposable
    {
        #region Public methods
        /// <summary>
        /// Replaces this map's entries with copies of data's entries and returns this, mimicking
        /// assignment. When data is null it returns null before clearing, so this map stays
        /// unchanged. Entries with a null level are skipped. A view that is not a ViewPlan becomes
        /// null through the as cast but is still inserted with its level.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public BrxLevelPlanViewData op_Assign(BrxLevelPlanViewData data)
        {
            Element element = null;
            Object view = null;
            if (data == null)
            {
                return null;
            }
            // Clearing first makes the result match data instead of merging data's entries into
            // the old ones.
            this.mLevels.reset();
            for (int i = 0; i < data.mLevels.size(); i++)
            {
                // getAt fills the level and view of the i-th entry into the two locals, which are
                // reused on every pass.
                data.mLevels.getAt(i, ref element, ref view);
                if (element != null)
                {
                    this.mLevels.insertSorted(element, view as ViewPlan);
                }
            }
            return this;
        }

        /// <summary>
        /// Builds a new map with one entry for each level of this map whose view differs by Id from
        /// the view data holds for the same level; the entry pairs the level with data's view. A
        /// level missing from data, or with a null or non-ViewPlan view on either side, is not
        /// reported. Returns null when data is null or nothing changed, so callers test for null
        /// rather than for an empty map. Example: this holds L1→V10, L2→V20 and data holds L1→V10,
        /// L2→V21, so the result holds only L2→V21.
        /// </summary>
        public BrxLevelPlanViewData getLevelViewPlanChanges(BrxLevelPlanViewData data)
        {
            BrxLevelPlanViewData changes = new BrxLevelPlanViewData();
            if (data == null)
            {
                return null;
            }
            if (changes == null)
            {
                return null;
            }
            Element element = null;
            Object oLevel = null;
            for (int i = 0; i < this.mLevels.size(); i++)
            {
                this.mLevels.getAt(i, ref element, ref oLevel);
                if (element != null && oLevel != null)
                {
                    ViewPlan viewPlanOld = oLevel as ViewPlan;
                    if (viewPlanOld != null)
                    {
                        // The level element itself is the lookup key in data's map.
                        Object view = data.mLevels.getAt(element);
                        if (view != null)
                        {
                            ViewPlan viewPlanNew = view as ViewPlan;
                            if (viewPlanNew != null)
                            {
                                // ElementIds are compared, not references, so two wrapper objects
                                // for the same Revit view count as unchanged.
                                if (viewPlanOld.Id != viewPlanNew.Id)
                                {
                                    changes.mLevels.insertSorted(element, viewPlanNew);
                                }
                            }
                        }
                    }
                }
            }
            if (changes.mLevels.size() == 0)
            {
                return null;
            }
            return changes;
        }
        /// <summary>
        /// Sets view to the plan stored for level. It returns kFail for a null level, kInvalidInput
        /// when the runtime type is not exactly Level (a subclass is rejected too), and kNotFound
        /// when the level is not in the map. On those three codes view keeps the caller's value.
        /// When the stored entry is null or is not a ViewPlan, view is set to null and kFail is
        /// returned.
        /// </summary>
        public ResultStatus getActiveViewPlanForLevel(Element level, ref ViewPlan view)
        {
            int index = 0;
            if (level == null)
            {
                return ResultStatus.kFail;
            }
            if (level.GetType() != typeof(Level))
            {
                return ResultStatus.kInvalidInput;
            }
            // The index that find fills is not used; the entry is read again by key on the next
            // line.
            if (!this.mLevels.find(level, ref index))
            {
                return ResultStatus.kNotFound;
            }
            view = this.mLevels.getAt(level) as ViewPlan;
            if (view != null)
            {
                return ResultStatus.kOk;
            }
            return ResultStatus.kFail;
        }
        /// <summary>
        /// Clears levels, which must not be null, and then appends each level whose stored view is
        /// not null, in the map's sorted order. Only the status of the last getAt call is returned.
        /// An empty map returns kOk with levels left empty.
        /// </summary>
        public ResultStatus getLevels(ElementArray levels)
        {
            ResultStatus status = ResultStatus.kOk;
            Element element = null;
            Object oLevel = null;
            levels.Clear();

            for (int i = 0; i < mLevels.size(); i++)
            {
                status = mLevels.getAt(i, ref element, ref oLevel);
                if (element != null && oLevel != null)
                {
                    levels.Append(element);
                }
            }
            return status;
        }
        public ResultStatus reset()
        {
            mLevels.reset();
            return ResultStatus.kOk;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Builds a new ViewSet on each read, holding every stored view that is a ViewPlan; entries
        /// with a null level are left out. Adding to or removing from the returned set does not
        /// change this map.
        /// </summary>
        public ViewSet AllViews
        {
            get
            {
                ViewSet set = new ViewSet();
                if (set == null)
                {
                    return null;
                }

                object view = null;
                Element element = null;
                for (int i = 0; i < this.mLevels.size(); i++)
                {
                    this.mLevels.getAt(i, ref element, ref view);
                    if (element != null && view != null)
                    {
                        ViewPlan plan = view as ViewPlan;
                        if (plan != null)
                        {
                            set.Insert(plan);
                        }
                    }
                }
                return set;
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Rebuilds the map from viewPlans. An element that is not a ViewPlan is skipped, and so is
        /// a plan whose GenLevel is null; each remaining plan is inserted under its generating
        /// level. It always returns kOk. When two plans share a level, the stored result depends on
        /// how insertSorted treats a duplicate key.
        /// </summary>
        private ResultStatus init(ElementArray viewPlans)
        {
            this.mLevels.reset();
            foreach (Element element in viewPlans)
            {
                ViewPlan plan = element as ViewPlan;
                if (plan == null)
                {
                    continue;
                }
                if (plan.GenLevel == null)
                {
                    continue;
                }
                this.mLevels.insertSorted(plan.GenLevel, plan);
            }
            return ResultStatus.kOk;
        }


        /// <summary>
        /// <para>Release Managed and UnManaged resources. When Dispose = true, it is a deterministic call. When Dispose = false, it is a non-deterministic call equivalent to a destructor.</para>
        /// </summary>
        /// <param name="disposing"> Indicate the way of Dispose calling, deterministic (true) or non-deterministic (false).</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Managed Resources.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Only the owned sorted array is released here; Dispose(false) releases
                    // nothing.
                    this.mLevels.Dispose();
                }
            }
        }
        #endregion

        #region Private methods

        #endregion

        #region Private member variables
        /// <summary>
        /// Each entry pairs a level, which is the sort key, with its ViewPlan stored as object. The
        /// field is readonly, so reset and op_Assign clear it in place instead of replacing it.
        /// </summary>
        private readonly BrxGenericSortedArray mLevels = new BrxGenericSortedArray();
        #endregion

        #region Implement IDisposable interface
        /// <summary>
        /// <para>Deterministic call of either Dispose (true) or Destructor (false).</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared in this class, so this call only matters for a derived
            // class that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
