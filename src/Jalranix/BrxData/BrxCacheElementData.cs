/*
 * Wraps an element id together with a lazily loaded solid, and orders instances by the id's
 * integer value. getBody fetches the solid once through the body manager, while setSolid installs
 * one directly. Both set the same initialized flag, so whichever runs first decides the solid
 * until setSolid is called again. Dispose releases the owned id through a virtual Dispose(bool)
 * that the host and layered subclasses extend.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;

using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Jalranix.BrxData
{
  public class BrxCacheElementData : IDisposable, System.IComparable
  {
    /// <summary>
    /// Created with the instance and owned by it; released in Dispose(bool).
    /// </summary>
    protected readonly BrxElementId mElementId = new BrxElementId();
    protected BrxSolid mSolid;
    /// <summary>
    /// True once getBody or setSolid has run, even when no solid was found.
    /// </summary>
    protected bool bBodyInitialized;

    /// <summary>
    /// Compares this id's integer value with one taken from obj, so the result is positive when
    /// this id is larger. For example, this id 5 against a boxed int 7 gives 5.CompareTo(7) = -1.
    /// Null and unsupported types return 1.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      if (obj == null)
        return 1;

      int i;

      if ((obj.GetType() == typeof (BrxCacheElementData) || obj.GetType().IsSubclassOf(typeof (BrxCacheElementData)))
       || (obj.GetType() == typeof (Autodesk.Revit.DB.Element) || obj.GetType().IsSubclassOf(typeof (Autodesk.Revit.DB.Element))))
      {
        // Cache data contributes its wrapped id, and an Element or subclass contributes its Id. An
        // ElementId matches only as the exact type, not a subclass.
        if (obj is BrxCacheElementData)
          i = ((BrxCacheElementData) obj).mElementId.ElementId.IntegerValue;
        else
          i = ((Autodesk.Revit.DB.Element) obj).Id.IntegerValue;
      }
      else if (obj.GetType() == typeof (Autodesk.Revit.DB.ElementId))
      {
        if ((Autodesk.Revit.DB.ElementId) obj == null)
          return 1;

        i = ((Autodesk.Revit.DB.ElementId) obj).IntegerValue;
      }
      else if (obj.GetType() == typeof(int))
      {
        i = (int) obj;
      }
      else
      {
        return 1;
      }
      int j = mElementId.ElementId.IntegerValue;

      return j.CompareTo(i);
    }

    public void getBody()
    {
      if (bBodyInitialized)
        return;

      // The flag is set before the lookup, so a missing element leaves mSolid null and later calls
      // do not retry.
      bBodyInitialized = true;
      Autodesk.Revit.DB.Element element = mElementId.getElement();
      if (element != null)
        mSolid = BrxBodyManager.instance().getSolid(element);
    }

    public ResultStatus setSolid(BrxSolid pSolid)
    {
      // The old solid is disposed only when the flag shows it was set earlier; the Solid property
      // setter swaps the reference without disposing.
      if (bBodyInitialized && mSolid != null)
      {
        mSolid.Dispose();
        mSolid = null;
      }

      mSolid = pSolid;
      bBodyInitialized = true;

      return ResultStatus.kOk;
    }

    public BrxElementId ElementId
    {
      get {
        return mElementId;
      }
    }

    public Autodesk.Revit.DB.Element Element
    {
      get {
        return mElementId.getElement();
      }
    }

    public BrxSolid Solid
    {
      get {
        return mSolid;
      }
      set {
        mSolid = value;
      }
    }

    // must define it as virtual in order for the child class to decide to override it or not
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          // Releases the wrapped id only when disposing is true.
          mElementId.Dispose();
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
