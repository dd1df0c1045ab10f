using System;
using System.Collections.Generic;
using Jalranix.DrxEnums;

namespace Jalranix.DrxUtils
{
  //
  // Summary: An array of strings, kept sorted, with one info object per string.
  //
  public class DrxStringArray : List<string>, IDisposable
  {
    private static IComparer<string> mStringComparer = null;

    private bool mbUniqueNames = false;
    // mInfos[i] belongs to this[i].
    private readonly List<object> mInfos = new List<object>();

    public DrxStringArray(bool bUniqueNames)
    {
      mbUniqueNames = bUniqueNames;
    }

    public DrxStringArray()
    {
      mbUniqueNames = true;
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    // Insert an item at its sorted place; with unique names a string already there is not added again.
    public ResultStatus insertSorted(string insert, object info, IComparer<string> comparer)
    {
      if (insert == null || comparer == null)
      {
        return ResultStatus.kInvalidInput;
      }
      int nPlace = BinarySearch(insert, comparer);
      if (nPlace >= 0)
      {
        if (mbUniqueNames)
        {
          return ResultStatus.kOk;
        }
        nPlace = -1 - nPlace;
      }
      int nInsert = ~nPlace;
      Insert(nInsert, insert);
      mInfos.Insert(nInsert, info);
      return ResultStatus.kOk;
    }

    // The info stored under str, or null.
    public object getAt(string str)
    {
      if (str == null)
      {
        return null;
      }
      int nFound = BinarySearch(str, getStringComparer());
      if (nFound < 0)
      {
        return null;
      }
      return mInfos[nFound];
    }

    // A name and its info by index.
    public ResultStatus getAt(int index, ref string str, ref object info)
    {
      if (index >= 0 && index < base.Count)
      {
        str = base[index];
        info = mInfos[index];
        return ResultStatus.kOk;
      }
      return ResultStatus.kOutOfRange;
    }

    // Null sorts before any string; two strings compare by string.CompareTo.
    public static IComparer<string> getStringComparer()
    {
      if (mStringComparer == null)
      {
        mStringComparer = Comparer<string>.Create((x, y) => x == null ? (y == null ? 0 : -1) : (y == null ? 1 : x.CompareTo(y)));
      }
      return mStringComparer;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
