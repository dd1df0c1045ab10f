using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
  //
  // Summary: An array of strings. Can be sorted and search. Can have a one infoor object per string.
  //
  public class RrxStringArray : List<string>, IDisposable
  {
    /// <summary>
    /// Shared lazily created comparer, used by every lookup and removal in all instances.
    /// </summary>
    private static RrxStringComparer mStringComparer = null;

    private bool mbUniqueNames = false;
    /// <summary>
    /// Runs parallel to the string list: mInfos[i] belongs to this[i], so every insert and remove
    /// has to touch both lists at the same index.
    /// </summary>
    private readonly List<object> mInfos = new List<object>();

    public RrxStringArray(bool bUniqueNames)
    {
      mbUniqueNames = bUniqueNames;
    }

    public RrxStringArray()
    {
      mbUniqueNames = true;
    }

    // CRrxStringArray::~CRrxStringArray
    protected virtual void Dispose(bool disposing)
    {
    }

    // CRrxStringArray::insertSorted
    // Insert an item, alphebetizing as needed. 
    // Handle empty, insert before, insert between, insert after all straw man at this point.
    public ResultStatus insertSorted(string insert, object info, IComparer<string> comparer)
    {
        if (insert == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (comparer == null)
        {
            return ResultStatus.kInvalidInput;
        }
        int nPlace;
        if (Count == 0)
        {
            Add(insert);
            mInfos.Add(info);
        }
        else
        {
            // BinarySearch needs the list already sorted by the same comparer; a negative result
            // is the bitwise complement of the insert point.
            nPlace = BinarySearch(insert, comparer);
            if (nPlace >= 0)
            {
                // unique names: already there, nothing to insert
                if (mbUniqueNames)
                {
                    return ResultStatus.kOk;
                }
                // there is at least one already, find where it should go
                nPlace = -1 - nPlace;
            }
            // For a miss, ~nPlace is the sorted insert position. Example: -3 gives 2.
            int nInsert = ~nPlace;
            Insert(nInsert, insert);
            mInfos.Insert(nInsert, info);
        }
        return ResultStatus.kOk;
    }

    // for RrxElemArray - an array of Element*, have to take a different argument and make a copy
    // of the passed in handle since managed lifetime will delete it when there are no more
    // references left to it. If we copy it then we generate another reference and it will have a
    // lifetime beyond our scope.
    public ResultStatus insertSorted_ElementArray(string insert, Autodesk.Revit.DB.Element info, IComparer<string> comparer)
    {
        if (insert == null)
        {
            return ResultStatus.kInvalidInput;
        }
        if (info == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // if not found is ok, we insert into the first slot and return.
        object objectInfo = getAt(insert);
        if (objectInfo == null)
        {
            // First insert, use an elementArray for info pointers where an element can appear
            // more than here.
            Autodesk.Revit.DB.ElementArray elementArray = new Autodesk.Revit.DB.ElementArray();
            // new never returns null, so this branch does not run.
            if (elementArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            elementArray.Append(info);
            if (comparer == null)
            {
                // mStringComparer stays null until getStringComparer has run once; insertSorted
                // returns InvalidArgument for a null comparer, and that status is ignored here.
                insertSorted(insert, elementArray, mStringComparer);
            }
            else
            {
                insertSorted(insert, elementArray, comparer);
            }
        }
        else
        {
            var infoArray = objectInfo as Autodesk.Revit.DB.ElementArray;
            if (infoArray == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // insert entry uniquely
            RrxUtil.addUnique(infoArray, info);
        }
        return ResultStatus.kOk;
    }

    // same as get, but return info
    public object getAt(string str)
    {
        if (str == null)
        {
            return null;
        }
        // binary search for the item
        int nFound = BinarySearch(str, getStringComparer());
        // With duplicate names, BinarySearch may return any of the matching indices.
        if (nFound < 0)
        {
            // invalid string name
            return null;
        }
        return mInfos[nFound];
    }


    //
    //-- CRrxStringArray::getAt get a name and matching info
    //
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

    // CRrxStringArray::removeAt
    public ResultStatus removeAt(string str)
    {
        if (str == null)
        {
            return ResultStatus.kInvalidInput;
        }
        // Only one entry is removed, even when there are duplicates.
        int nFound = BinarySearch(str, getStringComparer());
        if (nFound < 0)
        {
            return ResultStatus.kFileNotFound;
        }
        // remove the item at the index
        RemoveAt(nFound);
        mInfos.RemoveAt(nFound);
        return ResultStatus.kOk;
    }

    /// <summary>
    /// This lazy setup is not thread-safe.
    /// </summary>
    public static RrxStringComparer getStringComparer()
    {
        if (mStringComparer == null)
        {
            mStringComparer = new RrxStringComparer();
        }
        return mStringComparer;
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
  }
}
