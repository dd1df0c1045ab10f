/*
 * Describes a room's boundary as a profile of rings whose segments store integer element ids, with
 * ring 0 taken as the outer contour, and tracks the room through an RrxElementId. Ordering and
 * lookups compare those stored ids with Element.Id.IntegerValue, and getReference turns a ring and
 * segment position back into an element. RrxPlanarFaceValidation separately accepts only
 * horizontal planar faces at a given height.
 */
using System;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxGeometry
{
  public class RrxGeRoomProfile : RrxGeProfile, RrxIData
  {
    protected readonly RrxElementId mRoom = new RrxElementId();
    protected double mdRoomComputationHeight;

    public override int CompareTo(object obj, int context) { return (CompareTo(obj)); }

    /// <summary>
    /// Profiles of exactly this type compare by room id, and objects of Element or any subclass are
    /// compared against the room id directly. Null sorts before this, returning 1, and any other
    /// object yields -1.
    /// </summary>
    public override int CompareTo(object obj)
    {
      if (obj == null)
        return (1);
      if (obj.GetType() == typeof(RrxGeRoomProfile))
        return (mRoom.CompareTo(((RrxGeRoomProfile)obj).mRoom));
      if ((obj.GetType() == typeof(Element)) ||
         (obj.GetType().IsSubclassOf(typeof(Element))))
        return (mRoom.CompareTo(obj));
      return (-1);
    }

    public override object getDataId(int context)
    {
      if (mRoom.ElementId != null)
      {
        ElementId eid = mRoom.ElementId;
        int r = eid.IntegerValue; 
      }
      return null;
    }
    public override object createNew() { return (null); }
    public override void copyFrom(object obj, int context) { return; }

    /// <summary>
    /// Returns null when either index is out of range or the ring is null; otherwise it returns the
    /// element resolved from the id stored in that segment.
    /// </summary>
    public Element getReference(int ringIndex, int segmentIndex)
    {
      Element reference = null;

      if ((ringIndex >= 0) && (ringIndex < RingCount))
      {
        RrxGeRing r = this[ringIndex];
        if (r == null)
          return (null);
        if ((segmentIndex >= 0) && (segmentIndex < r.SegmentCount))
          return (RrxElementId.getElement(r[segmentIndex]));
      }
      return (reference);
    }

    /// <summary>
    /// Only ring 0 is searched, so an element found only on an inner ring returns false;
    /// containsReference searches every ring.
    /// </summary>
    public bool isReferenceOnOuterContour(Element element)
    {
      if (element is null) return false;
      if (element.Id is null) return false;
      if (RingCount <= 0) return false;
      RrxGeRing outerLoop = this[0];
      if (outerLoop == null) return false;
      for (int i = 0; i < outerLoop.SegmentCount; i++)
      {
        if (outerLoop[i] == element.Id.IntegerValue)
          return true;
      }
      return false;
    }

    public bool containsReference(ElementId elementId)
    {
      if (elementId == null)
        return false;
      for (int ii = 0; ii < mRings.Count; ++ii)
      {
        RrxGeRing r = mRings[ii];
        if (r == null)
          continue;
        for (int jj = 0; jj < r.SegmentCount; ++jj)
        {
          if (r[jj] == elementId.IntegerValue)
            return (true);
        }
      }
      return (false);
    }
    public ResultStatus addElement(Element elem) => ResultStatus.kOk;



    public void debugOutput()
    {
    }


    public double getRoomComputationHeight()
    {
      return mdRoomComputationHeight; 
    }
    #region Properities  
    public Room Room
    {
      // Yields null when the stored element is not a Room.
      get { return mRoom.getElement() as Room; }
      set { mRoom.setElement(value); }
    }
    #endregion


    #region Overrides
    /// <summary>
    /// The nested finally blocks dispose mRoom even if base.Dispose throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        try
        {
        }
        finally
        {
          try { base.Dispose(true); }
          finally
          {
            mRoom.Dispose();
          }
        }
      else
        base.Dispose(false);
    }
    #endregion
  };

  public class RrxPlanarFaceValidation : Jalranix.RrxData.RrxProperties.RrxIDataValidation
  {
    protected double mdHeight;

    public RrxPlanarFaceValidation(double dHeight) { mdHeight = dHeight; }
    /// <summary>
    /// Returns kInvalidData unless value is a PlanarFace whose normal matches +Z or -Z and whose
    /// origin Z equals mdHeight under RrxUtilDb.compare; interpretedValue is never set.
    /// </summary>
    public virtual ResultStatus validate(Object value, ref Object interpretedValue)
    {
      PlanarFace longValue = value as PlanarFace;
      if (longValue == null)
        return (ResultStatus.kInvalidData);
      {
        if ((RrxUtil.compare(longValue.FaceNormal, XYZ.BasisZ) != CompareStatus.kEquals) &&
           (RrxUtil.compare(longValue.FaceNormal, -XYZ.BasisZ) != CompareStatus.kEquals))
          return (ResultStatus.kInvalidData);
      }

      {
        if (RrxUtilDb.compare(longValue.Origin.Z, mdHeight) == CompareStatus.kEquals)
          return (ResultStatus.kOk);
      }


      return (ResultStatus.kInvalidData);
    }
  }
};
