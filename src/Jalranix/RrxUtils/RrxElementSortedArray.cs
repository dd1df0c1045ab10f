/*
 * Keeps a Revit ElementArray ordered by ascending Id.IntegerValue, with at most one element per
 * id, by routing every Append and Insert through addSorted, which binary-searches for the slot.
 * Arrays compare first by length and then element by element through RrxUtil.compare, which also
 * backs IComparable. addElementInMap groups elements under a key in an RrxMap and creates one
 * sorted array per key on first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
  using ElementIdArray = List<ElementId>;

  /**
   *  Sorted 1 parameter array.
   */
  public class RrxElementSortedArray : ElementArray, IComparable
  {
    /// <summary>
    /// If adding the source elements throws, the base array is disposed before the exception leaves
    /// the constructor.
    /// </summary>
    public RrxElementSortedArray(ElementArray arr)
    {
      bool isException = false;
      try
      {
        addSorted(arr);
        isException = true;
      }
      finally
      {
        if (!isException)
        {
          base.Dispose(true);
        }
      }
    }
    public RrxElementSortedArray()
    {
    }
    void cleanup()
    {
    }
    public override void Append(Element item)
    {
      addSorted(item);
    }
    /// <summary>
    /// The requested index is not used; the item goes where its id belongs, or is dropped if that
    /// id is already present.
    /// </summary>
    public override void Insert(Element item, int index)
    {
      addSorted(item);
    }

    public virtual int CompareTo(object obj)
    {
      RrxElementSortedArray arr = obj as RrxElementSortedArray;
      return (int)compare(arr);
    }
    //--------------------------------------------------------
    /**
    * add element in sorted order, by element ids
    */
    public ResultStatus addSorted(ElementArray arr)
    {
      if (arr == null)
      {
        return ResultStatus.kNullReference;
      }

      using (var enm = arr.GetEnumerator())
      {
        while (enm.MoveNext())
        {
          Element element = enm.Current;
          addSorted(element);
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Returns -1 for null. Otherwise it returns the position of the element's id: the insertion
    /// point for a new id, or the existing slot when the id is already stored, in which case
    /// nothing is added.
    /// </summary>
    public int addSorted(Element value)
    {
      if (value == null)
      {
        return -1;
      }
      if (Size == 0)
      {
        base.Append(value);
        return 0;
      }
      int index = 0;
      if (!find(value, ref index))
      {
        base.Insert(value, index);
      }
      return index;
    }
    /// <summary>
    /// On a miss, index ends as the insertion point. With ids 3, 7, 9 and a search for 10, the loop
    /// stops at index 2, and since 9 &lt; 10, index becomes 3. A search for 8 also stops at 2 and
    /// stays there, before 9.
    /// </summary>
    public bool find(int elementId, ref int index)
    {
      var nCount = Size;
      int iLow = 0;
      int iHigh = nCount - 1;
      if (nCount == 0)
      {
        return false;
      }

      while (iLow <= iHigh)
      {
        int iMiddle = (iHigh + iLow) / 2;
        index = iMiddle;

        // A null slot ends the search at once, with index left on that slot.
        if (ReferenceEquals(null, (base[iMiddle])))
        {
          return false;
        }
        if (base[index].Id.IntegerValue == elementId)
        {
          return true;
        }
        else if (base[index].Id.IntegerValue > elementId)
        {
          iHigh = index - 1;
        }
        else
        {
          iLow = index + 1;
        }
      }

      if (base[index].Id.IntegerValue < elementId)
      {
        index += 1;
      }

      return false;
    }


    public bool find(Element value, ref int index)
    {
      if (value == null)
      {
        return false;
      }
      return find(value.Id.IntegerValue, ref index);
    }

    public static ResultStatus addElementInMap(Element elem, IComparable key, RrxMap map)
    {
      if (elem == null)
      {
        return ResultStatus.kNullReference;
      }
      if (key == null)
      {
        return ResultStatus.kNullReference;
      }
      if (map == null)
      {
        return ResultStatus.kNullReference;
      }

      RrxElementSortedArray a = null;
      // The first element for a key creates and stores a new sorted array. A stored value that is
      // not a sorted array yields kNullReference.
      object refa = map.getValue(key);
      if (refa == null)
      {
        a = new RrxElementSortedArray();
        if (ReferenceEquals(a, null))
        {
          return ResultStatus.kNullReference;
        }
        map.add(key, a);
      }
      else
      {
        a = refa as RrxElementSortedArray;
        if (ReferenceEquals(a, null))
        {
          return ResultStatus.kNullReference;
        }
      }

      a.Append(elem);

      return ResultStatus.kOk;
    }

    public CompareStatus compare(RrxElementSortedArray arr)
    {
      if (arr == null)
      {
        return CompareStatus.kBigger;
      }
      // The sign of the size comparison is cast straight to CompareStatus, so the enum's numeric
      // values decide which status a shorter array gets.
      if (Size != arr.Size)
      {
        return (CompareStatus)Size.CompareTo(arr.Size);
      }

      int i = 0, size = Size;
      CompareStatus result;
      for (; i < size; i += 1)
      {
        result = Jalranix.RrxUtils.RrxUtil.compare(base[i], arr[i]);
        if (result != CompareStatus.kEquals)
        {
          return result;
        }
      }

      return CompareStatus.kEquals;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          cleanup();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
