using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxDiagnosis;

namespace Jalranix.RrxDataManagers
{
  /// <summary>
  /// Export step of the room-quantity run: counts the enabled export types in init, then writes
  /// quantities to schedules in run.
  /// </summary>
  public class RrxAlgorithmExportToSchedule: RrxAlgorithmStandard
    {
    public RrxAlgorithmExportToSchedule()
    {
    }

    //----------------------------------------------------------------
    /// <summary>
    /// Cleanup all internally created items
    /// </summary>
    //----------------------------------------------------------------
    private void cleanup()
    {
    }

    //----------------------------------------------------------------
    /// <summary>main routine to store all quantities to persistency context; called before completeQuantities</summary>
    /// <returns>error code. please always check, never ignore the return value</returns>
    //----------------------------------------------------------------
    public override ResultStatus init()
    {
      // determine stepnumber

      int          i;
      int          iStepNumber;
      RrxRoomQuantityCalculationStyle theCalculationStyle;

      // Everything here depends on the calculation style that is current when init runs; with no
      // style the step fails.
      theCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
      iStepNumber = 0;

      i = 0;
      if (theCalculationStyle == null)
        {
        return ResultStatus.kFail;
        }
      else
        if (theCalculationStyle.ExportToSchedule == false)
          {
          // this is correct !
          mStepNumber = 0;
          return ResultStatus.kOk;
          }

        // Counts how many of the six export-type flags, bits 0 to 5, are set. Flags 0, 2 and 3 set
        // give a step number of 3. Bits above 5 are never counted.
        do
          {
          if (theCalculationStyle.ExportToScheduleType.isSetFlag((uint)i))
            iStepNumber ++;
          i ++;
          }
        while (i < 6);

        mStepNumber = iStepNumber;
        return ResultStatus.kOk;
    } // end init

    //----------------------------------------------------------------
    /// <summary>After init performs actual operation (once per currently active room book standard)</summary>
    /// <returns>error code. please always check, never ignore the return value</returns>
    //----------------------------------------------------------------
    public override ResultStatus run()
    {
      RrxSurfacePersistencyContext   surfaceContext;
      RrxRoomQuantityCalculationStyle theCalculationStyle;
      ResultStatus           status;
      int                    i, iCnt;

      RrxPersistencyContext  theContext = null;
      surfaceContext = null;

      // Export happens once for each room book standard that is currently active, after init has
      // set mStepNumber.
      RrxLogManager.instance().WriteLine("Suboperation: exportToSchedule");

      theCalculationStyle = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
      if (theCalculationStyle == null)
        return ResultStatus.kFail;
      else
        if (theCalculationStyle.ExportToSchedule == false)
          {
          // Summary entries from earlier runs are removed even when export is off, so no stale
          // totals stay in the model.
          deleteOldAllRoomQIDs();
          return ResultStatus.kOk;
          }

      // setParameters for export item number
      using (theContext = new RrxPersistencyContext(PersistencyType.kSchedule))
        using (surfaceContext = new RrxSurfacePersistencyContext(theContext))
        {
        resetProgressBar2(10, RrxUiConvertRmq.roomQuantityOperationString(ERoomQuantityOperations.eAlgorithmExportToSchedule));
        // This first setParameters pass only counts items in kCountItems mode so the step size can
        // be computed. No data is written in this pass.
        surfaceContext.ExportToScheduleType = RrxSurfacePersistencyContext.EExportToScheduleType.kCountItems;
        status = theCalculationStyle.setParameters(surfaceContext);
        // Progress increment for each exported item. For example, 3 steps over 60 items gives
        // 0.05. With an item count of zero the floating-point division gives infinity or NaN, not
        // an exception.
        mdStep = (double)mStepNumber / surfaceContext.ExportToScheduleItemNumber;
        completeProgressBar2();

        // The early return comes after the counting pass, so the progress bar is still reset and
        // completed when no export type is enabled.
        if (mStepNumber <= 0)
          return status;

        // update the angle between project north and true north
        // to get correct angle values written to the schedule
        ProjectLocation currLocation = RrxContext.currentContext().document().ActiveProjectLocation;
        // The project position is read at the internal origin, and its Angle is what gets written
        // as the north angle.
        XYZ siteLocationPoint = new XYZ(0, 0, 0);
        if (currLocation != null)
        {
          ProjectPosition currPosition = currLocation.GetProjectPosition(siteLocationPoint);
          if (currPosition != null)
          {
            // This static value is shared by all quantity data and has to be set before the export
            // pass writes angle values. If the location or position is null, the value from an
            // earlier run stays.
            RrxQuantityIdData.angleBetweenProjectNorthAndTrueNorth = currPosition.Angle;
          }
        }

        // The second pass has to run in kExportData mode with this algorithm attached. The item
        // count from the first pass now sizes the progress bar.
        surfaceContext.ExportToScheduleType = RrxSurfacePersistencyContext.EExportToScheduleType.kExportData;
        surfaceContext.ExportToScheduleAlgorithm = this;
        resetProgressBar2(surfaceContext.ExportToScheduleItemNumber, RrxUiConvertRmq.roomQuantityOperationString(ERoomQuantityOperations.eAlgorithmExportToSchedule));

        iCnt = theCalculationStyle.RoomQuantityDataArray.size();

        // make sure that height reductions are updated accordingly before exporting schedule
        for (i = 0; i < iCnt; i++)
        {
          RrxRoomQuantityData roomQuantityData = theCalculationStyle.RoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
          if (roomQuantityData != null)
          {
            // Height reductions are refreshed before export so the schedule values match the
            // current model.
            roomQuantityData.updateHeightReduction(false);
          }
        }

        // first delete all old room quantity items (to prevent inconsistency between schedule and CTS)
        deleteOldAllRoomQIDs();

        // Old entries are deleted before this write, so the new entries are not removed straight
        // after being created.
        status = theCalculationStyle.setParameters(surfaceContext);
        completeProgressBar2();
        }
        return status;
    } // end run


    //------------------------------------------------------------------------------
    /// <returns>error code. please always check, never ignore the return value</returns>
    public override ResultStatus end()
    {
        base.end();
        return ResultStatus.kOk;
    }


    //------------------------------------------------------------------------------
    /// <summary> Deletes all AllRoomQuantities IDs </summary>
    /// <returns>error code. please always check, never ignore the return value</returns>
    /// <summary>
    /// Brings the schedule entries of the style's rooms up to date with the style: when the style
    /// exports, the export runs again for it, else the old entries are removed.
    /// </summary>
    public static ResultStatus updateExportToScheduleData(RrxRoomQuantityCalculationStyle style)
    {
      if (style == null)
        return ResultStatus.kInvalidInput;
      RrxRoomQuantityCalculationStyle current = RrxRoomQuantityCalculationManager.instance().CurrentRoomQuantityCalculationStyle;
      if (current != style)
        return ResultStatus.kNotModified;
      using (RrxAlgorithmExportToSchedule algorithm = new RrxAlgorithmExportToSchedule())
      {
        ResultStatus status = algorithm.init();
        if (status != ResultStatus.kOk)
          return status;
        status = style.ExportToSchedule ? algorithm.run() : algorithm.deleteOldAllRoomQIDs();
        algorithm.end();
        return status;
      }
    }

    protected ResultStatus deleteOldAllRoomQIDs()
    {
      ResultStatus    status;
      string subCategoryPropName = null;
      Autodesk.Revit.DB.FamilyInstance AktFI = null;
      RrxResourceManager    myRM;
      RrxResourceManager     propRM;
      RrxCacheManager        cacheManager;
      Autodesk.Revit.DB.Parameter      param = null;

      status = ResultStatus.kOk;
      string rmTagAllRoomQuantities; //must be de same like string value "CalculationType_PropExportToScheduleAllRoomQuantities" in CommonRes.strings

      List <Element> rooms = null;

      cacheManager = RrxCacheManager.instance();
      // Summary entries are looked for among speciality equipment instances.
      RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_SpecialityEquipment, true, false, false, ref rooms);

      AktFI = null;

      propRM = RrxResourceManagerProvider.getProjectResourceManager(Modules.kRrxBase_Project, RrxUtil.getCommonAssembly());
      myRM = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);

      // Without a project resource manager the parameter name is empty, and the lookup for each
      // element is then expected to fail.
      if (propRM != null)
      {
        subCategoryPropName = propRM.getString("ScheduleParam_Subcategory");
      }
      else subCategoryPropName = String.Empty;
      param = null;

      foreach (Element loopCurrent in rooms)
      {
        try
        {
          // Only exact FamilyInstance types are checked; subclasses of FamilyInstance are skipped.
          if (loopCurrent != null && loopCurrent.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
          {
            AktFI = loopCurrent as FamilyInstance;

            if (AktFI == null)
              continue;

            status = RrxUtil.getParameterByName(AktFI, subCategoryPropName, ref param);
            if (status == ResultStatus.kOk && param != null)
            {
              rmTagAllRoomQuantities = param.AsString();
              // An element is deleted only when its subcategory parameter holds the localized
              // all-rooms tag from the common resources. Both strings come from resources, so they
              // must stay in step across languages.
              if (rmTagAllRoomQuantities.Equals(myRM.getString("CalculationType_PropExportToScheduleAllRoomQuantities")))
              {
                  RrxContext.currentContext().document().Delete(AktFI.Id);
              }
            }
          }
        }
        catch (Exception) { }
      }
      return status;
    } // deleteOldAllRoomQIDs

    /// <summary>
    /// Releases unmanaged and optionally - managed resources
    /// </summary>
    /// <param name="disposing">Dispose managed resources (true) or not (false)</param>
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
