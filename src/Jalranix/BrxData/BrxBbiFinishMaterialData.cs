/*
 * Holds one material tag record: its owner type, the tag element's id, an owning unique id and an
 * index. Records order first by owner type, then by a key that depends on that type.
 * getMaterialTagData fills a temporary probe record with the search keys, passes it to the array's
 * find and disposes it afterward. deleteElements walks an array and deletes each record's tag
 * element. Disposal releases the held element id object.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
  public partial class BrxBbiFinishMaterialData : BrxIData, BrxIPersistency, IDisposable
  {
    public virtual int CompareTo(object obj, int context)
    {
      // Context -1 selects the normal comparison, and any other context yields -10, which lies
      // outside the usual -1/0/1 range.
      return context == -1 ? CompareTo(obj) : -10;
    }

    public virtual int CompareTo(object obj)
    {
      var td = obj as BrxBbiFinishMaterialData;
      // A null or non-record argument sorts before this record.
      if (td == null)
        return 1;

      // Different owner types order by their enum value, so a kElement (0) record sorts before a
      // kFilling (3) record.
      if (OwnerType != td.OwnerType)
        return OwnerType.CompareTo(td.OwnerType);

      switch (OwnerType)
      {
        case EOwnerType.kARQData:
          // All kARQData records compare equal, whatever their element or ids.
          return 0;
        case EOwnerType.kSubareaNumerical:
          // Subarea records are keyed only by the owning unique id, and the element id is ignored.
          return OwningUniqueId.CompareTo(td.OwningUniqueId);
        default:
          // The element id comparison runs for every remaining type, but only kElement and
          // kFilling use its result.
          int nResult = this.ElementId.CompareTo(td.ElementId);
          switch (OwnerType)
          {
            case EOwnerType.kElement:
              return nResult;
            case EOwnerType.kFilling:
              return nResult;
            default:
              // kInvalid, kOwnerRegularMaterial and kQuantityLine records return -1, so they never
              // compare equal, not even to themselves.
              return -1;
          }
      }
    }

    public virtual object getDataId(int context)
    {
      // The id is the owner type alone, so records with different elements share one id.
      return OwnerType;
    }

    public virtual object createNew(Jalranix.BrxEnums.NewDataType newDataType)
    {
      return new BrxBbiFinishMaterialData();
    }

    public virtual void copyFrom(object obj, int context)
    {
      BrxBbiFinishMaterialData td = obj as BrxBbiFinishMaterialData;
      if (td != null)
      {
        OwnerType = td.OwnerType;
        // The element id is copied into the existing readonly object rather than replacing the
        // reference.
        ElementId.setElement(td.ElementId);
        OwningUniqueId = td.OwningUniqueId;
        Index = td.Index;
      }
    }

    public static ResultStatus getMaterialTagData(BrxArray arr, EOwnerType type, Autodesk.Revit.DB.Element element, int owningUniqueId, int owningFillingFaceId, ref BrxBbiFinishMaterialData data)
    {
      BrxBbiFinishMaterialData tdTarget = new BrxBbiFinishMaterialData();
      ResultStatus result;
      try
      {
        // Returning here still runs the finally block, so the probe is disposed on every path.
        if (arr == null)
          return ResultStatus.kInvalidInput;

        tdTarget.OwnerType = type;
        tdTarget.ElementId.setElement(element);
        tdTarget.OwningUniqueId = owningUniqueId;

        int idx = -1;
        if (arr.find(tdTarget, ref idx))
        {
          // The data argument is written only on success and is left unchanged on kNotFound.
          data = arr.getAt(idx) as BrxBbiFinishMaterialData;
          result = ResultStatus.kOk;
        }
        else
          result = ResultStatus.kNotFound;
      }
      finally
      {
        tdTarget.Dispose();
      }
      return result;
    }

    public static ResultStatus deleteElements(BrxArray arr)
    {
      // An empty array, or one with no records, yields kNotFound. Otherwise the result comes from
      // the last record's deletion, and earlier results are overwritten.
      ResultStatus result = ResultStatus.kNotFound;
      if (arr == null)
        return ResultStatus.kInvalidInput;

      for (int i = 0; i < arr.size(); i++)
      {
        BrxBbiFinishMaterialData td = arr.getAt(i) as BrxBbiFinishMaterialData;
        if (td != null)
          result = td.deleteMaterialTag();
      }

      return result;
    }

    /// <summary>
    /// A material tag record is not persisted on its own: the quantity id data it belongs to
    /// writes it with its own parameters.
    /// </summary>
    public virtual ResultStatus getParameters(BrxPersistencyContext context)
    {
      return ResultStatus.kNotImplementedYet;
    }

    public virtual ResultStatus setParameters(BrxPersistencyContext context)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Deletes the material tag element of this record, if it still exists.
    /// </summary>
    public ResultStatus deleteMaterialTag()
    {
      Autodesk.Revit.DB.Element element = mElementId.getElement();
      // A null element means the tag no longer exists.
      if (element == null)
        return ResultStatus.kNotFound;
      return BrxUtil.deleteElement(element);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // With disposing false, nothing is released.
      if (disposing)
      {
        /// Disposes of all resources (managed and unmanaged) by this instance.

        ((IDisposable)mElementId).Dispose();
      }
    }

    public void Dispose()
    {
      /// Releases all resources used by this instance.

      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    public enum EOwnerType : int
    {
      kInvalid = -1,
      kElement = 0,
      kARQData = 1,
      kSubareaNumerical = 2,
      kFilling = 3,
      /// <summary>
      /// These take the implicit values 4 and 5.
      /// </summary>
      kOwnerRegularMaterial,
      kQuantityLine
    }

    private EOwnerType mOwnerType;
    private readonly BrxElementId mElementId = new BrxElementId();
    private int mnOwningUniqueId;
    private int mnIndex;

    /// <summary>
    /// One shared instance for the whole process, and its properties can be changed by any caller.
    /// </summary>
    public static BrxBbiFinishMaterialData mDefaultData = new BrxBbiFinishMaterialData();
    #region Properties
    public BrxElementId ElementId { get { return mElementId; } }

    public EOwnerType OwnerType
    {
      get { return mOwnerType; }
      set { mOwnerType = value; }
    }

    public int OwningUniqueId
    {
      get { return mnOwningUniqueId; }
      set { mnOwningUniqueId = value; }
    }

    public int Index
    {
      get { return mnIndex; }
      set { mnIndex = value; }
    }
    #endregion
  }
}
