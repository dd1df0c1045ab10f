/*
 * Stores XYZ keys with attached objects in two parallel lists kept sorted by RrxUtil.compare, so
 * index i of mKeys and mInfos always belongs to the same entry. Find does a binary search that
 * also yields the insertion point, which insertSorted uses to keep that order.
 */
using System.Collections.Generic;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;
using System;

namespace Jalranix.RrxUtils
{
  public class SortedPointMap : IDisposable
  {
    public SortedPointMap()
    {
      mbUniqueNames = true;
    }

    /// <summary>
    /// The constructor sets this to true, so a key already present is not inserted again and its
    /// object is not replaced, though insertSorted still returns kOk.
    /// </summary>
    bool mbUniqueNames;
    private readonly List<XYZ> mKeys = new List<XYZ>();
    private readonly List<Object> mInfos = new List<Object>();

    public ResultStatus insertSorted(XYZ insert, Object info)
    {
      if (mKeys.Count == 0)
      {
        mKeys.Add(insert);
        mInfos.Add(info);
      }
      else
      {
        int index = 0;
        if (!Find(insert, ref index) || !mbUniqueNames)
        {
          mKeys.Insert(index, insert);
          mInfos.Insert(index, info);
        }
      }

      return ResultStatus.kOk;
    }

    public object getAt(XYZ str)
    {
      int index = 0;
      if (!Find(str, ref index))
        return null;
      return mInfos[index];
    }

    public ResultStatus getAt(int index, ref XYZ str, ref Object info)
    {
      if ((index >= 0) && (index < mKeys.Count))
      {
        str = mKeys[index];
        info = mInfos[index];
        return ResultStatus.kOk;
      }

      return ResultStatus.kInvalidInput;
    }


    public bool Find(XYZ value, ref int index)
    {
      if (mKeys.Count == 0)
        return false;
      int left = 0; int right = mKeys.Count - 1;
      CompareStatus cs = CompareStatus.kEquals;
      while (left <= right)
      {
        int mid = (left + right) / 2;
        index = mid;
        cs = RrxUtil.compare(mKeys[mid], value);
        if (cs == CompareStatus.kEquals)
          return (true);
        else if (cs == CompareStatus.kBigger)
          right = index - 1;
        else
          left = index + 1;
      }

      // On a miss, the last probed index becomes the insertion point, moved one to the right when
      // that key was smaller. For keys A and C with value B, the search ends at C with kBigger, so
      // index 1 places B between them.
      if (cs == CompareStatus.kSmaller)
        ++index;

      return (false);
    }

    public int Size()
    {
      return (mKeys.Count);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
