/*
 * Holds spatial cache data for one room: the ids of the slab elements that bound it, its spatial
 * geometry results, and a closed-shell body used to filter candidate bodies. detectCeilingSurfaces
 * trims the slab list to usable slabs, removes candidate bodies that do not touch the closed
 * shell, and appends each remaining slab's column-free body from the floor/ceiling cache.
 * SpatialGeometry must be set before detection, or detection reports failure. Dispose releases the
 * shell body and the slab id array.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxData
{
  public class RrxCacheRoomSpatialData : System.IDisposable
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    public RrxCacheRoomSpatialData()
    {
      mSlabElements = new RrxElementIdArray();
      mRoomClosedShell = new RrxBody();
    }

    private RrxRoomCacheData mRoomCacheData;
    private readonly RrxElementIdArray mSlabElements;
    private SpatialElementGeometryResults mSpatialGeometry;
    private readonly RrxBody mRoomClosedShell;
    private bool mbUseRoomClosedShell;

    /// <summary>
    /// Detect the ceiling (slab top) faces. This should only be called by the room's spatial cache object.
    /// </summary>
    /// <param name="bodyArray"> The loaded faces will be added to this array. </param>
    public ResultStatus detectCeilingSurfaces(List<RrxBody> bodyArray)
    {
      // A missing output list or missing spatial geometry is a failure, while an empty slab list
      // is a success that leaves the list unchanged.
      if (bodyArray == null)
        return ResultStatus.kFail;
      if (mSpatialGeometry == null)
        return ResultStatus.kFail;
      if (mSlabElements.Size == 0)
        return ResultStatus.kOk;

      // Keep only slabs that are not hosting non-planar downward faces.
      int i;
      RrxBody body;
      // A body that is not solid, or that has downward non-planar faces, only drops its element id
      // from the slab list here; the body itself stays in bodyArray.
      for (i = bodyArray.Count - 1; i >= 0; --i)
      {
        body = bodyArray[i];
        if (body == null)
          continue;
        if (!body.UseSolid)
        {
          mSlabElements.remove(body.ElementId.ElementId.IntegerValue);
          continue;
        }

        // Remove ceilings that have downward faces.
        if (body.hasDownwardNonPlanarFaces())
        {
          mSlabElements.remove(body.ElementId.ElementId.IntegerValue);
          continue;
        }
      }
      // If every slab was dropped, this returns before the closed-shell flag is set, so
      // UseRoomClosedShell stays false.
      if (mSlabElements.Size == 0)
        return ResultStatus.kOk;

      mbUseRoomClosedShell = true;
      // Going backwards keeps RemoveAt from shifting entries not yet visited: with three bodies,
      // removing index 2 leaves indices 0 and 1 in place for the next steps.
      for (i = bodyArray.Count - 1; i >= 0; --i)
      {
        RrxBody body2 = bodyArray[i];
        if (body2 != null && mRoomClosedShell.bodyInterfere(body2) == RrxBodyInterferenceType.kBodiesDoNotInterfere)
          bodyArray.RemoveAt(i);
      }
      // Entries that are not Element instances, slabs with no floor/ceiling cache, and caches with
      // no column-free body are all skipped.
      foreach (object slabElement in mSlabElements)
      {
        Element slabElem = slabElement as Element;
        if (slabElem == null)
          continue;
        RrxCacheFloorCeilingData cacheData = RrxRoomQuantityCalculationManager.instance().getFloorCeilingCacheData(slabElem);
        if (cacheData == null)
          continue;
        RrxBody faceBody = cacheData.BodyWithoutColumns;
        if (faceBody == null)
          continue;

        // The body's element id is bound to the slab before the body is appended, so readers of
        // bodyArray can trace the body back to its slab.
        faceBody.ElementId.setElement(slabElem);
        bodyArray.Add(faceBody);
      }

      return ResultStatus.kOk;
    }

    public RrxElementIdArray SlabElements
    {
      get { return mSlabElements; }
    }

    public RrxRoomCacheData RoomCacheData
    {
      get { return mRoomCacheData; }
      set { mRoomCacheData = value; }
    }

    public SpatialElementGeometryResults SpatialGeometry
    {
      get { return mSpatialGeometry; }
      set { mSpatialGeometry = value; }
    }

    public RrxBody RoomClosedShell
    {
      get { return mRoomClosedShell; }
    }

    public bool UseRoomClosedShell
    {
      get { return mbUseRoomClosedShell; }
    }

    #region IDisposable Members

    /// <summary>
    /// Only an explicit dispose releases the shell body and the slab list; when disposing is false,
    /// nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing == false)
      {
        return;
      }

      mRoomClosedShell.Dispose();
      mSlabElements.Dispose();
    }

    /// <summary>
    /// Dispose this RrxCacheRoomSpatialData.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
