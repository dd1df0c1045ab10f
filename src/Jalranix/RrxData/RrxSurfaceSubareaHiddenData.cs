using System;

using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
  public class RrxSurfaceSubareaHiddenData : IComparable, IDisposable
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    public RrxSurfaceSubareaHiddenData()
    {
      mSubareaArray = new RrxArray();
    }

    #region Fields and Constructors

    /// <summary>
    /// It used when import/build from history.
    /// </summary>
    public static RrxSurfaceSubareaHiddenData mCurrentData = null;
    protected RrxFaceData mFaceData;

    protected RrxSurfaceSubareaData mSubareaMaxData;

    protected readonly RrxArray mSubareaArray;

    protected double mdSubareaMaxAreaData;

    #endregion Fields and Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public RrxFaceData FaceData
    {
      get { return mFaceData; }
      set { mFaceData = value; }
    }

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public RrxSurfaceSubareaData SubareaMaxData
    {
      get
      {
        return mSubareaMaxData;
      }
      set
      {
        mSubareaMaxData = value;
      }
    }

    /// <summary>
    /// Gets the property value.
    /// </summary>
    public RrxArray SubareaArray
    {
      get
      {
        return mSubareaArray;
      }
    }

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public double SubareaMaxAreaData
    {
      get
      {
        return mdSubareaMaxAreaData;
      }
      set
      {
        mdSubareaMaxAreaData = value;
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// It supports the ArrayClass-style methods which is present in RoomBook.
    /// </summary>
    /// <param name="obj">object to be compared.</param>
    /// <returns>integer value, 1, -1, or 0.</returns>
    public virtual int CompareTo(object obj)
    {
      /// <summary>
      /// NOTE: http://msdn.microsoft.com/en-us/library/system.icomparable.compareto.aspx
      /// A value that indicates the relative order of the objects being compared. 
      /// The return value has the following meanings: Less than zero means: This instance precedes obj in the sort order. 
      /// Zero means: This instance occurs in the same position in the sort order as obj. 
      /// Greater than zero means: This instance follows obj in the sort order.
      /// </summary>
      return -1;
    }

    /// <summary>
    /// It is a method to add the input data to the internal hidden subarea information.
    /// </summary>
    /// <param name="subareaData">RrxSubareaData that was added.</param>
    /// <param name="faceData">RrxFaceData that includes this subareaData.</param>
    /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
    public ResultStatus addHiddenSubarea(RrxSurfaceSubareaData subareaData
        , RrxFaceData faceData)
    {
      if (subareaData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (faceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Only a strictly bigger area, as judged by RrxUtilDb.isBigger, replaces the kept maximum,
      // so on a tie the first subarea added and its face stay. The first subarea is taken
      // unconditionally because there is nothing to compare against yet.
      RrxSurfaceSubareaData subareaMaxData = mSubareaMaxData;
      if (subareaMaxData == null
        || RrxUtilDb.isBigger(subareaData.Area,subareaMaxData.Area))
      {
        mSubareaMaxData = subareaData;
        mFaceData = faceData;
      }

      // Every subarea is stored, not only the largest, because the quantity ids are later copied
      // to all of them.
      mSubareaArray.add(subareaData);

      return ResultStatus.kOk;
    }

    /// <summary>
    /// It ia a method to add the input data to the internal hidden subarea information.
    /// </summary>
    /// <param name="subareaDataArea">subareaData.Area that was added.</param>
    /// <param name="faceData">RrxFaceData that includes this subareaData.</param>
    /// <returns>Jalranix.RrxEnums.ResultStatus</returns>
    public ResultStatus addHiddenSubarea(double subareaDataArea,
        RrxFaceData faceData)
    {
      if (faceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // This overload tracks only the area number and its face; it never touches mSubareaMaxData
      // or mSubareaArray. Starting from 0, an area that is not bigger than 0 never takes the face.
      if (RrxUtilDb.isBigger(subareaDataArea, mdSubareaMaxAreaData))
      {
        mdSubareaMaxAreaData = subareaDataArea;
        mFaceData = faceData;
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// It should be initialized in using this data repeatedly.
    /// </summary>
    public void reset()
    {
      // Clears everything so the same object can collect a new set of hidden subareas; the area is
      // set back to 0 so the next area bigger than 0 becomes the maximum.
      mFaceData = null;
      mSubareaMaxData = null;
      mSubareaArray.removeAll();
      mdSubareaMaxAreaData = 0;
    }

    /// <summary>
    /// It adds QuantityIdSet of surface-positive dataz in calculation process.
    /// </summary>
    /// <param name="roomQuantityData"></param>
    /// <param name="surfacePositiveData"></param>
    /// <returns></returns>
    protected ResultStatus addQuantityIdsToHiddenSubareaArray(
        RrxRoomQuantityData roomQuantityData
        , RrxSurfaceBaseData surfacePositiveData)
    {
      if (roomQuantityData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Both the face and the largest subarea must have been set by addHiddenSubarea(subareaData,
      // faceData) first; the area-only overload sets the face but not the largest subarea.
      if (mFaceData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (mSubareaMaxData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // not faceWall, just exit.
      if (mFaceData.GetType() != typeof(RrxWallFaceData))
      {
        return ResultStatus.kOk;
      }

      RrxWallSurfaceSubareaData subareaData;
      RrxSurfaceSubareaData foundSubareaData = null;
      RrxSurfaceData wallSurfaceData = null;
      ResultStatus result;

      // With no surface given, the visible surface is searched in a fixed order: the room's wall
      // surface for the element of the largest subarea, then a subarea of the kept face with that
      // element id, then a subarea inside the room's wall surfaces.
      if (surfacePositiveData == null)
      {
        Element element = mSubareaMaxData.Element;
        if (element == null)
        {
          return ResultStatus.kInvalidInput;
        }

        // Check surface in room.
        result = roomQuantityData.WallSurfaces.getSurfaceDataByElement(
                element, ref wallSurfaceData);

        if (result == ResultStatus.kFound
          && wallSurfaceData != null)
        {
          surfacePositiveData = wallSurfaceData;
        }
        else
        {
          RrxFaceData faceData = mFaceData;
          if (faceData != null)
          {
            result = faceData.getSubareaDataByElement(element.Id.IntegerValue, ref foundSubareaData);
          }

          if (result == ResultStatus.kFound
            && foundSubareaData != null)
          {
            surfacePositiveData = foundSubareaData;
          }
          else
          {
            // Check subarea in the wall surface inner the roomQuantityData.
            result = roomQuantityData.WallSurfaces.getSubareaDataByElement(element.Id.IntegerValue, ref foundSubareaData);
            if (result == ResultStatus.kFound
              && foundSubareaData != null)
            {
              surfacePositiveData = foundSubareaData;
            }
          }
        }

        // When none of the three lookups finds data, nothing is added to any hidden subarea.
        if (surfacePositiveData == null)
        {
          return ResultStatus.kInvalidInput;
        }
      }

      int index = 0;
      int limitIndex = mSubareaArray.size();
      for (; index < limitIndex; index++)
      {
        // Entries that are not wall subareas are skipped, so only RrxWallSurfaceSubareaData
        // receive ids.
        subareaData = mSubareaArray.getAt(index) as RrxWallSurfaceSubareaData;
        if (subareaData != null)
        {
          // Ids are appended, so calling this twice on the same data adds the same ids twice.
          subareaData.QuantityIds.AddRange(surfacePositiveData.QuantityIds);
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// It adds QuantityIdSet of surface-positive dataz in calculation process.
    /// </summary>
    /// <param name="roomQuantityData"></param>
    /// <returns></returns>
    public ResultStatus addQuantityIdsToHiddenSubareaArray(
        RrxRoomQuantityData roomQuantityData)
    {
      RrxSurfaceBaseData surfacePositiveData = null;
      return addQuantityIdsToHiddenSubareaArray(roomQuantityData, surfacePositiveData);
    }

    /// <summary>
    /// It adds QuantityIdSet of surface-positive dataz in calculation process.
    /// </summary>
    /// <param name="faceHiddenSubareaArray"></param>
    /// <param name="roomQuantityData"></param>
    /// <returns></returns>
    public static ResultStatus addQuantityIdsToHiddenSubareaArray(RrxArray faceHiddenSubareaArray,
        RrxRoomQuantityData roomQuantityData)
    {
      int index = 0;
      // The array is read before the null check on roomQuantityData, so a null array throws
      // instead of returning InvalidInputs.
      int limitIndex = faceHiddenSubareaArray.size();
      RrxSurfaceSubareaHiddenData subareaHiddenData;
      // This stays null for every entry, so each hidden data searches its own visible surface.
      RrxSurfaceBaseData surfacePositiveData = null;

      if (roomQuantityData == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // An empty array is a success with nothing to do.
      if (limitIndex == 0)
      {
        return ResultStatus.kOk;
      }

      for (; index < limitIndex; index++)
      {
        subareaHiddenData = faceHiddenSubareaArray.getAt(index)
            as RrxSurfaceSubareaHiddenData;

        if (subareaHiddenData != null)
        {
          // The status of each entry is not checked; an entry that fails still lets the loop go on
          // and the overall result stays Successful.
          subareaHiddenData.addQuantityIdsToHiddenSubareaArray(roomQuantityData,
              surfacePositiveData);
        }
      }

      return ResultStatus.kOk;
    }

    private void releaseManagedResources()
    {
    }

    /// <summary>
    /// Releases the subarea array held by this data.
    /// </summary>
    /// <param name="disposing">true when called from Dispose().</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          releaseManagedResources();
        }
        finally
        {
          ((IDisposable)mSubareaArray).Dispose();
        }
      }
    }

    /// <summary>
    /// Releases the resources of this data.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Dispose(true) has already released the array, so finalization is not needed for this
      // object.
      GC.SuppressFinalize(this);
    }

    #endregion Methods
  }
}
