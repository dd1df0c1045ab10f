/*
 * Keeps a map from level elements to the plan view recorded for each, held in a SortedElementMap
 * kept in sorted order by element. Entries come in through op_Assign, which copies another
 * instance's pairs, or through init, which keys each ViewPlan by its GenLevel. The query methods
 * walk that map by index: getLevels and AllViews list the levels and views that have an entry,
 * getActiveViewPlanForLevel looks up one level, and getLevelViewPlanChanges compares two instances
 * level by level. Dispose releases the map.
 */
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using System;

namespace Jalranix.RrxData
{
  public class RrxLevelPlanViewData : IDisposable
  {
    private readonly SortedElementMap mLevels = new SortedElementMap();

    #region Assignment operator


    /// <summary>
    /// Clears this map first, then copies every pair from data whose element is non-null; info that
    /// is not a ViewPlan is stored as null. When data is null it returns null and leaves this map
    /// untouched; otherwise it returns this instance.
    /// </summary>
    public RrxLevelPlanViewData op_Assign(RrxLevelPlanViewData data)
    {
      if (data == null)
        return (null);

      mLevels.reset();

      {
        Element levelElement = null;
        Object levelInfo = null;
        int nSize = data.mLevels.size();
        for (int ii = 0; ii < nSize; ++ii)
        {
          data.mLevels.getAt(ii, ref levelElement, ref levelInfo);
          if (levelElement != null)
            mLevels.insertSorted(levelElement, levelInfo as ViewPlan);
        }
      }


      return (this);
    }
    #endregion
    #region Public methods


    /// <summary>
    /// Walks the levels in this map that hold a ViewPlan and looks each one up in data. When data
    /// holds a ViewPlan for that level with a different Id, the level is added to the result with
    /// data's view, not this one's. Returns null when data is null or when no level differs, so
    /// callers must read null as no changes.
    /// </summary>
    public RrxLevelPlanViewData getLevelViewPlanChanges(RrxLevelPlanViewData data)
    {
      Element element = null;
      Object information = null;
      ViewPlan viewPlan = null;
      ViewPlan newViewPlan = null;

      RrxLevelPlanViewData result = new RrxLevelPlanViewData();

      if (data == null)
        return null;
      if (result == null)
        return null;

      int nSize = mLevels.size();
      for (int ii = 0; ii < nSize; ++ii)
      {
        mLevels.getAt(ii, ref element, ref information);
        {
          if ((element != null) && (information != null))
          {
            newViewPlan = information as ViewPlan;
            if (newViewPlan != null)
            {
              Object existingElementInformation = data.mLevels.getAt(element);
              if (existingElementInformation != null)
              {
                viewPlan = existingElementInformation as ViewPlan;
                if ((viewPlan != null) && (newViewPlan.Id != viewPlan.Id))
                  result.mLevels.insertSorted(element, viewPlan);
              }
            }
          }
        }
      }
      if (result.mLevels.size() == 0)
        return null;

      return (result);
    }

    public ResultStatus getActiveViewPlanForLevel(Element level, ref ViewPlan view)
    {
      ViewPlan record;

      if (level == null)
        return (ResultStatus.kNullReference);
      // Requires the exact Level type, so an object of a subclass returns kInvalidInput.
      if (!(level.GetType() == typeof(Level)))
        return (ResultStatus.kInvalidInput);
      int index = 0;
      if (!mLevels.find(level, ref index))
        return (ResultStatus.kNotFound);
      // A level that is in the map but holds no ViewPlan sets view to null and returns
      // kNullReference.
      record = mLevels.getAt(level) as ViewPlan;
      view = record;

      if (record != null)
        return (ResultStatus.kOk);

      return (ResultStatus.kNullReference);
    }

    public ResultStatus getLevels(ElementArray levels)
    {
      ResultStatus er = ResultStatus.kOk;
      Element element = null;
      Object info = null;

      levels.Clear();
      int nSize = mLevels.size();
      for (int ii = 0; ii < nSize; ++ii)
      {
        // The status returned is that of the last getAt call, so with an empty map it stays kOk;
        // levels is cleared in either case.
        er = mLevels.getAt(ii, ref element, ref info);
        if ((element != null) && (info != null))
          levels.Append(element);
      }

      return (er);
    }

    #region Properties
    public ViewSet AllViews
    {
      get
      {
        Element levelElement = null;
        Object levelInfo = null;
        ViewSet result = new ViewSet();
        if (result == null)
          return null;

        {
          int nSize = mLevels.size();
          for (int ii = 0; ii < nSize; ++ii)
          {
            mLevels.getAt(ii, ref levelElement, ref levelInfo);
            if (levelElement != null && levelInfo != null)
            {
              {
                ViewPlan view = levelInfo as ViewPlan;
                if (view != null)
                  result.Insert(view);
              }
            }
          }
        }
        return result;
      }
    }
    #endregion
    #endregion
    #region Private methods
    /// <summary>
    /// Resets the map before filling it and skips elements that are not ViewPlans or have no
    /// GenLevel.
    /// </summary>
    private ResultStatus init(ElementArray viewPlans)
    {
      mLevels.reset();

      foreach (Element element in viewPlans)
      {
        ViewPlan viewPlan = element as ViewPlan;
        if (viewPlan == null)
          continue;
        if (viewPlan.GenLevel == null)
          continue;
        mLevels.insertSorted(viewPlan.GenLevel, viewPlan);
      }
      return (ResultStatus.kOk);
    }
    #endregion


    /// <summary>
    /// The return inside try still runs the finally, so mLevels is disposed whenever disposing is
    /// true; with false nothing is released.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        try
        {
          return;
        }
        finally
        {
          mLevels.Dispose();
        }
    }


    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
