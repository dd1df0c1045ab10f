using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
  /// <summary>
  /// Process-wide holder of the room schedule parameter definitions; every setter resolves a
  /// definition through a list indexed by parameter id minus 92.
  /// </summary>
  public class DrxScheduleParametersManager : IDisposable
  {
    //static
    static DrxScheduleParametersManager mpManager = null;

    /// <summary>
    /// Lazily creates the single shared instance on first call. Nothing here resets mpManager, so
    /// the same instance is returned after Dispose.
    /// </summary>
    public static DrxScheduleParametersManager instance()
    {
      if (mpManager == null)
        mpManager = new DrxScheduleParametersManager();
      return mpManager;
    }

    //members
    DrxArray mParameterDefinitions;
    /// <summary>
    /// Exposed read-only; Dispose releases it, so callers must not use it after the manager is
    /// disposed.
    /// </summary>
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
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      switch (param)
      {
        case Parameters.eDrxCalculationArea:
          // The definition list is filled on first use, not at construction, so a setter call is
          // what triggers loading.
          if (mParameterDefinitions.size() == 0)
            initParameterDefinitions();
          // Slot 0 of mParameterDefinitions holds the definition for the id numbered 92, because
          // initParameterDefinitions adds them in enum order from eDrxRoomNumber. An id of 95
          // therefore reads slot 3. Reordering or renumbering the enum breaks this mapping in all
          // four setters.
          DrxParameterDefinition pDefn = mParameterDefinitions.getAt((int)param - 92) as DrxParameterDefinition;
          //Check for valid definition
          if (pDefn == null)
            return DrxEnums.ResultStatus.kInvalidInput;
          //Set parameter
          return pDefn.setParameter(materialSpecialty, val);

      }
      // Any parameter not listed for this value type is rejected with Drx_NotApplicable rather
      // than written, so each setter overload only accepts ids of its own type.
      return DrxEnums.ResultStatus.kNotExecutable;
    }

    /// <summary>
    /// Writes a numeric value such as an area, length, height or offset; only the ids listed below
    /// are accepted.
    /// </summary>
    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, double val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      switch (param)
      {
        case Parameters.eDrxOffsetGrowth:
        case Parameters.eDrxOffsetShrink:
        case Parameters.eDrxLength:
        case Parameters.eDrxPerimeter:
        case Parameters.eDrxHeight:
        case Parameters.eDrxVolumeValue:
        case Parameters.eDrxAreaValue:
        case Parameters.eDrxAreaValueAbove:
        case Parameters.eDrxAreaValueBelow:
        case Parameters.eDrxAreaNFA:
        case Parameters.eDrxAreaTFA:
        case Parameters.eDrxAreaCA:
        case Parameters.eDrxAreaNFAAbove:
        case Parameters.eDrxAreaTFAAbove:
        case Parameters.eDrxAreaCAAbove:
        case Parameters.eDrxAreaNFABelow:
        case Parameters.eDrxAreaTFABelow:
        case Parameters.eDrxAreaCABelow:
        case Parameters.eDrxOffsetShrinkDIN277_2016:
        case Parameters.eDrxAreaNRA:
        case Parameters.eDrxAreaUA:
        case Parameters.eDrxAreaNRAAbove:
        case Parameters.eDrxAreaUAAbove:
        case Parameters.eDrxAreaValueBelowDIN277_2016:
        case Parameters.eDrxAreaNRABelow:
        case Parameters.eDrxAreaUABelow:
          // An empty list after loading still gets past this check, so getAt must cope with an
          // index past the end for the null test below to apply.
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

    /// <summary>
    /// Writes an integer value such as a room number, sector or index; eDrxBasement and
    /// eDrxCreationFailed are stored as integers here too.
    /// </summary>
    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, int val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      switch (param)
      {
        case Parameters.eDrxRoomNumber:
        case Parameters.eDrxSector:
        case Parameters.eDrxRoomEnclosure:
        case Parameters.eDrxSectorIndex:
        case Parameters.eDrxLevelIndex:
        case Parameters.eDrxBasement:
        case Parameters.eDrxCreationFailed:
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

    /// <summary>
    /// Writes a text value such as a name, rule, hatching or DIN 277 classification.
    /// </summary>
    public DrxEnums.ResultStatus setParameter(Element materialSpecialty, Parameters param, String val)
    {
      if (materialSpecialty == null)
        return DrxEnums.ResultStatus.kInvalidInput;
      switch (param)
      {
        case Parameters.eDrxSectorId:
        case Parameters.eDrxSchemeName:
        case Parameters.eDrxRoomReference:
        case Parameters.eDrxRoomName:
        case Parameters.eDrxLevelName:
        case Parameters.eDrxOccupancy:
        case Parameters.eDrxDepartment:
        case Parameters.eDrxComments:
        case Parameters.eDrxOuterHatching:
        case Parameters.eDrxInnerHatching:
        case Parameters.eDrxOffsetRule:
        case Parameters.eDrxAreaRule:
        case Parameters.eDrxSegmentationConstraintRule:
        case Parameters.eDrxOutput:
        case Parameters.eDrxLevelRule:
        case Parameters.eDrxDcBeamHatching:
        case Parameters.eDrxDcWallStructureHatching:
        case Parameters.eDrxDcFloorStructureHatching:
        case Parameters.eDrxDcBeamFillPattern:
        case Parameters.eDrxDcWallStructureFillPattern:
        case Parameters.eDrxDcFloorStructureFillPattern:
        case Parameters.eDrxMark:
        case Parameters.eDrxOuterCalculationArea:
        case Parameters.eDrxOuterEnclosingArea:
        case Parameters.eDrxInnerCalculationArea:
        case Parameters.eDrxInnerEnclosingArea:
        case Parameters.eDrxUseTypeDIN277_2:
        case Parameters.eDrxUseTypeNameDIN277_2:
        case Parameters.eDrxNFADivisionDIN277_2:
        case Parameters.eDrxNFADivisionNameDIN277_2:
        case Parameters.eDrxAreaCategory:
        case Parameters.eDrxNRASubdivisionEvaluationDIN277_2016:
        case Parameters.eDrxNRASubdivisionDIN277_2016:
        case Parameters.eDrxAreaTypeDIN277_2016:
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
      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (!(group != null))
        return DrxEnums.ResultStatus.kInvalidInput;
      // Walks every id from eDrxRoomNumber to eDrxSchemeName, which relies on the ids in that
      // range being consecutive. Ids that are not shared definitions are skipped.
      for (Parameters id = Parameters.eDrxRoomNumber; id <= Parameters.eDrxSchemeName; id = id + 1)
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
      // The group's culture is set before that of each definition, following the order group
      // first, then members.
      group.setCultureToProjectResource(culture);
      for (Parameters id = Parameters.eDrxRoomNumber; id <= Parameters.eDrxSchemeName; id = id + 1)
      {
        DrxParameterDefinitionShared pDefn = group.get_ItemById(id) as DrxParameterDefinitionShared;
        if (pDefn != null)
          pDefn.setCultureToProjectResource(culture);
      }
      return DrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Builds the list of parameters the current standard needs and has each one checked in the
    /// element group. Without options data the DIN 277-1 list is used. For a standard matching none
    /// of the three, the list stays empty and the call still succeeds.
    /// </summary>
    public DrxEnums.ResultStatus checkDefinitionParameter()
    {
      DrxAreaCalculationOptionsData acOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
      List<Parameters> listParameters = new List<Parameters>();
      bool isDIN = true;
      bool isDIN2 = false;
      bool isDIN2016 = false;
      if (acOptionsData != null)
      {
        isDIN = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeu ? true : false;
        isDIN2 = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeu ? true : false;
        isDIN2016 = acOptionsData.CurrentStandard == (int)DrxEnums.AreaCalculationStandard.kDeuDIN277_2016 ? true : false;
      }
      // The DIN 277-1 set carries only the total, above and below area values, with no
      // per-category areas.
      if (isDIN)
      {
        //Add relevant fields
        listParameters.Add(Parameters.eDrxSectorId);
        listParameters.Add(Parameters.eDrxSchemeName);
        listParameters.Add(Parameters.eDrxRoomNumber);
        listParameters.Add(Parameters.eDrxRoomReference);
        listParameters.Add(Parameters.eDrxRoomName);
        listParameters.Add(Parameters.eDrxLevelName);
        listParameters.Add(Parameters.eDrxOccupancy);
        listParameters.Add(Parameters.eDrxDepartment);
        listParameters.Add(Parameters.eDrxSector);
        listParameters.Add(Parameters.eDrxComments);
        listParameters.Add(Parameters.eDrxHeight);
        listParameters.Add(Parameters.eDrxPerimeter);
        listParameters.Add(Parameters.eDrxRoomEnclosure);
        listParameters.Add(Parameters.eDrxOuterHatching);
        listParameters.Add(Parameters.eDrxInnerHatching);
        listParameters.Add(Parameters.eDrxOffsetRule);
        listParameters.Add(Parameters.eDrxLevelRule);
        listParameters.Add(Parameters.eDrxAreaRule);
        listParameters.Add(Parameters.eDrxSegmentationConstraintRule);
        listParameters.Add(Parameters.eDrxOutput);
        listParameters.Add(Parameters.eDrxSectorIndex);
        listParameters.Add(Parameters.eDrxLevelIndex);
        listParameters.Add(Parameters.eDrxDcBeamHatching);
        listParameters.Add(Parameters.eDrxDcWallStructureHatching);
        listParameters.Add(Parameters.eDrxDcFloorStructureHatching);
        listParameters.Add(Parameters.eDrxDcBeamFillPattern);
        listParameters.Add(Parameters.eDrxCreationFailed);
        listParameters.Add(Parameters.eDrxBasement);
        listParameters.Add(Parameters.eDrxDcWallStructureFillPattern);
        listParameters.Add(Parameters.eDrxDcFloorStructureFillPattern);
        listParameters.Add(Parameters.eDrxMark);
        listParameters.Add(Parameters.eDrxOffsetGrowth);
        listParameters.Add(Parameters.eDrxOffsetShrink);
        listParameters.Add(Parameters.eDrxLength);
        listParameters.Add(Parameters.eDrxVolumeValue);
        listParameters.Add(Parameters.eDrxOuterCalculationArea);
        listParameters.Add(Parameters.eDrxInnerCalculationArea);
        listParameters.Add(Parameters.eDrxOuterEnclosingArea);
        listParameters.Add(Parameters.eDrxInnerEnclosingArea);
        listParameters.Add(Parameters.eDrxAreaValue);
        listParameters.Add(Parameters.eDrxAreaValueAbove);
        listParameters.Add(Parameters.eDrxAreaValueBelow);
      }
      else if (isDIN2)
      {
        //Add relevant fields
        listParameters.Add(Parameters.eDrxSectorId);
        listParameters.Add(Parameters.eDrxSchemeName);
        listParameters.Add(Parameters.eDrxRoomNumber);
        listParameters.Add(Parameters.eDrxRoomReference);
        listParameters.Add(Parameters.eDrxRoomName);
        listParameters.Add(Parameters.eDrxLevelName);
        listParameters.Add(Parameters.eDrxOccupancy);
        listParameters.Add(Parameters.eDrxUseTypeDIN277_2);
        listParameters.Add(Parameters.eDrxUseTypeNameDIN277_2);
        listParameters.Add(Parameters.eDrxNFADivisionDIN277_2);
        listParameters.Add(Parameters.eDrxNFADivisionNameDIN277_2);
        listParameters.Add(Parameters.eDrxDepartment);
        listParameters.Add(Parameters.eDrxSector);
        listParameters.Add(Parameters.eDrxComments);
        listParameters.Add(Parameters.eDrxHeight);
        listParameters.Add(Parameters.eDrxPerimeter);
        listParameters.Add(Parameters.eDrxRoomEnclosure);
        listParameters.Add(Parameters.eDrxOuterHatching);
        listParameters.Add(Parameters.eDrxInnerHatching);
        listParameters.Add(Parameters.eDrxOffsetRule);
        listParameters.Add(Parameters.eDrxLevelRule);
        listParameters.Add(Parameters.eDrxAreaRule);
        listParameters.Add(Parameters.eDrxSegmentationConstraintRule);
        listParameters.Add(Parameters.eDrxOutput);
        listParameters.Add(Parameters.eDrxSectorIndex);
        listParameters.Add(Parameters.eDrxLevelIndex);
        listParameters.Add(Parameters.eDrxDcBeamHatching);
        listParameters.Add(Parameters.eDrxDcWallStructureHatching);
        listParameters.Add(Parameters.eDrxDcFloorStructureHatching);
        listParameters.Add(Parameters.eDrxDcBeamFillPattern);
        listParameters.Add(Parameters.eDrxAreaCategory);
        listParameters.Add(Parameters.eDrxCreationFailed);
        listParameters.Add(Parameters.eDrxBasement);
        listParameters.Add(Parameters.eDrxDcWallStructureFillPattern);
        listParameters.Add(Parameters.eDrxDcFloorStructureFillPattern);
        listParameters.Add(Parameters.eDrxMark);
        listParameters.Add(Parameters.eDrxOffsetGrowth);
        listParameters.Add(Parameters.eDrxOffsetShrink);
        listParameters.Add(Parameters.eDrxLength);
        listParameters.Add(Parameters.eDrxVolumeValue);
        listParameters.Add(Parameters.eDrxOuterCalculationArea);
        listParameters.Add(Parameters.eDrxInnerCalculationArea);
        listParameters.Add(Parameters.eDrxOuterEnclosingArea);
        listParameters.Add(Parameters.eDrxInnerEnclosingArea);
        listParameters.Add(Parameters.eDrxAreaNFA);
        listParameters.Add(Parameters.eDrxAreaTFA);
        listParameters.Add(Parameters.eDrxAreaCA);
        listParameters.Add(Parameters.eDrxAreaValue);
        listParameters.Add(Parameters.eDrxAreaNFAAbove);
        listParameters.Add(Parameters.eDrxAreaTFAAbove);
        listParameters.Add(Parameters.eDrxAreaCAAbove);
        listParameters.Add(Parameters.eDrxAreaValueAbove);
        listParameters.Add(Parameters.eDrxAreaNFABelow);
        listParameters.Add(Parameters.eDrxAreaTFABelow);
        listParameters.Add(Parameters.eDrxAreaCABelow);
        listParameters.Add(Parameters.eDrxAreaValueBelow);
      }
      else if (isDIN2016)
      {
        //Add relevant fields
        listParameters.Add(Parameters.eDrxSectorId);
        listParameters.Add(Parameters.eDrxSchemeName);
        listParameters.Add(Parameters.eDrxRoomNumber);
        listParameters.Add(Parameters.eDrxRoomReference);
        listParameters.Add(Parameters.eDrxRoomName);
        listParameters.Add(Parameters.eDrxLevelName);
        listParameters.Add(Parameters.eDrxOccupancy);
        listParameters.Add(Parameters.eDrxAreaTypeDIN277_2016);
        listParameters.Add(Parameters.eDrxNRASubdivisionDIN277_2016);
        listParameters.Add(Parameters.eDrxNRASubdivisionEvaluationDIN277_2016);
        listParameters.Add(Parameters.eDrxDepartment);
        listParameters.Add(Parameters.eDrxSector);
        listParameters.Add(Parameters.eDrxComments);
        listParameters.Add(Parameters.eDrxHeight);
        listParameters.Add(Parameters.eDrxPerimeter);
        listParameters.Add(Parameters.eDrxRoomEnclosure);
        listParameters.Add(Parameters.eDrxOuterHatching);
        listParameters.Add(Parameters.eDrxInnerHatching);
        listParameters.Add(Parameters.eDrxOffsetRule);
        listParameters.Add(Parameters.eDrxLevelRule);
        listParameters.Add(Parameters.eDrxAreaRule);
        listParameters.Add(Parameters.eDrxSegmentationConstraintRule);
        listParameters.Add(Parameters.eDrxOutput);
        listParameters.Add(Parameters.eDrxSectorIndex);
        listParameters.Add(Parameters.eDrxLevelIndex);
        listParameters.Add(Parameters.eDrxDcBeamHatching);
        listParameters.Add(Parameters.eDrxDcWallStructureHatching);
        listParameters.Add(Parameters.eDrxDcFloorStructureHatching);
        listParameters.Add(Parameters.eDrxDcBeamFillPattern);
        listParameters.Add(Parameters.eDrxAreaCategory);
        listParameters.Add(Parameters.eDrxCreationFailed);
        listParameters.Add(Parameters.eDrxBasement);
        listParameters.Add(Parameters.eDrxDcWallStructureFillPattern);
        listParameters.Add(Parameters.eDrxDcFloorStructureFillPattern);
        listParameters.Add(Parameters.eDrxMark);
        listParameters.Add(Parameters.eDrxOffsetGrowth);
        listParameters.Add(Parameters.eDrxOffsetShrinkDIN277_2016);
        listParameters.Add(Parameters.eDrxLength);
        listParameters.Add(Parameters.eDrxVolumeValue);
        listParameters.Add(Parameters.eDrxOuterCalculationArea);
        listParameters.Add(Parameters.eDrxInnerCalculationArea);
        listParameters.Add(Parameters.eDrxOuterEnclosingArea);
        listParameters.Add(Parameters.eDrxInnerEnclosingArea);
        listParameters.Add(Parameters.eDrxAreaNRA);
        listParameters.Add(Parameters.eDrxAreaUA);
        listParameters.Add(Parameters.eDrxAreaValue);
        listParameters.Add(Parameters.eDrxAreaNRAAbove);
        listParameters.Add(Parameters.eDrxAreaUAAbove);
        listParameters.Add(Parameters.eDrxAreaValueAbove);
        listParameters.Add(Parameters.eDrxAreaNRABelow);
        listParameters.Add(Parameters.eDrxAreaUABelow);
        listParameters.Add(Parameters.eDrxAreaValueBelowDIN277_2016);
      }

      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      // Reports Drx_InvalidArg when the element group is absent, although the caller passed no
      // argument.
      if (!(group != null))
        return DrxEnums.ResultStatus.kInvalidInput;
      for (int i = 0, number = listParameters.Count; i < number; ++i)
      {
        DrxParameterDefinitionShared pDefn = group.get_ItemById(listParameters[i]) as DrxParameterDefinitionShared;
        // Definitions that are not shared ones are skipped, so they are never checked.
        if (pDefn != null)
          DrxParametersManager.instance().checkParameterDefinition(pDefn, true);
      }
      return DrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Only clears the area tag cache; the loaded parameter definitions stay in place.
    /// </summary>
    public DrxEnums.ResultStatus reset()
    {
      return DrxAreaTagManager.instance().resetTagsCache();
    }

    //operations
    void initParameterDefinitions()
    {
      // Called for its effect before the group is read; the returned manager is discarded.
      DrxResourceManagerProvider.getProjectResourceManager(Modules.kAreaCalculationInternational);
      DrxParameterDefinitionGroup group = DrxParametersManager.instance().ParameterDefinitionGroupArray.getGroup(ParameterGroups.kAreaCalculation);
      if (group != null)
      {
        // Adds every id in range, null entries included, so a slot's position always equals id
        // minus 92. If the group is missing nothing is added, and the next setter call tries to
        // load again.
        for (Parameters id = Parameters.eDrxRoomNumber; id <= Parameters.eDrxSchemeName; id = id + 1)
        {
          DrxParameterDefinition pDefn = group.get_ItemById(id);
          mParameterDefinitions.add(pDefn);
        }
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The finally block makes sure the definition list is disposed even if disposing the group
        // name throws.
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
      GC.SuppressFinalize(this);
    }
  }
}
