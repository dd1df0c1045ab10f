/*
 * Routes writes of area-book schedule parameters on Revit elements to definitions in the
 * area-calculation parameter group, and runs group-wide resource, culture and definition checks
 * over them. The manager is a lazily created singleton reached through instance(). Each
 * setParameter overload accepts a fixed set of Parameters matching its value type. It fills
 * mParameterDefinitions from the area-calculation group on first use and picks a definition by
 * position in that cached list. The other public methods fetch the group from DrxParametersManager
 * each time instead of using the cache. Dispose releases the group-name resource and the cached
 * list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
  public class DrxScheduleParametersManager : IDisposable
  {
    //static
    static DrxScheduleParametersManager mpManager = null;

    public static DrxScheduleParametersManager instance()
    {
      if (mpManager == null)
        mpManager = new DrxScheduleParametersManager();
      return mpManager;
    }

    //members
    DrxArray mParameterDefinitions;
    DrxStringResource mScheduleSharedParameterGroupName;
    public DrxStringResource ScheduleSharedParameterGroupName
    {
      get
      {
        return mScheduleSharedParameterGroupName;
      }
    }

    //public
    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, ElementId val)
    {
      // A null element is rejected before any lookup. Only kABSubareaElement is accepted with an
      // ElementId value, and every other parameter falls through to kNotExecutable.
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      switch (param)
      {
        case Parameters.kABSubareaElement:
          // The cache is filled only while it is empty, so the first accepted call of any overload
          // loads it. If the group was missing, the cache stays empty and the next call tries
          // again.
          if (mParameterDefinitions.size() == 0)
            initParameterDefinitions();
          // The cache holds one entry per id from kAreaBookScheduleFirst upward, and the position
          // is taken as the enum value minus 92; a param whose value is 95 reads entry 3. The as
          // cast yields null for an entry that is not a DrxParameterDefinition, which is reported
          // as kInvalidInput.
          DrxParameterDefinition pDefn = mParameterDefinitions.getAt((int)param - 92) as DrxParameterDefinition;
          //Check for valid definition
          if (pDefn == null)
            return DrxEnums.ResultStatus.kInvalidInput;
          //Set parameter
          return pDefn.setParameter(materialSpecialty, val);

      }
      return DrxEnums.ResultStatus.kNotExecutable;
    }

    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, double val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      // Only the area, height, circumference and fixed-reduction parameters listed below take a
      // double; the lookup and result follow the ElementId overload.
      switch (param)
      {
        case Parameters.kABRoomReductionFixed:
        case Parameters.kABCircumference:
        case Parameters.kABSubareaHeight:
        case Parameters.kABRealArea:
        case Parameters.kABLivingArea:
        case Parameters.kABFloorAreaNFA:
        case Parameters.kABFloorAreaGFA:
        case Parameters.kABFloorAreaCFA:
        case Parameters.kABSubareaFixedReduction:
        case Parameters.kABFloorAreaNRA:
        case Parameters.kABUnfinishedArea:
        case Parameters.kABNetAreaDIN277_2016:
          if (mParameterDefinitions.size() == 0)
            initParameterDefinitions();
          DrxParameterDefinition pDefn = mParameterDefinitions.getAt((int)param - 92) as DrxParameterDefinition;
          //Check for valid definition
          if (pDefn == null)
            return DrxEnums.ResultStatus.kInvalidInput;
          //Set parameter
          return pDefn.setParameter(materialSpecialty, val);
      }
      return DrxEnums.ResultStatus.kNotExecutable;
    }

    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, int val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      // Only room number, sector and enclosure take an int; anything else returns kNotExecutable
      // without touching the cache.
      switch (param)
      {
        case Parameters.kABRoomNumber:
        case Parameters.kABRoomSector:
        case Parameters.kABRoomEnclosure:
          if (mParameterDefinitions.size() == 0)
            initParameterDefinitions();
          DrxParameterDefinition pDefn = mParameterDefinitions.getAt((int)param - 92) as DrxParameterDefinition;
          //Check for valid definition
          if (pDefn == null)
            return DrxEnums.ResultStatus.kInvalidInput;
          //Set parameter
          return pDefn.setParameter(materialSpecialty, val);
      }
      return DrxEnums.ResultStatus.kNotExecutable;
    }

    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, String val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      // The text parameters, including the DIN 277 usage, division, subdivision and area-type
      // codes, are written as strings; other ids return kNotExecutable.
      switch (param)
      {
        case Parameters.kABRoomID:
        case Parameters.kABRoomName:
        case Parameters.kABRoomLevel:
        case Parameters.kABComments:
        case Parameters.kABLabel:
        case Parameters.kABRoomUsageGroupDIN2772:
        case Parameters.kABRoomNFADivisionDIN2772:
        case Parameters.kABSubcategory:
        case Parameters.kABRoomNRASubdivisionDIN277_2016:
        case Parameters.kABRoomAreaTypeDIN277_2016:
          if (mParameterDefinitions.size() == 0)
            initParameterDefinitions();
          DrxParameterDefinition pDefn = mParameterDefinitions.getAt((int)param - 92) as DrxParameterDefinition;
          //Check for valid definition
          if (pDefn == null)
            return DrxEnums.ResultStatus.kInvalidInput;
          //Set parameter
          return pDefn.setParameter(materialSpecialty, val);
      }
      return DrxEnums.ResultStatus.kNotExecutable;
    }

    //module functions
    public DrxEnums.ResultStatus resetProjectResource()
    {
      // Without the area-calculation group nothing is reset and kInvalidInput is returned.
      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (!(group != null))
        return DrxEnums.ResultStatus.kInvalidInput;
      // Walks the whole schedule id range, inclusive at both ends. Ids whose definition is missing
      // or is not a DrxParameterDefinitionShared are skipped silently.
      for (Parameters id = Parameters.kAreaBookScheduleFirst; id <= Parameters.kAreaBookScheduleLast; id = id + 1)
      {
        DrxParameterDefinitionShared pDefn = group.get_ItemById(id) as DrxParameterDefinitionShared;
        if (pDefn != null)
          pDefn.resetProjectResource();
      }
      return DrxEnums.ResultStatus.kOk;
    }

    public DrxEnums.ResultStatus setCultureToProjectResource(DrxEnums.Culture culture)
    {
      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (!(group != null))
        return DrxEnums.ResultStatus.kInvalidInput;
      // The group itself is switched first, then each shared definition in the schedule range in
      // turn.
      group.setCultureToProjectResource(culture);
      for (Parameters id = Parameters.kAreaBookScheduleFirst; id <= Parameters.kAreaBookScheduleLast; id = id + 1)
      {
        DrxParameterDefinitionShared pDefn = group.get_ItemById(id) as DrxParameterDefinitionShared;
        if (pDefn != null)
          pDefn.setCultureToProjectResource(culture);
      }
      return DrxEnums.ResultStatus.kOk;
    }

    public DrxEnums.ResultStatus checkDefinitionParameter()
    {
      DrxAreaCalculationOptionsData acOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
      List<Parameters> listParameters = new List<Parameters>();
      // These defaults apply when no options data is present, and they select the first list, the
      // same as for kDeu.
      bool isDIN = true;
      bool isDIN2 = false;
      bool isDIN2016 = false;
      if (acOptionsData != null)
      {
        // kDeu selects the 13-field list and kDeuDIN277_2016 selects the 19-field list below. Any
        // other standard leaves the list empty, so no definition is checked and the method still
        // returns kOk once the group is found.
        isDIN = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeu ? true : false;
        isDIN2 = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeu ? true : false;
        isDIN2016 = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeuDIN277_2016 ? true : false;
      }
      if (isDIN)
      {
        //Add relevant fields
        listParameters.Add(Parameters.kABRoomNumber);
        listParameters.Add(Parameters.kABRoomID);
        listParameters.Add(Parameters.kABRoomName);
        listParameters.Add(Parameters.kABRoomLevel);
        listParameters.Add(Parameters.kABRoomSector);
        listParameters.Add(Parameters.kABComments);
        listParameters.Add(Parameters.kABSubareaHeight);
        listParameters.Add(Parameters.kABCircumference);
        listParameters.Add(Parameters.kABRoomEnclosure);
        listParameters.Add(Parameters.kABLabel);
        listParameters.Add(Parameters.kABRoomReductionFixed);
        listParameters.Add(Parameters.kABRealArea);
        listParameters.Add(Parameters.kABLivingArea);
      }
      else if (isDIN2)
      {
        //Add relevant fields
        listParameters.Add(Parameters.kABRoomNumber);
        listParameters.Add(Parameters.kABRoomID);
        listParameters.Add(Parameters.kABRoomName);
        listParameters.Add(Parameters.kABRoomLevel);
        listParameters.Add(Parameters.kABRoomUsageGroupDIN2772);
        listParameters.Add(Parameters.kABRoomNFADivisionDIN2772);
        listParameters.Add(Parameters.kABRoomSector);
        listParameters.Add(Parameters.kABComments);
        listParameters.Add(Parameters.kABSubareaHeight);
        listParameters.Add(Parameters.kABCircumference);
        listParameters.Add(Parameters.kABRoomEnclosure);
        listParameters.Add(Parameters.kABSubcategory);
        listParameters.Add(Parameters.kABLabel);
        listParameters.Add(Parameters.kABRoomReductionFixed);
        listParameters.Add(Parameters.kABFloorAreaNFA);
        listParameters.Add(Parameters.kABFloorAreaGFA);
        listParameters.Add(Parameters.kABFloorAreaCFA);
        listParameters.Add(Parameters.kABRealArea);
        listParameters.Add(Parameters.kABLivingArea);
      }
      else if (isDIN2016)
      {
        //Add relevant fields
        listParameters.Add(Parameters.kABRoomNumber);
        listParameters.Add(Parameters.kABRoomID);
        listParameters.Add(Parameters.kABRoomName);
        listParameters.Add(Parameters.kABRoomLevel);
        listParameters.Add(Parameters.kABRoomAreaTypeDIN277_2016);
        listParameters.Add(Parameters.kABRoomNRASubdivisionDIN277_2016);
        listParameters.Add(Parameters.kABRoomSector);
        listParameters.Add(Parameters.kABComments);
        listParameters.Add(Parameters.kABSubareaHeight);
        listParameters.Add(Parameters.kABCircumference);
        listParameters.Add(Parameters.kABRoomEnclosure);
        listParameters.Add(Parameters.kABSubcategory);
        listParameters.Add(Parameters.kABLabel);
        listParameters.Add(Parameters.kABSubareaFixedReduction);
        listParameters.Add(Parameters.kABFloorAreaNRA);
        listParameters.Add(Parameters.kABUnfinishedArea);
        listParameters.Add(Parameters.kABRealArea);
        listParameters.Add(Parameters.kABLivingArea);
        listParameters.Add(Parameters.kABNetAreaDIN277_2016);
      }

      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (!(group != null))
        return DrxEnums.ResultStatus.kInvalidInput;
      for (int i = 0, number = listParameters.Count; i < number; ++i)
      {
        // Each listed id that resolves to a shared definition is handed to
        // checkParameterDefinition with true. Others are skipped and do not change the returned
        // status.
        DrxParameterDefinitionShared pDefn = group.get_ItemById(listParameters[i]) as DrxParameterDefinitionShared;
        if (pDefn != null)
          DrxParametersManager.instance().checkParameterDefinition(pDefn, true);
      }
      return DrxEnums.ResultStatus.kOk;
    }

    public DrxEnums.ResultStatus reset()
    {
      // Only the area tag cache is cleared, and the tag manager's status is passed back unchanged.
      // The cached parameter definitions here are left as they are.
      return DrxAreaTagManager.instance().resetTagsCache();
    }

    //operations
    void initParameterDefinitions()
    {
      DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (group != null)
      {
        // Whatever get_ItemById returns for each id is appended in id order without a check. This
        // keeps list positions lined up with ids for the offset lookup in setParameter.
        for (Parameters id = Parameters.kAreaBookScheduleFirst; id <= Parameters.kAreaBookScheduleLast; id = id + 1)
        {
          DrxParameterDefinition pDefn = group.get_ItemById(id);
          mParameterDefinitions.add(pDefn);
        }
      }
    }

    /// <summary>
    /// Releases resources only when called with true. The finally block makes sure the cached
    /// definition list is disposed even if disposing the group-name resource throws.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          mScheduleSharedParameterGroupName.Dispose();
        }
        finally
        {
          mParameterDefinitions.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // Tells the runtime not to run a finalizer for this object, since its resources were
      // released by the call above.
      GC.SuppressFinalize(this);
    }
  }
}
