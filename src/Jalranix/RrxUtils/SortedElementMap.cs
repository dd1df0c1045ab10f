/*
 * Stores Element keys, each with an associated object, in two parallel lists kept at matching
 * positions and sorted by RrxUtil.compare. Every lookup, update and removal finds its key with the
 * binary search in find, whose miss position is also where insertSorted puts a new key. With
 * mbUniqueNames set, a key that compares equal to a stored one is not inserted twice.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUtils
{
  /**
   *  单参数有序数组
   */
  public class SortedElementMap : IDisposable
  {
    readonly List<Element> mKeys = new List<Element>();
    readonly List<object> mInfos = new List<object>();
    /// <summary>
    /// Set true by the constructor; while it is true, insertSorted skips keys already present.
    /// </summary>
    bool mbUniqueNames;
    protected virtual void Dispose(bool disposing)
    {
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public SortedElementMap()
    {
      mbUniqueNames = true;
    }

    /// <summary>
    /// Returns kOk in every case, including when a duplicate key was skipped and its old info kept.
    /// </summary>
    public ResultStatus insertSorted(Element insert, object info)
    {
      if (mKeys.Count == 0)
      {
        mKeys.Add(insert);
        mInfos.Add(info);
      }
      else
      {
        int index = 0;
        if (!find(insert, ref index) || !mbUniqueNames)
        {
          mKeys.Insert(index, insert);
          mInfos.Insert(index, info);
        }
      }

      return ResultStatus.kOk;
    }
    public object getAt(Element str)
    {
      int index = 0;
      if (!find(str, ref index))
      {
        return null;
      }

      return mInfos[index];
    }
    public ResultStatus getAt(int index, ref Element str, ref object info)
    {
      if (index < 0 || index >= mKeys.Count)
      {
        return ResultStatus.kOutOfRange;
      }

      str = mKeys[index];
      info = mInfos[index];
      return ResultStatus.kOk;
    }
    public ResultStatus setAt(Element str, object info)
    {
      int index = 0;
      if (!find(str, ref index))
      {
        return ResultStatus.kNotFound;
      }

      return setAtIndex(index, info);
    }
    public ResultStatus setAtIndex(int index, object info)
    {
      if (index < 0 || index >= mKeys.Count)
      {
        return ResultStatus.kOutOfRange;
      }

      mInfos[index] = info;
      return ResultStatus.kOk;
    }
    public ResultStatus removeAt(Element str)
    {
      int index = 0;
      if (!find(str, ref index))
      {
        return ResultStatus.kNotFound;
      }

      return removeAtIndex(index);
    }
    public ResultStatus removeAtIndex(int index)
    {
      if (index < 0 || index >= mKeys.Count)
      {
        return ResultStatus.kOutOfRange;
      }

      mKeys.RemoveAt(index);
      mInfos.RemoveAt(index);
      return ResultStatus.kOk;
    }

    /// <summary>
    /// A kBigger result from comparing the middle key with value moves the upper bound down. On a
    /// miss, index is the insertion point: the last middle probed, advanced by one if that key
    /// compares smaller than value.
    /// </summary>
    public bool find(Element value, ref int index)
    {
      var nCount = mKeys.Count;
      int iLow = 0;
      int iHigh = nCount - 1;

      if (nCount == 0)
      {
        return false;
      }

      while (iLow <= iHigh)
      {
        int iMidle = (iHigh + iLow) / 2;
        index = iMidle;
        var compareResult = RrxUtil.compare(mKeys[iMidle], value);
        if (compareResult == CompareStatus.kEquals)
        {
          return true;
        }
        else if (compareResult == CompareStatus.kBigger)
        {
          iHigh = index - 1;
        }
        else 
        {
          iLow = index + 1;
        }
      }

      if (RrxUtil.compare(mKeys[index], value) == CompareStatus.kSmaller)
      {
        index += 1;
      }

      return false;
    }

    public void reset()
    {
      mInfos.Clear();
      mKeys.Clear();
    }

    public int size()
    {
      return mKeys.Count;
    }

    /// <summary>
    /// A null arr leaves this map unchanged. Otherwise it clears this map, then appends the other
    /// map's pairs in their existing order without re-sorting, sharing the same key and info
    /// references.
    /// </summary>
    public void op_Assign(SortedElementMap arr)
    {
      if (arr == null)
      {
        return;
      }

      Element elem = null;
      object info = null;
      int i = 0, nSize = arr.mKeys.Count;
      reset();

      for (; i < nSize; i += 1)
      {
        arr.getAt(i, ref elem, ref info);
        mKeys.Add(elem);
        mInfos.Add(info);
      }

    }
  }
}
