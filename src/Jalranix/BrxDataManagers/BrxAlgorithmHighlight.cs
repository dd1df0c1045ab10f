/*
 * Keeps a data array and a highlight context that callers set through properties. init and end
 * return kInvalidInput while the data array is null and otherwise call the base method; init also
 * fixes the step number at 500. getFamilyInstanceSubComponents grows a caller's id array in place,
 * and Dispose hands both disposal paths to the base class.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
//---------------------------------------
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxUtils;
//---------------------------------------

namespace Jalranix.BrxDataManagers
{
  /// <summary>
  /// Algorithm that highlights the items of mDataArray through a highlight context.
  /// </summary>
  public class BrxAlgorithmHighlight : BrxAlgorithm
  {
    protected          BrxArray               mDataArray           = null;
    protected          BrxHighlightContext    mHighlightContext    = null;

    public BrxAlgorithmHighlight()
    {
      // If the body throws before constructed becomes true, the finally disposes the base part of
      // the half-built object; after a normal run it does nothing.
      bool constructed = false;

      try
      {
        this.mDataArray           = null;
        this.mHighlightContext    = null;
        constructed               = true;
      }
      finally
      {
        if (!constructed)
          base.Dispose(true);
      }
    }

    private void  initializeMembers()
    {
      try
      {
      }
      finally
      {
      }
    }

    /// <summary>
    /// Fails with kInvalidArgument until DataArray is set; on success the step number is set to
    /// 500.
    /// </summary>
    public override ResultStatus  init()
    {
      // The null check comes first, so base.init() never runs until DataArray is set.
      if (mDataArray == null)
        return ResultStatus.kInvalidInput;

      base.init();
      // Assigned after base.init(), so 500 is the value left after this call, whatever the base
      // method sets.
      mStepNumber = 500;

      return ResultStatus.kOk;
    }

    public override ResultStatus  end()
    {
      if (mDataArray == null)
        return ResultStatus.kInvalidInput;

      base.end();
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Appends the sub-component ids of every family instance in elemIds to the same array; entries
    /// that are not family instances are skipped.
    /// </summary>
    public void getFamilyInstanceSubComponents(BrxElementIdArray elemIds)
    {
      foreach (Autodesk.Revit.DB.Element revitElement in elemIds)
      {
        Autodesk.Revit.DB.FamilyInstance revitFamilyInstance = revitElement as Autodesk.Revit.DB.FamilyInstance;
        if (revitFamilyInstance == null)
          continue;

        ICollection<Autodesk.Revit.DB.ElementId> subComponentIds = revitFamilyInstance.GetSubComponentIds();
        // A null or empty sub-component collection adds nothing for that instance.
        if (subComponentIds != null && subComponentIds.Count > 0)
        {
          foreach (Autodesk.Revit.DB.ElementId subComponentId in subComponentIds)
          {
            elemIds.add(subComponentId);
          }
        }
      }
    }

    public BrxArray DataArray
    {
      get { return this.mDataArray; }
      set { this.mDataArray = value; }
    }

    public BrxHighlightContext HighlightContext
    {
      get { return this.mHighlightContext; }
      set { this.mHighlightContext = value; }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Neither mDataArray nor mHighlightContext is disposed here, so they stay owned by whoever
      // set them; both branches only forward the flag to the base class.
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

  }
}
