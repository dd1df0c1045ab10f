/*
 * Lists cached part data and groups it by material. getCachePartDataByMaterial returns the first
 * entry whose material compares equal to an id. groupCachePartDataByMaterial distributes entries
 * into a caller-supplied list of arrays, one per material, matching on each array's first entry.
 * Dispose does nothing here, so disposing the list leaves its entries alive.
 */
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  [DefaultMember("Item")]
  public class BrxCachePartDataArray : List<BrxCachePartData>, IDisposable
  {
    public BrxCachePartDataArray()
    {
    }

    /// <summary>
    /// Linear scan in list order that skips entries with a null material. Returns null when nothing
    /// matches, including on an empty list.
    /// </summary>
    public BrxCachePartData getCachePartDataByMaterial(ElementId materialId)
    {
      int index = 0;
      for (int count = this.Count; index < count; ++index)
      {
        BrxCachePartData cachePartData = this[index];
        if (cachePartData != null && cachePartData.Material != null && cachePartData.Material.CompareTo(materialId) == 0)
          return cachePartData;
      }
      return null;
    }

    /// <summary>
    /// Returns kFail only for a null output list. Entries without a material are left out. Existing
    /// groups are reused, so calling twice with the same list adds each entry twice. For example,
    /// materials A, B, A into an empty list give groups [p0, p2] and [p1].
    /// </summary>
    public ResultStatus groupCachePartDataByMaterial(List<BrxCachePartDataArray> cachePartDataArrayArray)
    {
      int index1 = 0;
      int count1 = this.Count;
      if (cachePartDataArrayArray == null)
        return ResultStatus.kFail;

      for (; index1 < count1; ++index1)
      {
        BrxCachePartData brxCachePartData1 = this[index1];
        if (brxCachePartData1 != null && brxCachePartData1.Material != null)
        {
          BrxCachePartDataArray cachePartDataArray = null;
          int index2 = 0;
          int count2 = cachePartDataArrayArray.Count;
          while (index2 < count2)
          {
            cachePartDataArray = cachePartDataArrayArray[index2];
            // Empty groups and groups whose first entry is null never match, so a new group is
            // appended instead.
            if (cachePartDataArray != null && cachePartDataArray.Count != 0)
            {
              BrxCachePartData brxCachePartData2 = cachePartDataArray[0];
              if (brxCachePartData2 != null && brxCachePartData1.Material.CompareTo(brxCachePartData2.Material) == 0)
                break;
            }
            ++index2;
          }
          // index2 reaching count2 means no group matched; the new array goes at the end of the
          // caller's list.
          if (index2 >= count2)
          {
            cachePartDataArray = new BrxCachePartDataArray();
            if (cachePartDataArray != null)
            {
              cachePartDataArrayArray.Add(cachePartDataArray);
            }
          }
          cachePartDataArray.Add(brxCachePartData1);
        }
      }
      return ResultStatus.kOk;
    }

    // must define it as virtual in order for the child class to decide to override it or not
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
