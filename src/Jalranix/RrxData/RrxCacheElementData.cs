/*
 * Caches per-element data for room calculations: a body for the element that is fetched once, an
 * array of per-room entries, an optional chained extra cache, and, for walls, a per-room length
 * table plus an area and a height. getBody must run before the body is read, and it does the
 * lookup at most once. On an explicit dispose the extra-data chain is released first, then the
 * base, then the owned containers.
 */
using System;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxGeometry;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData
{
  /// <summary>
  /// Base class to represent all caches for the element of any kind in the room.
  /// </summary>
  public class RrxCacheElementData : RrxUpdaterElementBodyData
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    public RrxCacheElementData()
    {
      mElementOnRoomDataArray = new RrxArray();
    }

    protected readonly RrxArray mElementOnRoomDataArray;
    protected Boolean bBodyInitialized;
    /// <summary>
    /// Optional further cache chained to this one; it is disposed and cleared together with this
    /// object.
    /// </summary>
    protected RrxCacheElementData mExtraData;

    public void getBody()
    {
      if (!bBodyInitialized)
      {
        Element elem = Element;
        // The flag is set before the null check, so a missing element is not looked up again on
        // later calls.
        bBodyInitialized = true;

        if (elem == null)
        {
          return;
        }

        // mBody is created by the body manager and stored in an object pool.  This is intended for performance.
        mBody = RrxBodyManager.instance().getBody(elem);
      }
    }


    public RrxArray ElementOnRoomDataArray
    {
      get { return mElementOnRoomDataArray; }
    }

    public RrxCacheElementData ExtraData
    {
      get { return mExtraData; }
      set { mExtraData = value; }
    }

    #region IDisposable Members

    /// <summary>
    /// With disposing false only the base cleanup runs; the extra data and the per-room array are
    /// released only on an explicit dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing == false)
      {
        base.Dispose(false);
        return;
      }

      if (mExtraData != null)
      {
        mExtraData.Dispose();
        mExtraData = null;
      }

      base.Dispose(true); 

      mElementOnRoomDataArray.Dispose();
    }

    #endregion
  }

  public class RrxCacheWallBaseData : RrxCacheElementData
  {
    /// <summary>
    /// Creates the member containers.
    /// </summary>
    public RrxCacheWallBaseData()
    {
      mLength = new RrxMap();
    }

    /// <summary>
    /// Wall length per room, keyed by the room's integer element id, so each room holds at most one
    /// entry.
    /// </summary>
    private readonly RrxMap mLength;
    private double mdArea;
    private double mdHeight;
    /// <summary>
    /// Marks that Area and Height hold computed values; the class only stores the flag, and callers
    /// set it.
    /// </summary>
    private bool mbAreaAndHeightComputed;

    public override object createNew()
    {
      return new RrxCacheWallBaseData();
    }

    [IndexerName("Length")]
    public double this[Room index]
    {
      get
      {
        // A null room reads as 0, and so does a room with no stored length, so an unmeasured room
        // can't be told apart from a zero-length one.
        if (index == null)
          return 0;
        object value = mLength.getValue(index.Id.IntegerValue);
        if (value == null)
        {
          return 0;
        }
        else
        {
          return (double)value;
        }
      }
      set
      {
        int index2 = 0;

        if (index != null)
        {
          // find returns the slot of an existing key so the value is overwritten in place;
          // otherwise a new pair is added. Writing with a null room does nothing.
          if (mLength.find(index.Id.IntegerValue, ref index2))
          {
            mLength.Values[index2] = value;
          }
          else
          {
            mLength.add(index.Id.IntegerValue, value);
          }
        }
      }
    }

    public double Area
    {
      get { return mdArea; }
      set { mdArea = value; }
    }

    public double Height
    {
      get { return mdHeight; }
      set { mdHeight = value; }
    }

    public bool AreaAndHeightComputed
    {
      get { return mbAreaAndHeightComputed; }
      set { mbAreaAndHeightComputed = value; }
    }

    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
      if(disposing == false)
      {
        base.Dispose(false);
        return;
      }

      base.Dispose(true); 

      mLength.Dispose();
    }
    #endregion
  }
}
