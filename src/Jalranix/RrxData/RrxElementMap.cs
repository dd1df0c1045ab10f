/*
 * Maps each Revit Element key to a second Element by storing the pair in a SortedElementMap, which
 * keeps the keys ordered and holds the values as plain objects. Reads cast the stored object back
 * to Element, so a value that is missing or of another type comes back as null or kNullReference.
 * Writes either insert in order or overwrite the value of an existing key, and Dispose releases
 * the inner map.
 */
using System;
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
  /************************************************
   * This class serves for storing the ptr - objects pairs associations
   * where ptr is the Element and objects store any information about it
   */
  public class RrxElementMap : IDisposable
  {
    readonly Jalranix.RrxUtils.SortedElementMap mMap = new Jalranix.RrxUtils.SortedElementMap();
    void cleanup()
    {
    }

    /// <summary>
    /// Fills elemKey and elemInfo from the entry at position index. An index outside the map leaves
    /// info null, so the result is kNullReference rather than kOutOfRange.
    /// </summary>
    public ResultStatus getElementAt(int index, ref Element elemKey, ref Element elemInfo)
    {
      object info = null;
      mMap.getAt(index, ref elemKey, ref info);
      if (info == null)
      {
        return ResultStatus.kNullReference;
      }

      Element refElement = info as Element;
      elemInfo = refElement;

      return ReferenceEquals(refElement, null) ? ResultStatus.kNullReference : ResultStatus.kOk;
    }
    public Element getElementAt(Element elemKey)
    {
      Element refElement = null;
      if (ReferenceEquals(elemKey, null))
      {
        return null;
      }

      object refObj = mMap.getAt(elemKey);
      if (refObj != null)
      {
        refElement = refObj as Element;
        if (ReferenceEquals(refElement, null))
        {
          return null;
        }
      }

      return refElement;
    }

    /// <summary>
    /// The inner map keeps its keys unique, so adding a key that is already present keeps the old
    /// value and still returns kOk; use setElementAt to replace a value.
    /// </summary>
    public ResultStatus addElement(Element elemKey, Element elemInfo
                                )
    {
      return mMap.insertSorted(elemKey, elemInfo);
    }

    /// <summary>
    /// Overwrites the value of an existing key. It inserts only when the key is absent and
    /// bAddIfNotExist is set; otherwise it returns kNotFound.
    /// </summary>
    public ResultStatus setElementAt(Element elemKey, Element elemInfo, 
                                     bool bAddIfNotExist
                                    )
    {
      var stat = mMap.setAt(elemKey, elemInfo);

      if (stat == ResultStatus.kNotFound)
      {
        if (bAddIfNotExist)
        {
          stat = mMap.insertSorted(elemKey, elemInfo);
        }
      }

      return stat;
    }

    public bool containsElement(Element elemKey)
    {
      int index = -1;
      return mMap.find(elemKey, ref index);
    }

    public void reset()
    {
      mMap.reset();
    }

    public int size()
    {
      return mMap.size();
    }

    public void op_Assign(RrxElementMap arr)
    {
      mMap.op_Assign(arr.mMap);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          cleanup();
        }
        finally
        {
          mMap.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
